/*
 * Drives the shop screen's wave clear ("wipe out") and duel ranking views, plus the character
 * preview set up when the shop opens. A wipe out checks energy and the free daily count, then
 * either asks the server or updates the local player data directly; both paths end in WipeOutSub,
 * which shows the rewards and refreshes the UI. Choosing the duel map fetches the duel players
 * once through GetDuelPlayersDone, which fills m_duelPlayerInfos, sorts it by ranking and switches
 * the view. SelectMapSub hides whichever view m_mapIndex names before showing the new one, and
 * RefreshDuel rebuilds the scroll list from the sorted player list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using LitJson;
public partial class UIShop : MonoBehaviour {
	#region function
	private void InitCharacter()
	{
		// Runs its setup once; the flag is set only after a character with both components is
		// found, so calls made before the level has finished creating its characters retry later.
		if(m_hasInitCharacter==true)return;
		if (LevelInfo.Active && LevelInfo.m_createDone)
		{	
			// Iterates over a copy of the list, and the break below stops after the first
			// character that has both CharacterAi and Actor.
			foreach (GameObject character in LevelInfo.Active.m_currentCharObjects.ToArray())
			{
				CharacterAi ai = character.GetComponent<CharacterAi>();
				Actor actor = character.GetComponent<Actor>();
				if (ai && actor)
				{
                    // The Gunner is turned to 200 degrees and every other character to 150, both
                    // as the default and as the selected angle.
                    m_characterDefaultAngles = 150;
                    m_characterSelectAngles = 150;
                    if (SelectCharacterType == Global.CharIndex.Gunner)
                    {
                        m_characterDefaultAngles = 200;
                        m_characterSelectAngles = 200;
                    }
                    character.transform.eulerAngles = new Vector3(0,m_characterDefaultAngles,0);
					m_hasInitCharacter = true;
					m_selectCharacter = character;
                    // Derives a screen position from the screen height; for example, at 640 pixels
                    // high, uiBottomFront is 60 and itemHeight is 520, so positionX is
                    // Screen.width minus 130 and the point sits 74 pixels above the bottom.
                    int uiBottomFront = 38400 / Screen.height;
                    int itemHeight = Screen.height - uiBottomFront * 2;
                    int positionX = Screen.width - itemHeight / 4;
                    float characterPositionZ = 3.6f;
					Vector3 endPos = Camera.main.ScreenToWorldPoint(new Vector3(positionX,itemHeight/7,characterPositionZ));
					// Only x and y come from the screen point; the character keeps its own depth.
					endPos.z = character.transform.position.z;
					character.transform.position = endPos;
					m_selectCharacterStarPos = endPos;
					// The end position is the start shifted left along x by m_connectingTime world
					// units.
					m_selectCharacterEndPos = new Vector3(endPos.x-m_connectingTime,endPos.y,endPos.z);
                    if (SelectCharacterType == Global.CharIndex.Gunner)
                    {
                        Camera.main.transform.position = new Vector3(-0.4f, 0.7f, 0);
                    }
                    else
                    {
                        Camera.main.transform.position = new Vector3(-0.2f, 0.7f, 0);
                    }
					Camera.main.transform.eulerAngles = new Vector3(8,0,0);
                    Vector3 endCopyPos = m_ViewScrennCamara.ScreenToWorldPoint(new Vector3(100, 150, 7));
                    // The copy is placed at a point in m_ViewScrennCamara's view, seven units in
                    // front of that camera.
                    m_selectCharacterCopy = (GameObject)Instantiate(character, endCopyPos, Quaternion.identity);
					// Unity calls Start only on enabled behaviours, so it is called here by hand
					// so the copy's AI setup runs before the component is switched off, which also
					// stops its per-frame updates.
					m_selectCharacterCopy.GetComponent<BaseCharacterAi>().Start();
					m_selectCharacterCopy.GetComponent<BaseCharacterAi>().enabled = false;
                    endCopyPos = m_ViewScrennCamara.ScreenToWorldPoint(new Vector3(400, 50, 7));
					// The dummy is placed level with the copy and registered in both of the
					// level's enemy lists, the object list and the actor list.
					endCopyPos.y = m_selectCharacterCopy.transform.position.y;
                    m_dummy.transform.position = endCopyPos;
                    LevelInfo.Active.m_currentEnemyObjects.Add(m_dummy);
                    LevelInfo.Active.m_currentEnemyActors.Add(m_dummy.GetComponent<Actor>());
                    m_ViewScrennCamara.transform.position = new Vector3(-2788.808f, 1.4968f, 1.616886f);
                    m_ViewScrennCamara.transform.eulerAngles = new Vector3(52.2234f, 2.038812f, 34936190f);
                    m_ViewScrennCamara.fieldOfView = 36.2f;
                    m_ViewScrennCamara.enabled = false;
					UpdateText();

					if (m_CharacterLevelUp)
					{
						UIPanel uiPanel = m_CharacterLevelUp.GetComponent<UIPanel>();
						if(uiPanel)
						{
							EZTransition tran = uiPanel.GetTransition(UIPanelManager.SHOW_MODE.BringInForward);
							Vector3 pos = tran.animParams[0].vec;
							// Both the bring-in and dismiss transitions of the level-up panel
							// start from the same x offset, equal to the character's distance from
							// the right screen edge, so the panel moves in line with the
							// character.
							pos.x = -(Screen.width - positionX);
							tran.animParams[0].vec = pos;
							tran = uiPanel.GetTransition(UIPanelManager.SHOW_MODE.DismissForward);
							pos = tran.animParams[0].vec;
							pos.x = -(Screen.width - positionX);
							tran.animParams[0].vec = pos;
							uiPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
						}															
					}

					if(DataCache.CurrentPlayerInfo.m_shopGuideStatus[9])
					{
						PlayBeginBGAnimation();
					}
					else
					{
						PlayBeginBGAnimation();
					}
					break;
				}
			}
		}
	}
    /// <summary>
    /// param is the wave id as text; int.Parse throws if it is not a number.
    /// </summary>
    private void WipeOut(string param)
    {
        int waveId = int.Parse(param);
        // Energy is checked first, so a player short of energy is offered the shop even when free
        // clears or currency remain.
        if (DataCache.CurrentPlayerInfo.GetEnergy() < Global.GetWaveWipeOutEnergy(waveId))
        {
            WarningDialog.Active.ShowWarningDialogType1(DataTables.GetTextDataByID(629), this, "GoToShop", string.Empty, "JoystickBackToMenu");
        }
        else if (DataCache.CurrentPlayerInfo.GetWipeOutCount() <= 0)
        {
            // With no free clears left, a paid clear needs Global.wipeOutPrice; the confirm dialog
            // calls WipeOutExecute with the same param, and the price is inserted into the prompt
            // text.
            if (DataCache.CurrentPlayerInfo.GetRealSilicon() >= Global.wipeOutPrice)
            {
                WarningDialog.Active.ShowWarningDialogType1(DataTables.GetTextDataByID(941) + string.Format(DataTables.GetTextDataByID(976), Global.wipeOutPrice), this, "WipeOutExecute", param, "JoystickBackToMenu");
            }
            else
            {
                WarningMessage.Active.ShowMessage(DataTables.GetTextDataByID(380), Color.red, 4.0f);
            }
        }
        else
        {
            // A free clear remains, so it runs without a confirmation.
            WipeOutExecute(param);
        }
    }

    /// <summary>
    /// Called directly from WipeOut or by name from the confirm dialog, so it first closes any
    /// dialog that is open.
    /// </summary>
    private void WipeOutExecute(string param)
    {
        WarningDialog.Active.HideWarningDialog();
        int waveId = int.Parse(param);
        if (NetworkRequestUtils.UsingNetworkData)
        {
            // On the network path the server applies the cost and the rewards, and WipeOutDone
            // handles the reply.
            NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_WipeOut, WipeOutDone, DataCache.CurrentUuid, waveId.ToString());
        }
        else
        {
            // SubEnergy's result gates everything; if it returns false, no count, currency, gold
            // or drops change and no dialog is shown.
            if (DataCache.CurrentPlayerInfo.SubEnergy(Global.GetWaveWipeOutEnergy(waveId)))
            {
                // A free clear is counted as used today; with none left, the clear takes the price
                // that WipeOut asked.
                int freeCount = DataCache.CurrentPlayerInfo.GetWipeOutCount();
                if (freeCount > 0)
                {
                    // Stores a value derived from the daily allowance; for example, with 3 daily
                    // clears and 3 remaining, it stores 1.
                    DataCache.CurrentPlayerInfo.SetWipeOutCount(Global.dailyWipeOutCount - freeCount + 1);
                    DataCache.CurrentPlayerInfo.SetWipeOutTime(Global.GetServerTime());
                    DataCache.CurrentPlayerInfo.SaveWipeOutCount();
                }
                else
                {
                    DataCache.CurrentPlayerInfo.SubSilicon(Global.wipeOutPrice);
                }
                WaveData waveData = DataTables.GetWaveData(waveId);
                if (waveData != null)
                {
                    int gold = waveData.m_coin;
                    DataCache.CurrentPlayerInfo.AddGold(waveData.m_coin);
                    Dictionary<int, int> dropList = new Dictionary<int, int>();
                    if (waveData.m_drop1Id > 0)
                    {
                        // The integer form of Random.Range excludes its maximum, hence the +1; for
                        // example, min 2 and max 4 yields 2, 3 or 4.
                        int count = Random.Range(waveData.m_drop1Min, waveData.m_drop1Max + 1);
                        DataCache.CurrentPlayerInfo.AddUpgradeMaterial(waveData.m_drop1Id, count);
                        // The drop ids of one wave must differ, since Dictionary.Add throws on a
                        // repeated key.
                        dropList.Add(waveData.m_drop1Id, count);
                    }
                    if (waveData.m_drop2Id > 0)
                    {
                        int count = Random.Range(waveData.m_drop2Min, waveData.m_drop2Max + 1);
                        DataCache.CurrentPlayerInfo.AddUpgradeMaterial(waveData.m_drop2Id, count);
                        dropList.Add(waveData.m_drop2Id, count);
                    }
                    // The float form of Random.Range includes both ends, so a rate of 0.25 drops
                    // one item about a quarter of the time, and a rate of 0 only on an exact zero
                    // roll.
                    if (waveData.m_specialDropId > 0 && Random.Range(0, 1f) < waveData.m_specialDropRate)
                    {
                        int count = 1;
                        DataCache.CurrentPlayerInfo.AddUpgradeMaterial(waveData.m_specialDropId, count);
                        dropList.Add(waveData.m_specialDropId, count);
                    }
                    WipeOutSub(gold, dropList, waveId);
                }
            }
        }
    }

    /// <summary>
    /// Server reply for a wipe out; a failed request or an empty body leaves the UI unchanged.
    /// </summary>
    private void WipeOutDone(bool done, string param, Dictionary<string, string> parameters)
    {
        if (!done)
        {
            return;
        }
        if (!string.IsNullOrEmpty(param))
        {
            JsonData json = JsonMapper.ToObject(param);
            // The player info from the reply is applied before the result is checked, so it is
            // updated even when the server reports a shortage.
            NetworkRequestUtils.Active.SetPlayerInfoFromJson(json);
            if ((json.Keys.Contains("result")) && (json["result"].ToString().Equals("gem not enough")))
            {
                WarningMessage.Active.ShowMessage(DataTables.GetTextDataByID(380), Color.red, 4.0f);
            }
            else
            {
                Dictionary<int, int> dropList = new Dictionary<int, int>();
                if (json.Keys.Contains("materialList"))
                {
                    foreach (string materialId in json["materialList"].Keys)
                    {
                        // materialList maps material ids, sent as string keys, to counts; the keys
                        // are parsed back to ints for the reward dialog.
                        dropList.Add(int.Parse(materialId), (int)json["materialList"][materialId]);
                    }
                }
                
                int gold = 0;
                if (json.Keys.Contains("getGold"))
                {
                    gold = (int)json["getGold"];
                }
                // The wave number comes from the request parameters passed to this callback under
                // "wave", not from the reply body.
                WipeOutSub(gold, dropList, int.Parse(parameters["wave"]));
            }
        }
    }

    /// <summary>
    /// Builds three parallel lists, one entry per reward icon, which must stay equal in length and
    /// in the same order: gold first, then materials in dictionary order.
    /// </summary>
    private void WipeOutSub(int gold, Dictionary<int, int> materials, int wave)
    {
        List<WarningDialog.IconType> iconTypes = new List<WarningDialog.IconType>();
        List<string> spriteNames = new List<string>();
        List<string> texts = new List<string>();

        if (gold > 0)
        {
            iconTypes.Add(WarningDialog.IconType.Currency);
            spriteNames.Add("Soft_6");
            texts.Add(gold.ToString());
        }

        foreach (var item in materials)
        {
            iconTypes.Add(WarningDialog.IconType.Material);
            spriteNames.Add(DataTables.GetUpgradableMaterialIcon(item.Key));
            texts.Add(item.Value.ToString());
        }

        // With no gold and no materials, the reward dialog is skipped but the counters and panels
        // are still refreshed.
        if (iconTypes.Count > 0)
        {
            WarningDialog.Active.ShowWarningDialogType2(
                DataTables.GetTextDataByID(849),
                iconTypes,
                spriteNames,
                texts,
                DataTables.GetTextDataByID(968),
                string.Format(DataTables.GetTextDataByID(852), wave),
                this, 
                string.Empty, 
                string.Empty,
                "JoystickBackToMenu");
        }

        

        if (m_SelectMap)
        {
            SpriteText wipeOutCountText = m_SelectMap.transform.FindChild("Waves/InfoBg/WipeOut/Count").GetComponent<SpriteText>();
            // Shows the remaining free clear count once the clear has been applied.
            wipeOutCountText.Text = string.Format(DataTables.GetTextDataByID(1029), DataCache.CurrentPlayerInfo.GetWipeOutCount());
        }	

        UpdateText();
        UpdateEquippedList();
        UpdateTopRightCorner();
    }

	/// <summary>
	/// param is a slot offset within the current page; for example, page start 10 and param "2"
	/// select wave 12.
	/// </summary>
	private void SelectWave(string param)
	{
        // Tapping the wave that is already selected starts it; any other tap only selects it and
        // redraws the waves.
        if (m_currentPageSelectWaveIndex == (m_currentPageStartWaveIndex + int.Parse(param)))
        {
            PressStartButton();
        }
        else
        {
            m_currentPageSelectWaveIndex = m_currentPageStartWaveIndex + int.Parse(param);
            Global.SelectedWave = m_currentPageSelectWaveIndex;
            RefreshWave(true);
        }
	}

    /// <summary>
    /// Map 0 is the wave list and map 1 the duel list; reselecting the current map does nothing.
    /// </summary>
    private void SelectMap(string map)
    {
        int mapIndex = int.Parse(map);
        if (m_mapIndex != mapIndex)
        {
            if (mapIndex == 0)
            {
                // wave
                SelectMapSub(mapIndex);
            }
            else if (mapIndex == 1)
            {
                // duel
                if (m_hasRequestDuelPlayerInfo)
                {
                    SelectMapSub(mapIndex);
                }
                else
                {
                    // The first duel visit fetches the player list, and GetDuelPlayersDone
                    // switches to the duel map once the reply arrives.
                    NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_GetDuelPlayers, GetDuelPlayersDone, DataCache.CurrentUuid);
                }
            }
        }
    }

    private void GetDuelPlayersDone(bool done, string param, Dictionary<string, string> parameters)
    {
        if (!done)
        {
            return;
        }
        if (!string.IsNullOrEmpty(param))
        {
            JsonData json = JsonMapper.ToObject(param);
            // Duel data
            Global.dailyDuelCount = int.Parse(json["duelDailyCount"].ToString());
            Global.duelPrice = int.Parse(json["duelPrice"].ToString());
            DataCache.CurrentPlayerInfo.SetDuelCount((int)json["duelCount"]);
            DataCache.CurrentPlayerInfo.SetDuelTime((int)json["duelTime"]);
            Global.credit = (int)json["credit"];
            Global.creditMax = int.Parse(json["creditMax"].ToString());
            Global.creditUpdateTime = (int)json["creditUpdateTime"];
            Global.creditRestore = (int)json["creditRestore"];
            Global.creditWin = (int)json["creditWin"];
            Global.creditLose = (int)json["creditLose"];
            Global.gemCreditPrice = (int)json["gemCreditPrice"];
            Global.gemCreditExchangeDailyCount = (int)json["gemCreditExchangeDailyCount"];
            Global.gemCreditExchangeCount = (int)json["gemCreditExchangeCount"];
            Global.gemCreditExchangeTime = (int)json["gemCreditExchangeTime"];
            m_myRanking = int.Parse(json["myRanking"].ToString());
            // The list is rebuilt from scratch on each reply, and players whose uuid is already
            // present are skipped, so repeated uuids keep their first entry.
            m_duelPlayerInfos.Clear();
            for (int i = 0; i < json["data"].Count; i++)
            {
                string uuid = json["data"][i]["uuid"].ToString();
                if (GetDuelPlayer(uuid) == null)
                {
                    DuelPlayerInfo player = new DuelPlayerInfo();
                    player.uuid = uuid;
                    string username = json["data"][i]["username"].ToString();
                    if (string.IsNullOrEmpty(username))
                    {
                        // An empty name falls back to the first eight characters of the uuid,
                        // which must be at least that long for Substring.
                        player.username = uuid.Substring(0, 8);
                    }
                    else
                    {
                        player.username = username;
                    }
                    player.ranking = int.Parse(json["data"][i]["ranking"].ToString());
                    string gunnerEquipments = json["data"][i]["equipped_girl"].ToString();
                    // The comma-separated ids fill the equipment array by position, so a list
                    // longer than the array throws.
                    string[] gunnerEquipmentsStr = gunnerEquipments.Split(',');
                    for (int j = 0; j < gunnerEquipmentsStr.Length; j++)
                    {
                        player.equipmentGunner[j] = int.Parse(gunnerEquipmentsStr[j]);
                    }
                    string explodeEquipments = json["data"][i]["equipped_explode"].ToString();
                    string[] explodeEquipmentsStr = explodeEquipments.Split(',');
                    for (int j = 0; j < explodeEquipmentsStr.Length; j++)
                    {
                        player.equipmentExplode[j] = int.Parse(explodeEquipmentsStr[j]);
                    }
                    m_duelPlayerInfos.Add(player);
                }
            }
            // If the server list lacks the local player, an entry is built from the locally
            // equipped weapon and armor of both characters, so RefreshDuel can find and highlight
            // it.
            if (GetDuelPlayer(DataCache.CurrentUuid) == null)
            {
                DuelPlayerInfo player = new DuelPlayerInfo();
                player.uuid = DataCache.CurrentUuid;
                player.username = DataCache.UserName;
                player.ranking = int.Parse(json["myRanking"].ToString());
                player.equipmentGunner[(int)Actor.EquipEnum.Weapon] = DataCache.CurrentPlayerInfo.GetWeaponUpgradableLevelId(Global.CharIndex.Gunner, DataCache.CurrentPlayerInfo.GetCurrentWeapon(Global.CharIndex.Gunner));
                player.equipmentGunner[(int)Actor.EquipEnum.Hat] = DataCache.CurrentPlayerInfo.GetOutfitUpgradableLevelId(Global.CharIndex.Gunner, DataCache.CurrentPlayerInfo.GetCurrentArmor(Global.CharIndex.Gunner, Armor.Category.Hat));
                player.equipmentGunner[(int)Actor.EquipEnum.Upper] = DataCache.CurrentPlayerInfo.GetOutfitUpgradableLevelId(Global.CharIndex.Gunner, DataCache.CurrentPlayerInfo.GetCurrentArmor(Global.CharIndex.Gunner, Armor.Category.Upper));
                player.equipmentGunner[(int)Actor.EquipEnum.Pants] = DataCache.CurrentPlayerInfo.GetOutfitUpgradableLevelId(Global.CharIndex.Gunner, DataCache.CurrentPlayerInfo.GetCurrentArmor(Global.CharIndex.Gunner, Armor.Category.Pants));
                player.equipmentExplode[(int)Actor.EquipEnum.Weapon] = DataCache.CurrentPlayerInfo.GetWeaponUpgradableLevelId(Global.CharIndex.Explode, DataCache.CurrentPlayerInfo.GetCurrentWeapon(Global.CharIndex.Explode));
                player.equipmentExplode[(int)Actor.EquipEnum.Hat] = DataCache.CurrentPlayerInfo.GetOutfitUpgradableLevelId(Global.CharIndex.Explode, DataCache.CurrentPlayerInfo.GetCurrentArmor(Global.CharIndex.Explode, Armor.Category.Hat));
                player.equipmentExplode[(int)Actor.EquipEnum.Upper] = DataCache.CurrentPlayerInfo.GetOutfitUpgradableLevelId(Global.CharIndex.Explode, DataCache.CurrentPlayerInfo.GetCurrentArmor(Global.CharIndex.Explode, Armor.Category.Upper));
                player.equipmentExplode[(int)Actor.EquipEnum.Pants] = DataCache.CurrentPlayerInfo.GetOutfitUpgradableLevelId(Global.CharIndex.Explode, DataCache.CurrentPlayerInfo.GetCurrentArmor(Global.CharIndex.Explode, Armor.Category.Pants));
                m_duelPlayerInfos.Add(player);
            }
            // The sort must come before SelectMapSub, because RefreshDuel binds each duel button
            // to an index in the sorted list.
            SortDuelPlayer();
            SelectMapSub(1);
        }
    }

    private void SelectMapSub(int idx)
    {
        // The old view is hidden before m_mapIndex changes, because the branch is chosen from the
        // previous index.
        if (m_mapIndex != idx)
        {
            int oldMapIdx = m_mapIndex;
            if (oldMapIdx == 0)
            {
                // wave
                UIPanel wavesPanel = m_SelectMap.transform.FindChild("Waves").gameObject.GetComponent<UIPanel>();
                wavesPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
                PlaySelectFacilitiesHide();
            }
            else if (oldMapIdx == 1)
            {
                // duel
                HideDuel(true, true);
            }
            m_mapIndex = idx;
            if (m_mapIndex == 0)
            {
                RefreshWave(true);
                UIPanel wavesPanel = m_SelectMap.transform.FindChild("Waves").gameObject.GetComponent<UIPanel>();
                wavesPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
                UIPanel titlePanel = m_shopPageTitleText.GetComponent<UIPanel>();
                titlePanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
                PlaySelectFacilitiesShow();
            }
            else if (m_mapIndex == 1)
            {
                // duel
                ShowDuel();
            }
            RefreshMap();
        }
    }

    private void InitDuel()
    {
        UIScrollList list = m_SelectMap.transform.FindChild("Duel/ScrollList").GetComponent<UIScrollList>();
        // Centres the list in the area to the right of a 200-pixel strip; for example, at 1280
        // pixels wide it sits at x 740.
        list.GetComponent<EZScreenPlacement>().PositionOnScreen(200 + (Screen.width - 200) / 2, -10, 1);
        // The viewable height scales 360 per 480 screen pixels; for example, a 640-pixel screen
        // gives 480.
        list.viewableArea = new Vector2(list.viewableArea.x, 360f * Screen.height / 480f);

        // Screens 640 or more pixels high switch to the big item prefab and big panel, which must
        // be set before RefreshDuel builds items.
        if (Screen.height >= 640)
        {
            m_duelItem = m_duelItemBig;
        }

        if (Screen.height >= 640)
        {
            m_panelDuel = m_panelDuelBig;
            // For example, at 1280 pixels wide the big panel sits at (1080 / 2) - 760 = -220, and
            // at 800 wide the small one sits at 300 - 415 = -115.
            m_panelDuel.GetComponent<EZScreenPlacement>().PositionOnScreen(new Vector3((Screen.width - 200f) / 2f - 760f * Screen.width / 1280, 0, 100));
        }
        else
        {
            m_panelDuel.GetComponent<EZScreenPlacement>().PositionOnScreen(new Vector3((Screen.width - 200f) / 2f - 415f * Screen.width / 800, 0, 100));
        }
    }

    /// <summary>
    /// Linear search returning the first player with a matching uuid, or null.
    /// </summary>
    private DuelPlayerInfo GetDuelPlayer(string uuid)
    {
        foreach (DuelPlayerInfo player in m_duelPlayerInfos)
        {
            if (player.uuid.Equals(uuid))
            {
                return player;
            }
        }
        return null;
    }
	/// <summary>
	/// Updates the matching player's equipment for the currently selected character only; other
	/// character types are ignored.
	/// </summary>
	private void UpdateDuelPlayerInfo(string uuid, Actor.EquipEnum type, int id)
	{
        foreach (DuelPlayerInfo player in m_duelPlayerInfos)
        {
            if (player.uuid.Equals(uuid))
            {
                if (SelectCharacterType == Global.CharIndex.Gunner)
                {
                    player.equipmentGunner[(int)type] = id;
                }
                else if (SelectCharacterType == Global.CharIndex.Explode)
                {
                    player.equipmentExplode[(int)type] = id;
                }
            }
        }
    }

    /// <summary>
    /// Ascending by ranking number; List.Sort is not stable, so players with equal rankings may
    /// change order.
    /// </summary>
    private void SortDuelPlayer()
    {
        m_duelPlayerInfos.Sort(delegate(DuelPlayerInfo p1, DuelPlayerInfo p2)
        {
            return p1.ranking.CompareTo(p2.ranking);
        });
    }

    private void ShowDuel()
    {
        // The list is rebuilt before the panel slides in, and the exchange button replaces the
        // rank button.
        RefreshDuel();
        UIPanel list = m_SelectMap.transform.FindChild("Duel").gameObject.GetComponent<UIPanel>();
        list.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        UIPanel titlePanel = m_shopPageTitleText.GetComponent<UIPanel>();
        titlePanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
        UIPanel frame = m_panelDuel.transform.FindChild("Fg").GetComponent<UIPanel>();
        frame.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        m_panelDuel.transform.FindChild("Fg/ButtonExchange").gameObject.SetActive(true);
        m_panelDuel.transform.FindChild("Fg/ButtonRank").gameObject.SetActive(false);
        HideGroupNextButton();
        HideGroupStartButton();
    }

    private void HideDuel(bool showStartButton, bool showTitle = true)
    {
        if (showTitle)
        {
            UIPanel titlePanel = m_shopPageTitleText.GetComponent<UIPanel>();
            titlePanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        }
        UIPanel list = m_SelectMap.transform.FindChild("Duel").gameObject.GetComponent<UIPanel>();
        list.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
        UIPanel frame = m_panelDuel.transform.FindChild("Fg").GetComponent<UIPanel>();
        frame.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
        // Also dismisses the credit exchange panel, so leaving the duel map from the exchange view
        // hides it as well.
        HideCreditExchange();
        
        if (showStartButton)
        {
            ShowGroupStartButton();
        }
    }

    private void RefreshDuel()
    {
        // The header shows duels used against the daily count, and credit against its maximum.
        m_panelDuel.transform.FindChild("Fg/Text").GetComponent<SpriteText>().Text = string.Format(DataTables.GetTextDataByID(956), string.Empty + DataCache.CurrentPlayerInfo.GetDuelCount() + "/" + Global.dailyDuelCount);
        m_panelDuel.transform.FindChild("Fg/Credit").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(961) + " " + Global.credit + "/" + Global.creditMax;
        Transform tranDuel = m_SelectMap.transform.FindChild("Duel");
        UIScrollList list = tranDuel.FindChild("ScrollList").GetComponent<UIScrollList>();
        // The whole list is cleared and rebuilt, one container per player in m_duelPlayerInfos
        // order.
        list.ClearList(true);
        int myIndex = -1;
        for (int i = 0; i < m_duelPlayerInfos.Count; i++)
        {
            GameObject itemContainer = new GameObject("ItemContainer");
            itemContainer.layer = LayerMask.NameToLayer(Global.Ui_Layer);
            EZScreenPlacement place = itemContainer.AddComponent<EZScreenPlacement>();
            place.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.NONE;
            place.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.NONE;
            UIListItemContainer container = itemContainer.AddComponent<UIListItemContainer>();
			// The edge band is 70 pixels on screens 640 or more high and 40 below that.
			container.IsNeedControlEdge = true;
			int controlEdgeY = 70;
			if(Screen.height < 640)
			{
				controlEdgeY = 40;
			}
			container.ControlEdgeTopY = controlEdgeY;
			container.ControlEdgeBottomY = -controlEdgeY;

            GameObject item = (GameObject)Instantiate(m_duelItem);
            item.transform.parent = itemContainer.transform;
            EZScreenPlacement place2 = item.GetComponent<EZScreenPlacement>();
            place2.relativeObject = itemContainer.transform;
            place2.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.OBJECT;
            place2.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.OBJECT;
            place2.PositionOnScreen(new Vector3(0, 0, 0));

            // Names longer than ten characters are cut to ten.
            item.transform.FindChild("NameText").GetComponent<SpriteText>().Text = m_duelPlayerInfos[i].username.Length > 10 ? m_duelPlayerInfos[i].username.Substring(0, 10) : m_duelPlayerInfos[i].username;
            item.transform.FindChild("RankingText").GetComponent<SpriteText>().Text = string.Format(DataTables.GetTextDataByID(861), m_duelPlayerInfos[i].ranking);

            // The local player's row gets the self background and the credit restore text, and its
            // index is kept for scrolling.
            if (m_duelPlayerInfos[i].uuid.Equals(DataCache.CurrentUuid))
            {
                myIndex = i;
                item.transform.FindChild("Bg").gameObject.SetActive(false);
                item.transform.FindChild("BgSelf").gameObject.SetActive(true);
                item.transform.FindChild("MyRankingText").gameObject.SetActive(true);
                item.transform.FindChild("RestoreText").gameObject.SetActive(true);
                item.transform.FindChild("RestoreText").GetComponent<SpriteText>().Text = string.Format(DataTables.GetTextDataByID(960),
                    Global.creditRestore, Global.creditWin, Global.creditLose);
            }
            else
            {
                item.transform.FindChild("Bg").gameObject.SetActive(true);
                item.transform.FindChild("BgSelf").gameObject.SetActive(false);
                item.transform.FindChild("MyRankingText").gameObject.SetActive(false);
                item.transform.FindChild("RestoreText").gameObject.SetActive(false);
            }
            item.transform.FindChild("StathamBattlePointText").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(955) + ": " + Global.GetBattlePoint(m_duelPlayerInfos[i].equipmentGunner);
            item.transform.FindChild("StalloneBattlePointText").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(955) + ": " + Global.GetBattlePoint(m_duelPlayerInfos[i].equipmentExplode);

            // The challenge range is 10% below your own ranking number, but at least 5 places; for
            // example, ranking 100 gives 90 to 99, and ranking 20 gives 15 to 19 instead of 18 to
            // 19.
            int lowerLimit = (int)(m_myRanking * 0.9f);
            // if too close
            if (m_myRanking - lowerLimit < 5)
            {
                lowerLimit = m_myRanking - 5;
            }
            UIButton btnDuel = item.transform.FindChild("ButtonDuel").GetComponent<UIButton>();
            // Only players ranked strictly ahead of you, within the range, get a duel button; your
            // own row and everyone else have it hidden.
            if (m_duelPlayerInfos[i].ranking < m_myRanking && m_duelPlayerInfos[i].ranking >= lowerLimit)
            {
                btnDuel.gameObject.SetActive(true);
                btnDuel.scriptWithMethodToInvoke = this;
                btnDuel.methodToInvoke = "StartDuel";
                // The button passes the list index, so m_duelPlayerInfos must not be reordered
                // between this refresh and the press.
                btnDuel.strParam = i.ToString();
            }
            else
            {
                btnDuel.gameObject.SetActive(false);
            }

            list.AddItem(itemContainer);
        }
        // Scrolls to the local player's row; myIndex stays -1 only if that player is absent from
        // the list.
        list.ScrollToItem(myIndex, 0);
    }

    private void InitExchange()
    {
        UIScrollList list = m_SelectMap.transform.FindChild("Exchange/ScrollList").GetComponent<UIScrollList>();
        // Uses the same placement and height scaling as the duel list in InitDuel.
        list.GetComponent<EZScreenPlacement>().PositionOnScreen(200 + (Screen.width - 200) / 2, -10, 1);
        list.viewableArea = new Vector2(list.viewableArea.x, 360f * Screen.height / 480f);
    }

    /// <summary>
    /// Replaces the duel list with the exchange list and swaps the exchange button for the rank
    /// button, which leads back through ShowRank.
    /// </summary>
    private void ShowCreditExchange()
    {
        Transform tranDuel = m_SelectMap.transform.FindChild("Duel");
        UIPanel p1 = tranDuel.gameObject.GetComponent<UIPanel>();
        p1.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
        RefreshCreditExchange();
        UIPanel panel = m_SelectMap.transform.FindChild("Exchange").gameObject.GetComponent<UIPanel>();
        panel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        UIPanel titlePanel = m_shopPageTitleText.GetComponent<UIPanel>();
        titlePanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
        m_panelDuel.transform.FindChild("Fg/ButtonExchange").gameObject.SetActive(false);
        m_panelDuel.transform.FindChild("Fg/ButtonRank").gameObject.SetActive(true);
    }

    /// <summary>
    /// Reverses ShowCreditExchange: it hides the exchange, rebuilds the duel list and restores the
    /// exchange button.
    /// </summary>
    private void ShowRank()
    {
        HideCreditExchange();
        RefreshDuel();
        UIPanel list = m_SelectMap.transform.FindChild("Duel").gameObject.GetComponent<UIPanel>();
        list.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        m_panelDuel.transform.FindChild("Fg/ButtonExchange").gameObject.SetActive(true);
        m_panelDuel.transform.FindChild("Fg/ButtonRank").gameObject.SetActive(false);
    }

    private void HideCreditExchange()
    {
        UIPanel panel = m_SelectMap.transform.FindChild("Exchange").gameObject.GetComponent<UIPanel>();
        panel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
    } 
	#endregion
}
