using UnityEngine;

/// <summary>
/// The achievements: their ids (the index into PlayerInfo's achieved, reported and rewarded
/// flags and into the server's '0'/'1' strings), which are daily, their rewards and texts, and
/// the report that marks one achieved.
/// </summary>
public static class AchievementManager
{
	public enum Achievement
	{
		// wave level reached
		Achievement_StartFromHere = 0,
		Achievement_ComeOnAliens,
		Achievement_NotEnough,
		Achievement_HowManyOfThem,
		Achievement_HangOn,
		Achievement_LegendaryProtector,
		// gold earned in total
		Achievement_RichMan,
		Achievement_Wealthy,
		Achievement_Millionaire,
		Achievement_EnergyOut,
		// play time in total
		Achievement_JustABeginning,
		Achievement_StillAlive,
		Achievement_Savior,
		// enemies killed in total
		Achievement_FirstBlood,
		Achievement_300,
		Achievement_Reaper,
		Achievement_Undertaker,
		Achievement_Death,
		Achievement_Artillerist,
		// weapons
		Achievement_Mercenary,
		Achievement_BuyIntensity2Weapon,
		Achievement_BuyIntensity3Weapon,
		Achievement_BuyIntensity4Weapon,
		Achievement_WeaponRank2,
		Achievement_WeaponRank3,
		Achievement_WeaponRank4,
		Achievement_LevelUpWeapon,
		Achievement_FinestWeapon,
		// outfits
		Achievement_Fashionist,
		Achievement_NewJacket,
		Achievement_NewPants,
		Achievement_NewCap,
		Achievement_BuyIntensity2Armor,
		Achievement_BuyIntensity3Armor,
		Achievement_BuyIntensity4Armor,
		Achievement_Masquerade,
		Achievement_ArmorRank2,
		Achievement_ArmorRank3,
		Achievement_ArmorRank4,
		Achievement_LevelUpArmor,
		Achievement_FinestArmor,
		// first purchase; the wave end's first-pay notice reads it as FIRST_GET_SILICON
		Achievement_FirstPay,
		FIRST_GET_SILICON = Achievement_FirstPay,
		// daily
		Achievement_ClearAWave,
		Achievement_ThatsClose,
		Achievement_Skilled,
		Achievement_Expert,
		Achievement_Master,
		// every other achievement that is not daily
		Grand_Adventure,
		COUNT
	}

	/// <summary>
	/// NotOwn: not achieved (a daily one: not today). NotArchive: achieved, not yet reported.
	/// NotGet: reported, reward not yet taken. HasGet: reward taken.
	/// </summary>
	public enum AchievementStatus
	{
		NotOwn,
		NotArchive,
		NotGet,
		HasGet,
	}

	// Text ids of the names and descriptions: the achievement id added to these.
	public const int NAME_TEXT_ID = 1200;
	public const int DESCRIPTION_TEXT_ID = 1300;

	// Rewards by achievement id. Each achievement gives gold or gems: the wave end's dialog and
	// its offline claim know no other reward.
	public static int[] AchievementRewardsCoins = new int[(int)Achievement.COUNT]
	{
		500, 2000, 0, 0, 0, 0,
		1000, 5000, 0, 500,
		1000, 0, 0,
		200, 1000, 3000, 0, 0, 0,
		1000, 1000, 3000, 0, 1000, 3000, 0, 500, 0,
		2000, 500, 500, 500, 1000, 3000, 0, 0, 1000, 3000, 0, 500, 0,
		5000,
		300, 500, 300, 600, 0,
		0
	};
	public static int[] AchievementRewardsGems = new int[(int)Achievement.COUNT]
	{
		0, 0, 5, 10, 15, 30,
		0, 0, 20, 0,
		0, 5, 20,
		0, 0, 0, 10, 30, 10,
		0, 0, 0, 10, 0, 0, 10, 0, 20,
		0, 0, 0, 0, 0, 0, 10, 5, 0, 0, 10, 0, 20,
		0,
		0, 0, 0, 0, 2,
		50
	};
	public static int[] AchievementRewardsEnergy = new int[(int)Achievement.COUNT];
	public static int[] AchievementRewardsMaterialId = new int[(int)Achievement.COUNT];
	public static int[] AchievementRewardsMaterialCount = new int[(int)Achievement.COUNT];

	public static void ReportAchievement(Achievement achievement)
	{
		ReportAchievement(achievement, false);
	}

