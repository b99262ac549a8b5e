using UnityEngine;
using System.Collections.Generic;

public class CharacterAi : BaseCharacterAi
{
    /// <summary>
    /// The last animation event this instance announced over the network; compared before each
    /// Call… so that a move, stop, attack-move or attack event is sent only when the state or move
    /// speed changes.
    /// </summary>
    enum EventState
    {
        EventNone = 0,
        EventMove,
        EventStop,
        EventAttackMove,
        EventAttack,
    }

    public GameObject m_reviveEffect;
    public bool m_useExpDevelopmentCurve = true;

    public bool m_useHpDevelopmentCurve = true;


    [HideInInspector]
    public Vector2 m_speed = Vector2.zero;
    /// <summary>
    /// Speed seen on the previous UpdateMove pass that reached the movement block; a non-zero to
    /// zero change triggers the stop animation and a zero value makes Event_MoveAnimation restart
    /// the walk.
    /// </summary>
    private Vector2 m_oldSpeed = Vector2.zero;

    public GameObject m_microbot;

    /// <summary>
    /// Filled by Event_UpdateCharacterRenders, which appends without clearing, so each call adds
    /// its renderers again.
    /// </summary>
    private List<Renderer> m_renderers = new List<Renderer>();

    public GameObject m_levelUpEffect;

    public GameObject m_myCameraPerfab;
    /// <summary>
    /// Created from m_myCameraPerfab in Start and parented to this transform so it follows the
    /// character.
    /// </summary>
    private Camera m_myCamera;
    private GameObject m_UiCharacter;

    private Texture m_load;
    public Texture Load
    {
        get { return m_load; }
        set { m_load = value; }
    }

    public GameObject m_aimEffect;
    public GameObject m_cannotAimEffect;
    /// <summary>
    /// Exposed through AimEffectObj so other code can set or read the spawned aim effect instance.
    /// </summary>
    private GameObject m_aimEffectObject;
    public GameObject AimEffectObj
    {
        get { return m_aimEffectObject; }
        set { m_aimEffectObject = value; }
    }

    public GameObject m_hurtEffect;

    private EventState m_eventState = EventState.EventNone;

    /// <summary>
    /// Instantiated in Start from the level's prefab, parented to this object and kept inactive
    /// until another character comes within m_connectDistance.
    /// </summary>
    private GameObject m_connectEffect;
    private Animation m_connectAnim;
    private bool m_isConnected = false;
    /// <summary>
    /// Set to 0.5 seconds on the frame the target is lost; while above zero the owning or offline
    /// instance does not steer by m_speed.
    /// </summary>
    private float m_loseTargetTimer = 0.0f;
    /// <summary>
    /// Move animation speed sent with the last move event; a different value forces a new event
    /// even while already in the move state.
    /// </summary>
    private float m_lastMoveAnimSpeed = 0.0f;
    /// <summary>
    /// World distance for the connect check; compared as a squared length against the squared
    /// distance between actors.
    /// </summary>
    public float m_connectDistance = 7.0f;

    public List<Renderer> Renderers
    {
        get { return m_renderers; }
    }

    [HideInInspector]
    public int m_powerLevel = 0;
    [HideInInspector]
    public float m_currentPowerPercentage = 0.0f;
    [HideInInspector]
    public bool m_isPowerUp = false;
    [HideInInspector]
    public bool m_isPowerDown = false;
    [HideInInspector]
    public string m_powerUpText;

    /// <summary>
    /// Time at which the owning or offline instance started; Endless_Time is the whole seconds
    /// elapsed since it.
    /// </summary>
    private float m_startTime;

    [HideInInspector]
    public bool m_isHurt = false;
    private int m_endless_wave = 0;
    /// <summary>
    /// Slot 0 holds the server player's value and slot 1 the client player's: on the server its own
    /// character writes slot 0 and the client's replica slot 1; on a client its own character
    /// writes slot 1 and the server's replica slot 0. Offline play always uses slot 0, and with no
    /// active EndlessLevel only the field changes.
    /// </summary>
    public int Endless_Wave
    {
        get
        {
            return m_endless_wave;
        }
        set
        {
            m_endless_wave = value;		
			if(EndlessLevel.Active!=null)
			{
				if(Global.IsNetWork)
				{
	                if ((Network.isServer && networkView.isMine) || (Network.isClient && (!networkView.isMine)) )
	                {
	                    EndlessLevel.Active.m_wave[0] = m_endless_wave;
	                }			
	                else if ((Network.isClient && networkView.isMine) || (Network.isServer && (!networkView.isMine)))
	                {
	                    EndlessLevel.Active.m_wave[1] = m_endless_wave;
	                }
	            }				
	            else
	            {
	                EndlessLevel.Active.m_wave[0] = m_endless_wave;
	            }
			}			
        }
    }
    private int m_endless_enemyKilledNumber = 0;
    /// <summary>
    /// Same slot mapping as Endless_Wave, written into m_enemyKilledNumber; the value arrives here
    /// through RPC_EventCallEnemyKilledNumber on remote peers.
    /// </summary>
    public int Endless_EnemyKilledNumber
    {
        get
        {
            return m_endless_enemyKilledNumber;
        }
        set
        {

            m_endless_enemyKilledNumber = value;
			if(EndlessLevel.Active!=null)
			{
				if(Global.IsNetWork)
				{
	                if ( (Network.isServer && networkView.isMine) || (Network.isClient && (!networkView.isMine)) )
	                {
	                    EndlessLevel.Active.m_enemyKilledNumber[0] = m_endless_enemyKilledNumber;
	                }			
	                else if ((Network.isClient && networkView.isMine) || (Network.isServer && (!networkView.isMine)))
	                {
	                    EndlessLevel.Active.m_enemyKilledNumber[1] = m_endless_enemyKilledNumber;
	                }
	            }				
	            else
	            {
	                EndlessLevel.Active.m_enemyKilledNumber[0] = m_endless_enemyKilledNumber;
	            }
			}						
        }
    }
    private int m_endless_bossKilledNumber = 0;
    /// <summary>
    /// Same slot mapping as Endless_Wave, written into m_bossKilledNumber.
    /// </summary>
    public int Endless_BossKilledNumber
    {
        get
        {
            return m_endless_bossKilledNumber;
        }
        set
        {
            m_endless_bossKilledNumber = value;
			if(EndlessLevel.Active!=null)
			{
				if(Global.IsNetWork)
				{
	                if ((Network.isServer && networkView.isMine) || (Network.isClient && (!networkView.isMine)) )
	                {
	                    EndlessLevel.Active.m_bossKilledNumber[0] = m_endless_bossKilledNumber;
	                }			
	                else if ((Network.isClient && networkView.isMine) || (Network.isServer && (!networkView.isMine)))
	                {
	                    EndlessLevel.Active.m_bossKilledNumber[1] = m_endless_bossKilledNumber;
	                }
	            }				
	            else
	            {
	                EndlessLevel.Active.m_bossKilledNumber[0] = m_endless_bossKilledNumber;
	            }
			}					
        }
    }
    private int m_endless_time = 0;
    /// <summary>
    /// Elapsed whole seconds; same slot mapping as Endless_Wave into m_time, updated every 50
    /// frames by SynchronizeEndlessAndMissionData or SyncMiscMine and on peers by
    /// RPC_EventCallTimeString.
    /// </summary>
    public int Endless_Time
    {
        get
        {
            return m_endless_time;
        }
        set
        {

            m_endless_time = value;
			if(EndlessLevel.Active!=null)
			{
				if(Global.IsNetWork)
				{
	                if ((Network.isServer && networkView.isMine) || (Network.isClient && (!networkView.isMine)) )
	                {
	                    EndlessLevel.Active.m_time[0] = m_endless_time;
	                }			
	                else if ((Network.isClient && networkView.isMine) || (Network.isServer && (!networkView.isMine)))
	                {
	                    EndlessLevel.Active.m_time[1] = m_endless_time;
	                }
	            }				
	            else
	            {
	                EndlessLevel.Active.m_time[0] = m_endless_time;
	            }				
			}
        }
    }
    private int m_endless_bestCombo = 0;
    /// <summary>
    /// Same slot mapping as Endless_Wave into m_bestCombo; the owner sends it to peers every 50
    /// frames in SyncMiscMine.
    /// </summary>
    public int Endless_BestCombo
    {
        get
        {
            return m_endless_bestCombo;
        }
        set
        {
            m_endless_bestCombo = value;  
			if(EndlessLevel.Active!=null)
			{
				if(Global.IsNetWork)
				{
	                if ((Network.isServer && networkView.isMine) || (Network.isClient && (!networkView.isMine)) )
	                {
	                    EndlessLevel.Active.m_bestCombo[0] = m_endless_bestCombo;
	                }			
	                else if ((Network.isClient && networkView.isMine) || (Network.isServer && (!networkView.isMine)))
	                {
	                    EndlessLevel.Active.m_bestCombo[1] = m_endless_bestCombo;
	                }
	            }				
	            else
	            {
	                EndlessLevel.Active.m_bestCombo[0] = m_endless_bestCombo;
	            }				
			}
            
        }
    }
    private int m_endless_perfectWave = 0;
    /// <summary>
    /// Same slot mapping as Endless_Wave into m_perfectWave.
    /// </summary>
    public int Endless_PerfectWave
    {
        get
        {
            return m_endless_perfectWave;
        }
        set
        {

            m_endless_perfectWave = value;
			if(EndlessLevel.Active!=null)
			{
				if(Global.IsNetWork)
				{
	                if ((Network.isServer && networkView.isMine) || (Network.isClient && (!networkView.isMine)) )
	                {
	                    EndlessLevel.Active.m_perfectWave[0] = m_endless_perfectWave;
	                }			
	                else if ((Network.isClient && networkView.isMine) || (Network.isServer && (!networkView.isMine)))
	                {
	                    EndlessLevel.Active.m_perfectWave[1] = m_endless_perfectWave;
	                }
	            }				
	            else
	            {
	                EndlessLevel.Active.m_perfectWave[0] = m_endless_perfectWave;
	            }
            }								
        }
    }

