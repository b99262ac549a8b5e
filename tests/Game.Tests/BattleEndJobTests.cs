// Jobs of a wave's end. Offline: a won story wave banks its award, the gold picked up and its drops, raises the wave
// level and pays the achievements its reveal shows; a lost one offers a revive at a gem price rising with each revive,
// paid from the gems, and on a refusal shows the loss screen (UIGameManager, UIRevive, MissionManager); its buttons play
// on (the next wave after a win, the same after a loss) or open the shop. Online: the
// revive is asked of the game server (stubs/GameServer's Revive.php), whose revive count sets the next price. An endless
// run revives at the level's price and ends, on a refusal, with its board (EndlessLevel, EndlessLevelEnd). The shop's
// LAN search finds a host announcing on the loopback address and lists it to join (UIShop, LANBroadcastService).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class BattleEndJobTests : BattleScene, IDisposable
	{
		// The shop's level leaves its character generator set up for the next level, as across scenes; the lobby's
		// difficulty is the shop's, kept across scenes too.
		public new void Dispose()
		{
			UIShop.MultiDiffLeve = 0;
			CreateChar.ConfigReady = false;
			CreateChar.generator = null;
			base.Dispose();
		}

		GameObject View(string name, params string[] paths)
		{
			GameObject view = Scenes.Build(name, paths);
			view.transform.parent = prefabs.transform;
			return view;
		}

		// The HUD's views of a wave's end, as its scene holds them: the backdrops, the wave-end screen (given, or the
		// story one with what the code looks up) and the revive menu, whose buttons the dialog answers. The HUD's Start
		// is off (its other views are absent): the test does its part for these, with the material icons it loads.
		void EndViews(GameObject waveEnd = null)
		{
			if (waveEnd == null)
			{
				List<string> paths = new List<string> { "WaveEndText:SpriteText,UIPanel", "Text_ShopTip:SpriteText", "SpecialDrop/NoneLabel:SpriteText",
					"SpecialDrop/SpecialDropLabel:SpriteText", "UnlockBonus:UIPanel", "UnlockBonus/UnlockBonusIcon:PackedSprite", "UnlockBonus/UnlockBonusText:SpriteText" };
				foreach (string text in new[] { "WaveAward", "Collected", "PerfectAward", "CurTotal" })
				{
					paths.AddRange(new[] { text + "Text:SpriteText", text + "NumText:SpriteText" });
				}
				for (int i = 1; i <= 3; i++)
				{
					string drop = "SpecialDrop/SpecialDrop" + i;
					paths.AddRange(new[] { drop + ":EZScreenPlacement", drop + "/MaterialIcon:PackedSprite", drop + "/MaterialNum:SpriteText", drop + "/MaterialName:SpriteText",
						"Unlock" + i + "Text:SpriteText,UIPanel" });
				}
				foreach (string button in new[] { "StoreButton", "NextButton", "RetryButton" })
				{
					paths.AddRange(new[] { button + ":EZScreenPlacement,UIButton", button + "/Text:SpriteText" });
				}
				foreach (string sprite in new[] { "DownLight", "UpLight", "MiddleLight", "MaskUp", "MaskDown" })
				{
					paths.Add(sprite + ":PackedSprite");
				}
				waveEnd = View("WaveEnd", paths.ToArray());
			}
			ui.m_WaveEndPerfab = waveEnd;
			ui.m_pauseBgPerfab = View("PauseBg", ":PackedSprite");
			ui.m_finishedBgPerfab = View("FinishedBg", ":PackedSprite");
			ui.m_failBgPerfab = View("FailBg", ":PackedSprite");
			GameObject menu = View("ReviveMenu", "Dialog", "describe_TEXT:SpriteText", "Button_No:UIButton", "Button_OK:UIButton", "ButtonMoreRocks:UIButton",
				"ButtonMoreCoins:UIButton");
			UIRevive revive = menu.transform.FindChild("Dialog").gameObject.AddComponent<UIRevive>();
			revive.m_loadingPrefab = View("Connecting", "Text:SpriteText");
			foreach (string button in new[] { "Button_OK", "Button_No" })
			{
				UIButton tap = menu.transform.FindChild(button).GetComponent<UIButton>();
				tap.scriptWithMethodToInvoke = revive;
				tap.methodToInvoke = button == "Button_OK" ? "TapOK" : "TapNo";
			}
			ui.m_reviveMenu = menu;
			ui.InitEffect();
			ui.InitWaveEnd();
			ui.InitRevive();
			typeof(UIGameManager).GetField("m_materialCollect", BindingFlags.NonPublic | BindingFlags.Instance)
				.SetValue(ui, UnityEngine.Object.Instantiate(Resources.Load("UI/SHOP/Icon_Material")));
		}

		static Transform Live(string name)
		{
			return GameObject.Find(name + "(Clone)").transform;
		}

		static string Text(Transform view, string path)
		{
			return view.FindChild(path).GetComponent<SpriteText>().Text;
		}

		static bool Tap(Transform view, string button)
		{
			return view.FindChild(button).GetComponent<UIButton>().Click();
		}

		[Fact]
		public void WonWaveBanksItsAwardPickedUpGoldAndDropsRaisesTheWaveLevelAndPaysTheAchievementItShows()
		{
			Scene();
			EndViews();
			Character(Vector3.zero);
			Mission killAll;
			Missions(Mission.MissionType.KILL_ALL_ENEMY, true, out killAll);
			PlayerInfo player = DataCache.CurrentPlayerInfo;
			int gold = player.GetRealGold(), gems = player.GetRealSilicon(), energy = player.GetEnergy(), material = player.GetUpgradeMaterial(1);
			LevelInfo.AddGainGlod(30);
			// Every enemy of the wave is killed.
			ui.totalEnemyNum = ui.killedEnemyNum = 5;

			Assert.True(EngineHost.RunUntil(() => GameObject.Find("WaveEnd(Clone)") != null, 200));
			Transform end = Live("WaveEnd");
			int drop = Global.MaterialDrop[1];
			Assert.InRange(drop, 1, 2);
			Assert.Equal(gold + 100 + 30, player.GetRealGold());
			Assert.Equal(energy - 5, player.GetEnergy());
			Assert.Equal(material + drop, player.GetUpgradeMaterial(1));
			Assert.Equal(2, player.GetWaveLevel());
			Assert.Equal("Wave  1 Cleared", Text(end, "WaveEndText"));
			Assert.Equal("100", Text(end, "WaveAwardNumText"));
			Assert.Equal("30", Text(end, "CollectedNumText"));
			Assert.Equal("x" + drop, Text(end, "SpecialDrop/SpecialDrop1/MaterialNum"));
			Assert.True(Live("FinishedBg").gameObject.activeSelf);

			// The HUD runs its frames from the wave's end on (its absent views were read before). The reveal goes on frame
			// by frame to the achievements, the day's and the wave level's, shown one by one; each
			// dialog's button pays its reward.
			ui.enabled = true;
			gold = player.GetRealGold();
			foreach (AchievementManager.Achievement reached in new[] { AchievementManager.Achievement.Achievement_ClearAWave, AchievementManager.Achievement.Achievement_StartFromHere })
			{
				Assert.True(EngineHost.RunUntil(() => WarningDialog.Active.IsShowing, 300));
				Assert.StartsWith(AchievementManager.GetAchievementIdString(reached), Text(WarningDialog.Active.transform, "Type2/Text_Name"));
				Assert.True(Tap(WarningDialog.Active.transform, "Button"));
				gold += AchievementManager.AchievementRewardsCoins[(int)reached];
				gems += AchievementManager.AchievementRewardsGems[(int)reached];
				Assert.Equal(gold, player.GetRealGold());
				Assert.Equal(gems, player.GetRealSilicon());
				Assert.Equal(AchievementManager.AchievementStatus.HasGet, AchievementManager.GetAchievementStatus(reached));
			}
			Assert.True(EngineHost.RunUntil(() => !end.FindChild("NextButton").GetComponent<UIButton>().IsHidden(), 60));
			Assert.False(end.FindChild("Text_ShopTip").gameObject.activeSelf);
			// The left button plays on: the next wave, through the loading scene.
			Assert.Equal("Play On", Text(end, "RetryButton/Text"));
			Assert.True(Tap(end, "RetryButton"));
			EngineHost.Step();
			Assert.Equal(Global.LoadSceneName, Application.loadedLevelName);
			Assert.Equal(Global.WaveName, UILoading.LOAD_SCENE);
			Assert.Equal(2, Global.SelectedWave);
			NoScriptFailed();
		}

		[Fact]
		public void LostWaveOffersARevivePaidInGemsAtARisingPriceAndOnARefusalShowsTheLossScreen()
		{
			Scene();
			Global.SelectedWave = 2;
			Global.reviveCount = 0;
			EndViews();
			Actor hero = Character(Vector3.zero);
			Mission allDead;
			Missions(Mission.MissionType.ALL_CHARACTER_DIE, false, out allDead);
			PlayerInfo player = DataCache.CurrentPlayerInfo;
			player.SetSilicon(25);
			int energy = player.GetEnergy();
			EngineHost.Step();

			// The first revive costs 10 gems; the menu offers it, OK takes them and the hero stands again.
			hero.OnApplyDamage(1000);
			Assert.True(EngineHost.RunUntil(() => GameObject.Find("ReviveMenu(Clone)") != null, 5));
			Transform menu = Live("ReviveMenu");
			Assert.Equal("Revive for 10" + DataTables.GetTextDataByID(199) + "? You have 25.", Text(menu, "describe_TEXT"));
			Assert.True(Tap(menu, "Button_OK"));
			Assert.Equal(15, player.GetRealSilicon());
			Assert.Contains(hero.gameObject, level.m_currentCharObjects);
			Assert.Equal(hero.MaxHitpoint, hero.Hitpoint);
			EngineHost.Step(70);
			Assert.Equal(Mission.MissionState.InProgress, allDead.State);
			Assert.False(Global.isJustLose);

			// The second costs 20: with 15 gems the menu offers more gems instead; No ends the wave, lost.
			hero.OnApplyDamage(1000);
			Assert.True(EngineHost.RunUntil(() => menu.FindChild("ButtonMoreRocks").gameObject.activeSelf, 5));
			Assert.StartsWith("Revive for 20", Text(menu, "describe_TEXT"));
			Assert.False(menu.FindChild("Button_OK").gameObject.activeSelf);
			Assert.True(Tap(menu, "Button_No"));
			Assert.True(EngineHost.RunUntil(() => GameObject.Find("WaveEnd(Clone)") != null, 10));
			Assert.True(Global.isJustLose);
			Assert.Equal(15, player.GetRealSilicon());
			Assert.False(menu.gameObject.activeSelf);
			Transform end = Live("WaveEnd");
			Assert.Equal("Wave  2  Failed", Text(end, "WaveEndText"));
			Assert.Equal("0", Text(end, "WaveAwardNumText"));
			Assert.True(Live("FailBg").gameObject.activeSelf);
			Assert.Equal(energy - 5, player.GetEnergy());
			// The reveal ends with the buttons and, on a loss, the shop tip.
			ui.enabled = true;
			Assert.True(EngineHost.RunUntil(() => end.FindChild("Text_ShopTip").gameObject.activeSelf, 300));
			Assert.False(end.FindChild("RetryButton").GetComponent<UIButton>().IsHidden());
			// The left button plays the same wave again; the right one opens the shop instead.
			Assert.True(Tap(end, "RetryButton"));
			Assert.Equal(Global.WaveName, UILoading.LOAD_SCENE);
			Assert.Equal(2, Global.SelectedWave);
			Assert.True(Tap(end, "NextButton"));
			Assert.Equal(Global.ShopSceneName, UILoading.LOAD_SCENE);
			NoScriptFailed();
		}

		[Fact]
		public void OnlineReviveIsAskedOfTheGameServerWhoseReviveCountSetsTheNextPrice()
		{
			string address;
			using (Process server = Program.StartGameServer(out address))
			{
				try
				{
					Scene();
					Global.SelectedWave = 2;
					EndViews();
					// Online, at the game server's address as its account reply gives it.
					NetworkRequestUtils.UsingNetworkData = true;
					NetworkRequestUtils.Url_Ip = address;
					new GameObject("NetworkRequestUtils").AddComponent<NetworkRequestUtils>();
					Actor hero = Character(Vector3.zero);
					Mission allDead;
					Missions(Mission.MissionType.ALL_CHARACTER_DIE, false, out allDead);
					// Five revives already in this wave: the sixth costs 60 gems.
					Global.reviveCount = 5;
					DataCache.CurrentPlayerInfo.SetSilicon(60);
					EngineHost.Step();

					hero.OnApplyDamage(1000);
					Assert.True(EngineHost.RunUntil(() => GameObject.Find("ReviveMenu(Clone)") != null, 5));
					Assert.True(Tap(Live("ReviveMenu"), "Button_OK"));
					Assert.DoesNotContain(hero.gameObject, level.m_currentCharObjects);
					Assert.True(EngineHost.RunUntil(() => level.m_currentCharObjects.Contains(hero.gameObject), 3000), "no revive reply");
					// The server counts this battle's revives (its first here) and takes the price: the client keeps both.
					Assert.Equal(1, Global.reviveCount);
					Assert.Equal(60, DataCache.CurrentPlayerInfo.GetRealSilicon());

					// An endless run asks its own 20 gems, below the rising price: its OK asks the server too.
					new GameObject("EndlessLevel").AddComponent<EndlessLevel>();
					Global.reviveCount = 5;
					DataCache.CurrentPlayerInfo.SetSilicon(20);
					EngineHost.Step(70);
					hero.OnApplyDamage(1000);
					Assert.True(EngineHost.RunUntil(() => !level.m_currentCharObjects.Contains(hero.gameObject), 5));
					EngineHost.Step();
					Assert.True(Tap(Live("ReviveMenu"), "Button_OK"));
					Assert.True(EngineHost.RunUntil(() => level.m_currentCharObjects.Contains(hero.gameObject), 3000), "no endless revive reply");
					Assert.Equal(2, Global.reviveCount);
					NoScriptFailed();
				}
				finally
				{
					server.Kill();
				}
			}
		}

		[Fact]
		public void EndlessRunRevivesAtTheLevelsPriceAndEndsOnARefusalWithItsBoard()
		{
			Scene();
			EndlessLevel endless = new GameObject("EndlessLevel").AddComponent<EndlessLevel>();
			List<string> paths = new List<string> { "Text_HighScore:SpriteText", "Text_Gold:SpriteText", "RestartButton:UIButton" };
			foreach (string slot in new[] { "Player1", "Player2" })
			{
				foreach (string text in new[] { "Wave", "Kill", "Boss", "Time", "Combo", "Perfect", "Score" })
				{
					paths.Add(slot + "/Text_" + text + ":SpriteText");
				}
			}
			GameObject board = View("EndlessEnd", paths.ToArray());
			UIButton restart = board.transform.FindChild("RestartButton").GetComponent<UIButton>();
			restart.scriptWithMethodToInvoke = board.AddComponent<EndlessLevelEnd>();
			restart.methodToInvoke = "TapRestart";
			EndViews(board);
			Actor hero = Character(Vector3.zero);
			PlayerInfo player = DataCache.CurrentPlayerInfo;
			player.SetSilicon(20);

			// Wave 1 comes; the hero kills one of its enemies.
			Assert.True(EngineHost.RunUntil(() => level.m_currentEnemyActors.Count > 0, 60));
			Assert.Equal(1, endless.CurrentWave);
			EngineHost.Step();
			Actor enemy = level.m_currentEnemyActors[0];
			enemy.SetAttacker(hero.gameObject);
			enemy.OnApplyDamage(100000);

			// Down: the run holds, the menu asks the level's 20 gems; paid, the hero stands and the run goes on.
			hero.OnApplyDamage(100000);
			Assert.True(EngineHost.RunUntil(() => GameObject.Find("ReviveMenu(Clone)") != null, 5));
			EngineHost.Step();
			Assert.True(endless.IsWaveEnd);
			Transform menu = Live("ReviveMenu");
			Assert.True(Tap(menu, "Button_OK"));
			Assert.Equal(0, player.GetRealSilicon());
			Assert.False(endless.IsWaveEnd);
			Assert.Contains(hero.gameObject, level.m_currentCharObjects);

			// Down again with no gems: No ends the run, and its board shows the wave, the kill and the score, kept as
			// the record; Restart plays the endless map again.
			EngineHost.Step(70);
			hero.OnApplyDamage(100000);
			Assert.True(EngineHost.RunUntil(() => menu.FindChild("ButtonMoreRocks").gameObject.activeSelf, 5));
			Assert.True(Tap(menu, "Button_No"));
			Transform end = Live("EndlessEnd");
			Assert.True(end.gameObject.activeSelf);
			Assert.Equal("1", Text(end, "Player1/Text_Wave"));
			Assert.Equal("1", Text(end, "Player1/Text_Kill"));
			Assert.Equal("10", Text(end, "Player1/Text_Score"));
			Assert.False(end.FindChild("Player2").gameObject.activeSelf);
			Assert.Equal("10", Text(end, "Text_HighScore"));
			Assert.Equal(10, player.GetEndlessHighScoreSingle(UIShop.SingleDiffLeve));
			Assert.Equal(1, player.GetEndlessHighestWaveSingle(UIShop.SingleDiffLeve));
			Assert.True(Tap(end, "RestartButton"));
			EngineHost.Step();
			Assert.Equal(Global.LoadSceneName, Application.loadedLevelName);
			Assert.Equal("Scene2", UILoading.LOAD_SCENE);
			NoScriptFailed();
		}

		[Fact]
		public void LanSearchFindsAHostAnnouncingOnTheLoopbackAndListsItToJoin()
		{
			UIShop.Active = null;
			Global.ShopInitState = UIShop.TapState.WEAPON;
			UIShop shop = Scenes.Shop();
			// The lobby's views: the waiting message, and the search list with its panels.
			shop.m_EquipBG = Scenes.Build("EquipBG", ":UIPanel");
			shop.m_MultiPlayer_Host = Scenes.Build("MultiPlayerHost", "Hosting/Text:SpriteText");
			shop.m_MultiPlayer_Search = Scenes.Build("MultiPlayerSearch", "Items:UIPanel", "Items/ScrollList:UIScrollList", "Slider:UIPanel",
				"Slider/Button_Search:UIButton");
			shop.gameObject.SetActive(true);
			EngineHost.Step(60);
			DataCache.CurrentPlayerInfo.SetPlayerName("HOST");
			UIShop.MultiDiffLeve = 2;

			// The shop searches the LAN; a host on this machine announces its room meanwhile.
			shop.ShowLanSearch();
			new GameObject("Host").AddComponent<LANBroadcastService>().StartAnnounceBroadCasting();
			UIScrollList list = shop.m_MultiPlayer_Search.transform.FindChild("Items/ScrollList").GetComponent<UIScrollList>();
			Assert.True(EngineHost.RunUntil(() => list.Count > 0, 300));
			EngineHost.Step(60);
			Assert.Equal(1, list.Count);
			Transform host = list.GetItem(0).transform;
			Assert.Equal("HOST", Text(host, "Text_Name"));
			Assert.Equal("3", Text(host, "Difficulty/Text_num"));
			Assert.True(host.FindChild("Lock").GetComponent<PackedSprite>().IsHidden());
			Assert.Equal("127.0.0.1|" + Global.GameListenPort + "|2|", host.FindChild("ButtonJoin").GetComponent<UIButton>().ButtonStrParam);
			NoScriptFailed();
		}
	}
}
