/*
 * Holds one player's saved progress and moves it to and from Unity PlayerPrefs: currencies, energy
 * that refills over time, levels, per-character equipment states, achievements, guide flags,
 * blueprints and half-price timers. Each Save method turns a field into text, mostly with '|'
 * between entries and a tab or comma inside one, and often passes it through Encode. Each Load
 * method parses that text back, falls back to a default and usually writes the result again. Every
 * write goes through PlayerPrefsSetString or PlayerPrefsSetInt, which drop any key that
 * NeedLocalSave does not list. Several integers are held with an offset that only CheatValue and
 * UnCheatValue handle, and Load expects a freshly constructed instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;

[System.Serializable]
public class PlayerInfo
{
	/// <summary>
	/// The numbers are what the save strings and the server byte hold. ReportArmorSetAchievement
	/// also treats every value from Owned upward as owned. Neither the order nor the values can
	/// change without breaking saved data and that check.
	/// </summary>
	public enum EquipmentStatus
	{
		Available = 0,
		Locked = 1,
		Owned = 2,
		Equipped = 3,
		Prepared = 4,
	}

    /// <summary>
    /// One bonus on a weapon or outfit. The loaders divide the saved figure by 100 before storing
    /// it in value.
    /// </summary>
    public struct ExtraAttribute
    {
        public Attribute.AttributeEnum type;
        public float value;
    }

	public int CHEAT_CODE_INIT;
	private string m_gameDataVersion;
	/// <summary>
	/// Static, so every instance shares it: constructing another PlayerInfo changes the prefix of
	/// every key that all instances read and write.
	/// </summary>
	private static string m_prefix;
	private int m_failureCount;
	private int m_adActiveGame;
	/// <summary>
	/// Running total of gold gained through AddGold. Spending never lowers it, and it drives the
	/// wealth achievements.
	/// </summary>
	private int m_historyGold;
	/// <summary>
	/// Holds the offset form of the amount, and m_goldCheatCode records which way the offset went.
	/// Only the Gold property gives the real number.
	/// </summary>
	private int m_gold;
	private int m_goldCheatCode;
	private int m_silicon;
	private int m_siliconCheatCode;
	private int m_energy;
	private int m_energyCheatCode;
	/// <summary>
	/// Time from which the next energy point is counted, on the clock GetEnergy chooses. GetEnergy
	/// moves it forward by whole refill intervals only.
	/// </summary>
	private int m_energyUpdateTime;
	private float m_volume;
	private int m_combos;
	public bool m_rateStatus;
	public bool m_endStatus;
	public int m_totalKilledNum;
	public int m_lastWeaponId;
	private int m_waveLevel;
	/// <summary>
	/// 1 or 0, written by SetCanSelectExpload and saved under the SelectExpload key.
	/// </summary>
	private int explodeUnlock;
	private int m_BonusWalnutriumLevel;
	/// <summary>
	/// Keyed by the prefab index that DataCache gives for each trinket name.
	/// </summary>
	public Dictionary<short, EquipmentStatus> m_trinketStatus;
	/// <summary>
	/// The number of wipe-outs used, kept with the time of the last one (seconds added to
	/// Global.GetStartDate). GetWipeOutCount counts them only for that day.
	/// </summary>
	public int m_wipeOutCount;
	public int m_wipeOutTime;
	/// <summary>
	/// 0 means no energy package was bought. Any other value is a time that IsShowEnergyPackage
	/// checks with Global.IsToday.
	/// </summary>
	public int m_energyBuyTime;
	public int m_duelCount;
	public int m_duelTime;
	private int m_finishedLoadFlag;
	/// <summary>
	/// Time gathered since the half-price timers were last saved. It is shared by all characters
	/// and reset to 0 on each save from ReduceHalfPriceTime.
	/// </summary>
	public float m_LastSaveTimeHalfPrice;
	/// <summary>
	/// Text of the form "&lt;date&gt;-&lt;index&gt;" built by SetDailyBonus. It defaults to
	/// "0-0-0-0".
	/// </summary>
	public string m_DailyBonus;
	/// <summary>
	/// Tags stored next to an offset value: LEFT means the offset was added and RIGHT that it was
	/// subtracted. Any other tag, including the default 0, makes UnCheatValue return the number
	/// unchanged.
	/// </summary>
	public int CHEAT_CODE_LEFT = 11;
	public int CHEAT_CODE_RIGHT = 22;
	/// <summary>
	/// 1 means true, any other value false. The same holds for m_IsFirstToGame.
	/// </summary>
	private int m_IsFirstToPlayMovie = 1;
	/// <summary>
	/// DIFFICULTY_NUMBER is declared further down, but it is static. Static fields are set before
	/// any instance initializer runs, so these four arrays get its value of 5.
	/// </summary>
	private int[] m_endlessHighScoreSingle = new int[DIFFICULTY_NUMBER];
	private int[] m_endlessHighScoreMultiplay = new int[DIFFICULTY_NUMBER];
	private int[] m_endlessHighestWaveSingle = new int[DIFFICULTY_NUMBER];
	private int[] m_endlessHighestWaveMultiplay = new int[DIFFICULTY_NUMBER];
	public int m_Language = -1;
	public int m_IsFirstToGame = 1;
	/// <summary>
	/// Level per [character, item type]. It is kept plain, with no offset, and set to 1 by
	/// LoadItemLevel when nothing is saved.
	/// </summary>
	public int[,] m_itemLevel = new int[4, 9];
	/// <summary>
	/// Ten skill levels shared by all characters. They are held in offset form with one tag each in
	/// m_skillLevelCheatCode.
	/// </summary>
	private int[] m_skillLevel = new int[10];
	private int[] m_skillLevelCheatCode = new int[10];
	/// <summary>
	/// Prefab indices of the equipped skills, with no duplicates and at most
	/// Global.MAX_EQUIPPED_SKILL of them.
	/// </summary>
	private List<short> m_skillEquipped = new List<short>();
	private int[] m_FacilitiesLevel = new int[4];
	private int[] m_FacilitiesLevelCheatCode = new int[4];
	/// <summary>
	/// The facility type in each of the three positions, or -1 for an empty one. The setters keep a
	/// type in at most one position, and the slots hold 0 until LoadFacilitiesPosType runs.
	/// </summary>
	public int[] m_FacilitiesPosType = new int[3];
	/// <summary>
	/// Level per [character, component type] in offset form. GetComponentLevel reports 1 for
	/// indices outside the table.
	/// </summary>
	private int[,] m_componentLevel = new int[4, 8];
	private int[,] m_componentLevelCheatCode = new int[4, 8];
	public bool[,] m_missionStatus = new bool[4, Global.MAX_MISSION_LEVEL_NUM];
	/// <summary>
	/// The three achievement arrays are indexed by the AchievementManager.Achievement value, as the
	/// casts in CheckAchievement show.
	/// </summary>
	public bool[] m_achievementStatus = new bool[90];
	public bool[] m_achievementSendStatus = new bool[90];
	public bool[] m_achievementRewardStatus = new bool[90];
	/// <summary>
	/// Daily achievement id mapped to the time it was reached, in seconds added to
	/// Global.GetStartDate. CheckAchievement uses it to reset dailies on a new day.
	/// </summary>
	public Dictionary<int, int> m_achievementAchieveTime = new Dictionary<int, int>();
	public bool[] m_tutorialStatus = new bool[7];
	public bool[] m_shopGuideStatus = new bool[12];
	private int[] m_charLevel = new int[4];
	private int[] m_charLevelCheatCode = new int[4];
	/// <summary>
	/// Experience per character, kept plain and saved unencoded under the Exp key.
	/// </summary>
	public float[] m_charExp = new float[4];
	/// <summary>
	/// Per-character, per-enemy counts. In this file they are filled only by
	/// LoadEnemyKilledNumFromString while LoadEnemyKillNum folds them into m_totalKilledNum.
	/// </summary>
	public int[,] m_enemyKilledNum = new int[4, Global.EnemyNum];
	/// <summary>
	/// Level per [character, Global.WeaponType] in offset form. The constructor starts every slot
	/// at 1.
	/// </summary>
	private int[,] m_weaponLevel = new int[4, 2];
	private int[,] m_weaponLevelCheatCode = new int[4, 2];
	/// <summary>
	/// 1 means the skill auto-add has not been done yet; m_canAutoAddFacities follows the same rule
	/// for facilities. The m_hasAutoAdd...Once properties read and write the inverse.
	/// </summary>
	private int m_canAutoAddSkill = 1;
	private int m_canAutoAddFacities = 1;
	/// <summary>
	/// Play time per character type. AddPlayTime compares the total against 3600 per hour, so the
	/// values are seconds.
	/// </summary>
	private float[] m_playTime = new float[4];
	private List<short>[] m_skillNew = new List<short>[4];
	private List<short>[] m_facilitiesNew = new List<short>[4];
	private List<string>[] m_weaponNew = new List<string>[4];
	private List<string>[] m_outfitNew = new List<string>[4];
	/// <summary>
	/// Parallel lists: entry i of the key list is a prefab index, and entry i of the value list
	/// holds that item's status and equipment kind. TransformToServerEquipData fills them and
	/// TransformToClientEquipData reads them back.
	/// </summary>
	private List<short> m_ServerEquipDataIndexKey = new List<short>();
	private List<ServerEquipData> m_ServerEquipDataValue = new List<ServerEquipData>();
	private int[] m_skillSlotUnlock = new int[4];
	/// <summary>
	/// Per character, a weapon prefab index mapped to its component's prefab index, where -1 means
	/// no component.
	/// </summary>
	public Dictionary<short, short>[] m_weaponComponent = new Dictionary<short, short>[4];
	public Dictionary<short, short>[,] m_armorComponent = new Dictionary<short, short>[4, 3];
	public Dictionary<short, EquipmentStatus>[] m_weaponStatus = new Dictionary<short, EquipmentStatus>[4];
	/// <summary>
	/// Weapon prefab index mapped to the id of its upgrade data row in DataTables.
	/// </summary>
	public Dictionary<short, int>[] m_weaponUpgradableLevel = new Dictionary<short, int>[4];
	public Dictionary<short, List<ExtraAttribute>>[] m_weaponExtraAttribute = new Dictionary<short, List<ExtraAttribute>>[4];
	public Dictionary<short, EquipmentStatus>[,] m_outfitStatus = new Dictionary<short, EquipmentStatus>[4, 3];
	public Dictionary<short, int>[,] m_outfitUpgradableLevel = new Dictionary<short, int>[4, 3];
	public Dictionary<short, List<ExtraAttribute>>[,] m_outfitExtraAttribute = new Dictionary<short, List<ExtraAttribute>>[4, 3];
	/// <summary>
	/// Material id mapped to the amount held. It is changed through AddUpgradeMaterial and
	/// SubUpgradeMaterial, which save at once.
	/// </summary>
	public Dictionary<int, int> m_upgradeMaterial = new Dictionary<int, int>();
	/// <summary>
	/// Slot 0 is for wave 3 and slot 1 for every other wave; see SetFirstPayFlag.
	/// </summary>
	public bool[] m_firstPayFlag = new bool[2];
	/// <summary>
	/// Entry wave-1 marks whether that wave was cleared perfectly.
	/// </summary>
	public bool[] m_perfectWave = new bool[Global.MAX_LEVEL_DOUBLE];
	public bool m_hasBoughtSoft1 = true;
	private List<bool> m_packageStatus = new List<bool>();
	private Global.CharIndex m_selectCharacterType = Global.CharIndex.Gunner;
	private string m_playerName = string.Empty;
	/// <summary>
	/// Keys are "&lt;character string&gt;_&lt;blueprint name&gt;" entries taken from
	/// Global.BlueprintString, and the value is true once bought.
	/// </summary>
	public Dictionary<string, bool>[] m_blueprint = new Dictionary<string, bool>[4];
	/// <summary>
	/// Remaining half-price time per blueprint key. ReduceHalfPriceTime counts it down and removes
	/// the entry once it reaches 0.
	/// </summary>
	public Dictionary<string, float>[] m_halfPriceLastTime = new Dictionary<string, float>[4];

	private static int DIFFICULTY_NUMBER = 5;

	/// <summary>
	/// Sets the shared key prefix and gives every per-character dictionary and list an empty
	/// instance. The loaders rely on these being empty, because they Add keys. Weapon levels and
	/// the wave start at 1, and all achievement flags start false. Saved data is read only by a
	/// later call to Load.
	/// </summary>
	public PlayerInfo(string gc)
	{
		Prefix = gc;
		for(int i = 0; i < 4; i++)
		{
			m_weaponComponent[i] = new Dictionary<short, short>();
			m_weaponStatus[i] = new Dictionary<short, EquipmentStatus>();
			m_weaponUpgradableLevel[i] = new Dictionary<short, int>();
			m_weaponExtraAttribute[i] = new Dictionary<short, List<ExtraAttribute>>();
			m_blueprint[i] = new Dictionary<string, bool>();
			m_halfPriceLastTime[i] = new Dictionary<string, float>();
		}
		for(int i = 0; i < 4; i++)
		{
			for(int j = 0; j < 3; j++)
			{
				m_armorComponent[i, j] = new Dictionary<short, short>();
				m_outfitStatus[i, j] = new Dictionary<short, EquipmentStatus>();
				m_outfitUpgradableLevel[i, j] = new Dictionary<short, int>();
				m_outfitExtraAttribute[i, j] = new Dictionary<short, List<ExtraAttribute>>();
			}
		}
		m_trinketStatus = new Dictionary<short, EquipmentStatus>();
		for(int i = 0; i < 4; i++)
		{
			m_skillNew[i] = new List<short>();
			m_facilitiesNew[i] = new List<short>();
			m_weaponNew[i] = new List<string>();
			m_outfitNew[i] = new List<string>();
		}
		// Written without CheatValue. The tags are still 0 at this point, so UnCheatValue returns
		// these 1s unchanged.
		for(int i = 0; i < m_weaponLevel.GetLength(0); i++)
		{
			for(int j = 0; j < m_weaponLevel.GetLength(1); j++)
			{
				m_weaponLevel[i, j] = 1;
			}
		}
		ResetPlayTime();
		m_waveLevel = 1;
		ResetAchievementStatus();
		for(int i = 0; i < m_achievementSendStatus.Length; i++)
		{
			m_achievementSendStatus[i] = false;
		}
		ResetAchievementRewardStatus();
	}

	public string GameDataVersion
	{
		get{return m_gameDataVersion;}
		set{m_gameDataVersion = value;}
	}

	public static string Prefix
	{
        get { return m_prefix; }
		set { m_prefix = value; }
	}

	/// <summary>
	/// The setter saves the count at once.
	/// </summary>
	public int FailureCount
	{
		get{return m_failureCount;}
		set{m_failureCount = value; SaveFailureCount();}
	}

	public int AdActiveGame
	{
		get{return m_adActiveGame;}
		set{m_adActiveGame = value; SaveAdActiveGame();}
	}

	/// <summary>
	/// The setter stores the plain value and then offsets it in place, and the getter removes the
	/// offset. Reading m_gold directly gives the offset form, not the amount.
	/// </summary>
	public int Gold
	{
		get{return UnCheatValue(m_gold,m_goldCheatCode);}
		set{m_gold = value;CheatValue(ref m_gold, ref m_goldCheatCode);}
	}	

	public int Silicon
	{
		get{return UnCheatValue(m_silicon,m_siliconCheatCode);}
		set{m_silicon = value;CheatValue(ref m_silicon, ref m_siliconCheatCode);}
	}	

	/// <summary>
	/// Returns the prefab name of the first weapon of this character marked Equipped, in the
	/// dictionary's enumeration order. It returns null when none is marked.
	/// </summary>
	public string GetCurrentWeapon(Global.CharIndex chartype)
	{
		foreach(short ind in m_weaponStatus[(int)chartype].Keys)
		{
			if(m_weaponStatus[(int)chartype][ind] == EquipmentStatus.Equipped)
			{
				return DataCache.GetPrefabStrFromIndex(ind);
			}
		}
		return null;
	}

	/// <summary>
	/// Same search as GetCurrentWeapon, but for the Prepared status.
	/// </summary>
	public string GetPreparedWeapon(Global.CharIndex chartype)
	{
		foreach(short ind in m_weaponStatus[(int)chartype].Keys)
		{
			if(m_weaponStatus[(int)chartype][ind] == EquipmentStatus.Prepared)
			{
				return DataCache.GetPrefabStrFromIndex(ind);
			}
		}        
		return null;
	}

	/// <summary>
	/// Looks the prefab index up for each character in turn: first among weapons, then in each
	/// armor category. Trinkets are checked last. The first dictionary that holds the index gives
	/// the answer, and an index found nowhere reports Locked.
	/// </summary>
	public EquipmentStatus GetEquipStatus(string name)
	{
		short key = DataCache.GetPrefabIndexFromStr(name);

		for(int i = 0; i < (int)Global.ChaterIndexMax; i++)
		{
			if(m_weaponStatus[i].ContainsKey(key))
			{
				return m_weaponStatus[i][key];
			}
			
			for(int j = 0; j < (int)Armor.Category.NumCategories; j++)
			{
				if(m_outfitStatus[i, j].ContainsKey(key))
				{
					return m_outfitStatus[i, j][key];
				}
			}
		}
		if(m_trinketStatus.ContainsKey(key))
		{
			return m_trinketStatus[key];
		}
		return EquipmentStatus.Locked;
	}

	/// <summary>
	/// Returns the name of the first item marked Equipped in one character's armor category, or
	/// null. SetArmorStatus keeps at most one item per category in that state.
	/// </summary>
	public string GetCurrentArmor(Global.CharIndex chartype, Armor.Category armorpart)
	{
		foreach(short ind in m_outfitStatus[(int)chartype, (int)armorpart].Keys)
		{
			if(m_outfitStatus[(int)chartype, (int)armorpart][ind] == EquipmentStatus.Equipped)
			{
				return DataCache.GetPrefabStrFromIndex(ind);
			}
		}
		return null;
	}

	public string GetCurrentTrinket()
	{
		foreach(short ind in m_trinketStatus.Keys)
		{
			if(m_trinketStatus[ind] == EquipmentStatus.Equipped)
			{
				return DataCache.GetPrefabStrFromIndex(ind);
			}
		}
		return null;
	}

	/// <summary>
	/// Reads DataCache.CurrentPlayerInfo rather than this instance. It is true when no energy
	/// package was ever bought, or when the last purchase was not today.
	/// </summary>
	public bool IsShowEnergyPackage()
	{		
		return (DataCache.CurrentPlayerInfo.m_energyBuyTime == 0) ||
			!Global.IsToday(DataCache.CurrentPlayerInfo.m_energyBuyTime);		
	}

	/// <summary>
	/// Types outside PACKAGE_1..PACKAGE_2 are never shown. Inside that range, the entry at position
	/// (int)type means already bought when true, and a missing entry counts as not bought.
	/// </summary>
	public bool IsShowBankPackage(UIShop.BankButtonType type)
	{
		if(type < UIShop.BankButtonType.PACKAGE_1 || type > UIShop.BankButtonType.PACKAGE_2)
			return false;
		
        if (m_packageStatus.Count > (int)type)
        {
            return !m_packageStatus[(int)type];
        }
        return true;
	}

	/// <summary>
	/// One digit per package: '0' becomes false and any other digit true. For example "10" gives
	/// [true, false]. A non-digit character makes int.Parse throw.
	/// </summary>
	public void LoadPackageStatusFromString(string str)
	{
		m_packageStatus.Clear();
		for(int i=0; i < str.Length; i++)
		{
			m_packageStatus.Add(0 != int.Parse(str[i].ToString()));
		}
	}	

    /// <summary>
    /// Returns true whatever explodeUnlock holds.
    /// </summary>
    public bool IsCanSelectExpload()
	{       
        return true;
	}	

    /// <summary>
    /// Only the value 1 counts as allowed. 0, or any other saved number, gives false.
    /// </summary>
    public bool IsCanAutoAddSkill()
    {
        if (m_canAutoAddSkill == 1) 
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Saves both auto-add flags, not just the skill one.
    /// </summary>
    public void SetCanAutoAddSkill(bool value)
    {
        if (value)
        {
            m_canAutoAddSkill = 1;
        }
        else
        {
            m_canAutoAddSkill = 0;
        }
        SaveAutoSkillAndFacilities();
    }

	public bool IsCanAutoAddFacilities()
	{
		if(m_canAutoAddFacities == 1)
		{
			return true;
		}		
		return false;		
	}
	
	/// <summary>
	/// Saved at once under an unencoded key.
	/// </summary>
	public void SetBonusWalnutriumLevel(int value)
	{
		m_BonusWalnutriumLevel = value;
		SaveBonusWalnutriumLevel();
	}
	
	public int GetBonusWalnutriumLevel()
	{
		return m_BonusWalnutriumLevel;
	}

    public void SetCanAutoAddFacilities(bool value)
    {
        if (value)
        {
            m_canAutoAddFacities = 1;
        }
        else
        {
            m_canAutoAddFacities = 0;
        }
        SaveAutoSkillAndFacilities();
    }

	// The shop's auto-add (UIShop.AutoAddSkillAndFacilities) in this version's terms: a skill is
	// its place in DataTables.m_skillPool, a facility its type; both unlock by wave level and are
	// added by equipping them (offline: online the server equips); the skills and facilities in use
	// are the equipped ones; the "once" flags are the saved auto-add flags (1 = not done yet).
	public class EachRunItem
	{
		/// <summary>
		/// Position of the skill in DataTables.m_skillPool, or the facility type.
		/// </summary>
		public int index;
		/// <summary>
		/// 1 when that skill or facility is currently equipped, 0 otherwise.
		/// </summary>
		public int useCountdown;
	}

	/// <summary>
	/// Setting true stores 0 in m_canAutoAddSkill and saves it; setting false stores 1.
	/// </summary>
	public bool m_hasAutoAddSkillOnce
	{
		get { return !IsCanAutoAddSkill(); }
		set { SetCanAutoAddSkill(!value); }
	}

	public bool m_hasAutoAddFacilityOnce
	{
		get { return !IsCanAutoAddFacilities(); }
		set { SetCanAutoAddFacilities(!value); }
	}

	/// <summary>
	/// Builds a new array on every read, with one item per entry of DataTables.m_skillPool. Changes
	/// made to the returned items are not kept.
	/// </summary>
	public EachRunItem[] m_playerSkills
	{
		get
		{
			List<DataTables.PoolItem> pool = DataTables.m_skillPool;
			EachRunItem[] items = new EachRunItem[pool.Count];
			for (int i = 0; i < items.Length; i++)
			{
				items[i] = new EachRunItem();
				items[i].index = i;
				items[i].useCountdown = IsEquippedSkill(pool[i].m_key) ? 1 : 0;
			}
			return items;
		}
	}

	/// <summary>
	/// Item i stands for facility type i. It is marked 1 when that type sits in any of the three
	/// positions.
	/// </summary>
	public EachRunItem[] m_playerFacilities
	{
		get
		{
			EachRunItem[] items = new EachRunItem[DataTables.m_facilitiesPool.Count];
			for (int i = 0; i < items.Length; i++)
			{
				items[i] = new EachRunItem();
				items[i].index = i;
				items[i].useCountdown = IsFacilitiesEquip(i) ? 1 : 0;
			}
			return items;
		}
	}

	/// <summary>
	/// Unlocked when the skill's table row exists and the wave level has reached its m_unlockLevel.
	/// For example, unlock level 5 gives false at wave 4 and true at wave 5. An index outside
	/// m_skillPool throws.
	/// </summary>
	public bool IsSkillUnlocked(int index)
	{
		SkillInfoData data = DataTables.GetSkillInfo(DataTables.m_skillPool[index].m_key);
		return data != null && GetWaveLevel() >= data.m_unlockLevel;
	}

	public bool IsSkillCurrentlyUnlocked(int index)
	{
		return IsSkillUnlocked(index);
	}

	/// <summary>
	/// Equips the skill only while local data is in use; with network data it does nothing here.
	/// AddEquippedSkill's false result for a full list is not passed on.
	/// </summary>
	public void AddSkillEachRun(int index)
	{
		if (!NetworkRequestUtils.UsingNetworkData)
		{
			AddEquippedSkill(DataTables.m_skillPool[index].m_key);
		}
	}

	/// <summary>
	/// Uses the level-1 row of the facility's table to find its unlock wave. A type with no such
	/// row is never unlocked.
	/// </summary>
	public bool IsFacilityUnlocked(int type)
	{
		FacilitiesData data = DataTables.GetFacilitiesData(type, 1);
		return data != null && GetWaveLevel() >= data.m_unlockLevel;
	}

	public bool IsFacilityCurrentlyUnlocked(int type)
	{
		return IsFacilityUnlocked(type);
	}

	/// <summary>
	/// Offline only: puts the type into the first empty position, unless it is already placed or no
	/// position is free.
	/// </summary>
	public void AddFacilityEachRun(int type)
	{
		if (!NetworkRequestUtils.UsingNetworkData)
		{
			AddFacilitiesPosType(type);
		}
	}

    /// <summary>
    /// Saves at once, through the same encoded key Save uses.
    /// </summary>
    public void SetCanSelectExpload(bool value)
    {
        if (value)
        {
            explodeUnlock = 1;
        }
        else
        {
            explodeUnlock = 0;
        }
        SaveSelectExpload();
    }

	/// <summary>
	/// Writes every group through its own Save method. Each passes its key to PlayerPrefsSetString
	/// or PlayerPrefsSetInt, which write only keys that NeedLocalSave lists. The equipment loops
	/// run over Global.ChaterIndexMax characters and Armor.Category.NumCategories categories; the
	/// component and item loops use a fixed 4.
	/// </summary>
	public void Save()
	{
        SaveGold();
		SaveSilicon();
		SaveEnergy();
		SaveWipeOutCount();
		SaveDuelCount();
		
		SaveVolume();
		
		SaveCombos();
		
		SaveLevelExp();
		
		SaveEnemyKillNum();
		SaveWeaponLevel();

		SaveWaveLevel();

		SaveSelectExpload();

		SavePlayTime();

		SaveAutoSkillAndFacilities();
		
		SaveAchievementStatus();
		SaveAchievementSendStatus();
		SaveAchievementAchieveTime();
		SaveTutorialStatus();
		SaveShopGuideStatus();
		SaveFirstToGame();
		SaveRateStatus();
		SaveEndStatus();
		SavePlayerName();
		SaveSelectCharacterType();
		SaveFirstPayFlag();
		SavePerfectWave();
		SaveDailyBonus();
		SaveEndlessHighScoreSingle();
		SaveEndlessHighScoreMultiplay();
		SaveEndlessHighestWaveSingle();
		SaveEndlessHighestWaveMultiplay();
		SaveSkillSlotUnlock();
		SaveAdSwitchFlag();
		SaveAdActiveGame();
		SaveMissionStatus();
		SaveFirstToPlayMovie();
		SaveFailureCount();
		SaveAchievementRewardStatus();
		SaveUpgradeMaterial();
		
		for(int i = 0; i < (int)Global.ChaterIndexMax; i++)
		{
			SaveWeaponComponent((Global.CharIndex)i);
			SaveWeaponStatus((Global.CharIndex)i);
			SaveNewSkill((Global.CharIndex)i);
			SaveNewFacilities((Global.CharIndex)i);
			SaveNewEquip((Global.CharIndex)i);
			SaveBlueprint ((Global.CharIndex)i);
			SaveHalfPriceLastTime((Global.CharIndex)i);
			SaveWeaponUpgradableLevel((Global.CharIndex)i);

			for (int j = 0; j < (int)Armor.Category.NumCategories; j++)
			{
				SaveArmorComponent((Global.CharIndex)i, (Armor.Category)j);
				SaveArmorStatus((Global.CharIndex)i, (Armor.Category)j);
				SaveOutfitUpgradableLevel((Global.CharIndex)i, (Armor.Category)j);
			}
		}
		
		SaveTrinketStatus();
		
		for(int i = 0; i < 4; i++)
		{			
			SaveComponentLevel(i);			
			SaveItemLevel(i);
		}
		
		SaveSkillLevel();		
		SaveFacilitiesLevel();		
		SaveFacilitiesPosType();
		SaveEquippedSkill();
	}
	
	/// <summary>
	/// Decides which keys reach PlayerPrefs. Keys are compared as exact strings, so an entry here
	/// must match the text its Save method builds, including whether that key went through Encode.
	/// Any key not matched here is not written.
	/// </summary>
	private static bool NeedLocalSave(string tag)
	{
		if(tag.Equals(Prefix + "Volume"))
			return true;
		
		if(tag.Equals(Prefix + "RateStatus"))
			return true;
		
		// The four per-character loops accept the new-item list keys for each character string in
		// Global.CharString.
		for(int i = 0; i < (int)Global.ChaterIndexMax; i++)
		{
			string new_skill = Prefix + "_newSkill_" + Global.CharString[i];
			if(tag.Equals(new_skill))
				return true;
		}
		
		for(int i = 0; i < (int)Global.ChaterIndexMax; i++)
		{
			string new_weapon = Prefix + "_newWeapon_" + Global.CharString[i];
			if(tag.Equals(new_weapon))
				return true;
		}
		
		for(int i = 0; i < (int)Global.ChaterIndexMax; i++)
		{
			string new_outfit = Prefix + "_newOutfit_" + Global.CharString[i];
			if(tag.Equals(new_outfit))
				return true;
		}
		
		for(int i = 0; i < (int)Global.ChaterIndexMax; i++)
		{
			string facilities = Prefix + "_newFacilities_" + Global.CharString[i];
			if(tag.Equals(facilities))
				return true;
		}
		
		if(tag.Equals(Prefix + "FirstPayFlag"))
			return true;

		if(tag.Equals(Prefix + "SelectCharacterType"))
			return true;

		if(tag.Equals(Prefix + "receipt"))
			return true;
				
		if(tag.Equals(Encode("CurrentUuid")))
			return true;
		
		if(tag.Equals(Encode("Email")))
			return true;

		return false;
	}
	
	/// <summary>
	/// Restores every group. It must run once on a fresh instance: the equipment, trinket,
	/// component, blueprint and upgrade loaders Add keys, and Dictionary.Add throws on a key
	/// already present. LoadVolume runs first and applies the volume to AudioListener, and
	/// LoadEnergy adds the refill earned while the game was closed.
	/// </summary>
	public void Load()
	{
		LoadVolume();		
		LoadRateStatus();
		LoadNewSkill();
		LoadNewEquip();
		LoadNewFacilities();		
		LoadFirstPayFlag();
		LoadSelectCharacterType();
		LoadGold();
		LoadSilicon();
		LoadEnergy();
		LoadWipeOutCount();
		LoadDuelCount();
		LoadCombos();
		LoadLevelExp();
		LoadEnemyKillNum();
		LoadWeaponLevel();
		LoadWeaponStatus();
		LoadWeaponUpgradableLevel();
		LoadWeaponComponent();
		LoadArmorComponent();
		LoadArmorStatus();
		LoadOutfitUpgradableLevel();
		LoadUpgradeMaterial();
		LoadTrinketStatus();
		LoadWaveLevel();

		LoadEquippedSkill();
		
		LoadSelectExpload();

		LoadPlayTime();

		LoadAutoSkillAndFacilities();
		
		LoadAchievementStatus();
		LoadAchievementSendStatus();
		LoadAchievementAchieveTime();
		LoadTutorialStatus();
		LoadShopGuideStatus();
		LoadFirstToGame();
        LoadEndStatus();
		LoadBonusWalnutriumLevel();
		LoadPlayerName();
		LoadPerfectWave();
		LoadDailyBonus();
		LoadEndlessHighScoreSingle();
		LoadEndlessHighScoreMultiplay();
		LoadEndlessHighestWaveSingle();
		LoadEndlessHighestWaveMultiplay();
		LoadSkillSlotUnlock();
		LoadBlueprint();
		LoadHalfPriceLastTime();
		LoadAdSwitchFlag();
		LoadAdActiveGame();
		LoadMissionStatus();
		LoadFirstToPlayMovie();
		LoadFailureCount();
		LoadAchievementRewardStatus();
		
		// LoadFacilitiesPosType does not put the index into its key, so all four calls read the
		// same entry and leave the same result.
		for(int i = 0; i < 4; i++)
		{						
			LoadComponentLevel(i);			
			LoadItemLevel(i);	
			LoadFacilitiesPosType(i);
		}		
		
		LoadSkillLevel();		
		LoadFacilitiesLevel();
	}
	
	/// <summary>
	/// Rejects amounts of 0 or less, and rejects a sum that overflows. For example, gold at
	/// int.MaxValue - 5 plus 10 wraps to a negative number, so the method returns false and nothing
	/// changes.
	/// </summary>
	public bool AddGold(int gold)
	{
		if(gold <= 0)
			return false;
        
        // Read through the property so the offset is removed before adding.
        int curGold = Gold;
		
		curGold += gold;
		if(curGold < 0)
			return false;
        
        Gold = curGold;
		
		// 战后金币累加
		m_historyGold += gold;
		
		if(m_historyGold >= 10000)
			AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_RichMan);
		
		if(m_historyGold >= 100000)
			AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_Wealthy);
		
		if(m_historyGold >= 1000000)
			AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_Millionaire);

		SaveGold();
		
		return true;
	}
	
	public int GetHistoryGold()
	{
		return m_historyGold;
	}
	
	/// <summary>
	/// Rejects amounts of 0 or less, and rejects any spend that would go below zero. For example,
	/// 50 gold minus 80 is refused and the gold stays at 50.
	/// </summary>
	public bool SubGold(int gold)
	{
		if(gold <= 0)
			return false;
        
        int curGold = Gold;
		
		curGold -= gold;
		if(curGold < 0)
			return false;
        
        Gold = curGold;

		SaveGold();

		return true;
	}

    /// <summary>
    /// No checks, so any value, including a negative one, is stored and saved.
    /// </summary>
    public void SetGold(int gold)
    {
        Gold = gold;
		
		SaveGold();
    }
	
	/// <summary>
	/// SaveGold writes the current gold along with the new history total.
	/// </summary>
	public void SetHistoryGold(int gold)
	{
		m_historyGold = gold;
		
		SaveGold();
	}
	
	/// <summary>
	/// num may be negative or 0, and only a result below zero is refused. For example, 10 + (-15)
	/// returns false and leaves silicon at 10.
	/// </summary>
	public bool AddSilicon(int num)
	{
        int curSilicon = Silicon;
        curSilicon += num;
		if(curSilicon < 0)
			return false;
        
        Silicon = curSilicon;
        
        SaveSilicon();
		return true;
	}
	
	/// <summary>
	/// num may be 0, which returns true without a change. The upgrade methods rely on this for
	/// items with no hard-currency price.
	/// </summary>
	public bool SubSilicon(int num)
	{
        int curSilicon = Silicon;
        curSilicon -= num;
		if(curSilicon < 0)
			return false;
        
        Silicon = curSilicon;
        
        SaveSilicon();
		return true;
	}

    public void SetSilicon(int silicon)
    {
        Silicon = silicon;
        
        SaveSilicon();
    }
	
	/// <summary>
	/// Applies refill before returning, so this getter changes state. It adds one point per whole
	/// RESTORE_INTEVAL since m_energyUpdateTime, stops at MAX_ENERGY, and moves the stamp so the
	/// unused part of an interval carries over. With an interval of 600 and a cap of 10: energy 3,
	/// stamp 1000 and now 2500 give 1500 elapsed and +2, so energy is 5. The stamp becomes 2500 -
	/// 1500 % 600 = 2200, keeping 300 toward the next point.
	/// </summary>
	public int GetEnergy()
	{
		int iEnergy = UnCheatValue(m_energy,m_energyCheatCode);
		int iNow;
		// Uses server time when network data is in use, and local time otherwise. The stamp must
		// come from the same clock, or the elapsed time is meaningless.
		if(NetworkRequestUtils.UsingNetworkData)
			iNow = Global.GetServerTime();
		else
			iNow = Global.GetLocalTime();
		
		int iEnergyNew = m_energy;
		// 计算当前体力可能的变化
		if(iEnergy >= Global.MAX_ENERGY)
		{
			iEnergyNew = iEnergy;
			m_energyUpdateTime = iNow; // 数据矫正
		}
		else
		{
			// Integer division drops the partial interval; the line below the next branch keeps
			// that remainder in the stamp.
			int iNewEnergy = iEnergy + (iNow - m_energyUpdateTime)/ Global.RESTORE_INTEVAL;
			if(iNewEnergy >= Global.MAX_ENERGY)
			{
				iEnergyNew = Global.MAX_ENERGY;
				m_energyUpdateTime = iNow; // 数据矫正
			}
			else
			{
				iEnergyNew = iNewEnergy;		
				m_energyUpdateTime = iNow - (iNow - m_energyUpdateTime) % Global.RESTORE_INTEVAL; // 数据矫正
			}
		}
		
		m_energy = iEnergyNew;
		CheatValue(ref m_energy,ref m_energyCheatCode);
		
		return iEnergyNew;
	}
	
	/// <summary>
	/// Neither saves nor moves the stamp, so the next GetEnergy still counts refill from the old
	/// stamp.
	/// </summary>
	public void SetEnergy(int energy)
	{
		m_energy = energy;
		CheatValue(ref m_energy,ref m_energyCheatCode);
	}
	
	public void SetEnergyTime(int time)
	{
		m_energyUpdateTime = time;
	}
	
	/// <summary>
	/// Starts from the refilled amount, so points earned since the stamp are not lost. num may be
	/// negative. With a cap of 10, 9 + 5 stays 14 when cap is false and becomes 10 when cap is
	/// true.
	/// </summary>
	public bool AddEnergy(int num, bool cap = false)
	{
		int iEnergy = GetEnergy();
		
		iEnergy += num;
		if(iEnergy < 0)
			return false;
		
		if(cap && iEnergy > Global.MAX_ENERGY)
			iEnergy = Global.MAX_ENERGY;
		m_energy = iEnergy;
		CheatValue(ref m_energy, ref m_energyCheatCode);
		
		SaveEnergy();

		return true;
	}
	
	/// <summary>
	/// Starts from the refilled amount and refuses to go below zero. When energy was full,
	/// GetEnergy has just set the stamp to now, so refill after this spend starts from this moment.
	/// </summary>
	public bool SubEnergy(int num)
	{
		int iEnergy = GetEnergy();
		iEnergy -= num;
		if(iEnergy < 0)
			return false;

		// Reported only when the spend leaves exactly 0.
		if(iEnergy == 0)
		{
			AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_EnergyOut);
		}
		m_energy = iEnergy;
		CheatValue(ref m_energy, ref m_energyCheatCode);
		
		SaveEnergy();

		return true;
	}
	
	/// <summary>
	/// Calls GetEnergy, so the saved amount and stamp include refill up to the moment of saving.
	/// </summary>
	public void SaveEnergy()
	{		
		PlayerPrefsSetString(Encode(Prefix + "Energy"),
			Encode(((int)GetEnergy()).ToString()));
		
		PlayerPrefsSetString(Encode(Prefix + "EnergyUpdateTime"), 
			Encode(m_energyUpdateTime.ToString()));
	}
	
	/// <summary>
	/// With nothing saved, energy starts full and the stamp starts at local now; a negative saved
	/// value becomes 0. GetEnergy then adds the refill earned since the save, and the result is
	/// written back.
	/// </summary>
	public void LoadEnergy()
	{
		int iEnergy = int.Parse(Decode(PlayerPrefs.GetString(
			Encode(Prefix + "Energy"), Encode(Global.MAX_ENERGY.ToString()))));
		
		if(iEnergy < 0)
			iEnergy = 0;
		m_energy = iEnergy;
		CheatValue(ref m_energy, ref m_energyCheatCode);
		
		m_energyUpdateTime = int.Parse(Decode(PlayerPrefs.GetString(
			Encode(Prefix + "EnergyUpdateTime"), Encode(Global.GetLocalTime().ToString()))));
		
		GetEnergy();
		
		SaveEnergy();
	}
	
	/// <summary>
	/// Returns the wipe-outs left today: the daily allowance minus today's uses, never below 0.
	/// With an allowance of 3 and 2 uses today it returns 1; on another day, or with no recorded
	/// time, it returns 3.
	/// </summary>
	public int GetWipeOutCount()
	{
		int iWipeOutHasUsedCount = 0;
		// Always uses server time, unlike GetEnergy, which switches between clocks.
		System.DateTime now = Global.GetServerDateTime();
		System.DateTime lastWipeOutDate = Global.GetStartDate().AddSeconds(m_wipeOutTime);
		if(m_wipeOutTime == 0 || now.DayOfYear != lastWipeOutDate.DayOfYear)
		{
			iWipeOutHasUsedCount = 0;
		}
		else
		{
			iWipeOutHasUsedCount = m_wipeOutCount;
		}
		
		return Global.dailyWipeOutCount - iWipeOutHasUsedCount < 0 ? 0 : Global.dailyWipeOutCount - iWipeOutHasUsedCount;
	}
	
	/// <summary>
	/// The setters below neither save nor check, so SaveWipeOutCount must follow for the change to
	/// be written.
	/// </summary>
	public void SetWipeOutCount(int count)
	{
		m_wipeOutCount = count;
	}
	
	public void SetWipeOutTime(int time)
	{
		m_wipeOutTime = time;
	}
	
	public void SaveWipeOutCount()
	{
		PlayerPrefsSetString(Encode(Prefix + "WipeOutCount"), 
			Encode(m_wipeOutCount.ToString()));
		
		PlayerPrefsSetString(Encode(Prefix + "WipeOutTime"), 
			Encode(m_wipeOutTime.ToString()));
	}
	
	public void LoadWipeOutCount()
	{
		m_wipeOutCount = int.Parse(Decode(PlayerPrefs.GetString(
			Encode(Prefix + "WipeOutCount"), Encode("0"))));
		
		// With nothing saved, the last-use time defaults to the server's now, which makes
		// GetWipeOutCount treat the saved count as today's.
		m_wipeOutTime = int.Parse(Decode(PlayerPrefs.GetString(
			Encode(Prefix + "WipeOutTime"), Encode(Global.GetServerTime().ToString()))));
	}
	
	/// <summary>
	/// Returns the duels used today, not the duels left. A different day of the year, or a time of
	/// 0, gives 0.
	/// </summary>
	public int GetDuelCount()
	{
		System.DateTime now = Global.GetServerDateTime();
		System.DateTime lastDuelDate = Global.GetStartDate().AddSeconds(m_duelTime);
		if(m_duelTime == 0 || now.DayOfYear != lastDuelDate.DayOfYear)
		{
			return 0;
		}
		else
		{
			return m_duelCount;
		}
	}
	
	public void SetDuelCount(int count)
	{
		m_duelCount = count;
	}
	
	public void SetDuelTime(int time)
	{
		m_duelTime = time;
	}
	
	public void SaveDuelCount()
	{
		PlayerPrefsSetString(Encode(Prefix + "DuelCount"), 
			Encode(m_duelCount.ToString()));
		
		PlayerPrefsSetString(Encode(Prefix + "DuelTime"), 
			Encode(m_duelTime.ToString()));
	}
	
	public void LoadDuelCount()
	{
		m_duelCount = int.Parse(Decode(PlayerPrefs.GetString(
			Encode(Prefix + "DuelCount"), Encode("0"))));
		
		m_duelTime = int.Parse(Decode(PlayerPrefs.GetString(
			Encode(Prefix + "DuelTime"), Encode(Global.GetServerTime().ToString()))));
	}
	
	public float GetVolume()
	{
		return m_volume;
	}
	
	/// <summary>
	/// Saves at once, so a change persists without calling Save.
	/// </summary>
	public void SetVolume(float volume)
	{
		m_volume = volume;
		SaveVolume();
	}
	 
	/// <summary>
	/// Stored as plain, unencoded text; this key is one of those NeedLocalSave accepts.
	/// </summary>
	public void SaveVolume()
	{
		PlayerPrefsSetString(Prefix + "Volume", GetVolume().ToString());
	}
	
	/// <summary>
	/// Defaults to "1" when nothing is saved, and goes through SetVolume, so the value is written
	/// back while loading. Malformed text makes float.Parse throw.
	/// </summary>
	public void LoadVolume()
	{
		SetVolume(float.Parse(PlayerPrefs.GetString(Prefix + "Volume", "1")));
		
		// 加载游戏音量设置
		AudioListener.volume = GetVolume();
	}

	public void SetFirstToGame(bool value)
	{
		if(value)
			m_IsFirstToGame = 1;
		else
			m_IsFirstToGame = 0;
		
		// Saves at once as an unencoded int.
		SaveFirstToGame();
	}
	
	public bool IsFirstToGame()
	{
		if(m_IsFirstToGame == 1)
			return true;
		
		return false;
	}

	public void SaveFirstToGame()
	{
		PlayerPrefsSetInt(Prefix + "FirstToGame", m_IsFirstToGame);
	}
	
	public void LoadFirstToGame()
	{
		// Defaults to 1, so a new install counts as a first start.
		m_IsFirstToGame = PlayerPrefs.GetInt(Prefix + "FirstToGame", 1);
	}
	
	public void SetFirstToPlayMovie(bool value)
	{
		if(value)
			m_IsFirstToPlayMovie = 1;
		else
			m_IsFirstToPlayMovie = 0;
		
		SaveFirstToPlayMovie();
	}
	
	public bool IsFirstToPlayMovie()
	{
		if(m_IsFirstToPlayMovie == 1)
			return true;
		
		return false;
	}
	
	public void SaveFirstToPlayMovie()
	{
		PlayerPrefsSetInt(Prefix + "FirstToPlayMovie", m_IsFirstToPlayMovie);
	}
	
	public void LoadFirstToPlayMovie()
	{
		// Defaults to 1, so the movie counts as not yet played.
		m_IsFirstToPlayMovie = PlayerPrefs.GetInt(Prefix + "FirstToPlayMovie", 1);
	}
	
	/// <summary>
	/// Only sets the flag; nothing here clears it again.
	/// </summary>
	public void SetRateStatus()
	{
		m_rateStatus = true;
		SaveRateStatus();
	}
	
	public void SaveRateStatus()
	{
		PlayerPrefsSetInt(Prefix + "RateStatus", m_rateStatus ? 1 : 0);
	}
	
	public void LoadRateStatus()
	{
		// A missing key reads as 0, which means not rated.
		m_rateStatus = (PlayerPrefs.GetInt(Prefix + "RateStatus") == 0) ? false : true;
	}
	
	public void SetEndStatus(bool status)
	{
		m_endStatus = status;
		SaveEndStatus();
	}
	
	public void SaveEndStatus()
	{
		PlayerPrefsSetInt(Prefix + "EndStatus", m_endStatus ? 1 : 0);
	}
	
	public void LoadEndStatus()
	{
		m_endStatus = (PlayerPrefs.GetInt(Prefix + "EndStatus") == 0) ? false : true;
	}
	
	/// <summary>
	/// Resets the best combo to 0 and saves, so the next SetCombos with any positive value becomes
	/// the new best.
	/// </summary>
	public void ClearCombos()
	{
		m_combos = 0;
		SaveCombos ();
	}
	
	/// <summary>
	/// Keeps only the best combo. For example, SetCombos(5) then SetCombos(3) leaves 5 and does not
	/// save on the second call.
	/// </summary>
	public void SetCombos (int combo)
	{
		if (m_combos < combo)
		{
			m_combos = combo;
			SaveCombos();
		}
	}
	
	public int GetCombos ()
	{
		return m_combos;
	}
	
	public void SaveCombos()
	{
		PlayerPrefsSetString (Encode(Prefix + "Combos"), Encode(m_combos.ToString()));
	}
	
	public void LoadCombos()
	{
		m_combos = int.Parse(Decode(PlayerPrefs.GetString
			(Encode(Prefix + "Combos"), Encode("0"))));
	}

	/// <summary>
	/// Marks the character's extra skill slot as unlocked and saves all four flags.
	/// </summary>
	public void SetSkillSlotUnlock(Global.CharIndex ci)
	{ 
		m_skillSlotUnlock[(int)ci] = 1;
		SaveSkillSlotUnlock();
	}
	
	/// <summary>
	/// Always true, so AddEquippedSkill never lowers its limit below Global.MAX_EQUIPPED_SKILL.
	/// </summary>
	public bool IsSkillSlotUnlock()
	{
		return true;
	}
	
	/// <summary>
	/// One flag per character joined by '|', for example "1|0|1|1", encoded before writing.
	/// </summary>
	public void SaveSkillSlotUnlock()
	{
		string data = string.Empty;

		for(int i = 0 ; i < (int)Global.ChaterIndexMax ; i++)
		{
			data += (i == 0 ? string.Empty : "|") + m_skillSlotUnlock[i];
		}
		
		PlayerPrefsSetString(Encode(Prefix + "SkillSlotUnlock"), Encode(data));
	}
	
	public void LoadSkillSlotUnlock()
	{
		// The default marks every slot unlocked. The loaded values are written straight back.
		string data = Decode(PlayerPrefs.GetString(Encode(Prefix + "SkillSlotUnlock"), Encode("1|1|1|1")));
		
		LoadSkillSlotUnlockFromString(data);
		
		SaveSkillSlotUnlock();
	}
	
	public void ResetSkillSlotUnlock()
	{
		for(int i = 0 ; i < (int)Global.ChaterIndexMax ; i++)
		{
			m_skillSlotUnlock[i] = 1;
		}
	}
	
	/// <summary>
	/// Entries beyond the stored text leave the current value as it is. A non-numeric entry makes
	/// int.Parse throw.
	/// </summary>
	public void LoadSkillSlotUnlockFromString(string str)
	{
		string[] result = str.Split('|');

		for(int i = 0 ; i < (int)Global.ChaterIndexMax ; i++)
		{
			if(i < result.Length)
			{
				m_skillSlotUnlock[i] = int.Parse(result[i]);
			}
		}
	}
	
	/// <summary>
	/// Keeps the best score per difficulty and saves only on improvement. idx must be 0..4, or the
	/// array access throws.
	/// </summary>
	public void SetEndlessHighScoreSingle(int idx, int score)
	{
		if(m_endlessHighScoreSingle[idx] < score) 
		{
			m_endlessHighScoreSingle[idx] = score;
			SaveEndlessHighScoreSingle();
		}
	}
	
	public int GetEndlessHighScoreSingle(int idx)
	{
		return m_endlessHighScoreSingle[idx];
	}
	
	/// <summary>
	/// Five values joined by '|', for example "120|0|0|0|0", encoded before writing.
	/// </summary>
	public void SaveEndlessHighScoreSingle()
	{
		string data = string.Empty;
		
		for(int i = 0 ; i < DIFFICULTY_NUMBER ; i++)
		{
			data += (i == 0 ? string.Empty : "|") + m_endlessHighScoreSingle[i];
		}
		
		PlayerPrefsSetString(Encode(Prefix + "EndlessHighScoreSingle"), Encode(data));
	}
	
	/// <summary>
	/// Every slot is first set to 0, so a missing or non-numeric entry stays 0 instead of throwing.
	/// </summary>
	public void LoadEndlessHighScoreSingle()
	{
		string data = Decode(PlayerPrefs.GetString(Encode(Prefix + "EndlessHighScoreSingle"), Encode("0|0|0|0|0")));
		
		string[] ss = data.Split('|');
		for(int i = 0 ; i < DIFFICULTY_NUMBER ; i++)
		{
			m_endlessHighScoreSingle[i] = 0;
			
			if(i < ss.Length)
			{
				int iValue = 0;
				if(int.TryParse(ss[i], out iValue))
				{
					m_endlessHighScoreSingle[i] = iValue;
				}
			}
		}
	}
	
	/// <summary>
	/// Same rules as SetEndlessHighScoreSingle, for the multiplayer array.
	/// </summary>
	public void SetEndlessHighScoreMultiplay(int idx, int score)
	{
		if(m_endlessHighScoreMultiplay[idx] < score) 
		{
			m_endlessHighScoreMultiplay[idx] = score;
			SaveEndlessHighScoreMultiplay();
		}
	}
	
	public int GetEndlessHighScoreMultiplay(int idx)
	{
		return m_endlessHighScoreMultiplay[idx];
	}
	
	public void SaveEndlessHighScoreMultiplay()
	{
		string data = string.Empty;
		
		for(int i = 0 ; i < DIFFICULTY_NUMBER ; i++)
		{
			data += (i == 0 ? string.Empty : "|") + m_endlessHighScoreMultiplay[i];
		}
		
		PlayerPrefsSetString(Encode(Prefix + "EndlessHighScoreMultiplay"), Encode(data));
	}
	
	/// <summary>
	/// Same tolerant parsing as LoadEndlessHighScoreSingle.
	/// </summary>
	public void LoadEndlessHighScoreMultiplay()
	{
		string data = Decode(PlayerPrefs.GetString(Encode(Prefix + "EndlessHighScoreMultiplay"), Encode("0|0|0|0|0")));
		
		string[] ss = data.Split('|');
		for(int i = 0 ; i < DIFFICULTY_NUMBER ; i++)
		{
			m_endlessHighScoreMultiplay[i] = 0;
			
			if(i < ss.Length)
			{
				int iValue = 0;
				if(int.TryParse(ss[i], out iValue))
				{
					m_endlessHighScoreMultiplay[i] = iValue;
				}
			}
		}
	}
	
	/// <summary>
	/// Same keep-the-best rule, applied to the highest wave reached.
	/// </summary>
	public void SetEndlessHighestWaveSingle(int idx, int wave)
	{
		if(m_endlessHighestWaveSingle[idx] < wave) 
		{
			m_endlessHighestWaveSingle[idx] = wave;
			SaveEndlessHighestWaveSingle();
		}
	}
	
	public int GetEndlessHighestWaveSingle(int idx)
	{
		return m_endlessHighestWaveSingle[idx];
	}
	
	public void SaveEndlessHighestWaveSingle()
	{
		string data = string.Empty;
		
		for(int i = 0 ; i < DIFFICULTY_NUMBER ; i++)
		{
			data += (i == 0 ? string.Empty : "|") + m_endlessHighestWaveSingle[i];
		}
		
		PlayerPrefsSetString(Encode(Prefix + "EndlessHighestWaveSingle"), Encode(data));
	}
	
	/// <summary>
	/// Same tolerant parsing: every slot starts at 0.
	/// </summary>
	public void LoadEndlessHighestWaveSingle()
	{
		string data = Decode(PlayerPrefs.GetString(Encode(Prefix + "EndlessHighestWaveSingle"), Encode("0|0|0|0|0")));
		
		string[] ss = data.Split('|');
		for(int i = 0 ; i < DIFFICULTY_NUMBER ; i++)
		{
			m_endlessHighestWaveSingle[i] = 0;
			
			if(i < ss.Length)
			{
				int iValue = 0;
				if(int.TryParse(ss[i], out iValue))
				{
					m_endlessHighestWaveSingle[i] = iValue;
				}
			}
		}
	}
	
	/// <summary>
	/// Same keep-the-best rule for the multiplayer highest wave.
	/// </summary>
	public void SetEndlessHighestWaveMultiplay(int idx, int wave)
	{
		if(m_endlessHighestWaveMultiplay[idx] < wave) 
		{
			m_endlessHighestWaveMultiplay[idx] = wave;
			SaveEndlessHighestWaveMultiplay();
		}
	}
	
	public int GetEndlessHighestWaveMultiplay(int idx)
	{
		return m_endlessHighestWaveMultiplay[idx];
	}
	
	public void SaveEndlessHighestWaveMultiplay()
	{
		string data = string.Empty;
		
		for(int i = 0 ; i < DIFFICULTY_NUMBER ; i++)
		{
			data += (i == 0 ? string.Empty : "|") + m_endlessHighestWaveMultiplay[i];
		}
		
		PlayerPrefsSetString(Encode(Prefix + "EndlessHighestWaveMultiplay"), Encode(data));
	}
	
	/// <summary>
	/// Same tolerant parsing: every slot starts at 0.
	/// </summary>
	public void LoadEndlessHighestWaveMultiplay()
	{
		string data = Decode(PlayerPrefs.GetString(Encode(Prefix + "EndlessHighestWaveMultiplay"), Encode("0|0|0|0|0")));
		
		string[] ss = data.Split('|');
		for(int i = 0 ; i < DIFFICULTY_NUMBER ; i++)
		{
			m_endlessHighestWaveMultiplay[i] = 0;
			
			if(i < ss.Length)
			{
				int iValue = 0;
				if(int.TryParse(ss[i], out iValue))
				{
					m_endlessHighestWaveMultiplay[i] = iValue;
				}
			}
		}
	}

	/// <summary>
	/// Saves the real amount, since Gold removes the offset, together with the history total.
	/// </summary>
	public void SaveGold()
	{
		PlayerPrefsSetString(Encode(Prefix + "Gold"), 
			Encode(Gold.ToString()));
		
		PlayerPrefsSetString(Encode(Prefix + "HistoryGold"), 
			Encode(m_historyGold.ToString()));
	}
	
	/// <summary>
	/// Defaults to Global.DefaultGold when nothing is saved. Assigning through Gold applies a fresh
	/// offset.
	/// </summary>
	public void LoadGold()
	{
		Gold = int.Parse(Decode(PlayerPrefs.GetString(
			Encode(Prefix + "Gold"), Encode(Global.DefaultGold.ToString()))));
				
		m_historyGold = int.Parse(Decode(PlayerPrefs.GetString(
			Encode(Prefix + "HistoryGold"), Encode("0"))));
	}

	private void LoadFailureCount()
	{
		// The key text goes through Encode, but the value is stored as a plain int.
		m_failureCount = PlayerPrefs.GetInt(Encode(Prefix + "FailureCount"), 0);
	}

	private void SaveFailureCount()
	{
		PlayerPrefsSetInt(Encode(Prefix + "FailureCount"), m_failureCount);
	}

	public void LoadAdSwitchFlag()
	{
	}

	public void SaveAdSwitchFlag()
	{
	}

	public void LoadAdActiveGame()
	{
		// Defaults to 0; the key is encoded while the value stays a plain int.
		m_adActiveGame = PlayerPrefs.GetInt(Encode(Prefix + "AdActiveGame"), 0);
	}

	public void SaveAdActiveGame()
	{
		PlayerPrefsSetInt(Encode(Prefix + "AdActiveGame"), m_adActiveGame);
	}
	
	public void SaveSelectExpload()
	{
        PlayerPrefsSetString(Encode(Prefix + "SelectExpload"), Encode(explodeUnlock.ToString()));
	}
	
	public void LoadSelectExpload()
	{
        // Defaults to 0. Non-numeric saved text makes int.Parse throw.
        explodeUnlock = int.Parse(Decode(PlayerPrefs.GetString(Encode(Prefix + "SelectExpload"), Encode("0"))));
	}

	/// <summary>
	/// Reads the text without writing it back. The default is "0-0-0-0".
	/// </summary>
	public void LoadDailyBonus()
	{
		m_DailyBonus = Decode(PlayerPrefs.GetString(Encode(Prefix + "DailyBonus"), Encode("0-0-0-0")));
	}

	/// <summary>
	/// Stores the text exactly as given, without checking its form, and saves it.
	/// </summary>
	public void LoadDailyBonusFromString(string str)
	{
		m_DailyBonus = str;
		SaveDailyBonus();
	}

	public void SaveDailyBonus()
	{
		PlayerPrefsSetString(Encode(Prefix + "DailyBonus"), Encode(m_DailyBonus));
	}

	/// <summary>
	/// Joins the date and index with '-'. For example, date "d" and index 2 give "d-2".
	/// </summary>
	public void SetDailyBonus(string date, int index)
	{
		m_DailyBonus = date + "-" + index;
		SaveDailyBonus();
	}
	
	/// <summary>
	/// Saved under an unencoded key. The loader reads 0 when the key is missing.
	/// </summary>
	public void SaveBonusWalnutriumLevel()
	{
		PlayerPrefsSetInt(Prefix + "BonusWalnutriumLevel", m_BonusWalnutriumLevel);
	}
	
	public void LoadBonusWalnutriumLevel()
	{
		m_BonusWalnutriumLevel = PlayerPrefs.GetInt(Prefix + "BonusWalnutriumLevel");
	}

	public void SaveAutoSkillAndFacilities()
	{
		PlayerPrefsSetInt(Prefix + "AutoSkill", m_canAutoAddSkill);
		PlayerPrefsSetInt(Prefix + "AutoFacilities", m_canAutoAddFacities);
	}

	/// <summary>
	/// Both flags default to 1, meaning the auto-add has not happened yet.
	/// </summary>
	public void LoadAutoSkillAndFacilities()
	{
		m_canAutoAddSkill = PlayerPrefs.GetInt(Prefix + "AutoSkill", 1);
		m_canAutoAddFacities = PlayerPrefs.GetInt(Prefix + "AutoFacilities", 1);
	}
	
	public void SaveSilicon()
	{
		PlayerPrefsSetString(Encode(Prefix + "Silicon"), 
			Encode(Silicon.ToString()));
	}
	
	/// <summary>
	/// Defaults to 0. The Silicon setter applies the offset.
	/// </summary>
	public void LoadSilicon()
	{
		Silicon = int.Parse(Decode(PlayerPrefs.GetString(Encode(Prefix + "Silicon"), Encode("0"))));
	}

	public void SetSelectCharacterType(Global.CharIndex type)
	{
		m_selectCharacterType = type;
		SaveSelectCharacterType();
	}
	
	public Global.CharIndex GetSelectCharacterType()
	{
		return m_selectCharacterType;
	}
	
	public void SaveSelectCharacterType()
	{
		PlayerPrefsSetInt(Prefix + "SelectCharacterType", (int)m_selectCharacterType);
	}
	
	/// <summary>
	/// Defaults to the character whose index is 1. It also copies the choice into
	/// UICharacterSelect.SelectCharacterType so the selection screen starts on it.
	/// </summary>
	public void LoadSelectCharacterType()
	{
		m_selectCharacterType = (Global.CharIndex)PlayerPrefs.GetInt(Prefix + "SelectCharacterType", 1);
		
		UICharacterSelect.SelectCharacterType = m_selectCharacterType;
	}

	public void SetPlayerName(string playerName)
	{
		m_playerName =playerName;
		SavePlayerName();
	}
	
	public string GetPlayerName()
	{
		return m_playerName;
	}
	
	public void SavePlayerName()
	{
		PlayerPrefsSetString(Prefix + "PlayerName", m_playerName);
	}
	
	public void LoadPlayerName()
	{
		m_playerName = PlayerPrefs.GetString(Prefix + "PlayerName");
	}
	
	/// <summary>
	/// Wave 3 uses slot 0 and every other wave uses slot 1. For example, waves 5 and 8 share slot
	/// 1.
	/// </summary>
	public void SetFirstPayFlag(int wave)
	{
		int index = (wave == 3 ? 0 : 1);
		
		m_firstPayFlag[index] = true;
		
		SaveFirstPayFlag();
	}
	
	public bool GetFirstPayFlag(int wave)
	{
		int index = (wave == 3 ? 0 : 1);
		
		return m_firstPayFlag[index];
	}
	
	/// <summary>
	/// Writes both slots as two characters, for example "10" for slot 0 set and slot 1 clear.
	/// </summary>
	public void SaveFirstPayFlag()
	{
		string data = string.Empty;

		data += (m_firstPayFlag[0] ? "1" : "0") + (m_firstPayFlag[1] ? "1" : "0");
			
		PlayerPrefsSetString(Prefix + "FirstPayFlag", data);
	}
	
	/// <summary>
	/// Any character other than '0' counts as true, and missing characters count as false.
	/// </summary>
	public void LoadFirstPayFlag()
	{
		string data = PlayerPrefs.GetString(Prefix + "FirstPayFlag", "00");
		
		for(int i = 0 ; i < m_firstPayFlag.Length ; i++)
		{		
			if(i < data.Length)
				m_firstPayFlag[i] = (data[i] == '0' ? false : true);
			else
				m_firstPayFlag[i] = false;
		}
	}

	/// <summary>
	/// Character i stands for wave i+1. '0' is false, any other character true, and missing
	/// characters false.
	/// </summary>
	public void LoadPerfectWaveFromString(string s)
	{
		for(int i = 0 ; i < m_perfectWave.Length ; i++)
		{					
			if(i < s.Length)
				m_perfectWave[i] = (s[i] == '0' ? false : true);
			else
				m_perfectWave[i] = false;
		}
	}
	
	/// <summary>
	/// The wave is 1-based. Wave 0, or a wave past the array length, throws.
	/// </summary>
	public void SetPerfectWave(int wave)
	{
		m_perfectWave[wave - 1] = true;
		
		SavePerfectWave();
	}
	
	public bool GetPerfectWave(int wave)
	{
		return m_perfectWave[wave - 1];
	}
	
	/// <summary>
	/// One character per wave, with no separators.
	/// </summary>
	public void SavePerfectWave()
	{
		string data = string.Empty;
		
		for(int i = 0 ; i < m_perfectWave.Length ; i++)
		{
			data += m_perfectWave[i] ? "1" : "0";
		}
		
		PlayerPrefsSetString(Prefix + "PerfectWave", data);
	}
	
	public void LoadPerfectWave()
	{
		string data = PlayerPrefs.GetString(Prefix + "PerfectWave", string.Empty);
		
		LoadPerfectWaveFromString(data);
	}
	
	/// <summary>
	/// Levels here are plain, with no offset. The character's row is saved even when the type is
	/// out of range.
	/// </summary>
	public void ItemLevelUp(int type, int characterIndex)
	{
        if (characterIndex >= 0 && characterIndex < 4)
        {
            if (type >= 0 && type < m_itemLevel.GetLength(1))
            {
                m_itemLevel[characterIndex, type]++;
            }
            SaveItemLevel(characterIndex);
        }
	}
	
	public int GetItemLevel(int type, int characterIndex)
	{
		if(characterIndex >= 0 && characterIndex < 4)
        {       
		    if(type >= 0 && type < m_itemLevel.GetLength(1))
		    {
			    return m_itemLevel[characterIndex, type];
		    }
		}
        return 0;
	}
	
	/// <summary>
	/// Adds one to the real level and stores it with a fresh offset. All skill levels are saved
	/// even when the type is rejected.
	/// </summary>
	public void SkillLevelUp(int type)
	{
		if(type >= 0 && type < m_skillLevel.Length)
		{
			int iLevel = UnCheatValue(m_skillLevel[type],m_skillLevelCheatCode[type]);
			m_skillLevel[type] = iLevel+1;
			CheatValue(ref m_skillLevel[type],ref m_skillLevelCheatCode[type]);
		}
		SaveSkillLevel();
	}

	/// <summary>
	/// Sets an exact level with an offset and saves. Unlike the string overload of the same name,
	/// this one applies CheatValue.
	/// </summary>
	public void LoadSkillLevelFromString(int type, int level)
	{
		if(type >= 0 && type < m_skillLevel.Length)
		{
			m_skillLevel[type] = level;
			CheatValue(ref m_skillLevel[type],ref m_skillLevelCheatCode[type]);
		}
		SaveSkillLevel();
	}
	
	public int GetSkillLevel(int type)
	{
		if(type >= 0 && type < m_skillLevel.Length)
		{
			return UnCheatValue(m_skillLevel[type],m_skillLevelCheatCode[type]);
		}
		return 0;
	}

	/// <summary>
	/// Returns the component's prefab index, or -1 when this armor is not tracked. -1 also marks a
	/// tracked armor with no component.
	/// </summary>
	public short GetArmorComponent(Global.CharIndex chartype, Armor.Category armorpart, string armorName)
	{
        short iArmorName = DataCache.GetPrefabIndexFromStr(armorName);
		int characterIndex = (int)chartype;
		int armorIndex = (int)armorpart;
		if(m_armorComponent[characterIndex, armorIndex].ContainsKey(iArmorName))
		{
            return m_armorComponent[characterIndex, armorIndex][iArmorName];
		}
        return -1;
	}

    public string GetArmorComponentName(Global.CharIndex chartype, Armor.Category armorpart, string armorName)
    {
        short iArmorName = DataCache.GetPrefabIndexFromStr(armorName);
        int characterIndex = (int)chartype;
        int armorIndex = (int)armorpart;
        if (m_armorComponent[characterIndex, armorIndex].ContainsKey(iArmorName))
        {
            return DataCache.GetPrefabStrFromIndex(m_armorComponent[characterIndex, armorIndex][iArmorName]);
        }
        return null;        
    }
	
	/// <summary>
	/// Changes only armor that is already tracked, and logs to Flurry only when asked. It saves the
	/// category in every case.
	/// </summary>
	public void SetArmorComponent(Global.CharIndex chartype, Armor.Category armorpart, string armorName, string componentName, bool isNeedFlurry)
	{
        short iArmorName = DataCache.GetPrefabIndexFromStr(armorName);
        short iComponentName = DataCache.GetPrefabIndexFromStr(componentName);
 		if(m_armorComponent[(int)chartype, (int)armorpart].ContainsKey(iArmorName))
		{
            m_armorComponent[(int)chartype, (int)armorpart][iArmorName] = iComponentName;
			if(isNeedFlurry)
				FlurryManager.LogEventWithPara("EquipComponent", componentName, armorName);
		}
		SaveArmorComponent(chartype, armorpart);
	}
	
	/// <summary>
	/// Walks the armor list from DataCache, so entries are written in that order as
	/// "armor\tcomponent" pairs joined by '|', for example "12\t-1|15\t40".
	/// </summary>
	public void SaveArmorComponent(Global.CharIndex chartype, Armor.Category armorpart)
	{
		int CharacterIndex = (int)chartype;
		int armorPartIndex = (int)armorpart;
		
		string tag = Prefix + "_armorComponent_" + Global.CharString[CharacterIndex] + "_" + Armor.categoryStr[armorPartIndex];

		string data = string.Empty;
		for(int i = 0; i < DataCache.m_stringArmor[CharacterIndex, armorPartIndex].Count; i++)
		{
            short iArmorName = DataCache.GetPrefabIndexFromStr(DataCache.m_stringArmor[CharacterIndex, armorPartIndex][i]);
            if (m_armorComponent[CharacterIndex, armorPartIndex].ContainsKey(iArmorName))
            {
                if (data != string.Empty)
                    data += "|";

                data += iArmorName + "\t" + m_armorComponent[CharacterIndex, armorPartIndex][iArmorName];
            }
		}
		
		PlayerPrefsSetString(Encode(tag), Encode(data));
	}

	/// <summary>
	/// For each character and category, every armor DataCache knows is added with -1, then saved
	/// pairs overwrite those still known. Pairs for armor DataCache no longer lists are dropped by
	/// the save that follows. The dictionaries must be empty, since Add throws on a repeated key.
	/// </summary>
	public bool LoadArmorComponent()
	{
		for(int characterIndex = 0 ; characterIndex < 4 ; characterIndex++)
		{
			for(int armorIndex = 0 ; armorIndex < 3 ; armorIndex++)
			{
				string tag = Prefix + "_armorComponent_" + Global.CharString[characterIndex] + "_" + Armor.categoryStr[armorIndex];
				
				string data = string.Empty;
				data = Decode(PlayerPrefs.GetString(Encode(tag), Encode(string.Empty)));
				
				string[] results = data.Split('|');
				
				// An empty first entry is taken to mean nothing was saved, and every armor keeps
				// -1.
				if(results[0] == string.Empty)
				{
					for(int j = 0; j < DataCache.m_stringArmor[characterIndex, armorIndex].Count; j++)
					{
                        short iArmorName = DataCache.GetPrefabIndexFromStr(DataCache.m_stringArmor[characterIndex, armorIndex][j]);
                        m_armorComponent[characterIndex, armorIndex].Add(iArmorName, -1);
					}
					SaveArmorComponent((Global.CharIndex)characterIndex, (Armor.Category)armorIndex);
				}
				else
				{														
					for(int j = 0; j < DataCache.m_stringArmor[characterIndex, armorIndex].Count; j++)
					{
                        short iArmorName = DataCache.GetPrefabIndexFromStr(DataCache.m_stringArmor[characterIndex, armorIndex][j]);
						m_armorComponent[characterIndex, armorIndex].Add(iArmorName, -1);
					}
					
					for(int j = 0; j < results.Length; j++)
					{
						string[] paras = results[j].Split('\t');
						if(paras.Length == 2)
						{
                            // A malformed index makes short.Parse throw.
                            short iArmorName = short.Parse(paras[0]);
                            if (m_armorComponent[characterIndex, armorIndex].ContainsKey(iArmorName))
                            {
                                m_armorComponent[characterIndex, armorIndex][iArmorName] = short.Parse(paras[1]);
                            }
						}
					}
					SaveArmorComponent((Global.CharIndex)characterIndex, (Armor.Category)armorIndex);
				}
			}
		}		
		return true;
	}

    /// <summary>
    /// Returns the component's prefab name, or null when the weapon is not tracked.
    /// </summary>
    public string GetWeaponComponentName(Global.CharIndex chartype, string weaponName)
	{
        short iWeaponName = DataCache.GetPrefabIndexFromStr(weaponName);
		int characterIndex = (int)chartype;
        if (m_weaponComponent[characterIndex].ContainsKey(iWeaponName))
		{
            return DataCache.GetPrefabStrFromIndex(m_weaponComponent[characterIndex][iWeaponName]);
		}
		
		return null;
	}
	
	public short GetWeaponComponent(Global.CharIndex chartype, string weaponName)
	{
        short iWeaponName = DataCache.GetPrefabIndexFromStr(weaponName);
        int characterIndex = (int)chartype;
        if (m_weaponComponent[characterIndex].ContainsKey(iWeaponName))
        {
            return m_weaponComponent[characterIndex][iWeaponName];
        }

        return -1;
	}
	
	/// <summary>
	/// Also refuses a component index of -1, which the armor version does not. The character's list
	/// is saved in every case.
	/// </summary>
	public void SetWeaponComponent(Global.CharIndex chartype, string weaponName, string componentName, bool isNeedFlurry)
	{
        short iWeaponName = DataCache.GetPrefabIndexFromStr(weaponName);
        short iComponentName = DataCache.GetPrefabIndexFromStr(componentName);
        if (m_weaponComponent[(int)chartype].ContainsKey(iWeaponName) && iComponentName != -1)
		{
            m_weaponComponent[(int)chartype][iWeaponName] = iComponentName;
			if(isNeedFlurry)
				FlurryManager.LogEventWithPara("EquipComponent", componentName, weaponName);
        }
		SaveWeaponComponent(chartype);
	}
	
	/// <summary>
	/// Same "weapon\tcomponent" format as SaveArmorComponent, in the order of
	/// DataCache.m_stringWeapon.
	/// </summary>
	public void SaveWeaponComponent(Global.CharIndex chartype)
	{
		int index = (int)chartype;
		
		string tag = Prefix + "_weaponComponent_" + Global.CharString[index];
		
		string data = string.Empty;
		for(int i = 0; i < DataCache.m_stringWeapon[index].Count; i++)
		{
            short iWeaponName = DataCache.GetPrefabIndexFromStr(DataCache.m_stringWeapon[index][i]);
            if (m_weaponComponent[index].ContainsKey(iWeaponName))
            {
                if (data != string.Empty)
                    data += "|";
                
                data += iWeaponName + "\t" + m_weaponComponent[index][iWeaponName];
            }
		}
		
		PlayerPrefsSetString(Encode(tag), Encode(data));
	}
	
	/// <summary>
	/// Same scheme as LoadArmorComponent: every known weapon starts at -1, and saved pairs for
	/// known weapons overwrite it.
	/// </summary>
	public bool LoadWeaponComponent()
	{
		for(int characterIndex = 0 ; characterIndex < 4 ; characterIndex++)
		{
			string tag = Prefix + "_weaponComponent_" + Global.CharString[characterIndex];
			
			string data = string.Empty;
			data = Decode(PlayerPrefs.GetString(Encode(tag), Encode(string.Empty)));
			
			string[] results = data.Split('|');
			
			if (results[0] == string.Empty)
			{
				for (int i = 0; i < DataCache.m_stringWeapon[characterIndex].Count; i++)
				{
                    short iWeaponName = DataCache.GetPrefabIndexFromStr(DataCache.m_stringWeapon[characterIndex][i]);
					m_weaponComponent[characterIndex].Add(iWeaponName, -1);
				}
				SaveWeaponComponent((Global.CharIndex)characterIndex);
			}
			else
			{														
				for (int i = 0; i < DataCache.m_stringWeapon[characterIndex].Count; i++)
				{
                    short iWeaponName = DataCache.GetPrefabIndexFromStr(DataCache.m_stringWeapon[characterIndex][i]);
					m_weaponComponent[characterIndex].Add(iWeaponName, -1);
				}
				
				for(int i = 0; i < results.Length; i++)
				{
					string[] paras = results[i].Split('\t');
					if(paras.Length == 2)
					{
                        short iWeaponName = short.Parse(paras[0]);
                        if (m_weaponComponent[characterIndex].ContainsKey(iWeaponName))
                        {
                            m_weaponComponent[characterIndex][iWeaponName] = short.Parse(paras[1]);
                        }
					}
				}
				SaveWeaponComponent((Global.CharIndex)characterIndex);
			}
		}		
		return true;
	}
	
	/////////////////////////////////////////////////
	// compoent Level
	public void ComponentLevelUp(int type, int characterIndex)
	{
		if(characterIndex >= 0 && characterIndex < 4 
			&& type >= 0 && type < m_componentLevel.GetLength(1))
        {
            int iLevel = UnCheatValue(m_componentLevel[characterIndex, type], m_componentLevelCheatCode[characterIndex, type]);
            m_componentLevel[characterIndex, type] = iLevel + 1;
			CheatValue(ref m_componentLevel[characterIndex,type], ref m_componentLevelCheatCode[characterIndex,type]);
            
		}
		
		SaveComponentLevel(characterIndex);
	}
	
	/// <summary>
	/// Stores an exact level with an offset and logs it to Flurry under the component type's name.
	/// </summary>
	public void SetComponentLevel(int type, int characterIndex, int level)
	{
		if(characterIndex >= 0 && characterIndex < 4 
			&& type >= 0 && type < m_componentLevel.GetLength(1))
        {
            m_componentLevel[characterIndex, type] = level;
			CheatValue(ref m_componentLevel[characterIndex,type], ref m_componentLevelCheatCode[characterIndex,type]);
				
			FlurryManager.LogEventWithPara("UpgradeComponent", level.ToString(), 
                ((EquipComponent.ComponentType)type).ToString());
        }
		
		SaveComponentLevel(characterIndex);
	}
	
	public int GetComponentLevel(int type, int characterIndex)
	{
		if(characterIndex >= 0 && characterIndex < 4 
			&& type >= 0 && type < m_componentLevel.GetLength(1))
		{
			return UnCheatValue(m_componentLevel[characterIndex, type], m_componentLevelCheatCode[characterIndex,type]);
		}
        return 1;
	}
	
	/// <summary>
	/// Saves real levels as "type\tlevel" pairs, for example "0\t1|1\t3|...".
	/// </summary>
	public void SaveComponentLevel(int characterIndex)
	{
		if(characterIndex >= 0 && characterIndex < 4)
		{
			string componentLevelStr = string.Empty;
			for(int i = 0; i < m_componentLevel.GetLength(1); i++)
			{
				int level = UnCheatValue(m_componentLevel[characterIndex, i],m_componentLevelCheatCode[characterIndex, i]);
				if(componentLevelStr == string.Empty)
				{
					componentLevelStr = i + "\t" + level;
				}
				else
				{
					componentLevelStr = componentLevelStr + "|" + i + "\t" + level;
				}
			}
			PlayerPrefsSetString(Encode(Prefix + "ComponentLevel" + Global.CharString[characterIndex]), Encode(componentLevelStr));
		}
	}

	/// <summary>
	/// With nothing saved, every component of the character starts at level 1. Saved levels are
	/// written raw; on a fresh instance the tags are still 0, so they read back as saved. Types
	/// outside the table are ignored, and non-numeric text throws.
	/// </summary>
	public void LoadComponentLevel(int characterIndex)
	{
		if(characterIndex >= 0 && characterIndex < 4)
		{
			string data = string.Empty;
			data = Decode(PlayerPrefs.GetString(Encode(Prefix + "ComponentLevel" + Global.CharString[characterIndex]), Encode(string.Empty)));
			if(data == string.Empty)
			{
				for(int i = 0; i < m_componentLevel.GetLength(1); i++)
				{
					m_componentLevel[characterIndex, i] = 1;
				}
				return;
			}
			
			string[] results = data.Split('|');
			foreach(string str in results)
			{
				string[] paras = str.Split('\t');
				if(paras.Length == 2)
				{
					int type = int.Parse(paras[0]);
					int level = int.Parse(paras[1]);
					if(type >= 0 &&  type < m_componentLevel.GetLength(1))
					{
						m_componentLevel[characterIndex, type] = level;
					}
				}
			}
		}
	}

	// 获取静态关卡
	public int GetWaveLevel()
	{
		return m_waveLevel;
	}

	// 设置关卡数据
	public void SetWaveLevel(int level)
	{
		if(level > Global.MAX_LEVEL_DOUBLE)
			level = Global.MAX_LEVEL_DOUBLE;
		
		switch(m_waveLevel)
		{
		case 1:
			AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_StartFromHere);
			break;
		case 10:
			AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_ComeOnAliens);
			break;
		case 20:
			AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_NotEnough);
			break;
		case 30:
			AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_HowManyOfThem);
			break;
		case 40:
			AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_HangOn);
			break;
		case 50:
			AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_LegendaryProtector);
			break;
		}
		
		m_waveLevel = level;
		
		FlurryManager.LogEventWithPara("WaveLevelUp", "" + level, "");
		
		SaveWaveLevel();
	}
	
	/// <summary>
	/// Types outside 0..3 report 0.
	/// </summary>
	public float GetPlayTime(int type)
	{
		if(type >= 0 && type < 4)
		{
			return m_playTime[type];
		}
		return 0f;
	}
	
	/// <summary>
	/// Adds to one character's time, saves, and checks the total over all four. Only the highest
	/// tier reached is reported on each call. For example, a total of 6 hours reports StillAlive
	/// and not JustABeginning.
	/// </summary>
	public void AddPlayTime(int type, float time)
	{
		if(type >= 0 && type < 4)
		{
			m_playTime[type] += time;
			SavePlayTime();

            float t = 0;
            for (int i = 0; i < 4; i++)
            {
                t += m_playTime[i];
            }

			if (t >= 3600f * 20)   // 20个小时
			{
				AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_Savior);
			}
			else if (t >= 3600f * 5)	// 5个小时
			{
				AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_StillAlive);
			}
			else if (t >= 3600f)	// 1个小时
			{
				AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_JustABeginning);
			}
		}
	}

	/// <summary>
	/// Unencoded "type\tseconds" pairs, for example "0\t12.5|1\t0|2\t0|3\t0".
	/// </summary>
	public void SavePlayTime()
	{
		string data = string.Empty;
		for(int i = 0; i < m_playTime.Length; i++)
		{
			if(data == string.Empty)
			{
				data = i + "\t" + m_playTime[i];
			}
			else
			{
				data += "|" + i + "\t" + m_playTime[i];
			}
		}
		
		PlayerPrefsSetString(Prefix + "PlayTime", data);
	}
	
	/// <summary>
	/// With nothing saved, all times are reset to 0.
	/// </summary>
	public void LoadPlayTime()
	{
		string data = PlayerPrefs.GetString(Prefix + "PlayTime", string.Empty);
		
		if(string.IsNullOrEmpty(data))
		{
			ResetPlayTime();
		}
		else
		{
			LoadPlayTimeFromString(data, '\t');
		}
	}
	
	public void ResetPlayTime()
	{
		for(int i = 0; i < m_playTime.Length; i++)
		{
			m_playTime[i] = 0f;
		}
	}
	
	/// <summary>
	/// Tolerant: pairs that fail to parse, or whose type is outside the array, are skipped instead
	/// of throwing.
	/// </summary>
	public void LoadPlayTimeFromString(string data, char separator = '\t')
	{
		string[] results =  data.Split('|');
		foreach(string str in results)
		{
			string[] paras = str.Split(separator);
			int iType;
			float fLevel;
			if(paras.Length == 2 && int.TryParse(paras[0], out iType) && float.TryParse(paras[1], out fLevel)
				&& iType >= 0 && iType < m_playTime.Length)
			{
                m_playTime[iType] = fLevel;
			}
		}
	}
	
	// 关卡增加
	public void WaveLevelUp(int type)
	{
		// Types 0..3 raise the wave by one through SetWaveLevel, so its cap, achievements and save
		// apply. Type 1 also notifies TalkingDataManager.
		if(type >= 0 && type < 4)
		{
			SetWaveLevel(m_waveLevel+1);
		}
		
		if(type == 1)
		{
			TalkingDataManager.SetLevel ();
		}
	}
	
	/// <summary>
	/// The key text "WaveLeve" must stay exactly as it is, or existing saves no longer find the
	/// wave level.
	/// </summary>
	public void SaveWaveLevel()
	{
		PlayerPrefsSetInt(Prefix + "WaveLeve", m_waveLevel);
	}
	
	public void LoadWaveLevel()
	{
		m_waveLevel = PlayerPrefs.GetInt(Prefix + "WaveLeve", 1);
	}
	
	// 存储物品等级
	public void SaveItemLevel(int characterIndex)
	{
		if(characterIndex >= 0 && characterIndex < 4)
		{
			string itemStr = string.Empty;
			for(int i = 0; i < m_itemLevel.GetLength(1); i++)
			{
				if(itemStr == string.Empty)
				{
					itemStr = i + "\t" + m_itemLevel[characterIndex,i];
				}
				else
				{
					itemStr = itemStr + "|" + i + "\t" + m_itemLevel[characterIndex,i];
				}
			}
			
			PlayerPrefsSetString(Prefix + "ItemLevel" + Global.CharString[characterIndex], itemStr);
		}
	}
	
	/// <summary>
	/// With nothing saved, all nine items start at level 1. Types outside the table are ignored,
	/// and non-numeric text throws.
	/// </summary>
	public void LoadItemLevel(int characterIndex)
	{
		if(characterIndex >= 0 && characterIndex < 4)
		{
			string data = PlayerPrefs.GetString(Prefix + "ItemLevel" + Global.CharString[characterIndex], string.Empty);
			if(data == string.Empty)
			{
				for(int i = 0; i < m_itemLevel.GetLength(1); i++)
				{
					m_itemLevel[characterIndex, i] = 1;
				}
				return;
			}
			
			string[] results = data.Split('|');
			foreach(string str in results)
			{
				string[] paras = str.Split('\t');
				if(paras.Length == 2)
				{
					int type = int.Parse(paras[0]);
					int level = int.Parse(paras[1]);
					if(type >= 0 &&  type < m_itemLevel.GetLength(1))
					{
						m_itemLevel[characterIndex, type] = level;
					}
				}
			}
		}
	}
	
	////////////////////////////
	// 设施
	public void SaveFacilitiesLevel()
	{
		string data = string.Empty;
		for(int i = 0; i < m_FacilitiesLevel.Length; i++)
		{
			int level = UnCheatValue(m_FacilitiesLevel[i],m_FacilitiesLevelCheatCode[i]);
			if(data == string.Empty)
			{
				data = i + "\t" + level;
			}
			else
			{
				data = data + "|" + i + "\t" + level;
			}
		}
		
		PlayerPrefsSetString(Encode(Prefix + "FacilitiesLevel"), Encode(data));
	}

	/// <summary>
	/// With nothing saved, every facility starts at level 1.
	/// </summary>
	public void LoadFacilitiesLevel()
	{
		string data = string.Empty;
		data = Decode(PlayerPrefs.GetString(Encode(Prefix + "FacilitiesLevel"), Encode(string.Empty)));
		if(data == string.Empty)
		{
			ResetCharacterFacilitiesLevel();
			return;
		}
		
		LoadFacilitiesLevelFromString(data, '\t');
	}

	/// <summary>
	/// Writes raw 1s. They read back as 1 only while the tags are 0, as on a fresh instance.
	/// </summary>
	public void ResetCharacterFacilitiesLevel()
	{
		for(int i = 0; i < m_FacilitiesLevel.Length; i++)
		{
			m_FacilitiesLevel[i] = 1;
		}
	}
	
	/// <summary>
	/// Writes raw levels without CheatValue. Unknown types are skipped, and non-numeric text
	/// throws.
	/// </summary>
	public void LoadFacilitiesLevelFromString(string data, char separator = '\t')
	{
		string[] results = data.Split('|');
		foreach(string str in results)
		{
			string[] paras = str.Split(separator);
			if(paras.Length == 2)
			{
				int type = int.Parse(paras[0]);
				int level = int.Parse(paras[1]);
				if(type >= 0 &&  type < m_FacilitiesLevel.Length)
				{
					m_FacilitiesLevel[type] = level;
				}
			}
		}
	}
	
	/// <summary>
	/// Adds one to the real level, logs it when FacilitiesManager.Active is set, and reports
	/// Artillerist once the table has no row for the level after the new one. For example, a new
	/// level of 5 with no row 6 reports it. It saves even when the type is rejected.
	/// </summary>
	public void FacilitiesUpLevel(int type)
	{
		if(type >= 0 && type < m_FacilitiesLevel.Length)
		{
			int iLevel = UnCheatValue(m_FacilitiesLevel[type],m_FacilitiesLevelCheatCode[type]);
			iLevel ++;
			m_FacilitiesLevel[type] = iLevel;
			CheatValue(ref m_FacilitiesLevel[type],ref m_FacilitiesLevelCheatCode[type]);
			
			if(FacilitiesManager.Active)
				FlurryManager.LogEventWithPara("UpgradeFacilities", "" + iLevel, 
                FacilitiesManager.Active.GetFacilitiesPerfab(type).name);
			
			FacilitiesData data = DataTables.GetFacilitiesData(type, iLevel+1);
			if(data == null)
			{
				AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_Artillerist);
			}
		}		
		SaveFacilitiesLevel();
	}
	
	/// <summary>
	/// Types out of range report 0.
	/// </summary>
	public int GetFacilitiesLevel(int type)
	{
		if(type >= 0 && type < m_FacilitiesLevel.Length)
		{
			return UnCheatValue(m_FacilitiesLevel[type],m_FacilitiesLevelCheatCode[type]);
		}
		return 0;
	}
	
	/// <summary>
	/// Moves a facility instead of copying it: any position already holding the type is cleared
	/// first. For example, [2, -1, 3] with SetFacilitiesPosType(1, 3) becomes [2, 3, -1].
	/// </summary>
	public void SetFacilitiesPosType(int Postype, int FacilitiesType)
	{
		if(Postype >= 0 && Postype < m_FacilitiesPosType.Length)
		{
			for(int i = 0; i < m_FacilitiesPosType.Length; i++)
			{
				if(m_FacilitiesPosType[i] == FacilitiesType)
				{
					m_FacilitiesPosType[i] = -1;
				}
			}
			m_FacilitiesPosType[Postype] = FacilitiesType;
			
			SaveFacilitiesPosType();
		}
	}	
	
	/// <summary>
	/// Ignores types of 0 or less and types already placed, then fills the first -1 slot. For
	/// example, [2, -1, -1] with type 4 becomes [2, 4, -1]. When no slot is free nothing changes
	/// and nothing is saved.
	/// </summary>
	public void AddFacilitiesPosType(int FacilitiesType)
	{
		if(FacilitiesType <= 0)
			return;
		
		for(int i = 0; i < m_FacilitiesPosType.Length; i++)
		{
			if(m_FacilitiesPosType[i] == FacilitiesType)
			{
				return;
			}
		}
		
		for(int i = 0; i < m_FacilitiesPosType.Length; i++)
		{
			if(m_FacilitiesPosType[i] == -1)
			{
				m_FacilitiesPosType[i] = FacilitiesType;
				SaveFacilitiesPosType();
				break;
			}
		}
	}

	/// <summary>
	/// Positions out of range report -1, the same value as an empty slot.
	/// </summary>
	public int GetFacilitiesPosType(int type)
	{
		if(type >= 0 && type < m_FacilitiesPosType.Length)
		{
			return m_FacilitiesPosType[type];
		}
		return -1;
	}
	
	public bool IsFacilitiesEquip(int type)
	{
		for(int i = 0; i < m_FacilitiesPosType.Length; i++)
		{
			if(m_FacilitiesPosType[i] == type)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Unencoded "position\ttype" pairs, for example "0\t2|1\t-1|2\t-1".
	/// </summary>
	public void SaveFacilitiesPosType()
	{
		string data = string.Empty;
		for(int i = 0; i < m_FacilitiesPosType.Length; i++)
		{
			if(data == string.Empty)
			{
				data = i + "\t" + m_FacilitiesPosType[i];
			}
			else
			{
				data = data + "|" + i + "\t" + m_FacilitiesPosType[i];
			}
		}
		
		PlayerPrefsSetString(Prefix + "FacilitiesPosType", data);
	}

	public void LoadFacilitiesPosType(int characterIndex)
	{
		// With nothing saved, all three positions become -1.
		string data = PlayerPrefs.GetString(Prefix + "FacilitiesPosType", string.Empty);
		if(data == string.Empty)
		{
			ResetCharacterFacilitiesPosType();
			return;
		}
		LoadFacilitiesPosTypeFromString(data, '\t');
	}

	public void ResetCharacterFacilitiesPosType()
	{
		for(int i = 0; i < m_FacilitiesPosType.Length; i++)
		{
			m_FacilitiesPosType[i] = -1;
		}
	}
	
	/// <summary>
	/// The second number of each pair is the facility type placed there, although the local is
	/// named level. Non-numeric text throws.
	/// </summary>
	public void LoadFacilitiesPosTypeFromString(string data, char separator = '\t')
	{
		string[] results = data.Split('|');
		foreach(string str in results)
		{
			string[] paras = str.Split(separator);
			if(paras.Length == 2)
			{
				int type = int.Parse(paras[0]);
				int level = int.Parse(paras[1]);
				if(type >= 0 &&  type < m_FacilitiesPosType.Length)
				{
					m_FacilitiesPosType[type] = level;
				}
			}
		}
	}
	
	////////////////////////////////
	// 技能升级
	public void SaveSkillLevel()
	{
		string skillLevels = string.Empty;
		for(int i = 0; i < m_skillLevel.Length; i++)
		{
			int level = UnCheatValue(m_skillLevel[i],m_skillLevelCheatCode[i]);
			if(skillLevels == string.Empty)
			{
				skillLevels = i + "\t" + level;
			}
			else
			{
				skillLevels = skillLevels + "|" + i + "\t" + level;
			}
			PlayerPrefsSetString(Encode(Prefix + "SkillLevel"), Encode(skillLevels));
		}
	}

	public void LoadSkillLevel()
	{
		// With nothing saved, every skill starts at level 1.
		string data = Decode(PlayerPrefs.GetString(Encode(Prefix + "SkillLevel"), Encode(string.Empty)));
		if(string.IsNullOrEmpty(data))
		{
			ResetCharacterSkillLevel();
		}
		else
		{
			LoadSkillLevelFromString(data, '\t');
		}
	}
	
	public void ResetCharacterSkillLevel()
	{
		for(int skillIndex = 0; skillIndex < m_skillLevel.Length; skillIndex++)
		{
			m_skillLevel[skillIndex] = 1;
		}
	}
	
	/// <summary>
	/// Raw levels without CheatValue, matching the tags of 0 on a fresh instance. Types outside
	/// 0..9 are skipped.
	/// </summary>
	public void LoadSkillLevelFromString(string skillLevels, char separator = '\t')
	{
		string[] results = skillLevels.Split('|');
		foreach(string str in results)
		{
			string[] paras = str.Split(separator);
			if(paras.Length == 2)
			{
				int type = int.Parse(paras[0]);
				int level = int.Parse(paras[1]);
				if(type >= 0 &&  type < m_skillLevel.Length)
				{
					m_skillLevel[type] = level;
				}
			}
		}
	}
	
	/// <summary>
	/// Saves the whole reward string after each change.
	/// </summary>
	public void SetAchievementRewardStatus(int i, bool status)
	{
		m_achievementRewardStatus[i] = status;
		// 数据存储
		SaveAchievementRewardStatus();
	}

	/// <summary>
	/// A saved string longer than the array is discarded; all flags reset and the default is
	/// written back. A shorter one is padded with false.
	/// </summary>
	public void LoadAchievementRewardStatus()
	{
		string content = PlayerPrefs.GetString(Prefix + "AchievementReward");
		if(content.Length <= m_achievementRewardStatus.Length)
		{
			LoadAchievementRewardStatusFromString(content);
		}
		else
		{
			ResetAchievementRewardStatus();
			SaveAchievementRewardStatus();
		}
	}
	
	/// <summary>
	/// One '1' or '0' per achievement, with no separators.
	/// </summary>
	public void SaveAchievementRewardStatus()
	{
		string status = string.Empty;
		for(int i = 0; i < m_achievementRewardStatus.Length; i++)
		{
			status = status + (m_achievementRewardStatus[i] ? '1' : '0');
		}
		
		PlayerPrefsSetString(Prefix + "AchievementReward", status);
	}
	
	public void ResetAchievementRewardStatus()
	{
		for(int i = 0; i < m_achievementRewardStatus.Length; i++)
		{
			m_achievementRewardStatus[i] = false;
		}
	}
	
	/// <summary>
	/// Only '1' counts as true; any other character is false.
	/// </summary>
	public void LoadAchievementRewardStatusFromString(string s)
	{
		for(int i = 0; i < m_achievementRewardStatus.Length; i++)
		{
			if(i < s.Length)
				m_achievementRewardStatus[i] = (s[i] == '1' ? true : false);
			else
				m_achievementRewardStatus[i] = false;
		}
	}
	
	/// <summary>
	/// Records a time only for daily achievements, replacing an earlier one. Other ids are ignored
	/// without saving.
	/// </summary>
	public void SetAchievementAchieveTime(int i, int time)
	{
		if(AchievementManager.IsDailyAchievement((AchievementManager.Achievement)i))
		{
			if(m_achievementAchieveTime.ContainsKey(i))
			{
				m_achievementAchieveTime[i] = time;
			}
			else
			{
				m_achievementAchieveTime.Add (i, time);
			}
			SaveAchievementAchieveTime();
		}
	}
	
	/// <summary>
	/// Unencoded "id,time" pairs joined by '|', in dictionary enumeration order.
	/// </summary>
	public void SaveAchievementAchieveTime()
	{
		string content = string.Empty;
		if(m_achievementAchieveTime.Count > 0)
		{
			int iIndex = 0;
			foreach(KeyValuePair<int, int> tmp in m_achievementAchieveTime)
			{
				if(iIndex > 0)
				{
					content += "|";
				}
				content += tmp.Key + "," + tmp.Value;
				iIndex++;
			}
		}
		PlayerPrefsSetString(Prefix + "AchievementAchieveTime", content);
	}

	public void LoadAchievementAchieveTime()
	{
		string content = PlayerPrefs.GetString(Prefix + "AchievementAchieveTime");
		LoadAchievementAchieveTimeFromString(content);
	}
	
	/// <summary>
	/// Clears first, then skips empty parts. A repeated id makes Add throw, and non-numeric text
	/// makes int.Parse throw.
	/// </summary>
	public void LoadAchievementAchieveTimeFromString(string str)
	{
		m_achievementAchieveTime.Clear();
		
		string[] results = str.Split(new char[]{'|'}, System.StringSplitOptions.RemoveEmptyEntries);
		for(int i = 0; i < results.Length; i++)
		{
			string[] paras = results[i].Split(',');
			
			if(paras.Length == 2)
			{
				m_achievementAchieveTime.Add(int.Parse(paras[0]), int.Parse(paras[1]));
			}
		}
	}
	
	/// <summary>
	/// With no id, or a daily id, it scans every daily achievement; a non-daily id returns at once.
	/// A daily achievement is reset when it has a recorded time, its reward was claimed, now is
	/// after that time, and the day of the year differs. A daily id does not narrow the scan.
	/// </summary>
	public void CheckAchievement(int id = -1)
	{
		if(id > -1 && !AchievementManager.IsDailyAchievement((AchievementManager.Achievement)id))
		{
			return;
		}
		
		// 对于每日需要重置的任务，需要判定
		for(int i = 0; i < m_achievementStatus.Length; i++)
		{
			// 是否是每日任务
			if(AchievementManager.IsDailyAchievement((AchievementManager.Achievement)i))
			{
				if(m_achievementAchieveTime.ContainsKey(i)
					&& m_achievementAchieveTime[i] > 0)
				{
					// 已领取奖励的情况下，跨天则进行重置
					if(m_achievementRewardStatus[i])
					{
						// Uses the device clock unless network data is in use, in which case it
						// uses server time.
						System.DateTime nowDate = System.DateTime.Now;
						if(NetworkRequestUtils.UsingNetworkData)
						{
							nowDate = Global.GetServerDateTime();
						}
						int today = nowDate.DayOfYear;
						System.DateTime startDate = Global.GetStartDate().AddSeconds(m_achievementAchieveTime[i]);
						int lastDay = startDate.DayOfYear;
						// For example, a time recorded on day 40 and checked on day 41 resets the
						// achievement. A check later on day 40 leaves it as it is.
						if(nowDate > startDate && today != lastDay)
						{
							// 重置：跨天引起
							ResetAchievement(i);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Clears both the completion and the reward flag, and each setter saves its own string.
	/// </summary>
	public void ResetAchievement(int i)
	{
		SetAchievementStatus(i, false);
		SetAchievementRewardStatus(i, false);
	}
	
	// 成就完成情况
	public void SetAchievementStatus(int i, bool status)
	{
		m_achievementStatus[i] = status;
		// 数据存储
		SaveAchievementStatus();
	}
	
	public void SaveAchievementStatus()
	{
		string status = string.Empty;
		for(int i = 0; i < m_achievementStatus.Length; i++)
		{
			status = status + (m_achievementStatus[i] ? '1' : '0');
		}
		
		PlayerPrefsSetString(Prefix + "Achievement", status);
	}

	/// <summary>
	/// Same length rule as LoadAchievementRewardStatus: longer text resets and resaves, shorter
	/// text pads false.
	/// </summary>
	public void LoadAchievementStatus()
	{
		string content = PlayerPrefs.GetString(Prefix + "Achievement");
		if(content.Length <= m_achievementStatus.Length)
		{
			LoadAchievementStatusFromString(content);
		}
		else
		{
			ResetAchievementStatus();
			SaveAchievementStatus();
		}
	}
	
	/// <summary>
	/// Only '1' counts as done.
	/// </summary>
	public void LoadAchievementStatusFromString(string data)
	{
		for(int i = 0; i < m_achievementStatus.Length; i++)
		{
			if(i < data.Length)
				m_achievementStatus[i] = (data[i] == '1' ? true : false);
			else
				m_achievementStatus[i] = false;
		}
	}
	
	public void ResetAchievementStatus()
	{
		for(int i = 0; i < m_achievementStatus.Length; i++)
		{
			m_achievementStatus[i] = false;
		}
	}
	
	// 成就是否同步服务器
	public void SetAchievementSendStatus(int i, bool status)
	{
		m_achievementSendStatus[i] = status;
		// 数据存储
		SaveAchievementSendStatus();
	}
	
	public void SaveAchievementSendStatus()
	{
		string status = string.Empty;
		for(int i = 0; i < m_achievementSendStatus.Length; i++)
		{
			status = status + (m_achievementSendStatus[i] ? '1' : '0');
		}
		
		PlayerPrefsSetString(Prefix + "AchievementSend", status);
	}
	
	/// <summary>
	/// Applies the same rules as the other achievement loaders, inline: longer text resets and
	/// resaves, and only '1' counts as true.
	/// </summary>
	public void LoadAchievementSendStatus()
	{
		string content = PlayerPrefs.GetString(Prefix + "AchievementSend");
		if(content.Length <= m_achievementSendStatus.Length)
		{
			for(int i = 0; i < m_achievementSendStatus.Length; i++)
			{
				if(i < content.Length)
					m_achievementSendStatus[i] = (content[i] == '1' ? true : false);
				else
					m_achievementSendStatus[i] = false;
			}
		}
		else
		{
			for(int i = 0; i < m_achievementSendStatus.Length; i++)
			{
				m_achievementSendStatus[i] = false;
			}
			SaveAchievementSendStatus();
		}
	}
	
	// Tutorial
	public void SetTutorialStatus(int i, bool status)
	{
		m_tutorialStatus[i] = status;
		SaveTutorialStatus();
	}
	
	public void SaveTutorialStatus()
	{
		string status = string.Empty;
		for(int i = 0; i < m_tutorialStatus.Length; i++)
		{
			status = status + (m_tutorialStatus[i] ? '1' : '0');
		}
		
		PlayerPrefsSetString(Prefix + "Tutorial", status);
	}
	
	/// <summary>
	/// Longer saved text resets all flags and writes the default back; shorter text pads false.
	/// </summary>
	public void LoadTutorialStatus()
	{
		string content = PlayerPrefs.GetString(Prefix + "Tutorial");
		if(content.Length <= m_tutorialStatus.Length)
		{
			LoadTutorialStatusFromString(content);
		}
		else
		{
			ResetTutorialStatus();
			SaveTutorialStatus();
		}
	}
	
	public void ResetTutorialStatus()
	{
		for(int i = 0; i < m_tutorialStatus.Length; i++)
		{
			m_tutorialStatus[i] = false;
		}
	}
	
	public void LoadTutorialStatusFromString(string s)
	{
		for(int i = 0; i < m_tutorialStatus.Length; i++)
		{
			if(i < s.Length)
				m_tutorialStatus[i] = (s[i] == '1' ? true : false);
			else
				m_tutorialStatus[i] = false;
		}
	}

	// ShopGuide
	public void SetShopGuideStatus(int i, bool status)
	{
		m_shopGuideStatus[i] = status;
		SaveShopGuideStatus();
	}
	
	public void SaveShopGuideStatus()
	{
		string status = string.Empty;
		for(int i = 0; i < m_shopGuideStatus.Length; i++)
		{
			status = status + (m_shopGuideStatus[i] ? '1' : '0');
		}
		
		PlayerPrefsSetString(Prefix + "ShopGuide", status);
	}
	
	/// <summary>
	/// Same length and padding rules as LoadTutorialStatus.
	/// </summary>
	public void LoadShopGuideStatus()
	{
		string content = PlayerPrefs.GetString(Prefix + "ShopGuide");
		if(content.Length <= m_shopGuideStatus.Length)
		{
			LoadShopGuideStatusFromString(content);
		}
		else
		{
			ResetShopGuideStatus();
			SaveShopGuideStatus();
		}
	}
	
	public void ResetShopGuideStatus()
	{
		for(int i = 0; i < m_shopGuideStatus.Length; i++)
		{
			m_shopGuideStatus[i] = false;
		}
	}
	
	public void LoadShopGuideStatusFromString(string s)
	{
		for(int i = 0; i < m_shopGuideStatus.Length; i++)
		{
			if(i < s.Length)
				m_shopGuideStatus[i] = (s[i] == '1' ? true : false);
			else
				m_shopGuideStatus[i] = false;
		}
	}

	// 获取等级经验
	public int GetCharacterLevel(int index)
	{
		if(index >= 0 && index < m_charLevel.Length)
		{
			return UnCheatValue(m_charLevel[index],m_charLevelCheatCode[index]);
		}
		return 1;
	}
	
	/// <summary>
	/// Copies level and experience from the live Actor in the current level, applying an offset to
	/// the level. It does nothing when the character object is missing, does not log, and does not
	/// save.
	/// </summary>
	public void CopyLevelExpTemp(Global.CharIndex chartype)
	{
		GameObject character = LevelInfo.Active.m_charObject[(int)chartype];
		if(character)
		{
			Actor actor = character.GetComponent<Actor>();
			m_charLevel[(int)chartype] = actor.m_level;
			m_charExp[(int)chartype] = actor.m_exp;
			CheatValue(ref m_charLevel[(int)chartype], ref m_charLevelCheatCode[(int)chartype]);
		}
	}
	
	/// <summary>
	/// Same copy as CopyLevelExpTemp, plus a Flurry LevelUp event. The caller must still save.
	/// </summary>
	public void CopyLevelExp(Global.CharIndex chartype)
	{
		GameObject character = LevelInfo.Active.m_charObject[(int)chartype];
		if(character)
		{
			Actor actor = character.GetComponent<Actor>();
			m_charLevel[(int)chartype] = actor.m_level;
			m_charExp[(int)chartype] = actor.m_exp;
			FlurryManager.LogEventWithPara("LevelUp", "" + actor.m_level, Global.CharString[(int)chartype]);
			CheatValue(ref m_charLevel[(int)chartype], ref m_charLevelCheatCode[(int)chartype]);			
		}
	}	
	
	/// <summary>
	/// Levels are saved encoded under the Level key as "l0|l1|l2|l3". Experience is saved as plain
	/// text under Exp.
	/// </summary>
	public void SaveLevelExp()
	{
		string int_data = string.Empty;
		for(int i = 0; i < 4; i++)
		{
			int iLevel = UnCheatValue(m_charLevel[i],m_charLevelCheatCode[i]);
			int_data += (0 == i ? string.Empty : "|") + (iLevel);
		}
		
		PlayerPrefsSetString(Encode(Prefix + "Level"), Encode(int_data));
		
		string float_data = string.Empty;
        for (int i = 0; i < 4; i++)
        {
            float_data += (0 == i ? string.Empty : "|") + (m_charExp[i]);
        }
        
		PlayerPrefsSetString(Prefix + "Exp", float_data);
	}

	/// <summary>
	/// With no saved levels, all four start at 1; missing experience leaves the current values.
	/// Either case writes the data back. Levels are stored raw, and malformed numbers make the
	/// Parse calls throw.
	/// </summary>
	public void LoadLevelExp()
	{
		string data = string.Empty;				
		data = Decode(PlayerPrefs.GetString(Encode(Prefix + "Level"), Encode(string.Empty)));
		
		string[] results = data.Split('|');
		bool needResave = false;
		if(results[0] == string.Empty)
		{
			needResave = true;
			for(int i = 0; i < 4; i++)
			{
				m_charLevel[i] = 1;
			}
		}
		else
		{
			for(int i = 0; i < 4; i++)
			{
				if(i < results.Length)
				{
					m_charLevel[i] = int.Parse(results[i]);
				}
			}
		}
		
		data = PlayerPrefs.GetString(Prefix + "Exp");
		
		results = data.Split('|');
        if (results[0] == string.Empty)
        {
            needResave = true;
        }
        else
		for(int i = 0; i < 4; i++)
		{
		    if(i < results.Length)
		    {
                m_charExp[i] = float.Parse(results[i]);
            }
		}
	    if(needResave)
            SaveLevelExp();
    }
    
	//////////////////////////////////////////
	// 武器等级
	public int GetWeaponLevel(Global.CharIndex characterType, Global.WeaponType weaponType)
	{
		return UnCheatValue(m_weaponLevel[(int)characterType, (int)weaponType], m_weaponLevelCheatCode[(int)characterType,(int)weaponType]);
	}
	
	/// <summary>
	/// Adds one to the real level. The Flurry event runs before CheatValue, so it logs the plain
	/// new level. It saves and always returns true.
	/// </summary>
	public bool LevelUpWeaponLevel(Global.CharIndex characterType, Global.WeaponType weaponType)
	{
		int iLevel = UnCheatValue(m_weaponLevel[(int)characterType, (int)weaponType],m_weaponLevelCheatCode[(int)characterType,(int)weaponType]);
		iLevel ++;
		
		m_weaponLevel[(int)characterType, (int)weaponType] = iLevel;
		
		FlurryManager.LogEventWithPara("UpgradeWeapon", "" + m_weaponLevel[(int)characterType, (int)weaponType], 
            Global.CharString[(int)characterType] + "/" + weaponType);
		
		CheatValue(ref m_weaponLevel[(int)characterType,(int)weaponType],ref m_weaponLevelCheatCode[(int)characterType,(int)weaponType]);
		
		bool isAllMax = true;
		for(int i = 0; i < 2; i++)
		{
			int tmpLevel = UnCheatValue(m_weaponLevel[(int)characterType, i],m_weaponLevelCheatCode[(int)characterType, i]);
			if(tmpLevel != Global.MAX_WEAPON_LEVEL)
			{
				isAllMax = false;
			}
		}
		SaveWeaponLevel();
		return true;
	}

	/// <summary>
	/// Stores the given level with an offset and logs it. It does no range check and always returns
	/// true.
	/// </summary>
	public bool SetWeaponLevel(Global.CharIndex characterType, Global.WeaponType weaponType, int newLevel)
	{
		int iLevel = newLevel;				
		m_weaponLevel[(int)characterType, (int)weaponType] = iLevel;
		
		FlurryManager.LogEventWithPara("UpgradeWeapon", "" + m_weaponLevel[(int)characterType, (int)weaponType], 
            Global.CharString[(int)characterType] + "/" + weaponType);
		
		CheatValue(ref m_weaponLevel[(int)characterType,(int)weaponType],ref m_weaponLevelCheatCode[(int)characterType,(int)weaponType]);
		
		bool isAllMax = true;
		for(int i = 0; i < 2; i++)
		{
			int tmpLevel = UnCheatValue(m_weaponLevel[(int)characterType, i],m_weaponLevelCheatCode[(int)characterType, i]);
			if(tmpLevel != Global.MAX_WEAPON_LEVEL)
			{
				isAllMax = false;
			}
		}
		SaveWeaponLevel();
		return true;
	}
	
	/// <summary>
	/// One row per character, the two weapon levels joined by a tab and the rows by '|', for
	/// example "3\t1|1\t1|1\t1|1\t1".
	/// </summary>
	public void SaveWeaponLevel()
	{
		string key = Prefix + "WeaponLevel";
		string saveValue = string.Empty;
		
		saveValue = string.Empty;
		for(int i = 0; i < 4; i++)
		{
			saveValue += (i == 0) ? string.Empty : "|";
			for(int j = 0; j < 2; j++)
			{
				int level = UnCheatValue(m_weaponLevel[i,j],m_weaponLevelCheatCode[i,j]);
				saveValue += ((j == 0) ? string.Empty : "\t") + level;
			}
		}
		PlayerPrefsSetString(Encode(key), Encode(saveValue));
	}

	/// <summary>
	/// With nothing saved, the constructor's 1s stay and are written back. A row with an empty
	/// first entry is skipped and also triggers a resave. Loaded levels are stored raw.
	/// </summary>
	public void LoadWeaponLevel()
	{			
		string data = string.Empty;		
		data = Decode(PlayerPrefs.GetString(Encode(Prefix + "WeaponLevel"), Encode(string.Empty)));
		
		string[] results = data.Split('|');
		bool needResave = false;
		if(results[0] == string.Empty)
		{
			needResave = true;
		}
		else
		{
			for(int i = 0; i < 4; i++)
			{
				if(i < results.Length)
				{
					string[] tmp = results[i].Split('\t');
					if (tmp[0] == string.Empty)
					{
						needResave = true;
						continue;
					}
					for(int j = 0; j < 2; j++)
					{
						if(j < tmp.Length)
						{
							m_weaponLevel[i,j] = int.Parse(tmp[j]);
						}
					}
				}
			}
		}
		if(needResave)
			SaveWeaponLevel();
	}	
	
	/////////////////////////////////
	// 杀死敌人数量
	public void SetEnemyKillNum(int num)
	{
		m_totalKilledNum = num;
	}
	
	/// <summary>
	/// Reports every threshold the total has passed, on each call. It does not save, so Save or
	/// SaveEnemyKillNum must follow.
	/// </summary>
	public bool AddEnemyKillNum(int num)
	{
		m_totalKilledNum += num;
		
		if(m_totalKilledNum >= 100000)
			AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_Death);
		
		if(m_totalKilledNum >= 20000)
			AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_Undertaker);
		
		if(m_totalKilledNum >= 2500)
			AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_Reaper);
		
		if(m_totalKilledNum >= 300)
			AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_300);
		
		if(m_totalKilledNum >= 1)
			AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_FirstBlood);
		
		return true;
	}
	
	public void SaveEnemyKillNum()
	{
		PlayerPrefsSetInt(Encode(Prefix + "enemyKill"), m_totalKilledNum);
	}
	
	/// <summary>
	/// When the total is 0, counts from the per-enemy table under the EnemyKillNum key are added up
	/// and used, and that key is deleted so the sum is taken only once.
	/// </summary>
	public void LoadEnemyKillNum()
	{
		m_totalKilledNum = PlayerPrefs.GetInt(Encode(Prefix + "enemyKill"), 0);

        int num = LoadEnemyKillNumOld();
        if (num > 0 && m_totalKilledNum == 0)
        {
            m_totalKilledNum = num;
            PlayerPrefs.DeleteKey(Encode(Prefix + "EnemyKillNum"));
        }
	}

    /// <summary>
    /// Fills m_enemyKilledNum from the EnemyKillNum key and returns the sum over all characters and
    /// enemy types.
    /// </summary>
    public int LoadEnemyKillNumOld()
    {
        string data = string.Empty;
        data = Decode(PlayerPrefs.GetString(Encode(Prefix + "EnemyKillNum"), Encode(string.Empty)));

        LoadEnemyKilledNumFromString(data);

        int num = 0;
        for (int characterIndex = 0; characterIndex < 4; characterIndex++)
        {
            for (int type = 0; type <Global.EnemyNum; type++)
            {
                num += m_enemyKilledNum[characterIndex, type];
            }
        }
        return num;
    }
	
	/// <summary>
	/// Rows per character are joined by '|', and each row's counts by tabs. It returns false when
	/// nothing is saved or a row is empty. Non-numeric counts make int.Parse throw.
	/// </summary>
	public bool LoadEnemyKilledNumFromString(string s)
	{
		string[] results = s.Split('|');
		bool needResave = false;
		if(results[0] == string.Empty)
		{
			needResave = true;
		}
		else
		{
			for(int i = 0; i < 4; i++)
			{
				if(i < results.Length)
				{
					string[] tmp = results[i].Split('\t');
					if (tmp[0] == string.Empty)
					{
						needResave = true;
						continue;
					}
					for(int enemyIndex = 0; enemyIndex < Global.EnemyNum; enemyIndex++)
					{
						if (enemyIndex < tmp.Length)
						{
							m_enemyKilledNum[i, enemyIndex] = int.Parse(tmp[enemyIndex]);
						}
					}
				}
			}
		}
		
		return !needResave;
	}
	
	// 武器状态
	public void SetWeaponStatus(Global.CharIndex chartype, string name, EquipmentStatus es)
	{
        // The indexer below throws KeyNotFoundException when the weapon is not tracked for this
        // character. Only weapons that have a rank-1 level-1 upgrade row are tracked.
        short iName = DataCache.GetPrefabIndexFromStr(name);
		bool isBuying = false;
		if(m_weaponStatus[(int)chartype][iName] == EquipmentStatus.Locked)
		{
			// A change from Locked to Owned, Equipped or Prepared counts as a purchase.
			if(es != EquipmentStatus.Available && es != EquipmentStatus.Locked)
			{
				isBuying = true;
			}
		}
		
		int ownedCC = 0;
		// When equipping, every Equipped or Prepared weapon of the character whose name shares the
		// first '_' part is changed. The one that also shares the second part becomes Owned, the
		// others become Prepared. For example, equipping X_1_b turns an equipped X_1_a into Owned
		// and an equipped X_2_c into Prepared.
		if(es == EquipmentStatus.Equipped)
		{
			for(int i = 0; i < DataCache.m_stringWeapon[(int)chartype].Count; i++)
			{
                short iPName = DataCache.GetPrefabIndexFromStr(DataCache.m_stringWeapon[(int)chartype][i]);
                if (iPName != -1 && m_weaponStatus[(int)chartype].ContainsKey(iPName))
                {
                    if (m_weaponStatus[(int)chartype][iPName] == EquipmentStatus.Equipped
                    || m_weaponStatus[(int)chartype][iPName] == EquipmentStatus.Prepared)
                    {
                        string[] preWeapon = DataCache.m_stringWeapon[(int)chartype][i].Split('_');
                        string[] equWeapon = name.Split('_');
                        if (preWeapon[0] == equWeapon[0])
                        {
                            if (preWeapon[1] == equWeapon[1])
                            {
                                m_weaponStatus[(int)chartype][iPName] = EquipmentStatus.Owned;
                            }
                            else
                            {
                                m_weaponStatus[(int)chartype][iPName] = EquipmentStatus.Prepared;
                            }
                        }
                        // Counts weapons held in any non-locked state before this change. It is
                        // counted only on the equip path, so a purchase straight to Owned leaves
                        // it at 0.
                        ownedCC++;
                    }
                    else if(m_weaponStatus[(int)chartype][iPName] == EquipmentStatus.Owned)
                    {
                        ownedCC++;
                    }
                }
			}
		}
		
		if(m_weaponStatus[(int)chartype].ContainsKey(iName))
		{
            m_weaponStatus[(int)chartype][iName] = es;
		}
		
		// 新购物品
		if(isBuying)
		{
			// The Mercenary achievement and the BuyWeapon event need at least two other weapons
			// held when this one is equipped.
			if(ownedCC >= 2)
			{
				AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_Mercenary);
                int wave = DataCache.CurrentPlayerInfo.GetWaveLevel();
                FlurryManager.LogEventWithPara("BuyWeapon", "Level " + wave, name);
			}
			
			// battly intensity
			UpgradableWeaponData data = DataTables.GetUpgradableWeaponData(iName, 1, 1);
			if(data != null)
			{
				if(data.m_battleIntensity == 2)
				{
					AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_BuyIntensity2Weapon);
				}
				else if(data.m_battleIntensity == 3)
				{
					AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_BuyIntensity3Weapon);
				}
				else if(data.m_battleIntensity == 4)
				{
					AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_BuyIntensity4Weapon);
				}
			}
		}
		
		SaveWeaponStatus(chartype);
	}
	
	/// <summary>
	/// Encoded "weapon\tstatus" pairs in the order of DataCache.m_stringWeapon.
	/// </summary>
	public void SaveWeaponStatus(Global.CharIndex chartype)
	{
		int index = (int)chartype;
		
		string tag = Prefix + "_weapon_" + Global.CharString[index];
		
		string data = string.Empty;
		for(int i = 0; i < DataCache.m_stringWeapon[index].Count; i++)
		{
            short iWeaponName = DataCache.GetPrefabIndexFromStr(DataCache.m_stringWeapon[index][i]);
            if (m_weaponStatus[index].ContainsKey(iWeaponName))
            {
                if (data != string.Empty)
                    data += "|";

                data += iWeaponName + "\t" + (int)m_weaponStatus[index][iWeaponName];
            }
		}
		
		PlayerPrefsSetString(Encode(tag), Encode(data));
	}
	
	/// <summary>
	/// Rebuilds each character's map from the weapon list, with every entry Locked, then overlays
	/// the saved states and writes the result back. The dictionaries must be empty before this
	/// runs.
	/// </summary>
	public bool LoadWeaponStatus()
	{
		for(int characterIndex = 0 ; characterIndex < 4 ; characterIndex++)
		{
			string tag = Prefix + "_weapon_" + Global.CharString[characterIndex];
			
			string data = string.Empty;
			data = Decode(PlayerPrefs.GetString(Encode(tag), Encode(string.Empty)));
			
			ResetWeaponStatus(characterIndex);
			
			string[] results = data.Split('|');			
			if(results[0] == string.Empty)
			{
				SaveWeaponStatus((Global.CharIndex)characterIndex);
				// 需要重置状态
			}
			else
			{
				// 需要设置状态
				LoadWeaponStatusFromString(characterIndex, data, '\t');
				
				SaveWeaponStatus((Global.CharIndex)characterIndex);
			}
		}
		return true;
	}

	/// <summary>
	/// Tracks only weapons that have a rank-1 level-1 upgrade row; Add throws if one is already
	/// present.
	/// </summary>
	public void ResetWeaponStatus(int characterIndex)
	{
		for(int i = 0; i < DataCache.m_stringWeapon[characterIndex].Count; i++)
		{
            short iWeaponName = DataCache.GetPrefabIndexFromStr(DataCache.m_stringWeapon[characterIndex][i]);
            if (DataTables.GetUpgradableWeaponData(iWeaponName, 1, 1) != null)
            {
                m_weaponStatus[characterIndex].Add(iWeaponName, EquipmentStatus.Locked);
            }
		}
	}

	/// <summary>
	/// Saved indices the map does not hold are ignored. The status number is cast without a range
	/// check.
	/// </summary>
	public void LoadWeaponStatusFromString(int characterIndex, string content, char separator = '\t')
	{
		string[] results = content.Split('|');
		for(int i = 0; i < results.Length; i++)
		{
			string[] paras = results[i].Split(separator);
			if(paras.Length == 2)
			{
				short pType = short.Parse(paras[0]);
                if (m_weaponStatus[characterIndex].ContainsKey(pType))
                {
                    m_weaponStatus[characterIndex][pType] = (EquipmentStatus)int.Parse(paras[1]);
                }
			}
		}
	}
	
	// 武器升级状态
	public void SetWeaponUpgradableLevel(Global.CharIndex chartype, string name, int rank, int level)
	{
        short iName = DataCache.GetPrefabIndexFromStr(name);
        
		UpgradableWeaponData data = DataTables.GetUpgradableWeaponData(iName, rank, level);
		if(data != null)
		{
			// 判断等级是否变化
			int iCurrentRank = 1;
			int iCurrentLevel = 1;
			if(m_weaponUpgradableLevel[(int)chartype].ContainsKey(iName))
			{
				// Looks up the row of the currently stored id to get the rank and level being
				// replaced.
				UpgradableWeaponData currentData = DataTables.GetUpgradableWeaponData(m_weaponUpgradableLevel[(int)chartype][iName]);
				iCurrentRank = currentData.m_rank;
				iCurrentLevel = currentData.m_level;
				m_weaponUpgradableLevel[(int)chartype][iName] = data.m_id;
			}
			else
			{
				m_weaponUpgradableLevel[(int)chartype].Add(iName, data.m_id);
			}
			
			// Ranks 2 to 4 report their own achievement when the rank rises. Rank 5 reports
			// nothing here.
			if(rank > iCurrentRank)
			{
				switch(rank)
				{
				case 2:
					AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_WeaponRank2);
					break;
				case 3:
					AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_WeaponRank3);
					break;
				case 4:
					AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_WeaponRank4);
					break;
				case 5:
					break;
				}
			}
			
			// Compares the levels on their own, without the rank. For example, moving from rank 1
			// level 3 to rank 2 level 1 reports the rank achievement but not LevelUpWeapon.
			if(level > iCurrentLevel)
			{
				AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_LevelUpWeapon);
			}
			
			// A row with no next row is the last upgrade, which reports FinestWeapon.
			UpgradableWeaponData nextData = DataTables.GetUpgradableWeaponData(data.m_nextDataId);
			if(nextData == null)
			{
				AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_FinestWeapon);
			}
			
			SaveWeaponUpgradableLevel(chartype);
		}
	}

    public void WeaponUpgradableLevelUp(Global.CharIndex chartype, string name)
    {
        // Checks materials, gold and silicon first, then deducts them in the same order. Each
        // deduction runs only after the previous one succeeded, and the level is set only when all
        // three have.
        UpgradableEquipmentData data = Global.GetNextUpgradableEquipmentData(chartype, name);
        if (data != null)
        {
            if (CheckEnoughUpgradeMaterial(data.m_materialId, data.m_materialCount))
            {
                if (GetRealGold() >= data.m_softCurrency)
                {
                    if (GetRealSilicon() >= data.m_hardCurrency)
                    {
                        if (SubUpgradeMaterial(data.m_materialId, data.m_materialCount))
                        {
                            // SubGold refuses 0, so a free gold price skips the call instead of
                            // failing. SubSilicon and SubUpgradeMaterial accept 0.
                            if (data.m_softCurrency == 0 || SubGold(data.m_softCurrency))
                            {
                                if (SubSilicon(data.m_hardCurrency))
                                {
                                    SetWeaponUpgradableLevel(chartype, name, data.m_rank, data.m_level);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
	
	/// <summary>
	/// Returns the stored row id. For an untracked weapon it returns the rank-1 level-1 row id, or
	/// 0 when no such row exists.
	/// </summary>
	public int GetWeaponUpgradableLevelId(Global.CharIndex chartype, string name)
	{
        short iName = DataCache.GetPrefabIndexFromStr(name);
        if (m_weaponUpgradableLevel[(int)chartype].ContainsKey(iName))
		{
            return m_weaponUpgradableLevel[(int)chartype][iName];
		}
		
		// 没有找到，默认从低级开始
        UpgradableWeaponData data = DataTables.GetUpgradableWeaponData(iName, 1, 1);
		if(data != null)
		{
			return data.m_id;
		}
		return 0;
	}
	
	/// <summary>
	/// Encoded "weapon,id" pairs, written only for weapons in DataCache.m_stringWeapon.
	/// </summary>
	public void SaveWeaponUpgradableLevel(Global.CharIndex chartype)
	{
		int index = (int)chartype;
		
		string tag = Prefix + "_upgradableweaponlevel_" + Global.CharString[index];
		
		string data = string.Empty;
		for(int i = 0; i < DataCache.m_stringWeapon[index].Count; i++)
		{
            short iWeaponName = DataCache.GetPrefabIndexFromStr(DataCache.m_stringWeapon[index][i]);
            if (m_weaponUpgradableLevel[index].ContainsKey(iWeaponName))
            {
                if (data != string.Empty)
                    data += "|";

                data += iWeaponName + "," + m_weaponUpgradableLevel[index][iWeaponName];
            }
		}
		
		PlayerPrefsSetString(Encode(tag), Encode(data));
	}
	
	/// <summary>
	/// With nothing saved, every weapon with a rank-1 level-1 row starts at that row. Either way
	/// the map is written back.
	/// </summary>
	public bool LoadWeaponUpgradableLevel()
	{
		for(int characterIndex = 0 ; characterIndex < 4 ; characterIndex++)
		{
			string tag = Prefix + "_upgradableweaponlevel_" + Global.CharString[characterIndex];
			
			string data = Decode(PlayerPrefs.GetString(Encode(tag), Encode(string.Empty)));
			
			string[] results = data.Split('|');			
			if(results[0] == string.Empty)
			{
				ResetWeaponUpgradableLevel(characterIndex);
				SaveWeaponUpgradableLevel((Global.CharIndex)characterIndex);
				// 需要重置状态
			}
			else
			{
				// 需要设置状态
				LoadWeaponUpgradableLevelFromString(characterIndex, data);
				
				SaveWeaponUpgradableLevel((Global.CharIndex)characterIndex);
			}
		}
		return true;
	}

	// 重置
	public void ResetWeaponUpgradableLevel(int characterIndex)
	{
		for(int i = 0; i < DataCache.m_stringWeapon[characterIndex].Count; i++)
		{
            short iWeaponName = DataCache.GetPrefabIndexFromStr(DataCache.m_stringWeapon[characterIndex][i]);
            UpgradableWeaponData data = DataTables.GetUpgradableWeaponData(iWeaponName, 1, 1);
            if (data != null)
            {
                m_weaponUpgradableLevel[characterIndex].Add(iWeaponName, data.m_id);
            }
		}
	}
	
	// 载入
	public void LoadWeaponUpgradableLevelFromString(int characterIndex, string content)
	{
		string[] results = content.Split('|');
		for(int i = 0; i < results.Length; i++)
		{
			string[] paras = results[i].Split(',');
			if(paras.Length == 2)
			{
                short iWeaponName = short.Parse(paras[0]);
                if (m_weaponUpgradableLevel[characterIndex].ContainsKey(iWeaponName))
                {
                    m_weaponUpgradableLevel[characterIndex][iWeaponName] = int.Parse(paras[1]);
                }
                else
                {
                    m_weaponUpgradableLevel[characterIndex].Add(iWeaponName, int.Parse(paras[1]));
                }
			}
		}
	}

	// 武器额外属性
	public void LoadWeaponExtraAttributeFromString(int characterIndex, string content)
	{
		string[] results = content.Split('|');
		for(int i = 0; i < results.Length; i++)
		{
			string[] paras = results[i].Split(',');
			if(paras.Length > 2)
			{
				short iWeaponName = short.Parse(paras[0]);
                List<ExtraAttribute> extraAttributeList = new List<ExtraAttribute>();
                for (int ii = 1; ii < paras.Length; ii += 2)
                {
                    ExtraAttribute extra = new ExtraAttribute();
                    extra.type = (Attribute.AttributeEnum)int.Parse(paras[ii]);
                    extra.value = float.Parse(paras[ii + 1]) / 100f;
                    extraAttributeList.Add(extra);
                }
                if (m_weaponExtraAttribute[characterIndex].ContainsKey(iWeaponName))
                {
                    m_weaponExtraAttribute[characterIndex][iWeaponName] = extraAttributeList;
                }
                else
                {
                    m_weaponExtraAttribute[characterIndex].Add(iWeaponName, extraAttributeList);
                }
			}
		}
	}

    /// <summary>
    /// Returns the stored list itself when there is one, so changes made to it affect this player's
    /// data. Otherwise it returns a new empty list.
    /// </summary>
    public List<ExtraAttribute> GetWeaponExtraAttribute(int characterIndex, string name)
    {
        short iName = DataCache.GetPrefabIndexFromStr(name);
        List<ExtraAttribute> result = new List<ExtraAttribute>();
        if (m_weaponExtraAttribute[characterIndex].ContainsKey(iName))
        {
            result = m_weaponExtraAttribute[characterIndex][iName];
        }
        return result;
    }

	// 服饰状态
	public void SetArmorStatus(Global.CharIndex chartype, Armor.Category armorpart, string name, EquipmentStatus es)
	{
        // The indexer below throws KeyNotFoundException when the item is not tracked in this
        // category.
        short iName = DataCache.GetPrefabIndexFromStr(name);
        
		bool isBuying = false;
		if(m_outfitStatus[(int)chartype, (int)armorpart][iName] == EquipmentStatus.Locked
			&& es != EquipmentStatus.Available
			&& es != EquipmentStatus.Locked)
		{
			isBuying = true;
		}
		
		// Any item of the category that is currently Equipped is made Owned first, which keeps at
		// most one equipped item per category.
		for(int i = 0; i < DataCache.m_stringArmor[(int)chartype, (int)armorpart].Count; i++)
		{            
            short iPName = DataCache.GetPrefabIndexFromStr(DataCache.m_stringArmor[(int)chartype, (int)armorpart][i]);
            if (m_outfitStatus[(int)chartype, (int)armorpart].ContainsKey(iPName)
                && m_outfitStatus[(int)chartype, (int)armorpart][iPName] == EquipmentStatus.Equipped)
            {
                m_outfitStatus[(int)chartype, (int)armorpart][iPName] = EquipmentStatus.Owned;
            }
		}

        if (m_outfitStatus[(int)chartype, (int)armorpart].ContainsKey(iName))
        {
            m_outfitStatus[(int)chartype, (int)armorpart][iName] = es;
        }
        
		SaveArmorStatus(chartype, armorpart);
		
		// 穿戴服饰成就
		int styleCount = 0;  // 帽子
		int jacketCount = 0;  // 上衣
		int trouserCount = 0; // 裤子
		for(int i = 0; i < (int)Armor.Category.NumCategories; i++)
		{
			foreach(EquipmentStatus eStatus in m_outfitStatus[(int)chartype,i].Values)
			{
				if(eStatus != EquipmentStatus.Available
					&& eStatus != EquipmentStatus.Locked)
				{
					if(i == (int)Armor.Category.Hat)
					{
						styleCount ++;
					}
					
					if(i == (int)Armor.Category.Pants)
					{
						trouserCount ++;
					}
					
					if(i == (int)Armor.Category.Upper)
					{
						jacketCount ++;
					}
				}
			}
		}
		
		// Fashionist needs at least two held items in every category.
		if(styleCount >= 2 && jacketCount >= 2 && trouserCount >= 2)
		{
			AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_Fashionist);
		}
		
		// 新购装备
		bool isBuyingSuccess = false;
		if(isBuying)
		{		
			if(jacketCount >= 2)
			{
				AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_NewJacket);
				isBuyingSuccess = true;
			}
			if(trouserCount >= 2)
			{
				AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_NewPants);
				isBuyingSuccess = true;
			}
			if(styleCount >= 2)
			{
				AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_NewCap);
				isBuyingSuccess = true;
			}
			
			// battly intensity
			UpgradableOutfitData data = DataTables.GetUpgradableOutfitData(iName, 1, 1);
			if(data != null)
			{
				if(data.m_battleIntensity == 2)
				{
					AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_BuyIntensity2Armor);
				}
				else if(data.m_battleIntensity == 3)
				{
					AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_BuyIntensity3Armor);
				}
				else if(data.m_battleIntensity == 4)
				{
					AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_BuyIntensity4Armor);
				}
			}
		}
		
		if(isBuyingSuccess)
		{
			FlurryManager.LogEventWithPara("BuyArmor", name, "ArmorName");
		}
		
		// 化装舞会成就
		if(!AchievementManager.IsHaveAchievement(AchievementManager.Achievement.Achievement_Masquerade))
		{
			int suitCount = 0;
			foreach(EquipmentStatus eStatus in m_outfitStatus[(int)chartype,0].Values)
			{
				if(eStatus != EquipmentStatus.Available
					&& eStatus != EquipmentStatus.Locked)
				{
					suitCount ++;
				}
			}
			if(suitCount >= 4)
			{
				AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_Masquerade);
			}
		}
	}
	
	/// <summary>
	/// Encoded "item\tstatus" pairs in the order of DataCache.m_stringArmor.
	/// </summary>
	public void SaveArmorStatus(Global.CharIndex chartype, Armor.Category armorpart)
	{
		int index = (int)chartype;
		
		int iArmorpart = (int)armorpart;
		
		string tag = Prefix + "_armor_" + Global.CharString[index] + "_" + Armor.categoryStr[iArmorpart];
		
		string data = string.Empty;
		for(int i = 0; i < DataCache.m_stringArmor[index, iArmorpart].Count; i++)
		{
            short iOutfitName = DataCache.GetPrefabIndexFromStr(DataCache.m_stringArmor[index, iArmorpart][i]);
            if (m_outfitStatus[index, iArmorpart].ContainsKey(iOutfitName))
            {
                if (data != string.Empty)
                    data += "|";

                data += iOutfitName + "\t" + (int)m_outfitStatus[index, iArmorpart][iOutfitName];
            }
		}
		
		PlayerPrefsSetString(Encode(tag), Encode(data));
	}

	/// <summary>
	/// For every character and category, rebuilds the map with all items Locked, overlays the saved
	/// states, and writes it back. The maps must be empty first.
	/// </summary>
	public bool LoadArmorStatus()
	{
		for(int characterIndex = 0 ; characterIndex < 4 ; characterIndex++)
		{
			for(int armorIndex = 0 ; armorIndex < 3 ; armorIndex++)
			{
				string tag = Prefix + "_armor_" + Global.CharString[characterIndex] + "_" + Armor.categoryStr[armorIndex];
				
				string data = string.Empty;
				
				data = Decode(PlayerPrefs.GetString(Encode(tag), Encode(string.Empty)));
				
				string[] results = data.Split('|');
				
				if(results[0] == string.Empty)
				{
					ResetArmorStatus(characterIndex, armorIndex);
					SaveArmorStatus((Global.CharIndex)characterIndex, (Armor.Category)armorIndex);
					// 需要重置状态
				}
				else
				{
					// 需要设置状态
					ResetArmorStatus(characterIndex, armorIndex);
					LoadArmorStatusFromString(characterIndex, armorIndex, data, '\t');
					
					SaveArmorStatus((Global.CharIndex)characterIndex, (Armor.Category)armorIndex);
				}
			}
		}		
		return true;
	}

	/// <summary>
	/// Tracks only items with a rank-1 level-1 outfit row. Add throws on an item already present.
	/// </summary>
	public void ResetArmorStatus(int characterIndex, int armorIndex)
	{
		int charIndex = (int)characterIndex;
		int iArmorIndex = (int)armorIndex;
		for(int i = 0; i < DataCache.m_stringArmor[charIndex, iArmorIndex].Count; i++)
		{
            short iOName = DataCache.GetPrefabIndexFromStr(DataCache.m_stringArmor[charIndex, iArmorIndex][i]);
            UpgradableOutfitData uod = DataTables.GetUpgradableOutfitData(iOName, 1, 1);
            if (uod != null)
            {
                m_outfitStatus[charIndex, iArmorIndex].Add(iOName, EquipmentStatus.Locked);
            }
		}
	}

	/// <summary>
	/// Saved items the map does not hold are ignored. The status number is cast without a range
	/// check.
	/// </summary>
	public void LoadArmorStatusFromString(int characterIndex, int armorIndex, string content, char separator = '\t')
	{
		int iCharacterIndex = (int)characterIndex;
		int iArmorIndex = (int)armorIndex;
		
		string[] results = content.Split('|');
		for(int i = 0; i < results.Length; i++)
		{
			string[] paras = results[i].Split(separator);
			if(paras.Length == 2)
			{
				short pType = short.Parse(paras[0]);
                if (m_outfitStatus[iCharacterIndex, iArmorIndex].ContainsKey(pType))
                {
                    m_outfitStatus[iCharacterIndex, iArmorIndex][pType] = (EquipmentStatus)int.Parse(paras[1]);
                }
			}
		}
	}
	
	// 服饰升级状态
	public void SetOutfitUpgradableLevel(Global.CharIndex chartype, string name, int rank, int level)
	{
        Armor.Category type = Global.GetArmorCategoryByName(name);
        short iName = DataCache.GetPrefabIndexFromStr(name);

        UpgradableOutfitData data = DataTables.GetUpgradableOutfitData(iName, rank, level);
		if(data != null)
		{
			// 判断等级是否变化
			int iCurrentRank = 1;
			int iCurrentLevel = 1;
			if(m_outfitUpgradableLevel[(int)chartype, (int)type].ContainsKey(iName))
			{
				UpgradableOutfitData currentData = DataTables.GetUpgradableOutfitData(m_outfitUpgradableLevel[(int)chartype, (int)type][iName]);
				iCurrentRank = currentData.m_rank;
				iCurrentLevel = currentData.m_level;
				m_outfitUpgradableLevel[(int)chartype, (int)type][iName] = data.m_id;
			}
			else
			{
				m_outfitUpgradableLevel[(int)chartype, (int)type].Add(iName, data.m_id);
			}
			
			if(rank > iCurrentRank)
			{
				switch(rank)
				{
				case 2:
					AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_ArmorRank2);
					break;
				case 3:
					AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_ArmorRank3);
					break;
				case 4:
					AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_ArmorRank4);
					break;
				case 5:
					break;
				}
			}
			
			if(level > iCurrentLevel)
			{
				AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_LevelUpArmor);
			}
			
			UpgradableOutfitData nextData = DataTables.GetUpgradableOutfitData(data.m_nextDataId);
			if(nextData == null)
			{
				AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_FinestArmor);
			}
			
			SaveOutfitUpgradableLevel(chartype, type);
		}
	}

    public void OutfitUpgradableLevelUp(Global.CharIndex chartype, string name)
    {
        // Same staged check-then-deduct order as WeaponUpgradableLevelUp, ending in
        // SetOutfitUpgradableLevel.
        UpgradableEquipmentData data = Global.GetNextUpgradableEquipmentData(chartype, name);
        if (data != null)
        {
            if (CheckEnoughUpgradeMaterial(data.m_materialId, data.m_materialCount))
            {
                if (GetRealGold() >= data.m_softCurrency)
                {
                    if (GetRealSilicon() >= data.m_hardCurrency)
                    {
                        if (SubUpgradeMaterial(data.m_materialId, data.m_materialCount))
                        {
                            if (data.m_softCurrency == 0 || SubGold(data.m_softCurrency))
                            {
                                if (SubSilicon(data.m_hardCurrency))
                                {
                                    SetOutfitUpgradableLevel(chartype, name, data.m_rank, data.m_level);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
	
	/// <summary>
	/// Returns the stored row id, the rank-1 level-1 row id, or 0, in that order of preference.
	/// </summary>
	public int GetOutfitUpgradableLevelId(Global.CharIndex chartype, string name)
	{
        Armor.Category type = Global.GetArmorCategoryByName(name);
        short iName = DataCache.GetPrefabIndexFromStr(name);

        if (m_outfitUpgradableLevel[(int)chartype, (int)type].ContainsKey(iName))
		{
            return m_outfitUpgradableLevel[(int)chartype, (int)type][iName];
		}
		
		// 没有找到，默认从低级开始
        UpgradableOutfitData data = DataTables.GetUpgradableOutfitData(iName, 1, 1);
		if(data != null)
		{
			return data.m_id;
		}
		return 0;
	}
	
	/// <summary>
	/// Encoded "item,id" pairs, only for items in DataCache.m_stringArmor.
	/// </summary>
	public void SaveOutfitUpgradableLevel(Global.CharIndex chartype, Armor.Category armorpart)
	{
		int index = (int)chartype;
		
		int iArmorpart = (int)armorpart;
		
		string tag = Prefix + "_upgradableoutfitlevel_" + Global.CharString[index] + "_" + Armor.categoryStr[iArmorpart];
		
		string data = string.Empty;
		for(int i = 0; i < DataCache.m_stringArmor[index, iArmorpart].Count; i++)
		{
            short iOutfitName = DataCache.GetPrefabIndexFromStr(DataCache.m_stringArmor[index, iArmorpart][i]);
            if (m_outfitUpgradableLevel[index, iArmorpart].ContainsKey(iOutfitName))
            {
                if (data != string.Empty)
                    data += "|";

                data += iOutfitName + "," + m_outfitUpgradableLevel[index, iArmorpart][iOutfitName];
            }
		}
		
		PlayerPrefsSetString(Encode(tag), Encode(data));
	}
	
	/// <summary>
	/// With nothing saved, each tracked item starts at its rank-1 level-1 row. The result is
	/// written back in either case.
	/// </summary>
	public bool LoadOutfitUpgradableLevel()
	{
		for(int characterIndex = 0 ; characterIndex < 4 ; characterIndex++)
		{
			for(int armorIndex = 0 ; armorIndex < 3 ; armorIndex++)
			{
				string tag = Prefix + "_upgradableoutfitlevel_" + Global.CharString[characterIndex] + "_" + Armor.categoryStr[armorIndex];
				
				string data = Decode(PlayerPrefs.GetString(Encode(tag), Encode(string.Empty)));
				
				string[] results = data.Split('|');
                
				if(results[0] == string.Empty)
				{
					ResetOutfitUpgradableLevel(characterIndex, armorIndex);
					SaveOutfitUpgradableLevel((Global.CharIndex)characterIndex, (Armor.Category)armorIndex);
					// 需要重置状态
				}
				else
				{
					// 需要设置状态
					LoadOutfitUpgradableLevelFromString(characterIndex, armorIndex, data);
					
					SaveOutfitUpgradableLevel((Global.CharIndex)characterIndex, (Armor.Category)armorIndex);
				}
			}
		}
		return true;
	}

	// 重置
	public void ResetOutfitUpgradableLevel(int characterIndex, int armorIndex)
	{
		int charIndex = (int)characterIndex;
		int iArmorIndex = (int)armorIndex;
		for(int i = 0; i < DataCache.m_stringArmor[charIndex, iArmorIndex].Count; i++)
		{
            short iOutfitname = DataCache.GetPrefabIndexFromStr(DataCache.m_stringArmor[charIndex, iArmorIndex][i]);
            UpgradableOutfitData data = DataTables.GetUpgradableOutfitData(iOutfitname, 1, 1);
            if (data != null)
            {
                m_outfitUpgradableLevel[charIndex, iArmorIndex].Add(iOutfitname, data.m_id);
            }
		}
	}
	
	// 载入
	public void LoadOutfitUpgradableLevelFromString(int characterIndex, int armorIndex, string content)
	{
		int iCharacterIndex = (int)characterIndex;
		int iArmorIndex = (int)armorIndex;
		
		string[] results = content.Split('|');
		for(int i = 0; i < results.Length; i++)
		{
			string[] paras = results[i].Split(',');
			if(paras.Length == 2)
			{
                short iOutfitName = short.Parse(paras[0]);
                if (m_outfitUpgradableLevel[iCharacterIndex, iArmorIndex].ContainsKey(iOutfitName))
                {
                    m_outfitUpgradableLevel[iCharacterIndex, iArmorIndex][iOutfitName] = int.Parse(paras[1]);
                }
                else
                {
                    m_outfitUpgradableLevel[iCharacterIndex, iArmorIndex].Add(iOutfitName, int.Parse(paras[1]));
                }
			}
		}
	}

	// 服饰额外属性
	public void LoadOutfitExtraAttributeFromString(int characterIndex, int armorIndex, string content)
	{
		string[] results = content.Split('|');
		for(int i = 0; i < results.Length; i++)
		{
			string[] paras = results[i].Split(',');
			if(paras.Length > 2)
			{
				short iOutfitName = short.Parse(paras[0]);
                List<ExtraAttribute> extraAttributeList = new List<ExtraAttribute>();
                for (int ii = 1; ii < paras.Length; ii += 2)
                {
                    ExtraAttribute extra = new ExtraAttribute();
                    extra.type = (Attribute.AttributeEnum)int.Parse(paras[ii]);
                    extra.value = float.Parse(paras[ii + 1]) / 100f;
                    extraAttributeList.Add(extra);
                }
                if (m_outfitExtraAttribute[characterIndex, armorIndex].ContainsKey(iOutfitName))
                {
                    m_outfitExtraAttribute[characterIndex, armorIndex][iOutfitName] = extraAttributeList;
                }
                else
                {
                    m_outfitExtraAttribute[characterIndex, armorIndex].Add(iOutfitName, extraAttributeList);
                }
			}
		}
	}

    /// <summary>
    /// Finds the category from the name. It returns the stored list itself, or a new empty one.
    /// </summary>
    public List<ExtraAttribute> GetOutfitExtraAttribute(int characterIndex, string name)
    {
        int type = (int)Global.GetArmorCategoryByName(name);
        short iName = DataCache.GetPrefabIndexFromStr(name);

        List<ExtraAttribute> result = new List<ExtraAttribute>();
        if (m_outfitExtraAttribute[characterIndex, type].ContainsKey(iName))
        {
            result = m_outfitExtraAttribute[characterIndex, type][iName];
        }
        return result;
    }

	// 升级材料
	public bool AddUpgradeMaterial(int id, int num)
	{
		if(m_upgradeMaterial.ContainsKey(id))
		{
			m_upgradeMaterial[id] += num;
		}
		else
		{
			m_upgradeMaterial.Add(id, num);
		}
		
		// 数据存储
		SaveUpgradeMaterial();
		
		return true;
	}
	
	/// <summary>
	/// A request for 0 succeeds without any change. Otherwise the id must hold at least num. For
	/// example, 5 held and 3 asked leaves 2; 2 held and 3 asked returns false.
	/// </summary>
	public bool SubUpgradeMaterial(int id, int num)
	{
		if(num == 0 || (m_upgradeMaterial.ContainsKey(id) && m_upgradeMaterial[id] >= num))
		{
			if(m_upgradeMaterial.ContainsKey(id))
			{
				m_upgradeMaterial[id] -= num;
				
				// 数据存储
				SaveUpgradeMaterial();
			}
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Same test as SubUpgradeMaterial, with no change made.
	/// </summary>
	public bool CheckEnoughUpgradeMaterial(int id, int num)
	{
		if(num == 0 || (m_upgradeMaterial.ContainsKey(id) && m_upgradeMaterial[id] >= num))
		{
			return true;
		}
		
		return false;
	}
	
	public int GetUpgradeMaterial(int id)
	{
		if(m_upgradeMaterial.ContainsKey(id))
		{
			return m_upgradeMaterial[id];
		}
		
		return 0;
	}

	/// <summary>
	/// Encoded "id,count" pairs in dictionary enumeration order.
	/// </summary>
	private void SaveUpgradeMaterial()
	{
		string tag = Prefix + "_upgradematerial";
		
		string data = string.Empty;
		foreach(int key in m_upgradeMaterial.Keys)
		{
			if(data != string.Empty)
				data += "|";
			
			data += key + "," + m_upgradeMaterial[key];
		}
		
		PlayerPrefsSetString(Encode(tag), Encode(data));
	}

	private void LoadUpgradeMaterial()
	{
		string tag = Prefix + "_upgradematerial";
		
		string data = Decode(PlayerPrefs.GetString(Encode(tag), Encode(string.Empty)));
		
		LoadUpgradeMaterialFromString(data);
	}
	
	/// <summary>
	/// Clears first, then adds each "id,count" pair. A repeated id makes Add throw, and non-numeric
	/// text makes int.Parse throw.
	/// </summary>
	public void LoadUpgradeMaterialFromString(string content)
	{
        string[] results = content.Split('|');
        m_upgradeMaterial.Clear();
        if (results[0] != string.Empty)
        {
            for (int i = 0; i < results.Length; i++)
            {
                string[] paras = results[i].Split(',');
                if (paras.Length == 2)
                {
                    m_upgradeMaterial.Add(int.Parse(paras[0]), int.Parse(paras[1]));
                }
            }
        }
	}
	
	private void ReportArmorSetAchievement(AchievementManager.Achievement achievement, string setname)
	{
		// Does nothing once the achievement is held. Otherwise each character is checked in turn,
		// and the first one that owns a complete set reports it.
		if(!AchievementManager.IsHaveAchievement(achievement))
		{
			for(int i = 0; i < (int)Global.ChaterIndexMax; i++)
			{
				int setCount = 0;
				int blueprintSetCount = 0;
				for(int j = 0; j < (int)Armor.Category.NumCategories; j++)
				{					
					foreach(short name in m_outfitStatus[i, j].Keys)
					{
						string prefabName = DataCache.GetPrefabStrFromIndex(name);
						// Owned, Equipped and Prepared have the values 2 to 4, so >= Owned means
						// held in any of those states.
						bool owned = m_outfitStatus[i, j][name] >= EquipmentStatus.Owned;
						
						if(owned && (prefabName.EndsWith(setname + "_" + Armor.categoryStr[(int)Armor.Category.Hat])
							|| prefabName.EndsWith(setname + "_" + Armor.categoryStr[(int)Armor.Category.Upper])
							|| prefabName.EndsWith(setname + "_" + Armor.categoryStr[(int)Armor.Category.Pants])))
						{
							setCount ++;
						}
						
						// 蓝图
						if(owned && (prefabName.EndsWith(setname + "_" + Armor.categoryStr[(int)Armor.Category.Hat] + "_2")
							|| prefabName.EndsWith(setname + "_" + Armor.categoryStr[(int)Armor.Category.Upper] + "_2")
							|| prefabName.EndsWith(setname + "_" + Armor.categoryStr[(int)Armor.Category.Pants] + "_2")))
						{
							blueprintSetCount ++;
						}
					}
				}
				
				// A set counts only when one of the two forms has all three pieces; mixing forms
				// does not count. For example, hat and upper plus a "_2" pants gives 2 and 1, so
				// nothing is reported.
				if(setCount == 3 || blueprintSetCount == 3)
				{
					AchievementManager.ReportAchievement(achievement);
					break;
				}
			}
		}
	}

	// 饰品武器状态
	public void SetTrinketStatus(Global.CharIndex chartype, string name, EquipmentStatus es)
	{
		// Every equipped trinket becomes Owned first, which keeps at most one trinket equipped.
		// The indexer throws for a trinket in DataCache that the map does not hold.
		for(int i = 0; i < DataCache.m_stringTrinket.Count; i++)
		{
            short iName = DataCache.GetPrefabIndexFromStr(DataCache.m_stringTrinket[i]);
            if (m_trinketStatus[iName] == EquipmentStatus.Equipped)
            {
                m_trinketStatus[iName] = EquipmentStatus.Owned;
            }
 		}

        short iNa = DataCache.GetPrefabIndexFromStr(name);   
        if (m_trinketStatus.ContainsKey(iNa))
        {
            m_trinketStatus[iNa] = es;
        }

        SaveTrinketStatus();
	}
	
	/// <summary>
	/// Unencoded "trinket\tstatus" pairs in the order of DataCache.m_stringTrinket.
	/// </summary>
	public void SaveTrinketStatus()
	{
		string tag = Prefix + "_trinket";
		
		string data = string.Empty;
		for(int i = 0; i < DataCache.m_stringTrinket.Count; i++)
		{
            short iName = DataCache.GetPrefabIndexFromStr(DataCache.m_stringTrinket[i]);
            if (m_trinketStatus.ContainsKey(iName))
            {
                if (data != string.Empty)
                    data += "|";

                data += iName + "\t" + (int)m_trinketStatus[iName];
            }
		}
		
		PlayerPrefsSetString(tag, data);
	}
	
	/// <summary>
	/// Every trinket DataCache lists starts Locked; saved states for known trinkets overwrite it,
	/// and the result is written back. The map must be empty first.
	/// </summary>
	public bool LoadTrinketStatus()
	{
		string tag = Prefix + "_trinket";
		
		string data = PlayerPrefs.GetString(tag);
		
		string[] results = data.Split('|');
		
		if(results[0] == string.Empty)
		{
			// 将结果存储Locked状态
			for(int i = 0; i < DataCache.m_stringTrinket.Count; i++)
			{
                short iName = DataCache.GetPrefabIndexFromStr(DataCache.m_stringTrinket[i]);
                m_trinketStatus.Add(iName, EquipmentStatus.Locked);
			}
			SaveTrinketStatus();
		}
		else
		{
			// 读取完成状态
			for(int i = 0; i < DataCache.m_stringTrinket.Count; i++)
			{
                short iName = DataCache.GetPrefabIndexFromStr(DataCache.m_stringTrinket[i]);
                m_trinketStatus.Add(iName, EquipmentStatus.Locked);
			}

			for(int i = 0; i < results.Length; i++)
			{
				string[] paras = results[i].Split('\t');
				if(paras.Length == 2)
				{
					short iName = short.Parse(paras[0]);
                    if (m_trinketStatus.ContainsKey(iName))
                    {
                        m_trinketStatus[iName] = (EquipmentStatus)int.Parse(paras[1]);
                    }
				}
			}
			SaveTrinketStatus();
		}
		
		return true;
	}

    // 装备的技能
    public List<short> GetEquippedSkill()
    {
        return m_skillEquipped;
    }

	public int GetEquippedSkillCount()
	{
		return m_skillEquipped.Count;
	}
	
	public bool IsEquippedSkill(string name)
	{
		short iName = DataCache.GetPrefabIndexFromStr(name);
        return m_skillEquipped.Contains(iName);
    }

	/// <summary>
	/// Compares names, returns the position in the equipped list, or -1.
	/// </summary>
	public int GetEquippedSkillIndex(string skill)
	{
		for(int i = 0; i < m_skillEquipped.Count; i++)
		{
            string _skill = DataCache.GetPrefabStrFromIndex(m_skillEquipped[i]);
			if(_skill == skill)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Replaces the skill at a position without a duplicate check. Positions out of range are
	/// ignored.
	/// </summary>
	public void SetEquippedSkill(int i, string skill)
	{
		if(i < 0 || i >= m_skillEquipped.Count)
			return;
        short iSkill = DataCache.GetPrefabIndexFromStr(skill);
        m_skillEquipped[i] = iSkill;
		SaveEquippedSkill();
	}
    
    /// <summary>
    /// Refuses a new skill when the list is full. A skill already equipped is not added again, yet
    /// the call still saves and returns true.
    /// </summary>
    public bool AddEquippedSkill(string skill)
    {
        int maxEquippedSkillCount = Global.MAX_EQUIPPED_SKILL;
        
        if(!DataCache.CurrentPlayerInfo.IsSkillSlotUnlock())
            maxEquippedSkillCount--;
		
		if(m_skillEquipped.Count >= maxEquippedSkillCount)
			return false;
		
		// 用技能类型直接映射
		{
            short iSkill = DataCache.GetPrefabIndexFromStr(skill);
            if (!m_skillEquipped.Contains(iSkill))
            {
                m_skillEquipped.Add(iSkill);
            }
		}
		SaveEquippedSkill();
        return true;
    }

	/// <summary>
	/// Returns the list itself, or null for an index at or past Global.ChaterIndexMax. A negative
	/// index throws.
	/// </summary>
	public List<short> GetNewSkill(Global.CharIndex chartype)
	{
        if ((int)chartype < (int)Global.ChaterIndexMax)
        {
            return m_skillNew[(int)chartype];
        }
        return null;
	}

    public List<string> GetNewWeapon(Global.CharIndex chartype)
    {
        if ((int)chartype < (int)Global.ChaterIndexMax)
        {
            return m_weaponNew[(int)chartype];
        }
        return null;
    }

    public List<string> GetNewOutfit(Global.CharIndex chartype)
    {
        if ((int)chartype < (int)Global.ChaterIndexMax)
        {
            return m_outfitNew[(int)chartype];
        }
        return null;
    }
    
	public List<short> GetNewFacilities(Global.CharIndex chartype)
	{
        if((int)chartype < (int)Global.ChaterIndexMax)
        {
		    return m_facilitiesNew[(int)chartype];
	    }
        return null;
	}
    
	/// <summary>
	/// Adds the type once, ignoring repeats, and saves.
	/// </summary>
	public void AddNewSkill(Global.CharIndex chartype, short type)
	{
        if ((int)chartype >= (int)Global.ChaterIndexMax)
        {
            return;
        }
		
		if(!m_skillNew[(int)chartype].Contains(type))
		{
			m_skillNew[(int)chartype].Add(type);
		}
				
		SaveNewSkill(chartype);
	}

    public void AddNewWeapon(Global.CharIndex chartype, string equipName)
    {
        if ((int)chartype >= (int)Global.ChaterIndexMax)
        {
            return;
        }

        if (!m_weaponNew[(int)chartype].Contains(equipName))
        {
            m_weaponNew[(int)chartype].Add(equipName); 
        }
        SaveNewEquip(chartype);
    }

    public void AddNewOutfit(Global.CharIndex chartype, string equipName)
    {
        if ((int)chartype >= (int)Global.ChaterIndexMax)
        {
            return;
        }

        if (!m_outfitNew[(int)chartype].Contains(equipName))
        {
            m_outfitNew[(int)chartype].Add(equipName); 
        }
        SaveNewEquip(chartype);
    }

	public void AddNewFacilities(Global.CharIndex chartype, short type)
	{
        if ((int)chartype >= (int)Global.ChaterIndexMax)
        {
            return;
        }

		if(!m_facilitiesNew[(int)chartype].Contains(type))
		{
			m_facilitiesNew[(int)chartype].Add(type);
		}
		
		SaveNewFacilities(chartype);
	}
	
	/// <summary>
	/// Empties the character's list and saves the empty result.
	/// </summary>
	public void ClearNewSkill(Global.CharIndex chartype)
	{
        if ((int)chartype >= (int)Global.ChaterIndexMax)
        {
            return;
        }
		
        m_skillNew[(int)chartype].Clear();       
        SaveNewSkill(chartype);
	}

    public void ClearNewEquip(Global.CharIndex chartype)
    {
        if ((int)chartype >= (int)Global.ChaterIndexMax)
        {
            return;
        }

        m_weaponNew[(int)chartype].Clear();

        m_outfitNew[(int)chartype].Clear();

        SaveNewEquip(chartype);
    }

	public void ClearNewFacilities(Global.CharIndex chartype)
	{
        if ((int)chartype >= (int)Global.ChaterIndexMax)
        {
            return;
        }

		m_facilitiesNew[(int)chartype].Clear();
		
		SaveNewFacilities(chartype);
	}
	
    /// <summary>
    /// Only the upper bound is checked; a negative index makes RemoveAt throw.
    /// </summary>
    public void DelEquippedSkill(int index)
	{
		if(index >= m_skillEquipped.Count)
			return;
		
        m_skillEquipped.RemoveAt(index);
		SaveEquippedSkill();
	}

    /// <summary>
    /// Saves even when the skill was not equipped.
    /// </summary>
    public void DelEquippedSkill(string skill)
    {
        short iSkill = DataCache.GetPrefabIndexFromStr(skill);  
        if (m_skillEquipped.Contains(iSkill))
        {
            m_skillEquipped.Remove(iSkill);
        }

        SaveEquippedSkill();
    }
	
	/// <summary>
	/// Unencoded prefab indices joined by '|'.
	/// </summary>
	public void SaveEquippedSkill()
	{
		string tag = Prefix + "_equippedskill";
		
		string data = string.Empty;
        for (int i = 0; i < m_skillEquipped.Count; i++)
        {
            if (data != string.Empty)
                data += "|";

			data += m_skillEquipped[i];
        }
		PlayerPrefsSetString(tag, data);
	}
	
	public void LoadEquippedSkill()
	{
		string tag = Prefix + "_equippedskill";
		
		string data = PlayerPrefs.GetString(tag);
        
		LoadEquippedSkillFromString(data);
	}
	
	/// <summary>
	/// Keeps at most Global.MAX_EQUIPPED_SKILL entries, and skips parts that are not numbers as
	/// well as repeats.
	/// </summary>
	public void LoadEquippedSkillFromString(string s)
	{
		string[] results = s.Split('|');
		
		m_skillEquipped.Clear();
		
		for(int i = 0; i < results.Length; i++)
		{
			if(m_skillEquipped.Count >= Global.MAX_EQUIPPED_SKILL)
				break;
            short iSkill = 0;
            if (short.TryParse(results[i], out iSkill))
            {
                if(!m_skillEquipped.Contains(iSkill))
			        m_skillEquipped.Add(iSkill);
            }
		}
	}
	
	/// <summary>
	/// Unencoded type list joined by '|'. This key is one NeedLocalSave accepts.
	/// </summary>
	public void SaveNewSkill(Global.CharIndex chartype)
	{
		string tag = Prefix + "_newSkill_" + Global.CharString[(int)chartype];
		
		string data = string.Empty;
        for (int i = 0; i < m_skillNew[(int)chartype].Count; i++)
        {
            if (data != string.Empty)
                data += "|";

			data += m_skillNew[(int)chartype][i];
        }
		
		PlayerPrefsSetString(tag, data);
	}

    /// <summary>
    /// Writes both the new-weapon and the new-outfit list of the character, under two keys.
    /// </summary>
    public void SaveNewEquip(Global.CharIndex chartype)
    {
        string tag = Prefix + "_newWeapon_" + Global.CharString[(int)chartype];

        string data = string.Empty;
        for (int i = 0; i < m_weaponNew[(int)chartype].Count; i++)
        {
            if (data != string.Empty)
                data += "|";

            data += m_weaponNew[(int)chartype][i];
        }

        PlayerPrefsSetString(tag, data);
        
        tag = Prefix + "_newOutfit_" + Global.CharString[(int)chartype];
        data = string.Empty;
        for (int i = 0; i < m_outfitNew[(int)chartype].Count; i++)
        {
            if (data != string.Empty)
                data += "|";

            data += m_outfitNew[(int)chartype][i];
        }

        PlayerPrefsSetString(tag, data);
    }

    /// <summary>
    /// Empty parts are skipped, so a missing key gives empty lists.
    /// </summary>
    public void LoadNewEquip()
    {
		for(int i = 0; i < (int)Global.ChaterIndexMax; i++)
		{
			string tag = Prefix + "_newWeapon_" + Global.CharString[i];
			
			string data = PlayerPrefs.GetString(tag);
	        
	        string[] results = data.Split('|');
	        m_weaponNew[i].Clear();
	        for(int j = 0; j < results.Length; j++)
			{
	            if(results[j] != string.Empty)
				{
	                m_weaponNew[i].Add(results[j]);
	            }
			}
		}
        
        for(int i = 0; i < (int)Global.ChaterIndexMax; i++)
        {
            string tag = Prefix + "_newOutfit_" + Global.CharString[i];

            string data = PlayerPrefs.GetString(tag);

            string[] results = data.Split('|');
            m_outfitNew[i].Clear();
            for (int j = 0; j < results.Length; j++)
            {
                if (results[j] != string.Empty)
                {
                    m_outfitNew[i].Add(results[j]);
                }
            }
        }
    }

	/// <summary>
	/// Empty parts are skipped. A non-numeric part makes short.Parse throw.
	/// </summary>
	public void LoadNewSkill()
	{
		for(int i = 0; i < (int)Global.ChaterIndexMax; i++)
		{
			string tag = Prefix + "_newSkill_" + Global.CharString[i];
			
			string data = PlayerPrefs.GetString(tag);
			
			string[] results = data.Split('|');
			m_skillNew[i].Clear();
			for(int j = 0; j < results.Length; j++)
			{
				if(results[j] != string.Empty)
				{
					m_skillNew[i].Add(short.Parse(results[j]));
				}
			}
		}
	}
	
	public void SaveNewFacilities(Global.CharIndex chartype)
	{
		string tag = Prefix + "_newFacilities_" + Global.CharString[(int)chartype];
		
		string data = string.Empty;
        for (int i = 0; i < m_facilitiesNew[(int)chartype].Count; i++)
        {
            if (data != string.Empty)
                data += "|";

			data += m_facilitiesNew[(int)chartype][i];
        }
		
		PlayerPrefsSetString(tag, data);
	}
	
	/// <summary>
	/// Same parsing as LoadNewSkill, for facility types.
	/// </summary>
	public void LoadNewFacilities()
	{
		for(int i = 0; i < (int)Global.ChaterIndexMax; i++)
		{
			string tag = Prefix + "_newFacilities_" + Global.CharString[i];
			
			string data = PlayerPrefs.GetString(tag);
			
			string[] results = data.Split('|');
			m_facilitiesNew[i].Clear();
			for(int j = 0; j < results.Length; j++)
			{
				if(results[j] != string.Empty)
				{
					m_facilitiesNew[i].Add(short.Parse(results[j]));
				}
			}
		}
	}
    
    /// <summary>
    /// Flattens all equipment states into the two parallel lists: weapons by character, then
    /// outfits by character and category, then trinkets. Each status is cast to a byte, and the
    /// equipment kind records where the entry came from.
    /// </summary>
    public void TransformToServerEquipData()
    {
        m_ServerEquipDataIndexKey.Clear();
        m_ServerEquipDataValue.Clear();
        for (int i = 0; i < 4; i++)
        {
            foreach (short eName in m_weaponStatus[i].Keys)
            {
                ServerEquipData tmp = new ServerEquipData();
                tmp.m_status = (byte)(m_weaponStatus[i][eName]);
                tmp.m_equipType = (byte)Actor.EquipEnum.Weapon;
                m_ServerEquipDataIndexKey.Add(eName);
                m_ServerEquipDataValue.Add(tmp);
            }
        }
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                Actor.EquipEnum tmpEE = Actor.EquipEnum.Hat;
                // Maps the armor category to the matching Actor.EquipEnum so
                // TransformToClientEquipData can route the entry back.
                switch ((Armor.Category)j)
                {
                    case Armor.Category.Hat:
                        tmpEE = Actor.EquipEnum.Hat;
                        break;
                    case Armor.Category.Upper:
                        tmpEE = Actor.EquipEnum.Upper;
                        break;
                    case Armor.Category.Pants:
                        tmpEE = Actor.EquipEnum.Pants;
                        break;
                }
                foreach (short eName in m_outfitStatus[i, j].Keys)
                {
                    ServerEquipData tmp = new ServerEquipData();
                    tmp.m_status = (byte)(m_outfitStatus[i, j][eName]);
                    tmp.m_equipType = (byte)tmpEE;
                    m_ServerEquipDataIndexKey.Add(eName);
                    m_ServerEquipDataValue.Add(tmp);
                }
            }
        }

        // Trinket entries set no equipment kind; TransformToClientEquipData finds them by name
        // instead.
        foreach (short eName in m_trinketStatus.Keys)
        {
            ServerEquipData tmp = new ServerEquipData();
            tmp.m_status = (byte)(m_trinketStatus[eName]);
            m_ServerEquipDataIndexKey.Add(eName);
            m_ServerEquipDataValue.Add(tmp);
        }
    }

    /// <summary>
    /// Empties only the component, weapon status, outfit status and trinket maps. Upgrade levels,
    /// extra attributes and blueprints keep their contents.
    /// </summary>
    public void cleanAllDictionary()
    {
        for (int i = 0; i < 4; i++)
        {
            m_weaponComponent[i].Clear();
            m_weaponStatus[i].Clear();
            for (int j = 0; j < 3; j++)
            {
                m_armorComponent[i, j].Clear();
                m_outfitStatus[i, j].Clear();
            }
        }
        m_trinketStatus.Clear();
    }

    /// <summary>
    /// Rebuilds the status maps from the parallel lists, after emptying them and the component
    /// maps. The component maps are not refilled here. A repeated key for one character and kind
    /// makes Add throw.
    /// </summary>
    public void TransformToClientEquipData()
    {
        cleanAllDictionary();
        for (int i = 0; i < m_ServerEquipDataIndexKey.Count; i++)
        {
            short eName = m_ServerEquipDataIndexKey[i];
            ServerEquipData data = m_ServerEquipDataValue[i];

            string name = DataCache.GetPrefabStrFromIndex(eName);
            Global.CharIndex ci = Global.CharIndex.Warrior;
            // The character is the one whose Global.CharString equals the text before the first
            // '_'. With no match the entry goes to Warrior.
            string[] preWeapon = name.Split('_');
            for (int j = 0; j < 4; j++)
            {
                if (preWeapon[0] == Global.CharString[j])
                {
                    ci = (Global.CharIndex)j;
                }
            }
            // Trinkets are found by name before the equipment kind is read.
            if (DataCache.m_stringTrinket.Contains(name))
            {
                m_trinketStatus.Add(eName, (EquipmentStatus)data.m_status);
                continue;
            }
            switch ((Actor.EquipEnum)data.m_equipType)
            {
                case Actor.EquipEnum.Weapon:
                    m_weaponStatus[(int)ci].Add(eName, (EquipmentStatus)data.m_status);
                    break;
                case Actor.EquipEnum.Hat:
                    m_outfitStatus[(int)ci, (int)Armor.Category.Hat].Add(eName, (EquipmentStatus)data.m_status);
                    break;
                case Actor.EquipEnum.Upper:
                    m_outfitStatus[(int)ci, (int)Armor.Category.Upper].Add(eName, (EquipmentStatus)data.m_status);
                    break;
                case Actor.EquipEnum.Pants:
                    m_outfitStatus[(int)ci, (int)Armor.Category.Pants].Add(eName, (EquipmentStatus)data.m_status);
                    break;
            }
        }
    }    
#region 反序列化回调方法
    /// <summary>
    /// Deserialization does not run the constructor or the field initializers, so this gives the
    /// list an instance before the saved data is read in.
    /// </summary>
    [OnDeserializing]
    internal void OnDeserializingCallBack(StreamingContext streamingContext)
    {
        m_ServerEquipDataValue = new List<ServerEquipData>();
    }
#endregion

    /// <summary>
    /// Same as reading Gold: the amount with the offset removed.
    /// </summary>
    public int GetRealGold()
    {
        return Gold;
    }
    
    public int GetRealSilicon()
    {
        return Silicon;
    }
    
    /// <summary>
    /// When Global.IsNeedCheatCodeForDate is false, the value stays plain. Otherwise a random draw
    /// from 0 to 9 picks the direction: below 5 adds Global.UnCheatCode and tags CHEAT_CODE_LEFT,
    /// else subtracts it and tags CHEAT_CODE_RIGHT. It must run exactly once after each plain
    /// write; a second call adds another offset that UnCheatValue will not remove.
    /// </summary>
    public void CheatValue(ref int num, ref int cheafCode)
    {
		if (!Global.IsNeedCheatCodeForDate)
			return;
		
		int iRand = UnityEngine.Random.Range(0,10);
		
		if ( iRand < 5 ) //加密 +  验证码 11
		{
			num = num + Global.UnCheatCode; //A
			cheafCode = CHEAT_CODE_LEFT;
		}
		else //加密 - 验证码 22
		{
			num = num - Global.UnCheatCode; //A
			cheafCode = CHEAT_CODE_RIGHT;
		}
	}
	
    /// <summary>
    /// Reverses CheatValue according to the tag. With an offset K, 100+K tagged 11 and 100-K tagged
    /// 22 both read 100. Any other tag, such as a 0 that was never set, returns the number
    /// unchanged.
    /// </summary>
    public int UnCheatValue(int num, int cheafCode)
    {
		if (!Global.IsNeedCheatCodeForDate)
			return num;
		
		if (cheafCode == CHEAT_CODE_LEFT)
		{
			num = num - Global.UnCheatCode;
		}
		else if (cheafCode == CHEAT_CODE_RIGHT)
		{
			num = num + Global.UnCheatCode;
		}
		return num;
	}
	
    /// <summary>
    /// Wrappers that return the encoded text without writing it anywhere.
    /// </summary>
    public string SaveData(int num)
    {
        return Encode(num.ToString());
    }
    
    public string SaveEncodeData(string str)
    {
        return Encode(str);
    }

    /// <summary>
    /// Returns the text unchanged while m_finishedLoadFlag is 0, and decodes it otherwise.
    /// </summary>
    public string LoadEncodeData(string str)
    {
        if(m_finishedLoadFlag == 0)
        {
            return str;
        }
        return Decode(str);
    }
	
	/// <summary>
	/// Changes only blueprints already known to this character. Buying one (true) also sets shop
	/// guide flag 10, reports guide step 10 to the server with the current uuid, and starts a
	/// half-price period of 7200.
	/// </summary>
	public void SetBlueprintStatus(Global.CharIndex chartype, string blueprintName, bool bStatus)
	{
		int iCharType = (int)chartype;
		string key = Global.CharString[iCharType] + "_" + blueprintName;
		
		if(m_blueprint[iCharType].ContainsKey(key))
		{
			m_blueprint[iCharType][key] = bStatus;
			
			SaveBlueprint(chartype);
			
			if(bStatus)
			{
				// 购买蓝图，设置提示信息并送服务器
				SetShopGuideStatus(10, true);
				NetworkRequestUtils.Active.Request(
					NetworkRequestUtils.Url_Tutorial, null, new string[]{
						DataCache.CurrentUuid, "1", 
						10.ToString()});
				
				BeginHalfPrice(chartype, key, 7200f);
			}
		}
	}
	
	/// <summary>
	/// Unknown blueprints report false (not bought).
	/// </summary>
	public bool GetBlueprintStatus(Global.CharIndex chartype, string blueprintName)
	{
		int iCharType = (int)chartype;
		string key = Global.CharString[iCharType] + "_" + blueprintName;
		
		if(m_blueprint[iCharType].ContainsKey(key))
		{
			return m_blueprint[iCharType][key];
		}
		
		return false;
	}
	
	/// <summary>
	/// Weapon names are first reduced by TransToRealName, so variants of a weapon map to the same
	/// blueprint key.
	/// </summary>
	public bool IsBlueprint(Global.CharIndex chartype, Actor.EquipEnum equipType, string equipName)
	{
		int iCharType = (int)chartype;
		string key = TransToRealName(chartype, equipType, equipName);
		
		if(m_blueprint[iCharType].ContainsKey(key))
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Unknown names report true; known blueprints report their stored flag.
	/// </summary>
	public bool GetBlueprintLock(Global.CharIndex chartype, Actor.EquipEnum equipType, string blueprintResName)
	{
		int iCharType = (int)chartype;
		string key = TransToRealName(chartype, equipType, blueprintResName);
		
		if(m_blueprint[iCharType].ContainsKey(key))
		{
			return m_blueprint[iCharType][key];
		}
		
		return true;
	}
	
	/// <summary>
	/// Encoded "key\tTrue" or "key\tFalse" entries, in the order of Global.BlueprintString.
	/// </summary>
	public void SaveBlueprint(Global.CharIndex chartype)
	{
		int iCharType = (int)chartype;
		string tag = Prefix + "_blueprint_" + Global.CharString[iCharType];
		string content = string.Empty;
		
		for(int i = 0; i < Global.BlueprintString.Length; i++)
		{
			string key = Global.BlueprintString[i];
			
			if(m_blueprint[iCharType].ContainsKey(key))
			{
				if(content != string.Empty)
					content += "|";
				
				content += key + "\t" + m_blueprint[iCharType][key];
			}
		}
		
		PlayerPrefsSetString(Encode(tag), Encode(content));
	}
	
	/// <summary>
	/// Each character gets every Global.BlueprintString entry whose text contains its character
	/// string, all false, then saved flags overwrite known keys and the result is written back. Add
	/// throws if the map is not empty.
	/// </summary>
	public bool LoadBlueprint()
	{
		for(int characterIndex = 0 ; characterIndex < 4 ; characterIndex++)
		{
			string tag = Prefix + "_blueprint_" + Global.CharString[characterIndex];
			
			string data = string.Empty;
			data = Decode(PlayerPrefs.GetString(Encode(tag), Encode(string.Empty)));
			
			string[] results = data.Split('|');
			
			if (results[0] == string.Empty)
			{
				for (int i = 0; i < Global.BlueprintString.Length; i++)
				{
					string key = Global.BlueprintString[i];
					
					if(key.Contains(Global.CharString[characterIndex]))
					{
						m_blueprint[characterIndex].Add(key, false);
					}
				}
				SaveBlueprint((Global.CharIndex)characterIndex);
			}
			else
			{														
				for (int i = 0; i < Global.BlueprintString.Length; i++)
				{
					string key = Global.BlueprintString[i];
					
					if(key.Contains(Global.CharString[characterIndex]))
					{
						m_blueprint[characterIndex].Add(key, false);
					}
				}
				
				for(int i = 0; i < results.Length; i++)
				{
					string[] paras = results[i].Split('\t');
					if(paras.Length == 2)
					{
						if(m_blueprint[characterIndex].ContainsKey(paras[0]))
						{
							// bool.Parse accepts the "True" and "False" text that SaveBlueprint
							// writes, and throws on anything else.
							bool status = bool.Parse(paras[1]);
							m_blueprint[characterIndex][paras[0]] = status;
						}
					}
				}
				SaveBlueprint((Global.CharIndex)characterIndex);
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Weapon names with exactly four '_' parts drop the third: "a_b_c_d" becomes "a_b_d". Other
	/// weapon names give string.Empty, and non-weapon names pass through unchanged.
	/// </summary>
	public string TransToRealName(Global.CharIndex chartype, Actor.EquipEnum equipType, string equipName)
	{
		int iCharType = (int)chartype;
		string result = string.Empty;
		
		if(equipType == Actor.EquipEnum.Weapon)
		{
			string[] paras = equipName.Split('_');
			if(paras.Length == 4)
			{
				result = paras[0] + "_" + paras[1] + "_" + paras[3];
			}
		}
		else
		{
			result = equipName;
		}
		
		return result;
	}
	
	/// <summary>
	/// True while a timer entry exists, even one set to 0 by EndHalfPrice that the next
	/// ReduceHalfPriceTime has not yet removed.
	/// </summary>
	public bool IsInHalfPriceTime(Global.CharIndex chartype, Actor.EquipEnum equipType, string equipName)
	{
		int iCharType = (int)chartype;
		string key = TransToRealName(chartype, equipType, equipName);
		
		if(m_halfPriceLastTime[iCharType].ContainsKey(key))
		{
			return true;
		}
		
		return false;
	}
	
	public float GetHalfPriceLastTime(Global.CharIndex chartype, Actor.EquipEnum equipType, string equipName)
	{
		int iCharType = (int)chartype;
		string key = TransToRealName(chartype, equipType, equipName);
		
		if(m_halfPriceLastTime[iCharType].ContainsKey(key))
		{
			return m_halfPriceLastTime[iCharType][key];
		}
		
		return 0f;
	}
	
	/// <summary>
	/// Subtracts deltaTime from every timer of the character. A timer that reaches 0 or less is
	/// removed and saved at once; the others are saved once 60 has gathered in
	/// m_LastSaveTimeHalfPrice. For example, 30 left with a delta of 45 removes the entry.
	/// </summary>
	public void ReduceHalfPriceTime(Global.CharIndex chartype, float deltaTime)
	{
		int iCharType = (int)chartype;
		// The keys are copied first because changing a Dictionary while enumerating it throws.
		List<string> keys = new List<string>(m_halfPriceLastTime[iCharType].Keys);
		for(int i = 0; i < keys.Count; i++)
		{
			string name = keys[i];
			float value = m_halfPriceLastTime[iCharType][name];
			
			value -= deltaTime;
			if(value <= 0)
			{
				m_halfPriceLastTime[iCharType].Remove(name);
				
				m_LastSaveTimeHalfPrice = 0f;
				
				SaveHalfPriceLastTime(chartype);
			}
			else
			{
				m_halfPriceLastTime[iCharType][name] = value;
			}
		}
		
		m_LastSaveTimeHalfPrice += deltaTime;
		if(m_LastSaveTimeHalfPrice >= 60f)
		{
			m_LastSaveTimeHalfPrice = 0f;
			
			SaveHalfPriceLastTime(chartype);
		}
	}
	
	/// <summary>
	/// Starts the timer, or restarts it with the full time if it already runs, and saves.
	/// </summary>
	public void BeginHalfPrice(Global.CharIndex chartype, string blueprintName, float lastTime)
	{
		int iCharType = (int)chartype;
		
		if(!m_halfPriceLastTime[iCharType].ContainsKey(blueprintName))
			m_halfPriceLastTime[iCharType].Add(blueprintName, lastTime);
		else
			m_halfPriceLastTime[iCharType][blueprintName] = lastTime;
		
		SaveHalfPriceLastTime(chartype);
	}
	
	/// <summary>
	/// Sets the timer to 0 instead of removing it. The next ReduceHalfPriceTime call with a
	/// positive delta removes it.
	/// </summary>
	public void EndHalfPrice(Global.CharIndex chartype, string blueprintName)
	{
		int iCharType = (int)chartype;
		
		if(m_halfPriceLastTime[iCharType].ContainsKey(blueprintName))
		{
			m_halfPriceLastTime[iCharType][blueprintName] = 0f;
		}
		
		SaveHalfPriceLastTime(chartype);
	}
	
	/// <summary>
	/// Encoded "key\tremaining" entries in dictionary enumeration order.
	/// </summary>
	public void SaveHalfPriceLastTime(Global.CharIndex chartype)
	{
		int iCharType = (int)chartype;
		string tag = Prefix + "_halfPriceTime_" + Global.CharString[iCharType];
		string content = string.Empty;
		
		foreach(string key in m_halfPriceLastTime[iCharType].Keys)
		{
			if(content != string.Empty)
				content += "|";
			
			content += key + "\t" + m_halfPriceLastTime[iCharType][key];
		}
		
		PlayerPrefsSetString(Encode(tag), Encode(content));
	}
	
	/// <summary>
	/// Clears each character's timers and adds the saved ones back, writing them again. A repeated
	/// key makes Add throw, and a malformed number makes float.Parse throw.
	/// </summary>
	public void LoadHalfPriceLastTime()
	{
		for(int i = 0; i < 4; i++)
		{
			string tag = Prefix + "_halfPriceTime_" + Global.CharString[i];
			
			string data = string.Empty;
			data = Decode(PlayerPrefs.GetString(Encode(tag), Encode(string.Empty)));
			
			string[] results = data.Split('|');
			
			m_halfPriceLastTime[i].Clear();
			for (int j = 0; j < results.Length; j++)
			{
				if (results[j] != string.Empty)
				{
					string[] paras = results[j].Split('\t');
					if(paras.Length == 2)
					{
						m_halfPriceLastTime[i].Add(paras[0], float.Parse(paras[1]));
					}
				}
			}
			
			SaveHalfPriceLastTime((Global.CharIndex)i);
		}
	}
	
	/// <summary>
	/// Marks one mission level done and saves the flags of every character. A level past
	/// Global.MAX_MISSION_LEVEL_NUM throws.
	/// </summary>
	public void SetMissionStatus(Global.CharIndex idx, int level)
	{
		m_missionStatus[(int)idx, level] = true;
		
		SaveMissionStatus();
	}
	
	public bool GetMissionStatus(Global.CharIndex idx, int level)
	{
		return m_missionStatus[(int)idx, level];
	}
	
	/// <summary>
	/// One encoded key per character, holding each flag's bool text joined by '|'.
	/// </summary>
	public void SaveMissionStatus()
	{
		for(int i = 0; i < 4; i++)
		{
			string data = string.Empty;
			for(int j = 0; j < Global.MAX_MISSION_LEVEL_NUM; j++)
			{
				data += (j == 0 ? string.Empty : "|") + m_missionStatus[i, j];
			}
			
			PlayerPrefsSetString(Encode(Prefix + "MissionStatus_" + Global.CharString[i]), Encode(data));
		}
	}
	
	/// <summary>
	/// Every flag starts false. An entry counts as done only when it parses as the integer 1.
	/// </summary>
	public void LoadMissionStatus()
	{
		for(int i = 0; i < 4; i++)
		{
			string data = Decode(PlayerPrefs.GetString(Encode(Prefix + "MissionStatus_" + Global.CharString[i]), Encode("0")));
			string[] ss = data.Split('|');
			for(int j = 0; j < Global.MAX_MISSION_LEVEL_NUM; j++)
			{
				m_missionStatus[i, j] = false;
				
				if(j < ss.Length)
				{
					int iValue = 0;
					if(int.TryParse(ss[j], out iValue))
					{
						m_missionStatus[i, j] = (iValue == 1 ? true : false);
					}
				}
			}
		}
	}
	
	//////////////////////
	// 身份验证，统一接口
	public static string Encode(string Text)
	{
		string str = Des.EncryptDES(Text, "_client_");
		return str;
	}

	public static string Decode(string encodeText)
	{
		string str = Des.DecryptDES(encodeText, "_client_");
		return str;
	}
		
	/// <summary>
	/// Writes only keys NeedLocalSave accepts, and flushes PlayerPrefs to storage on every accepted
	/// write.
	/// </summary>
	public static void PlayerPrefsSetString(string key, string value)//判断是否需要本地存储
	{
		if(!NeedLocalSave(key))
			return;

		PlayerPrefs.SetString(key,value);
		PlayerPrefs.Save();
	} 
	
	/// <summary>
	/// Same filter and flush as PlayerPrefsSetString, for integer values.
	/// </summary>
	public static void PlayerPrefsSetInt(string key, int value)
	{
		if(!NeedLocalSave(key))
			return;

		PlayerPrefs.SetInt(key,value);
		PlayerPrefs.Save();
	}
}
