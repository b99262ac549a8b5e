/*
 * Wraps TalkingData analytics calls for the session, the player account and level, real-money gem
 * purchases, currency rewards and spending, and stage progress. Each reporting call is skipped
 * unless FilterPlatform finds an Android or iPhone player. SetLevel does nothing until SetAccount
 * has created the account it updates. Charge requests queue order ids in CurrentBillNumber, and
 * each success report takes the oldest id off the queue.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TalkingDataManager
{
	/// <summary>
	/// Pending order ids in request order. The first entry is the one reported when a success comes
	/// with no id.
	/// </summary>
	public static List<string> CurrentBillNumber = new List<string>();

	private static TDGAAccount TalkingGameAccount = null;

	public static bool FilterPlatform()
	{
		return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
	}

	/// <summary>
	/// Init this instance.
	/// </summary>
	public static void Init()
	{
		if (FilterPlatform())
		{
			TalkingDataGA.OnStart("YOUR_TALKINGDATA_APP_ID", "Uc");
		}
	}
	
	public static void End()
	{
		if (FilterPlatform())
		{
			TalkingDataGA.OnEnd();
		}
	}
	
	/// <summary>
	/// Sets the account.
	/// </summary>
	public static void SetAccount()
	{
		if (FilterPlatform())
		{		
			if (NetworkRequestUtils.UsingNetworkData)
			{		
				// With network data the stored user name names the account; otherwise the device
				// id does.
				TalkingGameAccount = TDGAAccount.SetAccount(DataCache.UserName);
			}	
			else
			{
				string userName = TalkingDataGA.GetDeviceId();
				TalkingGameAccount = TDGAAccount.SetAccount(userName);
			}
			TalkingGameAccount.SetAccountType(AccountType.ANONYMOUS);
			
			SetLevel();
		}
	}
	
	public static void SetLevel()
	{
		if (FilterPlatform() && TalkingGameAccount != null)
		{
			TalkingGameAccount.SetLevel(DataCache.CurrentPlayerInfo.GetWaveLevel());
		}
	}
	
	public static void HardCurrencyChargeRequest(string orderId, string iapId, double currencyAmount, string paymentType)
	{
		double numValue = 0;
		// Only product ids that contain the gem marker are reported. The gem count comes from the
		// product id, and a count of 0 or less reports nothing.
		if (iapId.Contains(PurchaseManager.Gem))
		{
			numValue = PurchaseManager.GetNumByProductId(iapId);
		}
		
		if (numValue > 0)
		{
			// The currency type is fixed as CNY here.
			HardCurrencyChargeRequest(orderId, iapId, currencyAmount, "CNY", numValue, paymentType);
		}
	}
	
	public static void HardCurrencyChargeRequest(string orderId, string iapId, double currencyAmount, string currencyType, double virtualCurrencyAmount, string paymentType)
	{
		if (FilterPlatform())
		{
			TDGAVirtualCurrency.OnChargeRequest(orderId, iapId, currencyAmount, currencyType, virtualCurrencyAmount, paymentType);
			
			// An order id that is already queued is not added a second time.
			if (!CurrentBillNumber.Contains(orderId))
			{
				CurrentBillNumber.Add(orderId);
			}
		}
	}

	public static void HardCurrencyChargeSuccess(string orderId = "")
	{
		if (FilterPlatform())
		{
			if (String.IsNullOrEmpty(orderId))
			{
				if (CurrentBillNumber.Count > 0)
				{
					TDGAVirtualCurrency.OnChargeSuccess(CurrentBillNumber[0]);
				}
			}
			else
			{
				TDGAVirtualCurrency.OnChargeSuccess(orderId);
			}
			
			// The oldest id is removed even when orderId is given. With queue [A, B] and orderId
			// B, success is sent for B and A is dropped.
			if (CurrentBillNumber.Count > 0)
			{
				CurrentBillNumber.RemoveAt(0);
			}		
		}
	}
	
	public static void HardCurrencyReward(int number, string source)
	{
		if (FilterPlatform())
		{
			TDGAVirtualCurrency.OnReward(number, source);
		}
	}
	
	public static void HardCurrencyConsume(string item, int itemNum, double priceHc)
	{
		if (FilterPlatform())
		{
			TDGAItem.OnPurchase(item, itemNum, priceHc);
		}
	}
	
	public static void StageBegin(string stage)
	{
		// The prefix is added before the platform check. Stage "5" becomes the character type
		// name, an underscore, then 5.
		stage = UICharacterSelect.SelectCharacterType.ToString() + "_" + stage;
		if (FilterPlatform())
		{
			TDGAMission.OnBegin(stage);
		}
	}
	
	public static void StageComplete(string stage)
	{
		stage = UICharacterSelect.SelectCharacterType.ToString() + "_" + stage;
		if (FilterPlatform())
		{
			TDGAMission.OnCompleted(stage);
		}
	}

	public static void StageFail(string stage, string cause)
	{
		stage = UICharacterSelect.SelectCharacterType.ToString() + "_" + stage;
		if (FilterPlatform())
		{
			TDGAMission.OnFailed(stage, cause);
		}
	}
}
