// Stand-in for UnityEngine.PlayerPrefs (Unity 4 API): typed key/value store kept in a JSON file at EngineHost.PlayerPrefsPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public sealed class PlayerPrefs
	{
		// key -> [kind ("int", "float" or "string"), value as invariant text]
		static Dictionary<string, string[]> s_values;
		static string s_loadedFrom;

		static Dictionary<string, string[]> Values
		{
			get
			{
				string path = EngineHost.PlayerPrefsPath;
				if (s_values == null || s_loadedFrom != path)
				{
					s_loadedFrom = path;
					s_values = new Dictionary<string, string[]>();
					if (File.Exists(path) && new FileInfo(path).Length > 0)
					{
						try
						{
							s_values = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(path)) ?? new Dictionary<string, string[]>();
						}
						catch (Exception e)
						{
							Debug.LogWarning("PlayerPrefs: cannot read " + path + ": " + e.Message);
						}
					}
				}
				return s_values;
			}
		}

		static void Put(string key, string kind, string value)
		{
			Values[key] = new string[] { kind, value };
			Save();
		}

		static string Get(string key, string kind)
		{
			string[] v;
			if (key != null && Values.TryGetValue(key, out v) && v != null && v.Length == 2 && v[0] == kind) return v[1];
			return null;
		}

		public static void SetInt(string key, int value) { Put(key, "int", value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Put(key, "float", value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Put(key, "string", value ?? ""); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			string v = Get(key, "int");
			return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
		}

		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			string v = Get(key, "float");
			return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
		}

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			string v = Get(key, "string");
			return v ?? defaultValue;
		}

		public static bool HasKey(string key) { return key != null && Values.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			if (key != null && Values.Remove(key)) Save();
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

		public static void Save()
		{
			string path = EngineHost.PlayerPrefsPath;
			Dictionary<string, string[]> values = Values;
			string dir = Path.GetDirectoryName(Path.GetFullPath(path));
			if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
			File.WriteAllText(path, JsonSerializer.Serialize(values));
		}
	}
}
