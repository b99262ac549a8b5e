// Jobs of the menus, as the program joins them: the main menu (a hero picked, options, logout back to the start
// scene) and its leaderboard pages and prize tiers, online through the game server's stand-in once the start scene
// has signed the player in; the battle tutorial's and the shop guide's steps; a duel against another account of the
// stand-in: rivals listed, the duel started and fought, its result sent and applied.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using LitJson;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class MenuJobTests : EngineTest, IDisposable
	{
		Process m_server;
		string m_loaded;

		public MenuJobTests()
		{
			EngineHost.SceneLoaded += OnSceneLoaded;
			NetworkRequestUtils.UsingNetworkData = true;
			NetworkRequestUtils.Url_Ip = string.Empty;
			NetworkRequestUtils.loginKey = string.Empty;
			DataCache.m_dataLoadReady = DataCache.m_dataLoading = false;
			DataCache.UserName = string.Empty;
			UILoading.LOAD_SCENE = string.Empty;
		}

		public new void Dispose()
		{
			EngineHost.SceneLoaded -= OnSceneLoaded;
			EngineHost.HostMap.Remove(Program.GameServerHost);
			if (m_server != null) m_server.Kill();
			NetworkRequestUtils.UsingNetworkData = true;
			CreateChar.ConfigReady = false;
			CreateChar.generator = null;
			base.Dispose();
		}

		void OnSceneLoaded(string name)
		{
			m_loaded = name;
		}

		// The game server's stand-in, and a scene's request object pointed at it.
		void Server()
		{
			string address;
			m_server = Program.StartGameServer(out address);
			EngineHost.HostMap[Program.GameServerHost] = address;
			NetworkRequestUtils.Url_Ip = address;
			new GameObject("NetworkRequestUtils").AddComponent<NetworkRequestUtils>();
			EngineHost.Step();
		}

		// A request through the game's request code, waited for; its reply.
		static JsonData Send(string url, params string[] fields)
		{
			string reply = null;
			NetworkRequestUtils.Active.Request(url, (done, text, p) => reply = text, fields);
			Assert.True(EngineHost.RunUntil(() => reply != null, 300), "no reply from " + url);
			return JsonMapper.ToObject(reply);
		}

		// Another player signing in to the stand-in and naming itself; its uuid.
		static string Account(string name)
		{
			string uuid = Send(NetworkRequestUtils.Url_Login, string.Empty, string.Empty, string.Empty)["uuid"].ToString();
			Send(NetworkRequestUtils.Url_CreateUserName, uuid, name);
			return uuid;
		}

		// Online: other players sign in first, then this one through the start scene as the Host builds it, which
		// names the new player and loads the loading scene.
		void SignIn(int others)
		{
			Server();
			for (int i = 0; i < others; i++)
			{
				Account("Rival" + i);
			}
			UnityEngine.Object.Destroy(NetworkRequestUtils.Active.gameObject);
			EngineHost.Step();
			Movies movies = Program.BuildStartScene();
			Assert.True(EngineHost.RunUntil(() => Program.EnterUserName(movies, "Player"), 900), "no user-name panel");
			Assert.True(EngineHost.RunUntil(() => m_loaded != null, 300));
			Assert.Equal(Global.LoadSceneName, m_loaded);
		}

		static void Tap(float x, float y, TouchPhase phase = TouchPhase.Ended)
		{
			Touch touch = new Touch();
			touch.position = new Vector2(x, y);
			touch.phase = phase;
			EngineHost.SetTouches(touch);
			EngineHost.Step();
			EngineHost.SetTouches();
		}

		// Taps a button wired, as in the scene, to a script's method (with its string parameter), on a layer.
		static void Press(MonoBehaviour script, string method, string param = "", int layer = 0)
		{
			UIButton button = new GameObject(method).AddComponent<UIButton>();
			button.gameObject.layer = layer;
			button.scriptWithMethodToInvoke = script;
			button.methodToInvoke = method;
			button.strParam = param;
			Assert.True(button.Click());
		}

		static void NoScriptFailed()
		{
			Assert.DoesNotContain(EngineHost.Log, line => line.StartsWith("[Exception]"));
		}

		static string Text(GameObject root, string path)
		{
			return root.transform.FindChild(path).GetComponent<SpriteText>().Text;
		}

		// A scene's camera, request object, and level, which makes both heroes from their templates.
		static Camera Level()
		{
			GameObject cam = Scenes.Build("Main Camera", ":Camera,Animation");
			cam.tag = "MainCamera";
			new GameObject("NetworkRequestUtils").AddComponent<NetworkRequestUtils>();
			Scenes.Level().gameObject.SetActive(true);
			return cam.GetComponent<Camera>();
		}

		// The character scene: its level, which makes both heroes from their templates, its request object, and the
		// main menu with the views its fields name.
		static UICharacterSelect CharacterScene()
		{
			Level();

			GameObject go = new GameObject("UICharacterSelect");
			go.SetActive(false);
			UICharacterSelect menu = go.AddComponent<UICharacterSelect>();
			menu.VersionText = Scenes.Build("Version", ":SpriteText").GetComponent<SpriteText>();
			menu.BG = Scenes.Build("BG", ":PackedSprite");
			menu.TitleText = Scenes.Build("Title", "Text:SpriteText").transform.FindChild("Text").gameObject;
			menu.BottonBG = Scenes.Build("BottonBG", ":PackedSprite");
			menu.BottonBGMask = Scenes.Build("BottonBGMask", ":PackedSprite");
			menu.m_BottonGroup = Scenes.Build("BottonGroup");
			menu.m_buttonList = Scenes.Build("ButtonList", "About:EZScreenPlacement", "About/Text:SpriteText", "Achievement:EZScreenPlacement",
				"Achievement/Text:SpriteText", "Achievement/Notification/Text:SpriteText", "LeaderBoard:EZScreenPlacement", "LeaderBoard/Text:SpriteText",
				"Option:EZScreenPlacement", "Option/Text:SpriteText", "Home:EZScreenPlacement", "MfiDiscover:EZScreenPlacement");
			menu.m_ProfileUnlockGunPerfab = Scenes.Build("ProfileGunner");
			menu.m_ProfileUnlockExploadPerfab = Scenes.Build("ProfileExploder");
			menu.m_ProfileLockedPerfab = Scenes.Build("ProfileLocked");
			menu.m_OptionSubmenu = Scenes.Build("Option", ":UIPanel", "MusicButton:UIRadioBtn", "LanguageText:SpriteText", "MusicText:SpriteText", "LogoutButton");
			menu.m_SubmenuBG = Scenes.Build("SubmenuBG", "MaskDown:PackedSprite", "MaskUp:PackedSprite");
			List<string> about = new List<string> { "AboutManger/AboutTitle", "AboutManger/AboutText", "ThankPlayer", "SpecialThanks/SpecialThanksTitle" };
			foreach (string name in new[] { "CreditsTitle", "ArtWork", "ArtWorkName", "ArtWorkName2", "ArtWorkName3", "GameDesigner", "GameDesignerName",
				"GameDesignerName2", "Program", "ProgramName1", "ProgramName2", "Sound", "SoundName", "Translation", "TranslationName" })
			{
				about.Add("Credits/" + name);
			}
			about.AddRange(new[] { "SpecialThanks/Name1", "SpecialThanks/Name2", "SpecialThanks/Name3" });
			menu.m_AboutSubmenu = Scenes.Build("About", about.ConvertAll(path => path + ":SpriteText").ToArray());
			Scenes.Build("HiddenButton", ":BoxCollider").transform.parent = menu.m_AboutSubmenu.transform;
			menu.m_AboutScollList = Scenes.Build("AboutList", ":UIScrollList");
			menu.m_quieGameSubmenu = Scenes.Build("QuitGame");
			menu.m_achievementSubmenu = Scenes.Build("Achievements");
			menu.RewardScrollListPrefab = Scenes.Build("RewardList", ":UIScrollList");
			menu.m_backButton = Scenes.Build("Back", ":UIPanel");
			menu.SelectIndicatorPrefab = Scenes.Build("SelectIndicator");
			menu.m_leaderboardSubmenu = Scenes.Build("Leaderboard", "Arrow_L:EZScreenPlacement", "Arrow_R:EZScreenPlacement", "RewardViewButton:EZScreenPlacement");
			menu.LeaderboardScrollListPrefab = Scenes.Build("LeaderboardList", ":UIScrollList,EZScreenPlacement");
			menu.LeaderboardWeaponIconPrefab = Scenes.Build("WeaponIcon", ":EZScreenPlacement,MeshRenderer,PackedSprite");
			menu.LeaderboardTitleAll = Scenes.Build("TitleAll", "Frame");
			menu.LeaderboardTitleWeek = Scenes.Build("TitleWeek", "Frame");
			List<string> tiers = new List<string> { ":UIPanel" };
			for (int i = 1; i <= 8; i++)
			{
				tiers.AddRange(new[] { "Info" + i + "/RankingText:SpriteText", "Info" + i + "/GemNum:SpriteText", "Info" + i + "/GoldNum:SpriteText" });
			}
			menu.m_leaderboardBonusInfoSubmenu = Scenes.Build("BonusInfo", tiers.ToArray());
			go.SetActive(true);
			Assert.True(EngineHost.RunUntil(() => UICharacterSelect.Active == menu && LevelInfo.m_createDone, 60), "main menu not ready");
			EngineHost.Step();
			return menu;
		}

		[Fact]
		public void MainMenuPicksAHeroWithTwoTapsSetsOptionsAndLogsOutToTheStartScene()
		{
			SignIn(0);

			// A new player: the first tap on the left hero marks it, the second picks it and goes to the daily
			// bonus that is due.
			UICharacterSelect menu = CharacterScene();
			m_loaded = null;
			Tap(Screen.width / 4, Screen.height / 2);
			GameObject indicator = GameObject.Find("SelectIndicator(Clone)");
			Assert.Equal(LevelInfo.Active.GetCharObject(Global.CharIndex.Gunner).transform.position + new Vector3(0, 2.3f, -1), indicator.transform.position);
			Assert.Null(m_loaded);
			UICharacterSelect.SelectCharacterType = Global.CharIndex.Explode;
			Tap(Screen.width / 4, Screen.height / 2);
			Assert.Equal(Global.CharIndex.Gunner, UICharacterSelect.SelectCharacterType);
			Assert.Equal(Global.LoadSceneName, m_loaded);
			Assert.Equal(Global.DailyBonusSceneName, UILoading.LOAD_SCENE);

			// The bonus taken: the first game asks the server to start wave 1, and its battle key starts it.
			Global.SaveDailyBonus(0);
			Global.battleTempKey = string.Empty;
			menu = CharacterScene();
			m_loaded = null;
			Tap(Screen.width / 4, Screen.height / 2);
			Tap(Screen.width / 4, Screen.height / 2);
			Assert.True(EngineHost.RunUntil(() => m_loaded != null, 300), "no first game");
			Assert.Equal(Global.WaveName, UILoading.LOAD_SCENE);
			Assert.Equal(1, Global.SelectedWave);
			Assert.NotEqual(string.Empty, Global.battleTempKey);

			// Options: the menu gives way to them, music goes off and is kept; logout signs out and goes back to
			// the start scene, level 0.
			menu = CharacterScene();
			m_loaded = null;
			Press(menu, "ShowOption");
			Assert.True(menu.m_OptionSubmenu.activeSelf);
			Assert.False(menu.m_buttonList.activeSelf);
			Assert.Equal(DataTables.GetTextDataByID(100), Text(menu.m_OptionSubmenu, "MusicText"));
			Press(menu, "ChangeMusic");
			Assert.Equal(0f, AudioListener.volume);
			Assert.Equal(0f, DataCache.CurrentPlayerInfo.GetVolume());
			Assert.Equal(DataTables.GetTextDataByID(101), Text(menu.m_OptionSubmenu, "MusicText"));
			Assert.False(menu.m_OptionSubmenu.transform.FindChild("MusicButton").GetComponent<UIRadioBtn>().Value);
			Tap(Screen.width / 4, Screen.height / 2);
			Assert.Null(GameObject.Find("SelectIndicator(Clone)"));
			Press(menu, "Logout");
			EngineHost.Step();
			Assert.Equal("StartScene", m_loaded);
			Assert.False(DataCache.m_dataLoadReady);
			Assert.Equal(string.Empty, NetworkRequestUtils.loginKey);
			NoScriptFailed();
		}

		[Fact]
		public void LeaderboardShowsItsPagesAndTheWeeklyPrizeTiers()
		{
			// Eleven players signed in before this one, the twelfth.
			SignIn(11);
			UICharacterSelect menu = CharacterScene();
			GameObject board = menu.m_leaderboardSubmenu;
			Assert.True(menu.m_buttonList.transform.FindChild("LeaderBoard").gameObject.activeSelf);

			// The weekly board opens on its first page: ten rows from No. 1, this player's own row above them,
			// more to come on the right.
			Press(menu, "TryShowLeaderboard", "week");
			Assert.True(EngineHost.RunUntil(() => board.activeSelf, 300), "no leaderboard");
			UIScrollList list = board.transform.FindChild("ScrollList").GetComponent<UIScrollList>();
			Assert.Equal(10, list.Count);
			GameObject first = list.GetItem(0).transform.GetChild(0).gameObject;
			Assert.Equal("No. 1", Text(first, "RankingText"));
			Assert.Equal("RIVAL0", Text(first, "NameText"));
			Assert.Equal("No. 12", Text(GameObject.Find("Item_Leaderboard(Clone)"), "RankingText"));
			Assert.True(board.transform.FindChild("Arrow_R").gameObject.activeSelf);
			Assert.False(board.transform.FindChild("Arrow_L").gameObject.activeSelf);
			Assert.True(menu.LeaderboardTitleWeek.transform.FindChild("Frame").gameObject.activeSelf);

			// The next page holds the last two, with no page after it.
			Press(menu, "LeaderboardPageAdd");
			Assert.True(EngineHost.RunUntil(() => list.Count == 2, 300), "no second page");
			Assert.Equal("No. 11", Text(list.GetItem(0).transform.GetChild(0).gameObject, "RankingText"));
			Assert.Equal("PLAYER", Text(list.GetItem(1).transform.GetChild(0).gameObject, "NameText"));
			Assert.False(board.transform.FindChild("Arrow_R").gameObject.activeSelf);
			Assert.True(board.transform.FindChild("Arrow_L").gameObject.activeSelf);

			// The weekly prize tiers from the server, each shown as its ranks and prizes, the unused slots hidden.
			Press(menu, "ShowLeaderboardRewardView");
			GameObject tiers = menu.m_leaderboardBonusInfoSubmenu;
			Assert.True(EngineHost.RunUntil(() => Text(tiers, "Info1/GemNum") != string.Empty, 300), "no prize tiers");
			Assert.Equal("No. 1", Text(tiers, "Info1/RankingText"));
			Assert.Equal("No. 2-10", Text(tiers, "Info2/RankingText"));
			Assert.Equal("No. 11 and below", Text(tiers, "Info3/RankingText"));
			Assert.Equal("10000", Text(tiers, "Info1/GoldNum"));
			Assert.False(tiers.transform.FindChild("Info4").gameObject.activeSelf);

			// Their view takes the input until it closes. The all-time board has no prize tiers; back closes the board.
			Press(menu, "HideLeaderboardRewardView", layer: Global.UIFG_Layer);
			Press(menu, "TryShowLeaderboard", "all");
			Assert.True(EngineHost.RunUntil(() => !board.transform.FindChild("RewardViewButton").gameObject.activeSelf, 300), "no all-time board");
			Assert.True(menu.LeaderboardTitleAll.transform.FindChild("Frame").gameObject.activeSelf);
			Assert.Equal(10, list.Count);
			Press(menu, "HideSubmenu");
			Assert.False(board.activeSelf);
			Assert.True(menu.m_buttonList.activeSelf);
			NoScriptFailed();
		}

		// A tutorial view: its text child String, as the tutorials' dialog and pointer prefabs hold it.
		static GameObject Dialog(string name)
		{
			return Scenes.Build(name, "String:SpriteText");
		}

		static bool Shows(string name, string text)
		{
			GameObject go = GameObject.Find(name + "(Clone)");
			return go != null && go.activeSelf && go.transform.FindChild("String").GetComponent<SpriteText>().Text == text;
		}

		[Fact]
		public void TutorialAndShopGuideStepsWaitTheirReadingTimeEndOnATapAndAreKept()
		{
			// The shop scene, whose guide starts with the shop (offline), on its weapon tab; its views as the scene holds them.
			Global.ShopInitState = UIShop.TapState.WEAPON;
			UIShop shop = Scenes.Shop();
			new GameObject("NetworkRequestUtils").AddComponent<NetworkRequestUtils>();
			ShopGuideManager guide = new GameObject("ShopGuideManager").AddComponent<ShopGuideManager>();
			guide.m_dialog = Dialog("GuideDialog");
			guide.m_dialogSmall = Dialog("GuideDialogSmall");
			guide.m_dialogDismiss = Dialog("GuideDismiss");
			guide.m_pointerTabs = Scenes.Build("GuidePointerTabs");
			guide.m_pointerWeaponBounsAttck = Scenes.Build("GuidePointerBonus", "ShopGuidePointerCharacter:EZScreenPlacement");
			shop.gameObject.SetActive(true);
			EngineHost.Step();
			Assert.True(Shows("GuideDialog", DataTables.GetTextDataByID(179)));

			// A tap in the reading time does nothing; then the tap prompt shows and a tap goes on to the tabs step.
			Tap(10, 10, TouchPhase.Began);
			Assert.Equal(ShopGuideManager.ShopGuideIndex.ShopGuide_General, guide.Index);
			Assert.True(EngineHost.RunUntil(() => Shows("GuideDismiss", DataTables.GetTextDataByID(140)), 60), "no tap prompt");
			Tap(10, 10, TouchPhase.Began);
			Assert.True(Shows("GuideDialogSmall", DataTables.GetTextDataByID(180)));
			GameObject pointer = GameObject.Find("GuidePointerTabs(Clone)");
			EngineHost.Step(45);
			Tap(10, 10, TouchPhase.Began);
			Assert.False(pointer.activeSelf);
			Assert.Equal(new[] { true, true, true, false }, new List<bool>(DataCache.CurrentPlayerInfo.m_shopGuideStatus).GetRange(0, 4).ToArray());

			// Then the shop starts its weapon tab's step, kept too once tapped away.
			Assert.True(EngineHost.RunUntil(() => guide.Index == ShopGuideManager.ShopGuideIndex.ShopGuide_WeaponBounsAttck, 60), "no weapon tab step");
			Assert.True(Shows("GuideDialogSmall", DataTables.GetTextDataByID(294)));
			EngineHost.Step(45);
			Tap(10, 10, TouchPhase.Began);
			Assert.Equal(ShopGuideManager.ShopGuideIndex.ShopGuide_Invalid, guide.Index);
			Assert.True(DataCache.CurrentPlayerInfo.m_shopGuideStatus[(int)ShopGuideManager.ShopGuideIndex.ShopGuide_WeaponBounsAttck]);
			EngineHost.Step(60);
			Assert.Equal(ShopGuideManager.ShopGuideIndex.ShopGuide_Invalid, guide.Index);

			// The battle tutorial, as the first wave's level makes it. Out of battle the move step closes itself
			// after its reading time.
			TutorialManager tutorial = new GameObject("TutorialManager").AddComponent<TutorialManager>();
			tutorial.m_dialog = Dialog("TutorialDialog");
			tutorial.m_dialogLow = Dialog("TutorialDialogLow");
			tutorial.m_dialogDismiss = Dialog("TutorialDismiss");
			tutorial.m_handCombo = Scenes.Build("TutorialHandCombo");
			EngineHost.Step();
			tutorial.StartTutorial(TutorialManager.TutorialIndex.Tutorial_Move);
			Assert.True(Shows("TutorialDialog", DataTables.GetTextDataByID(124)));
			Assert.True(EngineHost.RunUntil(() => DataCache.CurrentPlayerInfo.m_tutorialStatus[0], 60), "move step not closed");
			Assert.False(tutorial.IsActive());

			// A third combo starts the combo step; another step waits for it, and an end in its reading time is
			// not taken; then a tap ends it, for good.
			LevelInfo level = new GameObject("LevelInfo").AddComponent<LevelInfo>();
			level.AddCombos(3);
			Assert.True(Shows("TutorialDialogLow", DataTables.GetTextDataByID(178)));
			pointer = GameObject.Find("TutorialHandCombo(Clone)");
			tutorial.StartTutorial(TutorialManager.TutorialIndex.Tutorial_Attack);
			tutorial.EndTutorial(TutorialManager.TutorialIndex.Tutorial_Combo);
			Assert.Equal(TutorialManager.TutorialIndex.Tutorial_Combo, tutorial.Index);
			Assert.True(EngineHost.RunUntil(() => Shows("TutorialDismiss", DataTables.GetTextDataByID(140)), 60), "no tap prompt");
			Tap(10, 10, TouchPhase.Began);
			Assert.False(tutorial.IsActive());
			Assert.False(pointer.activeSelf);
			Assert.Equal("1000100", string.Join("", Array.ConvertAll(DataCache.CurrentPlayerInfo.m_tutorialStatus, done => done ? "1" : "0")));
			level.AddCombos(3);
			Assert.False(tutorial.IsActive());
			NoScriptFailed();
		}

		// One mark per hero kind (Global.CharIndex), a line at x, at height y.
		static List<Transform> Marks(float x, float y = 0)
		{
			List<Transform> marks = new List<Transform>();
			for (int i = 0; i < 4; i++)
			{
				marks.Add(Scenes.Build("Mark").transform);
				marks[i].position = new Vector3(x, y, 2 * i - 3);
			}
			return marks;
		}

		[Fact]
		public void DuelListsTheRivalsStartsAgainstOneAndSendsAndAppliesItsResult()
		{
			// Another player signs in first and puts a shotgun and a combat cap on its gunner; then this player.
			Server();
			string rival = Account("Rival");
			Send(NetworkRequestUtils.Url_SetWeaponStatus, rival, "1", "girl_B_Shotgun_2", "3");
			Send(NetworkRequestUtils.Url_SetArmorStatus, rival, "1", "girl_combat_hat", "3");
			DataCache.SaveUuid(Account("Player"));

			// The shop scene with its duel views; the map's duel page asks the server for the rivals.
			UIShop shop = Scenes.Shop();
			NetworkRequestUtils.UsingNetworkData = true;
			shop.m_SelectMap.transform.FindChild("Duel").gameObject.AddComponent<UIPanel>();
			shop.m_SelectMap.transform.FindChild("Exchange").gameObject.AddComponent<UIPanel>();
			shop.m_panelDuelBig = Scenes.Build("PanelDuel", ":EZScreenPlacement", "Fg:UIPanel", "Fg/Text:SpriteText", "Fg/Credit:SpriteText", "Fg/ButtonExchange", "Fg/ButtonRank");
			shop.m_duelItemBig = Scenes.Build("Item_Duel", ":EZScreenPlacement", "NameText:SpriteText", "RankingText:SpriteText", "Bg", "BgSelf", "MyRankingText",
				"RestoreText:SpriteText", "StathamBattlePointText:SpriteText", "StalloneBattlePointText:SpriteText", "ButtonDuel:UIButton");
			shop.gameObject.SetActive(true);
			EngineHost.Step(60);
			Press(shop, "NextGroup");
			EngineHost.Step();
			Press(shop, "SelectMap", "1");
			UIScrollList list = shop.m_SelectMap.transform.FindChild("Duel/ScrollList").GetComponent<UIScrollList>();
			Assert.True(EngineHost.RunUntil(() => list.Count == 2, 300), "no rivals");

			// The rival ranks first and can be challenged; this player's own row cannot.
			GameObject first = list.GetItem(0).transform.GetChild(0).gameObject;
			GameObject mine = list.GetItem(1).transform.GetChild(0).gameObject;
			Assert.Equal("Rival", Text(first, "NameText"));
			Assert.Equal("No. 1", Text(first, "RankingText"));
			Assert.True(mine.transform.FindChild("BgSelf").gameObject.activeSelf);
			Assert.False(mine.transform.FindChild("ButtonDuel").gameObject.activeSelf);
			Assert.True(first.transform.FindChild("ButtonDuel").GetComponent<UIButton>().Click());

			// No free duel is left today (the stand-in gives none): the dialog asks for the price, then the server
			// starts the duel, whose scene loads with the rival's gear.
			m_loaded = null;
			Assert.Equal(string.Format(DataTables.GetTextDataByID(959), 0), Text(WarningDialog.Active.gameObject, "Type1/Text_Description"));
			Assert.True(WarningDialog.Active.transform.FindChild("Button").GetComponent<UIButton>().Click());
			Assert.True(EngineHost.RunUntil(() => m_loaded != null, 300), "no duel");
			Assert.Equal(Global.DuelSceneName, UILoading.LOAD_SCENE);
			Assert.Equal(rival, Global.duelRivalUuid);
			string startKey = Global.duelTempKey;
			Assert.Equal(new[] { 5, 5, 9, 17 }, Duel.enemyGunner);
			Assert.Equal(new[] { 13, 25, 33, 41 }, Duel.enemyExplode);

			// The duel scene: the heroes and copies of them in the rival's gear walk in, the heroes up onto a step, and the
			// countdown runs.
			Camera cam = Level();
			GameObject go = new GameObject("Duel");
			go.SetActive(false);
			Duel duel = go.AddComponent<Duel>();
			duel.MainCamera = cam;
			duel.MyselfStartPos = Marks(-8);
			duel.MyselfEndPos = Marks(-3, 0.5f);
			duel.EnemyStartPos = Marks(8);
			duel.EnemyEndPos = Marks(3);
			duel.m_countdown_1 = Scenes.Build("1");
			duel.m_countdown_2 = Scenes.Build("2");
			duel.m_countdown_3 = Scenes.Build("3");
			duel.m_countdown_go = Scenes.Build("Go");
			duel.m_countdown_bg = Scenes.Build("CountdownBg");
			duel.m_win = Scenes.Build("Win");
			duel.m_lose = Scenes.Build("Lose");
			duel.HpBarPrefab = Scenes.Build("HpBar", ":EZScreenPlacement", "Hp:PackedSprite", "HpHurtBg:PackedSprite", "HpLittle:PackedSprite");
			go.SetActive(true);
			Assert.True(EngineHost.RunUntil(() => duel.Ready, 900), "no duel started");
			Actor rivalGunner = LevelInfo.Active.m_currentEnemyActors.Find(a => a.m_characterType == Global.CharIndex.Gunner);
			Assert.Equal("girl_B_Shotgun_2", rivalGunner.GetEquip(Actor.EquipEnum.Weapon).name);
			Assert.Equal("girl_combat_hat", rivalGunner.GetEquip(Actor.EquipEnum.Hat).name);

			// This player's heroes win; the result goes to the server, whose reply is applied, and the shop comes back.
			foreach (Actor copy in LevelInfo.Active.m_currentEnemyActors)
			{
				copy.SetAttacker(LevelInfo.Active.m_currentCharObjects[0]);
				copy.OnApplyDamage(100000);
			}
			Assert.True(EngineHost.RunUntil(() => duel.m_win.activeSelf, 300), "no win shown");
			Assert.False(duel.m_lose.activeSelf);
			Assert.Equal(string.Empty, Global.duelRivalUuid);
			Assert.NotEqual(startKey, Global.duelTempKey);
			m_loaded = null;
			Assert.True(EngineHost.RunUntil(() => m_loaded != null, 120), "no way back");
			Assert.Equal(Global.ShopSceneName, UILoading.LOAD_SCENE);
			NoScriptFailed();
		}
	}
}
