/*
 * Runs the startup sequence as a state machine. Awake flags screens that are too small on devices,
 * Start shows a black logo and enters either CHECK_DEVICE or GAME_LOGO, and Update counts down a
 * shared timer and calls the handler for the current state. Each handler sets itself up once in
 * sub-state INIT and then waits in UPDATE or OVER; ChangeState resets the sub-state to INIT. The
 * main path runs GAME_LOGO, CHECK_LISTENER (login or local data load), ANNOUNCEMENT when there are
 * announcements, CHECK_USERNAME, and finally GOTO_GAME, which picks the next scene and loads the
 * loading scene. Button callbacks and the network reply drive the states whose UPDATE step is
 * empty.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

public class Movies : MonoBehaviour {

    public enum GameLogoState
    {
        CHECK_DEVICE,
        SP_LOGO,
        SOUND_LOGO,
        VIDEO_PLAY,
        GAME_LOGO,
        CHECK_LISTENER,
        GOTO_GAME,
		ANNOUNCEMENT,
		CHECK_USERNAME,
    }

    public enum GameLogoSubState
    {
        INIT,
        UPDATE,
        OVER,
    }

    /// <summary>
    /// Set by StartMovie; VIDEO_PLAY does not advance until it is true.
    /// </summary>
    public bool isPlayed = false;
    public bool isErrorDevice = false;
    /// <summary>
    /// Only selects which of two error texts Start shows for a flagged device.
    /// </summary>
    public bool isNotNvidia = false;

    /// <summary>
    /// Shared countdown in seconds, decreased every frame by Update whatever the state; each
    /// handler sets it in INIT and waits for it to drop below zero.
    /// </summary>
    private float time = 0;
    public GameObject m_bg = null;
	private GameObject m_bgObject = null;
    public SpriteText m_errorInfo = null;

    public GameLogoState m_state;
    public GameLogoSubState m_subState;

    public UIGameLogo m_uiGameLogo;
	
	public GameObject m_annoucementPrefab;
	private GameObject m_annoucement;
	public GameObject m_annoucementItem;

	public GameObject m_userNamePrefab;
	private GameObject m_userName;
	
	void Awake()
	{
        // Editors skip the size check; on any other platform a width under 750 or height under 450
        // marks the device as unsupported, e.g. a 720x1280 portrait screen fails on width.
        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
        {
        }
        else
        {
            if (Screen.width < 750 || Screen.height < 450)
            {
                isErrorDevice = true;
            }
        }
	}
	
	void Start () 
    {
        // Requires a scene object named "UIGameLogo"; without it the next line throws.
        GameObject uiGameLogo = GameObject.Find("UIGameLogo");
        m_uiGameLogo = uiGameLogo.GetComponent<UIGameLogo>();
        
        //For the start is black, we don't need logo.
        m_uiGameLogo.ChangeLogoToBlackLogo();
        
        if (m_errorInfo)
        {
            if (isErrorDevice)
            {
                // Language detection runs first so the error text below is looked up in the
                // detected language.
                UIGameLogo.InitLanguageType();

                if (isNotNvidia)
                {
                    m_errorInfo.Text = DataTables.GetTextDataByID(378, UIGameLogo.LanguageType);
                }
                else
                {
                    m_errorInfo.Text = DataTables.GetTextDataByID(265, UIGameLogo.LanguageType);
                }

                m_errorInfo.Hide(false);
                // Input is ignored for the first second, so a press still held at startup does not
                // quit immediately.
                time = 1.0f;
            }
            else
            {
                m_errorInfo.Hide(true);
            }
        }

        if (WarningDialog.Active)
        {
            WarningDialog.Active.HideWarningDialog();
        }
        
        if (isErrorDevice)
        {
            // An unsupported device never leaves CHECK_DEVICE; its only way out is quitting on a
            // press.
            ChangeState(GameLogoState.CHECK_DEVICE);
        }
        else
        {
            ChangeState(GameLogoState.GAME_LOGO);
        }

	    Global.RuntimeFlag = true;
    }

	void Update () 
    {
        // The decrement happens before dispatch, so a handler that sets time in INIT sees it
        // reduced from the next frame on.
        time -= Time.deltaTime;

		switch (m_state)
		{
            case GameLogoState.CHECK_DEVICE:
                ProcessCheckErrorDevice();
                break;

            case GameLogoState.SP_LOGO:
                ProcessSpLogo();
                break;

            case GameLogoState.SOUND_LOGO:
                ProcessSoundLogo();
                break;

            case GameLogoState.VIDEO_PLAY:
                ProcessVideoPlay();
                break;

            case GameLogoState.GAME_LOGO:
                ProcessGameLogo();
                break;
            
            case GameLogoState.CHECK_LISTENER:
                ProcessCheckListener();
                break;
            
            case GameLogoState.GOTO_GAME:
                ProcessGotoGame();
                break;
			
			case GameLogoState.ANNOUNCEMENT:
				ProcessAnnouncement();
				break;
			
			case GameLogoState.CHECK_USERNAME:
				ProcessCheckUserName();
				break;
        }
	}

    /// <summary>
    /// Called from inside a handler during Update, so the new state's INIT runs on the following
    /// frame.
    /// </summary>
    private void ChangeState(GameLogoState state)
    {
        m_state = state;
        m_subState = GameLogoSubState.INIT;
    }

    private void ProcessCheckErrorDevice()
    {
        if (time < 0)
        {
            // Only active after the one-second delay set in Start; any press of input 0 then quits
            // the application.
            if (GameInput.OnPressed(0))
            {
                Application.Quit();
            }
        }
    }

    private void ProcessSpLogo()
    {
        switch (m_subState)
        {
            case GameLogoSubState.INIT:
                //Play the Sp-logo for 2 seconds.
                time = 2.0f;
                m_subState = GameLogoSubState.UPDATE;
                break;

            case GameLogoSubState.UPDATE:
                if (time < 0)
                {
                    ChangeState(GameLogoState.GAME_LOGO);
                }
                break;
        }
    }

    private void ProcessSoundLogo()
    {
        switch (m_subState)
        {
            case GameLogoSubState.INIT:
                //Play the sound-logo for 3 seconds.
                time = 3.0f;
                m_subState = GameLogoSubState.UPDATE;

                //Show the sound logo.
                m_uiGameLogo.ChangeLogoToSoundLogo();
                break;

            case GameLogoSubState.UPDATE:
                if (time < 0)
                {
                    m_uiGameLogo.ChangeLogoToBlackLogo();
                    ChangeState(GameLogoState.VIDEO_PLAY);
                }
                break;
        }
    }

    private void ProcessVideoPlay()
    {
        switch (m_subState)
        {
            case GameLogoSubState.INIT:
                //Play the movie.
                //NOTE: We can't get the duration of the movie by .duration and .frame especially in webgl
                time = 0.5f;
                m_subState = GameLogoSubState.UPDATE;

                StartMovie();
                break;

            case GameLogoSubState.UPDATE:
                // Non-mobile platforms set isPlayed at once in StartMovie, so for them this waits
                // just the 0.5 seconds.
                if (isPlayed && time < 0)
                {
                    ChangeState(GameLogoState.GAME_LOGO);
                }
                break;
        }
    }

    private void ProcessGameLogo()
    {
        switch (m_subState)
        {
            case GameLogoSubState.INIT:
                //Wait before showing the game logo.
                time = 0.5f;
                m_subState = GameLogoSubState.UPDATE;
                break;

            case GameLogoSubState.UPDATE:
                if (time < 0)
                {
                    // The logo is shown after the 0.5 second delay and then stays for up to 3
                    // seconds, so this state lasts about 3.5 seconds unless skipped.
                    time = 3.0f;
                    m_uiGameLogo.ShowGameLogo();
                    m_subState = GameLogoSubState.OVER;
                }
                break;

            case GameLogoSubState.OVER:
                {
                    bool condition = false;
                    
                    // Either the timeout or a press of input 0 or 1 ends the logo early and moves
                    // on to CHECK_LISTENER.
                    if (time < 0)
                    {
                        condition = true;
                    }
                    else if (GameInput.OnPressed(0) || GameInput.OnPressed(1))
                    {
                        condition = true;
                    }

                    if (condition)
                    {
                        ChangeState(GameLogoState.CHECK_LISTENER);
                    }
                }
                break;
        }
    }
    
    private void ProcessCheckListener()
    {
        switch (m_subState)
        {
            case GameLogoSubState.INIT:
                m_subState = GameLogoSubState.UPDATE;

                // Both branches start loading asynchronously; UPDATE then polls the same DataCache
                // flags whichever path was taken.
                if (NetworkRequestUtils.UsingNetworkData)
                {
                    m_uiGameLogo.ShowLogin();
                    
                    Global.Login();
                }
                else
                {
                    DataCache.Active.InitData();
                }
                
                break;

            case GameLogoSubState.UPDATE:
                {
                    // Waits until data is marked ready and no load is still running before looking
                    // at announcements.
                    if (DataCache.m_dataLoadReady && !DataCache.m_dataLoading)
                    {
                        if (DataCache.m_annoucements.Count > 0)
                        {
                            ChangeState(GameLogoState.ANNOUNCEMENT);
                        }
                        else
                        {
                            ChangeState(GameLogoState.CHECK_USERNAME);
                        }
                    }
                }
                break;
        }
    }

	private void ProcessAnnouncement()
	{
		switch (m_subState)
		{
            case GameLogoSubState.INIT:
                m_subState = GameLogoSubState.UPDATE;

                m_uiGameLogo.HideLogin();

                ShowAnnouncements();
                break;
	
            // Intentionally idle; the state is left only through OnPressNextButton.
            case GameLogoSubState.UPDATE:
                
                break;
		}
	}
	
	private void ShowAnnouncements()
	{
		// The announcement panel is instantiated once and reused on later calls.
		if (m_annoucement == null)
		{
			m_annoucement = Instantiate(m_annoucementPrefab) as GameObject;
		}
		
		UIPanel[] panels = m_annoucement.GetComponentsInChildren<UIPanel>();
		foreach (UIPanel panel in panels)
		{
			panel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		}
	
		UIButton nextButton = m_annoucement.transform.FindChild("Bottom/NextButton").GetComponent<UIButton>();
		// The button calls back by method name, so renaming OnPressNextButton breaks the wiring
		// without a compile error.
		nextButton.scriptWithMethodToInvoke = this;
		nextButton.methodToInvoke = "OnPressNextButton";
	
		UIScrollList scrollList = m_annoucement.transform.FindChild("ScrollList").GetComponent<UIScrollList>();
		// The visible height scales a 480-pixel layout to the screen, e.g. Screen.height 720 gives
		// 300 * 720 / 480 = 450.
		scrollList.viewableArea = new Vector2(scrollList.viewableArea.x, 300 * Screen.height / 480.0f);
		
		for (int i = 0; i < DataCache.m_annoucements.Count; i++)
		{
			// Each announcement gets its own container with no screen alignment, and the item is
			// placed at the container's origin so the scroll list can move them together.
			GameObject itemContainer = new GameObject("ItemContainer");
			EZScreenPlacement itemContainerPosition = itemContainer.AddComponent<EZScreenPlacement>();
			itemContainerPosition.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.NONE;
			itemContainerPosition.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.NONE;
			UIListItemContainer itemContainerScript = itemContainer.AddComponent<UIListItemContainer>();
			
			GameObject item = Instantiate(m_annoucementItem) as GameObject;
			item.transform.parent = itemContainer.transform;
			
			EZScreenPlacement itemPosition = item.GetComponent<EZScreenPlacement>();
			itemPosition.relativeObject = itemContainer.transform;
			itemPosition.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.OBJECT;
			itemPosition.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.OBJECT;
			itemPosition.PositionOnScreen(new Vector3(0, 0, 0));

			SpriteText nameText = item.transform.FindChild("NameText").GetComponent<SpriteText>();
			SpriteText descText = item.transform.FindChild("DescText").GetComponent<SpriteText>();

			nameText.Text = DataCache.m_annoucements[i].m_title;
			descText.Text = DataCache.m_annoucements[i].m_content;
			
			// set container edge
			itemContainerScript.IsNeedControlEdge = true;
			// The top edge is fixed at 70 while the bottom edge below depends on how many lines
			// the description wraps to.
			itemContainerScript.ControlEdgeTopY = 70;
			
            SpriteText desc = item.transform.FindChild("DescText").GetComponent<SpriteText>();
            int line = desc.GetDisplayLineCount();
            float height = line * (desc.characterSize + desc.characterSpacing);

			// Example: 4 lines with character size 10 and spacing 2 give height 48, so boundary is
			// -144.
			int boundary = (int)( - height * 3);

			// Integer arithmetic scales the edge to the screen, e.g. -144 * 960 / 480 = -288 on a
			// 960-pixel-high screen.
			itemContainerScript.ControlEdgeBottomY = boundary * Screen.height / 480;
			
			scrollList.AddItem(itemContainer);
		}
		
		// After all items are added the list is scrolled back to the first announcement.
		scrollList.ScrollToItem(0, 0);
	}
	
	private void OnPressNextButton()
	{
		if (m_annoucement != null)
		{
			// The panel is hidden rather than destroyed, so m_annoucement still refers to it.
			m_annoucement.SetActive(false);
		}
		
		ChangeState(GameLogoState.CHECK_USERNAME);
	}
	
	private void ProcessCheckUserName()
	{
		switch (m_subState)
		{
            case GameLogoSubState.INIT:
                m_subState = GameLogoSubState.UPDATE;
            
                m_uiGameLogo.HideLogin();
                
                // A user name that is empty or equal to the current UUID counts as none chosen, so
                // the name panel is shown; otherwise the game starts directly.
                if (string.Equals(DataCache.UserName, DataCache.CurrentUuid) || string.IsNullOrEmpty(DataCache.UserName))
                {
                    ShowUserNamePanel();
                }
                else
                {
                    ChangeState(GameLogoState.GOTO_GAME);
                }
                break;
                
            // Idle while the panel is open; CreateUserNameDone moves on to GOTO_GAME once the
            // server accepts a name.
            case GameLogoSubState.UPDATE:
                
                break;
		}
	}
	
	private void ShowUserNamePanel()
	{
		if (m_userName == null)
		{
			m_userName = Instantiate(m_userNamePrefab) as GameObject;
		}
		m_userName.SetActive(true);
		
		UIPanel[] panels = m_userName.GetComponentsInChildren<UIPanel>();
		foreach (UIPanel panel in panels)
		{
			panel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		}
	
		UIButton buttonCreate = m_userName.transform.FindChild("Button").GetComponent<UIButton>();
		buttonCreate.scriptWithMethodToInvoke = this;
		buttonCreate.methodToInvoke = "OnPressCreateButton";

		UITextField nameBar = m_userName.transform.FindChild("NameBar").GetComponent<UITextField>();
		// The field is cleared each time the panel is shown.
		nameBar.Text = "";

		// Focusing the field clears any earlier error line, since ShowUserNamePanelInfo defaults
		// to an empty string.
		nameBar.SetFocusDelegate(OnTextFieldFocused);
	}
    
    private void OnTextFieldFocused(UITextField field)
    {
        ShowUserNamePanelInfo();
    }
    
    private void ShowUserNamePanelInfo(string info = "")
    {
		if (m_userName != null)
		{
			SpriteText naemInfo = m_userName.transform.FindChild("NameBar/Text_Incorrect").GetComponent<SpriteText>();
			
			naemInfo.Text = info;
		}
    }

	private void OnPressCreateButton()
	{
        CreateUserName();
	}
	
	private void CreateUserName()
	{
        if (m_userName != null)
        {
            UITextField nameBar = m_userName.transform.FindChild("NameBar").GetComponent<UITextField>();
            string name = nameBar.Text;
            
            // A name with a character the field's font cannot draw is rejected locally with text
            // 971 and never sent; otherwise the UUID and name go to the server and the reply
            // arrives in CreateUserNameDone.
            if (IsUserNameValid(name, FontStore.GetFont(nameBar.spriteText.font)))
            {
                NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_CreateUserName, 
                CreateUserNameDone, new string[] { DataCache.CurrentUuid, name });
            }
            else
            {
                ShowUserNamePanelInfo(DataTables.GetTextDataByID(971, TextDataEnum.INVALID));
            }
        }
	}

    private bool IsUserNameValid(string username, SpriteFont font)
    {
        // An empty name passes this check because the loop never runs, leaving that case to the
        // server.
        for (int i = 0; i < username.Length; i++)
        {
            if (!font.ContainsCharacter(username[i])) return false;
        }

        return true;
    }

	public void CreateUserNameDone(bool done, string param, Dictionary<string, string> parameters)
	{
		// A failed request returns silently and leaves the panel open for another try.
		if (!done)
		{
			return;
		}
		
		if (!string.IsNullOrEmpty(param))
		{
			JsonData root = JsonMapper.ToObject(param);
			
			// Player info from the reply is stored before the keys are checked, whatever the
			// outcome.
			NetworkRequestUtils.Active.SetPlayerInfoFromJson(root);
			
			// A "username" key means success and takes precedence over any "result" key.
			if (root.Keys.Contains("username"))
			{
				ChangeState(GameLogoState.GOTO_GAME);
			}
			else if (root.Keys.Contains("result"))
			{
				// Each known rejection string shows its own message on the panel; an unrecognised
				// result shows nothing and keeps the panel open.
				string value = root["result"].ToString();
				
				if (value.Equals("username duplicate"))
				{
                    ShowUserNamePanelInfo(DataTables.GetTextDataByID(969, TextDataEnum.INVALID));
				}
				else if (value.Equals("username invalid word"))
				{
                    ShowUserNamePanelInfo(DataTables.GetTextDataByID(970, TextDataEnum.INVALID));
				}
                else if (value.Equals("username invalid character"))
                {
                    ShowUserNamePanelInfo(DataTables.GetTextDataByID(971, TextDataEnum.INVALID));
                }
                else if (value.Equals("username invalid length"))
                {
                    ShowUserNamePanelInfo(DataTables.GetTextDataByID(972, TextDataEnum.INVALID));
                }
			}
		}
	}
    
    private void ProcessGotoGame()
    {
        switch (m_subState)
        {
            case GameLogoSubState.INIT:
                m_subState = GameLogoSubState.UPDATE;
                
                // AAS Config.
                UCGameSdk.notifyZone(NetworkRequestUtils.Server, DataCache.CurrentUuid, DataCache.UserName);
            
                //Extend data core.
                UcSdkAgent.GetInstance().SubmitExtendData();
            
                // TalkingData Counting
                TalkingDataManager.SetAccount();

				// Checked in order: a first-time player goes to character setup, then a pending
				// daily bonus (index 0 or more), otherwise the shop.
				if (DataCache.CurrentPlayerInfo.IsFirstToGame())
				{
					UILoading.LOAD_SCENE = Global.CharacterSceneName;
				}
				else if (Global.GetDailyBonusIndex() >= 0)
				{
					UILoading.LOAD_SCENE = Global.DailyBonusSceneName;
				}
				else
				{
                	UILoading.LOAD_SCENE = Global.ShopSceneName;
				}
                // LOAD_SCENE is set before Application.LoadLevel switches to the loading scene.
                Application.LoadLevel(Global.LoadSceneName);
                break;
                
            case GameLogoSubState.UPDATE:
                
                break;
        }
    }

    private void InitMisc()
    {
    }

    private void StartMovie()
    {
        // Guarded by isPlayed so the movie plays at most once per component.
        if (!isPlayed)
        {
            // Only iPhone and Android play Intro.mp4, full screen and aspect-fit on black,
            // cancelled by input; other platforms just mark it as played.
            if (Application.platform == RuntimePlatform.IPhonePlayer
                    || Application.platform == RuntimePlatform.Android)
            {
                iPhoneMovieControlMode m_movieMode = iPhoneMovieControlMode.CancelOnInput;
                iPhoneUtils.PlayMovie("Intro.mp4", Color.black, m_movieMode, iPhoneMovieScalingMode.AspectFit);
                
                isPlayed = true;
            }
            else
            {
                isPlayed = true;
			}

        }
    }
}
