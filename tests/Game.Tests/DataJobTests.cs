// Jobs on the shipped game data, offline, through the shop's own buttons: buying gear with gold and
// gems, equipping it, a wave's drops paying a rank-up, a skill and a turret levelled up; and a
// medical kit healing by its table row. The shop's views are absent here: what a button does after
// the player data has changed (refreshing those views) fails and is logged, as in the engine.
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class DataJobTests : EngineTest, System.IDisposable
	{
		readonly bool m_wasOnline = NetworkRequestUtils.UsingNetworkData;
		readonly PlayerInfo player;
		readonly Actor girl;
		readonly UIShop shop;

		public DataJobTests()
		{
			NetworkRequestUtils.UsingNetworkData = false;
			GameObject start = new GameObject("UIGameLogo");
			start.AddComponent<DataTables>();
			start.AddComponent<DataCache>();
			DataCache.m_dataLoadReady = DataCache.m_dataLoading = false;
			Assert.True(EngineHost.RunUntil(() => DataCache.m_dataLoadReady, 5));
			player = DataCache.CurrentPlayerInfo;
			player.SetGold(10000);
			player.SetSilicon(100);
			player.SetWaveLevel(20);

			LevelInfo.Active = new GameObject("LevelInfo").AddComponent<LevelInfo>();
			girl = new GameObject("Gunner").AddComponent<Actor>();
			girl.m_characterType = UIShop.SelectCharacterType = Global.CharIndex.Gunner;
			shop = new GameObject("UIShop").AddComponent<UIShop>();
			shop.enabled = false;
			Field("m_selectCharacter", girl.gameObject);
		}

		public new void Dispose()
		{
			NetworkRequestUtils.UsingNetworkData = m_wasOnline;
			base.Dispose();
		}

		// A field of the shop that its (absent) views would set, such as the piece being previewed.
		void Field(string name, object value)
		{
			typeof(UIShop).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(shop, value);
		}

		// Taps a shop button that calls method with the string (or int) parameter.
		void Press(string method, string str = "", int number = 0)
		{
			UIButton button = new GameObject(method).AddComponent<UIButton>();
			button.scriptWithMethodToInvoke = shop;
			button.methodToInvoke = method;
			button.strParam = str;
			button.ButtonParam = number;
			Assert.True(button.Click());
		}

		static bool Toast(string text)
		{
			foreach (Object o in Object.FindObjectsOfType(typeof(SpriteText)))
			{
				if (((SpriteText)o).Text == text) return true;
			}
			return false;
		}

		[Fact]
		public void GearIsBoughtWithGoldAndGemsEquippedAndRankedUpWithAWavesDrop()
		{
			Global.CharIndex gunner = Global.CharIndex.Gunner;
			Field("m_curPreviewWeaponName", "girl_B_Shotgun_2");
			Press("BuyWeapon");
			Field("m_curPreviewWeaponName", "girl_A_Laser_3");
			Press("BuyWeapon");
			Assert.Equal(7000, player.GetRealGold());
			Assert.Equal(70, player.GetRealSilicon());
			Assert.Equal("girl_A_Laser_3", player.GetCurrentWeapon(gunner));
			Assert.Equal("girl_B_Shotgun_2", player.GetPreparedWeapon(gunner));
			Assert.True(AchievementManager.IsHaveAchievement(AchievementManager.Achievement.Achievement_BuyIntensity3Weapon));
			Assert.NotEqual("", AchievementManager.GetAchievementIdString(AchievementManager.Achievement.Achievement_BuyIntensity3Weapon));

			Field("m_curPreviewOutfitsName", "girl_combat_hat");
			Press("BuyOutfites");
			Field("m_curPreviewOutfitsName", "girl_combat_upper");
			Press("BuyOutfites");
			Assert.Equal(5500, player.GetRealGold());
			Assert.Equal(50, player.GetRealSilicon());
			Assert.Equal("girl_combat_hat", player.GetCurrentArmor(gunner, Armor.Category.Hat));
			Assert.Equal("girl_combat_upper", player.GetCurrentArmor(gunner, Armor.Category.Upper));

			Press("EquipWeapon", "girl_B_Shotgun_2");
			Assert.Equal("girl_B_Shotgun_2", player.GetCurrentWeapon(gunner));
			Assert.True(Toast("Equip successful!"));

			// Level 2, then the rank-up wants three weapon parts, which wave 1 drops.
			Press("EquipmentUpgrade", "girl_B_Shotgun_2");
			Assert.Equal(4900, player.GetRealGold());
			Press("EquipmentUpgrade", "girl_B_Shotgun_2");
			Assert.True(Toast("Not enough materials."));
			Assert.Equal(6, player.GetWeaponUpgradableLevelId(gunner, "girl_B_Shotgun_2"));
			int gold = player.GetRealGold();
			while (player.GetUpgradeMaterial(1) < 3)
			{
				Press("WipeOutExecute", "1");
				Assert.Equal(gold += 100, player.GetRealGold());
				// The sweep's reward dialog, closed by its return button.
				Transform dialog = WarningDialog.Active.transform;
				Assert.Equal("Sweep Complete", dialog.FindChild("Type2/Text_Title").GetComponent<SpriteText>().Text);
				Assert.Equal("Wave 1 swept.", dialog.FindChild("Type2/Text_Description").GetComponent<SpriteText>().Text);
				Assert.True(dialog.FindChild("ReturnButton").GetComponent<UIButton>().Click());
			}
			int parts = player.GetUpgradeMaterial(1);
			Press("EquipmentUpgrade", "girl_B_Shotgun_2");
			Assert.True(Toast("Rank Up successful!"));
			UpgradableEquipmentData rank2 = Global.GetCurrentUpgradableEquipmentData(gunner, "girl_B_Shotgun_2");
			Assert.Equal(2, rank2.m_rank);
			Assert.Equal(parts - 3, player.GetUpgradeMaterial(1));
			Assert.Equal(gold - rank2.m_softCurrency, player.GetRealGold());
		}

		[Fact]
		public void SkillIsLevelledUpAndEquippedAndTurretUpgraded()
		{
			Press("SkillLevelUp", "common_Valkyrie");
			Assert.Equal(2, player.GetSkillLevel((int)Skill.SKILL_TYPE.VALKYRIE));
			Assert.Equal(9500, player.GetRealGold());
			Assert.True(Toast("Upgrade successful!"));
			Press("EquipSkill", "common_Valkyrie");
			Assert.True(player.IsEquippedSkill("common_Valkyrie"));

			Press("FacilitiesUpgrade", "", (int)FacilitiesManager.Facilities.TURRET_1);
			Assert.Equal(2, player.GetFacilitiesLevel((int)FacilitiesManager.Facilities.TURRET_1));
			Assert.Equal(8500, player.GetRealGold());
		}

		[Fact]
		public void MediKitHealsItsTableRecovery()
		{
			girl.m_hp = 100;
			girl.Hitpoint = 20;
			Item kit = new GameObject("MediKit").AddComponent<Item>();
			kit.m_type = Item.ItemType.MEDI_KIT;
			kit.m_num = 1;
			Assert.True(kit.UseItem(girl.gameObject));
			Assert.Equal(70, girl.Hitpoint);
		}
	}
}
