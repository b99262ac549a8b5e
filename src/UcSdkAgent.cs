/*
 * Wraps the UC game SDK for initialization, login, the floating button, payment, logout, exit and
 * role data submission, through a lazily created instance that survives scene loads. After Pay,
 * PayDone records the order and polls the game server every half second until purchaseFlag
 * confirms the purchase or time runs out. FinishPay then reports the result to the UI and clears
 * the order.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;


public class UcSdkAgent : MonoBehaviour
{
    private const int UcGameId = 0; // set to the game id issued by the SDK
    private const int UcCpId = 0; // set to the cp id issued by the SDK

    private float CurrentPrice;
    private static UcSdkAgent _instance = null;
    public static UcSdkAgent GetInstance()
    {
        // _instance is assigned only here, so an agent placed in a scene by other means is not
        // returned. The spawned object is renamed to the type name.
        if (_instance == null)
        {
            GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("Plugins/UcWeb/UcSdkAgent"));
            _instance = go.GetComponent<UcSdkAgent>();
            go.name = _instance.GetType().ToString();
        }
        return _instance;
    }

    private void Start()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    public void InitSDK()
    {
        // When the SDK is already initialized, login starts at once through InitDone.
        if (UCConfig.inited == false)
        {
            UCGameSdk.setOrientation((int)UCOrientation.UC_LANDSCAPE);
            UCGameSdk.initSDK(isLogoutNoExit: false, UCOrientation: UCOrientation.UC_LANDSCAPE,
                                gameId: UcGameId, cpId: UcCpId, serverId: 0, notifyUrl: string.Empty, openDebugMode: true, consoleLogOn: true);
        }
        else
        {
            InitDone();
        }

    }

    public void InitDone()
    {
        HideFloatButton();

        UCGameSdk.login(false, string.Empty);
    }

    public void LoginDone()
    {
        DataCache.Active.InitData();
    }

    public void LoginFail()
    {
        DataCache.m_dataLoading = false;
    }

    public void ShowFloatButton()
    {
		UCGameSdk.showFloatButton(100.0f, 20.0f, true);
    }

    public void HideFloatButton()
    {
		UCGameSdk.showFloatButton(100.0f, 20.0f, false);
    }

    public void Pay(float amount, string productId)
    {
        // Clears the previous order's state so that polling and FinishPay only see this purchase.
        OrderSucceeded = false;
        DataCache.Active.ignoreRefreshPlayerInfo = true;
        CurrentProductId = productId;
        CurrentOrderId = string.Empty;
        CurrentPrice = 0f;
        // For product gem and uuid 42, this gives productId=gem#uuid=42.
        string gameParamInfo = "productId=" + productId + "#uuid=" + DataCache.CurrentUuid;
        UCGameSdk.pay(isSandBoxUrl: true, amount: amount,
				             serverId: 0, extInfo: "0", uid: DataCache.UserName,
				             roleName: DataCache.CurrentPlayerInfo.GetWaveLevel().ToString(),
				             gameParamInfo: gameParamInfo, notifyUrl: string.Empty);
    }

    /// <summary>
    /// A non-empty CurrentProductId marks a purchase in progress. Polling continues only while it
    /// is set, and FinishPay empties it.
    /// </summary>
    private string CurrentProductId = string.Empty;
    private string CurrentOrderId = string.Empty;
    /// <summary>
    /// OrderSucceeded blocks FinishPay(false) once PayDone has reported success. time is the server
    /// time at PayDone, which starts the polling window.
    /// </summary>
    private bool OrderSucceeded = false;
    private int time;
    public void PayDone(string orderId, float amount)
    {
        CurrentOrderId = orderId;
        CurrentPrice = amount;
        OrderSucceeded = true;
        time = Global.GetServerTime();
        Invoke("RequestPlayerInfo", 0.5f);
    }

    private void RequestPlayerInfo()
    {
        NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_RequestPlayerInfo, RequestPlayerInfoDone, DataCache.CurrentUuid);
    }
    private void RequestPlayerInfoDone(bool done, string param, Dictionary<string, string> parameters)
    {
        // A failed request or an empty response ends polling without calling FinishPay.
        if (done)
        {
            if (!string.IsNullOrEmpty(param))
            {
                JsonData obj = LitJson.JsonMapper.ToObject(param);

                NetworkRequestUtils.Active.SetPlayerInfoFromJson(obj);
                int purchaseFlag = 0;
                // TryParse leaves purchaseFlag at 0 when the value is not an integer, which counts
                // as not yet purchased.
                int.TryParse(obj["purchaseFlag"].ToString(), out purchaseFlag);
                if (purchaseFlag > 0)
                {
                    FinishPay(true);
                    if (UIShop.Active)
                    {
                        UIShop.Active.UpdateText();
                    }
                }
                else if (!string.IsNullOrEmpty(CurrentProductId))
                {
                    // With PayDone at server time 100, a response at 105 polls again and one at
                    // 115 ends as a failure.
                    if (Global.GetServerTime() - time < 15)
                    {
                        Invoke("RequestPlayerInfo", 0.5f);
                    }
                    else
                    {
                        // OrderSucceeded is cleared first because FinishPay ignores a failure
                        // while it is true.
                        OrderSucceeded = false;
                        FinishPay(false);
                    }
                }
            }
        }
    }

    public void FinishPay(bool success = true)
    {
        if (OrderSucceeded && !success) return;

        Debug.Log("finish pay");
        OrderSucceeded = false;
        if (UIShop.Active)
        {
            UIShop.Active.ShowBuyResult(success, CurrentProductId, false);
        }
        if(UIGameManager.Active)
        {
            UIGameManager.Active.ReviveBuySuccess(success);
        }
        CurrentProductId = string.Empty;
        CurrentOrderId = string.Empty;
        CurrentPrice = 0f;
    }

    public void Logout()
    {
        UCGameSdk.logout();
    }

    public void QuitGame()
    {
        UCGameSdk.exitSDK();
    }

    public void SubmitExtendData()
    {
        //CP可以将玩家角色数据传到uc服务端，服务端做相应同步处理
        JsonData obj = new JsonData();
        obj["roleId"] = DataCache.CurrentUuid;
        obj["roleName"] = DataCache.UserName;
        // The role level is the current wave level, and both zone fields carry the same server
        // value.
        obj["roleLevel"] = DataCache.CurrentPlayerInfo.GetWaveLevel();
        obj["zoneId"] = NetworkRequestUtils.Server;
        obj["zoneName"] = NetworkRequestUtils.Server;
        string roleInfo = obj.ToJson();
        UCGameSdk.submitExtendData("loginGameRole", roleInfo);
    }

}
