using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Loads the levels of a network game on every peer and carries the game's messages between the
/// peers: the host starts the co-op endless map or a mission, each peer reports when its level is
/// loaded and creates its own character once every player is ready, and pauses, boss music, revive
/// offers, wave starts and ends and the result screen's restart and quit travel through this
/// object's NetworkView. It comes from the shop scene and lives on through the game's scenes (group
/// 1, so its messages still go while the game's group 0 is held during a load).
/// </summary>
[RequireComponent(typeof(NetworkView))]
public class NetworkLevelLoad : MonoBehaviour
{
	public static NetworkLevelLoad ACTIVE = null;

	/// <summary>
	/// The loadout each peer announced in the lobby, by player id.
	/// </summary>
	private Dictionary<string, NetWorkCharacterInitData> m_playerInitData = new Dictionary<string, NetWorkCharacterInitData>();

	private int m_readyPlayerNum = 0;
	private bool m_isLoading = false;

	void Awake()
	{
		// The loader of the first shop visit keeps going; one met again in a scene steps aside.
		if (ACTIVE != null && ACTIVE != this)
		{
			Destroy(gameObject);
			return;
		}
		ACTIVE = this;
		DontDestroyOnLoad(gameObject);
		networkView.group = 1;
	}

	void OnDestroy()
	{
		if (ACTIVE == this)
		{
			ACTIVE = null;
		}
	}

	#region level loading

	/// <summary>
	/// Host: every peer loads the co-op endless map.
	/// </summary>
	public void OnStartLoadNetWorkGame()
	{
		StartLoad(-1);
	}

	/// <summary>
	/// Host: every peer loads the map of mission missionIndex.
	/// </summary>
	public void OnStartLoadMissionNetWorkGame(int missionIndex)
	{
		StartLoad(missionIndex);
	}

	private void StartLoad(int missionIndex)
	{
		// Messages buffered for the last level would otherwise be replayed into the next one.
		Network.RemoveRPCsInGroup(0);
		Network.RemoveRPCsInGroup(1);
		networkView.RPC("RPC_LoadNetWorkGame", RPCMode.AllBuffered, missionIndex);
	}

	[RPC]
	void RPC_LoadNetWorkGame(int missionIndex)
	{
		Global.IsNetWork = true;
		m_readyPlayerNum = 0;

		// Game messages are held until the level is in, so nothing arrives in the loading scene.
		m_isLoading = true;
		Network.SetSendingEnabled(0, false);
		Network.isMessageQueueRunning = false;

		if (missionIndex < 0)
		{
			Global.LoadScene2Level();
		}
		else
		{
			UIShop.SELECT_MISSION_INDEX = missionIndex;
			Global.reviveCount = 0;
			Global.LoadScene(Global.Scene3Array[missionIndex], UIShop.TapState.WEAPON);
		}
	}

	void OnLevelWasLoaded(int level)
	{
		// The game's level comes after the loading scene.
		if (m_isLoading && Application.loadedLevelName != Global.LoadSceneName)
		{
			m_isLoading = false;
			Network.isMessageQueueRunning = true;
			Network.SetSendingEnabled(0, true);
		}
	}

	/// <summary>
	/// This peer's level is loaded (LevelInfo.OnLevelWasLoaded); when every player's is, each
	/// peer creates its own character.
	/// </summary>
	public void Call_PlayerReady()
	{
		networkView.RPC("RPC_PlayerReady", RPCMode.All);
	}

	[RPC]
	void RPC_PlayerReady()
	{
		m_readyPlayerNum++;
		if (m_readyPlayerNum == Global.MAX_NETWORK_PLAYER_NUM)
		{
			StartCoroutine(CreateNetWorkCharacter());
		}
	}

