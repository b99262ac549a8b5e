/*
 * Runs the shop screen's multiplayer lobby networking, along with several confirm dialogs and
 * price refreshes. The WAN search list is built from the master server host list. Each row's join
 * button carries a packed connect string that PressConnectToHost later splits, and a Ping held in
 * m_searchPlayerPingList at the same index as its row drives that row's signal icons. Once a
 * connection forms, each side calls the other's RPC, so each receives the other's character,
 * equipment and name and spawns a preview of the remote player. Network and master server
 * callbacks turn errors into text messages and call ReturnGroup only while the panel state shows a
 * connection in progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class UIShop : MonoBehaviour
{
	private void InitWanSearchList()
	{
		GameObject itemTemplate;
		// Endless mode and the other mode use different row prefabs, and the difficulty display
		// below differs to match.
		if (this.m_MultiType == UIShop.MultiType.ENDLESS)
		{
			itemTemplate = (GameObject)Resources.Load("UI/SHOP/Item_Search");
		}
		else
		{
			itemTemplate = (GameObject)Resources.Load("UI/SHOP/Item_Search_Scene3");
		}
		UIScrollList searchList = this.m_MultiPlayer_Search.transform.FindChild("Items/ScrollList").GetComponent<UIScrollList>();
		searchList.ClearList(true);
		// Clears the previous host data before the rows are rebuilt, so stale pings do not line up
		// with new rows.
		this.SearchHostClear();
		HostData[] hosts = MasterServer.PollHostList();
		int listedCount = 0;
		int maxListed = 20;
		for (int i = 0; i < hosts.Length; i++)
		{
			GameObject listItem = UnityEngine.Object.Instantiate(itemTemplate) as GameObject;
			UIButton joinButton = listItem.transform.FindChild("ButtonJoin").GetComponent<UIButton>();
			SpriteText joinText = listItem.transform.FindChild("ButtonJoin/Text").GetComponent<SpriteText>();
			Transform difficulty = listItem.transform.FindChild("Difficulty");
			PackedSprite lockIcon = listItem.transform.FindChild("Lock").GetComponent<PackedSprite>();
			PackedSprite signalBad = listItem.transform.FindChild("Signal/Bad").GetComponent<PackedSprite>();
			PackedSprite signalGood = listItem.transform.FindChild("Signal/Good").GetComponent<PackedSprite>();
			PackedSprite signalPerfect = listItem.transform.FindChild("Signal/Perfect").GetComponent<PackedSprite>();
			SpriteText nameText = listItem.transform.FindChild("Text_Name").GetComponent<SpriteText>();
			joinText.Text = DataTables.GetTextDataByID(350, TextDataEnum.INVALID);
			// A host's comment must hold exactly "password|difficulty"; hosts whose comment has
			// any other field count, or a non-numeric difficulty, get no row.
			string[] commentFields = hosts[i].comment.Split('|');
			if (commentFields.Length != 2)
			{
				continue;
			}
			string password = commentFields[0];
			int difficultyLevel;
			if (!int.TryParse(commentFields[1], out difficultyLevel))
			{
				continue;
			}
			// Packs ip|port|guid|difficulty|password into the button, the five-field order that
			// the WAN branch of PressConnectToHost splits back apart.
			joinButton.ButtonStrParam = string.Concat(new object[]
			{
				hosts[i].ip[0],
				"|",
				hosts[i].port,
				"|",
				hosts[i].guid,
				"|",
				difficultyLevel,
				"|",
				password
			});
			if (this.m_MultiType == UIShop.MultiType.ENDLESS)
			{
				// Shows pips 0 through difficultyLevel and hides the rest, so level 0 lights one
				// pip and level 2 lights three.
				for (int j = 0; j < difficulty.childCount; j++)
				{
					Transform child = difficulty.GetChild(j);
					PackedSprite pip = child.GetComponent<PackedSprite>();
					if (j <= difficultyLevel)
					{
						pip.SetHideForScroll(false);
					}
					else
					{
						pip.SetHideForScroll(true);
					}
				}
			}
			else
			{
				SpriteText levelLabel = difficulty.FindChild("Text_level").GetComponent<SpriteText>();
				SpriteText levelNumber = difficulty.FindChild("Text_num").GetComponent<SpriteText>();
				levelLabel.Text = DataTables.GetTextDataByID(422, TextDataEnum.INVALID);
				// Difficulty is zero-based in the comment, so level 0 is displayed as "1".
				levelNumber.Text = (difficultyLevel + 1).ToString();
			}
			nameText.Text = hosts[i].gameName;
			if (password != string.Empty)
			{
				lockIcon.SetHideForScroll(false);
			}
			else
			{
				lockIcon.SetHideForScroll(true);
			}
			// The ping is added just before its row, so ping index i and scroll list item i refer
			// to the same host; every row starts on the bad signal icon until its ping finishes.
			Ping ping = new Ping(hosts[i].ip[0]);
			this.m_searchPlayerPingList.Add(ping);
			signalBad.SetHideForScroll(false);
			signalGood.SetHideForScroll(true);
			signalPerfect.SetHideForScroll(true);
			searchList.AddItem(listItem);
			listedCount++;
			// The check runs after the increment, so listing stops once the 21st row has been
			// added.
			if (listedCount > maxListed)
			{
				break;
			}
		}
	}

	private void UpdateSearchListPing()
	{
		// Pinging continues only while the panel waits on the search list; any other state clears
		// the host data instead.
		if (this.NextState != UIShop.PanelGroupState.GROUP_SERACH_WAITTING_TO_SEARCH_LIST)
		{
			this.SearchHostClear();
			return;
		}
		for (int i = 0; i < this.m_searchPlayerPingList.Count; i++)
		{
			if (this.m_searchPlayerPingList[i] != null && this.m_searchPlayerPingList[i].isDone)
			{
				UIScrollList searchList = this.m_MultiPlayer_Search.transform.FindChild("Items/ScrollList").GetComponent<UIScrollList>();
				IUIListObject item = searchList.GetItem(i);
				if (item != null)
				{
					PackedSprite signalBad = item.transform.FindChild("Signal/Bad").GetComponent<PackedSprite>();
					PackedSprite signalGood = item.transform.FindChild("Signal/Good").GetComponent<PackedSprite>();
					PackedSprite signalPerfect = item.transform.FindChild("Signal/Perfect").GetComponent<PackedSprite>();
					UIButton joinButton = item.transform.FindChild("ButtonJoin").GetComponent<UIButton>();
					// A negative time (failed ping) or 400 ms and above shows bad, under 200 shows
					// perfect, 200 to 399 shows good; for example 150 gives perfect and 300 gives
					// good.
					int time = this.m_searchPlayerPingList[i].time;
					if (time < 0)
					{
						signalBad.SetHideForScroll(false);
						signalGood.SetHideForScroll(true);
						signalPerfect.SetHideForScroll(true);
					}
					else if (time < 200)
					{
						signalBad.SetHideForScroll(true);
						signalGood.SetHideForScroll(true);
						signalPerfect.SetHideForScroll(false);
					}
					else if (time < 400)
					{
						signalBad.SetHideForScroll(true);
						signalGood.SetHideForScroll(false);
						signalPerfect.SetHideForScroll(true);
					}
					else
					{
						signalBad.SetHideForScroll(false);
						signalGood.SetHideForScroll(true);
						signalPerfect.SetHideForScroll(true);
					}
					// Replaces the finished ping with a fresh one to the IP in the row's join
					// string, so each row keeps being re-measured while the list is open.
					this.m_searchPlayerPingList[i].DestroyPing();
					string[] joinFields = joinButton.ButtonStrParam.Split('|');
					this.m_searchPlayerPingList[i] = new Ping(joinFields[0]);
				}
			}
		}
	}

	/// <summary>
	/// The param comes from a row's join button; int.Parse throws if the port or difficulty field
	/// is not numeric, and a field count other than 4 (LAN) or 5 (WAN) does nothing.
	/// </summary>
	public void PressConnectToHost(string param)
	{
		if (this.m_MultiState == UIShop.MultiState.LAN)
		{
			// LAN rows carry four fields: ip, port, difficulty and password.
			string[] lanFields = param.Split('|');
			if (lanFields.Length == 4)
			{
				this.connectIP = lanFields[0];
				this.connectPort = int.Parse(lanFields[1]);
				UIShop.MultiDiffLeve = int.Parse(lanFields[2]);
				this.connectPassword = lanFields[3];
				// With no password the client connects at once; otherwise the connect details stay
				// in the fields and the password input menu is shown instead of connecting.
				if (this.connectPassword == string.Empty)
				{
					Network.Connect(this.connectIP, this.connectPort);
					this.StartSearchListToConnecting();
					return;
				}
				this.m_isJoinPassWord = true;
				this.ChangeStartButtonState(UIShop.StartButtonState.MULIT_DONE);
				this.ShowPassWordInputMenu();
			}
		}
		else if (this.m_MultiState == UIShop.MultiState.WAN)
		{
			string[] wanFields = param.Split('|');
			if (wanFields.Length == 5)
			{
				this.connectIP = wanFields[0];
				this.connectPort = int.Parse(wanFields[1]);
				this.connectGUID = wanFields[2];
				UIShop.MultiDiffLeve = int.Parse(wanFields[3]);
				this.connectPassword = wanFields[4];
				if (this.connectPassword == string.Empty)
				{
					// WAN connects by the host's GUID rather than by IP and port.
					Network.Connect(this.connectGUID);
					this.StartSearchListToConnecting();
					return;
				}
				this.m_isJoinPassWord = true;
				this.ChangeStartButtonState(UIShop.StartButtonState.MULIT_DONE);
				this.ShowPassWordInputMenu();
			}
		}
	}

	private void DestroyNetworkPlayerTemp()
	{
		// Removing the object from the level's character list first keeps that list from holding a
		// destroyed object; DestroyActor runs before the GameObject itself is destroyed.
		if (this.m_networkPlayerTempObject)
		{
			if (LevelInfo.Active)
			{
				LevelInfo.Active.m_currentCharObjects.Remove(this.m_networkPlayerTempObject);
			}
			Actor actor = this.m_networkPlayerTempObject.GetComponent<Actor>();
			if (actor)
			{
				actor.DestroyActor();
			}
			UnityEngine.Object.Destroy(this.m_networkPlayerTempObject);
		}
	}

	/// <summary>
	/// Ignores any broadcast from an IP already in the list, so each local server appears once
	/// however often it announces itself.
	/// </summary>
	private void OnFindLoaclServerOK(LANBroadcastService.ReceivedMessage message)
	{
		using (List<LANBroadcastService.ReceivedMessage>.Enumerator enumerator = Global.LocalSerachServerInfoList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				LANBroadcastService.ReceivedMessage current = enumerator.Current;
				if (current.strIP == message.strIP)
				{
					return;
				}
			}
		}
		if (!Global.LocalSerachServerInfoList.Contains(message))
		{
			Global.LocalSerachServerInfoList.Add(message);
		}
	}

	private void OnFindLoaclServerNO()
	{
	}

	private void OnFailedToConnectToMasterServer(NetworkConnectionError info)
	{
		// Only reacts while hosting, waiting for search or connecting; in other states a master
		// server failure shows nothing.
		if (this.NextState == UIShop.PanelGroupState.GROUP_MAP_TO_HOST_SET || this.NextState == UIShop.PanelGroupState.GROUP_MAP_TO_SERACH_WAITTING || this.NextState == UIShop.PanelGroupState.GROUP_SEARCH_LIST_TO_CONNECTING)
		{
			if (info == NetworkConnectionError.TooManyConnectedPlayers)
			{
				this.ShowNetworkMessageMenu(DataTables.GetTextDataByID(368, TextDataEnum.INVALID));
			}
			else if (info == NetworkConnectionError.ConnectionFailed)
			{
				this.ShowNetworkMessageMenu(DataTables.GetTextDataByID(335, TextDataEnum.INVALID));
			}
			else if (info == NetworkConnectionError.AlreadyConnectedToAnotherServer)
			{
				this.ShowNetworkMessageMenu(DataTables.GetTextDataByID(369, TextDataEnum.INVALID));
			}
			else
			{
				this.ShowNetworkMessageMenu(DataTables.GetTextDataByID(346, TextDataEnum.INVALID));
			}
			// Resets the search timer and leaves the current panel group so the user is not left
			// waiting on a dead connection.
			this.m_networkSearchTimer = 0f;
			this.ReturnGroup();
		}
	}

	private void OnMasterServerEvent(MasterServerEvent msEvent)
	{
		if (msEvent == MasterServerEvent.RegistrationSucceeded)
		{
			Debug.Log("Server registered");
			// If the host has already left the host setup state when registration arrives, the
			// registration is removed again.
			if (this.NextState != UIShop.PanelGroupState.GROUP_MAP_TO_HOST_SET)
			{
				this.RemoveAndCloseMasterServerConnect();
			}
			return;
		}
		// Host lists are read by polling in InitWanSearchList, so this event needs no handling
		// here.
		if (msEvent == MasterServerEvent.HostListReceived)
		{
			return;
		}
		if (msEvent == MasterServerEvent.RegistrationFailedInvalidHostname || msEvent == MasterServerEvent.RegistrationFailedGameName || msEvent == MasterServerEvent.RegistrationFailedNoServer)
		{
			this.ShowNetworkMessageMenu(DataTables.GetTextDataByID(346, TextDataEnum.INVALID));
			if (this.NextState == UIShop.PanelGroupState.GROUP_MAP_TO_HOST_SET || this.NextState == UIShop.PanelGroupState.GROUP_MAP_TO_SERACH_WAITTING || this.NextState == UIShop.PanelGroupState.GROUP_SEARCH_LIST_TO_CONNECTING)
			{
				this.ReturnGroup();
			}
		}
		else
		{
			this.m_networkSearchTimer = 0f;
			this.ShowNetworkMessageMenu(DataTables.GetTextDataByID(345, TextDataEnum.INVALID));
			if (this.NextState == UIShop.PanelGroupState.GROUP_MAP_TO_HOST_SET || this.NextState == UIShop.PanelGroupState.GROUP_MAP_TO_SERACH_WAITTING || this.NextState == UIShop.PanelGroupState.GROUP_SEARCH_LIST_TO_CONNECTING)
			{
				this.ReturnGroup();
			}
		}
	}

	private void OnPlayerConnected(NetworkPlayer player)
	{
		// On the host, setting maxConnections to -1 caps connections at those already open, so no
		// further client can join.
		if (Network.isServer)
		{
			Network.maxConnections = -1;
		}
		// Asks the other side to send its character data; the client does the same in
		// OnConnectedToServer, so each side ends up receiving the other's data.
		base.networkView.RPC("RPC_SendNetWorkCharacterDataToAll", RPCMode.Others, new object[0]);
	}

	private void OnServerInitialized()
	{
	}

	private void OnConnectedToServer()
	{
		base.networkView.RPC("RPC_SendNetWorkCharacterDataToAll", RPCMode.Others, new object[0]);
	}

	private void OnPlayerDisconnected(NetworkPlayer player)
	{
		if (Network.isServer)
		{
			// The host goes back to LAN broadcasting unless IsServerRemove is set, then drops the
			// departed player's preview and resets the start button and host UI.
			if (!this.IsServerRemove)
			{
				this.StartLanBroadCasting();
			}
			this.DestroyNetworkPlayerTemp();
			this.ChangeStartButtonState(UIShop.StartButtonState.MULIT_DONE);
			this.UpdateHosetSetUi();
		}
	}

	private void OnDisconnectedFromServer(NetworkDisconnection info)
	{
		// Only clients react; a client already in the host room shows message 334 and returns to
		// the previous group.
		if (Network.isServer)
		{
			return;
		}
		if (this.NextState == UIShop.PanelGroupState.GROUP_SEARCH_LIST_TO_HOST_ROOM)
		{
			this.ShowNetworkMessageMenu(DataTables.GetTextDataByID(334, TextDataEnum.INVALID));
			this.ReturnGroup();
		}
	}

	private void OnFailedToConnect(NetworkConnectionError error)
	{
		// Unlike the master server handler, ConnectionFailed here falls through to the default
		// message 332.
		if (error == NetworkConnectionError.TooManyConnectedPlayers)
		{
			this.ShowNetworkMessageMenu(DataTables.GetTextDataByID(368, TextDataEnum.INVALID));
		}
		else if (error == NetworkConnectionError.AlreadyConnectedToAnotherServer)
		{
			this.ShowNetworkMessageMenu(DataTables.GetTextDataByID(369, TextDataEnum.INVALID));
		}
		else
		{
			this.ShowNetworkMessageMenu(DataTables.GetTextDataByID(332, TextDataEnum.INVALID));
		}
		if (this.NextState == UIShop.PanelGroupState.GROUP_MAP_TO_HOST_SET || this.NextState == UIShop.PanelGroupState.GROUP_MAP_TO_SERACH_WAITTING || this.NextState == UIShop.PanelGroupState.GROUP_SEARCH_LIST_TO_CONNECTING)
		{
			this.ReturnGroup();
		}
	}

	private void OnNetworkInstantiate(NetworkMessageInfo info)
	{
	}

	private void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
	}

	/// <summary>
	/// Called remotely; builds this side's selected character, equipment and name and sends them
	/// back through RPC_ReceiveNetWorkCharacterInitData.
	/// </summary>
	[RPC]
	private void RPC_SendNetWorkCharacterDataToAll()
	{
		if (DataCache.CurrentPlayerInfo != null)
		{
			int characterType = (int)UICharacterSelect.SelectCharacterType;
			string hat = DataCache.CurrentPlayerInfo.GetCurrentArmor(UICharacterSelect.SelectCharacterType, Armor.Category.Hat);
			// An empty armor or weapon slot falls back to the first default entry for the selected
			// character, so the receiver always gets a name for every slot.
			if (hat == null)
			{
				hat = DataCache.m_stringArmor[(int)UICharacterSelect.SelectCharacterType, (int)Armor.Category.Hat][0];
			}
			string upper = DataCache.CurrentPlayerInfo.GetCurrentArmor(UICharacterSelect.SelectCharacterType, Armor.Category.Upper);
			if (upper == null)
			{
				upper = DataCache.m_stringArmor[(int)UICharacterSelect.SelectCharacterType, (int)Armor.Category.Upper][0];
			}
			string pants = DataCache.CurrentPlayerInfo.GetCurrentArmor(UICharacterSelect.SelectCharacterType, Armor.Category.Pants);
			if (pants == null)
			{
				pants = DataCache.m_stringArmor[(int)UICharacterSelect.SelectCharacterType, (int)Armor.Category.Pants][0];
			}
			string weapon = DataCache.CurrentPlayerInfo.GetCurrentWeapon(UICharacterSelect.SelectCharacterType);
			if (weapon == null)
			{
				weapon = DataCache.m_stringWeapon[(int)UICharacterSelect.SelectCharacterType][0];
			}
			string playerName = string.Empty;
			// The host sends player-one's name and the client sends player-two's name.
			if (Network.isServer)
			{
				playerName = Global.NetworkPlay1Name;
			}
			else
			{
				playerName = Global.NetworkPlay2Name;
			}
			bool needPassword = false;
			// Only the host reports a password, and only when a non-empty one is set.
			if (Network.isServer && this.m_lastEffectPassword != null && this.m_lastEffectPassword != string.Empty)
			{
				needPassword = true;
			}
			// The argument order must match the RPC_ReceiveNetWorkCharacterInitData parameters
			// exactly.
			base.networkView.RPC("RPC_ReceiveNetWorkCharacterInitData", RPCMode.Others, new object[]
			{
				characterType,
				weapon,
				hat,
				upper,
				pants,
				playerName,
				needPassword
			});
		}
	}

	[RPC]
	private void RPC_ReceiveNetWorkCharacterInitData(int characterType, string weapon, string hat, string upper, string pants, string playerName, bool needPassword)
	{
		// A host that has left host setup rejects the incoming player by closing every connection.
		if (Network.isServer && this.NextState != UIShop.PanelGroupState.GROUP_MAP_TO_HOST_SET)
		{
			this.ClosePlayerNetWorkConnect();
			return;
		}
		// An unknown character index is ignored, so no preview is spawned.
		if (!Enum.IsDefined(typeof(Global.CharIndex), characterType))
		{
			return;
		}
		LevelInfo.Active.CreateMainActorByCharIndex((Global.CharIndex)characterType, this.m_selectCharacterStarPos);
		// Takes the last entry as the new actor, which depends on CreateMainActorByCharIndex
		// appending to m_currentCharObjects.
		GameObject remotePlayer = LevelInfo.Active.m_currentCharObjects[LevelInfo.Active.m_currentCharObjects.Count - 1];
		Vector3 position = this.m_selectCharacterStarPos;
		this.m_networkPlayerTempObject = remotePlayer;
		// Offsets the remote preview from the local one; a start position of (0,0,0) becomes
		// (-1,-0.3,2).
		position.x -= 1f;
		position.z += 2f;
		position.y -= 0.3f;
		remotePlayer.transform.position = position;
		Actor actor = remotePlayer.GetComponent<Actor>();
		if (actor)
		{
			actor.LastPos = position;
		}
		remotePlayer.transform.eulerAngles = new Vector3(0f, this.m_characterDefaultAngles, 0f);
		BaseCharacterAi characterAi = remotePlayer.GetComponent<BaseCharacterAi>();
		// Start is called directly before equipping, then each slot is resolved to its component
		// and level and created; equipComponent and myLevel are overwritten by each lookup.
		characterAi.Start();
		EquipComponent equipComponent = null;
		int myLevel = 0;
		EquipComponent.GetMyComponentTypeAndLevel(weapon, Actor.EquipEnum.Weapon, ref equipComponent, ref myLevel);
		characterAi.Event_CharacterCreateWeapon(weapon, equipComponent, myLevel);
		EquipComponent.GetMyComponentTypeAndLevel(hat, Actor.EquipEnum.Hat, ref equipComponent, ref myLevel);
		characterAi.Event_CharacterCreateHat(hat, equipComponent, myLevel);
		EquipComponent.GetMyComponentTypeAndLevel(upper, Actor.EquipEnum.Upper, ref equipComponent, ref myLevel);
		characterAi.Event_CharacterCreateUpper(upper, equipComponent, myLevel);
		EquipComponent.GetMyComponentTypeAndLevel(pants, Actor.EquipEnum.Pants, ref equipComponent, ref myLevel);
		characterAi.Event_CharacterCreatePants(pants, equipComponent, myLevel);
		// The host stores the client's name and makes the start button clickable again by moving
		// it to the UI layer.
		if (Network.isServer)
		{
			Global.NetworkPlay2Name = playerName;
			this.startGroupButton.layer = LayerMask.NameToLayer(Global.Ui_Layer);
			UIManager.instance.UnSetSpecialCheckLayer();
			this.IsServerRemove = false;
		}
		else
		{
			// The client switches to the host room state and stores the host's name; a host
			// password is kept only as a marker string in m_lastEffectPassword.
			this.NextState = UIShop.PanelGroupState.GROUP_SEARCH_LIST_TO_HOST_ROOM;
			Global.NetworkPlay1Name = playerName;
			this.StartGroupMapToHostSet();
			if (needPassword)
			{
				this.m_lastEffectPassword = "needPassword";
			}
		}
		// With both players present, LAN broadcasting stops and the start button switches to its
		// start state.
		if (this.m_lanBS != null)
		{
			this.m_lanBS.StopAllLANFunction();
		}
		this.ChangeStartButtonState(UIShop.StartButtonState.MULIT_START);
		this.HideWaittingMenu();
		this.UpdateHosetSetUi();
		this.UpdateMultiDiffUi(this.m_MultiPlayer_Host);
	}

	/// <summary>
	/// Unity passes true when the application gains focus, so the reset runs on return to the app.
	/// </summary>
	private void OnApplicationFocus(bool pause)
	{
		if (pause)
		{
			this.NetworkAfterPauseProcess();
		}
	}

	private void NetworkAfterPauseProcess()
	{
		// Skipped in the editor; on a device, a lost session returns the user from the host room
		// or host setup before all connections close.
		if (Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor)
		{
			if (this.NextState == UIShop.PanelGroupState.GROUP_MAP_TO_HOST_SET || this.NextState == UIShop.PanelGroupState.GROUP_SEARCH_LIST_TO_HOST_ROOM)
			{
				this.ShowNetworkMessageMenu(DataTables.GetTextDataByID(334, TextDataEnum.INVALID));
				this.ReturnGroup();
			}
			this.CloseAllNetWorkConnect();
		}
	}

	private void CloseAllNetWorkConnect()
	{
		if (this.m_lanBS != null)
		{
			this.m_lanBS.StopAllLANFunction();
		}
		this.SearchHostClear();
		// Disconnects with a 200 ms timeout after stopping LAN functions and clearing host data.
		Network.Disconnect(200);
	}

	private void ClosePlayerNetWorkConnect()
	{
		for (int i = 0; i < Network.connections.Length; i++)
		{
			// Each connection is closed with a disconnect notification sent to the remote player.
			Network.CloseConnection(Network.connections[i], true);
		}
	}

	private void RemoveAndCloseMasterServerConnect()
	{
		MasterServer.UnregisterHost();
	}

	public void ShowIapConfirmSubMenu(string itemId, string itemStr, string priceStr, string sureStr)
	{
		if (this.m_IapConfirmSubMenu)
		{
			SpriteText confirmText = this.m_IapConfirmSubMenu.transform.Find("BG/Text_Confirm").GetComponent<SpriteText>();
			SpriteText itemText = this.m_IapConfirmSubMenu.transform.Find("BG/Text_Item").GetComponent<SpriteText>();
			SpriteText priceText = this.m_IapConfirmSubMenu.transform.Find("BG/Text_Price").GetComponent<SpriteText>();
			itemText.Text = itemStr;
			priceText.Text = priceStr;
			confirmText.Text = sureStr;
			// The item id and text are kept so the later confirm step knows which purchase the
			// dialog was about.
			this.m_iapConfirmItemId = itemId;
			this.m_iapConfirmItemStr = itemStr;
			this.PlayShowSubMenuAnimation(this.m_IapConfirmSubMenu);
		}
	}

	public void HideIapConfirmSubMenu()
	{
		if (this.m_IapConfirmSubMenu)
		{
			this.PlayHideSubMenuAnimation(this.m_IapConfirmSubMenu);
		}
	}

	public void IapConfirmYes()
	{
		this.HideIapConfirmSubMenu();
	}

	public void IapConfirmNo()
	{
		this.HideIapConfirmSubMenu();
	}

	public void ShowSkillSlotConfirmSubMenu(bool enough)
	{
		if (this.m_skillSlotUnlockSubMenu)
		{
			SpriteText confirmText = this.m_skillSlotUnlockSubMenu.transform.Find("BG/Text_Confirm").GetComponent<SpriteText>();
			SpriteText priceText = this.m_skillSlotUnlockSubMenu.transform.Find("BG/Text_Price").GetComponent<SpriteText>();
			priceText.Text = string.Empty + Global.UNLOCK_SKILL_SLOT_PRICE;
			EZScreenPlacement yesPlacement = this.m_skillSlotUnlockSubMenu.transform.Find("Yes").GetComponent<EZScreenPlacement>();
			EZScreenPlacement noPlacement = this.m_skillSlotUnlockSubMenu.transform.Find("No").GetComponent<EZScreenPlacement>();
			// With enough currency, Yes and No sit at -130 and +130; otherwise the price turns
			// red, Yes is hidden and No is centered at 0.
			if (enough)
			{
				priceText.Color = Color.white;
				confirmText.Text = DataTables.GetTextDataByID(379, TextDataEnum.INVALID);
				yesPlacement.PositionOnScreen(-130, (int)yesPlacement.screenPos.y, (float)((int)yesPlacement.screenPos.z));
				noPlacement.PositionOnScreen(130, (int)noPlacement.screenPos.y, (float)((int)noPlacement.screenPos.z));
				yesPlacement.gameObject.active = true;
			}
			else
			{
				priceText.Color = Color.red;
				confirmText.Text = DataTables.GetTextDataByID(380, TextDataEnum.INVALID);
				noPlacement.PositionOnScreen(0, (int)noPlacement.screenPos.y, (float)((int)noPlacement.screenPos.z));
				yesPlacement.gameObject.active = false;
			}
			this.PlayShowSubMenuAnimation(this.m_skillSlotUnlockSubMenu);
		}
	}

	public void HideSkillSlotConfirmSubMenu()
	{
		if (this.m_skillSlotUnlockSubMenu)
		{
			this.PlayHideSubMenuAnimation(this.m_skillSlotUnlockSubMenu);
		}
	}

	public void SkillSlotConfirmYes()
	{
		this.HideSkillSlotConfirmSubMenu();
		// SubSilicon's result gates the purchase, so nothing below runs when the player cannot
		// pay.
		if (DataCache.CurrentPlayerInfo.SubSilicon(Global.UNLOCK_SKILL_SLOT_PRICE))
		{
			TalkingDataManager.HardCurrencyConsume("Buy Skill Slot", 1, Global.UNLOCK_SKILL_SLOT_PRICE);
			DataCache.CurrentPlayerInfo.SetSkillSlotUnlock(Global.CharIndex.Gunner);
			FlurryManager.LogEventWithPara("SpendGems", string.Empty, new string[]
			{
				"BuySkillSlot"
			});
			GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/SHOP/EquipSlot_Skill") as GameObject);
			// The last skill slot row is removed and replaced by a freshly built slot row, then
			// the list scrolls back to the first item.
			this.m_selectSkillScrollListDown.RemoveItem(Global.MAX_EQUIPPED_SKILL - 1, true);
			this.UpdateSelectSkillButtonDown(string.Empty, go, Global.MAX_EQUIPPED_SKILL - 1);
			this.m_selectSkillScrollListDown.AddItem(go);
			this.m_selectSkillScrollListDown.ScrollToItem(0, 0f);
			// When free slots remain, the button at the equipped count becomes active; with two
			// skills equipped, index 2 is activated.
			int equippedSkillCount = DataCache.CurrentPlayerInfo.GetEquippedSkillCount();
			if (equippedSkillCount < Global.MAX_EQUIPPED_SKILL)
			{
				this.SetSelectSkillActiveButton(equippedSkillCount);
			}
			this.UpdateText();
		}
	}

	public void SkillSlotConfirmNo()
	{
		this.HideSkillSlotConfirmSubMenu();
	}

	private IEnumerator GetServerTime()
	{
		// The random query value makes each request URL differ, so a cache does not return an
		// earlier response.
		WWW httpRequest = new WWW(Global.ServerDateUrl + "?t=" + UnityEngine.Random.Range(0, 1234567890));
		yield return httpRequest;
		if (httpRequest.isDone)
		{
			Global.ServerDateTime = httpRequest.text;
			// Records the local Time.time at the moment the server text arrived, pairing the two
			// readings.
			Global.LocalTime = Time.time;
			Debug.Log(string.Concat(new object[]
			{
				"Date:TimeStamp: ",
				Global.ServerDateTime,
				", Parsed date: ",
				Global.GetServerDateTime(),
				", bonus index: ",
				Global.GetDailyBonusIndex()
			}));
		}
		yield break;
	}

	public void ShowGoToMainMenuConfirm()
	{
		this.m_SM_GoToMainMenu.SetActive(true);
		SpriteText messageText = this.m_SM_GoToMainMenu.transform.FindChild("BG/Text").GetComponent<SpriteText>();
		messageText.Text = DataTables.GetTextDataByID(386, TextDataEnum.INVALID);
		this.PlayShowSubMenuAnimation(this.m_SM_GoToMainMenu);
	}

	public void HideGoToMainMenuConfirm()
	{
		this.PlayHideSubMenuAnimation(this.m_SM_GoToMainMenu);
	}

	public void GoToMainMenu()
	{
		this.ReturnToMainMenu();
	}

	/// <summary>
	/// Weapon names must split into four parts on '_', and the third part is dropped, so "a_b_c_d"
	/// looks up "a_b_d"; other weapon names use an empty key. Other equipment uses its full name,
	/// and a missing key returns an empty string.
	/// </summary>
	public string GetDescriptionTextId(string equipName, Actor.EquipEnum equipType)
	{
		string key = string.Empty;
		if (equipType == Actor.EquipEnum.Weapon)
		{
			string[] nameParts = equipName.Split('_');
			if (nameParts.Length == 4)
			{
				key = nameParts[0] + "_" + nameParts[1] + "_" + nameParts[3];
			}
		}
		else
		{
			key = equipName;
		}
		if (this.m_blueDescription.ContainsKey(key))
		{
			return this.m_blueDescription[key];
		}
		return string.Empty;
	}

	public void UpdateHalfPriceTime()
	{
	}

	public void RefreshHalfPriceTime(UIScrollList equipScroll)
	{
		for (int i = 0; i < equipScroll.Count; i++)
		{
			GameObject page = equipScroll.GetItem(i).gameObject;
			for (int j = 0; j < page.transform.GetChildCount(); j++)
			{
				GameObject card = page.transform.GetChild(j).gameObject;
				UIButton button = card.transform.FindChild("Button").GetComponent<UIButton>();
				string buttonStrParam = button.ButtonStrParam;
				GameObject coinsButton = card.transform.FindChild("ButtonCoins").gameObject;
				GameObject rocksButton = card.transform.FindChild("ButtonRocks").gameObject;
				SpriteText rocksPriceText = rocksButton.transform.FindChild("Text").GetComponent<SpriteText>();
				SpriteText coinsPriceText = coinsButton.transform.FindChild("Text").GetComponent<SpriteText>();
				SpriteText countDownText = card.transform.FindChild("CountDown").GetComponent<SpriteText>();
				SpriteText offText = card.transform.FindChild("Text_Off").GetComponent<SpriteText>();
				if (buttonStrParam != null)
				{
					Actor.EquipEnum equipType = Global.GetEquipTypeWithName(buttonStrParam);
					if (DataCache.CurrentPlayerInfo.IsInHalfPriceTime(UICharacterSelect.SelectCharacterType, equipType, buttonStrParam))
					{
						// ButtonParam 1 marks a card whose displayed prices are halved; the
						// branches below double them back exactly once and clear the flag.
						button.ButtonParam = 1;
						float halfPriceLastTime = DataCache.CurrentPlayerInfo.GetHalfPriceLastTime(UICharacterSelect.SelectCharacterType, equipType, buttonStrParam);
						if (halfPriceLastTime > 0f)
						{
							// Splits the remaining seconds into h:mm:ss; 3725 seconds gives 1
							// hour, 2 minutes and 5 seconds, shown as "1:02:05".
							int hours = (int)halfPriceLastTime / 3600;
							int minutes = ((int)halfPriceLastTime - hours * 3600) / 60;
							int seconds = (int)halfPriceLastTime - hours * 3600 - minutes * 60;
							string minutesText = minutes.ToString();
							string secondsText = seconds.ToString();
							if (minutes < 10)
							{
								minutesText = "0" + minutesText;
							}
							if (seconds < 10)
							{
								secondsText = "0" + secondsText;
							}
							countDownText.Text = hours.ToString() + ":" + minutesText + ":" + secondsText;
							countDownText.SetHideForScroll(false);
							offText.SetHideForScroll(false);
							offText.Text = DataTables.GetTextDataByID(295, TextDataEnum.INVALID);
						}
						else
						{
							// The half-price time has run out, so the shown prices are doubled
							// back and ButtonParam is cleared.
							rocksPriceText.Text = string.Empty + int.Parse(rocksPriceText.Text) * 2;
							coinsPriceText.Text = string.Empty + int.Parse(coinsPriceText.Text) * 2;
							countDownText.SetHideForScroll(true);
							offText.SetHideForScroll(true);
							button.ButtonParam = 0;
						}
					}
					else if (button.ButtonParam == 1)
					{
						// The card is no longer in half-price time but is still flagged as halved,
						// so its prices are restored and the countdown and label are hidden.
						rocksPriceText.Text = string.Empty + int.Parse(rocksPriceText.Text) * 2;
						coinsPriceText.Text = string.Empty + int.Parse(coinsPriceText.Text) * 2;
						countDownText.SetHideForScroll(true);
						offText.SetHideForScroll(true);
						button.ButtonParam = 0;
					}
				}
			}
		}
	}

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
	}

	public void HandleEscapeButton(bool isKeyB)
	{
		// Escape closes whichever submenu is open; with none open it goes back a group, except
		// when isKeyB is set.
		switch (this.m_subMenuStatus)
		{
		case UIShop.SubMenuStatus.NONE:
			if (!isKeyB)
			{
				this.ReturnGroup();
			}
			break;
		case UIShop.SubMenuStatus.BANK_EXCHANGE:
			this.HideBankSubMenuExchange();
			break;
		case UIShop.SubMenuStatus.WEAPON_PREVIEW:
			this.HideEquipmentLevelUp();
			break;
		case UIShop.SubMenuStatus.EQUIPMENT_UPGRADE:
			this.HideEquipmentUpgrade();
			break;
		case UIShop.SubMenuStatus.OUTFIT_PREVIEW:
			this.HideEquipmentLevelUp();
			break;
		case UIShop.SubMenuStatus.SKILL_UPGRADE:
			this.HideSkillUpdrade();
			break;
		case UIShop.SubMenuStatus.TURRET_UPGRADE:
			this.HideFacilitiesUpgrade();
			break;
		case UIShop.SubMenuStatus.TURRET_EQUIP:
			this.HideEquipFacilities();
			break;
		case UIShop.SubMenuStatus.LAN_MENU:
			this.HideSubmenuLanNameing();
			break;
		case UIShop.SubMenuStatus.WAN_MENU:
			this.HideSubmenuNameing();
			break;
		case UIShop.SubMenuStatus.EXIT_MENU:
			this.QuitGameCancel();
			break;
		case UIShop.SubMenuStatus.WARNING_DIALOG_WITH_BUTTON:
			WarningDialog.Active.HideWarningDialog();
			break;
		}
	}

	private void JoystickBackToMenu()
	{
	}

	private void BuyEnergy()
	{
		// With network data on, the server performs the purchase and BuyEnergyDone applies the
		// result; otherwise hard currency is deducted locally, and energy is added only when the
		// deduction succeeds.
		if (NetworkRequestUtils.UsingNetworkData)
		{
			NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_BuyEnergy, new NetworkRequestUtils.HttpResponse(this.BuyEnergyDone), new string[]
			{
				DataCache.CurrentUuid
			});
		}
		else if (DataCache.CurrentPlayerInfo.SubSilicon(Global.energyHardPrice))
		{
			WarningDialog.Active.HideWarningDialog();
			DataCache.CurrentPlayerInfo.AddEnergy(Global.energyHardNumber, false);
			this.UpdateText();
		}
	}

	private void BuyEnergyDone(bool done, string param, Dictionary<string, string> parameters)
	{
		// A failed request or an empty response leaves the player data and the dialog unchanged.
		if (!done)
		{
			return;
		}
		if (!string.IsNullOrEmpty(param))
		{
			// The JSON response replaces the local player info, then the dialog closes and the
			// currency text refreshes.
			LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(param);
			NetworkRequestUtils.Active.SetPlayerInfoFromJson(jsonData);
			WarningDialog.Active.HideWarningDialog();
			this.UpdateText();
		}
	}
}
