/*
 * Runs a level scene. It picks and loads the playable character templates, spawns them once the
 * character mesh data and player data are ready, and keeps the shared lists of live characters and
 * enemies that other code uses for range checks and lookups. Awake chooses templates, wave
 * spawners and music clips. The Start coroutine waits for the character generator and then
 * publishes the instance as LevelInfo.Active. Update creates the characters once per load, guarded
 * by the static m_createDone, and animates pooled floating damage labels. Static members hold
 * per-level totals (gold, gems, combos, perfect run) and the pause flag, so they outlive the
 * instance and are reset in Awake and Start.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class LevelInfo : MonoBehaviour {

    /// <summary>
    /// Per-class spawn switches. Awake may overwrite them from the character selection screen, and
    /// a false switch leaves that template unloaded, so Start and Create skip the class.
    /// </summary>
    public bool m_isCreateWarrior = true;
    public bool m_isCreateMedic = true;
    public bool m_isCreateGunner = true;
    public bool m_isCreateExplode = true;
    /// <summary>
    /// Character templates loaded from Resources in Awake. A null template tells Start, Create and
    /// CreateMainActorByCharIndex not to handle that class.
    /// </summary>
    private GameObject m_createWarrior = null;
    private GameObject m_createMedic = null;
    private GameObject m_createGunner = null;
    private GameObject m_createExplode = null;

    /// <summary>
    /// When true, Awake ignores the four spawn switches and keeps only the class chosen on the
    /// selection screen: Gunner if Gunner was selected, otherwise Explode.
    /// </summary>
    public bool m_UserSelectChararcterNum = false;
    /// <summary>
    /// Spawn positions per class. When m_CreateCharYFix is set, their y is replaced by
    /// Global.BackGroundY, and network clients shift x by 0.5.
    /// </summary>
    public Vector3 m_WarriorPos = Vector3.zero;
    public Vector3 m_MedicPos = Vector3.zero;
    public Vector3 m_GunnerPos = Vector3.zero;
    public Vector3 m_ExplodePos = Vector3.zero;
    /// <summary>
    /// Number of filled m_charObject slots, counted in Update right after Create runs.
    /// </summary>
    [HideInInspector]
    public int m_charNum = 0;
    /// <summary>
    /// Live characters and enemies, each list added to alongside its Actor list. OverlapSphere,
    /// CheckSphere and GetCharObject scan these lists rather than querying physics.
    /// </summary>
    [HideInInspector]
    public List<GameObject> m_currentCharObjects = null;
    [HideInInspector]
    public List<Actor> m_currentCharActors = null;
    [HideInInspector]
    public List<GameObject> m_currentEnemyObjects = null;
    [HideInInspector]
    public List<Actor> m_currentEnemyActors = null;
    [HideInInspector]
    public Actor m_myActor = null;
    /// <summary>
    /// Slots by class. CreateNewChar stores Warrior in 0, Gunner in 1, Medic in 2 and Explode in 3.
    /// </summary>
    [HideInInspector]
    public GameObject[] m_charObject = new GameObject[4];
    [HideInInspector]
    public List<GameObject> m_currentCollectableObjects = new List<GameObject>();
    public float BoundMinX = -100;
    public float BoundMaxX = 100;
    public float BoundMinZ = -100;
    public float BoundMaxZ = 100;

    /// <summary>
    /// Awake treats a group whose four values are exactly -100/100 as not set in the Inspector and
    /// fills in fixed values. Editing any one value keeps the whole group as authored.
    /// </summary>
    public float CharMinX = -100;
    public float CharMaxX = 100;
    public float CharMinZ = -100;
    public float CharMaxZ = 100;

    public float CameraMinX = -100;
    public float CameraMaxX = 100;
    public float CameraMinZ = -100;
    public float CameraMaxZ = 100;

    public bool m_CreateCharYFix = true;

    private AudioSource m_audioSource;
    public AudioClip m_bgMusic;
    public AudioClip m_bossMusic;
    public AudioClip m_bossSfx;
    public AudioClip m_bossEndMusic;
    /// <summary>
    /// True if a boss was among the tracked enemies at the last Event_RefreshBoss. Comparing it
    /// with the new state makes boss music start and stop only on a change.
    /// </summary>
    private bool m_hasBoss = false;
    private bool m_extremeBlack = false;
    private int m_enemyKillNum = 0;

    [HideInInspector]
    public Robot ActiveBlackHole = null;
    [HideInInspector]
    public Robot ActiveTimeFreeze = null;
    [HideInInspector]
    public int m_killNumberDuringTimeFreeze = 0;

    /// <summary>
    /// Per-level counters, both zeroed in Awake. m_switchWeaponTime rises in Event_ChangeWeapon.
    /// </summary>
    [HideInInspector]
    public int m_selectEnemyTime = 0;
    [HideInInspector]
    public int m_switchWeaponTime = 0;

    public GameObject m_tutorialManager = null;
    private GameObject m_tutorialObject = null;

    private GameObject[] m_WallColliders;
    private Bounds[] m_WallCollidersList;
    private GameObject backGround;
    /// <summary>
    /// Static, so it survives across scenes. Awake and OnLevelWasLoaded reset it so that Update
    /// runs Create again for the new level.
    /// </summary>
    public static bool m_createDone = false;
    public static bool m_showGUI = true;
    private static bool m_GAME_PAUSE = false;
    /// <summary>
    /// Reports paused whenever a tutorial is active, regardless of the stored flag. Setting it
    /// false during a tutorial has no visible effect until the tutorial ends.
    /// </summary>
    public static bool GAME_PAUSE
    {
        get
        {
            if (null != TutorialManager.Active && TutorialManager.Active.IsActive())
            {
                return true;
            }
            return LevelInfo.m_GAME_PAUSE;
        }
        set {
            LevelInfo.m_GAME_PAUSE = value;
        }
    }

    public bool HasBoss
    {
        get
        {
            return m_hasBoss;
        }
        set
        {
            m_hasBoss = value;
        }
    }
    public int EnemyKillNum
    {
        get
        {
            return m_enemyKillNum;
        }
        set
        {
            m_enemyKillNum = value;
        }
    }

    private NetworkLevelLoad m_netWorkLevelLoad = null;

    public static bool NO_SHOW_GAME_PAUSE_MENU = false;
    public static int m_GainGlod = 0;
    public static int m_gainGem = 0;

    public static LevelInfo Active = null;

    /// <summary>
    /// Tags that CheatValue stores next to an offset value. They tell UnCheatValue whether
    /// Global.UnCheatCode was added (LEFT) or subtracted (RIGHT).
    /// </summary>
    public static int CHEAT_CODE_LEFT = 11;
    public static int CHEAT_CODE_RIGHT = 22;

    /// <summary>
    /// Backing storage for Combo and MaxCombo. The int fields hold offset values and the *CheatCode
    /// fields hold the tag needed to recover them, so read them only through the properties.
    /// </summary>
    private static int m_comboCheatCode = 0;
    private static int m_maxComboCheatCode = 0;
    private static int m_maxCombo = 0;
    private static int m_combo = 0;
    private static bool m_combosNewRecord = false;
    private static bool m_isPerfectLevel = true;

    /// <summary>
    /// Animation caches keyed by int. They are cleared in Awake and OnDestroy, so entries from a
    /// previous level are not reused.
    /// </summary>
    public static Dictionary<int, Animation> BaseAnimationPool = new Dictionary<int, Animation>();
    public static Dictionary<int, Animation> TorsoAnimationPool = new Dictionary<int, Animation>();

    /// <summary>
    /// Seconds left of the boss-end clip. When Update counts it down to zero, it switches back to
    /// the background track.
    /// </summary>
    private float m_musicTimer = 0.0f;

    /// <summary>
    /// Six parallel lists form a pool of floating damage labels. Index i in every list describes
    /// the same label, and a timer at or below zero marks the slot as free for reuse.
    /// </summary>
    private List<GameObject> CriticalDamageNumbers = new List<GameObject>();
    private List<Actor> CriticalDamageNumberActors = new List<Actor>();
    private List<Vector3> CriticalDamageNumberPosition = new List<Vector3>();
    private List<float> CriticalDamageNumberTimer = new List<float>();
    private List<int> CriticalDamageNumberOrbIndex = new List<int>();
    private List<float> CriticalDamageNumberYOffset = new List<float>();
    /// <summary>
    /// Animation tuning in seconds and screen units. With lifetime 1, the label rises at 200 per
    /// second for the first third and at 80 for the rest, grows from half to full size over the
    /// first third, and fades over the last third.
    /// </summary>
    private float CriticalDamageLifeTime = 1f;
    private float CriticalDamageSpeed1 = 200;
    private float CriticalDamageSpeed2 = 80;
    private float CriticalDamageSpeedChangeTimeRatio = 0.333f;
    private float CriticalDamageScaleEndTimeRatio = 0.333f;
    private float CriticalDamageFadeOutTimeRatio = 0.667f;

    void Awake()
    {
        // The Char bounds get the same values in both branches. Only the camera bounds depend on
        // whether either screen dimension reaches 1024.
        if (Screen.width >= 1024 || Screen.height >= 1024)
        {
            if (CharMinX == -100 && CharMaxX == 100 && CharMinZ == -100 && CharMaxZ == 100)
            {
                CharMinX = -13;
                CharMaxX = 19;
                CharMinZ = -24;
                CharMaxZ = 25;
            }

            if (CameraMinX == -100 && CameraMaxX == 100 && CameraMinZ == -100 && CameraMaxZ == 100)
            {
                CameraMinX = -23;
                CameraMaxX = -2;
                CameraMinZ = -17;
                CameraMaxZ = 17;
            }
        }
        else
        {
            if (CharMinX == -100 && CharMaxX == 100 && CharMinZ == -100 && CharMaxZ == 100)
            {
                CharMinX = -13;
                CharMaxX = 19;
                CharMinZ = -24;
                CharMaxZ = 25;
            }

            if (CameraMinX == -100 && CameraMaxX == 100 && CameraMinZ == -100 && CameraMaxZ == 100)
            {
                CameraMinX = -21;
                CameraMaxX = 2;
                CameraMinZ = -18;
                CameraMaxZ = 18;
            }
        }

        // These static flags outlive the previous level, so each new LevelInfo starts unpaused and
        // with character creation pending.
        LevelInfo.m_GAME_PAUSE = false;

        LevelInfo.m_createDone = false;

        m_selectEnemyTime = 0;
        m_switchWeaponTime = 0;

        if (m_UserSelectChararcterNum)
        {
            if (UICharacterSelect.SelectCharacterType == Global.CharIndex.Gunner)
            {
                m_isCreateWarrior = false;
                m_isCreateMedic = false;
                m_isCreateGunner = true;
                m_isCreateExplode = false;
            }
            else
            {
                m_isCreateWarrior = false;
                m_isCreateMedic = false;
                m_isCreateGunner = false;
                m_isCreateExplode = true;
            }
        }

        // In network games and the shop scene, both the Gunner and Explode templates are loaded.
        // Create later spawns only the one matching the selected class.
        if (Global.IsNetWork || Application.loadedLevelName == Global.ShopSceneName)
        {
            m_isCreateGunner = true;
            m_isCreateExplode = true;
        }


        if (m_isCreateWarrior)
        {
            m_createWarrior = (GameObject)Resources.Load("Character_Template/WarriorBehaviour", typeof(GameObject));
        }

        if (m_isCreateMedic)
        {
            m_createMedic = (GameObject)Resources.Load("Character_Template/DoctorBehaviour", typeof(GameObject));
        }

        if (m_isCreateGunner)
        {
            m_createGunner = (GameObject)Resources.Load("Character_Template/GirlBehaviour", typeof(GameObject));
        }
        if (m_isCreateExplode)
        {
            m_createExplode = (GameObject)Resources.Load("Character_Template/ExplodeBehaviour", typeof(GameObject));
        }

        // Wave resources repeat every 50 waves: (SelectedWave - 1) % 50 + 1 keeps wave 50 as 50
        // and turns wave 51 into 1. The mission manager is created only when the spawner resource
        // exists.
        if (UILoading.LOAD_SCENE.Contains(Global.WaveName))
        {
            if (Global.SelectedWave > 0)
            {
                GameObject spawner = (GameObject)Resources.Load("Spawners/wave" + ((Global.SelectedWave - 1) % 50 + 1));
                GameObject missionManager = (GameObject)Resources.Load("Missions/MissionManager" + ((Global.SelectedWave - 1) % 50 + 1));
                if (spawner)
                {
                    GameObject spawnNow = (GameObject)Instantiate(spawner);
                    if (missionManager)
                    {
                        GameObject missionNow = (GameObject)Instantiate(missionManager);
                        Global.InitMissionManger(missionNow, spawnNow);
                    }
                }
            }
        }
        else if (UILoading.LOAD_SCENE.Contains("Scene2"))
        {
            // Clips assigned in the Inspector are kept. Only empty slots are filled from Resources
            // for this scene.
            if (m_bgMusic == null)
            {
                m_bgMusic = Resources.Load("Sound/Power_Plant") as AudioClip;
            }
            if (m_bossMusic == null)
            {
                m_bossMusic = Resources.Load("Sound/Boss1_1") as AudioClip;
            }
            if (m_bossSfx == null)
            {
                m_bossSfx = Resources.Load("Sound/BattletoBoss") as AudioClip;
            }
            if (m_bossEndMusic == null)
            {
                m_bossEndMusic = Resources.Load("Sound/BosstoBattle") as AudioClip;
            }
        }

        // Scene3 is checked independently of the wave and Scene2 tests. As there, only clips left
        // empty are loaded.
        if (UILoading.LOAD_SCENE.Contains("Scene3"))
        {
            if (m_bgMusic == null)
            {
                m_bgMusic = Resources.Load("Sound/Factory_Ruin") as AudioClip;
            }
            if (m_bossMusic == null)
            {
                m_bossMusic = Resources.Load("Sound/Boss1_1") as AudioClip;
            }
            if (m_bossSfx == null)
            {
                m_bossSfx = Resources.Load("Sound/BattletoBoss") as AudioClip;
            }
            if (m_bossEndMusic == null)
            {
                m_bossEndMusic = Resources.Load("Sound/BosstoBattle") as AudioClip;
            }
        }
        
        // Clearing here, before any character is made, stops animation entries from a previous
        // level from being matched.
        BaseAnimationPool.Clear();
        TorsoAnimationPool.Clear();
    }

    /// <summary>
    /// Runs as a coroutine so it can yield frames until the character generator has the needed
    /// meshes. Only a LevelInfo whose Start finds Active unset does the setup.
    /// </summary>
    IEnumerator Start()
    {
        NO_SHOW_GAME_PAUSE_MENU = false;
        if (null == LevelInfo.Active)
        {
            m_currentCharObjects.Clear();
            m_currentCharActors.Clear();

            m_currentEnemyObjects.Clear();
            m_currentEnemyActors.Clear();

            if (Global.IsNetWork)
            {
                m_netWorkLevelLoad = (NetworkLevelLoad)FindObjectOfType(typeof(NetworkLevelLoad));
            }

            // ConfigReady stays false while waiting, so Update cannot call Create before
            // CreateChar.generator exists.
            CreateChar.ConfigReady = false;

            // The base and torso meshes of each loaded template are collected, so ReadyToUse is
            // polled for exactly the meshes Create will need.
            List<GameObject> listBase = new List<GameObject>();
            List<GameObject> listTorso = new List<GameObject>();

            if (m_createWarrior)
            {
                Actor recordActor = m_createWarrior.GetComponent<Actor>();
                if (recordActor)
                {
                    if (recordActor.m_meshPrefab)
                    {
                        listBase.Add(recordActor.m_meshPrefab);
                    }
                    if (recordActor.m_meshTorso)
                    {
                        listTorso.Add(recordActor.m_meshTorso);
                    }
                }
            }

            if (m_createMedic)
            {
                Actor recordActor = m_createMedic.GetComponent<Actor>();
                if (recordActor)
                {
                    if (recordActor.m_meshPrefab)
                    {
                        listBase.Add(recordActor.m_meshPrefab);
                    }
                    if (recordActor.m_meshTorso)
                    {
                        listTorso.Add(recordActor.m_meshTorso);
                    }
                }
            }

            if (m_createGunner)
            {
                Actor recordActor = m_createGunner.GetComponent<Actor>();
                if (recordActor)
                {
                    if (recordActor.m_meshPrefab)
                    {
                        listBase.Add(recordActor.m_meshPrefab);
                    }
                    if (recordActor.m_meshTorso)
                    {
                        listTorso.Add(recordActor.m_meshTorso);
                    }
                }
            }

            if (m_createExplode)
            {
                Actor recordActor = m_createExplode.GetComponent<Actor>();
                if (recordActor)
                {
                    if (recordActor.m_meshPrefab)
                    {
                        listBase.Add(recordActor.m_meshPrefab);
                    }
                    if (recordActor.m_meshTorso)
                    {
                        listTorso.Add(recordActor.m_meshTorso);
                    }
                }
            }

            if (listBase.Count > 0)
            {
                // yield return 0 resumes on the next frame. If no template has a base mesh, the
                // wait and generator creation are skipped, and Update returns early for as long as
                // the generator is null.
                while (!CharacterGenerator.ReadyToUse(listBase.ToArray(), listTorso.ToArray()))
                {
                    yield return 0;
                }
                CreateChar.generator = CharacterGenerator.Create();
            }

            CreateChar.ConfigReady = true;

            AudioManager.PlayMusic(m_audioSource, m_bgMusic, 0.4f);

            m_GainGlod = 0;
            m_gainGem = 0;

            m_isPerfectLevel = true;
            ClearCombos();
            ClearMaxCombo();

            MaxCombo = 0;

            // Active is published only after the templates, generator and counters are ready. The
            // tutorial, wall and background lookups follow it.
            LevelInfo.Active = this;

            if (Application.loadedLevelName.Contains(Global.WaveName) && DataCache.CurrentPlayerInfo != null)
            {
                int waveLevel = DataCache.CurrentPlayerInfo.GetWaveLevel();
                // The tutorial manager is instantiated only on the wave scene when the player's
                // wave level is 1, and at most once per instance.
                if (m_tutorialManager && m_tutorialObject == null && waveLevel == 1)
                {
                    m_tutorialObject = (GameObject)Instantiate(m_tutorialManager);
                }
            }
            // Wall bounds are captured once here, so IsInWalls does not reflect walls that move or
            // appear later.
            m_WallColliders = GameObject.FindGameObjectsWithTag(Global.WALL_TAG);
            m_WallCollidersList = new Bounds[m_WallColliders.Length];
            for(int i=0;i<m_WallColliders.Length;++i)
            {
                m_WallCollidersList[i] = m_WallColliders[i].collider.bounds;
            }
            backGround = GameObject.FindGameObjectWithTag(Global.BACKGROUND_TAG);
        }
    }
    /// <summary>
    /// True if pos lies inside the axis-aligned world bounds of any wall collider captured in
    /// Start. Before Start has filled the array, it returns false.
    /// </summary>
    public bool IsInWalls(Vector3 pos)
    {
        if (m_WallCollidersList != null)
        {
            for (int i = 0; i < m_WallCollidersList.Length; ++i )
            {
                if (m_WallCollidersList[i].Contains(pos))
                {
                    return true;
                }
            }
        }
        return false;
    }

    void Update()
    {
        // In network games nothing advances, including the damage-label animation, until enough
        // players are ready.
        if (Global.IsNetWork && !Global.IsReadyPlayerNumEnough())
        {
            return;
        }

        // Counting down m_musicTimer lets the boss-end clip play for its full length before the
        // background music returns.
        if (m_musicTimer > 0)
        {
            m_musicTimer -= Time.deltaTime;
            if (m_musicTimer <= 0)
            {
                m_musicTimer = 0;
                AudioManager.PlayMusic(m_audioSource, m_bgMusic, 0.8f);
            }
        }

        // Creation waits for both the generator from Start and the player data. These early
        // returns also pause the damage-label update.
        if (null == CreateChar.generator)
        {
            return;
        }

        if (!DataCache.m_dataLoadReady)
        {
            return;
        }

        if (!LevelInfo.m_createDone && CreateChar.ConfigReady)
        {
            Create();
            for (int i = 0; i < m_charObject.Length; i++)
            {
                if (null != Active.m_charObject[i])
                {
                    m_charNum++;
                }
            }
            LevelInfo.m_createDone = true;
        }

        UpdateCriticalDamageNumber();
    }

    /// <summary>
    /// Shows damage as a floating label above actor. It reuses a free pool slot or instantiates a
    /// new one from UIGameManager's prefab. Nothing is shown when orbIndex is 0 or more, when
    /// damage is the string "0", or when no UIGameManager is active.
    /// </summary>
    public void PlayCriticalDamageNumber(Actor actor, string damage, Color color, int orbIndex = -1)
    {
        if (orbIndex >= 0)
        {
            return;
        }

        if (damage.Equals("0"))
        {
            return;
        }

        if (UIGameManager.Active)
        {
            // One random vertical offset between -10 and 10 is stored with the slot, so the label
            // keeps the same offset on every frame while it rises.
            float yOffset = UnityEngine.Random.Range(-10.0f, 10.0f);

            GameObject damageGameObject = null;
            // The first slot whose timer has run out is reused. A new object is instantiated only
            // if every pooled label is still showing.
            for (int i = 0; i < CriticalDamageNumberTimer.Count; ++i)
            {
                if (CriticalDamageNumberTimer[i] <= 0)
                {
                    damageGameObject = CriticalDamageNumbers[i];
                    damageGameObject.SetActive(true);

                    CriticalDamageNumberTimer[i] = CriticalDamageLifeTime;
                    CriticalDamageNumberPosition[i] = actor.transform.position;
                    CriticalDamageNumberActors[i] = actor;
                    CriticalDamageNumberOrbIndex[i] = orbIndex;
                    CriticalDamageNumberYOffset[i] = yOffset;
                    break;
                }
            }

            if (damageGameObject == null)
            {
                damageGameObject = (GameObject)Instantiate(UIGameManager.Active.m_criticalDamagePrefab);
                CriticalDamageNumbers.Add(damageGameObject);

                CriticalDamageNumberTimer.Add(CriticalDamageLifeTime);
                CriticalDamageNumberPosition.Add(actor.transform.position);
                CriticalDamageNumberActors.Add(actor);
                CriticalDamageNumberOrbIndex.Add(orbIndex);
                CriticalDamageNumberYOffset.Add(yOffset);
            }

            if (damageGameObject)
            {
                EZScreenPlacement screenPlacement = damageGameObject.GetComponent<EZScreenPlacement>();

                Vector3 pos = actor.transform.position;
                // The label anchors at the actor's position, raised by the height of its collider
                // bounds.
                pos.y += actor.collider.bounds.size.y;

                // WorldToScreenPoint measures y up from the bottom. Subtracting from Screen.height
                // gives the distance from the top, which is then negated before the offsets are
                // added. Example: with screen height 768, a point at y 600 becomes 168, then -168.
                pos = Camera.main.WorldToScreenPoint(pos);
                pos.y = Screen.height - pos.y;
                pos.y = -pos.y;
                pos.y += yOffset;
                pos.x += 8f;
                // Orb indexes 0 to 3 shift x by -50, +50, -100 and +100 on top of the base 8.
                // Other indexes add only the 8.
                float orbOffsetX = 50.0f;
                if (orbIndex == 0)
                {
                    pos.x -= orbOffsetX;
                }
                else if (orbIndex == 1)
                {
                    pos.x += orbOffsetX;
                }
                else if (orbIndex == 2)
                {
                    pos.x -= orbOffsetX * 2;
                }
                else if (orbIndex == 3)
                {
                    pos.x += orbOffsetX * 2;
                }
                screenPlacement.PositionOnScreen(pos);

                damageGameObject.transform.localScale = Vector3.one;

                // Expects the prefab to have a child named "Text" with a SpriteText component.
                SpriteText spriteText = damageGameObject.transform.FindChild("Text").GetComponent<SpriteText>();
                spriteText.SetColor(color);
                spriteText.Text = damage;
            }
        }
    }

    /// <summary>
    /// Advances every live label each frame. A label expires when its timer reaches 0 and is hidden
    /// at once if its actor was destroyed; otherwise it is moved, scaled and faded.
    /// </summary>
    private void UpdateCriticalDamageNumber()
    {
        for (int i = 0; i < CriticalDamageNumberTimer.Count; ++i)
        {
            if (CriticalDamageNumberTimer[i] > 0)
            {
                CriticalDamageNumberTimer[i] -= Time.deltaTime;
                if (CriticalDamageNumberTimer[i] <= 0)
                {
                    CriticalDamageNumberTimer[i] = 0;
                    CriticalDamageNumbers[i].SetActive(false);
                }
                else if (CriticalDamageNumberActors[i])
                {
                    EZScreenPlacement screenPlacement = CriticalDamageNumbers[i].GetComponent<EZScreenPlacement>();

                    // Uses the position stored when the label was shown, so the label stays where
                    // the hit landed even if the actor moves. Only the collider height is read
                    // live.
                    Vector3 pos = CriticalDamageNumberPosition[i];
                    pos.y += CriticalDamageNumberActors[i].collider.bounds.size.y;

                    pos = Camera.main.WorldToScreenPoint(pos);
                    pos.y = Screen.height - pos.y;

                    // The rise has two speeds, both measured from the time shown (1 - timer). At
                    // timer 0.8, still in the first third, the rise is 0.2 * 200 = 40. At timer
                    // 0.2 it is 0.333 * 200 = 66.6 plus (0.667 - 0.2) * 80 = 37.4, about 104. Both
                    // formulas give 66.6 at the switch point.
                    if (CriticalDamageNumberTimer[i] > CriticalDamageLifeTime * (1 - CriticalDamageSpeedChangeTimeRatio))
                    {
                        pos.y = -pos.y + (CriticalDamageLifeTime - CriticalDamageNumberTimer[i]) * CriticalDamageSpeed1;
                    }
                    else
                    {
                        pos.y = -pos.y + CriticalDamageLifeTime * CriticalDamageSpeedChangeTimeRatio * CriticalDamageSpeed1 + (CriticalDamageLifeTime * (1 - CriticalDamageSpeedChangeTimeRatio) - CriticalDamageNumberTimer[i]) * CriticalDamageSpeed2;
                    }
                    int orbIndex = CriticalDamageNumberOrbIndex[i];
                    pos.y += CriticalDamageNumberYOffset[i];
                    pos.x += 8f;
                    float orbOffsetX = 50.0f;
                    if (orbIndex == 0)
                    {
                        pos.x -= orbOffsetX;
                    }
                    else if (orbIndex == 1)
                    {
                        pos.x += orbOffsetX;
                    }
                    else if (orbIndex == 2)
                    {
                        pos.x -= orbOffsetX * 2;
                    }
                    else if (orbIndex == 3)
                    {
                        pos.x += orbOffsetX * 2;
                    }
                    screenPlacement.PositionOnScreen(pos);

                    // Scale grows from 0.5 to 1 over the first third. At timer 0.9 the rate is 0.1
                    // / 0.333 ≈ 0.3, giving a scale of about 0.65; after the first third the rate
                    // is clamped at 1.
                    float scaleRate = (CriticalDamageLifeTime - CriticalDamageNumberTimer[i]) / (CriticalDamageLifeTime * CriticalDamageScaleEndTimeRatio);
                    CriticalDamageNumbers[i].transform.localScale = Vector3.Lerp(Vector3.one * 0.5f, Vector3.one * 1f, scaleRate > 1 ? 1 : scaleRate);

                    // Alpha stays at 1 until the final third, then falls linearly. At timer 0.2,
                    // alpha is 0.2 / 0.333 ≈ 0.6.
                    float fadeAlpha = CriticalDamageNumberTimer[i] / (CriticalDamageLifeTime * (1f - CriticalDamageFadeOutTimeRatio));
                    SpriteText spriteText = CriticalDamageNumbers[i].transform.FindChild("Text").GetComponent<SpriteText>();
                    spriteText.SetColorAlpha((fadeAlpha > 1) ? 1 : fadeAlpha);
                }
                else
                {
                    CriticalDamageNumberTimer[i] = 0;
                    CriticalDamageNumbers[i].SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Expires every pooled label at once. The next PlayCriticalDamageNumber call reuses them.
    /// </summary>
    public void HideAllCriticalDamageNumber()
    {
        for (int i = 0; i < CriticalDamageNumberTimer.Count; ++i)
        {
            CriticalDamageNumberTimer[i] = 0;
            CriticalDamageNumbers[i].SetActive(false);
        }
    }

    /// <summary>
    /// Adds a non-negative amount to the level's gold total. A negative amount is refused, and so
    /// is a sum that wraps past int.MaxValue to a negative value; in both cases the total is
    /// unchanged.
    /// </summary>
    public static bool AddGainGlod(int num)
    {
        if (num >= 0)
        {
            int total = m_GainGlod + num;
            if (total < 0)
            {
                return false;
            }
            else
            {
                m_GainGlod = total;
                return true;
            }
        }
        else
        {
            return false;
        }
    }
    public static int GetGainGold()
    {
        return m_GainGlod;
    }

    public static void ClearGainGlod()
    {
        m_GainGlod = 0;
    }

    public static void SetPerfectLevelFailed()
    {
        m_isPerfectLevel = false;
    }

    public static bool GetPerfectLevelState()
    {
        return m_isPerfectLevel;
    }
    /// <summary>
    /// Marks the blueprint as owned for the currently selected class in the player data. It always
    /// returns true.
    /// </summary>
    public static bool AddBlueprint(string equipName)
    {
        DataCache.CurrentPlayerInfo.SetBlueprintStatus(UICharacterSelect.SelectCharacterType, equipName, true);
        return true;
    }
    public static bool HasBlueprint(string equipName)
    {
        return DataCache.CurrentPlayerInfo.GetBlueprintStatus(UICharacterSelect.SelectCharacterType, equipName);
    }

    /// <summary>
    /// Follows the same rules as AddGainGlod: negative amounts and sums that wrap to negative are
    /// refused, leaving the gem total unchanged.
    /// </summary>
    public static bool AddGemGain(int num)
    {
        if (num >= 0)
        {
            int total = m_gainGem + num;
            if (total < 0)
            {
                return false;
            }
            else
            {
                m_gainGem = total;
                return true;
            }
        }
        else
        {
            return false;
        }
    }
    public static int GetGemGain()
    {
        return m_gainGem;
    }

    public static void ClearGemGain()
    {
        m_gainGem = 0;
    }

    /// <summary>
    /// Resets only the running combo and the new-record flag, and removes the main actor's energy
    /// orb buff if there is a main actor. MaxCombo is left for ClearMaxCombo.
    /// </summary>
    public void ClearCombos()
    {
        Combo = 0;
        m_combosNewRecord = false;
        if (m_myActor)
        {
            m_myActor.RemoveEnergyOrbBuff();
        }
    }

    /// <summary>
    /// Zeroing the tag as well makes UnCheatValue return the stored 0 unchanged, because 0 matches
    /// neither LEFT nor RIGHT.
    /// </summary>
    public static void ClearMaxCombo()
    {
        m_maxCombo = 0;
        m_maxComboCheatCode = 0;
    }

    /// <summary>
    /// Each write applies a fresh random offset direction, so the raw field can differ between two
    /// writes of the same value. Reads undo the offset using the tag.
    /// </summary>
    public static int Combo
    {
        get
        {
            return UnCheatValue(m_combo, m_comboCheatCode);
        }
        set
        {
            m_combo = value;
            CheatValue(ref m_combo, ref m_comboCheatCode);
        }
    }
    /// <summary>
    /// Only raises the value: a value not above the current maximum is ignored, so lowering it
    /// requires ClearMaxCombo.
    /// </summary>
    public static int MaxCombo
    {
        get
        {
            return UnCheatValue(m_maxCombo, m_maxComboCheatCode);
        }
        set
        {
            if (value > MaxCombo)
            {
                m_maxCombo = value;
                CheatValue(ref m_maxCombo, ref m_maxComboCheatCode);
            }
        }
    }

    /// <summary>
    /// Raises the combo, updates the maximum and sets the new-record flag once the combo beats the
    /// saved best. It also reports achievements and starts a buff effect for each tier crossed.
    /// </summary>
    public void AddCombos(int number)
    {
        Combo += number;
        MaxCombo = Combo;

        if (TutorialManager.Active && Combo >= 3)
        {
            TutorialManager.Active.StartTutorial(TutorialManager.TutorialIndex.Tutorial_Combo);
        }

        int comboRecord = DataCache.CurrentPlayerInfo.GetCombos();
        if (comboRecord < LevelInfo.Combo)
        {
            m_combosNewRecord = true;
        }

        // Achievements are reported on every call while the combo is at or above a threshold, not
        // only when the threshold is crossed.
        if (Combo >= 200)
        {
            AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_Master, false);
        }
        if (Combo >= 100)
        {
            AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_Expert, false);
        }
        if (Combo >= 50)
        {
            AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_Skilled, false);
        }

        // A tier fires only on the call that crosses it. Adding 3 to 13 gives 16 and crosses 15
        // (tier index 1); a single call from 4 to 31 fires tiers 0, 1 and 2.
        int[] TIER_COMBO = new int[] { 5, 15, 30, 50 };
        for (int i = 0; i < TIER_COMBO.Length; ++i)
        {
            if (Combo >= TIER_COMBO[i] && Combo - number < TIER_COMBO[i])
            {
                if (UIGameManager.Active)
                {
                    UIGameManager.Active.StartGetBuffEffect(i);
                }
            }
        }
    }

    /// <summary>
    /// Replaces any current orb buff with orb number index + 1, using 10% of attack power. Requires
    /// m_myActor to have been set by CreateNewChar.
    /// </summary>
    public void AddEnergyOrb(int index)
    {
        m_myActor.RemoveEnergyOrbBuff();
        m_myActor.UseEnergyOrb(index + 1, m_myActor.GetActorAttr(Attribute.AttributeEnum.AttackPower) * 0.1f);
    }

    /// <summary>
    /// Writes MaxCombo to the player data only when it beats the stored record.
    /// </summary>
    public static void SaveCombos()
    {
        int comboRecord = DataCache.CurrentPlayerInfo.GetCombos();
        if (comboRecord < LevelInfo.MaxCombo)
        {
            DataCache.CurrentPlayerInfo.SetCombos(LevelInfo.MaxCombo);
            m_combosNewRecord = true;
        }
    }

    public bool ExtremeBlack
    {
        get
        {
            return m_extremeBlack;
        }
        set
        {
            m_extremeBlack = value;
        }
    }

    public static bool IsCombosNewRecord()
    {
        return m_combosNewRecord;
    }

    /// <summary>
    /// Switches music when boss presence changes among the tracked enemies. A boss appearing plays
    /// boss music plus a transition effect. A boss leaving plays the end clip and schedules the
    /// return to background music after its length, or returns directly if there is no end clip. An
    /// empty enemy list leaves m_hasBoss as it was. Network games also forward the refresh through
    /// NetworkLevelLoad.
    /// </summary>
    public void Event_RefreshBoss()
    {
        if (m_bossMusic)
        {
            bool isBossInView = false;

            if (m_currentEnemyObjects.Count > 0)
            {
                foreach (GameObject obj in m_currentEnemyObjects)
                {
                    // Expects every non-null tracked enemy to have an Enemy component.
                    if (obj && obj.GetComponent<Enemy>().m_isBoss)
                    {
                        isBossInView = true;
                    }
                }

                if (isBossInView)
                {
                    if (m_hasBoss == false)
                    {
                        //Play boss music
                        AudioManager.PlayMusic(m_audioSource, m_bossMusic);

                        AudioManager.PlaySfx(m_audioSource, m_bossSfx);
                    }
                }
                else
                {
                    //No boss anymore
                    if (m_hasBoss == true)
                    {
                        if (m_bossEndMusic)
                        {
                            AudioManager.PlayMusic(m_audioSource, m_bossEndMusic);
                            m_musicTimer = m_bossEndMusic.length;
                        }
                        else
                        {
                            AudioManager.PlayMusic(m_audioSource, m_bgMusic, 0.8f);
                        }
                    }
                }
                m_hasBoss = isBossInView;
            }
        }

        if (Global.IsNetWork)
        {
            if (m_netWorkLevelLoad)
            {
                m_netWorkLevelLoad.CallRefeshBossMusic();
            }
        }
    }

    /// <summary>
    /// Spawns each class whose template was loaded, in Global.CharIndex order. In network games and
    /// the shop scene, only the class selected on the selection screen is created. Before each
    /// spawn, the generator is switched to that class's element set from Global.CharString.
    /// </summary>
    void Create()
    {
        for (int charIndex = 0; charIndex < 4; charIndex++)
        {
            bool isCreate = false;
            Vector3 pos = Vector3.zero;
            GameObject model = null;
            if (charIndex == (int)Global.CharIndex.Warrior)
            {
                if (m_createWarrior)
                {
                    model = m_createWarrior;
                    isCreate = true;
                    pos = m_WarriorPos;
                }
            }
            else if (charIndex == (int)Global.CharIndex.Medic)
            {
                if (m_createMedic)
                {
                    model = m_createMedic;
                    isCreate = true;
                    pos = m_MedicPos;
                }
            }
            else if (charIndex == (int)Global.CharIndex.Gunner)
            {
                if (m_createGunner)
                {
                    model = m_createGunner;
                    isCreate = true;
                    pos = m_GunnerPos;
                }
            }
            else if (charIndex == (int)Global.CharIndex.Explode)
            {
                if (m_createExplode)
                {
                    model = m_createExplode;
                    isCreate = true;
                    pos = m_ExplodePos;
                }
            }

            if (isCreate)
            {
                if ((Global.IsNetWork || Application.loadedLevelName == Global.ShopSceneName)
                    && UICharacterSelect.SelectCharacterType != (Global.CharIndex)charIndex)
                {
                    continue;
                }

                CreateChar.generator.ChangeElements(Global.CharString[charIndex]);
                if (m_CreateCharYFix)
                {
                    pos.y = Global.BackGroundY;
                }

                // The client x shift matches GetCharInitPos, so both compute the same spawn point.
                if (Network.isClient)
                {
                    pos.x += 0.5f;
                }
                CreateNewChar(model, pos, (Global.CharIndex)charIndex);
            }
        }
    }

    /// <summary>
    /// Returns the spawn point Create would use for a class index, including the y fix and the
    /// client x shift. An unknown index gives the origin with those adjustments.
    /// </summary>
    public Vector3 GetCharInitPos(int charIndex)
    {
        Vector3 pos = Vector3.zero;
        if (charIndex == (int)Global.CharIndex.Warrior)
        {
            pos = m_WarriorPos;
        }
        else if (charIndex == (int)Global.CharIndex.Medic)
        {
            pos = m_MedicPos;
        }
        else if (charIndex == (int)Global.CharIndex.Gunner)
        {
            pos = m_GunnerPos;
        }
        else if (charIndex == (int)Global.CharIndex.Explode)
        {
            pos = m_ExplodePos;
        }

        if (m_CreateCharYFix)
        {
            pos.y = Global.BackGroundY;
        }

        if (Network.isClient)
        {
            pos.x += 0.5f;
        }
        return pos;
    }

    /// <summary>
    /// Spawns one class at pos on demand, always snapping y to Global.BackGroundY regardless of
    /// m_CreateCharYFix. Does nothing if that template was not loaded in Awake.
    /// </summary>
    public void CreateMainActorByCharIndex(Global.CharIndex type, Vector3 pos)
    {
        GameObject model = null;
        switch (type)
        {
            case Global.CharIndex.Warrior:
                model = m_createWarrior;
                break;
            case Global.CharIndex.Medic:
                model = m_createMedic;
                break;
            case Global.CharIndex.Gunner:
                model = m_createGunner;
                break;
            case Global.CharIndex.Explode:
                model = m_createExplode;
                break;
        }

        if (model)
        {
            CreateChar.generator.ChangeElements(Global.CharString[(int)type]);
            pos.y = Global.BackGroundY;
            CreateNewChar(model, pos, type);
        }
    }

    /// <summary>
    /// Instantiates over the network with NetworkInterpolatedTransform enabled when networked, or
    /// locally with it disabled. It then builds the visible meshes through CreateChar and parents
    /// them under the new object. Finally it records the object in m_charObject and the current
    /// lists and makes it m_myActor, so the last character created becomes the main actor.
    /// </summary>
    private void CreateNewChar(GameObject model, Vector3 pos, Global.CharIndex type)
    {
        GameObject newChar = null;
        if (Global.IsNetWork)
        {
            newChar = (GameObject)Network.Instantiate(model, pos, Quaternion.identity, 0);

            NetworkInterpolatedTransform mainCharNIT = newChar.GetComponent<NetworkInterpolatedTransform>();
            if (mainCharNIT)
            {
                mainCharNIT.enabled = true;
            }
        }
        else
        {
            newChar = (GameObject)Instantiate(model, pos, Quaternion.identity);

            NetworkInterpolatedTransform mainCharNIT = newChar.GetComponent<NetworkInterpolatedTransform>();
            if (mainCharNIT)
            {
                mainCharNIT.enabled = false;
            }
        }

        if (newChar)
        {
            Actor newActor = newChar.GetComponent<Actor>();
            if (newActor)
            {
                if (newActor.m_meshPrefab)
                {
                    //add char image
                    GameObject[] mainchar = CreateChar.CreateGameObject(newActor.m_meshPrefab, newActor.m_meshTorso, pos, Quaternion.identity);
                    foreach (GameObject v_GameObjectItem in mainchar)
                    {
                        v_GameObjectItem.transform.parent = newChar.transform;
                        v_GameObjectItem.SetActive(true);
                    }
                }

                // type == 0 compares against the enum's zero value. The other classes go to slots
                // 2 (Medic), 1 (Gunner) and 3 (Explode).
                if (type == 0)
                {
                    m_charObject[0] = newChar;
                }
                else if (type == Global.CharIndex.Medic)
                {
                    m_charObject[2] = newChar;
                }
                else if (type == Global.CharIndex.Gunner)
                {
                    m_charObject[1] = newChar;
                }
                else if (type == Global.CharIndex.Explode)
                {
                    m_charObject[3] = newChar;
                }

                m_currentCharObjects.Add(newChar);
                m_currentCharActors.Add(newActor);

                m_myActor = newActor;
            }

        }
    }

    /// <summary>
    /// A newly loaded scene needs its characters created again. In network games this also tells
    /// NetworkLevelLoad that this player is ready.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        m_createDone = false;
        if (Global.IsNetWork)
        {
            m_netWorkLevelLoad = (NetworkLevelLoad)FindObjectOfType(typeof(NetworkLevelLoad));
            if (m_netWorkLevelLoad)
            {
                m_netWorkLevelLoad.Call_PlayerReady();
            }
        }
    }

    /// <summary>
    /// Equips the prepared weapon from the player data. During the switch tutorial, the call is
    /// blocked until the tutorial's read time is over; after that, the tutorial is restarted.
    /// Networked, every character owned by this player changes weapon and the change is sent along
    /// with the weapon level. Offline, only the first tracked character changes.
    /// </summary>
    public void ChangeEquip()
    {
        if (m_currentCharObjects.Count > 0)
        {
            if (TutorialManager.Active)
            {
                if (TutorialManager.Active.GetActiveType() == TutorialManager.TutorialIndex.Tutorial_Switch
                    && !TutorialManager.Active.IsReadTimeOver())
                {
                    return;
                }
                TutorialManager.Active.EndTutorial(TutorialManager.TutorialIndex.Tutorial_Switch);
                TutorialManager.Active.StartTutorial(TutorialManager.TutorialIndex.Tutorial_Switch);
            }

            if (Global.IsNetWork)
            {
                for(int i=0;i<m_currentCharObjects.Count;++i)
                {
                    if (m_currentCharObjects[i].networkView.isMine)
                    {
                        Actor actor = m_currentCharObjects[i].GetComponent<Actor>();
                        string weapon = DataCache.CurrentPlayerInfo.GetPreparedWeapon(actor.m_characterType);

                        Global.WeaponType wt = Global.WeaponType.Weapon_1;
                        // Weapon names containing "_B_" are treated as the second weapon slot when
                        // looking up the level.
                        if(weapon.Contains("_B_") )
                        {
                            wt = Global.WeaponType.Weapon_2;
                        }
                        int level = DataCache.CurrentPlayerInfo.GetWeaponLevel(actor.m_characterType, wt);

                        Event_ChangeWeapon(weapon, actor);

                        actor.CallCharacterChangeWeapon(weapon, level);
                    }
                }
            }
            else
            {
                    Actor actor = m_currentCharObjects[0].GetComponent<Actor>();
                    string weapon = DataCache.CurrentPlayerInfo.GetPreparedWeapon(actor.m_characterType);

                    Event_ChangeWeapon(weapon, actor);
            }
        }
    }

    /// <summary>
    /// Counts each weapon switch in m_switchWeaponTime. A null actor is ignored and not counted.
    /// </summary>
    private void Event_ChangeWeapon(string weapon, Actor actor)
    {
        if (actor)
        {
            actor.ChangeEquip(weapon, Actor.EquipEnum.Weapon, true, 0);
            ++m_switchWeaponTime;
        }
    }

    /// <summary>
    /// Clearing Active lets the next level's Start claim it.
    /// </summary>
    void OnDestroy()
    {
        if (BaseAnimationPool != null)
        {
            BaseAnimationPool.Clear();
        }
        if (TorsoAnimationPool != null)
        {
            TorsoAnimationPool.Clear();
        }
        Active = null;
    }

    public AudioSource GetAudioSource()
    {
        return m_audioSource;
    }

    /// <summary>
    /// Returns tracked characters (for the character layer) or enemies (for any other layer) whose
    /// collider bounds come within distance of pos, measured to the closest point on the bounds.
    /// The test compares squared values, so distance 2 accepts a squared gap of up to 4.
    /// </summary>
    public List<GameObject> OverlapSphere(Vector3 pos, float distance, int layer)
    {
        List<GameObject> result = new List<GameObject>();
        result.Clear();

        int charLayer = LayerMask.NameToLayer(Global.Char_Layer);

        List<GameObject> objectList = null;
        if (layer == charLayer)
        {
            objectList = m_currentCharObjects;
        }
        else
        {
            objectList = m_currentEnemyObjects;
        }

        foreach (GameObject item in objectList)
        {
            if (item)
            {
                Vector3 p = item.collider.ClosestPointOnBounds(pos);
                float d = (pos - p).sqrMagnitude;
                if (d <= distance * distance)
                {
                    result.Add(item);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Uses the same test as OverlapSphere but returns only the first match in list order, or null.
    /// </summary>
    public GameObject CheckSphere(Vector3 pos, float distance, int layer)
    {
        int charLayer = LayerMask.NameToLayer(Global.Char_Layer);
        List<GameObject> objectList = null;
        if (layer == charLayer)
        {
            objectList = m_currentCharObjects;
        }
        else
        {
            objectList = m_currentEnemyObjects;
        }

        foreach (GameObject item in objectList)
        {
            if (item)
            {
                Vector3 p = item.collider.ClosestPointOnBounds(pos);
                float d = (pos - p).sqrMagnitude;
                if (d <= distance * distance)
                {
                    return item;
                }
            }
        }
        return null;
    }

    public bool IsCollideBackGound(Vector3 pos)
    {
        if (backGround)
        {
            // && binds tighter than ||. The result is true if the background has a collider whose
            // bounds contain pos, or, with or without a collider, if pos is below the background's
            // y.
            if (backGround.collider && backGround.collider.bounds.Contains(pos) || pos.y < backGround.transform.position.y)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Registers every enemy-tagged object and binds its mesh child. Each call appends, with no
    /// check for objects already in the lists.
    /// </summary>
    public void NetWorkTestProcess()
    {
        GameObject[] enemies = GameObject.FindGameObjectsWithTag(Global.ENEMY_TAG);
        for (int i = 0; i < enemies.Length; ++i)
        {
            m_currentEnemyObjects.Add(enemies[i]);
            m_currentEnemyActors.Add(enemies[i].GetComponent<Actor>());
            Actor m_actor = enemies[i].GetComponent<Actor>();
            m_actor.MeshObject = enemies[i].transform.FindChild(Global.MESH_CHILD_NAME).gameObject;
            m_actor.MeshObject.transform.parent = enemies[i].transform;
        }
    }

    /// <summary>
    /// Returns the first tracked character whose Actor has the given class, or null.
    /// </summary>
    public GameObject GetCharObject(Global.CharIndex charType)
    {
        for (int i = 0; i < m_currentCharObjects.Count; ++i)
        {
            Actor actor = m_currentCharObjects[i].GetComponent<Actor>();
            if (actor && actor.m_characterType == charType)
            {
                return m_currentCharObjects[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Offsets num in place. Range(0, 10) on ints gives 0 to 9: values 0 to 4 add
    /// Global.UnCheatCode and tag LEFT, values 5 to 9 subtract it and tag RIGHT.
    /// </summary>
    private static void CheatValue(ref int num, ref int cheafCode)
    {
        int rand = UnityEngine.Random.Range(0, 10);
        if (rand < 5)
        {
            num += Global.UnCheatCode;
            cheafCode = CHEAT_CODE_LEFT;
        }
        else
        {
            num -= Global.UnCheatCode;
            cheafCode = CHEAT_CODE_RIGHT;
        }
    }

    /// <summary>
    /// Reverses CheatValue using the tag. An unknown tag, such as 0, returns num unchanged.
    /// </summary>
    private static int UnCheatValue(int num, int cheafCode)
    {
        if (cheafCode == CHEAT_CODE_LEFT)
        {
            num -= Global.UnCheatCode;
        }
        else if (cheafCode == CHEAT_CODE_RIGHT)
        {
            num += Global.UnCheatCode;
        }
        return num;
    }
}
