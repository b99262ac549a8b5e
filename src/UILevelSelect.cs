/*
 * Draws a level-select menu with Unity's immediate-mode GUI on every OnGUI pass: a button for the
 * player's current wave, a scrollable column of numbered wave buttons, and a store button. Each
 * button loads its scene through Global.LoadScene.
 */
using UnityEngine;

/// <summary>
/// 类UILevelSelect的功能概述:
/// 这是关卡选择界面
/// </summary>
public class UILevelSelect : MonoBehaviour
{
    public GUISkin m_skin;

    /// <summary>
    /// Scroll position of the wave list. Each unit moves the list up 80 pixels, which is one button
    /// slot (a 70-pixel button plus a 10-pixel gap).
    /// </summary>
    private float m_SliderListValue = 0f;

    void Start()
    {
    }
    void Update()
    {
        LevelSelectLogic();
    }

    void OnGUI()
    {
        GUI.skin = m_skin;
        LevelSelectGUI();
    }
    void LevelSelectGUI()
    {
        int x = Screen.width / 2;
        int y = Screen.height / 2;
        int width = 200;
        int height = 70;
        int offsetHeight = -35;

        string waveName = "Wave_" + DataCache.CurrentPlayerInfo.GetWaveLevel();
        if (GUI.Button(new Rect(x, y + offsetHeight, width, height), waveName))
        {
            LevelInfo.m_showGUI = true;
            Global.LoadScene(waveName, UIShop.TapState.WEAPON);
        }
        //滑条
        Rect sliderListRect = new Rect(Screen.width - 220, 10, 30, Screen.height - 150);
        // The range runs from 0 to levelCount-4. With 40 scenes the list has 34 buttons and can
        // shift up by as much as 36×80 = 2880 pixels.
        m_SliderListValue = GUI.VerticalSlider(sliderListRect, m_SliderListValue, 0, Application.levelCount - 4);

        x = Screen.width - 210;
        y = 10;
        offsetHeight = (int)(m_SliderListValue * 80);
        for (int i = 0; i < Application.levelCount - 6; i++)
        {
            waveName = "Wave_" + (i + 1);
            if (GUI.Button(new Rect(x, y - offsetHeight, width, height), waveName))
            {
                LevelInfo.m_showGUI = true;
                Global.LoadScene(waveName, UIShop.TapState.WEAPON);
            }
            y += 80;
        }

        if (GUI.Button(new Rect(200, Screen.height - 100, 100, 100),
            "Store"))
        {
            Global.LoadScene(Global.ShopSceneName, UIShop.TapState.WEAPON);
        }
    }
    void LevelSelectLogic()
    {
    }
}
