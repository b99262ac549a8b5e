using UnityEngine;

/// <summary>
/// Result screen of a mission, on the mission map's wave-end prefab. Activate(result) shows the
/// mission won or lost with the players' boards (money collected, best combo, perfect; the second
/// board only in network play); a won mission is marked done for the character and shows the
/// blueprint found in it, and the gold picked up is banked (offline). Then the screen waits for
/// Restart or Quit. In network play both players must ask for a restart, which the host then
/// starts; once the partner has quit or left, Restart is shut. Slots: 0 the host's player, 1 the
/// client's.
/// </summary>
public class MissionLevelEnd : MonoBehaviour
{
	[HideInInspector]
	public bool[] m_quitAlready = new bool[2];
	[HideInInspector]
	public bool[] m_restartReady = new bool[2];

	private UIButton m_restartButton = null;

	void Awake()
	{
		// Hidden until the mission ends.
		gameObject.SetActive(false);
	}

	public void Activate(bool result)
	{
		gameObject.SetActive(true);
		for (int i = 0; i < 2; i++)
		{
			m_quitAlready[i] = false;
			m_restartReady[i] = false;
		}

		MissionLevel level = MissionLevel.Active;
		TextDataEnum language = Global.LanguageType;

		SpriteText title = transform.FindChild("Text_Result").GetComponent<SpriteText>();
		title.Text = DataTables.GetTextDataByID(422, language) + (level.m_missionId + 1) + " "
			+ DataTables.GetTextDataByID(result ? 262 : 263, language);
		title.SetColor(result ? UIShop.MenuColorYellow : UIShop.MenuColorWhite);

		for (int i = 0; i < 2; i++)
		{
			Transform board = transform.FindChild("Player" + (i + 1));
			if (i > 0 && !Global.IsNetWork)
			{
				board.gameObject.SetActive(false);
				continue;
			}
			SetText(board, "Text_Money", level.m_collectedMoney[i].ToString());
			SetText(board, "Text_Combo", level.m_comboNum[i].ToString());
			board.FindChild("Perfect").gameObject.SetActive(result && level.m_perfect[i]);
		}

		Transform blueprint = transform.FindChild("Blueprint");
		if (result)
		{
			DataCache.CurrentPlayerInfo.SetMissionStatus(UICharacterSelect.SelectCharacterType, level.m_missionId);
		}
		if (result && !string.IsNullOrEmpty(level.BulePrintName))
		{
			blueprint.gameObject.SetActive(true);
			SetText(blueprint, "Text_Name", DataTables.GetTextDataByID(level.BulePrintNameDictionaryId, language));
		}
		else
		{
			blueprint.gameObject.SetActive(false);
		}

		// The gold picked up is read once and cleared; offline it goes to the purse here.
		int gold = LevelInfo.GetGainGold();
		LevelInfo.ClearGainGlod();
		if (!NetworkRequestUtils.UsingNetworkData)
		{
			DataCache.CurrentPlayerInfo.AddGold(gold);
		}
		SetText(transform, "Text_Gold", gold.ToString());

		m_restartButton = transform.FindChild("RestartButton").GetComponent<UIButton>();
		m_restartButton.controlIsEnabled = true;
	}

	/// <summary>
	/// Each frame while the screen is up (UIGameManager.LateUpdate).
	/// </summary>
	public void UpdateLevelEnd()
	{
		if (!Global.IsNetWork)
		{
			return;
		}
		int local = LocalIndex();
		if (m_restartButton)
		{
			m_restartButton.controlIsEnabled = !m_quitAlready[1 - local] && !m_restartReady[local];
		}
		if (Network.isServer && m_restartReady[0] && m_restartReady[1] && NetworkLevelLoad.ACTIVE)
		{
			m_restartReady[0] = false;
			m_restartReady[1] = false;
			NetworkLevelLoad.ACTIVE.OnStartLoadMissionNetWorkGame(MissionLevel.Active.m_missionId);
		}
	}

	void TapRestart()
	{
		if (Global.IsNetWork && NetworkLevelLoad.ACTIVE)
		{
			if (!m_quitAlready[1 - LocalIndex()])
			{
				NetworkLevelLoad.ACTIVE.CallLevelEndRestart(LocalIndex());
			}
		}
		else
		{
			Global.reviveCount = 0;
			Global.LoadScene(Global.Scene3Array[MissionLevel.Active.m_missionId], UIShop.TapState.WEAPON);
		}
	}

	void TapQuit()
	{
		if (Global.IsNetWork && NetworkLevelLoad.ACTIVE)
		{
			NetworkLevelLoad.ACTIVE.QuitNetWorkGame(LocalIndex());
		}
		else
		{
			Global.LoadScene(Global.ShopSceneName, UIShop.TapState.WEAPON);
		}
	}

	private int LocalIndex()
	{
		return (Global.IsNetWork && Network.isClient) ? 1 : 0;
	}

	private void SetText(Transform parent, string childName, string text)
	{
		parent.FindChild(childName).GetComponent<SpriteText>().Text = text;
	}
}
