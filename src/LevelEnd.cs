using UnityEngine;

/// <summary>
/// What the endless and the mission result screens share: hidden until shown, the gold picked up
/// banked (offline), and Restart or Quit. In network play both players must ask for a restart,
/// which the host then starts; once the partner has quit or left, Restart is shut. Slots: 0 the
/// host's player, 1 the client's.
/// </summary>
public abstract class LevelEnd : MonoBehaviour
{
	[HideInInspector]
	public bool[] m_quitAlready = new bool[2];
	[HideInInspector]
	public bool[] m_restartReady = new bool[2];

	private UIButton m_restartButton = null;

	void Awake()
	{
		// Hidden until the level ends.
		gameObject.SetActive(false);
	}

	protected void Show()
	{
		gameObject.SetActive(true);
		for (int i = 0; i < 2; i++)
		{
			m_quitAlready[i] = false;
			m_restartReady[i] = false;
		}
	}

	/// <summary>
	/// The gold picked up is read once and cleared; offline it goes to the purse here.
	/// </summary>
	protected void BankGoldAndEnableRestart()
	{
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
			StartNetWorkRestart();
		}
	}

	// The host starts the same level again for both players.
	protected abstract void StartNetWorkRestart();

	// Offline: the same level again.
	protected abstract void Restart();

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
			Restart();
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

	protected int LocalIndex()
	{
		return (Global.IsNetWork && Network.isClient) ? 1 : 0;
	}

	protected void SetText(Transform parent, string childName, string text)
	{
		parent.FindChild(childName).GetComponent<SpriteText>().Text = text;
	}
}
