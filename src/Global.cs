using UnityEngine;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using LitJson;

/// <summary>
/// The game's shared constants, session state and rules: character and weapon types, tags, layer,
/// clip and scene names, the caps and prices (the server overwrites most prices after login),
/// server time, scene loading, daily bonus, energy, battle point, equipment and gacha rules, and
/// a few geometry and screen-fit helpers.
/// </summary>
public static class Global
{
	#region types
	
	/// <summary>
	/// The four playable characters come first and index every per-character array (size 4);
	/// CharNum follows them, and every type after CharNum is an enemy. Range tests in the code
	/// depend on this order: Giant_Spin to Limo_Giant have a torso model, types before Onion scale
	/// their melee clips, and types before Max count as owners of player weapons.
	/// </summary>
	public enum CharIndex
	{
		NONE = -1,
		Warrior = 0,
		Gunner = 1,
		Medic = 2,
		Explode = 3,
		CharNum,
		Domo_Poison,
		Alien_Cannon,
		Alien_Gun,
		LaserLauncher,
		BlackHoleLauncher,
		LaserLauncherBoss,
		RocketLauncherBoss,
		Buff_Attack,
		Buff_Defence,
		Buff_Heal,
		Buff_Seal,
		BadRobot,
		Plant_Paralysis,
		Giant_Slam,
		Onion,
		Giant_Spin,
		Limo_Giant,
		// Sword-wielding type of the attack-clip code; no playable or enemy prefab uses it.
		Swordsman,
		Max
	}
	
	/// <summary>
	/// Weapon slot: prefab names with "_A_" are Weapon_1, names with "_B_" are Weapon_2.
	/// </summary>
	public enum WeaponType
	{
		Weapon_1 = 0,
		Weapon_2 = 1
	}
	
	/// <summary>
	/// Coin is the soft currency (gold), Walnutrium the hard one (gems).
	/// </summary>
	public enum CurrencyType
	{
		Coin = 0,
		Walnutrium = 1
	}
	
	/// <summary>
	/// Large swords play the plain attack clips; any other kind appends its number to the clip name.
	/// </summary>
	public enum SwordType
	{
		Sword_Large = 0
	}
	
	#endregion
	
	#region characters
	
	public const CharIndex ChaterIndexMax = CharIndex.CharNum;
	// Enemy kinds of the old per-enemy kill-count save format.
	public const int EnemyNum = (int)CharIndex.Max - (int)CharIndex.CharNum - 1;
	
	// Name token of each playable character: first '_' token of its equipment names, key suffix of
	// its saves and server fields, and folder of its resources. "girl" and "explode" are the tokens
	// of the server's duel fields (equipped_girl, equipped_explode); "warrior" and "doctor" (its bone
	// names are "bone_doctor") are choices. No token may contain another.
	public static readonly string[] CharString = { "warrior", "girl", "doctor", "explode" };
	
	// Text ids of the character names (choice: rows after the highest id the code names).
	private static readonly int[] CharNameTextId = { 1047, 1048, 1049, 1050 };
	
	public const int EXPLODE_UNLOCK_LEVEL = 10;	// choice
	
	#endregion
	
	#region tags, layers, child and clip names
	
	// The tag names double as layer names (FlashEnemy and Plant ray against them).
	public const string CHARACTER_TAG = "Character";
	public const string ENEMY_TAG = "Enemy";
	public const string WALL_TAG = "Wall";
	public const string SPAWNER_TAG = "Spawner";
	public const string BACKGROUND_TAG = "Background";
	public const string FACILITIES_TAG = "Facilities";
	
	public const string Char_Layer = "Character";
	public const string Enemy_Layer = "Enemy";
	public const string Wall_Layer = "Wall";
	public const string Bg_Layer = "Bg";
	public const string Ui_Layer = "UI";
	// Layer number of the modal (foreground) EZ GUI controls.
	public static readonly int UIFG_Layer = LayerMask.NameToLayer("UIFG");
	
	public const string MESH_CHILD_NAME = "Mesh";
	public const string MESH_CHILD_TORSO_NAME = "MeshTorso";
	
	public const string Animation_Idle = "idle";
	public const string Animation_Walk = "walk";
	public const string Animation_Walk_Bump = "walk_bump";
	public const string Animation_Attack = "attack";
	public const string Animation_Attack_Prepare = "attack_prepare";
	public const string Animation_Attack_End = "attack_end";
	public const string Animation_Die = "die";
	public const string Animation_Stun = "stun";
	public const string Animation_Battle_Prepare = "battle_prepare";
	public const string Animation_Breath = "breath";
	public const string Animation_Release = "release";
	public const string Animation_Release2 = "release2";
	public const string Animation_Valkyrie = "valkyrie";
	public const string Animation_Static = "static";
	public const string Animation_Blink = "blink";
	
	#endregion
	
	#region scenes
	
	// Scene names are choices. The wave scene is one scene whose content comes from SelectedWave;
	// every name containing "Wave", "Scene2" or "Scene3" is taken for that kind of level, so no
	// other name may contain them.
	public const string LoadSceneName = "LoadingScene";
	public const string CharacterSceneName = "CharacterScene";
	public const string DailyBonusSceneName = "DailyBonusScene";
	public const string ShopSceneName = "ShopScene";
	public const string WaveName = "Wave";
	public const string LevelSelectSceneName = "LevelSelectScene";
	public const string ResultSceneName = "ResultScene";
	public const string DuelSceneName = "DuelScene";
	public const string EndingSceneName = "EndingScene";
	private const string Scene2Name = "Scene2";
	// One mission map scene per mission (row of MissionData).
	public static readonly string[] Scene3Array = 
	{
		"Scene3_1", "Scene3_2", "Scene3_3", "Scene3_4", "Scene3_5",
		"Scene3_6", "Scene3_7", "Scene3_8", "Scene3_9", "Scene3_10"
	};
	
	// Tab the shop opens on after the next scene load.
	public static UIShop.TapState ShopInitState = UIShop.TapState.WEAPON;
	public static int ShopInitDuelCredit = 0;
	
	#endregion
	
	#region caps and fixed prices
	
	public const int MAX_LEVEL = 50;			// base waves; the spawner prefabs wrap every 50
	public const int MAX_LEVEL_DOUBLE = 95;		// last wave (value named in UIShop.ExchangeAndWaveSelect)
	public const int MAX_MISSION_LEVEL_NUM = 10;	// missions of the mission map (0..9)
	public const int MAX_ENEMY_NUM = 30;		// enemy hp bars shown at once (choice)
	public const int MAX_ENERGY = 30;			// energy cap (value named in UIShop.TabsAndBankBuy)
	public const int RESTORE_INTEVAL = 300;		// seconds per regenerated energy point (choice)
	public const int DefaultGold = 1000;		// choice
	public const int MAX_WEAPON_LEVEL = 10;		// choice
	public const int MAX_EQUIPPED_SKILL = 4;	// the network init data carries four skills
	public const int UNLOCK_SKILL_SLOT_PRICE = 50;	// gems (choice)
	public const int MAX_BATTLE_INTENSITY = 5;	// the preview shows up to five intensity icons
	public const int EquipmentMaxRank = 5;		// choice
	public const int CARE_PARAM_NUM = 2;		// FAKE_GUN uses both: orb count and orb damage
	public const int ENERGY_ORB_MAX_NUM = 4;	// the gun places at most four orbs
	public const int SELECT_POINT_ARRAY_MAX_SIZE = 30;	// choice
	public const float DRAG_SELECT_POINT_DISTANCE = 0.5f;	// choice
	public const float BackGroundY = 0f;		// ground height where characters are placed
	public const float ExploaderFixAttack = 1f;	// choice
	public const int MAX_DAILY_BONUS_ELAPSED_DAY = 5;
	public const int MAX_NETWORK_PLAYER_NUM = 2;	// co-op of two: host and one guest
	
