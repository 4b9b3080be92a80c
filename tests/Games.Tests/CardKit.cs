using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Test helper: fills a card's Inspector fields with bare objects and clips, as the app's scene
/// would hold them, and runs frames until something happens.
/// </summary>
public static class CardKit
{
	/// <summary>
	/// Every unset Inspector field (public or [SerializeField]) of the card gets a bare child of the
	/// card named after the field (with the field's component where it names one), a clip of
	/// clipSeconds, or a material; empty arrays get arrayLength of them.
	/// </summary>
	public static T Fill<T>(T card, int arrayLength = 20, float clipSeconds = 2) where T : MonoBehaviour
	{
		for (Type type = card.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
			foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
					continue;
				object value = f.GetValue(card);
				if (f.FieldType.IsArray)
				{
					// An array the card makes itself comes with empty slots; those are filled too.
					Type element = f.FieldType.GetElementType();
					Array items = value == null || ((Array)value).Length == 0 ? Array.CreateInstance(element, arrayLength) : (Array)value;
					for (int i = 0; i < items.Length; i++)
						if (items.GetValue(i) == null)
							items.SetValue(Make(card, element, f.Name + i, clipSeconds), i);
					if (items.Length > 0 && items.GetValue(0) != null)
						f.SetValue(card, items);
				}
				else if (value == null || (value is UnityEngine.Object && !(UnityEngine.Object)value))
				{
					object made = Make(card, f.FieldType, f.Name, clipSeconds);
					if (made != null)
						f.SetValue(card, made);
				}
			}
		return card;
	}

	static object Make(MonoBehaviour card, Type type, string name, float clipSeconds)
	{
		if (type == typeof(AudioClip))
			return HostScene.Clip(name, clipSeconds);
		if (type == typeof(Material))
			return new Material();
		if (type == typeof(GameObject))
			return HostScene.Child(card.transform, name);
		if (type == typeof(Transform))
			return HostScene.Child(card.transform, name).transform;
		if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
		{
			GameObject go = HostScene.Child(card.transform, name);
			return go.GetComponent(type) ?? go.AddComponent(type);
		}
		return null;
	}

	static Component AddComponent(this GameObject go, Type type)
	{
		return (Component)typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(type).Invoke(go, null);
	}

	/// <summary>An Animation on the object holding the named clips, each seconds long.</summary>
	public static Animation Anim(GameObject go, float seconds, params string[] clips)
	{
		Animation anim = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
		foreach (string clip in clips)
			anim.AddClip(new AnimationClip { length = seconds }, clip);
		return anim;
	}

	/// <summary>The clips started on ARVoice's speech channel (0) in order, as RunUntil notes them, and the errors logged.</summary>
	public static readonly List<string> heard = new List<string>();
	public static readonly List<string> errors = new List<string>();
	static AudioClip last;

	static CardKit()
	{
		Application.logMessageReceived += (m, s, t) => { if (t == LogType.Error) errors.Add(m); };
	}

	/// <summary>Starts heard and errors afresh.</summary>
	public static void Listen()
	{
		heard.Clear();
		errors.Clear();
		last = null;
	}

	/// <summary>Runs frames until the condition holds or maxSeconds pass, noting the clips heard; says whether it held.</summary>
	public static bool RunUntil(Func<bool> condition, float maxSeconds)
	{
		float end = Time.time + maxSeconds;
		GameObject voice = GameObject.Find("ARVoice");
		AudioSource speech = voice ? voice.GetComponent<AudioSource>() : null;
		while (true)
		{
			AudioClip now = speech && speech.isPlaying ? speech.clip : null;
			if (now != null && now != last)
				heard.Add(now.name);
			last = now;
			if (condition())
				return true;
			if (Time.time >= end)
				return false;
			Engine.Frame(1f / 30);
		}
	}
}
