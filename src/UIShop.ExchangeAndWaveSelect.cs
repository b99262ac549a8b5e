/*
 * Builds and refreshes the shop's credit exchange list, sends exchange and duel start requests and
 * handles their replies, and draws the map and paged wave selection panels. RefreshCreditExchange
 * rebuilds the scroll list and records each row in exchangeMaterialList. RefreshCreditExchangeNum
 * later reuses those rows, telling them apart by the strParam on each row's exchange button, so it
 * only works after a rebuild. StartExchange and SendDuel post requests whose callbacks copy server
 * values into Global and player data and then redraw. Wave selection lives in
 * m_currentPageStartWaveIndex and m_currentPageSelectWaveIndex: InitWave sets them, the
 * page-change methods move them, and RefreshWave draws from them.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class UIShop : MonoBehaviour
{
	/// <summary>
	/// Repopulates the exchange scroll list. Index 0 builds a fixed gem row, and each later index
	/// builds a row for a material table entry. Every row that is built goes into
	/// exchangeMaterialList in the same order as the scroll list.
	/// </summary>
	private void RefreshCreditExchange()
	{
		Transform selectMap = m_SelectMap.transform.FindChild("Exchange");
		UIScrollList list = selectMap.FindChild("ScrollList").GetComponent<UIScrollList>();
		list.ClearList(true);
		
		// Cleared together with the scroll list so that its entries match only the rows built
		// below.
		exchangeMaterialList.Clear();
		// The loop runs one step past the material count to make room for the extra gem row. With
		// 5 materials, i runs 0..5: i = 0 is the gem row and i = 1..5 read material indices 0..4.
		for(int i = 0; i < DataTables.GetUpgradableMaterialCount() + 1; i++)
		{
			if(i == 0)
			{
				// The row prefab is wrapped in a container that the list positions. The row's own
				// placement is made relative to that container.
				GameObject itemContainer = new GameObject("ItemContainer");
				itemContainer.layer = LayerMask.NameToLayer(Global.Ui_Layer);
				EZScreenPlacement itemLP = itemContainer.AddComponent<EZScreenPlacement>();
				itemLP.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.NONE;
				itemLP.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.NONE;
				
				UIListItemContainer listItem = itemContainer.AddComponent<UIListItemContainer>();
				listItem.IsNeedControlEdge = true;
				int controlEdgeYValue = 50;
				// Edges are ±50 scaled by the same 1.4f factor used for the row, then truncated by
				// the int cast. A scale of 1.25 gives 62 and -62.
				listItem.ControlEdgeTopY = (int)(controlEdgeYValue * Global.GetScaleYForFitScreen(1.4f));
				listItem.ControlEdgeBottomY = (int)(-controlEdgeYValue * Global.GetScaleYForFitScreen(1.4f));
				
				GameObject itemPingBang = (GameObject)UnityEngine.Object.Instantiate(m_exchangeItem);				
				itemPingBang.transform.parent = itemContainer.transform;
				EZScreenPlacement tempLP = itemPingBang.GetComponent<EZScreenPlacement>();
				tempLP.relativeObject = itemContainer.transform;
				tempLP.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.OBJECT;
				tempLP.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.OBJECT;
				// A zero offset puts the row at the container's origin.
				tempLP.PositionOnScreen(new Vector3(0f, 0f, 0f));
				
				// RefreshCreditExchangeNum builds this name string again in the same form, so a
				// change here must be made there too.
				itemPingBang.transform.FindChild("Name").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(199) + "[#fff135]("+ string.Format(DataTables.GetTextDataByID(1029), Global.GetGemCreditExchangeLeftCount()) + ")";
				itemPingBang.transform.FindChild("Icon").gameObject.SetActive(false);
				itemPingBang.transform.FindChild("Num").GetComponent<SpriteText>().Text = string.Format(DataTables.GetTextDataByID(965), DataCache.CurrentPlayerInfo.GetRealSilicon());
				itemPingBang.transform.FindChild("Cost").GetComponent<SpriteText>().Text = string.Format(DataTables.GetTextDataByID(973), Global.gemCreditPrice);
				
				// When no exchanges remain, the row shows a message and hides the button and its
				// label. No StartExchange binding is made in that case.
				if(Global.GetGemCreditExchangeLeftCount() <= 0)
				{
					itemPingBang.transform.FindChild("ExchangeText").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(1031);
					
					itemPingBang.transform.FindChild("ButtonExchange").gameObject.SetActive(false);
					itemPingBang.transform.FindChild("ButtonText").gameObject.SetActive(false);
				}
				else
				{
					itemPingBang.transform.FindChild("ExchangeText").gameObject.SetActive(false);
					
					UIButton cn = itemPingBang.transform.FindChild("ButtonExchange").GetComponent<UIButton>();
					// The button calls StartExchange by name, passing strParam. StartExchange
					// sends that text to the server unchanged: PurchaseManager.Gem for this row,
					// or the material id for the others.
					cn.scriptWithMethodToInvoke = this;
					cn.methodToInvoke = "StartExchange";
					cn.strParam = PurchaseManager.Gem;
				}
				
				// Scaling uses the same 1.4f factor as the edge values above.
				Global.ScaleAllLeavesToFitScreen(itemPingBang.transform, 1.4f);
				exchangeMaterialList.Add(itemPingBang);
				list.AddItem(itemContainer);
			}
			else
			{
				// i - 1 because index 0 of the loop is taken by the gem row.
				UpgradeMaterialData mat = DataTables.GetUpgradableMaterialDataByIndex(i - 1);
				string icon = DataTables.GetUpgradableMaterialIcon(mat.m_id);
				
				if(mat != null)
				{
					// A material with a zero credit price gets no row. The list can then hold
					// fewer rows than the table has materials, so a list index does not equal a
					// table index.
					if(mat.m_creditPrice == 0)
					{
						continue;
					}
					
					GameObject itemContainer = new GameObject("ItemContainer");
					itemContainer.layer = LayerMask.NameToLayer(Global.Ui_Layer);
					EZScreenPlacement itemLP = itemContainer.AddComponent<EZScreenPlacement>();
					itemLP.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.NONE;
					itemLP.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.NONE;
					
					UIListItemContainer listItem = itemContainer.AddComponent<UIListItemContainer>();
					listItem.IsNeedControlEdge = true;
					int controlEdgeYValue = 50;
					listItem.ControlEdgeTopY = (int)(controlEdgeYValue * Global.GetScaleYForFitScreen(1.4f));
					listItem.ControlEdgeBottomY = (int)(-controlEdgeYValue * Global.GetScaleYForFitScreen(1.4f));
					
					GameObject itemPingBang = (GameObject)UnityEngine.Object.Instantiate(m_exchangeItem);				
					itemPingBang.transform.parent = itemContainer.transform;
					EZScreenPlacement tempLP = itemPingBang.GetComponent<EZScreenPlacement>();
					tempLP.relativeObject = itemContainer.transform;
					tempLP.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.OBJECT;
					tempLP.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.OBJECT;
					tempLP.PositionOnScreen(new Vector3(0f, 0f, 0f));
					
					itemPingBang.transform.FindChild("Name").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(mat.m_name);
					// The icon sprite is copied by taking the UVs of the matching child of
					// m_materialCollect, found by the icon name from the table.
					PackedSprite package =  m_materialCollect.transform.FindChild(icon).GetComponent<PackedSprite>();
					itemPingBang.transform.FindChild("Icon").GetComponent<PackedSprite>().SetUVs( package.GetUVs() ); 
					// Material rows hide IconGem, while the gem row hides Icon instead.
					itemPingBang.transform.FindChild("IconGem").gameObject.SetActive(false);
					itemPingBang.transform.FindChild("Num").GetComponent<SpriteText>().Text = string.Format(DataTables.GetTextDataByID(965), DataCache.CurrentPlayerInfo.GetUpgradeMaterial(mat.m_id));
					itemPingBang.transform.FindChild("Cost").GetComponent<SpriteText>().Text = string.Format(DataTables.GetTextDataByID(973), mat.m_creditPrice);
					
					itemPingBang.transform.FindChild("ExchangeText").gameObject.SetActive(false);
					
					UIButton cn = itemPingBang.transform.FindChild("ButtonExchange").GetComponent<UIButton>();
					cn.gameObject.SetActive(true);
					cn.scriptWithMethodToInvoke = this;
					cn.methodToInvoke = "StartExchange";
					cn.strParam = mat.m_id.ToString();
					
					Global.ScaleAllLeavesToFitScreen(itemPingBang.transform, 1.4f);
					exchangeMaterialList.Add(itemPingBang);
					list.AddItem(itemContainer);
				}
			}
		}
		
		// Jumps back to the first row with zero duration after the rebuild.
		list.ScrollToItem(0, 0f);
	}
	
	/// <summary>
	/// Updates the rows already built instead of rebuilding them. For the gem row it refreshes the
	/// held amount and remaining count, and moves the row into its exhausted look once the count
	/// reaches zero. It never shows the button again, so going back the other way needs
	/// RefreshCreditExchange.
	/// </summary>
	private void RefreshCreditExchangeNum()
	{
		foreach (GameObject obj in exchangeMaterialList)
		{
			UIButton button = obj.transform.FindChild("ButtonExchange").GetComponent<UIButton>();
			if(button.strParam.Equals(PurchaseManager.Gem))
			{
				obj.transform.FindChild("Num").GetComponent<SpriteText>().Text = string.Format(DataTables.GetTextDataByID(965), DataCache.CurrentPlayerInfo.GetRealSilicon());
				obj.transform.FindChild("Name").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(199) + "[#fff135](" + string.Format(DataTables.GetTextDataByID(1029), Global.GetGemCreditExchangeLeftCount()) + ")";
				
				if(Global.GetGemCreditExchangeLeftCount() <= 0)
				{
					obj.transform.FindChild("ExchangeText").gameObject.SetActive(true);
					obj.transform.FindChild("ExchangeText").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(1031);
					
					obj.transform.FindChild("ButtonExchange").gameObject.SetActive(false);
					obj.transform.FindChild("ButtonText").gameObject.SetActive(false);
				}
			}
			else
			{
				int mat = 0;
				// Material rows carry their id as text. A strParam that does not parse is skipped,
				// and that row keeps its old number.
				if(int.TryParse(button.strParam, out mat))
				{
					obj.transform.FindChild("Num").GetComponent<SpriteText>().Text = string.Format(DataTables.GetTextDataByID(965), DataCache.CurrentPlayerInfo.GetUpgradeMaterial(mat));
				}
			}
		}
	}
	
	/// <summary>
	/// Sends the player uuid and the row's strParam, and the reply goes to CreditExchangeDone.
	/// Outside network mode nothing happens.
	/// </summary>
	private void StartExchange(string param)
	{
		if(NetworkRequestUtils.UsingNetworkData)
		{
			string[] parameters = new string[]{DataCache.CurrentUuid, param};
			NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_CreditExchange, new NetworkRequestUtils.HttpResponse(CreditExchangeDone), parameters);
		}
		else
		{
		}
	}
	
	/// <summary>
	/// A failed request or an empty body returns without any change or message.
	/// </summary>
	private void CreditExchangeDone(bool done, string param, Dictionary<string, string> parameters)
	{
		if(!done)
		{
			return;
		}
		
		if(!string.IsNullOrEmpty(param))
		{
			LitJson.JsonData serverPlay = LitJson.JsonMapper.ToObject(param);
			string result = serverPlay["result"].ToString();
			if(result.Equals("ok"))
			{
				// On success the player info is applied first. Then credit and the gem exchange
				// fields are copied into Global, before the redraw calls below read them. The
				// casts expect each of these keys to be present as an integer.
				NetworkRequestUtils.Active.SetPlayerInfoFromJson(serverPlay);
				
				Global.credit = (int)serverPlay["credit"];
				Global.creditUpdateTime = (int)serverPlay["creditUpdateTime"];
				
				Global.gemCreditExchangeCount = (int)serverPlay["gemCreditExchangeCount"];
				Global.gemCreditExchangeTime = (int)serverPlay["gemCreditExchangeTime"];
				
				UpdateText();
				// This line reads Global.credit directly, so it relies on the assignment above.
				m_panelDuel.transform.FindChild("Fg/Credit").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(961) + " " + Global.credit + "/" + Global.creditMax;
				// Refreshes only the amounts on the existing rows. Rows are not added or removed
				// here.
				RefreshCreditExchangeNum();
				
				UpdateEquippedList();
				UpdateTopRightCorner();
			}
			else if(result.Equals("no enough credit."))
			{
				WarningMessage.Active.ShowMessage(DataTables.GetTextDataByID(961) + DataTables.GetTextDataByID(1032), Color.red , 4f);
			}
			else
			{
				WarningMessage.Active.ShowMessage(DataTables.GetTextDataByID(962) + DataTables.GetTextDataByID(263), Color.red , 4f);
			}
		}
	}
	
	/// <summary>
	/// While the daily duel count is below Global.dailyDuelCount, the duel is sent at once.
	/// Otherwise a confirmation dialog, formatted with Global.duelPrice, calls SendDuel with the
	/// same param when accepted.
	/// </summary>
	private void StartDuel(string param)
	{
		if(DataCache.CurrentPlayerInfo.GetDuelCount() < Global.dailyDuelCount)
		{
			SendDuel(param);
		}
		else
		{
			WarningDialog.Active.ShowWarningDialogType1(string.Format(DataTables.GetTextDataByID(959), Global.duelPrice), this, "SendDuel", param, string.Empty);
		}
	}
	
	/// <summary>
	/// Used both directly and as the dialog callback, so the dialog is hidden in either case. param
	/// is an index into m_duelPlayerInfos as text, and int.Parse throws if it is not numeric.
	/// </summary>
	private void SendDuel(string param)
	{
		WarningDialog.Active.HideWarningDialog();
		
		int index = int.Parse(param);
		DuelPlayerInfo info = m_duelPlayerInfos[index];
		
		if(NetworkRequestUtils.UsingNetworkData)
		{
			string[] parameters = new string[]{DataCache.CurrentUuid, info.uuid};
			NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_DuelStart, new NetworkRequestUtils.HttpResponse(DuelStartDone), parameters);
		}
		else
		{
			// Outside network mode the duel starts straight away with the stored player info, and
			// no key is obtained.
			DuelStartDoneSub(info);
		}
	}
	
	/// <summary>
	/// Applies player info and redraws the text for any non-empty reply, then acts on the outcome.
	/// A reply with neither tempKey nor the exact gem message does nothing more.
	/// </summary>
	private void DuelStartDone(bool done, string param, Dictionary<string, string> parameters)
	{
		if(!done)
		{
			return;
		}
		
		if(!string.IsNullOrEmpty(param))
		{
			LitJson.JsonData serverPlay = LitJson.JsonMapper.ToObject(param);
			NetworkRequestUtils.Active.SetPlayerInfoFromJson(serverPlay);
			UpdateText();
			if(serverPlay.Keys.Contains("tempKey"))
			{
				Global.duelTempKey = serverPlay["tempKey"].ToString();
				// The rival uuid is read back from the request's parameters dictionary under
				// "rivalUuid". GetDuelPlayer then looks the player up again by that uuid.
				Global.duelRivalUuid = parameters["rivalUuid"];
				DuelPlayerInfo info = GetDuelPlayer(Global.duelRivalUuid);
				DuelStartDoneSub(info);
			}
			else if(serverPlay.Keys.Contains("result") && serverPlay["result"].ToString().Equals("gem not enough"))
			{
				WarningMessage.Active.ShowMessage(DataTables.GetTextDataByID(380), Color.red , 4f);
			}
		}
	}
	
	/// <summary>
	/// Copies the first four gunner and explode equipment entries into new static arrays on Duel,
	/// then loads the duel scene in the WEAPON tap state. Both equipment arrays must hold at least
	/// four entries.
	/// </summary>
	private void DuelStartDoneSub(DuelPlayerInfo info)
	{
		Duel.enemyGunner = new int[4];
		Duel.enemyExplode = new int[4];

		for(int i = 0; i< 4; i++)
		{
			Duel.enemyGunner[i] = info.equipmentGunner[i];
			Duel.enemyExplode[i] = info.equipmentExplode[i];
		}
		
		Global.LoadScene(Global.DuelSceneName, TapState.WEAPON);
	}
	
	/// <summary>
	/// Children of LeftPanel/Maps are looked up as "Map0", "Map1" and so on, one for each child.
	/// Maps 0 and 1 are enabled and every higher index is shown locked and disabled. The Frame
	/// marks the map at m_mapIndex.
	/// </summary>
	void RefreshMap()
	{
		if(m_SelectMap)
		{
			Transform selectMap = m_SelectMap.transform.FindChild("LeftPanel/Maps");
			for(int i = 0; i < selectMap.childCount; i++)
			{
				UIButton MapButton = selectMap.FindChild("Map"+i).GetComponent<UIButton>();
				if( MapButton )
				{
					if(i > 1)
					{
						MapButton.transform.FindChild("Locked").gameObject.SetActive(true);
						MapButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
						MapButton.transform.FindChild("LockedText").gameObject.SetActive(true);
					}
					else
					{
						MapButton.transform.FindChild("Locked").gameObject.SetActive(false);
						MapButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
						MapButton.transform.FindChild("LockedText").gameObject.SetActive(false);
					}
					
					MapButton.strParam = i.ToString();
					
					if(i == m_mapIndex)
					{
						MapButton.transform.FindChild("Frame").gameObject.SetActive(true);
					}
					else
					{
						MapButton.transform.FindChild("Frame").gameObject.SetActive(false);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Places the player's current wave on its page. With 10 waves per page and level 23: start =
	/// (22/10)*10+1 = 21 and select = 21 + 22%10 = 23. Level 20 gives start 11 and select 20,
	/// because of the -1. It also resets the map to index 0.
	/// </summary>
	void InitWave()
	{
		int currentWaveIndex = DataCache.CurrentPlayerInfo.GetWaveLevel();
		m_currentPageStartWaveIndex = ((currentWaveIndex - 1) / WAVE_COUNT_PER_PAGE) * WAVE_COUNT_PER_PAGE + 1;
		m_currentPageSelectWaveIndex = m_currentPageStartWaveIndex + ((currentWaveIndex - 1)% WAVE_COUNT_PER_PAGE);
		Global.SelectedWave = m_currentPageSelectWaveIndex;
		m_mapIndex = 0;
	}

	/// <summary>
	/// Draws the current page from m_currentPageStartWaveIndex. Slot i shows wave start + i, and
	/// slots past Global.MAX_LEVEL_DOUBLE are deactivated. It then fills the info panel for
	/// m_currentPageSelectWaveIndex and sets the page arrows.
	/// </summary>
	void RefreshWave(bool refresharrow = false, bool delayrefresh = true)
	{
		if(m_SelectMap)
		{
			for(int i = 0; i < WAVE_COUNT_PER_PAGE; i++)
			{
				// Button names use two digits, so slot 0 is ButtonWave01.
				Transform waveButton = m_SelectMap.transform.FindChild(string.Format("Waves/Waves/ButtonWave{0:D2}", (i + 1)));
				if(i + m_currentPageStartWaveIndex <= Global.MAX_LEVEL_DOUBLE)
				{
					waveButton.gameObject.SetActive(true);
					EZScreenPlacement tempLP = waveButton.GetComponent<EZScreenPlacement>();
					// Buttons form two rows of half-page columns, using integer arithmetic. With a
					// width of 1000, column 0 gives x = 100 + (-2*800)/7 = 100 - 228 = -128. With
					// a height of 600, row 1 gives y = 100 - 120 = -20.
					tempLP.PositionOnScreen(100 + ((i % (WAVE_COUNT_PER_PAGE/2)) - 2) * (Screen.width - 200) / 7, (Screen.height / 6 - (i / (WAVE_COUNT_PER_PAGE/2)) * Screen.height / 5), 2f);

					
					SpriteText numberText = waveButton.FindChild("WaveNumber").GetComponent<SpriteText>();
					numberText.gameObject.SetActive(true);
					numberText.Text = (i + m_currentPageStartWaveIndex).ToString();
				
					UIButton buttonNormal = waveButton.GetComponent<UIButton>();
					UIButton buttonPerfect = waveButton.FindChild("Perfect").GetComponent<UIButton>();
					UIButton buttonNotPerfect = waveButton.FindChild("NotPerfect").GetComponent<UIButton>();
					// A perfect wave shows the Perfect button. Otherwise the player's current wave
					// shows Normal and any other wave shows NotPerfect. The visible button gets
					// the slot index i, not the wave number.
					if(DataCache.CurrentPlayerInfo.GetPerfectWave(i + m_currentPageStartWaveIndex))
					{
						buttonNormal.Hide(true);
						buttonNotPerfect.Hide(true);
						buttonPerfect.Hide(false);
						buttonPerfect.strParam = i.ToString();
					}
					else
					{
						buttonPerfect.Hide(true);
						if(i + m_currentPageStartWaveIndex == DataCache.CurrentPlayerInfo.GetWaveLevel())
						{//current select wave
							buttonNotPerfect.Hide(true);
							buttonNormal.Hide(false);
							buttonNormal.strParam = i.ToString();
						}
						else
						{
							buttonNormal.Hide(true);
							buttonNotPerfect.Hide(false);
							buttonNotPerfect.strParam = i.ToString();
						}
					}
					
					GameObject frame = waveButton.FindChild("Frame").gameObject;
					// The selection is measured from the page start. On a page that does not
					// contain the selected wave, the difference falls outside 0..page size-1 and
					// no frame is shown.
					if(i == (m_currentPageSelectWaveIndex - m_currentPageStartWaveIndex))
					{
						frame.SetActive(true);
					}
					else
					{
						frame.SetActive(false);
					}
					
					PackedSprite icon = waveButton.FindChild("MaterialIcon").GetComponent<PackedSprite>();
					WaveData waveData = DataTables.GetWaveData(i + m_currentPageStartWaveIndex);
					// The special drop icon takes its UVs only when the wave has data and a
					// positive special drop id.
					if(waveData != null && waveData.m_specialDropId > 0)
					{
						PackedSprite package =  m_materialCollect.transform.FindChild(DataTables.GetUpgradableMaterialIcon(waveData.m_specialDropId)).GetComponent<PackedSprite>();
						icon.SetUVs( package.GetUVs() ); 
						icon.Hide(true);
					}
					else
					{
						icon.Hide(true);
					}
					
					// Waves past the player's level are disabled and their numbers hidden.
					if(i + m_currentPageStartWaveIndex > DataCache.CurrentPlayerInfo.GetWaveLevel())
					{
						buttonNormal.SetControlState(UIButton.CONTROL_STATE.DISABLED);
						buttonPerfect.SetControlState(UIButton.CONTROL_STATE.DISABLED);
						buttonNotPerfect.SetControlState(UIButton.CONTROL_STATE.DISABLED);
						numberText.Hide(true);
						icon.Hide(true);
					}
					else
					{
						buttonNormal.SetControlState(UIButton.CONTROL_STATE.NORMAL);
						buttonPerfect.SetControlState(UIButton.CONTROL_STATE.NORMAL);
						buttonNotPerfect.SetControlState(UIButton.CONTROL_STATE.NORMAL);
						numberText.Hide(false);
					}
				}
				else
				{
					waveButton.gameObject.SetActive(false);
				}
			}
			
			// The selected wave can be on a different page from the one shown. If it has no wave
			// data, the whole info panel is hidden.
			WaveData data = DataTables.GetWaveData(m_currentPageSelectWaveIndex);
			if(data != null)
			{
				EZScreenPlacement infoLP = m_SelectMap.transform.FindChild("Waves/InfoBg").GetComponent<EZScreenPlacement>();
				infoLP.PositionOnScreen(100, -Screen.height/3, 3f);
				infoLP.gameObject.SetActive(true);
				
				SpriteText text = m_SelectMap.transform.FindChild("Waves/InfoBg/WaveInfo/Wave").GetComponent<SpriteText>();
				text.Text = DataTables.GetTextDataByID(42) + m_currentPageSelectWaveIndex.ToString();
				
				text = m_SelectMap.transform.FindChild("Waves/InfoBg/WaveInfo/Energy").GetComponent<SpriteText>();
				text.Text = data.m_energy.ToString();
				
				text = m_SelectMap.transform.FindChild("Waves/InfoBg/WaveInfo/BattlePoint").GetComponent<SpriteText>();
				// The required battle point turns red when it exceeds the player's battle point
				// for SelectCharacterType.
				string lightColor = data.m_battlePoint > Global.GetBattlePoint(SelectCharacterType) ? "[#ff0000]" : "[#ffffff]";
				text.Text = DataTables.GetTextDataByID(261) + DataTables.GetTextDataByID(955) + ":" + lightColor + data.m_battlePoint;
				
				text = m_SelectMap.transform.FindChild("Waves/InfoBg/WaveInfo/CurrentBattlePoint").GetComponent<SpriteText>();
				text.Text = DataTables.GetTextDataByID(1033) + DataTables.GetTextDataByID(955) + ":" + Global.GetBattlePoint(SelectCharacterType);
					
				text = m_SelectMap.transform.FindChild("Waves/InfoBg/Drop/Label").GetComponent<SpriteText>();
				text.Text = DataTables.GetTextDataByID(632);
				
				// Valid drops are counted first so that their icons can be centred in the second
				// pass.
				int[] waveDropID = new int[2]{data.m_drop1Id, data.m_drop2Id};
				
				int normalDropCount = 0;
				for(int i = 0; i < waveDropID.Length; i++)
				{
					if(DataTables.GetUpgradableMaterialData(waveDropID[i]) != null)
					{
						normalDropCount++;
					}
				}
				
				int showIndex = 0;
				for(int i = 0; i < waveDropID.Length; i++)
				{
					EZScreenPlacement iconLP = m_SelectMap.transform.FindChild("Waves/InfoBg/Drop/MaterialIcon" + (i+1)).GetComponent<EZScreenPlacement>();
					
					UpgradeMaterialData matData = DataTables.GetUpgradableMaterialData(waveDropID[i]);
					if(matData == null)
					{
						iconLP.gameObject.SetActive(false);
						continue;
					}
					else
					{
						iconLP.gameObject.SetActive(true);
						// x = showIndex*50 - (count-1)*25, so two valid drops sit at -25 and 25,
						// and one sits at 0. An invalid drop hides its slot without moving
						// showIndex, so if only drop 2 is valid, MaterialIcon2 is placed at 0.
						iconLP.PositionOnScreen(showIndex * 50 - ((normalDropCount - 1) * (50 / 2)), (-45), -1f);
						showIndex ++;
						
						PackedSprite package =  m_materialCollect.transform.FindChild(DataTables.GetUpgradableMaterialIcon(matData.m_id)).GetComponent<PackedSprite>();
						iconLP.GetComponent<PackedSprite>().SetUVs( package.GetUVs() ); 
					}
				}
				
				text = m_SelectMap.transform.FindChild("Waves/InfoBg/SpecialDrop/Label").GetComponent<SpriteText>();
				text.Text = DataTables.GetTextDataByID(633);
				
				UpgradeMaterialData matDataSpecial = DataTables.GetUpgradableMaterialData(data.m_specialDropId);
				
				// Shows either the special drop's icon or the None text, never both.
				Transform iconSpecial = m_SelectMap.transform.FindChild("Waves/InfoBg/SpecialDrop/MaterialIconSpecial");
				Transform none = m_SelectMap.transform.FindChild("Waves/InfoBg/SpecialDrop/None");
				if(matDataSpecial != null)
				{
					none.gameObject.SetActive(false);
					iconSpecial.gameObject.SetActive(true);
					PackedSprite package =  m_materialCollect.transform.FindChild(DataTables.GetUpgradableMaterialIcon(matDataSpecial.m_id)).GetComponent<PackedSprite>();
					iconSpecial.GetComponent<PackedSprite>().SetUVs( package.GetUVs() ); 
				}
				else
				{
					none.gameObject.SetActive(true);
					iconSpecial.gameObject.SetActive(false);
					none.GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(662);
				}
				
				text = m_SelectMap.transform.FindChild("Waves/InfoBg/WipeOut/EnergyIcon/num").GetComponent<SpriteText>();
				text.Text = data.m_wipeOutEnergy.ToString();
				
				UIButton buttonWipeOut = m_SelectMap.transform.FindChild("Waves/InfoBg/WipeOut/ButtonWipeOut").GetComponent<UIButton>();
				// The wipe-out button gets the wave number, unlike the wave buttons, which get a
				// slot index.
				buttonWipeOut.strParam = m_currentPageSelectWaveIndex.ToString();
				
				text = m_SelectMap.transform.FindChild("Waves/InfoBg/WipeOut/Count").GetComponent<SpriteText>();
				text.Text = string.Format(DataTables.GetTextDataByID(1029), DataCache.CurrentPlayerInfo.GetWipeOutCount());
				
				EZScreenPlacement dropsLP = m_SelectMap.transform.FindChild("Waves/InfoBg/Drop").GetComponent<EZScreenPlacement>();
				EZScreenPlacement specialDropLP = m_SelectMap.transform.FindChild("Waves/InfoBg/SpecialDrop").GetComponent<EZScreenPlacement>();
				EZScreenPlacement wipeoutLP = m_SelectMap.transform.FindChild("Waves/InfoBg/WipeOut").GetComponent<EZScreenPlacement>();
				// On the player's current wave the wipe-out block is hidden and the drop groups
				// sit at x 0 and 150. Otherwise it is shown and the groups shift to -60 and 45.
				// Their y and z are kept.
				if(m_currentPageSelectWaveIndex == DataCache.CurrentPlayerInfo.GetWaveLevel())
				{
					wipeoutLP.gameObject.SetActive(false);
					
					dropsLP.PositionOnScreen(new Vector3(0f, dropsLP.screenPos.y, dropsLP.screenPos.z));
					specialDropLP.PositionOnScreen(new Vector3(150f, specialDropLP.screenPos.y, specialDropLP.screenPos.z));
				}
				else
				{
					wipeoutLP.gameObject.SetActive(true);
					
					dropsLP.PositionOnScreen(new Vector3(-60f, dropsLP.screenPos.y, dropsLP.screenPos.z));
					specialDropLP.PositionOnScreen(new Vector3(45f, specialDropLP.screenPos.y, specialDropLP.screenPos.z));
				}
			}
			else
			{
				EZScreenPlacement warInfoBg = m_SelectMap.transform.FindChild("Waves/InfoBg").GetComponent<EZScreenPlacement>();
				warInfoBg.gameObject.SetActive(false);
			}

			GameObject arrowL = m_SelectMap.transform.FindChild("Waves/Arrow_L").gameObject;
			GameObject arrowR = m_SelectMap.transform.FindChild("Waves/Arrow_R").gameObject;
			// The left arrow is hidden on the first page. The right arrow is hidden when the next
			// page start would pass Global.MAX_LEVEL_DOUBLE.
			if((m_currentPageStartWaveIndex - WAVE_COUNT_PER_PAGE) <= 0)
			{
				arrowL.SetActive(false);
			}
			else
			{
				arrowL.SetActive(true);
				arrowL.GetComponent<EZScreenPlacement>().PositionOnScreen(260, 0, 0f);
			}
			
			if((m_currentPageStartWaveIndex + WAVE_COUNT_PER_PAGE) > Global.MAX_LEVEL_DOUBLE)
			{
				arrowR.SetActive(false);
			}
			else
			{
				arrowR.SetActive(true);
				arrowR.GetComponent<EZScreenPlacement>().PositionOnScreen(-60, 0, 0f);
			}
		}
	}
	
	/// <summary>
	/// Moves forward one page and clamps to the last page's start. With a maximum of 95 and 10 per
	/// page, that start is (94/10)*10+1 = 91. The selected wave does not change.
	/// </summary>
	void ChangeWaveSelectAdd()
	{
		m_currentPageStartWaveIndex += WAVE_COUNT_PER_PAGE;
		if(m_currentPageStartWaveIndex > Global.MAX_LEVEL_DOUBLE)
		{
			m_currentPageStartWaveIndex = ((Global.MAX_LEVEL_DOUBLE - 1)/WAVE_COUNT_PER_PAGE) * WAVE_COUNT_PER_PAGE + 1;
		}
		RefreshWave();
	}
	
	/// <summary>
	/// Moves back one page and clamps to 1. Page starts are 1 plus a multiple of the page size, so
	/// the clamp only takes effect for a start that is not page-aligned.
	/// </summary>
	void ChangeWaveSelectSub()
	{
		m_currentPageStartWaveIndex -= WAVE_COUNT_PER_PAGE;
		if(m_currentPageStartWaveIndex <= 0)
		{
			m_currentPageStartWaveIndex = 1;
		}
		RefreshWave();
	}

	/// <summary>
	/// Stores the new state and shows the facilities background. It shows the next-button group if
	/// facilities are unlocked, or the single start button if not, then updates the map selection.
	/// </summary>
	private void ChangeMapSelect(MapSelectState selectState)
	{
		SimpleSprite iconFacilities = m_selectFacilities.transform.FindChild("RIGHT_BG").GetComponent<SimpleSprite>();
		m_MapSelectState = selectState;
		iconFacilities.Hide(false);
		if(isFacilitiesUnlock)
		{
			ShowGroupNextButton();
			HideGroupStartButton();
		}
		else
		{
			HideGroupNextButton();
			ChangeStartButtonState(StartButtonState.SINGLE_START);
			ShowGroupStartButton();
		}
		
		UpdateMapSelect();
	}
	
	/// <summary>
	/// Slides the left panel in and redraws the map buttons, then shows content for the current
	/// map. On map 1, if duel players have not been fetched, m_mapIndex is set to -1 while they are
	/// requested. No branch here or in PlayMapSelectAnimDismiss matches until it is set again.
	/// </summary>
	private void PlayMapSelectAnimBringIn()
	{
		if(m_SelectMap)
		{
			UIPanel waveLevelSelectLPanel = m_SelectMap.transform.FindChild("LeftPanel").gameObject.GetComponent<UIPanel>();
			waveLevelSelectLPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
			
			RefreshMap();
			if(m_mapIndex == 0)
			{
				m_shopPageTitleText.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
				UIPanel wavePanel = m_SelectMap.transform.FindChild("Waves").gameObject.GetComponent<UIPanel>();
				wavePanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
				RefreshWave(true, true);
				UpdateMapSelect();
			}
			else if(m_mapIndex ==1)
			{
				if(m_hasRequestDuelPlayerInfo)
				{
					ShowDuel();
				}
				else
				{
					m_mapIndex = -1;
					NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_GetDuelPlayers, new NetworkRequestUtils.HttpResponse(GetDuelPlayersDone), new string[]{DataCache.CurrentUuid});
				}
			}
		}
	}
	
	/// <summary>
	/// The reverse of the bring-in for maps 0 and 1. showStartButton is only passed on to HideDuel.
	/// </summary>
	private void PlayMapSelectAnimDismiss(bool showStartButton)
	{
		if(m_SelectMap)
		{
			UIPanel waveLevelSelectLPanel = m_SelectMap.transform.FindChild("LeftPanel").gameObject.GetComponent<UIPanel>();
			waveLevelSelectLPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
			if(m_mapIndex == 0)
			{
				UIPanel wavePanel = m_SelectMap.transform.FindChild("Waves").gameObject.GetComponent<UIPanel>();
				wavePanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
			}
			else if(m_mapIndex == 1)
			{
				HideDuel(showStartButton);
			}
		}
	}
	
	/// <summary>
	/// Brings in the difficulty buttons and high score panels together, and only if that screen
	/// exists.
	/// </summary>
	private void PlaySingleMapDiffSelectAnimBringIn()
	{
		if(m_SinglePlayer_Difficulty)
		{
			UIPanel buttonsPanel = m_SinglePlayer_Difficulty.transform.FindChild("Buttons").gameObject.GetComponent<UIPanel>();
			UIPanel highscorePanel = m_SinglePlayer_Difficulty.transform.FindChild("HighScore").gameObject.GetComponent<UIPanel>();
			buttonsPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
			highscorePanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		}
	}
}
