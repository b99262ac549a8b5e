/*
 * Drives a revive dialog whose description text and buttons are siblings under this component's
 * parent. Popup sets the price, then shows either an OK button when the player can pay or a button
 * for buying more currency. TapOK revives by spending currency locally or through a server
 * request, or starts a purchase. A purchase shows a connecting overlay with a 30-second timeout.
 * ShowResult reports the purchase outcome, and ButtonNoState switches TapNo from ending the run to
 * reopening the price prompt.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class UIRevive : MonoBehaviour
{
    /// <summary>
    /// Prefab for the connecting overlay. It is instantiated once in Awake, outside this hierarchy,
    /// so OnDestroy destroys it explicitly.
    /// </summary>
    public GameObject m_loadingPrefab;

    private GameObject m_loadingObject;
    /// <summary>
    /// Price and currency set by Popup, then read by TapOK, ProcessRevive and ShowResult.
    /// </summary>
    private int currencyNum;
    private Global.CurrencyType currencyType;
    /// <summary>
    /// Kept only so TapNo can call Popup again with the same value.
    /// </summary>
    private int reviveTime = 0;
    /// <summary>
    /// At 0, the No button rejects the revive. At 1, it returns from a purchase result to the price
    /// prompt.
    /// </summary>
    private int ButtonNoState = 0;

    private Transform m_transDesc = null;
    private Transform m_transButtonNo = null;
    private Transform m_transButtonOk = null;
    private Transform m_transButtonMoreRocks = null;
    private Transform m_transButtonMoreCoins = null;

    /// <summary>
    /// Seconds left before a pending purchase is treated as failed; 0 means no countdown is
    /// running.
    /// </summary>
    private float timer = 0;

    void Awake()
    {
        // Children are looked up by name on the parent, so the parent must contain all five
        // objects.
        m_transDesc = transform.parent.FindChild("describe_TEXT");
        m_transButtonNo = transform.parent.FindChild("Button_No");
        m_transButtonOk = transform.parent.FindChild("Button_OK");
        m_transButtonMoreRocks = transform.parent.FindChild("ButtonMoreRocks");
        m_transButtonMoreCoins = transform.parent.FindChild("ButtonMoreCoins");

        m_loadingObject = (GameObject)Instantiate(m_loadingPrefab);
        SpriteText text = m_loadingObject.transform.FindChild("Text").GetComponent<SpriteText>();
        text.Text = DataTables.GetTextDataByID(249, Global.LanguageType);

        ButtonNoState = 0;
        // The overlay text is set once from id 249, and the overlay stays hidden until
        // ShowConnecting.
        m_loadingObject.SetActive(false);
    }

    void Update()
    {
        // While the game is paused, the purchase timeout is frozen too.
        if (LevelInfo.GAME_PAUSE)
            return;

        if (timer > 0)
        {
            timer -= Time.deltaTime;
            // When the countdown expires, the purchase is reported as failed through
            // HideConnectingIAP.
            if (timer <= 0)
            {
                timer = 0;

                HideConnectingIAP(false);
            }
        }
    }

    void OnDestroy()
    {
        Destroy(m_loadingObject);
    }

    /// <summary>
    /// Endless and mission levels fill currencyType and currencyNum through ref parameters.
    /// Otherwise the price is paid in Walnutrium at the amount GetGemNum returns.
    /// </summary>
    public void Popup(int revivetime)
    {
        reviveTime = revivetime;

        ShowDialogButton();

        if (EndlessLevel.Active)
        {
            EndlessLevel.Active.GetCurrencyTypeNumber(ref currencyType, ref currencyNum, false);
        }
        else if (MissionLevel.Active)
        {
            MissionLevel.Active.GetCurrencyTypeNumber(ref currencyType, ref currencyNum, false);
        }
        else
        {
            currencyNum = GetGemNum();
            currencyType = Global.CurrencyType.Walnutrium;
        }

        // Walnutrium prices are compared against the silicon balance; every other currency is
        // compared against gold.
        int balance = currencyType == Global.CurrencyType.Walnutrium ? DataCache.CurrentPlayerInfo.GetRealSilicon() : DataCache.CurrentPlayerInfo.GetRealGold();
        if (balance >= currencyNum)
        {
            m_transButtonMoreRocks.gameObject.SetActive(false);
            m_transButtonMoreCoins.gameObject.SetActive(false);
            m_transButtonOk.gameObject.SetActive(true);
        }
        else if (Global.IsNetWork)
        {
            // A networked player who cannot pay gets no purchase offer: the menu is ended without
            // a revive and the retreat button is shown.
            if (UIGameManager.Active)
            {
                UIGameManager.Active.EndReviveMenu(false, Global.CurrencyType.Walnutrium, 0);
                UIGameManager.Active.ShowRetreatButton();
            }
        }
        else
        {
            // Offline, the purchase button matching the currency is shown and OK is hidden, so
            // TapOK routes to StartBuying.
            if (currencyType == Global.CurrencyType.Walnutrium)
            {
                m_transButtonMoreRocks.gameObject.SetActive(true);
                m_transButtonMoreCoins.gameObject.SetActive(false);
            }
            else
            {
                m_transButtonMoreRocks.gameObject.SetActive(false);
                m_transButtonMoreCoins.gameObject.SetActive(true);
            }
            m_transButtonOk.gameObject.SetActive(false);
        }

        SpriteText text = m_transDesc.GetComponent<SpriteText>();
        string currencyDesc;
        if (currencyType == Global.CurrencyType.Walnutrium)
        {
            currencyDesc = DataTables.GetTextDataByID(199, Global.LanguageType);//"ROCKS";
        }
        else
        {
            currencyDesc = DataTables.GetTextDataByID(59, Global.LanguageType);//"COINS";
        }
        text.dontReverseNumber = true;
        // Placeholders in the template are replaced at their first occurrence: @ by the price, #
        // by the balance and $ by the currency name. For example, "Cost @ $, have #" with price
        // 30, balance 12 and "ROCKS" becomes "Cost 30 ROCKS, have 12".
        string formatstring = DataTables.GetTextDataByID(373, Global.LanguageType);
        {
            int index = formatstring.IndexOf("@");
            if (index > -1)
            {
                formatstring = formatstring.Substring(0, index) + currencyNum + formatstring.Substring(index + 1);
            }
        }
        {
            int index = formatstring.IndexOf("#");
            if (index > -1)
            {
                formatstring = formatstring.Substring(0, index) + balance + formatstring.Substring(index + 1);
            }
        }
        {
            int index = formatstring.IndexOf("$");
            if (index > -1)
            {
                formatstring = formatstring.Substring(0, index) + currencyDesc + formatstring.Substring(index + 1);
            }
        }

        text.Text = formatstring;

        // Reset so that No rejects the revive.
        ButtonNoState = 0;
    }

    /// <summary>
    /// On success, OK is shown so the player can now pay. On failure, the buy button appears again.
    /// In both cases No then reopens the price prompt.
    /// </summary>
    public void ShowResult(bool succeeded)
    {
        ShowDialogButton();

        SpriteText text = m_transDesc.GetComponent<SpriteText>();
        if (succeeded)
        {
            text.Text = DataTables.GetTextDataByID(194, Global.LanguageType);
            m_transButtonMoreRocks.gameObject.SetActive(false);
            m_transButtonMoreCoins.gameObject.SetActive(false);
            m_transButtonOk.gameObject.SetActive(true);
        }
        else
        {
            text.Text = DataTables.GetTextDataByID(195, Global.LanguageType);

            if (currencyType == Global.CurrencyType.Walnutrium)
            {
                m_transButtonMoreRocks.gameObject.SetActive(true);
                m_transButtonMoreCoins.gameObject.SetActive(false);
            }
            else
            {
                m_transButtonMoreRocks.gameObject.SetActive(false);
                m_transButtonMoreCoins.gameObject.SetActive(true);
            }
            m_transButtonOk.gameObject.SetActive(false);
        }

        ButtonNoState = 1;
    }

    public void TapOK()
    {

        // The visible button decides the action, so Popup or ShowResult must have set visibility
        // before a tap arrives.
        if (m_transButtonOk.gameObject.activeSelf)
        {
            if (NetworkRequestUtils.UsingNetworkData)
            {
                // Online, the balance is checked against the price the dialog showed, and the server
                // applies the charge.
                if ((currencyType == Global.CurrencyType.Walnutrium && DataCache.CurrentPlayerInfo.GetRealSilicon() >= currencyNum)
                    || (currencyType == Global.CurrencyType.Coin && DataCache.CurrentPlayerInfo.GetRealGold() >= currencyNum))
                {
                    // The server's reply is handled by ReviveRequestDone.
                    NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_Revive,
                                                         new NetworkRequestUtils.HttpResponse(this.ReviveRequestDone),
                                                         DataCache.CurrentUuid);
                }
            }
            else
            {
                // A true result from SubSilicon or SubGold is treated as a completed charge before
                // reviving. A currency type other than these two does nothing.
                if ((currencyType == Global.CurrencyType.Walnutrium && DataCache.CurrentPlayerInfo.SubSilicon(currencyNum))
                    || (currencyType == Global.CurrencyType.Coin && DataCache.CurrentPlayerInfo.SubGold(currencyNum)))
                {
                    ProcessRevive();
                }
            }
        }
        else if (m_transButtonMoreRocks.gameObject.activeSelf || m_transButtonMoreCoins.gameObject.activeSelf)
        {
            StartBuying();
        }
    }

    /// <summary>
    /// A failed or empty response leaves the dialog as it is.
    /// </summary>
    void ReviveRequestDone(bool done, string param, Dictionary<string, string> parameters)
    {
        if (!done)
        {
            return;
        }

        if (!string.IsNullOrEmpty(param))
        {
            JsonData jsonReviveInfo = JsonMapper.ToObject(param);
            NetworkRequestUtils.Active.SetPlayerInfoFromJson(jsonReviveInfo);

            ProcessRevive();
            // This is read after ProcessRevive has incremented reviveCount, so the server's count
            // replaces the local one.
            Global.reviveCount = (int)jsonReviveInfo["reviveCount"];
        }
    }

    /// <summary>
    /// Revives, logs the spend, and increments reviveCount, which raises the next GetGemNum price.
    /// </summary>
    void ProcessRevive()
    {
        if (currencyType == Global.CurrencyType.Walnutrium)
        {
            TalkingDataManager.HardCurrencyConsume("Revive", 1, currencyNum);
        }
        Global.Revive(1);

        Global.reviveCount += 1;
        if (currencyType == Global.CurrencyType.Walnutrium)
        {
            FlurryManager.LogEventWithPara("SpendGems", currencyNum + string.Empty, "Revive");
        }
        else
        {
            FlurryManager.LogEventWithPara("SpendCoins", currencyNum + string.Empty, "Revive");
        }
        if (EndlessLevel.Active)
        {
            // Clears the wave-end flag so the endless wave continues after the revive.
            EndlessLevel.Active.IsWaveEnd = false;
            int wave = EndlessLevel.Active.CurrentWave;
            FlurryManager.LogEventWithPara("ReviveEndless", string.Empty, ("Wave_" + wave));
        }
        else if (MissionLevel.Active)
        {
            FlurryManager.LogEventWithPara("ReviveMission", string.Empty, "Wave_" + (UIShop.SELECT_MISSION_INDEX + 1));
        }
        else
        {
            int wave = Global.SelectedWave;
            FlurryManager.LogEventWithPara("ReviveNormal", "Cost " + currencyNum, "Wave_" + wave);
        }

        if (MissionManager.Active)
        {
            // Clears the ending state and resets lost missions so the run can continue.
            MissionManager.Active.IsEnding = false;
            MissionManager.Active.ResetLoseMissions();
        }
    }

    /// <summary>
    /// Opens the connecting overlay and requests payment for the first gem product. In the editor,
    /// failure is reported at once.
    /// </summary>
    public void StartBuying()
    {
        ShowConnecting();

        UcSdkAgent.GetInstance().Pay(
                PurchaseManager.GemPrice[0],
                PurchaseManager.GetGemProductId(0));

        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
        {
            ShowResult(false);
        }
    }

    public void ShowConnecting()
    {
        PlayShowSubMenuAnimation(m_loadingObject);

        m_loadingObject.SetActive(true);
        HideDialogButton();

        // The 30-second timeout is counted down in Update.
        timer = 30;
    }

    /// <summary>
    /// Stops the timeout, closes the overlay and shows the outcome. Update also calls it when the
    /// timeout expires.
    /// </summary>
    public void HideConnectingIAP(bool succeeded)
    {
        timer = 0;
        m_loadingObject.SetActive(false);
        ShowResult(succeeded);
    }

    /// <summary>
    /// Leaves the purchase buttons untouched; the caller sets them afterwards.
    /// </summary>
    public void ShowDialogButton()
    {
        m_transDesc.gameObject.SetActive(true);
        m_transButtonNo.gameObject.SetActive(true);
        m_transButtonOk.gameObject.SetActive(true);
    }

    public void HideDialogButton()
    {
        m_transDesc.gameObject.SetActive(false);
        m_transButtonNo.gameObject.SetActive(false);
        m_transButtonOk.gameObject.SetActive(false);
    }

    private void PlayShowSubMenuAnimation(GameObject subMenu)
    {
        if (subMenu)
        {
            UIPanel panel = subMenu.GetComponent<UIPanel>();
            if (panel)
            {
                panel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
            }
        }
    }

    /// <summary>
    /// In state 0, No ends the run. Offline endless and mission levels start their wave end, while
    /// networked ones end the menu through UIGameManager with the price. Normal waves end
    /// MissionManager as a loss and close the menu. In state 1, No reopens the price prompt.
    /// </summary>
    void TapNo()
    {
        if (ButtonNoState == 0)
        {
            if (EndlessLevel.Active)
            {
                if (!Global.IsNetWork)
                {
                    EndlessLevel.Active.StartWaveEnd();
                }
                else if (UIGameManager.Active)
                {
                    UIGameManager.Active.EndReviveMenu(true, currencyType, currencyNum);
                }
                int wave = EndlessLevel.Active.CurrentWave;
                FlurryManager.LogEventWithPara("ReviveEndlessRejected", "Wave_" + wave, "EndlessLevel");
            }
            else if (MissionLevel.Active)
            {
                if (!Global.IsNetWork)
                {
                    MissionLevel.Active.StartWaveEnd(false);
                }
                else if (UIGameManager.Active)
                {
                    UIGameManager.Active.EndReviveMenu(true, currencyType, currencyNum);
                }
            }
            else
            {
                if (MissionManager.Active)
                {
                    MissionManager.Active.End(false, 0.1f);  
                }
                if (UIGameManager.Active)
                {
                    UIGameManager.Active.EndReviveMenu(false, Global.CurrencyType.Walnutrium, 0);
                    int wave = Global.SelectedWave;
                    FlurryManager.LogEventWithPara("ReviveNormalRejected", "Wave_" + wave, "Rejected");
                }
            }

        }
        else if (ButtonNoState == 1)
        {
            Popup(reviveTime);
        }
    }

    private int GetGemNum()
    {
        // 10 times one more than the revive count: 10 for the first revive, then 20, then 30.
        return 10 * (Global.reviveCount + 1);
    }
}
