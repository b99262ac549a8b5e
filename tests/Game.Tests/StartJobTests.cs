// Jobs: the start scene (Movies, UIGameLogo, DataTables, DataCache, NetworkRequestUtils) signing in through the SDK
// bridge and the game server (DES wire format) up to the scene load; the start's offline and unreachable-server waits;
// the scene flow through Global.LoadScene, the loading scene (UILoading) and Global.LoadNextLevel.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StartJobTests : EngineTest, IDisposable
	{
		// The billing host the code names (NetworkRequestUtils.Url_Billing); each test points it at its own port.
		const string BillingHost = "203.0.113.10";

		string m_loaded;

		public StartJobTests()
		{
			EngineHost.SceneLoaded += OnSceneLoaded;
			NetworkRequestUtils.UsingNetworkData = true;
			NetworkRequestUtils.Server = string.Empty;
			NetworkRequestUtils.Url_Ip = string.Empty;
			NetworkRequestUtils.loginKey = string.Empty;
			DataCache.m_dataLoadReady = false;
			DataCache.m_dataLoading = false;
			DataCache.UserName = string.Empty;
			DataCache.m_annoucements.Clear();
			UILoading.LOAD_SCENE = string.Empty;
		}

		public new void Dispose()
		{
			EngineHost.SceneLoaded -= OnSceneLoaded;
			EngineHost.HostMap.Remove(BillingHost);
			NetworkRequestUtils.UsingNetworkData = true;
			base.Dispose();
		}

		void OnSceneLoaded(string name)
		{
			if (m_loaded == null) m_loaded = name;
		}

		// The start scene as Host/Program.cs builds it; returns its state machine.
		static Movies BuildStartScene()
		{
			EngineHost.StartScene = "StartScene";
			new GameObject("UIManager").AddComponent<UIManager>();
			GameObject logo = new GameObject("UIGameLogo");
			logo.AddComponent<UIGameLogo>();
			Movies movies = logo.AddComponent<Movies>();
			logo.AddComponent<DataTables>();
			logo.AddComponent<DataCache>();
			new GameObject("NetworkRequestUtils").AddComponent<NetworkRequestUtils>();
			return movies;
		}

		[Fact]
		public void OnlineStartSignsInThroughSdkAndServerThenLoadsTheNextScene()
		{
			using (FakeGameServer server = new FakeGameServer())
			{
				EngineHost.HostMap[BillingHost] = server.Address;
				server.Replies["/billing/Account.php"] = "{\"server\":\"s1\",\"ip\":\"" + server.Address + "\",\"loginKey\":\"account-key\"}";
				server.Replies["/game/Login.php"] = "{\"uuid\":\"player-0001\",\"loginKey\":\"session-key\",\"serverTime\":\"1700000000\","
					+ "\"username\":\"Tester\",\"gold\":1234,\"lastWeekRanking\":7}";
				Movies movies = BuildStartScene();

				Assert.True(EngineHost.RunUntil(() => m_loaded != null, 900), "start never loaded a scene; state " + movies.m_state);
				Assert.Equal(Global.LoadSceneName, m_loaded);
				Assert.Equal(Movies.GameLogoState.GOTO_GAME, movies.m_state);
				Assert.Equal(Global.CharacterSceneName, UILoading.LOAD_SCENE);   // a new player goes to the character scene

				// Replies applied: session, identity, player state.
				Assert.Equal("s1", NetworkRequestUtils.Server);
				Assert.Equal("session-key", NetworkRequestUtils.loginKey);
				Assert.Equal("player-0001", DataCache.CurrentUuid);
				Assert.Equal("Tester", DataCache.UserName);
				Assert.Equal(1234, DataCache.CurrentPlayerInfo.GetRealGold());
				Assert.Equal(7, Global.lastWeekRanking);
				Assert.Equal("s1", UCGameSdk.zoneName);

				// What went over the wire, as the server decrypts it.
				Assert.Equal(new[] { "/billing/Account.php", "/game/Login.php" }, server.Paths());
				Dictionary<string, string> account = server.Fields("/billing/Account.php");
				Assert.DoesNotContain("loginType", account["(raw)"]);   // names and values travel ciphered
				Assert.Equal(Global.GetLoginType(), account["loginType"]);
				Assert.Equal(Global.GetUserId(), account["userid"]);
				Assert.Equal(Global.GetVersion(), account["version"]);
				Assert.Equal(Global.Md5Sum("0" + Global.GetLoginType() + Global.GetUserId() + NetworkRequestUtils.VerifyKey), account["v_code"]);
				Dictionary<string, string> login = server.Fields("/game/Login.php");
				Assert.Equal("account-key", login["loginKey"]);   // the key of the account reply rides along
				Assert.Equal(string.Empty, login["uuid"]);        // nothing stored yet on a first start
			}
		}

		[Fact]
		public void StartWaitsOfflineWithoutUserNameAndOnlineWithoutServer()
		{
			// Offline: the tables load, a local profile is read, and with no user name Movies waits at CHECK_USERNAME.
			NetworkRequestUtils.UsingNetworkData = false;
			DataTables.ReadTablesOver = false;
			Movies movies = BuildStartScene();
			Assert.True(DataTables.ReadTablesOver);
			Assert.NotEqual(string.Empty, DataTables.GetTextDataByID(921));
			Assert.True(EngineHost.RunUntil(() => movies.m_state == Movies.GameLogoState.CHECK_USERNAME, 600));
			Assert.True(DataCache.m_dataLoadReady);
			Assert.NotNull(DataCache.CurrentPlayerInfo);
			EngineHost.Step(60);
			Assert.Equal(Movies.GameLogoState.CHECK_USERNAME, movies.m_state);
			Assert.Null(m_loaded);

			// Online with nothing listening at the server's address: the account request fails, a red toast
			// (text 921) shows, and the start waits at CHECK_LISTENER.
			EngineHost.Reset();
			NetworkRequestUtils.UsingNetworkData = true;
			DataCache.m_dataLoadReady = false;
			DataCache.m_dataLoading = false;
			EngineHost.HostMap[BillingHost] = "127.0.0.1:" + FakeGameServer.FreePort();
			movies = BuildStartScene();
			string failText = DataTables.GetTextDataByID(921);
			Assert.True(EngineHost.RunUntil(() => WarningMessage._instance != null && ShowsText(failText), 900), "no failure toast");
			EngineHost.Step(60);
			Assert.Equal(Movies.GameLogoState.CHECK_LISTENER, movies.m_state);
			Assert.False(DataCache.m_dataLoadReady);
			Assert.False(DataCache.m_dataLoading);
			Assert.Null(m_loaded);
		}

		static bool ShowsText(string text)
		{
			foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(SpriteText)))
			{
				SpriteText t = (SpriteText)o;
				if (t.gameObject.activeInHierarchy && t.Text == text) return true;
			}
			return false;
		}

		[Fact]
		public void LoadSceneGoesThroughTheLoadingSceneToItsTarget()
		{
			Global.LoadScene(Global.ShopSceneName, UIShop.TapState.SKILLS);
			Assert.Equal(Global.ShopSceneName, UILoading.LOAD_SCENE);
			Assert.Equal(UIShop.TapState.SKILLS, Global.ShopInitState);
			EngineHost.Step();
			Assert.Equal(Global.LoadSceneName, m_loaded);

			// The loading scene's script loads the target by itself.
			m_loaded = null;
			UILoading loading = new GameObject("UILoading").AddComponent<UILoading>();
			loading.ICON = new GameObject("ICON");
			loading.ICONText = new GameObject("ICONText");
			loading.ICONText.AddComponent<SpriteText>();
			Assert.True(EngineHost.RunUntil(() => m_loaded != null, 30));
			Assert.Equal(Global.ShopSceneName, m_loaded);

			// Next level: one wave on, capped at the last wave; the revive count starts again.
			Global.SelectedWave = 5;
			Global.reviveCount = 2;
			Global.LoadNextLevel(true);
			Assert.Equal(6, Global.SelectedWave);
			Assert.Equal(0, Global.reviveCount);
			Assert.Equal(Global.WaveName, UILoading.LOAD_SCENE);
			Global.LoadNextLevel(false);
			Assert.Equal(6, Global.SelectedWave);
			Global.SelectedWave = Global.MAX_LEVEL_DOUBLE;
			Global.LoadNextLevel(true);
			Assert.Equal(Global.MAX_LEVEL_DOUBLE, Global.SelectedWave);
		}
	}

	// The game server as the start uses it: answers the listed paths with their JSON reply, DES on the wire like
	// NetworkRequestUtils, and keeps each request's decrypted form fields (the raw body under "(raw)").
	sealed class FakeGameServer : IDisposable
	{
		const string Key = "DES_KEY0";
		readonly HttpListener m_listener = new HttpListener();
		readonly ConcurrentQueue<KeyValuePair<string, Dictionary<string, string>>> m_requests = new ConcurrentQueue<KeyValuePair<string, Dictionary<string, string>>>();
		public readonly ConcurrentDictionary<string, string> Replies = new ConcurrentDictionary<string, string>();
		public readonly string Address;

		public FakeGameServer()
		{
			int port = FreePort();
			Address = "127.0.0.1:" + port;
			m_listener.Prefixes.Add("http://" + Address + "/");
			m_listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		public string[] Paths()
		{
			List<string> paths = new List<string>();
			foreach (KeyValuePair<string, Dictionary<string, string>> r in m_requests) paths.Add(r.Key);
			return paths.ToArray();
		}

		public Dictionary<string, string> Fields(string path)
		{
			foreach (KeyValuePair<string, Dictionary<string, string>> r in m_requests)
				if (r.Key == path) return r.Value;
			return null;
		}

		void Serve()
		{
			while (m_listener.IsListening)
			{
				HttpListenerContext context;
				try { context = m_listener.GetContext(); }
				catch (Exception) { return; }
				string body;
				using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
				Dictionary<string, string> fields = new Dictionary<string, string>();
				fields["(raw)"] = body;
				foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
				{
					string[] kv = pair.Split('=');
					fields[Des.DecryptDES(WebUtility.UrlDecode(kv[0]), Key)] = Des.DecryptDES(WebUtility.UrlDecode(kv.Length > 1 ? kv[1] : ""), Key);
				}
				string path = context.Request.Url.AbsolutePath;
				m_requests.Enqueue(new KeyValuePair<string, Dictionary<string, string>>(path, fields));
				string reply;
				if (Replies.TryGetValue(path, out reply))
				{
					byte[] bytes = Encoding.UTF8.GetBytes(Des.EncryptDES(reply, Key));
					context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				}
				else context.Response.StatusCode = 404;
				context.Response.Close();
			}
		}

		public void Dispose()
		{
			m_listener.Close();
		}
	}
}
