/*
 * Runs the skill-upgrade submenu and the panel-group transitions of the shop screen.
 * ShowSkillSubmenu fills the submenu from the data tables and the cached player info. SkillLevelUp
 * either sends a server request, whose callback SkillLevelUpDone loads the returned player data,
 * or takes the gold locally; both paths end in SkillLevelUpDoneSub, which redraws the submenu, the
 * texts and the skill list. The Star/Start transition methods run panel show and dismiss
 * transitions, swap the Next and Start buttons, set the title text and record the step in
 * m_panelGroupState, and some also set NextState. The single-player difficulty methods write the
 * static UIShop.SingleDiffLeve and then call UpdateSingleDiffUi, which reads it back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class UIShop : MonoBehaviour
{
    /// <summary>
    /// If the skill name is unknown, nothing is drawn but m_subMenuStatus is still set to
    /// SKILL_UPGRADE at the end. A skill whose unlock level is above the player's wave level
    /// returns early and leaves the status unchanged.
    /// </summary>
    void ShowSkillSubmenu(string skillName)
    {
        SkillInfoData skillInfo = DataTables.GetSkillInfo(skillName);
        if (skillInfo != null)
        {
            if(DataCache.CurrentPlayerInfo.GetWaveLevel() < skillInfo.m_unlockLevel)
            {
                return;
            }

            // Logged after the unlock check, so only previews of unlocked skills are counted.
            FlurryManager.LogEventWithPara("PreviewSkill", skillName, "SkillName");
            // The next level is always current + 1. A null nextData means the table has no row for
            // it, and the rest of the method treats that as max level: with curLevel 3 and no
            // level-4 row, the cost is blank and the upgrade button is hidden.
            int curLevel = DataCache.CurrentPlayerInfo.GetSkillLevel(skillInfo.m_type);
			int nextLevel = curLevel + 1;
			// curData is read below without a null check, so a data row must exist for the
			// player's current level.
			SkillData curData = DataTables.GetSkillData(skillInfo.m_type, curLevel);
			SkillData nextData = DataTables.GetSkillData(skillInfo.m_type, nextLevel);

            GameObject subMenu = m_skillSubMenu;
            GameObject skillCollect = m_skillCollect;

            subMenu.SetActive(true);

            // Children are found by hierarchy path on every call. If a path does not match the
            // prefab, FindChild returns null and the following .gameObject or GetComponent access
            // throws.
            GameObject moneyMoreIcon = subMenu.transform.FindChild("ButtonMoreCoins").gameObject;
            GameObject diamondMoreIcon = subMenu.transform.FindChild("ButtonMoreRocks").gameObject;
            SpriteText subMenuDescribeTxt = subMenu.transform.FindChild("BGBlack/ScrollList/Mover/DescribeTxt").GetComponent<SpriteText>();
            SpriteText subMenuLevelTxt = subMenu.transform.FindChild("BGBlack/ICON/LevelTxt").GetComponent<SpriteText>();
            SpriteText subMenuNameTxt = subMenu.transform.FindChild("NameTxt").GetComponent<SpriteText>();
            PackedSprite subMenuIcon = subMenu.transform.FindChild("BGBlack/ICON").GetComponent<PackedSprite>();
            UIButton upButton = subMenu.transform.FindChild("ButtonLevelUp").GetComponent<UIButton>();
            SpriteText upCost = subMenu.transform.FindChild("Money/MoneyNumText").GetComponent<SpriteText>();
            EZScreenPlacement upCostPlacement = subMenu.transform.FindChild("Money/MoneyIcon").GetComponent<EZScreenPlacement>();
            PackedSprite upCostIcon = subMenu.transform.FindChild("Money/MoneyIcon").GetComponent<PackedSprite>();
            SpriteText MaxText = subMenu.transform.FindChild("MaxText").GetComponent<SpriteText>(); //满级提示
            SpriteText upBtnText = upButton.transform.FindChild("UpgradeText").GetComponent<SpriteText>(); //满级提示
            UIScrollList subMenuScrollList = subMenu.transform.FindChild("BGBlack/ScrollList").GetComponent<UIScrollList>();


            // The submenu icon copies the UVs of the sprite in the skill collection whose child
            // name equals m_icon, so both show the same frame of the atlas.
            PackedSprite curIcon = skillCollect.transform.FindChild(skillInfo.m_icon).GetComponent<PackedSprite>();
            subMenuIcon.SetUVs(curIcon.GetUVs());

            subMenuDescribeTxt.Text = DataTables.GetTextDataByID(skillInfo.m_description, Global.LanguageType);
            subMenuNameTxt.Text = DataTables.GetTextDataByID(skillInfo.m_name, Global.LanguageType);
            subMenuLevelTxt.Text = DataTables.GetTextDataByID(TextDataEnum.LEVEL, Global.LanguageType) + curLevel;
            MaxText.Text = DataTables.GetTextDataByID(TextDataEnum.SAID_MAX, Global.LanguageType);
            // Re-lays out the description list for the new text length and scrolls it back to the
            // top, so a long text from a previous skill does not leave the view scrolled down.
            subMenuScrollList.RepositionItems(); 
            subMenuScrollList.ScrollToItem(0, 0f); // 重置滚轮
            upButton.ButtonStrParam = skillName;
            //升级图标
			if (nextData != null)
			{
				upCost.Text = nextData.m_upgrade_cost.ToString();
			}
			else
			{
				upCost.Text = string.Empty;
			}
			// The cost text width is converted to screen units with the x scale, and the coin icon
			// is placed at minus half of it to centre the icon and number as a pair. The int
			// division truncates toward zero: a width of 81 gives an offset of -40.
			int upCostWidth = (int)(upCost.TotalScreenWidth * upCost.transform.localScale.x);
			upCostPlacement.PositionOnScreen(new Vector3(-upCostWidth / 2, 0, 0));

            upBtnText.Text=DataTables.GetTextDataByID(TextDataEnum.SAID_UP,TextDataEnum.INVALID);

            GameObject recoder1 = subMenu.transform.FindChild("Recoder1").gameObject;
            GameObject recoder2 = subMenu.transform.FindChild("Recoder2").gameObject;
            GameObject recoder3 = subMenu.transform.FindChild("Recoder3").gameObject;
            GameObject recoder4 = subMenu.transform.FindChild("Recoder4").gameObject;

            // Added in reverse order, so the first stat that qualifies fills Recoder4 and the last
            // possible one fills Recoder1.
            List<GameObject> recoders = new List<GameObject>();
            recoders.Add(recoder4);
            recoders.Add(recoder3);
            recoders.Add(recoder2);
            recoders.Add(recoder1);


            // Current-level stats; a value of zero or less means the skill lacks that stat and
            // gets no row.
            float duration = curData.m_duration;
            int energyOrb = curData.m_energy_orb_number;
            int valkyrie = curData.m_valkyrie_number;
            int attackPower = curData.m_attack_power;
            float attackInterval = curData.m_attack_interval;
            float radius = curData.m_radius;
            float slow = curData.m_slowTime;
            int shieldHp = curData.m_shieldHp;
            float skillCD = curData.m_skillCd;

            // The next values start equal to the current ones, so at max level every row shows the
            // same value on both sides.
            float durationNext = duration;
            int energyOrbNext = energyOrb;
            int valkyrieNext = valkyrie;
            int attackPowerNext = attackPower;
            float attackIntervalNext = attackInterval;
            float radiusNext = radius;
            float slowNext = slow;
            int shieldHpNext = shieldHp;
            float skillCDNext = skillCD;


            if (nextData != null)
			{
				durationNext = nextData.m_duration;
				energyOrbNext = nextData.m_energy_orb_number;
				valkyrieNext = nextData.m_valkyrie_number;
				attackPowerNext = nextData.m_attack_power;
				attackIntervalNext = nextData.m_attack_interval;
				radiusNext = nextData.m_radius;
				slowNext = nextData.m_slowTime;
                shieldHpNext = nextData.m_shieldHp;
                skillCDNext = nextData.m_skillCd;
            }

            // Counts the rows filled so far. Stats are tried in a fixed order: duration, energy
            // orb, valkyrie, attack power, attack interval, radius, slow, shield HP, skill
            // cooldown. Each positive stat takes the next free row, and once four rows are used
            // the rest are not shown. Example: duration 5, radius 3 and cooldown 10 fill Recoder4,
            // Recoder3 and Recoder2, and Recoder1 is hidden.
            int recoderValidNumber = 0;

            // The test uses only the current value, so a stat that is zero now but positive at the
            // next level gets no row.
            if (duration > 0 && recoderValidNumber < recoders.Count)
            {
                // The fifth argument is true only for the attack interval, slow and skill cooldown
                // rows; every other row passes false.
                processRecodeShow(recoders[recoderValidNumber], DataTables.GetTextDataByID(TextDataEnum.SAID_CHARATTR_DURATION), duration, durationNext, false, string.Empty);
                recoderValidNumber++;
            }

            if (energyOrb > 0 && recoderValidNumber < recoders.Count)
            {
                processRecodeShow(recoders[recoderValidNumber], DataTables.GetTextDataByID(TextDataEnum.SAID_CHARATTR_ENERGYORB), energyOrb, energyOrbNext, false, string.Empty);
                recoderValidNumber++;
            }

            if (valkyrie > 0 && recoderValidNumber < recoders.Count)
            {
                processRecodeShow(recoders[recoderValidNumber], DataTables.GetTextDataByID(TextDataEnum.SAID_CHARATTR_VALKRIE), valkyrie, valkyrieNext, false, string.Empty);
                recoderValidNumber++;
            }

            if (attackPower > 0 && recoderValidNumber < recoders.Count)
            {
                int attackPowerShow = attackPower;
                int attackPowerNextShow = attackPowerNext;

                processRecodeShow(recoders[recoderValidNumber], DataTables.GetTextDataByID(TextDataEnum.SAID_CHARATTR_ATTACKPOWER), attackPowerShow, attackPowerNextShow, false, string.Empty);
                recoderValidNumber++;
            }

            if (attackInterval > 0 && recoderValidNumber < recoders.Count)
            {
                processRecodeShow(recoders[recoderValidNumber], DataTables.GetTextDataByID(TextDataEnum.SAID_CHARATTR_ATTACKINER), attackInterval, attackIntervalNext, true, string.Empty);
                recoderValidNumber++;
            }

            if (radius > 0 && recoderValidNumber < recoders.Count)
            {
                // Haste and remote mine label their radius as a distance; every other skill labels
                // it as a range.
                if(skillInfo.m_type==(int)SkillType.SKILL_HASTE || skillInfo.m_type == (int)SkillType.SKILL_REMOTEMINE)
				{
                    processRecodeShow(recoders[recoderValidNumber], DataTables.GetTextDataByID(TextDataEnum.SAID_CHARATTR_DISTANCE), radius, radiusNext, false, string.Empty);
				}   
                else
				{
                    processRecodeShow(recoders[recoderValidNumber], DataTables.GetTextDataByID(TextDataEnum.SAID_CHARATTR_RANGE), radius, radiusNext, false, string.Empty);
				}
                recoderValidNumber++;
            }

            if(slow > 0 && recoderValidNumber < recoders.Count)
            {
                processRecodeShow(recoders[recoderValidNumber], DataTables.GetTextDataByID(TextDataEnum.SAID_CHARATTR_ATTACKINER), slow, slowNext, true, string.Empty);
                recoderValidNumber++; 
            }

            if (shieldHp > 0 && recoderValidNumber < recoders.Count)
            {
                processRecodeShow(recoders[recoderValidNumber], DataTables.GetTextDataByID(TextDataEnum.SAID_CHARATTR_SHIELDHP), shieldHp, shieldHpNext, false, string.Empty);
                recoderValidNumber++;
            }

            if (skillCD > 0 && recoderValidNumber < recoders.Count)
            {
                processRecodeShow(recoders[recoderValidNumber], DataTables.GetTextDataByID(TextDataEnum.SAID_CHARATTR_SKILLCD), skillCD, skillCDNext, true, string.Empty);
                recoderValidNumber++;
            }
            // Rows 0 to recoderValidNumber-1 of the list, Recoder4 downward, are shown and the
            // rest hidden. Rows are reused between skills, so this step is needed to clear rows
            // left over from a skill with more stats.
            for (int i = 0; i < recoders.Count; i++)
            {
                if (i < recoderValidNumber)
                {
                    recoders[i].SetActive(true);
                }
                else
                {
                    recoders[i].SetActive(false);
                }
            }


            // Max level: the max label replaces the button, both buy-more buttons and the cost.
            // The blink animation is stopped so it does not keep running on the hidden cost text.
            if (nextData == null)
			{
                MaxText.Hide(false);
                upButton.gameObject.SetActive(false);
                moneyMoreIcon.SetActive(false);
                diamondMoreIcon.SetActive(false);

                upCost.gameObject.animation.Stop();
                upCost.Hide(true);
                upCostIcon.Hide(true);
            }
			else
			{
                MaxText.Hide(true);
                upCost.Hide(false);
                upCostIcon.Hide(false);
                // Compared against real gold. If the player is short, the upgrade button is
                // replaced by the more-coins button and the cost turns red and blinks; otherwise
                // the button returns and the cost is white and static. StopAll makes each
                // animation replace the other.
                if (DataCache.CurrentPlayerInfo.GetRealGold() < nextData.m_upgrade_cost)
				{
                    upButton.gameObject.SetActive(false);
                    moneyMoreIcon.SetActive(true);
                    diamondMoreIcon.SetActive(false);

                    upCost.SetColor(UIShop.MenuColorRed);
                    upCost.gameObject.animation.Play(Global.Animation_Blink, PlayMode.StopAll);
                }
                else
				{
                    upButton.gameObject.SetActive(true);
                    moneyMoreIcon.SetActive(false);
                    diamondMoreIcon.SetActive(false);

                    upCost.SetColor(UIShop.MenuColorWhite);
                    upCost.gameObject.animation.Play(Global.Animation_Static, PlayMode.StopAll);
                }
			}

            // 显示技能菜单动画
            PlayShowSubMenuAnimation(subMenu);
		}
        // Set after the skillInfo check, so it also runs when the name was not found, but not on
        // the early return for a locked skill.
        m_subMenuStatus = SubMenuStatus.SKILL_UPGRADE;
    }

    /// <summary>
    /// Two paths. With network data, the gold check here is local only and nothing changes until
    /// the server answers in SkillLevelUpDone. Offline, the gold is taken and the level raised at
    /// once. In both paths a missing next level or too little gold does nothing and shows no
    /// message.
    /// </summary>
    void SkillLevelUp(string skillName)
    {
        if (NetworkRequestUtils.UsingNetworkData)
        {
            SkillInfoData skillInfo = DataTables.GetSkillInfo(skillName);
            if (skillInfo != null)
            {
                int curLevel = DataCache.CurrentPlayerInfo.GetSkillLevel(skillInfo.m_type);
                int nextLevel = curLevel + 1;
                SkillData nextData = DataTables.GetSkillData(skillInfo.m_type, nextLevel);
                if (nextData != null && DataCache.CurrentPlayerInfo.GetRealGold() >= nextData.m_upgrade_cost)
                {
                    // Sends the player's uuid and the skill name. SkillLevelUpDone later reads the
                    // name back from its parameters under the key "skillName".
                    NetworkRequestUtils.Active.Request(
                        NetworkRequestUtils.Url_SkillLevelUp,
                        SkillLevelUpDone,
                        DataCache.CurrentUuid,
                        skillName
                        );
                }
            }
        }
        else
        {
            SkillInfoData skillInfo = DataTables.GetSkillInfo(skillName);
            if (skillInfo != null)
            {
                int curLevel = DataCache.CurrentPlayerInfo.GetSkillLevel(skillInfo.m_type);
                int nextLevel = curLevel + 1;
                SkillData nextData = DataTables.GetSkillData(skillInfo.m_type, nextLevel);
                // SubGold serves as both check and deduction, and the level rises only when it
                // returns true. Because of the && order, no gold is taken at max level.
                if (nextData != null && DataCache.CurrentPlayerInfo.SubGold(nextData.m_upgrade_cost))
				{
					DataCache.CurrentPlayerInfo.SkillLevelUp(skillInfo.m_type);
                    // nextData here is the row for the level just reached, so SkillLevelUpDoneSub
                    // logs the cost that was actually paid.
                    SkillLevelUpDoneSub(skillName, skillInfo, nextData);
				}
            }
        }
    }

    /// <summary>
    /// A failed request, or a success with an empty body, returns without refreshing anything, so
    /// the submenu keeps showing the old level.
    /// </summary>
    void SkillLevelUpDone(bool done, string param, Dictionary<string, string> parameters)
    {
        if (!done)
        {
            return;
        }

        if(!string.IsNullOrEmpty(param)) //判断下服务器返回来的内容是否为空
        {
            LitJson.JsonData jsonObj = LitJson.JsonMapper.ToObject(param);
            // Player info is replaced from the server JSON before the redraw, so the submenu and
            // gold text read the values the server returned.
            NetworkRequestUtils.Active.SetPlayerInfoFromJson(jsonObj);

            // Dictionary indexing throws KeyNotFoundException if the callback parameters lack this
            // key.
            string skillName = parameters["skillName"];
            SkillLevelUpDoneSub(skillName);
        }
    }

    /// <summary>
    /// Missing arguments are looked up again from the player's level at the time of the call. On
    /// the network path the level has already been refreshed, so nextData is then the row after the
    /// new level.
    /// </summary>
    void SkillLevelUpDoneSub(string skillName, SkillInfoData skillInfo = null, SkillData nextData = null)
    {
        // Shows a green success message for 4 seconds, before any of the refresh work runs.
        WarningMessage.Active.ShowMessage(DataTables.GetTextDataByID(TextDataEnum.SAID_UP, TextDataEnum.INVALID) + DataTables.GetTextDataByID(TextDataEnum.SUCCESS_UPGRADE, TextDataEnum.INVALID), Color.green, 4f);
        if (skillInfo == null)
        {
            skillInfo = DataTables.GetSkillInfo(skillName);
        }
        if (nextData == null)
        {
            int curLevel = DataCache.CurrentPlayerInfo.GetSkillLevel(skillInfo.m_type);
            int nextLevel = curLevel + 1;
            nextData = DataTables.GetSkillData(skillInfo.m_type, nextLevel);
        }

		// Redraws the open submenu so the level, stat rows, cost and button state reflect the new
		// level and the gold left.
		ShowSkillSubmenu(skillName);

        // The level is turned into a string by concatenating it with an empty string.
        FlurryManager.LogEventWithPara("UpgradeSkill", string.Empty + DataCache.CurrentPlayerInfo.GetSkillLevel(skillInfo.m_type), skillName);

        UpdateText();

        // No SpendCoins event is logged when no next-level row was passed in or found.
        if (nextData != null)
        {
            FlurryManager.LogEventWithPara("SpendCoins", string.Empty + nextData.m_upgrade_cost, "SkillLevelUp");
        }

        UpdateSkillList();
    }

    /// <summary>
    /// Each scroll-list item holds several skill entries as children, and each entry's "Button"
    /// child keeps its skill name in ButtonStrParam. Every entry is redrawn from that name, then
    /// the list is re-laid out.
    /// </summary>
    void UpdateSkillList()
    {
        for (int i = 0; i < m_skillScroll.Count; i++)
        {
            GameObject item = m_skillScroll.GetItem(i).gameObject;
            for (int j = 0; j < item.transform.childCount; j++)
            {
                GameObject subItem = item.transform.GetChild(j).gameObject;
                string skillName = subItem.transform.FindChild("Button").GetComponent<UIButton>().ButtonStrParam;
                UpdateSkillButton(skillName, subItem);
            }
        }
        m_skillScroll.PositionItems();
    }
    /// <summary>
    /// Does nothing if the submenu object is already inactive. Otherwise it starts the hide
    /// animation, clears the submenu status and returns joystick focus to the menu.
    /// </summary>
    void HideSkillUpdrade()
    {
        if (m_skillSubMenu.active)
        {
            PlayHideSubMenuAnimation(m_skillSubMenu);
            m_subMenuStatus = SubMenuStatus.NONE;
            JoystickBackToMenu();
        }
    }
    /// <summary>
    /// The panel for the current tab is brought in first: weapons also shows the switch panel, and
    /// the others show the bank, skill or facility panel. The shop, top-right corner and
    /// button-list panels are brought in for every tab.
    /// </summary>
    void PlayFirstPanelGroundShow()
    {
        //检查是哪个参数开启显示装备装备界面（武器武器Panel）
        if (m_curTap == UIShop.TapState.WEAPON)
        {
            ShowSwitchPanel();
            // The weapon panel is optional and is skipped when the reference is null.
            if (m_WeaponPanel)
            {
                m_WeaponPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
            }
        }
        else if (m_curTap == UIShop.TapState.BANK)
        {
            m_bankPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        }
        else if(m_curTap == UIShop.TapState.SKILLS)
        {
            ShowSkillPanel();
        }
        else if(m_curTap == UIShop.TapState.FACILITIES)
        {
            ShowFacilityPanel();
        }
        
        m_ShopPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		m_TopRightCornerPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		m_buttonListPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);

        
    }

    /// <summary>
    /// Dismisses every first-group panel whatever the current tab, so panels from any tab are
    /// cleared.
    /// </summary>
    void PlayFirstPanelGroundHide()
    {
        if (m_WeaponPanel)
        {
            m_WeaponPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
        }
		m_ShopPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
		m_TopRightCornerPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
        m_buttonListPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
        m_bankPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);

        HideSkillPanel();
        HideFacilityPanel();
        HideSwitchPanel();
    }

    void PlaySelectSkillShow()
    {
        m_selectSkillPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        m_WaveText.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        m_shopPageTitleText.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
    }

    void PlaySelectSkill2TO1()
    {
        m_selectSkillPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
        m_WaveText.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
        m_shopPageTitleText.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
    }

    /// <summary>
    /// Skill selection leaves with DismissBack when moving on to the map step, and with
    /// DismissForward when returning to the shop.
    /// </summary>
    void PlaySelectSkill2TO3()
    {
        m_selectSkillPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
    }

    void PlaySelectFacilitiesShow()
    {
        m_selectFacilitiesPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
    }
    void PlaySelectFacilitiesHide()
    {
        m_selectFacilitiesPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
    }

    /// <summary>
    /// Only the character panel is checked. With no character panel assigned the result is true;
    /// otherwise it is false only while that panel is transitioning.
    /// </summary>
    bool IsPlayFirstPanelAnimIsOK()
    {
        bool isOk = true;
        if (m_characterPanel)
        {
            if (m_characterPanel.IsTransitioning)
            {
                isOk = false;
            } 
        }
        return isOk;
    }

    /// <summary>
    /// 从购物区到技能区
    /// </summary>
    void StarGroupShopToSkill()
    {
        // The skill selection is set up before the panels start moving, so the incoming skill
        // panel already holds its data.
        InitSelectSkill();

        m_panelGroupState = PanelGroupState.GROUP_SHOP_TO_SKILL;

        PlayCurSelectPanelHide();

        playGroup1To2Anim();
        HideGroupNextButton();
    }

    /// <summary>
    /// 从技能区到地图区
    /// </summary>
    void StarGroupSkillToMap()
    {
        // In SINGLE_MAP_1 state, unlocked facilities mean another step follows, so Next is shown
        // and Start hidden. Otherwise Start is shown in single-start mode. In any other map state
        // the buttons are left as they are.
        InitSelectFacilities();

        HideSelectmTurretSomething();

        if (m_MapSelectState == MapSelectState.SINGLE_MAP_1)
        {
            if (isFacilitiesUnlock)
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
                
        }


        PlayMapSelectAnimBringIn();
        m_panelGroupState = PanelGroupState.GROUP_SKILL_TO_MAP;

        PlaySelectSkill2TO3();
        // The facilities panel is brought in only for map index 0.
        if (m_mapIndex == 0)
        {
            PlaySelectFacilitiesShow();
        }
        // The skill selection is cleared when leaving for the map.
        DelSelectSkill();
    }

	/// <summary>
	/// Goes from the shop straight to the map without the skill step, so the first-group panels are
	/// hidden here. The state is set to GROUP_SKILL_TO_MAP, the same value as the route through
	/// skills, and Start is always shown.
	/// </summary>
	void StarGroupShopToMap()
	{
		PlayCurSelectPanelHide();
		playGroup1To2Anim();
		PlayFirstPanelGroundHide();

		InitSelectFacilities();
		
		HideSelectmTurretSomething();
		
		HideGroupNextButton();
		ShowGroupStartButton();

		PlayMapSelectAnimBringIn();
		m_panelGroupState = PanelGroupState.GROUP_SKILL_TO_MAP;
		
		if (m_mapIndex == 0)
		{
			PlaySelectFacilitiesShow();
		}
	}

    /// <summary>
    /// Reverses the map step back to the shop. The title panel is dismissed only for map index 0,
    /// and the facility selection is cleared before the shop panels return.
    /// </summary>
    void StartGroupMapToShop()
    {
        HideGroupStartButton();
        PlaySelectFacilitiesHide();

        PlayMapSelectAnimDismiss(false);

        ShowGroupNextButton();
        if (m_mapIndex == 0)
        {
            m_shopPageTitleText.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
        }

        DelSelectFacilities();

        m_panelGroupState = PanelGroupState.GROUP_MAP_TO_SHOP;

        PlayFirstPanelGroundShow();
        playGroup2To1Anim();
    }

    /// <summary>
    /// The skill selection is kept when returning while the Skills tab is current; otherwise it is
    /// cleared.
    /// </summary>
    void StarGroupSkillToShop()
    {
        m_panelGroupState = PanelGroupState.GROUP_SKILL_TO_SHOP;

        PlayFirstPanelGroundShow();
        PlaySelectSkill2TO1();
        if (m_curTap != TapState.SKILLS)
        {
            DelSelectSkill();
        }
        playGroup2To1Anim();
        ShowGroupNextButton();
    }

    void StarGroupMapToSkill()
    {
        HideGroupStartButton();
        PlaySelectFacilitiesHide();

        PlayMapSelectAnimDismiss(false);

        ShowGroupNextButton();

        PlaySelectSkillShow();
        m_panelGroupState = PanelGroupState.GROUP_MAP_TO_SKILL;

        DelSelectFacilities();

        InitSelectSkill();
    }

    /// <summary>
    /// Goes from the shop directly to facility and turret equipping. The state recorded is
    /// GROUP_MAP_TO_EQUIP_TURRET, the same value used when equipping is entered from the map.
    /// </summary>
    void StarGroupShopToFacility()
    {
        PlayCurSelectPanelHide();

        playGroup1To2Anim();
        PlayFirstPanelGroundHide();
        m_shopPageTitleText.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        InitSelectFacilities();
        PlaySelectFacilitiesShow();
        HideGroupNextButton();
        m_EquipBG.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        ShowSelectmTurretSomething();
        m_panelGroupState = PanelGroupState.GROUP_MAP_TO_EQUIP_TURRET;
    }

    /// <summary>
    /// The state recorded on return is GROUP_SKILL_TO_SHOP, the same value as the return from skill
    /// selection.
    /// </summary>
    void StarGroupFacilityToShop()
    {
        m_shopPageTitleText.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
        m_EquipBG.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
        HideSelectmTurretSomething();

        PlaySelectFacilitiesHide();
        PlayFirstPanelGroundShow();
        if (m_curTap != TapState.SKILLS)
        {
            DelSelectSkill();
        }
        playGroup2To1Anim();
        ShowGroupNextButton();
        m_panelGroupState = PanelGroupState.GROUP_SKILL_TO_SHOP;
    }

    /// <summary>
    /// Passes true to PlayMapSelectAnimDismiss, while the difficulty, mission, host and search
    /// transitions pass !isFacilitiesUnlock.
    /// </summary>
    void StartGroupMapToEquipTurret()
    {
        HideGroupNextButton();
        m_EquipBG.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        PlayMapSelectAnimDismiss(true);
        ShowGroupStartButton();
        ShowSelectmTurretSomething();
        
        m_panelGroupState = PanelGroupState.GROUP_MAP_TO_EQUIP_TURRET;
    }

    void StartGroupEquipTurretToMap()
    {
        m_EquipBG.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
        PlayMapSelectAnimBringIn();
        HideGroupStartButton();
        HideSelectmTurretSomething();
        // The state stays GROUP_MAP_TO_EQUIP_TURRET on the way back, the same value set on entry,
        // and the title is reset to the select text.
        m_panelGroupState = PanelGroupState.GROUP_MAP_TO_EQUIP_TURRET;
        SpriteText titleGuius = m_shopPageTitleText.GetComponent<SpriteText>();
        titleGuius.Text = DataTables.GetTextDataByID(TextDataEnum.S_select, TextDataEnum.INVALID);
        ShowGroupNextButton();
    }
	
	/// <summary>
	/// Brings in the difficulty chooser over the map, sets the title to the difficulty text and
	/// draws the chooser for the stored level.
	/// </summary>
	void StartGroupMapToSingleSelectDifficuty()
	{
		HideGroupNextButton();
        m_EquipBG.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		PlayMapSelectAnimDismiss(!isFacilitiesUnlock);
		PlaySingleMapDiffSelectAnimBringIn();
		ShowGroupStartButton();
		
		m_panelGroupState = PanelGroupState.GROUP_MAP_TO_SINGLE_SELECT_DIFFICUTY;
		SpriteText titleGuius = m_shopPageTitleText.GetComponent<SpriteText>();
		titleGuius.Text = DataTables.GetTextDataByID(TextDataEnum.S_difficulty, TextDataEnum.INVALID);
		UpdateSingleDiffUi();
	}
	
	void StartGroupSingleSelectDifficutyToMap()
	{
		m_EquipBG.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
		PlayMapSelectAnimBringIn();
		PlaySingleMapDiffSelectAnimDismiss();
		HideGroupStartButton();
		m_panelGroupState = PanelGroupState.GROUP_SINGLE_SELECT_DIFFICUTY_TO_MAP;
		SpriteText titleGuius = m_shopPageTitleText.GetComponent<SpriteText>();
		titleGuius.Text = DataTables.GetTextDataByID(TextDataEnum.S_select, TextDataEnum.INVALID);
		ShowGroupNextButton();
	}

    /// <summary>
    /// The mission list is set up before its bring-in animation starts.
    /// </summary>
    void StartGroupMapToMissionSelect()
    {
        HideGroupNextButton();
        m_EquipBG.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        ShowGroupStartButton();
        SpriteText titleGuius = m_shopPageTitleText.GetComponent<SpriteText>();
        titleGuius.Text = DataTables.GetTextDataByID(TextDataEnum.S_MISSIONSELECT, TextDataEnum.INVALID);
        InitSelectMission();

        PlayMapSelectAnimDismiss(!isFacilitiesUnlock);
        PlayMissionSelectAnimBringIn();
       
        m_panelGroupState = PanelGroupState.GROUP_MAP_TO_MISSON_SELECT;
    }

    void StartGroupMissionSelectToMap()
    {
		ShowGroupNextButton();
        m_EquipBG.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
        HideGroupStartButton();
        SpriteText titleGuius = m_shopPageTitleText.GetComponent<SpriteText>();
        titleGuius.Text = DataTables.GetTextDataByID(TextDataEnum.S_select,TextDataEnum.INVALID);

        PlayMapSelectAnimBringIn();
        PlayMissionSelectAnimDismiss();

        m_panelGroupState = PanelGroupState.GROUP_MISSON_SELECT_TO_MAP;
    }

    /// <summary>
    /// The search list and mission select panels are also dismissed, in case either is open. The
    /// character moves from its end position to its start position over 0.5 seconds, linearly and
    /// with no delay; StartGroupHostSetToMap plays the reverse move.
    /// </summary>
    void StartGroupMapToHostSet()
    {
        HideGroupNextButton();
        m_EquipBG.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.BringInForward);

        PlayMapSelectAnimDismiss(!isFacilitiesUnlock);
        PlayHostSetAnimBringIn();
        PlaySearchListAnimDismiss();
        PlayMissionSelectAnimDismiss();
        ShowGroupStartButton();

        m_panelGroupState = PanelGroupState.GROUP_MAP_TO_HOST_SET;

        SpriteText titleGuius = m_shopPageTitleText.GetComponent<SpriteText>();
        titleGuius.Text = DataTables.GetTextDataByID(TextDataEnum.S_HOSTSELECT, TextDataEnum.INVALID);

        AnimatePosition.Do(m_selectCharacter, EZAnimation.ANIM_MODE.FromTo, m_selectCharacterEndPos, m_selectCharacterStarPos, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f, null, null);

        UpdateMultiDiffUi(m_MultiPlayer_Host);
    }

    void StartGroupHostSetToMap()
    {
        ShowGroupNextButton();
        m_EquipBG.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.DismissForward);

        PlayMapSelectAnimBringIn();
        PlayHostSetAnimDismiss();
        HideGroupStartButton();
        m_panelGroupState = PanelGroupState.GROUP_HOST_SET_TO_MAP;

        SpriteText titleGuius = m_shopPageTitleText.GetComponent<SpriteText>();
        titleGuius.Text = DataTables.GetTextDataByID(TextDataEnum.S_select, TextDataEnum.INVALID);
        AnimatePosition.Do(m_selectCharacter, EZAnimation.ANIM_MODE.FromTo, m_selectCharacterStarPos, m_selectCharacterEndPos, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f, null, null);

        // Leaving host setup cancels the multiplayer host and shows the wave level text again.
        ChancelMulitHost();
        ShowWaveLevelText();
    }

    /// <summary>
    /// NextState and m_panelGroupState both receive the search-waiting value, and the waiting menu
    /// opens with the matching text.
    /// </summary>
    void StartGroupMapToSearchWaitting()
    {
        HideGroupNextButton();
        NextState = PanelGroupState.GROUP_MAP_TO_SERACH_WAITTING;
        m_EquipBG.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        PlayMapSelectAnimDismiss(!isFacilitiesUnlock);

        m_panelGroupState = PanelGroupState.GROUP_MAP_TO_SERACH_WAITTING;

        SpriteText titleGuius = m_shopPageTitleText.GetComponent<SpriteText>();
        titleGuius.Text = DataTables.GetTextDataByID(TextDataEnum.S_SEARCHING, TextDataEnum.INVALID);

        ShowWaittingMenu(DataTables.GetTextDataByID(TextDataEnum.S_MATCHING, TextDataEnum.INVALID));
    }

    /// <summary>
    /// Only NextState changes here; m_panelGroupState keeps the search-waiting value.
    /// </summary>
    void StartWaittingToSearchList()
    {
        NextState = PanelGroupState.GROUP_SERACH_WAITTING_TO_SEARCH_LIST;
        HideWaittingMenu();
        PlaySearchListAnimBringIn();
    }

    /// <summary>
    /// Returns to the map from the search list without changing m_panelGroupState or the title, and
    /// drops every ping entry found by the search.
    /// </summary>
    void StartSearchListToMap()
    {
        ShowGroupNextButton();
        m_EquipBG.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.DismissForward);

        PlayMapSelectAnimBringIn();
        HideWaittingMenu();
        PlaySearchListAnimDismiss();
        SearchHostClear();
    }

    /// <summary>
    /// Each ping entry is destroyed before the list is emptied. An empty list skips both steps.
    /// </summary>
    void SearchHostClear()
    {
        if (m_searchPlayerPingList.Count > 0)
        {
            for (int i = 0; i < m_searchPlayerPingList.Count; ++i)
            {
                m_searchPlayerPingList[i].DestroyPing();
            }
            m_searchPlayerPingList.Clear();
        }
    }

    /// <summary>
    /// The connect countdown is reloaded from m_connectingTime on each attempt, and the waiting
    /// menu switches to the connecting text.
    /// </summary>
    void StartSearchListToConnecting()
    {
        m_connectingTimer = m_connectingTime;
        NextState = PanelGroupState.GROUP_SEARCH_LIST_TO_CONNECTING;
        ShowWaittingMenu(DataTables.GetTextDataByID(TextDataEnum.S_CONNECTING, TextDataEnum.INVALID));
        PlaySearchListAnimDismiss();
    }

    void StartGroupSearchWaittingToMap()
    {
        ShowGroupNextButton();
        m_EquipBG.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.DismissForward);

        PlayMapSelectAnimBringIn();
        HideWaittingMenu();
        m_panelGroupState = PanelGroupState.GROUP_SERACH_WAITTING_TO_MAP;

        SpriteText titleGuius = m_shopPageTitleText.GetComponent<SpriteText>();
        titleGuius.Text = DataTables.GetTextDataByID(TextDataEnum.S_select, TextDataEnum.INVALID);
        // The network search timer is reset so a later search starts counting from zero.
        m_networkSearchTimer = 0;
    }

	/// <summary>
	/// Draws the difficulty chooser for the static index UIShop.SingleDiffLeve, which the switch
	/// below handles for 0 to 4. The difficulty name uses text ID S_EASY_EQUIP plus the index, so
	/// the names sit on consecutive IDs.
	/// </summary>
	void UpdateSingleDiffUi()
	{
		SpriteText difficulty = m_SinglePlayer_Difficulty.transform.FindChild("Buttons/Text_Difficulty").GetComponent<SpriteText>();
		SpriteText desc = m_SinglePlayer_Difficulty.transform.FindChild("Buttons/Text_Description").GetComponent<SpriteText>();
		SpriteText highScore = m_SinglePlayer_Difficulty.transform.FindChild("HighScore/Text_HighScore").GetComponent<SpriteText>();
		SpriteText bestWave = m_SinglePlayer_Difficulty.transform.FindChild("HighScore/Text_BestWave").GetComponent<SpriteText>();

        // One entry per difficulty index, inserted into the description text below.
        int [] diffScoreTable = new int[]{5,40,50,81,100};

		difficulty.Text = DataTables.GetTextDataByID(TextDataEnum.S_EASY_EQUIP +UIShop.SingleDiffLeve, TextDataEnum.INVALID);
		string def = DataTables.GetTextDataByID(TextDataEnum.S_DEFTITLE, TextDataEnum.INVALID);
		// Only the first '@' of the template is replaced, by the table entry for the current
		// index: at index 2 it becomes 50. If the template has no '@', IndexOf returns -1 and the
		// text is used unchanged.
		int index =def.IndexOf("@");
		
		if(index>-1)
		{
			def = def.Substring(0, index) + diffScoreTable[UIShop.SingleDiffLeve] + def.Substring(index + 1);
		}
		
		desc.Text = def;

		// The high score and best wave are read per difficulty index, so they change with the
		// selection.
		highScore.Text = DataTables.GetTextDataByID(TextDataEnum.S_HIGHSCORE, TextDataEnum.INVALID) + DataCache.CurrentPlayerInfo.GetEndlessHighScoreSingle(UIShop.SingleDiffLeve).ToString();
		bestWave.Text = DataTables.GetTextDataByID(TextDataEnum.S_bestwave, TextDataEnum.INVALID) + DataCache.CurrentPlayerInfo.GetEndlessHighestWaveSingle(UIShop.SingleDiffLeve).ToString();

        UIRadioBtn easy = m_SinglePlayer_Difficulty.transform.FindChild("Buttons/Button1").GetComponent<UIRadioBtn>();
        UIRadioBtn normal = m_SinglePlayer_Difficulty.transform.FindChild("Buttons/Button2").GetComponent<UIRadioBtn>();
        UIRadioBtn hard = m_SinglePlayer_Difficulty.transform.FindChild("Buttons/Button3").GetComponent<UIRadioBtn>();
        UIRadioBtn master = m_SinglePlayer_Difficulty.transform.FindChild("Buttons/Button4").GetComponent<UIRadioBtn>();
        UIRadioBtn crazy = m_SinglePlayer_Difficulty.transform.FindChild("Buttons/Button5").GetComponent<UIRadioBtn>();

        // Every button up to and including the current index gets state 0 and every later one gets
        // state 1. At index 2, easy, normal and hard are 0, and master and crazy are 1. An index
        // outside 0 to 4 leaves the buttons unchanged.
        switch (UIShop.SingleDiffLeve)
		{
		case 0:
            easy.SetState(0);
            normal.SetState(1);
            hard.SetState(1);
            master.SetState(1);
            crazy.SetState(1);
			break;
		case 1:
            easy.SetState(0);
            normal.SetState(0);
            hard.SetState(1);
            master.SetState(1);
            crazy.SetState(1);
			break;
		case 2:
            easy.SetState(0);
            normal.SetState(0);
            hard.SetState(0);
            master.SetState(1);
            crazy.SetState(1);
			break;
		case 3:
            easy.SetState(0);
            normal.SetState(0);
            hard.SetState(0);
            master.SetState(0);
            crazy.SetState(1);
			break;
		case 4:
            easy.SetState(0);
            normal.SetState(0);
            hard.SetState(0);
            master.SetState(0);
            crazy.SetState(0);
			break;
		}
	}

	/// <summary>
	/// Each of these handlers stores a difficulty index and redraws. The 1, 2 and 3 in their names
	/// map to indexes 0, 1 and 2.
	/// </summary>
	void ChangeSingleDiffTo1()
	{
		UIShop.SingleDiffLeve = 0;
		UpdateSingleDiffUi();
	}

	void ChangeSingleDiffTo2()
	{
		UIShop.SingleDiffLeve = 1;
		UpdateSingleDiffUi();
	}

	void ChangeSingleDiffTo3()
	{
		UIShop.SingleDiffLeve = 2;
		UpdateSingleDiffUi();
	}
    
}
