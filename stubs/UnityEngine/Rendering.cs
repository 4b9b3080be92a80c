// Stand-in for the Unity engine (not Unity itself): cameras with a perspective projection,
// renderers, materials, textures, lights and particle systems as plain state. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public float depth;
		public int cullingMask = -1;
		public RenderTexture targetTexture;

		/// <summary>The enabled camera tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.SceneObjects())
					if (go.tag == "MainCamera" && go.activeInHierarchy)
						foreach (Camera c in go.GetComponents<Camera>())
							if (c.enabled) return c;
				return null;
			}
		}

		// CopyFrom also puts this camera where the other one is, as in Unity.
		public void CopyFrom(Camera other)
		{
			fieldOfView = other.fieldOfView; depth = other.depth; cullingMask = other.cullingMask; targetTexture = other.targetTexture;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
		}

		float Focal { get { return 1f / (float)Math.Tan(fieldOfView * Math.PI / 360); } }
		float Aspect { get { return (float)Screen.width / Screen.height; } }

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3((v.x * Focal / (Aspect * v.z) + 1) / 2, (v.y * Focal / v.z + 1) / 2, v.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
		Vector3 LocalDirection(Vector3 screen)
		{
			float nx = screen.x / Screen.width * 2 - 1, ny = screen.y / Screen.height * 2 - 1;
			return new Vector3(nx * Aspect / Focal, ny / Focal, 1);
		}
		public Ray ScreenPointToRay(Vector3 screen)
		{
			return new Ray(transform.position, transform.rotation * LocalDirection(screen));
		}
		// screen.z is the distance in front of the camera.
		public Vector3 ScreenToWorldPoint(Vector3 screen)
		{
			return transform.position + transform.rotation * (LocalDirection(screen) * screen.z);
		}
	}

	public class FlareLayer : Behaviour { }
	public class GUILayer : Behaviour { }

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] mats;
		// A renderer with no materials gets one of its own when first asked, as in Unity.
		Material[] Materials()
		{
			if (mats == null || mats.Length == 0) mats = new Material[] { new Material() };
			return mats;
		}
		public Material material { get { return Materials()[0]; } set { Materials()[0] = value; } }
		/// <summary>
		/// Both getters hand out the stored materials themselves. Unlike Unity, material makes no
		/// per-renderer copy of a shared material, and materials returns the array itself rather
		/// than a copy, so writing into it changes the renderer.
		/// </summary>
		public Material[] materials { get { return Materials(); } set { mats = value; } }
		// An instantiated renderer gets its own material instances.
		internal override void AfterCopy()
		{
			if (mats == null) return;
			mats = Array.ConvertAll(mats, m => m == null ? null : new Material(m));
		}
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class LineRenderer : Renderer { }

	public class Material : Object
	{
		Dictionary<string, object> props = new Dictionary<string, object>();
		public Material() { name = "Material"; props["_Color"] = Color.white; }
		public Material(Material source) { name = source.name; props = new Dictionary<string, object>(source.props); }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { props["_MainTex"] = value; } }
		public Texture GetTexture(string property) { object v; props.TryGetValue(property, out v); return v as Texture; }
		public void SetFloat(string property, float value) { props[property] = value; }
		internal float GetFloat(string property) { object v; return props.TryGetValue(property, out v) && v is float ? (float)v : 0; }
		public void SetVector(string property, Vector4 value) { props[property] = value; }
		public Vector4 GetVector(string property) { object v; return props.TryGetValue(property, out v) && v is Vector4 ? (Vector4)v : new Vector4(0, 0, 0, 0); }
		public void SetColor(string property, Color value) { props[property] = value; }
		internal Color GetColor(string property) { object v; return props.TryGetValue(property, out v) && v is Color ? (Color)v : new Color(0, 0, 0, 0); }
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		/// <summary>
		/// Only the active render texture is kept. ReadPixels ignores its rect and destination and
		/// copies no pixels, unlike Unity, which copies the rect into the texture at destX, destY.
		/// </summary>
		internal RenderTexture source;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		// Takes the active render texture's picture; Apply has nothing to upload here.
		public void ReadPixels(Rect rect, int destX, int destY) { source = RenderTexture.active; }
		public void Apply() { }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		/// <summary>
		/// The depth argument is ignored here; in Unity it sets the depth buffer's bits.
		/// </summary>
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1;
	}

	public class WindZone : Component
	{
		public float windMain = 1;
	}

	public static class RenderSettings
	{
		public static bool fog;
		public static float fogDensity = 0.01f;
	}

	public struct GradientColorKey
	{
		public Color color;
		public float time;
		public GradientColorKey(Color col, float time) { color = col; this.time = time; }
	}

	public struct GradientAlphaKey
	{
		public float alpha, time;
		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}

	public class Gradient
	{
		internal GradientColorKey[] colorKeys = new GradientColorKey[0];
		internal GradientAlphaKey[] alphaKeys = new GradientAlphaKey[0];
		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }
	}

	public class ParticleSystem : Component
	{
		bool playing;
		public float startSize = 1;
		internal MinMaxGradient lifetimeColor;
		internal MinMaxCurve lifetimeSize;

		public bool isPlaying { get { return playing && gameObject.activeInHierarchy; } }
		public void Play() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.playing = true; }
		public void Stop() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.playing = false; }

		public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }
		public SizeOverLifetimeModule sizeOverLifetime { get { return new SizeOverLifetimeModule(this); } }

		// Modules are handles onto their system, as in Unity: setting through a copy sets the system.
		public struct ColorOverLifetimeModule
		{
			ParticleSystem system;
			internal ColorOverLifetimeModule(ParticleSystem p) { system = p; }
			public MinMaxGradient color { get { return system.lifetimeColor; } set { system.lifetimeColor = value; } }
		}
		public struct SizeOverLifetimeModule
		{
			ParticleSystem system;
			internal SizeOverLifetimeModule(ParticleSystem p) { system = p; }
			public MinMaxCurve size { get { return system.lifetimeSize; } set { system.lifetimeSize = value; } }
		}
		public struct MinMaxCurve
		{
			public float constantMin, constantMax;
			public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }
		}
		public struct MinMaxGradient
		{
			public Gradient gradient;
			public static implicit operator MinMaxGradient(Gradient g) { MinMaxGradient m = new MinMaxGradient(); m.gradient = g; return m; }
		}
	}
}
