/*
 * Drives the shop scene's panel transitions, mission info panel, map description marquee,
 * character preview and per-frame timers, all on one shared UIShop state. Child panels are found
 * by fixed child paths and animated with StartTransition, so renaming a child in the scene breaks
 * the lookup at runtime. Per-frame methods such as UpdateCharacter, UpdatePanelGroup,
 * UpdatePanelAniamtion, UpdateCoolDown and UpdateNetworkSearch advance small state machines kept
 * in fields, for example m_panelGroupState, m_IsNeedPlayPanelAnim and the timers. Mission text
 * comes from Global.MissionData rows whose columns hold text IDs, blueprint indices or -1 for an
 * unused slot.
 */
using UnityEngine;

public partial class UIShop : MonoBehaviour {
    #region Function

    // Single
    void PlaySingleMapDiffSelectAnimDismiss() {
        // The Unity object test skips the transition when the difficulty object is missing or
        // destroyed; both child panels are dismissed together.
        if (m_SinglePlayer_Difficulty) {
            UIPanel panelButtons = m_SinglePlayer_Difficulty.transform.FindChild("Buttons").gameObject.GetComponent<UIPanel>();
            UIPanel panelHighScore = m_SinglePlayer_Difficulty.transform.FindChild("HighScore").gameObject.GetComponent<UIPanel>();
            panelButtons.StartTransition(UIPanelManager.SHOW_MODE.DismissForward); 
            panelHighScore.StartTransition(UIPanelManager.SHOW_MODE.DismissForward); 
        }
    }
    
    /// <summary>
    /// Brings in both halves of the mission map together; PlayMissionSelectAnimDismiss is the
    /// matching exit and uses the same two children.
    /// </summary>
    void PlayMissionSelectAnimBringIn() {
        if (m_MissionSelectMap) {
            UIPanel panelDown = m_MissionSelectMap.transform.FindChild("Down").gameObject.GetComponent<UIPanel>();
            UIPanel panelUp = m_MissionSelectMap.transform.FindChild("Up").gameObject.GetComponent<UIPanel>();
            panelDown.StartTransition(UIPanelManager.SHOW_MODE.BringInForward); 
            panelUp.StartTransition(UIPanelManager.SHOW_MODE.BringInForward); 
        }
    }

    void PlayMissionSelectAnimDismiss() {
        if (m_MissionSelectMap) {
            UIPanel panelDown = m_MissionSelectMap.transform.FindChild("Down").gameObject.GetComponent<UIPanel>();
            UIPanel panelUp = m_MissionSelectMap.transform.FindChild("Up").gameObject.GetComponent<UIPanel>();
            panelDown.StartTransition(UIPanelManager.SHOW_MODE.DismissForward); 
            panelUp.StartTransition(UIPanelManager.SHOW_MODE.DismissForward); 
        }
    }
    
    /// <summary>
    /// Resets the mission info panel before it is refilled: both check marks are hidden and all six
    /// text fields are blanked, so a slot whose data is -1 stays empty. Unlike the animation
    /// helpers, it has no null test on m_MissionSelectMap, so that field must be set before it is
    /// called.
    /// </summary>
    void ClearMissionDownPanle() {
        GameObject panelDown = m_MissionSelectMap.transform.FindChild("Down").gameObject;
        PackedSprite packMark1 = panelDown.transform.FindChild("CheckMark1").GetComponent<PackedSprite>();
        PackedSprite packMark2 = panelDown.transform.FindChild("CheckMark2").GetComponent<PackedSprite>();
        
        SpriteText textAllClear = panelDown.transform.FindChild("Text_AllClear").GetComponent<SpriteText>();
        SpriteText textDescription = panelDown.transform.FindChild("Text_Description").GetComponent<SpriteText>();
        SpriteText textDescription2 = panelDown.transform.FindChild("Text_Description2").GetComponent<SpriteText>();
        SpriteText textMission1 = panelDown.transform.FindChild("Text_Mission1").GetComponent<SpriteText>();
        SpriteText textMission2 = panelDown.transform.FindChild("Text_Mission2").GetComponent<SpriteText>();
        SpriteText textTitle = panelDown.transform.FindChild("Text_Title").GetComponent<SpriteText>();
        
        packMark1.SetHideForScroll(true);
        packMark2.SetHideForScroll(true);
        
        textAllClear.Text = string.Empty;
        textDescription.Text = string.Empty;
        textDescription2.Text = string.Empty;
        textMission1.Text = string.Empty;
        textMission2.Text = string.Empty;
        textTitle.Text = string.Empty;
    }
    
