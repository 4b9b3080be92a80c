// A small working replacement for the DOTween library (not the real one), written from how src/ uses it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
	internal static class CoreNamespace
	{
	}
}

namespace DG.Tweening.Plugins.Options
{
	internal static class OptionsNamespace
	{
	}
}

namespace DG.Tweening
{
	public enum Ease
	{
		Linear,
		InQuad,
		OutQuad,
		OutCubic,
		OutBack,
		OutBounce
	}

	public enum RotateMode
	{
		Fast
	}

	public delegate void TweenCallback();

	/// A running animation. Created by the DO... shortcuts and stepped by the hidden runner.
	public abstract class Tween
	{
		internal UnityEngine.Object target;
		internal float duration;
		internal float delay;
		internal Ease ease = Ease.OutQuad;
		internal int loops = 1;
		internal TweenCallback onComplete;
		internal bool started;
		/// False after SetAutoKill(false): the finished tween stays, at its end, until rewound.
		internal bool autoKill = true;
		internal bool complete;
		private float delayElapsed;
		private float elapsed;
		private int completedLoops;

		internal Tween(UnityEngine.Object target, float duration)
		{
			this.target = target;
			this.duration = duration;
			TweenManager.Add(this);
		}

		/// Reads the start value (once per tween).
		internal abstract void Begin();

		/// Sets the target for linear progress p in [0, 1).
		internal abstract void Apply(float p);

		/// Sets the exact end value.
		internal abstract void ApplyEnd();

		/// Puts the target back on its start value, if one is known.
		internal abstract void Rewind();

		internal abstract void SetFrom(bool relative);

		internal virtual void RestartLoop()
		{
		}

		/// Advances by dt seconds; returns true once the tween has finished.
		internal bool Step(float dt)
		{
			if (!started)
			{
				if (delay > 0f)
				{
					delayElapsed += dt;
					if (delayElapsed < delay)
					{
						return false;
					}
					dt = delayElapsed - delay;
				}
				started = true;
				Begin();
			}
			elapsed += dt;
			while (elapsed >= duration)
			{
				completedLoops++;
				if (loops >= 0 && completedLoops >= loops)
				{
					ApplyEnd();
					return true;
				}
				RestartLoop();
				if (duration <= 0f)
				{
					elapsed = 0f;
					ApplyEnd();
					return false;
				}
				elapsed -= duration;
			}
			Apply(elapsed / duration);
			return false;
		}

