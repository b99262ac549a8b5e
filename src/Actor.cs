using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class Actor : Attribute
{
    /// <summary>
    /// Indexes m_equipList and m_equipObjectList, and Num sets the length of both arrays. Hat,
    /// Upper and Pants are 1 to 3, so ChangeEquip maps them to armor categories 0 to 2 with
    /// (int)eEnum - 1.
    /// </summary>
    public enum EquipEnum
    {
        Weapon = 0,
        Hat,
        Upper,
        Pants,
        Num,
        Max = Num,
    }    

    /// <summary>
    /// Capacities of m_buffList chosen in Awake: character types below CharNum get 10 slots and
    /// every other actor gets 3. When all slots are full, AddBuff evicts one buff.
    /// </summary>
    const int BUFF_CHARACTER_MAX_NUM = 10;
    const int BUFF_ENEMY_MAX_NUM = 3;

    /// <summary>
    /// IsDead counts Die, FadeOut and StoreShow as dead, IsVanishing tests Vanish and IsTeleporting
    /// tests Teleporting. Set the state through ActorState so that ChangeActorState runs its side
    /// effects.
    /// </summary>
    public enum State
    {
        Inactive = 0,
        Idle,
        Move,
        Attack,
        Die,
        FadeOut,
        Vanish,
        StoreShow,
        Teleporting,
    }

    /// <summary>
    /// FixFootPoint reads this to decide where the foot marker is placed: on the actor, on the held
    /// mouse point, or on the last drawn waypoint.
    /// </summary>
    public enum FootPointFollowState
    { 
        MOUSE,
        CHARACTER,
        SELECT_POINT
    }
    /// <summary>
    /// Cached BaseCharacterAi, assigned in Start and again in Event_InitActorAttr. It is null
    /// before those run, so OnApplyDamageSub, RecoutMaxHp and others test it before use.
    /// </summary>
    BaseCharacterAi bca;

    /// <summary>
    /// Sentinel for "no position". It marks an empty user select point and empty waypoint lists,
    /// parks vanished actors, and is where new equipment is spawned. Unity's Vector3 == is
    /// approximate, so code compares against it with == and !=.
    /// </summary>
    public static Vector3 INVALID_POS = new Vector3(0, -1000000, 0);

    /// <summary>
    /// Bounds for AvoidProcess. The detour time starts at 0.5 s and grows by 0.1 s per consecutive
    /// avoidance, clamped to 0.5–2.0 s.
    /// </summary>
    public static float AvoidTimeMin = 0.5f;
    public static float AvoidTimeMax = 2.0f;

    /// <summary>
    /// The detour angle starts at 45 degrees and grows by 10 per consecutive avoidance, clamped to
    /// 45–120 degrees.
    /// </summary>
    public static int AvoidAngleMin = 45;
    public static int AvoidAngleMax = 120;
    /// <summary>
    /// Colours of the drawn path line, white at half alpha while shown and 0.1 alpha while hidden,
    /// swapped by ShowLineRender and HideLineRender.
    /// </summary>
    private static Color LineRednerShowColor = new Color(1, 1, 1, 0.5f);
    private static Color LineRednerHideColor = new Color(1, 1, 1, 0.1f);

    /// <summary>
    /// Position cached in Awake and at the start of each unpaused Update. Distance checks,
    /// avoidance, shadow placement and mesh rebuilding read LastPos rather than transform.position,
    /// so they see this frame's start position.
    /// </summary>
    private Vector3 m_lastPos = Vector3.zero;
    public Vector3 LastPos
    {
        get
        {
            return m_lastPos;
        }
        set
        {
            m_lastPos = value;
        }
    }

    public String m_EnemyIcon = "Indicator_Dog";

    public GameObject m_meshPrefab = null;
    public GameObject m_meshTorso = null;
    private GameObject m_MeshObject = null;
    public GameObject MeshObject
    {
        get
        {
            return m_MeshObject;
        }
        set
        {
            m_MeshObject = value;
        }
    }

    public int m_InitDataId = -1;

    //Audio
    private AudioSource m_audioSource = null;
    public AudioClip m_attackAudio = null;
    public AudioClip m_moveAudio = null;
    public AudioClip m_hurtAudio = null;
    public AudioClip m_dieAudio = null;
    public Global.CharIndex m_characterType = 0;

    //Action    
    public int m_level = 1;
    public float m_exp = 0;
    public string m_name = null;
    private bool m_acotrInReLive = false;   

    /// <summary>
    /// Current HP behind the Hitpoint property. m_lastHp is the value last synchronised by
    /// NetWorkCheckHpChange, so an HP RPC goes out only when the two differ.
    /// </summary>
    protected float m_curHp;
    protected float m_lastHp;

    //Move
    public string CharacterHpIcon
    {
        get
        {
            return m_EnemyIcon;
        }
    }

    /// <summary>
    /// Spawn position taken from LastPos in Start, together with its screen projection through
    /// Camera.main. GetBornPos and GetBornScreenPos expose them.
    /// </summary>
    private Vector3 m_bronPos = Vector3.zero;
    private Vector3 m_bronPosInScreen = Vector3.zero;

    private AIFollow m_AIFollow = null;
    public Transform m_moveTargetAstar = null;
    private Vector3 m_targetMovePositionAstar = Vector3.zero;
    /// <summary>
    /// The setter replaces y with the actor's current height, so the target lies in its horizontal
    /// plane. For example, setting (5, 9, 3) while LastPos.y is 0 stores (5, 0, 3). AvoidProcess
    /// measures distance from here and rotates the vector toward it.
    /// </summary>
    public Vector3 TargetMovePosition
    {
        get
        {
            return m_targetMovePositionAstar;
        }
        set
        {
            m_targetMovePositionAstar = new Vector3(value.x, LastPos.y, value.z);
        }
    }
    /// <summary>
    /// Detour point chosen by AvoidProcess. IsAvoidCharacter stays true until countAvoidTime ends,
    /// and IsLastAvoidIsLeft keeps the side used so the next detour can repeat it when both sides
    /// are blocked.
    /// </summary>
    private Vector3 m_AvoidCharacterPos = Vector3.zero;
    public Vector3 AvoidCharacterPos
    {
        get
        {
            return m_AvoidCharacterPos;
        }
        set
        {
            m_AvoidCharacterPos = value;            
        }
    }
    private bool m_IsAvoidCharacter = false;
    public bool IsAvoidCharacter
    {
        get
        {
            return m_IsAvoidCharacter;
        }
        set
        {
            m_IsAvoidCharacter = value;
        }
    }
    private bool m_lastAvoidIsLeft = true;
    public bool IsLastAvoidIsLeft
    {
        get
        {
            return m_lastAvoidIsLeft;
        }
        set
        {
            m_lastAvoidIsLeft = value;
        }
    }
    
    /// <summary>
    /// AvoidProcess writes the base points of the left and right probe capsules here.
    /// </summary>
    public Vector3 m_debugPos = Vector3.zero;
    public Vector3 m_debugPos1 = Vector3.zero;
    public GameObject m_ActorShadowCamera = null;
    public GameObject m_ActorShadow = null;

    /// <summary>
    /// Cleared whenever SetUserSelectTarget receives a target or SetUserSelectPoint receives a real
    /// point.
    /// </summary>
    private bool m_CantFindTheWayToPoint = false;
    public bool CantFindTheWayToPoint
    {
        set
        {
            m_CantFindTheWayToPoint = value;
        }
        get
        {
            return m_CantFindTheWayToPoint;
        }
    }
    /// <summary>
    /// Waypoints drawn by dragging, stored in world space. The list stays null until
    /// InitSelectPointList runs, and every accessor tests for null and returns INVALID_POS or false
    /// in that case.
    /// </summary>
    private List<Vector3> m_selectPointList = null;
    /// <summary>
    /// CantFindTheWayScale exposes this value read-only; nothing here changes it from 3.
    /// </summary>
    private float m_cantFindTheWayScale = 3;
    public float CantFindTheWayScale
    {
        get
        {
            return m_cantFindTheWayScale;
        }
    }
    /// <summary>
    /// IsUserDragMove needs both this flag and m_isUserTempDragMove to be true. SetTempDragMove
    /// toggles only the second one.
    /// </summary>
    public bool m_isUserDragMove = true;
    private bool m_isUserTempDragMove = true;
    /// <summary>
    /// Mouse point stored by SetFootPointFollowState. FixFootPoint moves the foot marker there
    /// while FIRE is held.
    /// </summary>
    private Vector3 m_mbPoint = Vector3.zero;
    private LineRenderer m_lineRenderer = null;
    /// <summary>
    /// Consecutive avoidances, used to widen the detour angle and time. It wraps to 0 after passing
    /// 5 and is reset when the actor is stopped.
    /// </summary>
    private int m_avoidCount = 0;
    /// <summary>
    /// Backed by m_completeFindPath, which is declared further down and starts true. SetActorStop
    /// sets it true when stopping and false when resuming movement.
    /// </summary>
    public bool CompleteFindPath
    {
        get
        {
            return m_completeFindPath;
        }
        set
        {
            m_completeFindPath = value;
        }
    }   

    //Equipment
    public string m_defaultWeaponA = null;
    public string m_defaultWeaponB = null;
    public string m_defaultArmorHat = null;
    public string m_defaultArmorUpper = null;
    public string m_defaultArmorPants = null;
    /// <summary>
    /// Parallel arrays: slot i of m_equipList is the Equipment component of the object in slot i of
    /// m_equipObjectList. ChangeEquip replaces both together, and GetActorAttr skips empty slots.
    /// </summary>
    private Equipment[] m_equipList = new Equipment[(int)EquipEnum.Num];
    private GameObject[] m_equipObjectList = new GameObject[(int)EquipEnum.Num];

    //Skill
    private Transform m_weaponTransform = null;
    private Transform m_headTransform = null;
    private List<Skill> m_skillList = new List<Skill>();
    /// <summary>
    /// Fixed-length array allocated in Awake. Null entries are free slots. AddBuff fills and evicts
    /// them, and BuffCare and GetActorAttr scan them in index order.
    /// </summary>
    private Buff[] m_buffList;
    /// <summary>
    /// Skill taken from the current weapon's prefab by ChangeEquip. GetActorAttr applies it after
    /// the equipped skills and before the trinket skill.
    /// </summary>
    private Skill m_weaponSkill = null;
    private Skill m_trinketSkill = null;

    // Actor
    private State m_state = State.Idle;
    public State ActorState
    {
        get
        {
            return m_state;
        }
        set
        {
            ChangeActorState(value);
        }
    }
    public GameObject m_MeshObjectActorShadow = null;

    //combat
    public float m_fadeOutTime = 2.0f;

    // combo/dizzy
    public bool m_canDizzy = true;

    /// <summary>
    /// Time.time of the last hurt effect spawned. PlayHurtEffect uses it to allow at most one
    /// effect per second.
    /// </summary>
    private float m_HurtTime = 0.0f;
    // immortal
    private float m_immortalTimer = 0.0f;
    /// <summary>
    /// Length of the invulnerability given to a character after a hit that does not kill it.
    /// </summary>
    private float m_immortalTime = 1.5f;
    /// <summary>
    /// When true, UpdateImmortal blinks the renderers and HP bar while the timer runs.
    /// </summary>
    private bool m_immortalFlash = true;
    private bool m_hideHpBar = false;

    /// <summary>
    /// Frame counter. Non-character actors refresh m_objectInAttackRadius only on frames where the
    /// count is a multiple of 5.
    /// </summary>
    private int checkAttackRadiusCount = 0;
    private List<GameObject> m_objectInAttackRadius = new List<GameObject>();
    /// <summary>
    /// Remaining attack cooldown in seconds. Update subtracts deltaTime with no lower floor, so it
    /// goes negative, and IsAttackCoolDown reports ready at 0 or below.
    /// </summary>
    private float m_curAttackInterval = 0;

    [HideInInspector]
    public GameObject m_UserSelectTarget = null;
    /// <summary>
    /// Previous target, compared against the new one to decide whether a network retarget RPC is
    /// needed.
    /// </summary>
    private GameObject m_UserLastSelectTarget = null;
    [HideInInspector]
    public Vector3 m_UserSelectPoint = INVALID_POS;
    [HideInInspector]
    public List<float> m_lastAnimSpeed = null;
    [HideInInspector]
    public bool m_invalid = false;
    public bool m_isBlueprintActor = false;
    private bool m_actorMoveStop = false;
    /// <summary>
    /// IsDoubleClickLeftMouse compares Time.time against this with a 0.3 s window.
    /// </summary>
    private float m_lastClickTime = 0;
    private FootPointFollowState m_fbFollowState = FootPointFollowState.CHARACTER;

    /// <summary>
    /// Energy orb skill created on the first UseEnergyOrb call and reused afterwards.
    /// </summary>
    private EnergyOrbSkill EnergyOrb = null;

    public GameObject m_dodgeShieldPrefab = null;
    /// <summary>
    /// Shield effect spawned on the first successful dodge. Each Update then moves it to LastPos.
    /// </summary>
    private GameObject m_dodgeShield = null;
    //network
    public NetWorkCharacterInitData CharacterInitData = null;

    /// <summary>
    /// Transition handler. It returns without effect when the state does not change, and it assigns
    /// m_state only after the switch, so each case still sees the previous state in m_state. Vanish
    /// parks the actor and clears it as anyone's target, and Teleporting hides every renderer for
    /// 0.1 s.
    /// </summary>
    public void ChangeActorState(State state)
    {
        if (state != m_state)
        {
            switch (state)
            {
                case State.Attack:
                    ChangeActorStateToAttack();
                    break;
                case State.Move:
                    ChangeActorStateToMove();
                    break;
                case State.Idle:
                    ChangeActorStateToIdle();

                    // m_state still holds the old state here. Leaving Attack for Idle with a
                    // continuous attack type plays the attack-end animation, which other
                    // transitions do not get.
                    if (this.m_state == State.Attack)
                    {
                        if (this.bca.m_attackType == BaseCharacterAi.AttackType.Continous_Buff ||
                            this.bca.m_attackType == BaseCharacterAi.AttackType.Continous_Attack)
                        {
                            AnimationManager.PlayAnimation(this.transform, Global.Animation_Attack_End);
                        }    
                    }
                    break;
                case State.Vanish:
                    // Moving the actor to the far-below sentinel takes it out of play without
                    // destroying it.
                    transform.position = INVALID_POS;

                    // An enemy can be targeted by characters and a character by enemies, so the
                    // opposing side's list is scanned. Any living actor whose chosen target is
                    // this object loses that target.
                    List<GameObject> targetList = null;
                    if (gameObject.tag == Global.ENEMY_TAG)
                    {
                        targetList = LevelInfo.Active.m_currentCharObjects;
                    }
                    else
                    {
                        targetList = LevelInfo.Active.m_currentEnemyObjects;
                    }

                    foreach (GameObject characterObject in targetList)
                    {
                        if (Global.IsLivingObject(characterObject))
                        {
                            Actor character = characterObject.GetComponent<Actor>();
                            if (character.GetUserSelectTarget() == gameObject)
                            {
                                character.SetUserSelectTarget(null);
                            }
                        }
                    }
                    break;
                case State.Teleporting:
                    SetInvisible();
                    // TeleportEnd runs by name 0.1 s later. It turns the renderers back on and
                    // returns the actor to Idle through the property.
                    Invoke("TeleportEnd", 0.1f);
                    break;
            }

            m_state = state;
        }
    }

    /// <summary>
    /// Disables the Renderer components found on this object and its active children, which hides
    /// the whole model. TeleportEnd re-enables the ones found by the same search.
    /// </summary>
    public void SetInvisible()
    {
        Renderer[] allRenderer = GetComponentsInChildren<Renderer>();
        foreach (Renderer allrend in allRenderer)
        {
            allrend.enabled = false;
        }
    }

    public void TeleportEnd()
    {
        Renderer[] allRenderer = GetComponentsInChildren<Renderer>();
        foreach (Renderer allrend in allRenderer)
        {
            allrend.enabled = true;
        }

        ActorState = State.Idle;
    }

    public void ChangeActorStateToIdle()
    {
        if (this.gameObject.tag == Global.ENEMY_TAG)
        {
        }
    }

    public void ChangeActorStateToMove()
    {
        if (this.gameObject.tag == Global.ENEMY_TAG)
        {
        }
    }

    public void ChangeActorStateToAttack()
    {
        if (this.gameObject.tag == Global.ENEMY_TAG)
        {
        }
    }

    /// <summary>
    /// Stops or resumes movement, and does nothing when the flag already has the requested value.
    /// Stopping closes target search, marks the path complete, drops a character's bare select
    /// point, goes Idle, tells AIFollow to Stay and clears avoidance and drawn waypoints. Resuming
    /// copies a character's select point into TargetMovePosition, restarts search, enters Move and
    /// gives characters the Walk command.
    /// </summary>
    public void SetActorStop(bool value)
    {
        if (m_actorMoveStop == value)
        {
            return;
        }
        // The flag is stored before the side effects, so a nested call with the same value, such
        // as SetUserSelectPoint calling back with false, stops at the guard above.
        m_actorMoveStop = value;      
        if (value)
        {
            CloseTargetSearch();
            CompleteFindPath = true;
            if (gameObject.tag == Global.CHARACTER_TAG)
            {
                // A character keeps an explicit target object when stopped, but a plain ground
                // point is cleared so it does not resume toward it later.
                if (GetUserSelectTarget() == null)
                {
                    SetUserSelectPoint(INVALID_POS);
                }
            }
            ActorState = State.Idle;           
            this.SetMoveState(AIFollow.Command.Stay);
            m_avoidCount = 0;
            ClearSelectPointList();
        }
        else
        {     
            if (gameObject.tag == Global.CHARACTER_TAG)
            {
                // For characters the user's point becomes the path target, flattened by the
                // TargetMovePosition setter. Enemies keep whatever target their AI set.
                TargetMovePosition = GetUserSelectPoint();
            }            
            StarTargetSearch();
            CompleteFindPath = false;
            ActorState = State.Move;
            // Only character types receive the Walk command here; an enemy's AIFollow command is
            // left as it was.
            if (m_characterType < Global.CharIndex.CharNum)
            {
                this.SetMoveState(AIFollow.Command.Walk);
            }
        }
    }

    public bool IsActorMoveStop()
    {
        return m_actorMoveStop;
    }

    /// <summary>
    /// FadeOut and StoreShow count as dead, so damage, heal and death calls ignore actors in those
    /// states too.
    /// </summary>
    public bool IsDead()
    {
        return ActorState == State.Die || ActorState == State.FadeOut || ActorState == State.StoreShow;
    }

    public bool IsTeleporting()
    {
        return ActorState == State.Teleporting;
    }

    public bool IsVanishing()
    {
        return ActorState == State.Vanish;
    }

    public void Vanish()
    {
        ActorState = State.Vanish;
    }

    /// <summary>
    /// Stores the new target and keeps the old one for change detection. A dead Actor is replaced
    /// by null, while objects without an Actor are accepted as they are. A target always clears the
    /// select point, and then the network check may send an RPC.
    /// </summary>
    public void SetUserSelectTarget(GameObject target)
    {
        m_UserLastSelectTarget = m_UserSelectTarget;
        if (target)
        {
            Actor actor = target.GetComponent<Actor>();
            if (actor && actor.IsDead())
            {
                target = null;
            }
        }
        m_UserSelectTarget = target;
        m_UserSelectPoint = INVALID_POS;
        if (m_UserSelectTarget != null)
        {
            CantFindTheWayToPoint = false;
        }
        NetWorkCheckCharacterChangeTraget();
    }
    /// <summary>
    /// Sends an RPC only in network games, when the target changed, when this view is owned
    /// locally, and when the new target has a network view. Clearing the target to null is not
    /// replicated.
    /// </summary>
    public void NetWorkCheckCharacterChangeTraget()
    {
        if (Global.IsNetWork && m_UserLastSelectTarget != m_UserSelectTarget
            && networkView && networkView.isMine
            && m_UserSelectTarget && m_UserSelectTarget.networkView)
        {            
            CallSetCharacterTraget(m_UserSelectTarget.networkView.viewID);
        }
    }

    /// <summary>
    /// Sets a ground destination and drops any target object. A real point resumes movement through
    /// SetActorStop(false), which copies it into TargetMovePosition for characters. INVALID_POS
    /// only clears the point and does not stop the actor.
    /// </summary>
    public void SetUserSelectPoint(Vector3 selectPoint)
    {
        m_UserSelectPoint = selectPoint;
        m_UserSelectTarget = null;
        if (selectPoint != INVALID_POS)
        {
            SetActorStop(false);
            CantFindTheWayToPoint = false;
        }
    }

    public GameObject GetUserSelectTarget()
    {
        return m_UserSelectTarget;
    }

    public Vector3 GetUserSelectPoint()
    {
        return m_UserSelectPoint;
    }

    /// <summary>
    /// Treats a call within 0.3 s of m_lastClickTime as a double click. For example, a last click
    /// at 10.00 and Time.time 10.25 gives true, while 10.31 gives false.
    /// </summary>
    public bool IsDoubleClickLeftMouse()
    {
        if ((Time.time - m_lastClickTime) < 0.3)
        {//Duble click
            return true;
        }
        return false;
    }

    /// <summary>
    /// Raw current HP. The damage and heal methods subtract and add here, and OnApplyHeal caps it
    /// at the effective MaxHp.
    /// </summary>
    public float Hitpoint
    {
        get { return m_curHp; }
        set { m_curHp = value; }
    }

    private Vector3 m_lastActorPosition = Vector3.zero;
    public Vector3 LastActorPosition
    {
        get
        {
            return m_lastActorPosition;
        }
        set
        {
            m_lastActorPosition = value;
        }
    }

    /// <summary>
    /// Caches AIFollow, prepares network data and loads skills, then sizes the buff array by actor
    /// type and seeds LastPos. NetWorkAwake must come before LoadCharacterSkills, because a network
    /// owner writes skill IDs into CharacterInitData while loading.
    /// </summary>
    public void Awake()
    {
        m_AIFollow = GetComponent(typeof(AIFollow)) as AIFollow;

        if (Global.IsNetWork)
        {
            NetWorkAwake();
        }

        LoadCharacterSkills();
        if (m_characterType < Global.CharIndex.CharNum)
        {
            m_buffList = new Buff[BUFF_CHARACTER_MAX_NUM];
        }
        else
        {
            m_buffList = new Buff[BUFF_ENEMY_MAX_NUM];
        }
        LastPos = transform.position;
    }

    /// <summary>
    /// Character types from Gunner through Warrior read level and experience from the saved player
    /// info, while other actors keep their inspector values. In network play only the owning peer
    /// applies them, and the owner also records the level for replication. A remote character
    /// returns early and is initialised later through RPC_EventCharacterInitCharacterHp. Experience
    /// is truncated to int.
    /// </summary>
    public void InitActorAttr()
    {
        if (m_characterType >= Global.CharIndex.Gunner && m_characterType <= Global.CharIndex.Warrior)
        {
            m_level = DataCache.CurrentPlayerInfo.GetCharacterLevel((int)m_characterType);
            m_exp = DataCache.CurrentPlayerInfo.m_charExp[(int)m_characterType];
            if (Global.IsNetWork)
            {
                if (networkView.isMine)
                {
                    SetCharacterEventCharacterLevel(m_level);
                }
                else
                {
                    return;
                }
            }
        }

        if (Global.IsNetWork)
        {
            if (networkView.isMine)
            {
                Event_InitActorAttr(m_level, (int)m_exp);
            }
        }
        else
        {
            Event_InitActorAttr(m_level, (int)m_exp);
        }
        
    }
    /// <summary>
    /// Recomputes base max HP, attack and defence for the given level from the AI's tables, and the
    /// drop amount for enemies. If a table gives 0 or less, or -1 or less for defence, the previous
    /// value is kept. For example, if GetBasicMaxHp(3) returns 0, m_hp stays unchanged. Level and
    /// experience are stored only when an AI component exists.
    /// </summary>
    public void Event_InitActorAttr(int level, int exp)
    {
        bca = GetComponent<BaseCharacterAi>();
        if (bca)
        {
            // initialize the foot point follow state
            m_fbFollowState = FootPointFollowState.CHARACTER;

            float oldMaxHp = m_hp;
            m_hp = bca.GetBasicMaxHp(level);
            if (m_hp <= 0)
            {
                m_hp = oldMaxHp;
            }

            float oldAttackPower = m_attackPower;
            m_attackPower = bca.GetBasicAttack(level);
            if (m_attackPower <= 0)
            {
                m_attackPower = oldAttackPower;
            }

            float oldDefence = m_defence;
            m_defence = bca.GetBasicDefence(level);
            // Defence uses a lower cutoff than the other stats, so a defence of 0 or any value
            // above -1 from the table is accepted.
            if (m_defence <= -1)
            {
                m_defence = oldDefence;
            }

            if (bca is Enemy)
            {
                Enemy enemy = (Enemy)bca;
                int old_Drop = enemy.m_drop;
                enemy.m_drop = enemy.GetDrop(level);
                if (enemy.m_drop <= 0)
                {
                    enemy.m_drop = old_Drop;
                }
            }

            m_level = level;
            m_exp = exp;
        }
    }

    /// <summary>
    /// Aligns the synchronised HP with the current HP so the next LateUpdate does not send an HP
    /// RPC for this change.
    /// </summary>
    public void InitLastHp()
    {
        m_lastHp = m_curHp;
    }

    /// <summary>
    /// Re-reads base max HP for the current level. Unlike Event_InitActorAttr, it stores the table
    /// value without any fallback.
    /// </summary>
    public void RecoutMaxHp()
    {
        if (bca)
        {        
            m_hp = bca.GetBasicMaxHp(m_level);
        }
    }

    /// <summary>
    /// Fetches the AI before InitActorAttr, because Event_InitActorAttr needs it. It then clears
    /// the select point and stops the actor, which runs the stop branch because m_actorMoveStop
    /// starts false. The born position comes from LastPos, set in Awake, and is projected through
    /// Camera.main. In network play it seeds interpolation and asks the other peers to register
    /// this actor.
    /// </summary>
    public void Start()
    {
        bca = GetComponent<BaseCharacterAi>();
        InitActorAttr();

        SetUserSelectPoint(INVALID_POS);
        SetActorStop(true);

        m_bronPos = LastPos;

        m_bronPosInScreen = Camera.main.WorldToScreenPoint(m_bronPos);

        SetUserSelectCircleActive(false);

        m_HurtTime = 0;

        if (Global.IsNetWork)
        {
            CallInitNetworkInterpolatedTransformState();
            CallAddActorToList();
        }
    }

    public Vector3 GetBornPos()
    {
        return m_bronPos;
    }
    public Vector3 GetBornScreenPos()
    {
        return m_bronPosInScreen;
    }

    private bool m_completeFindPath = true;
    public void SetUserSelectCircleActive(bool active)
    {
    }
    public void SetUserSelectCirclePos(Vector3 pos)
    {
    }

    public AIFollow.Command MoveState()
    {
        return m_AIFollow.command;
    }

    /// <summary>
    /// Changes the AIFollow command and calls ChangeAnimation only when the command actually
    /// differs, so repeated calls do not restart the animation. It does nothing when there is no
    /// AIFollow.
    /// </summary>
    public void SetMoveState(AIFollow.Command state)
    {
        if (m_AIFollow && m_AIFollow.command != state)
        {
            m_AIFollow.command = state;
            m_AIFollow.ChangeAnimation();
        }
    }

    public AIFollow GetAiFollow()
    {
        return m_AIFollow;
    }
    public Seeker GetSeeker()
    {        
        return m_AIFollow.GetSeeker;
    }

    public void StartFindPath()
    {
        if (m_AIFollow)
        {
            m_AIFollow.StartFindPath();
        }
        else
        {
            Debug.Log("StartFindPath : m_AIFollow == null");
        }
    }

    public void StopFindPath()
    {
        if (m_AIFollow)
        {
            m_AIFollow.StopFindPath();
        }
        else
        {
            Debug.Log("StopFindPath : m_AIFollow == null");
        }
    }

    public void StarTargetSearch()
    {
        if (m_AIFollow)
        {
            m_AIFollow.StarTargetSearch();
        }
        else
        {

        }
    }

    public void CloseTargetSearch()
    {
        if (m_AIFollow)
        {
            m_AIFollow.CloseTargetSearch();
        }
        else
        {

        }        
    }

    /// <summary>
    /// Attack power with every modifier GetActorAttr applies, including the duel multiplier.
    /// </summary>
    public float GetDamage()
    {
        return GetActorAttr(AttributeEnum.AttackPower);
    }

    /// <summary>
    /// Effective stat for attrEnum. The base value gets equipment bonuses added, Extra multipliers
    /// for MaxHp, AttackPower and AttackInterval, then buffs, skills, the weapon skill and the
    /// trinket skill in that order, and finally ×4 on attack power in a duel. For example, base
    /// attack 100 with equipment +20 and +10 gives 130; ExtraAttackPower 0.2 makes it 156; a buff
    /// adding 15.6 gives 171.6; and a duel makes it 686.4.
    /// </summary>
    public float GetActorAttr(AttributeEnum attrEnum)
    {
        float baseAttr = 0;
        float resultAttr = 0;
     
        switch (attrEnum)
        {
            case AttributeEnum.MaxHp: baseAttr = MaxHitpoint; break;
            case AttributeEnum.Defence: baseAttr = Defence; break;
            case AttributeEnum.AttackPower: baseAttr = AttackPower; break;
            case AttributeEnum.MoveSpeed: baseAttr = MoveSpeed; break;
            case AttributeEnum.RotateSpeed: baseAttr = RotationSpeed; break;
            case AttributeEnum.AttackInterval: baseAttr = AttackInterval; break;
            case AttributeEnum.AttackRadius:
                baseAttr = AttackRadius;
                // In a duel the attack radius base grows by 10 before any modifier, so bonuses
                // that scale with the base see the larger value.
                if (Duel.Active)
                {
                    baseAttr += 10;
                }
                break;
            case AttributeEnum.Ac: baseAttr = Ac; break;
            case AttributeEnum.AlarmRadius: baseAttr = AlarmRadius; break;
            case AttributeEnum.CriticalRate: baseAttr = m_criticalRate; break;
            case AttributeEnum.CriticalDamage: baseAttr = m_criticalDamage; break;
            case AttributeEnum.DodgeRate: baseAttr = m_dodgeRate; break;
            case AttributeEnum.HitRate: baseAttr = m_hitRate; break;
            case AttributeEnum.ExtraHp: baseAttr = m_extraHp; break;
            case AttributeEnum.ExtraAttackPower: baseAttr = m_extraAttackPower; break;
            case AttributeEnum.ExtraAttackSpeed: baseAttr = m_extraAttackSpeed; break;
            case AttributeEnum.Shield: baseAttr = m_shield; break;
        }
        
        resultAttr = baseAttr;

        // Every item receives the same base value rather than the running total, so equipment
        // bonuses do not compound. Two items each adding 10% of a base of 100 give 120.
        foreach (Equipment equip in m_equipList)
        {
            if (equip)
            {
                float v = equip.CalculationAttr(baseAttr, attrEnum);
                resultAttr = resultAttr + v;
            }
        }      
        // These multipliers call GetActorAttr on the Extra attributes. Those fall through this
        // second switch, so the recursion stops one level down, and the Extra values themselves go
        // through equipment, buffs and skills. An ExtraAttackSpeed of 0.25 turns a 1.0 s interval
        // into 0.75 s.
        switch (attrEnum)
        {
            case AttributeEnum.MaxHp: resultAttr *= (1 + GetActorAttr(AttributeEnum.ExtraHp)); break;
            case AttributeEnum.AttackPower: resultAttr *= (1 + GetActorAttr(AttributeEnum.ExtraAttackPower)); break;
            case AttributeEnum.AttackInterval: resultAttr *= (1 - GetActorAttr(AttributeEnum.ExtraAttackSpeed)); break;
        }     

        // Buffs and the skill steps below receive the running result, so their percentage effects
        // compound on everything applied before them.
        foreach (Buff buff in m_buffList)
        {
            if (buff)
            {
                float v = buff.CalculationAttr(resultAttr, attrEnum);
                resultAttr = resultAttr + v;
            }
        }

        foreach(Skill skill in m_skillList)
        {
            if (skill)
            {
                float v = skill.CalculationAttr(resultAttr, attrEnum);
                resultAttr = resultAttr + v;
            }
        }

        if (m_weaponSkill)
        {
            float v = m_weaponSkill.CalculationAttr(resultAttr, attrEnum);
            resultAttr = resultAttr + v;
        }

        if (m_trinketSkill)
        {
            float v = m_trinketSkill.CalculationAttr(resultAttr, attrEnum);
            resultAttr = resultAttr + v;
        }

        // The duel multiplier comes last, so it scales all the attack-power bonuses above.
        if (Duel.Active && attrEnum == AttributeEnum.AttackPower)
        {
            resultAttr *= 4;
        }

        return resultAttr;
    }

    /// <summary>
    /// Raw stat with no equipment, buffs, skills or duel adjustments. InAttackRadius uses it to
    /// give non-character actors their unmodified radius.
    /// </summary>
    public float GetActorAttrOnlyBase(AttributeEnum attrEnum)
    {
        float baseAttr = 0;
        float resultAttr = 0;        

        switch (attrEnum)
        {
            case AttributeEnum.MaxHp: baseAttr = MaxHitpoint; break;
            case AttributeEnum.Defence: baseAttr = Defence; break;
            case AttributeEnum.AttackPower: baseAttr = AttackPower; break;
            case AttributeEnum.MoveSpeed: baseAttr = MoveSpeed; break;
            case AttributeEnum.RotateSpeed: baseAttr = RotationSpeed; break;
            case AttributeEnum.AttackInterval: baseAttr = AttackInterval; break;
            case AttributeEnum.AttackRadius: baseAttr = AttackRadius; break;
            case AttributeEnum.Ac: baseAttr = Ac; break;
            case AttributeEnum.AlarmRadius: baseAttr = AlarmRadius; break;
            case AttributeEnum.CriticalRate: baseAttr = m_criticalRate; break;
            case AttributeEnum.CriticalDamage: baseAttr = m_criticalDamage; break;
            case AttributeEnum.DodgeRate: baseAttr = m_dodgeRate; break;
            case AttributeEnum.HitRate: baseAttr = m_hitRate; break;
            case AttributeEnum.ExtraHp: baseAttr = m_extraHp; break;
            case AttributeEnum.ExtraAttackPower: baseAttr = m_extraAttackPower; break;
            case AttributeEnum.ExtraAttackSpeed: baseAttr = m_extraAttackSpeed; break;
            case AttributeEnum.Shield: baseAttr = m_shield; break;
        }

        resultAttr = baseAttr;
     
        return resultAttr;
    }

    /// <summary>
    /// Base stat plus the equipment bonuses, each computed from the raw base as in GetActorAttr,
    /// with no Extra multipliers, buffs or skills.
    /// </summary>
    public float GetActorAttrWithEquipment(AttributeEnum attrEnum)
    {
        float baseAttr = GetActorAttrOnlyBase(attrEnum);
        float resultAttr = baseAttr;

        foreach (Equipment equip in m_equipList)
        {
            if (equip)
            {
                float v = equip.CalculationAttr(baseAttr, attrEnum);
                resultAttr = resultAttr + v;
            }
        }       

        return resultAttr;
    }

    /// <summary>
    /// Adds each item's component bonus on top of the equipment-inclusive value. For example, a
    /// base of 100 and an item adding 20 give 120, and the component bonuses are computed from 120.
    /// </summary>
    public float GetActorAttrWithComponent(AttributeEnum attrEnum)
    {
        float baseAttr = GetActorAttrWithEquipment(attrEnum);
        float resultAttr = baseAttr;

        foreach (Equipment equip in m_equipList)
        {
            if (equip)
            {
                float v = equip.CalculateComponentAttr(baseAttr, attrEnum);
                resultAttr = resultAttr + v;
            }
        }

        return resultAttr;
    }

    /// <summary>
    /// Fraction of effective max HP that is missing. Max 200 with 150 HP gives 0.25. A max of 0
    /// divides by zero, which in float arithmetic gives infinity or NaN rather than an exception.
    /// </summary>
    public float LostHpProportion()
    {
        float maxHp = GetActorAttr(AttributeEnum.MaxHp);
        return (maxHp - Hitpoint) / maxHp;
    }

    /// <summary>
    /// Builds a Resources path and loads the prefab, which is null when no asset exists at that
    /// path. Enemy weapons come from one shared enemy folder, and character weapons from a folder
    /// named by CharString for the type. All three armor slots load the same template, and
    /// ChangeEquip then sets the visible armor through the generator. A slot outside the switch
    /// loads the name unchanged.
    /// </summary>
    static public GameObject GetEquipPerfabObject(string equipment, EquipEnum eEnum, Global.CharIndex characterType)
    {
        if (characterType >= Global.CharIndex.CharNum && eEnum == EquipEnum.Weapon)
        {
            equipment = "Character_Equipment/Weapon/enemy/" + equipment;
        }
        else
        {
            switch (eEnum)
            {
                case EquipEnum.Weapon:
                    equipment = "Character_Equipment/Weapon/" + Global.CharString[(int)characterType] + "/" + equipment;
                    break;
                case EquipEnum.Hat:
                    equipment = "Character_Equipment/Armor/armor_template";
                    break;
                case EquipEnum.Upper:
                    equipment = "Character_Equipment/Armor/armor_template";
                    break;
                case EquipEnum.Pants:
                    equipment = "Character_Equipment/Armor/armor_template";
                    break;
            }
        }

        GameObject EquipPref = Resources.Load(equipment, typeof(GameObject)) as GameObject;

        return EquipPref;
    }

    /// <summary>
    /// Same lookup, using this actor's own character type.
    /// </summary>
    public GameObject GetEquipPerfabObject(string equipment, EquipEnum eEnum)
    {
        return GetEquipPerfabObject(equipment, eEnum, m_characterType);
    }

    /// <summary>
    /// Loads a prefab under the Skill folder of Resources.
    /// </summary>
    static public GameObject GetSkillPerfabObject(string skill)
    {
        skill = "Skill/" + skill;
        GameObject SkillPref = Resources.Load(skill, typeof(GameObject)) as GameObject;

        return SkillPref;
    }

    /// <summary>
    /// Loads a prefab under the Component folder of Resources. OnApplyDamageSub and the network
    /// create-equipment RPCs use it to turn component names back into EquipComponent prefabs.
    /// </summary>
    static public GameObject GetComponentPerfabObject(string component)
    {
        component = "Component/" + component;
        GameObject CompPref = Resources.Load(component, typeof(GameObject)) as GameObject;

        return CompPref;
    }

    /// <summary>
    /// Equips an item with a component and level given by the caller, used when those come from a
    /// replicated message rather than from the local player's data. The equipment id passed on is
    /// 0. Empty names are ignored.
    /// </summary>
    public void ChangeEquipWithComponentData(string equipment, EquipEnum eEnum, bool isNeedChangeData, EquipComponent comp, int comLevel)
    {
        if (string.IsNullOrEmpty(equipment))
        {
            return;
        }        

        GameObject EquipPref = GetEquipPerfabObject(equipment, eEnum);

        ChangeEquip(EquipPref, equipment, eEnum, isNeedChangeData, 0, comp, comLevel);
    }

    /// <summary>
    /// Equips by name, looking up the component and its level from the local player's data for the
    /// four real slots. An empty name leaves the slot unchanged.
    /// </summary>
    public void ChangeEquip(string equipment, EquipEnum eEnum, bool isNeedChangeData = false, int equipId = 0)
    {
        if (string.IsNullOrEmpty(equipment))
        {
            return;
        }
        EquipComponent comp = null;
        int comLevel = 0;
        if (eEnum >= EquipEnum.Weapon && eEnum <= EquipEnum.Pants)
        {
            EquipComponent.GetMyComponentTypeAndLevel(equipment, eEnum, ref comp, ref comLevel);
        }        

        GameObject EquipPref = GetEquipPerfabObject(equipment, eEnum);        

        ChangeEquip(EquipPref, equipment, eEnum, isNeedChangeData, equipId, comp, comLevel);
    }

    /// <summary>
    /// Offers the care request to each equipped skill in order and stops at the first that handles
    /// it. That skill may have rewritten param through the ref argument.
    /// </summary>
    public bool ActorSkillCare(Skill.SkillCareEnum careType, ref float[] param)
    {
        for (int skillIdx = 0; skillIdx < GetSkillNum(true); skillIdx++)
        {
            Skill skill = GetSkill(skillIdx);
            if (skill && skill.SkillCare(careType, ref param))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Installs a prefab into a slot. When the slot already holds an object with the same name,
    /// only its data is reinitialised with equipId. Otherwise the old Equipment and its object are
    /// destroyed, and the new one is instantiated at the sentinel, renamed, owned by this actor,
    /// given its component and level, and initialised. A null prefab leaves the slot untouched.
    /// </summary>
    private void ChangeEquip(GameObject EquipPerfab, string equipName, EquipEnum eEnum, bool isNeedChangeData, int equipId, EquipComponent comp, int comLevel)
    {
        if (EquipPerfab)
        {
            if (m_equipObjectList[(int)eEnum])
            {
                // Objects are renamed to equipName below, so this comparison matches by the equip
                // name. Stripping "(Clone)" also covers objects that kept Unity's default instance
                // name.
                string oldName = m_equipObjectList[(int)eEnum].name.Replace("(Clone)", string.Empty);
                if (oldName == equipName)
                {
                    m_equipList[(int)eEnum].InitData(equipId);
                    return;
                }
                m_equipList[(int)eEnum].Destroy();
                Destroy(m_equipObjectList[(int)eEnum]);
            }

            m_equipObjectList[(int)eEnum] = Instantiate(EquipPerfab, INVALID_POS, Quaternion.identity) as GameObject;
            // The name is set to equipName so that a later ChangeEquip with the same name takes
            // the reinitialise-only path above.
            m_equipObjectList[(int)eEnum].name = equipName;
            m_equipList[(int)eEnum] = m_equipObjectList[(int)eEnum].GetComponent(typeof(Equipment)) as Equipment;
            m_equipList[(int)eEnum].SetMyOwner(this.gameObject);
            m_equipList[(int)eEnum].Comp = comp;
            m_equipList[(int)eEnum].ComLevel = comLevel;
            m_equipList[(int)eEnum].InitData(equipId);

            switch (eEnum)
            {
                case EquipEnum.Weapon:
                    if (bca is CharacterAi)
                    {
                        CharacterAi CAbca = (CharacterAi)bca;

                        // CharacterAi keeps a renderer list that the invulnerability code blinks.
                        // Null entries are pruned by iterating over a copy, because removing from
                        // the list while enumerating it would throw. The new weapon's renderers
                        // are then appended so they blink with the body.
                        if (CAbca.Renderers.Count > 0)
                        {
                            Renderer[] rendArray = new Renderer[CAbca.Renderers.Count];
                            CAbca.Renderers.CopyTo(rendArray);
                            foreach (Renderer rend in rendArray)
                            {
                                if ( rend == null )
                                {
                                    CAbca.Renderers.Remove(rend);
                                }
                            }
                        }

                        foreach (Renderer rend in m_equipList[(int)eEnum].GetComponentsInChildren<Renderer>())
                        {
                            CAbca.Renderers.Add(rend);
                        }
                    }

                    //special skill
                    if (m_weaponSkill)
                    {
                        m_weaponSkill.Destroy();
                        m_weaponSkill = null;
                    }
                    Weapon weapon = m_equipObjectList[(int)eEnum].GetComponent<Weapon>();
                    if (weapon)
                    {
                        if (weapon.m_weaponSkill)
                        {
                            GameObject skillObj = Instantiate(weapon.m_weaponSkill) as GameObject;
                            if (skillObj)
                            {
                                Skill skill = skillObj.GetComponent(typeof(Skill)) as Skill;
                                if (skill)
                                {
                                    skillObj.transform.parent = this.transform;
                                    skill.SetUser(this.gameObject);
                                    m_weaponSkill = skill;
                                }
                                else
                                {
                                    Destroy(skillObj);
                                }
                            }
                        }
                        // Resets the attack cooldown to the new effective attack interval, which
                        // already includes the new weapon because GetActorAttr reads the equipment
                        // slots.
                        SetAttackCoolDown();

                        if (isNeedChangeData && m_characterType < Global.CharIndex.CharNum)
                        {
                        }
                    }
                    break;
                case EquipEnum.Hat:
                case EquipEnum.Upper:
                case EquipEnum.Pants:
                    Armor armor = m_equipObjectList[(int)eEnum].GetComponent<Armor>();
                    if (armor)
                    {
                        // An armor piece without a name gets one in the form
                        // CharString_style_category, which then feeds the element string below.
                        if (armor.m_name == null || armor.m_name == string.Empty)
                        {
                            armor.m_name = Global.CharString[(int)m_characterType];
                            armor.m_name = armor.m_name + '_' + armor.m_style;
                            armor.m_name = armor.m_name + '_' + Armor.categoryStr[(int)armor.m_category];
                        }                     

                        // The generator receives a string of the form
                        // Character|Category|ArmorName. For the Upper slot the category is
                        // categoryStr[1].
                        string ArmorCate = Armor.categoryStr[(int)eEnum - 1];
                        string ArmorCharacter = Global.CharString[(int)m_characterType];
                        string elementStr = ArmorCharacter + '|' + ArmorCate + '|' + armor.m_name;                        
                        
                        CreateChar.generator.ChangeElements(elementStr);

                        // Only character types with isNeedChangeData set record the piece as
                        // equipped in the player's saved data.
                        if (isNeedChangeData && m_characterType < Global.CharIndex.CharNum)
                        {
                            DataCache.CurrentPlayerInfo.SetArmorStatus(m_characterType, (Armor.Category)((int)eEnum - 1), armor.m_name, PlayerInfo.EquipmentStatus.Equipped);                        
                        }

                        // Every skinned mesh under the actor, inactive ones included, is destroyed
                        // immediately rather than at the end of the frame, so that the rebuilt
                        // body below is the only one present. The new objects from CreateChar are
                        // created at LastPos and parented to the actor.
                        SkinnedMeshRenderer[] renders;
                        renders = GetComponentsInChildren<SkinnedMeshRenderer>(true);
                        for (int i = 0; i < renders.Length; i++)
                        {
                            if (renders[i] != null)
                            {
                                DestroyImmediate(renders[i].gameObject);
                            }
                        }

                        GameObject[] meshobj = CreateChar.CreateGameObject(m_meshPrefab, m_meshTorso, LastPos, this.transform.rotation);
                        foreach (GameObject obj in meshobj)
                        {
                            obj.transform.parent = this.transform;
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Returns the head bone from MeshInfo, preferring the child named MESH_CHILD_NAME and
    /// otherwise any MeshInfo in the children. If the named child exists without MeshInfo, the
    /// result is null with no fallback. The result is not stored into m_headTransform, so the
    /// search runs on every call.
    /// </summary>
    public Transform GetHeadTransfrom()
    {
        if (m_headTransform == null)
        {
            Transform meshTransform = transform.FindChild(Global.MESH_CHILD_NAME);
            if (meshTransform)
            {
                MeshInfo minfo = meshTransform.GetComponent<MeshInfo>();
                if (minfo)
                {
                    return minfo.Head;
                }
            }
            else
            {
                MeshInfo minfo = transform.GetComponentInChildren<MeshInfo>();
                if (minfo)
                {
                    return minfo.Head;
                }
            }
            return null;
        }
        return m_headTransform;
    }

    /// <summary>
    /// Finds the bone or projectile point the weapon fires from by a hierarchy path chosen by
    /// character type, and caches it on first success. Types not listed, and BadRobot, use the root
    /// transform. If the path lookup returns null, the cache stays null and the search repeats on
    /// the next call.
    /// </summary>
    public Transform GetWeaponTransfrom()
    {
        if (m_weaponTransform == null)
        {
            Transform weaponTransform = null;
            switch (m_characterType)
            {
                case Global.CharIndex.Gunner:
                    weaponTransform = Global.GetTransform(transform, "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand");
                    break;
                case Global.CharIndex.Medic:
                    weaponTransform = Global.GetTransform(transform, "bone_doctor/bone_doctor Pelvis/bone_doctor Spine/bone_doctor Spine1/bone_doctor Spine2/bone_doctor Neck/bone_doctor R Clavicle/bone_doctor R UpperArm/bone_doctor R Forearm");
                    break;
                case Global.CharIndex.Warrior:
                    weaponTransform = Global.GetTransform(transform, "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm");
                    break;
                case Global.CharIndex.Explode:
                    weaponTransform = Global.GetTransform(transform, "Bone001");
                    break;
                case Global.CharIndex.CharNum:
                case Global.CharIndex.Domo_Poison:
                    weaponTransform = Global.GetTransform(transform, "bone_Domo/bone_Domo Pelvis/bone_Domo Spine/bone_Domo Neck/bone_Domo Head/projectile");
                    break;
                case Global.CharIndex.Alien_Cannon:
                    weaponTransform = Global.GetTransform(transform, "Bone001/Projectile001");
                    break;
                case Global.CharIndex.Alien_Gun:
                    weaponTransform = Global.GetTransform(transform, "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand/Projectile001");
                    break;
                case Global.CharIndex.LaserLauncher:
                case Global.CharIndex.BlackHoleLauncher:
                case Global.CharIndex.LaserLauncherBoss:
                    weaponTransform = Global.GetTransform(transform, "bone_body/projectile");
                    break;
                case Global.CharIndex.RocketLauncherBoss:
                    weaponTransform = Global.GetTransform(transform, "bone_body/gun/projectile");
                    break;
                case Global.CharIndex.Buff_Attack:
                case Global.CharIndex.Buff_Defence:
                case Global.CharIndex.Buff_Heal:
                case Global.CharIndex.Buff_Seal:
                    weaponTransform = Global.GetTransform(transform, "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Projectile001");
                    break;
                case Global.CharIndex.Giant_Slam:
                case Global.CharIndex.Giant_Spin:
                    weaponTransform = Global.GetTransform(transform, "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand");
                    break;
                case Global.CharIndex.BadRobot:
                    weaponTransform = transform;
                    break;
                case Global.CharIndex.Plant_Paralysis:
                    weaponTransform = Global.GetTransform(transform, "Bone001/Projectile001");
                    break;
                default:
                    weaponTransform = transform;
                    break;
            }
            m_weaponTransform = weaponTransform;
            return weaponTransform;
        }
        return m_weaponTransform;
    }

    /// <summary>
    /// Per-frame work, skipped entirely while the game is paused, so cooldowns and invulnerability
    /// do not count down during a pause. LastPos is refreshed first, so the later steps use this
    /// frame's position.
    /// </summary>
    void Update()
    {
        if (LevelInfo.GAME_PAUSE)
        {
            return;
        }

        LastPos = this.transform.position;

        UpdateAttackCoolDown();

        CheckAttackRadius();

        UpdateImmortal();

        UpdateAfterDeathAnim();

        UpdateDodgeShield();

        // Keeps the shadow camera at a fixed offset above and beside the actor, and the shadow
        // object directly at the actor.
        if (m_ActorShadowCamera)
        {
            Vector3 posTemp = LastPos;
            posTemp.x += 1.108925f;
            posTemp.y += 3.0f;
            posTemp.z += 1.318253f;
            m_ActorShadowCamera.transform.position = posTemp;
        }
        if (m_ActorShadow)
        {            
            m_ActorShadow.transform.position = LastPos;
        }
    }

    /// <summary>
    /// Runs after every Update. The HP bar is drawn only for living actors, and in network games
    /// the owner's HP is synchronised after this frame's damage and healing have been applied.
    /// </summary>
    void LateUpdate()
    {
        if (!IsDead())
        {
            DrawHp();
        }

        if (Global.IsNetWork)
        {
            NetWorkCheckHpChange();
        }
    }

    /// <summary>
    /// Only the owning peer sends, and only when HP differs from the value last sent. It uses an
    /// exact float comparison, so any change at all triggers an RPC.
    /// </summary>
    private void NetWorkCheckHpChange()
    {
        if (networkView && networkView.isMine)
        {
            if (m_lastHp != m_curHp)
            {
                CallSynCharacterHp(m_curHp);
            }
            m_lastHp = m_curHp;
        }
    }

    private void UpdateAfterDeathAnim()
    {
        if (m_state == State.Die && !AnimationManager.IsPlaying(this.transform, Global.Animation_Die) && m_characterType < Global.CharIndex.CharNum)
        {
        }
    }

    public void playMoveSound()
    {
        PlaySound(m_moveAudio);
    }

    /// <summary>
    /// Battle intensity of the equipped weapon, or 0 with no weapon.
    /// </summary>
    public int GetWeaponIntensity()
    {
        Equipment weapon = GetEquip(Actor.EquipEnum.Weapon);
        if (weapon)
        {
            return weapon.m_battleIntensity;
        }
        return 0;
    }
    /// <summary>
    /// Lowest battle intensity among the equipped armor pieces, starting from MAX_BATTLE_INTENSITY.
    /// For example, hat 3, upper 5 and no pants give 3; with no armor at all the result is
    /// MAX_BATTLE_INTENSITY.
    /// </summary>
    public int GetArmorIntensity()
    {
        int intensitySum = Global.MAX_BATTLE_INTENSITY;
        for (Actor.EquipEnum i = Actor.EquipEnum.Hat; i <= Actor.EquipEnum.Pants; i++)
        {
            Equipment armor = GetEquip(i);
            if (armor && armor.m_battleIntensity < intensitySum)
            {
                intensitySum = armor.m_battleIntensity;
            }
        }
        return intensitySum;
    }

    public Equipment GetEquip(EquipEnum eEnum)
    {
        return m_equipList[(int)eEnum];
    }

    public GameObject GetEquipObject(EquipEnum eEnum)
    {
        return m_equipObjectList[(int)eEnum];
    }

    public static int GetSkillSize()
    {
        return Global.MAX_EQUIPPED_SKILL;
    }

    /// <summary>
    /// Returns the number of equipped skills regardless of the argument. The weapon skill is held
    /// separately and is not counted.
    /// </summary>
    public int GetSkillNum(bool includeweaponskill)
    {
        int skillCnt = m_skillList.Count;
        return skillCnt;
    }

    public Skill GetSkill(int index)
    {
        if (index >= 0 && index < m_skillList.Count)
        {
            return m_skillList[index];
        }
        return null;
    }

    public Buff GetBuff(int index)
    {
        if (index >= 0 && index < m_buffList.Length)
        {
            return m_buffList[index];
        }
        return null;
    }

    /// <summary>
    /// Detects the energy orb effect by the FakeGunBuff type; RemoveEnergyOrbBuff removes the same
    /// type.
    /// </summary>
    public bool HasEnergyOrbBuff()
    {
        for (int i = 0; i < m_buffList.Length; i++)
        {
            if (m_buffList[i] != null && m_buffList[i] is FakeGunBuff)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Loads equipped skills for character types only, from the local player's data, converting the
    /// short IDs to int. A network owner also records them in CharacterInitData so the other peers
    /// can rebuild the same skills.
    /// </summary>
    public void LoadCharacterSkills()
    {
        if (m_characterType >= Global.CharIndex.CharNum)
        {
            return;
        }    
        if (DataCache.CurrentPlayerInfo != null)
        {
            List<short> skillList = DataCache.CurrentPlayerInfo.GetEquippedSkill();
            if (skillList != null)
            {
                int[] skillIdList = new int[skillList.Count];
                for(int i = 0; i < skillIdList.Length; i++)
                {
                    skillIdList[i] = skillList[i];
                }
                if (Global.IsNetWork && networkView.isMine)
                {
                    Event_InitCharacterSkill(skillIdList);
                    SetCharacterInitSkillData(skillIdList);
                }
                else
                {
                    Event_InitCharacterSkill(skillIdList);
                }

            }
        }
    }

    /// <summary>
    /// Replaces all skills. IDs are mapped to prefab names, the existing skills are destroyed, and
    /// the new ones are instantiated from the Skill folder with metadata from DataTables. Creation
    /// runs from the last name to the first, so the list order is reversed: IDs [a, b, c] give
    /// m_skillList [c, b, a]. Names whose prefab does not load are skipped.
    /// </summary>
    public void Event_InitCharacterSkill(int[] skillIdList)
    {
        List<string> skillList = new List<string>();

        for (int i = 0; i < skillIdList.Length; i++)
        {
            skillList.Add(DataCache.GetPrefabStrFromIndex((short)skillIdList[i]));
        }

        // destroy current skill
        for (int i = 0; i < m_skillList.Count; i++)
        {
            m_skillList[i].Destroy();
        }
        m_skillList.Clear();

        // create skill object
        for (int i = skillList.Count - 1; i >= 0; i--)
        {

            GameObject skillPref = Resources.Load("Skill/" + skillList[i], typeof(GameObject)) as GameObject;
            if (skillPref)
            {
                GameObject skillObj = Instantiate(skillPref) as GameObject;
                if (skillObj)
                {
                    Skill skill = skillObj.GetComponent(typeof(Skill)) as Skill;
                    if (skill)
                    {
                        SkillInfoData skillinfo = DataTables.GetSkillInfo(skillList[i]);
                        skill.m_skillType = (Skill.SKILL_TYPE)skillinfo.m_type;
                        skill.m_unlockLevel = skillinfo.m_unlockLevel;
                        skill.m_Order = skillinfo.m_order;
                        skill.UI_NAME = skillinfo.m_icon;
                        skill.m_nameTextId = skillinfo.m_name;
                        skill.m_describeId = skillinfo.m_description;

                        // Skills are parented to the actor and bound to it as user before they
                        // join the list that GetActorAttr and UseSkill iterate.
                        skillObj.transform.parent = this.gameObject.transform;
                        skill.SetUser(this.gameObject);
                        m_skillList.Add(skill);
                    }
                    else
                    {
                        Destroy(skillObj);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Removes every buff whose sender has the same instance ID as the given object, letting it
    /// fade, destroying it and freeing its slot. A null sender does nothing.
    /// </summary>
    public void DelSomeBodySendBuff(GameObject sender)
    {
        if (sender)
        {
            for (int i = 0; i < m_buffList.Length; i++)
            {
                if (m_buffList[i] != null && m_buffList[i].GetSender().GetInstanceID() == sender.GetInstanceID())
                {
                    m_buffList[i].BuffFadeOver();
                    m_buffList[i].Destroy();
                    m_buffList[i] = null;
                }
            }
        }
    }

    /// <summary>
    /// Instantiates the buff under the accepter and files it in this actor's array. A copy of the
    /// same prefab, or a buff of the same type prefix with an equal or higher level, replaces the
    /// old one when m_IsNeedToReplace is set; otherwise the existing buff is returned. A lower
    /// level is refused with null. Anything else takes the first free slot, or evicts one when the
    /// array is full.
    /// </summary>
    public Buff AddBuff(GameObject buffPrefab, GameObject sender, GameObject accepter)
    {
        GameObject buffObj = Instantiate(buffPrefab) as GameObject;
        if (buffObj)
        {
            buffObj.transform.parent = accepter.transform;
            Buff buff = buffObj.GetComponent<Buff>();
            if (buff)
            {
                for (int i = 0; i < m_buffList.Length; i++)
                {
                    if (m_buffList[i] != null)
                    {
                        // Same prefab, compared by object name with "(Clone)" stripped. With
                        // m_IsNeedToReplace the new buff takes over the slot; without it the
                        // existing buff is returned and the array is unchanged.
                        if (m_buffList[i].gameObject.name.Replace("(Clone)", string.Empty) == buff.gameObject.name.Replace("(Clone)", string.Empty))
                        {
                            if (buff.m_IsNeedToReplace)
                            {
                                m_buffList[i].Destroy();
                                m_buffList[i] = buff;
                                m_buffList[i].InitBuff(sender, accepter);
                            }
                            return m_buffList[i];
                        }

                        if (m_buffList[i].m_buffType != null && m_buffList[i].m_buffType != string.Empty && buff.m_buffType != null && buff.m_buffType != string.Empty)
                        {
                            // Types are split at '_' into a family and a level, for example
                            // Attack_2. The level part must parse as an int, or int.Parse throws.
                            // Adding Attack_2 over an existing Attack_3 returns null, while
                            // Attack_3 over Attack_2, or a type with no level part, follows the
                            // replace rule.
                            string[] chara_split = m_buffList[i].m_buffType.Split('_');
                            string[] buff_split = buff.m_buffType.Split('_');
                            if (buff_split[0] == chara_split[0])
                            {
                                if (buff_split.Length < 2 || chara_split.Length < 2 || int.Parse(buff_split[1]) >= int.Parse(chara_split[1]))
                                {
                                    if (buff.m_IsNeedToReplace)
                                    {
                                        m_buffList[i].Destroy();
                                        m_buffList[i] = buff;
                                        m_buffList[i].InitBuff(sender, accepter);
                                    }
                                    return m_buffList[i];
                                }
                                else
                                {
                                    // do not add
                                    return null;
                                }
                            }
                        }
                    }
                }
                // Reached only when no existing buff matched by name or family: the first null
                // slot takes the new buff.
                for (int i = 0; i < m_buffList.Length; i++)
                {
                    if (m_buffList[i] == null)
                    {                       
                        m_buffList[i] = buff;
                        m_buffList[i].InitBuff(sender, accepter);
                        return m_buffList[i];
                    }
                }

                // Eviction when full: replaceIdx becomes i+1 whenever slot i has a later send time
                // than slot i+1, and the last such drop wins. Send times [5, 3, 4] evict slot 1,
                // and [1, 2, 3] evict slot 0.
                int replaceIdx = 0;
                for (int i = 0; i < m_buffList.Length - 1; i++)
                {
                    if (m_buffList[i].GetSendTime() > m_buffList[i + 1].GetSendTime())
                    {
                        replaceIdx = i + 1;
                    }
                }
                if (replaceIdx >= 0 && replaceIdx < m_buffList.Length)
                {
                    m_buffList[replaceIdx].Destroy();
                    m_buffList[replaceIdx] = buff;
                    m_buffList[replaceIdx].InitBuff(sender, accepter);
                    return m_buffList[replaceIdx];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Destroys buffs whose type starts with PowerBuff. No fade is called and the slot is not set
    /// to null here.
    /// </summary>
    public void DelPowerBuff()
    {
        for (int i = 0; i < m_buffList.Length; i++)
        {
            if (m_buffList[i] != null && !string.IsNullOrEmpty(m_buffList[i].m_buffType) && m_buffList[i].m_buffType.StartsWith("PowerBuff")) 
            {
                m_buffList[i].Destroy();
            }
        }
    }

    /// <summary>
    /// Fades and destroys every buff in the array.
    /// </summary>
    public void DelAllBuff()
    {
        for (int i = 0; i < m_buffList.Length; i++)
        {
            if (m_buffList[i] != null)
            {
                m_buffList[i].BuffFadeOver();
                m_buffList[i].Destroy();
            }
        }
    }

    /// <summary>
    /// Fades and destroys only the buffs flagged as debuffs.
    /// </summary>
    public void DelAllDeBuff()
    {
        for (int i = 0; i < m_buffList.Length; i++)
        {
            if (m_buffList[i] != null && m_buffList[i].m_IsDebuff)
            {
                m_buffList[i].BuffFadeOver();
                m_buffList[i].Destroy();
            }
        }
    }

    /// <summary>
    /// Instantiates the orb skill from Resources on first use and parents it to the actor. Every
    /// call then sets the orb count and attack value and fires it.
    /// </summary>
    public void UseEnergyOrb(int num, float ap)
    {
        if (EnergyOrb == null)
        {
            EnergyOrb = ((GameObject)Instantiate(Resources.Load("Skill/common_EnergyOrb"))).GetComponent<EnergyOrbSkill>();
            EnergyOrb.transform.parent = this.transform;
        }
        
        EnergyOrb.SetParameters(num, ap);
        EnergyOrb.UseSkill(this.gameObject);
    }

    /// <summary>
    /// Destroys the FakeGunBuff instances, the same type HasEnergyOrbBuff looks for.
    /// </summary>
    public void RemoveEnergyOrbBuff()
    {
        for (int i = 0; i < m_buffList.Length; i++)
        {
            if (m_buffList[i] != null && (m_buffList[i] is FakeGunBuff))
            {
                m_buffList[i].Destroy();
            }
        }
    }

    /// <summary>
    /// The Shield attribute is a fraction of effective max HP. With MaxHp 500 and Shield 0.2 the
    /// absorb cap is 100. The cap is written onto the loaded prefab's component before the buff is
    /// added, so the new instance starts with that value.
    /// </summary>
    public void AddEquipmentShieldBuff()
    {
        float maxHp = GetActorAttr(Attribute.AttributeEnum.MaxHp);
        float shield = GetActorAttr(Attribute.AttributeEnum.Shield) * maxHp;

        if (shield > 0)
        {
            GameObject buffPrefab = (GameObject)Resources.Load("Buff/Shield");
            AbsorbDamageBuff buff = buffPrefab.GetComponent<AbsorbDamageBuff>();
            buff.SetMaxAbsorbDamage((int)shield);
            Buff.AddBuff(buffPrefab, this.gameObject, this.gameObject);
        }
    }

    /// <summary>
    /// Fires the skill at an index of the skill list. It returns false for an out-of-range index or
    /// a refused use.
    /// </summary>
    public bool UseSkill(int index)
    {
        bool used = false;
        if (index >= 0 && index < GetSkillNum(true))
        {
            Skill skill = GetSkill(index);
            if (skill)
            {
                if (skill.UseSkill(gameObject))
                {
                    used = true;
                }
            }
        }
        return used;
    }

    /// <summary>
    /// Tries every skill with a matching UI_NAME. The loop does not break after the first match. A
    /// successful use by the network owner is sent to the other peers, whose RPC handler calls this
    /// method without re-sending because their view is not owned. While drawn waypoints exist,
    /// AIFollow is set to Stay directly, without the animation change that SetMoveState would make.
    /// </summary>
    public bool UseSkill(string UI_NAME)
    {
        bool used = false;
        for (int i = 0; i < GetSkillNum(true); i++)
        {
            Skill skill = GetSkill(i);
            if (skill && skill.UI_NAME == UI_NAME)
            {
                if (skill.UseSkill(gameObject))
                {
                    if (Global.IsNetWork && networkView.isMine)
                    {
                        CallCharacterUseSkill(UI_NAME);
                    }
                    used = true;
                    if (IsHaveSelectPoint())
                    {
                        AIFollow myaiFollow = GetComponent<AIFollow>();
                        myaiFollow.command = AIFollow.Command.Stay;
                    }
                }
            }
        }
        return used;
    }

    /// <summary>
    /// Asks each buff in slot order whether it handles the care request. The first one that does is
    /// returned, and it may have rewritten go and param through the ref arguments; null means none
    /// handled it.
    /// </summary>
    public Buff BuffCare(Buff.BuffCareEnum careEnum, ref GameObject go, ref float[] param)
    {
        foreach (Buff buff in m_buffList)
        {
            if (buff && buff.BuffCare(careEnum, ref go, ref param))
            {
                return buff;
            }
        }
        return null;
    }

    /// <summary>
    /// Enemies spawn their hurt effect at most once per second. In duels, characters spawn theirs
    /// on half of the eligible hits. Both cases share m_HurtTime, so either one restarts the
    /// one-second window.
    /// </summary>
    public void PlayHurtEffect(Vector3 position)
    {
        BaseCharacterAi bca = GetComponent<BaseCharacterAi>();
        float hurtInterval = Time.time - m_HurtTime;
        if (bca && bca is Enemy && ((Enemy)bca).m_hurtSelectEffect && hurtInterval > 1.0f)
        {
            Instantiate(((Enemy)bca).m_hurtSelectEffect, position, Quaternion.identity);
            m_HurtTime = Time.time;
        }
        if (bca && bca is CharacterAi && Duel.Active && hurtInterval > 1.0f && UnityEngine.Random.Range(0f, 1f) < 0.5f)
        {
            Instantiate(((CharacterAi)bca).m_hurtEffect, position, Quaternion.identity);
            m_HurtTime = Time.time;
        }
    }

    /// <summary>
    /// Spawns the revive effect only when the actor has a Gunner component.
    /// </summary>
    public void PlayReviveEffect(Vector3 position)
    {
        Gunner gunner = gameObject.GetComponent<Gunner>();
        if (gunner)
        {
            Instantiate(gunner.m_reviveEffect, position, Quaternion.identity);
        }
    }

    /// <summary>
    /// Records the attacker on the AI, which ProcessCombos reads when this enemy dies. A vanishing
    /// actor ignores it.
    /// </summary>
    public void SetAttacker(GameObject attacker)
    {
        if (IsVanishing())
        {
            return;
        }
        BaseCharacterAi bca = gameObject.GetComponent<BaseCharacterAi>();
        if (bca)
        {
            bca.Attacker = attacker;
        }
    }

    /// <summary>
    /// When an enemy with a recorded attacker dies, it adds one combo, or two when the attacker
    /// holds a DOUBLE_COMBO buff. Duels add none, and in network games a remote attacker's peer
    /// counts the kill instead.
    /// </summary>
    public void ProcessCombos()
    {
        if (Duel.Active)
        {
            return;
        }        
        if (gameObject.tag == Global.ENEMY_TAG)
        {
            Enemy enemy = gameObject.GetComponent<Enemy>();
            if (enemy && enemy.Attacker)
            {
                if (Global.IsNetWork && enemy.Attacker.networkView && !enemy.Attacker.networkView.isMine)
                {
                    return;
                }
                GameObject buffPrefab = null;
                float[] param = new float[Global.CARE_PARAM_NUM];
                Actor attackerActor = null;
                if (enemy.Attacker)
                {
                    attackerActor = enemy.Attacker.GetComponent<Actor>();
                }
                if (attackerActor && attackerActor.BuffCare(Buff.BuffCareEnum.DOUBLE_COMBO, ref buffPrefab, ref param))
                {
                    LevelInfo.Active.AddCombos(2);
                }
                else
                {
                    LevelInfo.Active.AddCombos(1);
                }
            }
        }
    }

    /// <summary>
    /// Characters play the sound through their own audio source. Other actors go through the UI
    /// manager's SFX player when one is active.
    /// </summary>
    public void PlayDieSound()
    {
        if (m_characterType < Global.CharIndex.CharNum)
        {
            PlaySound(m_dieAudio);
        }
        else if (UIGameManager.Active)
        {
            UIGameManager.Active.PlaySfx(m_dieAudio);
        }
    }

    /// <summary>
    /// Main damage path, returning the damage actually taken. Vanished, invulnerable and dead
    /// actors, and remote copies of characters, take 0. A character's combo is saved and cleared
    /// before the dodge roll, so a dodged hit still ends the combo. The reduced damage is
    /// subtracted from HP. Death is settled by the owning or attacking peer, and a character that
    /// survives gets m_immortalTime of invulnerability.
    /// </summary>
    public float OnApplyDamage(float damage, float hitRate = 0)
    {
        if (IsVanishing())
        {
            return 0.0f;
        }
        if (m_immortalTimer > 0)
        {
            return 0.0f;
        }
        if (IsDead())
        {
            return 0.0f;
        }
        if (Global.IsNetWork && m_characterType < Global.CharIndex.CharNum && networkView && !networkView.isMine)
        {
            return 0.0f;
        }
        // reset combo to 0 on damage
        if (this.tag == Global.CHARACTER_TAG)
        {
            // With network data in use, MaxCombo is first set from the current Combo and then
            // saved.
            if (!NetworkRequestUtils.UsingNetworkData)
            {
                LevelInfo.SaveCombos();
            }
            else
            {
                LevelInfo.MaxCombo = LevelInfo.Combo;
                LevelInfo.SaveCombos();
            }

            LevelInfo.Active.ClearCombos();

        }
        if (CheckDodge(hitRate))
        {
            return 0.0f;
        }
        // Buff immunity, reduction, defence, battle-point scaling, armor component immunity and
        // absorb shields are all applied inside OnApplyDamageSub.
        damage = OnApplyDamageSub(damage) ;
        if (damage > 0 && bca is CharacterAi)
        {
            ((CharacterAi)bca).m_isHurt = true;
            LevelInfo.SetPerfectLevelFailed();
        }
        Hitpoint -= damage;
        if (Hitpoint <= 0)
        {
            ProcessCombos();
            // A character dies on its owning peer, which broadcasts the death. An enemy is settled
            // by its attacker's peer, while other peers clamp it to 0 HP and wait for the RPC. An
            // enemy with no recorded attacker dies and broadcasts on whichever peer applied the
            // damage.
            if (Global.IsNetWork)
            {
                if (m_characterType < Global.CharIndex.CharNum)
                {
                    if (networkView && networkView.isMine)
                    {
                        Event_ActorDie();
                        CallActorDie();
                    }
                }
                else
                {
                    Enemy bcaGameObject = gameObject.GetComponent<Enemy>();
                    if (bcaGameObject)
                    {
                        if (bcaGameObject.Attacker)
                        {
                            if (bcaGameObject.Attacker.networkView && bcaGameObject.Attacker.networkView.isMine )
                            {
                                Event_ActorDie();
                                CallActorDie();
                            }
                            else
                            {
                                Hitpoint = 0;                                          
                            }
                        }
                        else
                        {
                            Event_ActorDie();
                            CallActorDie();
                        }
                    }
                }                
            }
            else
            {
                Event_ActorDie();
            }
        }
        else
        {
            // Only a surviving hit that dealt damage plays the hurt sound and, for characters,
            // starts the short invulnerability with flashing.
            if (damage > 0)
            {
                PlaySound(m_hurtAudio);
                if (bca is CharacterAi)
                {
                    ShortImmortal(m_immortalTime);
                    // #Tutorial
                    if (TutorialManager.Active)
                    {
                        TutorialManager.Active.StartTutorial(TutorialManager.TutorialIndex.Tutorial_Attacked);
                    }
                    // #Tutorial
                }
            }
        }
        return damage;
    }

    /// <summary>
    /// Same gates and damage pipeline as OnApplyDamage, but with no combo reset, no dodge roll, no
    /// hurt sound and no invulnerability afterwards. In network games a lethal hit is settled only
    /// on the server.
    /// </summary>
    public void OnApplySilenceDamage(float damage)
    {
        if (IsVanishing())
        {
            return;
        }
        if (m_immortalTimer > 0)
        {
            return;
        }
        if (IsDead())
        {
            return;
        }
        if (Global.IsNetWork && m_characterType < Global.CharIndex.CharNum && networkView && !networkView.isMine)
        {
            return;
        }
        damage = OnApplyDamageSub(damage);
        if (damage > 0 && bca is CharacterAi)
        {
            ((CharacterAi)bca).m_isHurt = true;
            LevelInfo.SetPerfectLevelFailed();
        }
        Hitpoint -= damage;
        if (Hitpoint <= 0)
        {
            if (Global.IsNetWork)
            {
                if (Network.isServer)
                {
                    Event_ActorDie();
                    CallActorDie();
                }
            }
            else
            {
                Event_ActorDie();
            }
        }
    }

    /// <summary>
    /// Dodgeable damage that cannot kill. After the usual gates and reductions, HP cannot drop
    /// below 1. The damage value is rewritten to the HP actually lost, so at 1 HP a hit records 0.
    /// Lost HP is then reported to a FlashEnemy attacker, if there is one.
    /// </summary>
    public void OnApplyLimitedSilenceDamage(float damage, float hitRate = 0)
    {
        if (IsVanishing())
        {
            return;
        }
        if (m_immortalTimer > 0)
        {
            return;
        }
        if (IsDead())
        {
            return;
        }
        if (Global.IsNetWork && m_characterType < Global.CharIndex.CharNum && networkView && !networkView.isMine)
        {
            return;
        }
        if (CheckDodge(hitRate))
        {
            return;
        }
        damage = OnApplyDamageSub(damage);
                
        // 如果一个伤害会使目标的生命值低于等于0
        // 改为使目标的生命值最多降至1
        // 例如：target当前生命值是1000
        // 受到一个1200的BossHook Skill的伤害
        // 则target会只受到999点生命值伤害
        if (Hitpoint > damage)
        {
            Hitpoint -= damage;
        }
        else
        {
            damage = Hitpoint - 1.0f;
            Hitpoint = 1.0f;
        }

        if (damage > 0 && bca.Attacker)
        {                        
            FlashEnemy fe = bca.Attacker.GetComponent<FlashEnemy>();            
            if ( fe != null && !isImmortal() ) {
                fe.RecordHistoryDamage( this.gameObject, damage );
            }
        }
    }

    /// <summary>
    /// Kills the actor once. The IsDead guard makes the local call and any later RPC call harmless
    /// duplicates, and the die sound plays together with the AI's death.
    /// </summary>
    public void Event_ActorDie()
    {
        if (!IsDead())
        {
            bca.Die();
            PlayDieSound();
        }
    }

    /// <summary>
    /// Keeps the dodge shield effect on the actor once it exists.
    /// </summary>
    private void UpdateDodgeShield()
    {
        if (m_dodgeShield)
        {
            m_dodgeShield.transform.position = LastPos;            
        }
    }

    /// <summary>
    /// Only character types can dodge. The chance is the effective dodge rate minus the attacker's
    /// hit rate: 0.3 against 0.1 gives a 20% chance, and 0 or less never dodges. A dodge shows a
    /// green miss text and spawns the shield effect the first time.
    /// </summary>
    private bool CheckDodge(float attackerHitRate)
    {
        if (m_characterType >= Global.CharIndex.Gunner && m_characterType < Global.CharIndex.CharNum)
        {
            float dodgeRate = GetActorAttr(Attribute.AttributeEnum.DodgeRate);
            dodgeRate -= attackerHitRate;
            if ( dodgeRate > 0 && UnityEngine.Random.Range( 0.0f, 1.0f ) < dodgeRate )
            {
                LevelInfo.Active.PlayCriticalDamageNumber(this, DataTables.GetTextDataByID((int)TextDataEnum.STR_UI_MISS_2, Global.LanguageType), Color.green);
                if (m_dodgeShieldPrefab && m_dodgeShield == null)
                {
                    m_dodgeShield = (GameObject)Instantiate(m_dodgeShieldPrefab, LastPos, transform.rotation);
                }
                return true;
            }
        }        
        return false;
    }

    /// <summary>
    /// Reduces raw damage in this order: a CANOT_DAMAGE buff returns 0; REDUCE_DAMAGE_PERCENT
    /// removes a fraction, for example 100 with 0.25 becomes 75; the AI's adjust factor is applied;
    /// defence is subtracted with a floor of 0; the battle-point rule is applied; the upper armor
    /// component may give partial immunity; and ABSORB_DAMAGE lets a shield buff take a share. A
    /// missing AI makes the damage 0.
    /// </summary>
    private float OnApplyDamageSub(float damage)
    {
        GameObject temp = null;
        float[] param = new float[Global.CARE_PARAM_NUM];
        if ( BuffCare( Buff.BuffCareEnum.CANOT_DAMAGE, ref temp, ref param ) != null )
        {
            return 0.0f;
        }

        if ( BuffCare( Buff.BuffCareEnum.REDUCE_DAMAGE_PERCENT, ref temp, ref param ) != null )
        {
            damage -= param[0] * damage;
        }
        if (bca == null)
        {
            return 0.0f;
        }

        damage *= bca.DamageAdjust();

        // For character types, the UI and the active duel are told about the hit before defence is
        // applied, so even a hit that ends at 0 notifies them.
        if ( m_characterType >= Global.CharIndex.Gunner && m_characterType < Global.CharIndex.CharNum )
        {
            if (UIGameManager.Active)
            {
                UIGameManager.Active.CharacterHurt(m_characterType);
            }
            if (Duel.Active)
            {
                Duel.Active.CharacterHurt(gameObject);
            }
        }
        damage -= GetActorAttr( Attribute.AttributeEnum.Defence );
        if ( damage < 0 ) damage = 0.0f;
        AdjustDamageForBattlePoint( ref damage );

        // Only characters roll the immunity of the component on their current upper armor. The
        // roll succeeds with m_immunityPossibility/100 chance and keeps (100 - m_immunityPercent)%
        // of the damage: with 40 percent, 50 damage becomes 30.
        if ( this.tag == Global.CHARACTER_TAG && damage > 0 )
        {
            string upper = DataCache.CurrentPlayerInfo.GetCurrentArmor(UICharacterSelect.SelectCharacterType, Armor.Category.Upper);
            string comName = DataCache.CurrentPlayerInfo.GetArmorComponentName(UICharacterSelect.SelectCharacterType, Armor.Category.Upper, upper);
            if ( !string.IsNullOrEmpty(comName) )
            {
                GameObject compPerfab = Actor.GetComponentPerfabObject(comName);

                if ( compPerfab )
                {
                    EquipComponent comp = compPerfab.GetComponent<EquipComponent>();

                    if ( comp )
                    {
                        int comlevel = DataCache.CurrentPlayerInfo.GetComponentLevel((int)comp.m_componentType, (int)UICharacterSelect.SelectCharacterType);

                        ComponentData componentinfo = DataTables.GetComponentData((int)comp.m_componentType, comlevel);

                        float roll = UnityEngine.Random.Range(0.0f, 1.0f);
                        if (roll < (componentinfo.m_immunityPossibility/100))
                        {
                            damage = damage * (100-componentinfo.m_immunityPercent)/100;
                        }
                    }
                }
            }
        }

        // The absorb buff receives the remaining damage in param[0] and writes back what gets
        // through.
        param[0] = damage;
        if ( BuffCare( Buff.BuffCareEnum.ABSORB_DAMAGE, ref temp, ref param ) != null )
        {
            damage = param[0];
        }

        return damage;
    }
    /// <summary>
    /// Outside duels, when the selected wave's battle point exceeds the local character's battle
    /// point, damage dealt to enemies is cut to a third, for example 90 to 30. A missing wave
    /// counts as battle point 0, so there is no cut.
    /// </summary>
    private void AdjustDamageForBattlePoint( ref float damage )
    {
        if ( Duel.Active )
        {
            return;
        }

        if (LevelInfo.Active == null)
        {
            return;
        }

        int battlePoint = 0;
        WaveData waveData = DataTables.GetWaveData(Global.SelectedWave);

        if (waveData != null)
        {
            battlePoint = waveData.m_battlePoint;
        }

        if ( battlePoint > Global.GetBattlePoint( LevelInfo.Active.m_myActor.m_characterType ) && gameObject.tag == Global.ENEMY_TAG && damage > 0 )
        {
            damage = damage/3;
        }
    }

    /// <summary>
    /// Starts invulnerability for the given seconds, or indefinitely with float.PositiveInfinity.
    /// It is ignored during duels. Renderers are switched on first, so the blinking starts from a
    /// visible model.
    /// </summary>
    public void ShortImmortal(float time, bool flash = true)
    {
        if ( Duel.Active )
        {
            return;
        }
        m_immortalFlash = flash;
        m_immortalTimer = time;

        if (bca && (bca as CharacterAi).Renderers.Count > 0)
        {
            foreach (Renderer rend in ((CharacterAi)bca).Renderers)
            {
                if (rend)
                {
                    rend.enabled = true;
                }
            }
        }
    }
    /// <summary>
    /// Ends invulnerability at once and restores the renderers and the HP bar, whatever phase the
    /// blinking was in.
    /// </summary>
    public void CancelImmortal()
    {
        m_immortalTimer = 0;
        m_hideHpBar = false;
        if (bca && (bca as CharacterAi).Renderers.Count > 0)
        {
            foreach (Renderer rend in ((CharacterAi)bca).Renderers)
            {
                if (rend)
                {
                    rend.enabled = true;
                }
            }
        }
    }

    public bool isImmortal()
    {
        return m_immortalTimer > 0;
    }

    public bool IsHidingHpBar()
    {
        return m_hideHpBar;
    }

    /// <summary>
    /// Counts the invulnerability down unless it is infinite, and calls CancelImmortal on expiry.
    /// While flashing, (int)(timer*10) % 4 below 2 hides the model and HP bar, giving 0.2 s hidden
    /// and 0.2 s shown. For example, 1.25 s left gives 12 % 4 = 0, which is hidden, and 1.45 s
    /// gives 2, which is shown.
    /// </summary>
    private void UpdateImmortal()
    {
        if (m_immortalTimer > 0 && m_immortalTimer != float.PositiveInfinity)
        {
            m_immortalTimer -= Time.deltaTime;
            if (m_immortalTimer <= 0)
            {               
                CancelImmortal();
            }
            else
            {
                if ( m_immortalFlash )
                {
                    if (((int)(m_immortalTimer * 10)) % 4 < 2)
                    {
                        m_hideHpBar = true;
                        if (bca && ((bca as CharacterAi).Renderers.Count > 0))
                        {
                            foreach (Renderer rend in ((CharacterAi)bca).Renderers)
                            {
                                if (rend)
                                {
                                    rend.enabled = false;
                                }
                            }                           
                        }
                    }
                    else
                    {
                        m_hideHpBar = false;
                        if (bca && ((bca as CharacterAi).Renderers.Count > 0))
                        {
                            foreach (Renderer rend in ((CharacterAi)bca).Renderers)
                            {
                                if (rend)
                                {
                                    rend.enabled = true;
                                }
                            }
                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// Tears down equipment, skills, buffs and the AI, then the object. In network games enemies
    /// first hide their mesh child, and only the server removes the networked object, after one
    /// second. Offline the GameObject is destroyed directly.
    /// </summary>
    public void DestroyActor()
    {
        foreach (Equipment equip in m_equipList)
        {
            if (equip)
            {
                equip.Destroy();
            }
        }
        foreach (Skill skill in m_skillList)
        {
            if (skill)
            {
                skill.Destroy();
            }
        }
        foreach (Buff buff in m_buffList)
        {
            if (buff)
            {
                buff.Destroy();
            }
        }
        if (bca)
        {
            bca.Destroy();
        }

        if (Global.IsNetWork)
        {
            if (m_characterType >= Global.CharIndex.CharNum)
            {
                Transform charMeshTransform = transform.FindChild(Global.MESH_CHILD_NAME);
                if (charMeshTransform)
                {
                    charMeshTransform.gameObject.SetActive(false);
                }
            }

            if (Network.isServer)
            {
                Invoke("NetworkDestroy", 1.0f);
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Removes the object on all peers through its network view ID.
    /// </summary>
    private void NetworkDestroy()
    {
        if (Global.IsNetWork)
        {
            NetworkView netView = GetComponent<NetworkView>();
            if (netView)
            {
                Network.Destroy(netView.viewID);
            }
        }
    }

    /// <summary>
    /// Heals a living actor. Negative amounts count as 0, and characters show the heal number
    /// before HP is capped at effective max HP. At 90 of 100 HP, a heal of 25 shows +25 and leaves
    /// 100.
    /// </summary>
    public void OnApplyHeal(float heal)
    {
        if (IsDead())
        {
            return;
        }
        if (heal < 0)
        {
            heal = 0.0f;
        }
        Hitpoint += heal;
        if (Global.IsCharacterActor(m_characterType))
        {
            LevelInfo.Active.PlayCriticalDamageNumber(this, "+" + Mathf.RoundToInt(heal), Color.green);
        }
        if (Hitpoint > GetActorAttr(AttributeEnum.MaxHp))
        {
            Hitpoint = GetActorAttr(AttributeEnum.MaxHp);
        }
    }

    public void DrawHp()
    {
    }

    /// <summary>
    /// Restarts the cooldown at the effective attack interval. On the owning peer it also sends
    /// OnSetAttackCoolDown to the components on this GameObject; SendMessage is local and no RPC.
    /// </summary>
    public void SetAttackCoolDown()
    {
        SetAttackCoolDown(GetActorAttr(AttributeEnum.AttackInterval));
        if (Global.IsNetWork && networkView && networkView.isMine)
        {
            SendMessage("OnSetAttackCoolDown", SendMessageOptions.DontRequireReceiver);
        }
    }

    public void SetAttackCoolDown(float cd)
    {
        m_curAttackInterval = cd;
    }

    public bool IsAttackCoolDown()
    {
        return m_curAttackInterval <= 0;
    }

    public void ClearAttackCoolDown()
    {
        m_curAttackInterval = 0.0f;
    }

    /// <summary>
    /// Fixed 0.8 s cooldown, independent of attack interval.
    /// </summary>
    public void PreviewAttackCoolDown()
    {
        m_curAttackInterval = 0.8f;
    }

    private void UpdateAttackCoolDown()
    {
        m_curAttackInterval -= Time.deltaTime;
    }

    /// <summary>
    /// Returns the nearest valid object of the given side that is in attack radius, or null. Only
    /// the character and enemy tags have lists here, and any other tag leaves targetArray null for
    /// the loop below. Distances are squared and taken between LastPos values, so each candidate
    /// needs an Actor component, and on a tie the earlier entry is kept.
    /// </summary>
    public GameObject GetTargetInAttackRadiusTag(string tagName)
    {
        if ((LevelInfo.Active) == null)
        {
            return null;
        }
        GameObject[] targetArray;

        if (tagName == Global.CHARACTER_TAG)
        {
            targetArray = LevelInfo.Active.m_currentCharObjects.ToArray();
        }
        else if (tagName == Global.ENEMY_TAG)
        {
            targetArray = LevelInfo.Active.m_currentEnemyObjects.ToArray();
        }
        else
        {
            targetArray = null;
        }

        List< GameObject > charList = new List<GameObject>();
        foreach(GameObject target in targetArray)
        {
            if (target && Global.IsValidObject(target) && IsInAttackRadius(target))
            {
                charList.Add(target);
            }
        }
        GameObject closestTarget = null;

        if (charList.Count > 0)
        {
            closestTarget = charList[0];
            if (charList.Count > 1)
            {
                for (int i = 1; i < charList.Count; i++)
                {
                    float leftDistance = (LastPos - closestTarget.GetComponent<Actor>().LastPos).sqrMagnitude;
                    float rightDistance = (LastPos - charList[i].GetComponent<Actor>().LastPos).sqrMagnitude;

                    if (leftDistance > rightDistance)
                    {
                        closestTarget = charList[i];
                    }
                }
            }
        }
        
        return closestTarget;
    }

    public void PlaySound(AudioClip sound)
    {
        AudioManager.PlaySfx(m_audioSource, sound);
    }
    public void PlaySound(AudioClip sound,float volume)
    {
        AudioManager.PlaySfx(m_audioSource, sound, volume);
    }

    /// <summary>
    /// Turns toward a GameObject on the horizontal plane. Facing itself counts as already aligned
    /// (1), and a null target returns 0.
    /// </summary>
    public float MoveToward(GameObject target)
    {
        if (target)
        {
            if (target.GetInstanceID() == gameObject.GetInstanceID())
            {
                return 1.0f;
            }
            Vector3 direction = target.transform.position - LastPos;
            direction.y = 0;
            direction = direction.normalized;
            return MoveToward(direction);
        }
        return 0.0f;
    }

    /// <summary>
    /// Returns the cosine between facing and direction, where 1 means aligned. When not aligned, it
    /// rotates one frame's step toward the direction at RotateSpeed times deltaTime, removes pitch
    /// and roll, and measures again. For example, a target 90 degrees to the side starts at 0 and
    /// approaches 1 over successive frames.
    /// </summary>
    public float MoveToward(Vector3 direction)
    {
        Vector3 forward = transform.TransformDirection(Vector3.forward);
        float result = Vector3.Dot(forward, direction.normalized);
        if ( result < 1 )
        {
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(direction), GetActorAttr (AttributeEnum.RotateSpeed) * Time.deltaTime);
            transform.eulerAngles = new Vector3(0,transform.eulerAngles.y,0);
            forward = transform.TransformDirection(Vector3.forward);
            result = Vector3.Dot(forward, direction);
        }
        return result;
    }

    /// <summary>
    /// Non-character actors refresh their cached set of characters in range on every fifth frame.
    /// Characters skip this and check their range live. The counter advances on every frame for all
    /// actors.
    /// </summary>
    private void CheckAttackRadius()
    {
        if (!Global.IsCharacterActor(m_characterType))
        {
            if (LevelInfo.Active && (checkAttackRadiusCount % 5) == 0)
            {
                GameObject[] totalCharObj = LevelInfo.Active.m_currentCharObjects.ToArray();
                foreach (GameObject totalChar in totalCharObj)
                {
                    if (InAttackRadius(totalChar))
                    {
                        if (!m_objectInAttackRadius.Contains(totalChar))
                        {
                            m_objectInAttackRadius.Add(totalChar);
                        }
                    }
                    else
                    {
                        if (m_objectInAttackRadius.Contains(totalChar))
                        {
                            m_objectInAttackRadius.Remove(totalChar);
                        }
                    }
                }
            }
        }
        checkAttackRadiusCount++;
    }

    /// <summary>
    /// Non-characters answer from the cache, which can be up to four frames old. Characters compute
    /// the answer now.
    /// </summary>
    public bool IsInAttackRadius(GameObject target)
    {
        if (!Global.IsCharacterActor(m_characterType))
        {
            return m_objectInAttackRadius.Contains(target);
        }
        return InAttackRadius(target);
    }

    /// <summary>
    /// Measures from LastPos to the closest point on the target collider's bounds and compares
    /// squares. Characters use the fully modified radius, including the duel bonus, and other
    /// actors their base radius. With radius 3, a bounds point 2.5 away gives 6.25 &lt; 9, which is
    /// in range. A target without a collider is out of range.
    /// </summary>
    public bool InAttackRadius(GameObject target)
    {
        if (target && target.collider)
        {
            Vector3 colliderPoint = target.collider.ClosestPointOnBounds(LastPos);
            float distance = (colliderPoint - LastPos).sqrMagnitude;
            float radius = 0;
            if (Global.IsCharacterActor(m_characterType))
            {
                radius = GetActorAttr(AttributeEnum.AttackRadius);
            }
            else
            {
                radius = GetActorAttrOnlyBase(AttributeEnum.AttackRadius);
            }
            if (distance < radius * radius)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsInRelive()
    {
        return m_acotrInReLive;
    }

    public void SetColliderStop()
    {
        if (m_AIFollow)
        {
            m_AIFollow.Stop();            
        }
    }

    /// <summary>
    /// Entering and staying in a collision both run avoidance, so a pushing contact keeps
    /// triggering detours once each detour timer ends.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        AvoidProcess(collision);
    }    

    void OnCollisionExit(Collision collision)
    {       
       
    }

    void OnCollisionStay(Collision collision)
    {
        AvoidProcess(collision);
    }

    private void InitAAvoid() 
    {
    }

    /// <summary>
    /// Enemy-only detour logic. On contact with an enemy, wall or character while not already
    /// detouring, it decides whether the enemy is stuck. It then turns the target vector left or
    /// right by a growing angle, probes both sides with capsules and picks a clear one, and blocks
    /// further detours until a timer ends.
    /// </summary>
    void AvoidProcess(Collision collision)
    {
        if (this.gameObject.tag == Global.ENEMY_TAG)
         {
            if (collision.gameObject.tag == Global.ENEMY_TAG
                || collision.gameObject.tag == Global.WALL_TAG            
                || collision.gameObject.tag == Global.CHARACTER_TAG)
            {
                // if a colliding to a wall or character, move at circular direction
                if (!m_IsAvoidCharacter)
                {
                    bool isCrtOnePlace = false;
                    CapsuleCollider capsuleCollider = this.gameObject.GetComponent<CapsuleCollider>();
                    // A moving rigidbody is expected to clear on its own. The enemy counts as
                    // stuck only when the other Actor is stopped, or when it hit a body without a
                    // rigidbody and is within 5 capsule diameters of its target.
                    if (collision.rigidbody)
                    {
                        Actor actor = collision.gameObject.GetComponent(typeof(Actor)) as Actor;
                        if (actor && actor.IsActorMoveStop())
                        {
                            isCrtOnePlace = true;
                        }
                    }
                    else
                    {
                        float distance = Vector3.Distance(TargetMovePosition, LastPos);
                        float distanceRadiusTime = 0;

                        if (capsuleCollider)
                        {
                            distanceRadiusTime = distance / (capsuleCollider.radius * 2);
                        }
                        if (distanceRadiusTime < 5)
                        {
                            isCrtOnePlace = true;
                        }
                    }
                    // Angle and time grow with consecutive avoidances. With a count of 2 they are
                    // 65 degrees and 0.7 s, and with 5 they are 95 degrees and 1.0 s.
                    float anlge = m_avoidCount * 10 + Actor.AvoidAngleMin;
                    anlge = Mathf.Clamp(anlge, Actor.AvoidAngleMin, Actor.AvoidAngleMax);

                    float timer = m_avoidCount * 0.1f + Actor.AvoidTimeMin;

                    timer = Mathf.Clamp(timer, Actor.AvoidTimeMin, Actor.AvoidTimeMax);

                    // if this actor is continuously colliding with another wall or character
                    if (isCrtOnePlace && !IsActorMoveStop())
                    {                        
                        // The count wraps from 6 back to 0, so the detours widen over five
                        // attempts and then start narrow again.
                        m_avoidCount++;
                        if (m_avoidCount > 5)
                        {
                            m_avoidCount = 0;
                        }
                        
                        Vector3 TargetLineDic = TargetMovePosition - LastPos;
                        // Rotating the whole target vector by ±angle about the vertical axis puts
                        // each candidate detour point as far from the actor as the target is.
                        Vector3 tempDicLeft = Quaternion.Euler(0, -anlge, 0) * TargetLineDic;
                        Vector3 tempDicRight = Quaternion.Euler(0, anlge, 0) * TargetLineDic;

                        Vector3 AvoidPositionLeft = LastPos + tempDicLeft;
                        Vector3 AvoidPositionRight = LastPos + tempDicRight;
                        if (IsLastAvoidIsLeft)
                        {
                            AvoidCharacterPos = AvoidPositionLeft;
                        }
                        else
                        {
                            AvoidCharacterPos = AvoidPositionRight;
                        }
                        if (capsuleCollider)
                        {
                            // Probe capsules are placed three collider radii out toward each side,
                            // with the collider's height and radius. Each CheckCapsule is true
                            // when it overlaps anything on the enemy, wall or character layers.
                            Vector3 tempPosLeftBase = LastPos + tempDicLeft.normalized * capsuleCollider.radius * 3;
                            Vector3 tempPosLeftTop = tempPosLeftBase + new Vector3(0, capsuleCollider.height, 0);
                            Vector3 tempPosRightBase = LastPos + tempDicRight.normalized * capsuleCollider.radius * 3;
                            Vector3 tempPosRightTop = tempPosRightBase + new Vector3(0, capsuleCollider.height, 0);

                            int enemyLayerMask = 1 << LayerMask.NameToLayer(Global.Enemy_Layer);
                            int wallLayerMask = 1 << LayerMask.NameToLayer(Global.Wall_Layer);
                            int charLayerMask = 1 << LayerMask.NameToLayer(Global.Char_Layer);
                            bool IsLeftCrt = Physics.CheckCapsule(tempPosLeftBase, tempPosLeftTop, capsuleCollider.radius, enemyLayerMask | wallLayerMask | charLayerMask);
                            m_debugPos = tempPosLeftBase;
                            bool IsRightCrt = Physics.CheckCapsule(tempPosRightBase, tempPosRightTop, capsuleCollider.radius, enemyLayerMask | wallLayerMask | charLayerMask);
                            m_debugPos1 = tempPosRightBase;
                            //判断左右哪个方向有障碍物,如果都有,沿用上次的方向
                            if (!IsLeftCrt)
                            {
                                AvoidCharacterPos = AvoidPositionLeft;
                                IsLastAvoidIsLeft = true;
                            }
                            else if (IsLeftCrt && !IsRightCrt)
                            {
                                AvoidCharacterPos = AvoidPositionRight;
                                IsLastAvoidIsLeft = false;
                            }
                            else if ((IsLeftCrt && IsRightCrt) || (!IsLeftCrt && !IsRightCrt))
                            {
                                if (IsLastAvoidIsLeft)
                                {
                                    AvoidCharacterPos = AvoidPositionLeft;
                                    IsLastAvoidIsLeft = true;
                                }
                                else
                                {
                                    AvoidCharacterPos = AvoidPositionRight;
                                    IsLastAvoidIsLeft = false;
                                }
                            }
                        }
                        // While this is true, AvoidProcess ignores further contacts. The coroutine
                        // clears it after the timer.
                        IsAvoidCharacter = true;
                        StartCoroutine(countAvoidTime( timer ));
                    }
                }
            }
        }
    }

    private IEnumerator countAvoidTime( float time)
    {
        yield return new WaitForSeconds(time);
        IsAvoidCharacter = false;
    }

    // APIS for move method
    public void InitSelectPointList()
    {
        // Creates the waypoint list and a LineRenderer on the actor that draws it: 0.2 wide,
        // additive particle material, world-space coordinates, starting empty. Until this runs,
        // drag movement has no list to add to.
        m_selectPointList = new List<Vector3>();

        m_lineRenderer = this.gameObject.AddComponent<LineRenderer>();
        if (m_lineRenderer)
        {
            m_lineRenderer.SetWidth(0.2f, 0.2f);
            m_lineRenderer.material = new Material(Shader.Find("Particles/Additive"));
            m_lineRenderer.SetColors(LineRednerShowColor, LineRednerShowColor);
            m_lineRenderer.SetVertexCount(0);
            m_lineRenderer.useWorldSpace = true;
        }
    }

    public bool IsUserDragMove()
    {
        if (m_isUserTempDragMove && m_isUserDragMove)
        {
            return true;
        }
        return false;
    }

    public void SetTempDragMove(bool value)
    {
        m_isUserTempDragMove = value;
    }

    /// <summary>
    /// Empties the drawn path and redraws, which leaves no vertices.
    /// </summary>
    public void ClearSelectPointList()
    {
        if (m_selectPointList != null)
        {
            m_selectPointList.Clear();
            RefeshLineRender();
        }
    }

    /// <summary>
    /// Extends the drawn path toward newPos at fixed spacing of DRAG_SELECT_POINT_DISTANCE. It
    /// needs a capsule collider, an initialised list, room below the size limit and permission to
    /// add points, and it acts only when newPos is more than one spacing away from the last
    /// waypoint. For example, from the actor at the origin to a point three spacings along x, it
    /// adds points at one, two and three spacings and stops.
    /// </summary>
    public void AddNewSelectPointList(Vector3 newPos)
    {
        CapsuleCollider cliderTemp = this.gameObject.GetComponent<CapsuleCollider>();
        if (cliderTemp == null)
        {
            return;
        }
        if (m_selectPointList != null && m_selectPointList.Count < Global.SELECT_POINT_ARRAY_MAX_SIZE && GetCanAddNewPoint())
        {            
            Vector3 lastPoint = GetLastSelectPointList();

            // With an empty list the last point is the far-below sentinel, so the first drag
            // distance check passes.
            if ((lastPoint - newPos).sqrMagnitude > Global.DRAG_SELECT_POINT_DISTANCE * Global.DRAG_SELECT_POINT_DISTANCE)
            {
                Vector3 baseP = GetLastSelectPointList();
                bool IsFirstPoint = false;
                //第一个点
                if (baseP == Actor.INVALID_POS)
                {
                    // The first segment starts from the actor, and later segments start from the
                    // last waypoint. Either way the start is levelled to newPos.y.
                    baseP = this.LastPos;
                    IsFirstPoint = true;   
                }
                //基点
                baseP.y = newPos.y;
                Vector3 lineP = newPos - baseP;
                //方向
                Vector3 dicP = lineP.normalized;
                Vector3 selectPos = baseP;
                float oldY = selectPos.y;
                while (true)
                {
                    //计算下一个点
                    selectPos = selectPos + dicP * Global.DRAG_SELECT_POINT_DISTANCE;
                    //保存变量
                    if (m_selectPointList.Count < Global.SELECT_POINT_ARRAY_MAX_SIZE)
                    {
                        Vector3 basePoint = selectPos;
                        lastPoint = GetLastSelectPointList();

                        AstarClasses.Int3 temp = AstarPath.ToLocal(selectPos);
                        AstarClasses.Node samplePoint = AstarPath.GetNode(temp);
                        // When a step lands on an unwalkable node, the AstarPath route from that
                        // step to newPos is appended at the original height and stepping ends.
                        if (samplePoint.walkable == false)
                        {
                            Vector3[] path = AstarPath.CalculatePaths(selectPos, newPos);
                            if (path != null)
                            {
                                foreach (Vector3 pathPoint in path)
                                {
                                    Vector3 tempPos = pathPoint;
                                    tempPos.y = oldY;
                                    m_selectPointList.Add(tempPos);
                                }
                            }
                            break;
                        }
                        m_selectPointList.Add(basePoint);
                    }
                    else
                    {
                        // Reaching the size limit blocks further additions and switches the foot
                        // marker to the last waypoint.
                        SetCanAddNewPoint(false);
                        break;
                    }
                    // Stepping ends when a step lands within 0.3 units of newPos, since 0.09 is
                    // 0.3 squared.
                    if ((selectPos - newPos).sqrMagnitude < 0.09f)
                    {
                        break;
                    }
                }              
                               
                RefeshLineRender();
            }
        }
    }

    /// <summary>
    /// Rewrites every vertex from the list, so any change to the list must be followed by a call
    /// here to keep the line in step.
    /// </summary>
    private void RefeshLineRender()
    {
        if (m_selectPointList != null && m_lineRenderer != null)
        {
            if (m_selectPointList.Count > 0)
            {
                m_lineRenderer.SetVertexCount(m_selectPointList.Count);
                for (int i = 0; i < m_selectPointList.Count; i++)
                {
                    m_lineRenderer.SetPosition(i, m_selectPointList[i]);
                }
         
            }
            else
            {
                m_lineRenderer.SetVertexCount(0);
            }
        }
    }

    public bool IsHaveSelectPoint()
    {
        if (m_selectPointList != null && m_selectPointList.Count > 0)
        {
            return true;
        }
        return false;
    }

    public void HideLineRender()
    {
        if (m_lineRenderer != null)
        {
            m_lineRenderer.SetColors(LineRednerHideColor, LineRednerHideColor);
        }
    }
    public void ShowLineRender()
    {
        if (m_lineRenderer != null)
        {
            m_lineRenderer.SetColors(LineRednerShowColor, LineRednerShowColor);
        }
    }
    /// <summary>
    /// First drawn waypoint, which is the next one to walk to, or INVALID_POS when the path is
    /// empty or not initialised.
    /// </summary>
    public Vector3 GetFirstSelectPointList()
    {
        if (m_selectPointList != null && m_selectPointList.Count > 0)
        {            
            Vector3 pos = m_selectPointList[0];

            return pos;
        }
        return Actor.INVALID_POS;
    }

    /// <summary>
    /// Newest drawn waypoint, or INVALID_POS when the path is empty or not initialised.
    /// </summary>
    public Vector3 GetLastSelectPointList()
    {
        if (m_selectPointList != null && m_selectPointList.Count > 0)
        {
            Vector3 pos = m_selectPointList[m_selectPointList.Count - 1];

            return pos;            
        }
        return Actor.INVALID_POS;
    }

    /// <summary>
    /// Drops the reached waypoint and redraws the line.
    /// </summary>
    public void RemoveFirstSelectPointList()
    {
        if (m_selectPointList != null && m_selectPointList.Count > 0)
        {
            m_selectPointList.RemoveAt(0);
            RefeshLineRender();
        }        
    }

    /// <summary>
    /// Places the foot marker according to the follow state. In MOUSE mode it tracks the stored
    /// mouse point at the marker's own height while FIRE is held. On release it switches to
    /// SELECT_POINT without moving the marker on that call. SELECT_POINT shows the last waypoint,
    /// or the actor when the path is empty.
    /// </summary>
    public void FixFootPoint(GameObject footEffect)
    {        
        if (footEffect)
        {
            switch (m_fbFollowState)
            { 
                case FootPointFollowState.CHARACTER:
                    footEffect.transform.position = LastPos;
                    break;
                case FootPointFollowState.MOUSE:
                    if (GameInput.OnHeld(GameInput.GameAction.FIRE))
                    {
                        m_mbPoint.y = footEffect.transform.position.y;
                        footEffect.transform.position = m_mbPoint;
                    }
                    else
                    {
                        m_fbFollowState = FootPointFollowState.SELECT_POINT;
                    }
                    break;
                case FootPointFollowState.SELECT_POINT:
                    if (m_selectPointList != null && m_selectPointList.Count > 0)
                    {                        
                        footEffect.transform.position = GetLastSelectPointList();                       
                    }
                    else
                    {
                        footEffect.transform.position = LastPos;
                    }
                    break;
            }
        }
    }

    private bool m_canAddNewPoint = true;
    /// <summary>
    /// Ignored unless drag movement is enabled. MOUSE is refused in favour of SELECT_POINT when the
    /// path is full, and it reads the list count, so the list must be initialised first. The mouse
    /// point is stored in every accepted case.
    /// </summary>
    public void SetFootPointFollowState(FootPointFollowState type, Vector3 mbPos)
    { 
        if (IsUserDragMove())
        {
            switch (type)
            {
                case FootPointFollowState.CHARACTER:
                    m_fbFollowState = type;
                    break;
                case FootPointFollowState.MOUSE:
                    if (m_selectPointList.Count < Global.SELECT_POINT_ARRAY_MAX_SIZE)
                    {
                        m_fbFollowState = type;
                    }
                    else
                    { 
                        m_fbFollowState = FootPointFollowState.SELECT_POINT;   
                    }
                    break;
                case FootPointFollowState.SELECT_POINT:
                    m_fbFollowState = type;
                    break;
            }
            m_mbPoint = mbPos;
        }
    }

    /// <summary>
    /// When no select point is set and a path has been drawn, starts moving to the first waypoint.
    /// SetUserSelectPoint resumes movement for that point.
    /// </summary>
    public void StartDragMove()
    {
        if ( IsUserDragMove() )
        {
            Vector3 baseP = GetUserSelectPoint();
            Vector3 newP = GetFirstSelectPointList();
            if (baseP == INVALID_POS && newP != INVALID_POS)
            {
                SetUserSelectPoint(newP); 
            }
        }
    }

    /// <summary>
    /// Switches the foot marker to the last waypoint whatever value is passed, including when
    /// re-enabling additions.
    /// </summary>
    public void SetCanAddNewPoint(bool value)
    {
        m_canAddNewPoint = value;
        m_fbFollowState = FootPointFollowState.SELECT_POINT;
    }

    public bool GetCanAddNewPoint()
    {
        return m_canAddNewPoint;
    }

    /// <summary>
    /// Unity calls this when any renderer on the object becomes visible to a camera. The hidden
    /// mesh object is reactivated.
    /// </summary>
    void OnBecameVisible()
    {
        if (MeshObject != null)
        {
            if (!MeshObject.activeSelf)
            {
                MeshObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Called when no camera sees the renderers any longer. The mesh object is deactivated until it
    /// becomes visible again.
    /// </summary>
    void OnBecameInvisible()
    {
        if (MeshObject != null)
        {
            if (MeshObject.activeSelf)
            {
                MeshObject.SetActive(false);
            }
        }
    }

    #region network
    /// <summary>
    /// Creates the replication record for character types and for CharNum itself. Other enemy types
    /// get none.
    /// </summary>
    public void NetWorkAwake()
    {
        if (m_characterType <= Global.CharIndex.CharNum)
        {
            CharacterInitData = new NetWorkCharacterInitData();
        }
    }

    /// <summary>
    /// call the server character(enemy also have) add charcter(enemy) object to list
    /// if not server call client character to init some member Value
    /// </summary>
    public void CallAddActorToList()
    {
        if (networkView && networkView.isMine)
        {
            networkView.RPC("RPC_AddActorToList", RPCMode.Others);
        }
    }

    /// <summary>
    /// Asks the other peers to drop this actor from their level object lists. Unlike
    /// CallAddActorToList, it is sent by any peer holding a network view, not only the owner.
    /// </summary>
    public void CallRemoveActorToList()
    {
        if (networkView)
        {
            networkView.RPC("RPC_RemoveActorFromList", RPCMode.Others);
        }
    }

    /// <summary>
    /// Set the Character animation speed,play or stop animation
    /// </summary>
    /// <param name="animspeed"></param>
    public void CallCharacterEventMove(float animspeed)
    {
        if (networkView)
        {
            networkView.RPC("RPC_EventCharacterMove", RPCMode.Others, animspeed);
        }
    }

    /// <summary>
    /// Stop the character animation
    /// </summary>
    public void CallCharacterEventStop()
    {
        if (networkView)
        {            
            networkView.RPC("RPC_EventCharacterStop", RPCMode.Others);
        }
    }

    /// <summary>
    /// Play the appoint attack and attack move animation
    /// </summary>
    /// <param name="attack"> attack animation name</param>
    /// <param name="attackEnd">= null for no end animation</param>
    /// <param name="normalSpeed">weapon Time.attackInterVal</param>
    public void CallCharacterEventAttackMove(string attack, string attackEnd, float normalSpeed)
    {
        if (networkView)
        {
            networkView.RPC("RPC_EventCharacterAttackMove", RPCMode.Others, attack, attackEnd, normalSpeed);
        }
    }
    /// <summary>
    /// Play the appoint attack and attack animation
    /// </summary>
    /// <param name="attack">attack animation name</param>
    /// <param name="attackEnd">= null for no end animation</param>
    /// <param name="normalSpeed">weapon Time.attackInterVal</param>
    public void CallCharacterEventAttack(string attack, string attackEnd, float normalSpeed)
    {
        if (networkView)
        {
            networkView.RPC("RPC_EventCharacterAttack", RPCMode.Others, attack, attackEnd, normalSpeed);
        }
    }

    /// <summary>
    /// Create character Weapon Type
    /// </summary>
    /// <param name="weapon"></param>
    public void SetCharacterEventCreateWeapon(string weapon, EquipComponent comp, int level)
    {
        // Weapon name, component name and level are recorded for the buffered replay. A missing
        // component is stored as an empty string, which the receiving RPC cannot load, so it
        // passes a null component.
        CharacterInitData.WeaponName = weapon;
        if (comp == null)
        {
            CharacterInitData.WeaponComponent = string.Empty;
        }
        else
        {
            CharacterInitData.WeaponComponent = comp.name;
        }
        
        CharacterInitData.WeaponComponentLevel = level;        
    }

    /// <summary>
    /// Create Character Trinket Type
    /// </summary>
    /// <param name="trinket"></param>
    public void SetCharacterEventCreateTrinket(string trinket)
    {
        // Only the trinket name is recorded; the trinket has no component or level.
        CharacterInitData.TrinketName = trinket;
    }

    /// <summary>
    /// Create character Hat Type
    /// </summary>
    /// <param name="hat"></param>
    public void SetCharacterEventCreateHat(string hat, EquipComponent comp, int level)
    {
        // Recorded like the weapon, with an empty string standing for no component.
        CharacterInitData.HatName = hat;
        if (comp == null)
        {
            CharacterInitData.HatComponent = string.Empty;
        }
        else
        {
            CharacterInitData.HatComponent = comp.name;
        }

        CharacterInitData.HatComponentLevel = level;
    }

    /// <summary>
    /// Create character Upper Type
    /// </summary>
    /// <param name="upper"></param>
    public void SetCharacterEventCreateUpper(string upper, EquipComponent comp, int level)
    {
        // Recorded like the weapon, with an empty string standing for no component.
        CharacterInitData.UpperName = upper;
        if (comp == null)
        {
            CharacterInitData.UpperComponent = string.Empty;
        }
        else
        {
            CharacterInitData.UpperComponent = comp.name;
        }

        CharacterInitData.UpperComponentLevel = level;
    }

    /// <summary>
    /// Create character Pants Type
    /// </summary>
    /// <param name="pants"></param>
    public void SetCharacterEventCreatePants(string pants, EquipComponent comp, int level)
    {
        // Recorded like the weapon, with an empty string standing for no component.
        CharacterInitData.PantsName = pants;
        if (comp == null)
        {
            CharacterInitData.PantsComponent = string.Empty;
        }
        else
        {
            CharacterInitData.PantsComponent = comp.name;
        }

        CharacterInitData.PantsComponentLevel = level;
    }

    /// <summary>
    /// Init Weapon Level and init all the action data that base on weapon level
    /// </summary>
    /// <param name="weaponLevel"></param>
    public void SetCharacterEventWeaponLevel(int weaponLevel)
    {
        // Replayed to the other peers later as the RPC that initialises the weapon by level.
        CharacterInitData.WeaponLevel = weaponLevel;
    }

    public void SetCharacterEventCharacterLevel(int characterLevel)
    {
        // Replayed to the other peers as RPC_EventCharacterInitCharacterHp, which rebuilds base
        // stats for this level.
        CharacterInitData.CharacterLevel = characterLevel;
    }

    /// <summary>
    /// Call client character to Init by CharacterInitData that has been changed
    /// </summary>
    public void CallCharacterInitToOtherClient()
    {
        // Replays the recorded setup one second later by name, giving equipment and skill setters
        // time to fill CharacterInitData first.
        Invoke("InvokeCallCharacterInitToOtherClient", 1.0f);
    }

    /// <summary>
    /// Sends a weapon change with no component and level 0, followed by the weapon level. These
    /// RPCs are not buffered, so peers that join later do not receive them.
    /// </summary>
    public void CallCharacterChangeWeapon(string weapon, int weaponeLevel)
    {
        if (networkView)
        {
            networkView.RPC("RPC_EventCharacterCreateWeapon", RPCMode.Others, weapon, string.Empty, 0);
            networkView.RPC("RPC_EventCharacterInitWeapon", RPCMode.Others, weaponeLevel);
        }
    }

    public void CallCharacterUseSkill(string uiName)
    {
        if (networkView)
        {
            networkView.RPC("RPC_EventCharacterUseSkill", RPCMode.Others, uiName);
        }
    }

    /// <summary>
    /// Copies up to four skill IDs into their slot fields; IDs past the fourth are ignored. For
    /// each ID whose skill info exists, it stores the skill type and the player's level for that
    /// type in the matching slot.
    /// </summary>
    public void SetCharacterInitSkillData(int[] skillIdList)
    {
        for (int i = 0; i < skillIdList.Length; i++)
        {
            switch (i)
            {
                case 0:
                    CharacterInitData.skillId_1 = skillIdList[0];
                    break;
                case 1:
                    CharacterInitData.skillId_2 = skillIdList[1];
                    break;
                case 2:
                    CharacterInitData.skillId_3 = skillIdList[2];
                    break;
                case 3:
                    CharacterInitData.skillId_4 = skillIdList[3];
                    break;
            }
        }
        for (int i = 0; i < skillIdList.Length; i++)
        {
            if (DataCache.CurrentPlayerInfo != null)
            {
                string skillStr = DataCache.GetPrefabStrFromIndex((short)skillIdList[i]);
                SkillInfoData skillInfo = DataTables.GetSkillInfo(skillStr);
                if (skillInfo != null)
                {
                    int skillLV = DataCache.CurrentPlayerInfo.GetSkillLevel(skillInfo.m_type);
                    int skillType = skillInfo.m_type;
                    switch (i)
                    {
                        case 0:
                            CharacterInitData.skillLevel_1 = skillLV;
                            CharacterInitData.skillType_1 = skillType;
                            break;
                        case 1:
                            CharacterInitData.skillLevel_2 = skillLV;
                            CharacterInitData.skillType_2 = skillType;
                            break;
                        case 2:
                            CharacterInitData.skillLevel_3 = skillLV;
                            CharacterInitData.skillType_3 = skillType;
                            break;
                        case 3:
                            CharacterInitData.skillLevel_4 = skillLV;
                            CharacterInitData.skillType_4 = skillType;
                            break;
                    }
                }
            }
        }
    }

    #endregion

    #region NetWork CallInit Function
    /// <summary>
    /// Replays the owner's setup to the other peers as buffered RPCs, so peers that join later
    /// receive it too. Order matters: weapon, trinket and armor are created, renderers refreshed,
    /// the weapon level applied, base stats set from the character level, and then the four skill
    /// slots rebuilt.
    /// </summary>
    private void InvokeCallCharacterInitToOtherClient()
    {
        if (networkView && networkView.isMine)
        {
            networkView.RPC("RPC_EventCharacterCreateWeapon", RPCMode.OthersBuffered, CharacterInitData.WeaponName, CharacterInitData.WeaponComponent, CharacterInitData.WeaponComponentLevel);
            networkView.RPC("RPC_EventCharacterCreateTrinket", RPCMode.OthersBuffered, CharacterInitData.TrinketName);
            networkView.RPC("RPC_EventCharacterCreateHat", RPCMode.OthersBuffered, CharacterInitData.HatName, CharacterInitData.HatComponent, CharacterInitData.HatComponentLevel);
            networkView.RPC("RPC_EventCharacterCreateUpper", RPCMode.OthersBuffered, CharacterInitData.UpperName, CharacterInitData.UpperComponent, CharacterInitData.UpperComponentLevel);
            networkView.RPC("RPC_EventCharacterCreatePants", RPCMode.OthersBuffered, CharacterInitData.PantsName, CharacterInitData.PantsComponent, CharacterInitData.PantsComponentLevel);
            networkView.RPC("RPC_EventCharacterUpdateRenders", RPCMode.OthersBuffered);
            networkView.RPC("RPC_EventCharacterInitWeapon", RPCMode.OthersBuffered, CharacterInitData.WeaponLevel);
            networkView.RPC("RPC_EventCharacterInitCharacterHp", RPCMode.OthersBuffered, CharacterInitData.CharacterLevel);
            networkView.RPC("RPC_EventCharacterInitCharacterSkill", RPCMode.OthersBuffered,
                CharacterInitData.skillId_1, CharacterInitData.skillId_2, CharacterInitData.skillId_3, CharacterInitData.skillId_4,
                CharacterInitData.skillLevel_1, CharacterInitData.skillLevel_2, CharacterInitData.skillLevel_3, CharacterInitData.skillLevel_4,
                CharacterInitData.skillType_1, CharacterInitData.skillType_2, CharacterInitData.skillType_3, CharacterInitData.skillType_4
                );
        }
    }

    /// <summary>
    /// Buffered, so peers that join later still see this actor as dead.
    /// </summary>
    public void CallActorDie()
    {
        if (networkView)
        {
            networkView.RPC("RPC_EventCallActorDie", RPCMode.OthersBuffered);
        }
        
    }

    /// <summary>
    /// continuasly sync character hp
    /// </summary>
    /// <param name="hp"></param>
    public void CallSynCharacterHp(float hp)
    {
        // Not buffered; only the latest HP matters, and later changes send it again.
        if (networkView)
        {
            networkView.RPC("RPC_EventCallSynCharacterHp", RPCMode.Others, hp);
        }
    }

    public void CallInitNetworkInterpolatedTransformState()
    {
        // Seeds the interpolation component with the current position and rotation, so remote
        // smoothing does not start from a default pose.
        NetworkInterpolatedTransform nit = GetComponent<NetworkInterpolatedTransform>();
        if (nit)
        {
            nit.InitState(LastPos, this.transform.rotation);
        }
    }
    public void CallSetCharacterTraget(NetworkViewID viewId)
    {
        // Sends the view ID rather than an object, and receivers look the enemy up by that ID.
        if (networkView)
        {
            networkView.RPC("RPC_EventCallSetCharacterTraget", RPCMode.Others, viewId);
        }
    }

    #endregion

    #region NetWork  RPCFunction
    /// <summary>
    /// Runs on the other peers. A character is added to the level lists once, set to Idle with the
    /// idle animation, given a solid collider and 2 s of invulnerability, cleared of buffs and
    /// reset to no power-up. An enemy is only added to the enemy lists. Then FindTransform is sent
    /// to this object's components.
    /// </summary>
    [RPC]
    protected void RPC_AddActorToList()
    {
        // if character add object
        if (LevelInfo.Active)
        {
            if (m_characterType < Global.CharIndex.CharNum)
            {
                if (!LevelInfo.Active.m_currentCharObjects.Contains(gameObject))
                {
                    LevelInfo.Active.m_currentCharObjects.Add(gameObject);
                    LevelInfo.Active.m_currentCharActors.Add(this);
                    ActorState = State.Idle;
                    AnimationManager.PlayAnimation(transform, Global.Animation_Idle);
                    collider.isTrigger = false;
                    ShortImmortal(2.0f);
                    DelAllBuff();

                    CharacterAi ai = GetComponent<CharacterAi>();
                    ai.m_powerLevel = 0;
                    ai.m_currentPowerPercentage = 0.0f;
                    ai.m_isPowerUp = ai.m_isPowerDown = false;
                }
            }
            else
            {
                if (!LevelInfo.Active.m_currentEnemyObjects.Contains(gameObject))
                {
                    LevelInfo.Active.m_currentEnemyObjects.Add(gameObject);
                    LevelInfo.Active.m_currentEnemyActors.Add(this);
                }
            }

            SendMessage("FindTransform", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Removes the object from the level object lists only; the Actor lists filled by
    /// RPC_AddActorToList are left as they are.
    /// </summary>
    [RPC]
    protected void RPC_RemoveActorFromList()
    {
        if (LevelInfo.Active)
        {
            if (m_characterType < Global.CharIndex.CharNum)
            {
                if (LevelInfo.Active.m_currentCharObjects.Contains(gameObject))
                {
                    LevelInfo.Active.m_currentCharObjects.Remove(gameObject);
                }
            }
            else
            {
                if (LevelInfo.Active.m_currentEnemyObjects.Contains(gameObject))
                {
                    LevelInfo.Active.m_currentEnemyObjects.Remove(gameObject);
                }
            }
        }
    }
    /// <summary>
    /// Character run animation 
    /// </summary>
    /// <param name="animspeed"> animation speed (usd walk animation speed = 1)</param>
    [RPC]
    protected void RPC_EventCharacterMove(float animspeed)
    {
        // Forwards the move animation speed to the character AI; actors without CharacterAi ignore
        // it.
        CharacterAi bca = GetComponent<CharacterAi>();
        if (bca)
        {
            bca.Event_MoveAnimation(animspeed);
        }
    }

    /// <summary>
    /// Character stop play animation
    /// </summary>
    [RPC]
    protected void RPC_EventCharacterStop()
    {
        // Forwards the stop to the character AI, if present.
        CharacterAi bca = GetComponent<CharacterAi>();
        if (bca)
        {
            bca.Event_StopAnimation();
        }
    }

    /// <summary>
    /// play the appoint attack and attack move animation
    /// </summary>
    /// <param name="attack"></param>
    /// <param name="attackEnd"></param>
    [RPC]
    protected void RPC_EventCharacterAttackMove(string attack, string attackEnd, float normalSpeed)
    {
        // Forwards the attack-move animation names and speed to the character AI, if present.
        CharacterAi bca = GetComponent<CharacterAi>();
        if (bca)
        {
            bca.Event_AttackMoveAnimation(attack, attackEnd,normalSpeed);
        }
    }

    /// <summary>
    /// play the appoint attack and attack  animation
    /// </summary>
    /// <param name="attack"></param>
    /// <param name="attackEnd"></param>
    [RPC]
    protected void RPC_EventCharacterAttack(string attack, string attackEnd, float normalSpeed)
    {
        // Forwards the attack animation names and speed to the character AI, if present.
        CharacterAi bca = GetComponent<CharacterAi>();
        if (bca)
        {
            bca.Event_AttackAnimation(attack, attackEnd, normalSpeed);
        }
    }

    /// <summary>
    /// Character init the weapon by weaponType
    /// </summary>
    /// <param name="weapon">weaponType</param>
    [RPC]
    protected void RPC_EventCharacterCreateWeapon(string weapon, string compName, int level)
    {
        // Turns the component name back into an EquipComponent. An empty or unknown name leaves it
        // null, and the AI then creates the weapon without a component.
        BaseCharacterAi bca = GetComponent<BaseCharacterAi>();
        if (bca)
        {
            EquipComponent comp = null;
            GameObject compPerf = GetComponentPerfabObject(compName);
            if (compPerf)
            {
                comp = compPerf.GetComponent<EquipComponent>();
            }
            
            bca.Event_CharacterCreateWeapon(weapon, comp, level);
        }
    }

    [RPC]
    protected void RPC_EventCharacterCreateTrinket(string trinket)
    {
        // Forwards the trinket name to the AI; trinkets carry no component.
        BaseCharacterAi bca = GetComponent<BaseCharacterAi>();
        if (bca)
        {
            bca.Event_CharacterCreateTrinket(trinket);
        }
    }

    [RPC]
    protected void RPC_EventCharacterCreateHat(string hat, string compName, int level)
    {
        // Resolves the component by name, null when it does not load, before handing the hat to
        // the AI.
        BaseCharacterAi bca = GetComponent<BaseCharacterAi>();
        if (bca)
        {
            EquipComponent comp = null;
            GameObject compPerf = GetComponentPerfabObject(compName);
            if (compPerf)
            {
                comp = compPerf.GetComponent<EquipComponent>();
            }

            bca.Event_CharacterCreateHat(hat, comp, level);
        }
    }

    [RPC]
    protected void RPC_EventCharacterCreateUpper(string upper, string compName, int level)
    {
        // Resolves the component by name, null when it does not load, before handing the upper
        // armor to the AI.
        BaseCharacterAi bca = GetComponent<BaseCharacterAi>();
        if (bca)
        {
            EquipComponent comp = null;
            GameObject compPerf = GetComponentPerfabObject(compName);
            if (compPerf)
            {
                comp = compPerf.GetComponent<EquipComponent>();
            }

            bca.Event_CharacterCreateUpper(upper, comp, level);
        }
    }

    [RPC]
    protected void RPC_EventCharacterCreatePants(string pants, string compName, int level)
    {
        // Resolves the component by name, null when it does not load, before handing the pants to
        // the AI.
        BaseCharacterAi bca = GetComponent<BaseCharacterAi>();
        if (bca)
        {
            EquipComponent comp = null;
            GameObject compPerf = GetComponentPerfabObject(compName);
            if (compPerf)
            {
                comp = compPerf.GetComponent<EquipComponent>();
            }

            bca.Event_CharacterCreatePants(pants, comp, level);
        }
    }

    [RPC]
    protected void RPC_EventCharacterUpdateRenders()
    {
        // Asks the character AI to refresh its renderer list after the replayed equipment is
        // created.
        CharacterAi bca = GetComponent<CharacterAi>();
        if (bca)
        {
            bca.Event_UpdateCharacterRenders();
        }
    }
    /// <summary>
    /// Character use weapon weaponlevel init damage, attackradius and attack interval
    /// </summary>
    /// <param name="weaponLevel">weapon level</param>
    [RPC]
    protected void RPC_EventCharacterInitWeapon(int weaponLevel)
    {
        // Applies the weapon level to the equipped weapon; an empty weapon slot makes this a
        // no-op.
        Weapon weapon = (Weapon)GetEquip(EquipEnum.Weapon);
        if (weapon)
        {
            weapon.Event_WeaponInitAttr(weaponLevel);
        }
    }

    [RPC]
    protected void RPC_EventCharacterInitCharacterHp(int characterLevel)
    {
        // Rebuilds base stats from the owner's character level, with experience 0 on this peer.
        Event_InitActorAttr(characterLevel, 0);
    }

    [RPC]
    protected void RPC_EventCharacterInitCharacterSkill(int id_1, int id_2, int id_3, int id_4, int level_1, int level_2, int level_3, int level_4, int type_1, int type_2, int type_3, int type_4)
    {
        // All twelve values are stored in CharacterInitData, which NetWorkAwake must have created.
        // Only the four IDs are used to rebuild skills, and the levels and types stay in the
        // record.
        CharacterInitData.skillId_1 = id_1;
        CharacterInitData.skillId_2 = id_2;
        CharacterInitData.skillId_3 = id_3;
        CharacterInitData.skillId_4 = id_4;

        CharacterInitData.skillLevel_1 = level_1;
        CharacterInitData.skillLevel_2 = level_2;
        CharacterInitData.skillLevel_3 = level_3;
        CharacterInitData.skillLevel_4 = level_4;

        CharacterInitData.skillType_1 = type_1;
        CharacterInitData.skillType_2 = type_2;
        CharacterInitData.skillType_3 = type_3;
        CharacterInitData.skillType_4 = type_4;

        int[] skillIdList = new int[4];
        skillIdList[0] = CharacterInitData.skillId_1;
        skillIdList[1] = CharacterInitData.skillId_2;
        skillIdList[2] = CharacterInitData.skillId_3;
        skillIdList[3] = CharacterInitData.skillId_4;

        Event_InitCharacterSkill(skillIdList);
    }

    [RPC]
    protected void RPC_EventCharacterUseSkill(string UIname)
    {
        UseSkill(UIname);
    }

    [RPC]
    protected void RPC_EventCallActorDie()
    {
        // Dies 0.3 s after the RPC arrives. Event_ActorDie checks IsDead again, so a death that
        // also happened locally does not repeat.
        if (!IsDead())
        {
            Invoke("Event_ActorDie", 0.3f);
        }
    }

    /// <summary>
    /// continuasly sync character hp
    /// </summary>
    /// <param name="hp"></param>
    [RPC]
    protected void RPC_EventCallSynCharacterHp(float hp)
    {
        // Writes HP directly without clamping or death checks. Only the owner sends these, and
        // this peer does not send HP back because its view is not owned.
        m_curHp = hp;
    }

    [RPC]
    protected void RPC_EventCallSetCharacterTraget(NetworkViewID viewId)
    {
        // Looks up the enemy with the given view ID. No match clears the target.
        // SetUserSelectTarget then skips the retarget RPC here, because this peer does not own the
        // view.
        if (LevelInfo.Active)
        {
            GameObject target = null;
            for (int i = 0; i < LevelInfo.Active.m_currentEnemyObjects.Count; i++)
            {
                GameObject enemy = LevelInfo.Active.m_currentEnemyObjects[i];
                if (enemy && enemy.networkView && enemy.networkView.viewID == viewId)
                {
                    target = enemy;
                    break;
                }
            }

            SetUserSelectTarget(target);
        }
    }

    #endregion
}
