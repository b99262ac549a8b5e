/*
 * Shows a scrollable list of daily rewards with today's entry highlighted, then hands out the
 * reward and moves on to the next scene. Start calls CheckAndShowDailyBonus, which asks Global for
 * today's index. When that index is not negative, it builds the list and stores the index in
 * Global.DailyBonusIndex. HideAndDelDailyBonus either sends a server request and applies the
 * returned player info, or adds the reward locally. Both routes end in GetDailyBonusDoneSub, which
 * clears the index and loads either the first battle wave or the shop. Over the network, the first
 * battle loads only after StartBattleDone finds a battle key in the reply.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class DailyBonus : MonoBehaviour
{
    public static string NextScene;
    /// <summary>
    /// Created on the first UpdateDailyBonus call and kept afterwards; its child sprites Soft_1/4/6
    /// and Hard_1/4/6 are the source of the UVs copied onto each row's icon.
    /// </summary>
    GameObject m_bankIconCollect = null;

    void Start()
    {
        CheckAndShowDailyBonus();
    }

    public bool CheckAndShowDailyBonus()
    {
        int idx = Global.GetDailyBonusIndex();
        // A negative index means there is no bonus today, so the list is not built and false is
        // returned.
        if (idx >= 0)
        {
            // show twice. first is prepare data into UI
            UpdateDailyBonus(idx);
            UpdateDailyBonus(idx);
            // Remembered for HideAndDelDailyBonus, whose local branch adds the reward for this
            // index.
            Global.DailyBonusIndex = idx;

            return true;
        }

        return false;
    }

    public void UpdateDailyBonus(int idx)
    {
        if (m_bankIconCollect == null)
        {
            GameObject bankIconPrefab = Resources.Load("UI/SHOP/Icon_Bank") as GameObject;
            m_bankIconCollect = (GameObject)Instantiate(bankIconPrefab);
        }

        GameObject prefab = Resources.Load("UI/SHOP/Item_DailyBonus") as GameObject;
        // If the row prefab fails to load, the method does nothing at all: no rows, no activation
        // and no input unlock.
        if (prefab)
        {
            UIScrollList sc = ((UIScrollList)transform.FindChild("ScrollList").GetComponent<UIScrollList>());
            // Clearing the existing rows first keeps the second call from CheckAndShowDailyBonus
            // from leaving a duplicate set.
            sc.ClearList(true);
            SimpleSprite m_MoreGameBackground = ((SimpleSprite)transform.FindChild("BG").GetComponent<SimpleSprite>());
            SpriteText title = ((SpriteText)transform.FindChild("Text_Title").GetComponent<SpriteText>());

        title.Text = DataTables.GetTextDataByID(348);

        m_MoreGameBackground.Start();
        // Stretched five pixels past each screen edge, e.g. a 960x640 screen gives a 965x645
        // background.
        m_MoreGameBackground.PixelSize = new Vector2(Screen.width + 5,Screen.height + 5); 

        gameObject.SetActive(true);

        // One row per day, i from 0 to MAX_DAILY_BONUS_ELAPSED_DAY - 1, showing day i's reward;
        // idx must fall in this range for any row to be highlighted.
        for (int i = 0; i < Global.MAX_DAILY_BONUS_ELAPSED_DAY; i++)
        {
            GameObject item = (GameObject)Instantiate(prefab);
            if (item)
            {
                PackedSprite BG = ((PackedSprite)item.transform.FindChild("BG").GetComponent<PackedSprite>());
                PackedSprite Icon = ((PackedSprite)item.transform.FindChild("Icon").GetComponent<PackedSprite>());
                SpriteText Text_Day = ((SpriteText)item.transform.FindChild("Text_Day").GetComponent<SpriteText>());
                SpriteText Text_Number = ((SpriteText)item.transform.FindChild("Text_Number").GetComponent<SpriteText>());
                GameObject Star = ((GameObject)item.transform.FindChild("Star").gameObject);

                // Today's row loops its background animation, shows the star and stays visible
                // while scrolling; every other row hides its star and is hidden for scroll.
                if (i == idx)
                {
                    Animation ani = BG.GetComponent<Animation>();
                    if (ani)
                    {
                        ani.wrapMode = WrapMode.Loop;
                        ani.Play();
                    }
                    Star.SetActive(true);
                    BG.SetHideForScroll(false);
                }
                else
                {
                    Star.SetActive(false);
                    BG.SetHideForScroll(true);
                }

                Global.CurrencyType ct = Global.GetDailyBonusCurrencyType(i);
                int num = Global.GetDailyBonusCurrencyNumber(i);
                // Coin icon by amount: up to 5000 uses Soft_1, 5001 to 30000 uses Soft_4, and
                // anything above uses Soft_6; e.g. 12000 coins picks Soft_4.
                if (ct == Global.CurrencyType.Coin)
				{
					PackedSprite sp;
					if (num <= 5000)
					{
						sp = ((PackedSprite)m_bankIconCollect.transform.FindChild("Soft_1").GetComponent<PackedSprite>());
					}
					else if (num <= 30000)
					{
						sp = ((PackedSprite)m_bankIconCollect.transform.FindChild("Soft_4").GetComponent<PackedSprite>());
					}
					else
					{
                        sp = ((PackedSprite)m_bankIconCollect.transform.FindChild("Soft_6").GetComponent<PackedSprite>());
					}
					Icon.SetUVs(sp.GetUVs());
                }
                else
                {
                    // Any other currency uses the hard icons: 1 or less gives Hard_1, 2 to 5 gives
                    // Hard_4, and 6 or more gives Hard_6.
                    PackedSprite sp;
                    if (num <= 1)
                    {
						sp = ((PackedSprite)m_bankIconCollect.transform.FindChild("Hard_1").GetComponent<PackedSprite>());
                    }
                    else if (num <= 5)
                    {
						sp = ((PackedSprite)m_bankIconCollect.transform.FindChild("Hard_4").GetComponent<PackedSprite>());
                    }
                    else
                    {
						sp = ((PackedSprite)m_bankIconCollect.transform.FindChild("Hard_6").GetComponent<PackedSprite>());
                    }
					Icon.SetUVs(sp.GetUVs());
                }

                // The day label replaces its first '?' with the one-based day number, so row i = 2
                // reads 3; a text without '?' is used unchanged.
                string txt = DataTables.GetTextDataByID(370, Global.LanguageType);
                int insert = txt.IndexOf("?");
                if (insert > -1)
                {
                    txt = txt.Substring(0, insert) + (i + 1) + txt.Substring(insert + 1);
                }
                Text_Day.Text = txt;
                Text_Number.Text = num.ToString();

                sc.AddItem(item);
            }
        }

        // Once every row is added, the list jumps at once (zero duration) to item index 2 and lays
        // out its items.
        sc.ScrollToItem(2, 0.0f);
        sc.PositionItems();
        // Input is unlocked, and the foreground layer set as the special check layer, only after
        // the list is complete.
        UIManager.instance.UnlockInput();
        UIManager.instance.SetSpecialCheckLayer(Global.UIFG_Layer);
    }
    }

    public void HideAndDelDailyBonus()
    {
        // In network mode nothing is added here; the reply handled by GetDailyBonusDone supplies
        // the updated player info.
        if (NetworkRequestUtils.UsingNetworkData)
        {
            NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_GetDailyBonus, GetDailyBonusDone, new string[] { DataCache.CurrentUuid });
        }
        else
        {
            int idx = Global.DailyBonusIndex;
            // The local grant needs a stored index and a server date other than "0"; without them
            // no currency is added, but the scene still changes below.
            if (idx >= 0 && Global.ServerDateTime != "0")
            {
                Global.CurrencyType ct = Global.GetDailyBonusCurrencyType(idx);
                int num = Global.GetDailyBonusCurrencyNumber(idx);
                if (ct == Global.CurrencyType.Coin)
                {
                    DataCache.CurrentPlayerInfo.AddGold(num);
                }
                else
                {
                    DataCache.CurrentPlayerInfo.AddSilicon(num);
                    TalkingDataManager.HardCurrencyReward(num, "Daily Bonus");
                }
                
                // SaveDailyBonus runs only when a reward was actually added above.
                Global.SaveDailyBonus(idx);
            }
            GetDailyBonusDoneSub();
        }
    }

    /// <summary>
    /// A failed request or an empty reply returns without changing the scene, so the player stays
    /// on this panel.
    /// </summary>
    void GetDailyBonusDone(bool done, string param, Dictionary<string, string> parameters)
    {
        if (!done)
        {
            return;
        }

        if (!string.IsNullOrEmpty(param))
        {
            JsonData data = JsonMapper.ToObject(param);
            NetworkRequestUtils.Active.SetPlayerInfoFromJson(data);

            GetDailyBonusDoneSub();
        }
    }

    void GetDailyBonusDoneSub()
    {
        // With the index back at -1, a later local call to HideAndDelDailyBonus finds idx below
        // zero and adds nothing.
        Global.DailyBonusIndex = -1;
        // A first-time player goes to wave 1, and everyone else loads the shop on its weapon tab.
        // Locally, unlocked skills are equipped first; over the network the wave loads only if
        // StartBattleDone accepts the reply.
        if (DataCache.CurrentPlayerInfo.IsFirstToGame())
        {
            Global.SelectedWave = 1;
            if (NetworkRequestUtils.UsingNetworkData)
            {
                NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_FirstGame, StartBattleDone, new string[] { DataCache.CurrentUuid });
            }
            else
            {
                DataCache.CurrentPlayerInfo.SetFirstToGame(false);
                AddSkill();
                Global.LoadScene(Global.WaveName, UIShop.TapState.WEAPON);
            }
                
        }
        else
        {
            Global.LoadScene(Global.ShopSceneName, UIShop.TapState.WEAPON);
        }
        
    }

    /// <summary>
    /// Does nothing on a failed request or an empty reply. Otherwise the wave loads only when the
    /// reply carries battleTempKey, which is stored for the battle; without it, the first-game flag
    /// stays set.
    /// </summary>
    void StartBattleDone(bool done, string param, Dictionary<string, string> parameters)
    {
        if (done)
        {
            if (!string.IsNullOrEmpty(param))
            {
                JsonData data = JsonMapper.ToObject(param);
                NetworkRequestUtils.Active.SetPlayerInfoFromJson(data);

                if (data.Keys.Contains("battleTempKey"))
                {
                    Global.battleTempKey = data["battleTempKey"].ToString();
                    DataCache.CurrentPlayerInfo.SetFirstToGame(false);
                    Global.LoadScene(Global.WaveName, UIShop.TapState.WEAPON);
                }
                else
                {
                    // An energy shortage shows texts 951 and 1032 joined, any other result string
                    // is shown as received, and a reply with no result shows nothing; each message
                    // is red and lasts four seconds.
                    if (data.Keys.Contains("result") && data["result"].ToString().Contains("energy not enough"))
                    {
                        WarningMessage.Active.ShowMessage(DataTables.GetTextDataByID(951) + DataTables.GetTextDataByID(1032), Color.red, 4.0f);
                    }
                    else if(data.Keys.Contains("result"))
                    {
                        WarningMessage.Active.ShowMessage(data["result"].ToString(), Color.red, 4.0f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Equips each listed skill whose data exists and whose unlock level is at most the player's
    /// wave level; e.g. at level 3, skills unlocking at 1 to 3 are added and one unlocking at 4 is
    /// skipped. Does nothing when there is no current player.
    /// </summary>
    public void AddSkill()
    {

        if (DataCache.CurrentPlayerInfo != null)
        {
            int level = DataCache.CurrentPlayerInfo.GetWaveLevel();
            List<string> m_listSkill = DataCache.m_stringSkill;
            for (int i = 0; i < m_listSkill.Count; ++i)
            {
                SkillInfoData skilInfo = DataTables.GetSkillInfo(m_listSkill[i]);
                if ((null != skilInfo) && (skilInfo.m_unlockLevel <= level))
                {
                    {
                        DataCache.CurrentPlayerInfo.AddEquippedSkill(m_listSkill[i]);
                    }
                }
            }
        }
    }
}