    public void UpdateMissionDownPanelLocked(int index, UIButton button) {
        // Rejects an index outside the rows of Global.MissionData or a missing button, leaving the
        // panel and the selection untouched.
        if (index >= 0 && index < Global.MissionData.GetLength(0) && button) {
            SELECT_MISSION_INDEX = index;
            // Re-enables the previously pressed mission button and stops its animation, so only
            // the current choice looks active.
            if (m_lastPressButton) {
                m_lastPressButton.controlIsEnabled = true;
                m_lastPressButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                m_lastPressButton.animation.Stop();
            }
            UIPanel panelDown = m_MissionSelectMap.transform.FindChild("Down").gameObject.GetComponent<UIPanel>();
            SpriteText textDescription2 = panelDown.transform.FindChild("Text_Description2").GetComponent<SpriteText>();
            // Locked missions read their description from column 8 rather than the columns 6 and 7
            // used by UpdateMissionDownPanle. Unlike that method, this one leaves
            // m_lastPressButton unchanged and plays no button animation.
            int descriptionTextId = Global.MissionData[index, 8];
            ClearMissionDownPanle();
		string descriptionString = DataTables.GetTextDataByID(descriptionTextId);
		// Only the first '#' is replaced, with the number in column 0; for example "Reach #
		// points" with column 0 equal to 20 becomes "Reach 20 points". Text without '#' is shown
		// as it is.
		int wave = descriptionString.IndexOf("#");
		if( wave > -1 ) {
			descriptionString = descriptionString.Substring( 0, wave ) + Global.MissionData[index, 0] + descriptionString.Substring( wave+1 );
		}
            textDescription2.Text = descriptionString;
            panelDown.StartTransition(UIPanelManager.SHOW_MODE.BringInForward); 
        }
    }
    
    /// <summary>
    /// Fills the info panel for an unlocked mission: columns 2 and 4 hold blueprint indices for the
    /// check marks, 3 and 5 their name text IDs, and 6 and 7 description text IDs, with -1 meaning
    /// the slot is unused.
    /// </summary>
    public void UpdateMissionDownPanle(int index, UIButton button) {
        if (index >= 0 && index < Global.MissionData.GetLength(0) && button) {
            SELECT_MISSION_INDEX = index;
            if (m_lastPressButton) {
                m_lastPressButton.controlIsEnabled = true;
                m_lastPressButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                m_lastPressButton.animation.Stop();
            }
            // The new button is stored before the panel is rebuilt, so the next call can restore
            // it to NORMAL.
            m_lastPressButton = button;
            ClearMissionDownPanle();
            
            UIPanel panelDown = m_MissionSelectMap.transform.FindChild("Down").gameObject.GetComponent<UIPanel>();
            PackedSprite packMark1 = panelDown.transform.FindChild("CheckMark1").GetComponent<PackedSprite>();
            PackedSprite packMark2 = panelDown.transform.FindChild("CheckMark2").GetComponent<PackedSprite>();
                
            SpriteText textAllClear = panelDown.transform.FindChild("Text_AllClear").GetComponent<SpriteText>();
            SpriteText textDescription = panelDown.transform.FindChild("Text_Description").GetComponent<SpriteText>();
            SpriteText textDescription2 = panelDown.transform.FindChild("Text_Description2").GetComponent<SpriteText>();
            SpriteText textMission1 = panelDown.transform.FindChild("Text_Mission1").GetComponent<SpriteText>();
            SpriteText textMission2 = panelDown.transform.FindChild("Text_Mission2").GetComponent<SpriteText>();
            SpriteText textTitle = panelDown.transform.FindChild("Text_Title").GetComponent<SpriteText>();
                
            // Starts true and is cleared when a required blueprint is missing or a second
            // description exists. For example, column 2 owned, column 4 equal to -1 and column 7
            // equal to -1 leaves it true, so the all-clear text is shown.
            bool isComplete = true;
            int missionCheckMark1ID = Global.MissionData[index, 2];
            int mission1NameID = Global.MissionData[index, 3];
            int missionCheckMark2ID = Global.MissionData[index, 4];
            int mission2NameID = Global.MissionData[index, 5];
            int descriptionTextId = Global.MissionData[index, 6];
            int descriptionText2Id = Global.MissionData[index, 7];
			
            
            // A -1 slot hides its mark and leaves its name blank; any other value shows the mark
            // and a yellow name when owned, and a white name otherwise.
            if (missionCheckMark1ID == -1) {
                packMark1.SetHideForScroll(true);
            }
            else {
                if (IsHaveBluePrint(missionCheckMark1ID)) {
                    packMark1.SetHideForScroll(false);
                    textMission1.color = MenuColorYellow;
                }
                else {
                    packMark1.SetHideForScroll(true);
                    isComplete = false;
                    textMission1.color = MenuColorWhite;
                }
                textMission1.Text = GetMissionBlueprintRealName(mission1NameID);
            }
            if (missionCheckMark2ID == -1) {
                packMark2.SetHideForScroll(true);
            }
            else {
                if (IsHaveBluePrint(missionCheckMark2ID)) {
                    packMark2.SetHideForScroll(false);
                    textMission2.color = MenuColorYellow;
                }
                else {
                    packMark2.SetHideForScroll(true);
                    isComplete = false;
                    textMission2.color = MenuColorWhite;
                }
                textMission2.Text = GetMissionBlueprintRealName(mission2NameID);
            }
            
           
            // Mission index 9 uses a different title text ID from every other mission.
            if (SELECT_MISSION_INDEX == 9) {
                textTitle.Text = DataTables.GetTextDataByID(433);
            }
            else {
                textTitle.Text = DataTables.GetTextDataByID(420);
            }
            if (descriptionTextId != -1) {
                textDescription.Text = DataTables.GetTextDataByID(descriptionTextId);
            }
            // A second description also blocks the all-clear text, even when every blueprint is
            // owned.
            if (descriptionText2Id != -1) {
                textDescription2.Text = DataTables.GetTextDataByID(descriptionText2Id);
                isComplete = false;
            }
            if (isComplete) {
                textAllClear.Text = DataTables.GetTextDataByID(419);
            }
            
            panelDown.StartTransition(UIPanelManager.SHOW_MODE.BringInForward); 
            
            // The pressed button plays its animation and is disabled while it plays, which is why
            // the previous button is re-enabled at the top.
            button.animation.Play();
            button.SetDisableForActiveAnimation();
        }
    }
    
