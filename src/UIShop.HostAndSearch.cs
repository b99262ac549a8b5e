/*
 * Drives the shop screen's equip actions and its multiplayer hosting and searching flow. Skill and
 * facility changes either go through NetworkRequestUtils, with a *Done callback that reloads
 * player info from the JSON reply before refreshing buttons, or are applied straight to DataCache
 * when network data is off; both paths end in the same refresh calls. Hosting and searching branch
 * on m_MultiState: LAN uses a LANBroadcastService component and Global.LocalSerachServerInfoList,
 * while WAN uses the Unity MasterServer. m_MultiState and m_MultiType must be set before
 * StartMulitHost or StartNetworkSearch run, because both choose their path from them. Sub-menus
 * open and close through PlayShowSubMenuAnimation and PlayHideSubMenuAnimation, which also lock
 * and unlock input to the foreground layer.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class UIShop : MonoBehaviour 
{
    void CancelEquipSkill(int index)
    {
        // An index at or past the equipped count has no skill to remove. For example, with 3
        // skills equipped, index 3 returns at once and sends no request.
        if (index >= DataCache.CurrentPlayerInfo.GetEquippedSkillCount())
        {
            return;
        }

        // The network path changes nothing locally. The refresh happens in UnequipSkillDone once
        // the server's player info has been applied.
        if (NetworkRequestUtils.UsingNetworkData)
        {
            // using network
            NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_UnequipSkill, UnequipSkillDone,
                new string[] {DataCache.CurrentUuid, index.ToString()});
        }
        else
        {
            DataCache.CurrentPlayerInfo.DelEquippedSkill(index);
            
            int curSkillCount = DataCache.CurrentPlayerInfo.GetEquippedSkillCount();
            // The active slot moves to the first free position, but only while the count is below
            // MAX_EQUIPPED_SKILL - 1. Say the maximum is 4 and 2 skills remain: 2 < 3, so slot 2
            // becomes active. With 3 remaining, the current selection is kept.
            if (curSkillCount < Global.MAX_EQUIPPED_SKILL - 1)
            {
                SetSelectSkillActiveButton(curSkillCount);
            }
            UpdateSelectSkillAllButton();
        }
    }

    /// <summary>
    /// Network callback for CancelEquipSkill. A failed request or an empty reply leaves the UI
    /// unchanged. Otherwise the reply replaces the cached player info and the same slot logic as
    /// the offline path runs on the new count.
    /// </summary>
    void UnequipSkillDone(bool done, string param, Dictionary<string, string> parameters)
    {
        if (done == false)
        {
            return;
        }

        if(string.IsNullOrEmpty(param) == false)
        {
            var root = LitJson.JsonMapper.ToObject(param);

            NetworkRequestUtils.Active.SetPlayerInfoFromJson(root);

            int curSkillCount = DataCache.CurrentPlayerInfo.GetEquippedSkillCount();
            if (curSkillCount < Global.MAX_EQUIPPED_SKILL - 1)
            {
                SetSelectSkillActiveButton(curSkillCount);
            }
            UpdateSelectSkillAllButton();
        }
    }

    void SelectEquipSkillPos(int index)
    {
        SetSelectSkillActiveButton(index);
        UpdateSelectSkillAllButton();
    }

    /// <summary>
    /// Selecting a facility position also opens the equip list, so a facility can be chosen for
    /// that position right away.
    /// </summary>
    void SelectFacilitiesPos(int index)
    {
        SetSelectFacilitiesActiveButton(index);  
        ShowEquipFacilities();
    }



    /// <summary>
    /// Equips type at the position stored in m_CurSelectFacilitiesIndex, not at a passed index.
    /// SelectFacilitiesPos must therefore have set that field first.
    /// </summary>
    void EquipFacilities(int type)
    {
        if (NetworkRequestUtils.UsingNetworkData)
        {
            // using network
            NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_EquipFacility, EquipFacilitiesDone,
                 new string[] { DataCache.CurrentUuid, m_CurSelectFacilitiesIndex.ToString(), type.ToString() } );
        }
        else
        {
            DataCache.CurrentPlayerInfo.SetFacilitiesPosType(m_CurSelectFacilitiesIndex, type);

            // The list is refreshed before the selection is applied again, so the highlight lands
            // on the updated buttons. The equip list is then closed.
            UpdateSelectFacilities();
            SetSelectFacilitiesActiveButton(m_CurSelectFacilitiesIndex);
            HideEquipFacilities();
        }
    }

    /// <summary>
    /// Network callback for EquipFacilities. The server reply is applied to the cached player info,
    /// then the same refresh, reselect and close steps as the offline path run.
    /// </summary>
    void EquipFacilitiesDone(bool done, string param, Dictionary<string, string> parameters)
    {
        if (done == false)
        {
            return;
        }

        if (string.IsNullOrEmpty(param) == false)
        {
            var root = LitJson.JsonMapper.ToObject(param);

            NetworkRequestUtils.Active.SetPlayerInfoFromJson(root);

            UpdateSelectFacilities();
            SetSelectFacilitiesActiveButton(m_CurSelectFacilitiesIndex);
            HideEquipFacilities();
        }
    }

    /// <summary>
    /// Cancelling reuses the equip request with type -1. Both the request and the local
    /// SetFacilitiesPosType call use -1 to mark a position with no facility.
    /// </summary>
    void CancelFacilities(int index)
    {       
        if (NetworkRequestUtils.UsingNetworkData)
        {
            // using network
            NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_EquipFacility, CancelFacilitiesDone,
                new string[] { DataCache.CurrentUuid, index.ToString(), (-1).ToString() });
        }
        else
        {
            DataCache.CurrentPlayerInfo.SetFacilitiesPosType(index, -1);
            CancelFacilitiesDoneSub(index);
        }
    }

    /// <summary>
    /// Network callback for CancelFacilities. The cancelled position comes only from the parameters
    /// dictionary under the key posType. int.Parse throws if that entry is not a number, and a
    /// missing key throws before that.
    /// </summary>
    void CancelFacilitiesDone(bool done, string param, Dictionary<string, string> parameters)
    {
        if (done == false)
        {
            return;
        }

        if (string.IsNullOrEmpty(param) == false)
        {
            var root = LitJson.JsonMapper.ToObject(param);

            NetworkRequestUtils.Active.SetPlayerInfoFromJson(root);
            
            int index = int.Parse(parameters["posType"]);
            CancelFacilitiesDoneSub(index);
        }
    }

    /// <summary>
    /// Shared tail of both cancel paths, run after the player info already holds -1 for the
    /// position.
    /// </summary>
    void CancelFacilitiesDoneSub(int index)
    {
        UpdateSelectFacilities();

        // If the cancelled position was the selected one, a new active button is searched for.
        // Otherwise the current selection is applied again so its highlight matches the refreshed
        // list.
        if (m_CurSelectFacilitiesIndex == index)
        {
            // cancel equip facility which was selected, switch into idle state
            FindFacilitiesActiveButton();
        }
        else
        {
            SetSelectFacilitiesActiveButton(m_CurSelectFacilitiesIndex);
        }
    }

    public void OnDestroy()
    {
        // Clears Active when this component is destroyed, so later reads of Active see null
        // instead of a destroyed shop.
        Active = null;
    }

    /// <summary>
    /// Does nothing unless subMenu exists and carries a UIPanel. In that case the input layer lock
    /// and the mask are also left as they were.
    /// </summary>
    public void PlayShowSubMenuAnimation(GameObject subMenu)
    {
        if (subMenu)
        {
            UIPanel subMenuPanel = subMenu.GetComponent<UIPanel>();
            if (subMenuPanel)
            {
                subMenuPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
                SetBgBlur(true);
                // Input checks are limited to the foreground UI layer, and the mask is switched on
                // while the sub-menu is shown.
                UIManager.instance.SetSpecialCheckLayer(Global.UIFG_Layer);
                m_SubMenuMask.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Mirrors PlayShowSubMenuAnimation. The input lock is released only when IsNeedStillLockInput
    /// is false, so while the start button is in the MULIT_CHANCEL state input stays limited to the
    /// foreground layer after a sub-menu closes.
    /// </summary>
    public void PlayHideSubMenuAnimation(GameObject subMenu)
    {
        if (subMenu)
        {
            UIPanel subMenuPanel = subMenu.GetComponent<UIPanel>();
            if (subMenuPanel)
            {
                subMenuPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
                SetBgBlur(false);
                if (IsNeedStillLockInput() == false)
                {
                    UIManager.instance.UnSetSpecialCheckLayer();
                }
                m_SubMenuMask.SetActive(false);
            }
        }
    }

    public void SetBgBlur(bool value)
    {
    }

    /// <summary>
    /// Must run before ShowQuitGameSubmenu or QuitGameCancel, because both dereference
    /// m_quieGameSubmenuObj.
    /// </summary>
    void InitQuitGameSubMenu()
    {
        m_quieGameSubmenuObj = m_quieGameSubmenu;
        m_quieGameSubmenuObj.SetActive(false);
    }


    public void QuitGameCancel()
    {
        // The dismiss transition starts first, then the object is switched off at once and the
        // sub-menu status goes back to NONE.
        PlayHideSubMenuAnimation(m_quieGameSubmenuObj);
        m_quieGameSubmenuObj.SetActive(false);
        m_subMenuStatus = SubMenuStatus.NONE;

        JoystickBackToMenu();
    }

    /// <summary>
    /// The menu is activated before the child lookup, and the BG/Text child must exist. Otherwise
    /// GetComponent is called on a null transform.
    /// </summary>
    public void ShowQuitGameSubmenu()
    {
        // create quit game

        m_quieGameSubmenuObj.SetActive(true);

        SpriteText txtSell = m_quieGameSubmenuObj.transform.FindChild("BG/Text").GetComponent<SpriteText>();
        txtSell.Text = DataTables.GetTextDataByID(286);

        PlayShowSubMenuAnimation(m_quieGameSubmenuObj);

        // Marks the quit menu as the open sub-menu so other handlers can tell it is showing.
        m_subMenuStatus = SubMenuStatus.EXIT_MENU;
    }

    /// <summary>
    /// Ignored while the shop panel is mid-transition. Weapon_A switches to Weapon_B, and any other
    /// type switches to Weapon_A, including an outfit type. The result is remembered in
    /// m_LastSelectWeaponType before the weapon panel is rebuilt.
    /// </summary>
    public void ChangeSelectEquipWeapon()
    {
        if (m_ShopPanel.IsTransitioning)
            return;

        if (m_SelectEquipType == SelectEquipType.Weapon_A)
        {
            m_SelectEquipType = SelectEquipType.Weapon_B;
        }
        else
        {
            m_SelectEquipType = SelectEquipType.Weapon_A;
        }
        m_LastSelectWeaponType = m_SelectEquipType;

        // LevelInfo.Active may be absent, so it is only told about the change when it exists.
        if (LevelInfo.Active) LevelInfo.Active.ChangeEquip();
        InitWeaponPanel();
    }

    /// <summary>
    /// Like the other outfit handlers, this only records the selected type during a
    /// non-transitioning panel state. It rebuilds no panel.
    /// </summary>
    public void ChangeSelectEquipForHat()
    {
        if (m_ShopPanel.IsTransitioning)
            return;

        if (m_SelectEquipType != SelectEquipType.Outfits_Hat)
        {
            m_SelectEquipType = SelectEquipType.Outfits_Hat;
        }
    }

    public void ChangeSelectEquipForPants()
    {
        if (m_ShopPanel.IsTransitioning)
            return;

        if (m_SelectEquipType != SelectEquipType.Outfits_Pants)
        {
            m_SelectEquipType = SelectEquipType.Outfits_Pants;
        }        
    }

    public void ChangeSelectEquipForTorso()
    {
        if (m_ShopPanel.IsTransitioning)
            return;

        if (m_SelectEquipType != SelectEquipType.Outfits_Torso)
        {
            m_SelectEquipType = SelectEquipType.Outfits_Torso;
        }       
    }

    /// <summary>
    /// Tapping a weapon or an outfit leads to the same level-up view, keyed by the item's name.
    /// </summary>
    public void TapWeaponItem(string weaponName)
    {
        ShowEquipmentLevelUp(weaponName);
    }

    public void TapOutfitsItem(string outfitsName)
    {
        ShowEquipmentLevelUp(outfitsName);
    }

    /// <summary>
    /// Toggles between the two characters: Gunner becomes Explode, and any other value becomes
    /// Gunner.
    /// </summary>
    public void SwitchCharacter()
    {
        // switch character
        Global.CharIndex newCharacter = Global.CharIndex.Gunner;
        if (SelectCharacterType == Global.CharIndex.Gunner)
        {
            newCharacter = Global.CharIndex.Explode;
            
        }
        else
        {
            newCharacter = Global.CharIndex.Gunner;           
        }

        // Both the static selection in UICharacterSelect and this shop's own value are updated
        // before the shop scene reloads on the WEAPON tab. Open network connections are then
        // closed.
        UICharacterSelect.SelectCharacterType = newCharacter;
        SelectCharacterType = newCharacter;

        Global.LoadScene(Global.ShopSceneName, TapState.WEAPON);
        CloseAllNetWorkConnect();
    }

    /// <summary>
    /// The mode is set before ShowHostSetUI because StartMulitHost picks LAN or WAN hosting from
    /// m_MultiState.
    /// </summary>
    public void ShowLanHostSetting()
    {
        m_subMenuStatus = SubMenuStatus.NONE;
        m_MultiState = MultiState.LAN;
        PlayHideSubMenuAnimation(m_SM_LanNaming);
        ShowHostSetUI();
    }

    public void ShowWanHostSetting()
    {
        m_subMenuStatus = SubMenuStatus.NONE;
        m_MultiState = MultiState.WAN;
        PlayHideSubMenuAnimation(m_SM_Naming);
        ShowHostSetUI();
    }

    /// <summary>
    /// The mode is set to WAN before StartNetworkSearch, which branches on it. The name last typed
    /// in the naming menu is kept as the second player's name.
    /// </summary>
    public void ShowWanSearch()
    {
        m_subMenuStatus = SubMenuStatus.NONE;
        m_MultiState = MultiState.WAN;
        PlayHideSubMenuAnimation(m_SM_Naming);
        PlayMissionSelectAnimDismiss();
        StartGroupMapToSearchWaitting();
        StartNetworkSearch();
        Global.NetworkPlay2Name = m_lastInputName;
    }

    /// <summary>
    /// LAN counterpart of ShowWanSearch. The steps are the same, but the LAN naming menu is hidden
    /// and the search branch uses LAN.
    /// </summary>
    public void ShowLanSearch()
    {
        m_subMenuStatus = SubMenuStatus.NONE;
        m_MultiState = MultiState.LAN;
        PlayHideSubMenuAnimation(m_SM_LanNaming);
        PlayMissionSelectAnimDismiss();
        StartGroupMapToSearchWaitting();
        StartNetworkSearch();
        Global.NetworkPlay2Name = m_lastInputName;
    }

    /// <summary>
    /// Repeats the search in the current mode after the result list is dismissed. If m_MultiState
    /// is neither WAN nor LAN, only the list is dismissed.
    /// </summary>
    public void ShowSearch() 
    {
        PlaySearchListAnimDismiss();

        if(m_MultiState == MultiState.WAN)
        {
           ShowWanSearch();
        }
        else if(m_MultiState == MultiState.LAN)
        {   
            ShowLanSearch();          
        }
    } 

    /// <summary>
    /// m_isSearchName switches the shared password menu into name-search mode. This changes its
    /// title and field, and makes ConfimPassword start a search instead of storing a password.
    /// </summary>
    public void ShowSearchInput()
    {
        PlaySearchListAnimDismiss();  
        m_isSearchName = true;
        ShowPassWordInputMenu();
    }

    /// <summary>
    /// The host UI is built only when the server started. On failure StartMulitHost has already
    /// shown an error message and nothing here runs.
    /// </summary>
    public void ShowHostSetUI()
    {
        if (StartMulitHost())
        {
            HideWaveLevelText();
            m_MultiPlayer_Host.SetActive(true);
            StartGroupMapToHostSet();
            NextState = PanelGroupState.GROUP_MAP_TO_HOST_SET;
            // MULIT_DONE is set before UpdateHosetSetUi so its switch takes the waiting-for-player
            // branch. Player 2's name is blanked because nobody has joined yet.
            ChangeStartButtonState(StartButtonState.MULIT_DONE);
            Global.NetworkPlay1Name = DataCache.CurrentPlayerInfo.GetPlayerName();
            Global.NetworkPlay2Name = string.Empty;
            UpdateHosetSetUi();
        }
    }


    /// <summary>
    /// Blinks the host's waiting text by toggling its visibility at most once per 2 seconds of
    /// Time.time. A toggle at t=10 means the next one happens on the first call after t=12. It only
    /// runs after UpdateHosetSetUi has stored the text and enabled blinking.
    /// </summary>
    void UpdateHostWaitingText()
    {
        if (m_needUpdateHostWaiting && m_UpdateHostWaitingText != null)
        {
            if (Time.time - m_lastUpdateHostWaitingTime > 2)
            {
                m_UpdateHostWaitingText.Hide(!m_UpdateHostWaitingText.IsHidden());
                m_lastUpdateHostWaitingTime = Time.time;
            }
        }
    }

    /// <summary>
    /// Rebuilds the host panel from the current names, mission index, password and start button
    /// state. Every child looked up by path must exist, or the lookup throws.
    /// </summary>
    public void UpdateHosetSetUi()
    {
        UIRadioBtn Easy = m_MultiPlayer_Host.transform.FindChild("Buttons/Button1").gameObject.GetComponent<UIRadioBtn>();
        UIRadioBtn Normal = m_MultiPlayer_Host.transform.FindChild("Buttons/Button2").gameObject.GetComponent<UIRadioBtn>();
        UIRadioBtn Hard = m_MultiPlayer_Host.transform.FindChild("Buttons/Button3").gameObject.GetComponent<UIRadioBtn>();
        UIRadioBtn Extreme = m_MultiPlayer_Host.transform.FindChild("Buttons/Button4").gameObject.GetComponent<UIRadioBtn>();
        UIRadioBtn Infinijy = m_MultiPlayer_Host.transform.FindChild("Buttons/Button5").gameObject.GetComponent<UIRadioBtn>();

        // The difficulty buttons are shown but cannot be changed from this panel.
        Easy.controlIsEnabled = false;
        Normal.controlIsEnabled = false;
        Hard.controlIsEnabled = false;
        Extreme.controlIsEnabled = false;
        Infinijy.controlIsEnabled = false;

        GameObject namePlayer1 = m_MultiPlayer_Host.transform.FindChild("HighScore/NameBar_Player1").gameObject;
        GameObject namePlayer2 = m_MultiPlayer_Host.transform.FindChild("HighScore/NameBar_Player2").gameObject;
        GameObject Hosting = m_MultiPlayer_Host.transform.FindChild("Hosting").gameObject;
        GameObject Hoest_Butone = m_MultiPlayer_Host.transform.FindChild("Buttons").gameObject;
        GameObject MissonGroup = m_MultiPlayer_Host.transform.FindChild("Difficulty").gameObject;

        UIRadioBtn GoldBonus = m_MultiPlayer_Host.transform.FindChild("HighScore/NameBar_Player1/Lock").GetComponent<UIRadioBtn>();

        SpriteText hostName = m_MultiPlayer_Host.transform.FindChild("HighScore/NameBar_Player1/Text_Name").GetComponent<SpriteText>();
        UIButton kick = m_MultiPlayer_Host.transform.FindChild("HighScore/NameBar_Player2/Button_Remove").GetComponent<UIButton>();
        SpriteText conectName = m_MultiPlayer_Host.transform.FindChild("HighScore/NameBar_Player2/Text_Name").GetComponent<SpriteText>();
        // The second player's name label also serves as the blinking waiting text used by
        // UpdateHostWaitingText.
        m_UpdateHostWaitingText = conectName;
        PackedSprite LockIcon = m_MultiPlayer_Host.transform.FindChild("HighScore/NameBar_Player2/Icon").GetComponent<PackedSprite>();
        SpriteText loding = m_MultiPlayer_Host.transform.FindChild("Hosting/Text").GetComponent<SpriteText>();
        loding.Text = DataTables.GetTextDataByID(326);
        hostName.Text = Global.NetworkPlay1Name;
        conectName.Text = Global.NetworkPlay2Name;

        //mission
        SpriteText LevelText = MissonGroup.transform.FindChild("Text_level").GetComponent<SpriteText>();
        SpriteText MapText = MissonGroup.transform.FindChild("Text_Map").GetComponent<SpriteText>();
        SpriteText MapNo = MissonGroup.transform.FindChild("Text_num").GetComponent<SpriteText>();

        LevelText.Text = DataTables.GetTextDataByID(422);
        MapText.Text = DataTables.GetTextDataByID(399);
        // SELECT_MISSION_INDEX counts from 0, so index 0 is shown as 1.
        MapNo.Text = (SELECT_MISSION_INDEX + 1).ToString();

        // The lock badge shows only when the server was started with a non-empty password, as
        // recorded in m_lastEffectPassword by StartMulitHost.
        if (m_lastEffectPassword != null && m_lastEffectPassword != string.Empty)
        {
            GoldBonus.gameObject.SetActive(true);
            GoldBonus.SetState(0);
            GoldBonus.Hide(false);
        }
        else
        {
            GoldBonus.Hide(true);
        }

        // Start button states other than these three leave the panel as set above.
        switch (m_StartButtonState)
        {
            // Waiting for a player: the second bar shows the waiting text and the lock icon, the
            // kick button is hidden, and blinking restarts from now.
            case StartButtonState.MULIT_DONE:
                Hoest_Butone.SetActive(true);
                namePlayer1.SetActive(true);
                namePlayer2.SetActive(true);
                Hosting.SetActive(false);
                conectName.Text = DataTables.GetTextDataByID(326);
                LockIcon.Hide(false);
                GoldBonus.controlIsEnabled = false;
                kick.Hide(true);
                m_needUpdateHostWaiting = true;
                m_lastUpdateHostWaitingTime = Time.time;
                break;
            // The second bar is hidden and blinking stops.
            case StartButtonState.MULIT_CHANCEL:
                Hoest_Butone.SetActive(true);
                namePlayer1.SetActive(true);
                namePlayer2.SetActive(false);    
                m_needUpdateHostWaiting = false;
                break;
            // A player has joined. Only the server side may kick, so a client never sees the
            // button. Blinking stops and the name label is made visible again in case it was left
            // hidden mid-blink.
            case StartButtonState.MULIT_START:
                namePlayer1.SetActive(true);
                namePlayer2.SetActive(true);
                Hoest_Butone.SetActive(true);
                LockIcon.Hide(true);
                if (Network.isServer)
                {
                    kick.Hide(false);
                }
                else
                {
                    kick.Hide(true);
                }

                m_needUpdateHostWaiting = false;
                conectName.Hide(false);
                break;
        }
    }

    /// <summary>
    /// The naming menu to hide depends on the mode: m_SM_Naming for WAN and m_SM_LanNaming for LAN.
    /// </summary>
    void HideInputPasswordLastMenu()
    {
        if (m_MultiState == MultiState.WAN)
        {
            PlayHideSubMenuAnimation(m_SM_Naming);
        }
        else if (m_MultiState == MultiState.LAN)
        {
            PlayHideSubMenuAnimation(m_SM_LanNaming);
        }
    }

    /// <summary>
    /// The lock display is refreshed before the naming menu is shown again, so it reflects any
    /// password just set or cleared.
    /// </summary>
    void ShowInputPasswordLastMenu()
    {
        if (m_MultiState == MultiState.WAN)
        {
            UpdateWanLock();
            PlayShowSubMenuAnimation(m_SM_Naming);
        }
        else if (m_MultiState == MultiState.LAN)
        {
            UpdateLanLock();
            PlayShowSubMenuAnimation(m_SM_LanNaming);
        }
    }

    /// <summary>
    /// One menu serves both password entry and name search. m_isSearchName picks which title and
    /// which stored text fill the field.
    /// </summary>
    void ShowPassWordInputMenu()
    {
        HideInputPasswordLastMenu();
        PlayShowSubMenuAnimation(m_SM_Password);
        UITextField inputName = m_SM_Password.transform.FindChild("NameBar").GetComponent<UITextField>();
        SpriteText hintText = m_SM_Password.transform.FindChild("NameBar/Text_Incorrect").GetComponent<SpriteText>();
        SpriteText title = m_SM_Password.transform.FindChild("NameBar/Text_Title").GetComponent<SpriteText>();
        hintText.Hide(true);




        // Either branch leaves m_lastPasswordName equal to Global.RoomPassword, which is empty
        // when no room password is set.
        if (Global.RoomPassword == string.Empty)
        {
            m_lastPasswordName = string.Empty;
        }
        else
        {
            m_lastPasswordName = Global.RoomPassword;
        }


        //update
        if (m_isSearchName)
        {
            title.Text = DataTables.GetTextDataByID(366);
            inputName.Text = m_lastSearchName;
        }
        else
        {
            title.Text = DataTables.GetTextDataByID(344);
            inputName.Text = m_lastPasswordName;
        }

        // Focus clears the field, and commit either stores the text or restores the previous
        // value.
        inputName.AddFocusDelegate(InputPasswordGetFouces);
        inputName.AddCommitDelegate(InputPasswordLostFouces);
        inputName.SetValidationDelegate(InputValidator);
    }

    /// <summary>
    /// In search mode the flag is cleared and nothing else changes, so the naming menu is not
    /// reopened. In password mode the room password and join flag are reset and the naming menu
    /// comes back.
    /// </summary>
    void HidePassWordInputMenu()
    {
        PlayHideSubMenuAnimation(m_SM_Password);

        if (m_isSearchName)
        {
            // serach name just leave so
            m_isSearchName = false;
            return;
        }

        m_lastPasswordName = string.Empty;

        Global.RoomPassword = string.Empty;
        m_isJoinPassWord = false;
        ShowInputPasswordLastMenu();
    }

    /// <summary>
    /// Clearing the field on focus lets the user type fresh text. InputPasswordLostFouces restores
    /// the last value if the field is left empty.
    /// </summary>
    void InputPasswordGetFouces(UITextField field)
    {
        field.Text = string.Empty;
    }

    void InputPasswordLostFouces(IKeyFocusable control)
    {
        name = control.Content;

        // An empty commit restores the previous search name or password, depending on the mode,
        // instead of storing an empty value.
        if (name == null || name == string.Empty)
        {
            int insert = 0;

            if (m_isSearchName)
            {
                control.SetInputText(m_lastSearchName, ref insert);// 空值返回上一個值                                          
            }
            else
            {
                control.SetInputText(m_lastPasswordName, ref insert);// 空值返回上一個值  
            }
        }
        else
        {
            if (m_isSearchName)
            {
                m_lastSearchName = name;
            }
            else
            {
                m_lastPasswordName = name;
            }
        }
    }

    /// <summary>
    /// Handles three cases in order: a name search starts the search, host-side entry stores the
    /// room password, and a join attempt checks the typed password before connecting.
    /// </summary>
    void ConfimPassword()
    {
        PlayHideSubMenuAnimation(m_SM_Password);

        // in searching
        if (m_isSearchName)
        {
            StartGroupMapToSearchWaitting();
            StartNetworkSearch();
            Global.NetworkPlay2Name = m_lastInputName;
            m_isSearchName = false;
            return;
        }

        // Host side: the confirmed text becomes Global.RoomPassword, and the host panel is
        // refreshed so the lock badge and naming menu match it.
        if (m_isJoinPassWord == false)// in hoset menu
        {
            // success store the input password 
            Global.RoomPassword = m_lastPasswordName;
            ShowInputPasswordLastMenu();
            UpdateHosetSetUi();
        }
        else
        {
            // The comparison ignores letter case, because both sides are upper-cased. A wrong
            // password shows a message and no connection is attempted.
            if (m_lastPasswordName.ToUpper() == connectPassword.ToUpper())
            {
                StartSearchListToConnecting();

                if (m_MultiState == MultiState.LAN)
                {
                    Network.Connect(connectIP, connectPort, connectPassword);
                }
                else
                {
                    // For WAN the host is found again in the polled list by connectGUID. If no
                    // entry matches, no connection is attempted.
                    HostData[] data = MasterServer.PollHostList();
                    if (data != null)
                    {
                        for (int i = 0; i < data.Length; i++)
                        {
                            if (data[i].guid == connectGUID)
                            {
                                Network.Connect(data[i], connectPassword);
                            }
                        }
                    }
                }
            }
            else
            {
                ShowNetworkMessageMenu(DataTables.GetTextDataByID(336));
            }

            // The join flag is reset whether or not the password matched.
            m_isJoinPassWord = false;
        }


        m_isSearchName = false;
    }

    void ShowNetworkMessageMenu(string msg)
    {      
        SpriteText hintText = m_SM_MultiPlayerMessage.transform.FindChild("ResultStr").GetComponent<SpriteText>();
        hintText.Text = msg;
        PlayShowSubMenuAnimation(m_SM_MultiPlayerMessage);
    }

    void HideNetworkMessageMenu()
    {
        PlayHideSubMenuAnimation(m_SM_MultiPlayerMessage);
    }

    /// <summary>
    /// Returns false when the server cannot start, after an error message has been shown. Both
    /// modes allow MAX_NETWORK_PLAYER_NUM - 1 incoming connections, since the host is one of the
    /// players. LAN starts without NAT and upper-cases the password, while WAN uses NAT and keeps
    /// the password as typed.
    /// </summary>
    bool StartMulitHost()
    {
        if (m_MultiState == MultiState.LAN)
        {
            Network.incomingPassword = Global.RoomPassword.ToUpper();
            m_lastEffectPassword = Global.RoomPassword;
            NetworkConnectionError error = Network.InitializeServer(Global.MAX_NETWORK_PLAYER_NUM - 1, Global.GameListenPort, false);
            if (error == NetworkConnectionError.NoError)
            {
                // LAN hosts announce themselves by broadcast instead of registering with the
                // master server.
                StartLanBroadCasting();
            }
            else
            {
                ShowNetworkMessageMenu(DataTables.GetTextDataByID(369));
                return false;
            }
        }
        else if (m_MultiState == MultiState.WAN)
        {
            //Host the game so people can connect
            Network.incomingPassword = Global.RoomPassword;
            m_lastEffectPassword = Global.RoomPassword;
            NetworkConnectionError error = Network.InitializeServer(Global.MAX_NETWORK_PLAYER_NUM - 1, Global.GameListenPort, true);
            if (error == NetworkConnectionError.NoError)
            {
                MasterServer.updateRate = 0;

                // The registration comment carries the password and a value joined by '|'. Endless
                // games send the difficulty and mission games send the mission index. Mission
                // hosts also add MISSION plus the index to the game type, so a search for that
                // mission's type lists only those hosts.
                if (m_MultiType == MultiType.ENDLESS)
                {
                    MasterServer.RegisterHost(Global.GAMENAME + Global.VERSION, DataCache.CurrentPlayerInfo.GetPlayerName().ToUpper(),
                        (Global.RoomPassword + "|" + MultiDiffLeve));
                }
                else
                {
                    MasterServer.RegisterHost(Global.GAMENAME + Global.VERSION + "MISSION" + SELECT_MISSION_INDEX, DataCache.CurrentPlayerInfo.GetPlayerName().ToUpper(),
                        (Global.RoomPassword + "|" + SELECT_MISSION_INDEX));
                }

                Debug.Log("Global.GAMENAME:" + Global.GAMENAME + "Global.VERSION:" + Global.VERSION +
                    "PlayerNmae:" + DataCache.CurrentPlayerInfo.GetPlayerName().ToUpper());
            }
            else
            {
                ShowNetworkMessageMenu(DataTables.GetTextDataByID(369));
                return false;
            }
        }

        UpdateHosetSetUi();
        return true;
    }

    /// <summary>
    /// Tears down hosting or joining for either mode, closes player connections, hides the waiting
    /// overlay, and resets the start button to MULIT_DONE.
    /// </summary>
    void ChancelMulitHost()
    {
        DestroyNetworkPlayerTemp();
        //Shutting down the server
        if (m_MultiState == MultiState.LAN)
        {
            if (m_lanBS != null)
            {
                m_lanBS.StopAllLANFunction();
            }

            if (Network.isServer)
            {
                Global.LocalSerachServerInfoList.Clear();
            }
            else
            {
                Global.LocalSerachServerInfoList.Clear();
            }
            ClosePlayerNetWorkConnect();
        }
        else
        {
            // A server removes its registration from the master server, while a client only drops
            // its cached host list.
            if (Network.isServer)
            {
                MasterServer.UnregisterHost();
            }
            else
            {
                MasterServer.ClearHostList();
            }

            ClosePlayerNetWorkConnect();
        }

        HideWaittingMenu();
        ChangeStartButtonState(StartButtonState.MULIT_DONE);
    }

    /// <summary>
    /// The host panel is activated along with its Hosting overlay, so the message shows even if the
    /// panel was hidden.
    /// </summary>
    void ShowWaittingMenu(string waitStr)
    {
        GameObject Host_Waitting = m_MultiPlayer_Host.transform.FindChild("Hosting").gameObject;
        SpriteText str_Waitting = m_MultiPlayer_Host.transform.FindChild("Hosting/Text").GetComponent<SpriteText>();
        str_Waitting.Text = waitStr;
        m_MultiPlayer_Host.SetActive(true);
        Host_Waitting.SetActive(true);
    }

    void HideWaittingMenu()
    {
        GameObject Hoest_Waitting = m_MultiPlayer_Host.transform.FindChild("Hosting").gameObject;
        m_MultiPlayer_Host.SetActive(true);
        Hoest_Waitting.SetActive(false);
    }

    /// <summary>
    /// True only in the MULIT_CHANCEL state. This keeps the foreground input lock in place when
    /// sub-menus close.
    /// </summary>
    bool IsNeedStillLockInput()
    {
        if (m_StartButtonState == StartButtonState.MULIT_CHANCEL)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The search timer is reset to 8 before either branch, so LAN and WAN searches start from the
    /// same value.
    /// </summary>
    void StartNetworkSearch()
    {
        m_networkSearchTimer = 8f;

        if (m_MultiState == MultiState.LAN)
        {
            // The broadcast service is added to this object once and reused by later searches.
            if (m_lanBS == null)
            {
                m_lanBS = this.gameObject.AddComponent<LANBroadcastService>();
            }

            // clear list
            Global.LocalSerachServerInfoList.Clear();

            // Mission searches shift the broadcast port by the mission index, so only hosts of the
            // same mission are expected to answer. Endless searches turn the offset off.
            if (m_MultiType == MultiType.MISSSION)
            {
                m_lanBS.EnableMissionPortOffset(SELECT_MISSION_INDEX);
            }
            else
            {
                m_lanBS.DisableMissionPortOffset();
            }

            // Any earlier LAN activity is stopped before a new search broadcast starts. The found
            // and not-found callbacks are then attached to the service.
            m_lanBS.StopAllLANFunction();
            
            //Find LocalServer
            m_lanBS.StartSearchBroadCasting();
            m_lanBS.delWhenServerFound = OnFindLoaclServerOK;
            m_lanBS.delWhenServerMustStarted = OnFindLoaclServerNO;
        }
        else if (m_MultiState == MultiState.WAN)
        {
            //Find Serevr            
            MasterServer.ClearHostList();

            // A name search adds '|' and the upper-cased name to the requested game type.
            // Otherwise the type matches exactly what StartMulitHost registers for endless or
            // mission hosts.
            if (m_isSearchName)
            {
                if (m_MultiType == MultiType.ENDLESS)
                {
                    MasterServer.RequestHostList(Global.GAMENAME + Global.VERSION + "|" + m_lastSearchName.ToUpper());
                }
                else
                {
                    MasterServer.RequestHostList(Global.GAMENAME + Global.VERSION + "MISSION" + SELECT_MISSION_INDEX + "|" + m_lastSearchName.ToUpper());
                }
                Debug.Log("Global.GAMENAME:" + Global.GAMENAME + "Global.VERSION:" + Global.VERSION + "SearchName:" + m_lastSearchName.ToUpper());
            }
            else
            {
                if (m_MultiType == MultiType.ENDLESS)
                {
                    MasterServer.RequestHostList(Global.GAMENAME + Global.VERSION);
                }
                else
                {
                    MasterServer.RequestHostList(Global.GAMENAME + Global.VERSION + "MISSION" + SELECT_MISSION_INDEX);
                }

                Debug.Log("Global.GAMENAME:" + Global.GAMENAME + "Global.VERSION:" + Global.VERSION);
            }
        }
    }

    /// <summary>
    /// Turns the finished search into either a result list or a no-server message followed by
    /// ReturnGroup. For LAN the broadcast service is stopped in both cases.
    /// </summary>
    void CheckSearchReslut()
    {
        if (m_MultiState == MultiState.LAN)
        {
            if (Global.LocalSerachServerInfoList.Count > 0)
            {
                InitLanSearchList();
                StartWaittingToSearchList();
            }
            else
            {
                string noServer = DataTables.GetTextDataByID(327);
                ShowNetworkMessageMenu(noServer);
                ReturnGroup();
            }
            if (m_lanBS)
            {
                m_lanBS.StopAllLANFunction();
            }
        }
        else if (m_MultiState == MultiState.WAN)
        {
            // Any host returned by the master server counts as a result.
            if (MasterServer.PollHostList().Length > 0)
            {
                InitWanSearchList();
                StartWaittingToSearchList();
            }
            else
            {
                string noServer = DataTables.GetTextDataByID(327);
                ShowNetworkMessageMenu(noServer);
                ReturnGroup();
            }
        }
    }
    
    /// <summary>
    /// Builds one list row per found LAN server from a prefab chosen by game type. The list and the
    /// stored host data are cleared first, so rows do not pile up across searches.
    /// </summary>
    void InitLanSearchList()
    {
        GameObject GoSearchItem;
        
        if (m_MultiType == MultiType.ENDLESS)
        {
            GoSearchItem = Resources.Load("UI/SHOP/Item_Search") as GameObject;
        }
        else
        {
            GoSearchItem = Resources.Load("UI/SHOP/Item_Search_Scene3") as GameObject;
        }

        
        UIPanel SearchItem = m_MultiPlayer_Search.transform.FindChild("Items").GetComponent<UIPanel>();
        UIPanel SearchSlider = m_MultiPlayer_Search.transform.FindChild("Slider").GetComponent<UIPanel>();
        UIScrollList searchList = m_MultiPlayer_Search.transform.FindChild("Items/ScrollList").GetComponent<UIScrollList>();
        searchList.ClearList(true);
        SearchHostClear();
        for (int i = 0; i < Global.LocalSerachServerInfoList.Count; i++)
        {
            GameObject cloneItem = Instantiate(GoSearchItem) as GameObject;

            UIButton cl_pJoinButton = cloneItem.transform.FindChild("ButtonJoin").GetComponent<UIButton>();
            SpriteText cl_pJoinText = cloneItem.transform.FindChild("ButtonJoin/Text").GetComponent<SpriteText>();
            Transform cl_pDifficulty = cloneItem.transform.FindChild("Difficulty");
            PackedSprite cl_pLockState = cloneItem.transform.FindChild("Lock").GetComponent<PackedSprite>();
            PackedSprite cl_bad = cloneItem.transform.FindChild("Signal/Bad").GetComponent<PackedSprite>();
            PackedSprite cl_good = cloneItem.transform.FindChild("Signal/Good").GetComponent<PackedSprite>();
            PackedSprite cl_perfect = cloneItem.transform.FindChild("Signal/Perfect").GetComponent<PackedSprite>();
            SpriteText cl_pHostName = cloneItem.transform.FindChild("Text_Name").GetComponent<SpriteText>();

            // The join button carries the server as 'ip|port|difficulty|password'. The port is
            // this game's listen port, not a value reported by the server.
            string delegatStr = Global.LocalSerachServerInfoList[i].strIP +
                                "|" + Global.GameListenPort +
                                "|" + Global.LocalSerachServerInfoList[i].diffcult +
                                "|" + Global.LocalSerachServerInfoList[i].password;


            //server content pass deilgate by button
            cl_pJoinButton.ButtonStrParam = delegatStr;
            cl_pJoinText.Text = DataTables.GetTextDataByID(350);

            if (m_MultiType == MultiType.ENDLESS)
            {
                // Stars are shown for child indices up to and including diffcult. A difficulty of
                // 0 shows one star and 2 shows three.
                for (int j = 0; j < cl_pDifficulty.childCount; j++)
                {
                    Transform child = cl_pDifficulty.GetChild(j);
                    PackedSprite pSpriteStar = child.GetComponent<PackedSprite>();

                    if (j <= Global.LocalSerachServerInfoList[i].diffcult)
                    {
                        pSpriteStar.SetHideForScroll(false);
                    }
                    else
                    {
                        pSpriteStar.SetHideForScroll(true);
                    }
                }
            }
            else
            {
                SpriteText LevelText = cl_pDifficulty.FindChild("Text_level").GetComponent<SpriteText>();               
                SpriteText MapNo = cl_pDifficulty.FindChild("Text_num").GetComponent<SpriteText>();

                LevelText.Text = DataTables.GetTextDataByID(422);
                // For mission servers the diffcult field holds the mission index, shown counting
                // from 1.
                MapNo.Text = (Global.LocalSerachServerInfoList[i].diffcult + 1).ToString();// use dif to pass mission index
            }
            cl_pHostName.Text = Global.LocalSerachServerInfoList[i].hostName;

            // The lock icon marks servers that reported a non-empty password.
            if (Global.LocalSerachServerInfoList[i].password != string.Empty)
            {
                cl_pLockState.SetHideForScroll(false);
            }
            else
            {
                cl_pLockState.SetHideForScroll(true);
            }

            // A ping to each server is started and kept in m_searchPlayerPingList, in the same
            // order as the list rows.
            Ping Signal = new Ping(Global.LocalSerachServerInfoList[i].strIP);

            m_searchPlayerPingList.Add(Signal);
            
            // Each row starts with only the lowest signal icon visible.
            cl_bad.SetHideForScroll(false);
            cl_good.SetHideForScroll(true);
            cl_perfect.SetHideForScroll(true);

            searchList.AddItem(cloneItem);
        }
    }
}
