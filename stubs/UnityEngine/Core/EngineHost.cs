// Stand-in-only class (no Unity counterpart): lets a host program or a test run frames, set screen and input, set paths and read the log.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class EngineHost
	{
		static readonly object s_logLock = new object();
		static readonly List<string> s_log = new List<string>();
		static readonly Dictionary<string, string> s_hostMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		static readonly List<string> s_pendingClicks = new List<string>();
		static readonly List<string> s_activeClicks = new List<string>();
		static string s_resourcesPath;
		static string s_playerPrefsPath;
		static float s_deltaTime = 1f / 30f;
		static int s_frameCount;
		static bool s_hooked;

		static EngineHost()
		{
			Hook();
		}

		// Runs when the UnityEngine assembly is first used, so no log line is missed.
#pragma warning disable CA2255
		[System.Runtime.CompilerServices.ModuleInitializer]
#pragma warning restore CA2255
		internal static void Hook()
		{
			if (s_hooked) return;
			s_hooked = true;
			Debug.Written += OnLogWritten;
		}

		static void OnLogWritten(string line)
		{
			lock (s_logLock) s_log.Add(line);
			Action<string> h = LogWritten;
			if (h != null) h(line);
		}

		public static string ResourcesPath
		{
			get
			{
				if (s_resourcesPath == null) s_resourcesPath = DefaultResourcesPath();
				return s_resourcesPath;
			}
			set { s_resourcesPath = value; Resources.ClearCache(); }
		}

		static string DefaultResourcesPath()
		{
			string beside = Path.Combine(AppContext.BaseDirectory, "Resources");
			if (Directory.Exists(beside)) return beside;
			for (DirectoryInfo d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
			{
				string candidate = Path.Combine(d.FullName, "Resources");
				if (Directory.Exists(candidate) && File.Exists(Path.Combine(d.FullName, "Assembly-CSharp.csproj")))
					return candidate;
			}
			return beside;
		}

		public static string PlayerPrefsPath
		{
			get
			{
				if (s_playerPrefsPath == null) s_playerPrefsPath = Path.Combine(Path.GetTempPath(), "unity-standin-playerprefs.json");
				return s_playerPrefsPath;
			}
			set { s_playerPrefsPath = value; }
		}

		public static Dictionary<string, string> HostMap { get { return s_hostMap; } }

		public static float DeltaTime
		{
			get { return s_deltaTime; }
			set { s_deltaTime = value; }
		}

		public static int FrameCount { get { return s_frameCount; } }

		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++)
			{
				EngineLoop.RunFrame(s_deltaTime);
				s_frameCount++;
			}
		}

		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			if (condition()) return true;
			for (int i = 0; i < maxFrames; i++)
			{
				Step();
				if (condition()) return true;
			}
			return false;
		}

		public static void SetScreen(int width, int height)
		{
			Screen.width = width;
			Screen.height = height;
		}

		public static void SetMousePosition(Vector3 p) { Input.SetMousePosition(p); }
		public static void SetMouseButton(int button, bool down) { Input.SetMouseButton(button, down); }
		public static void SetKey(KeyCode key, bool down) { Input.SetKey(key, down); }
		public static void SetTouches(params Touch[] touches) { Input.SetTouches(touches); }

		// ---- GUI clicks ----

		public static void ClickGUIButton(string text)
		{
			lock (s_pendingClicks) s_pendingClicks.Add(text);
		}

		internal static void BeginGUIPass()
		{
			lock (s_pendingClicks)
			{
				s_activeClicks.AddRange(s_pendingClicks);
				s_pendingClicks.Clear();
			}
		}

		internal static void EndGUIPass()
		{
			s_activeClicks.Clear();
		}

		// For GUI.Button and kin: true once if the host clicked a button with this text (or image name) for this OnGUI pass.
		internal static bool ConsumeGUIClick(string textOrImageName)
		{
			if (textOrImageName == null) return false;
			return s_activeClicks.Remove(textOrImageName);
		}

		// ---- log and events ----

		public static List<string> Log { get { return s_log; } }

		public static event Action<string> LogWritten;
		public static event Action<string> SceneLoaded;

		internal static void RaiseSceneLoaded(string name)
		{
			Action<string> h = SceneLoaded;
			if (h != null) h(name);
		}

		// The scene the host builds itself at the start: the build's level 0, which Application.LoadLevel(0) loads.
		public static string StartScene { set { Application.SetStartScene(value); } }

		public static bool QuitRequested { get { return Application.s_quitRequested; } }

		public static void Reset()
		{
			EngineLoop.ResetAll();
			Resources.ClearCache();
			lock (s_logLock) s_log.Clear();
			lock (s_pendingClicks) s_pendingClicks.Clear();
			s_activeClicks.Clear();
			Input.Reset();
			Time.Reset();
			Screen.Reset();
			Application.ResetState();
			SystemsReset.ResetAll();
			s_frameCount = 0;
		}
	}
}
