using UnityEngine;
using System.Collections.Generic;

public class FlurryManager
{
	/// <summary>
	/// Reports one event with a single paraName/paraValue pair, with no platform check.
	/// </summary>
	public static void LogEventWithPara(string eventName, string paraValue, string paraName)
	{
		Dictionary<string, object> dd = new Dictionary<string, object>();
		dd.Add(paraName, paraValue);
		TalkingDataGA.OnEvent(eventName, dd);
	}
}
