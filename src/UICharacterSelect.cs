/*
 * Runs the character-selection scene: it waits until cached data and the level's character objects
 * exist, lays out the two selectable characters, the title, the menu buttons and several
 * sub-menus, then turns taps into a select-then-confirm flow that loads the next scene. Update
 * keeps calling InitCharacter and Init until both report success, then each frame handles Escape,
 * loops the characters' animations, reads taps and runs any pending static InitAction. The
 * sub-menus (options, about, achievements, leaderboard, purchase dialogs) share m_subMenuStatus,
 * m_CanSelectCharacter and the HideGameUI/ShowGameUI pair, so each hides the main UI on open and
 * restores it on close. Leaderboard and reward data come from NetworkRequestUtils callbacks when
 * network data is on, otherwise straight from DataCache.CurrentPlayerInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Button prefabs reach several public methods here by name through methodToInvoke, so renaming a
/// public method can silently break a button that still points at the old name.
/// </summary>
public class UICharacterSelect : MonoBehaviour {

    /// <summary>
    /// Single unlock price shared by every affordability check, price label and currency deduction
    /// for the second character; changing it changes what is displayed and what is charged
    /// together.
    /// </summary>
    private const int m_BuyExploadPrice = 50;
    /// <summary>
    /// Points at the instance that completed first-time setup in Init, and OnDestroy clears it, so
    /// a later scene load can run that setup again.
    /// </summary>
    public static UICharacterSelect Active;

    /// <summary>
    /// Static, so the choice made by SelectGun or SelectExplode survives the scene load those
    /// methods trigger and can be read by whatever scene comes next.
    /// </summary>
    public static Global.CharIndex SelectCharacterType = Global.CharIndex.Gunner;
    public static float LastPlayTime;

    /// <summary>
    /// Static request set from outside before this scene loads; Update runs it once after
    /// initialisation, resets it to None and sets backToShop, so closing the opened menu leaves for
    /// the shop scene instead.
    /// </summary>
    public static InitAction m_initAction = InitAction.None;
    public enum InitAction
    {
        None,
        Leaderboard,
        Achievement,
    }

    /// <summary>
    /// Records which overlay is open so HandleEscapeButton knows what to close; each Show method
    /// sets its value and ShowGameUI or the matching Hide method puts it back to NONE.
    /// </summary>
    public enum SubMenuStatus
    {
        NONE = 0,
        OPTION_MENU,
        ABOUT_MENU,
        ACHIEVEMENT_MENU,
        EXPLODER_UNLOCK,
        NOT_ENOUGH,
        EXIT_MENU,
        LEADERBOARD,
    }

    /// <summary>
    /// Per-character animation step indexed by the integer value of Actor.m_characterType, so every
    /// character type shown here must convert to an index below 4; UpdateCharacter cycles each
    /// entry through 0, 1 and 2.
    /// </summary>
    int[] m_playAnimationStats = new int[4];

    public Material[] m_hideDownMaterials = new Material[2];
    public Material[] m_hideUpMaterials = new Material[4];
    Material[] m_ShowDownMaterials;
    Material[] m_ShowUpMaterials;
    Material m_WeaponMaterials;

    /// <summary>
    /// Cleared whenever a menu covers the scene; CheckMousePointer ignores taps while it is false,
    /// so every menu that clears it must set it back when it closes.
    /// </summary>
    private bool m_CanSelectCharacter = true;
    /// <summary>
    /// Character tapped once but not yet confirmed; a second tap on the same character commits the
    /// choice, while a tap on the other one only moves the indicator.
    /// </summary>
    private Global.CharIndex tempCharType = Global.CharIndex.NONE;

    /// <summary>
    /// When true, HideSubmenu loads the shop scene instead of closing the open sub-menu; Update
    /// sets it after running an InitAction.
    /// </summary>
    public bool backToShop = false;

    /// <summary>
    /// Guards Init so its body runs once per instance; it is set only after DataCache reports its
    /// data loaded.
    /// </summary>
    bool m_hasInit = false;
    public SpriteText VersionText;
    public GameObject SelectIndicatorPrefab;
    /// <summary>
    /// Lazily instantiated from SelectIndicatorPrefab on the first tap and reused for every later
    /// tap.
    /// </summary>
    GameObject SelectIndicator;
    public GameObject m_mfiSubmenu;

    /// <summary>
    /// Runs the scene's one-time UI setup. The setup order matters: the buttons and sub-menus read
    /// DataTables text and player data, which is why the method does nothing until
    /// DataCache.m_dataLoadReady is true. Update retries it each frame until it succeeds.
    /// </summary>
    private void Init()
    {
        if (m_hasInit) return;
        // Returning before m_hasInit is set lets Update try again next frame instead of locking in
        // a half-built UI.
        if (!DataCache.m_dataLoadReady) return;
        m_hasInit = true;

        // Setup runs only while no other instance is registered; a second instance created while
        // Active is still set marks itself initialised but skips all of it.
        if (Active == null)
        {
            InitVersion();
    		InitTitle();
            // The start-up cover image is optional; PlayBeginBGAnimation later fades it out and
            // destroys it.
            if (m_BeginBgPerfab)
            {
                m_BeginBg = (GameObject)(Instantiate(m_BeginBgPerfab));
            }
            // Forces InitCharacter to place the characters again for this instance even if the
            // flag was set before.
            m_isInitCharacter = false;

            // Zeroing every slot makes UpdateCharacter start the idle and release animation
            // sequence afresh for each character.
            for (int i = 0; i < m_playAnimationStats.Length; i++)
            {
                m_playAnimationStats[i] = 0;
            }

            UpdateSelectButtonText();
            InitMusic();
            InitAbout();
            InitBuyExpoladerButton();
            InitQuitGameSubMenu();
            InitRewardMenu();
            InitRewardButton();
            InitLeaderboard();
            UpdateButtonList();
            // Update flips this back to true on the first frame after initialisation.
            m_showInterstitial = false;

            m_CanSelectCharacter = true;

            Active = this;
        }

        // Runs on every successful Init, including the case where Active was already set, so the
        // submenu starts hidden either way.
        if (m_mfiSubmenu)
        {
            m_mfiSubmenu.SetActive(false);
        }
    }

	/// <summary>
	/// Turns the main camera's BlurEffect on or off when that component exists and leaves the
	/// camera alone otherwise.
	/// </summary>
	void SetMainCameraBlur(bool value)
	{
		BlurEffect blurEffect = Camera.main.GetComponent<BlurEffect>();
		if(blurEffect)
		{
			blurEffect.enabled = value;
		}	
	}

    void InitVersion()
    {
        VersionText.Text = "v" + Global.GetVersion();
    }

    /// <summary>
    /// Stretches the background sprites to the current screen and shrinks the title on short
    /// screens. Start is called on each PackedSprite first so its ImageSize is filled in before
    /// PixelSize is assigned from it.
    /// </summary>
    void InitTitle()
    {
		PackedSprite packedSprite = BG.GetComponent<PackedSprite>();
		packedSprite.Start();
		// One extra pixel of height is added to the background sprite beyond the screen height.
		packedSprite.PixelSize = new Vector2(Screen.width, Screen.height + 1);
        (TitleText.GetComponent("SpriteText") as SpriteText).Text = DataTables.GetTextDataByID(90);
		// Below 500 pixels of height the title's parent is scaled by 0.7 × height / 500 in x and
		// y; for a 400-pixel-tall screen that is 0.7 × 400 / 500 = 0.56, while the z scale is kept
		// unchanged.
		if (Screen.height < 500)
		{
			float _z = TitleText.transform.parent.localScale.z;
			Vector3 _preLoadScale = Vector3.one * (0.7f * Screen.height / 500f);
			TitleText.transform.parent.localScale = new Vector3(_preLoadScale.x, _preLoadScale.y, _z);
		}
		
		// Both bottom strips keep their image height but are widened to the full screen width.
		PackedSprite bottonBg = BottonBG.GetComponent<PackedSprite>();
		PackedSprite bottonBgMask = BottonBGMask.GetComponent<PackedSprite>();
		bottonBg.Start();
		bottonBgMask.Start();
		bottonBg.PixelSize = new Vector2(Screen.width, bottonBg.ImageSize.y);
		bottonBgMask.PixelSize = new Vector2(Screen.width, bottonBgMask.ImageSize.y);
    }

    void UpdateTitleText()
    {
        (TitleText.GetComponent("SpriteText") as SpriteText).Text = DataTables.GetTextDataByID(90);
    }

    /// <summary>
    /// Picks the scene object for the given character's unlocked profile panel, stores it in the
    /// matching field and hides it; Explode gets its own panel and every other type gets the gunner
    /// panel.
    /// </summary>
    void InitUnlockProfile(Global.CharIndex type)
    {
        if (type == Global.CharIndex.Explode)
        {
            GameObject ob = m_ProfileUnlockExploadPerfab;
            m_ProfileUnlockExploadPerfab.SetActive(true);
            m_ProfileUnlockExpload = ob;
            m_ProfileUnlockExpload.SetActive(false);
        }
        else
        {
            GameObject ob = m_ProfileUnlockGunPerfab;
            m_ProfileUnlockGuner = ob;
            m_ProfileUnlockGuner.SetActive(false);
        }
    }

    /// <summary>
    /// Takes the locked-profile panel from the scene and fills its texts; InitCharacter calls this
    /// only while the second character cannot yet be selected.
    /// </summary>
    void InitProfileLocked()
    {
        m_Profilelocked = m_ProfileLockedPerfab;
        UpdateLockProfileText();
    }

    /// <summary>
    /// Refills the locked panel's labels for the current language and colours the price white when
    /// the player's Silicon covers m_BuyExploadPrice, red otherwise; it does nothing once
    /// m_Profilelocked has been destroyed.
    /// </summary>
    void UpdateLockProfileText()
    {
        if (m_Profilelocked)
        {
            SpriteText lockedText = (m_Profilelocked.transform.FindChild("LockedText").GetComponent("SpriteText") as SpriteText);
            SpriteText unlockText = m_Profilelocked.transform.FindChild("UnlockText").GetComponent("SpriteText") as SpriteText;
            SpriteText waveText = m_Profilelocked.transform.FindChild("WaveText").GetComponent("SpriteText") as SpriteText;
            SpriteText buyNumberText = m_Profilelocked.transform.FindChild("BuyNumberText").GetComponent("SpriteText") as SpriteText;
            SpriteText buyText = m_Profilelocked.transform.FindChild("BuyText").GetComponent("SpriteText") as SpriteText;
            lockedText.Text = DataTables.GetTextDataByID(15);
            unlockText.Text = DataTables.GetTextDataByID(43);
            waveText.Text = DataTables.GetTextDataByID(98);
            buyNumberText.Text = m_BuyExploadPrice.ToString();

            if (DataCache.CurrentPlayerInfo.Silicon >= m_BuyExploadPrice)
            {
                buyNumberText.Color = UIShop.MenuColorWhite;
            }
            else
            {
                buyNumberText.Color = UIShop.MenuColorRed;
            }

            buyText.Text = DataTables.GetTextDataByID(244);
        }
    }

    /// <summary>
    /// Fills a profile panel with the given character's name, total play time, attack, max HP and
    /// battle point. The stats come from the live Actor on the level's character object of that
    /// type, so the panel reflects current attributes rather than table values.
    /// </summary>
    void UpdateUnlockProfileText(GameObject ui, Global.CharIndex type)
    {
        if (ui == null) return;
        Actor ac = null;
        // Stops at the first character object whose Actor has the requested type.
        foreach (GameObject ob in LevelInfo.Active.m_currentCharObjects.ToArray())
        {
            ac = ob.GetComponent<Actor>();
            if (ac.m_characterType == type)
            {
                break;
            }
        }

        if (ac)
        {
            SpriteText Hp = ui.transform.FindChild("Hp").GetComponent("SpriteText") as SpriteText;
            SpriteText Damage = ui.transform.FindChild("Damage").GetComponent("SpriteText") as SpriteText;
            SpriteText BattlePoint = ui.transform.FindChild("BattlePoint").GetComponent("SpriteText") as SpriteText;
            SpriteText NameText = ui.transform.FindChild("NameText").GetComponent("SpriteText") as SpriteText;
            SpriteText TimeText = ui.transform.FindChild("TimeText").GetComponent("SpriteText") as SpriteText;

            NameText.Text = Global.GetCharName(type);

            // Play time is kept in seconds and split into hours, minutes and seconds below.
            float playTime = DataCache.CurrentPlayerInfo.GetPlayTime((int)type);

            // Example: 3725 seconds gives hour = 1, min = (3725 − 3600) / 60 = 2 and sec = 3725 %
            // 60 = 5, shown as 01:02:05 after the play-time label.
            int hour = (int)(playTime / 3600);
            int min = (int)((playTime - hour * 3600) / 60);
            int sec = (int)(playTime % 60);
            // For Arabic the order is reversed to seconds, minutes, hours, with the label after
            // the numbers, so the same 3725 seconds reads 05:02:01 followed by the label.
            if (Global.LanguageType == TextDataEnum.ARABIC)
                TimeText.Text = string.Format("{0:D2}", sec) + ":" + string.Format("{0:D2}", min) + ":"
                    + string.Format("{0:D2}", hour) + "   " + DataTables.GetTextDataByID(99);
            else
                TimeText.Text = DataTables.GetTextDataByID(99) + "   "
                    + string.Format("{0:D2}", hour) + ":" + string.Format("{0:D2}", min) + ":"
                    + string.Format("{0:D2}", sec);

            // Attack is printed with one decimal and max HP with none, each after its localised
            // label and two spaces.
            Damage.Text = DataTables.GetTextDataByID(594, Global.LanguageType) + "  " + ac.GetActorAttr(Attribute.AttributeEnum.AttackPower).ToString("0.0");
            Hp.Text = DataTables.GetTextDataByID(595, Global.LanguageType) + "  " + ac.GetActorAttr(Attribute.AttributeEnum.MaxHp).ToString("0");
            BattlePoint.Text = DataTables.GetTextDataByID(955, Global.LanguageType) + "  " 
                + Global.GetBattlePoint(type);
        }
    }

    void UpdateSelectButtonText()
    {
    }

    /// <summary>
    /// Localises the bottom button labels, hides every button that may not appear, then spreads the
    /// visible ones evenly around the screen centre. ChangeLanguageUpdate calls it again, so it
    /// must be safe to rerun.
    /// </summary>
    void UpdateButtonList()
    {
        EZScreenPlacement aboutButton = m_buttonList.transform.FindChild("About").GetComponent<EZScreenPlacement>();
        (aboutButton.transform.FindChild("Text").GetComponent("SpriteText") as SpriteText).Text = DataTables.GetTextDataByID(97, Global.LanguageType);

        EZScreenPlacement achievementButton = m_buttonList.transform.FindChild("Achievement").GetComponent<EZScreenPlacement>();
        (achievementButton.transform.FindChild("Text").GetComponent("SpriteText") as SpriteText).Text = DataTables.GetTextDataByID(96, Global.LanguageType);

        // The leaderboard button starts hidden and is only added back further down when network
        // data is in use.
        EZScreenPlacement leaderboardButton = m_buttonList.transform.FindChild("LeaderBoard").GetComponent<EZScreenPlacement>();
        (leaderboardButton.transform.FindChild("Text").GetComponent("SpriteText") as SpriteText).Text = DataTables.GetTextDataByID(95, Global.LanguageType);
        // hide leaderboard button when not using network data
        leaderboardButton.gameObject.SetActive(false);

        EZScreenPlacement optionButton = m_buttonList.transform.FindChild("Option").GetComponent<EZScreenPlacement>();
        (optionButton.transform.FindChild("Text").GetComponent("SpriteText") as SpriteText).Text = DataTables.GetTextDataByID(94, Global.LanguageType);

        EZScreenPlacement homeButton= m_buttonList.transform.FindChild("Home").GetComponent<EZScreenPlacement>();
        homeButton.gameObject.SetActive(false);

        EZScreenPlacement mfiButton= m_buttonList.transform.FindChild("MfiDiscover").GetComponent<EZScreenPlacement>();
        mfiButton.gameObject.SetActive(false);

        // Spacing in screen units between neighbouring button centres.
        int width = 125;
        List<EZScreenPlacement> tempList = new List<EZScreenPlacement>();

        // Refreshes the achievement button's reward count before the buttons are shown.
        ShowRewardBadge();
        tempList.Add(optionButton);
		tempList.Add(aboutButton);
		tempList.Add(achievementButton);

        if(NetworkRequestUtils.UsingNetworkData)
        {
            // show leaderboard button when using network data
            leaderboardButton.gameObject.SetActive(true);
            tempList.Add(leaderboardButton);
        }

		// Each button goes to x = 125 × (2i − (count − 1)) / 2 in integer maths; with three
		// buttons that gives −125, 0 and 125, and with four it gives −187, −62, 62 and 187.
		for (int i = 0; i < tempList.Count; i++)
		{
			tempList[i].gameObject.SetActive(true);
			tempList[i].PositionOnScreen(width * (i * 2 - (tempList.Count - 1)) / 2, 0, 1);
		}
    }

    /// <summary>
    /// The per-frame driver. Until both the characters and the UI are initialised it only retries
    /// that setup; afterwards it handles Escape, the character animation loop, tap selection and
    /// any pending InitAction, in that order.
    /// </summary>
    void Update()
    {
        // InitCharacter runs before Init, so characters can be placed as soon as the level exists
        // even while DataCache is still loading.
        if (m_isInitCharacter == false || m_hasInit == false)
        {
            InitCharacter();
            Init();
        }
        else
        {
            // Escape is how Android reports its back button; HandleEscapeButton picks what to
            // close from m_subMenuStatus.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                HandleEscapeButton(false);
            }

            UpdateCharacter();
            CheckMousePointer();
			if (!m_showInterstitial)
			{
				m_showInterstitial = true;
			}

            // A pending InitAction is handled only after setup has finished, so the menus it opens
            // already exist.
            if (m_initAction != InitAction.None)
            {
                switch(m_initAction)
                {
                    case InitAction.Achievement:
                        ShowAchievements();
                        break;
                    case InitAction.Leaderboard:
                        // Opens the weekly board directly; the request's callback shows the
                        // leaderboard sub-menu once the data arrives.
                        ForceTryShowLeaderboard("week");
                        break;
                }

                // Cleared at once so the action runs only once, and backToShop makes the next
                // HideSubmenu return to the shop rather than to this scene.
                m_initAction = InitAction.None;
                backToShop = true;
            }
        }
    }
    /// <summary>
    /// Becomes true once at least one level character with both a CharacterAi and an Actor has been
    /// positioned.
    /// </summary>
    bool m_isInitCharacter = false;

    /// <summary>
    /// Places the level's character objects for the selection view and sets up the profile panels
    /// that depend on whether the second character is unlocked. It waits for LevelInfo to exist and
    /// finish creating its characters, and it adjusts the main camera once placement has happened.
    /// </summary>
    void InitCharacter()
    {
        if (m_isInitCharacter == true)
        {
            return;
        }

        if (LevelInfo.Active && LevelInfo.m_createDone)
        {
            foreach (GameObject ob in LevelInfo.Active.m_currentCharObjects.ToArray())
            {
                CharacterAi ai = ob.GetComponent<CharacterAi>();
                Actor ac = ob.GetComponent<Actor>();
                // Objects lacking either component are skipped and do not count towards
                // m_isInitCharacter.
                if (ai && ac)
                {
                    switch (ac.m_characterType)
                    {
                        case Global.CharIndex.Gunner:                            
                            // Each character is turned to face the camera and moved to a
                            // screen-relative position: the screen point is converted to world
                            // space, and the z value is then replaced by the object's own z plus
                            // 2.
                            ob.transform.eulerAngles = new Vector3(0, 140, 0);
                            {
                                // On a 1280-pixel-wide screen the gunner goes to x = 1280 × 6 / 20
                                // = 384 pixels, 100 pixels up from the bottom.
                                Vector3 pos = new Vector3(Screen.width * 6 / 20, 100, 3.6f);
                                Vector3 p = Camera.main.ScreenToWorldPoint(pos);
                                p.z = ob.transform.position.z + 2f;
                                ob.transform.position = p;
                            }
                            InitUnlockProfile(Global.CharIndex.Gunner);
                            break;
                        case Global.CharIndex.Explode:
                            // If the second character is already selectable, its unlocked panel is
                            // prepared and the locked panel object is destroyed; otherwise the
                            // unlocked panel is hidden and the locked panel is filled.
                            if (DataCache.CurrentPlayerInfo.IsCanSelectExpload())
                            {
                                InitUnlockProfile(Global.CharIndex.Explode);
                                Destroy(m_ProfileLockedPerfab);
                            }
                            else
                            {
                                m_ProfileUnlockExploadPerfab.SetActive(false);
		                        HideExplode(ob);
		                        InitProfileLocked();
	                        }
                            ob.transform.eulerAngles = new Vector3(0, 150, 0);
                            {
                                // The second character sits at 13/20 of the width, for example 832
                                // pixels on a 1280-pixel screen.
                                Vector3 pos = new Vector3(Screen.width * 13/ 20, 100, 3.6f);
                                Vector3 p = Camera.main.ScreenToWorldPoint(pos);
                                p.z = ob.transform.position.z + 2f;
                                ob.transform.position = p;
                            }
                            break;
                    }

                    m_isInitCharacter = true;
                }
            }
        }

        // Placement is followed by fading out the cover image and fixing the camera's position and
        // angle for this view.
        if (m_isInitCharacter == true)
        {
            PlayBeginBGAnimation();
            Camera.main.transform.position = new Vector3(0f, 1.205548f, 2.08461f);
            Camera.main.transform.eulerAngles = new Vector3(6.53f, 0f, 0f);
        }
    }

    /// <summary>
    /// Fades the cover sprite's alpha from 1 to 0 over 2 seconds with linear easing; when the fade
    /// ends, DistroyBeginBg destroys the sprite. InitOption runs whether or not a cover exists.
    /// </summary>
    void PlayBeginBGAnimation()
    {
        if (m_BeginBg)
        {
            SimpleSprite simpleSprit = m_BeginBg.GetComponent<SimpleSprite>();
            if (simpleSprit)
            {
                Color fromColor = simpleSprit.Color;
                Color toColor = simpleSprit.Color;
                fromColor.a = 1f;
                toColor.a = 0f;

                FadeSprite anim = FadeSprite.Do(simpleSprit, EZAnimation.ANIM_MODE.FromTo, fromColor, toColor, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 2, 0f, null, DistroyBeginBg);
            }
        }

        InitOption();
    }

    /// <summary>
    /// Completion callback of the cover fade: destroys the cover object and then calls
    /// SendGameCenter.
    /// </summary>
    void DistroyBeginBg(EZAnimation anim)
    {
        Destroy(m_BeginBg);
        SendGameCenter();
    }

    void HideExplode(GameObject go)
    {
    }

    void ShowExplode(GameObject go)
    {
    }

    /// <summary>
    /// Loops each character's selection-screen animation using m_playAnimationStats as a small
    /// state machine: 0 queues the animations and moves to 1, 1 moves to 2 once Release2 is seen
    /// playing, and 2 returns to 0 when Release2 has stopped, which queues the whole sequence
    /// again.
    /// </summary>
    void UpdateCharacter()
    {
        //play animation
        foreach (GameObject ob in LevelInfo.Active.m_currentCharObjects.ToArray())
        {
            Actor ac = ob.GetComponent<Actor>();
            if (ac)
            {
                // State 0: one Idle play, three queued Idle plays and then Release2 are queued, so
                // each cycle has the character idle before the release animation.
                if (m_playAnimationStats[(int)ac.m_characterType] == 0)
                {
                    AnimationManager.PlayAnimation(ob.transform, Global.Animation_Idle);
                    AnimationManager.PlayAnimation(ob.transform, Global.Animation_Idle, true);
                    AnimationManager.PlayAnimation(ob.transform, Global.Animation_Idle, true);
                    AnimationManager.PlayAnimation(ob.transform, Global.Animation_Idle, true);
                    AnimationManager.PlayAnimation(ob.transform, Global.Animation_Release2, true);
                    m_playAnimationStats[(int)ac.m_characterType] = 1;
                }

                // Waiting until Release2 is actually playing keeps state 2 from ending straight
                // away while the queued Idle plays are still running.
                if (m_playAnimationStats[(int)ac.m_characterType] == 1 && AnimationManager.IsPlaying(ob.transform, Global.Animation_Release2))
                {
                    m_playAnimationStats[(int)ac.m_characterType] = 2;
                }

                if (m_playAnimationStats[(int)ac.m_characterType] == 2 && !AnimationManager.IsPlaying(ob.transform, Global.Animation_Release2))
                {
                    m_playAnimationStats[(int)ac.m_characterType] = 0;
                }
            }
        }
    }

    /// <summary>
    /// Tap handler for the gunner. The first tap (or a tap after the other character was picked)
    /// only moves the indicator 2.3 units above and 1 unit in front of the character; a second tap
    /// in a row commits the choice and picks the next scene.
    /// </summary>
    public void SelectGun()
    {
        if (tempCharType != Global.CharIndex.Gunner)
        {
            if (SelectIndicator == null)
                SelectIndicator = (GameObject)(Instantiate(SelectIndicatorPrefab));
            SelectIndicator.transform.position =
                LevelInfo.Active.GetCharObject(Global.CharIndex.Gunner).transform.position + new Vector3(0, 2.3f, -1f);
            tempCharType = Global.CharIndex.Gunner;
        }
        else
        {
            // Order of checks on commit: a pending daily bonus wins, then the first-game path into
            // wave 1, and otherwise the shop opens on its weapon tab.
            SelectCharacterType = Global.CharIndex.Gunner;
            if (Global.GetDailyBonusIndex() >= 0)
            {
                Global.LoadScene(Global.DailyBonusSceneName, UIShop.TapState.WEAPON);
            }
            else if (DataCache.CurrentPlayerInfo.IsFirstToGame())
            {
                Global.SelectedWave = 1;
                // With network data the server must approve the first battle; StartBattleDone
                // loads the wave only if the reply contains a battle key.
                if (NetworkRequestUtils.UsingNetworkData)
                {
                    NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_FirstGame, StartBattleDone, DataCache.CurrentUuid);
                }
                else
                {
                    // Offline, the first-game flag is cleared and skills already unlocked at the
                    // current wave level are equipped before wave 1 loads.
                    DataCache.CurrentPlayerInfo.SetFirstToGame(false);
                    AddSkill();
                    Global.LoadScene(Global.WaveName, UIShop.TapState.WEAPON);
                }
            }
            else
            {
                Global.LoadScene(Global.ShopSceneName, UIShop.TapState.WEAPON);
            }
        }
    }

    /// <summary>
    /// Same two-tap select-then-confirm flow as SelectGun, applied to the second character;
    /// CheckMousePointer routes taps here only once that character is selectable.
    /// </summary>
    public void SelectExplode()
    {
        if (tempCharType != Global.CharIndex.Explode)
        {
            if (SelectIndicator == null)
                SelectIndicator = (GameObject)(Instantiate(SelectIndicatorPrefab));
            SelectIndicator.transform.position =
                LevelInfo.Active.GetCharObject(Global.CharIndex.Explode).transform.position + new Vector3(0, 2.3f, -1f);
            tempCharType = Global.CharIndex.Explode;
        }
        else
        {
            SelectCharacterType = Global.CharIndex.Explode;
            if (Global.GetDailyBonusIndex() >= 0)
            {
                Global.LoadScene(Global.DailyBonusSceneName, UIShop.TapState.WEAPON);
            }
            else if (DataCache.CurrentPlayerInfo.IsFirstToGame())
            {
                Global.SelectedWave = 1;
                if (NetworkRequestUtils.UsingNetworkData)
                {
                    NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_FirstGame, StartBattleDone, DataCache.CurrentUuid);
                }
                else
                {
                    DataCache.CurrentPlayerInfo.SetFirstToGame(false);
                    AddSkill();
                    Global.LoadScene(Global.WaveName, UIShop.TapState.WEAPON);
                }
            }
            else
            {
                Global.LoadScene(Global.ShopSceneName, UIShop.TapState.WEAPON);
            }
        }
    }

    /// <summary>
    /// Callback of the first-battle request. A reply with battleTempKey stores the key and loads
    /// the wave scene; a result mentioning not enough energy shows a localised warning; any other
    /// result text is shown as is. Failed requests or empty replies change nothing.
    /// </summary>
    void StartBattleDone(bool done, string param, Dictionary<string, string> parameters)
    {
        if (done && !string.IsNullOrEmpty(param))
        {
            LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(param);
            NetworkRequestUtils.Active.SetPlayerInfoFromJson(jsonData);

            // Player data from the reply is applied before the keys are checked, so balances
            // update even when the battle is refused.
            if (jsonData.Keys.Contains("battleTempKey"))
            {
                Global.battleTempKey = jsonData["battleTempKey"].ToString();
                Global.LoadScene(Global.WaveName, UIShop.TapState.WEAPON);
            }
            else if (jsonData.Keys.Contains("result") && jsonData["result"].ToString().Contains("energy not enough"))
            {
				WarningMessage.Active.ShowMessage(DataTables.GetTextDataByID(951) + DataTables.GetTextDataByID(1032), Color.red, 4f);
            }
            else if (jsonData.Keys.Contains("result"))
            {
                WarningMessage.Active.ShowMessage(jsonData["result"].ToString(), Color.red, 4f);
            }
        }
    }

    public void SendGameCenter()
    {
    }

    /// <summary>
    /// Equips every skill in DataCache.m_stringSkill whose table entry has an unlock level at or
    /// below the player's wave level; ids without a table entry are skipped.
    /// </summary>
    public void AddSkill()
    {
        if (DataCache.CurrentPlayerInfo != null)
        {
            int waveLevel = DataCache.CurrentPlayerInfo.GetWaveLevel();
            List<string> skillIdList = DataCache.m_stringSkill;
            for (int i = 0; i < skillIdList.Count; i++)
            {
                SkillInfoData skillInfo = DataTables.GetSkillInfo(skillIdList[i]);
                if (skillInfo != null && skillInfo.m_unlockLevel <= waveLevel)
                {
                    DataCache.CurrentPlayerInfo.AddEquippedSkill(skillIdList[i]);
                }
            }
        }
    }

    public void ShowAchievements()
    {
        ShowRewardMenu();
    }

    /// <summary>
    /// Opens the options panel over the scene: the main UI is hidden, the title is blanked, the
    /// panel's texts are refreshed before it slides in, and the status is set so Escape closes it
    /// through HideOperation.
    /// </summary>
    public void ShowOption()
    {
        HideGameUI();
        HideBgOther(string.Empty);

        if (m_OptionSubmenu)
        {
            m_OptionSubmenu.SetActive(true);
            UpdateOptionSubMenu();

            UIPanel optionPanel = m_OptionSubmenu.GetComponent<UIPanel>();
            optionPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);

            m_subMenuStatus = SubMenuStatus.OPTION_MENU;
        }

        if (m_SubmenuBG)
        {
            m_SubmenuBG.SetActive(true);
        }
    }

	/// <summary>
	/// Hides the indicator, profile panels, button bar and buy button, and blocks tap selection;
	/// each object is checked first because some of them are destroyed after the second character
	/// is bought.
	/// </summary>
	public void HideGameUI()
	{
		if (SelectIndicator)
        {
            SelectIndicator.SetActive(false);
        }
        if (m_ProfileUnlockGuner)
        {
            m_ProfileUnlockGuner.SetActive(false);
        }
        if (m_ProfileUnlockExpload)
        {
            m_ProfileUnlockExpload.SetActive(false);
        }
        if (m_Profilelocked)
        {
            m_Profilelocked.SetActive(false);
        }
        if (m_buttonList)
        {
            m_buttonList.SetActive(false);
        }
        if(m_buyExploadButton)
        {
            m_buyExploadButton.SetActive(false);
        }
        // Clearing this is what stops CheckMousePointer from treating taps on an open menu as
        // character selections.
        m_CanSelectCharacter = false;
	}

    public void UpdateFacebookLabel()
    {
    }

    /// <summary>
    /// Reverses HideGameUI: restores the indicator and button bar, refreshes the reward badge,
    /// shows the buy button while the second character is still locked, re-enables tap selection,
    /// restores the bottom group and title, and marks no sub-menu as open.
    /// </summary>
    public void ShowGameUI()
    {
        if (SelectIndicator)
        {
            SelectIndicator.SetActive(true);
        }
        if (m_buttonList)
        {
            m_buttonList.SetActive(true);

            // The home and discovery buttons stay hidden on every return to the main view.
            Transform mfiDiscoverButton = m_buttonList.transform.FindChild("MfiDiscover");
            mfiDiscoverButton.gameObject.SetActive(false);

            Transform homeButton = m_buttonList.transform.FindChild("Home");
            homeButton.gameObject.SetActive(false);

            if (m_badgeWPlusObject)
            {
                m_badgeWPlusObject.SetActive(false);
            }
            ShowRewardBadge();
            mfiDiscoverButton.gameObject.SetActive(false);

            // The leaderboard button comes back only when network data is on, matching
            // UpdateButtonList.
            if(NetworkRequestUtils.UsingNetworkData)
            {
                Transform leaderboardButton = m_buttonList.transform.FindChild("LeaderBoard");
                leaderboardButton.gameObject.SetActive(true);
            }
        }

        if (!DataCache.CurrentPlayerInfo.IsCanSelectExpload())
        {
           if(m_buyExploadButton)
           {
               m_buyExploadButton.SetActive(true);
           }
        }

        m_CanSelectCharacter = true;
        ShowBgOther();
        m_subMenuStatus = SubMenuStatus.NONE;
    }

    /// <summary>
    /// Closes the options panel and its background, then restores the main view.
    /// </summary>
    public void HideOperation()
    {
        if (m_OptionSubmenu)
        {
            m_OptionSubmenu.SetActive(false);
        }
        if (m_SubmenuBG)
        {
            m_SubmenuBG.SetActive(false);
        }

        ShowGameUI();
    }

    /// <summary>
    /// Refreshes the options texts once and leaves the panel hidden until ShowOption opens it.
    /// </summary>
    public void InitOption()
    {
        UpdateOptionSubMenu();
        m_OptionSubmenu.SetActive(false);
    }

    /// <summary>
    /// Prepares the music toggle and the sub-menu background masks. Start is called on each mask
    /// sprite before its size is set from ImageSize, and each mask is widened to the screen width
    /// plus 10 pixels.
    /// </summary>
    public void InitMusic()
    {
        UIRadioBtn _radioBtn = m_OptionSubmenu.transform.FindChild("MusicButton").GetComponent<UIRadioBtn>();
        // The toggle starts on; UpdateOptionSubMenu later sets it from the actual listener volume.
        _radioBtn.Value = true;
        PackedSprite maskDown = m_SubmenuBG.transform.FindChild("MaskDown").GetComponent<PackedSprite>();
        PackedSprite maskUp = m_SubmenuBG.transform.FindChild("MaskUp").GetComponent<PackedSprite>();
        maskDown.Start();
        maskUp.Start();
        maskDown.PixelSize = new Vector2(Screen.width + 10, maskDown.ImageSize.y);
        maskUp.PixelSize = new Vector2(Screen.width + 10, maskDown.ImageSize.y);

        m_SubmenuBG.SetActive(false);
    }

    /// <summary>
    /// Each ChangeLanguage handler acts only when the stored language differs: it sets
    /// Global.LanguageType, stores the new value through DataCache and refreshes every visible text
    /// through ChangeLanguageUpdate.
    /// </summary>
    public void ChangeLanguageEn()
    {
        int language = DataCache.GetLanguage();

        if (language != (int)TextDataEnum.ENGLISH)
        {
            Global.LanguageType = TextDataEnum.ENGLISH;
            DataCache.SetLanguage((int)Global.LanguageType);
            ChangeLanguageUpdate();
        }
    }

    public void ChangeLanguageCh()
    {
    }

    public void ChangeLanguageKo()
    {
        int language = DataCache.GetLanguage();

        if (language != (int)TextDataEnum.KOREAN)
        {
            Global.LanguageType = TextDataEnum.KOREAN;
            DataCache.SetLanguage((int)Global.LanguageType);
            ChangeLanguageUpdate();
        }
    }

    public void ChangeLanguageTk()
    {
        int language = DataCache.GetLanguage();

        if (language != (int)TextDataEnum.TURKEY)
        {
            Global.LanguageType = TextDataEnum.TURKEY;
            DataCache.SetLanguage((int)Global.LanguageType);
            ChangeLanguageUpdate();
        }
    }

    public void ChangeLanguageAr()
    {
        int language = DataCache.GetLanguage();

        if (language != (int)TextDataEnum.ARABIC)
        {
            Global.LanguageType = TextDataEnum.ARABIC;
            DataCache.SetLanguage((int)Global.LanguageType);
            ChangeLanguageUpdate();
        }
    }

    public void ChangeLanguageCht()
    {
        int language = DataCache.GetLanguage();

        if (language != (int)TextDataEnum.CHINESETRA)
        {
            Global.LanguageType = TextDataEnum.CHINESETRA;
            DataCache.SetLanguage((int)Global.LanguageType);
            ChangeLanguageUpdate();
        }
    }

    public void ChangeLanguageJp()
    {
        int language = DataCache.GetLanguage();

        if (language != (int)TextDataEnum.JAPANESE)
        {
            Global.LanguageType = TextDataEnum.JAPANESE;
            DataCache.SetLanguage((int)Global.LanguageType);
            ChangeLanguageUpdate();
        }
    }

    /// <summary>
    /// Re-applies localised text to every panel that holds language-dependent strings; a new panel
    /// with translated text needs a call added here to follow language changes.
    /// </summary>
    private void ChangeLanguageUpdate()
    {
        UpdateUnlockProfileText(m_ProfileUnlockGuner, Global.CharIndex.Gunner);
        UpdateUnlockProfileText(m_ProfileUnlockExpload, Global.CharIndex.Explode);
        UpdateLockProfileText();
        UpdateTitleText();
        UpdateSelectButtonText();
        UpdateButtonList();
        UpdateOptionSubMenu();
        UpdateAboutText();
    }

    void Logout()
    {
        Global.Logout();
    }

    /// <summary>
    /// Sets the music label and toggle from the listener volume, treating exactly 0 as off and
    /// anything else as on, refreshes the language label and shows the logout button.
    /// </summary>
    public void UpdateOptionSubMenu()
    {
        SpriteText languageText = m_OptionSubmenu.transform.FindChild("LanguageText").GetComponent("SpriteText") as SpriteText;
        SpriteText musicText = m_OptionSubmenu.transform.FindChild("MusicText").GetComponent("SpriteText") as SpriteText;
        UIRadioBtn musicButton = m_OptionSubmenu.transform.FindChild("MusicButton").GetComponent<UIRadioBtn>();
        Transform logoutButton = m_OptionSubmenu.transform.FindChild("LogoutButton");

        if (AudioListener.volume == 0f)
        {
            musicText.Text = DataTables.GetTextDataByID(101);
            musicButton.Value = false;
        }
        else
        {
            musicText.Text = DataTables.GetTextDataByID(100);
            musicButton.Value = true;
        }

        languageText.Text = DataTables.GetTextDataByID(811);
        logoutButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Centres a row of MaxNum buttons: the button at index goes to x = (index − (MaxNum − 1) / 2)
    /// × spacing, with spacing 80 when there are more than five buttons and 100 otherwise. Seven
    /// buttons put index 0 at −240, four buttons put index 0 at −150.
    /// </summary>
    void SetLanuageButtonPos(int MaxNum, int index, GameObject button)
    {
        if (button)
        {
            EZScreenPlacement ezPlacement = button.GetComponent<EZScreenPlacement>();
            if (ezPlacement)
            {
                Vector3 pos = ezPlacement.screenPos;

                if (MaxNum > 5)
                {
                    pos.x = (index - (MaxNum - 1) / 2f) * 80f;
                }
                else
                {
                    pos.x = (index - (MaxNum - 1) / 2f) * 100f;
                }
                ezPlacement.PositionOnScreen(pos);
            }
        }
    }

    /// <summary>
    /// Toggles the global listener volume between 0 and 1, stores the choice in the player data so
    /// it persists, and refreshes the options texts to match.
    /// </summary>
    public void ChangeMusic()
    {
        if (AudioListener.volume == 0f)
        {
            AudioListener.volume = 1;
            DataCache.CurrentPlayerInfo.SetVolume(1);
        }
        else
        {
            AudioListener.volume = 0;
            DataCache.CurrentPlayerInfo.SetVolume(0);
        }

        UpdateOptionSubMenu();
    }

    /// <summary>
    /// Fills the about texts, puts the about page into its scroll list and leaves it hidden;
    /// ShowAbout later shows it.
    /// </summary>
    public void InitAbout()
    {
        UpdateAboutText();
		m_AboutScollList.SetActive(true);
        UIScrollList aboutScrollList = m_AboutScollList.GetComponent<UIScrollList>();
        // The page is added to the list here, and ShowAbout only scrolls the existing list back to
        // the top.
        aboutScrollList.AddItem(m_AboutSubmenu);
        aboutScrollList.ScrollToItem(0);
        aboutScrollList.PositionItems();

        m_AboutSubmenu.SetActive(false);
    }

    /// <summary>
    /// Sets up the button that buys the second character. Reaching Global.EXPLODE_UNLOCK_LEVEL
    /// unlocks the character for free first; after that the button either shows the price, white
    /// when affordable and red when not, or is hidden because the character is already unlocked.
    /// </summary>
    public void InitBuyExpoladerButton()
    {
        if (m_buyExploadButton)
        {
            int waveIndex = DataCache.CurrentPlayerInfo.GetWaveLevel();
            if (waveIndex >= Global.EXPLODE_UNLOCK_LEVEL 
                && !DataCache.CurrentPlayerInfo.IsCanSelectExpload())
            {
                DataCache.CurrentPlayerInfo.SetCanSelectExpload(true);
            }

            if (!DataCache.CurrentPlayerInfo.IsCanSelectExpload())
            {
                SpriteText buyText = m_buyExploadButton.transform.FindChild("BuyText").GetComponent<SpriteText>();
                SpriteText moneyNum = m_buyExploadButton.transform.FindChild("MoneyNumText").GetComponent<SpriteText>();
                buyText.Text = DataTables.GetTextDataByID(11);
                moneyNum.Text = m_BuyExploadPrice.ToString();
                if (DataCache.CurrentPlayerInfo.GetRealSilicon() >= m_BuyExploadPrice)
                {
                    moneyNum.SetColor(Color.white);
                }
                else
                {
                    moneyNum.SetColor(Color.red);
                }
            }
            else
            {
                m_buyExploadButton.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Writes every about and credits label from DataTables in the current language and sizes the
    /// hidden button's collider to the full screen width and a tenth of its height, for example
    /// 1280 × 72 on a 1280 × 720 screen.
    /// </summary>
    public void UpdateAboutText()
    {
        SpriteText aboutText = m_AboutSubmenu.transform.FindChild("AboutManger/AboutTitle").GetComponent("SpriteText") as SpriteText;
        SpriteText versionText = m_AboutSubmenu.transform.FindChild("AboutManger/AboutText").GetComponent("SpriteText") as SpriteText;

        versionText.Text = DataTables.GetTextDataByID(103);
        aboutText.Text = DataTables.GetTextDataByID(254);

        SpriteText creditText = m_AboutSubmenu.transform.FindChild("Credits/CreditsTitle").GetComponent("SpriteText") as SpriteText;
        SpriteText artworkText = m_AboutSubmenu.transform.FindChild("Credits/ArtWork").GetComponent("SpriteText") as SpriteText;
        SpriteText artworkNameText = m_AboutSubmenu.transform.FindChild("Credits/ArtWorkName").GetComponent("SpriteText") as SpriteText;
        SpriteText artworkNameText2 = m_AboutSubmenu.transform.FindChild("Credits/ArtWorkName2").GetComponent("SpriteText") as SpriteText;
        SpriteText artworkNameText3 = m_AboutSubmenu.transform.FindChild("Credits/ArtWorkName3").GetComponent("SpriteText") as SpriteText;
        SpriteText gameDesigner = m_AboutSubmenu.transform.FindChild("Credits/GameDesigner").GetComponent("SpriteText") as SpriteText;
        SpriteText gameDesignerName = m_AboutSubmenu.transform.FindChild("Credits/GameDesignerName").GetComponent("SpriteText") as SpriteText;
        SpriteText gameDesignerName2 = m_AboutSubmenu.transform.FindChild("Credits/GameDesignerName2").GetComponent("SpriteText") as SpriteText;
        SpriteText developer = m_AboutSubmenu.transform.FindChild("Credits/Program").GetComponent("SpriteText") as SpriteText;
        SpriteText developerName = m_AboutSubmenu.transform.FindChild("Credits/ProgramName1").GetComponent("SpriteText") as SpriteText;
        SpriteText publisher = m_AboutSubmenu.transform.FindChild("Credits/ProgramName2").GetComponent("SpriteText") as SpriteText;
        SpriteText soundDesigner = m_AboutSubmenu.transform.FindChild("Credits/Sound").GetComponent("SpriteText") as SpriteText;
        SpriteText soundName = m_AboutSubmenu.transform.FindChild("Credits/SoundName").GetComponent("SpriteText") as SpriteText;

        SpriteText specialthanks1 = m_AboutSubmenu.transform.FindChild("SpecialThanks/Name1").GetComponent("SpriteText") as SpriteText;
        SpriteText specialthanks2 = m_AboutSubmenu.transform.FindChild("SpecialThanks/Name2").GetComponent("SpriteText") as SpriteText;
        SpriteText specialthanks3 = m_AboutSubmenu.transform.FindChild("SpecialThanks/Name3").GetComponent("SpriteText") as SpriteText;

        SpriteText thanktips = m_AboutSubmenu.transform.FindChild("ThankPlayer").GetComponent("SpriteText") as SpriteText;

        SpriteText specialTitle = m_AboutSubmenu.transform.FindChild("SpecialThanks/SpecialThanksTitle").GetComponent("SpriteText") as SpriteText;
        specialTitle.Text = DataTables.GetTextDataByID(257);

        creditText.Text = DataTables.GetTextDataByID(105);
        artworkText.Text = DataTables.GetTextDataByID(106);
        artworkNameText.Text = DataTables.GetTextDataByID(107);
        gameDesigner.Text = DataTables.GetTextDataByID(108);
        gameDesignerName.Text = DataTables.GetTextDataByID(109);
        developer.Text = DataTables.GetTextDataByID(110);
        developerName.Text = DataTables.GetTextDataByID(111);
        publisher.Text = DataTables.GetTextDataByID(112);
        soundDesigner.Text = DataTables.GetTextDataByID(113);
        soundName.Text = DataTables.GetTextDataByID(114);
        specialthanks1.Text = DataTables.GetTextDataByID(259);
        specialthanks2.Text = DataTables.GetTextDataByID(258);
        specialthanks3.Text = DataTables.GetTextDataByID(260);
        
        artworkNameText2.Text = DataTables.GetTextDataByID(484);
        gameDesignerName2.Text = DataTables.GetTextDataByID(556);
        artworkNameText3.Text = DataTables.GetTextDataByID(558);
        // Three line breaks follow the closing text, adding blank lines at the end of the page.
        thanktips.Text = DataTables.GetTextDataByID(116, Global.LanguageType) + "\n \n \n";
        
		BoxCollider hiddenBoxCollider = m_AboutSubmenu.transform.FindChild("HiddenButton").GetComponent<BoxCollider>();
		if (hiddenBoxCollider)
		{
			hiddenBoxCollider.size = new Vector3(Screen.width, Screen.height / 10, hiddenBoxCollider.size.z);
		}
    }

    /// <summary>
    /// Deactivates every level character while a full-screen sub-menu is open; it does nothing
    /// until LevelInfo has finished creating them.
    /// </summary>
    public void HideAllCharacter()
    {
        if (LevelInfo.Active && LevelInfo.m_createDone)
        {
            foreach (GameObject ob in LevelInfo.Active.m_currentCharObjects.ToArray())
            {
                ob.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Reactivates the characters and zeroes every animation state so each character restarts its
    /// idle sequence instead of resuming a stale one.
    /// </summary>
    public void ShowAllCharacter()
    {
        if (LevelInfo.Active && LevelInfo.m_createDone)
        {
            foreach (GameObject ob in LevelInfo.Active.m_currentCharObjects.ToArray())
            {
                ob.SetActive(true);
            }
        }

        for (int i = 0; i < m_playAnimationStats.Length; i++)
        {
            m_playAnimationStats[i] = 0;
        }
    }

    /// <summary>
    /// Cover prefab instantiated in Init and faded out by PlayBeginBGAnimation; m_BeginBg holds the
    /// live copy.
    /// </summary>
    public GameObject m_BeginBgPerfab;
    GameObject m_BeginBg;

    public GameObject BG;
    public GameObject BottonBG;
    public GameObject BottonBGMask;
    public GameObject TitleText;
    public GameObject m_buttonList;
    public GameObject m_ProfileUnlockGunPerfab;
    public GameObject m_ProfileUnlockExploadPerfab;
    public GameObject m_ProfileLockedPerfab;

    public GameObject m_OptionSubmenu;
    public GameObject m_BottonGroup;
    public GameObject m_AboutSubmenu;
    public GameObject m_AboutScollList;
    public GameObject m_SubmenuBG;

    /// <summary>
    /// Live panel references taken from the scene prefabs; PurchaseExploder destroys
    /// m_Profilelocked, so code reaching it checks it first.
    /// </summary>
    GameObject m_ProfileUnlockGuner;
    GameObject m_ProfileUnlockExpload;
    GameObject m_Profilelocked;

    GameObject m_badgeObject;
    GameObject m_badgeWPlusObject;

    public GameObject m_buyExploadButton;
    public GameObject m_quieGameSubmenu;
    GameObject m_quieGameSubmenuObj;
    public GameObject m_purchaseConfirmGameSubmenu;
    public GameObject m_purchaseNotEnough;
    /// <summary>
    /// True while a purchase or not-enough dialog is up; CheckMousePointer ignores all taps until
    /// it is cleared.
    /// </summary>
    public bool m_isInPurchaseConfirm = false;
    bool m_showInterstitial = false;

    public GameObject m_backButton;

    public GameObject m_achievementSubmenu;
    GameObject m_achievementBadge;
    public GameObject m_userInfoInputSubmenu;

    /// <summary>
    /// Read by HandleEscapeButton to decide what Escape closes.
    /// </summary>
    public SubMenuStatus m_subMenuStatus = SubMenuStatus.NONE;

    /// <summary>
    /// Hides the bottom group and replaces the title with the given text, or blanks it when given
    /// an empty string.
    /// </summary>
    public void HideBgOther(string title)
    {
        m_BottonGroup.SetActive(false);

        TitleText.GetComponent<SpriteText>().Text = title;
    }

    /// <summary>
    /// Restores the bottom group and resets the title to its default text entry.
    /// </summary>
    public void ShowBgOther()
    {
        m_BottonGroup.SetActive(true);

        TitleText.GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(90, TextDataEnum.INVALID);
    }

    /// <summary>
    /// Opens the about page full screen: shows the back button, refreshes the texts, scrolls to the
    /// top, hides the main UI and characters, sets the about title, and hides the two translation
    /// credit lines.
    /// </summary>
    public void ShowAbout()
    {
        ShowBackButton();

		UIScrollList LeaderList = m_AboutScollList.GetComponent<UIScrollList>();
        UpdateAboutText();
        LeaderList.ScrollToItem(0);

        HideGameUI();
        m_AboutSubmenu.SetActive(true);
        m_AboutScollList.gameObject.SetActive(true);

        m_CanSelectCharacter = false;
        HideAllCharacter();
        HideBgOther(DataTables.GetTextDataByID(97, Global.LanguageType));

        SpriteText translationText = m_AboutSubmenu.transform.FindChild("Credits/Translation").GetComponent("SpriteText") as SpriteText;
        SpriteText translationNameText = m_AboutSubmenu.transform.FindChild("Credits/TranslationName").GetComponent("SpriteText") as SpriteText;
        translationText.gameObject.active = false;
        translationNameText.gameObject.active = false;
        m_subMenuStatus = SubMenuStatus.ABOUT_MENU;
    }

    /// <summary>
    /// Closes the about page and brings back the main view and characters; HideSubmenu calls it
    /// when the about page is active.
    /// </summary>
    public void HideAbout()
    {
        m_AboutSubmenu.SetActive(false);
        m_CanSelectCharacter = true;
        ShowGameUI();
        ShowAllCharacter();
    }

    void OpenHome()
    {
    }

    #region ExploaderPurchase

    /// <summary>
    /// Entry point for buying the second character: enough real Silicon opens the confirm dialog,
    /// otherwise the not-enough dialog.
    /// </summary>
    public void BuyExploader()
    {
        if (DataCache.CurrentPlayerInfo.GetRealSilicon() >= m_BuyExploadPrice)
        {
            ShowExploaderPurchaseConfirm();
        }
        else
        {
            ShowNotEnough();
        }
    }

    /// <summary>
    /// Confirm handler. SubSilicon both checks and deducts the price; only when it succeeds is the
    /// character unlocked, its locked panel and buy button destroyed and the spend logged. The
    /// dialog is closed in either case.
    /// </summary>
    public void PurchaseExploder()
    {
        if (DataCache.CurrentPlayerInfo.SubSilicon(m_BuyExploadPrice))
        {
            TalkingDataManager.HardCurrencyConsume("Exploder", 1, m_BuyExploadPrice);
            DataCache.CurrentPlayerInfo.SetCanSelectExpload(true);
            Destroy(m_Profilelocked);
            InitUnlockProfile(Global.CharIndex.Explode);

            // Every level object whose Actor is of the second character's type is passed to
            // ShowExplode after the unlock.
            for (int i = 0; i < LevelInfo.Active.m_currentCharObjects.Count; i++)
            {
                Actor ac = LevelInfo.Active.m_currentCharObjects[i].GetComponent<Actor>();
                if (ac && ac.m_characterType == Global.CharIndex.Explode)
                {
                    ShowExplode(LevelInfo.Active.m_currentCharObjects[i]);
                }
            }
            Destroy(m_buyExploadButton);
            FlurryManager.LogEventWithPara("SpendGems", string.Empty + m_BuyExploadPrice, "UnlockExploder");
        }

        // Closing the dialog unsets the special input layer, and the next line sets it again right
        // after.
        HideExploaderPurchaseConfirm();
        UIManager.instance.SetSpecialCheckLayer(Global.UIFG_Layer);
    }

    /// <summary>
    /// Shows the not-enough dialog with the price put into the text and the Yes button wired to
    /// HideNotEnough, and blocks character taps through m_isInPurchaseConfirm.
    /// </summary>
    public void ShowNotEnough()
    {
        UIPanel panel = m_purchaseNotEnough.GetComponent<UIPanel>();
        SpriteText confirmText = m_purchaseNotEnough.transform.FindChild("BG/Text").GetComponent<SpriteText>();
        string space = DataTables.GetTextDataByID(380, Global.LanguageType); 
        // Only the first # in the localised text is replaced by the price; a text with no # is
        // shown unchanged.
        int replaceIdx = space.IndexOf("#");
        if (replaceIdx > -1)
        {
            // Example: a text "need # gems" becomes "need 50 gems".
            space = space.Substring(0, replaceIdx) + m_BuyExploadPrice + space.Substring(replaceIdx + 1);
        }
        confirmText.Text = space;
        // The button calls HideNotEnough by name, so the dialog only closes the menu.
        UIButton noButton = m_purchaseNotEnough.transform.FindChild("Yes").GetComponent<UIButton>();
        noButton.methodToInvoke = "HideNotEnough";

        panel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        UIManager.instance.SetSpecialCheckLayer(Global.UIFG_Layer);
        m_isInPurchaseConfirm = true;

        m_subMenuStatus = SubMenuStatus.NOT_ENOUGH;
    }

    public void HideNotEnough()
    {
        if (m_purchaseNotEnough)
        {
            UIPanel panel = m_purchaseNotEnough.GetComponent<UIPanel>();
            panel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
            UIManager.instance.UnSetSpecialCheckLayer();
            m_isInPurchaseConfirm = false;
            m_subMenuStatus = SubMenuStatus.NONE;
        }
    }

    /// <summary>
    /// Shows the purchase dialog. With enough real Silicon it shows the price text and wires Yes to
    /// PurchaseExploder; otherwise it shows a different text and wires Yes to BuyExploaderProcess,
    /// which only closes the dialog. Both branches block character taps and set the status so
    /// Escape closes it.
    /// </summary>
    public void ShowExploaderPurchaseConfirm()
    {
        if (m_purchaseConfirmGameSubmenu)
        {
            if (DataCache.CurrentPlayerInfo.GetRealSilicon() >= m_BuyExploadPrice)
            {
                UIPanel panel = m_purchaseConfirmGameSubmenu.GetComponent<UIPanel>();
                SpriteText purchaseText = m_purchaseConfirmGameSubmenu.transform.FindChild("BG/Text").GetComponent<SpriteText>();
				string space = DataTables.GetTextDataByID(390, Global.LanguageType);
				int replaceIdx = space.IndexOf("#");
				if (replaceIdx > -1)
				{
					space = space.Substring(0, replaceIdx) + m_BuyExploadPrice + space.Substring(replaceIdx + 1);
				}
				purchaseText.Text = space;
                UIButton yesButton = m_purchaseConfirmGameSubmenu.transform.FindChild("Yes").GetComponent<UIButton>();
                yesButton.methodToInvoke = "PurchaseExploder";

                panel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
                UIManager.instance.SetSpecialCheckLayer(Global.UIFG_Layer);
                m_isInPurchaseConfirm = true;
            }
            else
            {
                UIPanel panel = m_purchaseConfirmGameSubmenu.GetComponent<UIPanel>();
                SpriteText purchaseText = m_purchaseConfirmGameSubmenu.transform.FindChild("BG/Text").GetComponent<SpriteText>();
                purchaseText.Text = DataTables.GetTextDataByID(382);
                UIButton yesButton = m_purchaseConfirmGameSubmenu.transform.FindChild("Yes").GetComponent<UIButton>();
                yesButton.methodToInvoke = "BuyExploaderProcess";

                panel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
                UIManager.instance.SetSpecialCheckLayer(Global.UIFG_Layer);
                m_isInPurchaseConfirm = true;
            }

            m_subMenuStatus = SubMenuStatus.EXPLODER_UNLOCK;
        }
    }

    /// <summary>
    /// Slides the confirm dialog out, unsets the special input layer and re-enables taps; the
    /// status is reset even if the dialog object is missing.
    /// </summary>
    public void HideExploaderPurchaseConfirm()
    {
        if (m_purchaseConfirmGameSubmenu)
        {
            UIPanel panel = m_purchaseConfirmGameSubmenu.GetComponent<UIPanel>();
            panel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
            UIManager.instance.UnSetSpecialCheckLayer();
            m_isInPurchaseConfirm = false;
        }
        m_subMenuStatus = SubMenuStatus.NONE;
    }

    /// <summary>
    /// Closes the confirm dialog, then sets the special input layer again.
    /// </summary>
    public void BuyExploaderProcess()
    {
        HideExploaderPurchaseConfirm();
        m_isInPurchaseConfirm = false;
        UIManager.instance.SetSpecialCheckLayer(Global.UIFG_Layer);
    }

    public void PurchaseConfirmFinished()
    {
        UIManager.instance.UnSetSpecialCheckLayer();
        m_isInPurchaseConfirm = false;
    }

    /// <summary>
    /// Purchase result callback: only a successful result continues into BuyExploader, which checks
    /// the balance again.
    /// </summary>
    public void BuyIapItem(bool result)
    {
        if (result )
        {
            BuyExploader();
        }
    }

    #endregion

    /// <summary>
    /// Clearing the static reference lets the next instance of this scene run the full setup in
    /// Init.
    /// </summary>
    public void OnDestroy()
    {
        Active = null;
    }

    /// <summary>
    /// Keeps a reference to the quit panel and hides it; CheckMousePointer ignores taps while it is
    /// active.
    /// </summary>
    private void InitQuitGameSubMenu()
    {
        m_quieGameSubmenuObj = m_quieGameSubmenu;
        m_quieGameSubmenuObj.SetActive(false);
    }

    public void QuitGameCancel()
    {
        UIManager.instance.UnSetSpecialCheckLayer();
        m_quieGameSubmenuObj.SetActive(false);
        if (m_SubmenuBG)
        {
            m_SubmenuBG.SetActive(false);
        }
        m_subMenuStatus = SubMenuStatus.NONE;
    }

    /// <summary>
    /// Escape with no sub-menu open lands here and passes the quit request to the UC SDK agent.
    /// </summary>
    public void ShowQuitGameSubmenu()
    {
        UcSdkAgent.GetInstance().QuitGame();
    }

    /// <summary>
    /// Turns a released tap into a character choice. Taps are ignored while a purchase dialog, the
    /// quit panel, the achievement menu or a warning dialog is showing, or while another menu has
    /// cleared m_CanSelectCharacter, and in the editor while the cheat flag is set.
    /// </summary>
    public void CheckMousePointer()
    {
        if (m_isInPurchaseConfirm)
        {
            return;
        }

        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
        {
            if (Cheat.isCheat)
            {
                return;
            }
        }

        // Taps within 120 pixels of the top or bottom edge are ignored, so the button bar and
        // title do not trigger a selection.
        int widthWeightOneFourth = 120;
        if (m_CanSelectCharacter && GameInput.OnReleased(0))
        {
            if (m_quieGameSubmenuObj.activeInHierarchy)
            {
                return;
            }

            if (m_achievementSubmenu.activeInHierarchy)
            {
                return;
            }

            if (WarningDialog.Active && WarningDialog.Active.IsShowing)
            {
                return;
            }

			Vector2 mousePoint = GameInput.GetMousePoint(0);
            // On a 640-pixel-tall screen only taps with 120 < y < 520 count; the left half,
            // including the exact middle, selects the gunner and the right half the second
            // character.
            if (mousePoint.y > widthWeightOneFourth && mousePoint.y < Screen.height - widthWeightOneFourth)
            {
                if (mousePoint.x <= Screen.width / 2)
                {
					SelectGun();
                }
                else
                {
                    // While the second character is locked, tapping it starts the purchase flow
                    // instead of selecting it.
                    if (!DataCache.CurrentPlayerInfo.IsCanSelectExpload())
	                {
		                BuyExploader();
                    }
                    else
	                {
		                SelectExplode();
                    }
                }
            }
        }
    }

    public void QuitGame()
    {
    }

    void OnApplicationPause(bool pause)  
    {
    }

    /// <summary>
    /// Coroutine that fetches the server date once and stores the returned text together with
    /// Time.time, so later server-time calculations can add the time elapsed since the reply.
    /// </summary>
    IEnumerator GetServerTime()
    {
        // A random number between 0 and 1234567890 is added as a query value so repeated requests
        // use different URLs.
        WWW httpRequest = new WWW(Global.ServerDateUrl + "?t=" + UnityEngine.Random.Range(0, 1234567890));
        yield return httpRequest;
        if (httpRequest.isDone)
        {
            Global.ServerDateTime = httpRequest.text;
            Global.LocalTime = Time.time;
            Debug.Log("Date:TimeStamp: " + Global.ServerDateTime
                + ", Parsed date: " + Global.GetServerDateTime()
                + ", bonus index: " + Global.GetDailyBonusIndex());
        }
    }

    /// <summary>
    /// Slides the back button in; the button is optional and nothing happens if it has no UIPanel.
    /// </summary>
    void ShowBackButton()
    {
        UIPanel panel = m_backButton.GetComponent<UIPanel>();
        if (panel)
        {
            panel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        }
    }

    void HideBackButton()
    {
        UIPanel panel = m_backButton.GetComponent<UIPanel>();
        if (panel)
        {
            panel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
        }
    }

    /// <summary>
    /// Back-button handler for full-screen sub-menus. After an InitAction it leaves for the shop
    /// scene; otherwise it hides the back button and closes whichever of the achievement, about and
    /// leaderboard menus is active, each of which restores the main view.
    /// </summary>
    void HideSubmenu()
    {
        if (backToShop)
        {
            Global.LoadScene(Global.ShopSceneName, UIShop.TapState.WEAPON);
        }
        else
        {
	        HideBackButton();
	        if (m_achievementSubmenu.activeSelf)
	        {
		        HideRewardMenu();
	        }
	        if (m_AboutSubmenu.activeSelf)
	        {
		        HideAbout();
	        }
            if (m_leaderboardSubmenu.activeSelf)
            {
                HideLeaderboard();
            }
        }
    }

    #region leaderboard
    /// <summary>
    /// Builds the leaderboard scroll list from its prefab under the leaderboard menu and scales its
    /// viewable height as 380 × height / 480, so a 960-pixel screen gets 760; the menu starts
    /// hidden.
    /// </summary>
    void InitLeaderboard()
    {
        m_leaderboardSubmenu.SetActive(false);

        if (m_leaderboardSubmenu)
        {
            GameObject scrollListObj = (GameObject)Instantiate(LeaderboardScrollListPrefab);
            scrollListObj.name = "ScrollList";
            scrollListObj.transform.parent = m_leaderboardSubmenu.transform;
            UIScrollList ColorList = scrollListObj.GetComponent<UIScrollList>();
            if (ColorList)
            {
                ColorList.viewableArea = new Vector2(ColorList.viewableArea.x, 380 * Screen.height / 480f);
            }
        }
    }

    /// <summary>
    /// Requests a board only when the asked-for mode ("week" or "all") differs from the one already
    /// shown, so repeated taps on the open tab send nothing.
    /// </summary>
    public void TryShowLeaderboard(string param)
    {
        if (!m_currentLeaderboardMode.Equals(param))
        {
            ForceTryShowLeaderboard(param);
        }
    }

    /// <summary>
    /// Always requests the first page of the given mode, because the offset is reset to 0 first;
    /// any other mode string sends no request.
    /// </summary>
    public void ForceTryShowLeaderboard(string param)
    {
        m_leaderboardPageItemOffset = 0;

        if (param.Equals("week"))
        {
            NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_GetLeaderboardWeek, GetLeaderboardDone, DataCache.CurrentUuid, m_leaderboardPageItemOffset.ToString(), m_leaderboardPageItemNum.ToString());
        }
        else if (param.Equals("all"))
        {
            NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_GetLeaderboardAll, GetLeaderboardDone, DataCache.CurrentUuid, m_leaderboardPageItemOffset.ToString(), m_leaderboardPageItemNum.ToString());
        }
    }

    /// <summary>
    /// Callback for every leaderboard page request. It rebuilds the entry list from the reply,
    /// stores the player's own ranking and kill count, the page offset and the end flag, works out
    /// the mode from the request URL, highlights the matching tab, and then refreshes the open menu
    /// or opens it.
    /// </summary>
    void GetLeaderboardDone(bool done, string param, Dictionary<string, string> parameters)
    {
        if (done && !string.IsNullOrEmpty(param))
        {
            LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(param);

            // The previous page is cleared before the new rows are added, so the list only ever
            // holds the current page.
            m_currentLeaderboardData.Clear();
            for (int i = 0; i < jsonData["data"].Count; i++)
            {
                string uuid = jsonData["data"][i]["uuid"].ToString();
                string email = jsonData["data"][i]["email"].ToString();
                int kill = int.Parse(jsonData["data"][i]["enemyKill"].ToString());
                int weaponId = int.Parse(jsonData["data"][i]["lastWeaponId"].ToString());

                LeaderboardData data = new LeaderboardData();
                data.uuid = uuid;
                // Display name fallback: the username if present, else the email, else the first
                // eight characters of the uuid.
                string username = jsonData["data"][i]["username"].ToString();
                if (!string.IsNullOrEmpty(username))
                {
                    data.username = username;
                }
                else if (!string.IsNullOrEmpty(email))
                {
                    data.username = email;
                }
                else
                {
                    data.username = uuid.Substring(0, 8);
                }
                data.kill = kill;
                data.weaponId = weaponId;
                // Rankings are numbered from the request's offset: with offset 20 the first row is
                // rank 21.
                data.ranking = int.Parse(parameters["offset"]) + i + 1;
                m_currentLeaderboardData.Add(data);
            }

            m_selfRanking = (int)jsonData["ranking"];

            m_leaderboardPageItemOffset = int.Parse(jsonData["offset"].ToString());
            m_leaderboardPageItemEnd = (bool)jsonData["end"];

            MykillNum = int.Parse(jsonData["kill"].ToString());

            // Any URL other than the all-time one counts as "week".
            m_currentLeaderboardMode = parameters["url"].Equals(NetworkRequestUtils.Url_GetLeaderboardAll) ? "all" : "week";
            LeaderboardTitleAll.transform.FindChild("Frame").gameObject.SetActive(false);
            LeaderboardTitleWeek.transform.FindChild("Frame").gameObject.SetActive(false);
            if (m_currentLeaderboardMode.Equals("all"))
            {
                LeaderboardTitleAll.transform.FindChild("Frame").gameObject.SetActive(true);
            }
            else if (m_currentLeaderboardMode.Equals("week"))
            {
                LeaderboardTitleWeek.transform.FindChild("Frame").gameObject.SetActive(true);
            }

            // When the menu is already open, as with page arrows or tab switches, only its
            // contents are refreshed; otherwise it is opened.
            if (m_leaderboardSubmenu.activeSelf)
            {
                RefreshLeaderboardMenu();
            }
            else
            {
                ShowLeaderboard();
            }
        }
    }

    /// <summary>
    /// Opens the leaderboard full screen: the title and main UI are hidden and character taps
    /// blocked, the bottom group stays visible over it, and the list is built from the loaded data.
    /// </summary>
    public void ShowLeaderboard()
    {
        ShowBackButton();
        TitleText.SetActive(false);
        m_CanSelectCharacter = false;
        HideGameUI();
        HideAllCharacter();
        HideBgOther(DataTables.GetTextDataByID(433, Global.LanguageType));
        m_BottonGroup.SetActive(true);
        m_leaderboardSubmenu.SetActive(true);

        RefreshLeaderboardMenu();

        m_subMenuStatus = SubMenuStatus.LEADERBOARD;
    }

    /// <summary>
    /// Rebuilds the leaderboard view from the loaded data: the player's own row is created once and
    /// pinned near the top, the scroll list is cleared and refilled with one item per entry, and
    /// the page arrows and reward button are shown or hidden for the current page and mode.
    /// </summary>
    void RefreshLeaderboardMenu()
    {
        // One item prefab serves both the player's own row and every list row.
        GameObject resObj = Resources.Load("UI/Global/Item_Leaderboard") as GameObject;

        if (LeaderboardSelfInfo == null)
        {
            LeaderboardSelfInfo = (GameObject)Instantiate(resObj);
            LeaderboardSelfInfo.transform.parent = m_leaderboardSubmenu.transform;
            EZScreenPlacement selfInfoPlacement = LeaderboardSelfInfo.GetComponent<EZScreenPlacement>();
            selfInfoPlacement.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_CENTER;
            selfInfoPlacement.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_TOP;
            selfInfoPlacement.PositionOnScreen(new Vector3(selfInfoPlacement.screenPos.x, -130, 20));
        }

        // The player's own row always shows the local user name and last weapon, with the kill
        // count and ranking from the latest reply.
        RefershRankingInfo(LeaderboardSelfInfo, true, Global.GetUserName(), MykillNum, m_selfRanking, DataCache.CurrentPlayerInfo.m_lastWeaponId);

        UIScrollList leaderboardScrollList = m_leaderboardSubmenu.GetComponentInChildren<UIScrollList>();
        if (leaderboardScrollList)
        {
            leaderboardScrollList.ClearList(true);

            // set list position
            EZScreenPlacement scrollListPlacement = leaderboardScrollList.GetComponent<EZScreenPlacement>();
            scrollListPlacement.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.OBJECT;
            scrollListPlacement.relativeObject = LeaderboardSelfInfo.transform;
            // The list sits 200 × height / 480 below the own row, which is 200 pixels on a
            // 480-pixel screen.
            scrollListPlacement.PositionOnScreen(0, -200 * Screen.height / 480, 0);

            // Integer division: a 480-pixel screen gives 66 units of extra end spacing, a
            // 1080-pixel screen gives 29.
            leaderboardScrollList.extraEndSpacing = 32000 / Screen.height;

            for (int i = 0; i < m_currentLeaderboardData.Count; i++)
            {
                GameObject listItem = null;
                CreateLeaderboardItemObject(ref listItem, resObj, m_currentLeaderboardData[i]);
                leaderboardScrollList.AddItem(listItem);
            }

            leaderboardScrollList.ScrollToItem(0);
        }

        // show or hide left arrow button
        EZScreenPlacement leftArrow = m_leaderboardSubmenu.transform.FindChild("Arrow_L").GetComponent<EZScreenPlacement>();
        // The left arrow appears only when there is an earlier page, meaning offset above 0.
        leftArrow.gameObject.SetActive(m_leaderboardPageItemOffset > 0);
        leftArrow.relativeObject = LeaderboardSelfInfo.transform;
        leftArrow.PositionOnScreen(80 * Screen.width / 1280, -200 * Screen.height / 480, leftArrow.screenPos.z);

        // show or hide right arrow button
        EZScreenPlacement rightArrow = m_leaderboardSubmenu.transform.FindChild("Arrow_R").GetComponent<EZScreenPlacement>();
        // The right arrow needs a full page of 10 rows, no end flag from the server, and the next
        // page starting below 1000; at offset 990 the sum is 1000, so it stays hidden.
        rightArrow.gameObject.SetActive(!m_leaderboardPageItemEnd && m_currentLeaderboardData.Count == m_leaderboardPageItemNum
                                        && m_leaderboardPageItemOffset + m_leaderboardPageItemNum < 1000);
        rightArrow.relativeObject = LeaderboardSelfInfo.transform;
        rightArrow.PositionOnScreen(-80 * Screen.width / 1280, -200 * Screen.height / 480, rightArrow.screenPos.z);

        // show or hide reward button
        EZScreenPlacement rewardBtn = m_leaderboardSubmenu.transform.FindChild("RewardViewButton").GetComponent<EZScreenPlacement>();
        // The reward view button exists only for the weekly board and is moved 80 units lower on
        // screens narrower than 1000 pixels.
        rewardBtn.gameObject.SetActive(m_currentLeaderboardMode.Equals("week"));
        if (Screen.width < 1000)
        {
            rewardBtn.PositionOnScreen(new Vector3(0, -80, 5));
        }
        else
        {
            rewardBtn.PositionOnScreen(new Vector3(0, 0, 5));
        }
    }

    /// <summary>
    /// Wraps one leaderboard entry in a new container the scroll list can hold: the container gets
    /// a screen placement and a list item with edge control at ±65, and the item prefab is filled
    /// and parented under it. A missing prefab logs an error and leaves the container null.
    /// </summary>
    void CreateLeaderboardItemObject(ref GameObject ItemContainer, GameObject resObj, LeaderboardData data)
    {
        if (resObj == null)
        {
            Debug.LogError("CreateLeaderboardItemObject: resObj == null");
            return;
        }

        ItemContainer = new GameObject("ItemContainer");

        EZScreenPlacement selfPlacement = ItemContainer.AddComponent<EZScreenPlacement>();
        selfPlacement.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.NONE;
        selfPlacement.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.NONE;

        UIListItemContainer listItemContainer = ItemContainer.AddComponent<UIListItemContainer>();
        listItemContainer.IsNeedControlEdge = true;
        listItemContainer.ControlEdgeTopY = 65;
        listItemContainer.ControlEdgeBottomY = -65;

        GameObject newObj = (GameObject)GameObject.Instantiate(resObj);
        if (newObj)
        {
            string username = data.username;
            // A name equal to the uuid is replaced by a fixed placeholder text.
            if (username.Equals(data.uuid))
            {
                username = DataTables.GetTextDataByID(1026, TextDataEnum.INVALID);
            }

            RefershRankingInfo(newObj, false, username, data.kill, data.ranking, data.weaponId);

            EZScreenPlacement placement = newObj.GetComponent<EZScreenPlacement>();
            if (placement)
            {
                newObj.transform.parent = ItemContainer.transform;
                placement.relativeObject = ItemContainer.transform;
                placement.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.OBJECT;
                placement.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.OBJECT;
                placement.PositionOnScreen(new Vector3(0, 0, 30));
            }
        }
    }

    /// <summary>
    /// Fills one ranking row: the self flag picks the highlighted background, the rank is formatted
    /// into a localised pattern, the name is upper-cased, and weapon level, attack and rank stars
    /// come from the weapon table. Each call adds a new weapon icon object under the row.
    /// </summary>
    void RefershRankingInfo(GameObject go, bool self, string username, int kill, int ranking, int weaponId)
    {
        go.SetActive(true);

        go.transform.FindChild("Bg").gameObject.SetActive(!self);
        go.transform.FindChild("BgSelf").gameObject.SetActive(self);

        go.transform.FindChild("RankingText").GetComponent<SpriteText>().Text = string.Format(DataTables.GetTextDataByID(861, TextDataEnum.INVALID), ranking);
        go.transform.FindChild("NameText").GetComponent<SpriteText>().Text = username.ToUpper();
        go.transform.FindChild("KillNumberText").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(296) + ":" + kill.ToString();

        UpgradableWeaponData wdata = DataTables.GetUpgradableWeaponData(weaponId);
        // Unknown weapon ids fall back to weapon 1 so the row still shows weapon details.
        if (wdata == null)
        {
            wdata = DataTables.GetUpgradableWeaponData(1);
        }
        if (wdata != null)
        {
            go.transform.FindChild("WeaponLevelText").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(93) + wdata.m_level;
            go.transform.FindChild("WeaponAttackText").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(339) + " " + wdata.m_attackPower.ToString("0.0");

            Transform stars = go.transform.FindChild("WeaponStars");
            for (int i = 0; i < stars.childCount; i++)
            {
                Transform star = stars.GetChild(i);
                if (i < wdata.m_rank)
                {
                    star.gameObject.SetActive(true);
                    // Stars are centred around 0: rank 3 gives x = −30, 0 and 30, and rank 2 gives
                    // −15 and 15 with integer maths.
                    star.GetComponent<EZScreenPlacement>().PositionOnScreen(i * 30 - 30 * (wdata.m_rank - 1) / 2, 0, 0);
                }
                else
                {
                    star.gameObject.SetActive(false);
                }
            }

            GameObject weaponIcon = (GameObject)Instantiate(LeaderboardWeaponIconPrefab);
            EZScreenPlacement weaponPlacement = weaponIcon.GetComponent<EZScreenPlacement>();
            weaponPlacement.relativeObject = go.transform;
            weaponIcon.transform.parent = weaponPlacement.relativeObject;

            // Both icon atlases are loaded once, kept hidden and reused for every row; only their
            // UV data is copied onto the icons.
            if (GirlWeaponIconCollect == null)
            {
                GirlWeaponIconCollect = (GameObject)GameObject.Instantiate(Resources.Load("UI/SHOP/Icon_GunerWeapon"));
                GirlWeaponIconCollect.SetActive(false);
            }
            if (ExplodeWeaponIconCollect == null)
            {
                ExplodeWeaponIconCollect = (GameObject)GameObject.Instantiate(Resources.Load("UI/SHOP/Icon_ExploderWeapon"));
                ExplodeWeaponIconCollect.SetActive(false);
            }

            // The icon's material and atlas are chosen by whether the weapon's prefab string
            // contains the gunner's or the second character's name string; a weapon matching
            // neither keeps the prefab's default look.
            if (DataCache.GetPrefabStrFromIndex(wdata.m_equipIndex).Contains(Global.CharString[(int)Global.CharIndex.Gunner]))
            {
                weaponIcon.GetComponent<MeshRenderer>().material = GirlWeaponMaterial;
                PackedSprite iconSprite = GirlWeaponIconCollect.transform.FindChild(wdata.m_icon).GetComponent<PackedSprite>();
                weaponIcon.GetComponent<PackedSprite>().SetUVs(iconSprite.GetUVs());
            }
            else if (DataCache.GetPrefabStrFromIndex(wdata.m_equipIndex).Contains(Global.CharString[(int)Global.CharIndex.Explode]))
            {
                weaponIcon.GetComponent<MeshRenderer>().material = ExplodeWeaponMaterial;
                PackedSprite iconSprite = ExplodeWeaponIconCollect.transform.FindChild(wdata.m_icon).GetComponent<PackedSprite>();
                weaponIcon.GetComponent<PackedSprite>().SetUVs(iconSprite.GetUVs());
            }
        }
    }

    /// <summary>
    /// Advances one page of 10 and requests it in the current mode; the reply's offset then
    /// overwrites the local value.
    /// </summary>
    void LeaderboardPageAdd()
    {
        m_leaderboardPageItemOffset += m_leaderboardPageItemNum;
        if (m_currentLeaderboardMode.Equals("week"))
        {
            NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_GetLeaderboardWeek, GetLeaderboardDone, DataCache.CurrentUuid, m_leaderboardPageItemOffset.ToString(), m_leaderboardPageItemNum.ToString());
        }
        else if (m_currentLeaderboardMode.Equals("all"))
        {
            NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_GetLeaderboardAll, GetLeaderboardDone, DataCache.CurrentUuid, m_leaderboardPageItemOffset.ToString(), m_leaderboardPageItemNum.ToString());
        }
    }

    void LeaderboardPageSub()
    {
        m_leaderboardPageItemOffset -= m_leaderboardPageItemNum;
        // Going back from the first page clamps the offset at 0, so offset 0 asks for page 0
        // again.
        m_leaderboardPageItemOffset = m_leaderboardPageItemOffset < 0 ? 0 : m_leaderboardPageItemOffset;
        if (m_currentLeaderboardMode.Equals("week"))
        {
            NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_GetLeaderboardWeek, GetLeaderboardDone, DataCache.CurrentUuid, m_leaderboardPageItemOffset.ToString(), m_leaderboardPageItemNum.ToString());
        }
        else if (m_currentLeaderboardMode.Equals("all"))
        {
            NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_GetLeaderboardAll, GetLeaderboardDone, DataCache.CurrentUuid, m_leaderboardPageItemOffset.ToString(), m_leaderboardPageItemNum.ToString());
        }
    }

    /// <summary>
    /// Closes the leaderboard and restores the title, main view, characters and tap selection.
    /// </summary>
    void HideLeaderboard()
    {
        TitleText.SetActive(true);
        m_leaderboardSubmenu.SetActive(false);
        ShowGameUI();
        ShowAllCharacter();
        m_CanSelectCharacter = true;
    }

    /// <summary>
    /// Shows the weekly reward tiers. The first call fetches them from the server and the callback
    /// calls this again; later calls reuse the cached list. At most eight tiers are shown, filling
    /// rows Info1 to Info8, and unused rows are hidden.
    /// </summary>
    void ShowLeaderboardRewardView()
    {
        if(m_leaderboardBonusInfos.Count == 0)
        {
            NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_GetLeaderboardBonusInfo, GetLeaderboardBonusInfoDone, DataCache.CurrentUuid, "0");
        }
        else
        {
            PlayShowSubMenuAnimation(m_leaderboardBonusInfoSubmenu);
            for (int i = 0; i < 8; i++ )
            {
                Transform item = m_leaderboardBonusInfoSubmenu.transform.FindChild("Info" + (i+1));
                // Entries past the eighth are never shown because only eight rows exist.
                if( i < m_leaderboardBonusInfos.Count )
                {
                    item.gameObject.SetActive(true);
                    // A tier with end −1 is open-ended and shows its start rank plus a suffix
                    // text; equal start and end show a single rank; otherwise the range is shown,
                    // such as 4-10.
                    if(m_leaderboardBonusInfos[i].rankingEnd == -1)
                    {
                        item.FindChild("RankingText").GetComponent<SpriteText>().Text = string.Format(DataTables.GetTextDataByID(861, TextDataEnum.INVALID), m_leaderboardBonusInfos[i].rankingStart) + DataTables.GetTextDataByID(958, TextDataEnum.INVALID);
                    }
                    else if(m_leaderboardBonusInfos[i].rankingStart == m_leaderboardBonusInfos[i].rankingEnd)
                    {
                        item.FindChild("RankingText").GetComponent<SpriteText>().Text = string.Format(DataTables.GetTextDataByID(861, TextDataEnum.INVALID), m_leaderboardBonusInfos[i].rankingStart);
                    }
                    else
                    {
                        item.FindChild("RankingText").GetComponent<SpriteText>().Text = string.Format(DataTables.GetTextDataByID(861, TextDataEnum.INVALID), m_leaderboardBonusInfos[i].rankingStart + "-" + m_leaderboardBonusInfos[i].rankingEnd);
                    }

                    item.FindChild("GemNum").GetComponent<SpriteText>().Text = m_leaderboardBonusInfos[i].gemNumber.ToString();
                    item.FindChild("GoldNum").GetComponent<SpriteText>().Text = m_leaderboardBonusInfos[i].goldNumber.ToString();
                }
                else
                {
                    item.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Reward-tier callback. It replaces the cache with the reply and shows the view only when at
    /// least one tier arrived, so an empty reply does not loop back into another request.
    /// </summary>
    void GetLeaderboardBonusInfoDone(bool done, string param, Dictionary<string, string> parameters)
    {
        if (done && !string.IsNullOrEmpty(param))
        {
            LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(param);

            m_leaderboardBonusInfos.Clear();
            for (int i = 0; i < jsonData["data"].Count; i++)
            {
                LeaderboardBonusInfo data = new LeaderboardBonusInfo();
                
                data.rankingStart = (int)jsonData["data"][i]["rankingStart"];
                data.rankingEnd = (int)jsonData["data"][i]["rankingEnd"];
                data.gemNumber = (int)jsonData["data"][i]["gemNumber"];
                data.goldNumber = (int)jsonData["data"][i]["goldNumber"];
                m_leaderboardBonusInfos.Add(data);
            }

            if (m_leaderboardBonusInfos.Count > 0)
                ShowLeaderboardRewardView();
        }
    }

    /// <summary>
    /// Slides the reward-tier panel out and unsets the special input layer.
    /// </summary>
    void HideLeaderboardRewardView()
    {
        PlayHideSubMenuAnimation(m_leaderboardBonusInfoSubmenu);
    }

    /// <summary>
    /// Leaderboard state filled by GetLeaderboardDone and read by RefreshLeaderboardMenu and the
    /// page methods.
    /// </summary>
    int MykillNum;
    int m_leaderboardPageItemOffset;
    int m_selfRanking;
    bool m_leaderboardPageItemEnd;
    /// <summary>
    /// Page size used for every request, for paging and for the right-arrow check.
    /// </summary>
    int m_leaderboardPageItemNum = 10;
    /// <summary>
    /// Empty until the first reply, so the first TryShowLeaderboard call with either mode always
    /// sends a request.
    /// </summary>
    string m_currentLeaderboardMode = string.Empty;
    List<LeaderboardData> m_currentLeaderboardData = new List<LeaderboardData>();

    public GameObject LeaderboardTitleAll;
    public GameObject LeaderboardTitleWeek;
    public GameObject m_leaderboardSubmenu;
    public GameObject LeaderboardScrollListPrefab;
    public GameObject LeaderboardWeaponIconPrefab;
    public Material GirlWeaponMaterial;
    public Material ExplodeWeaponMaterial;
    GameObject GirlWeaponIconCollect;
    GameObject ExplodeWeaponIconCollect;
    GameObject MaterialIconCollect;
    GameObject LeaderboardSelfInfo;

    /// <summary>
    /// One row of leaderboard data as parsed from the server reply; ranking is already absolute,
    /// including the page offset.
    /// </summary>
    public class LeaderboardData
    {
        public string uuid;
        public string username;
        public int kill;
        public int weaponId;
        public int ranking;
    }

    public GameObject m_leaderboardBonusInfoSubmenu;
    public GameObject RewardScrollListPrefab;
    List<LeaderboardBonusInfo> m_leaderboardBonusInfos = new List<LeaderboardBonusInfo>();

    #endregion

    #region UserrewardMenu

    /// <summary>
    /// Shows the achievement button's badge with the total of daily and non-daily rewards waiting
    /// to be claimed, or hides it when that total is 0.
    /// </summary>
    void ShowRewardBadge()
    {
        if (m_achievementBadge)
        {
            int num = AchievementManager.CountRewardNumber(true) + AchievementManager.CountRewardNumber(false);
            if (num > 0)
            {
                SpriteText badgeObjectText = m_achievementBadge.transform.FindChild("Text").GetComponent<SpriteText>();
                badgeObjectText.Text = num.ToString();
                m_achievementBadge.SetActive(true);
            }
            else
            {
                m_achievementBadge.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The badge is a child of the achievement button; InitRewardButton must run before the first
    /// ShowRewardBadge, which Init ensures by calling it before UpdateButtonList.
    /// </summary>
    void InitRewardButton()
    {
        m_achievementBadge = m_buttonList.transform.FindChild("Achievement/Notification").gameObject;
    }

    /// <summary>
    /// Builds the achievement scroll list from its prefab with a viewable height of 700 × height /
    /// 800, so an 800-pixel screen gets 700, and leaves the menu hidden.
    /// </summary>
    void InitRewardMenu()
    {
        if (m_achievementSubmenu)
        {
            GameObject scrollListObj = (GameObject)Instantiate(RewardScrollListPrefab);
            scrollListObj.name = "ScrollList";
            scrollListObj.transform.parent = m_achievementSubmenu.transform;
            UIScrollList ColorList = scrollListObj.GetComponent<UIScrollList>();
            if (ColorList)
            {
                ColorList.viewableArea = new Vector2(ColorList.viewableArea.x, 700 * Screen.height / 800f);
            }
        }

        m_achievementSubmenu.SetActive(false);
    }

    /// <summary>
    /// Opens the achievement menu full screen. Achievement state is checked first so the list
    /// reflects current progress, the main UI and characters are hidden, the list's collider is
    /// stretched to the screen, and the list is built in daily mode.
    /// </summary>
    void ShowRewardMenu()
    {
        ShowBackButton();

        DataCache.CurrentPlayerInfo.CheckAchievement(-1);

        m_CanSelectCharacter = false;
        HideGameUI();
        HideAllCharacter();
        HideBgOther(DataTables.GetTextDataByID(433, Global.LanguageType));
        m_BottonGroup.SetActive(true);

        if (m_achievementSubmenu)
        {
            m_achievementSubmenu.SetActive(true);
            UIScrollList awardScrollList = m_achievementSubmenu.GetComponentInChildren<UIScrollList>();
            if (awardScrollList)
            {
                BoxCollider boxCollider = awardScrollList.GetComponent<BoxCollider>();
                if (boxCollider)
                {
                    boxCollider.size = new Vector3(Screen.width , Screen.height, boxCollider.size.z);
                }
            }
            // Uses the default daily mode; if daily was already the last mode built,
            // UpdateRewardMenu returns early and the existing items stay.
            UpdateRewardMenu();
        }

        m_subMenuStatus = SubMenuStatus.ACHIEVEMENT_MENU;
    }

    /// <summary>
    /// Closes the achievement menu and restores the main view, characters and tap selection.
    /// </summary>
    void HideRewardMenu()
    {
        if (m_achievementSubmenu)
        {
            m_achievementSubmenu.SetActive(false);
        }

        ShowGameUI();
        ShowAllCharacter();
        m_CanSelectCharacter = true;
    }

    string currentAchievementMode = string.Empty;

    /// <summary>
    /// Rebuilds the achievement list for "daily" or "achievement" mode. It returns early when the
    /// mode matches the last one built. Items are grouped so claimable rewards come first, then
    /// unfinished ones, then already claimed ones, and the tab highlights and bottom summary follow
    /// the mode.
    /// </summary>
    void UpdateRewardMenu(string mode = "daily")
    {
        if (currentAchievementMode.Equals(mode))
        {
            return;
        }
        currentAchievementMode = mode;

        Transform bottomPanelBg = m_achievementSubmenu.transform.FindChild("BottonBGBoard/BottomPanelBg");
        Transform bottomPanelEdge = m_achievementSubmenu.transform.FindChild("BottonBGBoard/BottomPanelEdge");
        // The bottom panel is scaled to width / 240, so a 960-pixel screen gets a scale of 4.
        bottomPanelBg.localScale = new Vector3(Screen.width / 240f, bottomPanelBg.localScale.y, bottomPanelBg.localScale.z);
        bottomPanelEdge.localScale = new Vector3(Screen.width / 240f, bottomPanelEdge.localScale.y, bottomPanelEdge.localScale.z);

		UIScrollList awardScrollList = m_achievementSubmenu.transform.FindChild("ScrollList").GetComponent<UIScrollList>();

        // set scroll list position
        if (awardScrollList)
        {
            awardScrollList.ClearList(true);

            EZScreenPlacement scrollListPlacement = awardScrollList.GetComponent<EZScreenPlacement>();
            scrollListPlacement.PositionOnScreen(0, -30 * Screen.height / 480, 25);
        }

        List<GameObject> unAchievedObjectList = new List<GameObject>();
        List<GameObject> unEnoughObjectList = new List<GameObject>();
        List<GameObject> achievedObjectList = new List<GameObject>();
        // Only achievement ids 0 to 89 are scanned, so any achievement enumerated beyond that
        // never appears.
        int ItemPerPageNum = 90;
        int AchievedNum = 0;

		//achievements item
		GameObject resObj = Resources.Load("UI/Global/Item_AchievementRewards") as GameObject;

        List<int> objectIds = new List<int>();
        if (mode.Equals("daily"))
        {
            for (int i = 0; i < ItemPerPageNum; i++)
            {
                if (AchievementManager.IsDailyAchievement((AchievementManager.Achievement)i))
                {
                    objectIds.Add(i);
                }
            }
        }
        else if (mode.Equals("achievement"))
        {
            // In achievement mode, Grand_Adventure is put first and skipped in the scan so it does
            // not appear twice.
            objectIds.Add((int)AchievementManager.Achievement.Grand_Adventure);
            for (int i = 0; i < ItemPerPageNum; i++)
            {
                if (!AchievementManager.IsDailyAchievement((AchievementManager.Achievement)i)
                    && i != (int)AchievementManager.Achievement.Grand_Adventure)
                {
                    objectIds.Add(i);
                }
            }
        }

        for (int i = 0; i < objectIds.Count; i++)
        {
            GameObject ob = null;
            int achievementIndex = objectIds[i];
            AchievementManager.Achievement achievement = (AchievementManager.Achievement)achievementIndex;
            if (AchievementManager.IsUnusedAchievement(achievement))
            {
                continue;
            }

            // Daily achievements count as not done and not claimed unless their recorded time is
            // today; this reset is written into the player data, not only into the display.
            if (AchievementManager.IsDailyAchievement(achievement))
            {
                if (!DataCache.CurrentPlayerInfo.m_achievementAchieveTime.ContainsKey(achievementIndex)
                    || !Global.IsToday(DataCache.CurrentPlayerInfo.m_achievementAchieveTime[achievementIndex])
                )
                {
                    DataCache.CurrentPlayerInfo.m_achievementStatus[achievementIndex] = false;
                    DataCache.CurrentPlayerInfo.m_achievementRewardStatus[achievementIndex] = false;
                }
            }

            // Each item goes to one of three groups: achieved and claimed, achieved but unclaimed,
            // or not achieved.
            if (DataCache.CurrentPlayerInfo.m_achievementStatus[achievementIndex])
            {
                AchievedNum++;
                if (DataCache.CurrentPlayerInfo.m_achievementRewardStatus[achievementIndex])
                {
                    CreateAchievementItemObject(ref ob, resObj, achievementIndex, AchievementManager.AchievementStatus.HasGet);
                    if (ob)
                    {
                        achievedObjectList.Add(ob);
                    }
                }
                else
                {
                    CreateAchievementItemObject(ref ob, resObj, achievementIndex, AchievementManager.AchievementStatus.NotGet);
                    if (ob)
                    {
                        unAchievedObjectList.Add(ob);
                    }
                }
            }
            else
            {
                CreateAchievementItemObject(ref ob, resObj, achievementIndex, AchievementManager.AchievementStatus.NotOwn);
                if (ob)
                {
                    unEnoughObjectList.Add(ob);
                }
            }
        }

		// Adding the groups in this order puts claimable rewards at the top of the list.
		for (int i = 0; i < unAchievedObjectList.Count; i++)
		{
            awardScrollList.AddItem(unAchievedObjectList[i]);
		}

        for (int i = 0; i < unEnoughObjectList.Count; i++)
        {
            awardScrollList.AddItem(unEnoughObjectList[i]);
        }

        for (int i = 0; i < achievedObjectList.Count; i++)
        {
            awardScrollList.AddItem(achievedObjectList[i]);
		}

        awardScrollList.ScrollToItem(0);
        awardScrollList.PositionItems();

        Transform bottonBGBoard = m_achievementSubmenu.transform.FindChild("BottonBGBoard");
        if (mode.Equals("daily"))
        {
            m_achievementSubmenu.transform.FindChild("AchievementTitle/Frame").gameObject.SetActive(false);
            m_achievementSubmenu.transform.FindChild("AchievementTitleDaily/Frame").gameObject.SetActive(true);
            bottonBGBoard.gameObject.SetActive(false);
        }
        else if (mode.Equals("achievement"))
        {
            m_achievementSubmenu.transform.FindChild("AchievementTitle/Frame").gameObject.SetActive(true);
            m_achievementSubmenu.transform.FindChild("AchievementTitleDaily/Frame").gameObject.SetActive(false);
            bottonBGBoard.gameObject.SetActive(true);
            SpriteText achievedNumText = m_achievementSubmenu.transform.FindChild("BottonBGBoard/Achieved").GetComponent<SpriteText>();
            achievedNumText.Text = DataTables.GetTextDataByID(433, Global.LanguageType) + " :";
            SpriteText achievedValueText = m_achievementSubmenu.transform.FindChild("BottonBGBoard/Achieved/Value").GetComponent<SpriteText>();
            // Shows achieved over listed, for example 12 / 40; the count includes ids later
            // skipped as unused.
            achievedValueText.Text = AchievedNum + " / " + objectIds.Count;

            SpriteText enemyKillNumText = m_achievementSubmenu.transform.FindChild("BottonBGBoard/EnemyKill").GetComponent<SpriteText>();
            enemyKillNumText.Text = DataTables.GetTextDataByID(296, Global.LanguageType) + " :";
            SpriteText enemyKillValueText = m_achievementSubmenu.transform.FindChild("BottonBGBoard/EnemyKill/Value").GetComponent<SpriteText>();
            enemyKillValueText.Text = DataCache.CurrentPlayerInfo.m_totalKilledNum.ToString();

            SpriteText comboNumText = m_achievementSubmenu.transform.FindChild("BottonBGBoard/Combo").GetComponent<SpriteText>();
            comboNumText.Text = DataTables.GetTextDataByID(241, Global.LanguageType) + " :";
            SpriteText comboValueText = m_achievementSubmenu.transform.FindChild("BottonBGBoard/Combo/Value").GetComponent<SpriteText>();
            comboValueText.Text = DataCache.CurrentPlayerInfo.GetCombos().ToString();

            // The summary board uses the same 0.7 × height / 500 scale as the title on short
            // screens.
            float _z = m_achievementSubmenu.transform.FindChild("BottonBGBoard").localScale.z;
            Vector3 _preLoadScale = Vector3.one * (0.7f * Screen.height / 500f);
            m_achievementSubmenu.transform.FindChild("BottonBGBoard").localScale = new Vector3(_preLoadScale.x, _preLoadScale.y, _z);

        }
        RefreshAchievementBadge();
    }

    /// <summary>
    /// Updates both tab badges: the all-time tab shows non-daily claimable rewards and the daily
    /// tab shows daily ones, each hidden when its count is 0.
    /// </summary>
    void RefreshAchievementBadge()
    {
        int dailyRewardCount = AchievementManager.CountRewardNumber(true);
        int rewardCount = AchievementManager.CountRewardNumber(false);
        if (rewardCount > 0)
        {
            m_achievementSubmenu.transform.FindChild("AchievementTitle/Notification").gameObject.SetActive(true);
            m_achievementSubmenu.transform.FindChild("AchievementTitle/Notification/Text").GetComponent<SpriteText>().Text = rewardCount.ToString();
        }
        else
        {
            m_achievementSubmenu.transform.FindChild("AchievementTitle/Notification").gameObject.SetActive(false);
        }

        if (dailyRewardCount > 0)
        {
            m_achievementSubmenu.transform.FindChild("AchievementTitleDaily/Notification").gameObject.SetActive(true);
            m_achievementSubmenu.transform.FindChild("AchievementTitleDaily/Notification/Text").GetComponent<SpriteText>().Text = dailyRewardCount.ToString();
        }
        else
        {
            m_achievementSubmenu.transform.FindChild("AchievementTitleDaily/Notification").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Claims the reward for the achievement whose id is carried in the button parameter. Values of
    /// 1000 and up are ignored, which is how claimed and unfinished items, given 2000, stay inert.
    /// Online the server grants the reward; offline the reward is granted locally if the
    /// achievement is done.
    /// </summary>
    public void TapRewardButton(int buttonParam)
    {
        if (buttonParam >= 1000)
        {
            return;
        }

        if (NetworkRequestUtils.UsingNetworkData)
        {
            NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_GetAchievementReward, GetAchievementRewardDone, DataCache.CurrentUuid, buttonParam.ToString());
        }
        else
        {
            // Offline claim: the item is marked claimed and time-stamped with server time, so the
            // daily reset in UpdateRewardMenu keeps it claimed until the day changes, and then its
            // coins, gems and energy are added.
            if (DataCache.CurrentPlayerInfo.m_achievementStatus[buttonParam])
            {
                DataCache.CurrentPlayerInfo.SetAchievementRewardStatus(buttonParam, true);
                DataCache.CurrentPlayerInfo.SetAchievementAchieveTime(buttonParam, Global.GetServerTime());
                DataCache.CurrentPlayerInfo.AddGold(AchievementManager.AchievementRewardsCoins[buttonParam]);
                DataCache.CurrentPlayerInfo.AddSilicon(AchievementManager.AchievementRewardsGems[buttonParam]);
                DataCache.CurrentPlayerInfo.AddEnergy(AchievementManager.AchievementRewardsEnergy[buttonParam], false);
                GetAchievementRewardDoneSub(buttonParam);
            }
        }
    }

    /// <summary>
    /// Server claim callback: applies the returned player data and updates the list for the
    /// achievement id sent with the request.
    /// </summary>
    void GetAchievementRewardDone(bool done, string param, Dictionary<string, string> parameters)
    {
        if (done && !string.IsNullOrEmpty(param))
        {
            LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(param);
            NetworkRequestUtils.Active.SetPlayerInfoFromJson(jsonData);

            GetAchievementRewardDoneSub(int.Parse(parameters["achievement"]));
        }
    }

    /// <summary>
    /// Updates the list after a claim: gem rewards are logged, the claimed item's reward icons and
    /// button are hidden and its tip shown, and the badges are refreshed. The item is found by
    /// matching the button parameter in every active list item.
    /// </summary>
    void GetAchievementRewardDoneSub(int achievement)
    {
        if (AchievementManager.AchievementRewardsGems[achievement] > 0)
        {
            TalkingDataManager.HardCurrencyReward(
                AchievementManager.AchievementRewardsGems[achievement], 
                "Achievement");
        }

        UIScrollList awardScrollList = m_achievementSubmenu.transform.FindChild("ScrollList").GetComponent<UIScrollList>();
        for (int i = 0; i < awardScrollList.Count; i++)
        {
            GameObject go = awardScrollList.GetItem(i).gameObject;
            if (go && go.activeInHierarchy
                && go.GetComponent<UIListItemContainer>() != null)
            {
                for (int j = 0, jMax = go.transform.childCount; j < jMax; j++)
                {
                    Transform child = go.transform.GetChild(j);
                    if (child)
                    {
                        UIButton button = child.FindChild("ItemButton").GetComponent<UIButton>();
                        // The button parameter holds the achievement id for claimable items, which
                        // is what makes this match possible.
                        if (achievement == button.ButtonParam)
                        {
                            SpriteText softNumberText 
                                = (child.FindChild("SoftIcon/NumberText")).GetComponent<SpriteText>();
                            SpriteText hardNumberText 
                                = (child.FindChild("HardIcon/NumberText")).GetComponent<SpriteText>();
                            SpriteText energyNumberText
                                = (child.FindChild("EnergyIcon/NumberText")).GetComponent<SpriteText>();
                            SpriteText materialNumberText
                                = (child.FindChild("MaterialIcon/NumberText")).GetComponent<SpriteText>();
                            PackedSprite hardIcon
                                = (child.FindChild("HardIcon")).GetComponent<PackedSprite>();
                            PackedSprite softIcon
                                = (child.FindChild("SoftIcon")).GetComponent<PackedSprite>();
                            PackedSprite energyIcon
                                = (child.FindChild("EnergyIcon")).GetComponent<PackedSprite>();
                            PackedSprite materialIcon
                                = (child.FindChild("MaterialIcon")).GetComponent<PackedSprite>();
                            SpriteText tipText
                                = (child.FindChild("TipText")).GetComponent<SpriteText>();
                            tipText.SetHideForScroll(false);
                            hardNumberText.SetHideForScroll(true);
                            hardIcon.SetHideForScroll(true);
                            softNumberText.SetHideForScroll(true);
                            softIcon.SetHideForScroll(true);
                            energyNumberText.SetHideForScroll(true);
                            energyIcon.SetHideForScroll(true);
                            materialNumberText.SetHideForScroll(true);
                            materialIcon.SetHideForScroll(true);
                            button.SetHideForScroll(true);
                        }
                    }
                }
            }
        }

        RefreshAchievementBadge();
    }

    /// <summary>
    /// Builds one achievement list item inside a new container with edge control at ±80. The status
    /// decides what is shown: claimable items show one reward and an active button, claimed items
    /// show only the tip, and unfinished items show the reward shifted up without button or tip.
    /// </summary>
    void CreateAchievementItemObject(ref GameObject ItemContainer, GameObject resObj, int achievementIndex, AchievementManager.AchievementStatus status)
    {
        if (resObj == null)
        {
            Debug.LogError("GetItemObject:resObj == null");
            return;
        }

        ItemContainer = new GameObject("ItemContainer");
        ItemContainer.AddComponent("UIListItemContainer");
        ItemContainer.AddComponent("EZScreenPlacement");
        ItemContainer.GetComponent<EZScreenPlacement>().relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.NONE;
        ItemContainer.GetComponent<EZScreenPlacement>().relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.NONE;

        UIListItemContainer listItemContainer = ItemContainer.GetComponent<UIListItemContainer>();
        listItemContainer.IsNeedControlEdge = true;
        listItemContainer.ControlEdgeTopY = 80;
        listItemContainer.ControlEdgeBottomY = -80;

        GameObject newObj = (GameObject)GameObject.Instantiate(resObj);
        if (newObj)
        {
            AchievementManager.Achievement achievement = (AchievementManager.Achievement)achievementIndex;
            string nameStr = AchievementManager.GetAchievementIdString(achievement);
            string descStr = AchievementManager.GetAchievementDescription(achievement);
            int achievedCoins = AchievementManager.AchievementRewardsCoins[achievementIndex];
            int achievedGems = AchievementManager.AchievementRewardsGems[achievementIndex];
            int achievedEnergy = AchievementManager.AchievementRewardsEnergy[achievementIndex];
            int achievedMaterialNum = AchievementManager.AchievementRewardsMaterialCount[achievementIndex];
            int achievedMaterialId = AchievementManager.AchievementRewardsMaterialId[achievementIndex];

            SpriteText name = (newObj.transform.FindChild("NameText")).GetComponent<SpriteText>();
            name.Text = nameStr;
            SpriteText desc = (newObj.transform.FindChild("DescText")).GetComponent<SpriteText>();
            desc.Text = descStr;
            SpriteText tip = (newObj.transform.FindChild("TipText")).GetComponent<SpriteText>();
            tip.Text = DataTables.GetTextDataByID(517);

            SpriteText softNumberText = (newObj.transform.FindChild("SoftIcon/NumberText")).GetComponent<SpriteText>();
            SpriteText hardNumberText = (newObj.transform.FindChild("HardIcon/NumberText")).GetComponent<SpriteText>();
            SpriteText energyNumberText = (newObj.transform.FindChild("EnergyIcon/NumberText")).GetComponent<SpriteText>();
            SpriteText materialNumberText = (newObj.transform.FindChild("MaterialIcon/NumberText")).GetComponent<SpriteText>();
            PackedSprite hardIcon = (newObj.transform.FindChild("HardIcon")).GetComponent<PackedSprite>();
            PackedSprite softIcon = (newObj.transform.FindChild("SoftIcon")).GetComponent<PackedSprite>();
            PackedSprite energyIcon 
                = (newObj.transform.FindChild("EnergyIcon")).GetComponent<PackedSprite>();
            PackedSprite materialIcon
                = (newObj.transform.FindChild("MaterialIcon")).GetComponent<PackedSprite>();
            UIButton button = (newObj.transform.FindChild("ItemButton")).GetComponent<UIButton>();
            // Only one reward kind is shown per item, chosen in the order coins, gems, energy,
            // material; an achievement with both coins and gems shows only the coins.
            switch (status)
            {
                case AchievementManager.AchievementStatus.NotGet:
                    tip.SetHideForScroll(true);
                    if (achievedCoins > 0)
                    {
                        softNumberText.Text = achievedCoins.ToString();
                        hardNumberText.SetHideForScroll(true);
                        hardIcon.SetHideForScroll(true);
                        energyNumberText.SetHideForScroll(true);
                        energyIcon.SetHideForScroll(true);
                        materialNumberText.SetHideForScroll(true);
                        materialIcon.SetHideForScroll(true);
                    }
                    else if (achievedGems > 0)
                    {
                        hardNumberText.Text = achievedGems.ToString();
                        softNumberText.SetHideForScroll(true);
                        softIcon.SetHideForScroll(true);
                        energyNumberText.SetHideForScroll(true);
                        energyIcon.SetHideForScroll(true);
                        materialNumberText.SetHideForScroll(true);
                        materialIcon.SetHideForScroll(true);
                    }
                    else if (achievedEnergy > 0)
                    {
                        energyNumberText.Text = achievedEnergy.ToString();
                        hardNumberText.SetHideForScroll(true);
                        hardIcon.SetHideForScroll(true);
                        softNumberText.SetHideForScroll(true);
                        softIcon.SetHideForScroll(true);
                        materialNumberText.SetHideForScroll(true);
                        materialIcon.SetHideForScroll(true);
                    }
                    else if(achievedMaterialNum > 0)
                    {
                        materialNumberText.Text = achievedMaterialNum.ToString();
                        if(MaterialIconCollect == null)
                        {
                            MaterialIconCollect = (GameObject)GameObject.Instantiate(Resources.Load("UI/SHOP/Icon_Material"));
                            MaterialIconCollect.SetActive(false);
                        }
                        materialIcon.SetUVs(MaterialIconCollect.transform.FindChild(DataTables.GetUpgradableMaterialIcon(achievedMaterialId)).GetComponent<PackedSprite>().GetUVs());
                        hardNumberText.SetHideForScroll(true);
                        hardIcon.SetHideForScroll(true);
		                softNumberText.SetHideForScroll(true);
		                softIcon.SetHideForScroll(true);
                        energyNumberText.SetHideForScroll(true);
                        energyIcon.SetHideForScroll(true);
                    }
                    // Carrying the real id lets TapRewardButton claim this item.
                    button.ButtonParam = achievementIndex;
                    break;
                // Claimed items hide all reward icons and the button and keep the tip visible.
                case AchievementManager.AchievementStatus.HasGet:
                    hardNumberText.SetHideForScroll(true);
                    hardIcon.SetHideForScroll(true);
                    softNumberText.SetHideForScroll(true);
                    softIcon.SetHideForScroll(true);
                    energyNumberText.SetHideForScroll(true);
                    energyIcon.SetHideForScroll(true);
                    materialNumberText.SetHideForScroll(true);
                    materialIcon.SetHideForScroll(true);
                    button.SetHideForScroll(true);
                    // Any value of 1000 or more makes TapRewardButton ignore a tap.
                    button.ButtonParam = 2000;
                    break;
                case AchievementManager.AchievementStatus.NotOwn:
                    button.SetHideForScroll(true);
                    tip.SetHideForScroll(true);
                    EZScreenPlacement hardEZ = (newObj.transform.FindChild("HardIcon")).GetComponent<EZScreenPlacement>();
                    EZScreenPlacement softEZ = (newObj.transform.FindChild("SoftIcon")).GetComponent<EZScreenPlacement>();
                    EZScreenPlacement energyEZ
                = (newObj.transform.FindChild("EnergyIcon")).GetComponent<EZScreenPlacement>();
                    // Unfinished items have no tip line, so the reward icons move up 12 units.
                    hardEZ.screenPos += new Vector3(0, 12, 0);
                    softEZ.screenPos += new Vector3(0, 12, 0);
                    energyEZ.screenPos += new Vector3(0, 12, 0);
                    if (achievedCoins > 0)
                    {
                        softNumberText.Text = achievedCoins.ToString();
                        hardNumberText.SetHideForScroll(true);
                        hardIcon.SetHideForScroll(true);
                        energyNumberText.SetHideForScroll(true);
                        energyIcon.SetHideForScroll(true);
                        materialNumberText.SetHideForScroll(true);
                        materialIcon.SetHideForScroll(true);
                    }
                    else if (achievedGems > 0)
                    {
                        hardNumberText.Text = achievedGems.ToString();
                        softNumberText.SetHideForScroll(true);
                        softIcon.SetHideForScroll(true);
                        energyNumberText.SetHideForScroll(true);
                        energyIcon.SetHideForScroll(true);
                        materialNumberText.SetHideForScroll(true);
                        materialIcon.SetHideForScroll(true);
                    }
                    else if (achievedEnergy > 0)
                    {
                        energyNumberText.Text = achievedEnergy.ToString();
                        hardNumberText.SetHideForScroll(true);
                        hardIcon.SetHideForScroll(true);
                        softNumberText.SetHideForScroll(true);
                        softIcon.SetHideForScroll(true);
                        materialNumberText.SetHideForScroll(true);
                        materialIcon.SetHideForScroll(true);
                    }
                    else if (achievedMaterialNum > 0)
                    {
                        materialNumberText.Text = achievedMaterialNum.ToString();
                        if (MaterialIconCollect == null)
                        {
                            MaterialIconCollect = (GameObject)GameObject.Instantiate(Resources.Load("UI/SHOP/Icon_Material"));
                            MaterialIconCollect.SetActive(false);
                        }
                        materialIcon.SetUVs(MaterialIconCollect.transform.FindChild(DataTables.GetUpgradableMaterialIcon(achievedMaterialId)).GetComponent<PackedSprite>().GetUVs());
                        hardNumberText.SetHideForScroll(true);
                        hardIcon.SetHideForScroll(true);
                        softNumberText.SetHideForScroll(true);
                        softIcon.SetHideForScroll(true);
                        energyNumberText.SetHideForScroll(true);
                        energyIcon.SetHideForScroll(true);
                    }
                    button.ButtonParam = 2000;
                    break;
                default:
                    break;
            }
            
            EZScreenPlacement placement = newObj.GetComponent<EZScreenPlacement>();
            if (placement)
            {
                newObj.transform.parent = ItemContainer.transform;
                placement.relativeObject = ItemContainer.transform;
                placement.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.OBJECT;
                placement.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.OBJECT;
            }
        }
    }
    #endregion

    #region UserInfoInput

    public void ShowUserInfoInputMenu()
    {
    }

    /// <summary>
    /// Hides the input field's error label when the field gains focus.
    /// </summary>
    void InputGetFouces(UITextField field)
    {
        SpriteText error
            = m_userInfoInputSubmenu.transform.FindChild("NameBar/Text_Incorrect").GetComponent("SpriteText")
                as SpriteText;
        error.Hide(true);
    }

    /// <summary>
    /// Sends the cheat request for the current uuid and closes the input menu without waiting for
    /// the reply.
    /// </summary>
    void ConfirmUserInfo()
    {
        NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_Cheat, CheatDone, DataCache.CurrentUuid);

        HideUserInfoInputMenu();
    }

    /// <summary>
    /// Applies the player data returned by the cheat request; failed or empty replies change
    /// nothing.
    /// </summary>
    void CheatDone(bool done, string param, Dictionary<string, string> parameters)
    {
        if (done && !string.IsNullOrEmpty(param))
        {
            LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(param);
            NetworkRequestUtils.Active.SetPlayerInfoFromJson(jsonData);
        }
    }

    /// <summary>
    /// Re-enables taps, slides the input menu out and restores the main view.
    /// </summary>
    void HideUserInfoInputMenu()
    {
        m_CanSelectCharacter = true;
        PlayHideSubMenuAnimation(m_userInfoInputSubmenu);
        ShowGameUI();
    }
    #endregion

    /// <summary>
    /// Pairs a panel's slide-in with setting the special input layer; PlayHideSubMenuAnimation
    /// undoes both, so the two should be used together.
    /// </summary>
    void PlayShowSubMenuAnimation(GameObject subMenu)
    {
        if (subMenu)
        {
            UIPanel panel = subMenu.GetComponent<UIPanel>();

            if (panel)
            {
                panel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
                UIManager.instance.SetSpecialCheckLayer(Global.UIFG_Layer);
            }
        }
    }

    void PlayHideSubMenuAnimation(GameObject subMenu)
    {
        if (subMenu)
        {
            UIPanel panel = subMenu.GetComponent<UIPanel>();

            if (panel)
            {
                panel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
                UIManager.instance.UnSetSpecialCheckLayer();
            }
        }
    }

    #region Escape Handling

    /// <summary>
    /// Maps Escape to the action that closes the current overlay, or to the quit request when none
    /// is open. The parameter is not read. Statuses without a case here, such as LEADERBOARD, fall
    /// to default and leave the screen as it is.
    /// </summary>
    public void HandleEscapeButton (bool isKeyB)
    {
        switch (m_subMenuStatus)
        {
            case SubMenuStatus.NONE:
                ShowQuitGameSubmenu();
                break;
            case SubMenuStatus.OPTION_MENU:
                HideOperation();
                break;
            case SubMenuStatus.ABOUT_MENU:
                // About and achievement menus close through HideSubmenu, so after an InitAction
                // Escape also leads to the shop.
                HideSubmenu();
                break;
            case SubMenuStatus.ACHIEVEMENT_MENU:
                HideSubmenu();
                break;
            case SubMenuStatus.EXPLODER_UNLOCK:
                HideExploaderPurchaseConfirm();
                break;
            case SubMenuStatus.NOT_ENOUGH:
                HideNotEnough();
                break;
            case SubMenuStatus.EXIT_MENU:
                QuitGameCancel();
                break;
            default:
                break;
        }
    }
    #endregion
}
