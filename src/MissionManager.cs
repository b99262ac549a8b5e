/*
 * Decides when a battle wave ends by checking three success sets and three lose sets of Mission
 * objects each frame. It then routes the result either to a battle-end server request or to local
 * saving, drops and analytics. Update calls CheckSuccess and CheckLose, which latch the shared
 * m_state; a loss may first turn into a one-time revive granted by the equipped upper-armor
 * component, or be handed to the revive menu. End sets the flag that stops Update and schedules
 * the finish steps with Invoke; with network data, the result screen starts from the BattleEndDone
 * callback instead. Networked clients skip evaluation. ServerEquipData and PlaySaveData are
 * serializable data holders.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class ServerEquipData
{
    /// <summary>
    /// Byte fields limit each value to 0–255; defaults are type 0, level 1, status 1.
    /// </summary>
    public byte m_equipType = 0;
    public byte m_level = 1;
    public byte m_status = 1;
}

[Serializable]
public class PlaySaveData
{
    /// <summary>
    /// Gold, silicon and combos are ints, while level, experience, kill and weapon-level values are
    /// held as strings.
    /// </summary>
    public int m_gold = 0;
    public int m_silicon = 0;
    public string m_level = string.Empty;
    public string m_Exp = string.Empty;
    public int m_combos = 0;
    public string m_EnemyKillNum = string.Empty;
    public string m_WeaponLevel = string.Empty;
    /// <summary>
    /// Fixed at four entries, each of which starts null.
    /// </summary>
    public string[] m_WeaponStatus = new string[4];
}

public class MissionManager : MonoBehaviour
{
    /// <summary>
    /// A success set is met when it has at least one assigned entry and none of its Mission
    /// components is still InProgress; any one met set wins the mission.
    /// </summary>
    public GameObject[] m_successSet1;
    public GameObject[] m_successSet2;
    public GameObject[] m_successSet3;
    /// <summary>
    /// Lose sets follow the same rule; ResetLoseMissions puts them back to InProgress after a
    /// revive.
    /// </summary>
    public GameObject[] m_loseSet1;
    public GameObject[] m_loseSet2;
    public GameObject[] m_loseSet3;
    
    /// <summary>
    /// Latched result: CheckSuccess and CheckLose only move it to Accomplished or Failed, and only
    /// ResetLoseMissions moves it back.
    /// </summary>
    private Mission.MissionState m_state = Mission.MissionState.InProgress;
    /// <summary>
    /// Seconds between the end decision and the delayed ProcessMissionFinished or StartResultPlay
    /// call.
    /// </summary>
    private float m_finishHangingTime = 5.0f;
    /// <summary>
    /// Limits the component revive to once per MissionManager lifetime.
    /// </summary>
    private bool m_dieOnce = false;
    
    /// <summary>
    /// Win flag stored by End for the parameterless methods run through Invoke.
    /// </summary>
    private bool m_reslutValue = false;
    /// <summary>
    /// While true, Update does nothing; both End and the revive-menu path set it.
    /// </summary>
    private bool m_isEnding = false;
    public bool IsEnding {
        set { m_isEnding = value; }
        get { return m_isEnding;  }
    }

    /// <summary>
    /// Registers the static Active reference. On a networked client, mission checks are switched
    /// off here.
    /// </summary>
    void Start()
    {
        Active = this;

        if (Global.IsNetWork && Network.isClient)
        {
            m_isNoLogic = true;
        }
    }

    public static MissionManager Active = null;

    /// <summary>
    /// Clears Active so the static reference does not outlive this instance.
    /// </summary>
    void OnDestroy()
    {
        Active = null;
    }

    /// <summary>
    /// Public, so other code can also switch off evaluation.
    /// </summary>
    public bool m_isNoLogic = false;
    void Update()
    {
        if (IsEnding)
        {
            return;
        }

        if (m_isNoLogic)
        {
            return;
        }

        // Success is checked before loss and both can fire in one frame. A success ends the
        // mission and skips the lose branch for that Update.
        bool hasSuccess = CheckSuccess();
        if (hasSuccess)
        {
            // Outside a MissionLevel (no MissionLevel.Active), a win resets FailureCount to 0.
            if (MissionLevel.Active == null)
            {
                DataCache.CurrentPlayerInfo.FailureCount = 0;
            }

            End(true, m_finishHangingTime);
            return;
        }

        bool hasLose = CheckLose();
        if (hasLose)
        {
            // Revive data comes from the component behind the equipped upper armor. Its level
            // picks a ComponentData row, whose revive percent is stored as a fraction: 30 becomes
            // 0.3.
            float needPers = 0.0f;
            float reduceDizzyTime = 0.0f;
            int needComponentLevel = 0;
            bool isFindData = false;

            // Chain: armor name → component prefab name → prefab → EquipComponent → level → table
            // row. Any missing link leaves isFindData false and takes the plain failure path.
            string selectComponentName = DataCache.CurrentPlayerInfo.GetCurrentArmor(UICharacterSelect.SelectCharacterType, Armor.Category.Upper);
            string perfabName = DataCache.CurrentPlayerInfo.GetArmorComponentName(UICharacterSelect.SelectCharacterType, Armor.Category.Upper, selectComponentName);
            if (!string.IsNullOrEmpty(perfabName))
            {
                GameObject perfabObj = Actor.GetComponentPerfabObject(perfabName);
                if (perfabObj)
                {
                    EquipComponent step = perfabObj.GetComponent<EquipComponent>();
                    if (step)
                    {
                        needComponentLevel = DataCache.CurrentPlayerInfo.GetComponentLevel((int)step.m_componentType, (int)UICharacterSelect.SelectCharacterType);
                        ComponentData data = DataTables.GetComponentData((int)step.m_componentType, needComponentLevel);
                        if (data != null)
                        {
                            isFindData = true;
                            needPers = data.m_revivePercent / 100.0f;
                            reduceDizzyTime = data.m_reviveDizzyTime;
                        }
                    }
                }
            }

            // The revive needs a component level above 9 and a positive percent, and is used at
            // most once. For example, level 10 with 30 percent revives at 0.3, but a second loss
            // goes to the failure path.
            if (isFindData && (needComponentLevel > 9))
            {
                if (needPers > 0.0f && !m_dieOnce)
                {
                    m_dieOnce = true;
                    // The lose missions are reset because m_state latches Failed; without the
                    // reset, the next frame would end the mission anyway.
                    Global.Revive(needPers);
                    IsEnding = false;
                    ResetLoseMissions();

                    // A revive effect is spawned at the player's position, owned by the player,
                    // with its damage set to zero.
                    GameObject playerObj = GameObject.FindGameObjectWithTag(Global.CHARACTER_TAG);
                    if (playerObj)
                    {
                        Actor act = playerObj.GetComponent<Actor>();
                        GameObject irbParObj = (GameObject)Resources.Load("Component/Bullet_Revive");
                        GameObject irbParticle = (GameObject)GameObject.Instantiate(irbParObj);
                        if (irbParticle)
                        {
                            irbParticle.transform.position = playerObj.transform.position;
                            ExplodeBullet irbScript = irbParticle.GetComponent<ExplodeBullet>();
                            if (irbScript)
                            {
                                irbScript.SetOwner(playerObj, -1);
                                irbScript.SetDamage(0, 0, 0);
                            }
                        }
                    }
                }
                else
                {
                    // Same failure handling as the outer else: count the failure outside
                    // MissionLevel, then offer the revive menu offline when allowed, otherwise end
                    // as a loss.
                    if (MissionLevel.Active == null)
                    {
                        DataCache.CurrentPlayerInfo.FailureCount += 1;
                    }

                    // The revive menu sets IsEnding without calling End, so Update stops checking
                    // while m_state stays Failed.
                    if (!Global.IsNetWork && UIGameManager.Active && UIGameManager.Active.m_reviveMenu && UIGameManager.Active.isCanRevive())
                    {
                        IsEnding = true;
                        UIGameManager.Active.StartReviveMenu();
                    }
                    else
                    {
                        End(false, m_finishHangingTime);
                    }
                }
            }
            else
            {
                if (MissionLevel.Active == null)
                {
                    DataCache.CurrentPlayerInfo.FailureCount += 1;
                }

                if (!Global.IsNetWork && UIGameManager.Active && UIGameManager.Active.m_reviveMenu && UIGameManager.Active.isCanRevive())
                {
                    IsEnding = true;
                    UIGameManager.Active.StartReviveMenu();
                }
                else
                {
                    End(false, m_finishHangingTime);
                }
            }
        }
    }

    private void LoadResultScene()
    {
        Global.LoadScene(Global.ResultSceneName, UIShop.TapState.WEAPON);
    }

    /// <summary>
    /// Storing the result and setting m_isEnding first keeps Update from evaluating again.
    /// </summary>
    public void End(bool isWin, float time)
    {
        m_reslutValue = isWin;
        m_isEnding = true;
        if (isWin && LevelInfo.GetPerfectLevelState() && UIGameManager.Active)
        {
            UIGameManager.Active.ShowWaveClear();
        }

        // With network data, only ProcessMissionFinished is delayed, and the result screen later
        // starts from BattleEndDone. Offline, results are processed at once and only the result
        // screen waits for time seconds.
        if (NetworkRequestUtils.UsingNetworkData)
        {
            Invoke("ProcessMissionFinished", time);
        }
        else
        {
            ProcessMissionFinished(isWin);
            Invoke("StartResultPlay", time);
        }
    }

    /// <summary>
    /// Parameterless overload so Invoke, which calls by name without arguments, can run it with the
    /// stored result.
    /// </summary>
    private void ProcessMissionFinished()
    {
        ProcessMissionFinished(m_reslutValue);
    }

    private void StartResultPlay()
    {
        // Without a UIGameManager nothing plays; in network mode the level loader is also told the
        // wave result.
        if (UIGameManager.Active)
        {
            UIGameManager.Active.StartWaveEnd(m_reslutValue);
            if (Global.IsNetWork && NetworkLevelLoad.ACTIVE)
            {
                NetworkLevelLoad.ACTIVE.OnMissionWaveEnd(m_reslutValue);
            }
        }
    }

    /// <summary>
    /// The just-win and just-lose flags are set before the early return, so they hold even without
    /// an active LevelInfo.
    /// </summary>
    public void ProcessMissionFinished(bool isFinished)
    {
        Global.isJustWin = isFinished;
        Global.isJustLose = !isFinished;

        if (LevelInfo.Active == null)
        {
            return;
        }

        // The current combo becomes MaxCombo and is saved. Pausing and suppressing the pause menu
        // freeze the battle.
        LevelInfo.MaxCombo = LevelInfo.Combo;
        LevelInfo.SaveCombos();
        LevelInfo.GAME_PAUSE = true;
        if (UIGameManager.Active)
        {
            UIGameManager.Active.m_IsNeedNoShowPauseMenu = true;
        }

        // Drops are cleared here, then refilled either locally below or from the server reply in
        // BattleEndDone.
        Global.MaterialDrop.Clear();
        int curWave = Global.SelectedWave;

        string isOneShot = string.Empty;
        if (LevelInfo.Active.m_currentCharObjects.Count > 0)
        {
            Actor chara = LevelInfo.Active.m_currentCharObjects[0].GetComponent<Actor>();
            if (chara)
            {
                // Infinite immortality keeps the character from taking damage once the mission is
                // over.
                chara.ShortImmortal(float.PositiveInfinity, true);
                // A close win means hitpoints above zero but under 10 percent: 9 of 100 gives 0.09
                // and sets "1", while 10 of 100 does not. The first check also excludes dead
                // characters.
                if (chara.Hitpoint > 0.0f && chara.Hitpoint / chara.MaxHitpoint < 0.1f)
                {
                    isOneShot = "1";
                }
            }
        }

        if (NetworkRequestUtils.UsingNetworkData)
        {
            int bySelfCoin = LevelInfo.GetGainGold();
            // Waves past Global.MAX_LEVEL map back to a base wave that is MAX_LEVEL lower for coin
            // scaling.
            if (curWave > Global.MAX_LEVEL)
            {
                WaveData cur = DataTables.GetWaveData(curWave);
                WaveData pre = DataTables.GetWaveData(curWave - Global.MAX_LEVEL);
                // Scaled by half the coin ratio to the base wave, multiplied first so that integer
                // division truncates only the result: with coins 150 and 100, 40 gold becomes 30.
                bySelfCoin = bySelfCoin * cur.m_coin / pre.m_coin / 2;
            }

            // Play time since character selection, clamped at zero.
            float waitTime = Time.time - UICharacterSelect.LastPlayTime;
            if (waitTime < 0.0f)
            {
                waitTime = 0.0f;
            }

            int weaponIndex = DataCache.CurrentPlayerInfo.GetWeaponUpgradableLevelId(UICharacterSelect.SelectCharacterType, DataCache.CurrentPlayerInfo.GetCurrentWeapon(UICharacterSelect.SelectCharacterType));
            // Parameters are positional, and flags are sent as "1" or an empty string.
            // BattleEndDone handles the reply.
            NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_BattleEnd, new NetworkRequestUtils.HttpResponse(BattleEndDone),
                DataCache.CurrentUuid,
                isFinished ? "1" : "0",
                curWave.ToString(),
                bySelfCoin.ToString(),
                LevelInfo.MaxCombo.ToString(),
                waitTime.ToString(),
                LevelInfo.Active.EnemyKillNum.ToString(),
                isOneShot,
                ((int)UICharacterSelect.SelectCharacterType).ToString(),
                (LevelInfo.Active.ExtremeBlack) ? "1" : string.Empty,
                Global.battleTempKey,
                weaponIndex.ToString(),
                LevelInfo.GetPerfectLevelState() ? "1" : string.Empty);
        }
        else
        {
            // Offline path: kills are added and saved, analytics are logged, and on a win material
            // drops are rolled from the wave table.
            Global.reviveCount = 0;
            if (LevelInfo.Active)
            {
                DataCache.CurrentPlayerInfo.AddEnemyKillNum(LevelInfo.Active.EnemyKillNum);
            }
            DataCache.CurrentPlayerInfo.SaveEnemyKillNum();

            LogEventBattleEnd(isFinished);
            if (isFinished)
            {
                WaveData curData = DataTables.GetWaveData(curWave);
                if (curData != null)
                {
                    if (curData.m_drop1Id > 0)
                    {
                        // The int overload of Random.Range excludes its upper bound, hence the +1:
                        // with min 2 and max 4 the count is 2, 3 or 4.
                        Global.MaterialDrop.Add(curData.m_drop1Id, UnityEngine.Random.Range(curData.m_drop1Min, curData.m_drop1Max + 1));
                    }
                    if (curData.m_drop2Id > 0)
                    {
                        Global.MaterialDrop.Add(curData.m_drop2Id, UnityEngine.Random.Range(curData.m_drop2Min, curData.m_drop2Max + 1));
                    }

                    // The special drop happens when a float in [0,1] falls below the rate; a rate
                    // of 0.25 drops on about one win in four.
                    if ((curData.m_specialDropId > 0) && (UnityEngine.Random.Range(0.0f, 1.0f) < curData.m_specialDropRate))
                    {
                        Global.MaterialDrop.Add(curData.m_specialDropId, 1);
                    }
                }

                // The close-win achievement is reported only on a win, using isOneShot from above.
                if (isOneShot.Equals("1"))
                {
                    AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_ThatsClose, false);
                }

                AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_ClearAWave, false);
            }

            // Play time is saved on the offline path only.
            Global.SavePlayTime();
        }
    }

    private void BattleEndDone(bool done, string param, Dictionary<string, string> parameters)
    {
        // Runs only for a successful request with a non-empty body; otherwise nothing here runs,
        // including the result-screen start.
        if (done && !string.IsNullOrEmpty(param))
        {
            // Read before the server JSON is applied, so a level-up can be detected: old 4 and new
            // 5 sets newWave.
            int oldLevel = DataCache.CurrentPlayerInfo.GetWaveLevel();
            Global.reviveCount = 0;
            LogEventBattleEnd(Global.isJustWin);

            LitJson.JsonData jsonParam = LitJson.JsonMapper.ToObject(param);
            NetworkRequestUtils.Active.SetPlayerInfoFromJson(jsonParam);

            // Keys are material ids as decimal strings, and values are their counts; int.Parse
            // throws on a non-numeric key.
            if (jsonParam.Keys.Contains("materialList"))
            {
                foreach (string key in jsonParam["materialList"].Keys)
                {
                    Global.MaterialDrop.Add(int.Parse(key), (int)jsonParam["materialList"][key]);
                }
            }

            if (UIGameManager.Active)
            {
                //if change Level
                if (oldLevel + 1 == DataCache.CurrentPlayerInfo.GetWaveLevel())
                {
                    UIGameManager.Active.newWave = true;
                }

                // Reset first so that a reply without perfectAward shows 0.
                UIGameManager.Active.perfectWaveAward = 0;
                if (jsonParam.Keys.Contains("perfectAward"))
                {
                    UIGameManager.Active.perfectWaveAward = (int)jsonParam["perfectAward"];
                }

                // Leftover damage numbers are hidden before the result screen starts.
                LevelInfo.Active.HideAllCriticalDamageNumber();
                UIGameManager.Active.StartWaveEnd(Global.isJustWin);
            }
        }
    }

    private void LogEventBattleEnd(bool win)
    {
        int curWave = Global.SelectedWave;
        // Logs how often the player selected an enemy and switched weapons in this wave, then a
        // fail or complete event. Stage events are sent only when the loaded scene name contains
        // "Wave".
        FlurryManager.LogEventWithPara("SelectEnemy", string.Empty + LevelInfo.Active.m_selectEnemyTime, "Wave_" + curWave);
        FlurryManager.LogEventWithPara("SwitchWeapon", string.Empty + LevelInfo.Active.m_switchWeaponTime, "Wave_" + curWave);

        if (!win)
        {
            FlurryManager.LogEventWithPara("WaveFail", "Wave_" + curWave, Global.CharString[(int)UICharacterSelect.SelectCharacterType]);

            if (UILoading.LOAD_SCENE.Contains("Wave"))
            {
                TalkingDataManager.StageFail("Wave_" + curWave, "character die");
            }
        }
        else
        {
            if (UILoading.LOAD_SCENE.Contains("Wave"))
            {
                TalkingDataManager.StageComplete("Wave_" + curWave);
            }
        }
    }

    /// <summary>
    /// Called after a component revive. Null entries are skipped, and m_state is reset too because
    /// it latches Failed.
    /// </summary>
    public void ResetLoseMissions()
    {
        foreach (GameObject mission in m_loseSet1)
        {
            if (!mission)
            {
                 continue;
            }
            Mission m = mission.GetComponent<Mission>();
            m.State = Mission.MissionState.InProgress;
        }
        foreach (GameObject mission in m_loseSet2)
        {
            if (!mission)
            {
                continue;
            }
            Mission m = mission.GetComponent<Mission>();
            m.State = Mission.MissionState.InProgress;
        }
        foreach (GameObject mission in m_loseSet3)
        {
            if (!mission)
            {
                continue;
            }
            Mission m = mission.GetComponent<Mission>();
            m.State = Mission.MissionState.InProgress;
        }

        m_state = Mission.MissionState.InProgress;
    }

    /// <summary>
    /// Per set: the flag starts true only for a non-empty array, is cleared when any entry is still
    /// InProgress, and is forced false when every entry is null. Entries without a Mission
    /// component do not block. Examples: [A Accomplished, null] gives true, [A Accomplished, B
    /// InProgress] gives false, [null] gives false.
    /// </summary>
    bool CheckSuccess()
    {
        //if missions not set, return false
        bool missionNotExisted = true;

        bool hasSuccess1 = m_successSet1.Length > 0 ? true : false;
        foreach (GameObject mission in m_successSet1)
        {
            if (!mission)
            {
                continue;
            }

            missionNotExisted = false;
            Mission m = mission.GetComponent<Mission>();
            if (m && m.State == Mission.MissionState.InProgress)
            {
                hasSuccess1 = false;
            }
        }
        if (missionNotExisted)
        {
            hasSuccess1 = false;
        }
        else
        {
            // Resetting the flag lets the next set's all-null test start fresh.
            missionNotExisted = true;
        }

        bool hasSuccess2 = m_successSet2.Length > 0 ? true : false;
        foreach (GameObject mission in m_successSet2)
        {
            if (!mission)
            {
                continue;
            }

            missionNotExisted = false;
            Mission m = mission.GetComponent<Mission>();
            if (m && m.State == Mission.MissionState.InProgress)
            {
                hasSuccess2 = false;
            }
        }
        if (missionNotExisted)
        {
            hasSuccess2 = false;
        }
        else
        {
            missionNotExisted = true;
        }

        bool hasSuccess3 = m_successSet3.Length > 0 ? true : false;
        foreach (GameObject mission in m_successSet3)
        {
            if (!mission)
            {
                continue;
            }

            missionNotExisted = false;
            Mission m = mission.GetComponent<Mission>();
            if (m && m.State == Mission.MissionState.InProgress)
            {
                hasSuccess3 = false;
            }
        }
        if (missionNotExisted)
        {
            hasSuccess3 = false;
        }
        else
        {
            missionNotExisted = true;
        }

        // Any satisfied set latches Accomplished. The return reads the latched state, so later
        // calls stay true even if the missions change.
        if (hasSuccess1 || hasSuccess2 || hasSuccess3)
        {
            m_state = Mission.MissionState.Accomplished;
        }

        return m_state == Mission.MissionState.Accomplished;
    }
    /// <summary>
    /// Mirrors CheckSuccess for the lose sets and latches Failed; after ResetLoseMissions it starts
    /// again from InProgress.
    /// </summary>
    bool CheckLose()
    {
        //if missions not set, return false
        bool missionNotExisted = true;

        bool hasFailure1 = m_loseSet1.Length > 0 ? true : false;
        foreach (GameObject mission in m_loseSet1)
        {
            if (!mission)
            {
                continue;
            }

            missionNotExisted = false;
            Mission m = mission.GetComponent<Mission>();
            if (m && m.State == Mission.MissionState.InProgress)
            {
                hasFailure1 = false;
            }
        }
        if (missionNotExisted)
        {
            hasFailure1 = false;
        }
        else
        {
            missionNotExisted = true;
        }

        bool hasFailure2 = m_loseSet2.Length > 0 ? true : false;
        foreach (GameObject mission in m_loseSet2)
        {
            if (!mission)
            {
                continue;
            }

            missionNotExisted = false;
            Mission m = mission.GetComponent<Mission>();
            if (m && m.State == Mission.MissionState.InProgress)
            {
                hasFailure2 = false;
            }
        }
        if (missionNotExisted)
        {
            hasFailure2 = false;
        }
        else
        {
            missionNotExisted = true;
        }

        bool hasFailure3 = m_loseSet3.Length > 0 ? true : false;
        foreach (GameObject mission in m_loseSet3)
        {
            if (!mission)
            {
                continue;
            }

            missionNotExisted = false;
            Mission m = mission.GetComponent<Mission>();
            if (m && m.State == Mission.MissionState.InProgress)
            {
                hasFailure3 = false;
            }
        }
        if (missionNotExisted)
        {
            hasFailure3 = false;
        }
        else
        {
            missionNotExisted = true;
        }

        if (hasFailure1 || hasFailure2 || hasFailure3)
        {
            m_state = Mission.MissionState.Failed;
        }

        return m_state == Mission.MissionState.Failed;
    }
}
