// The start: starts the game server's stand-in (stubs/GameServer) and points the game's server address at it,
// builds the start scene's objects with their scripts and views, as the engine would load them, runs frames,
// types the given user name when the user-name panel shows, prints the log and each scene load, and stops at
// the first scene load, Application.Quit or the time limit.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

public static class Program
{
	// The game server's host as the code names it.
	public static readonly string GameServerHost = new Uri(NetworkRequestUtils.Url_Billing).Host;

	public static int Main(string[] args)
	{
		int maxFrames = args.Length > 0 ? int.Parse(args[0]) : 3000;
		string userName = args.Length > 1 ? args[1] : null;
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
		// The hosts that the code names are pointed at other addresses: HOST_MAP="host=address[:port],...";
		// without it the game server's address goes to the stand-in, started here.
		string map = Environment.GetEnvironmentVariable("HOST_MAP");
		if (map == null)
		{
			string address;
			Process server = StartGameServer(out address);
			AppDomain.CurrentDomain.ProcessExit += (sender, e) => server.Kill();
			map = GameServerHost + "=" + address;
		}
		foreach (string pair in map.Split(','))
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

		Movies movies = BuildStartScene();
		int frame = 0;
		while (frame < maxFrames && loaded == null && !EngineHost.QuitRequested)
		{
			EngineHost.Step();
			frame++;
			if (userName != null && EnterUserName(movies, userName))
			{
				Console.WriteLine("[Host] typed the user name " + userName + " and pressed Button");
				userName = null;
			}
		}
		Console.WriteLine(loaded != null ? "[Host] stopped at scene load: " + loaded + " (its target: " + UILoading.LOAD_SCENE + ")"
			: EngineHost.QuitRequested ? "[Host] stopped: Application.Quit" : "[Host] stopped: frame limit " + maxFrames);
		return 0;
	}

	// The game server's stand-in in its own process, on a free local port, reading the Resources folder's tables;
	// returns once it listens.
	public static Process StartGameServer(out string address)
	{
		for (int attempt = 1; ; attempt++)
		{
			int port = FreePort();
			address = "127.0.0.1:" + port;
			ProcessStartInfo start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet");
			start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "GameServer.dll"));
			start.ArgumentList.Add(port.ToString());
			// The game's tables, from which it names the pieces that duel rivals wear.
			start.ArgumentList.Add(EngineHost.ResourcesPath);
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			// Its lines are passed on; the first one says it listens (a slow start under load is waited for).
			ManualResetEventSlim listening = new ManualResetEventSlim();
			Process server = new Process { StartInfo = start };
			server.OutputDataReceived += (sender, e) =>
			{
				if (e.Data == null) return;
				Console.WriteLine(e.Data);
				listening.Set();
			};
			server.Start();
			server.BeginOutputReadLine();
			while (!listening.Wait(100) && !server.HasExited) { }
			// Another program may take the port between the probe and the server's start: then another one is tried.
			if (listening.IsSet || attempt == 5)
			{
				return server;
			}
		}
	}

	public static int FreePort()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	// The start scene: its objects, the scripts on them, and the views its fields name (shipped in Resources/).
	public static Movies BuildStartScene()
	{
		// The game's scripts are looked up by name, as the engine does for a scene's components.
		System.Reflection.Assembly.Load("Assembly-CSharp");
		// The start scene is the build's level 0, where Application.LoadLevel(0) goes back.
		EngineHost.StartScene = "StartScene";
		new GameObject("UIManager").AddComponent("UIManager");
		GameObject logo = new GameObject("UIGameLogo");
		foreach (string script in new[] { "UIGameLogo", "Movies", "DataTables", "DataCache" })
		{
			logo.AddComponent(script);
		}
		NetworkRequestUtils network = (NetworkRequestUtils)new GameObject("NetworkRequestUtils").AddComponent("NetworkRequestUtils");
		network.NetworkProcessingPrefab = Resources.Load("LoadingNew/NetworkProcessing") as GameObject;
		logo.GetComponent<UIGameLogo>().m_BlackBg = Resources.Load("LoadingNew/BlackBg") as GameObject;
		Movies movies = logo.GetComponent<Movies>();
		movies.m_userNamePrefab = Resources.Load("LoadingNew/UserName") as GameObject;
		movies.m_annoucementPrefab = Resources.Load("LoadingNew/Announcement") as GameObject;
		movies.m_annoucementItem = Resources.Load("LoadingNew/AnnouncementItem") as GameObject;
		return movies;
	}

	// As a player at the user-name panel: taps NameBar, types the name, presses Button. False while no panel shows.
	public static bool EnterUserName(Movies movies, string name)
	{
		GameObject panel = GameObject.Find(movies.m_userNamePrefab.name + "(Clone)");
		if (panel == null)
		{
			return false;
		}
		UITextField nameBar = panel.transform.FindChild("NameBar").GetComponent<UITextField>();
		nameBar.Click();
		nameBar.Text = name;
		return panel.transform.FindChild("Button").GetComponent<UIButton>().Click();
	}
}
