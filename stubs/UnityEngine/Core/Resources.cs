// Stand-in for UnityEngine.Resources (Unity 4 API): loads text files as TextAsset and plain-format .prefab files as GameObject templates from EngineHost.ResourcesPath.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public sealed class Resources
	{
		static readonly string[] s_textExtensions = { ".txt", ".bytes", ".json", ".xml", ".csv" };
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (string.IsNullOrEmpty(path)) return null;
			if (systemTypeInstance == null) systemTypeInstance = typeof(Object);
			string file = FindFile(path.Replace('\\', '/').Trim('/'));
			if (file == null) return null;
			Object asset;
			if (!s_cache.TryGetValue(file, out asset) || !asset)
			{
				asset = LoadFile(file);
				if (asset == null) return null;
				s_cache[file] = asset;
			}
			if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
			GameObject go = asset as GameObject;
			if (go != null && typeof(Component).IsAssignableFrom(systemTypeInstance))
				return go.GetComponent(systemTypeInstance);
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			ClearCache();
			AsyncOperation op = new AsyncOperation();
			op.Finish();
			return op;
		}

		internal static void ClearCache()
		{
			s_cache.Clear();
		}

		static Object LoadFile(string file)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			string name = Path.GetFileNameWithoutExtension(file);
			if (Array.IndexOf(s_textExtensions, ext) >= 0)
				return new TextAsset(name, File.ReadAllBytes(file));
			if (ext == ".prefab")
				return PrefabReader.Read(file);
			return null;
		}

		// The file "<path>.<ext>" under the Resources folder, matched without regard to case as Unity does.
		static string FindFile(string path)
		{
			string dir = EngineHost.ResourcesPath;
			if (dir == null || !Directory.Exists(dir)) return null;
			string[] parts = path.Split('/');
			for (int i = 0; i < parts.Length - 1; i++)
			{
				string next = Path.Combine(dir, parts[i]);
				if (!Directory.Exists(next))
				{
					next = null;
					foreach (string d in Directory.GetDirectories(dir))
						if (string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase)) { next = d; break; }
					if (next == null) return null;
				}
				dir = next;
			}
			string last = parts[parts.Length - 1];
			string found = null;
			foreach (string f in Directory.GetFiles(dir))
			{
				if (!string.Equals(Path.GetFileNameWithoutExtension(f), last, StringComparison.OrdinalIgnoreCase)) continue;
				string ext = Path.GetExtension(f).ToLowerInvariant();
				if (ext == ".meta") continue;
				if (Path.GetFileNameWithoutExtension(f) == last && (ext == ".prefab" || Array.IndexOf(s_textExtensions, ext) >= 0)) return f;
				if (found == null || Path.GetFileNameWithoutExtension(found) != last) found = f;
			}
			return found;
		}
	}
}