    private int m_mission_collectMoney = 0;
    /// <summary>
    /// Same slot mapping as Endless_Wave, but written into MissionLevel.Active.m_collectedMoney and
    /// only when a mission level is active.
    /// </summary>
    public int Mission_collectMoney
    {
        get
        {
            return m_mission_collectMoney;
        }
        set
        {
            m_mission_collectMoney = value;
			if(MissionLevel.Active!=null)
			{
				if(Global.IsNetWork)
				{
	                if ((Network.isServer && networkView.isMine) || (Network.isClient && (!networkView.isMine)) )
	                {
	                    MissionLevel.Active.m_collectedMoney[0] = m_mission_collectMoney;
	                }			
	                else if ((Network.isClient && networkView.isMine) || (Network.isServer && (!networkView.isMine)))
	                {
	                    MissionLevel.Active.m_collectedMoney[1] = m_mission_collectMoney;
	                }
	            }				
	            else
	            {
	                MissionLevel.Active.m_collectedMoney[0] = m_mission_collectMoney;
	            }				
            }
        }
    }
    private bool m_mission_perfect = false;
    /// <summary>
    /// Mission slot mapping as for Mission_collectMoney into m_perfect; SyncMissionData sets it to
    /// the negation of m_isHurt.
    /// </summary>
    public bool Mission_Perfect
    {
        get
        {
            return m_mission_perfect;
        }
        set
        {
            m_mission_perfect = value;
			if(MissionLevel.Active!=null)
			{
				if(Global.IsNetWork)
				{
	                if ((Network.isServer && networkView.isMine) || (Network.isClient && (!networkView.isMine)) )
	                {
	                    MissionLevel.Active.m_perfect[0] = m_mission_perfect;
	                }			
	                else if ((Network.isClient && networkView.isMine) || (Network.isServer && (!networkView.isMine)))
	                {
	                    MissionLevel.Active.m_perfect[1] = m_mission_perfect;
	                }
	            }				
	            else
	            {
	                MissionLevel.Active.m_perfect[0] = m_mission_perfect;
	            }				
            }
        }
    }

    private int m_mission_bestCombo = 0;
    /// <summary>
    /// Mission slot mapping as for Mission_collectMoney into m_comboNum.
    /// </summary>
    public int Mission_BestCombo
    {
        get
        {
            return m_mission_bestCombo;
        }
        set
        {

            m_mission_bestCombo = value;
			if(MissionLevel.Active!=null)
			{
				if(Global.IsNetWork)
				{
	                if ((Network.isServer && networkView.isMine) || (Network.isClient && (!networkView.isMine)) )
	                {
	                    MissionLevel.Active.m_comboNum[0] = m_mission_bestCombo;
	                }			
	                else if ((Network.isClient && networkView.isMine) || (Network.isServer && (!networkView.isMine)))
	                {
	                    MissionLevel.Active.m_comboNum[1] = m_mission_bestCombo;
	                }
	            }	
	            else
	            {
	                MissionLevel.Active.m_comboNum[0] = m_mission_bestCombo;
	            }				
            }
        }
    }


