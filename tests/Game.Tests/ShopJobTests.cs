// Jobs of the shop scene (UIShop with its views, offline unless said): gear previewed, bought, equipped, upgraded along
// its chain and refused when money is short; skills levelled up and put in and out of the loadout slots; turrets
// upgraded and placed; the bank (a pack through the billing SDK, gems to gold and energy, and online a draw and a
// credit exchange refused); the map (a sweep, a start refused for energy, a wave and a mission started).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ShopJobTests : EngineTest, IDisposable
	{
		PlayerInfo player;

		public new void Dispose()
		{
			CreateChar.ConfigReady = false;
			CreateChar.generator = null;
			EngineHost.HostMap.Remove(Program.GameServerHost);
			NetworkRequestUtils.UsingNetworkData = true;
			base.Dispose();
		}

		// The shop scene opened on a tab, with the player's money, once input is let in.
		UIShop Open(UIShop.TapState tab, params Action<UIShop>[] views)
		{
			UIShop.Active = null;
			UILoading.LOAD_SCENE = string.Empty;
			Global.ShopInitState = tab;
			UIShop shop = Scenes.Shop();
			foreach (Action<UIShop> view in views) view(shop);
			player = DataCache.CurrentPlayerInfo;
			player.SetGold(10000);
			player.SetSilicon(100);
			shop.gameObject.SetActive(true);
			EngineHost.Step(60);
			return shop;
		}

		// A button the scene wires to a shop method, pressed; a submenu's button is on the foreground layer.
		static void Press(UIShop shop, string method, string str = "", int number = 0, int layer = 0)
		{
			UIButton button = Scenes.Build(method, ":UIButton").GetComponent<UIButton>();
			button.gameObject.layer = layer;
			button.scriptWithMethodToInvoke = shop;
			button.methodToInvoke = method;
			button.strParam = str;
			button.ButtonParam = number;
			Assert.True(button.Click());
		}

		// A button of a view, which the shop's code has pointed at its method, pressed.
		static void Click(GameObject view, string path)
		{
			Assert.True(view.transform.FindChild(path).GetComponent<UIButton>().Click());
		}

		static string Text(GameObject view, string path)
		{
			return view.transform.FindChild(path).GetComponent<SpriteText>().Text;
		}

		static bool Toast(string text)
		{
			return Array.Exists(UnityEngine.Object.FindObjectsOfType(typeof(SpriteText)), o => ((SpriteText)o).Text == text);
		}

		// The open tab's rows (cards), in order.
		static List<GameObject> Rows(UIShop shop)
		{
			UIScrollList list = shop.m_ShopPanel.transform.FindChild("ScrollList").GetComponent<UIScrollList>();
			List<GameObject> rows = new List<GameObject>();
			for (int i = 0; i < list.Count; i++)
			{
				foreach (Transform row in list.GetItem(i).transform) rows.Add(row.gameObject);
			}
			return rows;
		}

		// The names the weapon tab's cards show.
		static string Cards(UIShop shop)
		{
			return string.Join("|", Rows(shop).ConvertAll(card => Text(card, "Name")));
		}

		// The row whose button names the skill or turret.
		static GameObject Row(UIShop shop, string skill, int turret = 0)
		{
			return Rows(shop).Find(row => row.transform.FindChild("Button").GetComponent<UIButton>().strParam == skill
				&& row.transform.FindChild("Button").GetComponent<UIButton>().ButtonParam == turret);
		}

		static void NoScriptFailed()
		{
			Assert.DoesNotContain(EngineHost.Log, line => line.StartsWith("[Exception]"));
		}

		// A piece's name, rank stars, level and attributes, as the info and replace panels show them.
		static IEnumerable<string> PieceInfo(string root, bool rerollButtons)
		{
			List<string> paths = new List<string> { root + "NameLevel/Name:SpriteText", root + "NameLevel/Level:SpriteText",
				root + "BaseAttribute/Title:SpriteText", root + "BaseAttribute/AttackSpeed:SpriteText", root + "BaseAttribute/AttackPower:SpriteText",
				root + "Special/Title:SpriteText", root + "Special/Description:SpriteText", root + "ExtraAttribute/Title:SpriteText" };
			for (int i = 1; i <= 5; i++)
			{
				paths.Add(root + "NameLevel/Stars/Star" + i + ":EZScreenPlacement");
				if (i == 5) break;
				paths.Add(root + "ExtraAttribute/Attribute" + i + ":SpriteText");
				if (rerollButtons) paths.AddRange(new[] { root + "ExtraAttribute/Button" + i + "/Text:SpriteText", root + "ExtraAttribute/Button" + i + "/Button:UIButton" });
			}
			return paths;
		}

		// A submenu as the scene holds it: on the foreground layer, where the shop lets input in while a submenu
		// shows, and its buttons pointed at the shop.
		static GameObject Submenu(UIShop shop, GameObject view)
		{
			foreach (Transform t in view.GetComponentsInChildren<Transform>(true)) t.gameObject.layer = Global.UIFG_Layer;
			foreach (UIButton button in view.GetComponentsInChildren<UIButton>(true)) button.scriptWithMethodToInvoke = shop;
			return view;
		}

		static string[] Stars(string root)
		{
			string[] paths = new string[5];
			for (int i = 0; i < 5; i++) paths[i] = root + "Star" + (i + 1) + ":EZScreenPlacement";
			return paths;
		}

		// The panels the scene holds under the shop, whose prefab buttons name a shop method and find it there.
		static void Under(UIShop shop, params GameObject[] views)
		{
			foreach (GameObject view in views) view.transform.parent = shop.transform;
		}

		// A skill's or turret's upgrade submenu: its icon, name, level, description, cost, upgrade button and
		// up to four rows of values now and next.
		static GameObject UpgradeSubmenu(UIShop shop, string name)
		{
			List<string> paths = new List<string> { ":UIPanel", "ButtonMoreCoins", "ButtonMoreRocks", "BGBlack/ScrollList:UIScrollList",
				"BGBlack/ScrollList/Mover/DescribeTxt:SpriteText", "BGBlack/ICON:PackedSprite", "BGBlack/ICON/LevelTxt:SpriteText", "NameTxt:SpriteText",
				"MaxText:SpriteText", "ButtonLevelUp:UIButton", "ButtonLevelUp/UpgradeText:SpriteText", "Money/MoneyNumText:SpriteText,Animation",
				"Money/MoneyIcon:PackedSprite,EZScreenPlacement" };
			for (int i = 1; i <= 4; i++)
			{
				foreach (string row in new[] { "Arrow/DOWN_ICON:PackedSprite,EZScreenPlacement", "Arrow/UP_ICON:PackedSprite,EZScreenPlacement",
					"TITLE_TEXT:SpriteText,EZScreenPlacement", "Num1_TEXT:SpriteText,EZScreenPlacement", "Num2_TEXT:SpriteText,EZScreenPlacement" })
				{
					paths.Add("Recoder" + i + "/" + row);
				}
			}
			return Submenu(shop, Scenes.Build(name, paths.ToArray()));
		}

		// The skill tab's upgrade submenu, and the skill loadout (the list of skills over the slots).
		static void SkillPanels(UIShop shop)
		{
			shop.m_skillSubMenu = UpgradeSubmenu(shop, "SkillSubMenu");
			shop.m_skillSubMenu.transform.FindChild("ButtonLevelUp").GetComponent<UIButton>().methodToInvoke = "SkillLevelUp";
			shop.m_WaveText.AddComponent<UIPanel>();
			shop.returnGroupButton = Scenes.Build("ReturnGroup", ":UIButton");
			shop.m_selectSkill = Scenes.Build("SelectSkill", ":UIPanel", "BG/ScrollList:UIScrollList", "ScrollListDown:UIScrollList");
			Under(shop, shop.m_ShopPanel.gameObject, shop.m_skillPanel.gameObject, shop.m_selectSkill);
		}

		// The turret tab's upgrade submenu, and the turret loadout (its slots and the list of turrets).
		static void TurretPanels(UIShop shop)
		{
			shop.m_facilitiesSubMenu = UpgradeSubmenu(shop, "FacilitiesSubMenu");
			shop.m_facilitiesSubMenu.transform.FindChild("ButtonLevelUp").GetComponent<UIButton>().methodToInvoke = "FacilitiesUpgrade";
			shop.m_EquipBG = Scenes.Build("EquipBG", ":UIPanel");
			Under(shop, shop.m_ShopPanel.gameObject, shop.m_facilityPanel.gameObject, shop.m_selectFacilities, shop.m_SM_EquipFacilities);
		}

		// The map's wave and wipe-out buttons pointed at the shop, as the scene wires them; the start button, and the
		// mission map's list of missions over their description.
		static void MapPanels(UIShop shop)
		{
			foreach (UIButton button in shop.m_SelectMap.GetComponentsInChildren<UIButton>(true))
			{
				button.scriptWithMethodToInvoke = shop;
				button.methodToInvoke = button.name == "ButtonWipeOut" ? "WipeOut" : button.name.StartsWith("Map") ? "SelectMap" : "SelectWave";
			}
			shop.startGroupButton = Scenes.Build("StartButton", ":UIPanel,UIButton");
			shop.startGroupButton.GetComponent<UIButton>().methodToInvoke = "PressStartButton";
			shop.m_EquipBG = Scenes.Build("EquipBG", ":UIPanel");
			shop.m_MissionSelectMap = Scenes.Build("MissionSelect", "Up:UIPanel", "Up/ScrollList:UIScrollList", "Down:UIPanel", "Down/CheckMark1:PackedSprite",
				"Down/CheckMark2:PackedSprite", "Down/Text_AllClear:SpriteText", "Down/Text_Description:SpriteText", "Down/Text_Description2:SpriteText",
				"Down/Text_Mission1:SpriteText", "Down/Text_Mission2:SpriteText", "Down/Text_Title:SpriteText");
			Under(shop, shop.startGroupButton, shop.m_MissionSelectMap);
		}

		// The bank's purchase indicator and its gems-to-gold submenu (amount buttons and the exchange button).
		static void BankPanels(UIShop shop)
		{
			shop.m_bankLoading = Scenes.Build("BankLoading");
			shop.m_bankExchangeSubMenu = Submenu(shop, Scenes.Build("BankExchange", ":UIPanel", "TitleText:SpriteText", "Content/IconLeft/IconLeftNum:SpriteText",
				"Content/IconRight/IconLRightNum:SpriteText", "Add:UIButton", "Exchange:UIButton"));
			UIButton add = shop.m_bankExchangeSubMenu.transform.FindChild("Add").GetComponent<UIButton>();
			add.methodToInvoke = "AddExchangeNum";
			add.strParam = "10";
			shop.m_bankExchangeSubMenu.transform.FindChild("Exchange").GetComponent<UIButton>().methodToInvoke = "ExchangeHardToSoft";
			Under(shop, shop.m_ShopPanel.gameObject);
		}

		// The bank row that buys a kind of pack.
		static GameObject BankRow(UIShop shop, UIShop.BankButtonType type)
		{
			return Rows(shop).Find(row => row.transform.FindChild("Button/Button").GetComponent<UIButton>().ButtonParam == (int)type);
		}

		// Online: the shop signs in to the game server (its Start loads the player data) before it opens; the map's
		// duel page with its frame and rows, and the rows of the credit exchange.
		static void Online(UIShop shop)
		{
			new GameObject("NetworkRequestUtils").AddComponent<NetworkRequestUtils>();
			NetworkRequestUtils.UsingNetworkData = true;
			DataCache.m_dataLoadReady = DataCache.m_dataLoading = false;
			shop.m_SelectMap.transform.FindChild("Duel").gameObject.AddComponent<UIPanel>();
			shop.m_SelectMap.transform.FindChild("Exchange").gameObject.AddComponent<UIPanel>();
			shop.m_panelDuelBig = Scenes.Build("PanelDuel", ":EZScreenPlacement", "Fg:UIPanel", "Fg/Text:SpriteText", "Fg/Credit:SpriteText",
				"Fg/ButtonExchange:UIButton", "Fg/ButtonRank:UIButton");
			UIButton exchange = shop.m_panelDuelBig.transform.FindChild("Fg/ButtonExchange").GetComponent<UIButton>();
			exchange.scriptWithMethodToInvoke = shop;
			exchange.methodToInvoke = "ShowCreditExchange";
			shop.m_duelItemBig = Scenes.Build("DuelItem", ":EZScreenPlacement", "NameText:SpriteText", "RankingText:SpriteText", "Bg", "BgSelf",
				"MyRankingText", "RestoreText:SpriteText", "StathamBattlePointText:SpriteText", "StalloneBattlePointText:SpriteText", "ButtonDuel:UIButton");
			shop.m_exchangeItem = Scenes.Build("ExchangeItem", ":EZScreenPlacement", "Name:SpriteText", "Icon:PackedSprite", "IconGem", "Num:SpriteText",
				"Cost:SpriteText", "ExchangeText:SpriteText", "ButtonExchange:UIButton", "ButtonText");
		}

		// The scene's equipment panels: the preview with its buy button, the piece's info, and beside it the
		// level-up panel (cost and upgrade button) or the replace carousel (its markers and equip button).
		static void EquipmentPanels(UIShop shop)
		{
			List<string> preview = new List<string> { ":UIPanel", "ButtonBuy:UIButton", "Money/MoneyIcon:PackedSprite,EZScreenPlacement",
				"Money/HardMoneyIcon:PackedSprite,EZScreenPlacement", "Money/MoneyNumText:SpriteText,Animation", "Name:SpriteText",
				"WeaponIcon_girl:PackedSprite", "WeaponIcon_explode:PackedSprite", "ViewScreen:SimpleSprite", "OutfitIconBg/OutfitIcon_girl:PackedSprite",
				"OutfitIconBg/OutfitIcon_explode:PackedSprite", "OutfitBg", "Text_Locked:SpriteText", "ButtonUpgrade:UIButton,EZScreenPlacement",
				"ButtonUpgrade/UpgradeText:SpriteText", "Text_Max:SpriteText", "ButtonEquip:UIButton,EZScreenPlacement", "BattleIntensity/Label:SpriteText",
				"Text_Level:SpriteText" };
			for (int i = 0; i < 5; i++)
			{
				preview.Add("BattleIntensity/IntensityIcon" + (i + 1) + ":EZScreenPlacement");
				if (i < 3) preview.AddRange(new[] { "Attribute" + i + ":EZScreenPlacement", "Attribute" + i + "/Title:SpriteText", "Attribute" + i + "/Number:SpriteText" });
			}
			preview.AddRange(Stars("Stars/"));
			shop.m_equipmentPreveiwSubmenu = Submenu(shop, Scenes.Build("EquipmentPreview", preview.ToArray()));

			List<string> info = new List<string> { ":UIPanel", "Icon/Icon:MeshRenderer,PackedSprite", "Resource/Money/MoneyNumText:SpriteText",
				"Resource/Material/MaterialIcon:PackedSprite", "Resource/Material/MaterialNumText:SpriteText" };
			info.AddRange(PieceInfo("", true));
			shop.m_equipmentInfo = Submenu(shop, Scenes.Build("EquipmentInfo", info.ToArray()));

			List<string> side = new List<string> { ":UIPanel", "Upgrade/Max/Text:SpriteText", "Upgrade/LevelUp/Level/Num1:SpriteText",
				"Upgrade/LevelUp/Level/Num2:SpriteText", "Upgrade/LevelUp/Attribute/Num1:SpriteText", "Upgrade/LevelUp/Attribute/Num2:SpriteText",
				"Upgrade/LevelUp/Tip:SpriteText", "Upgrade/StarUp/Attribute/Num1:SpriteText", "Upgrade/StarUp/Attribute/Num2:SpriteText",
				"Upgrade/StarUp/Special/Title:SpriteText", "Upgrade/StarUp/Special/Special/Num1:SpriteText", "Upgrade/StarUp/Special/Special/Num2:SpriteText",
				"Upgrade/StarUp/Tip:SpriteText", "Upgrade/General/Money/MoneyNumText:SpriteText", "Upgrade/General/Material/MaterialIcon:PackedSprite",
				"Upgrade/General/Material/MaterialNumText:SpriteText", "Upgrade/General/Material/Tip:SpriteText", "Upgrade/General/Button/Button:UIButton",
				"Upgrade/General/Button/Text:SpriteText", "Replace/Button/Text:SpriteText", "Replace/Button/Button:UIButton",
				"Replace/Icons/Arrow_L/Arrow:UIButton,MeshRenderer,BoxCollider", "Replace/Icons/Arrow_R/Arrow:UIButton,MeshRenderer,BoxCollider",
				"ReplaceNone/Text:SpriteText" };
			side.AddRange(Stars("Upgrade/LevelUp/Stars/"));
			side.AddRange(Stars("Upgrade/StarUp/Star/StarsOld/"));
			side.AddRange(Stars("Upgrade/StarUp/Star/StarsNew/"));
			side.AddRange(PieceInfo("Replace/", false));
			for (int i = 0; i < 5; i++) side.Add("Replace/Icons/Slots/Slot" + i + ":EZScreenPlacement");
			shop.m_equipmentNewInfo = Submenu(shop, Scenes.Build("EquipmentNewInfo", side.ToArray()));
			// The upgrade button is wired in the scene.
			shop.m_equipmentNewInfo.transform.FindChild("Upgrade/General/Button/Button").GetComponent<UIButton>().methodToInvoke = "EquipmentUpgrade";
			foreach (Transform slot in shop.m_equipmentNewInfo.transform.FindChild("Replace/Icons/Slots")) shop.m_equipmentReplaceInfoIconPos.Add(slot.gameObject);
		}

		[Fact]
		public void GearIsBoughtEquippedUpgradedToItsChainsEndAndRefusedWhenMoneyIsShort()
		{
			UIShop shop = Open(UIShop.TapState.WEAPON, EquipmentPanels);
			Global.CharIndex gunner = Global.CharIndex.Gunner;
			GameObject side = shop.m_equipmentNewInfo;

			// The rifle's card opens its level-up panel; each press takes one step of its chain.
			Click(Rows(shop)[0], "ButtonLevelUp");
			Click(side, "Upgrade/General/Button/Button");
			Assert.Equal(9700, player.GetRealGold());
			Assert.True(Toast("Level Up successful!"));
			Click(side, "Upgrade/General/Button/Button");
			Assert.True(Toast("Not enough materials."));
			player.AddUpgradeMaterial(1, 2);
			Click(side, "Upgrade/General/Button/Button");
			Assert.True(Toast("Rank Up successful!"));
			Click(side, "Upgrade/General/Button/Button");
			Assert.Equal(4, player.GetWeaponUpgradableLevelId(gunner, "girl_A_Rifle_1"));
			Assert.Equal(10000 - 300 - 800 - 1200, player.GetRealGold());
			Assert.Equal("Fully upgraded", Text(side, "Upgrade/Max/Text"));
			NoScriptFailed();

			// A weapon and an outfit previewed and bought: paid, worn, on the cards and in the top bar.
			GameObject preview = shop.m_equipmentPreveiwSubmenu;
			Press(shop, "HideEquipmentLevelUp", layer: Global.UIFG_Layer);
			Press(shop, "ShowEquipmentPreviewOld", "girl_A_Laser_3");
			Click(preview, "ButtonBuy");
			Assert.Equal(70, player.GetRealSilicon());
			Assert.Equal("girl_A_Laser_3", player.GetCurrentWeapon(gunner));
			Assert.True(AchievementManager.IsHaveAchievement(AchievementManager.Achievement.Achievement_BuyIntensity3Weapon));
			Assert.Equal("[#3c9bff]Laser Gun|[#ffffff]Basic Cap|[#ffffff]Basic Jacket|[#ffffff]Basic Trousers", Cards(shop));
			GameObject topBar = shop.m_MoneyAndADI.transform.parent.gameObject;
			Assert.Equal("70", Text(topBar, "HardMoneyIcon/num"));
			NoScriptFailed();
			Press(shop, "ShowEquipmentPreviewOld", "girl_combat_hat");
			Click(preview, "ButtonBuy");
			Assert.Equal(6200, player.GetRealGold());
			Assert.Equal("girl_combat_hat", player.GetCurrentArmor(gunner, Armor.Category.Hat));
			Assert.Equal("[#3c9bff]Laser Gun|[#3cdc3c]Combat Helmet|[#ffffff]Basic Jacket|[#ffffff]Basic Trousers", Cards(shop));
			Assert.Equal("6200", Text(topBar, "MoneyIcon/num"));
			NoScriptFailed();

			// The rifle put back on from the weapon card's replace carousel.
			Press(shop, "HideEquipmentPreviewOld", layer: Global.UIFG_Layer);
			Click(Rows(shop)[0], "ButtonEquip");
			Click(side, "Replace/Button/Button");
			Assert.Equal("girl_A_Rifle_1", player.GetCurrentWeapon(gunner));
			Assert.True(Toast("Equip successful!"));
			Assert.Equal("[#3cdc3c]Rifle|[#3cdc3c]Combat Helmet|[#ffffff]Basic Jacket|[#ffffff]Basic Trousers", Cards(shop));

			// Too little gold for the shotgun: nothing is bought, the bank opens.
			Press(shop, "HideEquipmentReplace", layer: Global.UIFG_Layer);
			player.SetGold(1000);
			Press(shop, "ShowEquipmentPreviewOld", "girl_B_Shotgun_2");
			Click(preview, "ButtonBuy");
			Assert.Equal(1000, player.GetRealGold());
			Assert.False(Global.IsOwned(player.GetEquipStatus("girl_B_Shotgun_2")));
			Assert.Equal("Bank", shop.m_TapNameText.GetComponent<SpriteText>().Text);
			NoScriptFailed();
		}

		[Fact]
		public void TurretIsUpgradedThenPlacedInAndTakenFromTheLoadoutSlots()
		{
			UIShop shop = Open(UIShop.TapState.FACILITIES, TurretPanels);
			int turret = (int)FacilitiesManager.Facilities.TURRET_2;
			Click(Row(shop, "", turret), "Button");
			Click(shop.m_facilitiesSubMenu, "ButtonLevelUp");
			Assert.Equal(2, player.GetFacilitiesLevel(turret));
			Assert.Equal(9000, player.GetRealGold());
			Assert.True(Toast("Upgrade successful!"));
			Assert.Equal("Lv.2", Text(Row(shop, "", turret), "LV_TEXT"));
			NoScriptFailed();

			// The loadout: a slot tapped opens the turret list, a turret tapped goes into it, its cancel button empties it.
			Press(shop, "HideFacilitiesUpgrade", layer: Global.UIFG_Layer);
			Click(shop.m_facilityPanel.gameObject, "Button");
			EngineHost.Step(60);
			Transform slot = Array.Find(shop.m_selectFacilities.GetComponentsInChildren<UIButton>(), b => b.name == "Button" && b.ButtonParam == 1).transform.parent;
			Assert.True(slot.FindChild("Button").GetComponent<UIButton>().Click());
			UIScrollList turrets = shop.m_SM_EquipFacilities.transform.FindChild("ScrollList").GetComponent<UIScrollList>();
			UIButton pick = Array.Find(turrets.GetComponentsInChildren<UIButton>(), b => b.ButtonParam == turret);
			Assert.True(pick.Click());
			Assert.Equal(turret, player.GetFacilitiesPosType(1));
			Assert.False(slot.FindChild("Icon").GetComponent<PackedSprite>().IsHidden());
			Assert.True(slot.FindChild("CancelButton").GetComponent<UIButton>().Click());
			Assert.Equal(-1, player.GetFacilitiesPosType(1));
			Assert.True(slot.FindChild("Icon").GetComponent<PackedSprite>().IsHidden());
			NoScriptFailed();
		}

		[Fact]
		public void MapSweepsAWaveRefusesAStartShortOfEnergyThenStartsAWaveAndAMission()
		{
			UIShop shop = Open(UIShop.TapState.WEAPON, MapPanels);
			Press(shop, "NextGroup");
			EngineHost.Step();
			GameObject map = shop.m_SelectMap;
			GameObject dialog = WarningDialog.Active.gameObject;

			// Wave 9 selected, then swept: its energy taken, its coins and drops given.
			Click(map, "Waves/Waves/ButtonWave09/NotPerfect");
			int energy = player.GetEnergy();
			Click(map, "Waves/InfoBg/WipeOut/ButtonWipeOut");
			Assert.Equal(energy - 5, player.GetEnergy());
			Assert.Equal(10100, player.GetRealGold());
			Assert.InRange(player.GetUpgradeMaterial(1), 1, 2);
			Assert.Equal("Sweep Complete", Text(dialog, "Type2/Text_Title"));
			Assert.Equal("Wave 9 swept.", Text(dialog, "Type2/Text_Description"));
			Click(dialog, "ReturnButton");

			// The sweep used one of the day's free sweeps; with none left, one is paid in gems once confirmed.
			Assert.Equal(Global.dailyWipeOutCount - 1, player.GetWipeOutCount());
			player.SetWipeOutCount(Global.dailyWipeOutCount);
			Click(map, "Waves/InfoBg/WipeOut/ButtonWipeOut");
			Click(dialog, "Button");
			Assert.Equal(100 - Global.wipeOutPrice, player.GetRealSilicon());
			Click(dialog, "ReturnButton");

			// Short of energy, a tap on the selected wave asks to go to the shop instead of starting it.
			player.SetEnergy(4);
			Click(map, "Waves/Waves/ButtonWave09/NotPerfect");
			Assert.Equal("Not enough energy. Get more in the shop?", Text(dialog, "Type1/Text_Description"));
			Assert.Equal("", UILoading.LOAD_SCENE);
			Click(dialog, "ReturnButton");

			player.SetEnergy(30);
			Click(map, "Waves/Waves/ButtonWave09/NotPerfect");
			Assert.Equal(Global.WaveName, UILoading.LOAD_SCENE);
			Assert.Equal(9, Global.SelectedWave);
			NoScriptFailed();

			// The shop of the mission map (a scene that sets its map to missions): Next goes on to the missions,
			// the newest open one is shown, a tap picks another, Start loads its scene.
			EngineHost.Step();
			shop = Open(UIShop.TapState.WEAPON, MapPanels, missions => missions.m_MapSelectState = UIShop.MapSelectState.MISSION_MAP_1);
			Press(shop, "NextGroup");
			EngineHost.Step();
			Press(shop, "NextGroup");
			EngineHost.Step();
			Assert.Equal(1, UIShop.SELECT_MISSION_INDEX);
			GameObject first = shop.m_MissionSelectMap.transform.FindChild("Up/ScrollList").GetComponent<UIScrollList>().GetItem(0).gameObject;
			Click(first, "Difficulty_Up/BG");
			Assert.Equal(0, UIShop.SELECT_MISSION_INDEX);
			Assert.Equal(DataTables.GetTextDataByID(423), Text(shop.m_MissionSelectMap, "Down/Text_Description"));
			Assert.True(shop.startGroupButton.GetComponent<UIButton>().Click());
			Assert.Equal("Scene3_1", UILoading.LOAD_SCENE);
			NoScriptFailed();
		}

		[Fact]
		public void BankPackStaysUnpaidGemsBuyGoldAndEnergyAndOnlineADrawAndACreditExchangeGoOut()
		{
			UIShop shop = Open(UIShop.TapState.BANK, BankPanels);
			GameObject dialog = WarningDialog.Active.gameObject;

			// A gem pack goes to the billing SDK, which never pays: the shop waits, then says so, and no gem is added.
			Press(shop, "SelectBankTab", "1");
			Click(BankRow(shop, UIShop.BankButtonType.HARD_1), "Button/Button");
			Assert.True(shop.m_bankLoading.activeSelf);
			EngineHost.Step(2);
			Assert.False(shop.m_bankLoading.activeSelf);
			Assert.Equal("Purchase failed. Please try again.", Text(dialog, "Type1/Text_Description"));
			Assert.Equal(100, player.GetRealSilicon());
			Click(dialog, "ReturnButton");

			// Gems to gold: 10 gems picked, 1000 gold given.
			Press(shop, "SelectBankTab", "2");
			Click(BankRow(shop, UIShop.BankButtonType.EXCHANGE), "Button/Button");
			Click(shop.m_bankExchangeSubMenu, "Add");
			Assert.Equal("1000", Text(shop.m_bankExchangeSubMenu, "Content/IconRight/IconLRightNum"));
			Click(shop.m_bankExchangeSubMenu, "Exchange");
			Assert.Equal(90, player.GetRealSilicon());
			Assert.Equal(11000, player.GetRealGold());

			// Gems to energy, confirmed in a dialog.
			player.SetEnergy(5);
			Click(BankRow(shop, UIShop.BankButtonType.EXCHANGE_ENERGY), "Button/Button");
			Click(dialog, "Button");
			Assert.Equal(80, player.GetRealSilicon());
			Assert.Equal(15, player.GetEnergy());
			Assert.Equal("80", Text(shop.m_MoneyAndADI.transform.parent.gameObject, "HardMoneyIcon/num"));
			NoScriptFailed();

			// Gacha and credit exchange are the game server's (here its stand-in, which applies no rules): the shop
			// scene again, online.
			Global.LoadScene(Global.ShopSceneName, UIShop.TapState.BANK);
			EngineHost.Step();
			string address;
			using (Process server = Program.StartGameServer(out address))
			{
				try
				{
					EngineHost.HostMap[Program.GameServerHost] = address;
					shop = Open(UIShop.TapState.BANK, BankPanels, Online);
					Assert.True(EngineHost.RunUntil(() => UIShop.Active == shop, 900), "the shop never signed in");
					player = DataCache.CurrentPlayerInfo;
					NetworkRequestUtils requests = NetworkRequestUtils.Active;

					// No free draw left today and too few gems: refused. With the price in gems, the draw goes out
					// and its reply is applied.
					Global.gacha1FreeTime = Global.GetServerTime();
					Global.gacha1FreeCount = Global.gacha1FreeDailyCount;
					player.SetSilicon(Global.gacha1Price - 1);
					Press(shop, "SelectBankTab", "0");
					Click(Rows(shop)[0], "ButtonGacha");
					Assert.True(Toast("Not enough gems."));
					Assert.Equal(0, requests.GetCurrentRequestNumber());
					player.SetSilicon(Global.gacha1Price);
					Click(Rows(shop)[0], "ButtonGacha");
					Global.ServerDateTime = "0";
					Assert.True(EngineHost.RunUntil(() => requests.GetCurrentRequestNumber() == 0, 900));
					Assert.NotEqual("0", Global.ServerDateTime);

					// The map's duel page, then its credit exchange: the server keeps no credit and refuses it, the
					// client's credit stays.
					Press(shop, "NextGroup");
					Press(shop, "SelectMap", "1");
					Assert.True(EngineHost.RunUntil(() => requests.GetCurrentRequestNumber() == 0, 900));
					Click(shop.m_panelDuelBig, "Fg/ButtonExchange");
					Global.credit = 50;
					UIScrollList rows = shop.m_SelectMap.transform.FindChild("Exchange/ScrollList").GetComponent<UIScrollList>();
					Click(rows.GetItem(1).gameObject, "ExchangeItem(Clone)/ButtonExchange");
					Assert.True(EngineHost.RunUntil(() => requests.GetCurrentRequestNumber() == 0, 900));
					Assert.True(Toast(DataTables.GetTextDataByID(961) + DataTables.GetTextDataByID(1032)));
					Assert.Equal(50, Global.credit);
					NoScriptFailed();
				}
				finally
				{
					server.Kill();
				}
			}
		}

		// The loadout's button of a skill.
		static UIButton Pick(Transform loadout, string skill)
		{
			UIScrollList list = loadout.FindChild("BG/ScrollList").GetComponent<UIScrollList>();
			for (int i = 0; i < list.Count; i++)
			{
				foreach (UIButton button in list.GetItem(i).gameObject.GetComponentsInChildren<UIButton>(true))
				{
					if (button.strParam == skill) return button;
				}
			}
			return null;
		}

		string Equipped()
		{
			return string.Join("|", player.GetEquippedSkill().ConvertAll(DataCache.GetPrefabStrFromIndex));
		}

		[Fact]
		public void SkillIsLevelledUpThenEquippedAndUnequippedInTheLoadoutSlots()
		{
			UIShop shop = Open(UIShop.TapState.SKILLS, SkillPanels);
			Click(Row(shop, "common_Valkyrie"), "Button");
			Click(shop.m_skillSubMenu, "ButtonLevelUp");
			Assert.Equal(2, player.GetSkillLevel((int)Skill.SKILL_TYPE.VALKYRIE));
			Assert.Equal(9500, player.GetRealGold());
			Assert.True(Toast("Upgrade successful!"));
			Assert.Equal("Lv.2", Text(Row(shop, "common_Valkyrie"), "LV_TEXT"));
			NoScriptFailed();

			// The loadout: a skill tapped goes into the highlighted slot, a slot's cancel button empties it.
			Press(shop, "HideSkillUpdrade", layer: Global.UIFG_Layer);
			Click(shop.m_skillPanel.gameObject, "Button");
			EngineHost.Step(60);
			Transform loadout = shop.m_selectSkill.transform;
			Assert.True(Pick(loadout, "common_Valkyrie").Click());
			Assert.True(Pick(loadout, "common_FastReload").Click());
			Assert.Equal("common_Valkyrie|common_FastReload", Equipped());
			Assert.False(Pick(loadout, "common_Valkyrie").controlIsEnabled);
			UIScrollList slots = loadout.FindChild("ScrollListDown").GetComponent<UIScrollList>();
			Assert.True(slots.GetItem(0).transform.FindChild("CancelButton").GetComponent<UIButton>().Click());
			Assert.Equal("common_FastReload", Equipped());
			Assert.True(Pick(loadout, "common_Valkyrie").controlIsEnabled);
			Assert.True(Pick(loadout, "common_Valkyrie").Click());
			Assert.Equal("common_FastReload|common_Valkyrie", Equipped());
			NoScriptFailed();
		}
	}
}
