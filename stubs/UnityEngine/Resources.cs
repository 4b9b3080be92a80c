// Stand-in for the Unity engine (not Unity itself): Resources.Load reads the project's Resources
// folder as copied beside the build ("<path>.prefab" lists the components of a blank object,
// "<path>.wav" is a sound), and LayerMask reads the project's layer settings.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset;
			if (!loaded.TryGetValue(path, out asset))
			{
				string file = Path.Combine(Folder, path);
				if (File.Exists(file + ".prefab")) asset = Prefab(path, file + ".prefab");
				else if (File.Exists(file + ".wav")) asset = Wav(path, file + ".wav");
				if (asset == null) return null;
				loaded[path] = asset;
			}
			return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
		}

		static GameObject Prefab(string path, string file)
		{
			GameObject go = new GameObject(Path.GetFileName(path), true);
			foreach (string line in File.ReadAllLines(file))
			{
				string typeName = line.Trim();
				if (typeName.Length == 0) continue;
				Type t = null;
				foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
					if ((t = a.GetType(typeName)) != null) break;
				if (t == null) throw new InvalidOperationException(file + ": no component type " + typeName);
				go.AddComponent(t);
			}
			return go;
		}

		// The length of a PCM WAV from its header: data bytes over bytes per second.
		static AudioClip Wav(string path, string file)
		{
			byte[] b = File.ReadAllBytes(file);
			int channels = BitConverter.ToInt16(b, 22), rate = BitConverter.ToInt32(b, 24), bits = BitConverter.ToInt16(b, 34);
			int pos = 12, data = 0;
			while (pos + 8 <= b.Length)
			{
				int size = BitConverter.ToInt32(b, pos + 4);
				if (b[pos] == 'd' && b[pos + 1] == 'a' && b[pos + 2] == 't' && b[pos + 3] == 'a') { data = size; break; }
				pos += 8 + size;
			}
			return AudioClip.Create(Path.GetFileName(path), data / (channels * bits / 8), channels, rate, false);
		}

		internal static void Clear() { loaded.Clear(); }
	}

	public static class LayerMask
	{
		static Dictionary<string, int> layers;
		// "<number> <name>" a line, from ProjectSettings/Layers.txt beside the build; -1 for an unknown name.
		public static int NameToLayer(string layerName)
		{
			if (layers == null)
			{
				layers = new Dictionary<string, int>();
				foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "Layers.txt")))
				{
					string[] parts = line.Trim().Split(new[] { ' ' }, 2);
					if (parts.Length == 2) layers[parts[1].Trim()] = int.Parse(parts[0]);
				}
			}
			int layer;
			return layers.TryGetValue(layerName, out layer) ? layer : -1;
		}
	}
}
