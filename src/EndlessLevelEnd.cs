using UnityEngine;

/// <summary>
/// Result screen of an endless run, on the endless map's wave-end prefab. Activate fills in the
/// players' boards (the second one only in network play), keeps the local player's score and wave
/// as records of the chosen difficulty and banks the gold picked up (offline), then the screen
/// waits for Restart or Quit (LevelEnd).
/// </summary>
public class EndlessLevelEnd : LevelEnd
{
	public void Activate()
	{
		Show();

		EndlessLevel level = EndlessLevel.Active;
		for (int i = 0; i < 2; i++)
		{
			Transform board = transform.FindChild("Player" + (i + 1));
			if (i > 0 && !Global.IsNetWork)
			{
				board.gameObject.SetActive(false);
				continue;
			}
			SetText(board, "Text_Wave", level.m_wave[i].ToString());
			SetText(board, "Text_Kill", level.m_enemyKilledNumber[i].ToString());
			SetText(board, "Text_Boss", level.m_bossKilledNumber[i].ToString());
			SetText(board, "Text_Time", CharacterAi.GetTimeString(level.m_time[i]));
			SetText(board, "Text_Combo", level.m_bestCombo[i].ToString());
			SetText(board, "Text_Perfect", level.m_perfectWave[i].ToString());
			SetText(board, "Text_Score", GetScore(level, i).ToString());
		}

		int local = LocalIndex();
		int score = GetScore(level, local);
		int wave = level.m_wave[local];
		int highScore;
		if (Global.IsNetWork)
		{
			DataCache.CurrentPlayerInfo.SetEndlessHighScoreMultiplay(UIShop.MultiDiffLeve, score);
			DataCache.CurrentPlayerInfo.SetEndlessHighestWaveMultiplay(UIShop.MultiDiffLeve, wave);
			highScore = DataCache.CurrentPlayerInfo.GetEndlessHighScoreMultiplay(UIShop.MultiDiffLeve);
		}
		else
		{
			DataCache.CurrentPlayerInfo.SetEndlessHighScoreSingle(UIShop.SingleDiffLeve, score);
			DataCache.CurrentPlayerInfo.SetEndlessHighestWaveSingle(UIShop.SingleDiffLeve, wave);
			highScore = DataCache.CurrentPlayerInfo.GetEndlessHighScoreSingle(UIShop.SingleDiffLeve);
		}
		SetText(transform, "Text_HighScore", highScore.ToString());

		BankGoldAndEnableRestart();
	}

	protected override void StartNetWorkRestart()
	{
		NetworkLevelLoad.ACTIVE.OnStartLoadNetWorkGame();
	}

	protected override void Restart()
	{
		Global.LoadScene2Level();
	}

	/// <summary>
	/// 10 a kill, 100 a boss, 50 a perfect wave.
	/// </summary>
	private int GetScore(EndlessLevel level, int index)
	{
		return level.m_enemyKilledNumber[index] * 10 + level.m_bossKilledNumber[index] * 100 + level.m_perfectWave[index] * 50;
	}
}