	/// <summary>
	/// LevelInfo holds back its own creation until every character is in, so the local one is
	/// made here, at its network start position, once the level's generator and data are ready.
	/// </summary>
	IEnumerator CreateNetWorkCharacter()
	{
		while (LevelInfo.Active == null || CreateChar.generator == null || !CreateChar.ConfigReady || !DataCache.m_dataLoadReady)
		{
			yield return 0;
		}
		if (!LevelInfo.m_createDone)
		{
			Global.CharIndex type = UICharacterSelect.SelectCharacterType;
			LevelInfo.Active.CreateMainActorByCharIndex(type, LevelInfo.Active.GetCharInitPos((int)type));
			LevelInfo.m_createDone = true;
		}
	}

	/// <summary>
	/// Lobby (ConnectGUI): a peer announced its loadout.
	/// </summary>
	public void ProcessNetWorkCharacterInitData(string playerId, string weapon, string hat, string upper, string pants)
	{
		NetWorkCharacterInitData data = new NetWorkCharacterInitData();
		data.WeaponName = weapon;
		data.HatName = hat;
		data.UpperName = upper;
		data.PantsName = pants;
		m_playerInitData[playerId] = data;
	}

	#endregion

	#region in the game

	public void CallGamePause()
	{
		networkView.RPC("RPC_GamePause", RPCMode.Others);
	}

	[RPC]
	void RPC_GamePause()
	{
		if (UIGameManager.Active)
		{
			UIGameManager.Active.PauseGame();
		}
	}

	/// <summary>
	/// The host's boss music changed (LevelInfo.Event_RefreshBoss); the clients refresh theirs.
	/// Only the host sends, so a client's refresh is not sent back.
	/// </summary>
	public void CallRefeshBossMusic()
	{
		if (Network.isServer)
		{
			networkView.RPC("RPC_RefreshBossMusic", RPCMode.Others);
		}
	}

	[RPC]
	void RPC_RefreshBossMusic()
	{
		if (LevelInfo.Active)
		{
			LevelInfo.Active.Event_RefreshBoss();
		}
	}

	/// <summary>
	/// The local character died (CharacterAi.Die): in a mission it gets its own revive button (in
	/// endless the revive menu was offered already), and the partner is offered to revive it.
	/// </summary>
	public void CallShowReviveButton()
	{
		if (MissionLevel.Active && UIGameManager.Active)
		{
			Global.CurrencyType type = Global.CurrencyType.Walnutrium;
			int num = 0;
			MissionLevel.Active.GetCurrencyTypeNumber(ref type, ref num, false);
			UIGameManager.Active.EndReviveMenu(true, type, num);
		}
		networkView.RPC("RPC_ShowRevivePartnerButton", RPCMode.Others);
	}

	[RPC]
	void RPC_ShowRevivePartnerButton()
	{
		if (UIGameManager.Active == null)
		{
			return;
		}
		Global.CurrencyType type = Global.CurrencyType.Walnutrium;
		int num = 0;
		if (EndlessLevel.Active)
		{
			EndlessLevel.Active.GetCurrencyTypeNumber(ref type, ref num, true);
		}
		else if (MissionLevel.Active)
		{
			MissionLevel.Active.GetCurrencyTypeNumber(ref type, ref num, true);
		}
		UIGameManager.Active.ShowRevivePartnerButton(type, num);
	}

	/// <summary>
	/// Host: a new endless wave started (EndlessLevel runs the waves on the host only).
	/// </summary>
	public void CallEndlessWaveStart(int wave)
	{
		networkView.RPC("RPC_EndlessWaveStart", RPCMode.Others, wave);
	}

	[RPC]
	void RPC_EndlessWaveStart(int wave)
	{
		if (EndlessLevel.Active)
		{
			EndlessLevel.Active.StartWave(wave);
		}
	}

	/// <summary>
	/// Host: every player is down, the endless run ends for everyone.
	/// </summary>
	public void CallEndlessLevelEnd()
	{
		networkView.RPC("RPC_EndlessLevelEnd", RPCMode.All);
	}

	[RPC]
	void RPC_EndlessLevelEnd()
	{
		if (EndlessLevel.Active)
		{
			EndlessLevel.Active.StartWaveEnd();
		}
	}

