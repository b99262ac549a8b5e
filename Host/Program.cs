// The start: builds the start scene's objects with their scripts, as the engine would load them,
// runs frames, prints the log and each scene load, and stops at the first scene load,
// Application.Quit or the time limit.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		int maxFrames = args.Length > 0 ? int.Parse(args[0]) : 3000;
		string root = AppContext.BaseDirectory;
		while (root != null && !File.Exists(Path.Combine(root, "Assembly-CSharp.csproj")))
		{
			root = Path.GetDirectoryName(root);
		}
		if (root != null)
		{
			EngineHost.ResourcesPath = Path.Combine(root, "Resources");
		}
		EngineHost.PlayerPrefsPath = Environment.GetEnvironmentVariable("HOST_PLAYERPREFS") ?? Path.Combine(Path.GetTempPath(), "game-host-playerprefs.txt");
		// The game server's address the code names is pointed at this machine: HOST_MAP="host=address[:port],...".
		foreach (string pair in (Environment.GetEnvironmentVariable("HOST_MAP") ?? "203.0.113.10=127.0.0.1").Split(','))
		{
			string[] kv = pair.Split('=');
			if (kv.Length == 2)
			{
				EngineHost.HostMap[kv[0].Trim()] = kv[1].Trim();
			}
		}
		EngineHost.LogWritten += line => Console.WriteLine(line);
		string loaded = null;
		EngineHost.SceneLoaded += name => { loaded = name; Console.WriteLine("[Scene] " + name); };

		// The game's scripts are looked up by name, as the engine does for a scene's components.
		System.Reflection.Assembly.Load("Assembly-CSharp");
		// The start scene (the build's level 0): its objects and the scripts on them; no scene fields are assigned.
		EngineHost.StartScene = "StartScene";
		new GameObject("UIManager").AddComponent("UIManager");
		GameObject logo = new GameObject("UIGameLogo");
		foreach (string script in new[] { "UIGameLogo", "Movies", "DataTables", "DataCache" })
		{
			logo.AddComponent(script);
		}
		new GameObject("NetworkRequestUtils").AddComponent("NetworkRequestUtils");

		int frame = 0;
		while (frame < maxFrames && loaded == null && !EngineHost.QuitRequested)
		{
			EngineHost.Step();
			frame++;
		}
		Console.WriteLine(loaded != null ? "[Host] stopped at scene load: " + loaded
			: EngineHost.QuitRequested ? "[Host] stopped: Application.Quit" : "[Host] stopped: frame limit " + maxFrames);
		return 0;
	}
}
