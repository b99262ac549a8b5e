// Test helper: scene objects built as a scene holds them (children by path), the offline start, and the shop scene.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// These helpers build scene objects by path, with components named by type, so that shop and
	/// level code can find children by name.
	/// </summary>
	static class Scenes
	{
		// The level object as a scene holds it, off until the caller turns it on, with its empty character and enemy lists.
		public static LevelInfo Level()
		{
			// The object is created inactive, so LevelInfo does not start until the caller
			// activates it, and the four lists are already in place by then.
			GameObject level = new GameObject("LevelInfo");
			level.SetActive(false);
			LevelInfo levelInfo = level.AddComponent<LevelInfo>();
			levelInfo.m_currentCharObjects = new List<GameObject>();
			levelInfo.m_currentCharActors = new List<Actor>();
			levelInfo.m_currentEnemyObjects = new List<GameObject>();
			levelInfo.m_currentEnemyActors = new List<Actor>();
			return levelInfo;
		}

		// A scene object with its children by path, "a/b:Type1,Type2" (":Type" is on the object itself).
		public static GameObject Build(string name, params string[] paths)
		{
			// For example, "Waves/InfoBg/WaveInfo/Wave:SpriteText" creates the nested Waves,
			// InfoBg, WaveInfo and Wave objects and adds a SpriteText to Wave. ":UIPanel" has no
			// steps, so the component goes on the root. A path without ":" only creates objects.
			GameObject root = new GameObject(name);
			foreach (string path in paths)
			{
				string[] parts = path.Split(':');
				Transform t = root.transform;
				// RemoveEmptyEntries lets an empty path leave t at the root instead of creating an
				// object with an empty name.
				foreach (string step in parts[0].Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
				{
					// Existing children are reused, so paths that share a prefix build a single
					// tree instead of duplicate siblings.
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
						// The name is tried first in the game assembly, then as a UnityEngine type
						// such as Camera.
						t.gameObject.AddComponent(Type.GetType(type + ", Assembly-CSharp") ?? Type.GetType("UnityEngine." + type + ", UnityEngine"));
					}
				}
			}
			return root;
		}

		public static void Offline()
		{
			// The network flags are turned off and the load flags cleared before loading, so the
			// wait below sees this load finish.
			Global.IsNetWork = false;
			NetworkRequestUtils.UsingNetworkData = false;
			DataCache.m_dataLoadReady = DataCache.m_dataLoading = false;
			// The "MainCamera" tag is what Unity's Camera.main looks up.
			GameObject cam = new GameObject("Main Camera");
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>();
			new GameObject("UIManager").AddComponent<UIManager>();
			GameObject data = new GameObject("DataTables");
			data.AddComponent<DataTables>();
			data.AddComponent<DataCache>();
			Assert.True(EngineHost.RunUntil(() => DataCache.m_dataLoadReady, 5));
			// After the load finishes, the profile's wave level is set to 10.
			DataCache.CurrentPlayerInfo.SetWaveLevel(10);
		}

		// The shop scene's objects that its start and tabs look up, and its turret registry.
		public static UIShop Shop()
		{
			Offline();
			// The gear the gunner puts on at its first start (BaseCharacterAi): the first weapon and outfits of its lists.
			Global.CharIndex gunner = UICharacterSelect.SelectCharacterType = Global.CharIndex.Gunner;
			DataCache.CurrentPlayerInfo.SetWeaponStatus(gunner, DataCache.m_stringWeapon[(int)gunner][0], PlayerInfo.EquipmentStatus.Equipped);
			// The three armor categories 0 to 2 each get the first entry of the gunner's list for
			// that category.
			for (int i = 0; i < 3; i++)
			{
				DataCache.CurrentPlayerInfo.SetArmorStatus(gunner, (Armor.Category)i, DataCache.m_stringArmor[(int)gunner, i][0], PlayerInfo.EquipmentStatus.Equipped);
			}
			GameObject go = new GameObject("UIShop");
			// The object stays inactive so UIShop does not start before all the fields below are
			// assigned.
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
			// This adds Map0 to Map2, each a button with Locked, LockedText and Frame children.
			for (int i = 0; i < 3; i++)
			{
				map.AddRange(new[] { "LeftPanel/Maps/Map" + i + ":UIButton", "LeftPanel/Maps/Map" + i + "/Locked", "LeftPanel/Maps/Map" + i + "/LockedText", "LeftPanel/Maps/Map" + i + "/Frame" });
			}
			// The "D2" format names the wave buttons ButtonWave01 to ButtonWave10.
			for (int i = 1; i <= 10; i++)
			{
				string wave = "Waves/Waves/ButtonWave" + i.ToString("D2");
				map.AddRange(new[] { wave + ":UIButton,EZScreenPlacement", wave + "/WaveNumber:SpriteText", wave + "/Perfect:UIButton", wave + "/NotPerfect:UIButton",
					wave + "/Frame", wave + "/MaterialIcon:PackedSprite" });
			}
			shop.m_SelectMap = Build("SelectMap", map.ToArray());
			shop.m_selectFacilities = Build("SelectFacilities", ":UIPanel", "RIGHT_BG:SimpleSprite,EZScreenPlacement", "RIGHT_BG/0", "RIGHT_BG/1", "RIGHT_BG/2");
			shop.m_SM_EquipFacilities = Build("EquipFacilities", "ScrollList:UIScrollList");
			// The level that makes the hero from its shipped template, the preview camera and dummy, and the backdrop
			// whose fade lets input in.
			GameObject level = Level().gameObject;
			shop.m_levelInfoObj = level;
			shop.m_ViewScrennCamara = Build("ViewCamera", ":Camera").GetComponent<Camera>();
			shop.m_dummy = Build("Dummy", ":Actor");
			shop.m_BeginBgPerfab = Build("BeginBg", ":SimpleSprite");
			shop.m_panelDuelBig = Build("PanelDuel", ":EZScreenPlacement");
			// Build returns the root, so FindChild picks out the MoneyAndADI child as the field's
			// object.
			shop.m_MoneyAndADI = Build("Money", "EnergyIcon/num:SpriteText", "MoneyIcon/num:SpriteText", "HardMoneyIcon/num:SpriteText", "MoneyAndADI")
				.transform.FindChild("MoneyAndADI").gameObject;
			shop.m_ShopPanel = Build("ShopPanel", ":UIPanel", "BorderRight:EZScreenPlacement", "BorderRight/Body:PackedSprite", "BorderRight/Slider:UISlider",
				"BorderRight/SliderBG:PackedSprite", "BorderLeft:PackedSprite", "BGItem:SimpleSprite", "Decorations/Spilling:EZScreenPlacement",
				"Decorations/BulletHole1:EZScreenPlacement", "Decorations/BulletHole2:EZScreenPlacement", "Decorations/BulletHole3:EZScreenPlacement",
				"ScrollList:UIScrollList,EZScreenPlacement").GetComponent<UIPanel>();
			shop.m_BGBoard = Build("BGBoard", "Below:PackedSprite", "Up:PackedSprite");
			// The field holds the Text child, not the TapName root.
			shop.m_TapNameText = Build("TapName", "Text:SpriteText", "BG").transform.FindChild("Text").gameObject;
			shop.m_SubMenuMask = Build("SubMenuMask", "Mask:EZScreenPlacement");
			shop.m_TopRightCornerPanel = Build("TopRight", ":UIPanel", "AttributeStallone", "AttributeStatham", "AttributeLabel:SpriteText",
				"AchievementNotification", "AchievementNotificationText:SpriteText").GetComponent<UIPanel>();
			shop.m_PanelButtons = Build("PanelButtons", "Bank/Light:PackedSprite", "Bank/Badge", "Weapon/Light:PackedSprite", "Weapon/Badge",
				"Skill/Light:PackedSprite", "Skill/Badge", "Skill/BG:UIButton", "Turret/Light:PackedSprite", "Turret/Badge", "Turret/Icon", "Turret/Locked",
				"Turret/BG", "Turret/BGLocked");
			shop.m_buttonListGameObjct = Build("ButtonList", ":UIPanel", "CornerUp/Name:SpriteText", "ScrollList:UIScrollList,EZScreenPlacement",
				"CornerBelow:EZScreenPlacement");
			shop.m_menuBG = Build("MenuBG", ":SimpleSprite").GetComponent<SimpleSprite>();
			shop.m_CharacterSwitch = Build("CharacterSwitch");
			shop.m_quieGameSubmenu = Build("QuitGame");
			shop.m_shopPageTitleText = Build("Title", ":SpriteText,UIPanel");
			shop.m_shopPageTitleSmallText = Build("TitleSmall");
			shop.m_WaveText = Build("WaveText", ":SpriteText");
			shop.m_LoadingObj = Build("Loading");
			shop.m_switchPanel = Build("SwitchPanel", ":UIPanel", "Name:SpriteText", "Text:SpriteText", "SwitchLabel:SpriteText", "SwitchStatham",
				"SwitchStallone", "SwitchNotification").GetComponent<UIPanel>();
			shop.m_bankPanel = Build("BankPanel", ":UIPanel", "Icon0/Frame", "Icon1/Frame", "Icon2/Frame").GetComponent<UIPanel>();
			shop.m_bankExchangeSubMenu = Build("BankExchange", "TitleText:SpriteText");
			shop.m_IapReslut = Build("IapResult");
			shop.m_skillPanel = Build("SkillPanel", ":UIPanel", "Text:SpriteText", "ButtonText:SpriteText", "Button:UIButton").GetComponent<UIPanel>();
			shop.m_skillSubMenu = Build("SkillSubMenu");
			shop.m_facilityPanel = Build("FacilityPanel", ":UIPanel", "Text:SpriteText", "ButtonText:SpriteText", "Button:UIButton").GetComponent<UIPanel>();
			shop.m_facilitiesSubMenu = Build("FacilitiesSubMenu");
			FacilitiesManager turrets = Build("FacilitiesManager", ":FacilitiesManager").GetComponent<FacilitiesManager>();
			// One inactive turret object is created for each enum value from TURRET_1 to TURRET_3.
			// Its unlock level is five times that value, and it is stored at that value's index in
			// m_FacilitiesPerfab.
			for (int i = (int)FacilitiesManager.Facilities.TURRET_1; i <= (int)FacilitiesManager.Facilities.TURRET_3; i++)
			{
				FacilitiesBase turret = Build("Turret" + i, ":FacilitiesBase").GetComponent<FacilitiesBase>();
				turret.gameObject.SetActive(false);
				turret.m_type = (FacilitiesManager.Facilities)i;
				turret.iconName = turret.m_type.ToString();
				turret.unlockLevel = 5 * i;
				turrets.m_FacilitiesPerfab[i] = turret.gameObject;
			}
			shop.m_facilitiesManger = turrets.gameObject;
			return shop;
		}
	}
}
