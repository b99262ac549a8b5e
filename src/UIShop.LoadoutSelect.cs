/*
 * Builds and refreshes the shop's loadout screens: a two-column skill picker above a row of equip
 * slots, a grid of ten mission difficulty buttons, and a turret list beside three placement slots
 * on a map background. Each Init method creates prefab rows from Resources, adds them to scroll
 * lists and fills them through an Update...Button helper. The matching Update... methods later
 * rerun those helpers over the existing items instead of rebuilding them, and the Del... methods
 * destroy what Init created. Icon holders (m_skillCollect, m_facilitiesIconCollect) are
 * instantiated once and used as sources of UV rects, so they must exist before any button is
 * filled. Selection highlights follow m_CurSelectSkillIndex and m_CurSelectFacilitiesIndex, which
 * are matched against the ButtonParam each slot was given.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class UIShop : MonoBehaviour
{
    /// <summary>
    /// Fills the upper list with two skills per row from DataCache.m_stringSkill and the lower list
    /// with one slot per Global.MAX_EQUIPPED_SKILL, then highlights a starting slot. It must run
    /// before UpdateSelectSkillAllButton or SetSelectSkillActiveButton, because those walk the
    /// items and the name list created here.
    /// </summary>
    void InitSelectSkill()
    {
        m_selectSkillPanel = m_selectSkill.GetComponent<UIPanel>();
        m_selectSkillScrollListUp = m_selectSkillPanel.transform.FindChild("BG/ScrollList").GetComponent<UIScrollList>();
        m_selectSkillScrollListDown = m_selectSkillPanel.transform.FindChild("ScrollListDown").GetComponent<UIScrollList>();

        // The title and wave texts are shared with the turret screen, so each screen writes its
        // own title text ID (67 here, 68 there).
        SpriteText title = m_shopPageTitleText.GetComponent<SpriteText>();
        title.Text = DataTables.GetTextDataByID(67);

        SpriteText level = m_WaveText.GetComponent<SpriteText>();
        level.Text = DataTables.GetTextDataByID(42) + " " + DataCache.CurrentPlayerInfo.GetWaveLevel();

        var stringSkill = DataCache.m_stringSkill;
        GameObject loadObj = null;

        // The icon holder is created only when absent. DelSelectSkill destroys it, and Unity
        // compares a destroyed object equal to null, so it is loaded again on the next call. Both
        // button helpers read icon UVs from it, so it must exist before either of them runs.
        if (m_skillCollect == null)
        {
            loadObj = Resources.Load("UI/SHOP/Icon_Skills") as GameObject;
            m_skillCollect = (GameObject)Instantiate(loadObj);
        }

        // Init scroll list with all skill
        int rows = 0;
        // Two skills per row, rounded up. For example, 5 skills gives 5 / 2 + 1 = 3 rows, and the
        // third row holds only one skill.
        if ((stringSkill.Count % 2) == 0)
        {
            rows = stringSkill.Count / 2;
        }
        else
        {
            rows = stringSkill.Count / 2 + 1;
        }

        // count the index
        int currentSkillCount = 0;

        // The name list mirrors the upper buttons in creation order. UpdateSelectSkillAllButton
        // walks the rows in the same order to give each button the same name again.
        m_selectSkillNameListUp.Clear();
        loadObj = Resources.Load("UI/SHOP/EquipList_Skill") as GameObject;
        // Items left from an earlier call are cleared before new rows are added, so re-entering
        // the screen does not stack rows.
        m_selectSkillScrollListUp.ClearList(true);

        for (int i = 0; i < rows; i++)
        {
            GameObject newAssing = (GameObject)Instantiate(loadObj);
            GameObject selectSkillButton1 = newAssing.transform.FindChild("SelectSkillShowButtonUp").gameObject;
            GameObject selectSkillButton2 = newAssing.transform.FindChild("SelectSkillShowButtonDown").gameObject;

            BoxCollider bcol1 = selectSkillButton1.transform.FindChild("BG").GetComponent<BoxCollider>();
            if (bcol1 != null)
            {
                // Collider sizes are scaled by 480 / Screen.height. On a 960-pixel-high screen x
                // and y are halved, on a 480-pixel one they stay the same, and z is left
                // unchanged.
                bcol1.size = new Vector3(bcol1.size.x * 480f / Screen.height,
                                        bcol1.size.y * 480f / Screen.height,
                                        bcol1.size.z);
            }

            BoxCollider bcol2 = selectSkillButton2.transform.FindChild("BG").GetComponent<BoxCollider>();
            if (bcol2 != null)
            {
                bcol2.size = new Vector3(bcol2.size.x * 480f / Screen.height,
                                        bcol2.size.y * 480f / Screen.height,
                                        bcol2.size.z);
            }

            // Because rows is the rounded-up half of the count, the first button of every row
            // always receives a skill.
            if (currentSkillCount < stringSkill.Count)
            {
                UpdateSelectSkillButtonUp(stringSkill[currentSkillCount], selectSkillButton1);
                m_selectSkillNameListUp.Add(stringSkill[currentSkillCount]);
                currentSkillCount++;
            }
            // With an odd count, currentSkillCount already equals the count at this point in the
            // last row, so the second button is deactivated. For example, this happens in the
            // third row of a 5-skill list.
            if (currentSkillCount < stringSkill.Count)
            {
                UpdateSelectSkillButtonUp(stringSkill[currentSkillCount], selectSkillButton2);
                m_selectSkillNameListUp.Add(stringSkill[currentSkillCount]);
                currentSkillCount++;
            }
            else
            {
                selectSkillButton2.SetActive(false);
            }
            m_selectSkillScrollListUp.AddItem(newAssing);
        }
        // Scrolls back to the first row so a rebuilt list does not keep an old scroll offset.
        m_selectSkillScrollListUp.ScrollToItem(0, 0f);


        // Init scroll list with all preview skill
        m_selectSkillScrollListDown.ClearList(true);

        // Equipped skills come back as short indices, which are turned into names through
        // DataCache.GetPrefabStrFromIndex below.
        var skillOnEquip = DataCache.CurrentPlayerInfo.GetEquippedSkill();

        for (int i = 0; i < Global.MAX_EQUIPPED_SKILL; i++)
        {
            GameObject newAssing;

            // Only the last slot has a locked variant. The other slots always use the normal
            // prefab.
            if (i == Global.MAX_EQUIPPED_SKILL - 1)
            {
                // While IsSkillSlotUnlock is false, the last slot uses the locked prefab with text
                // 11. That prefab still goes through UpdateSelectSkillButtonDown, so it needs the
                // same BG, CancelButton, ACTIVE and ICON children.
                if (DataCache.CurrentPlayerInfo.IsSkillSlotUnlock())
                {
                    loadObj = Resources.Load("UI/SHOP/EquipSlot_Skill") as GameObject;
                    newAssing = (GameObject)Instantiate(loadObj);
                }
                else
                {
                    loadObj = Resources.Load("UI/SHOP/EquipSlot_Skill_Locked") as GameObject;
                    newAssing = (GameObject)Instantiate(loadObj);

                    SpriteText slotText = newAssing.transform.FindChild("Text").GetComponent<SpriteText>();

                    slotText.Text = DataTables.GetTextDataByID(11);
                }
            }
            else
            {
                loadObj = Resources.Load("UI/SHOP/EquipSlot_Skill") as GameObject;
                newAssing = (GameObject)Instantiate(loadObj);
            }

            // Slots past the end of the equipped list get an empty name, and the slot is drawn
            // from whatever skill info that name yields.
            string item = "";
            if (i < skillOnEquip.Count)
            {
                item = DataCache.GetPrefabStrFromIndex(skillOnEquip[i]);
            }

            UpdateSelectSkillButtonDown(item, newAssing, i);
            m_selectSkillScrollListDown.AddItem(newAssing);
        }
        m_selectSkillScrollListDown.ScrollToItem(0, 0f);

        // The starting highlight is the next free slot if one is usable, otherwise the last usable
        // slot. maxSlot drops by one while the last slot is locked. For example, with maxSlot 3,
        // one equipped skill highlights index 1, and three equipped skills give 3 - 1 = 2.
        int equippedCount = DataCache.CurrentPlayerInfo.GetEquippedSkillCount();
        int maxSlot = Global.MAX_EQUIPPED_SKILL;

        if (!DataCache.CurrentPlayerInfo.IsSkillSlotUnlock())
        {
            maxSlot--;
        }

        if (equippedCount < maxSlot)
        {
            SetSelectSkillActiveButton(equippedCount);
        }
        else if (equippedCount >= maxSlot)
        {
            SetSelectSkillActiveButton(maxSlot - 1);
        }
        else
        {
            SetSelectSkillActiveButton(0);
        }
    }

    /// <summary>
    /// Fills the mission list with five prefab rows of two difficulty buttons each. Row i gets
    /// mission i on top and i + 5 below, so row 0 shows labels 1 and 6 and the list covers indices
    /// 0 to 9.
    /// </summary>
    void InitSelectMission()
    {
        m_selectMissionScrollList = m_MissionSelectMap.transform.FindChild("Up/ScrollList").GetComponent<UIScrollList>();

        GameObject loadObj = null;

        m_selectSkillNameListUp.Clear();
        loadObj = Resources.Load("UI/SHOP/Scene3_Difficulty") as GameObject;
        m_selectMissionScrollList.ClearList(true);

        // director ends up as the unlocked button with the highest index across all ten calls. It
        // is passed by ref so each UpdateMissionItem call can replace it.
        UIButton director = null;

        for (int i = 0; i < 5; i++)
        {
            GameObject newAssing = (GameObject)Instantiate(loadObj);
            GameObject selectSkillButton1 = newAssing.transform.FindChild("Difficulty_Up").gameObject;
            GameObject selectSkillButton2 = newAssing.transform.FindChild("Difficulty_Down").gameObject;

            UpdateMissionItem(selectSkillButton1, i, ref director);
            UpdateMissionItem(selectSkillButton2, i+5, ref director);

            m_selectMissionScrollList.AddItem(newAssing);
        }

        m_selectMissionScrollList.ScrollToItem(0, 0f);

        // Uses Unity's object-to-bool check. When no mission is unlocked, the lower panel is
        // cleared instead of showing mission details.
        if (director)
        {
            UpdateMissionDownPanle(director.ButtonParam, director);
        }
        else
        {
            ClearMissionDownPanle();
        }
    }

    /// <summary>
    /// Sets up one difficulty button. It scales both colliders, labels the button index + 1 and
    /// stores index in both buttons' ButtonParam. It then shows either the normal or the locked
    /// background, by comparing the wave in Global.MissionData[index, 0] with the player's wave
    /// level.
    /// </summary>
    void UpdateMissionItem(GameObject go, int index, ref UIButton lastNewMissionButton)
    {
        UIButton bgButton = go.transform.FindChild("BG").GetComponent<UIButton>();
        BoxCollider bgCollider = bgButton.GetComponent<BoxCollider>();
        if (bgCollider != null)
        {
            // Uses 640 / Screen.height rather than the 480 used for skill rows, so on a
            // 1280-pixel-high screen these colliders are halved.
            bgCollider.size = new Vector3(bgCollider.size.x * 640f / Screen.height,
                                    bgCollider.size.y * 640f / Screen.height,
                                    bgCollider.size.z);
        }

        UIButton bgLockButton = go.transform.FindChild("BG_Locked").GetComponent<UIButton>();
        BoxCollider bgLockCollider = bgLockButton.GetComponent<BoxCollider>();
        if (bgLockCollider != null)
        {
            bgLockCollider.size = new Vector3(bgLockCollider.size.x * 640f / Screen.height,
                                    bgLockCollider.size.y * 640f / Screen.height,
                                    bgLockCollider.size.z);
        }

        
        // Set text
        SpriteText text = go.transform.FindChild("Text_num").GetComponent<SpriteText>();
        text.Text = (index + 1).ToString();

        // Set button
        bgButton.ButtonParam = index;
        bgLockButton.ButtonParam = index;

        // Indices outside the first dimension of MissionData keep their label and params, but
        // their visibility stays as the prefab left it.
        if (index >= 0 && index < Global.MissionData.GetLength(0))
        {
            int curLevel = DataCache.CurrentPlayerInfo.GetWaveLevel();
            int wave = Global.MissionData[index, 0];

            // For example, a mission needing wave 12 shows only BG_Locked while the player is at
            // wave 10. At wave 12 or above it shows BG and its number.
            if (wave > curLevel)
            {
                bgButton.gameObject.SetActive(false);
                text.gameObject.SetActive(false);
                bgLockButton.gameObject.SetActive(true);
            }
            else
            {
                bgButton.gameObject.SetActive(true);
                text.gameObject.SetActive(true);
                bgLockButton.gameObject.SetActive(false);

                // Stops any animation on the unlocked background, so the button starts from a
                // still state each time it is rebuilt.
                bgButton.animation.Stop();

                // Keeps the highest unlocked index. Calls arrive as 0, 5, 1, 6, 2, 7 and so on, so
                // the comparison decides the result, not the call order. With missions 0 to 6
                // unlocked, the result is index 6.
                if (lastNewMissionButton == null)
                {
                    lastNewMissionButton = bgButton;
                }
                else if (lastNewMissionButton.ButtonParam < index)
                {
                    lastNewMissionButton = bgButton;
                }
            }
        }
    }

    /// <summary>
    /// Undoes InitSelectSkill by destroying the icon holder and emptying both lists. The Unity null
    /// checks skip lists that were never looked up.
    /// </summary>
    void DelSelectSkill()
    {
        Destroy(m_skillCollect);

        if (m_selectSkillScrollListUp)
        {
            m_selectSkillScrollListUp.ClearList(true);
        }

        if (m_selectSkillScrollListDown)
        {
            m_selectSkillScrollListDown.ClearList(true);
        }
    }

    /// <summary>
    /// Fills one equip slot. It stores the slot index in the ButtonParam of BG and CancelButton
    /// (SetSelectSkillActiveButton matches on BG's value) and hides the KB_J, KB_K, KB_L and
    /// KB_Semicolon children where they exist. It then copies the skill's icon UVs from
    /// m_skillCollect.
    /// </summary>
    void UpdateSelectSkillButtonDown(string skillName, GameObject go, int index)
    {
        UIButton equipButton = go.transform.FindChild("BG").GetComponent<UIButton>();
        UIButton cancelButton = go.transform.FindChild("CancelButton").GetComponent<UIButton>();
        PackedSprite pkde = go.transform.FindChild("ACTIVE").GetComponent<PackedSprite>();
        PackedSprite pkIcon = go.transform.FindChild("ICON").GetComponent<PackedSprite>();

        UIButton B = null;
        UIButton K = null;
        UIButton L = null;
        UIButton Semicolon = null;
        var J = go.transform.FindChild("KB_J");
        var K2 = go.transform.FindChild("KB_K");
        var L2 = go.transform.FindChild("KB_L");
        var Semicolon2 = go.transform.FindChild("KB_Semicolon");
        if (J != null) B = J.GetComponent<UIButton>();
        if (K2 != null) K = K2.GetComponent<UIButton>();
        if (L2 != null) L = L2.GetComponent<UIButton>();
        if (Semicolon2 != null) Semicolon = Semicolon2.GetComponent<UIButton>();
        

        EZScreenPlacement ezPla = go.transform.FindChild("ICON").GetComponent<EZScreenPlacement>();

        equipButton.ButtonParam = index;
        cancelButton.ButtonParam = index;
        if (B != null) B.gameObject.SetActive(false);
        if (K != null) K.gameObject.SetActive(false);
        if (L != null) L.gameObject.SetActive(false);
        if (Semicolon != null) Semicolon.gameObject.SetActive(false);

        // With no skill info, the cancel button and the icon are hidden. ACTIVE is not touched
        // here, because SetSelectSkillActiveButton controls it.
        SkillInfoData tmpData = DataTables.GetSkillInfo(skillName);
        if (tmpData != null)
        {
            // tmpData.m_icon names a child of the icon holder. UVs are copied only when they
            // differ from the current ones.
            PackedSprite iconSprite = m_skillCollect.transform.FindChild(tmpData.m_icon).GetComponent<PackedSprite>();

            if (pkIcon.GetUVs() != iconSprite.GetUVs())
            {
                pkIcon.SetUVs(iconSprite.GetUVs());
            }

            cancelButton.SetHideForScroll(false);
            pkIcon.SetHideForScroll(false);
        }
        else
        {
            cancelButton.SetHideForScroll(true);
            pkIcon.SetHideForScroll(true);
        }
    }

    /// <summary>
    /// Refreshes existing skill items after the equip state changes, without rebuilding them. Upper
    /// buttons are refilled from m_selectSkillNameListUp in the same two-per-row order used when
    /// they were built, and lower slots are refilled from the current equipped list.
    /// </summary>
    void UpdateSelectSkillAllButton()
    {
        int itemIndex = 0;
        for (int i = 0; i < m_selectSkillScrollListUp.Count; i++)
        {
            IUIListObject item = m_selectSkillScrollListUp.GetItem(i);
            if (item != null)
            {
                GameObject selectSkillButton1 = item.transform.FindChild("SelectSkillShowButtonUp").gameObject;
                GameObject selectSkillButton2 = item.transform.FindChild("SelectSkillShowButtonDown").gameObject;

                if (selectSkillButton1 && (itemIndex < m_selectSkillNameListUp.Count))
                {
                    UpdateSelectSkillButtonUp(m_selectSkillNameListUp[itemIndex], selectSkillButton1);
                    itemIndex++;
                }
                if (selectSkillButton2 && (itemIndex < m_selectSkillNameListUp.Count))
                {
                    UpdateSelectSkillButtonUp(m_selectSkillNameListUp[itemIndex], selectSkillButton2);
                    itemIndex++;
                }
            }
        }
        // Re-lays out the list after buttons and labels may have been hidden or shown.
        m_selectSkillScrollListUp.PositionItems();


        List<short> skillDown = DataCache.CurrentPlayerInfo.GetEquippedSkill();

        // Only usable slots are refreshed. While the last slot is locked, it keeps the content set
        // up by InitSelectSkill.
        int maxSlot = Global.MAX_EQUIPPED_SKILL;
        if (!DataCache.CurrentPlayerInfo.IsSkillSlotUnlock())
        {
            maxSlot--;
        }

        for (int i = 0; i < maxSlot; i++)
        {
            string item = "";
            if (i < skillDown.Count)
            {
                item = DataCache.GetPrefabStrFromIndex(skillDown[i]);
            }

            IUIListObject downItem = m_selectSkillScrollListDown.GetItem(i);
            if (downItem != null)
            {
                UpdateSelectSkillButtonDown(item, downItem.gameObject, i);
            }
        }
    }

    /// <summary>
    /// Indices outside 0 to MAX_EQUIPPED_SKILL - 1 are ignored and leave m_CurSelectSkillIndex
    /// unchanged. Otherwise only the slot whose BG ButtonParam equals the index shows its ACTIVE
    /// sprite.
    /// </summary>
    void SetSelectSkillActiveButton(int index)
    {
        if ((index >= 0) && (index < Global.MAX_EQUIPPED_SKILL))
        {
            m_CurSelectSkillIndex = index;
            for (int i = 0; i < m_selectSkillScrollListDown.Count; i++)
            {
                IUIListObject item = m_selectSkillScrollListDown.GetItem(i);
                if (item != null)
                {
                    UIButton bgButton = item.transform.FindChild("BG").GetComponent<UIButton>();
                    PackedSprite activeSprite = item.transform.FindChild("ACTIVE").GetComponent<PackedSprite>();

                    if ((bgButton.ButtonParam == m_CurSelectSkillIndex) )
                    {
                        activeSprite.SetHideForScroll(false);
                    }
                    else
                    {
                        activeSprite.SetHideForScroll(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Gives a skill button one of three looks. Equipped: disabled, ACTIVE shown, real icon, and
    /// the label hidden but set to text 69. Locked (m_unlockLevel above the wave level, such as 8
    /// against 5): disabled, with label text 15 shown. Otherwise: enabled, real icon, no label. The
    /// equipped check comes first, so an equipped skill never shows as locked.
    /// </summary>
    void UpdateSelectSkillButtonUp(string skillName, GameObject go)
    {
        SkillInfoData skillData = DataTables.GetSkillInfo(skillName);
        if (skillData != null)
        {
            int unlocklevel = skillData.m_unlockLevel;
            bool isLocked = false;
            if (unlocklevel > DataCache.CurrentPlayerInfo.GetWaveLevel())
            {
                isLocked = true;
            }

            bool isEquipped = DataCache.CurrentPlayerInfo.IsEquippedSkill(skillName);

            UIButton equipButton = go.transform.FindChild("BG").GetComponent<UIButton>();
            PackedSprite activeSprite = go.transform.FindChild("ACTIVE").GetComponent<PackedSprite>();
            PackedSprite iconSprite = go.transform.FindChild("ICON").GetComponent<PackedSprite>();
            SpriteText text = go.transform.FindChild("Text").GetComponent<SpriteText>();

            PackedSprite originalIconSprite = m_skillCollect.transform.FindChild(skillData.m_icon).GetComponent<PackedSprite>();
            PackedSprite lockedIconSprite = m_skillCollect.transform.FindChild("Locked").GetComponent<PackedSprite>();

            // The skill name travels with the button in ButtonStrParam, because the upper buttons
            // carry no index.
            equipButton.ButtonStrParam = skillName;

            if (isEquipped)
            {
                equipButton.controlIsEnabled = false;
                activeSprite.SetHideForScroll(false);
                if (iconSprite.GetUVs() != originalIconSprite.GetUVs())
                {
                    iconSprite.SetUVs(originalIconSprite.GetUVs());
                }

                text.SetHideForScroll(true);
                text.Text = DataTables.GetTextDataByID(69);
            }
            else
            {
                if (isLocked)
                {
                    equipButton.controlIsEnabled = false;
                    activeSprite.SetHideForScroll(true);
                    if (iconSprite.GetUVs() != originalIconSprite.GetUVs())
                    {
                        iconSprite.SetUVs(lockedIconSprite.GetUVs());
                    }


                    text.SetHideForScroll(false);
                    text.Text = DataTables.GetTextDataByID(15);
                }
                else
                {
                    equipButton.controlIsEnabled = true;
                    activeSprite.SetHideForScroll(true);
                    if (iconSprite.GetUVs() != originalIconSprite.GetUVs())
                    {
                        iconSprite.SetUVs(originalIconSprite.GetUVs());
                    }
                    
                    text.SetHideForScroll(true);
                }
            }
        }
    }

	/// <summary>
	/// Builds the turret screen. It sets the title and wave texts, stretches the right background
	/// to the screen, lists turret types on the left, and places three position slots over the
	/// background at fixed fractions of its size. Everything after the icon holder needs
	/// FacilitiesManager.Active; without it, neither list is built.
	/// </summary>
	void InitSelectFacilities()
	{
		// m_selectPosList holds the placed slot objects in position order. UpdateSelectFacilities
		// and SetSelectFacilitiesActiveButton use the list index as the position index.
		m_selectPosList = new List<GameObject>();
		m_selectFacilitiesPanel = m_selectFacilities.GetComponent<UIPanel>();
        SimpleSprite backGround = m_selectFacilities.transform.FindChild("RIGHT_BG").GetComponent<SimpleSprite>();
		EZScreenPlacement ezPla = m_selectFacilities.transform.FindChild("RIGHT_BG").GetComponent<EZScreenPlacement>();
        m_selectFacilitiesScrollList = m_SM_EquipFacilities.transform.FindChild("ScrollList").GetComponent<UIScrollList>();
		
		SpriteText title = m_shopPageTitleText.GetComponent<SpriteText>();
        SpriteText level = m_WaveText.GetComponent<SpriteText>();
        title.Text = DataTables.GetTextDataByID(68);
        level.Text = DataTables.GetTextDataByID(42) + " " + DataCache.CurrentPlayerInfo.GetWaveLevel(); ;
		
        ChangeMapSelect( m_MapSelectState );

		// Grows the background by the smaller of the width and height gaps, adding the same amount
		// to both sides. For example, a 512x512 image on a 1280x720 screen gives gaps of 768 and
		// 208, so the image becomes 720x720.
		int newSizeX = (int)backGround.ImageSize.x;
		int newSizeY = (int)backGround.ImageSize.y;
		int offX = Screen.width - newSizeX;
		int offY = Screen.height - newSizeY;
		int offect = Mathf.Min(offX, offY);
		
        int pixelsizeX = (int)(backGround.ImageSize.x + offect);
		int pixelsizeY = (int)(backGround.ImageSize.y + offect);
		backGround.PixelSize = new Vector2(pixelsizeX, pixelsizeY);



        if (m_facilitiesIconCollect == null)
        {
            GameObject loadObj = Resources.Load("UI/SHOP/Icon_Turrets") as GameObject;
            m_facilitiesIconCollect = (GameObject)Instantiate(loadObj);
        }

        // The holder is kept inactive; it only serves as a source of icon UVs.
        m_facilitiesIconCollect.SetActive(false);

        // Init All Facilities list
        if (FacilitiesManager.Active != null)
        {
            GameObject loadObj = null;
            loadObj = Resources.Load("UI/SHOP/EquipList_Turret") as GameObject;
            
            // Type 0 is skipped, so at most types 1, 2 and 3 are listed. A type with no prefab or
            // no FacilitiesBase is left out.
            for (int i = 0; i < 4; i++)
            {
                if (i == 0)
                    continue;

                GameObject prefab = FacilitiesManager.Active.GetFacilitiesPerfab(i);

                if (prefab)
                {
                    FacilitiesBase fb = prefab.GetComponent<FacilitiesBase>();

                    if (fb)
                    {
                        GameObject newAssing = (GameObject)Instantiate(loadObj);

                        UpdateSelectFacilitiesButton(fb, newAssing);

                        m_selectFacilitiesScrollList.AddItem(newAssing);
                    }
                }
            }

            m_selectFacilitiesScrollList.ScrollToItem(0, 0f);


            Transform selectParent = m_selectFacilities.transform.FindChild("RIGHT_BG");

            loadObj = Resources.Load("UI/SHOP/EquipSlot_Turret") as GameObject;
            
            // Slot i is placed against the child named i under RIGHT_BG. If that child is missing,
            // the slot is neither positioned nor added to m_selectPosList.
            for (int i = 0; i < 3; i++)
            {
                GameObject newAssing = (GameObject)Instantiate(loadObj);

                Transform pos = selectParent.transform.FindChild(i.ToString());

                if (pos)
                {
                    FacilitiesBase fb = null;
                    // If the position's type has no prefab, fb stays null and the slot is drawn as
                    // empty.
                    int facilitiesType = DataCache.CurrentPlayerInfo.GetFacilitiesPosType(i);
                    GameObject prefab = FacilitiesManager.Active.GetFacilitiesPerfab(facilitiesType);

                    if (prefab)
                    {
                        fb = prefab.GetComponent<FacilitiesBase>();
                    }

                    UpdateSelectFacilitiesPosButton(fb, newAssing, i);

                    // Set sprite position
                    EZScreenPlacement selectFacilityPlace = newAssing.GetComponent<EZScreenPlacement>();
                    // Offsets are fractions of the stretched background, so the slots keep their
                    // place on it at any resolution. At 720x720 with truncating casts, slot 0 sits
                    // at (82, -72), slot 1 at (-14, 172) and slot 2 at (-86, -205).
                    int xOffect = 0;
                    int yOffect = 0;
                    switch (i)
                    {
                        case 0:
                            xOffect = (int)(pixelsizeX * 0.115f);
                            yOffect = (int)(-pixelsizeY * 0.10f);
                            break;
                        case 1:
                            xOffect = (int)(-pixelsizeX * 0.02f);
                            yOffect = (int)(pixelsizeY * 0.24f);
                            break;
                        case 2:
                            xOffect = (int)(-pixelsizeX * 0.12f);
                            yOffect = (int)(-pixelsizeY * 0.285f);
                            break;

                    }
                    
                    // The slot is parented next to the marker and placed relative to the marker's
                    // parent, at z -10 so it sits in front.
                    newAssing.transform.parent = pos.transform.parent;
                    selectFacilityPlace.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.OBJECT;
                    selectFacilityPlace.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.OBJECT;
                    selectFacilityPlace.relativeObject = pos.transform.parent;
                    selectFacilityPlace.PositionOnScreen(new Vector3(xOffect, yOffect, -10));

                    m_selectPosList.Add(newAssing);
                }
            }
            // Runs after all slots exist, because the highlight walks m_selectPosList.
            FindFacilitiesActiveButton();
        }
		
		
	}

    /// <summary>
    /// Slides the next-group panel in with BringInForward; HideGroupNextButton dismisses it
    /// forward. Both do nothing when the button is not assigned.
    /// </summary>
    void ShowGroupNextButton()
    {
        if (nextGroupButton)
        {
            UIPanel nextGroupButtonPanel = nextGroupButton.GetComponent<UIPanel>();
            nextGroupButtonPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        }
    }

    void HideGroupNextButton()
    {
        if (nextGroupButton)
        {
            UIPanel nextGroupButtonPanel = nextGroupButton.GetComponent<UIPanel>();
            nextGroupButtonPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
        }
    }

    /// <summary>
    /// Same pattern as the next-group pair, applied to the start-group panel.
    /// </summary>
    void ShowGroupStartButton()
    {
        if (startGroupButton)
        {
            UIPanel startGroupButtonPanel = startGroupButton.GetComponent<UIPanel>();
            startGroupButtonPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        }
    }

    void HideGroupStartButton()
    {
        if (startGroupButton)
        {
            UIPanel startGroupButtonPanel = startGroupButton.GetComponent<UIPanel>();
            startGroupButtonPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
        }
    }

    /// <summary>
    /// Deactivates the turret slots without destroying them, so ShowSelectmTurretSomething can
    /// bring them back as they were.
    /// </summary>
    void HideSelectmTurretSomething()
    {
        if(m_selectPosList != null)
        {
            foreach (GameObject go in m_selectPosList)
            {
                if (go)
                {
                    go.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// These four pairs toggle the shared title and wave objects without changing their text.
    /// </summary>
    void HideEquipConfigText()
    {
        m_shopPageTitleText.SetActive(false);
    }

    void ShowEquipConfigText()
    {
        m_shopPageTitleText.SetActive(true);
    }

    void HideWaveLevelText()
    {
        m_WaveText.SetActive(false);
    }

    void ShowWaveLevelText()
    {
        m_WaveText.SetActive(true);
    }

    /// <summary>
    /// Only the three listed map states change the wave text, and any other state leaves it as it
    /// was. The single map shows text 42 with the wave level, while the multi and mission maps show
    /// the fixed texts 372 and 422.
    /// </summary>
    void ChangeWaveLevelText()
    {
        SpriteText level = m_WaveText.GetComponent<SpriteText>();
        if (m_MapSelectState == MapSelectState.SINGLE_MAP_1)
        {
            level.Text = DataTables.GetTextDataByID(42) + " " + DataCache.CurrentPlayerInfo.GetWaveLevel();
        }
        else if (m_MapSelectState == MapSelectState.MULTI_MAP_1)
        {
            level.Text = DataTables.GetTextDataByID(372);
        }
        else if (m_MapSelectState == MapSelectState.MISSION_MAP_1)
        {
            level.Text = DataTables.GetTextDataByID(422);
        }
        
    }

    /// <summary>
    /// InitSelectSkill writes text 67 into the same title object, so the turret title 68 is set
    /// again here along with reactivating the slots.
    /// </summary>
    void ShowSelectmTurretSomething()
    {
        SpriteText title = m_shopPageTitleText.GetComponent<SpriteText>();
        title.Text = DataTables.GetTextDataByID(68);

        if (m_selectPosList != null)
        {
            foreach (GameObject go in m_selectPosList)
            {
                if (go)
                {
                    go.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Undoes InitSelectFacilities. It destroys the icon holder, clears the turret list and
    /// destroys each slot object. The list is copied to an array first and then cleared, so no
    /// destroyed objects remain referenced by it.
    /// </summary>
    void DelSelectFacilities()
    {
        Destroy(m_facilitiesIconCollect);

        if (m_selectFacilitiesScrollList)
        {
            m_selectFacilitiesScrollList.ClearList(true);
        }

        if (m_selectPosList != null)
        {
            GameObject[] posArray = m_selectPosList.ToArray();
            for (int i = 0; i < posArray.Length; i++)
            {
                Destroy(posArray[i]);
            }
            m_selectPosList.Clear();
        }
    }

    /// <summary>
    /// Highlights the first position that holds a turret (type other than -1). For example, types
    /// -1, 2, -1 give index 1, and with no turret placed it falls back to 0.
    /// </summary>
    void FindFacilitiesActiveButton()
    {
        int hightLightIndex = 0;
        for (int i = 0; i < 3; i++)
        {
            int facilitiesType = DataCache.CurrentPlayerInfo.GetFacilitiesPosType(i);

            if (facilitiesType != -1)
            {
                hightLightIndex = i;
                break;
            }
        }
        SetSelectFacilitiesActiveButton(hightLightIndex);
    }

    /// <summary>
    /// Refreshes both turret panels in place. Left items are looked up again by the type that
    /// UpdateSelectFacilitiesButton stored in their Button's ButtonParam. Right slots use list
    /// index i as the position index.
    /// </summary>
    void UpdateSelectFacilities()
    {
        // Update left Scroll list
        for (int i = 0; i < m_selectFacilitiesScrollList.Count; i++)
        {
            IUIListObject item = m_selectFacilitiesScrollList.GetItem(i);
            if (item != null)
            {
                UIButton button = item.transform.FindChild("Button").GetComponent<UIButton>();
                GameObject prefab = FacilitiesManager.Active.GetFacilitiesPerfab(button.ButtonParam);
                if (prefab)
                {
                    FacilitiesBase fb = prefab.GetComponent<FacilitiesBase>();

                    if (fb)
                    {
                        UpdateSelectFacilitiesButton(fb, item.gameObject);
                    }
                }
            }
        }
        // Re-lays out the left list after icons and selection marks may have changed.
        m_selectFacilitiesScrollList.PositionItems();

        // Update right 3 block
        for (int i = 0; i < m_selectPosList.Count; i++)
        {
            GameObject pos = m_selectPosList[i];

            if (pos)
            {
                FacilitiesBase fb = null;
                int facilitiesType = DataCache.CurrentPlayerInfo.GetFacilitiesPosType(i);
                GameObject prefab = FacilitiesManager.Active.GetFacilitiesPerfab(facilitiesType);

                if (prefab)
                {
                    fb = prefab.GetComponent<FacilitiesBase>();
                }
                UpdateSelectFacilitiesPosButton(fb, pos, i);
            }
        }
    }

    /// <summary>
    /// Only indices 0 to 2 are accepted; any other index is ignored and the current index stays as
    /// it was. Each slot then swaps its Active and NoActive sprites by comparing its Button
    /// ButtonParam, set to the position by UpdateSelectFacilitiesPosButton.
    /// </summary>
    void SetSelectFacilitiesActiveButton(int index)
    {
        if ((index >= 0) && (index < 3))
        {
            m_CurSelectFacilitiesIndex = index;

            for (int i = 0; i < m_selectPosList.Count; i++)
            {
                GameObject go = m_selectPosList[i];
                if (go != null)
                {
                    UIButton button = go.transform.FindChild("Button").GetComponent<UIButton>();
                    PackedSprite activeSprite = go.transform.FindChild("Active").GetComponent<PackedSprite>();
                    PackedSprite noactiveSprite = go.transform.FindChild("NoActive").GetComponent<PackedSprite>();

                    if (button.ButtonParam == m_CurSelectFacilitiesIndex)
                    {
                        activeSprite.Hide(false);
                        noactiveSprite.Hide(true);
                    }
                    else
                    {
                        activeSprite.Hide(true);
                        noactiveSprite.Hide(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Gives a turret button one of three looks. Locked when unlockLevel exceeds the wave level:
    /// icon from the holder child Unlock, no Selected mark, disabled. Equipped: real icon with
    /// Selected shown. Otherwise: real icon without the mark. Locked is tested first, so a locked
    /// type never shows as equipped.
    /// </summary>
    void UpdateSelectFacilitiesButton(FacilitiesBase script, GameObject go)
    {
        if ((script == null) || (go == null))
        {
            return;
        }

        bool isLocked = false;
        if (script.unlockLevel > DataCache.CurrentPlayerInfo.GetWaveLevel())
        {
            isLocked = true;
        }

		bool isEquipped = DataCache.CurrentPlayerInfo.IsFacilitiesEquip((int)script.m_type);

        UIButton button = go.transform.FindChild("Button").GetComponent<UIButton>();
        PackedSprite iconSprite = go.transform.FindChild("Icon").GetComponent<PackedSprite>();
        PackedSprite originalIconSprite = m_facilitiesIconCollect.transform.FindChild(script.iconName).GetComponent<PackedSprite>();
        PackedSprite lockedIconSprite = m_facilitiesIconCollect.transform.FindChild("Unlock").GetComponent<PackedSprite>();
		PackedSprite activeSprite = go.transform.FindChild("Selected").GetComponent<PackedSprite>();
        
        // The turret type number goes into ButtonParam; UpdateSelectFacilities reads it back to
        // find the prefab.
        button.ButtonParam = (int)script.m_type;

        if (isLocked)
        {
            if (iconSprite.GetUVs() != lockedIconSprite.GetUVs())
            {
                iconSprite.SetUVs(lockedIconSprite.GetUVs());
            }
            activeSprite.SetHideForScroll(true);
            button.controlIsEnabled = false;
        }
		else if(isEquipped)
		{
            if (iconSprite.GetUVs() != originalIconSprite.GetUVs())
            {
                iconSprite.SetUVs(originalIconSprite.GetUVs());
            }
            activeSprite.SetHideForScroll(false);
			button.controlIsEnabled = true;
		}
        else
        {
            if (iconSprite.GetUVs() != originalIconSprite.GetUVs())
            {
                iconSprite.SetUVs(originalIconSprite.GetUVs());
            }
            activeSprite.SetHideForScroll(true);
            button.controlIsEnabled = true;
        }
    }

    /// <summary>
    /// A null script means an empty position: the icon and cancel button are hidden and NoActive is
    /// shown. Otherwise the turret icon and cancel button are shown, and the highlight follows
    /// m_CurSelectFacilitiesIndex so a refresh keeps the selected slot lit.
    /// </summary>
    void UpdateSelectFacilitiesPosButton(FacilitiesBase script, GameObject go, int posType)
    {
        UIButton button = go.transform.FindChild("Button").GetComponent<UIButton>();
		UIButton cancelButton = go.transform.FindChild("CancelButton").GetComponent<UIButton>();
		PackedSprite activeSprite = go.transform.FindChild("Active").GetComponent<PackedSprite>();
		PackedSprite noActiveSprite = go.transform.FindChild("NoActive").GetComponent<PackedSprite>();
		PackedSprite iconSprite = go.transform.FindChild("Icon").GetComponent<PackedSprite>();
       
        button.ButtonParam = posType;
		cancelButton.ButtonParam = posType;
		
		if(script == null)
		{
			iconSprite.Hide(true);
			activeSprite.Hide(true);
			noActiveSprite.Hide(false);
			cancelButton.Hide(true);
		}
		else
		{
            PackedSprite originalIconSprite = m_facilitiesIconCollect.transform.FindChild(script.iconName).GetComponent<PackedSprite>();
            if (iconSprite.GetUVs() != originalIconSprite.GetUVs())
            {
                iconSprite.SetUVs(originalIconSprite.GetUVs());
            }
			
			iconSprite.Hide(false);
			if(m_CurSelectFacilitiesIndex == posType)
			{
				activeSprite.Hide(false);
				noActiveSprite.Hide(true);
			}
			else
			{
				activeSprite.Hide(true);
				noActiveSprite.Hide(false);
			}
			cancelButton.Hide(false);
		}
    }

    /// <summary>
    /// The skill sub-menu starts out inactive.
    /// </summary>
    void InitSkillSubmenu()
    {
        m_skillSubMenu.SetActive(false);
    }
}