		internal static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.Linear:
					return t;
				case Ease.InQuad:
					return t * t;
				case Ease.OutCubic:
					t -= 1f;
					return t * t * t + 1f;
				case Ease.OutBack:
					const float s = 1.70158f;
					t -= 1f;
					return t * t * ((s + 1f) * t + s) + 1f;
				case Ease.OutBounce:
					if (t < 1f / 2.75f)
					{
						return 7.5625f * t * t;
					}
					if (t < 2f / 2.75f)
					{
						t -= 1.5f / 2.75f;
						return 7.5625f * t * t + 0.75f;
					}
					if (t < 2.5f / 2.75f)
					{
						t -= 2.25f / 2.75f;
						return 7.5625f * t * t + 0.9375f;
					}
					t -= 2.625f / 2.75f;
					return 7.5625f * t * t + 0.984375f;
				default:
					return -t * (t - 2f);
			}
		}
	}

	public abstract class Tweener : Tween
	{
		internal Tweener(UnityEngine.Object target, float duration) : base(target, duration)
		{
		}
	}

	/// Tweens one value read and written through a getter and setter.
	internal sealed class ValueTween<T> : Tweener
	{
		private readonly Func<T> getter;
		private readonly Action<T> setter;
		private readonly Func<T, T, float, T> lerp;
		private readonly Func<T, T, T> add;
		private T start;
		private T end;
		private bool hasStart;

		internal ValueTween(UnityEngine.Object target, Func<T> getter, Action<T> setter, T end, float duration,
			Func<T, T, float, T> lerp, Func<T, T, T> add) : base(target, duration)
		{
			this.getter = getter;
			this.setter = setter;
			this.end = end;
			this.lerp = lerp;
			this.add = add;
		}

		internal override void Begin()
		{
			if (!hasStart)
			{
				start = getter();
				hasStart = true;
			}
		}

		internal override void Apply(float p)
		{
			setter(lerp(start, end, Evaluate(ease, p)));
		}

		internal override void ApplyEnd()
		{
			setter(end);
		}

		internal override void Rewind()
		{
			if (hasStart)
			{
				setter(start);
			}
		}

		internal override void SetFrom(bool relative)
		{
			T current = getter();
			start = relative ? add(current, end) : end;
			end = current;
			hasStart = true;
			setter(start);
		}
	}

	/// The hidden component whose Update steps every tween, like the library does in Unity.
	internal sealed class DOTweenRunner : MonoBehaviour
	{
		private void Update()
		{
			if (TweenManager.IsRunner(this))
			{
				TweenManager.Step(Time.deltaTime);
			}
		}
	}

	internal static class TweenManager
	{
		private static DOTweenRunner runner;
		private static readonly List<Tween> tweens = new List<Tween>();

		internal static bool IsRunner(DOTweenRunner candidate)
			=> ReferenceEquals(candidate, runner);

		/// The live tween list; emptied when the runner was destroyed by an engine reset.
		private static List<Tween> Tweens
		{
			get
			{
				if (runner == null)
				{
					runner = null;
					tweens.Clear();
				}
				return tweens;
			}
		}

		internal static void Add(Tween tween)
		{
			List<Tween> list = Tweens;
			if (runner == null)
			{
				GameObject go = new GameObject("[DOTween]");
				runner = go.AddComponent<DOTweenRunner>();
			}
			list.Add(tween);
		}

		internal static void Step(float dt)
		{
			Exception failure = null;
			foreach (Tween tween in Tweens.ToArray())
			{
				if (!tweens.Contains(tween))
				{
					continue;
				}
				if (tween.target == null)
				{
					tweens.Remove(tween);
					continue;
				}
				if (tween.complete || !tween.Step(dt))
				{
					continue;
				}
				if (tween.autoKill)
				{
					tweens.Remove(tween);
				}
				tween.complete = true;
				if (tween.onComplete == null)
				{
					continue;
				}
				try
				{
					tween.onComplete();
				}
				catch (Exception e)
				{
					if (failure == null)
					{
						failure = e;
					}
				}
			}
			// An exception thrown by a callback is held until all other tweens have stepped, then
			// rethrown with its original stack; DOTween in its default safe mode instead catches
			// and logs such errors.
			if (failure != null)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
			}
		}

		internal static int Rewind(Component target)
		{
			if ((object)target == null)
			{
				return 0;
			}
			GameObject owner = target.gameObject;
			int count = 0;
			foreach (Tween tween in Tweens.ToArray())
			{
				bool match = ReferenceEquals(tween.target, target)
					|| (tween.target is Transform t && !ReferenceEquals(owner, null) && ReferenceEquals(t.gameObject, owner));
				if (!match)
				{
					continue;
				}
				// Rewound tweens are dropped for good and includeDelay plays no part; DOTween's
				// DORewind rewinds and pauses them so they can play again, and it matches only
				// tweens whose target is the given object, not the Transform of the same
				// GameObject.
				tweens.Remove(tween);
				if (tween.target != null)
				{
					tween.Rewind();
				}
				count++;
			}
			return count;
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}

		public static T From<T>(this T t) where T : Tween
		{
			return From(t, false);
		}

		public static T From<T>(this T t, bool isRelative) where T : Tween
		{
			if (t.target != null)
			{
				t.SetFrom(isRelative);
			}
			return t;
		}

		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
		{
			t.autoKill = autoKillOnCompletion;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops) where T : Tween
		{
			t.loops = loops == 0 ? 1 : loops;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			t.delay = delay;
			return t;
		}
	}
}
