/*
 * Keeps the game's shared runtime state in static fields: the loaded player info, account
 * identifiers, language, a two-way prefab name/index map and per-character equipment lists read
 * from text resources. InitData is the entry point. It loads the resource lists, uuid and email,
 * then either builds local player info at once or chains the Login, LoginDone, LoginToServer and
 * LoginToServerDone network callbacks, which end in LoadPlayerInfo. The flags m_dataLoading and
 * m_dataLoadReady keep this sequence from starting twice. When the app resumes, OnApplicationPause
 * re-requests player info and logs out if the pause was long.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;

public class DataCache : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance to run Start; any later instance destroys its own GameObject.
	/// </summary>
	public static DataCache Active = null;
		
	/// <summary>
	/// After LoadPlayerInfo this array holds exactly one entry, and m_currentInfo is 0.
	/// </summary>
	public static PlayerInfo[] m_playerInfos;
	public static int m_currentInfo;
	/// <summary>
	/// The getter returns null until LoadPlayerInfo has allocated the array; the setter needs that
	/// array to exist already.
	/// </summary>
	public static PlayerInfo CurrentPlayerInfo 
	{
		get
		{
			return m_playerInfos == null ? null : m_playerInfos[m_currentInfo];
		}
		set
		{
			m_playerInfos[m_currentInfo] = value;
		}
	}

	/// <summary>
	/// m_dataLoading is true while login requests are outstanding, and m_dataLoadReady becomes true
	/// once player info is built; InitData and the resume refresh check both flags before starting.
	/// </summary>
	public static bool m_dataLoadReady = false;
	public static bool m_dataLoading = false;
	
	private static string m_currentUuid = string.Empty;
	public static string CurrentUuid 
	{
		get
		{
			return m_currentUuid;
		}
		set
		{
			m_currentUuid = value;
		}
	}
	private static string m_email = string.Empty;
	public static string Email 
	{
		get
		{
			return m_email;
		}
		set
		{
			m_email = value;
		}
	}
	private static string m_i4UserId = string.Empty;
	public static string I4UserId 
	{
		get
		{
			return m_i4UserId;
		}
		set
		{
			m_i4UserId = value;
		}
	}
	private static string m_ucId = string.Empty;
	public static string UcId 
	{
		get
		{
			return m_ucId;
		}
		set
		{
			m_ucId = value;
		}
	}
	private static string m_miId = string.Empty;
	public static string MiId 
	{
		get
		{
			return m_miId;
		}
		set
		{
			m_miId = value;
		}
	}
	private static string m_wdjId = string.Empty;
	public static string WdjId
	{
		get
		{
			return m_wdjId;
		}
		set
		{
			m_wdjId = value;
		}
	}
	private static string m_qhId = string.Empty;
	public static string QhId
	{
		get
		{
			return m_qhId;
		}
		set
		{
			m_qhId = value;
		}
	}
	private static string m_userName = string.Empty;
	public static string UserName
	{
		get
		{
			return m_userName;
		}
		set
		{
			m_userName = value;
		}
	}
	private static string m_qhPayCallbackUrl = string.Empty;
	public static string QhPayCallbackUrl
	{
		get
		{
			return m_qhPayCallbackUrl;
		}
		set
		{
			m_qhPayCallbackUrl = value;
		}
	}

	public static string m_curGcUser = Global.DefalutSaveName;
	private static TextDataEnum m_currentLanguageType = TextDataEnum.CHINESE;
	/// <summary>
	/// The first index is a character slot (0 to 3, matching Global.CharString) and the armor's
	/// second index is one of 3 categories from Armor.categoryStr; these slots stay null until
	/// LoadGameDataList fills them.
	/// </summary>
	public static List<string>[] m_stringComponent = new List<string>[4];
	public static List<string>[] m_stringWeapon = new List<string>[4];
	public static List<string> m_stringEnemyWeapon;
	public static List<string>[,] m_stringArmor = new List<string>[4,3];
	public static List<string> m_stringSkill = new List<string>();
	public static List<string> m_stringTrinket;
	/// <summary>
	/// Map1 goes from index to prefab name and Map2 the reverse; both are filled together from one
	/// resource, so they stay inverse to each other.
	/// </summary>
	static public Dictionary<short, string> m_prefabsMap1 = new Dictionary<short, string>();
	static public Dictionary<string, short> m_prefabsMap2 = new Dictionary<string, short>();
	public static List<Announcement> m_annoucements = new List<Announcement>();

	/// <summary>
	/// Makes LoadGameDataList do its work only once per process.
	/// </summary>
	public static bool LoadGameDataListDone = false;

	/// <summary>
	/// Server time captured on pause, compared against server time again after the resume refresh
	/// returns.
	/// </summary>
	private int pauseTime;
	/// <summary>
	/// Skips exactly one resume refresh; OnApplicationPause clears it on every resume, whether or
	/// not a refresh was skipped.
	/// </summary>
	[HideInInspector]
	public bool ignoreRefreshPlayerInfo;
	[HideInInspector]
	public bool isRefreshingPlayerInfo;
	
	// Use this for initialization
	void Start ()
	{
		if (Active == null)
		{
			Active = this;
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// In offline mode InitData is polled every frame, but its own flag checks make only the
		// first call after tables are read do any work.
		if (!NetworkRequestUtils.UsingNetworkData)
		{
			InitData();
		}
	}

	public void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			pauseTime = Global.GetServerTime();
		}
		else
		{
			// Refreshes only when online, already loaded and not mid-login, so a resume during the
			// initial login does not start a second request.
			if (!ignoreRefreshPlayerInfo && NetworkRequestUtils.UsingNetworkData
			    && NetworkRequestUtils.Active != null && m_dataLoadReady && !m_dataLoading)
			{
				isRefreshingPlayerInfo = true;
				RequestPlayerInfo();
			}
			ignoreRefreshPlayerInfo = false;
		}
	}
	
	public void InitData()
	{
		// Runs once DataTables are read and before any load has completed or started.
		if (DataTables.ReadTablesOver && !m_dataLoadReady && !m_dataLoading)
		{
			LoadGameDataList();
			LoadUuid();
			LoadEmail();
			m_dataLoading = true;
			if (NetworkRequestUtils.UsingNetworkData)
			{
				Login();
			}
			else
			{
				// Offline there is no callback to wait for, so the loading flag is cleared
				// immediately and local player info is built with an empty tag.
				m_dataLoading = false;
				LoadPlayerInfo();
			}
		}
	}

	private void Login()
	{
		bool hasPlayerInfo = false;
		
		// The first argument is always "0" because hasPlayerInfo is fixed to false above.
		NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_Account, LoginDone, new string[]{(hasPlayerInfo ? "1" : "0"), Global.GetLoginType(), Global.GetUserId()});
	}
	
	/// <summary>
	/// A reply with "server" stores the game server and ip and continues to LoginToServer; a reply
	/// with "result" shows that text and ends loading; a failed or empty reply also ends loading.
	/// </summary>
	public void LoginDone(bool done, string param, Dictionary<string, string> parameters)
	{
		if (done && !string.IsNullOrEmpty(param))
		{
			JsonData info = JsonMapper.ToObject(param);
			NetworkRequestUtils.Active.SetPlayerInfoFromJson(info);
			if (info.Keys.Contains("server"))
			{
				NetworkRequestUtils.Server = info["server"].ToString();
				NetworkRequestUtils.Url_Ip = info["ip"].ToString();
				if (info.Keys.Contains("qhPayCallbackUrl"))
				{
					QhPayCallbackUrl = info["qhPayCallbackUrl"].ToString().Replace("\\",string.Empty);
				}
				LoginToServer();
			}
			else if (info.Keys.Contains("result"))
			{
				WarningDialog.Active.ShowWarningDialogType1(info["result"].ToString(), this);
				m_dataLoading = false;
			}
		}
		else
		{
			m_dataLoading = false;
		}
	}

	private void LoginToServer()
	{
		string swf = string.Empty;
		// Sends the stored uuid, an empty second field and the special login key.
		NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_Login, LoginToServerDone, new string[]{CurrentUuid, swf, NetworkRequestUtils.LoginSpecialKey});
	}

	public void LoginToServerDone(bool done, string param, Dictionary<string, string> parameters)
	{
		if (!done)
		{
			return;
		}
		if (!string.IsNullOrEmpty(param))
		{
			JsonData info = JsonMapper.ToObject(param);

			// A serverDown reply shows a warning and clears the loading flag without building
			// player info.
			if (info.Keys.Contains("serverDown") && (bool)info["serverDown"])
			{
				WarningDialog.Active.ShowWarningDialogType1(DataTables.GetTextDataByID(925, TextDataEnum.INVALID), this);
				m_dataLoading = false;
				return;
			}

			// Player info is created, tagged with the server uuid, only on the first successful
			// login; SetPlayerInfoFromJson runs after it so CurrentPlayerInfo already exists.
			if (!m_dataLoadReady)
			{
				LoadPlayerInfo(info["uuid"].ToString());
			}
			NetworkRequestUtils.Active.SetPlayerInfoFromJson(info);
			
			m_dataLoading = false;
			
			if (info.Keys.Contains("lastWeekRanking"))
			{
				// These casts use JsonData's explicit int conversion, so the fields must arrive as
				// integers.
				Global.lastWeekRanking = (int)info["lastWeekRanking"];
			}
			if (info.Keys.Contains("lastWeekBonusGold"))
			{
				Global.lastWeekBonusGold = (int)info["lastWeekBonusGold"];
			}
			if (info.Keys.Contains("lastWeekBonusGem"))
			{
				Global.lastWeekBonusGem = (int)info["lastWeekBonusGem"];
			}
			
			//判断下要不要显示推广活动的对话框（每次重新启动时弹出一次）
			if (CurrentPlayerInfo.IsFirstToGame())
			{
				Global.m_showPromote = false;
			}
			else
			{		
				Global.m_showPromote = true;
			}
			
			//公告消息
			m_annoucements.Clear();
			if (info.Keys.Contains("announcement"))
			{
				foreach (string key in info["announcement"].Keys)
				{
					m_annoucements.Add(new Announcement(key, info["announcement"][key].ToString().Replace(@"\n", "\n")));
				}
			}
			//礼包信息
			if (info.Keys.Contains("currentGift"))
			{
				// The raw JSON object is kept, and display starts again from index 0.
				Global.currentGift = info["currentGift"];
				Global.currentGiftShowIndex = 0;
			}
		}
	}

	/// <summary>
	/// Each call discards any earlier PlayerInfo and builds a fresh one from the tag before marking
	/// data ready.
	/// </summary>
	public void LoadPlayerInfo(string tag = "")
	{
		m_playerInfos = new PlayerInfo[1];
		m_currentInfo = 0;
		CurrentPlayerInfo = new PlayerInfo(tag);
		CurrentPlayerInfo.Load();
		m_dataLoadReady = true;
	}
	
	private void RequestPlayerInfo()
	{
		NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_RequestPlayerInfo, RequestPlayerInfoDone, new string[]{CurrentUuid});
	}

	/// <summary>
	/// Finishes the resume refresh started by OnApplicationPause, clearing both refresh flags once
	/// a non-empty reply arrives.
	/// </summary>
	private void RequestPlayerInfoDone(bool done, string param, Dictionary<string, string> parameters)
	{
		if (!done)
		{
			return;
		}
		if (!string.IsNullOrEmpty(param))
		{
			JsonData info = JsonMapper.ToObject(param);

			if (!m_dataLoadReady)
			{
				LoadPlayerInfo(info["uuid"].ToString());
			}
			NetworkRequestUtils.Active.SetPlayerInfoFromJson(info);
			
			m_dataLoading = false;
			isRefreshingPlayerInfo = false;

			// Example: paused at 1000 and reply processed at 1301 gives 301 > 300, so the player
			// is logged out.
			if (Global.GetServerTime() - pauseTime > 300)
			{
				Global.Logout();
			}
		}
	}

	public static void LoadUuid()
	{
		// Both key and value pass through PlayerInfo.Encode; a missing key falls back to the
		// encoded empty string before decoding.
		CurrentUuid = PlayerInfo.Decode(PlayerPrefs.GetString(PlayerInfo.Encode("CurrentUuid"), PlayerInfo.Encode(string.Empty)));
	}
	
	// 保存uuid
	public static void SaveUuid(string uuid)
	{
		CurrentUuid = uuid;
		// Uses the same encoded key that LoadUuid reads.
		PlayerInfo.PlayerPrefsSetString(PlayerInfo.Encode("CurrentUuid"), PlayerInfo.Encode(CurrentUuid));
	}

	public static void LoadEmail()
	{
		Email = PlayerInfo.Decode(PlayerPrefs.GetString(PlayerInfo.Encode("Email"), PlayerInfo.Encode(string.Empty)));
	}

	public static void SaveEmail(string email)
	{
		Email = email;
		PlayerInfo.PlayerPrefsSetString(PlayerInfo.Encode("Email"), PlayerInfo.Encode(Email));
	}
	
	// 得到游戏提示文字的选择（ch、en、tw）
	public static int GetLanguage()
	{
		return (int)m_currentLanguageType;
	}
	
	// 设定游戏提示文字的选择（ch、en、tw）
	public static void SetLanguage(int value)
	{
		// Any int is cast to TextDataEnum as is.
		m_currentLanguageType = (TextDataEnum)value;
	}

	/// <summary>
	/// 得到Prefab字符串从索引值
	/// </summary>
	/// <returns>The prefab string from index.</returns>
	public static string GetPrefabStrFromIndex(short index)
	{
		if (m_prefabsMap1 != null && m_prefabsMap1.ContainsKey(index))
		{
			return m_prefabsMap1[index];
		}
		return null;
	}
	
	/// <summary>
	/// 得到Prefab索引值从字符串
	/// </summary>
	/// <returns>The perfab index from string.</returns>
	public static short GetPrefabIndexFromStr(string str)
	{
		// Returns -1 for null or unknown names; only the unknown case logs an error.
		if (str == null) return -1;
		
		if (m_prefabsMap2 != null && m_prefabsMap2.ContainsKey(str))
		{
			return m_prefabsMap2[str];
		}
		Debug.LogError("GetPerfabStrFromIndex: NOT FIND string:" + str);
		return -1;
	}
	
	/// <summary>
	/// 设定当前GC角色
	/// </summary>
	/// <param name="GcUser">Gc user.</param>
	public static void SetCurGcUser(string GcUser)
	{
		m_curGcUser = GcUser;
	}
	
	/// <summary>
	/// 读取游戏数据列表，列表中包括prefab资源和子弹，武器等信息
	/// </summary>
	public static void LoadGameDataList()
	{
		if (LoadGameDataListDone)
		{
			return;
		}
		
		// prefab列表1
		TextAsset textAsset = Resources.Load("ResLists/perfabsList") as TextAsset;
		if (textAsset)
		{
			m_prefabsMap1.Clear();
			m_prefabsMap2.Clear();
			string[] perfabNames = textAsset.text.Split('\n');
			foreach (string str in perfabNames)
			{
				if (str == string.Empty) continue;
				
				string[] strings = str.Split('|');
				m_prefabsMap1.Add(short.Parse(strings[1]), strings[0]);
				m_prefabsMap2.Add(strings[0], short.Parse(strings[1]));
			}
		}
		
		//weaponlist
		textAsset = Resources.Load("ResLists/weaponlist") as TextAsset;
		if (textAsset)
		{
			for (int i = 0; i < 4; ++i)
			{
				m_stringWeapon[i] = new List<string>();
			}
			m_stringEnemyWeapon = new List<string>();
			string[] perfabNames = textAsset.text.Split('\n');
			foreach (string str in perfabNames)
			{
				if (str == string.Empty) continue;
				
				// The text before the first underscore picks the character. Lines starting with
				// "enemy" are added only when i is 0, so they appear once, not four times. A
				// weapon is kept only if it has level-1 upgrade data.
				string[] strings = str.Split('_');
				for (int i = 0; i < 4; ++i)
				{
					if (strings[0] == Global.CharString[i])
					{
						// Carriage returns are stripped before lookup so the name matches the
						// prefab map keys.
						if (DataTables.GetUpgradableWeaponData(GetPrefabIndexFromStr(str.Replace("\r", string.Empty)), 1, 1) != null) // 去掉版本中不能通过升级得到的武器
						{
							m_stringWeapon[i].Add(str.Replace("\r", string.Empty));
						}
					}
					else if (strings[0] == "enemy" && i == 0)
					{
						m_stringEnemyWeapon.Add(str.Replace("\r", string.Empty));
					}
				}
			}
			
			// 按order从小到大排序武器
			for (int i = 0; i < 4; ++i)
			{
				for (int j = 0; j < m_stringWeapon[i].Count; ++j)
				{
					for (int k = j; k < m_stringWeapon[i].Count; ++k)
					{
						int order1 = 0;
						int order2 = 0;
						
						short prefab = DataCache.GetPrefabIndexFromStr(m_stringWeapon[i][j]);
						UpgradableEquipmentData data = DataTables.GetUpgradableWeaponData(prefab, 1, 1);
						order1 = 10000;
						if (data != null)
						{
							order1 = data.m_order;
						}
						
						prefab = DataCache.GetPrefabIndexFromStr(m_stringWeapon[i][k]);
						data = DataTables.GetUpgradableWeaponData(prefab, 1, 1);
						order2 = 10000;
						if (data != null)
						{
							order2 = data.m_order;
						}
						
						if (order1 > order2)
						{
							string st = m_stringWeapon[i][j];
							m_stringWeapon[i][j] = m_stringWeapon[i][k];
							m_stringWeapon[i][k] = st;
						}
					}
				}
			}
		}
		
		//armorlist
		for (int i = 0; i < 4; ++i)
		{
			for (int j = 0; j < 3; ++j)
			{
				// Lists are created even when the character's file is missing, so no armor slot
				// stays null.
				m_stringArmor[i,j] = new List<string>();
			}

			textAsset = Resources.Load("ResLists/armorlist_" + Global.CharString[i]) as TextAsset;
			if (textAsset)
			{
				string[] perfabNames = textAsset.text.Split('\n');
				foreach (string str in perfabNames)
				{
					if (str == string.Empty) continue;
					
					string[] strs = str.Split('_');
					for (int k = 0; k < 3; ++k)
					{
						// The third underscore field, with the carriage return stripped, selects
						// the category column.
						if (strs[2].Replace("\r", string.Empty) == Armor.categoryStr[k])
						{
							if (DataTables.GetUpgradableOutfitData(GetPrefabIndexFromStr(str.Replace("\r", string.Empty)), 1, 1) != null) // 去掉版本中不能通过升级得到的武器
							{
							    m_stringArmor[i,k].Add(str.Replace("\r", string.Empty));
							}
						}
					}
				}
			}
		}
		
		// 按order从小到大排序装备
		for (int i = 0; i < 4; ++i)
		{
			for (int j = 0; j < 3; ++j)
			{
				for (int m = 0; m < m_stringArmor[i,j].Count; ++m)
				{
					for (int n = m; n < m_stringArmor[i,j].Count; ++n)
					{
						int order1 = 0;
						int order2 = 0;
						
						short prefab = DataCache.GetPrefabIndexFromStr(m_stringArmor[i,j][m]);
						UpgradableEquipmentData data = DataTables.GetUpgradableOutfitData(prefab, 1, 1);
						order1 = 10000;
						if (data != null)
						{
							order1 = data.m_order;
						}
						
						prefab = DataCache.GetPrefabIndexFromStr(m_stringArmor[i,j][n]);
						data = DataTables.GetUpgradableOutfitData(prefab, 1, 1);
						order2 = 10000;
						if (data != null)
						{
							order2 = data.m_order;
						}
						
						if (order1 > order2)
						{
							string st = m_stringArmor[i,j][m];
							m_stringArmor[i,j][m] = m_stringArmor[i,j][n];
							m_stringArmor[i,j][n] = st;
						}
					}
				}
			}
		}

		// trinketlist
		m_stringTrinket = new List<string>();
		textAsset = Resources.Load("ResLists/trinketlist") as TextAsset;
		if (textAsset)
		{
			string[] perfabNames = textAsset.text.Split('\n');
			foreach (string str in perfabNames)
			{
				if (str == string.Empty) continue;
				
				m_stringTrinket.Add(str.Replace("\r", string.Empty));
			}
		}
		
		// skilllist
		textAsset = Resources.Load("ResLists/skilllist") as TextAsset;
		if (textAsset)
		{
			string[] perfabNames = textAsset.text.Split('\n');
			foreach (string str in perfabNames)
			{
				if (str == string.Empty) continue;
				
				// Only "common" skills are kept. The list is not cleared first, but the done flag
				// stops a second pass from appending duplicates.
				string[] strings = str.Split('_');
				if (strings[0] == "common")
				{
					m_stringSkill.Add(str.Replace("\r", string.Empty));
				}
			}
		}
		
		// 按order从小到大排序技能
		for (int i = 0; i < m_stringSkill.Count; ++i)
		{
			for (int j = i; j < m_stringSkill.Count; ++j)
			{
				int order1 = 0;
				int order2 = 0;
				
				// Unlike weapons and armor, a skill without data counts as order 0 and sorts to
				// the front.
				SkillInfoData data = DataTables.GetSkillInfo(m_stringSkill[i]);
				if (data != null)
				{
					order1 = data.m_order;
				}
				
				data = DataTables.GetSkillInfo(m_stringSkill[j]);
				if (data != null)
				{
					order2 = data.m_order;
				}
				
				if (order1 > order2)
				{
					string st = m_stringSkill[i];
					m_stringSkill[i] = m_stringSkill[j];
					m_stringSkill[j] = st;
				}
			}
		}
		
		// componentlist
		textAsset = Resources.Load("ResLists/componentlist") as TextAsset;
		if (textAsset)
		{
			for (int i = 0; i < 4; ++i)
			{
				m_stringComponent[i] = new List<string>();
			}
			string[] perfabNames = textAsset.text.Split('\n');
			foreach (string str in perfabNames)
			{
				if (str == string.Empty) continue;
				
				string[] strings = str.Split('_');
				for (int i = 0; i < 4; ++i)
				{
					// A "common" component is added to all four characters' lists.
					if (strings[0] == Global.CharString[i] || strings[0] == "common")
					{
						m_stringComponent[i].Add(str.Replace("\r", string.Empty));
					}
				}
			}
		}
		
		// Reached only if no parse or duplicate-key exception occurred above.
		LoadGameDataListDone = true;
	}
}