	// Daily bonus of each consecutive day (choice).
	private static readonly CurrencyType[] DailyBonusCurrencyType = 
	{
		CurrencyType.Coin, CurrencyType.Coin, CurrencyType.Coin, CurrencyType.Walnutrium, CurrencyType.Walnutrium
	};
	private static readonly int[] DailyBonusCurrencyNumber = { 500, 1000, 2000, 5, 10 };
	
	// Loading-screen tips: the unused text block after the "Tip" label (352).
	public static readonly int[] TipsStrIdArray = { 353, 354, 355, 356, 357, 358, 359, 360, 361, 362, 363, 364, 365 };
	
	/// <summary>
	/// One row per mission of the mission map. Columns: 0 wave level that unlocks it, 1 text shown
	/// when it unlocks ('#' = mission number), 2 and 4 blueprint index (into BlueprintNameList) of
	/// its goals, 3 and 5 goal name texts ("gunner|explode"), 6 and 7 description texts, 8 text
	/// shown while locked ('#' = column 0); -1 means none. The text ids are choices in the mission
	/// block of the text table.
	/// </summary>
	public static readonly int[,] MissionData = 
	{
		{  5, 421, 0, 400, -1, -1, 423, -1, 434 },
		{ 10, 421, 1, 401, -1, -1, 424, -1, 434 },
		{ 15, 421, 2, 402, -1, -1, 425, -1, 434 },
		{ 20, 421, 3, 403, -1, -1, 426, -1, 434 },
		{ 25, 421, 4, 404, -1, -1, 427, -1, 434 },
		{ 30, 421, 5, 405, -1, -1, 428, -1, 434 },
		{ 35, 421, 6, 406, -1, -1, 429, -1, 434 },
		{ 40, 421, 7, 407, -1, -1, 430, -1, 434 },
		{ 45, 421, 8, 408, -1, -1, 431, -1, 434 },
		{ 50, 421, 9, 409, -1, -1, 432, -1, 434 },
	};
	
	// Blueprints won in the missions, as the part of the equipment key after the character token
	// (weapon keys are "<char>_<slot>_<last name token>"); the names are choices.
	public static readonly string[] BlueprintNameList = { "A_6", "B_6", "A_7", "B_7", "A_8", "B_8", "A_9", "B_9", "A_10", "B_10" };
	// Characters that own blueprints: the two that the shop and the server know (set before the
	// builders below read it: static fields start in text order).
	private static readonly CharIndex[] BlueprintOwners = { CharIndex.Gunner, CharIndex.Explode };
	// "<CharString>_<blueprint name>" for each character that owns blueprints, and, at the same
	// index, the wave level of the mission that gives it.
	public static readonly string[] BlueprintString = BuildBlueprintString();
	public static readonly int[] BlueprintUnlockLevel = BuildBlueprintUnlockLevel();
	
	// Value obfuscation of PlayerInfo and LevelInfo.
	public static bool IsNeedCheatCodeForDate = true;
	public const int UnCheatCode = 1000;	// choice
	
	// Only the English and Chinese columns of the text table are read.
	public static bool m_HaveLanguageKo = false;
	public static bool m_HaveLanguageCh = true;
	public static bool m_HaveLanguageTu = false;
	public static bool m_HaveLanguageAr = false;
	public static bool m_HaveLanguageJp = false;
	
	#endregion
	
	#region server-set values (defaults until the server sends them)
	
	public static int dailyWipeOutCount = 3;
	public static int wipeOutPrice = 5;
	public static int hardToSoftRate = 100;
	public static int energyHardPrice = 10;
	public static int energyHardNumber = 10;
	public static int extraAttributeRefreshPrice = 10;
	
	public static int gacha1Price = 10;
	public static int gacha2Price = 100;
	public static int gacha1FreeDailyCount = 5;
	public static int gacha1FreeInteval = 600;
	public static int gacha2FreeInteval = 86400;
	public static int gacha1FreeCount = 0;
	public static int gacha1FreeTime = 0;
	public static int gacha2FreeTime = 0;
	public static int gacha1TotalCount = 0;
	public static int gacha2TotalCount = 0;
	public static int gachaCountForRewarding = 10;
	
	// Duel and credit values come with the duel player list.
	public static int dailyDuelCount = 0;
	public static int duelPrice = 0;
	public static int credit = 0;
	public static int creditMax = 0;
	public static int creditUpdateTime = 0;
	public static int creditRestore = 0;
	public static int creditWin = 0;
	public static int creditLose = 0;
	public static int gemCreditPrice = 0;
	public static int gemCreditExchangeDailyCount = 0;
	public static int gemCreditExchangeCount = 0;
	public static int gemCreditExchangeTime = 0;
	public static string duelTempKey = string.Empty;
	public static string duelRivalUuid = string.Empty;
	
	public static int lastWeekRanking = 0;
	public static int lastWeekBonusGold = 0;
	public static int lastWeekBonusGem = 0;
	public static bool m_showPromote = false;
	public static JsonData currentGift = null;
	public static int currentGiftShowIndex = 0;
	
	#endregion
	
	#region session state
	
	public const string DefalutSaveName = "Default";
	public static TextDataEnum LanguageType = TextDataEnum.CHINESE;
	public static bool RuntimeFlag = false;
	public static bool IsNetWork = false;
	public static int SelectedWave = 1;
	public static bool isJustWin = false;
	public static bool isJustLose = false;
	public static int reviveCount = 0;
	public static string battleTempKey = string.Empty;
	public static int DailyBonusIndex = -1;
	public static bool m_isTutorial = false;
	// Material id to count of the last wave's drops.
	public static Dictionary<int, int> MaterialDrop = new Dictionary<int, int>();
	
	// Server time text (seconds since GetStartDate) and the Time.time it arrived at; "0" means
	// the server time is not known yet.
	public static string ServerDateTime = "0";
	public static float LocalTime = 0f;
	
	// Skills bound to equipment (for each skill index, the equipment names it adapts to). No skill
	// of this version's tables is bound to equipment.
	public static string[][] AdaptableSkillForEquipments = new string[0][];
	
	#endregion
	
	#region network settings
	
	public const string VERSION = "1.0.0";
	public const string GAMENAME = "CoopRoom";	// master-server game type prefix (choice)
	public const int GameListenPort = 25000;
	// Hosts point at this machine; the ports are the defaults of Unity's master server, NAT
	// facilitator and proxy.
	public const string MasterServerIp = "127.0.0.1";
	public const int MasterServerPort = 23466;
	public const string FacilitatorServerIp = "127.0.0.1";
	public const int FacilitatorServerPort = 50005;
	public const string ProxyServerIp = "127.0.0.1";
	public const int ProxyServerPort = 10746;
	
	public const string ServerDateUrl = "http://127.0.0.1/ServerDate.php";
	public const string ServerRockPayGetUrl = "http://127.0.0.1/rockpay/get.php?";
	public const string ServerRockPayDelUrl = "http://127.0.0.1/rockpay/del.php?";
	public const string ServerCheckKey = "PLACEHOLDER_CHECK_KEY";
	// '~' is replaced by the device's MAC address.
	public const string ActiveGameUrl = "http://127.0.0.1/active.php?mac=~";
	
