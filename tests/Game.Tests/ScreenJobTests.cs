// Jobs of the screens' views (Resources/UI, offline): the shop opens on each tab with its rows built from the views
// and icon atlases, and sets UIShop.Active; a battle passes combo 5, whose reward effect is a view, and the enemy
// killed by that blow dies.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ScreenJobTests : EngineTest, IDisposable
	{
		// The shop's level leaves its character generator set up for the next level, as across scenes.
		public new void Dispose()
		{
			CreateChar.ConfigReady = false;
			CreateChar.generator = null;
			base.Dispose();
		}

		// A scene object with its children by path, "a/b:Type1,Type2" (":Type" is on the object itself).
		static GameObject Scene(string name, params string[] paths)
		{
			GameObject root = new GameObject(name);
			foreach (string path in paths)
			{
				string[] parts = path.Split(':');
				Transform t = root.transform;
				foreach (string step in parts[0].Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
				{
					Transform child = t.FindChild(step);
					if (child == null)
					{
						child = new GameObject(step).transform;
						child.parent = t;
					}
					t = child;
				}
				if (parts.Length > 1)
				{
					foreach (string type in parts[1].Split(','))
					{
						t.gameObject.AddComponent(Type.GetType(type + ", Assembly-CSharp") ?? Type.GetType("UnityEngine." + type + ", UnityEngine"));
					}
				}
			}
			return root;
		}

		static void Offline()
		{
			Global.IsNetWork = false;
			NetworkRequestUtils.UsingNetworkData = false;
			DataCache.m_dataLoadReady = DataCache.m_dataLoading = false;
			GameObject cam = new GameObject("Main Camera");
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>();
			new GameObject("UIManager").AddComponent<UIManager>();
			GameObject data = new GameObject("DataTables");
			data.AddComponent<DataTables>();
			data.AddComponent<DataCache>();
			Assert.True(EngineHost.RunUntil(() => DataCache.m_dataLoadReady, 5));
			DataCache.CurrentPlayerInfo.SetWaveLevel(10);
		}

		// The shop scene's objects that its start and tabs look up, and its turret registry.
		static UIShop ShopScene()
		{
			Offline();
			// The gear the gunner puts on at its first start (BaseCharacterAi): the first weapon and outfits of its lists.
			Global.CharIndex gunner = UICharacterSelect.SelectCharacterType = Global.CharIndex.Gunner;
			DataCache.CurrentPlayerInfo.SetWeaponStatus(gunner, DataCache.m_stringWeapon[(int)gunner][0], PlayerInfo.EquipmentStatus.Equipped);
			for (int i = 0; i < 3; i++)
			{
				DataCache.CurrentPlayerInfo.SetArmorStatus(gunner, (Armor.Category)i, DataCache.m_stringArmor[(int)gunner, i][0], PlayerInfo.EquipmentStatus.Equipped);
			}
			GameObject go = new GameObject("UIShop");
			go.SetActive(false);
			UIShop shop = go.AddComponent<UIShop>();
			// The map: its wave page with the selected wave's info, and its turret loadout.
			List<string> map = new List<string> { "Duel/ScrollList:UIScrollList,EZScreenPlacement", "Exchange/ScrollList:UIScrollList,EZScreenPlacement",
				"LeftPanel:UIPanel", "Waves:UIPanel", "Waves/Arrow_L:EZScreenPlacement", "Waves/Arrow_R:EZScreenPlacement", "Waves/InfoBg:EZScreenPlacement",
				"Waves/InfoBg/WaveInfo/Wave:SpriteText", "Waves/InfoBg/WaveInfo/Energy:SpriteText", "Waves/InfoBg/WaveInfo/BattlePoint:SpriteText",
				"Waves/InfoBg/WaveInfo/CurrentBattlePoint:SpriteText", "Waves/InfoBg/Drop:EZScreenPlacement", "Waves/InfoBg/Drop/Label:SpriteText",
				"Waves/InfoBg/Drop/MaterialIcon1:EZScreenPlacement,PackedSprite", "Waves/InfoBg/Drop/MaterialIcon2:EZScreenPlacement,PackedSprite",
				"Waves/InfoBg/SpecialDrop:EZScreenPlacement", "Waves/InfoBg/SpecialDrop/Label:SpriteText", "Waves/InfoBg/SpecialDrop/MaterialIconSpecial:PackedSprite",
				"Waves/InfoBg/SpecialDrop/None:SpriteText", "Waves/InfoBg/WipeOut:EZScreenPlacement", "Waves/InfoBg/WipeOut/EnergyIcon/num:SpriteText",
				"Waves/InfoBg/WipeOut/ButtonWipeOut:UIButton", "Waves/InfoBg/WipeOut/Count:SpriteText" };
			for (int i = 0; i < 3; i++)
			{
				map.AddRange(new[] { "LeftPanel/Maps/Map" + i + ":UIButton", "LeftPanel/Maps/Map" + i + "/Locked", "LeftPanel/Maps/Map" + i + "/LockedText", "LeftPanel/Maps/Map" + i + "/Frame" });
			}
			for (int i = 1; i <= 10; i++)
			{
				string wave = "Waves/Waves/ButtonWave" + i.ToString("D2");
				map.AddRange(new[] { wave + ":UIButton,EZScreenPlacement", wave + "/WaveNumber:SpriteText", wave + "/Perfect:UIButton", wave + "/NotPerfect:UIButton",
					wave + "/Frame", wave + "/MaterialIcon:PackedSprite" });
			}
			shop.m_SelectMap = Scene("SelectMap", map.ToArray());
			shop.m_selectFacilities = Scene("SelectFacilities", ":UIPanel", "RIGHT_BG:SimpleSprite,EZScreenPlacement", "RIGHT_BG/0", "RIGHT_BG/1", "RIGHT_BG/2");
			shop.m_SM_EquipFacilities = Scene("EquipFacilities", "ScrollList:UIScrollList");
			// The level that makes the hero from its shipped template, the preview camera and dummy, and the backdrop
			// whose fade lets input in.
			GameObject level = Scene("LevelInfo");
			level.SetActive(false);
			LevelInfo levelInfo = level.AddComponent<LevelInfo>();
			levelInfo.m_currentCharObjects = new List<GameObject>();
			levelInfo.m_currentCharActors = new List<Actor>();
			levelInfo.m_currentEnemyObjects = new List<GameObject>();
			levelInfo.m_currentEnemyActors = new List<Actor>();
			shop.m_levelInfoObj = level;
			shop.m_ViewScrennCamara = Scene("ViewCamera", ":Camera").GetComponent<Camera>();
			shop.m_dummy = Scene("Dummy", ":Actor");
			shop.m_BeginBgPerfab = Scene("BeginBg", ":SimpleSprite");
			shop.m_panelDuelBig = Scene("PanelDuel", ":EZScreenPlacement");
			shop.m_MoneyAndADI = Scene("Money", "EnergyIcon/num:SpriteText", "MoneyIcon/num:SpriteText", "HardMoneyIcon/num:SpriteText", "MoneyAndADI")
				.transform.FindChild("MoneyAndADI").gameObject;
			shop.m_ShopPanel = Scene("ShopPanel", ":UIPanel", "BorderRight:EZScreenPlacement", "BorderRight/Body:PackedSprite", "BorderRight/Slider:UISlider",
				"BorderRight/SliderBG:PackedSprite", "BorderLeft:PackedSprite", "BGItem:SimpleSprite", "Decorations/Spilling:EZScreenPlacement",
				"Decorations/BulletHole1:EZScreenPlacement", "Decorations/BulletHole2:EZScreenPlacement", "Decorations/BulletHole3:EZScreenPlacement",
				"ScrollList:UIScrollList,EZScreenPlacement").GetComponent<UIPanel>();
			shop.m_BGBoard = Scene("BGBoard", "Below:PackedSprite", "Up:PackedSprite");
			shop.m_TapNameText = Scene("TapName", "Text:SpriteText", "BG").transform.FindChild("Text").gameObject;
			shop.m_SubMenuMask = Scene("SubMenuMask", "Mask:EZScreenPlacement");
			shop.m_TopRightCornerPanel = Scene("TopRight", ":UIPanel", "AttributeStallone", "AttributeStatham", "AttributeLabel:SpriteText",
				"AchievementNotification", "AchievementNotificationText:SpriteText").GetComponent<UIPanel>();
			shop.m_PanelButtons = Scene("PanelButtons", "Bank/Light:PackedSprite", "Bank/Badge", "Weapon/Light:PackedSprite", "Weapon/Badge",
				"Skill/Light:PackedSprite", "Skill/Badge", "Skill/BG:UIButton", "Turret/Light:PackedSprite", "Turret/Badge", "Turret/Icon", "Turret/Locked",
				"Turret/BG", "Turret/BGLocked");
			shop.m_buttonListGameObjct = Scene("ButtonList", ":UIPanel", "CornerUp/Name:SpriteText", "ScrollList:UIScrollList,EZScreenPlacement",
				"CornerBelow:EZScreenPlacement");
			shop.m_menuBG = Scene("MenuBG", ":SimpleSprite").GetComponent<SimpleSprite>();
			shop.m_CharacterSwitch = Scene("CharacterSwitch");
			shop.m_quieGameSubmenu = Scene("QuitGame");
			shop.m_shopPageTitleText = Scene("Title", ":SpriteText,UIPanel");
			shop.m_shopPageTitleSmallText = Scene("TitleSmall");
			shop.m_WaveText = Scene("WaveText", ":SpriteText");
			shop.m_LoadingObj = Scene("Loading");
			shop.m_switchPanel = Scene("SwitchPanel", ":UIPanel", "Name:SpriteText", "Text:SpriteText", "SwitchLabel:SpriteText", "SwitchStatham",
				"SwitchStallone", "SwitchNotification").GetComponent<UIPanel>();
			shop.m_bankPanel = Scene("BankPanel", ":UIPanel", "Icon0/Frame", "Icon1/Frame", "Icon2/Frame").GetComponent<UIPanel>();
			shop.m_bankExchangeSubMenu = Scene("BankExchange", "TitleText:SpriteText");
			shop.m_IapReslut = Scene("IapResult");
			shop.m_skillPanel = Scene("SkillPanel", ":UIPanel", "Text:SpriteText", "ButtonText:SpriteText", "Button:UIButton").GetComponent<UIPanel>();
			shop.m_skillSubMenu = Scene("SkillSubMenu");
			shop.m_facilityPanel = Scene("FacilityPanel", ":UIPanel", "Text:SpriteText", "ButtonText:SpriteText", "Button:UIButton").GetComponent<UIPanel>();
			shop.m_facilitiesSubMenu = Scene("FacilitiesSubMenu");
			FacilitiesManager turrets = Scene("FacilitiesManager", ":FacilitiesManager").GetComponent<FacilitiesManager>();
			for (int i = (int)FacilitiesManager.Facilities.TURRET_1; i <= (int)FacilitiesManager.Facilities.TURRET_3; i++)
			{
				FacilitiesBase turret = Scene("Turret" + i, ":FacilitiesBase").GetComponent<FacilitiesBase>();
				turret.gameObject.SetActive(false);
				turret.m_type = (FacilitiesManager.Facilities)i;
				turret.iconName = turret.m_type.ToString();
				turret.unlockLevel = 5 * i;
				turrets.m_FacilitiesPerfab[i] = turret.gameObject;
			}
			shop.m_facilitiesManger = turrets.gameObject;
			return shop;
		}

		[Theory]
		[InlineData(UIShop.TapState.WEAPON, "Item_Equipped(Clone)", "[#ffffff]Rifle|[#ffffff]Basic Cap|[#ffffff]Basic Jacket|[#ffffff]Basic Trousers")]
		[InlineData(UIShop.TapState.BANK, "Item_BankGacha(Clone)", "Standard supply drop|Elite supply drop")]
		[InlineData(UIShop.TapState.SKILLS, "Item_Skill(Clone)", "Lv.1|Lv.1|Lv.1|Lv.1|Lv.1")]
		[InlineData(UIShop.TapState.FACILITIES, "Item_Turret(Clone)", "Lv.1|Lv.1|Lv.1")]
		public void ShopOpensOnEachTabWithItsRowsAndSetsActive(UIShop.TapState tab, string view, string labels)
		{
			UIShop.Active = null;
			Global.ShopInitState = tab;
			UIShop shop = ShopScene();
			shop.gameObject.SetActive(true);
			EngineHost.Step();

			Assert.Same(shop, UIShop.Active);
			List<string> shown = new List<string>();
			UIScrollList list = shop.m_ShopPanel.transform.FindChild("ScrollList").GetComponent<UIScrollList>();
			for (int i = 0; i < list.Count; i++)
			{
				foreach (Transform item in list.GetItem(i).transform)
				{
					Assert.Equal(view, item.name);
					Transform label = item.FindChild("Name") ?? item.FindChild("Tip") ?? item.FindChild("LV_TEXT");
					shown.Add(label.GetComponent<SpriteText>().Text);
				}
			}
			Assert.Equal(labels, string.Join("|", shown));
			Assert.DoesNotContain(EngineHost.Log, line => line.StartsWith("[Exception]") || line.StartsWith("[Error]"));
		}

		[Fact]
		public void ShopGoesOnToTheMapWithTheSelectedWavesDropsAndTheTurretLoadout()
		{
			UIShop.Active = null;
			Global.ShopInitState = UIShop.TapState.WEAPON;
			UIShop shop = ShopScene();
			shop.gameObject.SetActive(true);
			// Input is let in once the level has made the hero and the backdrop has faded.
			EngineHost.Step(60);
			UIButton next = Scene("NextButton", ":UIButton").GetComponent<UIButton>();
			next.scriptWithMethodToInvoke = shop;
			next.methodToInvoke = "NextGroup";
			Assert.True(next.Click());
			EngineHost.Step();

			Assert.Same(shop, UIShop.Active);
			Transform info = shop.m_SelectMap.transform.FindChild("Waves/InfoBg");
			Assert.Equal("Wave 10", info.FindChild("WaveInfo/Wave").GetComponent<SpriteText>().Text);
			Assert.True(info.FindChild("Drop/MaterialIcon1").gameObject.activeSelf);
			Assert.True(info.FindChild("SpecialDrop/MaterialIconSpecial").gameObject.activeSelf);
			Assert.Equal(3, shop.m_SM_EquipFacilities.transform.FindChild("ScrollList").GetComponent<UIScrollList>().Count);
			Assert.Equal(6, shop.m_selectFacilities.transform.FindChild("RIGHT_BG").childCount);
			Assert.DoesNotContain(EngineHost.Log, line => line.StartsWith("[Exception]") || line.StartsWith("[Error]"));
		}

		[Fact]
		public void BattlePassesComboFiveAndTheEnemyKilledByThatBlowDies()
		{
			Offline();
			LevelInfo level = new GameObject("LevelInfo").AddComponent<LevelInfo>();
			level.m_currentCharObjects = new List<GameObject>();
			level.m_currentCharActors = new List<Actor>();
			level.m_currentEnemyObjects = new List<GameObject>();
			level.m_currentEnemyActors = new List<Actor>();
			LevelInfo.Active = level;
			LevelInfo.m_createDone = true;
			level.ClearCombos();

			// The HUD with the scene's combo counter; its other views are absent, so its Start stays off.
			UIGameManager ui = new GameObject("UIGameManager").AddComponent<UIGameManager>();
			ui.enabled = false;
			ui.m_CombosCollectPerfab = Scene("Combos", "small/TitleText:SpriteText,EZScreenPlacement", "small/NumText:SpriteText,EZScreenPlacement",
				"middle/TitleText:SpriteText,EZScreenPlacement", "middle/NumText:SpriteText,EZScreenPlacement",
				"big/TitleText:SpriteText,EZScreenPlacement", "big/NumText:SpriteText,EZScreenPlacement");
			ui.m_CombosCollectPerfab.SetActive(false);
			UIGameManager.Active = ui;
			ui.InitCombosCollect();

			GameObject hero = Scene("Gunner", ":Actor", ":CapsuleCollider");
			hero.tag = Global.CHARACTER_TAG;
			level.m_myActor = hero.GetComponent<Actor>();
			level.m_currentCharObjects.Add(hero);
			level.m_currentCharActors.Add(level.m_myActor);
			GameObject body = Scene("PanzerMesh");
			body.SetActive(false);
			List<Actor> enemies = new List<Actor>();
			for (int i = 0; i < 5; i++)
			{
				Actor enemy = Scene("Panzer", ":Actor", ":CapsuleCollider", ":Enemy").GetComponent<Actor>();
				enemy.tag = Global.ENEMY_TAG;
				enemy.m_characterType = Global.CharIndex.LaserLauncher;
				enemy.m_hp = 50;
				enemy.m_meshPrefab = body;
				enemy.Hitpoint = 50;
				level.m_currentEnemyObjects.Add(enemy.gameObject);
				level.m_currentEnemyActors.Add(enemy);
				enemies.Add(enemy);
			}
			EngineHost.Step();

			foreach (Actor enemy in enemies)
			{
				enemy.SetAttacker(hero);
				enemy.OnApplyDamage(1000);
			}
			Assert.Equal(5, LevelInfo.Combo);
			Assert.Equal(5, level.EnemyKillNum);
			Assert.Equal(Actor.State.Die, enemies[4].ActorState);
			// The combo reward flies to the hero, who is kept from harm meanwhile.
			Assert.NotNull(GameObject.Find("GetBuff(Clone)"));
			Assert.True(level.m_myActor.isImmortal());
			Assert.DoesNotContain(EngineHost.Log, line => line.StartsWith("[Exception]"));
		}
	}
}
