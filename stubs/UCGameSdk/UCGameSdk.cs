// Stand-in for the UC Game SDK (native sign-in and billing plugin) class UCGameSdk: signs in a local user derived from this machine, never takes a payment, keeps the rest as state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class UCGameSdk
{
	// The native plugin reports to the object of this name, as UnitySendMessage does.
	private const string AgentObjectName = "UcSdkAgent";

	public static int orientation { get; private set; }
	public static bool isLogoutNoExit { get; private set; }
	public static int gameId { get; private set; }
	public static int cpId { get; private set; }
	public static int serverId { get; private set; }
	public static bool debugMode { get; private set; }

	public static bool isLoggedIn { get; private set; }
	public static bool floatButtonVisible { get; private set; }
	public static float floatButtonX { get; private set; }
	public static float floatButtonY { get; private set; }
	public static bool exitRequested { get; private set; }

	// notifyZone: the zone (server) and role the player entered.
	public static string zoneName { get; private set; }
	public static string roleId { get; private set; }
	public static string roleName { get; private set; }

	// submitExtendData calls as "type|data", oldest first.
	public static readonly List<string> extendData = new List<string>();

	// pay calls, oldest first; none of them is ever paid.
	public static readonly List<string> payRequests = new List<string>();

	private static string s_sid;

	public static void setOrientation(int value)
	{
		orientation = value;
	}

	public static void initSDK(bool isLogoutNoExit, UCOrientation UCOrientation, int gameId, int cpId, int serverId, string notifyUrl, bool openDebugMode, bool consoleLogOn)
	{
		UCGameSdk.isLogoutNoExit = isLogoutNoExit;
		orientation = (int)UCOrientation;
		UCGameSdk.gameId = gameId;
		UCGameSdk.cpId = cpId;
		UCGameSdk.serverId = serverId;
		debugMode = openDebugMode;
		UCConfig.inited = true;
		SendToAgent("InitDone", null, false);
	}

	public static void login(bool enableGameAccount, string gameAccountTitle)
	{
		if (!UCConfig.inited)
		{
			SendToAgent("LoginFail", null, false);
			return;
		}
		isLoggedIn = true;
		SendToAgent("LoginDone", null, false);
	}

	// The session id of the signed-in user: a hash of this machine's and user's names (empty before login).
	public static string getSid()
	{
		if (!isLoggedIn)
		{
			return string.Empty;
		}
		if (s_sid == null)
		{
			byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes("uc/" + Environment.MachineName + "/" + Environment.UserName));
			s_sid = Convert.ToHexString(hash, 0, 16).ToLowerInvariant();
		}
		return s_sid;
	}

	public static void logout()
	{
		isLoggedIn = false;
	}

	// The SDK's exit dialog, taken as confirmed: the game quits.
	public static void exitSDK()
	{
		exitRequested = true;
		Application.Quit();
	}

	public static void showFloatButton(float x, float y, bool visible)
	{
		floatButtonX = x;
		floatButtonY = y;
		floatButtonVisible = visible;
	}

	public static void notifyZone(string zoneName, string roleId, string roleName)
	{
		UCGameSdk.zoneName = zoneName;
		UCGameSdk.roleId = roleId;
		UCGameSdk.roleName = roleName;
	}

	public static void submitExtendData(string type, string data)
	{
		extendData.Add(type + "|" + data);
	}

	// No payment is taken here: the order is recorded and reported back as not paid,
	// through the agent's FinishPay(false), the way a cancelled payment ends.
	public static void pay(bool isSandBoxUrl, float amount, int serverId, string extInfo, string uid, string roleName, string gameParamInfo, string notifyUrl)
	{
		payRequests.Add(amount.ToString(System.Globalization.CultureInfo.InvariantCulture) + "|" + uid + "|" + gameParamInfo);
		SendToAgent("FinishPay", false, true);
	}

	// Delivers a callback on a later frame to the agent object, as the native plugin's messages arrive.
	private static void SendToAgent(string method, object value, bool hasValue)
	{
		GameObject agent = GameObject.Find(AgentObjectName);
		MonoBehaviour runner = agent != null ? agent.GetComponent<MonoBehaviour>() : null;
		if (runner == null)
		{
			Debug.LogWarning("UCGameSdk: no active object named " + AgentObjectName + " for " + method);
			return;
		}
		runner.StartCoroutine(Deliver(agent, method, value, hasValue));
	}

	private static IEnumerator Deliver(GameObject agent, string method, object value, bool hasValue)
	{
		yield return null;
		if (agent == null)
		{
			yield break;
		}
		if (hasValue)
		{
			agent.SendMessage(method, value);
		}
		else
		{
			agent.SendMessage(method);
		}
	}
}
