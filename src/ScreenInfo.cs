using UnityEngine;

/// <summary>
/// Short on-screen notes for the developer (skill refusals and the like).
/// </summary>
public static class ScreenInfo
{
	public static void AddInfo(string info)
	{
		Debug.Log(info);
	}
}
