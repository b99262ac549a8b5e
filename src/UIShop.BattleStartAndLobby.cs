/*
 * Drives the shop screen's flow from its menu panels to a battle. Button handlers move the
 * NextState panel state machine forward and back, choose a single, mission or LAN/WAN multiplayer
 * path, and end by loading a scene. A single battle passes an energy check and an optional
 * battle-point warning, then either sends a server request whose reply supplies a battle key or
 * loads the scene directly. The multiplayer handlers fill the LAN or WAN naming submenu and keep
 * its difficulty and lock indicators in step with MultiDiffLeve and Global.RoomPassword. For WAN
 * they also build a server list whose pipe-separated records configure the master server and NAT
 * facilitator. Skill equipping uses the same split between a server request and a local PlayerInfo
 * update, then refreshes the skill buttons.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using LitJson;

public partial class UIShop : MonoBehaviour {

    #region Button Fuction

    void ChangeSingleDiffTo4()
    {
        // Difficulty levels are zero-based, so the fourth button stores 3 and the fifth stores 4.
        SingleDiffLeve = 3;
        UpdateSingleDiffUi();
    }

    void ChangeSingleDiffTo5()
    {
        SingleDiffLeve = 4;
        UpdateSingleDiffUi();
    }

    /// <summary>
    /// Shows the multiplayer difficulty on the given submenu root. The label uses text ID 316 +
    /// MultiDiffLeve, so levels 0..4 map to IDs 316..320. Buttons 1 through level+1 get state 0 and
    /// the rest get state 1. For example, level 2 puts Button1–3 in state 0 and Button4–5 in state
    /// 1. A level outside 0..4 updates the label but leaves every button unchanged.
    /// </summary>
    void UpdateMultiDiffUi(GameObject uiGameobj)
    {
        // A null root (the submenu is not assigned) returns before any child lookup.
        if(uiGameobj == null)return;
       SpriteText hardness = uiGameobj.transform.FindChild("Buttons/Text_Difficulty").GetComponent<SpriteText>();
        hardness.Text = DataTables.GetTextDataByID(316 + MultiDiffLeve);
        UIRadioBtn ui1 = uiGameobj.transform.FindChild("Buttons/Button1").GetComponent<UIRadioBtn>();
        UIRadioBtn ui2 = uiGameobj.transform.FindChild("Buttons/Button2").GetComponent<UIRadioBtn>();
        UIRadioBtn ui3 = uiGameobj.transform.FindChild("Buttons/Button3").GetComponent<UIRadioBtn>();
        UIRadioBtn ui4 = uiGameobj.transform.FindChild("Buttons/Button4").GetComponent<UIRadioBtn>();
        UIRadioBtn ui5 = uiGameobj.transform.FindChild("Buttons/Button5").GetComponent<UIRadioBtn>();
        switch(MultiDiffLeve)
        {
        case 0:
            ui1.SetState(0);
            ui2.SetState(1);
            ui3.SetState(1);
            ui4.SetState(1);
            ui5.SetState(1);
            break;
        case 1:
            ui1.SetState(0);
            ui2.SetState(0);
            ui3.SetState(1);
            ui4.SetState(1);
            ui5.SetState(1);
            break;
        case 2:
            ui1.SetState(0);
            ui2.SetState(0);
            ui3.SetState(0);
            ui4.SetState(1);
            ui5.SetState(1);
            break;
        case 3:
            ui1.SetState(0);
            ui2.SetState(0);
            ui3.SetState(0);
            ui4.SetState(0);
            ui5.SetState(1);
            break;
        case 4:
            ui1.SetState(0);
            ui2.SetState(0);
            ui3.SetState(0);
            ui4.SetState(0);
            ui5.SetState(0);
            break;
        }
    }

    /// <summary>
    /// Only the submenu for the current network mode is refreshed. With m_MultiState set to neither
    /// LAN nor WAN, nothing is updated.
    /// </summary>
    void ChangeMultiDiffUi()
    {
        if (m_MultiState == MultiState.LAN)
        {
            UpdateMultiDiffUi(m_SM_LanNaming);
        }
        else if(m_MultiState == MultiState.WAN)
        {
            UpdateMultiDiffUi(m_SM_Naming);
        }
    }

    void ChangeMultiDiffTo1()
    {
        MultiDiffLeve = 0;
        ChangeMultiDiffUi();
    }

    void ChangeMultiDiffTo2()
    {
        MultiDiffLeve = 1;
        ChangeMultiDiffUi();
    }

    void ChangeMultiDiffTo3()
    {
        MultiDiffLeve = 2;
        ChangeMultiDiffUi();
    }

    void ChangeMultiDiffTo4()
    {
        MultiDiffLeve = 3;
        ChangeMultiDiffUi();
    }

    void ChangeMultiDiffTo5()
    {
        MultiDiffLeve = 4;
        ChangeMultiDiffUi();
    }
    /// <summary>
    /// 动画播放的方法
    /// </summary>
    void playGroup1To2Anim()
	{
		// The character slide starts only once the background alpha animation has finished. If it
		// has not, the call does nothing and the slide is not queued.
		if (m_menuBG.AnimateAlphaFinish) 
		{			
			Color starColor = m_menuBGColor;
			Color endColor = Color.black;	
			
			// Moves m_selectCharacter linearly from its start position to its end position over
			// 0.5 seconds.
			AnimatePosition.Do(m_selectCharacter,EZAnimation.ANIM_MODE.FromTo,m_selectCharacterStarPos,m_selectCharacterEndPos,EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear),0.5f);
		}
	}
	/// <summary>
    /// 风格2转到模式1的动画
	/// </summary>
	void playGroup2To1Anim()
	{		
		if (m_menuBG.AnimateAlphaFinish) 
		{			
			Color starColor = Color.black;
			Color endColor = m_menuBGColor;
			
			// The reverse of playGroup1To2Anim: the slide runs from the end position back to the
			// start position.
			AnimatePosition.Do(m_selectCharacter,EZAnimation.ANIM_MODE.FromTo,m_selectCharacterEndPos,m_selectCharacterStarPos,EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear),0.5f);
		}		
	}

	void NextGroupMapToGame()
	{
		GoToSinglePlayUI();
	}

	void NextGroup()
	{
		// Forward navigation is ignored while a panel or tab animation is still pending, so a
		// double press cannot skip a panel mid-transition.
		if(m_IsNeedPlayPanelAnim)return;
		if(m_IsNeedCheckTapAnim)return;
		// NextState names the transition the next forward press will take. Leaving the shop or
		// skill panel moves to the map panel, and a press on the map panel starts the selected
		// game mode.
		switch(NextState)
		{
		case PanelGroupState.GROUP_SHOP:							StarGroupShopToMap();  				NextState = PanelGroupState.GROUP_SKILL_TO_MAP; 		break;
		case PanelGroupState.GROUP_SHOP_TO_SKILL:					StarGroupSkillToMap();  			NextState = PanelGroupState.GROUP_SKILL_TO_MAP; 		break;
		case PanelGroupState.GROUP_SKILL_TO_MAP:					NextGroupMapToGame();																		break;
		case PanelGroupState.GROUP_MAP_TO_EQUIP_TURRET:																											break;
		}
	}

	void ReturnToMainMenu()
	{
		// Network connections are closed before OnExit and the scene load, so nothing from the
		// lobby stays open into the character scene.
		CloseAllNetWorkConnect();
		OnExit();
		Global.LoadScene(Global.CharacterSceneName,UIShop.TapState.WEAPON);
	}			

	/// <summary>
	/// Back navigation plays the reverse transition for the current NextState and sets the state
	/// that back lands on. Most panels return to the map (GROUP_SKILL_TO_MAP) or the shop. Back
	/// from the shop leaves the scene. GROUP_HOST_WAITTING_TO_HOST_ROOM does nothing, so back is
	/// inert in that state.
	/// </summary>
	void ReturnGroup()
	{
		switch(NextState)
		{
		case PanelGroupState.GROUP_SHOP:							ReturnToMainMenu();  																		break;
		case PanelGroupState.GROUP_SHOP_TO_SKILL:					StarGroupSkillToShop();  			NextState = PanelGroupState.GROUP_SHOP;					break;
		case PanelGroupState.GROUP_SKILL_TO_MAP:					StartGroupMapToShop();  			NextState = PanelGroupState.GROUP_SHOP; 				break;
		case PanelGroupState.GROUP_MAP_TO_EQUIP_TURRET:		StarGroupFacilityToShop(); 				NextState = PanelGroupState.GROUP_SHOP; 				break;
		case PanelGroupState.GROUP_MAP_TO_SINGLE_SELECT_DIFFICUTY: 	StartGroupSingleSelectDifficutyToMap(); NextState = PanelGroupState.GROUP_SKILL_TO_MAP; 		break; 
		case PanelGroupState.GROUP_MAP_TO_HOST_SET:				 	StartGroupHostSetToMap(); 				NextState = PanelGroupState.GROUP_SKILL_TO_MAP; 		break;
		case PanelGroupState.GROUP_MAP_TO_SERACH_WAITTING:		 	StartGroupSearchWaittingToMap(); 		NextState = PanelGroupState.GROUP_SKILL_TO_MAP; 		break;
		case PanelGroupState.GROUP_SERACH_WAITTING_TO_SEARCH_LIST:	StartSearchListToMap(); 				NextState = PanelGroupState.GROUP_SKILL_TO_MAP; 		break;
		case PanelGroupState.GROUP_SEARCH_LIST_TO_CONNECTING :	 	StartWaittingToSearchList(); 			NextState = PanelGroupState.GROUP_SERACH_WAITTING_TO_SEARCH_LIST;   break;
		// Leaving the host room also destroys the temporary network player object, on top of the
		// same panel animation used when leaving host setup.
		case PanelGroupState.GROUP_SEARCH_LIST_TO_HOST_ROOM:	 	StartGroupHostSetToMap(); 				DestroyNetworkPlayerTemp();NextState = PanelGroupState.GROUP_SKILL_TO_MAP; 		break;
		case PanelGroupState.GROUP_HOST_WAITTING_TO_HOST_ROOM:														break;
		case PanelGroupState.GROUP_MAP_TO_MISSON_SELECT: 			StartGroupMissionSelectToMap(); 		NextState = PanelGroupState.GROUP_SKILL_TO_MAP; 	break;
		}
	}
	
    void GroupToEquipTurret() {
        StartGroupMapToEquipTurret();
        NextState = PanelGroupState.GROUP_MAP_TO_EQUIP_TURRET;
        ChangeStartButtonState(StartButtonState.SINGLE_START);
    }
	
    void GroupToSingleSelectDifficuty() {
        StartGroupMapToSingleSelectDifficuty();
        NextState = PanelGroupState.GROUP_MAP_TO_SINGLE_SELECT_DIFFICUTY;
        ChangeStartButtonState(StartButtonState.SINGLE_START);
    }
	
    void GroupToMissionSelect() {
        StartGroupMapToMissionSelect();
        NextState = PanelGroupState.GROUP_MAP_TO_MISSON_SELECT;
        ChangeStartButtonState(StartButtonState.MISSION_SELECT_START);
    }
	
    /// <summary>
    /// The stored state decides what PressStartButton does later. Here only the multiplayer states
    /// change the group start button's visibility.
    /// </summary>
    void ChangeStartButtonState(StartButtonState newState) {
        m_StartButtonState = newState;
		
        switch(newState)
        {
        case StartButtonState.SINGLE_START:		break;
        case StartButtonState.MULIT_START:	
		
            // In MULIT_START only the host sees the start button, because only the server can
            // launch the networked game.
            if (Network.isServer) 
            {
                ShowGroupStartButton();
            } 
            else 
            {
                HideGroupStartButton();
            }
			
            break;
        case StartButtonState.MULIT_CHANCEL:	break;
        case StartButtonState.MULIT_DONE:
		
            HideGroupStartButton();
            break;
			
        case StartButtonState.MISSION_SELECT_START:
            break;
        }
    }

    /// <summary>
    /// Chooses the next panel by map type. A multiplayer map goes to difficulty selection. A single
    /// map goes to turret equipping when facilities are unlocked, or straight into the game when
    /// they are not. A mission map goes to mission selection.
    /// </summary>
    void GoToSinglePlayUI() {
		switch(m_MapSelectState)
		{
		case MapSelectState.MULTI_MAP_1:	
			GroupToSingleSelectDifficuty();	
			break;
		case MapSelectState.SINGLE_MAP_1:	
			if (isFacilitiesUnlock)
			{
				GroupToEquipTurret();
			}
			else
			{
				GoToSingleGame();
			}
			break;
		case MapSelectState.MISSION_MAP_1:	
			// Marks this mission run as single player. GoToMissionGame reads this flag to load the
			// mission scene locally instead of opening a LAN/WAN menu.
			m_IsMissionSingle = true;
			GroupToMissionSelect();			
			break;
		}
    }

    /// <summary>
    /// Launches a single-player game from the start button. A mission map has no case here and does
    /// nothing.
    /// </summary>
    void StartSinglePlay()
    {
		switch(m_MapSelectState)
		{
		case MapSelectState.MULTI_MAP_1:	
			GoToSinagleMap2Game();			
			break;
		case MapSelectState.SINGLE_MAP_1:	
			GoToSingleGame();
			break;
		}    
    }

    /// <summary>
    /// Used as the confirm callback of the low-energy dialogs. The panel transition runs only when
    /// the shop is not already the target, and the bank tab is then opened in either case.
    /// </summary>
    void GoToShop() {
        WarningDialog.Active.HideWarningDialog();
        HideSubMenu();
        if (NextState != PanelGroupState.GROUP_SHOP) {
            StartGroupMapToShop();
            NextState = PanelGroupState.GROUP_SHOP;
        }
        TapBank("2");
    }

    void PressStartButton() {
        // check energy
        int energy = DataCache.CurrentPlayerInfo.GetEnergy();
        // Every start button state passes this check first. For example, energy 3 against a wave
        // cost of 5 shows the warning, whose confirm goes to GoToShop, and the method returns
        // without starting.
        int requiredEnergy = Global.GetWaveEnergy(Global.SelectedWave);
        if (energy < requiredEnergy) {
            WarningDialog.Active.ShowWarningDialogType1(
                DataTables.GetTextDataByID(629), this, "GoToShop", string.Empty, "JoystickBackToMenu");
            return;
        }
			
        switch (m_StartButtonState) {

        case StartButtonState.SINGLE_START: {
			// OnExit runs before StartSinglePlay, and the master server connection is dropped
			// before play begins.
			OnExit();
            StartSinglePlay();
            RemoveAndCloseMasterServerConnect();
			
            UILoading.GAME_MODE = "Single";
			
            break;
        }
		
        case StartButtonState.MULIT_DONE: {
            StartMulitHost();
            break;
        }
		
        case StartButtonState.MULIT_CHANCEL: {
            ChancelMulitHost();
            break;
        }
		
        case StartButtonState.MULIT_START: {
            if (Network.isServer) {
                // The level loader is looked up by type in the scene. If none exists, the mode is
                // still recorded and the connection limit is still changed, but no load is
                // started.
                NetworkLevelLoad nConnect =(NetworkLevelLoad) GameObject.FindObjectOfType(typeof(NetworkLevelLoad));
                if(m_MultiState == MultiState.LAN)
                {
                    if (m_lanBS)
                    {
                        // LAN broadcasting is stopped so clients no longer discover this host once
                        // the game is launching.
                        m_lanBS.StopAllLANFunction();
                    }					
                    UILoading.GAME_MODE = "Mulit_Lan";
                }
                else if(m_MultiState == MultiState.WAN)
                {
                    UILoading.GAME_MODE = "Mulit_Wan";
                }

                RemoveAndCloseMasterServerConnect();
                // In Unity's legacy networking, -1 fixes the connection limit at the number of
                // currently open connections, so no new client can join while the game loads.
                Network.maxConnections = -1;

                if(nConnect)
                {
                    // Endless games load without extra data, while mission games pass the selected
                    // mission index to the loader.
                    if(m_MultiType == MultiType.ENDLESS)
                    {
                        nConnect.OnStartLoadNetWorkGame();
                    }
                    else
                    {
                        nConnect.OnStartLoadMissionNetWorkGame(SELECT_MISSION_INDEX);
                    }
                }
            } 
            else {
                // A client pressing start only gets a message, because starting the game belongs
                // to the host.
                ShowNetworkMessageMenu(DataTables.GetTextDataByID(337));
            }
            break;
        }
		
        case StartButtonState.MISSION_SELECT_START:
            GoToMissionGame();
            break;
        }
    }
	
    void GoToMissionGame() {
        // SELECT_MISSION_INDEX must be a valid row of Global.MissionData. Column 0 of that row is
        // the wave level the player must have reached. For example, needWave 10 against playerWave
        // 12 proceeds, and needWave 15 does nothing.
        if (SELECT_MISSION_INDEX >= 0 &&
            SELECT_MISSION_INDEX < Global.MissionData.GetLength(0)) {

            int playerWave = DataCache.CurrentPlayerInfo.GetWaveLevel();
            int needWave = Global.MissionData[SELECT_MISSION_INDEX, 0];
            if (needWave <= playerWave) {
                if (m_IsMissionSingle)
                {
                    // The index is also bounds-checked against Scene3Array, so a mission that has
                    // data but no scene entry is not loaded.
                    if(SELECT_MISSION_INDEX >= 0 &&
                        SELECT_MISSION_INDEX < Global.Scene3Array.Length)
                    {
                        UILoading.GAME_MODE = "Single";
                        Global.LoadScene(Global.Scene3Array[SELECT_MISSION_INDEX], UIShop.TapState.WEAPON);
                        OnExit();
                    }                    
                }
                else if(m_MultiState == MultiState.LAN)
                {
                        // NextState was set to the mission-select state by GroupToMissionSelect.
                        // PressLanButton therefore skips its mission redirect here and opens the
                        // naming submenu, which shows the mission panel.
                        PressLanButton();
                        UILoading.GAME_MODE = "Mulit_Lan";                    
                }
                else
                {
                        PressWanButton();
                        UILoading.GAME_MODE = "Mulit_Wan";
                }
            }
        }
    }

    void GoToSingleGame() {
        // Set by BattleStart while a network battle request is pending, so repeated presses cannot
        // send a second request.
        if (BattleStartIgnore) {
            return;
        }

        // The "new" flags for skills, facilities and equipment of the selected character are
        // cleared before leaving the shop.
        DataCache.CurrentPlayerInfo.ClearNewSkill(UICharacterSelect.SelectCharacterType);
        DataCache.CurrentPlayerInfo.ClearNewFacilities(UICharacterSelect.SelectCharacterType);
        DataCache.CurrentPlayerInfo.ClearNewEquip(UICharacterSelect.SelectCharacterType);
        OnExit();
        if (Cheat.IsCanSelectLevel) {
            Global.LoadScene(Global.LevelSelectSceneName, TapState.WEAPON);
        } else {
            WaveData wd = DataTables.GetWaveData(Global.SelectedWave);
            // If the wave's required battle point exceeds the character's, a warning is shown
            // whose confirm callback is BattleStart, so the player can still choose to proceed.
            if (wd.m_battlePoint > Global.GetBattlePoint(SelectCharacterType)) {
                WarningDialog.Active.ShowWarningDialogType1(
                    DataTables.GetTextDataByID(1036),
                    this,
                    "BattleStart",
                    string.Empty,
                    string.Empty);
            } else {
                BattleStart();
            }
        }
    }

    void BattleStart() {
        WarningDialog.Active.HideWarningDialog();

        // With network data, the scene loads only after the server replies through
        // BattleStartDone. Offline, the scene loads immediately.
        if (NetworkRequestUtils.UsingNetworkData) {
            BattleStartIgnore = true;
            NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_BattleStart,
                                               BattleStartDone,
                                               DataCache.CurrentUuid,
                                               Global.SelectedWave.ToString());
        } else {
            GoToBattleScene();
        }
    }

    /// <summary>
    /// A failed request or an empty reply changes nothing. A reply carrying battleTempKey stores
    /// the key and loads the battle. A "result" field containing "energy not enough" reopens the
    /// low-energy dialog. Any other reply is ignored.
    /// </summary>
    void BattleStartDone(bool done, string param, Dictionary<string, string> parameters) {
        if (!done) {
            return;
        }

        if (!string.IsNullOrEmpty(param)) {
            JsonData json = JsonMapper.ToObject(param);
            if (json.Keys.Contains("battleTempKey")) {
                Global.battleTempKey = json["battleTempKey"].ToString();
                GoToBattleScene();
            } else if (json.Keys.Contains("result") &&
                       json["result"].ToString().Contains("energy not enough")) {
                WarningDialog.Active.ShowWarningDialogType1(
                    DataTables.GetTextDataByID(629), this, "GoToShop", string.Empty, "JoystickBackToMenu");
            }
        }
    }

    void GoToBattleScene() {
        if (WarningDialog.Active != null) {
            WarningDialog.Active.gameObject.SetActive(false);
        }

        // The revive counter is reset so each battle starts with a fresh count.
        Global.reviveCount = 0;
        Global.LoadScene(Global.WaveName, UIShop.TapState.WEAPON);
    }

    /// <summary>
    /// The same preparation as GoToSingleGame for a multiplayer map played alone, without the
    /// level-select or battle-point checks.
    /// </summary>
    void GoToSinagleMap2Game() {
        DataCache.CurrentPlayerInfo.ClearNewSkill(UICharacterSelect.SelectCharacterType);
        DataCache.CurrentPlayerInfo.ClearNewFacilities(UICharacterSelect.SelectCharacterType);
        DataCache.CurrentPlayerInfo.ClearNewEquip(UICharacterSelect.SelectCharacterType);
        OnExit();
        Global.LoadScene2Level();
    }
	
    /// <summary>
    /// The lock indicator is in state 1 when Global.RoomPassword is null or empty and in state 0
    /// when a password is set.
    /// </summary>
    void UpdateLanLock() {
        UIRadioBtn radioState = m_SM_LanNaming.transform.FindChild("Lock").GetComponent<UIRadioBtn>();
        if (Global.RoomPassword == null || Global.RoomPassword == string.Empty) {
            radioState.SetState(1);
        }
        else {
            radioState.SetState(0);
        }
    }	
	
    void UpdateWanLock() {
        UIRadioBtn radioState = m_SM_Naming.transform.FindChild("Lock").GetComponent<UIRadioBtn>();
        if (Global.RoomPassword == null || Global.RoomPassword == string.Empty) {
            radioState.SetState(1);
        }
        else {
            radioState.SetState(0);
        }
    }	
	
    void PressLanButton()
    {
        // The mode is set first so that ChangeMultiDiffUi, StartLanBroadCasting and
        // GoToMissionGame all take the LAN branch afterwards.
        m_MultiState = MultiState.LAN;
        // On a mission map pressed from the map panel, the mission list is shown first.
        // GoToMissionGame calls back here once a mission is chosen.
        if (m_MapSelectState == MapSelectState.MISSION_MAP_1 &&
            NextState == PanelGroupState.GROUP_SKILL_TO_MAP) 
        {
            m_IsMissionSingle = false;
            GroupToMissionSelect();
            return;
        }

        PlayShowSubMenuAnimation(m_SM_LanNaming);

        string name = DataCache.CurrentPlayerInfo.GetPlayerName();
        if (name == null || name == string.Empty) {
            // Random.Range with int arguments excludes its maximum, so the generated name is
            // Player1 to Player9998, for example "Player427". It is saved at once so the name
            // persists.
            name = "Player" + Random.Range(1, 9999).ToString();
            DataCache.CurrentPlayerInfo.SetPlayerName(name);
        }

		// Kept so that InputNameLostFouces can restore this name when the field is committed
		// empty.
		m_lastInputName = name;
		
        //Get Text Input Field
        UITextField textField = m_SM_LanNaming.transform.FindChild("NameBar").GetComponent<UITextField>();
        SpriteText textField_title = m_SM_LanNaming.transform.FindChild("NameBar/Text_Title").GetComponent<SpriteText>();
        SpriteText host = m_SM_LanNaming.transform.FindChild("Button_Host/Text").GetComponent<SpriteText>();
        SpriteText search = m_SM_LanNaming.transform.FindChild("Button_Search/Text").GetComponent<SpriteText>();

        textField_title.Text = DataTables.GetTextDataByID(322);
        host.Text = DataTables.GetTextDataByID(323);
        search.Text = DataTables.GetTextDataByID(324);
		
        textField.Text = name;
        textField.AddFocusDelegate(InputNameGetFouces); //获取焦点
        textField.AddCommitDelegate(InputNameLostFouces);  //失去焦点
        textField.SetValidationDelegate(InputValidator);   //过滤器

        GameObject hostbutton = m_SM_LanNaming.transform.FindChild("Buttons").gameObject;
        GameObject mission = m_SM_LanNaming.transform.FindChild("Mission").gameObject;			
        SpriteText missionName = mission.transform.FindChild("Text_Mission").GetComponent<SpriteText>();
        SpriteText missionNum = mission.transform.FindChild("Text_num").GetComponent<SpriteText>();
        missionName.Text = DataTables.GetTextDataByID(422);
        // Shown one-based, so SELECT_MISSION_INDEX 0 is displayed as "1".
        missionNum.Text = (SELECT_MISSION_INDEX +1).ToString();
				
        // When the lobby was opened from mission select, the difficulty buttons are hidden and the
        // mission label is shown instead.
        if (m_panelGroupState == PanelGroupState.GROUP_MAP_TO_MISSON_SELECT) 
        {									
            hostbutton.SetActive(false);
            mission.SetActive(true);
        } 
        else 
        {            
            hostbutton.SetActive(true);
            mission.SetActive(false);
        }
        ChangeMultiDiffUi();
        UpdateLanLock();				
        m_subMenuStatus = SubMenuStatus.LAN_MENU;
    }
	
    /// <summary>
    /// Does nothing on a client or when no one is connected. Otherwise it closes the first
    /// connection with a disconnection notice.
    /// </summary>
    void PressRemovePlayerButton() {	
        if(Network.isServer && Network.connections.Length > 0)
        {
            // The flag is set before the connection is closed, so whatever reacts to the
            // disconnect can tell the host caused it.
            IsServerRemove = true;
            Network.CloseConnection(Network.connections[0], true);
            ChangeStartButtonState(StartButtonState.MULIT_DONE);

            UpdateHosetSetUi();
			
            DestroyNetworkPlayerTemp();
            // Broadcasting restarts so a new client can find the freed host.
            StartLanBroadCasting();
        }
    }
	
    void StartLanBroadCasting()
    {
        // Does nothing outside LAN mode. The broadcast component is added to this object on first
        // use and reused afterwards.
        if (m_MultiState == MultiState.LAN) {
            if (m_lanBS == null) {
                m_lanBS = this.gameObject.AddComponent<LANBroadcastService>();
            }
			
            // Mission games enable a port offset derived from the mission index, while endless
            // games disable it.
            if(m_MultiType == MultiType.MISSSION)
            {
                m_lanBS.EnableMissionPortOffset(SELECT_MISSION_INDEX);
            }
            else
            {
                m_lanBS.DisableMissionPortOffset();
            }
			
            // Any running LAN activity is stopped before announcing, so repeated calls do not
            // leave earlier broadcasts running.
            m_lanBS.StopAllLANFunction();
            m_lanBS.StartAnnounceBroadCasting();		
            m_lanBS.delWhenServerFound = OnFindLoaclServerOK;
            m_lanBS.delWhenServerMustStarted = OnFindLoaclServerNO;
        }
    }
    #region EZTextField Fuction
    void InputNameGetFouces(UITextField field)
    {
        // The field is emptied on focus for fresh typing. Commit then restores the previous name
        // if nothing was entered.
        field.Text = string.Empty;
    }
	
    void InputNameLostFouces(IKeyFocusable control)
    {
        // Stores the typed text in a local. An empty entry restores the previous name in the
        // control, and that previous name is what is saved below.
        string name = control.Content;
        if(name == null ||name == string.Empty)
        {
            int insert = 0;
            control.SetInputText(m_lastInputName, ref insert);
            name = m_lastInputName;
        }

        DataCache.CurrentPlayerInfo.SetPlayerName(name);	
    }	
    #endregion
	
    void PressWanButton()
    {
        m_MultiState = MultiState.WAN;
        // Mirrors PressLanButton for WAN: the mode is set first, and the mission list is shown
        // first for a mission map.
        if (m_MapSelectState == MapSelectState.MISSION_MAP_1 &&
            NextState == PanelGroupState.GROUP_SKILL_TO_MAP) 
        {
            m_IsMissionSingle = false;
            GroupToMissionSelect();
            return;
        }

	    PlayShowSubMenuAnimation(m_SM_Naming);

        string name = DataCache.CurrentPlayerInfo.GetPlayerName();
        if (name == null || name == string.Empty) {
            name = "Player" + Random.Range(1, 9999).ToString();
            DataCache.CurrentPlayerInfo.SetPlayerName(name);
        }
		
		m_lastInputName = name;
		
        //Get Text Input Field
        UITextField textField = m_SM_Naming.transform.FindChild("NameBar").GetComponent<UITextField>();
        SpriteText textField_title = m_SM_Naming.transform.FindChild("NameBar/Text_Title").GetComponent<SpriteText>();
        SpriteText host = m_SM_Naming.transform.FindChild("Button_Host/Text").GetComponent<SpriteText>();
        SpriteText search = m_SM_Naming.transform.FindChild("Button_Search/Text").GetComponent<SpriteText>();

        textField_title.Text = DataTables.GetTextDataByID(322);
        host.Text = DataTables.GetTextDataByID(323);
        search.Text = DataTables.GetTextDataByID(324);
		
        textField.Text = name;
        textField.AddFocusDelegate(InputNameGetFouces); //获取焦点
        textField.AddCommitDelegate(InputNameLostFouces);  //失去焦点
        textField.SetValidationDelegate(InputValidator);   //过滤器	

        GameObject hostbutton = m_SM_Naming.transform.FindChild("Buttons").gameObject;
        GameObject mission = m_SM_Naming.transform.FindChild("Mission").gameObject;			
        SpriteText missionName = mission.transform.FindChild("Text_Mission").GetComponent<SpriteText>();
        SpriteText missionNum = mission.transform.FindChild("Text_num").GetComponent<SpriteText>();
        missionName.Text = DataTables.GetTextDataByID(422);
        missionNum.Text = (SELECT_MISSION_INDEX +1).ToString();
				
        if (m_panelGroupState == PanelGroupState.GROUP_MAP_TO_MISSON_SELECT) 
        {									
            hostbutton.SetActive(false);
            mission.SetActive(true);
        } 
        else 
        {            
            hostbutton.SetActive(true);
            mission.SetActive(false);
        }
        // The server list is rebuilt before the difficulty and lock indicators are refreshed.
        InitWanServerList();
        ChangeMultiDiffUi();
        UpdateWanLock();				
        m_subMenuStatus = SubMenuStatus.WAN_MENU;
    }

    #region EZ TextField

    /// <summary>
    /// Removes every character that is not an ASCII letter or digit. For example, "Ab_1 c!" becomes
    /// "Ab1c".
    /// </summary>
    string InputValidator(UITextField field, string text)
    {
        text = Regex.Replace(text, "[^A-Za-z0-9]", string.Empty);
        return text;
    }
    #endregion

    /// <summary>
    /// Rebuilds the WAN server list from Global.ServerInfoList. Each record has six '|' fields:
    /// name, signal, master server IP, master port, facilitator IP and facilitator port.
    /// </summary>
    void InitWanServerList() {
        UIScrollList scrollList = m_SM_Naming.transform.FindChild("ScrollList").GetComponent<UIScrollList>();
        GameObject itemPrefab = (GameObject)Resources.Load("UI/SHOP/Item_Sever");
        scrollList.ClearList(true);
		
        // With an empty list, a default record built from the Global master and facilitator
        // settings is added, so there is always one entry to choose.
        if (Global.ServerInfoList.Count <= 0) {
            string defaultServer = "Server1|0|" + Global.MasterServerIp + "|" + Global.MasterServerPort + "|" + Global.FacilitatorServerIp + "|" + Global.FacilitatorServerPort;
            Global.ServerInfoList.Add(defaultServer);
        }
		
        bool bInitSelectServer = false;
		
        int itemCount = 0;
		
        for (var i = 0; i < Global.ServerInfoList.Count; i++) {
            GameObject item = (GameObject)Instantiate(itemPrefab);
            UIButton btn_click = item.transform.FindChild("Button").GetComponent<UIButton>();
            PackedSprite checkmark = item.transform.FindChild("CheckMark").GetComponent<PackedSprite>();
			
            PackedSprite signal_bad = item.transform.FindChild("Signal/Bad").GetComponent<PackedSprite>();
            PackedSprite signal_good = item.transform.FindChild("Signal/Good").GetComponent<PackedSprite>();
            PackedSprite signal_perfect = item.transform.FindChild("Signal/Perfect").GetComponent<PackedSprite>();
			
            SpriteText name = item.transform.FindChild("Text").GetComponent<SpriteText>();
			
            string[] temp = Global.ServerInfoList[i].Split('|');
            // Records without exactly six fields are skipped. itemCount counts only the rows
            // added, so ButtonParam is the row's position in the scroll list.
            if (temp.Length == 6) {
                btn_click.ButtonStrParam = Global.ServerInfoList[i];
                btn_click.ButtonParam = itemCount;
                string serverName = temp[0];
                // A non-numeric signal field makes int.Parse throw and stops the rebuild.
                int serverSignal = int.Parse(temp[1]);
				
                // The previously selected record is re-applied to the network settings while the
                // list is rebuilt.
                if (m_lastSelectServer == i) {
                    SetMasterServerInfo(Global.ServerInfoList[i]);
                }
				
                // Signal 0 shows the perfect icon, 1 the good icon and 2 the bad icon. Any other
                // value leaves the icons as they are in the prefab.
                switch (serverSignal) {
                case 0:
                    signal_perfect.SetHideForScroll(false);
                    signal_good.SetHideForScroll(true);
                    signal_bad.SetHideForScroll(true);
                    break;
                case 1:
                    signal_perfect.SetHideForScroll(true);
                    signal_good.SetHideForScroll(false);
                    signal_bad.SetHideForScroll(true);
                    break;
                case 2:
                    signal_perfect.SetHideForScroll(true);
                    signal_good.SetHideForScroll(true);
                    signal_bad.SetHideForScroll(false);
                    break;
                }				
                if (m_lastSelectServer == i) {
                    checkmark.SetHideForScroll(false);
                    bInitSelectServer = true;
                } else {
                    checkmark.SetHideForScroll(true);
                }
				
                name.Text = serverName;
				
                scrollList.AddItem(item);
                itemCount++;
            }
        }
    }

    /// <summary>
    /// Called with a row's stored record and index. Only the row at indexParam keeps its checkmark,
    /// becomes m_lastSelectServer and has its record applied. An out-of-range index hides every
    /// checkmark and applies nothing.
    /// </summary>
    public void ChangeMasterServer(string strParam, int indexParam)
    {
        UIScrollList scrollList = m_SM_Naming.transform.FindChild("ScrollList").GetComponent<UIScrollList>();
        if (scrollList)
        {
            for (int i = 0; i < scrollList.Count; i++)
            {
                IUIListObject item = scrollList.GetItem(i);
                if (item != null)
                {
                    PackedSprite checkmark = item.transform.FindChild("CheckMark").GetComponent<PackedSprite>();
                    if (i == indexParam)
                    {
                        m_lastSelectServer = i;
                        checkmark.SetHideForScroll(false);
                        SetMasterServerInfo(strParam);
                    }
                    else
                    {
                        checkmark.SetHideForScroll(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Null or malformed records (not six fields) are ignored. For example, "A|1|h1|100|h2|200"
    /// sets the master server to h1:100, the NAT facilitator to h2:200 and ServerName to "A". The
    /// signal field is parsed but not applied.
    /// </summary>
    void SetMasterServerInfo(string info)
    {
        if (info != null)
        {
            string[] temp = info.Split('|');
            if (temp.Length == 6)
            {
                string name = temp[0];
                int isignal = (int)(int.Parse(temp[1]));
                string masterservername = temp[2];
                int masterserverport = (int)(int.Parse(temp[3]));
                string facilityServerName = temp[4];
                int facilityServerPort = (int)(int.Parse(temp[5]));

                MasterServer.ipAddress = masterservername;
                MasterServer.port = masterserverport;

                Network.natFacilitatorIP = facilityServerName;
                Network.natFacilitatorPort = facilityServerPort;

                Global.ServerName = name;
            }
        }
    }

    void HideSubmenuNameing()
    {
        PlayHideSubMenuAnimation(m_SM_Naming);
        m_subMenuStatus = SubMenuStatus.NONE;
    }

    void HideSubmenuLanNameing()
    {
        PlayHideSubMenuAnimation(m_SM_LanNaming);
        m_subMenuStatus = SubMenuStatus.NONE;
    }

    /// <summary>
    /// With network data the server does the equipping and EquipSkillDone applies its reply.
    /// Offline, PlayerInfo is changed directly.
    /// </summary>
    void EquipSkill(string name) {
        if (NetworkRequestUtils.UsingNetworkData) {
            NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_EquipSkill,
                                               EquipSkillDone,
                                               DataCache.CurrentUuid,
                                               m_CurSelectSkillIndex.ToString(),
                                               name);
        } else {
            EquipSkillDoneJoystick(name);
            int equippedSkillCount = DataCache.CurrentPlayerInfo.GetEquippedSkillCount();
            // An index inside the equipped list replaces that slot, and any other index appends.
            // For example, with 2 equipped skills, index 1 replaces and index 2 appends.
            if (m_CurSelectSkillIndex < equippedSkillCount) {
                DataCache.CurrentPlayerInfo.SetEquippedSkill(m_CurSelectSkillIndex, name);
            } else {
                DataCache.CurrentPlayerInfo.AddEquippedSkill(name);
            }

            EquipSkillDoneRefresh();
        }
    }

    void EquipSkillDone(bool done, string param, Dictionary<string, string> parameters) {
        if (!done) {
            return;
        }

        if (!string.IsNullOrEmpty(param)) {
            JsonData json = JsonMapper.ToObject(param);

            // The skill name is read from the request parameters rather than the reply, and the
            // player info is then replaced from the server JSON.
            string skillName = parameters["skillName"];
            EquipSkillDoneJoystick(skillName);

            NetworkRequestUtils.Active.SetPlayerInfoFromJson(json);
            EquipSkillDoneRefresh();
        }
    }

    void EquipSkillDoneJoystick(string skillName) {
    }

    /// <summary>
    /// The equip limit is Global.MAX_EQUIPPED_SKILL, reduced by one while the extra slot is locked.
    /// For example, with a maximum of 3, a locked slot and 1 skill equipped, selection moves on to
    /// slot m_CurSelectSkillIndex + 1. Once the limit is reached, the selection stays where it is.
    /// </summary>
    void EquipSkillDoneRefresh() {
        int equippedSkillCount = DataCache.CurrentPlayerInfo.GetEquippedSkillCount();
        int maxEquppiedSkill = Global.MAX_EQUIPPED_SKILL;
        if (!DataCache.CurrentPlayerInfo.IsSkillSlotUnlock()) {
            maxEquppiedSkill--;
        }

        if (equippedSkillCount < maxEquppiedSkill) {
            SetSelectSkillActiveButton(m_CurSelectSkillIndex + 1);
        }

        UpdateSelectSkillAllButton();
    }
    #endregion
}