	/// <summary>
	/// isAchieved: the server has already marked it achieved (a reply to NetworkRequestUtils), so
	/// only the report is left. Otherwise the game marks it achieved here, offline only: online the
	/// server decides the achievements from what the battles send it. Reporting one that is already
	/// achieved changes nothing.
	/// </summary>
	public static void ReportAchievement(Achievement achievement, bool isAchieved)
	{
		PlayerInfo info = DataCache.CurrentPlayerInfo;
		int i = (int)achievement;
		if (info == null || IsUnusedAchievement(achievement))
		{
			return;
		}

		if (!isAchieved)
		{
			if (NetworkRequestUtils.UsingNetworkData || IsHaveAchievement(achievement))
			{
				return;
			}
			if (IsDailyAchievement(achievement))
			{
				// achieved again on a later day: the reward of that day was another one
				info.SetAchievementRewardStatus(i, false);
				info.SetAchievementAchieveTime(i, Global.GetServerTime());
			}
			info.SetAchievementStatus(i, true);

			if (UIGameManager.Active)
			{
				UIGameManager.Active.AddAchievedAchievements(i);
			}
		}
		info.SetAchievementSendStatus(i, true);

		if (UIShop.Active)
		{
			UIShop.Active.UpdateTopRightCorner();
		}

		if (!isAchieved && achievement != Achievement.Grand_Adventure && !IsDailyAchievement(achievement))
		{
			for (int k = 0; k < (int)Achievement.COUNT; k++)
			{
				Achievement other = (Achievement)k;
				if (other != Achievement.Grand_Adventure && !IsDailyAchievement(other) && !IsHaveAchievement(other))
				{
					return;
				}
			}
			ReportAchievement(Achievement.Grand_Adventure);
		}
	}

	/// <summary>
	/// Achieved; a daily achievement only when it was achieved today.
	/// </summary>
	public static bool IsHaveAchievement(Achievement achievement)
	{
		PlayerInfo info = DataCache.CurrentPlayerInfo;
		int i = (int)achievement;
		if (info == null || IsUnusedAchievement(achievement) || !info.m_achievementStatus[i])
		{
			return false;
		}
		if (IsDailyAchievement(achievement))
		{
			return info.m_achievementAchieveTime.ContainsKey(i) && Global.IsToday(info.m_achievementAchieveTime[i]);
		}
		return true;
	}

	public static AchievementStatus GetAchievementStatus(Achievement achievement)
	{
		PlayerInfo info = DataCache.CurrentPlayerInfo;
		int i = (int)achievement;
		if (!IsHaveAchievement(achievement))
		{
			return AchievementStatus.NotOwn;
		}
		// The reported flag of a daily achievement may be left from an earlier day: a daily one
		// counts as reported once its reward is taken.
		if (!info.m_achievementSendStatus[i] || (IsDailyAchievement(achievement) && !info.m_achievementRewardStatus[i]))
		{
			return AchievementStatus.NotArchive;
		}
		if (!info.m_achievementRewardStatus[i])
		{
			return AchievementStatus.NotGet;
		}
		return AchievementStatus.HasGet;
	}

	/// <summary>
	/// Ids with no achievement (the saved strings hold 90 flags).
	/// </summary>
	public static bool IsUnusedAchievement(Achievement achievement)
	{
		return (int)achievement < 0 || (int)achievement >= (int)Achievement.COUNT;
	}

	public static bool IsDailyAchievement(Achievement achievement)
	{
		switch (achievement)
		{
		case Achievement.Achievement_ClearAWave:
		case Achievement.Achievement_ThatsClose:
		case Achievement.Achievement_Skilled:
		case Achievement.Achievement_Expert:
		case Achievement.Achievement_Master:
			return true;
		}
		return false;
	}

	/// <summary>
	/// How many daily (true) or other (false) achievements are achieved with the reward not taken.
	/// </summary>
	public static int CountRewardNumber(bool isDaily)
	{
		PlayerInfo info = DataCache.CurrentPlayerInfo;
		int count = 0;
		if (info == null)
		{
			return count;
		}
		for (int i = 0; i < (int)Achievement.COUNT; i++)
		{
			Achievement achievement = (Achievement)i;
			if (IsDailyAchievement(achievement) == isDaily && IsHaveAchievement(achievement)
				&& !info.m_achievementRewardStatus[i])
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// The achievement's name.
	/// </summary>
	public static string GetAchievementIdString(Achievement achievement)
	{
		return DataTables.GetTextDataByID(NAME_TEXT_ID + (int)achievement);
	}

	public static string GetAchievementDescription(Achievement achievement)
	{
		return DataTables.GetTextDataByID(DESCRIPTION_TEXT_ID + (int)achievement);
	}
}
