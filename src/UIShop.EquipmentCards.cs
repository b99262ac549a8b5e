/*
 * Builds and refreshes the shop's equipment cards and bank panel for UIShop. UpdateEquipmentButton
 * fills a level-up/replace card from the character's current upgrade data. UpdateEquipButton and
 * UpdateEquipItem decide which price, buy, equip, lock and new widgets show from the player's
 * ownership status. CreateItemObject lays cloned card prefabs out in centred rows. Card icons are
 * copied from the m_weaponCollect and m_outfitsCollect collections, which DelWeapon destroys. For
 * the bank, m_bankList must be allocated and filled by InitBankListStruct before GetBankItemList
 * filters it into tabs, and Gacha checks free or paid eligibility before sending a network
 * request.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class UIShop : MonoBehaviour
{
    /// <summary>
    /// Refreshes one level-up/replace card for equipment name of SelectCharacterType. Both buttons
    /// call a method of this class by its string name, ShowEquipmentLevelUp or
    /// ShowEquipmentReplace, with name as the string parameter, so renaming those methods breaks
    /// the buttons without a compile error. isCreate should be true only on the first fill of a
    /// newly cloned card, because the collider resize below multiplies the current size and would
    /// compound if repeated.
    /// </summary>
    private void UpdateEquipmentButton(GameObject go, string name, bool isCreate)
    {
        go.transform.FindChild("LevelUpText").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(801);
        UIButton levelUpButton = go.transform.FindChild("ButtonLevelUp").GetComponent<UIButton>();
        levelUpButton.scriptWithMethodToInvoke = this;
        levelUpButton.methodToInvoke = "ShowEquipmentLevelUp";
        levelUpButton.strParam = name;

        go.transform.FindChild("EquipText").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(612);
        UIButton equipButton = go.transform.FindChild("ButtonEquip").GetComponent<UIButton>();
        equipButton.scriptWithMethodToInvoke = this;
        equipButton.methodToInvoke = "ShowEquipmentReplace";
        equipButton.strParam = name;

        // One-time setup scales every leaf by 1.4, then resizes the background collider against
        // screen height so the touch area follows the scaled art.
        if (isCreate)
        {
            Global.ScaleAllLeavesToFitScreen(go.transform, 1.4f);

            UIButton background = go.transform.FindChild("Button").GetComponent<UIButton>();
            BoxCollider eventArea = background.GetComponent<BoxCollider>();
            if (eventArea != null)
            {
                // Reference height is 640 at or below 800 pixels and 800 above. At height 480 the
                // factor is 640/480, so a 100-wide box grows to about 133. At 1080 the factor is
                // 800/1080, so it shrinks to about 74. Heights of exactly 640 or 800 leave it
                // unchanged. The z size is kept, and the division is in float because size.x is
                // float.
                if (Screen.height <= 800)
                {
                    eventArea.size = new Vector3(eventArea.size.x * 640 / Screen.height, eventArea.size.y * 640 / Screen.height, eventArea.size.z);
                }
                else
                {
                    eventArea.size = new Vector3(eventArea.size.x * 800 / Screen.height, eventArea.size.y * 800 / Screen.height, eventArea.size.z);
                }
            }
        }

        Actor.EquipEnum equipType = Global.GetEquipTypeWithName(name);


        // Any type other than Weapon is treated as an outfit, which chooses m_outfitsCollect as
        // the icon source below.
        bool IsWeapon = (equipType == Actor.EquipEnum.Weapon);

        // This is the character's current upgrade-level entry for the item. When it is null, the
        // icon, badges, stars, name and level text are all left as they were, and only the button
        // wiring above is refreshed.
        UpgradableEquipmentData weaponData =  Global.GetCurrentUpgradableEquipmentData(SelectCharacterType, name);
        if (weaponData != null)
        {
            if (IsWeapon == true)
            {
                // The icon is copied by taking both material and UVs from the matching sprite in
                // the collection, found by m_icon. The collection must still exist when this runs,
                // so a card refresh after DelWeapon fails here.
                PackedSprite weapon = go.transform.FindChild("Icon").GetComponent<PackedSprite>();
                PackedSprite icon = m_weaponCollect.transform.FindChild(weaponData.m_icon).GetComponent<PackedSprite>();

                weapon.GetComponent<MeshRenderer>().material = icon.GetComponent<MeshRenderer>().material;
                weapon.SetUVs(icon.GetUVs());
            }
            else
            {
                PackedSprite weapon = go.transform.FindChild("Icon").GetComponent<PackedSprite>();
                PackedSprite icon = m_outfitsCollect.transform.FindChild(weaponData.m_icon).GetComponent<PackedSprite>();

                weapon.GetComponent<MeshRenderer>().material = icon.GetComponent<MeshRenderer>().material;
                weapon.SetUVs(icon.GetUVs());
            }

            GameObject levelUpBadge = go.transform.FindChild("LevelUpBadge").gameObject;
            // Both badges are recomputed on every refresh, so a badge that no longer applies is
            // turned off again. LevelUpBadge follows CanAffordUpgradeEquipment, and EquipBadge
            // follows HasBetterGear.
            if (Global.CanAffordUpgradeEquipment(name))
            {
                levelUpBadge.SetActive(true);
            }
            else
            {
                levelUpBadge.SetActive(false);
            }

            GameObject equipBadge = go.transform.FindChild("EquipBadge").gameObject;
            if (Global.HasBetterGear(name))
            {
                equipBadge.SetActive(true);
            }
            else
            {
                equipBadge.SetActive(false);
            }

            // Children Stars/Star1 up to Star{EquipmentMaxRank} must all exist, or GetComponent on
            // the missing child throws. Stars above m_rank are hidden. Shown stars are centred
            // with x = (1 - rank) * 27 / 2 + (i - 1) * 27: rank 3 gives -27, 0 and 27; rank 2
            // gives -13.5 and 13.5; rank 1 sits at 0.
            for (int i = 1; i <= Global.EquipmentMaxRank; ++i)
            {
                bool show = (i <= weaponData.m_rank);
                EZScreenPlacement star = go.transform.FindChild("Stars/Star" + i).GetComponent<EZScreenPlacement>();
                float length = 27;
                star.gameObject.SetActive(show);
                if (show == true)
                {
                    star.PositionOnScreen(new Vector3((1 - weaponData.m_rank) * length / 2 + (i - 1) * length, 0.0f, -5));
                }
            }

            SpriteText weaponName = go.transform.FindChild("Name").GetComponent<SpriteText>();
            // The quality colour prefix comes first so that it colours the localized name that
            // follows it.
            weaponName.Text = Global.GetColorViaQuality(weaponData.m_quality) + DataTables.GetTextDataByID(weaponData.m_name);

            SpriteText attributeText = go.transform.FindChild("AttributeText").GetComponent<SpriteText>();
            // The level line is text 93, a space, then m_level.
            attributeText.Text = DataTables.GetTextDataByID(93) + " " + weaponData.m_level;
        }
    }

    /// <summary>
    /// Returns the number of standard items per row: scroll width divided by one item width,
    /// truncated to an int. For example, 600 over 174 gives 3. It never returns less than 1, so a
    /// list narrower than one item still gets a single slot.
    /// </summary>
    private int CountMaxContainItemNum()
    {
        int maxNum = (int)(m_ShopPanleScrollistWidth / m_ShopPanelScrollListItemWidth);
        if (maxNum <= 0)
        {
            maxNum = 1;
        }

        return maxNum;
    }

    /// <summary>
    /// Returns the number of equipment cards per row, where a card is 360 units times the
    /// screen-fit scale capped at 1.4, truncated. Width 1200 at scale 1.0 gives 1200 / 360 = 3, and
    /// at scale 2.0 the cap gives 1200 / 504 = 2. CreateItemObject's wide mode uses the same scaled
    /// width, so the two formulas must change together or cards overlap or leave gaps. The result
    /// is clamped to at least 1.
    /// </summary>
    private int CountEquipmentMaxContainItemNum()
    {
        int maxNum = m_ShopPanleScrollistWidth / (int)(360 * Mathf.Min(Global.GetScaleXForFitScreen(m_connectingTime),1.4f));
        if (maxNum <= 0)
        {
            maxNum = 1;
        }

        return maxNum;
    }

    /// <summary>
    /// Builds one row: a new container with UIListItemContainer and EZScreenPlacement, holding up
    /// to maxNum clones of resObj. ItemContainer and list are replaced by new objects, not appended
    /// to. leavingNum is a running count of items still to place and drops by one per placed clone,
    /// so repeated calls can share one total across rows. If resObj is null, it logs and returns
    /// with all refs untouched. A clone without EZScreenPlacement is neither parented nor counted.
    /// </summary>
    private void CreateItemObject(ref GameObject ItemContainer,
                                  ref List<GameObject> list,
                                  GameObject resObj,
                                  ref int leavingNum,
                                  int maxNum,
                                  bool wide = false)
    {
        if (resObj == null)
        {
            Debug.LogError("GetItemObject:resObj == null");
            return;
        }

        // This is half the slot spacing. Normal items use 87, so slots are 174 apart. Wide mode
        // uses half the capped scaled card width from CountEquipmentMaxContainItemNum, which is
        // 180 at scale 1.0.
        int nItemWidth = 87;
        if (wide == true)
        {
            nItemWidth = (int)(360 * Mathf.Min(Global.GetScaleXForFitScreen(m_connectingTime), 1.4f)) / 2;
        }

        ItemContainer = new GameObject("ItemContailner");
        ItemContainer.AddComponent("UIListItemContainer");
        ItemContainer.AddComponent("EZScreenPlacement");

        // The container itself uses no alignment, so it can be positioned freely, and the clones
        // below are placed relative to it.
        ItemContainer.GetComponent<EZScreenPlacement>().relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.NONE;
        ItemContainer.GetComponent<EZScreenPlacement>().relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.NONE;

        //generate some itemcontainer
        UIListItemContainer itemContainerualiscript = ItemContainer.GetComponent<UIListItemContainer>();

        // The edge limits default to plus and minus 100. In wide mode they scale by the same
        // capped factor as wide cards, for example plus and minus 140 at the 1.4 cap.
        itemContainerualiscript.IsNeedControlEdge = true;
        itemContainerualiscript.ControlEdgeTopY = 100;
        itemContainerualiscript.ControlEdgeBottomY = -100;

        if (wide == true)
        {
            itemContainerualiscript.ControlEdgeTopY = (int)(100 * Mathf.Min(Global.GetScaleXForFitScreen(m_connectingTime), 1.4f));
            itemContainerualiscript.ControlEdgeBottomY = (int)(-100 * Mathf.Min(Global.GetScaleXForFitScreen(m_connectingTime), 1.4f));
        }

        list = new List<GameObject>();
        for (int i = 0; i < maxNum; i++)
        {
            // Stops once the running total is used up, so the last row can hold fewer than maxNum
            // items.
            if (leavingNum <= 0)
            {
                break;
            }

            GameObject resClone = Object.Instantiate(resObj) as GameObject;
            if (resClone)
            {
                EZScreenPlacement resCloneScreenPla = resClone.GetComponent<EZScreenPlacement>();
                if (resCloneScreenPla)
                {
                    resClone.transform.parent = ItemContainer.transform;

                    resCloneScreenPla.relativeObject = ItemContainer.transform;
                    resCloneScreenPla.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.OBJECT;
                    resCloneScreenPla.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.OBJECT;


                    // Slot x is centred for a full row: (2i + 1 - maxNum) * nItemWidth. With
                    // maxNum 3 and width 87 the slots are -174, 0 and 174, and with maxNum 2 they
                    // are -87 and 87. Because the formula uses maxNum rather than the number
                    // actually placed, a short last row keeps the left-hand slot positions instead
                    // of re-centring.
                    float x = (i * 2 + 1 - maxNum) * nItemWidth;
                    resCloneScreenPla.PositionOnScreen(new Vector3(x, 0.0f, 0.0f));

                    list.Add(resClone);
                    leavingNum--;
                }
            }
        }

    }

    /// <summary>
    /// Destroys both icon collections and clears the weapon scroll list. UpdateEquipmentButton
    /// reads icons from these collections, so it cannot refresh cards again until they are
    /// recreated.
    /// </summary>
    void DelWeapon()
    {
        Object.Destroy(m_weaponCollect);
        Object.Destroy(m_outfitsCollect);
        if (m_weaponScroll)
        {
            m_weaponScroll.ClearList(true);
        }
    }

    /// <summary>
    /// Refreshes a shop card for buying or equipping equipName. The item's base upgrade entry (ids
    /// 1, 1) supplies the unlock level, icon, sale order and price. The card's state follows the
    /// player's status: equipped or prepared shows the equipped marker, owned shows the equip
    /// button, not yet unlocked shows the lock text, and otherwise the price and, when listed, the
    /// new tag. Each widget's visibility is collected in a flag and applied once at the end.
    /// Returns without changes if go or iconCollect is null.
    /// </summary>
    private void UpdateEquipButton(GameObject go, string equipName, Actor.EquipEnum equipType, GameObject iconCollect)
    {
        if (null == go || iconCollect == null)
        {
            return;
        }

        short uniqueIdInLevel = DataCache.GetPrefabIndexFromStr(equipName);

        UpgradableEquipmentData equipmentData = null;
        if (equipType == Actor.EquipEnum.Weapon)
        {
            equipmentData = DataTables.GetUpgradableWeaponData(uniqueIdInLevel, 1, 1);
        }
        else
        {
            equipmentData = DataTables.GetUpgradableOutfitData(uniqueIdInLevel, 1, 1);
        }

        // canBuy is true once the wave level reaches the unlock level or IsOwned accepts the
        // status. For example, unlock level 5 at wave 4 stays locked unless the item is already
        // owned.
        bool canBuy = false;
        int currentLevel = DataCache.CurrentPlayerInfo.GetWaveLevel();

        PlayerInfo.EquipmentStatus equipStatus = DataCache.CurrentPlayerInfo.GetEquipStatus(equipName);
        //buy
        if (equipmentData.m_unlockLevel <= currentLevel || Global.IsOwned(equipStatus))
        {
            canBuy = true;
        }

        //not buy part
        //text
        SpriteText attributeText = go.transform.FindChild("Attribute/Text").GetComponent<SpriteText>();
        // isGadget starts true, which keeps gadgetMark hidden. It becomes false only when the
        // character has a component id above -1 for this weapon, or for this armor category and
        // name. The equipped or prepared branch sets it back to true, so the mark never shows on
        // those cards.
        bool isGadget = true;
        if (equipType == Actor.EquipEnum.Weapon)
        {
            // A weapon shows a space plus its current attack power, and an outfit shows "+" plus
            // its hit points.
            attributeText.Text = " " + Global.GetWeaponCurrentAttackPower(SelectCharacterType, equipName);
            int wc = DataCache.CurrentPlayerInfo.GetWeaponComponent(SelectCharacterType, equipName);
            if (wc > -1)
            {
                isGadget = false;
            }
        }
        else
        {
            attributeText.Text = "+" + Global.GetOutfitCurrentHitpoint(SelectCharacterType, equipName);
            Armor.Category aCategory = Global.GetArmorCategoryByName(equipName);
            if (DataCache.CurrentPlayerInfo.GetArmorComponent(SelectCharacterType, aCategory, equipName) > -1)
            {
                isGadget = false;
            }
        }

        //coin
        GameObject silicon = go.transform.FindChild("ButtonCoins").gameObject;
        GameObject gem = go.transform.FindChild("ButtonRocks").gameObject;
        //coin
        SpriteText gemText = gem.transform.FindChild("Text").GetComponent<SpriteText>();
        SpriteText siliconText = silicon.transform.FindChild("Text").GetComponent<SpriteText>();
        PackedSprite siliconIcon = silicon.GetComponent<PackedSprite>();
        PackedSprite gemIcon = gem.GetComponent<PackedSprite>();
        PackedSprite siliconBG = silicon.transform.FindChild("ButtonBG").GetComponent<PackedSprite>();
        PackedSprite gemBG = gem.transform.FindChild("ButtonBG").GetComponent<PackedSprite>();
        // As applied at the end, coinHide controls the gem widgets and rockHide controls the
        // silicon widgets. Every hide flag starts true, so only the chosen branch below reveals
        // anything.
        bool coinHide = true;
        bool rockHide = true;

        GameObject buyButton = go.transform.FindChild("ButtonEquip").gameObject;
        PackedSprite buyButtonBG = buyButton.GetComponent<PackedSprite>();
        SpriteText buyButtonText = go.transform.FindChild("ButtonEquip/Text").GetComponent<SpriteText>();
        bool buyButtonHide = true;

        GameObject equipButton = go.transform.FindChild("ButtonEquipped").gameObject;
        SpriteText equipButtonText = equipButton.GetComponent<SpriteText>();
        PackedSprite checkMark = equipButton.transform.FindChild("CheckMark").GetComponent<PackedSprite>();
        PackedSprite equipButtonBG = equipButton.transform.FindChild("EquippedBG").GetComponent<PackedSprite>();
        bool equipButtonHide = true;

        PackedSprite ownMark = go.transform.FindChild("OwnMark").GetComponent<PackedSprite>();
        PackedSprite gadgetMark = go.transform.FindChild("GadgetMark").GetComponent<PackedSprite>();

        //Icon
        PackedSprite icon = go.transform.FindChild("Icon").GetComponent<PackedSprite>();

        //New
        SpriteText newText = go.transform.FindChild("Text_New").GetComponent<SpriteText>();

        SpriteText lockText = go.transform.FindChild("Text_Locked").GetComponent<SpriteText>();
        SpriteText countDownText = go.transform.FindChild("CountDown").GetComponent<SpriteText>();

        newText.Text = DataTables.GetTextDataByID(44);

        // newShow, lockShow and countDownShow are passed straight to SetHideForScroll, so true
        // means hidden. countDownShow is never changed, so the countdown always stays hidden.
        bool newShow = true;
        bool lockShow = true;
        bool countDownShow = true;

        // Only UVs are copied here, not the material as UpdateEquipmentButton does, so the card's
        // material must already match iconCollect's atlas.
        PackedSprite temIcon = iconCollect.transform.FindChild(equipmentData.m_icon).GetComponent<PackedSprite>();

        //Icon
        icon.SetUVs(temIcon.GetUVs());

        SpriteText resultString = null;
        Transform temTrans = go.transform.FindChild("Text_Off");
        if (temTrans)
        {
            resultString = temTrans.GetComponent<SpriteText>();
        }
        // Text_Off is optional on this card. When present, it shows text 295 for items with a
        // negative m_order and is hidden otherwise.
        if (resultString)
        {
            if (equipmentData.m_order < 0)
            {
                resultString.SetHideForScroll(false);
                resultString.Text = DataTables.GetTextDataByID(295);
            }
            else
            {
                resultString.SetHideForScroll(true);
            }
        }

        // The status branches are exclusive and checked in this order: equipped or prepared,
        // owned, locked, buyable. The equipped branch reads the character's current upgrade entry.
        // A non-null entry whose m_nextDataId is 0 gets text 7, and every other case, including a
        // null entry, gets text 14.
        if (equipStatus == PlayerInfo.EquipmentStatus.Equipped ||
            equipStatus == PlayerInfo.EquipmentStatus.Prepared)
        {
            UpgradableEquipmentData tmpEquipmentData = null;
            if (equipType == Actor.EquipEnum.Weapon)
            {
                int upgradableLevelId = DataCache.CurrentPlayerInfo.GetWeaponUpgradableLevelId(SelectCharacterType, equipName);
                tmpEquipmentData = DataTables.GetUpgradableWeaponData(upgradableLevelId);
            }
            else
            {
                int upgradableLevelId = DataCache.CurrentPlayerInfo.GetOutfitUpgradableLevelId(SelectCharacterType, equipName);
                tmpEquipmentData = DataTables.GetUpgradableOutfitData(upgradableLevelId);
            }

            if (tmpEquipmentData != null && tmpEquipmentData.m_nextDataId == 0)
            {
                equipButtonText.Text = DataTables.GetTextDataByID(7);
            }
            else
            {
                equipButtonText.Text = DataTables.GetTextDataByID(14);
            }

            coinHide = true;
            rockHide = true;
            buyButtonHide = true;
            equipButtonHide = false;
            isGadget = true;
        }
        else if (equipStatus == PlayerInfo.EquipmentStatus.Owned)
        {
            // An owned item shows only the buy/equip button with text 13. Both prices stay hidden.
            buyButtonText.Text = DataTables.GetTextDataByID(13);
            coinHide = true;
            rockHide = true;
            buyButtonHide = false;
            equipButtonHide = true;
        }
        else if (canBuy == false)
        {
            // The locked state shows lock text 15 and keeps the new tag hidden, since newShow
            // stays true.
            lockText.Text = DataTables.GetTextDataByID(15);
            newText.Text = DataTables.GetTextDataByID(44);
            coinHide = true;
            rockHide = true;
            buyButtonHide = true;
            equipButtonHide = true;
            newShow = true;
            lockShow = false;
        }
        else
        {
            //New

            List<string> newList = null;
            if (equipType == Actor.EquipEnum.Weapon)
            {
                newList = DataCache.CurrentPlayerInfo.GetNewWeapon(UICharacterSelect.SelectCharacterType);
            }
            else
            {
                newList = DataCache.CurrentPlayerInfo.GetNewOutfit(UICharacterSelect.SelectCharacterType);
            }

            // In the buyable state, the new tag is revealed only when the character's new-weapon
            // or new-outfit list contains equipName. A null list leaves it hidden.
            if (newList != null && newList.Contains(equipName))
            {
                newShow = false;
            }

            //Price
            if (equipmentData.m_hardCurrency > 0)
            {
                // A positive m_hardCurrency shows that value on the gem button and hides silicon.
                // Otherwise the soft price goes on the silicon button and the gem widgets stay
                // hidden. For example, hard 0 and soft 500 shows 500 on silicon.
                gemText.Text = equipmentData.m_hardCurrency.ToString();
                coinHide = false;
                rockHide = true;
            }
            else
            {
                siliconText.Text = equipmentData.m_softCurrency.ToString();
                coinHide = true;
                rockHide = false;
            }

            buyButtonHide = true;
            equipButtonHide = true;
        }

        //hide
        //silicon
        siliconText.SetHideForScroll(rockHide);
        siliconIcon.SetHideForScroll(rockHide);
        siliconBG.SetHideForScroll(rockHide);

        //gem
        gemText.SetHideForScroll(coinHide);
        gemIcon.SetHideForScroll(coinHide);
        gemBG.SetHideForScroll(coinHide);

        //buy
        buyButtonBG.SetHideForScroll(buyButtonHide);
        buyButtonText.SetHideForScroll(buyButtonHide);

        //own
        ownMark.SetHideForScroll(true);

        //gedget
        gadgetMark.SetHideForScroll(isGadget);

        //equip
        equipButtonText.SetHideForScroll(equipButtonHide);
        checkMark.SetHideForScroll(equipButtonHide);
        equipButtonBG.SetHideForScroll(equipButtonHide);

        //lock
        lockText.SetHideForScroll(lockShow);

        //new 
        newText.SetHideForScroll(newShow);

        countDownText.SetHideForScroll(countDownShow);
    }

    //just update the showing the buttons, will not do the buy something things
    private void UpdateEquipItem(GameObject go, string equipName)
    {
        // Refreshes an alternative card layout with equip, equipped, lock and preview buttons plus
        // own and equip indicators, and returns at once for a null go. Unlike UpdateEquipButton,
        // it derives the equip type from the name and uses no icon collection. Every change pairs
        // Hide with IsNeedAlwayHide. When revealing, the flag is cleared before Hide(false), and
        // when hiding it is set after Hide(true).
        if (null == go)
        {
            return;
        }

        bool canBuy = false;
        short uniqueIdInLevel = DataCache.GetPrefabIndexFromStr(equipName);

        UpgradableEquipmentData equipmentData = null;
        Actor.EquipEnum equipType = Global.GetEquipTypeWithName(equipName);
        if (equipType == Actor.EquipEnum.Weapon)
        {
            equipmentData = DataTables.GetUpgradableWeaponData(uniqueIdInLevel, 1, 1);
        }
        else
        {
            equipmentData = DataTables.GetUpgradableOutfitData(uniqueIdInLevel, 1, 1);
        }

        PlayerInfo.EquipmentStatus equipStatus = DataCache.CurrentPlayerInfo.GetEquipStatus((equipName));
        int currentLevel = DataCache.CurrentPlayerInfo.GetWaveLevel();
        // The canBuy rule is the same as in UpdateEquipButton: the unlock level has been reached,
        // or IsOwned accepts the status.
        if (equipmentData.m_unlockLevel <= currentLevel || Global.IsOwned(equipStatus))
        {
            canBuy = true;
        }

        UIButton equipBtn = go.transform.FindChild("EquipButton").GetComponent<UIButton>();
        SpriteText equipTxt = go.transform.FindChild("EquipButtonText").GetComponent<SpriteText>();

        UIButton equippedBtn = go.transform.FindChild("EquipedButton").GetComponent<UIButton>();
        SpriteText equippedTxt = go.transform.FindChild("EquipedButtonText").GetComponent<SpriteText>();

        UIButton lockBtn = go.transform.FindChild("LockButton").GetComponent<UIButton>();
        SpriteText lockTxt = go.transform.FindChild("LockButtonText").GetComponent<SpriteText>();

        UIButton prevBtn = go.transform.FindChild("PreviewButton").GetComponent<UIButton>();
        SpriteText prevTxt = go.transform.FindChild("PrevieButtonText").GetComponent<SpriteText>();

        PackedSprite ownIcon = go.transform.FindChild("OwnIcon").GetComponent<PackedSprite>();
        PackedSprite euipIcon = go.transform.FindChild("EquipIcon").GetComponent<PackedSprite>();
        PackedSprite ownEffect = go.transform.FindChild("OwnEffect").GetComponent<PackedSprite>();
        SpriteText ownEffectText = go.transform.FindChild("OwnEffectText").GetComponent<SpriteText>();

        PackedSprite hardIcon = go.transform.FindChild("HardMoneyIcon").GetComponent<PackedSprite>();
        PackedSprite softIcon = go.transform.FindChild("MoneyIcon").GetComponent<PackedSprite>();

        SpriteText describeText = go.transform.FindChild("DescribeText").GetComponent<SpriteText>();

        // All four own and equip indicators start hidden and pinned hidden. The status branches
        // below release only the ones they need.
        ownIcon.Hide(true);
        ownIcon.IsNeedAlwayHide = true;
        euipIcon.Hide(true);
        euipIcon.IsNeedAlwayHide = true;
        ownEffect.Hide(true);
        ownEffect.IsNeedAlwayHide = true;
        ownEffectText.Hide(true);
        ownEffectText.IsNeedAlwayHide = true;
        // Status visuals apply only when canBuy is true. Otherwise the indicators stay pinned
        // hidden and the describe text is not touched.
        if (canBuy == true)
        {
            if (equipStatus == PlayerInfo.EquipmentStatus.Equipped ||
                equipStatus == PlayerInfo.EquipmentStatus.Prepared)
            {
                // For equipped or prepared items, the equip icon's pin is cleared, both money
                // icons are hidden and pinned, and the describe text and own effect are shown.
                euipIcon.IsNeedAlwayHide = false;

                hardIcon.IsNeedAlwayHide = true;
                hardIcon.Hide(true);
                softIcon.IsNeedAlwayHide = true;
                softIcon.Hide(true);

                describeText.SetHideForScroll(false);

                ownEffect.SetHideForScroll(false);
            }
            else if (equipStatus == PlayerInfo.EquipmentStatus.Owned)
            {
                // For owned items, the own icon and effect text are shown while the own effect
                // itself is hidden, and both money icons are hidden and pinned.
                ownIcon.IsNeedAlwayHide = false;
                ownIcon.Hide(false);
                ownEffect.SetHideForScroll(true);
                ownEffectText.IsNeedAlwayHide = false;
                ownEffectText.Hide(false);

                hardIcon.IsNeedAlwayHide = true;
                hardIcon.Hide(true);
                softIcon.IsNeedAlwayHide = true;
                softIcon.Hide(true);

                describeText.SetHideForScroll(false);
            }
            else
            {
                describeText.SetHideForScroll(false);
            }
            
        }


        //Decide Which button is shown/change the position
        switch (equipStatus)
        {
            // Exactly one button with its text is left visible. Equipped or prepared shows
            // equipped, owned shows equip, and any other status shows preview when canBuy is true
            // and lock otherwise.
            case PlayerInfo.EquipmentStatus.Equipped:
            case PlayerInfo.EquipmentStatus.Prepared:
                equipBtn.Hide(true);
                equipBtn.IsNeedAlwayHide = true;
                equipTxt.Hide(true);
                equipTxt.IsNeedAlwayHide = true;

                lockBtn.Hide(true);
                lockBtn.IsNeedAlwayHide = true;
                lockTxt.Hide(true);
                lockTxt.IsNeedAlwayHide = true;
                prevBtn.Hide(true);
                prevBtn.IsNeedAlwayHide = true;
                prevTxt.Hide(true);
                prevTxt.IsNeedAlwayHide = true;

                equippedBtn.IsNeedAlwayHide = false;
                equippedBtn.Hide(false);
                equippedTxt.IsNeedAlwayHide = false;
                equippedTxt.Hide(false);

                break;

            case PlayerInfo.EquipmentStatus.Owned:
                lockBtn.Hide(true);
                lockBtn.IsNeedAlwayHide = true;
                lockTxt.Hide(true);
                lockTxt.IsNeedAlwayHide = true;
                prevBtn.Hide(true);
                prevBtn.IsNeedAlwayHide = true;
                prevTxt.Hide(true);
                prevTxt.IsNeedAlwayHide = true;

                equippedBtn.Hide(true);
                equippedBtn.IsNeedAlwayHide = true;
                equippedTxt.Hide(true);
                equippedTxt.IsNeedAlwayHide = true;

                equipBtn.IsNeedAlwayHide = false;
                equipBtn.Hide(false);
                equipTxt.IsNeedAlwayHide = false;
                equipTxt.Hide(false);

                break;

            default:
                if (canBuy == true)
                {
                    equipBtn.Hide(true);
                    equipBtn.IsNeedAlwayHide = true;
                    equipTxt.Hide(true);
                    equipTxt.IsNeedAlwayHide = true;

                    lockBtn.Hide(true);
                    lockBtn.IsNeedAlwayHide = true;
                    lockTxt.Hide(true);
                    lockTxt.IsNeedAlwayHide = true;
                    equippedBtn.Hide(true);
                    equippedBtn.IsNeedAlwayHide = true;
                    equippedTxt.Hide(true);
                    equippedTxt.IsNeedAlwayHide = true;

                    prevBtn.IsNeedAlwayHide = false;
                    prevBtn.Hide(false);
                    prevTxt.IsNeedAlwayHide = false;
                    prevTxt.Hide(false);
                }
                else
                {
                    equipBtn.Hide(true);
                    equipBtn.IsNeedAlwayHide = true;
                    equipTxt.Hide(true);
                    equipTxt.IsNeedAlwayHide = true;
                    prevBtn.Hide(true);
                    prevBtn.IsNeedAlwayHide = true;
                    prevTxt.Hide(true);
                    prevTxt.IsNeedAlwayHide = true;

                    equippedBtn.Hide(true);
                    equippedBtn.IsNeedAlwayHide = true;
                    equippedTxt.Hide(true);
                    equippedTxt.IsNeedAlwayHide = true;

                    lockBtn.IsNeedAlwayHide = false;
                    lockTxt.IsNeedAlwayHide = false;

                    lockBtn.Hide(false);
                    lockTxt.Hide(false);
                }

                break;
        }
    }


    #region Bank Functions
    /// <summary>
    /// Creates a BankStruct in every slot of the already allocated m_bankList, then fills type,
    /// icon, count and price by slot index. Slot i stands for BankButtonType value i, so an enum
    /// value at or above m_bankList.Length is never filled. Slots with no case here, such as
    /// PURCHASE_ENERGY and GACHA_3, keep the constructor's defaults. Counts and prices come from
    /// PurchaseManager arrays by offset; for example, HARD_3 reads GemNumber[2] and GemPrice[2].
    /// </summary>
    void InitBankListStruct()
    {
        //Alloc Memory
        for (int i = 0; i < m_bankList.Length; ++i)
        {
            m_bankList[i] = new BankStruct();
        }

        //Init Data
        //Coin Price
        for (int i = 0; i < m_bankList.Length; ++i)
        {
            // Only slot SOFT_1 gets a coin price, from CoinPrice[0]. Slots HARD_1 to HARD_8 take
            // GemPrice[0] to GemPrice[7], each with text 371 put in front.
            if (i >= (int)BankButtonType.SOFT_1 && i <= (int)BankButtonType.SOFT_1)
            {
                m_bankList[i].m_price = DataTables.GetTextDataByID(371) + PurchaseManager.CoinPrice[i - (int)BankButtonType.SOFT_1];
            }

            if (i >= (int)BankButtonType.HARD_1 && i <= (int)BankButtonType.HARD_8)
            {
                m_bankList[i].m_price = DataTables.GetTextDataByID(371) + PurchaseManager.GemPrice[i - (int)BankButtonType.HARD_1];
            }

            switch (i)
            {
                case (int)BankButtonType.EXCHANGE:
                    m_bankList[i].m_type = BankButtonType.EXCHANGE;
                    m_bankList[i].m_iconName = "Exchange";
                    m_bankList[i].m_num = 0;
                    break;
                case (int)BankButtonType.EXCHANGE_ENERGY:
                    m_bankList[i].m_type = BankButtonType.EXCHANGE_ENERGY;
                    m_bankList[i].m_iconName = "Energy";
                    m_bankList[i].m_num = 0;
                    break;
                case (int)BankButtonType.PURCHASE_ENERGY:
                    break;
                case (int)BankButtonType.GACHA_1:
                    m_bankList[i].m_type = BankButtonType.GACHA_1;
                    m_bankList[i].m_iconName = "Package_1";
                    m_bankList[i].m_num = 0;
                    break;
                case (int)BankButtonType.GACHA_2:
                    m_bankList[i].m_type = BankButtonType.GACHA_2;
                    m_bankList[i].m_iconName = "Package_2";
                    m_bankList[i].m_num = 0;
                    break;
                case (int)BankButtonType.GACHA_3:
                    break;
                case (int)BankButtonType.HARD_1:
                    m_bankList[i].m_type = BankButtonType.HARD_1;
                    m_bankList[i].m_iconName = "Hard_1";
                    // The gem counts use the same i - HARD_1 offset as the gem prices, so HARD_1 to
                    // HARD_8 need to stay contiguous.
                    m_bankList[i].m_num = PurchaseManager.GemNumber[i - (int)BankButtonType.HARD_1];
                    break;
                case (int)BankButtonType.HARD_2:
                    m_bankList[i].m_type = BankButtonType.HARD_2;
                    m_bankList[i].m_iconName = "Hard_2";
                    m_bankList[i].m_num = PurchaseManager.GemNumber[i - (int)BankButtonType.HARD_1];
                    break;
                case (int)BankButtonType.HARD_3:
                    m_bankList[i].m_type = BankButtonType.HARD_3;
                    m_bankList[i].m_iconName = "Hard_3";
                    m_bankList[i].m_num = PurchaseManager.GemNumber[i - (int)BankButtonType.HARD_1];
                    break;
                case (int)BankButtonType.HARD_4:
                    m_bankList[i].m_type = BankButtonType.HARD_4;
                    m_bankList[i].m_iconName = "Hard_4";
                    m_bankList[i].m_num = PurchaseManager.GemNumber[i - (int)BankButtonType.HARD_1];
                    break;
                case (int)BankButtonType.HARD_5:
                    m_bankList[i].m_type = BankButtonType.HARD_5;
                    m_bankList[i].m_iconName = "Hard_5";
                    m_bankList[i].m_num = PurchaseManager.GemNumber[i - (int)BankButtonType.HARD_1];
                    break;
                case (int)BankButtonType.HARD_6:
                    m_bankList[i].m_type = BankButtonType.HARD_6;
                    m_bankList[i].m_iconName = "Hard_6";
                    m_bankList[i].m_num = PurchaseManager.GemNumber[i - (int)BankButtonType.HARD_1];
                    break;
                case (int)BankButtonType.HARD_7:
                    m_bankList[i].m_type = BankButtonType.HARD_7;
                    m_bankList[i].m_iconName = "Hard_6";
                    m_bankList[i].m_num = PurchaseManager.GemNumber[i - (int)BankButtonType.HARD_1];
                    break;
                case (int)BankButtonType.HARD_8:
                    m_bankList[i].m_type = BankButtonType.HARD_8;
                    m_bankList[i].m_iconName = "Hard_6";
                    m_bankList[i].m_num = PurchaseManager.GemNumber[i - (int)BankButtonType.HARD_1];
                    break;
                case (int)BankButtonType.ENERGY_1:
                    m_bankList[i].m_type = BankButtonType.ENERGY_1;
                    m_bankList[i].m_iconName = "Energy";
                    // Energy reads EnergyNumber[i - ENERGY_1], and coins read CoinNumber[i - SOFT_1],
                    // so both start at their first entry.
                    m_bankList[i].m_num = PurchaseManager.EnergyNumber[i - (int)BankButtonType.ENERGY_1];
                    break;
                case (int)BankButtonType.PACKAGE_1:
                    m_bankList[i].m_type = BankButtonType.PACKAGE_1;
                    m_bankList[i].m_iconName = "Package_1";
                    m_bankList[i].m_num = 0;
                    break;
                case (int)BankButtonType.PACKAGE_2:
                    m_bankList[i].m_type = BankButtonType.PACKAGE_2;
                    m_bankList[i].m_iconName = "Package_2";
                    m_bankList[i].m_num = 0;
                    break;
                case (int)BankButtonType.SOFT_1:
                    m_bankList[i].m_type = BankButtonType.SOFT_1;
                    m_bankList[i].m_iconName = "Soft_1";
                    m_bankList[i].m_num = PurchaseManager.CoinNumber[i - (int)BankButtonType.SOFT_1];
                    break;
            }
        }
    }

    /// <summary>
    /// Filters m_bankList into one tab. Index 0 gives GACHA_1 to GACHA_2, index 1 gives HARD_1 to
    /// HARD_8, and index 2 gives SOFT_1 to SOFT_6 plus ENERGY_1, EXCHANGE_ENERGY and EXCHANGE. Any
    /// other index gives an empty list. Ranges compare integer enum values, so each group must stay
    /// contiguous in BankButtonType. Results keep the slot order of m_bankList, not the order of
    /// these checks. InitBankListStruct must run first, since every element is dereferenced.
    /// </summary>
    List<BankStruct> GetBankItemList(int index)
    {
        List<BankStruct> list = new List<BankStruct>();

        for (int i =  0; i < m_bankList.Length; ++i)
        {
            // Entries typed NONE are skipped before any range test.
            if (m_bankList[i].m_type == BankButtonType.NONE)
            {
                continue;
            }

            if (index == 0)
            {
                if ((int)m_bankList[i].m_type >= (int)BankButtonType.GACHA_1 &&
                    (int)m_bankList[i].m_type <= (int)BankButtonType.GACHA_2)
                {
                    list.Add(m_bankList[i]);
                }
            }
            else if (index == 1)
            {
                if ((int)m_bankList[i].m_type >= (int)BankButtonType.HARD_1 &&
                    (int)m_bankList[i].m_type <= (int)BankButtonType.HARD_8)
                {
                    list.Add(m_bankList[i]);
                }
            }
            else if (index == 2)
            {
                if ((int)m_bankList[i].m_type >= (int)BankButtonType.SOFT_1 &&
                    (int)m_bankList[i].m_type <= (int)BankButtonType.SOFT_6)
                {
                    list.Add(m_bankList[i]);
                }
                else if ((int)m_bankList[i].m_type >= (int)BankButtonType.ENERGY_1 &&
                         (int)m_bankList[i].m_type <= (int)BankButtonType.ENERGY_1)
                {
                    list.Add(m_bankList[i]);
                }
                else if ((int)m_bankList[i].m_type >= (int)BankButtonType.EXCHANGE_ENERGY &&
                         (int)m_bankList[i].m_type <= (int)BankButtonType.EXCHANGE_ENERGY)
                {
                    list.Add(m_bankList[i]);
                }
                else if ((int)m_bankList[i].m_type >= (int)BankButtonType.EXCHANGE &&
                         (int)m_bankList[i].m_type <= (int)BankButtonType.EXCHANGE)
                {
                    list.Add(m_bankList[i]);
                }
            }
        }
        return list;
    }

    void InitBankPanel()
    {
        // Reopens the tab stored in m_currentBankTabIndex.
        SelectBankTab(m_currentBankTabIndex);
    }

    void SelectBankTab(string index)
    {
        // Parses index as an integer and forwards it. int.Parse throws FormatException for
        // non-numeric text.
        SelectBankTab(int.Parse(index));
    }

    /// <summary>
    /// Starts a gacha draw for type "0" or "1" once it is free or affordable. Any other type fails
    /// every check and gets the warning. The request goes out only when network data is enabled,
    /// with GachaDone as its response handler. Nothing is deducted or recorded in this method.
    /// </summary>
    void Gacha(string type)
    {
        bool status = false;

        if (int.Parse(type) == 0)
        {
            // Free draws for type 0 depend on the day. If the last free draw was today, the
            // remaining draws are gacha1FreeDailyCount minus gacha1FreeCount, but only after
            // gacha1FreeInteval has passed since it. On a new day the full daily count is
            // available. For example, a daily count of 3 with 1 used and the interval elapsed
            // gives 2, while the interval not yet elapsed gives 0.
            int time = 0;

            if (Global.IsToday(Global.gacha1FreeTime))
            {
                if (Global.GetServerTime() - Global.gacha1FreeTime >= Global.gacha1FreeInteval)
                {
                    time = Global.gacha1FreeDailyCount - Global.gacha1FreeCount;
                }
            }
            else
            {
                time = Global.gacha1FreeDailyCount;
            }

            if (time > 0)
            {
                status = true;
            }
        }
        else if (int.Parse(type) == 1)
        {
            // Type 1 has no daily count: a draw is free whenever gacha2FreeInteval has passed
            // since gacha2FreeTime.
            if (Global.GetServerTime() - Global.gacha2FreeTime >= Global.gacha2FreeInteval)
            {
                status = true;
            }
        }

        // Without a free draw, both types compare their own price against GetRealSilicon, and a
        // price equal to the balance passes.
        if (!status)
        {
            if (int.Parse(type) == 0)
            {
                status = Global.gacha1Price <= DataCache.CurrentPlayerInfo.GetRealSilicon();
            }
            else if (int.Parse(type) == 1)
            {
                status = (Global.gacha2Price <= DataCache.CurrentPlayerInfo.GetRealSilicon());
            }
        }

        if (status)
        {
            // If status is true but network data is off, nothing happens and no warning is shown.
            if (NetworkRequestUtils.UsingNetworkData == true)
            {
                NetworkRequestUtils.Active.Request(
                    NetworkRequestUtils.Url_Gacha,
                    new NetworkRequestUtils.HttpResponse(GachaDone),
                    DataCache.CurrentUuid, type);
            }
        }
        else
        {
            // Text 380 is shown in red when the draw is neither free nor affordable.
            WarningMessage.Active.ShowMessage(DataTables.GetTextDataByID(380), Color.red);
        }
    }
    #endregion
}
