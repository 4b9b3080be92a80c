// A small working replacement for the DOTween library (not the real one), written from how src/ uses it.
using System;
using UnityEngine;

namespace DG.Tweening
{
	/// Shakes a transform's local position or rotation around where it was when the shake started.
	internal sealed class ShakeTween : Tweener
	{
		private readonly Transform transform;
		private readonly bool rotation;
		private readonly Vector3 strength;
		private readonly int segments;
		private readonly bool fadeOut;
		private Vector3 startPosition;
		private Quaternion startRotation;
		private bool hasStart;
		private int segment;
		private Vector3 previous;
		private Vector3 next;

		internal ShakeTween(Transform transform, bool rotation, float duration, Vector3 strength, int vibrato, bool fadeOut)
			: base(transform, duration)
		{
			this.transform = transform;
			this.rotation = rotation;
			this.strength = strength;
			this.fadeOut = fadeOut;
			segments = Math.Max(1, (int)Math.Round(vibrato * duration));
			RestartLoop();
		}

		internal override void Begin()
		{
			startPosition = transform.localPosition;
			startRotation = transform.localRotation;
			hasStart = true;
		}

		internal override void RestartLoop()
		{
			segment = -1;
			previous = Vector3.zero;
			next = Vector3.zero;
		}

		internal override void Apply(float p)
		{
			int current = Math.Min((int)(p * segments), segments - 1);
			while (segment < current)
			{
				segment++;
				previous = next;
				float scale = fadeOut ? 1f - (segment + 1) / (float)segments : 1f;
				next = segment == segments - 1 ? Vector3.zero : new Vector3(
					UnityEngine.Random.Range(-1f, 1f) * strength.x * scale,
					UnityEngine.Random.Range(-1f, 1f) * strength.y * scale,
					UnityEngine.Random.Range(-1f, 1f) * strength.z * scale);
			}
			float local = p * segments - current;
			Set(previous + (next - previous) * local);
		}

		internal override void ApplyEnd()
		{
			Set(Vector3.zero);
		}

		internal override void Rewind()
		{
			if (hasStart)
			{
				Set(Vector3.zero);
			}
		}

		internal override void SetFrom(bool relative)
		{
		}

		private void Set(Vector3 offset)
		{
			if (rotation)
			{
				transform.localRotation = startRotation * Quaternion.Euler(offset);
			}
			else
			{
				transform.localPosition = startPosition + offset;
			}
		}
	}

	public static class ShortcutExtensions
	{
		private static float Snap(float v, bool snapping)
			=> snapping ? (float)Math.Round(v) : v;

		private static Vector3 Snap(Vector3 v, bool snapping)
			=> snapping ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v;

		internal static Tweener Vector(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 end, float duration)
			=> new ValueTween<Vector3>(target, getter, setter, end, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);

		internal static Tweener Float(UnityEngine.Object target, Func<float> getter, Action<float> setter, float end, float duration)
			=> new ValueTween<float>(target, getter, setter, end, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);

		internal static Tweener Colour(UnityEngine.Object target, Func<Color> getter, Action<Color> setter, Color end, float duration)
		{
			return new ValueTween<Color>(target, getter, setter, end, duration,
				(a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t),
				(a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a));
		}

		private static Tweener Rotation(UnityEngine.Object target, Func<Quaternion> getter, Action<Quaternion> setter, Quaternion end, float duration)
			=> new ValueTween<Quaternion>(target, getter, setter, end, duration, (a, b, t) => Quaternion.Slerp(a, b, t), (a, b) => a * b);

		private static float Get(Vector3 v, int axis)
			=> axis == 0 ? v.x : axis == 1 ? v.y : v.z;

		private static Vector3 With(Vector3 v, int axis, float x)
			=> new Vector3(axis == 0 ? x : v.x, axis == 1 ? x : v.y, axis == 2 ? x : v.z);

		private static Tweener Axis(Transform target, bool local, int axis, float end, float duration, bool snapping)
		{
			if (local)
			{
				return Float(target, () => Get(target.localPosition, axis),
					x => target.localPosition = With(target.localPosition, axis, Snap(x, snapping)), end, duration);
			}
			return Float(target, () => Get(target.position, axis),
				x => target.position = With(target.position, axis, Snap(x, snapping)), end, duration);
		}

		private static Tweener ScaleAxis(Transform target, int axis, float end, float duration)
			=> Float(target, () => Get(target.localScale, axis), x => target.localScale = With(target.localScale, axis, x), end, duration);

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
			=> Vector(target, () => target.position, v => target.position = Snap(v, snapping), endValue, duration);

		public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
			=> Axis(target, false, 0, endValue, duration, snapping);

		public static Tweener DOMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
			=> Axis(target, false, 2, endValue, duration, snapping);

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
			=> Vector(target, () => target.localPosition, v => target.localPosition = Snap(v, snapping), endValue, duration);

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
			=> Axis(target, true, 0, endValue, duration, snapping);

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
			=> Axis(target, true, 1, endValue, duration, snapping);

		public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
			=> Axis(target, true, 2, endValue, duration, snapping);

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
			=> Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);

		public static Tweener DOScale(this Transform target, float endValue, float duration)
			=> DOScale(target, new Vector3(endValue, endValue, endValue), duration);

		public static Tweener DOScaleY(this Transform target, float endValue, float duration)
			=> ScaleAxis(target, 1, endValue, duration);

		public static Tweener DOScaleZ(this Transform target, float endValue, float duration)
			=> ScaleAxis(target, 2, endValue, duration);

		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
			=> DORotateQuaternion(target, Quaternion.Euler(endValue), duration);

		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
			=> DOLocalRotateQuaternion(target, Quaternion.Euler(endValue), duration);

		public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
			=> Rotation(target, () => target.rotation, q => target.rotation = q, endValue, duration);

		public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
			=> Rotation(target, () => target.localRotation, q => target.localRotation = q, endValue, duration);

		public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10,
			float randomness = 90, bool snapping = false, bool fadeOut = true)
		{
			// randomness and snapping are ignored: each axis offset is drawn uniformly within plus
			// or minus strength, whereas DOTween uses randomness to vary the shake direction and
			// snapping to round positions to whole numbers.
			return new ShakeTween(target, false, duration, strength, vibrato, fadeOut);
		}

		public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10,
			float randomness = 90, bool fadeOut = true)
		{
			// randomness is ignored here as well, unlike DOTween, where it varies the direction of
			// each shake.
			return new ShakeTween(target, true, duration, strength, vibrato, fadeOut);
		}

		/// Puts every tween on this object back to its start value and stops it; returns how many.
		public static int DORewind(this Component target, bool includeDelay = true)
			=> TweenManager.Rewind(target);

		public static Tweener DOColor(this Material target, Color endValue, float duration)
			=> Colour(target, () => target.color, c => target.color = c, endValue, duration);

		public static Tweener DOColor(this Material target, Color endValue, string property, float duration)
			=> Colour(target, () => target.GetColor(property), c => target.SetColor(property, c), endValue, duration);

		public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
			=> Float(target, () => target.GetFloat(property), x => target.SetFloat(property, x), endValue, duration);

		public static Tweener DOColor(this Light target, Color endValue, float duration)
			=> Colour(target, () => target.color, c => target.color = c, endValue, duration);
	}

	public static class ShortcutExtensions46
	{
		public static Tweener DOColor(this UnityEngine.UI.Image target, Color endValue, float duration)
			=> ShortcutExtensions.Colour(target, () => target.color, c => target.color = c, endValue, duration);
	}
}