    /// <summary>
    /// The text may hold two names split by '|': the Gunner character gets the part before it and
    /// every other character gets the part after. For "A|B" a Gunner sees "A" and others see "B".
    /// Parts after the second are ignored, and text without '|' is returned whole.
    /// </summary>
    string GetMissionBlueprintRealName(int TextId) {
        string str = DataTables.GetTextDataByID(TextId);
        string[] blueprintString = str.Split('|');
        if (str.Contains("|")) {
            if (UICharacterSelect.SelectCharacterType == Global.CharIndex.Gunner) {
                return blueprintString[0];
            }
            else {
                return blueprintString[1];
            }
        }
        return str;
    }

    
    bool IsHaveBluePrint(int blurPrintIndex) {
        // Out-of-range indices, including the -1 slot marker, count as not owned instead of
        // throwing. The status is looked up per selected character type.
        if (blurPrintIndex >= 0 && blurPrintIndex < Global.BlueprintNameList.Length) {
            return DataCache.CurrentPlayerInfo.GetBlueprintStatus(UICharacterSelect.SelectCharacterType, Global.BlueprintNameList[blurPrintIndex]);
        }
        return false;
    }
    
    // Multi
    void PlayHostSetAnimBringIn() {
        // High score always animates. Endless mode brings in the button panel and other modes
        // bring in the difficulty panel, so only one of the two is ever shown.
        if (m_MultiPlayer_Host) {
            UIPanel panelButtons = m_MultiPlayer_Host.transform.FindChild("Buttons").gameObject.GetComponent<UIPanel>();
            UIPanel panelHighScore = m_MultiPlayer_Host.transform.FindChild("HighScore").gameObject.GetComponent<UIPanel>();
            UIPanel panelDifficulty = m_MultiPlayer_Host.transform.FindChild("Difficulty").gameObject.GetComponent<UIPanel>();
            Transform objHosting = m_MultiPlayer_Host.transform.FindChild("Hosting");
            panelHighScore.StartTransition(UIPanelManager.SHOW_MODE.BringInForward); 
            if (m_MultiType == MultiType.ENDLESS) {
                panelButtons.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
            } else {
                panelDifficulty.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
            }
        
            // The hosting child is turned off on both entry and exit of this panel group.
            objHosting.gameObject.SetActive(false);
        }
    }
    void PlayHostSetAnimDismiss() {
        if (m_MultiPlayer_Host) {
            UIPanel panelButtons = m_MultiPlayer_Host.transform.FindChild("Buttons").gameObject.GetComponent<UIPanel>();
            UIPanel panelHighScore = m_MultiPlayer_Host.transform.FindChild("HighScore").gameObject.GetComponent<UIPanel>();
            UIPanel panelDifficulty = m_MultiPlayer_Host.transform.FindChild("Difficulty").gameObject.GetComponent<UIPanel>();
            Transform objHosting = m_MultiPlayer_Host.transform.FindChild("Hosting");
            panelHighScore.StartTransition(UIPanelManager.SHOW_MODE.DismissForward); 
            if (m_MultiType == MultiType.ENDLESS) {
                panelButtons.StartTransition(UIPanelManager.SHOW_MODE.DismissForward); 
            } else {
                panelDifficulty.StartTransition(UIPanelManager.SHOW_MODE.DismissForward); 
            }
            objHosting.gameObject.SetActive(false);
        }
    }
    
