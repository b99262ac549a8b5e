/*
 * Holds per-level mission state and exposes the current instance through the static Active, set in
 * Awake. During network play, Awake loads one buff prefab per power level from Resources/Buff
 * using the names in PowerBuff and logs an error for each missing prefab or wrong buff type. Start
 * records whether this peer is a client and takes the mission index chosen in the shop. Update
 * holds the level back until it is ready, which on a network server means enough ready players,
 * then calls StartSpawner once. The remaining methods forward wave results, show a disconnect
 * panel and report revive cost.
 */
using UnityEngine;
using System;

/// <summary>
/// Mission level.
/// </summary>
public class MissionLevel : MonoBehaviour {

    /// <summary>
    /// PlayerNumber evaluates to 2, the player count matching the two-element per-player arrays
    /// below.
    /// </summary>
    public enum PlayerIndex
    {
        P1 = 0,
        P2 = 1,
        PlayerNumber,
    }

    public int m_missionId = 0;                  

    private bool m_isPerfectWave = false;
    public bool m_isDisconect = false;
    public GameObject m_disconnectUiPrefab;
	[HideInInspector]public GameObject m_disconnectUiObject;
    public GameObject m_connectEffectPrefab;

    public static MissionLevel Active = null;

	public GameObject m_lostEquipUnlockPerfab;
	public GameObject m_lostEquipIconPerfab;

	/// <summary>
	/// Index i holds the prefab loaded for PowerBuff[i]; it is filled in Awake only during network
	/// play.
	/// </summary>
	[HideInInspector]public GameObject[] m_buffPrefabs = new GameObject[POWER_MAX_LEVEL];
	public static int POWER_MAX_LEVEL = 9;
	public static string[] PowerBuff = { "SpeedUp_7", "AttackUp_15", "SlowImmunity", "DamageReduce_20",
	                                    "AttackUp_30", "DoubleCombo", "PoisonImmunity", "AttackUp_50", "DamageReduce_50", };
	public static float[] PowerIncreaseTime = { 3.0f, 4.0f, 5.0f, 6.0f, 7.0f, 7.0f, 7.0f, 7.0f, 7.0f, 7.0f, };
	public static float[] PowerDecreaseTime = { 7.0f, 6.0f, 5.0f, 4.0f, 3.0f, 2.0f, 2.0f, 2.0f, 2.0f, 2.0f, };
	public static bool IS_CLIENT = false;
	
	[HideInInspector]
    public int[] m_collectedMoney = new int[2];   

    [HideInInspector]
    public int[] m_comboNum = new int[2];

    [HideInInspector]
    public bool[] m_perfect = new bool[2];         
	
	private string m_bulePrintName = string.Empty;
	public string BulePrintName 
	{
		get
		{
			return m_bulePrintName; 
		}
		set
		{
			m_bulePrintName = value;	
		}	
	}
	
	private int m_bulePrintNameDictionaryId = 401;
	public int BulePrintNameDictionaryId 
	{
		get
		{
			return m_bulePrintNameDictionaryId;
		}
		set
		{
			m_bulePrintNameDictionaryId = value;
		}
	}

    void Awake()
    {
		if (Global.IsNetWork)
		{
			// A missing prefab or one whose buff type lacks the "PowerBuff" prefix is logged, and
			// loading carries on with the next level.
			for (int i = 0; i < POWER_MAX_LEVEL; ++i)
			{
				m_buffPrefabs[i] = Resources.Load("Buff/" + PowerBuff[i], typeof(GameObject)) as GameObject;
				if (m_buffPrefabs[i])
				{
					Buff buff = m_buffPrefabs[i].GetComponent<Buff>();
					if (!buff.m_buffType.StartsWith("PowerBuff"))
					{
						Debug.LogError("Error! A power buff need a buff type string including \"PowerBuff\".");
					}
				}
				else
				{
					Debug.LogError("Error! There is no power buff named " + PowerBuff[i] + ".");
				}
			}
		}
        Active = this;
    }

	void Start ()
	{
		// IS_CLIENT is static, so it is reset here whenever a level starts instead of keeping the
		// previous session's value.
		IS_CLIENT = false;
		if (Global.IsNetWork && Network.isClient)
		{
			IS_CLIENT = true;
		}
        m_missionId = UIShop.SELECT_MISSION_INDEX;
		m_isDisconect = false;
	}
	
	private void StartSpawner()
	{
	}

	private bool m_isReady = false;
	void Update ()
    {
		if (!m_isReady)
		{
			// The server waits until Global reports enough ready players; clients and offline play
			// become ready at once, and StartSpawner runs only on that first transition.
			if (Global.IsNetWork && Network.isServer)
			{
				if (Global.IsReadyPlayerNumEnough())
				{
					m_isReady = true;
					StartSpawner();
				}
			}
			else
			{
				m_isReady = true;
				StartSpawner();
			}
			return;
		}
    }

    public void StartWaveEnd(bool result)
    {
        if (UIGameManager.Active)
        {
            UIGameManager.Active.StartWaveEnd(result);
        }
    }

    public void ShowDisconnect()
    {
        if (m_disconnectUiPrefab)
        {
            // A new disconnect panel is created only when none exists yet or the previous one is
            // inactive, so repeated calls while it is showing do nothing.
            if (m_disconnectUiObject == null || !m_disconnectUiObject.active)
            {
                m_disconnectUiObject = Instantiate(m_disconnectUiPrefab) as GameObject;

                SpriteText disconnectText = m_disconnectUiObject.transform.FindChild("BG/Text").GetComponent<SpriteText>();
                disconnectText.Text = DataTables.GetTextDataByID(334, Global.LanguageType);
            }
        }
    }

	public void GetCurrencyTypeNumber(ref Global.CurrencyType type, ref int num, bool isPartnerRevive)
	{
		type = Global.CurrencyType.Walnutrium;
		num = 20;

		if (isPartnerRevive)
		{
			// Integer division: the base cost of 20 becomes 5 for a partner revive.
			num = num / 4;
		}
	}
}
