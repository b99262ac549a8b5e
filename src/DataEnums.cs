/// <summary>
/// Column and id keys for game data tables covering items, skills, skill info, text, upgradable
/// outfits and weapons, upgrade materials, waves and weapon systems. Members without explicit
/// values number from 0 in declaration order, so inserting or reordering one shifts every later
/// value.
/// </summary>
public enum ItemDataEnum
{
	ID,
	TYPE,
	LEVEL,
	UNLOCK_WAVELEVEL,
	UPGRADE_MONEY,
	RECOVERY,
	DURATION,
	SHIELD_HP,
	RADIUS,
	ATTACK_POWER,
	SLOW_TIME,
	ATTACK_INTERVAL,
	SKILL_CD
}

public enum SkillDataEnum
{
	ID,
	TYPE,
	LEVEL,
	UNLOCK_LEVEL,
	UPGRADE_COST,
	DURATION,
	ENERGY_ORB_NUMBER,
	VALKYRIE_NUMBER,
	ATTACK_POWER,
	ATTACK_INTERVAL,
	RADIUS,
	SLOW_TIME,
	SHIELD_HP,
	SKILL_CD
}

public enum SkillInfoDataEnum
{
	ID,
	PREFAB,
	TYPE,
	UNLOCK_LEVEL,
	ORDER,
	ICON,
	NAME,
	DESCRIPTION
}

public enum TextDataEnum
{
	/// <summary>
	/// INVALID sits below ID = 0, outside the numbered range.
	/// </summary>
	INVALID = -1,
	ID = 0,
	/// <summary>
	/// Language members continue from ID, so ENGLISH is 1 and JAPANESE is 7.
	/// </summary>
	ENGLISH,
	CHINESE,
	KOREAN,
	TURKEY,
	ARABIC,
	CHINESETRA,
	JAPANESE,
	/// <summary>
	/// Text ids: these values are row positions in the text table (GetTextDataByID), not language
	/// columns.
	/// </summary>
	SAID_UP = 6,
	/// <summary>
	/// SAID_UP and SAID_MAX share the values 6 and 7 with CHINESETRA and JAPANESE, so turning
	/// either number back into a name may give either member.
	/// </summary>
	SAID_MAX = 7,
	SAID_CHARATTR_ATTACKPOWER = 41,
	LEVEL = 46,
	SAID_CHARATTR_DURATION = 47,
	SAID_CHARATTR_ENERGYORB = 48,
	SAID_CHARATTR_VALKRIE = 49,
	SAID_CHARATTR_DISTANCE = 50,
	SAID_CHARATTR_SHIELDHP = 51,
	SAID_CHARATTR_SKILLCD = 52,
	SAID_CHARATTR_ATTACKINER = 55,
	SAID_CHARATTR_RANGE = 56,
	S_select = 304,
	S_difficulty = 305,
	S_HOSTSELECT = 306,
	S_SEARCHING = 307,
	S_MATCHING = 308,
	S_CONNECTING = 309,
	S_HIGHSCORE = 310,
	S_bestwave = 311,
	S_EASY_EQUIP = 316,	// the five difficulty names are 316 to 320
	S_DEFTITLE = 321,
	STR_UI_MISS_2 = 347,
	S_MISSIONSELECT = 418,
	SUCCESS_UPGRADE = 1002
}

public enum UpgradableOutfitDataEnum
{
	ID,
	NEXT_DATA_ID,
	ORDER,
	EQUIP_INDEX,
	CATEGORY,
	RANK,
	LEVEL,
	MAX_LEVEL,
	BATTLE_INTENSITY,
	NAME,
	ICON,
	DESCRIPTION,
	SOFT_CURRENCY,
	HARD_CURRENCY,
	MATERIAL_ID,
	MATERIAL_COUNT,
	UNLOCK_LEVEL,
	HITPOINT,
	ATTRIBUTE_TYPE,
	ATTRIBUTE_NUMBER,
	QUALITY
}

public enum UpgradableWeaponDataEnum
{
	ID,
	NEXT_DATA_ID,
	ORDER,
	EQUIP_INDEX,
	RANK,
	LEVEL,
	MAX_LEVEL,
	BATTLE_INTENSITY,
	NAME,
	ICON,
	DESCRIPTION,
	ATTACK_POWER,
	ATTACK_INTEVAL,
	ATTACK_RADIUS,
	SOFT_CURRENCY,
	HARD_CURRENCY,
	MATERIAL_ID,
	MATERIAL_COUNT,
	UNLOCK_LEVEL,
	ATTRIBUTE_TYPE,
	ATTRIBUTE_NUMBER,
	QUALITY
}

public enum UpgradeMaterialEnum
{
	ID,
	TYPE,
	EQUIP_TYPE,
	NAME,
	DESCRIPTION,
	RANK,
	CREDIT_PRICE
}

public enum WaveDataEnum
{
	ID,
	LEVEL,
	COIN,
	ENERGY,
	WIPE_OUT_ENERGY,
	BATTLE_INTENSITY,
	/// <summary>
	/// Each drop has an id, a min and a max: DROP1 takes 6 to 8 and DROP2 takes 9 to 11.
	/// </summary>
	DROP1_ID,
	DROP1_MIN,
	DROP1_MAX,
	DROP2_ID,
	DROP2_MIN,
	DROP2_MAX,
	SPECIAL_DROP_ID,
	SPECIAL_DROP_RATE,
	BATTLE_POINT
}

public enum WeaponSystemDataEnum
{
	ID,
	CHARACTER_TYPE,
	WEAPON_TYPE,
	LEVEL,
	UNLOCK_WAVE_LEVEL,
	COST,
	ICON,
	ATK_POW,
	ATK_INTERVAL,
	/// <summary>
	/// DATA_NUM is 9, one past ATK_INTERVAL, which equals the number of members before it.
	/// </summary>
	DATA_NUM
}