	/// <summary>
	/// Host: the mission ended (MissionManager decides on the host only); the clients show the
	/// same result.
	/// </summary>
	public void OnMissionWaveEnd(bool result)
	{
		networkView.RPC("RPC_MissionWaveEnd", RPCMode.Others, result);
	}

	[RPC]
	void RPC_MissionWaveEnd(bool result)
	{
		if (UIGameManager.Active)
		{
			UIGameManager.Active.StartWaveEnd(result);
		}
	}

	#endregion

	#region result screen

	/// <summary>
	/// The player of slot index (0 the host's, 1 the client's) wants to play again.
	/// </summary>
	public void CallLevelEndRestart(int index)
	{
		networkView.RPC("RPC_LevelEndRestart", RPCMode.All, index);
	}

	[RPC]
	void RPC_LevelEndRestart(int index)
	{
		if (UIGameManager.Active == null)
		{
			return;
		}
		if (UIGameManager.Active.m_endlessWaveEndScript)
		{
			UIGameManager.Active.m_endlessWaveEndScript.m_restartReady[index] = true;
		}
		else if (UIGameManager.Active.m_MissionWaveEndScript)
		{
			UIGameManager.Active.m_MissionWaveEndScript.m_restartReady[index] = true;
		}
	}

	/// <summary>
	/// The player of slot index leaves: the partner is told, then this peer disconnects and goes
	/// back to the shop.
	/// </summary>
	public void QuitNetWorkGame(int index)
	{
		if (Network.peerType != NetworkPeerType.Disconnected)
		{
			networkView.RPC("RPC_LevelEndQuit", RPCMode.All, index);
		}
		Global.IsNetWork = false;
		Network.Disconnect(200);
		Global.LoadScene(Global.ShopSceneName, UIShop.TapState.WEAPON);
	}

	[RPC]
	void RPC_LevelEndQuit(int index)
	{
		MarkQuit(index);
	}

	private void MarkQuit(int index)
	{
		if (UIGameManager.Active == null)
		{
			return;
		}
		if (UIGameManager.Active.m_endlessWaveEndScript)
		{
			UIGameManager.Active.m_endlessWaveEndScript.m_quitAlready[index] = true;
			UIGameManager.Active.m_endlessWaveEndScript.m_restartReady[index] = false;
		}
		else if (UIGameManager.Active.m_MissionWaveEndScript)
		{
			UIGameManager.Active.m_MissionWaveEndScript.m_quitAlready[index] = true;
			UIGameManager.Active.m_MissionWaveEndScript.m_restartReady[index] = false;
		}
	}

	#endregion

	#region disconnection

	/// <summary>
	/// Client: the host is gone (also forwarded by ConnectGUI).
	/// </summary>
	public void OnDisconnectedFromServer()
	{
		PartnerLeft();
	}

	/// <summary>
	/// Host: the client is gone.
	/// </summary>
	void OnPlayerDisconnected(NetworkPlayer player)
	{
		PartnerLeft();
	}

	/// <summary>
	/// In a game (the lobby handles its own), the partner's slot is marked as quit on the result
	/// screen, or the level still being played ends at once.
	/// </summary>
	private void PartnerLeft()
	{
		if (!Global.IsNetWork || m_isLoading)
		{
			return;
		}
		int partner = Network.isServer ? 1 : 0;
		if (UIGameManager.Active && UIGameManager.Active.m_waveIsEnd)
		{
			MarkQuit(partner);
		}
		else if (EndlessLevel.Active)
		{
			EndlessLevel.Active.m_isDisconect = true;
			EndlessLevel.Active.StartWaveEnd();
		}
		else if (MissionLevel.Active)
		{
			MissionLevel.Active.m_isDisconect = true;
			MissionLevel.Active.ShowDisconnect();
			MissionLevel.Active.StartWaveEnd(false);
		}
	}

	#endregion
}