    // Use this for initialization
    public override void Start()
    {
        base.Start();

        // Only the owning or offline instance collects renderers and records its start time;
        // remote replicas leave m_startTime at 0 and get their elapsed time by RPC instead.
        if (Global.IsNetWork)
        {
            if (networkView.isMine)
            {
                Event_UpdateCharacterRenders();
                m_startTime = Time.time;
            }

            // With both an endless and a mission level active, the second block creates another
            // effect and the field then refers to the mission one, while the endless one stays
            // parented under this object.
            if (EndlessLevel.Active != null &&
                EndlessLevel.Active.m_connectEffectPrefab != null)
            {
                m_connectEffect = (GameObject)Object.Instantiate(
                    EndlessLevel.Active.m_connectEffectPrefab,
                    m_Actor.LastPos,
                    Quaternion.identity);
                m_connectEffect.transform.parent = gameObject.transform;
                m_connectAnim = m_connectEffect.GetComponentInChildren<Animation>();
                // Starts hidden; SynchronizeEndlessAndMissionData shows it and loops its animation
                // only while another character is close.
                m_connectEffect.SetActive(false);
            }

            if (MissionLevel.Active != null &&
               MissionLevel.Active.m_connectEffectPrefab != null)
            {
                m_connectEffect = (GameObject)Object.Instantiate(
                    MissionLevel.Active.m_connectEffectPrefab,
                    m_Actor.LastPos,
                    Quaternion.identity);
                m_connectEffect.transform.parent = gameObject.transform;
                m_connectAnim = m_connectEffect.GetComponentInChildren<Animation>();
                m_connectEffect.SetActive(false);
            }
        }
        else
        {
            Event_UpdateCharacterRenders();
            m_startTime = Time.time;
        }

        // The camera instance is a child of this transform, so it moves with the character without
        // extra code.
        if (m_myCameraPerfab != null)
        {
            m_myCamera = ((GameObject)Object.Instantiate(m_myCameraPerfab)).GetComponent<Camera>();
            m_myCamera.transform.parent = transform;
        }

        // The equipment shield buff is applied only when a duel or a UI game manager is active.
        if (Duel.Active != null || UIGameManager.Active != null)
        {
            m_Actor.AddEquipmentShieldBuff();
        }
    }

    /// <summary>
    /// Adds every child renderer and every renderer under the equipped weapon to m_renderers; the
    /// weapon returned by GetEquip is used without a null check, so a weapon must be equipped when
    /// this runs.
    /// </summary>
    public void Event_UpdateCharacterRenders()
    {
        {
            Renderer[] children = GetComponentsInChildren<Renderer>();
            foreach (Renderer child in children)
            {
                m_renderers.Add(child);
            }

            Equipment weapon = m_Actor.GetEquip(Actor.EquipEnum.Weapon);
            Renderer[] weaponchildren = weapon.GetComponentsInChildren<Renderer>();
            foreach (Renderer weaponchild in weaponchildren)
            {
                m_renderers.Add(weaponchild);
            }
        }
    }

    public override void AiUpdate()
    {
        // Base update runs first, then power and stat syncing for this frame.
        base.AiUpdate();
        SynchronizeEndlessAndMissionData();
    }

    public void SynchronizeEndlessAndMissionData()
    {
        // The networked branch needs a network view and enough ready players; otherwise the
        // offline branch only updates the timer and mission data every 50 frames.
        if (Global.IsNetWork && (networkView!=null) && Global.IsReadyPlayerNumEnough())
        {
            bool isNearTargetPlayer = false;
            // The connect effect is created in Start only when an endless or mission level
            // supplies its prefab, so m_connectEffect and m_connectAnim are checked for null
            // before use here.
            if (LevelInfo.Active != null && LevelInfo.Active.m_currentCharObjects.Count > 1)
            {
                // Only the first other valid character in the list is examined: the break runs
                // whether or not it was in range, so with three characters the third is never
                // checked against this one.
                for (int i = 0; i < LevelInfo.Active.m_currentCharObjects.Count; i++)
                {
                    GameObject targetPlayer = LevelInfo.Active.m_currentCharObjects[i];
                    if (targetPlayer != gameObject && Global.IsValidObject(targetPlayer) && Global.IsValidObject(gameObject))
                    {
                        // Reads the actor at the same index, so m_currentCharObjects and
                        // m_currentCharActors must stay parallel lists of equal length.
                        if ((LevelInfo.Active.m_currentCharActors[i].LastPos -
                            m_Actor.LastPos).sqrMagnitude <= (m_connectDistance * m_connectDistance))
                        {
                            isNearTargetPlayer = true;

                            // The effect is switched on and its loop started only on the
                            // transition into the connected state; afterwards it is just kept at
                            // the actor's position.
                            if (!m_isConnected && m_connectEffect != null)
                            {
                                m_connectEffect.SetActive(true);
                                if (m_connectAnim != null)
                                {
                                    m_connectAnim.wrapMode = WrapMode.Loop;
                                    m_connectAnim.Play();
                                }
                            }
                            if (m_connectEffect != null)
                                m_connectEffect.transform.position = m_Actor.LastPos;

                            m_isConnected = true;

                            // Charging continues until the top level is held at exactly 100
                            // percent. The gain is 100 / PowerIncreaseTime[level] percent per
                            // second: with a value of 5 at level 0 the bar rises 20 percent a
                            // second and level 1 is reached after 5 seconds.
                            if (m_powerLevel < EndlessLevel.POWER_MAX_LEVEL ||
                                m_currentPowerPercentage != 100.0f)
                            {
                                m_currentPowerPercentage += 100.0f / EndlessLevel.PowerIncreaseTime[(int)m_powerLevel] * Time.deltaTime;
                                if (m_currentPowerPercentage >= 100.0f)
                                {
                                    // Reaching 100 at the level just below the top moves to the
                                    // top level and pins the bar at 100, which ends charging; any
                                    // lower level restarts from 0 at the next level. PowerUp runs
                                    // on every level change.
                                    if (m_powerLevel == EndlessLevel.POWER_MAX_LEVEL - 1)
                                    {
                                        m_powerLevel++;
                                        m_currentPowerPercentage = 100.0f;
                                    }
                                    else
                                    {
                                        m_powerLevel++;
                                        m_currentPowerPercentage = 0.0f;
                                    }
                                    PowerUp();
                                }
                            }
                        }
                        break;
                    }
                }
            }

            // Out of range of the examined character, or with no other character at all: hide the
            // effect on the transition out and drain the bar.
            if (!isNearTargetPlayer)
            {
                if (m_isConnected && m_connectEffect != null)
                {
                    if (m_connectAnim != null)
                        m_connectAnim.Stop();
                    m_connectEffect.SetActive(false);
                }
                m_isConnected = false;

                if (m_powerLevel != 0 ||
                    m_currentPowerPercentage != 0.0f)
                {
                    // The drain is 100 / PowerDecreaseTime[level] percent per second, indexed by
                    // the current level up to POWER_MAX_LEVEL itself, so that table needs one more
                    // entry than there are levels below the top.
                    m_currentPowerPercentage -= 100.0f / (EndlessLevel.PowerDecreaseTime[(int)m_powerLevel]) * Time.deltaTime;
                    // At the top level any drop below 100 loses a level at once; a lower level is
                    // then refilled to 100 and drains from full. With a top level of 3, leaving
                    // range drops straight to level 2 at 100 percent, then drains at
                    // PowerDecreaseTime[2].
                    if (m_currentPowerPercentage < 0.0f || (m_powerLevel == EndlessLevel.POWER_MAX_LEVEL && m_currentPowerPercentage < 100.0f))
                    {
                        // At level 0 the bar is clamped to zero but PowerDown still runs,
                        // reapplying the buffs for level 0.
                        if (m_powerLevel == 0)
                        {
                            m_currentPowerPercentage = 0.0f;
                        }
                        else
                        {
                            m_powerLevel--;
                            if (m_powerLevel < EndlessLevel.POWER_MAX_LEVEL)
                                m_currentPowerPercentage = 100.0f;
                        }
                        PowerDown();
                    }
                }
            }

            // Throttled to every 50th frame to limit RPC traffic; at 60 frames per second that is
            // a bit more than once a second.
            if (Time.frameCount % 50 == 0)
            {
                SyncMiscMine();
                SyncMissionData();
            }
        }
        else
        {
            if (Time.frameCount % 50 == 0)
            {
                // Offline there is no remote copy, so the elapsed time is written straight into
                // the property.
                Endless_Time = (int)(Time.time - m_startTime);
                SyncMissionData();
            }
        }
    }
    /// <summary>
    /// Only the owning instance computes its elapsed time and sends time and best combo; receivers
    /// run the RPC handlers below, whose setters write the value into the other player's slot.
    /// </summary>
    private void SyncMiscMine()
    {
        if (networkView.isMine && Global.IsValidObject(gameObject))
        {
            Endless_Time = (int)(Time.time - m_startTime);
            networkView.RPC("RPC_EventCallTimeString", RPCMode.Others, Endless_Time);
            networkView.RPC("RPC_EventCallBestCombo", RPCMode.Others, Endless_BestCombo);
        }
    }

