/*
 * Builds the game's server URLs, sends one form POST at a time to them, and hands the parsed reply
 * back through an HttpResponse callback. Request turns the caller's positional strings into named
 * fields with GetParameters, which also appends a v_code hash. NetworkRequest DES-encrypts the
 * form, waits on a WWW, decrypts the reply and checks for version or login errors before invoking
 * the callback. Update drives two timers in the meantime: a short delay before the loading spinner
 * appears, and a 15-second time-out that disposes the request and shows the failure dialog.
 * SetPlayerInfoFromJson copies a player-info reply into DataCache, Global and PurchaseManager,
 * then reports achievements that became newly earned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class NetworkRequestUtils : MonoBehaviour
{
		/// <summary>
		/// Callback for a finished request. done is true only when a non-empty reply decrypted and
		/// parsed without a versionError or needLogin flag. parameters holds the named fields that
		/// were sent, without v_code and with an added "url" entry.
		/// </summary>
		public delegate void HttpResponse (bool done, string result, Dictionary<string,string> parameters);
	
		/// <summary>
		/// Backing field for Active. Start sets it to the first instance and destroys any later
		/// duplicates.
		/// </summary>
		public static NetworkRequestUtils m_active;
		
		public static string LoginSpecialKey = string.Empty;

		// tag for using server data for testing
		public static bool UsingNetworkData = true;

		/// <summary>
		/// Path segment placed between Url_Billing and each billing script name.
		/// </summary>
		public static string BillingPath = "billing/";
	
		public static string Server = string.Empty;
		/// <summary>
		/// Host for every game URL, read through Url_Main on each access. Changing it changes every
		/// Url_ game property, so URLs built before and after a change won't compare equal in
		/// GetParameters.
		/// </summary>
		public static string Url_Ip = string.Empty;
		/// <summary>
		/// Path segment placed between Url_Main and each game script name.
		/// </summary>
		public static string GamePath = "game/";

		// login key which is generated in first login result and will be sent to server for every http request
		public static string loginKey = string.Empty;
	
		// The indicate string for using Md5 to do verifacation, for every http request all params are used to generate a string, then add this secret string, 
    // then md5 the whole string to do verification on server side. If they are matched, request is accepted otherwise it is invalid.
    public static string VerifyKey = "PLACEHOLDER_VERIFY_KEY";

    /// <summary>
    /// Seconds left before the spinner is shown. Zero means no pending show.
    /// </summary>
    private float ProcessingSpinnerTimer = 0;

    /// <summary>
    /// Delay set by PushNetworkProcessingSpinner, so a request that finishes within 0.2 s never
    /// shows the spinner.
    /// </summary>
    private float ProcessingSpinnerAppearInteval = 0.2f;

    /// <summary>
    /// Count of requests currently counted as in flight. Request refuses new calls while it is
    /// above zero, so at most one counted request runs at a time.
    /// </summary>
    private int ProcessingUrlNumber = 0;

    /// <summary>
    /// Spinner prefab, instantiated at most once per NetworkProcessingObject lifetime.
    /// </summary>
    public GameObject NetworkProcessingPrefab;

    /// <summary>
    /// Spinner instance, kept after hiding and re-activated rather than recreated.
    /// </summary>
    private GameObject NetworkProcessingObject;

    /// <summary>
    /// Seconds before UpdateTimeOutTimer abandons a request.
    /// </summary>
    private float TimeOutDuration = 15;

    /// <summary>
    /// Counts down to zero in UpdateTimeOutTimer. Zero means no time-out is armed. NetworkRequest
    /// clears it when the WWW yields.
    /// </summary>
    private float TimeOutTimer = 0;

    /// <summary>
    /// Most recent WWW created by NetworkRequest. UpdateTimeOutTimer disposes it when the time-out
    /// fires.
    /// </summary>
    public WWW CurrentHttpRequest;

    /// <summary>
    /// Set when the time-out disposed CurrentHttpRequest. NetworkRequest reads it after the yield
    /// to skip the spinner pop and fail dialog that the time-out already did.
    /// </summary>
    private bool CurrentHttpRequestDisposed = false;

    /// <summary>
    /// URL of the last request sent. The time-out uses it to choose the dialog, and RetryRequest
    /// resends to it.
    /// </summary>
    private string CurrentUrl;

    /// <summary>
    /// Callback of the last request, reused by RetryRequest.
    /// </summary>
    private NetworkRequestUtils.HttpResponse CurrentResponse;

    /// <summary>
    /// Same dictionary object NetworkRequest built and sent. NetworkRequest later removes v_code
    /// from it and adds "url", so RetryRequest sees those edits.
    /// </summary>
    private Dictionary<string, string> CurrentParameters = new Dictionary<string, string>();

		/// <summary>
		/// Returns the cached instance, or looks up a scene object named exactly
		/// "NetworkRequestUtils" the first time it is read. It returns null if no such object
		/// exists or it lacks this component.
		/// </summary>
		public static NetworkRequestUtils Active {

				get {
						if (m_active == null) {
								GameObject go = GameObject.Find ("NetworkRequestUtils");
								if (go) {
										m_active = go.GetComponent<NetworkRequestUtils> ();
								}
						}
						return m_active;
				}

				set {
						m_active = value;
				}
		}

	// network link url related to billing
	public static string Url_Billing
	{
		get
		{
	        // Billing base is fixed and ignores Url_Ip, so billing URLs don't follow a change of
	        // game server.
	        return "http://203.0.113.10/";
		}
	}
	
	public static string Url_Account
	{
		get
		{
			// Each billing property is Url_Billing + BillingPath + script name, rebuilt on every
			// read, for example Url_Billing followed by "billing/Account.php".
			return Url_Billing + BillingPath +"Account.php";
		}
	}
	
	public static string Url_IapVerifyReceipt
	{
		get
		{
			return Url_Billing + BillingPath + "IapVerifyReceipt.php";
		}
	}

	public static string Url_I4GetBillNumber
	{
		get
		{
      		return Url_Billing + BillingPath + "I4GetBillNumber.php";
		}
	}
	
	public static string Url_MiGetTransactionId
	{
		get
		{
			return Url_Billing + BillingPath +"MiGetTransactionId.php";
		}
	}
	
	public static string Url_MiPayCallback
	{
		get
		{
			return Url_Billing + BillingPath +"MiPayCallback.php";
		}
	}
	
	public static string Url_GetTransactionId
	{
		get
		{
			return Url_Billing + BillingPath + "GetTransactionId.php";
		}
	}

	// network link urls related to main game urls
		public static string Url_Main {
		    get {
		        return "http://" + Url_Ip + "/";
		    }
		}

		public static string Url_Login {
				get {
						return Url_Main + GamePath + "Login.php";
				}
		}

		public static string Url_RequestPlayerInfo {
				get {
						return Url_Main + GamePath + "GetPlayerInfo.php";
				}
		}
	
		/// <summary>
		/// Like the properties above, these getters rebuild their string on every read.
		/// </summary>
		public static string Url_FirstGame {
				get {
						return Url_Main + GamePath + "FirstGame.php";
				}
		}
	
		public static string Url_EndStatus {
				get {
						return Url_Main + GamePath + "EndStatus.php";
				}
		}

		public static string Url_Tutorial {
				get {
						return Url_Main + GamePath + "Tutorial.php";
				}
		}

		public static string Url_BattleStart {
				get {
						return Url_Main + GamePath + "BattleStart.php";
				}
		}
	
		public static string Url_BattleEnd {
				get {
						return Url_Main + GamePath + "BattleEnd.php";
				}
		}
	
		public static string Url_Revive {
				get {
						return Url_Main + GamePath + "Revive.php";
				}
		}
	
		public static string Url_BuyEnergy {
				get {
						return Url_Main + GamePath + "BuyEnergy.php";
				}
		}

    public static string Url_EquipSkill {
        get {
            return Url_Main + GamePath + "EquipSkill.php";
        }
    }

		public static string Url_UnequipSkill {
				get {
						return Url_Main + GamePath + "UnequipSkill.php";
				}
		}
	
		public static string Url_SkillLevelUp {
				get {
						return Url_Main + GamePath + "SkillLevelUp.php";
				}
		}
	
		public static string Url_FacilityLevelUp {
				get {
						return Url_Main + GamePath + "FacilityLevelUp.php";
				}
		}
	
		public static string Url_EquipFacility {
				get {
						return Url_Main + GamePath + "EquipFacility.php";
				}
		}
	
		public static string Url_SetWeaponStatus {
				get {
						return Url_Main + GamePath + "SetWeaponStatus.php";
				}
		}
	
		public static string Url_SetArmorStatus {
				get {
						return Url_Main + GamePath + "SetArmorStatus.php";
				}
		}
	
		public static string Url_LevelUpWeapon {
				get {
						return Url_Main + GamePath + "LevelUpWeapon.php";
				}
		}
	
		public static string Url_LevelUpArmor {
				get {
						return Url_Main + GamePath + "LevelUpArmor.php";
				}
		}

		public static string Url_GetDailyBonus {
				get {
						return Url_Main + GamePath + "GetDailyBonus.php";
				}
		}
	
		public static string Url_ExchangeCurrency {
				get {
						return Url_Main + GamePath + "ExchangeCurrency.php";
				}
		}
	
		public static string Url_GetAchievementReward {
				get {
						return Url_Main + GamePath + "GetAchievementReward.php";
				}
		}
	
		public static string Url_GetLeaderboardAll {
				get {
						return Url_Main + GamePath + "GetLeaderboardAll.php";
				}
		}
	
		public static string Url_GetLeaderboardWeek {
				get {
						return Url_Main + GamePath + "GetLeaderboardWeek.php";
				}
		}
	
		public static string Url_GetLeaderboardBonusInfo {
				get {
						return Url_Main + GamePath + "GetLeaderboardBonusInfo.php";
				}
		}
	
		public static string Url_WipeOut {
				get {
						return Url_Main + GamePath + "WipeOut.php";
				}
		}
	
		public static string Url_GetDuelPlayers {
				get {
						return Url_Main + GamePath + "GetDuelPlayers.php";
				}
		}
	
		public static string Url_DuelStart {
				get {
						return Url_Main + GamePath + "DuelStart.php";
				}
		}
	
		public static string Url_DuelEnd {
				get {
						return Url_Main + GamePath + "DuelEnd.php";
				}
		}
	
		public static string Url_CreditExchange {
				get {
						return Url_Main + GamePath + "CreditExchange.php";
				}
		}
	
		public static string Url_CreateUserName {
				get {
						return Url_Main + GamePath + "CreateUserName.php";
				}
		}

	
		public static string Url_GetUpdateUrl {
				get {
						return Url_Main + GamePath + "GetUpdateUrl.php";
				}
		}

		public static string Url_Gacha {
				get {
						return Url_Main + GamePath + "Gacha.php";
				}
		}
	
		public static string Url_RefreshExtraAttribute {
				get {
						return Url_Main + GamePath + "RefreshExtraAttribute.php";
				}
		}
	
		public static string Url_I4LoginVerify {
				get {
						return Url_Main + GamePath + "I4LoginVerify.php";
				}
		}
	
		public static string Url_Cheat {
				get {
						return Url_Main + GamePath + "Cheat.php";
				}
		}
	
		public static string Url_IapForEditor {
				get {
						return Url_Main + GamePath + "IapForEditor.php";
				}
		}
	
		/// <summary>
		/// Keeps a single instance: a second instance finds Active already pointing at another
		/// component and destroys its own GameObject before it can overwrite Active.
		/// </summary>
		private void Start ()
		{
				if (Active != null) {
						if (Active != null && Active != this) {
								Destroy (gameObject);
								return;
						}
				}
		
				Active = this;
		}

    /// <summary>
    /// Both timers count down by Time.deltaTime, so they stop while the component is disabled, and
    /// they slow or stop when Time.timeScale is reduced or zero.
    /// </summary>
    void Update()
    {
        UpdateProcessingSpinnerTimer();
        UpdateTimeOutTimer();
    }
	
    /// <summary>
    /// Joins the values with no separator, appends VerifyKey and hashes the whole string with
    /// Global.Md5Sum. For example, {"u1","3"} hashes "u13" + VerifyKey. Null or empty input hashes
    /// VerifyKey alone. Because there is no separator, {"u1","3"} and {"u","13"} give the same
    /// code.
    /// </summary>
    public static string GetVerifyCode(string[] parameters)
    {
        string str = string.Empty;
        if (parameters != null && parameters.Length > 0)
        {
            // Walks the raw array rather than the named dictionary, so values that no branch of
            // GetParameters reads are still part of the hash.
            for (int i = 0; i < parameters.Length; i++)
            {
                str += parameters[i];
            }
        }
		
        str += VerifyKey;

        return Global.Md5Sum(str);
    }

    /// <summary>
    /// Maps positional values to the field names the chosen URL expects, matching main against the
    /// Url_ properties as full strings. Callers must pass at least as many values as the matching
    /// branch reads, in that order, or indexing throws IndexOutOfRangeException. A URL that matches
    /// no branch yields a dictionary holding only v_code.
    /// </summary>
    public static Dictionary<string, string> GetParameters(string main, string[] parameters)
    {
        Dictionary<string, string> result = new Dictionary<string, string>();

        // common part
        if (main.Equals(Url_Cheat))
        {
            result.Add("uuid", parameters[0]);
        }
        else if (main.Equals(Url_IapForEditor))
        {
            result.Add("uuid", parameters[0]);
            result.Add("product_id", parameters[1]);
        }

        // login url
        if (main.Equals(Url_Account))
        {
            result.Add("debug", parameters[0]);
            result.Add("loginType", parameters[1]);
            result.Add("userid", parameters[2]);
        }
        else if (main.Equals(Url_Login))
        {
            result.Add("uuid", parameters[0]);
            result.Add("username", parameters[1]);
            result.Add("specialKey", parameters[2]);
        }
        // request player data url
        else if (main.Equals(Url_RequestPlayerInfo))
        {
            result.Add("uuid", parameters[0]);
        }
        else if (main.Equals(Url_FirstGame))
        {
            result.Add("uuid", parameters[0]);
        }
        else if (main.Equals(Url_EndStatus))
        {
            result.Add("uuid", parameters[0]);
            result.Add("action", parameters[1]);
        }
        else if (main.Equals(Url_Tutorial))
        {
            result.Add("uuid", parameters[0]);
            result.Add("type", parameters[1]);
            result.Add("index", parameters[2]);
        }
        else if (main.Equals(Url_BattleStart))
        {
            result.Add("uuid", parameters[0]);
            result.Add("wave", parameters[1]);
        }
        else if (main.Equals(Url_BattleEnd))
        {
            // BattleEnd takes 13 values in this exact order, indexes 0 to 12.
            result.Add("uuid", parameters[0]);
            result.Add("win", parameters[1]);
            result.Add("wave", parameters[2]);
            result.Add("gold", parameters[3]);
            result.Add("combo", parameters[4]);
            result.Add("playTime", parameters[5]);
            result.Add("enemyKillNum", parameters[6]);
            result.Add("lowHp", parameters[7]);
            result.Add("charIndex", parameters[8]);
            result.Add("extremeBlack", parameters[9]);
            result.Add("battleTempKey", parameters[10]);
            result.Add("weaponId", parameters[11]);
            result.Add("perfectWave", parameters[12]);
        }
        else if (main.Equals(Url_Revive))
        {
            result.Add("uuid", parameters[0]);
        }
        else if (main.Equals(Url_BuyEnergy))
        {
            result.Add("uuid", parameters[0]);
        }
        else if (main.Equals(Url_EquipSkill))
        {
            result.Add("uuid", parameters[0]);
            result.Add("skillIndex", parameters[1]);
            result.Add("skillName", parameters[2]);
        }
        else if (main.Equals(Url_UnequipSkill))
        {
            result.Add("uuid", parameters[0]);
            result.Add("skillIndex", parameters[1]);
        }
        else if (main.Equals(Url_SkillLevelUp))
        {
            result.Add("uuid", parameters[0]);
            result.Add("skillName", parameters[1]);
        }
        else if (main.Equals(Url_FacilityLevelUp))
        {
            result.Add("uuid", parameters[0]);
            result.Add("facilityType", parameters[1]);
        }
        else if (main.Equals(Url_EquipFacility))
        {
            result.Add("uuid", parameters[0]);
            result.Add("posType", parameters[1]);
            result.Add("facilityType", parameters[2]);
        }
        else if (main.Equals(Url_SetWeaponStatus))
        {
            result.Add("uuid", parameters[0]);
            result.Add("charIndex", parameters[1]);
            result.Add("weaponName", parameters[2]);
            result.Add("targetStatus", parameters[3]);
        }
        else if (main.Equals(Url_SetArmorStatus))
        {
            result.Add("uuid", parameters[0]);
            result.Add("charIndex", parameters[1]);
            result.Add("armorName", parameters[2]);
            result.Add("targetStatus", parameters[3]);
        }
        else if (main.Equals(Url_LevelUpWeapon))
        {
            result.Add("uuid", parameters[0]);
            result.Add("charIndex", parameters[1]);
            result.Add("weaponName", parameters[2]);
        }
        else if (main.Equals(Url_LevelUpArmor))
        {
            result.Add("uuid", parameters[0]);
            result.Add("charIndex", parameters[1]);
            result.Add("armorName", parameters[2]);
        }
        else if (main.Equals(Url_GetDailyBonus))
        {
            result.Add("uuid", parameters[0]);
        }
        else if (main.Equals(Url_IapVerifyReceipt))
        {
            // Unlike most branches, uuid is the second value here. Callers ordering by habit would
            // swap transaction_id and uuid.
            result.Add("transaction_id", parameters[0]);
            result.Add("uuid", parameters[1]);
            result.Add("product_id", parameters[2]);
            result.Add("receipt", parameters[3]);
            result.Add("sandbox", parameters[4]);
        }
        else if (main.Equals(Url_ExchangeCurrency))
        {
            result.Add("uuid", parameters[0]);
            result.Add("gemNum", parameters[1]);
        }
        else if (main.Equals(Url_GetAchievementReward))
        {
            result.Add("uuid", parameters[0]);
            result.Add("achievement", parameters[1]);
        }
        else if (main.Equals(Url_I4LoginVerify))
        {
            result.Add("token", parameters[0]);
        }
        else if (main.Equals(Url_I4GetBillNumber))
        {
            result.Add("uuid", parameters[0]);
            result.Add("i4UserId", parameters[1]);
            result.Add("product_id", parameters[2]);
            result.Add("price", parameters[3]);
        }
        else if (main.Equals(Url_GetLeaderboardAll))
        {
            result.Add("uuid", parameters[0]);
            result.Add("offset", parameters[1]);
            result.Add("length", parameters[2]);
        }
        else if (main.Equals(Url_GetLeaderboardWeek))
        {
            result.Add("uuid", parameters[0]);
            result.Add("offset", parameters[1]);
            result.Add("length", parameters[2]);
        }
        else if (main.Equals(Url_GetLeaderboardBonusInfo))
        {
            result.Add("uuid", parameters[0]);
            result.Add("type", parameters[1]);
        }
        else if (main.Equals(Url_WipeOut))
        {
            result.Add("uuid", parameters[0]);
            result.Add("wave", parameters[1]);
        }
        else if (main.Equals(Url_GetDuelPlayers))
        {
            result.Add("uuid", parameters[0]);
        }
        else if (main.Equals(Url_DuelStart))
        {
            result.Add("uuid", parameters[0]);
            result.Add("rivalUuid", parameters[1]);
        }
        else if (main.Equals(Url_DuelEnd))
        {
            result.Add("uuid", parameters[0]);
            result.Add("rivalUuid", parameters[1]);
            result.Add("tempKey", parameters[2]);
            result.Add("win", parameters[3]);
        }
        else if (main.Equals(Url_CreditExchange))
        {
            result.Add("uuid", parameters[0]);
            result.Add("materialId", parameters[1]);
        }
        else if (main.Equals(Url_CreateUserName))
        {
            result.Add("uuid", parameters[0]);
            result.Add("username", parameters[1]);
        }
        else if (main.Equals(Url_MiGetTransactionId))
        {
            result.Add("uuid", parameters[0]);
            result.Add("miUserId", parameters[1]);
            result.Add("product_id", parameters[2]);
            result.Add("price", parameters[3]);
        }
        else if (main.Equals(Url_GetUpdateUrl))
        {
            // GetUpdateUrl and I4LoginVerify send no uuid. Their only value is loginType or token.
            result.Add("loginType", parameters[0]);
        }
        else if (main.Equals(Url_GetTransactionId))
        {
            result.Add("uuid", parameters[0]);
            result.Add("userId", parameters[1]);
            result.Add("product_id", parameters[2]);
            result.Add("price", parameters[3]);
            result.Add("loginType", parameters[4]);
        }
        else if (main.Equals(Url_Gacha))
        {
            result.Add("uuid", parameters[0]);
            result.Add("type", parameters[1]);
        }
        else if (main.Equals(Url_RefreshExtraAttribute))
        {
            result.Add("uuid", parameters[0]);
            result.Add("equipmentName", parameters[1]);
            result.Add("index", parameters[2]);
        }

        // Added last and computed from the raw array, so the hash covers every value passed, even
        // when the branch reads fewer.
        result.Add("v_code", GetVerifyCode(parameters));

        return result;
    }

    /// <summary>
    /// Fires once. When the delay crosses zero it clamps to zero and shows the spinner. While the
    /// timer is zero it does nothing.
    /// </summary>
    private void UpdateProcessingSpinnerTimer()
    {
        if (ProcessingSpinnerTimer > 0)
        {
            ProcessingSpinnerTimer -= Time.deltaTime;
            if (ProcessingSpinnerTimer <= 0)
            {
                ProcessingSpinnerTimer = 0;
                SetNetworkProcessingSpinner();
            }
        }
    }

    /// <summary>
    /// Cancels a pending show without touching an already visible spinner or the request count.
    /// </summary>
    public void ClearProcessingSpinnerTimer()
    {
        ProcessingSpinnerTimer = 0;
    }

    /// <summary>
    /// Creates the spinner on first use, otherwise re-activates the existing one. DelayLogout also
    /// calls it directly to show the spinner at once.
    /// </summary>
    public void SetNetworkProcessingSpinner()
    {
        if (NetworkProcessingObject == null)
        {
            NetworkProcessingObject = (GameObject)Instantiate(NetworkProcessingPrefab);
        }
        else
        {
            if (!NetworkProcessingObject.activeSelf)
            {
                NetworkProcessingObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Arms the delay only when the spinner is missing or hidden, so a spinner already on screen
    /// stays up without a new delay. The count goes up in either case.
    /// </summary>
    private void PushNetworkProcessingSpinner()
    {
        if(NetworkProcessingObject == null || NetworkProcessingObject.activeInHierarchy == false)
        {
            ProcessingSpinnerTimer = ProcessingSpinnerAppearInteval;
        }
        ProcessingUrlNumber++;
    }

    /// <summary>
    /// Hides the spinner only when the count drops to zero or below, and cancels any pending show
    /// so it cannot pop up after the request ends.
    /// </summary>
    private void PopNetworkProcessingSpinner()
    {
        ProcessingUrlNumber--;
        if (ProcessingUrlNumber <= 0)
        {
            ProcessingSpinnerTimer = 0;
            if (NetworkProcessingObject)
            {
                NetworkProcessingObject.SetActive(false);
            }
        }
    }

    public int GetCurrentRequestNumber()
    {
        return ProcessingUrlNumber;
    }

    /// <summary>
    /// On expiry it does the end-of-request work itself: it disposes the WWW, clears
    /// BattleStartIgnore for BattleEnd, shows the fail dialog and pops the spinner.
    /// CurrentHttpRequestDisposed tells NetworkRequest not to repeat these steps.
    /// </summary>
    private void UpdateTimeOutTimer()
    {
        if(TimeOutTimer > 0)
        {
            TimeOutTimer -= Time.deltaTime;
            if(TimeOutTimer <= 0)
            {
                TimeOutTimer = 0;
				if(CurrentHttpRequest != null)
				{
	                CurrentHttpRequest.Dispose();
	                CurrentHttpRequestDisposed = true;
				}
                // CurrentUrl is set by NetworkRequest. The timer is only armed in Request, before
                // that coroutine starts.
                if(CurrentUrl.Equals(Url_BattleEnd) && UIShop.Active)
                {
                    UIShop.Active.BattleStartIgnore = false;
                }
                FailDialog(CurrentUrl);
                PopNetworkProcessingSpinner();
            }
        }
    }

    /// <summary>
    /// Dialog callback that resends the last request. It strips the "url" key that NetworkRequest
    /// added, then passes the remaining dictionary values back as positional parameters. Their
    /// order follows the dictionary's enumeration order, which GetParameters relies on to name them
    /// again. It goes through the non-retry overload, so the time-out is re-armed.
    /// </summary>
    private void RetryRequest()
    {
        WarningDialog.Active.HideWarningDialog(false);
        if(CurrentParameters.ContainsKey("url"))
        {
            CurrentParameters.Remove("url");
        }

        string[] parameters = new string[CurrentParameters.Count];
        CurrentParameters.Values.CopyTo(parameters, 0);
        Request(CurrentUrl, CurrentResponse, parameters);
    }

    /// <summary>
    /// Default entry point: a first attempt that arms the time-out.
    /// </summary>
    public void Request(string url, HttpResponse response, params string[] parameters)
    {
        Request(url, response, false, parameters);
    }

    /// <summary>
    /// retry true leaves TimeOutTimer as it is instead of restarting it.
    /// </summary>
    public void Request(string url, HttpResponse response, bool retry, params string[] parameters)
    {
        if(UsingNetworkData == false)
        {
            return;
        }
		
        // Drops the call silently while another counted request is in flight. No callback fires,
        // so callers can't tell a dropped call from a pending one.
        if(GetCurrentRequestNumber() > 0 /* not finished url request*/)
        {
            return;
        }

        // Tutorial requests skip the spinner count and the time-out. They neither block nor are
        // timed out, and later the spinner pop and fail dialog are skipped for them too.
        if(url.Equals(Url_Tutorial) == false)
        {
            PushNetworkProcessingSpinner();
            if(retry == false)
            {
                TimeOutTimer = TimeOutDuration;
            }
        }
        

        // GetParameters runs here synchronously, so a short parameter array throws in the caller's
        // frame, before any coroutine starts.
        StartCoroutine(NetworkRequest(url, response, GetParameters(url, parameters)));
    }

    /// <summary>
    /// Sends one request and waits for it. Every key and value is DES-encrypted, except for
    /// IapVerifyReceipt, whose fields and reply stay in plain text. The reply is routed to a
    /// version dialog, a login dialog, or the caller's callback.
    /// </summary>
    private IEnumerator NetworkRequest(string url, HttpResponse response, Dictionary<string, string> parameters = null)
    {
        WWWForm form = new WWWForm();
        if (parameters != null && parameters.Count > 0)
        {
            if (url.Equals(Url_IapVerifyReceipt) == false)
            {
                // Encrypts into a new dictionary rather than adding to the form inside the first
                // loop. Two keys that encrypt to the same text would make Add throw here.
                Dictionary<string, string> paras = new Dictionary<string, string>();
                foreach (KeyValuePair<string, string> pair in parameters)
                {
                    paras.Add(Des.EncryptDES(pair.Key, "DES_KEY0"), Des.EncryptDES(pair.Value, "DES_KEY0"));
                }
                foreach (string key in paras.Keys)
                {
                    form.AddField(key, paras[key]);
                }
            }

            else
            {
                foreach (string key in parameters.Keys)
                {
                    form.AddField(key, parameters[key]);
                }
            }
        }

        // loginKey only could be an exception, it cann't be verified through verify param, because login key itself is generated in the first login result. that is also why loginKey is encrypted using DES.
        form.AddField(Des.EncryptDES("loginKey", "DES_KEY0"), Des.EncryptDES(loginKey, "DES_KEY0"));
        // loginKey and version are appended to every request, IapVerifyReceipt included, always
        // encrypted. An empty loginKey before login is still sent.
        form.AddField(Des.EncryptDES("version", "DES_KEY0"), Des.EncryptDES(Global.GetVersion(), "DES_KEY0"));

        // The Current fields are overwritten by each new request. A Tutorial request, which the
        // in-flight check doesn't stop, can replace what the time-out and RetryRequest use.
        CurrentHttpRequest = new WWW(url, form);
        CurrentUrl = url;
        CurrentResponse = response;
        CurrentParameters = parameters;
        CurrentHttpRequestDisposed = false;
        
        // Yields until the WWW finishes. A dispose by the time-out is detected through the flag
        // below, not by the yield itself.
        yield return CurrentHttpRequest;
        // A request that the time-out disposed has had its spinner popped and its fail dialog shown there.
        bool timedOut = CurrentHttpRequestDisposed;
        
        // Cleared on every BattleEnd outcome: success, failure or time-out.
        if(url.Equals(Url_BattleEnd) && UIShop.Active)
        {
            UIShop.Active.BattleStartIgnore = false;
        }
        if(url.Equals(Url_Tutorial) == false && timedOut == false)
        {
            PopNetworkProcessingSpinner();
        }
        // Disarms the time-out so it cannot fire against a request that has already returned.
        TimeOutTimer = 0;
        
        // whatever http request succeed or failed it should be removed. let it outside of validation.
        parameters.Remove("v_code");
        parameters.Add("url", url);

        bool fail = false;
        // isDone alone is true for both success and transport errors. In the error case text is
        // usually empty, so it falls through to the empty-result branch below.
        if(CurrentHttpRequestDisposed == false && CurrentHttpRequest.isDone)
        {
            string result = string.Empty;

            if (url.Equals(Url_IapVerifyReceipt))
            {
                result = CurrentHttpRequest.text;
            }
            else
            {
                result = Des.DecryptDES(CurrentHttpRequest.text, "DES_KEY0");
            }

            if (string.IsNullOrEmpty(result) == false)
            {
                // LitJson throws on text that is not JSON, for example a reply the server didn't
                // encrypt or one that decrypted to garbage. This happens after the spinner was
                // popped, so the fail dialog is not shown for it.
                JsonData data = JsonMapper.ToObject(result);

                // Neither the versionError nor the needLogin branch calls response, so callers
                // waiting for a result get none in those cases.
                if (data.Keys.Contains("versionError"))
                {
                    // Text 926 is a format string whose placeholder receives the server's
                    // versionError value. Its button calls HideDialogAndGetUpdateUrl by name.
                    WarningDialog.Active.ShowWarningDialogType1(string.Format(DataTables.GetTextDataByID(926, TextDataEnum.INVALID), data["versionError"].ToString()), this, "HideDialogAndGetUpdateUrl", string.Empty, string.Empty);
                }
                else if (data.Keys.Contains("needLogin") && (bool)data["needLogin"])
                {
                    // The (bool) cast throws if needLogin is present but not a JSON boolean.
                    WarningDialog.Active.ShowWarningDialogType1(DataTables.GetTextDataByID(838, TextDataEnum.INVALID), this, "HideDialog", string.Empty, "DelayLogout");
                }
                else
                {
                    if (response != null)
                    {
                        response.Invoke(true, result, parameters);
                    }
                }
            }
            else
            {
                if (response != null)
                {
                    response.Invoke(false, string.Empty, parameters);
                }
                fail = true;
            }
        }
        else
        {
            if(response != null)
            {
                response.Invoke(false, string.Empty, parameters);
            }
            fail = true;
        }

        // The time-out already showed its own dialog, and Tutorial failures stay silent.
        if(fail && url.Equals(Url_Tutorial) == false && timedOut == false)
        {
            FailDialog(url);
        }
    }

    /// <summary>
    /// Picks the failure UI by URL. BattleEnd and DuelEnd get Retry or go to the shop. Login,
    /// player info and achievement reward get Retry through a different overload. Every other URL
    /// gets a red toast for 4 seconds. Callbacks are passed as method-name strings, so renaming
    /// RetryRequest or LoadShopScene breaks these buttons without a compile error.
    /// </summary>
    private void FailDialog(string url)
    {
        if (url.Equals(Url_BattleEnd) || url.Equals(Url_DuelEnd))
        {
            WarningDialog.Active.ShowWarningDialogType1(DataTables.GetTextDataByID(922), this, "RetryRequest", string.Empty, "LoadShopScene");
        }
        else if (url.Equals(Url_Login) || url.Equals(Url_RequestPlayerInfo) || url.Equals(Url_GetAchievementReward))
        {
            WarningDialog.Active.ShowWarningDialogType1(DataTables.GetTextDataByID(922), this, "RetryRequest", string.Empty, true, string.Empty);
        }
        else
        {
            WarningMessage.Active.ShowMessage(DataTables.GetTextDataByID(921), Color.red, 4);
        }
    }

    /// <summary>
    /// Reached only by name through Invoke in DelayLogout.
    /// </summary>
    private void Logout()
    {
        Global.Logout();
    }

    private void LoadShopScene()
    {
        Global.LoadScene(Global.ShopSceneName, UIShop.TapState.WEAPON);
    }

    /// <summary>
    /// Closes the version dialog and asks the server for an update link. GetUpdateUrlDone opens it
    /// if one comes back.
    /// </summary>
    private void HideDialogAndGetUpdateUrl()
    {
        WarningDialog.Active.HideWarningDialog(false);
		
        // If another counted request is still in flight, Request drops this call and no link is
        // fetched.
        Request(Url_GetUpdateUrl, GetUpdateUrlDone, Global.GetLoginType());
    }

    /// <summary>
    /// Opens the link only when the request succeeded and the reply has a non-empty "url".
    /// Otherwise it does nothing and shows no message.
    /// </summary>
    private void GetUpdateUrlDone(bool done, string param, Dictionary<string, string> parameters)
    {
        if (done && string.IsNullOrEmpty(param) == false)
        {
            JsonData data = JsonMapper.ToObject(param);
            if (data.Keys.Contains("url"))
            {
                if (string.IsNullOrEmpty(data["url"].ToString()) == false)
                {
                    Application.OpenURL(data["url"].ToString());
                }
            }
        }
    }

    private void HideDialog()
    {
        WarningDialog.Active.HideWarningDialog();
    }

    /// <summary>
    /// Shows the spinner at once, then logs out 0.5 s later through MonoBehaviour.Invoke by name.
    /// The method must stay named "Logout".
    /// </summary>
    private void DelayLogout()
    {
        SetNetworkProcessingSpinner();
        Invoke("Logout", 0.5f);
    }

    /// <summary>
    /// Copies a player-info reply into game state field by field and ignores names it doesn't know.
    /// Most numeric fields use int.Parse, which throws on empty or non-integer text, so one bad
    /// value stops the loop with earlier fields already applied. When "achievement" is present, it
    /// compares achievement states before and after to report newly earned ones.
    /// </summary>
    public void SetPlayerInfoFromJson(JsonData data)
    {
        List<AchievementManager.AchievementStatus> oriAchievementStatus = new List<AchievementManager.AchievementStatus>();
        // The snapshot is taken only when the reply carries "achievement". Otherwise both lists
        // stay empty and the comparison at the end reports nothing.
        if(data.Keys.Contains("achievement"))
        {
            int achievementSize = (int)AchievementManager.Achievement.COUNT;
            for (int i = 0; i < achievementSize; ++i)
            {
                AchievementManager.AchievementStatus achievementStatus = AchievementManager.GetAchievementStatus((AchievementManager.Achievement)i);
                oriAchievementStatus.Add(achievementStatus);
            }
        }

        foreach(string field in data.Keys)
        {
            // Only scalar values are handled. A field sent as a JSON array or object is skipped
            // entirely, even if its name matches a branch.
            if(data[field].GetJsonType() == JsonType.Array || data[field].GetJsonType() == JsonType.Object)
            {
                continue;
            }
			
            string value = data[field].ToString();
            if(field.Equals("serverTime"))
            {
				// Stores the server's time text together with Time.time at parse time, so elapsed
				// local time can be measured against it.
				Global.ServerDateTime = value;
				Global.LocalTime = Time.time;
            }
			
            else if(field.Equals("loginKey"))
            {
                // Every later request sends this key encrypted. A reply without loginKey keeps the
                // previous one.
                NetworkRequestUtils.loginKey = value;
            }
            else if(field.Equals("uuid"))
            {
                // Saves only on change, so a repeated login doesn't rewrite the stored value.
                if(DataCache.CurrentUuid.Equals(value) == false)
                {
                    DataCache.SaveUuid(value);
                }
            }
            else if (field.Equals("email"))
            {
                if (DataCache.Email.Equals(value) == false)
                {
                    DataCache.SaveEmail(value);
                }
            }
            else if (field.Equals("i4UserId"))
            {
                DataCache.I4UserId = value;
            }
			else if (field.Equals("ucUserId"))
            {
                DataCache.UcId = value;
            }
            else if (field.Equals("miUserId"))
            {
                DataCache.MiId = value;
            }
            else if (field.Equals("wdjUserId"))
            {
                DataCache.WdjId= value;
            }
            else if (field.Equals("qhUserId"))
            {
                DataCache.QhId = value;
            }
            else if (field.Equals("username"))
            {
                DataCache.UserName = value;
            }
            else if (field.Equals("gold"))
            {
                DataCache.CurrentPlayerInfo.SetGold(int.Parse(value));
            }
            else if (field.Equals("gem"))
            {
                DataCache.CurrentPlayerInfo.SetSilicon(int.Parse(value));
            }
            else if (field.Equals("historyGold"))
            {
                DataCache.CurrentPlayerInfo.SetHistoryGold(int.Parse(value));
            }
            else if (field.Equals("energy"))
            {
                DataCache.CurrentPlayerInfo.SetEnergy(int.Parse(value));
            }
            else if (field.Equals("energyTime"))
            {
                DataCache.CurrentPlayerInfo.SetEnergyTime(int.Parse(value));
            }
            else if (field.Equals("firstToGame"))
            {
                // Empty text gives false instead of throwing. Any integer above zero gives true,
                // for example "2" gives true and "0" gives false.
                DataCache.CurrentPlayerInfo.SetFirstToGame(string.IsNullOrEmpty(value) == false && int.Parse(value) > 0 ? true : false);
            }
            else if (field.Equals("endStatus"))
            {
                DataCache.CurrentPlayerInfo.SetEndStatus(string.IsNullOrEmpty(value) == false && int.Parse(value) > 0 ? true : false);
            }
            else if (field.Equals("skill"))
            {
                // An empty value resets the skill levels instead of being parsed. The facility,
                // achievement and tutorial branches below follow the same pattern.
                if(string.IsNullOrEmpty(value))
                {
                    DataCache.CurrentPlayerInfo.ResetCharacterSkillLevel();
                }
                else
                {
                    DataCache.CurrentPlayerInfo.LoadSkillLevelFromString(value, ' ');
                }
            }
            else if (field.Equals("equippedSkill"))
            {
                DataCache.CurrentPlayerInfo.LoadEquippedSkillFromString(value);
            }
            else if (field.Equals("facilities"))
            {
                if(string.IsNullOrEmpty(value))
                {
                    DataCache.CurrentPlayerInfo.ResetCharacterFacilitiesLevel();
                }
                else
                {
                    DataCache.CurrentPlayerInfo.LoadFacilitiesLevelFromString(value, ' ');
                }
            }
            else if (field.Equals("facilitiesPos"))
            {
                if(string.IsNullOrEmpty(value))
                {
                    DataCache.CurrentPlayerInfo.ResetCharacterFacilitiesPosType();
                }
                else
                {
                    DataCache.CurrentPlayerInfo.LoadFacilitiesPosTypeFromString(value, ' ');
                }
            }
            else if (field.Equals("achievement"))
            {
                if(string.IsNullOrEmpty(value))
                {
                    DataCache.CurrentPlayerInfo.ResetAchievementStatus();
                }
                else
                {
                    DataCache.CurrentPlayerInfo.LoadAchievementStatusFromString(value);
                }
            }
            else if (field.Equals("achievementReward"))
            {
                if(string.IsNullOrEmpty(value))
                {
                    DataCache.CurrentPlayerInfo.ResetAchievementRewardStatus();
                }
                else
                {
                    DataCache.CurrentPlayerInfo.LoadAchievementRewardStatusFromString(value);
                }
            }
            else if (field.Equals("achievementAchieveTime"))
            {
                // Unlike its neighbours, an empty achieve-time value is ignored rather than reset,
                // so the previous times stay.
                if(string.IsNullOrEmpty(value) == false)
                {
                    DataCache.CurrentPlayerInfo.LoadAchievementAchieveTimeFromString(value);
                }
            }
            else if (field.Equals("tutorial"))
            {
                if(string.IsNullOrEmpty(value))
                {
                    DataCache.CurrentPlayerInfo.ResetTutorialStatus();
                }
                else
                {
                    DataCache.CurrentPlayerInfo.LoadTutorialStatusFromString(value);
                }
            }
            else if (field.Equals("shopGuide"))
            {
                if(string.IsNullOrEmpty(value))
                {
                    DataCache.CurrentPlayerInfo.ResetShopGuideStatus();
                }
                else
                {
                    DataCache.CurrentPlayerInfo.LoadShopGuideStatusFromString(value);
                }
            }
            else if (field.Equals("enemyKill"))
            {
                DataCache.CurrentPlayerInfo.SetEnemyKillNum(int.Parse(value));
            }
			else if(field.Equals("lastWeaponId"))
			{
				DataCache.CurrentPlayerInfo.m_lastWeaponId = int.Parse(value);
			}
            else if (field.Equals("waveLevel"))
            {
                DataCache.CurrentPlayerInfo.SetWaveLevel(int.Parse(value));
            }
            else if (field.Equals("playTime"))
            {
                if(string.IsNullOrEmpty(value))
                {
                    DataCache.CurrentPlayerInfo.ResetPlayTime();
                }
                else
                {
                    DataCache.CurrentPlayerInfo.LoadPlayTimeFromString(value, ' ');
                }
            }
            else if (field.Equals("weaponStatus_" + Global.CharString[1]) || field.Equals("weaponStatus_" + Global.CharString[3]))
            {
                int charIndex = (int) Global.GetCharIndexViaString(field.Split('_')[1]);
                DataCache.CurrentPlayerInfo.LoadWeaponStatusFromString(charIndex, value, ' ');
            }
            else if (field.Equals("weaponLevel_" + Global.CharString[1]) || field.Equals("weaponLevel_" + Global.CharString[3]))
            {
                int charIndex = (int) Global.GetCharIndexViaString(field.Split('_')[1]);
                DataCache.CurrentPlayerInfo.LoadWeaponUpgradableLevelFromString(charIndex, value);
            }
			else if (field.Equals("weaponExtraAttribute_" + Global.CharString[1]) || field.Equals("weaponExtraAttribute_" + Global.CharString[3]))
			{
				int charIndex = (int) Global.GetCharIndexViaString(field.Split('_')[1]);
				DataCache.CurrentPlayerInfo.LoadWeaponExtraAttributeFromString(charIndex, value);
			}
			else if (field.Equals("armorStatus_" + Global.CharString[1] + "_" + Armor.categoryStr[0]) || 
					 field.Equals("armorStatus_" + Global.CharString[1] + "_" + Armor.categoryStr[1]) ||
				     field.Equals("armorStatus_" + Global.CharString[1] + "_" + Armor.categoryStr[2]) ||
					 field.Equals("armorStatus_" + Global.CharString[3] + "_" + Armor.categoryStr[0]) ||
					 field.Equals("armorStatus_" + Global.CharString[3] + "_" + Armor.categoryStr[1]) ||
					 field.Equals("armorStatus_" + Global.CharString[3] + "_" + Armor.categoryStr[2]))
            {
                // Split gives ["armorStatus", character, category], so neither CharString nor
                // categoryStr entries may contain an underscore. The same holds for the two armor
                // branches below.
                int charIndex = (int) Global.GetCharIndexViaString(field.Split('_')[1]);
                int armorIndex = (int) Armor.GetArmorIndexViaString(field.Split('_')[2]);
                DataCache.CurrentPlayerInfo.LoadArmorStatusFromString(charIndex, armorIndex, value, ' ');
            }
            else if (field.Equals("armorLevel_" + Global.CharString[1] + "_" + Armor.categoryStr[0]) || 
				     field.Equals("armorLevel_" + Global.CharString[1] + "_" + Armor.categoryStr[1]) ||
					 field.Equals("armorLevel_" + Global.CharString[1] + "_" + Armor.categoryStr[2]) ||
					 field.Equals("armorLevel_" + Global.CharString[3] + "_" + Armor.categoryStr[0]) ||
					 field.Equals("armorLevel_" + Global.CharString[3] + "_" + Armor.categoryStr[1]) ||
					 field.Equals("armorLevel_" + Global.CharString[3] + "_" + Armor.categoryStr[2]))
            {
                int charIndex = (int) Global.GetCharIndexViaString(field.Split('_')[1]);
                int armorIndex = (int) Armor.GetArmorIndexViaString(field.Split('_')[2]);
                DataCache.CurrentPlayerInfo.LoadOutfitUpgradableLevelFromString(charIndex, armorIndex, value);
            }
			else if (field.Equals("armorExtraAttribute_" + Global.CharString[1] + "_" + Armor.categoryStr[0]) || 
				     field.Equals("armorExtraAttribute_" + Global.CharString[1] + "_" + Armor.categoryStr[1]) ||
					 field.Equals("armorExtraAttribute_" + Global.CharString[1] + "_" + Armor.categoryStr[2]) ||
					 field.Equals("armorExtraAttribute_" + Global.CharString[3] + "_" + Armor.categoryStr[0]) ||
					 field.Equals("armorExtraAttribute_" + Global.CharString[3] + "_" + Armor.categoryStr[1]) ||
					 field.Equals("armorExtraAttribute_" + Global.CharString[3] + "_" + Armor.categoryStr[2]))
			{
				int charIndex = (int) Global.GetCharIndexViaString(field.Split('_')[1]);
				int armorIndex = (int) Armor.GetArmorIndexViaString(field.Split('_')[2]);
				DataCache.CurrentPlayerInfo.LoadOutfitExtraAttributeFromString(charIndex, armorIndex, value);
			}
            else if (field.Equals("upgradeMaterial"))
            {
                DataCache.CurrentPlayerInfo.LoadUpgradeMaterialFromString(value);
            }
            else if (field.Equals("combo"))
            {
                // Cleared first so the server count replaces the local one instead of adding to
                // it.
                DataCache.CurrentPlayerInfo.ClearCombos();
                DataCache.CurrentPlayerInfo.SetCombos(int.Parse(value));
            }
            else if (field.Equals("dailyBonus"))
            {
                DataCache.CurrentPlayerInfo.LoadDailyBonusFromString(value);
            }
            else if (field.Equals("perfectWave"))
            {
                DataCache.CurrentPlayerInfo.LoadPerfectWaveFromString(value);
            }
			else if (field.Equals("wipeOutDailyCount"))
			{
				Global.dailyWipeOutCount = int.Parse(value);
			}
            else if (field.Equals("wipeOutPrice"))
            {
                Global.wipeOutPrice = int.Parse(value);
            }
			else if(field.Equals("wipeOutCount"))
			{
				int wipeOutCount = 0;
				// TryParse here leaves 0 on bad or empty input instead of throwing, unlike most
				// numeric fields.
				int.TryParse(value, out wipeOutCount);
				DataCache.CurrentPlayerInfo.SetWipeOutCount(wipeOutCount);
			}
			else if(field.Equals("wipeOutTime"))
			{
				int time = 0;
				int.TryParse(value, out time);
				DataCache.CurrentPlayerInfo.SetWipeOutTime(time);
			}
            else if (field.Equals("hasBoughtSoft1"))
            {
                DataCache.CurrentPlayerInfo.m_hasBoughtSoft1 = string.IsNullOrEmpty(value) == false && int.Parse(value) > 0 ? true : false;
            }
            else if (field.Equals("energyBuyTime"))
            {
                DataCache.CurrentPlayerInfo.m_energyBuyTime = int.Parse(value);
            }
            else if (field.Equals("hardToSoftRate"))
            {
                Global.hardToSoftRate = int.Parse(value);
            }
            else if (field.Equals("packageStatus"))
            {
                DataCache.CurrentPlayerInfo.LoadPackageStatusFromString(value);
            }
            else if (field.Equals("goldPrice"))
            {
                PurchaseManager.SetCoinPrice(value);
            }
            else if (field.Equals("gemPrice"))
            {
                PurchaseManager.SetGemPrice(value);
            }
            else if (field.Equals("energyPrice"))
            {
                PurchaseManager.SetEnergyPrice(value);
            }
            else if (field.Equals("packagePrice"))
            {
                PurchaseManager.SetPackagePrice(value);
            }
            else if (field.Equals("gachaPrice"))
            {
                // Expects at least two comma-separated integers, for example "100,250" sets
                // gacha1Price 100 and gacha2Price 250. A single value throws
                // IndexOutOfRangeException.
                string[] price = value.Split(new char[]{','});
                Global.gacha1Price = int.Parse(price[0]);
                Global.gacha2Price = int.Parse(price[1]);
            }
            else if (field.Equals("gacha1FreeInteval"))
            {
                Global.gacha1FreeInteval = int.Parse(value);
            }
			else if (field.Equals("gacha1FreeDailyCount"))
			{
				Global.gacha1FreeDailyCount = int.Parse(value);
			}
            else if (field.Equals("gacha2FreeInteval"))
            {
                Global.gacha2FreeInteval = int.Parse(value);
            }
            else if (field.Equals("gacha1FreeCount"))
            {
                Global.gacha1FreeCount = int.Parse(value);
            }
            else if (field.Equals("gacha1FreeTime"))
            {
                Global.gacha1FreeTime = int.Parse(value);
            }
            else if (field.Equals("gacha2FreeTime"))
            {
                Global.gacha2FreeTime = int.Parse(value);
            }
            else if (field.Equals("gacha1TotalCount"))
            {
                Global.gacha1TotalCount = int.Parse(value);
            }
            else if (field.Equals("gacha2TotalCount"))
            {
                Global.gacha2TotalCount = int.Parse(value);
            }
            else if (field.Equals("gachaCountForRewarding"))
            {
                Global.gachaCountForRewarding = int.Parse(value);
            }
			else if (field.Equals("energyHardPrice"))
			{
				Global.energyHardPrice = int.Parse(value);
			}
			else if (field.Equals("energyHardNumber"))
			{
				Global.energyHardNumber = int.Parse(value);
			}
            else if (field.Equals("extraAttributeRefreshPrice"))
            {
                Global.extraAttributeRefreshPrice = int.Parse(value);
            }
        }

        // after update player info, we will check whether any achievement archive we did not emit to the game center
        List<AchievementManager.AchievementStatus> curAchievementStatus = new List<AchievementManager.AchievementStatus>();
        // Second snapshot, taken after the loop applied the new achievement field.
        if(data.Keys.Contains("achievement"))
        {
            int achievementSize = (int)AchievementManager.Achievement.COUNT;
            for (int i = 0; i < achievementSize; ++i)
            {
                AchievementManager.AchievementStatus achievementStatus = AchievementManager.GetAchievementStatus((AchievementManager.Achievement)i);
                curAchievementStatus.Add(achievementStatus);
            }
        }

        int count = 0;
        for(int i = 0, amount = (int)AchievementManager.Achievement.COUNT; i < amount; ++i)
        {
            if(curAchievementStatus.Count > i && oriAchievementStatus.Count > i)
            {
                // Reports only achievements that moved from NotOwn to NotArchive in this update
                // and are not marked unused. One that was already NotArchive before this reply
                // isn't reported again.
                if(!AchievementManager.IsUnusedAchievement((AchievementManager.Achievement)i) && curAchievementStatus[i] == AchievementManager.AchievementStatus.NotArchive && oriAchievementStatus[i] == AchievementManager.AchievementStatus.NotOwn)
                {
                    // In a game scene the achievement is queued on UIGameManager. Elsewhere it is
                    // reported straight away through AchievementManager.
                    if (UIGameManager.Active)
                    {
                        UIGameManager.Active.AddAchievedAchievements(i);
                    }
                    else
                    {
                        AchievementManager.ReportAchievement((AchievementManager.Achievement)i, true);
                    }
                    ++count;
                }
            }
        }

        // The shop's top-right corner is refreshed once, after all reports, and only when at least
        // one achievement was newly earned and a shop is active.
        if(count > 0)
        {
            if(UIShop.Active)
            {
                UIShop.Active.UpdateTopRightCorner();
            }
        }
    }
}
