using UnityEngine;

/// <summary>
/// Result screen of a mission, on the mission map's wave-end prefab. Activate(result) shows the
/// mission won or lost with the players' boards (money collected, best combo, perfect; the second
/// board only in network play); a won mission is marked done for the character and shows the
/// blueprint found in it, and the gold picked up is banked (offline). Then the screen waits for
/// Restart or Quit (LevelEnd).
/// </summary>
public class MissionLevelEnd : LevelEnd
{
	public void Activate(bool result)
	{
		Show();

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

		BankGoldAndEnableRestart();
	}

	protected override void StartNetWorkRestart()
	{
		NetworkLevelLoad.ACTIVE.OnStartLoadMissionNetWorkGame(MissionLevel.Active.m_missionId);
	}

	protected override void Restart()
	{
		Global.reviveCount = 0;
		Global.LoadScene(Global.Scene3Array[MissionLevel.Active.m_missionId], UIShop.TapState.WEAPON);
	}
}
