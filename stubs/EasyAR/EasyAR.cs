// Plain stand-in for the EasyAR SDK (not the SDK): the camera device, image target, AR camera and
// video player behaviours that the cards name, as MonoBehaviours on the engine stand-in. There is
// no camera, tracking or decoding here; they keep the state that the cards set and read.
using System;
using System.IO;
using UnityEngine;

namespace EasyAR
{
	public class ImageTargetBaseBehaviour : MonoBehaviour
	{
		public Vector2 Size = new Vector2(1, 1);
	}

	public class CameraDeviceBaseBehaviour : MonoBehaviour
	{
		public Vector2 CameraSize = new Vector2(1280, 720);
	}

	public class ARCameraBaseBehaviour : MonoBehaviour
	{
		public enum CenterMode { FirstTarget, Camera, SpecificTarget, TARGET = FirstTarget, FIRST_TARGET = FirstTarget }
		public CenterMode WorldCenter;
	}

	public enum StorageType { App, Assets, Absolute }

	/// <summary>Decodes nothing: Open makes it ready when a file exists at Path.</summary>
	public class VideoPlayerBaseBehaviour : MonoBehaviour
	{
		public string Path;
		public StorageType Storage;
		public event EventHandler VideoReadyEvent;
		public event EventHandler VideoReachEndEvent;
		internal bool ready, playing;

		public void Open()
		{
			ready = File.Exists(Path);
			if (ready && VideoReadyEvent != null) VideoReadyEvent(this, EventArgs.Empty);
		}
		public bool Seek(int milliseconds) { return ready && milliseconds >= 0; }
		public bool Play() { playing = ready; return playing; }
		public void Stop() { playing = false; }
		public void Close() { ready = playing = false; }
	}
}