	// WAN server menu entries "name|signal|masterIp|masterPort|facilitatorIp|facilitatorPort".
	public static List<string> ServerInfoList = new List<string>();
	public static string ServerName = string.Empty;
	public static List<LANBroadcastService.ReceivedMessage> LocalSerachServerInfoList = new List<LANBroadcastService.ReceivedMessage>();
	public static string RoomPassword = string.Empty;
	public static string NetworkPlay1Name = string.Empty;
	public static string NetworkPlay2Name = string.Empty;
	
	private const string LoginType = "uc";
	
	#endregion
	
	#region static data builders
	
	private static string[] BuildBlueprintString()
	{
		string[] result = new string[BlueprintOwners.Length * BlueprintNameList.Length];
		for (int i = 0; i < BlueprintOwners.Length; i++)
		{
			for (int j = 0; j < BlueprintNameList.Length; j++)
			{
				result[i * BlueprintNameList.Length + j] = CharString[(int)BlueprintOwners[i]] + "_" + BlueprintNameList[j];
			}
		}
		return result;
	}
	
	private static int[] BuildBlueprintUnlockLevel()
	{
		int[] result = new int[BlueprintOwners.Length * BlueprintNameList.Length];
		for (int i = 0; i < BlueprintOwners.Length; i++)
		{
			for (int j = 0; j < BlueprintNameList.Length; j++)
			{
				result[i * BlueprintNameList.Length + j] = GetBlueprintMissionLevel(j);
			}
		}
		return result;
	}
	
	// Wave level of the first mission whose goals give blueprint index, 0 if none does.
	private static int GetBlueprintMissionLevel(int index)
	{
		for (int i = 0; i < MissionData.GetLength(0); i++)
		{
			if (MissionData[i, 2] == index || MissionData[i, 4] == index)
			{
				return MissionData[i, 0];
			}
		}
		return 0;
	}
	
	#endregion
	
	#region scenes and login
	
	/// <summary>
	/// Goes to scene through the loading scene, which loads UILoading.LOAD_SCENE; the shop then
	/// opens on tab.
	/// </summary>
	public static void LoadScene(string scene, UIShop.TapState tab)
	{
		UILoading.LOAD_SCENE = scene;
		ShopInitState = tab;
		m_playTimeMark = Time.time;
		Application.LoadLevel(LoadSceneName);
	}
	
	/// <summary>
	/// Plays the next wave (next) or the same wave again.
	/// </summary>
	public static void LoadNextLevel(bool next)
	{
		if (next && SelectedWave < MAX_LEVEL_DOUBLE)
		{
			SelectedWave++;
		}
		reviveCount = 0;
		LoadScene(WaveName, UIShop.TapState.WEAPON);
	}
	
	/// <summary>
	/// Loads the second map (single player).
	/// </summary>
	public static void LoadScene2Level()
	{
		reviveCount = 0;
		LoadScene(Scene2Name, UIShop.TapState.WEAPON);
	}
	
	/// <summary>
	/// Starts the SDK sign-in; the SDK answers UcSdkAgent.InitDone and LoginDone, and LoginDone
	/// starts loading the player data.
	/// </summary>
	public static void Login()
	{
		UcSdkAgent.GetInstance().InitSDK();
	}
	
	/// <summary>
	/// Signs out of the SDK, forgets the session and goes back to the start scene, where the game
	/// signs in again.
	/// </summary>
	public static void Logout()
	{
		UcSdkAgent agent = UcSdkAgent.GetInstance();
		if (agent)
		{
			agent.Logout();
		}
		NetworkRequestUtils.loginKey = string.Empty;
		DataCache.m_dataLoadReady = false;
		DataCache.m_dataLoading = false;
		IsNetWork = false;
		Application.LoadLevel(0);
	}
	
	public static string GetLoginType()
	{
		return LoginType;
	}
	
	/// <summary>
	/// The SDK user id the server gave this account; before the first sign-in the device
	/// (MAC address) stands for it.
	/// </summary>
	public static string GetUserId()
	{
		if (!string.IsNullOrEmpty(DataCache.UcId))
		{
			return DataCache.UcId;
		}
		return GetMacAddress();
	}
	
	public static string GetUserName()
	{
		if (!string.IsNullOrEmpty(DataCache.UserName))
		{
			return DataCache.UserName;
		}
		if (DataCache.CurrentPlayerInfo != null)
		{
			return DataCache.CurrentPlayerInfo.GetPlayerName();
		}
		return string.Empty;
	}
	
	public static string GetVersion()
	{
		return VERSION;
	}
	
	private static string m_macAddress = null;
	