    /// <summary>
    /// Mission stats are derived only on the owning or offline instance; in network play the owner
    /// also broadcasts the perfect flag and best combo so the peer fills its slot for this player.
    /// </summary>
    private void SyncMissionData()
    {
        if (MissionLevel.Active != null)
        {
            if (Global.IsNetWork)
            {
                if (networkView.isMine)
                {
                    Mission_Perfect = !m_isHurt;
                    networkView.RPC("RPC_EventCallMissionPerfect", RPCMode.Others, Mission_Perfect);
                    networkView.RPC("RPC_EventCallMissionBestComboNum", RPCMode.Others, Mission_BestCombo);
                    CheckAndNotifyPerfectLevelFailed();
                }
            }
            else
            {
                Mission_Perfect = !m_isHurt;
                CheckAndNotifyPerfectLevelFailed();
            }
        }
    }
    /// <summary>
    /// Reports a failed perfect level each time it is called while m_isHurt is set, not only once.
    /// </summary>
    public void CheckAndNotifyPerfectLevelFailed()
    {
        if (m_isHurt)
        {
            LevelInfo.SetPerfectLevelFailed();
        }
    }

    /// <summary>
    /// Sets the flag and reapplies one buff per current level, building the level-up text for the
    /// highest one.
    /// </summary>
    public void PowerUp()
    {
        m_isPowerUp = true;
        AddPowerBuff(true);
    }

    /// <summary>
    /// Removes the power buffs through the actor first and then adds back one per remaining level,
    /// without rebuilding the text.
    /// </summary>
    public void PowerDown()
    {
        m_isPowerDown = true;
        m_Actor.DelPowerBuff();
        AddPowerBuff(false);
    }

