// Stand-in for the TalkingData Game Analytics SDK entry class TalkingDataGA: nothing is sent; every report is kept in memory (Records).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

public static class TalkingDataGA
{
	// Every report the game made through any TDGA class, oldest first, e.g. "TDGAMission.OnBegin(Gunner_5)".
	public static readonly List<string> Records = new List<string>();

	public static bool IsStarted { get; private set; }
	public static string AppId { get; private set; }
	public static string ChannelId { get; private set; }

	private static string s_deviceId;

	public static void OnStart(string appId, string channelId)
	{
		IsStarted = true;
		AppId = appId;
		ChannelId = channelId;
		Record("TalkingDataGA.OnStart", appId, channelId);
	}

	public static void OnEnd()
	{
		IsStarted = false;
		Record("TalkingDataGA.OnEnd");
	}

	// The SDK's device id: here a hash of this machine's and user's names, the same on every run.
	public static string GetDeviceId()
	{
		if (s_deviceId == null)
		{
			byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
			s_deviceId = Convert.ToHexString(hash, 0, 16).ToLowerInvariant();
		}
		return s_deviceId;
	}

	public static void OnEvent(string actionId, Dictionary<string, object> parameters)
	{
		StringBuilder sb = new StringBuilder("{");
		if (parameters != null)
		{
			foreach (KeyValuePair<string, object> pair in parameters)
			{
				if (sb.Length > 1)
				{
					sb.Append(", ");
				}
				sb.Append(pair.Key).Append('=').Append(Format(pair.Value));
			}
		}
		sb.Append('}');
		Record("TalkingDataGA.OnEvent", actionId, sb.ToString());
	}

	// Keeps one report as "Class.Method(arg1, arg2, ...)", numbers in invariant form.
	internal static void Record(string call, params object[] args)
	{
		StringBuilder sb = new StringBuilder(call).Append('(');
		for (int i = 0; i < args.Length; i++)
		{
			if (i > 0)
			{
				sb.Append(", ");
			}
			sb.Append(Format(args[i]));
		}
		sb.Append(')');
		Records.Add(sb.ToString());
	}

	private static string Format(object value)
	{
		IFormattable formattable = value as IFormattable;
		if (formattable != null)
		{
			return formattable.ToString(null, CultureInfo.InvariantCulture);
		}
		return value == null ? "null" : value.ToString();
	}
}
