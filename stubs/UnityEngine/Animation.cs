// Stand-in for the Unity engine (not Unity itself): legacy Animation and the Animator as state
// with time. Nothing moves a model here; the clips and states only keep their clocks.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, ClampForever = 8 }

	public class AnimationClip : Object
	{
		public float length = 1;
		public WrapMode wrapMode;
	}

	public class AnimationState
	{
		public string name;
		public float time, speed = 1, length;
		public bool enabled;
		public WrapMode wrapMode;
		internal AnimationState Copy() { return (AnimationState)MemberwiseClone(); }
	}

	public class Animation : Behaviour
	{
		List<AnimationState> states = new List<AnimationState>();
		Queue<string> queued = new Queue<string>();
		public WrapMode wrapMode;

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState s = new AnimationState();
			s.name = newName; s.length = clip.length; s.wrapMode = clip.wrapMode;
			states.RemoveAll(x => x.name == newName);
			states.Add(s);
		}

		public AnimationState this[string name] { get { return states.Find(s => s.name == name); } }
		public bool isPlaying { get { return states.Exists(s => s.enabled); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

		// Playing a clip that is already playing does not rewind it; the other clips stop.
		public bool Play(string name)
		{
			AnimationState s = this[name];
			if (s == null)
			{
				Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState o in states)
				if (o != s) { o.enabled = false; o.time = 0; }
			if (!s.enabled && s.speed < 0 && s.time <= 0) s.time = s.length;
			s.enabled = true;
			return true;
		}
		public void PlayQueued(string name)
		{
			if (isPlaying) queued.Enqueue(name);
			else Play(name);
		}
		public void Sample() { }

		internal override void Tick(float dt)
		{
			if (!enabled) return;
			foreach (AnimationState s in states)
			{
				if (!s.enabled) continue;
				s.time += s.speed * dt;
				bool loops = s.wrapMode == WrapMode.Loop || (s.wrapMode == WrapMode.Default && wrapMode == WrapMode.Loop);
				if (!loops && (s.time >= s.length || s.time < 0))
				{
					s.enabled = false;
					s.time = 0;
				}
			}
			if (!isPlaying && queued.Count > 0) Play(queued.Dequeue());
		}
		internal override void AfterCopy()
		{
			states = states.ConvertAll(s => s.Copy());
			queued = new Queue<string>();
		}
	}

	public struct AnimatorStateInfo
	{
		internal string state;
		internal float seconds;
		public bool IsName(string name) { return state == name; }
		// One per second spent in the state.
		public float normalizedTime { get { return seconds; } }
	}

	public class Animator : Behaviour
	{
		// Each layer has its own current state and clock.
		class Layer
		{
			internal string state = "", next;
			internal float seconds;
			internal Layer Copy() { return (Layer)MemberwiseClone(); }
		}
		Dictionary<int, Layer> layers = new Dictionary<int, Layer>();
		Dictionary<string, bool> bools = new Dictionary<string, bool>();

		Layer At(int layer)
		{
			Layer l;
			if (!layers.TryGetValue(layer, out l)) layers[layer] = l = new Layer();
			return l;
		}
		// As in Unity, the state played takes effect at the animator's next update (the last Play
		// wins); layer -1 is the base layer here.
		public void Play(string stateName, int layer = -1) { At(layer < 0 ? 0 : layer).next = stateName; }
		public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Layer l = At(layerIndex);
			AnimatorStateInfo info = new AnimatorStateInfo();
			info.state = l.state; info.seconds = l.seconds;
			return info;
		}
		public void Stop() { }
		internal override void Tick(float dt)
		{
			foreach (Layer l in layers.Values)
			{
				if (l.next != null && l.next != l.state)
				{
					l.state = l.next;
					l.seconds = 0;
				}
				l.next = null;
				if (enabled) l.seconds += dt;
			}
		}
		internal override void AfterCopy()
		{
			bools = new Dictionary<string, bool>(bools);
			Dictionary<int, Layer> copy = new Dictionary<int, Layer>();
			foreach (KeyValuePair<int, Layer> l in layers) copy[l.Key] = l.Value.Copy();
			layers = copy;
		}
	}
}
