/*
 * Toggles a debug menu by corner presses. While the menu is on, it draws IMGUI buttons that change
 * the current player's gold, silicon, wave level, exploder flag and blueprints, or set the static
 * IsCanSelectLevel flag. Update tracks the presses and flips the static isCheat, which OnGUI reads
 * on every call.
 */
using UnityEngine;

public class Cheat : MonoBehaviour {

	#region FIELDS
	/// <summary>
	/// Static, so the toggle state is shared by every Cheat instance and can be read elsewhere.
	/// </summary>
	public static bool isCheat;
	private bool isCheatSubmenu;
	private bool topLeftPressed, topRightPressed, bottomRightPressed, bottomLeftPressed;

	public static bool IsCanSelectLevel = false;
	
	/// <summary>
	/// Holds the wave level saved by Unlock Level so Relock Level can restore it; it stays 1 if
	/// Relock is pressed first.
	/// </summary>
	private int m_nonCheatGunWaveLevel = 1;
	private int m_nonCheatExploadWaveLevel = 1;
	#endregion
	
	// Use this for initialization
	void Start() 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
		// Toggling the menu needs a press in the top-left 300px corner and then one in the
		// top-right (y < 300 in GameInput's coordinates), in either order. bottomRightPressed and
		// bottomLeftPressed are set but never read.
		if (GameInput.OnPressed(0))
		{
			if (GameInput.GetMousePoint(0).x < 300)
			{
				if (GameInput.GetMousePoint(0).y < 300)
				{
					topLeftPressed = true;
				}
			}
			
			if (GameInput.GetMousePoint(0).x > Screen.width - 300)
			{
				if (GameInput.GetMousePoint(0).y < 300)
				{
					topRightPressed = true;
				}
			}
			
			if (GameInput.GetMousePoint(0).x > Screen.width - 300)
			{
				if (GameInput.GetMousePoint(0).y > Screen.height - 300)
				{
					bottomRightPressed = true;
				}
			}
			
			if (GameInput.GetMousePoint(0).x < 300)
			{
				if (GameInput.GetMousePoint(0).y > Screen.height - 300)
				{
					bottomLeftPressed = true;
				}
			}
		}
		
		// Both flags are cleared after a toggle, so the next toggle needs two fresh presses. A
		// single corner flag stays set until its partner arrives.
		if (topLeftPressed && topRightPressed)
		{
			isCheat = !isCheat;
			topLeftPressed = false;
			topRightPressed = false;
		}
	}
	
	void OnGUI()
	{
		if (!isCheat)
			return;
		
		isCheatSubmenu = true;
		
		if (false == isCheatSubmenu)
		{
			if (GUI.Button(new Rect(10, 10, 200, 70), "Cheat Menu"))
			{
				isCheatSubmenu = true;
			}
		}
		else
		{
			int x = 10;
			int y = 10;
			int w = 200;
			int h = 70;

			if (GUI.Button(new Rect(x, y, w, h), "Add Asset"))
			{
				DataCache.CurrentPlayerInfo.AddGold(5000000);
				DataCache.CurrentPlayerInfo.AddSilicon(50000);
			}
			
			// Each y += h moves the next button down by one button height, so buttons sit at y 10,
			// 80, 150 and so on.
			if (GUI.Button(new Rect(x, y += h, w, h), "Clear Money"))
			{
				// Subtracts each currency's current real amount from itself.
				DataCache.CurrentPlayerInfo.SubGold(DataCache.CurrentPlayerInfo.GetRealGold());
				DataCache.CurrentPlayerInfo.SubSilicon(DataCache.CurrentPlayerInfo.GetRealSilicon());
			}

			if (GUI.Button(new Rect(x, y += h, w, h), "Unlock Level"))
			{
				m_nonCheatGunWaveLevel = DataCache.CurrentPlayerInfo.GetWaveLevel();
				DataCache.CurrentPlayerInfo.SetWaveLevel(70);
			}

			if (GUI.Button(new Rect(x, y += h, w, h), "Relock Level"))
			{
				DataCache.CurrentPlayerInfo.SetWaveLevel(m_nonCheatGunWaveLevel);
			}

			if (GUI.Button(new Rect(x, y += h, w, h), "UnLockExploder"))
			{
				DataCache.CurrentPlayerInfo.SetCanSelectExpload(true);
			}

			if (GUI.Button(new Rect(x, y += h, w, h), "Reset Data"))
			{
			}

			if (GUI.Button(new Rect(x, y += h, w, h), "Select Level"))
			{
				IsCanSelectLevel = true;
			}

			if (GUI.Button(new Rect(x, y += h, w, h), "Get All Blueprints"))
			{
				// Marks every name in Global.BlueprintNameList as owned for the first four
				// CharIndex values, taken as the integers 0 through 3.
				for (int i = 0; i < 4; i++)
				{
					for (int j = 0; j < Global.BlueprintNameList.Length; j++)
					{
						DataCache.CurrentPlayerInfo.SetBlueprintStatus(((Global.CharIndex)i), Global.BlueprintNameList[j], true);
					}
				}
			}
		}
	}
}