    void PlaySearchListAnimBringIn() {
        if (m_MultiPlayer_Search) {
    
            UIPanel panelItems = m_MultiPlayer_Search.transform.FindChild("Items").gameObject.GetComponent<UIPanel>();
            UIPanel panelSlider = m_MultiPlayer_Search.transform.FindChild("Slider").gameObject.GetComponent<UIPanel>();
            UIButton butSearch = m_MultiPlayer_Search.transform.FindChild("Slider/Button_Search").gameObject.GetComponent<UIButton>();
            // In LAN state the search button is hidden, and it is re-shown for other states each
            // time the list comes in.
            if(m_MultiState == MultiState.LAN)
	    {
	      butSearch.gameObject.SetActive(false);
	    }
	    else
	    {
	      butSearch.gameObject.SetActive(true);
	    }
            panelItems.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
            panelSlider.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        }
    }
    
    void PlaySearchListAnimDismiss() {
        if (m_MultiPlayer_Search) {
            UIPanel panelItems = m_MultiPlayer_Search.transform.FindChild("Items").gameObject.GetComponent<UIPanel>();
            UIPanel panelSlider = m_MultiPlayer_Search.transform.FindChild("Slider").gameObject.GetComponent<UIPanel>();
            panelItems.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
            panelSlider.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
        }
    }


    void InitMultiPlayerUI() {
    }
    
    void InitSinglePlayerUI() {
        // Starts single-player with the difficulty object inactive, so it must be activated before
        // PlaySingleMapDiffSelectAnimDismiss has anything to animate.
        m_SinglePlayer_Difficulty.SetActive(false);
    }
    
    void UpdateMapSelect() {
        SpriteText textTitle = m_shopPageTitleText.GetComponent<SpriteText>();
        textTitle.Text = DataTables.GetTextDataByID(304);
    }
    
    // Map diffculty
    void PlayMapSelectDescAnim() {
        // Scrolls the selected map's description across the screen as an endless marquee. The
        // callback restarts it, so one call keeps it running.
        if (m_SelectMap == null) { return; }
        SpriteText textDes = m_SelectMap.transform.FindChild("BattleName/Text_Description").GetComponent<SpriteText>();
        EZScreenPlacement screenPlacement = m_SelectMap.transform.FindChild("BattleName/Text_Description").GetComponent<EZScreenPlacement>();
        // With offset 300, a 1280 pixel wide screen and an 800 pixel wide text, the text moves
        // from x = 980 to x = -500. In Arabic it moves the other way, from x = 100 to x = 980.
        int offset = 300;
        Vector3 fromPos = screenPlacement.screenPos;
        Vector3 toPos = screenPlacement.screenPos;
        if (Global.LanguageType == TextDataEnum.ARABIC) {
            fromPos.x = -textDes.GetScreenWidth(textDes.Text) + offset * 3;
            toPos.x = Screen.width  - offset;
        }
        else {
            fromPos.x = Screen.width  - offset;
            toPos.x = -textDes.GetScreenWidth(textDes.Text) + offset ;
        }
        // The previous animation is cleared and stopped first, so repeated calls never leave two
        // scrolls moving the same text.
        if (m_SelectMapDesAni != null) {
            m_SelectMapDesAni.Clear();
            m_SelectMapDesAni.Stop();
        }
        // Each linear pass takes 60 seconds with no delay, and MapSelectDescAnimFinish restarts it
        // when it finishes.
        m_SelectMapDesAni = AnimateScreenPosition.Do(textDes.gameObject, EZAnimation.ANIM_MODE.FromTo,
            fromPos, toPos, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 60.0f, 0.0f, null, MapSelectDescAnimFinish);
    }
    void MapSelectDescAnimFinish(EZAnimation ani) {
        PlayMapSelectDescAnim();
    }
    
    // Equiped info
    void InitLevelInfo() {
        // Chooses which character model LevelInfo creates. All four flags are reset first, then
        // only Gunner or Explode is set. Any other selected type leaves every flag false before
        // the object is activated.
        if (m_levelInfoObj) {
            LevelInfo levelInfo = m_levelInfoObj.GetComponent<LevelInfo>();
            if (levelInfo) {
                levelInfo.m_isCreateWarrior = false;
                levelInfo.m_isCreateMedic = false;
                levelInfo.m_isCreateGunner = false;
                levelInfo.m_isCreateExplode = false;

                switch (UICharacterSelect.SelectCharacterType) {
                    case  Global.CharIndex.Gunner:
                        levelInfo.m_isCreateGunner = true;
                        break;
                    case  Global.CharIndex.Explode:
                        levelInfo.m_isCreateExplode = true;
                        break;
                    default:
                        break;
                }
                m_levelInfoObj.SetActive(true);
            }
        }
    }
   
    

