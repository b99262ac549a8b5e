// Jobs: the start scene as the Host builds it (Movies, UIGameLogo, DataTables, DataCache, NetworkRequestUtils and their
// views) signing in through the SDK bridge and the game server's stand-in (DES wire format), creating the user name,
// up to the scene load; the start's offline and unreachable-server waits;
// the scene flow through Global.LoadScene, the loading scene (UILoading) and Global.LoadNextLevel.
using System;
using System.Diagnostics;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StartJobTests : EngineTest, IDisposable
	{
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
			EngineHost.HostMap.Remove(Program.GameServerHost);
			NetworkRequestUtils.UsingNetworkData = true;
			base.Dispose();
		}

		void OnSceneLoaded(string name)
		{
			if (m_loaded == null) m_loaded = name;
		}

		[Fact]
		public void OnlineStartSignsInThroughSdkAndServerCreatesTheUserNameThenLoadsTheNextScene()
		{
			string address;
			using (Process server = Program.StartGameServer(out address))
			{
				try
				{
					EngineHost.HostMap[Program.GameServerHost] = address;
					Movies movies = Program.BuildStartScene();

					// A new player: signed in, the player data loaded, the user-name panel shows. An empty name is
					// refused and the panel says why.
					Assert.True(EngineHost.RunUntil(() => Program.EnterUserName(movies, string.Empty), 900), "no user-name panel; state " + movies.m_state);
					Assert.Equal(Movies.GameLogoState.CHECK_USERNAME, movies.m_state);
					Assert.True(DataCache.m_dataLoadReady);
					SpriteText why = GameObject.Find("UserName(Clone)/NameBar/Text_Incorrect").GetComponent<SpriteText>();
					Assert.True(EngineHost.RunUntil(() => why.Text == DataTables.GetTextDataByID(972, TextDataEnum.INVALID), 300), "no refusal shown");
					Assert.Null(m_loaded);

					Assert.True(Program.EnterUserName(movies, "Tester"));
					Assert.True(EngineHost.RunUntil(() => m_loaded != null, 300), "start never loaded a scene; state " + movies.m_state);
					Assert.Equal(Global.LoadSceneName, m_loaded);
					Assert.Equal(Movies.GameLogoState.GOTO_GAME, movies.m_state);
					Assert.Equal(Global.CharacterSceneName, UILoading.LOAD_SCENE);   // a new player goes to the character scene

					// Replies applied: the server's address and session, the new account, its name.
					Assert.Equal(address, NetworkRequestUtils.Url_Ip);
					Assert.Equal("local", UCGameSdk.zoneName);
					Assert.NotEqual(string.Empty, NetworkRequestUtils.loginKey);
					Assert.True(DataCache.CurrentUuid.Length >= 8);
					Assert.Equal("Tester", DataCache.UserName);
				}
				finally
				{
					server.Kill();
				}
			}
		}

		[Fact]
		public void StartWaitsOfflineWithoutUserNameAndOnlineWithoutServer()
		{
			// Offline: the tables load, a local profile is read, and with no user name Movies waits at CHECK_USERNAME.
			NetworkRequestUtils.UsingNetworkData = false;
			DataTables.ReadTablesOver = false;
			Movies movies = Program.BuildStartScene();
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
			EngineHost.HostMap[Program.GameServerHost] = "127.0.0.1:" + Program.FreePort();
			movies = Program.BuildStartScene();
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
}
