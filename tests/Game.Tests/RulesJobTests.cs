// Jobs on the game's shared rules (Global, AchievementManager): daily bonus, offline achievements,
// equipment upgrade chain and battle point.
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Each test runs offline against the engine host. The constructor saves the network flag,
	/// turns it off and zeroes both clocks. Dispose puts the flag back and runs the base cleanup
	/// last.
	/// </summary>
	public class RulesJobTests : EngineTest, IDisposable
	{
		/// <summary>
		/// Field initializers run before the constructor body, so this captures the flag as the
		/// previous test left it, before the constructor turns it off.
		/// </summary>
		private readonly bool m_wasOnline = NetworkRequestUtils.UsingNetworkData;

		public RulesJobTests()
		{
			NetworkRequestUtils.UsingNetworkData = false;
			// Every test starts from server time "0" and local time 0, and then sets its own date
			// through SetServerTime.
			Global.ServerDateTime = "0";
			Global.LocalTime = 0f;
		}

		/// <summary>
		/// The new modifier hides EngineTest's Dispose. The shared state is restored first and the
		/// base cleanup is chained after it.
		/// </summary>
		public new void Dispose()
		{
			NetworkRequestUtils.UsingNetworkData = m_wasOnline;
			Global.ServerDateTime = "0";
			base.Dispose();
		}

		// The start scene's data objects, offline: tables, lists and a fresh local profile.
		internal static PlayerInfo StartOffline()
		{
			// DataTables and DataCache sit on one object, so the load can run as the start scene
			// runs it.
			GameObject start = new GameObject("UIGameLogo");
			start.AddComponent<DataTables>();
			start.AddComponent<DataCache>();
			// The load flags are static. Clearing them makes the wait below see a fresh load, not
			// a ready flag left over from an earlier test.
			DataCache.m_dataLoadReady = false;
			DataCache.m_dataLoading = false;
			// The test fails if the load has not set m_dataLoadReady within the host's limit of 5.
			Assert.True(EngineHost.RunUntil(() => DataCache.m_dataLoadReady, 5));
			return DataCache.CurrentPlayerInfo;
		}

		// Puts the server clock at a local date and time.
		private static void SetServerTime(DateTime local)
		{
			// The server clock is a string of whole seconds since Global.GetStartDate(), and the
			// long cast drops any fraction. For example, noon one day after the start date gives
			// "129600". LocalTime records the engine time at which that value was set.
			Global.ServerDateTime = ((long)(local - Global.GetStartDate()).TotalSeconds).ToString();
			Global.LocalTime = Time.time;
		}

		// Opens the daily bonus screen on that day and presses its button; returns the day shown
		// (-1: none).
		private static int TakeDailyBonus(DateTime local)
		{
			SetServerTime(local);
			// The screen's own list, backdrop and title; the list shows a UI/SHOP/Item_DailyBonus per day.
			GameObject go = new GameObject("DailyBonus");
			UIScrollList list = new GameObject("ScrollList").AddComponent<UIScrollList>();
			list.transform.parent = go.transform;
			new GameObject("BG").AddComponent<SimpleSprite>().transform.parent = go.transform;
			new GameObject("Text_Title").AddComponent<SpriteText>().transform.parent = go.transform;
			DailyBonus screen = go.AddComponent<DailyBonus>();
			// This single step lets the screen start and set Global.DailyBonusIndex for the server
			// day.
			EngineHost.Step();
			int shown = Global.DailyBonusIndex;
			// When a bonus is due the list holds MAX_DAILY_BONUS_ELAPSED_DAY rows, one per day.
			// When the index is below zero the list is empty.
			Assert.Equal(shown < 0 ? 0 : Global.MAX_DAILY_BONUS_ELAPSED_DAY, list.Count);
			// After the press the index must be back at -1, so the same screen cannot pay twice.
			// The index read before the press is the value returned.
			screen.HideAndDelDailyBonus();
			EngineHost.Step();
			Assert.Equal(-1, Global.DailyBonusIndex);
			return shown;
		}

		[Fact]
		public void DailyBonusAdvancesOnConsecutiveDaysAndStartsOverAfterAMissedDay()
		{
			PlayerInfo player = StartOffline();
			// With the index forced to -1, GetDailyBonusIndex reports no pending bonus before the
			// first visit.
			Global.DailyBonusIndex = -1;
			Assert.Equal(-1, Global.GetDailyBonusIndex());

			// The start date is 27 February 2024. Because 2024 is a leap year, the next days are
			// 28 February, 29 February and 1 March.
			DateTime day = new DateTime(2024, 2, 27, 12, 0, 0);
			int gold = player.GetRealGold();
			// The first claim shows day 0, pays 500 gold, sends the loader to the wave scene and
			// clears the first-to-game state.
			Assert.Equal(0, TakeDailyBonus(day));
			Assert.Equal(gold + 500, player.GetRealGold());
			Assert.Equal(Global.WaveName, UILoading.LOAD_SCENE);
			Assert.False(player.IsFirstToGame());

			// The same day again, even late at night, gives nothing.
			Assert.Equal(-1, TakeDailyBonus(day.AddHours(11)));
			Assert.Equal(gold + 500, player.GetRealGold());
			Assert.Equal(Global.ShopSceneName, UILoading.LOAD_SCENE);

			// Consecutive days across a month end walk the list and stay on its last day.
			int gems = player.GetRealSilicon();
			Assert.Equal(1, TakeDailyBonus(day.AddDays(1)));
			// Two days minus 11 hours is 29 February at 01:00. It still counts as the next day, so
			// steps follow the calendar date rather than 24-hour spans.
			Assert.Equal(2, TakeDailyBonus(day.AddDays(2).AddHours(-11)));
			Assert.Equal(3, TakeDailyBonus(day.AddDays(3)));
			Assert.Equal(4, TakeDailyBonus(day.AddDays(4)));
			// A fifth consecutive day stays on index 4, the last one.
			Assert.Equal(4, TakeDailyBonus(day.AddDays(5)));
			// Days 1 to 5 add 3000 gold and 25 gems in total. Only the sums are checked, not which
			// day paid what.
			Assert.Equal(gold + 500 + 1000 + 2000, player.GetRealGold());
			Assert.Equal(gems + 5 + 10 + 10, player.GetRealSilicon());

			// A missed day starts over.
			Assert.Equal(0, TakeDailyBonus(day.AddDays(7)));
			Assert.Equal(gold + 500 + 1000 + 2000 + 500, player.GetRealGold());
		}

		// The main menu's achievement panel, with the children its reward button refreshes.
		private static UICharacterSelect AchievementPanel()
		{
			// The badges sit at "AchievementTitle/Notification/Text" and
			// "AchievementTitleDaily/Notification/Text", the paths Badge reads.
			GameObject menu = new GameObject("Achievement");
			Child(menu, "ScrollList").AddComponent<UIScrollList>();
			foreach (string title in new[] { "AchievementTitle", "AchievementTitleDaily" })
			{
				Child(Child(Child(menu, title), "Notification"), "Text").AddComponent<SpriteText>();
			}
			UICharacterSelect select = new GameObject("UICharacterSelect").AddComponent<UICharacterSelect>();
			select.m_achievementSubmenu = menu;
			return select;
		}

		/// <summary>
		/// Creates an empty named object under the parent.
		/// </summary>
		private static GameObject Child(GameObject parent, string name)
		{
			GameObject child = new GameObject(name);
			child.transform.parent = parent.transform;
			return child;
		}

		private static string Badge(UICharacterSelect panel, string title)
		{
			// An inactive Notification object reads as "". So "" means no pending count is shown,
			// whatever its text holds.
			Transform badge = panel.m_achievementSubmenu.transform.FindChild(title + "/Notification");
			return badge.gameObject.activeSelf ? badge.FindChild("Text").GetComponent<SpriteText>().Text : "";
		}

		[Fact]
		public void AchievementReachedOfflineIsClaimedOnceForItsReward()
		{
			PlayerInfo player = StartOffline();
			SetServerTime(new DateTime(2024, 5, 1, 12, 0, 0));
			UICharacterSelect panel = AchievementPanel();
			AchievementManager.Achievement rich = AchievementManager.Achievement.Achievement_RichMan;
			Assert.Equal(AchievementManager.AchievementStatus.NotOwn, AchievementManager.GetAchievementStatus(rich));

			// This brings history gold to 9999, which is still short of the achievement. One more
			// gold, at 10000, reaches it.
			player.AddGold(9999 - player.GetHistoryGold());
			Assert.Equal(AchievementManager.AchievementStatus.NotOwn, AchievementManager.GetAchievementStatus(rich));
			player.AddGold(1);
			// NotGet means reached but not yet claimed, and it is counted once by
			// CountRewardNumber(false).
			Assert.Equal(AchievementManager.AchievementStatus.NotGet, AchievementManager.GetAchievementStatus(rich));
			Assert.Equal(1, AchievementManager.CountRewardNumber(false));

			int gold = player.GetRealGold();
			int gems = player.GetRealSilicon();
			// TapRewardButton takes the achievement's enum value as its row index. Claiming pays
			// that row's coin and gem rewards and clears the badge.
			panel.TapRewardButton((int)rich);
			Assert.Equal(gold + AchievementManager.AchievementRewardsCoins[(int)rich], player.GetRealGold());
			Assert.Equal(gems + AchievementManager.AchievementRewardsGems[(int)rich], player.GetRealSilicon());
			Assert.Equal(AchievementManager.AchievementStatus.HasGet, AchievementManager.GetAchievementStatus(rich));
			Assert.Equal("", Badge(panel, "AchievementTitle"));

			// Reached again later: nothing to claim, the claimed row's button is ignored.
			player.AddGold(5000);
			Assert.Equal(AchievementManager.AchievementStatus.HasGet, AchievementManager.GetAchievementStatus(rich));
			Assert.Equal(0, AchievementManager.CountRewardNumber(false));
			gold = player.GetRealGold();
			// After tapping with index 2000, the test checks only that gold is unchanged.
			panel.TapRewardButton(2000);
			Assert.Equal(gold, player.GetRealGold());
		}

		[Fact]
		public void DailyAchievementCountsOnlyOnTheDayItWasReached()
		{
			PlayerInfo player = StartOffline();
			// The time is 23:00, so the two hours added below land on the next date at 01:00.
			DateTime day = new DateTime(2024, 5, 1, 23, 0, 0);
			SetServerTime(day);
			UICharacterSelect panel = AchievementPanel();
			LevelInfo level = new GameObject("LevelInfo").AddComponent<LevelInfo>();
			AchievementManager.Achievement skilled = AchievementManager.Achievement.Achievement_Skilled;
			int reward = AchievementManager.AchievementRewardsCoins[(int)skilled];

			// Combo is static, so it is zeroed before each run of combos.
			LevelInfo.Combo = 0;
			// 49 combos reach nothing. The fiftieth makes one daily reward claimable.
			level.AddCombos(49);
			Assert.Equal(0, AchievementManager.CountRewardNumber(true));
			level.AddCombos(1);
			Assert.Equal(1, AchievementManager.CountRewardNumber(true));
			int gold = player.GetRealGold();
			panel.TapRewardButton((int)skilled);
			Assert.Equal(gold + reward, player.GetRealGold());
			Assert.Equal(AchievementManager.AchievementStatus.HasGet, AchievementManager.GetAchievementStatus(skilled));
			Assert.Equal("", Badge(panel, "AchievementTitleDaily"));

			// The same day: a second combo of 50 gives nothing new.
			LevelInfo.Combo = 0;
			// A second run of 50 on the same date keeps HasGet and adds nothing to claim.
			level.AddCombos(50);
			Assert.Equal(AchievementManager.AchievementStatus.HasGet, AchievementManager.GetAchievementStatus(skilled));
			Assert.Equal(0, AchievementManager.CountRewardNumber(true));

			// The next day it is open again and pays again.
			SetServerTime(day.AddHours(2));
			// On the new date the daily achievement is NotOwn again, so it can be reached and paid
			// once more.
			Assert.Equal(AchievementManager.AchievementStatus.NotOwn, AchievementManager.GetAchievementStatus(skilled));
			LevelInfo.Combo = 0;
			level.AddCombos(50);
			Assert.Equal(1, AchievementManager.CountRewardNumber(true));
			gold = player.GetRealGold();
			panel.TapRewardButton((int)skilled);
			Assert.Equal(gold + reward, player.GetRealGold());
			Assert.Equal(AchievementManager.AchievementStatus.HasGet, AchievementManager.GetAchievementStatus(skilled));
		}

		[Fact]
		public void WeaponUpgradeWalksItsChainPayingEachStep()
		{
			// The shipped rifle: rank 1 level 1 -> level 2 -> rank 2 level 1 (two material 1) -> level 2.
			PlayerInfo player = StartOffline();
			Global.CharIndex girl = Global.CharIndex.Gunner;
			const string rifle = "girl_A_Rifle_1";
			// While the rifle is Locked, the upgrade is not affordable even with gold and silicon
			// in hand.
			player.SetWeaponStatus(girl, rifle, PlayerInfo.EquipmentStatus.Locked);
			player.SetGold(1100);
			player.SetSilicon(2);
			Assert.False(Global.CanAffordUpgradeEquipment(rifle));

			player.SetWeaponStatus(girl, rifle, PlayerInfo.EquipmentStatus.Equipped);
			// The chain's ids run 1 and 2 in rank 1, then 3 and 4 in rank 2. The max for the
			// current rank is id 2, and the next entry after it is id 3.
			Assert.Equal(1, Global.GetCurrentUpgradableEquipmentData(girl, rifle).m_id);
			Assert.Equal(2, Global.GetNextUpgradableEquipmentData(girl, rifle).m_id);
			UpgradableEquipmentData rankEnd = Global.GetMaxUpgradableEquipmentData(girl, rifle);
			Assert.Equal(2, rankEnd.m_id);
			Assert.Equal(3, Global.GetNextUpgradableEquipmentData(girl, rifle, rankEnd).m_id);
			// The battle point is taken at id 1 and checked again at id 3. The two steps add one
			// point in total.
			int point = Global.GetBattlePoint(girl);
			Assert.True(Global.CanAffordUpgradeEquipment(rifle));

			player.WeaponUpgradableLevelUp(girl, rifle);
			Assert.Equal(2, Global.GetCurrentUpgradableEquipmentData(girl, rifle).m_id);
			// Going from id 1 to id 2 costs 300 gold (1100 to 800).
			Assert.Equal(800, player.GetRealGold());

			// The rank-up also needs two material 1.
			player.AddUpgradeMaterial(1, 1);
			// With only one material 1 the rank-up is refused. The id stays 2 and gold stays 800.
			Assert.False(Global.CanAffordUpgradeEquipment(rifle));
			player.WeaponUpgradableLevelUp(girl, rifle);
			Assert.Equal(2, Global.GetCurrentUpgradableEquipmentData(girl, rifle).m_id);
			Assert.Equal(800, player.GetRealGold());
			player.AddUpgradeMaterial(1, 1);
			Assert.True(Global.CanAffordUpgradeEquipment(rifle));
			player.WeaponUpgradableLevelUp(girl, rifle);
			Assert.Equal(3, Global.GetCurrentUpgradableEquipmentData(girl, rifle).m_id);
			// The rank-up to id 3 takes all 800 gold and both materials, and leaves silicon at 2.
			Assert.Equal(0, player.GetRealGold());
			Assert.Equal(2, player.GetRealSilicon());
			Assert.Equal(0, player.GetUpgradeMaterial(1));
			Assert.Equal(point + 1, Global.GetBattlePoint(girl));

			// The end of the chain.
			player.SetGold(2000);
			// Going from id 3 to id 4 costs 1200 of the 2000 gold. After that there is no next
			// entry, and the max is id 4.
			player.WeaponUpgradableLevelUp(girl, rifle);
			Assert.Equal(800, player.GetRealGold());
			Assert.Null(Global.GetNextUpgradableEquipmentData(girl, rifle));
			Assert.Equal(4, Global.GetMaxUpgradableEquipmentData(girl, rifle).m_id);
			Assert.False(Global.CanAffordUpgradeEquipment(rifle));
			// At the end of the chain another level-up leaves gold unchanged.
			player.WeaponUpgradableLevelUp(girl, rifle);
			Assert.Equal(800, player.GetRealGold());
		}
	}
}