    void DisActiveAll() {
        m_selectSkillPanel.gameObject.SetActive(false);
        m_selectFacilitiesPanel.gameObject.SetActive(false);
    }
    
    // BG
    void PlayBeginBGAnimation() {
        // Fades the opening background from full to zero alpha over one second. It keeps the
        // sprite's RGB and changes only alpha.
        if (m_BeginBg) {
            SimpleSprite spriteBg = m_BeginBg.GetComponent<SimpleSprite>();
            if (spriteBg) {
                Color colorFrom = spriteBg.Color;
                Color colorTo = spriteBg.Color;
                colorFrom.a = 1.0f; colorTo.a = 0.0f;
                FadeSprite.Do(spriteBg, EZAnimation.ANIM_MODE.FromTo, colorFrom, colorTo, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear),
                    1.0f, 0.0f, null, DistroyBeginBg);
            }
        }
    }
    
    /// <summary>
    /// Runs as the fade callback: the background object is destroyed and UIManager input is
    /// unlocked only once the fade completes.
    /// </summary>
    void DistroyBeginBg(EZAnimation anim) {
        Destroy(m_BeginBg);
        UIManager.instance.UnlockInput();
    }
    
    void UpdateSilder() {
    }
    
    void UpdateCharacter() {
        // The current yaw is read every frame, and the drag is applied as a per-frame delta added
        // to it.
        m_characterSelectAngles = (int)m_selectCharacter.transform.eulerAngles.y;
        if (GameInput.OnPressed(GameInput.CONTROL_INDEX.SELECT)) {
            Ray ray = Camera.main.ScreenPointToRay(GameInput.GetMousePoint(GameInput.CONTROL_INDEX.SELECT));
            RaycastHit hit = new RaycastHit();
            // Rotation starts only when the press ray hits an object on the character layer;
            // presses elsewhere leave m_RotateCharacter false.
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer(Global.Char_Layer))) {
                m_RotateCharacter = true;
                m_lastPressPos = GameInput.GetMousePoint(GameInput.CONTROL_INDEX.SELECT);
                m_characterSelectDragMove = 0;
            }
        }
        if (m_RotateCharacter && GameInput.OnHeld(GameInput.CONTROL_INDEX.SELECT)) {
            Vector3 mousePos = GameInput.GetMousePoint(GameInput.CONTROL_INDEX.SELECT);
            // The mouse x change since the last frame becomes degrees of yaw. For example, moving
            // from x = 500 to x = 480 gives +20, so dragging left turns the model toward higher
            // yaw.
            int offsetDrag = (int)(m_lastPressPos.x - mousePos.x);
            m_characterSelectDragMove = offsetDrag;
            m_lastPressPos = mousePos;
            if (m_selectCharacter) {
                m_selectCharacter.transform.eulerAngles = new Vector3(0, m_characterSelectAngles + m_characterSelectDragMove, 0);
            }
        }
        if (GameInput.OnReleased(GameInput.CONTROL_INDEX.SELECT)) {
            m_RotateCharacter = false;
        }
        
        // When not dragging, the model eases back toward m_characterDefaultAngles by
        // m_connectingTime degrees per frame and is clamped so it never overshoots. For example,
        // 50 toward 30 in steps of 5 gives 45, then 40, and so on until 30.
        if (m_RotateCharacter == false && m_selectCharacter) {
            int curAngles = (int)(m_selectCharacter.transform.eulerAngles.y);
            int defualtAngles = (int)(m_characterDefaultAngles);
            if (curAngles != defualtAngles) {
                float targetValue =  m_selectCharacter.transform.eulerAngles.y;
                if (curAngles > defualtAngles) {
                    targetValue -= m_connectingTime;
                    if (targetValue < defualtAngles) {
                        targetValue = defualtAngles;
                    }
                }
                if (curAngles < defualtAngles) {
                    targetValue += m_connectingTime;
                    if (targetValue > defualtAngles) {
                        targetValue = defualtAngles;
                    }
                }
                m_selectCharacter.transform.eulerAngles = new Vector3(0, targetValue, 0);
            }
        }
        
        // i counts only live character objects, so m_playAnimationStats is indexed by position
        // among non-null entries. ToArray iterates over a copy of the list.
        int i = 0;
        foreach (GameObject charObj in LevelInfo.Active.m_currentCharObjects.ToArray()) {
            if (charObj) {
                Actor ai = charObj.GetComponent<Actor>();
                if (ai) {
                    // State 0 starts a clip set once Breath is not playing and then moves to state
                    // 1. The Explode type uses the Idle and Release2 clips and the others use
                    // Breath and Release.
                    if (m_playAnimationStats[i] == 0 && AnimationManager.IsPlaying(charObj.transform, Global.Animation_Breath) == false) {
                        if (ai.m_characterType == Global.CharIndex.Explode) {
                            AnimationManager.PlayAnimation(charObj.transform, Global.Animation_Idle);
                            AnimationManager.PlayAnimation(charObj.transform, Global.Animation_Idle, true);
                            AnimationManager.PlayAnimation(charObj.transform, Global.Animation_Release2, true);
                        }
                        else {
                            AnimationManager.PlayAnimation(charObj.transform, Global.Animation_Breath);
                            AnimationManager.PlayAnimation(charObj.transform, Global.Animation_Breath, true);
                            AnimationManager.PlayAnimation(charObj.transform, Global.Animation_Release, true);
                        }
                        m_playAnimationStats[i] = 1;
                    }
                    // State 1 returns to 0 only when neither clip of its pair is still playing,
                    // which lets the set start again on a later frame.
                    if (m_playAnimationStats[i] == 1) {
                        if (ai.m_characterType == Global.CharIndex.Explode) {
                            if (!AnimationManager.IsPlaying(charObj.transform, Global.Animation_Idle) 
                                && !AnimationManager.IsPlaying(charObj.transform, Global.Animation_Release2)) {
                                m_playAnimationStats[i] = 0;
                            }
                        }
                        else {
                            if (!AnimationManager.IsPlaying(charObj.transform, Global.Animation_Breath)
                                && !AnimationManager.IsPlaying(charObj.transform, Global.Animation_Release)) {
                                m_playAnimationStats[i] = 0;
                            }
                        }
                    }
                }
                i++;
            }
        }
    }

    void UpdatePanelGroup() {
        // Need check panel is all idle
        switch (m_panelGroupState) {
            // Moves from the shop group to the skill group only after every panel in
            // m_curSelectPanels has finished its transition. It then waits for the skill panel
            // before showing the return button.
            case PanelGroupState.GROUP_SHOP_TO_SKILL:
                if (IsCurSelectPanelAnimOk()) {
                    PlayFirstPanelGroundHide();
                    PlaySelectSkillShow();
                    m_panelGroupState = PanelGroupState.SHOW_RETURN_BUTTON;
                }
                break;
            case PanelGroupState.SHOW_RETURN_BUTTON:
                if (m_selectSkillPanel.IsTransitioning == false) {
                    returnGroupButton.SetActive(true);
                    m_panelGroupState = PanelGroupState.WAIT;
                }
                break;
            case PanelGroupState.GROUP_SKILL_TO_MAP:
                break;
            case PanelGroupState.GROUP_MAP_TO_SKILL:
                break;
            case PanelGroupState.GROUP_MAP_TO_SHOP:
            // Both return paths wait for the first panel group's animation, then bring back the
            // current selection panels and rest in WAIT.
            case PanelGroupState.GROUP_SKILL_TO_SHOP:
                if (IsPlayFirstPanelAnimIsOK()) {
                    PlayCurSelectPanelShow();
                    m_panelGroupState = PanelGroupState.WAIT;
                }
                break;
            case PanelGroupState.WAIT:
                break;
            default:
                break;
        }
    }
    
    /// <summary>
    /// Returns true while a guide is running, while guide status 0 is unset, or when it has just
    /// started a tab's guide. It returns false when there is no guide manager, a tab animation is
    /// pending, panels are still moving, or the current tab's guide entry is already set.
    /// </summary>
    bool UpdateShopGuide() {
        if (ShopGuideManager.Active == null) { return false; }
        if (ShopGuideManager.Active && ShopGuideManager.Active.IsActive()) {
            return true;
        }
        if (DataCache.CurrentPlayerInfo.m_shopGuideStatus[0] == false) {
            return true;
        }
        if (m_IsNeedPlayPanelAnim) {
            return false;
        }
        if (IsCurSelectPanelAnimOk() == false) {
            return false;
        }
        // Each tab starts its own guide only while its m_shopGuideStatus entry is false. Tabs
        // without a case never start a guide here.
        switch (m_curTap) {
            case TapState.BANK:
                if (DataCache.CurrentPlayerInfo.m_shopGuideStatus[(int)ShopGuideManager.ShopGuideIndex.ShopGuide_Bank] == false) {
                    ShopGuideManager.Active.StartShopGuide(ShopGuideManager.ShopGuideIndex.ShopGuide_Bank);
                    return true;
                }
                break;
            case TapState.WEAPON:
                if (DataCache.CurrentPlayerInfo.m_shopGuideStatus[(int)ShopGuideManager.ShopGuideIndex.ShopGuide_WeaponBounsAttck] == false) {
                    ShopGuideManager.Active.StartShopGuide(ShopGuideManager.ShopGuideIndex.ShopGuide_WeaponBounsAttck);
                    return true;
                }
                break;
            case TapState.COMPONENTS:
                if (DataCache.CurrentPlayerInfo.m_shopGuideStatus[(int)ShopGuideManager.ShopGuideIndex.ShopGuide_Component] == false) {
                    ShopGuideManager.Active.StartShopGuide(ShopGuideManager.ShopGuideIndex.ShopGuide_Component);
                    return true;
                }
                break;
            case TapState.SKILLS:
                if (DataCache.CurrentPlayerInfo.m_shopGuideStatus[(int)ShopGuideManager.ShopGuideIndex.ShopGuide_Skill] == false) {
                    ShopGuideManager.Active.StartShopGuide(ShopGuideManager.ShopGuideIndex.ShopGuide_Skill);
                    return true;
                }
                break;
            case TapState.FACILITIES:
                if (DataCache.CurrentPlayerInfo.m_shopGuideStatus[(int)ShopGuideManager.ShopGuideIndex.ShopGuide_Facilities] == false) {
                    ShopGuideManager.Active.StartShopGuide(ShopGuideManager.ShopGuideIndex.ShopGuide_Facilities);
                    return true;
                }
                break;
            default:
                break;
        }
        return false;
    }
    
    void UpdatePanelAniamtion() {
        // Runs in two phases: after the tab name intro clip ends, it unloads unused assets, builds
        // the tab and plays the out clips. After the out clip ends, it deactivates the tab name's
        // parent object.
        if (m_IsNeedPlayPanelAnim && m_TapNameText.animation.IsPlaying(m_TapNameAniIn) == false) {
            Resources.UnloadUnusedAssets();
            InitTab();
            m_IsNeedPlayPanelAnim = false;
            m_TapNameText.animation.Play(m_TapNameAniOut);
            m_TapNameBg.animation.Play(m_TapNameBgAniOut);
            m_IsNeedCheckTapAnim = true;
        }
        if (m_IsNeedCheckTapAnim && m_TapNameText.animation.IsPlaying(m_TapNameAniOut) == false) {
            if (m_TapNameText.transform.parent.gameObject.activeSelf) {
                m_TapNameText.transform.parent.gameObject.SetActive(false);
            }
            m_IsNeedCheckTapAnim = false;
        }
    }
   

    void ShowSwitchPanel() {
        // Scaling is applied once per shop instance through the flag, because scaling again would
        // enlarge the leaves a second time.
        if (m_switchPanelScaleFlag == false) {
         Global.ScaleAllLeavesToFitScreen(m_switchPanel.transform, 1.3f);
         m_switchPanelScaleFlag = true;
         }
        m_switchPanel.transform.FindChild("Name").GetComponent<SpriteText>().Text = DataCache.UserName;
        m_switchPanel.transform.FindChild("Text").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(1023);
        
        m_switchPanel.transform.FindChild("SwitchLabel").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(1022);
        // Hides one of the two switch children depending on the selected character. Other
        // character types keep both.
        if (SelectCharacterType == Global.CharIndex.Gunner) {
            m_switchPanel.transform.FindChild("SwitchStatham").gameObject.SetActive(false);
        }
        else if (SelectCharacterType == Global.CharIndex.Explode) {
            m_switchPanel.transform.FindChild("SwitchStallone").gameObject.SetActive(false);

        }
        // Any character other than Gunner is checked as Explode. The notification shows when that
        // character can afford an equipment upgrade or has better gear.
        Global.CharIndex checkCharIndex = (SelectCharacterType == Global.CharIndex.Gunner) ? Global.CharIndex.Gunner : Global.CharIndex.Explode;
        m_switchPanel.transform.FindChild("SwitchNotification").gameObject.SetActive(Global.CanAffordUpgradeEquipment(checkCharIndex) || Global.HasBetterGear(checkCharIndex));
        m_switchPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward); 
    }
    void HideSwitchPanel() {
        m_switchPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward); 
    }
    
    void ShowSkillPanel() {
        if (m_skillPanelScaleFlag == false) {
        Global.ScaleAllLeavesToFitScreen(m_skillPanel.transform, 1.3f);
        m_skillPanelScaleFlag = true;
        }
        // Text 1020 is used as a format string, filled here with text 4; the facility panel fills
        // the same template with text 5.
        m_skillPanel.transform.FindChild("Text").GetComponent<SpriteText>().Text = string.Format(DataTables.GetTextDataByID(1020), DataTables.GetTextDataByID(4));
        m_skillPanel.transform.FindChild("ButtonText").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(1021);
        // Names ShowConfigSkill as the method the panel's button invokes.
        m_skillPanel.transform.FindChild("Button").GetComponent<UIButton>().methodToInvoke = "ShowConfigSkill";
        m_skillPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward); 
    }
    
    void ShowFacilityPanel() {
        if (m_facilityPanelScaleFlag == false) {
         Global.ScaleAllLeavesToFitScreen(m_facilityPanel.transform, 1.3f);
         m_facilityPanelScaleFlag = true;
         }
        m_facilityPanel.transform.FindChild("Text").GetComponent<SpriteText>().Text = string.Format(DataTables.GetTextDataByID(1020), DataTables.GetTextDataByID(5));
        m_facilityPanel.transform.FindChild("ButtonText").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(1021);
        m_facilityPanel.transform.FindChild("Button").GetComponent<UIButton>().methodToInvoke= "ShowConfigFacility" ;
        m_facilityPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward); 
    }

    void HideSkillPanel() {
        m_skillPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward); 
    }

    void HideFacilityPanel() {
        m_facilityPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward); 
    }
    
    void ShowConfigSkill() {
        // Starts the shop-to-skill group move, and sets NextState to the state that
        // UpdatePanelGroup's GROUP_SHOP_TO_SKILL branch handles.
        StarGroupShopToSkill();
        NextState = UIShop.PanelGroupState.GROUP_SHOP_TO_SKILL;
    }
    
    void ShowConfigFacility() {
        StarGroupShopToFacility();
        // The facility button reuses the turret equip state as its next state.
        NextState = UIShop.PanelGroupState.GROUP_MAP_TO_EQUIP_TURRET;
    }
    
    /// <summary>
    /// Builds and shows the panel for the current tab. COMPONENTS and any other tab only get the
    /// badge update and the loading object hidden.
    /// </summary>
    void InitTab() {
        switch (m_curTap) {
            case TapState.BANK:
                InitBankPanel();
                m_bankPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward); 
                break;
            case TapState.FACILITIES:
                InitFacilities();
                ShowFacilityPanel();
                break;
            case TapState.SKILLS:
                InitSkill();
                ShowSkillPanel();
                break;
            case TapState.WEAPON:
                InitWeaponPanel();
                ShowSwitchPanel();
                if (m_WeaponPanel) {
                    m_WeaponPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward); 
                }
                break;
        }
        UpgradeButtonListBadge();
        m_LoadingObj.SetActive(false);
    }
    
    /// <summary>
    /// True when no selected panel is transitioning, including when m_curSelectPanels is empty. The
    /// loop stops at the first moving panel.
    /// </summary>
    bool IsCurSelectPanelAnimOk() {
        bool returnValue = true;
        foreach (UIPanel panel in m_curSelectPanels) {
            if (panel.IsTransitioning) {
                returnValue = false;
                break;
            }
        }
        return returnValue;
    }

    void PlayCurSelectPanelHide() {
        foreach (UIPanel panel in m_curSelectPanels) {
            panel.Dismiss();
        }
    }
    
    void PlayCurSelectPanelShow() {
        foreach (UIPanel panel in m_curSelectPanels) {
            panel.BringIn();
        }
    }
    
    /// <summary>
    /// Both equip timers count down without a floor, so they go below zero once they expire.
    /// </summary>
    void UpdateCoolDown() {
        m_equipOutfitsTime -= Time.deltaTime;
        m_equipWeaponfitsTime -= Time.deltaTime;
    }

    void UpdateAttack() {
        // While m_isNeedAttack is set, the preview copy attacks m_dummy every frame, provided the
        // copy has a BaseCharacterAi.
        if (m_isNeedAttack) {
            BaseCharacterAi ai = m_selectCharacterCopy.GetComponent<BaseCharacterAi>();
            if (ai) {
                ai.Attack(m_dummy );
            }
        }
    }

    void UpdateDebug() {}

    void UpdateNetworkSearch() {
        // Each timer acts only while positive, so crossing zero fires exactly once. For example,
        // 0.05 minus a frame of 0.1 gives -0.05 and CheckSearchReslut runs, and later frames skip
        // the block.
        if (m_networkSearchTimer > 0.0f) {
            m_networkSearchTimer -= Time.deltaTime;
            if (m_networkSearchTimer <= 0.0f) {
                CheckSearchReslut();
            }
        }
        if (m_connectingTimer > 0.0f) {
            m_connectingTimer -= Time.deltaTime;
            // The connect timeout shows text 332 and returns to the group only if NextState is
            // still the search-to-connecting state, so a connection that already moved on is left
            // alone.
            if (m_connectingTimer <= 0.0f && NextState == PanelGroupState.GROUP_SEARCH_LIST_TO_CONNECTING) {
                ShowNetworkMessageMenu(DataTables.GetTextDataByID(332));
                ReturnGroup();
            }
        }
    }
    #endregion

} // end class
