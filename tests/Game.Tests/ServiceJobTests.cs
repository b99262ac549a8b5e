// Jobs on the game's services: the profile saved in PlayerPrefs (PlayerInfo, Des), the server requests
// (NetworkRequestUtils), and the store callbacks (UcSdkAgent, NativeCodeListener).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ServiceJobTests : EngineTest, IDisposable
	{
		Process m_server;
		string m_loaded;

		public ServiceJobTests()
		{
			EngineHost.SceneLoaded += OnSceneLoaded;
		}

		public new void Dispose()
		{
			EngineHost.SceneLoaded -= OnSceneLoaded;
			if (m_server != null) m_server.Kill();
			EngineHost.HostMap.Remove(Program.GameServerHost);
			NetworkRequestUtils.UsingNetworkData = true;
			base.Dispose();
		}

		void OnSceneLoaded(string name)
		{
			if (m_loaded == null) m_loaded = name;
		}

		// The start scene as the Host builds it, signed in to the game server's stand-in as a new player.
		NetworkRequestUtils SignIn()
		{
			NetworkRequestUtils.UsingNetworkData = true;
			NetworkRequestUtils.Url_Ip = NetworkRequestUtils.loginKey = DataCache.UserName = string.Empty;
			DataCache.m_dataLoadReady = DataCache.m_dataLoading = false;
			string address;
			m_server = Program.StartGameServer(out address);
			EngineHost.HostMap[Program.GameServerHost] = address;
			Program.BuildStartScene();
			NetworkRequestUtils net = NetworkRequestUtils.Active;
			Assert.True(EngineHost.RunUntil(() => DataCache.m_dataLoadReady && net.GetCurrentRequestNumber() == 0, 900));
			return net;
		}

		// Steps frames and counts the requests that went out meanwhile.
		static int RequestsSent(NetworkRequestUtils net, int frames)
		{
			int sent = 0;
			WWW last = net.CurrentHttpRequest;
			for (int i = 0; i < frames; i++)
			{
				EngineHost.Step();
				if (net.CurrentHttpRequest != last) sent++;
				last = net.CurrentHttpRequest;
			}
			return sent;
		}

		[Fact]
		public void ProfileIsReadBackInAFreshProfileWithTheKeysKeptOnThisDevice()
		{
			NetworkRequestUtils.UsingNetworkData = false;
			PlayerInfo player = RulesJobTests.StartOffline();
			player.SetVolume(0f);
			player.SetRateStatus();
			player.SetSelectCharacterType(Global.CharIndex.Explode);
			player.SetFirstPayFlag(3);
			player.AddNewSkill(Global.CharIndex.Gunner, 4);
			player.AddNewWeapon(Global.CharIndex.Explode, "explode_B");
			player.AddGold(1000);
			DataCache.SaveUuid("a1b2c3");
			player.Save();

			DataCache.CurrentUuid = string.Empty;
			DataCache.Active.LoadPlayerInfo();
			DataCache.LoadUuid();
			PlayerInfo fresh = DataCache.CurrentPlayerInfo;
			Assert.NotSame(player, fresh);
			Assert.Equal(0f, fresh.GetVolume());
			Assert.Equal(0f, AudioListener.volume);
			Assert.True(fresh.m_rateStatus);
			Assert.Equal(Global.CharIndex.Explode, fresh.GetSelectCharacterType());
			Assert.True(fresh.GetFirstPayFlag(3));
			Assert.False(fresh.GetFirstPayFlag(5));
			Assert.Equal(new short[] { 4 }, fresh.GetNewSkill(Global.CharIndex.Gunner));
			Assert.Equal(new[] { "explode_B" }, fresh.GetNewWeapon(Global.CharIndex.Explode));
			Assert.Equal("a1b2c3", DataCache.CurrentUuid);
			// The uuid is stored ciphered; the account's progress (gold here) is the server's and is not kept.
			Assert.DoesNotContain("a1b2c3", File.ReadAllText(EngineHost.PlayerPrefsPath));
			Assert.Equal(Global.DefaultGold, fresh.GetRealGold());
		}

		[Fact]
		public void RequestsGoOutOneAtATimeAndTheirRepliesUpdateThePlayer()
		{
			NetworkRequestUtils net = SignIn();
			PlayerInfo player = DataCache.CurrentPlayerInfo;
			Global.battleTempKey = UILoading.LOAD_SCENE = string.Empty;
			Assert.True(player.IsFirstToGame());

			// A tutorial step, sent as TutorialManager sends it (no spinner): once it is done nothing stays pending.
			net.Request(NetworkRequestUtils.Url_Tutorial, null, DataCache.CurrentUuid, "0", "0");
			Assert.True(EngineHost.RunUntil(() => net.CurrentHttpRequest.isDone, 300));
			EngineHost.Step(2);
			Assert.Equal(0, net.GetCurrentRequestNumber());

			// Two requests in one frame, the daily bonus screen's and the resume refresh: only the first goes out.
			new GameObject("DailyBonus").AddComponent<DailyBonus>().HideAndDelDailyBonus();
			DataCache.Active.OnApplicationPause(false);
			Assert.Equal(1, net.GetCurrentRequestNumber());

			// The bonus reply, then the first game's: the battle key kept, the first-game flag cleared, the wave loads.
			Assert.True(EngineHost.RunUntil(() => UILoading.LOAD_SCENE == Global.WaveName, 600));
			Assert.NotEqual(string.Empty, Global.battleTempKey);
			Assert.False(player.IsFirstToGame());
			Assert.True(DataCache.Active.isRefreshingPlayerInfo);
		}

		[Fact]
		public void RequestIsSignedAndVersionErrorAndNeedLoginRepliesStopIt()
		{
			// The stand-in never sends these two replies, nor withholds one (null): a reply source of the test's own, in
			// the game's wire format.
			List<Dictionary<string, string>> received = new List<Dictionary<string, string>>();
			Queue<string> replies = new Queue<string>(new[] { "{\"versionError\":\"9.9\"}", "{\"url\":\"http://update.test/\"}", null, "{\"needLogin\":true}" });
			HttpListener listener = new HttpListener();
			string address = "127.0.0.1:" + Program.FreePort();
			listener.Prefixes.Add("http://" + address + "/");
			listener.Start();
			Task.Run(() =>
			{
				while (true)
				{
					HttpListenerContext context = listener.GetContext();
					Dictionary<string, string> fields = new Dictionary<string, string> { { "path", context.Request.Url.AbsolutePath } };
					foreach (string pair in new StreamReader(context.Request.InputStream).ReadToEnd().Split('&'))
					{
						string[] kv = pair.Split('=');
						fields[Des.DecryptDES(WebUtility.UrlDecode(kv[0]), "DES_KEY0")] = Des.DecryptDES(WebUtility.UrlDecode(kv[1]), "DES_KEY0");
					}
					lock (received) received.Add(fields);
					string next = replies.Dequeue();
					if (next == null) continue;
					byte[] reply = Encoding.UTF8.GetBytes(Des.EncryptDES(next, "DES_KEY0"));
					context.Response.OutputStream.Write(reply, 0, reply.Length);
					context.Response.Close();
				}
			});
			try
			{
				// In a later scene (the shop), with its objects.
				EngineHost.StartScene = "StartScene";
				Application.LoadLevel(Global.ShopSceneName);
				EngineHost.Step();
				m_loaded = null;
				new GameObject("UIManager").AddComponent<UIManager>();
				new GameObject("DataTables").AddComponent<DataTables>();
				NetworkRequestUtils net = new GameObject("NetworkRequestUtils").AddComponent<NetworkRequestUtils>();
				NetworkRequestUtils.UsingNetworkData = true;
				NetworkRequestUtils.Url_Ip = address;
				NetworkRequestUtils.loginKey = "key-1";
				bool answered = false;
				net.Request(NetworkRequestUtils.Url_RequestPlayerInfo, (done, text, parameters) => answered = true, "uuid-1");

				// Signed: each field ciphered, the parameters' MD5 with the verify key, the session key and version.
				Assert.True(EngineHost.RunUntil(() => WarningDialog._instance != null && WarningDialog._instance.IsShowing, 300));
				Dictionary<string, string> sent = received[0];
				Assert.Equal("/game/GetPlayerInfo.php", sent["path"]);
				Assert.Equal("uuid-1", sent["uuid"]);
				string sign = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes("uuid-1" + NetworkRequestUtils.VerifyKey)));
				Assert.Equal(sign.ToLowerInvariant(), sent["v_code"]);
				Assert.Equal("key-1", sent["loginKey"]);
				Assert.Equal(Global.GetVersion(), sent["version"]);

				// versionError: the dialog names the version; its button asks for the update address and opens it.
				WarningDialog dialog = WarningDialog.Active;
				SpriteText text = dialog.transform.FindChild("Type1/Text_Description").GetComponent<SpriteText>();
				UIButton button = dialog.transform.FindChild("Button").GetComponent<UIButton>();
				Assert.Equal(string.Format(DataTables.GetTextDataByID(926, TextDataEnum.INVALID), "9.9"), text.Text);
				button.Click();
				Assert.True(EngineHost.RunUntil(() => EngineHost.Log.Contains("[Log] Application.OpenURL: http://update.test/"), 300));
				Assert.Equal("/game/GetUpdateUrl.php", received[1]["path"]);
				Assert.False(answered);

				// No reply within the time-out: the request is dropped once, with its retry dialog, and nothing stays pending.
				typeof(NetworkRequestUtils).GetField("TimeOutDuration", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(net, 1f);
				net.Request(NetworkRequestUtils.Url_RequestPlayerInfo, (done, text2, parameters) => answered = done, "uuid-1");
				Assert.True(EngineHost.RunUntil(() => text.Text == DataTables.GetTextDataByID(922), 300));
				EngineHost.Step(5);
				Assert.Equal(0, net.GetCurrentRequestNumber());

				// Retried, it is answered needLogin: the dialog says so; its button logs out, back to the start scene.
				button.Click();
				Assert.True(EngineHost.RunUntil(() => text.Text == DataTables.GetTextDataByID(838, TextDataEnum.INVALID), 300));
				button.Click();
				Assert.True(EngineHost.RunUntil(() => m_loaded != null, 60));
				Assert.Equal("StartScene", m_loaded);
				Assert.Equal(string.Empty, NetworkRequestUtils.loginKey);
				Assert.False(answered);
			}
			finally
			{
				listener.Close();
			}
		}

		[Fact]
		public void UnpaidOrderCreditsNothingWhileThePurchaseFlagIsPolled()
		{
			NetworkRequestUtils net = SignIn();
			PlayerInfo player = DataCache.CurrentPlayerInfo;
			int gold = player.GetRealGold();
			int gems = player.GetRealSilicon();
			UcSdkAgent agent = UcSdkAgent.GetInstance();

			// An order that the SDK reports paid (the test's own call) before its own unpaid report: the agent asks the
			// server, which has not credited it, again every half second.
			string product = PurchaseManager.GetGemProductId(0);
			agent.Pay(6f, product);
			agent.PayDone("order-1", 6f);
			Assert.True(RequestsSent(net, 90) >= 3);
			Assert.DoesNotContain("[Log] finish pay", EngineHost.Log);

			// A new order, which the SDK reports unpaid: it ends so, and the polling stops.
			agent.Pay(6f, product);
			Assert.True(EngineHost.RunUntil(() => EngineHost.Log.Contains("[Log] finish pay"), 30));
			EngineHost.Step(30);
			Assert.Equal(0, RequestsSent(net, 60));

			// The store listener's poll asks on until the server reports the purchase.
			GameObject listener = new GameObject("NativeCodeListener");
			listener.AddComponent<NativeCodeListener>();
			listener.SendMessage("RequestPlayerInfo");
			Assert.True(RequestsSent(net, 60) >= 3);
			Assert.Equal(gold, player.GetRealGold());
			Assert.Equal(gems, player.GetRealSilicon());
		}
	}
}
