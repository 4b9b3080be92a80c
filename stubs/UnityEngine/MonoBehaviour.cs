// Stand-in for the Unity engine (not Unity itself): scripts, Invoke and coroutines, stepped by
// the frame loop in Engine.cs.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time); }
		public void CancelInvoke() { Engine.invokes.RemoveAll(i => i.owner == this); }
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine;
			try
			{
				routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value });
			}
			catch (System.ArgumentException e)
			{
				// As in Unity, an argument that doesn't fit the parameter stops the coroutine from starting.
				Debug.LogError("Failed to call coroutine '" + methodName + "': " + e.Message);
				return null;
			}
			return StartCoroutine(routine);
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine c in Engine.coroutines)
				if (c.owner == this) c.done = true;
		}
		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	/// <summary>
	/// Step treats this like yield null, so the coroutine resumes on the next frame rather than
	/// after a FixedUpdate as in Unity.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done, endOfFrame;
		internal int yieldFrame, eofFrame;
		internal double until;
		internal Coroutine waitFor;

		// Runs the routine up to its next yield and notes what it waits for.
		internal void Step()
		{
			waitFor = null; until = 0; endOfFrame = false;
			while (stack.Count > 0 && !done)
			{
				IEnumerator e = stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (System.Exception ex) { Engine.LogException(ex); done = true; return; }
				if (done) return;
				if (!more) { stack.Pop(); continue; }
				object y = e.Current;
				if (y is IEnumerator) { stack.Push((IEnumerator)y); continue; }
				yieldFrame = Engine.frame;
				if (y is WaitForSeconds) until = Time.now + ((WaitForSeconds)y).seconds;
				else if (y is Coroutine) waitFor = (Coroutine)y;
				else if (y is WaitForEndOfFrame)
				{
					endOfFrame = true;
					eofFrame = Engine.inEndOfFrame ? Engine.frame + 1 : Engine.frame;
				}
				return;
			}
			done = true;
		}

		internal bool Due(bool endOfFramePhase)
		{
			if (done || endOfFrame != endOfFramePhase) return false;
			if (endOfFrame) return Engine.frame >= eofFrame;
			if (Engine.frame <= yieldFrame) return false;
			if (waitFor != null) return waitFor.done;
			return Time.now + 1e-4 >= until;
		}
	}
}
