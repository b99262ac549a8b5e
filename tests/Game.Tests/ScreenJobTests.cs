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

		[Theory]
		[InlineData(UIShop.TapState.WEAPON, "Item_Equipped(Clone)", "[#ffffff]Rifle|[#ffffff]Basic Cap|[#ffffff]Basic Jacket|[#ffffff]Basic Trousers")]
		[InlineData(UIShop.TapState.BANK, "Item_BankGacha(Clone)", "Standard supply drop|Elite supply drop")]
		[InlineData(UIShop.TapState.SKILLS, "Item_Skill(Clone)", "Lv.1|Lv.1|Lv.1|Lv.1|Lv.1")]
		[InlineData(UIShop.TapState.FACILITIES, "Item_Turret(Clone)", "Lv.1|Lv.1|Lv.1")]
		public void ShopOpensOnEachTabWithItsRowsAndSetsActive(UIShop.TapState tab, string view, string labels)
		{
			UIShop.Active = null;
			Global.ShopInitState = tab;
			UIShop shop = Scenes.Shop();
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
			UIShop shop = Scenes.Shop();
			shop.gameObject.SetActive(true);
			// Input is let in once the level has made the hero and the backdrop has faded.
			EngineHost.Step(60);
			UIButton next = Scenes.Build("NextButton", ":UIButton").GetComponent<UIButton>();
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
			Scenes.Offline();
			LevelInfo level = Scenes.Level();
			level.gameObject.SetActive(true);
			LevelInfo.Active = level;
			LevelInfo.m_createDone = true;
			level.ClearCombos();
			LevelInfo.ClearMaxCombo();

			// The HUD with the scene's combo counter; its other views are absent, so its Start stays off.
			UIGameManager ui = new GameObject("UIGameManager").AddComponent<UIGameManager>();
			ui.enabled = false;
			ui.m_CombosCollectPerfab = Scenes.Build("Combos", "small/TitleText:SpriteText,EZScreenPlacement", "small/NumText:SpriteText,EZScreenPlacement",
				"middle/TitleText:SpriteText,EZScreenPlacement", "middle/NumText:SpriteText,EZScreenPlacement",
				"big/TitleText:SpriteText,EZScreenPlacement", "big/NumText:SpriteText,EZScreenPlacement");
			ui.m_CombosCollectPerfab.SetActive(false);
			UIGameManager.Active = ui;
			ui.InitCombosCollect();

			GameObject hero = Scenes.Build("Gunner", ":Actor", ":CapsuleCollider");
			hero.tag = Global.CHARACTER_TAG;
			level.m_myActor = hero.GetComponent<Actor>();
			level.m_currentCharObjects.Add(hero);
			level.m_currentCharActors.Add(level.m_myActor);
			GameObject body = Scenes.Build("PanzerMesh");
			body.SetActive(false);
			List<Actor> enemies = new List<Actor>();
			for (int i = 0; i < 5; i++)
			{
				Actor enemy = Scenes.Build("Panzer", ":Actor", ":CapsuleCollider", ":Enemy").GetComponent<Actor>();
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

			// The next blow the hero takes ends the combo, and its five are kept as the player's best.
			level.m_myActor.Hitpoint = 100;
			Assert.True(EngineHost.RunUntil(() => !level.m_myActor.isImmortal(), 300));
			level.m_myActor.OnApplyDamage(1);
			Assert.Equal(0, LevelInfo.Combo);
			Assert.Equal(5, DataCache.CurrentPlayerInfo.GetCombos());
			Assert.DoesNotContain(EngineHost.Log, line => line.StartsWith("[Exception]"));
		}
	}
}