	/// <summary>
	/// MAC address of the first network interface that has one ("AA:BB:CC:DD:EE:FF"), running
	/// interfaces first; empty if there is none.
	/// </summary>
	public static string GetMacAddress()
	{
		if (m_macAddress != null)
		{
			return m_macAddress;
		}
		string found = string.Empty;
		try
		{
			NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
			for (int pass = 0; pass < 2 && found == string.Empty; pass++)
			{
				foreach (NetworkInterface ni in interfaces)
				{
					if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback)
					{
						continue;
					}
					if (pass == 0 && ni.OperationalStatus != OperationalStatus.Up)
					{
						continue;
					}
					byte[] bytes = ni.GetPhysicalAddress().GetAddressBytes();
					if (bytes.Length == 0)
					{
						continue;
					}
					StringBuilder sb = new StringBuilder();
					for (int i = 0; i < bytes.Length; i++)
					{
						if (i > 0)
						{
							sb.Append(':');
						}
						sb.Append(bytes[i].ToString("X2"));
					}
					found = sb.ToString();
					break;
				}
			}
		}
		catch (Exception e)
		{
			Debug.LogWarning("GetMacAddress: " + e.Message);
		}
		m_macAddress = found;
		return m_macAddress;
	}
	
	/// <summary>
	/// Lower-case hex MD5 of the UTF-8 bytes of str.
	/// </summary>
	public static string Md5Sum(string str)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(str ?? string.Empty);
		byte[] hash;
		using (MD5 md5 = MD5.Create())
		{
			hash = md5.ComputeHash(bytes);
		}
		StringBuilder sb = new StringBuilder(hash.Length * 2);
		for (int i = 0; i < hash.Length; i++)
		{
			sb.Append(hash[i].ToString("x2"));
		}
		return sb.ToString();
	}
	
	#endregion
	
	#region time
	
	/// <summary>
	/// 1970-01-01 in local time: the int times of the game count seconds from it.
	/// </summary>
	public static DateTime GetStartDate()
	{
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).ToLocalTime();
	}
	
	// True when the server has sent its time.
	private static bool TryGetServerSeconds(out double seconds)
	{
		seconds = 0;
		if (string.IsNullOrEmpty(ServerDateTime) || ServerDateTime == "0")
		{
			return false;
		}
		if (!double.TryParse(ServerDateTime.Trim(), System.Globalization.NumberStyles.Float,
			System.Globalization.CultureInfo.InvariantCulture, out seconds))
		{
			return false;
		}
		return seconds > 0;
	}
	
	/// <summary>
	/// Seconds since GetStartDate on the server clock: the last server time plus the game time
	/// since it arrived. Until the server time is known, the local clock stands in.
	/// </summary>
	public static int GetServerTime()
	{
		double seconds;
		if (TryGetServerSeconds(out seconds))
		{
			return (int)(seconds + (Time.time - LocalTime));
		}
		return GetLocalTime();
	}
	
	/// <summary>
	/// Seconds since GetStartDate on the local clock.
	/// </summary>
	public static int GetLocalTime()
	{
		return (int)(DateTime.Now - GetStartDate()).TotalSeconds;
	}
	
	public static DateTime GetServerDateTime()
	{
		return GetStartDate().AddSeconds(GetServerTime());
	}
	
	/// <summary>
	/// True when the time (seconds since GetStartDate) falls on the current server day.
	/// </summary>
	public static bool IsToday(int seconds)
	{
		return GetStartDate().AddSeconds(seconds).Date == GetServerDateTime().Date;
	}
	
	/// <summary>
	/// Local hour of the day, "00" to "23".
	/// </summary>
	public static string GetLocalHourTime()
	{
		return DateTime.Now.Hour.ToString("D2");
	}
	
	#endregion
	
	#region daily bonus
	
	/// <summary>
	/// Day index of the bonus due today, -1 when today's bonus was taken or the server date is not
	/// known. Consecutive days move one step along the list and stay on its last day; a missed day
	/// starts over at 0. The player's record is "year-month-day-index" of the last bonus taken.
	/// </summary>
	public static int GetDailyBonusIndex()
	{
		PlayerInfo info = DataCache.CurrentPlayerInfo;
		double seconds;
		if (info == null || !TryGetServerSeconds(out seconds))
		{
			return -1;
		}
		DateTime today = GetServerDateTime().Date;
		
		string record = info.m_DailyBonus ?? string.Empty;
		string[] parts = record.Split('-');
		int year = 0, month = 0, day = 0, index = 0;
		if (parts.Length < 4
			|| !int.TryParse(parts[0], out year)
			|| !int.TryParse(parts[1], out month)
			|| !int.TryParse(parts[2], out day)
			|| !int.TryParse(parts[3], out index)
			|| year <= 0 || month < 1 || month > 12 || day < 1 || day > DateTime.DaysInMonth(year, month))
		{
			return 0;
		}
		DateTime last = new DateTime(year, month, day);
		if (last >= today)
		{
			return -1;
		}
		if (last == today.AddDays(-1))
		{
			int next = index + 1;
			if (next < 0)
			{
				next = 0;
			}
			if (next >= MAX_DAILY_BONUS_ELAPSED_DAY)
			{
				next = MAX_DAILY_BONUS_ELAPSED_DAY - 1;
			}
			return next;
		}
		return 0;
	}
	
	public static CurrencyType GetDailyBonusCurrencyType(int day)
	{
		return DailyBonusCurrencyType[Mathf.Clamp(day, 0, DailyBonusCurrencyType.Length - 1)];
	}
	
	public static int GetDailyBonusCurrencyNumber(int day)
	{
		return DailyBonusCurrencyNumber[Mathf.Clamp(day, 0, DailyBonusCurrencyNumber.Length - 1)];
	}
	
	/// <summary>
	/// Records that the bonus of day index was taken today.
	/// </summary>
	public static void SaveDailyBonus(int index)
	{
		if (DataCache.CurrentPlayerInfo == null)
		{
			return;
		}
		DateTime today = GetServerDateTime();
		DataCache.CurrentPlayerInfo.SetDailyBonus(today.Year + "-" + today.Month + "-" + today.Day, index);
	}
	
	#endregion
	
	#region waves, energy, play time, revive
	
	public static int GetWaveEnergy(int wave)
	{
		WaveData data = DataTables.GetWaveData(wave);
		return data != null ? data.m_energy : 0;
	}
	
	public static int GetWaveWipeOutEnergy(int wave)
	{
		WaveData data = DataTables.GetWaveData(wave);
		return data != null ? data.m_wipeOutEnergy : 0;
	}
	
	// Time.time of the last play-time save (or of the last scene request).
	private static float m_playTimeMark = 0f;
	
	/// <summary>
	/// Adds the time played since the last save (or since the scene was asked for) to the local
	/// character's play time, which saves it.
	/// </summary>
	public static void SavePlayTime()
	{
		float now = Time.time;
		float elapsed = now - m_playTimeMark;
		m_playTimeMark = now;
		if (elapsed <= 0f || DataCache.CurrentPlayerInfo == null)
		{
			return;
		}
		CharIndex type = UICharacterSelect.SelectCharacterType;
		Actor actor = GetLocalCharacter();
		if (actor)
		{
			type = actor.m_characterType;
		}
		if (IsCharacterActor(type))
		{
			DataCache.CurrentPlayerInfo.AddPlayTime((int)type, elapsed);
		}
	}
	
	// The character this peer controls, dead or alive; null outside a level.
	private static Actor GetLocalCharacter()
	{
		if (LevelInfo.Active == null)
		{
			return null;
		}
		Actor mine = LevelInfo.Active.m_myActor;
		if (mine && IsLocalCharacter(mine))
		{
			return mine;
		}
		foreach (GameObject go in LevelInfo.Active.m_charObject)
		{
			if (go)
			{
				Actor actor = go.GetComponent<Actor>();
				if (actor && IsLocalCharacter(actor))
				{
					return actor;
				}
			}
		}
		foreach (GameObject go in GameObject.FindGameObjectsWithTag(CHARACTER_TAG))
		{
			Actor actor = go.GetComponent<Actor>();
			if (actor && IsLocalCharacter(actor))
			{
				return actor;
			}
		}
		return null;
	}
	
	private static bool IsLocalCharacter(Actor actor)
	{
		if (!IsCharacterActor(actor.m_characterType))
		{
			return false;
		}
		return !IsNetWork || actor.networkView == null || actor.networkView.isMine;
	}
	
	/// <summary>
	/// Brings the local character back with hpPercent of its maximum hit points: back into the
	/// level lists, idle, briefly immortal, buffs cleared (on every peer in network play), with the
	/// revive effect, and with its skills and items usable again.
	/// </summary>
	public static void Revive(float hpPercent)
	{
		Actor actor = GetLocalCharacter();
		if (actor == null)
		{
			return;
		}
		float maxHp = actor.GetActorAttr(Attribute.AttributeEnum.MaxHp);
		actor.Hitpoint = Mathf.Max(1f, maxHp * Mathf.Clamp01(hpPercent));
		// The same steps a peer runs when told a character is back.
		actor.SendMessage("RPC_AddActorToList", SendMessageOptions.DontRequireReceiver);
		// A character that never left the lists (revived while dying) is stood up here.
		if (actor.ActorState != Actor.State.Idle)
		{
			actor.ActorState = Actor.State.Idle;
			AnimationManager.PlayAnimation(actor.transform, Animation_Idle);
			actor.ShortImmortal(2.0f);
		}
		if (IsNetWork)
		{
			actor.CallAddActorToList();
			actor.CallSynCharacterHp(actor.Hitpoint);
		}
		actor.PlayReviveEffect(actor.transform.position);
		if (UIGameManager.Active != null)
		{
			UIGameManager.Active.EnableAllSkillAndItem();
		}
	}
	
	/// <summary>
	/// Hands the wave's spawner to the missions of its mission manager: each Mission component
	/// under mission gets the message "SetSpawner" with the spawner object.
	/// </summary>
	public static void InitMissionManger(GameObject mission, GameObject spawner)
	{
		if (mission == null)
		{
			return;
		}
		mission.BroadcastMessage("SetSpawner", spawner, SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Network play: every player's character is in the level.
	/// </summary>
	public static bool IsReadyPlayerNumEnough()
	{
		if (LevelInfo.Active == null || LevelInfo.Active.m_currentCharObjects == null)
		{
			return false;
		}
		return LevelInfo.Active.m_currentCharObjects.Count >= MAX_NETWORK_PLAYER_NUM;
	}
	
	#endregion
	
	#region characters and actors
	
	public static bool IsCharacterActor(CharIndex type)
	{
		return type >= CharIndex.Warrior && type < CharIndex.CharNum;
	}
	
	public static CharIndex GetCharIndexViaString(string str)
	{
		if (str != null)
		{
			str = str.Replace("\r", string.Empty);
			for (int i = 0; i < CharString.Length; i++)
			{
				if (CharString[i] == str)
				{
					return (CharIndex)i;
				}
			}
		}
		return CharIndex.NONE;
	}
	
	/// <summary>
	/// Localised name of a character; the type name when the text table has none.
	/// </summary>
	public static string GetCharName(CharIndex type)
	{
		if (IsCharacterActor(type))
		{
			string name = DataTables.GetTextDataByID(CharNameTextId[(int)type], LanguageType);
			if (!string.IsNullOrEmpty(name))
			{
				return name;
			}
		}
		return type.ToString();
	}
	
	/// <summary>
	/// A target that can still be fought: present, active and, when it is an actor, neither dead,
	/// vanished nor marked invalid.
	/// </summary>
	public static bool IsValidObject(GameObject go)
	{
		if (go == null || !go.activeSelf)
		{
			return false;
		}
		Actor actor = go.GetComponent<Actor>();
		if (actor)
		{
			return !actor.m_invalid && !actor.IsDead() && !actor.IsVanishing();
		}
		StationaryActor stationary = go.GetComponent<StationaryActor>();
		if (stationary)
		{
			return !stationary.IsDead();
		}
		return true;
	}
	
	public static bool IsLivingObject(GameObject go)
	{
		if (go == null)
		{
			return false;
		}
		Actor actor = go.GetComponent<Actor>();
		return actor != null && !actor.IsDead();
	}
	
	/// <summary>
	/// The descendant of root at path ("a/b/c"), looked for under root and then under each of its
	/// descendants (the bones sit under the mesh child); null if there is none.
	/// </summary>
	public static Transform GetTransform(Transform root, string path)
	{
		if (root == null || string.IsNullOrEmpty(path))
		{
			return null;
		}
		Transform found = root.Find(path);
		if (found != null)
		{
			return found;
		}
		for (int i = 0; i < root.childCount; i++)
		{
			found = GetTransform(root.GetChild(i), path);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Level of the skill type for actor: from the skill data its owner sent for a remote network
	/// character, otherwise the player's own level.
	/// </summary>
	public static int GetActorSkillLevel(int skillType, Actor actor)
	{
		if (IsNetWork && actor != null && actor.networkView != null && !actor.networkView.isMine
			&& actor.CharacterInitData != null)
		{
			NetWorkCharacterInitData data = actor.CharacterInitData;
			if (data.skillType_1 == skillType) return data.skillLevel_1;
			if (data.skillType_2 == skillType) return data.skillLevel_2;
			if (data.skillType_3 == skillType) return data.skillLevel_3;
			if (data.skillType_4 == skillType) return data.skillLevel_4;
		}
		if (DataCache.CurrentPlayerInfo != null)
		{
			return DataCache.CurrentPlayerInfo.GetSkillLevel(skillType);
		}
		return 1;
	}
	
	/// <summary>
	/// Rolls a critical hit: with probability critRate the damage grows by the fraction
	/// critDamage.
	/// </summary>
	public static float CalculateUltimateDamage(float damage, float critRate, float critDamage, out bool isCrit)
	{
		isCrit = critRate > 0f && UnityEngine.Random.Range(0f, 1f) < critRate;
		if (isCrit)
		{
			return damage * (1f + critDamage);
		}
		return damage;
	}
	
	/// <summary>
	/// Point of target's collider bounds nearest to from; the target's position when it has no
	/// collider.
	/// </summary>
	public static Vector3 GetClosestPoint(Vector3 from, GameObject target)
	{
		if (target == null)
		{
			return from;
		}
		Collider c = target.collider;
		if (c == null)
		{
			return target.transform.position;
		}
		Bounds b = c.bounds;
		Vector3 min = b.min;
		Vector3 max = b.max;
		return new Vector3(Mathf.Clamp(from.x, min.x, max.x),
			Mathf.Clamp(from.y, min.y, max.y),
			Mathf.Clamp(from.z, min.z, max.z));
	}
	
	/// <summary>
	/// Crossing of the line through a1 and a2 with the line through b1 and b2; Vector2.zero when
	/// the lines are parallel.
	/// </summary>
	public static Vector2 GetPointIntersection(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2)
	{
		Vector2 da = a2 - a1;
		Vector2 db = b2 - b1;
		float denominator = da.x * db.y - da.y * db.x;
		if (Mathf.Abs(denominator) < 1e-6f)
		{
			return Vector2.zero;
		}
		Vector2 d = b1 - a1;
		float t = (d.x * db.y - d.y * db.x) / denominator;
		return a1 + da * t;
	}
	
	/// <summary>
	/// Places a bar of two GUITextures (background, foreground filled to cur/max) above owner on
	/// the screen. The bar is wScale/depth pixels wide, a tenth of yScale/depth high, and hBase
	/// pixels above the owner's screen point. hideWhenFull hides it while cur is at max (hit-point
	/// bars). Nothing happens without textures.
	/// </summary>
	public static void DrawHpMp(GUITexture bg, GUITexture fg, float cur, float max, GameObject owner,
		float wScale, float yScale, float hBase, bool hideWhenFull)
	{
		if (bg == null || fg == null)
		{
			return;
		}
		Camera cam = Camera.main;
		float ratio = max > 0f ? Mathf.Clamp01(cur / max) : 0f;
		bool show = owner != null && cam != null && ratio > 0f && !(hideWhenFull && ratio >= 1f);
		Vector3 screen = Vector3.zero;
		if (show)
		{
			screen = cam.WorldToScreenPoint(owner.transform.position);
			show = screen.z > 0f;
		}
		bg.enabled = show;
		fg.enabled = show;
		if (!show)
		{
			return;
		}
		
		float width = wScale / screen.z;
		float height = Mathf.Max(2f, yScale / screen.z * 0.1f);
		float centreX = screen.x;
		float centreY = screen.y + hBase;
		float sw = Screen.width;
		float sh = Screen.height;
		
		// GUITextures are placed in viewport units, centred on their position; a larger z draws
		// in front.
		bg.transform.position = new Vector3(centreX / sw, centreY / sh, 0f);
		bg.transform.localScale = new Vector3(width / sw, height / sh, 1f);
		float fgWidth = width * ratio;
		fg.transform.position = new Vector3((centreX - width * 0.5f + fgWidth * 0.5f) / sw, centreY / sh, 1f);
		fg.transform.localScale = new Vector3(fgWidth / sw, height / sh, 1f);
	}
	
	#endregion
	
	#region battle point and equipment
	
	/// <summary>
	/// Battle point of a gear set: the battle intensities of the weapon row and of the three
	/// outfit rows added up. ids holds upgrade-table ids indexed by Actor.EquipEnum.
	/// </summary>
	public static int GetBattlePoint(int[] ids)
	{
		if (ids == null)
		{
			return 0;
		}
		int point = 0;
		for (int i = 0; i < ids.Length && i < (int)Actor.EquipEnum.Num; i++)
		{
			UpgradableEquipmentData data = null;
			if (i == (int)Actor.EquipEnum.Weapon)
			{
				data = DataTables.GetUpgradableWeaponData(ids[i]);
			}
			else
			{
				data = DataTables.GetUpgradableOutfitData(ids[i]);
			}
			if (data != null)
			{
				point += data.m_battleIntensity;
			}
		}
		return point;
	}
	
	/// <summary>
	/// Battle point of the gear the character has equipped.
	/// </summary>
	public static int GetBattlePoint(CharIndex type)
	{
		PlayerInfo info = DataCache.CurrentPlayerInfo;
		if (info == null || !IsCharacterActor(type))
		{
			return 0;
		}
		int[] ids = new int[(int)Actor.EquipEnum.Num];
		string weapon = info.GetCurrentWeapon(type);
		if (weapon != null)
		{
			ids[(int)Actor.EquipEnum.Weapon] = info.GetWeaponUpgradableLevelId(type, weapon);
		}
		for (int i = 0; i < 3; i++)
		{
			string armor = info.GetCurrentArmor(type, (Armor.Category)i);
			if (armor != null)
			{
				ids[(int)Actor.EquipEnum.Hat + i] = info.GetOutfitUpgradableLevelId(type, armor);
			}
		}
		return GetBattlePoint(ids);
	}
	
	public static bool IsOwned(PlayerInfo.EquipmentStatus status)
	{
		return status == PlayerInfo.EquipmentStatus.Owned
			|| status == PlayerInfo.EquipmentStatus.Equipped
			|| status == PlayerInfo.EquipmentStatus.Prepared;
	}
	
	private static bool IsInUse(PlayerInfo.EquipmentStatus status)
	{
		return status == PlayerInfo.EquipmentStatus.Equipped || status == PlayerInfo.EquipmentStatus.Prepared;
	}
	
	// Armour category token (third '_' token) of an equipment name, -1 for weapons.
	private static int GetArmorCategoryIndex(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return -1;
		}
		string[] tokens = name.Replace("\r", string.Empty).Split('_');
		if (tokens.Length < 3)
		{
			return -1;
		}
		for (int i = 0; i < Armor.categoryStr.Length; i++)
		{
			if (Armor.categoryStr[i] == tokens[2])
			{
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Slot of an equipment name: outfits are "char_style_hat|upper|pants[...]", anything else is a
	/// weapon.
	/// </summary>
	public static Actor.EquipEnum GetEquipTypeWithName(string name)
	{
		int category = GetArmorCategoryIndex(name);
		if (category < 0)
		{
			return Actor.EquipEnum.Weapon;
		}
		return (Actor.EquipEnum)((int)Actor.EquipEnum.Hat + category);
	}
	
	public static Armor.Category GetArmorCategoryByName(string name)
	{
		int category = GetArmorCategoryIndex(name);
		if (category < 0)
		{
			return Armor.Category.Hat;
		}
		return Armor.GetArmorIndexViaString(Armor.categoryStr[category]);
	}
	
	// Character whose equipment this is, from the name's first token.
	private static CharIndex GetCharIndexOfEquipment(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return CharIndex.NONE;
		}
		return GetCharIndexViaString(name.Split('_')[0]);
	}
	
	/// <summary>
	/// The character's current upgrade row of an equipment piece (an UpgradableWeaponData for
	/// weapons, an UpgradableOutfitData for outfits); null if unknown.
	/// </summary>
	public static UpgradableEquipmentData GetCurrentUpgradableEquipmentData(CharIndex type, string name)
	{
		PlayerInfo info = DataCache.CurrentPlayerInfo;
		if (info == null || string.IsNullOrEmpty(name) || !IsCharacterActor(type))
		{
			return null;
		}
		if (GetEquipTypeWithName(name) == Actor.EquipEnum.Weapon)
		{
			return DataTables.GetUpgradableWeaponData(info.GetWeaponUpgradableLevelId(type, name));
		}
		return DataTables.GetUpgradableOutfitData(info.GetOutfitUpgradableLevelId(type, name));
	}
	
	// Row of the same table as data with this id.
	private static UpgradableEquipmentData GetUpgradableDataLike(UpgradableEquipmentData data, int id)
	{
		if (data is UpgradableWeaponData)
		{
			return DataTables.GetUpgradableWeaponData(id);
		}
		return DataTables.GetUpgradableOutfitData(id);
	}
	
	/// <summary>
	/// The row after from (default: the current row) in its upgrade chain; null at the end.
	/// </summary>
	public static UpgradableEquipmentData GetNextUpgradableEquipmentData(CharIndex type, string name, UpgradableEquipmentData from = null)
	{
		if (from == null)
		{
			from = GetCurrentUpgradableEquipmentData(type, name);
		}
		if (from == null)
		{
			return null;
		}
		UpgradableEquipmentData next = GetUpgradableDataLike(from, from.m_nextDataId);
		if (next == from)
		{
			return null;
		}
		return next;
	}
	
	// Longest chain followed, so a looping table cannot hang the game.
	private const int MaxUpgradeChain = 1000;
	
	/// <summary>
	/// Last row of the current rank: a following row, if any, is a rank-up.
	/// </summary>
	public static UpgradableEquipmentData GetMaxUpgradableEquipmentData(CharIndex type, string name)
	{
		UpgradableEquipmentData data = GetCurrentUpgradableEquipmentData(type, name);
		if (data == null)
		{
			return null;
		}
		for (int i = 0; i < MaxUpgradeChain; i++)
		{
			UpgradableEquipmentData next = GetNextUpgradableEquipmentData(type, name, data);
			if (next == null || next.m_rank != data.m_rank)
			{
				break;
			}
			data = next;
		}
		return data;
	}
	
	// Last row of the whole upgrade chain from the current row.
	private static UpgradableEquipmentData GetLastUpgradableEquipmentData(CharIndex type, string name)
	{
		UpgradableEquipmentData data = GetCurrentUpgradableEquipmentData(type, name);
		if (data == null)
		{
			return null;
		}
		for (int i = 0; i < MaxUpgradeChain; i++)
		{
			UpgradableEquipmentData next = GetNextUpgradableEquipmentData(type, name, data);
			if (next == null)
			{
				break;
			}
			data = next;
		}
		return data;
	}
	
	/// <summary>
	/// Best row the weapon can reach (the end of its upgrade chain).
	/// </summary>
	public static UpgradableWeaponData GetWeaponMaxData(CharIndex type, string name)
	{
		return GetLastUpgradableEquipmentData(type, name) as UpgradableWeaponData;
	}
	
	public static float GetOutfitMaxHitpoint(CharIndex type, string name)
	{
		UpgradableOutfitData data = GetLastUpgradableEquipmentData(type, name) as UpgradableOutfitData;
		return data != null ? data.m_hitpoint : 0f;
	}
	
	public static float GetWeaponCurrentAttackPower(CharIndex type, string name)
	{
		UpgradableWeaponData data = GetCurrentUpgradableEquipmentData(type, name) as UpgradableWeaponData;
		return data != null ? data.m_attackPower : 0f;
	}
	
	public static float GetOutfitCurrentHitpoint(CharIndex type, string name)
	{
		UpgradableOutfitData data = GetCurrentUpgradableEquipmentData(type, name) as UpgradableOutfitData;
		return data != null ? data.m_hitpoint : 0f;
	}
	
	/// <summary>
	/// Extra attributes rolled on the named piece (of the character its name belongs to).
	/// </summary>
	public static List<PlayerInfo.ExtraAttribute> GetEquipmentExtraAttribute(string name)
	{
		PlayerInfo info = DataCache.CurrentPlayerInfo;
		CharIndex type = GetCharIndexOfEquipment(name);
		if (info == null || !IsCharacterActor(type))
		{
			return new List<PlayerInfo.ExtraAttribute>();
		}
		if (GetEquipTypeWithName(name) == Actor.EquipEnum.Weapon)
		{
			return info.GetWeaponExtraAttribute((int)type, name);
		}
		return info.GetOutfitExtraAttribute((int)type, name);
	}
	
	/// <summary>
	/// Names of the character's gear in use: equipped weapon, prepared weapon, hat, upper, pants.
	/// </summary>
	public static List<string> GetEquippedGears(CharIndex type)
	{
		List<string> result = new List<string>();
		PlayerInfo info = DataCache.CurrentPlayerInfo;
		if (info == null || !IsCharacterActor(type))
		{
			return result;
		}
		string weapon = info.GetCurrentWeapon(type);
		if (weapon != null)
		{
			result.Add(weapon);
		}
		string prepared = info.GetPreparedWeapon(type);
		if (prepared != null)
		{
			result.Add(prepared);
		}
		for (int i = 0; i < 3; i++)
		{
			string armor = info.GetCurrentArmor(type, (Armor.Category)i);
			if (armor != null)
			{
				result.Add(armor);
			}
		}
		return result;
	}
	
	/// <summary>
	/// The other owned pieces that can take the named piece's place: outfits of the same category,
	/// weapons of the same slot letter. A new list.
	/// </summary>
	public static List<string> GetReplaceEquipment(CharIndex type, string name)
	{
		List<string> result = new List<string>();
		PlayerInfo info = DataCache.CurrentPlayerInfo;
		if (info == null || string.IsNullOrEmpty(name) || !IsCharacterActor(type))
		{
			return result;
		}
		List<string> candidates;
		string slot = null;
		int category = GetArmorCategoryIndex(name);
		if (category < 0)
		{
			candidates = DataCache.m_stringWeapon[(int)type];
			string[] tokens = name.Split('_');
			if (tokens.Length > 1)
			{
				slot = tokens[1];
			}
		}
		else
		{
			candidates = DataCache.m_stringArmor[(int)type, category];
		}
		if (candidates == null)
		{
			return result;
		}
		foreach (string candidate in candidates)
		{
			if (candidate == name || !IsOwned(info.GetEquipStatus(candidate)))
			{
				continue;
			}
			if (slot != null)
			{
				string[] tokens = candidate.Split('_');
				if (tokens.Length < 2 || tokens[1] != slot)
				{
					continue;
				}
			}
			result.Add(candidate);
		}
		return result;
	}
	
	// Strength used to compare pieces of one slot: damage per second of a weapon, hit points of an
	// outfit.
	private static float GetEquipmentPower(UpgradableEquipmentData data)
	{
		UpgradableWeaponData weapon = data as UpgradableWeaponData;
		if (weapon != null)
		{
			return weapon.m_attackInteval > 0f ? weapon.m_attackPower / weapon.m_attackInteval : weapon.m_attackPower;
		}
		UpgradableOutfitData outfit = data as UpgradableOutfitData;
		if (outfit != null)
		{
			return outfit.m_hitpoint;
		}
		return 0f;
	}
	
	/// <summary>
	/// The named piece is in use and the player owns a stronger piece for its place.
	/// </summary>
	public static bool HasBetterGear(string name)
	{
		PlayerInfo info = DataCache.CurrentPlayerInfo;
		CharIndex type = GetCharIndexOfEquipment(name);
		if (info == null || !IsCharacterActor(type) || !IsInUse(info.GetEquipStatus(name)))
		{
			return false;
		}
		UpgradableEquipmentData current = GetCurrentUpgradableEquipmentData(type, name);
		if (current == null)
		{
			return false;
		}
		float power = GetEquipmentPower(current);
		foreach (string other in GetReplaceEquipment(type, name))
		{
			if (IsInUse(info.GetEquipStatus(other)))
			{
				continue;
			}
			UpgradableEquipmentData data = GetCurrentUpgradableEquipmentData(type, other);
			if (data != null && GetEquipmentPower(data) > power)
			{
				return true;
			}
		}
		return false;
	}
	
	public static bool HasBetterGear(CharIndex type)
	{
		foreach (string name in GetEquippedGears(type))
		{
			if (HasBetterGear(name))
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// The named piece is owned, has a next upgrade row, and the player has its material, gold and
	/// gems.
	/// </summary>
	public static bool CanAffordUpgradeEquipment(string name)
	{
		PlayerInfo info = DataCache.CurrentPlayerInfo;
		CharIndex type = GetCharIndexOfEquipment(name);
		if (info == null || !IsCharacterActor(type) || !IsOwned(info.GetEquipStatus(name)))
		{
			return false;
		}
		UpgradableEquipmentData next = GetNextUpgradableEquipmentData(type, name);
		if (next == null)
		{
			return false;
		}
		return info.CheckEnoughUpgradeMaterial(next.m_materialId, next.m_materialCount)
			&& info.GetRealGold() >= next.m_softCurrency
			&& info.GetRealSilicon() >= next.m_hardCurrency;
	}
	
	public static bool CanAffordUpgradeEquipment(CharIndex type)
	{
		foreach (string name in GetEquippedGears(type))
		{
			if (CanAffordUpgradeEquipment(name))
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Colour tag of an item quality or attribute tier, 1 (common) to 5; others are white.
	/// </summary>
	public static string GetColorViaQuality(int quality)
	{
		switch (quality)
		{
		case 2:
			return "[#3cdc3c]";
		case 3:
			return "[#3c9bff]";
		case 4:
			return "[#c85aff]";
		case 5:
			return "[#ff9b1e]";
		default:
			return "[#ffffff]";
		}
	}
	
	// Full weapon and outfit name lists (all characters), the lists the auto-equip indices point
	// into.
	public static List<string> m_weaponListFull
	{
		get
		{
			List<string> result = new List<string>();
			for (int i = 0; i < DataCache.m_stringWeapon.Length; i++)
			{
				if (DataCache.m_stringWeapon[i] != null)
				{
					result.AddRange(DataCache.m_stringWeapon[i]);
				}
			}
			return result;
		}
	}
	
	public static List<string> m_armorListFull
	{
		get
		{
			List<string> result = new List<string>();
			for (int i = 0; i < DataCache.m_stringArmor.GetLength(0); i++)
			{
				for (int j = 0; j < DataCache.m_stringArmor.GetLength(1); j++)
				{
					if (DataCache.m_stringArmor[i, j] != null)
					{
						result.AddRange(DataCache.m_stringArmor[i, j]);
					}
				}
			}
			return result;
		}
	}
	
	// Indices in the full lists of the gear the shop's character goes into battle with.
	public static List<int> AutoEquipingWeaponList
	{
		get { return GetEquippedIndices(m_weaponListFull); }
	}
	
	public static List<int> AutoEquipingArmorList
	{
		get { return GetEquippedIndices(m_armorListFull); }
	}
	
	private static List<int> GetEquippedIndices(List<string> full)
	{
		List<int> result = new List<int>();
		foreach (string name in GetEquippedGears(UIShop.SelectCharacterType))
		{
			int index = full.IndexOf(name);
			if (index >= 0)
			{
				result.Add(index);
			}
		}
		return result;
	}
	
	#endregion
	
	#region skills and facilities
	
	/// <summary>
	/// The skill is unlocked, has a next level, and the player has the gold for it.
	/// </summary>
	public static bool CanAffordUpgradeSkill(string skillName)
	{
		PlayerInfo info = DataCache.CurrentPlayerInfo;
		SkillInfoData skillInfo = DataTables.GetSkillInfo(skillName);
		if (info == null || skillInfo == null || skillInfo.m_unlockLevel > info.GetWaveLevel())
		{
			return false;
		}
		SkillData next = DataTables.GetSkillData(skillInfo.m_type, info.GetSkillLevel(skillInfo.m_type) + 1);
		return next != null && info.GetRealGold() >= next.m_upgrade_cost;
	}
	
	public static bool CanAffordUpgradeSkill()
	{
		foreach (string skillName in DataCache.m_stringSkill)
		{
			if (CanAffordUpgradeSkill(skillName))
			{
				return true;
			}
		}
		return false;
	}
	
	// Wave level that unlocks a facility: from its prefab in the shop, else from its first table
	// row; int.MaxValue when unknown.
	private static int GetFacilityUnlockLevel(int type)
	{
		if (FacilitiesManager.Active != null)
		{
			GameObject prefab = FacilitiesManager.Active.GetFacilitiesPerfab(type);
			if (prefab)
			{
				FacilitiesBase facility = prefab.GetComponent<FacilitiesBase>();
				if (facility)
				{
					return facility.unlockLevel;
				}
			}
		}
		FacilitiesData data = DataTables.GetFacilitiesData(type, 1);
		return data != null ? data.m_unlockLevel : int.MaxValue;
	}
	
	// The turrets of the shop (every facility but the medical kit).
	private static bool IsShopFacility(int type)
	{
		return type >= 0 && type < (int)FacilitiesManager.Facilities.MAX_NUM
			&& type != (int)FacilitiesManager.Facilities.MEDI_KIT;
	}
	
	public static bool HasUnlockedFacility()
	{
		PlayerInfo info = DataCache.CurrentPlayerInfo;
		if (info == null)
		{
			return false;
		}
		int wave = info.GetWaveLevel();
		for (int i = 0; i < (int)FacilitiesManager.Facilities.MAX_NUM; i++)
		{
			if (IsShopFacility(i) && GetFacilityUnlockLevel(i) <= wave)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// The lowest wave level that unlocks a turret.
	/// </summary>
	public static int GetFacilityUpgradeUnlockLevel()
	{
		int level = int.MaxValue;
		for (int i = 0; i < (int)FacilitiesManager.Facilities.MAX_NUM; i++)
		{
			if (IsShopFacility(i))
			{
				level = Mathf.Min(level, GetFacilityUnlockLevel(i));
			}
		}
		return level == int.MaxValue ? 0 : level;
	}
	
	/// <summary>
	/// The turret is unlocked, has a next level, and the player has the gold for it.
	/// </summary>
	public static bool CanAffordUpgradeFacility(int type)
	{
		PlayerInfo info = DataCache.CurrentPlayerInfo;
		if (info == null || !IsShopFacility(type) || GetFacilityUnlockLevel(type) > info.GetWaveLevel())
		{
			return false;
		}
		FacilitiesData next = DataTables.GetFacilitiesData(type, info.GetFacilitiesLevel(type) + 1);
		return next != null && info.GetRealGold() >= next.m_upgradeCost;
	}
	
	public static bool CanAffordUpgradeFacility()
	{
		for (int i = 0; i < (int)FacilitiesManager.Facilities.MAX_NUM; i++)
		{
			if (CanAffordUpgradeFacility(i))
			{
				return true;
			}
		}
		return false;
	}
	
	#endregion
	
	#region gacha and exchange
	
	/// <summary>
	/// The gachas (0, 1) that can be drawn for free now: gacha 0 has a daily count of free draws
	/// spaced by its interval, gacha 1 one free draw per interval.
	/// </summary>
	public static List<int> GetFreeGacha()
	{
		List<int> result = new List<int>();
		int free = 0;
		if (IsToday(gacha1FreeTime))
		{
			if (GetServerTime() - gacha1FreeTime >= gacha1FreeInteval)
			{
				free = gacha1FreeDailyCount - gacha1FreeCount;
			}
		}
		else
		{
			free = gacha1FreeDailyCount;
		}
		if (free > 0)
		{
			result.Add(0);
		}
		if (GetServerTime() - gacha2FreeTime >= gacha2FreeInteval)
		{
			result.Add(1);
		}
		return result;
	}
	
	public static bool HasFreeGacha()
	{
		return GetFreeGacha().Count > 0;
	}
	
	/// <summary>
	/// Gem-to-credit exchanges left today.
	/// </summary>
	public static int GetGemCreditExchangeLeftCount()
	{
		int used = IsToday(gemCreditExchangeTime) ? gemCreditExchangeCount : 0;
		return Mathf.Max(0, gemCreditExchangeDailyCount - used);
	}
	
	#endregion
	
	#region screen fitting
	
	// Resolution the screens were laid out for.
	private const float DesignWidth = 800f;
	private const float DesignHeight = 480f;
	// Widest render resolution the game asks for (choice); wider screens are scaled down.
	private const int MaxResolutionWidth = 1280;
	private static bool m_resolutionChecked = false;
	
	/// <summary>
	/// Once at start-up: screens wider than the cap render at the cap, keeping the aspect.
	/// </summary>
	public static void CheckSetResolution()
	{
		if (m_resolutionChecked)
		{
			return;
		}
		m_resolutionChecked = true;
		if (Screen.width > MaxResolutionWidth && Screen.width > 0)
		{
			int height = Screen.height * MaxResolutionWidth / Screen.width;
			Screen.SetResolution(MaxResolutionWidth, height, true);
		}
	}
	
	public static float GetScaleXForFitScreen(float max)
	{
		return Mathf.Min(Screen.width / DesignWidth, max);
	}
	
	public static float GetScaleYForFitScreen(float max)
	{
		return Mathf.Min(Screen.height / DesignHeight, max);
	}
	
	/// <summary>
	/// Pixel size that fits the sprite's image inside the screen (less marginX, marginY pixels),
	/// keeping its aspect; the whole area when the image size is unknown.
	/// </summary>
	public static Vector2 ScalePackedSpriteToFit(SpriteRoot sprite, int marginX = 0, int marginY = 0)
	{
		float width = Screen.width - marginX;
		float height = Screen.height - marginY;
		if (sprite == null)
		{
			return new Vector2(width, height);
		}
		Vector2 image = sprite.ImageSize;
		if (image.x <= 0f || image.y <= 0f)
		{
			return new Vector2(width, height);
		}
		float scale = Mathf.Min(width / image.x, height / image.y);
		return new Vector2(image.x * scale, image.y * scale);
	}
	
	/// <summary>
	/// Scales every leaf under root (root itself when it has no children) by the screen-fit
	/// factors, each capped at max. It multiplies, so it must run once per object.
	/// </summary>
	public static void ScaleAllLeavesToFitScreen(Transform root, float max)
	{
		if (root == null)
		{
			return;
		}
		if (root.childCount == 0)
		{
			Vector3 scale = root.localScale;
			root.localScale = new Vector3(scale.x * GetScaleXForFitScreen(max), scale.y * GetScaleYForFitScreen(max), scale.z);
			return;
		}
		for (int i = 0; i < root.childCount; i++)
		{
			ScaleAllLeavesToFitScreen(root.GetChild(i), max);
		}
	}
	
	#endregion
}
