// Stand-in for UnityEngine.Application (Unity 4 API): platform (Android), level loading at end of frame, Quit, paths and settings.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Application
	{
		static string s_loadedLevelName = "";
		static int s_loadedLevel;
		static readonly List<string> s_levels = new List<string>();
		static RuntimePlatform s_platform = RuntimePlatform.Android;
		internal static bool s_quitRequested;
		public static RuntimePlatform platform
		{
			get { return s_platform; }
			internal set { s_platform = value; }
		}

		/// <summary>
		/// Always false and always true here. Unity reports true for isEditor inside the Editor,
		/// and false for isPlaying there in edit mode.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }

		public static string loadedLevelName { get { return s_loadedLevelName; } }
		public static int loadedLevel { get { return s_loadedLevel; } }

		// The levels of this build are the start scene the host names (level 0), then the ones loaded so far
		// (no scene list exists outside Unity).
		public static int levelCount { get { return Math.Max(1, s_levels.Count); } }

		public static void LoadLevel(string name) { Request(name, -1, false); }
		public static void LoadLevel(int index) { Request(null, index, false); }
		public static AsyncOperation LoadLevelAsync(string levelName) { return Request(levelName, -1, false); }
		public static void LoadLevelAdditive(string name) { Request(name, -1, true); }
		public static void LoadLevelAdditive(int index) { Request(null, index, true); }

		static AsyncOperation Request(string name, int index, bool additive)
		{
			if (name == null)
			{
				if (index < 0 || index >= s_levels.Count)
				{
					Debug.LogError("Level '" + index + "' (-1) couldn't be loaded because it has not been added to the build settings.");
					return new AsyncOperation();
				}
				name = s_levels[index];
			}
			else
			{
				index = s_levels.IndexOf(name);
				if (index < 0)
				{
					// An unknown name is added as a new level and then loaded. Unity instead logs
					// an error for a scene that is not in the build settings.
					s_levels.Add(name);
					index = s_levels.Count - 1;
				}
			}
			return EngineLoop.RequestLevel(name, index, additive);
		}

		internal static void SetStartScene(string name)
		{
			s_levels.Clear();
			s_levels.Add(name);
			SetLoadedLevel(name, 0);
		}

		internal static void SetLoadedLevel(string name, int index)
		{
			s_loadedLevelName = name;
			s_loadedLevel = index;
		}

		public static void Quit()
		{
			s_quitRequested = true;
		}

		/// <summary>
		/// This only logs the URL. Unity opens it.
		/// </summary>
		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
		public static bool runInBackground { get; set; }

		// The machine's user-interface language (English when it names none).
		public static SystemLanguage systemLanguage
		{
			get
			{
				System.Globalization.CultureInfo c = System.Globalization.CultureInfo.CurrentUICulture;
				while (c.Parent != null && !c.Parent.Equals(System.Globalization.CultureInfo.InvariantCulture) && !c.Equals(c.Parent)) c = c.Parent;
				if (c.Equals(System.Globalization.CultureInfo.InvariantCulture)) return SystemLanguage.English;
				string english = c.EnglishName.Split(' ', '(')[0];
				SystemLanguage lang;
				if (Enum.TryParse(english, out lang)) return lang;
				return SystemLanguage.Unknown;
			}
		}

		internal static void ResetState()
		{
			s_loadedLevelName = "";
			s_loadedLevel = 0;
			s_levels.Clear();
			s_quitRequested = false;
		}
	}
}
