// Stand-in for the Unity engine (not Unity itself). The static class Engine is not Unity's API:
// it is the frame loop that Unity runs, driven here by the example and the tests (Frame, Run,
// Press/Move/Release of the mouse, Reset between tests). Time, Input, Screen, Application and
// Debug are the plain Unity statics that the cards read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static List<GameObject> objects = new List<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<InvokeCall> invokes = new List<InvokeCall>();
		static List<Object> doomed = new List<Object>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static Dictionary<GameObject, bool> visible = new Dictionary<GameObject, bool>();
		static HashSet<string> touching = new HashSet<string>();
		static GameObject pressed;
		static bool pressPending, releasePending;
		internal static int frame;
		internal static bool inEndOfFrame;

		internal class InvokeCall { internal MonoBehaviour owner; internal string method; internal double due; }

		/// <summary>Drops every object and sets the clock back to 0.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects) MarkDestroyed(go);
			objects.Clear(); coroutines.Clear(); invokes.Clear(); doomed.Clear(); visible.Clear(); touching.Clear();
			pressed = null; pressPending = releasePending = false;
			Input.Clear();
			frame = 0; Time.now = 0; Time.deltaTime = 0;
			Resources.Clear();
			Random.Reset();
		}

		/// <summary>Runs frames of 1/30 s for the given seconds of game time.</summary>
		public static void Run(float seconds)
		{
			int n = (int)Math.Round(seconds * 30);
			for (int i = 0; i < n; i++) Frame(1f / 30);
		}

		public static void Press(Vector3 screenPoint) { Input.mousePosition = screenPoint; pressPending = true; }
		public static void Move(Vector3 screenPoint) { Input.mousePosition = screenPoint; }
		public static void Release() { releasePending = true; }

		/// <summary>
		/// No FixedUpdate or physics step runs in this stub, unlike Unity, so FixedUpdate methods
		/// are never called.
		/// </summary>
		public static void Frame(float deltaTime)
		{
			frame++;
			Time.deltaTime = deltaTime;
			Time.now += deltaTime;
			Input.down = pressPending; Input.up = releasePending;
			if (pressPending) Input.held = true;
			if (releasePending) Input.held = false;
			pressPending = releasePending = false;
			if (Input.down) MouseDown();

			List<MonoBehaviour> scripts = Scripts();
			foreach (MonoBehaviour mb in scripts)
				if (mb.awoken && !mb.started && mb.isActiveAndEnabled && !mb.destroyed)
				{
					mb.started = true;
					Call(mb, "Start");
				}
			foreach (MonoBehaviour mb in scripts)
				if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) Call(mb, "Update");

			List<InvokeCall> due = invokes.FindAll(i => i.due <= Time.now + 1e-4);
			due.Sort((a, b) => a.due.CompareTo(b.due));
			foreach (InvokeCall call in due)
			{
				if (!invokes.Remove(call) || call.owner.destroyed) continue;
				Call(call.owner, call.method);
			}
			StepCoroutines(false);

			foreach (GameObject go in SceneObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray()) c.Tick(deltaTime);
			foreach (MonoBehaviour mb in Scripts())
				if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) Call(mb, "LateUpdate");

			Render();
			inEndOfFrame = true;
			StepCoroutines(true);
			inEndOfFrame = false;
			Triggers();
			if (Input.up && pressed != null)
			{
				Send(pressed, "OnMouseUp");
				pressed = null;
			}
			foreach (Object o in doomed.ToArray()) DestroyNow(o);
			doomed.Clear();
		}

		/// <summary>
		/// Only OnMouseDown and OnMouseUp are sent here; Unity's OnMouseDrag, OnMouseEnter,
		/// OnMouseOver and OnMouseExit never arrive.
		/// </summary>
		static void MouseDown()
		{
			Camera cam = Camera.main;
			RaycastHit hit;
			pressed = null;
			if (cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit))
			{
				pressed = hit.collider.gameObject;
				Send(pressed, "OnMouseDown");
			}
		}

		/// <summary>
		/// Visibility here depends only on whether the object's position lies inside Camera.main's
		/// view, and no Renderer is needed. Unity uses a renderer's bounds seen by any camera, and
		/// it calls OnWillRenderObject once per camera rather than once per frame.
		/// </summary>
		static void Render()
		{
			bool anyCamera = false;
			foreach (GameObject go in SceneObjects())
				foreach (Camera c in go.GetComponents<Camera>())
					if (c.isActiveAndEnabled) anyCamera = true;
			Camera main = Camera.main;
			foreach (GameObject go in SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				Renderer r = go.GetComponent<Renderer>();
				if (anyCamera && r != null && r.enabled) Send(go, "OnWillRenderObject");
				bool watches = false;
				foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
					if (FindMethod(mb.GetType(), "OnBecameVisible") != null || FindMethod(mb.GetType(), "OnBecameInvisible") != null) watches = true;
				if (!watches) continue;
				bool seen = false;
				if (main != null)
				{
					Vector3 v = main.WorldToViewportPoint(go.transform.position);
					seen = v.z > 0 && v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1;
				}
				bool was;
				visible.TryGetValue(go, out was);
				if (seen != was) Send(go, seen ? "OnBecameVisible" : "OnBecameInvisible");
				visible[go] = seen;
			}
		}

		/// <summary>
		/// A pair that stops overlapping just drops out of the set, so OnTriggerExit, which Unity
		/// sends, never comes. Overlap is tested on bounds once per frame.
		/// </summary>
		static void Triggers()
		{
			List<Collider> all = new List<Collider>();
			foreach (GameObject go in SceneObjects())
				if (go.activeInHierarchy)
					foreach (Collider c in go.GetComponents<Collider>())
						if (c.enabled) all.Add(c);
			HashSet<string> now = new HashSet<string>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					if (a.gameObject == b.gameObject) continue;
					if (a.GetComponentInParent<Rigidbody>() == null && b.GetComponentInParent<Rigidbody>() == null) continue;
					if (!a.Bounds().Intersects(b.Bounds())) continue;
					string key = a.GetHashCode() + ":" + b.GetHashCode();
					now.Add(key);
					string message = touching.Contains(key) ? "OnTriggerStay" : "OnTriggerEnter";
					if (!a.destroyed && !b.destroyed) Send(a.gameObject, message, b);
					if (!a.destroyed && !b.destroyed) Send(b.gameObject, message, a);
				}
			touching = now;
		}

		static void StepCoroutines(bool endOfFramePhase)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) c.done = true;
				if (c.Due(endOfFramePhase)) c.Step();
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.stack.Push(routine);
			coroutines.Add(c);
			c.Step();
			return c;
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
		{
			InvokeCall call = new InvokeCall();
			call.owner = owner; call.method = method; call.due = Time.now + delay;
			invokes.Add(call);
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + "::" + name;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length <= 1) { m = mi; break; }
			methods[key] = m;
			return m;
		}

		// Calls a Unity message on a script if it has it; a message written as a coroutine is started.
		static void Call(MonoBehaviour mb, string name, object arg = null)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null) return;
			try
			{
				object r = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { arg });
				if (r is IEnumerator) mb.StartCoroutine((IEnumerator)r);
			}
			catch (TargetInvocationException e) { LogException(e.InnerException); }
		}

		static void Send(GameObject go, string name, object arg = null)
		{
			foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
				if (mb.isActiveAndEnabled || name == "OnTriggerEnter" || name == "OnTriggerStay") Call(mb, name, arg);
		}

		/// <summary>
		/// Exceptions are logged as LogType.Error with the trace inside the message, whereas Unity
		/// logs them as LogType.Exception.
		/// </summary>
		internal static void LogException(Exception e) { Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }

		internal static void Register(GameObject go) { objects.Add(go); }
		internal static List<GameObject> SceneObjects() { return objects.FindAll(o => !o.destroyed); }
		static List<MonoBehaviour> Scripts()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in SceneObjects())
				if (go.activeInHierarchy) list.AddRange(go.GetComponents<MonoBehaviour>());
			return list;
		}

		// Awake the first time a script's object is active, then OnEnable.
		internal static void Awaken(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake");
			}
			if (c.destroyed || !c.gameObject.activeInHierarchy) return;
			Behaviour b = c as Behaviour;
			if (b != null && !b.enabled) return;
			if (mb != null) Call(mb, "OnEnable");
			c.OnActivation(true);
		}

		internal static void ActivationChanged(GameObject go, bool active)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c.destroyed || go.activeInHierarchy != active) continue;
				if (active) Awaken(c);
				else Disable(c);
			}
			foreach (Transform t in go.transform.children.ToArray())
				if (t.gameObject.activeSelf) ActivationChanged(t.gameObject, active);
		}

		static void Disable(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b != null && !b.enabled) return;
			if (c is MonoBehaviour) Call((MonoBehaviour)c, "OnDisable");
			c.OnActivation(false);
			foreach (Coroutine co in coroutines)
				if (co.owner == c) co.done = true;
		}

		internal static void EnabledChanged(Behaviour b, bool enabled)
		{
			if (enabled) Awaken(b);
			else
			{
				if (b is MonoBehaviour) Call((MonoBehaviour)b, "OnDisable");
				b.OnActivation(false);
			}
		}

		internal static void DestroyLater(Object o) { if (o) doomed.Add(o); }

		/// <summary>
		/// Destroying a Transform only marks it destroyed, so it then equals null while its object
		/// lives on; Unity refuses and logs an error instead.
		/// </summary>
		internal static void DestroyNow(Object o)
		{
			if (!o) return;
			GameObject go = o as GameObject;
			Component comp = o as Component;
			if (go != null)
			{
				if (go.activeInHierarchy) go.SetActive(false);
				foreach (Transform t in go.transform.children.ToArray()) DestroyNow(t.gameObject);
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				MarkDestroyed(go);
				objects.Remove(go);
			}
			else if (comp != null && !(comp is Transform))
			{
				if (comp.gameObject.activeInHierarchy) Disable(comp);
				comp.gameObject.components.Remove(comp);
				comp.destroyed = true;
			}
			else o.destroyed = true;
		}

		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components) c.destroyed = true;
			invokes.RemoveAll(i => i.owner.gameObject == go);
		}

		// Instantiate: copies the hierarchy and its components, pointing references inside the copy at the copies.
		internal static GameObject Clone(GameObject original)
		{
			// Every field is copied, private or not, and lists and non-Object arrays stay shared
			// with the original. Unity's Instantiate copies serialized fields by value and leaves
			// non-serialized fields at their initial values.
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(original, map);
			copy.name = original.name + "(Clone)";
			foreach (Object o in map.Values)
			{
				Component c = o as Component;
				if (c == null || c is Transform) continue;
				for (Type t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						object v = f.GetValue(c);
						Object ov = v as Object;
						if (ov != null && map.ContainsKey(ov)) f.SetValue(c, map[ov]);
						Array arr = v as Array;
						if (arr != null && typeof(Object).IsAssignableFrom(arr.GetType().GetElementType()))
						{
							Array na = (Array)arr.Clone();
							for (int i = 0; i < na.Length; i++)
							{
								Object e = na.GetValue(i) as Object;
								if (e != null && map.ContainsKey(e)) na.SetValue(map[e], i);
							}
							f.SetValue(c, na);
						}
					}
			}
			foreach (Object o in map.Values)
				if (o is GameObject) { ((GameObject)o).asset = false; Register((GameObject)o); }
			if (copy.activeInHierarchy) ActivationChanged(copy, true);
			return copy;
		}

		static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(original.name, true);
			map[original] = copy;
			map[original.transform] = copy.transform;
			copy.layer = original.layer;
			copy.tag = original.tag;
			if (!original.activeSelf) copy.SetActive(false);
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localRotation = original.transform.localRotation;
			copy.transform.localScale = original.transform.localScale;
			foreach (Component c in original.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component cc = (Component)c.Copy();
				cc.gameObject = copy;
				MonoBehaviour mb = cc as MonoBehaviour;
				if (mb != null) { mb.awoken = false; mb.started = false; }
				cc.AfterCopy();
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform t in original.transform.children)
			{
				GameObject child = CloneTree(t.gameObject, map);
				child.transform.SetParent(copy.transform);
				child.transform.localPosition = t.localPosition;
				child.transform.localRotation = t.localRotation;
				child.transform.localScale = t.localScale;
			}
			return copy;
		}
	}

	public static class Time
	{
		internal static double now;
		public static float deltaTime { get; internal set; }
		public static float time { get { return (float)now; } }
	}

	public enum KeyCode { Mouse0 = 323 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch { public TouchPhase phase; }

	public static class Input
	{
		internal static bool down, held, up;
		public static Vector3 mousePosition { get; internal set; }
		/// <summary>
		/// Buttons other than 0 always read false here, unlike Unity, which reports the right and
		/// middle buttons.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButton(int button) { return button == 0 && (held || down); }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Mouse0 && down; }
		// No touch screen here: the mouse is the only pointer.
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
		internal static void Clear() { down = held = up = false; mousePosition = Vector3.zero; }
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed at 1280 by 720, where Unity reports the real screen or window size.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	public static class Application
	{
		public static string persistentDataPath
		{
			get
			{
				// This is one shared folder under the system temp path, not Unity's
				// per-application folder.
				string path = Path.Combine(Path.GetTempPath(), "Games-persistentData");
				Directory.CreateDirectory(path);
				return path;
			}
		}
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		internal static void Log(string message, LogType type)
		{
			// Listeners get an empty stack trace here, where Unity passes the trace.
			Console.WriteLine((type == LogType.Log ? "" : type + ": ") + message);
			if (logMessageReceived != null) logMessageReceived(message, "", type);
		}
	}

	public enum LogType { Error = 0, Warning = 2, Log = 3 }

	public static class Debug
	{
		public static void Log(object message) { Application.Log(message == null ? "Null" : message.ToString(), LogType.Log); }
		public static void LogError(object message) { Application.Log(message == null ? "Null" : message.ToString(), LogType.Error); }
		internal static void LogWarning(object message) { Application.Log(message.ToString(), LogType.Warning); }
		// Nothing is drawn here.
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}
}
