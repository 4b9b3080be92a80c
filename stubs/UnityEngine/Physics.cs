// Stand-in for the Unity engine (not Unity itself): colliders for taps and triggers. Nothing
// falls or collides here; raycasts and trigger overlaps are worked out from the colliders' boxes.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		// The collider's shape in its object's space, as a box from min to max.
		internal virtual Vector3 Min() { return Vector3.zero; }
		internal virtual Vector3 Max() { return Vector3.zero; }

		internal Bounds Bounds()
		{
			Vector3 a = Min(), b = Max();
			Bounds r = new Bounds();
			for (int i = 0; i < 8; i++)
			{
				Vector3 p = transform.TransformPoint(new Vector3((i & 1) == 0 ? a.x : b.x, (i & 2) == 0 ? a.y : b.y, (i & 4) == 0 ? a.z : b.z));
				r.Add(p, i == 0);
			}
			return r;
		}

		// Distance along the ray to the collider's surface, or -1 when it misses.
		internal virtual float Hit(Ray ray)
		{
			Vector3 o = transform.InverseTransformPoint(ray.origin), d = transform.InverseTransformDirection(ray.direction);
			Vector3 min = Min(), max = Max();
			double t0 = 0, t1 = double.MaxValue;
			for (int axis = 0; axis < 3; axis++)
			{
				float oa = axis == 0 ? o.x : axis == 1 ? o.y : o.z, da = axis == 0 ? d.x : axis == 1 ? d.y : d.z;
				float lo = axis == 0 ? min.x : axis == 1 ? min.y : min.z, hi = axis == 0 ? max.x : axis == 1 ? max.y : max.z;
				if (Math.Abs(da) < 1e-9) { if (oa < lo || oa > hi) return -1; continue; }
				double a = (lo - oa) / da, b = (hi - oa) / da;
				if (a > b) { double s = a; a = b; b = s; }
				t0 = Math.Max(t0, a); t1 = Math.Min(t1, b);
				if (t0 > t1) return -1;
			}
			// A ray that starts inside the box keeps t0 at 0, so this stub reports a hit at the
			// ray's origin; Unity's Raycast does not detect colliders it starts inside.
			return (float)t0;
		}
	}

	internal struct Bounds
	{
		internal Vector3 min, max;
		internal void Add(Vector3 p, bool first)
		{
			if (first) { min = max = p; return; }
			min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
			max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
		}
		internal bool Intersects(Bounds o)
		{
			return min.x <= o.max.x && max.x >= o.min.x && min.y <= o.max.y && max.y >= o.min.y && min.z <= o.max.z && max.z >= o.min.z;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		internal override Vector3 Min() { return center - size / 2; }
		internal override Vector3 Max() { return center + size / 2; }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		internal override Vector3 Min() { return center - Vector3.one * radius; }
		internal override Vector3 Max() { return center + Vector3.one * radius; }
		internal override float Hit(Ray ray)
		{
			Vector3 o = transform.InverseTransformPoint(ray.origin) - center, d = transform.InverseTransformDirection(ray.direction);
			double a = Vector3.Dot(d, d), b = 2 * Vector3.Dot(o, d), c = Vector3.Dot(o, o) - radius * radius;
			double disc = b * b - 4 * a * c;
			if (disc < 0) return -1;
			double t = (-b - Math.Sqrt(disc)) / (2 * a);
			// Inside the sphere this falls back to the far root and still reports a hit, unlike
			// Unity.
			if (t < 0) t = (-b + Math.Sqrt(disc)) / (2 * a);
			return t < 0 ? -1 : (float)t;
		}
	}

	public class CharacterController : Collider
	{
		public Vector3 center = Vector3.zero;
		internal override Vector3 Min() { return center - new Vector3(0.5f, 1, 0.5f); }
		internal override Vector3 Max() { return center + new Vector3(0.5f, 1, 0.5f); }
		// Moves by the velocity for this frame along the ground; there is no gravity to fall by.
		public bool SimpleMove(Vector3 speed)
		{
			transform.position = transform.position + new Vector3(speed.x, 0, speed.z) * Time.deltaTime;
			// Always true here; Unity returns whether the controller is grounded.
			return true;
		}
	}

	public class Rigidbody : Component
	{
		public bool useGravity = true;
	}

	public struct RaycastHit
	{
		internal Collider hitCollider;
		internal Vector3 hitPoint;
		public Collider collider { get { return hitCollider; } }
		public Vector3 point { get { return hitPoint; } }
		public Transform transform
		{
			get
			{
				Rigidbody body = hitCollider.GetComponentInParent<Rigidbody>();
				return body != null ? body.transform : hitCollider.transform;
			}
		}
	}

	public static class Physics
	{
		/// <summary>The nearest enabled collider of an active object along the ray.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			float best = float.MaxValue;
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Collider c in go.GetComponents<Collider>())
				{
					// No layer is checked here, unlike Unity, whose default Raycast skips objects
					// on the Ignore Raycast layer.
					if (!c.enabled) continue;
					float t = c.Hit(ray);
					if (t < 0 || t >= best) continue;
					best = t;
					hitInfo.hitCollider = c;
					hitInfo.hitPoint = ray.origin + ray.direction * t;
				}
			}
			return hitInfo.hitCollider != null;
		}
	}
}
