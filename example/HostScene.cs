using System;
using System.Collections.Generic;
using EasyAR;
using UnityEngine;

/// <summary>
/// The app UI's receivers that the cards message on "UIScreen(Clone)": it prints what it is told
/// and keeps it.
/// </summary>
public class AppUI : MonoBehaviour
{
	public List<string> messages = new List<string>();

	void Skill2(bool show) { Tell("Skill2", show); }
	void ProgressBar(bool show) { Tell("ProgressBar", show); }
	void ReGame(bool ended) { Tell("ReGame", ended); }

	void Tell(string receiver, bool value)
	{
		string message = receiver + "(" + value.ToString().ToLower() + ")";
		messages.Add(message);
		Console.WriteLine("UI: " + message);
	}
}

/// <summary>
/// The host's part: the standing scene of the AR app that the cards look up by name, the place
/// where a card sits on its page, and the child's taps.
/// </summary>
public static class HostScene
{
	public static AppUI Build()
	{
		Engine.Reset();
		GameObject voice = new GameObject("ARVoice");
		voice.AddComponent<VoiceManager>();
		voice.AddComponent<AudioSource>();
		voice.AddComponent<AudioSource>();

		GameObject main = new GameObject("Main Camera");
		main.tag = "MainCamera";
		main.AddComponent<Camera>();
		GameObject plane = new GameObject("RealityPlane");
		plane.transform.parent = main.transform;
		plane.AddComponent<MeshRenderer>();
		plane.AddComponent<CreateARTexture>();
		new GameObject("RenderCamera").AddComponent<Camera>();
		new GameObject("CameraDevice").AddComponent<CameraDeviceBaseBehaviour>().CameraSize = new Vector2(1280, 720);
		GameObject easyAR = new GameObject("EasyAR_Startup");
		GameObject arCamera = new GameObject("ARCamera");
		arCamera.transform.parent = easyAR.transform;
		arCamera.AddComponent<ARCameraBaseBehaviour>();

		AppUI ui = new GameObject("UIScreen(Clone)").AddComponent<AppUI>();
		Engine.Frame(1f / 30);
		return ui;
	}

	/// <summary>
	/// An image target 10 units in front of the camera, holding "FixdedPosition" and a model
	/// holder with MoveModelToCamera; the card goes under the holder, inactive until it is built.
	/// </summary>
	public static GameObject Card(string name, string targetName = "ImageTarget")
	{
		GameObject target = new GameObject(targetName);
		target.transform.position = new Vector3(0, 0, 10);
		target.AddComponent<ImageTargetBaseBehaviour>();
		Child(target.transform, "FixdedPosition");
		GameObject holder = Child(target.transform, "Model");
		holder.AddComponent<MoveModelToCamera>();
		GameObject card = Child(holder.transform, name);
		card.SetActive(false);
		return card;
	}

	/// <summary>Makes (or finds) the objects along a path under parent; returns the last.</summary>
	public static GameObject Child(Transform parent, string path)
	{
		foreach (string part in path.Split('/'))
		{
			Transform t = parent.Find(part);
			if (t == null)
			{
				t = new GameObject(part).transform;
				t.SetParent(parent);
				t.localPosition = Vector3.zero;
			}
			parent = t;
		}
		return parent.gameObject;
	}

	/// <summary>A tappable object: a unit box collider at a local position.</summary>
	public static GameObject Tappable(Transform parent, string path, Vector3 localPosition)
	{
		GameObject go = Child(parent, path);
		go.transform.localPosition = localPosition;
		go.AddComponent<BoxCollider>();
		return go;
	}

	public static AudioClip Clip(string name, float seconds)
	{
		return AudioClip.Create(name, (int)(seconds * 8000), 1, 8000, false);
	}

	/// <summary>A child's tap on the object, at its point on the screen.</summary>
	public static void Tap(GameObject go)
	{
		Engine.Press(Camera.main.WorldToScreenPoint(go.transform.position));
		Engine.Frame(1f / 30);
		Engine.Release();
		Engine.Frame(1f / 30);
	}
}
