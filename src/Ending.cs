/*
 * Plays an ending screen of three captions, each held for m_inteval seconds (8 by default, 24 in
 * all), then loads the scene chosen by the static m_action. NeedShowEnding decides whether this
 * screen is due.
 */
using UnityEngine;

public class Ending : MonoBehaviour
{
    public enum EndingAction
    {
        Enter_Store = 0,
        Enter_NextWave,
        Enter_Retry,
    }

    /// <summary>
    /// Static, so its value outlives any single instance; with the default value, the shop is
    /// loaded at the end.
    /// </summary>
    public static EndingAction m_action = EndingAction.Enter_Store;

    EZScreenPlacement m_gameLogo;
    SpriteText m_endingText;
    int m_step;
    float m_timer;
    float m_inteval = 8.0f;

	// Use this for initialization
	void Start ()
	{
        m_endingText = (SpriteText)transform.FindChild("EndingText").GetComponent<SpriteText>();
        m_endingText.Text = DataTables.GetTextDataByID(282, Global.LanguageType);
        // Positions are laid out for a 480-pixel-high screen and scaled by Screen.height / 480; on
        // a 960-high screen the text sits 240 up, and the logo is scaled to 1.0 and placed 320
        // down.
        m_endingText.GetComponent<EZScreenPlacement>().PositionOnScreen(new Vector3(0, 120.0f * Screen.height / 480.0f, 10));
        m_gameLogo = (EZScreenPlacement)transform.FindChild("GameLogo").GetComponent<EZScreenPlacement>();
        m_gameLogo.transform.localScale = new Vector3(0.5f * Screen.height / 480.0f,0.5f * Screen.height / 480.0f, 1.0f);

        m_gameLogo.PositionOnScreen(new Vector3(0, -160.0f * Screen.height / 480.0f, 120));

        m_step = 0;
        m_timer = m_inteval;
	}

	// Update is called once per frame
	void Update () 
    {
        if (m_timer > 0.0f)
        {
            m_timer -= Time.deltaTime;
            if (m_timer <= 0.0f)
            {
                // Steps 0 and 1 each restart the timer and swap the caption; the switch to step 2
                // also doubles the text scale.
                if (m_step < 2)
                {
                    ++m_step;
                    m_timer = m_inteval;

                    if (m_step == 1)
                    {
                        m_endingText.Text = DataTables.GetTextDataByID(283, Global.LanguageType);
                    }
                    else if (m_step == 2)
                    {
                        m_endingText.Text = DataTables.GetTextDataByID(116, Global.LanguageType);
                        m_endingText.transform.localScale = m_endingText.transform.localScale * 2.0f;
                    }
                }
                else
                {
                    // When the third caption's timer runs out, the timer is not restarted and
                    // stays at or below zero. The outer check then fails on later frames, so the
                    // scene load is requested only once.
                    if (m_action == EndingAction.Enter_NextWave)
                    {
                        Global.LoadNextLevel(true);
                    }
                    else if (m_action == EndingAction.Enter_Retry)
                    {
                        Global.LoadNextLevel(false);
                    }
                    else if (m_action == EndingAction.Enter_Store)
                    {
                        Global.LoadScene(Global.ShopSceneName, UIShop.TapState.WEAPON);
                    }
                }
            }
        }
	}

    static public bool NeedShowEnding()
    {
        // True only while the end status is unset, the player's wave level equals
        // MAX_LEVEL_DOUBLE, that same wave was selected, and it was just won.
        if (!DataCache.CurrentPlayerInfo.m_endStatus)
        {
            int level = DataCache.CurrentPlayerInfo.GetWaveLevel();
            if (level == Global.MAX_LEVEL_DOUBLE && level == Global.SelectedWave && Global.isJustWin)
            {
                return true;
            }
        }

        return false;
    }
}
