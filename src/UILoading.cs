/*
 * Builds a loading screen for the scene named in the static LOAD_SCENE and loads that scene
 * asynchronously. Awake logs an analytics event based on the scene name. For "Wave" scenes it
 * instantiates a background from Resources, fills it with localized text and a random tip, and
 * hides the ICON objects. A branch driven by the static new-enemy counters can build a new-enemy
 * card instead, and a character-art screen is built when neither of these ran. Start then re-shows
 * the ICON objects and runs a coroutine that polls LoadLevelAsync until it is done. Static fields
 * keep their values between loading screens, which is what lets the new-enemy counter and the
 * no-repeat tip and art picks work.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UILoading : MonoBehaviour
{
    /// <summary>
    /// An empty or null value means LoadingScene starts no load.
    /// </summary>
    public static string LOAD_SCENE = string.Empty;
    /// <summary>
    /// Prefix for analytics map names. For example, "Single" plus "Map_1" gives "SingleMap_1".
    /// </summary>
    public static string GAME_MODE = "Single";
    /// <summary>
    /// The wave that last showed a new-enemy card, and how many consecutive times it did so. The
    /// starting value of -1 matches no wave, so the first card always passes the check.
    /// </summary>
    public static int LoadNewEnemyLevel = -1;
    public static int LoadNewEnemyLevelCount = 1;
    /// <summary>
    /// With a value of 2, a wave's card shows on two loads in a row and is skipped on the third.
    /// </summary>
    public static int LoadNewEnemyLevelMaxCount = 2;
    /// <summary>
    /// The last art and tip indexes picked. They are static so the next pick can avoid repeating
    /// them across loading screens, and -1 never equals a valid index.
    /// </summary>
    static int m_lastGunner = -1;
    static int m_lastExplode = -1;
    static int m_lastTipIndex = -1;
    /// <summary>
    /// Counts consecutive loads of the same wave: a different wave restarts the count at 1, and the
    /// same wave adds one. It is called only after a new-enemy card was built.
    /// </summary>
    void SetLoadNewEnemyLevel(int loadLevel)
    {
        if (LoadNewEnemyLevel != loadLevel)
        {
            LoadNewEnemyLevel = loadLevel;
            LoadNewEnemyLevelCount = 1;
        }
        else
        {
            LoadNewEnemyLevelCount++;
        }
    }
    /// <summary>
    /// Trace with a max of 2. The first load of wave 3 passes (the stored wave is -1) and the count
    /// becomes 1. The second load passes (1 &lt; 2) and the count becomes 2. A third load fails, so
    /// the card is skipped and the character screen is built instead.
    /// </summary>
    bool IsShowNewEnemyDescribe(int loadLevel)
    {
        if (LoadNewEnemyLevel == loadLevel && LoadNewEnemyLevelCount >= LoadNewEnemyLevelMaxCount)
        {
            return false;
        }
        return true;
    }
    #region Loading

    //ready for loading scene
    public GameObject ICON = null;
    public GameObject ICONText=null;
    private GameObject m_LoadingBgObject = null;
    private GameObject m_EnmeyIconObject = null;
    /// <summary>
    /// Stays true until Awake builds a screen; the character-art block runs only while it is true.
    /// Start sets it back to true once loading has begun.
    /// </summary>
    private bool m_isLoading = true;//may be lagscene
    AsyncOperation LoadingHangarOperation;

    /// <summary>
    /// The "touch to continue" text. It stays null when Awake built no screen, which is why Start
    /// checks it.
    /// </summary>
    private SpriteText TouchText;

    private static WWW download;
    private float WaitTimer = 1f;

    void Awake()
    {
        m_isLoading = true;

        // Analytics by scene name: "Wave" logs Map_1, "Scene2" logs Map_2, and "Scene3" logs Map_3
        // plus the mission index; other names log nothing. The checks run in order, so a name
        // containing both "Wave" and "Scene3" counts as Map_1.
        if (LOAD_SCENE.Contains("Wave"))
        {
            FlurryManager.LogEventWithPara("StartGameMap", GAME_MODE + "Map_1", "Select Game Map");
        }
        else if (LOAD_SCENE.Contains("Scene2"))
        {
            FlurryManager.LogEventWithPara("StartGameMap", GAME_MODE + "Map_2", "Select Game Map");
        }
        else if (LOAD_SCENE.Contains("Scene3"))
        {
            FlurryManager.LogEventWithPara("StartGameMap", GAME_MODE + "Map_3", "Select Game Map");
            FlurryManager.LogEventWithPara("StartMissionMap", string.Empty + UIShop.SELECT_MISSION_INDEX, "Mission Index");
        }

        // Only scene names containing "Wave" get a custom screen; for any other scene Awake
        // instantiates nothing.
        if (LOAD_SCENE.Contains("Wave"))
        {
            m_isLoading = true;

            int loadLevel = Global.SelectedWave;
            string newEnemyName = "Test Name";
            string newEnemyDescribe = "Test Describe";
            string desNewEnemy = DataTables.GetTextDataByID(202, Global.LanguageType);//"NEW ENEMY";
            string desTouch = DataTables.GetTextDataByID(237, Global.LanguageType);// "TOUCH TO CONTINUE";

            string prePath = "Loading";
            bool isTips = true;
            // With isTips set, the tip screen is built here. The else branch holds the new-enemy
            // card path.
            if (isTips)
            {
                // setup bg
                m_LoadingBgObject = (GameObject)Instantiate(Resources.Load("LoadingNew/LoadingBG"));

                Transform logoTrans = m_LoadingBgObject.transform.FindChild("Logo");
                // The logo scale is the larger of height/768 and width/1024, times 0.6. At
                // 1920×1080 the ratios are 1.406 and 1.875, so the scale is 1.875×0.6 = 1.125.
                float v1 = Screen.height / 768.0f;
                float v2 = Screen.width / 1024.0f;
                float scale = v1 < v2 ? v2 : v1;
                logoTrans.transform.localScale = Vector3.one * scale * 0.6f;

                // The tip's line width scales with screen width from a 500-pixel base at 800 wide,
                // so a 1600-pixel-wide screen gives 1000.
                SpriteText text_Tip = m_LoadingBgObject.transform.FindChild("Text_Tip").GetComponent<SpriteText>();
                //800*480
                text_Tip.maxWidth = 500f * Screen.width / 800f;//单行最大显示宽度
                // The tip is a fixed localized prefix, a space, and a random tip that differs from
                // the one on the previous loading screen.
                text_Tip.Text = DataTables.GetTextDataByID(352, Global.LanguageType)
                    + " " + DataTables.GetTextDataByID(GetRandomTipsStrId(), TextDataEnum.INVALID);

                TouchText = m_LoadingBgObject.transform.FindChild("Text_Touch").GetComponent<SpriteText>();
                TouchText.Text = DataTables.GetTextDataByID(237, Global.LanguageType);

                // Hidden here, but Start runs after Awake and activates both again.
                ICON.SetActive(false);
                ICONText.SetActive(false);

                // Marks the screen as built, so the character-art block below is skipped.
                m_isLoading = false;

            }
            else
            {
                // Each case maps a wave number to an enemy prefab and a pair of name and
                // description text ids. A wave without a case leaves m_isLoading true and falls
                // through to the character screen.
                if (IsShowNewEnemyDescribe(loadLevel))
                {
                    switch (loadLevel)
                    {
                        case 22:
                            m_EnmeyIconObject = Resources.Load(prePath + "/Alien_Cannon") as GameObject;
                            newEnemyName = DataTables.GetTextDataByID(203, Global.LanguageType);
                            newEnemyDescribe = DataTables.GetTextDataByID(220, Global.LanguageType);
                            m_isLoading = false;
                            break;
                        case 3:
                            m_EnmeyIconObject = Resources.Load(prePath + "/Alien_Gun") as GameObject;
                            newEnemyName = DataTables.GetTextDataByID(204, Global.LanguageType);
                            newEnemyDescribe = DataTables.GetTextDataByID(221, Global.LanguageType);
                            m_isLoading = false;
                            break;
                        case 26:
                            m_EnmeyIconObject = Resources.Load(prePath + "/Alien_Random") as GameObject;
                            newEnemyName = DataTables.GetTextDataByID(205, Global.LanguageType);
                            newEnemyDescribe = DataTables.GetTextDataByID(222, Global.LanguageType);
                            m_isLoading = false;
                            break;
                        case 17:
                            m_EnmeyIconObject = Resources.Load(prePath + "/BadRobot") as GameObject;
                            newEnemyName = DataTables.GetTextDataByID(206, Global.LanguageType);
                            newEnemyDescribe = DataTables.GetTextDataByID(223, Global.LanguageType);
                            m_isLoading = false;
                            break;
                        case 24:
                            m_EnmeyIconObject = Resources.Load(prePath + "/Buff_Seal") as GameObject;
                            newEnemyName = DataTables.GetTextDataByID(207, Global.LanguageType);
                            newEnemyDescribe = DataTables.GetTextDataByID(224, Global.LanguageType);
                            m_isLoading = false;
                            break;
                        case 12:
                            m_EnmeyIconObject = Resources.Load(prePath + "/Buff_Slow") as GameObject;
                            newEnemyName = DataTables.GetTextDataByID(208, Global.LanguageType);
                            newEnemyDescribe = DataTables.GetTextDataByID(225, Global.LanguageType);
                            m_isLoading = false;
                            break;
                        case 32:
                            m_EnmeyIconObject = Resources.Load(prePath + "/Buff_Vampire") as GameObject;
                            newEnemyName = DataTables.GetTextDataByID(209, Global.LanguageType);
                            newEnemyDescribe = DataTables.GetTextDataByID(226, Global.LanguageType);
                            m_isLoading = false;
                            break;
                        case 6:
                            m_EnmeyIconObject = Resources.Load(prePath + "/Domo_Boss") as GameObject;
                            newEnemyName = DataTables.GetTextDataByID(210, Global.LanguageType);
                            newEnemyDescribe = DataTables.GetTextDataByID(227, Global.LanguageType);
                            m_isLoading = false;
                            break;
                        case 8:
                            m_EnmeyIconObject = Resources.Load(prePath + "/Domo_Poision") as GameObject;
                            newEnemyName = DataTables.GetTextDataByID(211, Global.LanguageType);
                            newEnemyDescribe = DataTables.GetTextDataByID(228, Global.LanguageType);
                            m_isLoading = false;
                            break;
                        case 14:
                            m_EnmeyIconObject = Resources.Load(prePath + "/Giant_Rush") as GameObject;
                            newEnemyName = DataTables.GetTextDataByID(212, Global.LanguageType);
                            newEnemyDescribe = DataTables.GetTextDataByID(229, Global.LanguageType);
                            m_isLoading = false;
                            break;
                        case 9:
                            m_EnmeyIconObject = Resources.Load(prePath + "/Giant_Slam") as GameObject;
                            newEnemyName = DataTables.GetTextDataByID(213, Global.LanguageType);
                            newEnemyDescribe = DataTables.GetTextDataByID(230, Global.LanguageType);
                            m_isLoading = false;
                            break;
                        case 29:
                            m_EnmeyIconObject = Resources.Load(prePath + "/Giant_Spin") as GameObject;
                            newEnemyName = DataTables.GetTextDataByID(214, Global.LanguageType);
                            newEnemyDescribe = DataTables.GetTextDataByID(231, Global.LanguageType);
                            m_isLoading = false;
                            break;
                        case 11:
                            m_EnmeyIconObject = Resources.Load(prePath + "/LaserLauncher") as GameObject;
                            newEnemyName = DataTables.GetTextDataByID(215, Global.LanguageType);
                            newEnemyDescribe = DataTables.GetTextDataByID(232, Global.LanguageType);
                            m_isLoading = false;
                            break;
                        case 35:
                            m_EnmeyIconObject = Resources.Load(prePath + "/MissileLauncher") as GameObject;
                            newEnemyName = DataTables.GetTextDataByID(216, Global.LanguageType);
                            newEnemyDescribe = DataTables.GetTextDataByID(233, Global.LanguageType);
                            m_isLoading = false;
                            break;
                        case 27:
                            m_EnmeyIconObject = Resources.Load(prePath + "/Plant_Boss") as GameObject;
                            newEnemyName = DataTables.GetTextDataByID(217, Global.LanguageType);
                            newEnemyDescribe = DataTables.GetTextDataByID(234, Global.LanguageType);
                            m_isLoading = false;
                            break;
                        case 5:
                            m_EnmeyIconObject = Resources.Load(prePath + "/Plant_Paralysis") as GameObject;
                            newEnemyName = DataTables.GetTextDataByID(218, Global.LanguageType);
                            newEnemyDescribe = DataTables.GetTextDataByID(235, Global.LanguageType);
                            m_isLoading = false;
                            break;
                        case 20:
                            m_EnmeyIconObject = Resources.Load(prePath + "/Plant_Poison") as GameObject;
                            newEnemyName = DataTables.GetTextDataByID(219, Global.LanguageType);
                            newEnemyDescribe = DataTables.GetTextDataByID(236, Global.LanguageType);
                            m_isLoading = false;
                            break;
                    }
                }

                // Only a matched case reaches this point, so the counter advances only when a card
                // is actually built.
                if (!m_isLoading)
                {
                    SetLoadNewEnemyLevel(loadLevel);

                    // setup bg
                    m_LoadingBgObject = Resources.Load(prePath + "/LoadingBG") as GameObject;
                    // Resources.Load returns the prefab, and Instantiate creates the copy that is
                    // displayed.
                    m_LoadingBgObject = (GameObject)Instantiate(m_LoadingBgObject);
                    SimpleSprite bgSS = m_LoadingBgObject.transform.FindChild("BG").GetComponent<SimpleSprite>();
                    // Start is called directly so the sprite is initialized before PixelSize is
                    // assigned in this same frame.
                    bgSS.Start();
                    bgSS.PixelSize = new Vector2(Screen.width, Screen.height + 1);

                    SpriteText text_NewEnemy = m_LoadingBgObject.transform.FindChild("Text_NewEnemy").GetComponent<SpriteText>();
                    SpriteText text_EnemyName = m_LoadingBgObject.transform.FindChild("Text_EnemyName").GetComponent<SpriteText>();
                    SpriteText text_Describe = m_LoadingBgObject.transform.FindChild("Text_description").GetComponent<SpriteText>();
                    TouchText = m_LoadingBgObject.transform.FindChild("Text_Touch").GetComponent<SpriteText>();

                    text_NewEnemy.Text = desNewEnemy;
                    text_EnemyName.Text = newEnemyName;
                    text_Describe.Text = newEnemyDescribe;
                    TouchText.Text = desTouch;
                    // The touch text starts hidden.
                    TouchText.Hide(true);

                    m_EnmeyIconObject = (GameObject)Instantiate(m_EnmeyIconObject);
                    SimpleSprite ss = m_EnmeyIconObject.transform.FindChild("EnemyPic").GetComponent<SimpleSprite>();
                    ss.Start();
                    // The enemy picture is sized to 0.9 of what ScalePackedSpriteToFit returns.
                    ss.PixelSize = Global.ScalePackedSpriteToFit(ss) * 0.9f;

                    ICON.SetActive(false);
                    ICONText.SetActive(false);
                }
            }

            // choose a random tip
            if (m_isLoading)
            {
                // This block runs only when no screen was built above, for example for a wave
                // without a new-enemy case or one whose card has already shown twice in a row.
                prePath = "Loading_Character";
                // The background prefab is chosen per language; Japanese and any unlisted language
                // use the _EN variant.
                if (Global.LanguageType == TextDataEnum.ARABIC)
                {
                    m_LoadingBgObject = Resources.Load(prePath + "/LoadingBG_AR") as GameObject;

                }
                else if (Global.LanguageType == TextDataEnum.TURKEY)
                {
                    m_LoadingBgObject = Resources.Load(prePath + "/LoadingBG_TU") as GameObject;

                }
                else if (Global.LanguageType == TextDataEnum.JAPANESE)
                {
                    m_LoadingBgObject = Resources.Load(prePath + "/LoadingBG_EN") as GameObject;

                }
                else if (Global.LanguageType == TextDataEnum.CHINESE)
                {
                    m_LoadingBgObject = Resources.Load(prePath + "/LoadingBG_CN") as GameObject;

                }
                else if (Global.LanguageType == TextDataEnum.CHINESETRA)
                {
                    m_LoadingBgObject = Resources.Load(prePath + "/LoadingBG_TW") as GameObject;

                }
                else if (Global.LanguageType == TextDataEnum.KOREAN)
                {
                    m_LoadingBgObject = Resources.Load(prePath + "/LoadingBG_KR") as GameObject;

                }
                else
                {
                    m_LoadingBgObject = Resources.Load(prePath + "/LoadingBG_EN") as GameObject;

                }

                m_LoadingBgObject = (GameObject)Instantiate(m_LoadingBgObject);
                SimpleSprite bgSS = m_LoadingBgObject.transform.FindChild("BG").GetComponent<SimpleSprite>();
                bgSS.Start();
                bgSS.PixelSize = new Vector2(Screen.width, Screen.height + 1);

                TouchText = m_LoadingBgObject.transform.FindChild("Text_Touch").GetComponent<SpriteText>();
                TouchText.Text = desTouch;
                TouchText.Hide(true);

               
                // Random character art from GetBgName, giving a path such as
                // "Loading_Character/G_5".
                m_EnmeyIconObject = Resources.Load(prePath + GetBgName()) as GameObject;
                m_EnmeyIconObject = (GameObject)Instantiate(m_EnmeyIconObject);
                SimpleSprite cs = m_EnmeyIconObject.transform.FindChild("Character").GetComponent<SimpleSprite>();
                cs.Start();
                // The character picture is sized to 0.8 of the fitted size.
                cs.PixelSize = Global.ScalePackedSpriteToFit(cs) * 0.8f;

                //tip
                SpriteText text_Tip = m_LoadingBgObject.transform.FindChild("Text_Tip").GetComponent<SpriteText>();

                text_Tip.Text = DataTables.GetTextDataByID(352, Global.LanguageType) + " "
                    + DataTables.GetTextDataByID(GetRandomTipsStrId(), TextDataEnum.INVALID);

                ICON.SetActive(false);
                ICONText.SetActive(false);

                m_isLoading = false;
            }
        }

    }
    // Get Random tips strid
    public int GetRandomTipsStrId()
    {
        // Random.Range with ints excludes its max, so indexes run from 0 to count-1. The pick is
        // re-rolled while it equals the previous one, so consecutive loading screens show
        // different tips. The method returns the tip's text id at that index.
        int count = Global.TipsStrIdArray.Length;
        int index = UnityEngine.Random.Range(0, count);
        while (m_lastTipIndex == index)
        {
            index = UnityEngine.Random.Range(0, count);
        }
        m_lastTipIndex = index;
        return Global.TipsStrIdArray[index];
    }
    string GetBgName()
    {
        // Gunner art ranges over G_1 to G_18 (Range(1,19) excludes 19), and other characters over
        // E_1 to E_17. Each type re-rolls to avoid its own previous index; for example, after G_7
        // the next Gunner pick is any of the other 17.
        if (UICharacterSelect.SelectCharacterType == Global.CharIndex.Gunner)
        {
            int index = UnityEngine.Random.Range(1, 19);
            while (m_lastGunner == index)
            {
                index = UnityEngine.Random.Range(1, 19);
            }
            m_lastGunner = index;
            return "/G_" + index;
        }
        else{
            int index = UnityEngine.Random.Range(1, 18);
            while (m_lastExplode == index)
            {
                index = UnityEngine.Random.Range(1, 18);
            }
            m_lastExplode = index;
            return "/E_" + index;
        }
    }
    /// <summary>
    /// Runs after Awake. It re-enables ICON and ICONText and hides the touch text after starting
    /// the load.
    /// </summary>
    void Start()
    {
        SpriteText text = ICONText.GetComponent<SpriteText>();
        // The ICON label gets its localized text from id 250.
        text.Text = DataTables.GetTextDataByID(250, Global.LanguageType);

        LoadingScene();
        if (TouchText)
        {
            TouchText.gameObject.SetActive(false);
        }

        if (ICON)
        {
            ICON.SetActive(true);
        }
        if (ICONText)
        {
            ICONText.SetActive(true);
        }

        // Resets the flag once the load has been started.
        m_isLoading = true;
    }
    void Update()
    {

    }


    void LoadingScene()
    {
        // A null or empty scene name starts no load, so the screen stays up.
        if (LOAD_SCENE != null && LOAD_SCENE != string.Empty)
        {
            // High background priority gives the asynchronous load more time per frame, at the
            // cost of frame rate.
            Application.backgroundLoadingPriority = ThreadPriority.High;
            StartCoroutine(StartLoading());
        }
    }

    /// <summary>
    /// Coroutine that starts the asynchronous load and yields one frame at a time until isDone
    /// reports completion.
    /// </summary>
    IEnumerator StartLoading()
    {

        LoadingHangarOperation = Application.LoadLevelAsync(LOAD_SCENE);

        if (LoadingHangarOperation != null)
        {
            while (!LoadingHangarOperation.isDone)
            {
                yield return 0;
            }
        }
    }


    #endregion
}