    /// <summary>
    /// Level i gets prefab i - 1 from the endless level's buff list, or the mission level's when no
    /// endless level is active; the list needs at least m_powerLevel entries. Only the highest
    /// level's buff sets m_powerUpText, and only when showText is true.
    /// </summary>
    void AddPowerBuff(bool showText)
    {
        if (EndlessLevel.Active != null || MissionLevel.Active != null)
        {
            GameObject[] powerBuffPrefabs;
            if (EndlessLevel.Active != null)
                powerBuffPrefabs = EndlessLevel.Active.m_buffPrefabs;
            else
                powerBuffPrefabs = MissionLevel.Active.m_buffPrefabs;

            for (int i = 1; i <= m_powerLevel; i++)
            {
                m_Actor.AddBuff(powerBuffPrefabs[i - 1], gameObject, gameObject);

                if (i == m_powerLevel && showText)
                {
                    TextDataEnum index = Global.LanguageType;
                    Buff buff = powerBuffPrefabs[m_powerLevel - 1].GetComponent<Buff>();
                    // Percentages are truncated to whole numbers and appended only when positive:
                    // an m_AttackPercentFix of 0.255 gives 25, so the text becomes the table entry
                    // followed by " +25%".
                    if (buff.m_buffType.Equals("PowerBuffAttackUp"))
                    {
                        m_powerUpText = DataTables.GetTextDataByID(339, index);
                        int increase = 0;
                        if (buff is AttributeBuff)
                        {
                            increase = (int)(((AttributeBuff)buff).m_AttackPercentFix * 100.0f);
                        }
                        if (increase > 0)
                            m_powerUpText = m_powerUpText + " +" + increase + "%";
                    }
                    else if (buff.m_buffType.Equals("PowerBuffDamageReduce"))
                    {
                        m_powerUpText = DataTables.GetTextDataByID(341, index);
                        int reduce = 0;
                        if (buff is AttributeBuff)
                        {
                            reduce = (int)(((AttributeBuff)buff).m_ReduceDamagePercentFix * 100.0f);
                        }
                        // Damage reduction puts the number in front instead, for example "30% "
                        // followed by the table entry.
                        if (reduce > 0)
                            m_powerUpText = string.Empty + reduce + "% " + m_powerUpText;
                    }
                    else if (buff.m_buffType.Equals("PowerBuffSpeedUp"))
                    {
                        m_powerUpText = DataTables.GetTextDataByID(338, index);
                        int increase = 0;
                        if (buff is AttributeBuff)
                        {
                            increase = (int)(((AttributeBuff)buff).m_MoveSpeedPercentFix * 100.0f);
                        }
                        if (increase > 0)
                            m_powerUpText = m_powerUpText + " +" + increase + "%";
                    }
                    else if (buff.m_buffType.Equals("PowerBuffDoubleCombo"))
                    {
                        m_powerUpText = DataTables.GetTextDataByID(340, index);
                    }
                    else if (buff.m_buffType.Equals("PowerBuffSlowImmunity"))
                    {
                        m_powerUpText = DataTables.GetTextDataByID(342, index);
                    }
                    else if (buff.m_buffType.Equals("PowerBuffPoisonImmunity"))
                    {
                        m_powerUpText = DataTables.GetTextDataByID(343, index);
                    }
                    else
                    {
                        // Unrecognised buff types leave the text empty.
                        m_powerUpText = string.Empty;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Damage from this character is never scaled here.
    /// </summary>
    public override float DamageAdjust()
    {
        return 1.0f;
    }

    /// <summary>
    /// Attack animation variant used last; -1 before the first attack. GetRandomValueWithException
    /// uses it to avoid repeating a variant.
    /// </summary>
    private int m_lastAttackAnimSet = -1;
    /// <summary>
    /// Per-frame decision: resolve a target from the player's selection, the last target or an
    /// automatic search, let buffs override it, then attack or move, announce a target change over
    /// the network and finally move the body.
    /// </summary>
    public override void BaseAI(GameObject selectTarget, Vector3 selectPoint)
    {
        // While a duel is not yet ready the character does nothing at all, not even move.
        if (Duel.Active != null && !Duel.Active.Ready)
        {
            return;
        }

        if (m_Actor.IsDead() || m_Actor.IsVanishing() || m_Actor.IsTeleporting())
        {
            return;
        }
        // While the skill or select-enemy tutorial is still needed, two or more enemies within
        // attack radius start the skill tutorial if the UI reports it is waiting. The enemy
        // objects and actors lists are read by the same index, so they must match in length.
        if ((TutorialManager.Active != null) && (UIGameManager.Active != null) && (LevelInfo.Active != null))
        {
            if (TutorialManager.Active.IsNeedTutorial(TutorialManager.TutorialIndex.Tutorial_Skill) ||
                TutorialManager.Active.IsNeedTutorial(TutorialManager.TutorialIndex.Tutorial_SelectEnemy))
            {
                int num = 0;
                for (int i = 0; i < LevelInfo.Active.m_currentEnemyObjects.Count; i++)
                {
                    Vector3 enemyPos = LevelInfo.Active.m_currentEnemyActors[i].LastPos;
                    float attackRadius = m_Actor.GetActorAttr(Attribute.AttributeEnum.AttackRadius);
                    if ((m_Actor.LastPos - enemyPos).sqrMagnitude <= (attackRadius * attackRadius))
                    {
                        num++;
                    }
                }
                if (num >= 2)
                {
                    if (UIGameManager.Active.IsSkillTutorialHanging())
                    {
                        TutorialManager.Active.StartTutorial(TutorialManager.TutorialIndex.Tutorial_Skill);
                    }
                }
            }
        }

        GameObject forceTarget = null;
        // Output buffer filled by BuffCare; ATTACK_SPEED, for example, returns its multiplier in
        // param[0].
        float[] param = new float[Global.CARE_PARAM_NUM];
        Weapon curWeapon = (Weapon)m_Actor.GetEquip(Actor.EquipEnum.Weapon);
        // valid target check
        if (selectTarget != null && !Global.IsValidObject(selectTarget))
            selectTarget = null;

        // try to attack selectTarget
        bool doAttack = false;
        // With no new selection and no ground point, keep attacking the previous target as long as
        // it is still valid and within attack radius.
        if (selectTarget == null && selectPoint == Actor.INVALID_POS &&
            LastTarget != null && m_Actor.IsInAttackRadius(LastTarget) &&
            Global.IsValidObject(LastTarget))
        {
            selectTarget = LastTarget;
            doAttack = true;
        }

        // The automatic search runs only on every fifth frame and only when no ground point was
        // chosen; it looks for the opposing tag. doAttack is set even if the search finds nothing.
        if (((Time.frameCount % 5) == 0) && ((selectTarget == null) || (!m_Actor.IsInAttackRadius(selectTarget))))
        {
            if (selectPoint == Actor.INVALID_POS)
            {
                if (tag == Global.CHARACTER_TAG)
                {
                    selectTarget = m_Actor.GetTargetInAttackRadiusTag(Global.ENEMY_TAG);
                }
                else if (tag == Global.ENEMY_TAG)
                {
                    selectTarget = m_Actor.GetTargetInAttackRadiusTag(Global.CHARACTER_TAG);
                }
                doAttack = true;
            }
        }

        // Dizziness overrides everything and returns early, so LastTarget, movement and the move
        // animation are not updated on that frame.
        if (m_Actor.BuffCare(Buff.BuffCareEnum.DIZZY, ref forceTarget, ref param))
        {
            DoDizzy();
            return;
        }

        // A forced-target buff replaces the chosen target when the object it names is still valid.
        if (m_Actor.BuffCare(Buff.BuffCareEnum.TARGET_SELECT, ref forceTarget, ref param))
        {
            if (Global.IsValidObject(forceTarget))
                selectTarget = forceTarget;
        }


        bool hasLostTarget = false;

        // m_hasTarget is only cleared here; the 0.5 second hold starts on the frame it changes
        // from set to cleared.
        if (selectTarget == null && m_hasTarget)
        {
            hasLostTarget = true;
            m_hasTarget = false;
        }

        if (hasLostTarget) { m_loseTargetTimer = 0.5f; }

        // Counts down by frame time and clamps at zero so the check at the movement step reads
        // exactly 0 afterwards.
        if (m_loseTargetTimer > 0.0f)
        {
            m_loseTargetTimer -= Time.deltaTime;
            if (m_loseTargetTimer <= 0.0f)
            {
                m_loseTargetTimer = 0.0f;
            }
        }

        if (curWeapon)
        {
            if (selectTarget)
            {
                // Attacks when a search or the last target asked for it, or when the target is in
                // range anyway.
                if (doAttack || m_Actor.IsInAttackRadius(selectTarget))
                {
                    doAttack = true;
                    UpdateAttack(curWeapon, selectTarget);
                }
            }
            else
            {
                // With no target a flamer's continuous effect is stopped so it does not keep
                // running while walking.
                Equipment weapon = m_Actor.GetEquip(Actor.EquipEnum.Weapon);
                if (weapon is Flamer)
                {
                    ((Flamer)weapon).StopEffect();
                }


                // Remote network replicas ignore the lost-target hold and always turn toward their
                // movement direction.
                if ((m_loseTargetTimer <= 0) ||
                    (Global.IsNetWork && networkView && !networkView.isMine))
                {
                    if (m_speed != Vector2.zero)
                    {
                        // Turns the actor toward the same world direction UpdateMove translates
                        // along.
                        m_Actor.MoveToward(new Vector3(m_speed.y, 0.0f, -m_speed.x));
                    }
                }
            }
        }

        // Only the owner sends the new target, only when it changed and only if the target has its
        // own network view to identify it by.
        if (Global.IsNetWork &&
            networkView &&
            networkView.isMine &&
            selectTarget &&
            (LastTarget != selectTarget) &&
            selectTarget.networkView)
        {
            m_Actor.CallSetCharacterTraget(selectTarget.networkView.viewID);
        }
        // Stored even when null, which is what lets the next frame detect that there is no
        // previous target to keep.
        LastTarget = selectTarget;

        UpdateMove(selectTarget);
    }

    /// <summary>
    /// Moves by m_speed only if the next position, z minus speed.x and x plus speed.y, lies inside
    /// the level's character bounds, or if the character is already past a bound and this step does
    /// not go further out. Nothing happens without an active LevelInfo.
    /// </summary>
    void UpdateMove(GameObject target)
    {
        if (LevelInfo.Active != null)
        {
            bool isLastInRegion = false;
            // Any one axis is enough: with CharMaxZ 10, z at 10.5 and speed.x 0.2 the next z is
            // 10.3, not beyond 10.5, so the step back toward the region is allowed.
            if ((m_Actor.LastPos.z > LevelInfo.Active.CharMaxZ) && ((m_Actor.LastPos.z - this.m_speed.x) <= m_Actor.LastPos.z)
                || (m_Actor.LastPos.z < LevelInfo.Active.CharMinZ) && ((m_Actor.LastPos.z - this.m_speed.x) >= m_Actor.LastPos.z)
                || (m_Actor.LastPos.x > LevelInfo.Active.CharMaxX) && ((m_Actor.LastPos.x + this.m_speed.y) <= m_Actor.LastPos.x)
                || (m_Actor.LastPos.x < LevelInfo.Active.CharMinX) && ((m_Actor.LastPos.x + this.m_speed.y) >= m_Actor.LastPos.x))
            {
                isLastInRegion = true;
            }
            if ((this.m_Actor.LastPos.z - this.m_speed.x <= LevelInfo.Active.CharMaxZ) && (this.m_Actor.LastPos.z - this.m_speed.x >= LevelInfo.Active.CharMinZ) &&
                (this.m_Actor.LastPos.x + this.m_speed.y <= LevelInfo.Active.CharMaxX) && (this.m_Actor.LastPos.x + this.m_speed.y >= LevelInfo.Active.CharMinX) ||
                isLastInRegion)
            {
                if (this.m_speed != Vector2.zero)
                {
                    transform.Translate(new Vector3(this.m_speed.y, 0.0f, -this.m_speed.x), Space.World);
                    // Fraction of full speed covered this frame, clamped to at least 0.5: with
                    // MoveSpeed 4 and a frame time of 0.02 a full step is 0.08, so a step of 0.04
                    // gives 0.5 and one of 0.02 is raised from 0.25 to 0.5.
                    float animspeed = this.m_speed.magnitude / (Time.deltaTime * m_Actor.GetActorAttr(Attribute.AttributeEnum.MoveSpeed));
                    if (animspeed < 0.5f)
                    {
                        animspeed = 0.5f;
                    }

                    if (Global.IsNetWork)
                    {
                        if (networkView.isMine)
                        {
                            Event_MoveAnimation(animspeed);
							// The move event is resent on entering the move state or on any change
							// of animation speed, compared exactly.
							if ((m_eventState != EventState.EventMove) || (animspeed != m_lastMoveAnimSpeed))
                            {
                                m_Actor.CallCharacterEventMove(animspeed);
                            }
                            m_eventState = EventState.EventMove;
                        }
                    }
                    else
                    {
                        Event_MoveAnimation(animspeed);
                    }
                    m_lastMoveAnimSpeed = animspeed;
                }
                else if ((m_speed == Vector2.zero) && m_oldSpeed != Vector2.zero)
                {
                    if (Global.IsNetWork)
                    {
                        if (networkView.isMine)
                        {
                            Event_StopAnimation();
                            if (m_eventState != EventState.EventStop)
                            {
                                m_Actor.CallCharacterEventStop();
                            }
                            m_eventState = EventState.EventStop;
                        }
                    }
                    else
                    {
                        Event_StopAnimation();
                    }
                }
                // Updated only when the movement block ran, so an out-of-bounds step leaves the
                // previous speed in place.
                m_oldSpeed = m_speed;
            }
        }
    }

    /// <summary>
    /// Sets the walk speed; if the torso layer is idle while the base walk plays, the torso walk is
    /// aligned to the base walk's time before starting, so both layers stay in step. The walk is
    /// restarted and the state set to Move when movement has just begun or the walk is not playing.
    /// </summary>
    public void Event_MoveAnimation(float animspeed)
    {
        if (m_Actor.IsDead())
            return;

        AnimationManager.SetSpeed(transform, Global.Animation_Walk, animspeed);

        if (!AnimationManager.TorsoIsPlaying(transform) &&
            AnimationManager.IsPlaying(transform, Global.Animation_Walk))
        {
            AnimationManager.GetTorsoAnim(transform)[Global.Animation_Walk].time =
                AnimationManager.GetBaseAnim(transform)[Global.Animation_Walk].time;

            AnimationManager.PlayAnimation(transform, string.Empty, Global.Animation_Walk, false, WrapMode.Loop, animspeed);
        }

        if (m_oldSpeed == Vector2.zero ||
            !AnimationManager.IsPlaying(transform, Global.Animation_Walk))
        {
            AnimationManager.PlayAnimation(transform, Global.Animation_Walk, false, WrapMode.Loop, animspeed);
            m_Actor.ActorState = Actor.State.Move;
        }
    }

    /// <summary>
    /// Plays the looping idle clip and marks the actor idle; skipped for a dead actor.
    /// </summary>
    public void Event_StopAnimation()
    {
        if (m_Actor.IsDead())
            return;

        SetWalkBumpAnimWeight(Global.Animation_Walk_Bump, AnimationBlendMode.Blend);

        AnimationManager.PlayAnimation(transform, Global.Animation_Idle, WrapMode.Loop);
        m_Actor.ActorState = Actor.State.Idle;
    }

    public void SetWalkBumpAnimWeight(string walk_bump, AnimationBlendMode abm)
    {
    }

    /// <summary>
    /// Turns toward the target through MoveToward and only continues once the returned value
    /// exceeds 0.95, so a character still turning does not fire.
    /// </summary>
    public override void UpdateAttack(Weapon weapon, GameObject target)
    {
        if (weapon == null)
        {
            return;
        }
        if (target == null)
        {
            return;
        }

        float shootDirection = m_Actor.MoveToward(target);

        if (shootDirection > 0.95f)
        {
            if (m_attackType == AttackType.OneShot ||
                m_attackType == AttackType.Melee ||
                m_attackType == AttackType.LayMine ||
                m_attackType == AttackType.MultiShot)
            {
                // One-shot style attacks start only when the cooldown allows; everything below
                // fires one attack.
                if (m_Actor.IsAttackCoolDown())
                {
                    string attack = null;
                    string attack_end = null;
                    // get attack animation automatically
                    if ( !UseSkillAttackAnim(out attack, out attack_end) )
                    {
                        // Swordsmen and gunners choose a random variant: a sword of non-large type
                        // 2 with variant 1 gives Animation_Attack + "2" + "_1", variant 0 drops
                        // the suffix, and a shotgun or multi-shot gun uses "1" as the middle part.
                        if (m_Actor.m_characterType == Global.CharIndex.Swordsman ||
                            m_Actor.m_characterType == Global.CharIndex.Gunner)
                        {
                            // Variants are counted from the plain attack clip names, not from the
                            // weapon-specific ones; missing names fall back below.
                            int numAnim = GetAttackAnimationNum();
                            int idx = GetRandomValueWithException(numAnim, m_lastAttackAnimSet);
                            m_lastAttackAnimSet = idx;
                            string animationExtName = (idx == 0) ? string.Empty : "_" + idx;

                            string attackExtName = string.Empty;
                            if (m_Actor.m_characterType == Global.CharIndex.Swordsman)
                            {
                                Sword sword = (Sword)m_Actor.GetEquip(Actor.EquipEnum.Weapon);
                                if (sword)
                                {
                                    attackExtName = (sword.m_type == Global.SwordType.Sword_Large) ?
                                        string.Empty : string.Empty+(int)sword.m_type;
                                }
                            }
                            else if (m_Actor.m_characterType == Global.CharIndex.Gunner)
                            {
                                Gun gun = (Gun)m_Actor.GetEquip(Actor.EquipEnum.Weapon);
                                if (gun is Shotgun || gun is MultiShotGun)
                                {
                                    attackExtName = "1";
                                }
                            }

                            attack = Global.Animation_Attack + attackExtName + animationExtName;
                            attack_end = Global.Animation_Attack_End + attackExtName + animationExtName;
                        }
                    }

                    // Any empty or missing clip name falls back to the plain attack or attack-end
                    // clip, so the clip lookups below always find a clip.
                    Animation anim = AnimationManager.GetBaseAnim(transform);
                    if ((attack == null) || attack == string.Empty || (anim[attack] == null))
                    {
                        attack = Global.Animation_Attack;
                    }
                    if ((attack_end == null) || attack_end == string.Empty || (anim[attack_end] == null))
                    {
                        attack_end = Global.Animation_Attack_End;
                    }
                    m_currentAttackAnim = attack;
                    m_currentAttackEndAnim = attack_end;

                    float animationSpeedMultiplier = 1.0f;
                    GameObject forceTarget = null;
                    float[] param = new float[Global.CARE_PARAM_NUM];
                    // An attack-speed buff replaces the default multiplier of 1 with its param[0]
                    // value.
                    if (m_Actor.BuffCare(Buff.BuffCareEnum.ATTACK_SPEED, ref forceTarget, ref param))
                    {
                        animationSpeedMultiplier = param[0];
                    }

                    // For character types below Onion, melee and mine attacks scale animation
                    // speed so the attack plus end clips fit the attack interval: clips of 0.6 and
                    // 0.4 seconds with an interval of 0.5 give a factor of 2. Melee also slows
                    // down for factors below 1; mine laying only speeds up.
                    if ((m_attackType == AttackType.Melee) ||
                        (m_attackType == AttackType.LayMine))
                    {
                        if (m_Actor.m_characterType < Global.CharIndex.Onion)
                        {
                            float defaultTime = m_Actor.GetActorAttr(Attribute.AttributeEnum.AttackInterval);
                            if (defaultTime != 0.0f)
                            {
                                float originalTime = defaultTime;
                                originalTime = anim[attack].length + anim[attack_end].length;
                                float adjustMultiply = originalTime / defaultTime;
                                if ((m_attackType == AttackType.Melee) || ((m_attackType == AttackType.LayMine) && (adjustMultiply > 1.0f)))
                                {
                                    animationSpeedMultiplier *= adjustMultiply;
                                }
                            }
                        }
                    }

                    // While moving, the attack plays additively over the walk; standing still, it
                    // plays as a full attack followed by idle. In network play each kind of event
                    // is sent once per change of state.
                    if (m_speed != Vector2.zero)
                    {
                        if (Global.IsNetWork)
                        {
                            if (networkView.isMine)
                            {
                                Event_AttackMoveAnimation(attack, attack_end, animationSpeedMultiplier);
                                if (m_eventState != EventState.EventAttackMove)
                                {
                                    m_Actor.CallCharacterEventAttackMove(attack, attack_end, animationSpeedMultiplier);
                                }
                                m_eventState = EventState.EventAttackMove;
                            }
                        }
                        else
                        {
                            Event_AttackMoveAnimation(attack, attack_end, animationSpeedMultiplier);
                        }
                    }
                    else // m_speed.magnitude == 0.0f
                    {
                        if (Global.IsNetWork)
                        {
                            if (networkView.isMine)
                            {
                                Event_AttackAnimation(attack, attack_end, animationSpeedMultiplier);
                                if (m_eventState != EventState.EventAttack)
                                {
                                    m_Actor.CallCharacterEventAttack(attack, attack_end, animationSpeedMultiplier);
                                }
                                m_eventState = EventState.EventAttack;
                            }
                        }
                        else
                        {
                            Event_AttackAnimation(attack, attack_end, animationSpeedMultiplier);
                        }
                    }

                    weapon.SetTarget(target);
                    weapon.SetDamage(
                        m_Actor.GetActorAttr(Attribute.AttributeEnum.AttackPower),
                        m_Actor.GetActorAttr(Attribute.AttributeEnum.CriticalRate),
                        m_Actor.GetActorAttr(Attribute.AttributeEnum.CriticalDamage));
                    weapon.PrepareObjectsAttacked(target);
                    weapon.PlayEffect(attack, animationSpeedMultiplier);
                    // The weapon's attack time is the attack clip length divided by the
                    // multiplier: a 0.8 second clip at factor 2 gives 0.4 seconds.
                    weapon.SetAttackTime(
                        AnimationManager.GetLength(transform, attack) / animationSpeedMultiplier);

                    if (weapon is Gun)
                    {
                        Gun temp_gun = (Gun)weapon;
                        // Guns with a fake gun also fire an energy orb on each attack.
                        if (temp_gun.m_hasFakeGun)
                        {
                            temp_gun.AttackByEnergyOrb();
                        }
                    }
                    
                    PostAttack();

                    m_Actor.PlaySound(weapon.m_attackAudio, 0.4f);
                    m_Actor.ActorState = Actor.State.Attack;
                }

            }
            else if (m_attackType == AttackType.Continous_Buff || m_attackType == AttackType.Continous_Attack)
            {
                float animationSpeedMultiplier = 1.0f;
                GameObject forceTarget = null;
                float[] param = new float[Global.CARE_PARAM_NUM];
                if (m_Actor.BuffCare(Buff.BuffCareEnum.ATTACK_SPEED, ref forceTarget, ref param))
                {
                    animationSpeedMultiplier = param[0];
                }
                if (m_Actor.ActorState == Actor.State.Idle || m_needToReturnFromSkill)
                {
                    m_needToReturnFromSkill = false;
                    AnimationManager.PlayAnimation(transform, Global.Animation_Attack_Prepare, animationSpeedMultiplier);
                    AnimationManager.PlayAnimation(transform, Global.Animation_Attack, true, WrapMode.Loop, animationSpeedMultiplier);
                    weapon.SetTarget(target);
                    m_Actor.PlaySound(weapon.m_attackAudio, 0.4f);
                }
                m_Actor.ActorState = Actor.State.Attack;

                if (m_Actor.IsAttackCoolDown())
                {
                    weapon.SetTarget(target);
                    weapon.SetDamage(
                        m_Actor.GetActorAttr(Attribute.AttributeEnum.AttackPower),
                        m_Actor.GetActorAttr(Attribute.AttributeEnum.CriticalRate),
                        m_Actor.GetActorAttr(Attribute.AttributeEnum.CriticalDamage));
                    PostAttack();
                }
            }
        }
    }

    /// <summary>
    /// Passes an empty first name, as Event_MoveAnimation does for the torso walk, unlike
    /// Event_AttackAnimation; skipped for a dead actor.
    /// </summary>
    public void Event_AttackMoveAnimation(string attack, string attackEnd, float normalSpeed)
    {
        if (m_Actor.IsDead())
            return;

        SetAttackAnimWeight(attack, attackEnd, AnimationBlendMode.Additive);
        AnimationManager.PlayAnimation(transform, string.Empty, attack, normalSpeed);
        AnimationManager.PlayAnimation(transform, string.Empty, attackEnd, true, normalSpeed);
    }

    /// <summary>
    /// Plays the attack and its end clip, ending with the looping idle; skipped for a dead actor.
    /// </summary>
    public void Event_AttackAnimation(string attack, string attackEnd, float normalSpeed)
    {
        if (m_Actor.IsDead())
            return;

        SetAttackAnimWeight(attack, attackEnd, AnimationBlendMode.Blend);
        AnimationManager.PlayAnimation(transform, attack, normalSpeed);
        AnimationManager.PlayAnimation(transform, attackEnd, true, normalSpeed);
        AnimationManager.PlayAnimation(transform, Global.Animation_Idle, true, WrapMode.Loop);
    }

    public void SetAttackAnimWeight(string attack, string attackEnd, AnimationBlendMode abm)
    {
    }

    /// <summary>
    /// Resets walk-bump and current attack weights to Blend; called from Die before the base death
    /// handling.
    /// </summary>
    public void CancellAllAnimWeight()
    {
        SetWalkBumpAnimWeight(Global.Animation_Walk_Bump, AnimationBlendMode.Blend);
        SetAttackAnimWeight(m_currentAttackAnim, m_currentAttackEndAnim, AnimationBlendMode.Blend);
    }

    /// <summary>
    /// Counts consecutive clips named Animation_Attack, Animation_Attack_1, Animation_Attack_2 and
    /// so on, stopping at the first gap: with the first three present it returns 3, and with none
    /// it returns 0.
    /// </summary>
    private int GetAttackAnimationNum()
    {
        int num = 0;
        Animation anim = AnimationManager.GetBaseAnim(transform);
        string extName = (num == 0) ? string.Empty : "_" + num;
        while (anim[Global.Animation_Attack + extName] != null)
        {
            num++;
            extName = "_" + num;
        }
        return num;
    }

    /// <summary>
    /// For more than two choices, lists every index except the excluded one and picks from the
    /// first n - 1 entries: n = 3 with exception 1 gives the list 0, 2 and a result of 0 or 2. Two
    /// or fewer choices are picked from 0 to n - 1 without exclusion.
    /// </summary>
    int GetRandomValueWithException(int n, int exception)
    {
        int rtv = 0;

        if (n > 2)
        {
            int[] serials = new int[n];
            int count = 0;
            for (int i = 0; i < n; i++)
            {
                if (i == exception) { continue; }
                serials[count++] = i;
            }

            rtv = serials[Random.Range(0, n - 1)];
        }
        else
        {
            rtv = Random.Range(0, n);
        }

        return rtv;
    }

    /// <summary>
    /// Also destroys the connect effect, which this class created in Start.
    /// </summary>
    public override void Destroy()
    {
        base.Destroy();
        if (m_connectEffect)
        {
            Object.Destroy(m_connectEffect);
        }
    }

    public override void Die()
    {
        // Death UI runs on the owning or offline instance only; a network owner also sends its
        // final time and combo and asks for the revive button.
        if (Global.IsNetWork)
        {
            if (networkView && networkView.isMine)
            {
                EndlessLevelActionWhenDie();
                SyncMiscMine();
                NetworkLevelLoad.ACTIVE.CallShowReviveButton();
            }
        }
        else
        {
            EndlessLevelActionWhenDie();
        }
        CancellAllAnimWeight();
        base.Die();

        // Removed from the level's character lists after base death handling, so the connect check
        // of the other character no longer finds it.
        if (LevelInfo.Active != null)
        {
            LevelInfo.Active.m_currentCharObjects.Remove(gameObject);
            LevelInfo.Active.m_currentCharActors.Remove(m_Actor);
        }
    }

    /// <summary>
    /// Disables skills and items, and opens the revive menu only in an endless level that has one.
    /// </summary>
    private void EndlessLevelActionWhenDie()
    {
        if (UIGameManager.Active != null)
        {
            UIGameManager.Active.DisableAllSkillAndItem();
        }

        if (EndlessLevel.Active != null && UIGameManager.Active != null && UIGameManager.Active.m_reviveMenu != null)
        {
            UIGameManager.Active.StartReviveMenu();
        }
    }

    /// <summary>
    /// Formats seconds as "HH : MM : SS", truncating fractions and showing more than 99 hours as
    /// "99": 3725.9 seconds gives "01 : 02 : 05".
    /// </summary>
    public static string GetTimeString(float timeInSecond)
    {
        int tempTime = (int)timeInSecond;

        int hour = tempTime / 3600;
        int min = (tempTime % 3600) / 60;
        int sec = tempTime % 60;

        string hourStr = hour > 99 ? "99" : hour < 10 ? "0" + hour : string.Empty + hour;
        string minStr = min < 10 ? "0" + min : string.Empty + min;
        string secStr = sec < 10 ? "0" + sec : string.Empty + sec;

        return hourStr + " : " + minStr + " : " + secStr;
    }

    /// <summary>
    /// Always returns 0 here.
    /// </summary>
    public override float GetBasicMaxExp(int level)
    {
        return 0.0f;
    }

    /// <summary>
    /// Reads the maximum HP for this character type and level from the data table, returning 0 when
    /// no row exists.
    /// </summary>
    public override float GetBasicMaxHp(int level)
    {
        CharacterData cd = DataTables.GetCharacterData(m_Actor.m_characterType, level);
        if (cd != null)
        {
            return cd.m_hp;
        }

        return 0.0f;
    }

    #region RPC Function

    /// <summary>
    /// These handlers run on the receiving peer and go through the property setters, so each value
    /// lands both in the field and in the level slot for the sending player.
    /// </summary>
    [RPC]
    protected void RPC_EventCallEnemyKilledNumber(int number)
    {
        Endless_EnemyKilledNumber = number;
    }
    [RPC]
    protected void RPC_EventCallBossKilledNumber(int number)
    {
        Endless_BossKilledNumber = number;
    }
    [RPC]
    protected void RPC_EventCallTimeString(int timestr)
    {
        Endless_Time = timestr;
    }
    [RPC]
    protected void RPC_EventCallBestCombo(int combo)
    {
        Endless_BestCombo = combo;
    }
    [RPC]
    protected void RPC_EventCallPerfectWave(int number)
    {
        Endless_PerfectWave = number;
    }
    [RPC]
    protected void RPC_EventCallWave(int number)
    {
        Endless_Wave = number;
    }

    [RPC]
    protected void RPC_EventCallMissionCollectMoney(int number)
    {
        Mission_collectMoney = number;
    }
    [RPC]
    protected void RPC_EventCallMissionPerfect(bool value)
    {
        Mission_Perfect = value;
    }

    [RPC]
    protected void RPC_EventCallMissionBestComboNum(int number)
    {
        Mission_BestCombo = number;
    }

    #endregion
}
