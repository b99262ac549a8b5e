using UnityEngine;

/// <summary>
/// Result screen of an endless run, on the endless map's wave-end prefab. Activate fills in the
/// players' boards (the second one only in network play), keeps the local player's score and wave
/// as records of the chosen difficulty and banks the gold picked up (offline), then the screen
/// waits for Restart or Quit. In network play both players must ask for a restart, which the host
/// then starts; once the partner has quit or left, Restart is shut. Slots: 0 the host's player,
/// 1 the client's.
/// </summary>
public class EndlessLevelEnd : MonoBehaviour
{
	[HideInInspector]
	public bool[] m_quitAlready = new bool[2];
	[HideInInspector]
	public bool[] m_restartReady = new bool[2];

	private UIButton m_restartButton = null;

	void Awake()
	{
		// Hidden until the run ends.
		gameObject.SetActive(false);
	}

	public void Activate()
	{
		gameObject.SetActive(true);
		for (int i = 0; i < 2; i++)
		{
			m_quitAlready[i] = false;
			m_restartReady[i] = false;
		}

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
			SetText(board, "Text_Time", GetTimeString(level.m_time[i]));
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
			NetworkLevelLoad.ACTIVE.OnStartLoadNetWorkGame();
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
			Global.LoadScene2Level();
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

	/// <summary>
	/// 10 a kill, 100 a boss, 50 a perfect wave.
	/// </summary>
	private int GetScore(EndlessLevel level, int index)
	{
		return level.m_enemyKilledNumber[index] * 10 + level.m_bossKilledNumber[index] * 100 + level.m_perfectWave[index] * 50;
	}

	private int LocalIndex()
	{
		return (Global.IsNetWork && Network.isClient) ? 1 : 0;
	}

	/// <summary>
	/// Whole seconds as "HH : MM : SS", hours capped at 99, as on the players' boards in battle.
	/// </summary>
	private string GetTimeString(int seconds)
	{
		int hour = seconds / 3600;
		int min = (seconds % 3600) / 60;
		int sec = seconds % 60;

		string hourStr = hour > 99 ? "99" : hour < 10 ? "0" + hour : string.Empty + hour;
		string minStr = min < 10 ? "0" + min : string.Empty + min;
		string secStr = sec < 10 ? "0" + sec : string.Empty + sec;

		return hourStr + " : " + minStr + " : " + secStr;
	}

	private void SetText(Transform parent, string childName, string text)
	{
		parent.FindChild(childName).GetComponent<SpriteText>().Text = text;
	}
}
