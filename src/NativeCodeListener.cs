/*
 * Receives purchase, ad and platform callbacks on one persistent GameObject and turns them into
 * currency grants, analytics events and UI updates. The first instance to reach Start becomes the
 * static Active instance and starts the TalkingData session; later duplicates destroy themselves.
 * Purchase results reach the shop and revive screens through their own static Active instances,
 * and each is called only when that instance exists. A coroutine polls a server for currency
 * granted to this device, credits it, then asks the server to delete the grant. Account state is
 * polled in the same way: RequestPlayerInfo repeats until the response carries a positive purchase
 * flag.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class NativeCodeListener : MonoBehaviour 
{
    /// <summary>
    /// Set by the first instance that reaches Start and never cleared in this class, so it stays
    /// valid across scene loads.
    /// </summary>
    public static NativeCodeListener Active;
    public NativeCodeListener()
    {
    }

	public static string LAST_BUY_ITEM_ID = string.Empty;
	public static string BuyItemName = string.Empty;
    /// <summary>
    /// Read by FinishPay to tell the shop which product completed; nothing in this class assigns
    /// it.
    /// </summary>
    public static string CurrentProductId = string.Empty;

    void Awake() 
    {
        // Gives the object a fixed, predictable name (the class name), so callers that look up or
        // message a GameObject by name can reach it.
        this.gameObject.name = GetType().ToString();
        // Awake runs before Start, so even a duplicate is briefly made persistent; Start then
        // removes it.
        DontDestroyOnLoad(gameObject);
    }
	// Use this for initialization
    void Start()
    {
        // Keeps a single listener: when an object carried over from an earlier scene already holds
        // Active, this new copy is destroyed before it can start a second analytics session.
        if (Active != null)
		{
            Destroy(this.gameObject);
            return;
		}
        Active = this;

        TalkingDataManager.Init();
	}

    public void EarnGemViaTapjoy(string str)
    {
    }

    public void CurrencyEarned(string message)
    {
    }

    public void DisplayAdLoaded(string message)
    {
    }

    public void FullScreenAdLoaded(string message)
    {
    }

    void BuySuccess(string str)
    {
        // The product id is tested against the gem, coin and energy markers in that order, and the
        // first one it contains wins. An id matching none grants nothing, but the UI below is
        // still told the purchase succeeded.
        if (str.Contains(PurchaseManager.Gem))
        {
            // The amount to grant comes from the product id itself, through PurchaseManager.
            int num = PurchaseManager.GetNumByProductId(str);
            DataCache.CurrentPlayerInfo.AddSilicon(num);
            FlurryManager.LogEventWithPara("EarnCurrency", "" + num, "GemViaIap");
			AchievementManager.ReportAchievement (AchievementManager.Achievement.Achievement_FirstPay, false);
        }
        else if (str.Contains(PurchaseManager.Coin))
        {
            int num = PurchaseManager.GetNumByProductId(str);
            DataCache.CurrentPlayerInfo.AddGold(num);
			FlurryManager.LogEventWithPara("EarnCurrency", "" + num, "CoinViaIap");
			AchievementManager.ReportAchievement (AchievementManager.Achievement.Achievement_FirstPay, false);
        }
        else if (str.Contains(PurchaseManager.Energy))
        {
            int num = PurchaseManager.GetNumByProductId(str);
            DataCache.CurrentPlayerInfo.AddEnergy(num, false);
            FlurryManager.LogEventWithPara("EarnCurrency", "" + num, "EnergyViaIap");
			AchievementManager.ReportAchievement (AchievementManager.Achievement.Achievement_FirstPay, false);
        }
        
        // Runs for every success, whatever was granted, so a revive screen waiting on a purchase
        // is always released.
        if (UIGameManager.Active)
        {
            UIGameManager.Active.ReviveBuySuccess(true);
        }
        if (UIShop.Active)
        {
            UIShop.Active.ShowBuyResult(true, str, false);
        }
    }

    void BuyFailure(string str)
    {
        if (UIShop.Active)
        {
            UIShop.Active.ShowBuyResult(false, str, false);
        }
        if (UIGameManager.Active)
        {
            UIGameManager.Active.ReviveBuySuccess(false);
        }
    }

    void RefreshPrice(string str)
    {
        if (UIShop.Active)
        {
            // Expects "productId|prefix|number". With "$" and "0.990" in the last two fields the
            // shown price is "$0.99", because the parsed float is printed without trailing zeros.
            // Fewer than three fields makes the indexing below throw.
            string[] strs = str.Split('|');
            string type = string.Empty;
            int index = -1;
            string product_id = strs[0];
            // Coin is tested before gem here, which is the reverse of BuySuccess; an id with no
            // known marker is dropped.
            if (product_id.Contains(PurchaseManager.Coin))
            {
                type = PurchaseManager.Coin;
                index = PurchaseManager.GetNumByProductId(product_id);
            }
            else if (product_id.Contains(PurchaseManager.Gem))
            {
                type = PurchaseManager.Gem;
                index = PurchaseManager.GetNumByProductId(product_id);
            }
            else if (product_id.Contains(PurchaseManager.Energy))
            {
                type = PurchaseManager.Energy;
                index = PurchaseManager.GetNumByProductId(product_id);
            }
            else if (product_id.Contains(PurchaseManager.Package))
            {
                type = PurchaseManager.Package;
                index = PurchaseManager.GetNumByProductId(product_id);
            }
            else
            {
                return;
            }
            // A negative index from GetNumByProductId means no slot, so the shop is not touched.
            if (index >-1)
            {
                string money = strs[1] + float.Parse(strs[2]);
                UIShop.Active.RefreshPrice(type, index, money);
            }
        }
    }

    public void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            FlurryManager.LogEventWithPara("StartGameSession", Global.GetLocalHourTime(), "Enter Game");
        }

        // Pausing ends the analytics session and resuming starts a new one, so time in the
        // background is not counted.
        if (pause)
        {
            TalkingDataManager.End();
        }
        else
        {
            TalkingDataManager.Init();
        }

    }

    public void OnApplicationQuit()
    {
        // Leaving during a wave level, with neither the win flag nor the lose flag set, is
        // recorded as a failure of that wave with the reason "kill app" before the session is
        // closed.
        if (UILoading.LOAD_SCENE.Contains("Wave") && (!Global.isJustWin && !Global.isJustLose))
        {
            int level = DataCache.CurrentPlayerInfo.GetWaveLevel();
            TalkingDataManager.StageFail("Wave_" + level, "kill app");
        }

        TalkingDataManager.End();
    }

    void Update()
    {
        // Runs every frame so that anything switching auto-rotation back on is undone by the next
        // frame.
        CheckAutoRotation();
    }

    void CheckAutoRotation()
    {
        // Allows both landscape orientations and blocks both portrait ones. Each setter runs only
        // when its value differs from the wanted one.
        if (!Screen.autorotateToLandscapeLeft)
        {
            Screen.autorotateToLandscapeLeft = true;
        }
        if (!Screen.autorotateToLandscapeRight)
        {
            Screen.autorotateToLandscapeRight = true;
        }
        if (Screen.autorotateToPortrait)
        {
            Screen.autorotateToPortrait = false;
        }
        if (Screen.autorotateToPortraitUpsideDown)
        {
            Screen.autorotateToPortraitUpsideDown = false;
        }
    }

    static void SendMoneyToUser(string name, int buynum)
    {
        // The buynum > 0 check also guards the division by buynum further down.
        if (name == string.Empty || buynum <= 0)
        {
            return;
        }
        if (UIShop.Active)
        {
            // The shop is told of success before anything is credited, and with no product id.
            UIShop.Active.ShowBuyResult(true, string.Empty, false);
        }
        int currencyType = -1;
        int amount = 0;
        // Each name picks a fixed slot in PurchaseManager.CoinNumber or GemNumber (soft_1 is slot
        // 0, hard_6 is slot 5), multiplied by buynum. An unknown name leaves currencyType at -1
        // and amount at 0, so only the shop calls run.
        switch (name)
        {
            case "soft_1":
                Debug.Log("soft_1");
                DataCache.CurrentPlayerInfo.AddGold(PurchaseManager.CoinNumber[0] * buynum);
                currencyType = 1;
                amount = PurchaseManager.CoinNumber[0] * buynum;
                break;
            case "soft_2":
                Debug.Log("soft_2");
                DataCache.CurrentPlayerInfo.AddGold(PurchaseManager.CoinNumber[1] * buynum);
                currencyType = 1;
                amount = PurchaseManager.CoinNumber[1] * buynum;
                break;
            case "soft_3":
                Debug.Log("soft_3");
                DataCache.CurrentPlayerInfo.AddGold(PurchaseManager.CoinNumber[2] * buynum);
                currencyType = 1;
                amount = PurchaseManager.CoinNumber[2] * buynum;
                break;
            case "soft_4":
                Debug.Log("soft_4");
                DataCache.CurrentPlayerInfo.AddGold(PurchaseManager.CoinNumber[3] * buynum);
                currencyType = 1;
                amount = PurchaseManager.CoinNumber[3] * buynum;
                break;
            case "soft_5":
                Debug.Log("soft_5");
                DataCache.CurrentPlayerInfo.AddGold(PurchaseManager.CoinNumber[4] * buynum);
                currencyType = 1;
                amount = PurchaseManager.CoinNumber[4] * buynum;
                break;
            case "soft_6":
                Debug.Log("soft_6");
                DataCache.CurrentPlayerInfo.AddGold(PurchaseManager.CoinNumber[5] * buynum);
                currencyType = 1;
                amount = PurchaseManager.CoinNumber[5] * buynum;
                break;
            case "hard_1":
                Debug.Log("hard_1");
                DataCache.CurrentPlayerInfo.AddSilicon(PurchaseManager.GemNumber[0] * buynum);
                currencyType = 2;
                amount = PurchaseManager.GemNumber[0] * buynum;
                break;
            case "hard_2":
                Debug.Log("hard_2");
                DataCache.CurrentPlayerInfo.AddSilicon(PurchaseManager.GemNumber[1] * buynum);
                currencyType = 2;
                amount = PurchaseManager.GemNumber[1] * buynum;
                break;
            case "hard_3":
                Debug.Log("hard_3");
                DataCache.CurrentPlayerInfo.AddSilicon(PurchaseManager.GemNumber[2] * buynum);
                currencyType = 2;
                amount = PurchaseManager.GemNumber[2] * buynum;
                break;
            case "hard_4":
                Debug.Log("hard_4");
                DataCache.CurrentPlayerInfo.AddSilicon(PurchaseManager.GemNumber[3] * buynum);
                currencyType = 2;
                amount = PurchaseManager.GemNumber[3] * buynum;
                break;
            case "hard_5":
                Debug.Log("hard_5");
                DataCache.CurrentPlayerInfo.AddSilicon(PurchaseManager.GemNumber[4] * buynum);
                currencyType = 2;
                amount = PurchaseManager.GemNumber[4] * buynum;
                break;
            case "hard_6":
                Debug.Log("hard_6");
                DataCache.CurrentPlayerInfo.AddSilicon(PurchaseManager.GemNumber[5] * buynum);
                currencyType = 2;
                amount = PurchaseManager.GemNumber[5] * buynum;
                break;
            default:
                break;
        }
        // Recovers the size of one unit. With CoinNumber[1] = 500 and buynum = 3, amount is 1500
        // and value is 500, which is logged as "Value:500Num:3".
        int value = amount / buynum;
        if (currencyType > 0 && UIGameManager.Active)
        {
            UIGameManager.Active.ReviveBuySuccess(true);
        }
        if (currencyType == 1)
        {
            FlurryManager.LogEventWithPara("EarnCurrency", "Value:" + value + "Num:" + buynum, "CoinViaIap");
        }
        else if (currencyType == 2)
        {
            FlurryManager.LogEventWithPara("EarnCurrency", "Value:" + value + "Num:" + buynum, "GemViaIap");
        }
        if (UIShop.Active)
        {
            UIShop.Active.UpdateText();
        }
    }

    void BuyGoogleItemReslutOk(string param)
    {
    }

    void BuyGoogleItemReslutNo(string param)
    {
        if (UIShop.Active)
        {
            UIShop.Active.ShowBuyResult(false, param, false);
        }
        if (UIGameManager.Active)
        {
            UIGameManager.Active.ReviveBuySuccess(false);
        }
    }

    void BuyGoogleItemReslutConsumeNo(string param)
    {
        if (UIShop.Active)
        {
            UIShop.Active.ShowBuyResult(param);
        }
        if (UIGameManager.Active)
        {
            UIGameManager.Active.ReviveBuySuccess(false);
        }
    }

    public void StartServerPackage()
    {
        // An empty id makes the coroutine fall back to the device's MAC address.
        StartCoroutine("GetServerPackage", string.Empty);
    }

    public void StartServerPackage(string macId)
    {
        StartCoroutine("GetServerPackage", macId);
    }

    //获取服务器上的现金券和硅数量
    IEnumerator GetServerPackage(string macId)
    {
        string Geturl = Global.ServerRockPayGetUrl;
        string Delurl = Global.ServerRockPayDelUrl;
        string checkKey = Global.ServerCheckKey;
        if (string.IsNullOrEmpty(macId))
        {
            macId = Global.GetMacAddress();
        }
        // Lowercasing before hashing means the same device always gives the same v_code, whatever
        // the case of the input.
        macId = macId.ToLower();
        string md5 = Global.Md5Sum(checkKey + macId);
        string url = Geturl + "macid=" + macId + "&v_code=" + md5;
        // A random "t" value makes each request URL different, so an earlier cached response is
        // not reused.
        url += "&t=" + UnityEngine.Random.Range(0, 1234567890);
        WWW httpRequest = new WWW(url);

        yield return httpRequest;
        if (httpRequest.isDone)
        {
            string result = httpRequest.text;
            // "0" means nothing is waiting. Otherwise three '|' fields are expected: the second is
            // gold and the third is silicon, and the first is ignored. A field that fails to parse
            // counts as 0.
            if (result != "0")
            {
                string[] strs = result.Split('|');
                if (strs.Length == 3)
                {
                    int serverMoney = 0;
                    int.TryParse(strs[1], out serverMoney);
                    int serverWalnutrium = 0;
                    int.TryParse(strs[2], out serverWalnutrium);
                    // Nothing is credited without a current player. In that case the delete
                    // request is never sent, so the grant stays on the server.
                    if (DataCache.CurrentPlayerInfo != null)
                    {
                        if (serverMoney > 0 || serverWalnutrium > 0)
                        {
                            if (serverMoney > 0)
                            {
                                DataCache.CurrentPlayerInfo.AddGold(serverMoney);
                            }
                            if (serverWalnutrium > 0)
                            {
                                DataCache.CurrentPlayerInfo.AddSilicon(serverWalnutrium);
                                TalkingDataManager.HardCurrencyReward(serverWalnutrium, "SendViaServer");
                            }

                            if (UIShop.Active)
                            {
                                UIShop.Active.UpdateText();
                            }
                            if (UIGameManager.Active)
                            {
                                UIGameManager.Active.StartReviveMenu();
                            }
                            // Sent only after crediting, with the same macid and v_code, so the
                            // server can remove the grant that was just applied. Its response is
                            // not read.
                            url = Delurl + "macid=" + macId + "&v_code=" + md5;
                            httpRequest = new WWW(url);
                            yield return httpRequest;
                        }
                    }
                }
            }
        }
    }

    public void HardCurrencyChargeRequest(string str)
    {
        // Expects "orderId|iapId|amount|currencyType". The amount is parsed with double.Parse,
        // which throws on malformed text.
        string[] strs = str.Split('|');
        string orderId = strs[0];
        string iapId = strs[1];
        double currencyAmount = double.Parse(strs[2]);
        string currencyType = strs[3];

        double virtualCurrencyAmount = 0d;
        string paymentType = "unknown";
        if (virtualCurrencyAmount > 0)
        {
            TalkingDataManager.HardCurrencyChargeRequest(orderId, iapId, currencyAmount, currencyType, virtualCurrencyAmount, paymentType);
            Debug.Log("HardCurrencyChargeRequest: orderId: " + orderId + ", iapId: " + iapId + ", currencyAmount: " + currencyAmount + ", currencyType: " + currencyType + ", virtualCurrencyAmount: " + virtualCurrencyAmount);
        }
    }
    public void HardCurrencyChargeSuccess(string orderId = "")
    {
        TalkingDataManager.HardCurrencyChargeSuccess(orderId);
        Debug.Log("HardCurrencyChargeSuccess: orderId: " + orderId);
    }


    void RequestPlayerInfo()
    {
        // Sends the current player's UUID; the answer arrives in RequestPlayerInfoDone.
        NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_RequestPlayerInfo, new NetworkRequestUtils.HttpResponse(RequestPlayerInfoDone), new string[] { DataCache.CurrentUuid });
    }

    void RequestPlayerInfoDone(bool done, string param, Dictionary<string, string> parameters)
    {
        if (done
       && !string.IsNullOrEmpty(param))
        {
            // Applies the player info from every successful response, even one that will be
            // requested again.
            JsonData jsonData = JsonMapper.ToObject(param);
            NetworkRequestUtils.Active.SetPlayerInfoFromJson(jsonData);
            int flag = 0;
            int.TryParse(jsonData["purchaseFlag"].ToString(), out flag);
            // A positive purchaseFlag completes the purchase. Any other value sends a new request,
            // so polling continues until the flag appears or a response fails or comes back empty.
            if (flag > 0)
            {
                FinishPay();
            }
            else
            {
                RequestPlayerInfo();
            }
        }
    }

    /// <summary>
    /// Completes a purchase confirmed by the server: it releases the revive screen, reports success
    /// for CurrentProductId to the shop and records the charge with an empty order id.
    /// </summary>
    void FinishPay()
    {
        if (UIGameManager.Active)
        {
            UIGameManager.Active.ReviveBuySuccess(true);
        }
        if (UIShop.Active)
        {
            UIShop.Active.ShowBuyResult(true, CurrentProductId, false);
        }
        HardCurrencyChargeSuccess(string.Empty);
    }

}
