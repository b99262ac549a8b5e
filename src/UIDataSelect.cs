/*
 * Runs a save-slot menu drawn with Unity's immediate-mode GUI, using m_state as a small state
 * machine that OnGUI switches on every pass. The Init state loads the game data list through
 * DataCache and moves to the main menu. From there the player either types a name for a new game
 * or picks a listed entry, and both paths record the user in DataCache and load the shop scene.
 * Update only keeps LevelInfo.m_showGUI off while this menu is active.
 */
using UnityEngine;

public class UIDataSelect : MonoBehaviour
{
    public enum UIDataState
    {
        DataSelect_Init,
        DataSelect_Logic,
        DataSelect_NewStar,
        DataSelect_Continue,
    }

    public GUISkin m_skin;
    private string userName = "NewGcUserName";
    private PlayerInfo m_playerInfo;
    private string[] userDate;
    /// <summary>
    /// Starts at DataSelect_Init because that is the enum's first member, so the first OnGUI pass
    /// triggers the data load.
    /// </summary>
    private UIDataState m_state;

    // Use this for initialization
    void Start()
    {
        m_playerInfo = new PlayerInfo(Global.DefalutSaveName);
    }

    // Update is called once per frame
    void Update()
    {
        DataSelectLogic();
    }

    void OnGUI()
    {
        GUI.skin = m_skin;
        DataSelectGUI();
    }

    private void DataSelectGUI()
    {
        // Left edge of a 120-pixel-wide column centred on screen; on an 800-pixel-wide screen this
        // is 400 - 60 = 340, so buttons span 340 to 460.
        int guiCenter = (int)Screen.width / 2 - 60;
        int startHeight = 30;
        int buttonWidth = 120;
        int buttonHeight = 60;
        int buttonHStep = 70;
        int buttonWStep = 20;

        switch (m_state)
        {
            case UIDataState.DataSelect_Init:
                // OnGUI can run several times per frame, but the state change right after this
                // makes the load happen on the first pass only.
                DataCache.LoadGameDataList();
                m_state = UIDataState.DataSelect_Logic;
                break;
            case UIDataState.DataSelect_Logic:
                if (GUI.Button(new Rect(guiCenter, startHeight, buttonWidth, buttonHeight), "New Star"))
                {
                    m_state = UIDataState.DataSelect_NewStar;
                }

                if (GUI.Button(new Rect(guiCenter, startHeight + buttonHStep, buttonWidth, buttonHeight), "Continue"))
                {
                    m_state = UIDataSelect.UIDataState.DataSelect_Continue;
                }

				if (GUI.Button(new Rect(guiCenter, startHeight + buttonHStep * 2, buttonWidth, buttonHeight), "Clear All Data"))
				{
					// Wipes every PlayerPrefs key, not just save data, and nulls the list so the
					// Continue screen shows the empty message.
					PlayerPrefs.DeleteAll();
					userDate = null;
				}
                break;
            case UIDataState.DataSelect_NewStar:
                // TextField returns the edited text each pass, so assigning it back is what keeps
                // typed input; input is capped at 30 characters.
                userName = GUI.TextField(new Rect(guiCenter, startHeight, buttonWidth * 2, buttonHeight), userName, 30);

                if (GUI.Button(new Rect(guiCenter, startHeight + buttonHStep , buttonWidth, buttonHeight), "Star"))
                {
                    DataCache.SetCurGcUser(userName);
                    Application.LoadLevel(Global.ShopSceneName);
                }

                if (GUI.Button(new Rect(guiCenter + (buttonWidth + buttonWStep), startHeight + buttonHStep, buttonWidth, buttonHeight), "back"))
                {
                    m_state = UIDataState.DataSelect_Logic;
                }
                break;
            case UIDataState.DataSelect_Continue:
                if (userDate != null)
                {
                    int index = 0;
                    // Each entry takes one row, 70 pixels below the last: the name box starts 120
                    // pixels left of the column, Reset sits at guiCenter + 140 and Select at
                    // guiCenter + 280; with three entries BACK lands at y = 30 + 3 * 70 = 240.
                    foreach (string user in userDate)
                    {
                        GUI.Box(new Rect(guiCenter - buttonWidth, startHeight + index * buttonHStep, buttonWidth * 2, buttonHeight), user);
                        if (GUI.Button(new Rect(guiCenter + (buttonWidth + buttonWStep), startHeight + index * buttonHStep, buttonWidth, buttonHeight), "Reset"))
                        {

                        }
                        if (GUI.Button(new Rect(guiCenter + (buttonWidth + buttonWStep) * 2, startHeight + index * buttonHStep, buttonWidth, buttonHeight), "Select"))
                        {
                            DataCache.SetCurGcUser(user);
                            Application.LoadLevel(Global.ShopSceneName);
                        }
                        index++;
                    }

                    if (GUI.Button(new Rect(guiCenter, startHeight + index * buttonHStep, buttonWidth, buttonHeight), "BACK"))
                    {
                        m_state = UIDataState.DataSelect_Logic;
                    }
                }
                else
                {
                    GUI.Box(new Rect(guiCenter, startHeight, buttonWidth * 2, buttonHeight), "There Is No Data");
                    if (GUI.Button(new Rect(guiCenter, startHeight + buttonHStep, buttonWidth, buttonHeight), "BACK"))
                    {
                        m_state = UIDataState.DataSelect_Logic;
                    }
                }
                break;
            default:
                break;
        }
    }

    private void DataSelectLogic()
    {
        LevelInfo.m_showGUI = false;
    }
}
