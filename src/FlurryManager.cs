/*
 * Reports named game events with string parameters to TalkingDataGA. Each call builds a dictionary
 * from one parameter name, or from several names that share one value. FlurryEventName and
 * FlurryAssistantTag give fixed names for callers.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlurryManager
{
	public static class FlurryEventName
	{
		public const string SpendGems = "SpendGems";
		public const string SpendCoins = "SpendCoins";
		public const string BuyEquip = "BuyEquip";
		public const string PreviewFacilities = "PreviewFacilities";
	}

	public enum FlurryAssistantTag
	{
		FacilitiesName,
		FacilityLevelUp,
	}

	public static void LogEventWithPara(string eventName, string paraValue, string paraName)
	{
		Dictionary<string, object> dd = new Dictionary<string, object>();
		dd.Add(paraName, paraValue);
		TalkingDataGA.OnEvent(eventName, dd);
	}

	/// <summary>
	/// Reports one event where every name in paraNames carries the same paraValue.
	/// </summary>
	public static void LogEventWithPara(string eventName, string paraValue, string[] paraNames)
	{
		Dictionary<string, object> dd = new Dictionary<string, object>();
		foreach (string paraName in paraNames)
		{
			// Dictionary.Add throws on a repeated or null name, so the event is never sent in that
			// case.
			dd.Add(paraName, paraValue);
		}
		TalkingDataGA.OnEvent(eventName, dd);
	}
}
