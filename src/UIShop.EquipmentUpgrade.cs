/*
 * Drives the equipment part of the shop screen. It fills the upgrade sub-menu for one weapon or
 * outfit, checks the player's gold and materials, applies the next upgrade step and refreshes
 * every dependent view, and it also opens and closes the purchase-result, facilities and
 * equipment-replace panels. ShowEquipmentUpgrade reads the current and next upgrade steps, picks
 * either the level-up or the star-up block, and stores the equipment name in that block's button
 * ButtonStrParam. EquipmentUpgrade checks resources and then either sends a network request whose
 * reply arrives in EquipmentUpgradeDone, or calls EquipmentUpgradeSub directly when network data
 * is off, so both paths end in EquipmentUpgradeSub. Shared state lives in the class's fields:
 * m_subMenuStatus records the open sub-menu, PanelUpgradingAttributeText is an optional label
 * cleared on hide, and isShowingMaterialInfo and m_equipmentNewInfoScaleFlag remember toggles
 * between calls.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Prime31;
using LitJson;

public partial class UIShop : MonoBehaviour
{   
/*===========================    函数定义    ===============================*/

    /// <summary>
    /// 购买结束之后显示的购买结果界面: ShowBuyResult
    /// </summary>
    public void ShowBuyResult(string text)
    {
        // Turns off the connecting indicator first, then plays the result panel's open animation
        // and writes the given text into its ResultStr child; HideBuyResult later turns off the
        // same panel and mask.
        HideConnectingIAP(); 
        m_IapReslut.SetActive(true);
        PlayShowSubMenuAnimation(m_IapReslut);
        m_IapReslut.transform.FindChild("ResultStr").GetComponent<SpriteText>().Text = text;
        UpdateText();
        m_SubMenuMask.SetActive(true);
    }
    public void ShowBuyResult(bool success, string productId, bool sendEnergy = false)
    {
        HideConnectingIAP();
        // A successful purchase gets the richer dialog, built from the product's icon name, amount
        // and title, each looked up by productId through PurchaseManager; a failure gets the plain
        // dialog. Both are handed this component and the name JoystickBackToMenu, the method
        // HideEquipFacilities calls directly when its panel closes.
        if (success) 
        {
            WarningDialog.Active.ShowWarningDialogType2(DataTables.GetTextDataByID(194), WarningDialog.IconType.Currency, 
                PurchaseManager.GetIconNameByProductId(productId), PurchaseManager.GetNumByProductId(productId).ToString(), string.Empty, string.Format(DataTables.GetTextDataByID(949), PurchaseManager.GetTitleByProductId(productId)), this, string.Empty, string.Empty, "JoystickBackToMenu");
        }
        else
        { 
            WarningDialog.Active.ShowWarningDialogType1(DataTables.GetTextDataByID(195), this, string.Empty, string.Empty, "JoystickBackToMenu");
        }
        UpdateText();
    }

    public void ShowEquipFacilities()
    {
        PlayShowSubMenuAnimation(m_SM_EquipFacilities);
        // Records the open sub-menu; HideEquipFacilities sets it back to NONE.
        m_subMenuStatus = SubMenuStatus.TURRET_EQUIP;
    }

    public void HideEquipFacilities()
    {
        PlayHideSubMenuAnimation(m_SM_EquipFacilities);
        m_subMenuStatus = SubMenuStatus.NONE;
        // JoystickBackToMenu runs after the hide animation starts, in the same order
        // HideEquipmentUpgrade uses.
        JoystickBackToMenu();
    }

    //隐藏购买结果界面：HideBuyResult
    public void HideBuyResult()
    {   
        // The panel is deactivated in the same call that starts its hide animation, and the mask
        // goes off with it.
        PlayHideSubMenuAnimation(m_IapReslut);
        m_IapReslut.SetActive(false);
        m_SubMenuMask.SetActive(false);
    }

    public void HideSubMenu()
    {
        HideSubMenu(SubMenuType.ALL);
    }

    public void HideSubMenu(SubMenuType type)
    {
        // Calls every hide method in turn whether or not its panel is open; HideEquipmentUpgrade,
        // for one, checks activeInHierarchy, so calling it on a closed panel changes nothing.
        HideBankSubMenuBuy();
        HideBankSubMenuExchange();

        HideEquipmentLevelUp();
        HideEquipmentUpgrade();
        HideEquipmentInfo();
        HideFacilitiesUpgrade();
        HideSkillUpdrade();
    }


    private void ShowUpgradeLabels(
        GameObject go, string attribute,
        float oldNum, float newNum)
    {
        // Writes the before and after values into the Num1 and Num2 children with one decimal,
        // each prefixed by the label and a space; for example 12.34 and 13.5 become "12.3" and
        // "13.5".
        SpriteText label1 = go.transform.FindChild("Num1").GetComponent<SpriteText>();
        label1.Text = attribute + " " + oldNum.ToString("0.0");
        SpriteText label2 = go.transform.FindChild("Num2").GetComponent<SpriteText>();
        label2.Text = attribute + " " + newNum.ToString("0.0");
    }

    private void ShowUpgradeLabels(
        GameObject go, string attribute,
        int oldNum, int newNum)
    {
        // Integer twin of the overload above. C# overload resolution picks it from the argument
        // types, so integer values such as levels print without decimals.
        SpriteText label1 = go.transform.FindChild("Num1").GetComponent<SpriteText>();
        label1.Text = attribute + " " + oldNum;
        SpriteText label2 = go.transform.FindChild("Num2").GetComponent<SpriteText>();
        label2.Text = attribute + " " + newNum;
    }

    /// <summary>
    /// Fills the cost rows of a button block (the LevelUp or StarUp child) for the step in
    /// nextData. The currency amount and the material amount are each coloured white when the
    /// player can pay and red when not.
    /// </summary>
    private void RefreshEquipmentUpgradeCost(GameObject go, UpgradableEquipmentData nextData)
    {
        // Money
        //   MoneyIcon
        //   MoneyNumText
        GameObject moneyObj = go.transform.FindChild("Money").gameObject;
        // The Money block shows at most one currency. It is hidden first and reactivated only when
        // a cost is found, so a step with zero hard and zero soft currency leaves it hidden.
        PackedSprite pImageMoneyIcon = go.transform.FindChild("Money/MoneyIcon").GetComponent<PackedSprite>();
        PackedSprite pImageHardMoneyIcon = go.transform.FindChild("Money/HardMoneyIcon").GetComponent<PackedSprite>();
        SpriteText   sMoneyNumText   = go.transform.FindChild("Money/MoneyNumText").GetComponent<SpriteText>();
        moneyObj.SetActive(false);

        // Hard currency takes priority: if a step lists both, only the hard cost is shown. The
        // amount turns red when GetRealSilicon is below it (for example, cost 50 with 30 owned)
        // and white otherwise, equality included.
        if (nextData.m_hardCurrency > 0)
        {
            moneyObj.SetActive(true);
            pImageHardMoneyIcon.Hide(false);
            pImageMoneyIcon.Hide(true);
            sMoneyNumText.Text    = nextData.m_hardCurrency.ToString();
            if(DataCache.CurrentPlayerInfo.GetRealSilicon() >= nextData.m_hardCurrency)
            {
                sMoneyNumText.SetColor(MenuColorWhite);
            }
            else
            {
                sMoneyNumText.SetColor(MenuColorRed);
            }
        }
        else if (nextData.m_softCurrency > 0)
        {
            // The soft-currency case compares against GetRealGold in the same way.
            moneyObj.SetActive(true);
            pImageHardMoneyIcon.Hide(true);
            pImageMoneyIcon.Hide(false);
            sMoneyNumText.Text    = nextData.m_softCurrency.ToString();
            if(DataCache.CurrentPlayerInfo.GetRealGold() >= nextData.m_softCurrency)
            {
                sMoneyNumText.SetColor(MenuColorWhite);
            }
            else
            {
                sMoneyNumText.SetColor(MenuColorRed);
            }
        }


        // Material
        //   MaterialIcon
        //   MaterialNumText
        GameObject materialObj = go.transform.FindChild("Material").gameObject;
        // MaterialOwn is optional in the given block. FindChild yields null when it is absent, and
        // the Unity bool check on the Transform then skips the owned-count display.
        Transform ownTransform = go.transform.FindChild("MaterialOwn");
        SpriteText sMaterialNumText = go.transform.FindChild("Material/MaterialNumText").GetComponent<SpriteText>();
        // The material block is also hidden up front, and shown only when the step's m_materialId
        // resolves to material data.
        UpgradeMaterialData materialData = DataTables.GetUpgradableMaterialData(nextData.m_materialId);
        materialObj.SetActive(false);
        if (ownTransform)
        {
            ownTransform.gameObject.SetActive(false);
        }
        
        if (materialData != null)
        {
            materialObj.SetActive(true);
            // The icon is not loaded on its own. The UV rectangle of a template sprite in
            // m_materialCollect, found by the material's icon name, is copied onto the block's
            // sprite, so it shows the template's region of the texture.
            PackedSprite pMaterialIconTemplate = m_materialCollect.transform.FindChild(DataTables.GetUpgradableMaterialIcon(materialData.m_id)).GetComponent<PackedSprite>();
            PackedSprite pMaterialIconCurrent  = go.transform.FindChild("Material/MaterialIcon").GetComponent<PackedSprite>();
            pMaterialIconCurrent.SetUVs(pMaterialIconTemplate.GetUVs());
            sMaterialNumText.Text = nextData.m_materialCount.ToString();

            // Red means CheckEnoughUpgradeMaterial rejects the required count; EquipmentUpgrade
            // uses the same check before allowing the upgrade.
            if (DataCache.CurrentPlayerInfo.CheckEnoughUpgradeMaterial(
                nextData.m_materialId, nextData.m_materialCount))
            {
                sMaterialNumText.SetColor(MenuColorWhite);
            }
            else
            {
                sMaterialNumText.SetColor(MenuColorRed);
            }

            if (ownTransform)
            {
                ownTransform.gameObject.SetActive(true);
                SpriteText sMaterialOwnNum     = go.transform.FindChild("MaterialOwn/MaterialNumText").GetComponent<SpriteText>();
                PackedSprite pMaterialIconOwn  = go.transform.FindChild("MaterialOwn/MaterialIcon").GetComponent<PackedSprite>();
                pMaterialIconOwn.SetUVs(pMaterialIconTemplate.GetUVs());
                // Shows how many of this material the player holds, beside the required count
                // written above.
                sMaterialOwnNum.Text = DataCache.CurrentPlayerInfo.GetUpgradeMaterial(nextData.m_materialId).ToString();
            }
        }
    }

    /// <summary>
    /// Builds matching before/after strings for each stat that differs between two steps, in a
    /// fixed order. For weapons: attack, critical rate, critical damage, stun, pierce. For outfits:
    /// hit points, attack radius, move speed, dodge. When nextData is null, a stat is listed if its
    /// current value is positive, and only leftLabel grows. So the two lists match in length only
    /// when nextData is given, which is how ShowEquipmentUpgrade calls it.
    /// </summary>
    private void GetIncreasedAttributes(
        UpgradableEquipmentData equipmentData, 
        UpgradableEquipmentData nextData, 
        bool isWeapon,
        ref List<string> leftLabel,
        ref List<string> rightLabel)
    {
        if (isWeapon)
        {
            // The explicit casts throw InvalidCastException if an object is the other kind, so
            // isWeapon must agree with the data passed in; a null nextData casts to null.
            UpgradableWeaponData weaponData = (UpgradableWeaponData)equipmentData;
            UpgradableWeaponData nextWeaponData = (UpgradableWeaponData)nextData;
            string label = string.Empty;

            if ((nextWeaponData == null && weaponData.m_attackPower > 0)
                || (nextWeaponData != null && nextWeaponData.m_attackPower != weaponData.m_attackPower))
            {
                // Attack power prints with one decimal. The rates below are stored as fractions
                // and scaled by 100 (a critical rate of 0.25 becomes "25%"), while critical damage
                // prints as stored.
                label = DataTables.GetTextDataByID(339);
                leftLabel.Add(label + " " + weaponData.m_attackPower.ToString("0.0"));
                if (nextWeaponData != null)
                {
                    rightLabel.Add(label + " " + nextWeaponData.m_attackPower.ToString("0.0"));
                }
            }

            if ((nextWeaponData == null && weaponData.m_criticalRate > 0)
                || (nextWeaponData != null && nextWeaponData.m_criticalRate != weaponData.m_criticalRate))
            {
                label = DataTables.GetTextDataByID(620);
                leftLabel.Add(label + " " + weaponData.m_criticalRate * 100 + "%");
                if (nextWeaponData != null)
                {
                    rightLabel.Add(label + " " + nextWeaponData.m_criticalRate * 100 + "%");
                }
            }

            if ((nextWeaponData == null && weaponData.m_criticalDamage > 0)
                || (nextWeaponData != null && nextWeaponData.m_criticalDamage != weaponData.m_criticalDamage))
            {
                label = DataTables.GetTextDataByID(621);
                leftLabel.Add(label + " " + weaponData.m_criticalDamage);
                if (nextWeaponData != null)
                {
                    rightLabel.Add(label + " " + nextWeaponData.m_criticalDamage);
                }
            }

            if ((nextWeaponData == null && weaponData.m_stunRate > 0)
                || (nextWeaponData != null && nextWeaponData.m_stunRate != weaponData.m_stunRate))
            {
                label = DataTables.GetTextDataByID(626);
                leftLabel.Add(label + " " + weaponData.m_stunRate * 100 + "%");
                if (nextWeaponData != null)
                {
                    rightLabel.Add(label + " " + nextWeaponData.m_stunRate * 100 + "%");
                }
            }

            if ((nextWeaponData == null && weaponData.m_pierceRate > 0)
                || (nextWeaponData != null && nextWeaponData.m_pierceRate != weaponData.m_pierceRate))
            {
                label = DataTables.GetTextDataByID(803);
                leftLabel.Add(label + " " + weaponData.m_pierceRate * 100 + "%");
                if (nextWeaponData != null)
                {
                    rightLabel.Add(label + " " + nextWeaponData.m_pierceRate * 100 + "%");
                }
            }
        }
        else
        {
            UpgradableOutfitData outfitData = (UpgradableOutfitData)equipmentData;
            UpgradableOutfitData nextOutfitData = (UpgradableOutfitData)nextData;
            string label = string.Empty;
            
            // Outfits follow the same rule: a stat is listed when its value changes, or when there
            // is no next step and the current value is above zero.
            if ((nextOutfitData == null && outfitData.m_hitpoint > 0)
                || (nextOutfitData != null && nextOutfitData.m_hitpoint != outfitData.m_hitpoint))
            {
                label = DataTables.GetTextDataByID(8);
                leftLabel.Add(label + " " + outfitData.m_hitpoint);
                if (nextOutfitData != null)
                {
                    rightLabel.Add(label + " " + nextOutfitData.m_hitpoint);
                }
            }

            if ((nextOutfitData == null && outfitData.m_attackRadius > 0)
                || (nextOutfitData != null && nextOutfitData.m_attackRadius != outfitData.m_attackRadius))
            {
                label = DataTables.GetTextDataByID(56);
                leftLabel.Add(label + " " + outfitData.m_attackRadius);
                if (nextOutfitData != null)
                {
                    rightLabel.Add(label + " " + nextOutfitData.m_attackRadius);
                }
            }

            if ((nextOutfitData == null && outfitData.m_moveSpeed > 0)
                || (nextOutfitData != null && nextOutfitData.m_moveSpeed != outfitData.m_moveSpeed))
            {
                label = DataTables.GetTextDataByID(338);
                // Move speed and dodge rate are fractions shown as percentages, like the weapon
                // rates; hit points and attack radius print as stored.
                leftLabel.Add(label + " " + outfitData.m_moveSpeed*100 + "%");
                if (nextOutfitData != null)
                {
                    rightLabel.Add(label + " " + nextOutfitData.m_moveSpeed*100 + "%");
                }
            }

            if ((nextOutfitData == null && outfitData.m_dodgeRate > 0)
                || (nextOutfitData != null && nextOutfitData.m_dodgeRate != outfitData.m_dodgeRate))
            {
                label = DataTables.GetTextDataByID(628);
                leftLabel.Add(label + " " + outfitData.m_dodgeRate*100 + "%");
                if (nextOutfitData != null)
                {
                    rightLabel.Add(label + " " + nextOutfitData.m_dodgeRate*100 + "%");
                }
            }
        }
    }

    /// <summary>
    /// Fills m_equipmentUpgradeSubmenu for one item of the selected character. The name and icon
    /// come from the base entry fetched with (equipIndex, 1, 1), while stars, stats and costs come
    /// from the current and next steps resolved through Global.
    /// </summary>
    private void ShowEquipmentUpgrade(string EquipmentName)
    {
        // Closes the level-up panel before this one is filled.
        HideEquipmentLevelUp();

        short equipIndex = DataCache.GetPrefabIndexFromStr(EquipmentName);
        UpgradableEquipmentData equipmentData = null;
        Actor.EquipEnum equipType = Global.GetEquipTypeWithName(EquipmentName);
        if (equipType == Actor.EquipEnum.Weapon)
        {
            equipmentData = DataTables.GetUpgradableWeaponData(equipIndex, 1, 1);
        }
        else
        {
            equipmentData = DataTables.GetUpgradableOutfitData(equipIndex, 1, 1);
        }

        bool bIsWeapon = (equipType == Actor.EquipEnum.Weapon);
        // The show animation starts before currentData is validated; the early return below leaves
        // m_subMenuStatus unchanged.
        PlayShowSubMenuAnimation(m_equipmentUpgradeSubmenu);

        UpgradableEquipmentData currentData = Global.GetCurrentUpgradableEquipmentData(SelectCharacterType, EquipmentName);
        UpgradableEquipmentData nextData =   Global.GetNextUpgradableEquipmentData(SelectCharacterType, EquipmentName);
        if (currentData == null)
        {
            Debug.LogError("Error! Cannot find equipment data in method: ShowEquipmentUpgrade");
            return;
        }

        // Name
        SpriteText labelName = m_equipmentUpgradeSubmenu.transform.FindChild("Name").GetComponent<SpriteText>();
        labelName.Text = DataTables.GetTextDataByID(equipmentData.m_name);

        // Icons
        GameObject iconEquipment = null;
        GameObject iconGunnerWeapon = m_equipmentUpgradeSubmenu.transform.FindChild("Icons/IconGunnerWeapon").gameObject;
        GameObject iconGunnerOutfits = m_equipmentUpgradeSubmenu.transform.FindChild("Icons/IconGunnerOutfits").gameObject;
        GameObject iconExploderWeapon = m_equipmentUpgradeSubmenu.transform.FindChild("Icons/IconExploderWeapon").gameObject;
        GameObject iconExploderOutfits = m_equipmentUpgradeSubmenu.transform.FindChild("Icons/IconExploderOutfits").gameObject;
        iconGunnerWeapon.SetActive(false);
        iconGunnerOutfits.SetActive(false);
        iconExploderWeapon.SetActive(false);
        iconExploderOutfits.SetActive(false);
        // There are four icon slots, one per character and equipment kind. All are hidden, then
        // the one matching SelectCharacterType and bIsWeapon is turned on and kept as
        // iconEquipment.
        if (SelectCharacterType == Global.CharIndex.Gunner)
        {
            if (bIsWeapon)
            {
                iconGunnerWeapon.SetActive(true);
                iconEquipment = iconGunnerWeapon;
            }
            else
            {
                iconGunnerOutfits.SetActive(true);
                iconEquipment = iconGunnerOutfits;
            }
        }
        else if (SelectCharacterType == Global.CharIndex.Explode)
        {
            if (bIsWeapon)
            {
                iconExploderWeapon.SetActive(true);
                iconEquipment = iconExploderWeapon;
            }
            else
            {
                iconExploderOutfits.SetActive(true);
                iconEquipment = iconExploderOutfits;
            }
        }

        // The chosen slot takes its picture by copying the UVs of the child named by the base
        // entry's m_icon, from m_weaponCollect or m_outfitsCollect.
        PackedSprite pIcon = iconEquipment.GetComponent<PackedSprite>();
        if (bIsWeapon)
        {
            pIcon.SetUVs(m_weaponCollect.transform.FindChild(equipmentData.m_icon).GetComponent<PackedSprite>().GetUVs());
        }
        else
        {
            pIcon.SetUVs(m_outfitsCollect.transform.FindChild(equipmentData.m_icon).GetComponent<PackedSprite>().GetUVs());
        }

        // Upgrade Buttons
        GameObject buttonUpgrade = m_equipmentUpgradeSubmenu.transform.FindChild("LevelUp").gameObject;
        GameObject buttonStarUp = m_equipmentUpgradeSubmenu.transform.FindChild("StarUp").gameObject;

        // Stars
        for (int i = 1; i <= Global.EquipmentMaxRank; i++)
        {
            // Shows one star per rank and centres the row: star i sits at (1 - rank) * 27 / 2 + (i
            // - 1) * 27. For rank 3 this gives -27, 0 and 27, so the middle star lands at the
            // origin; stars above the rank are hidden.
            bool onState = (i <= currentData.m_rank);
            EZScreenPlacement pStar = m_equipmentUpgradeSubmenu.transform.FindChild("Stars/Star" + i).GetComponent<EZScreenPlacement>();

            float offsetX = 27.0f;
            pStar.gameObject.SetActive(onState);
            if (onState)
            {
                pStar.PositionOnScreen(new Vector3((1 - currentData.m_rank) * offsetX / 2 + (i - 1) * offsetX, 0.0f, -5f)); 
            }
        }

        if (nextData != null)
        {
            // Below the max level the panel offers a level-up; at the max level with further data
            // it offers a rank-up. When nextData is null both buttons are hidden.
            if (currentData.m_level < currentData.m_maxLevel)
            {
                buttonUpgrade.SetActive(true);
                buttonStarUp.SetActive(false);
                GameObject goLevel =     buttonUpgrade.transform.FindChild("Level").gameObject;
                GameObject goAttribute = buttonUpgrade.transform.FindChild("Attribute").gameObject;

                // The level-up block compares the level and one headline stat: attack power for
                // weapons, hit points for outfits.
                if (currentData is UpgradableWeaponData)
                {
                    ShowUpgradeLabels(goLevel, DataTables.GetTextDataByID(46),
                                      currentData.m_level, nextData.m_level);
                    ShowUpgradeLabels(goAttribute, DataTables.GetTextDataByID(41),
                                      ((UpgradableWeaponData)currentData).m_attackPower, ((UpgradableWeaponData)nextData).m_attackPower);
                }
                else if (currentData is UpgradableOutfitData)
                {
                    ShowUpgradeLabels(goLevel, DataTables.GetTextDataByID(46),
                                      currentData.m_level, nextData.m_level);
                    ShowUpgradeLabels(goAttribute, DataTables.GetTextDataByID(8),
                                      ((UpgradableOutfitData)currentData).m_hitpoint, ((UpgradableOutfitData)nextData).m_hitpoint);
                }

                // Level Up Cost
                RefreshEquipmentUpgradeCost(buttonUpgrade, nextData);

                // Button
                UIButton uibuttonUpgrade = buttonUpgrade.transform.FindChild("ButtonUpgrade").GetComponent<UIButton>();
                // Stores the equipment name on the button's ButtonStrParam; the star-up button
                // below gets the same.
                uibuttonUpgrade.ButtonStrParam = EquipmentName;

                SpriteText sLvUp = uibuttonUpgrade.transform.FindChild("UpgradeText").GetComponent<SpriteText>();
                // Text 801 labels the LevelUp button and 802 the StarUp button; the result
                // messages in EquipmentUpgradeDone and EquipmentUpgradeSub choose between these
                // same two ids.
                sLvUp.Text       = DataTables.GetTextDataByID(801);
                                  
            }
            else
            {
                buttonUpgrade.SetActive(false);
                buttonStarUp.SetActive(true);
                // Current Rank
                for (int i = 1; i <= 5; i++)
                {
                    // The star-up block shows the current rank and the next rank side by side. It
                    // uses the same centring formula with stars 30 apart, so rank 2 puts its stars
                    // at -15 and 15.
                    bool onState = (i <= currentData.m_rank);
                    EZScreenPlacement pStar = buttonStarUp.transform.FindChild("Star/StarsOld/Star" + i).GetComponent<EZScreenPlacement>();

                    float offsetX = 30.0f;
                    pStar.gameObject.SetActive(onState);
                    if (onState)
                    {
                        pStar.PositionOnScreen(new Vector3((1 - currentData.m_rank) * offsetX / 2 + (i - 1) * offsetX, 0.0f, -5f)); 
                    }

                    // Next Rank
                    bool nextState = (i <= nextData.m_rank);
                    EZScreenPlacement pNextStar = buttonStarUp.transform.FindChild("Star/StarsNew/Star" + i).GetComponent<EZScreenPlacement>();

                    pNextStar.gameObject.SetActive(nextState);
                    if (nextState)
                    {
                        pNextStar.PositionOnScreen(new Vector3((1 - nextData.m_rank) * offsetX / 2 + (i - 1) * offsetX, 0.0f, -5f));
                    }
                }

                List<string> leftLabel = new List<string>();
                List<string> rightLabel = new List<string>();
                // nextData is non-null in this branch, so every entry added to leftLabel has its
                // partner in rightLabel.
                GetIncreasedAttributes(currentData, nextData, bIsWeapon, ref leftLabel, ref rightLabel);

                // Only four attribute rows exist (Attribute0 to Attribute3). Labels past the
                // fourth are not displayed, and rows without a label are hidden.
                for (int i = 0; i < 4; i++)
                {
                    GameObject goAttribute = buttonStarUp.transform.FindChild("Attribute" + i).gameObject;
                    if (i < leftLabel.Count)
                    {
                        goAttribute.SetActive(true);
                        SpriteText sAttrLeft = goAttribute.transform.FindChild("Num1").GetComponent<SpriteText>();
                        sAttrLeft.Text = leftLabel[i];
                        SpriteText sAttrRight = goAttribute.transform.FindChild("Num2").GetComponent<SpriteText>();
                        sAttrRight.Text = rightLabel[i];

                        EZScreenPlacement pPlace = goAttribute.GetComponent<EZScreenPlacement>();
                        // A lone row is moved to x = 0. With two or more rows, only row 0 is
                        // moved, to x = -120, and the rest keep their placement.
                        if (leftLabel.Count == 1)
                        {
                            pPlace.PositionOnScreen(new Vector3(0.0f, 27.6f, -4.0f));
                        }
                        else if (i == 0)
                        {
                            pPlace.PositionOnScreen(new Vector3(-120.0f, 27.6f, -4.0f));
                        }
                    }
                    else
                    {
                        goAttribute.SetActive(false);
                    }
                }

                // The star-up cost uses the same helper as the level-up block, including its
                // optional MaterialOwn child.
                RefreshEquipmentUpgradeCost(buttonStarUp, nextData);

                // Button
                UIButton uibuttonUpgrade = buttonStarUp.transform.FindChild("ButtonUpgrade").GetComponent<UIButton>();
                uibuttonUpgrade.ButtonStrParam = EquipmentName;

                SpriteText sStarUp   = uibuttonUpgrade.transform.FindChild("UpgradeText").GetComponent<SpriteText>();
                sStarUp.Text         = DataTables.GetTextDataByID(802);
            }
        }
        else
        {
            // With no next step neither button block is shown, but name, icon, stars and material
            // counts are still filled in.
            buttonUpgrade.SetActive(false);
            buttonStarUp.SetActive(false);
        }
        
        // Material
        for (int i = 0; i < DataTables.GetUpgradableMaterialCount(); i++)
        {
            // Each slot MaterialInfo/Material{i} mirrors table index i: a null entry hides the
            // slot, otherwise the slot shows the material's icon and the player's held count.
            UpgradeMaterialData material = DataTables.GetUpgradableMaterialDataByIndex(i);
            if (material != null)
            {
                m_equipmentUpgradeSubmenu.transform.FindChild("MaterialInfo/Material" + i).gameObject.SetActive(true);
                PackedSprite pMaterialIcon = m_equipmentUpgradeSubmenu.transform.FindChild("MaterialInfo/Material" + i + "/MaterialIcon").GetComponent<PackedSprite>();
                PackedSprite pMaterialIconTemplate = m_materialCollect.transform.FindChild(DataTables.GetUpgradableMaterialIcon(material.m_id)).GetComponent<PackedSprite>();
                pMaterialIcon.SetUVs(pMaterialIconTemplate.GetUVs());

                SpriteText sNum = m_equipmentUpgradeSubmenu.transform.FindChild("MaterialInfo/Material" + i + "/MaterialNumText").GetComponent<SpriteText>();
                sNum.Text = DataCache.CurrentPlayerInfo.GetUpgradeMaterial(material.m_id).ToString();
            }
            else
            {
                m_equipmentUpgradeSubmenu.transform.FindChild("MaterialInfo/Material" + i).gameObject.SetActive(false);
            }
        }

        // ButtonShow Material
        m_equipmentUpgradeSubmenu.transform.FindChild("ButtonShow/Text").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(927);

        // Set only after the panel is filled; HideEquipmentUpgrade resets it to NONE.
        m_subMenuStatus = SubMenuStatus.EQUIPMENT_UPGRADE;
    }

    private void ShowMaterialInfo()
    {
        // Toggles the material panel. isShowingMaterialInfo flips after every call, so calls
        // alternate between bring-in and dismiss.
        UIPanel pMaterial = m_equipmentUpgradeSubmenu.transform.FindChild("MaterialInfo").GetComponent<UIPanel>();
        if (!isShowingMaterialInfo)
        {
            // Before bringing the panel in, the first transition's first vector is set to 51200 /
            // Screen.height along x. That is 50 on a 1024-pixel-high screen and 80 on a 640-pixel
            // one, so the offset follows the screen height.
            pMaterial.Transitions.list[0].animParams[0].vec = new Vector3(51200.0f / Screen.height, 0.0f, 0.0f);
            pMaterial.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        }
        else
        {
            pMaterial.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
        }
        isShowingMaterialInfo = !isShowingMaterialInfo;
    }

    public void SetPanelAttributeText(SpriteText text)
    {
        // May be null. EquipmentUpgradeSub writes the new stat into it only when it is set, and
        // HideEquipmentUpgrade clears it.
        PanelUpgradingAttributeText = text;
    }

    private void EquipmentUpgrade(string EquipmentName)
    {
        Actor.EquipEnum type = Global.GetEquipTypeWithName(EquipmentName);
        bool bWeapon = (type == Actor.EquipEnum.Weapon);
        // The next step supplies both the required materials and the gold price.
        UpgradableEquipmentData nextData = Global.GetNextUpgradableEquipmentData(SelectCharacterType, EquipmentName);
        if (nextData == null)
        {
            Debug.LogError("Error! Cannot find equipment data in method: EquipmentUpgrade");
            return;
        }

        // Resources are checked before any request: materials through CheckEnoughUpgradeMaterial,
        // and gold through GetRealGold against m_softCurrency.
        if (DataCache.CurrentPlayerInfo.CheckEnoughUpgradeMaterial(nextData.m_materialId, nextData.m_materialCount)
            && DataCache.CurrentPlayerInfo.GetRealGold() >= nextData.m_softCurrency)
        {
            // 有网络请求
            if (NetworkRequestUtils.UsingNetworkData)
            {
                // Weapons and armour use different URLs, but both send uuid, character index and
                // equipment name, and both answer into EquipmentUpgradeDone.
                if (bWeapon)
                {    
                    //      (uuid, chid, name)
                    NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_LevelUpWeapon,
                                      new NetworkRequestUtils.HttpResponse(EquipmentUpgradeDone),
                                      new string[]{ DataCache.CurrentUuid, ((int)SelectCharacterType).ToString(), EquipmentName });
                }
                else
                {
                    //      (uuid, chid, name)
                    NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_LevelUpArmor,
                                      new NetworkRequestUtils.HttpResponse(EquipmentUpgradeDone),
                                      new string[]{ DataCache.CurrentUuid, ((int)SelectCharacterType).ToString(), EquipmentName });
                }
            }
            else
            {
                // Offline path: with no JSON to apply, EquipmentUpgradeSub changes player data locally.
                EquipmentUpgradeSub(EquipmentName);
            }
        }
        else
        {
            // When both are short, the material message takes precedence; only a gold shortfall
            // opens the dialog that names GoToShop.
            if (!DataCache.CurrentPlayerInfo.CheckEnoughUpgradeMaterial(nextData.m_materialId, nextData.m_materialCount))
            {
                WarningMessage.Active.ShowMessage(DataTables.GetTextDataByID(928), Color.red, 4f);
            }
            else
            {
                WarningDialog.Active.ShowWarningDialogType1(DataTables.GetTextDataByID(1003) + ", " + DataTables.GetTextDataByID(1041), this, "GoToShop", string.Empty, string.Empty);
            }
        }
    }

    /// <summary>
    /// Handles the network reply. A failed request (done false) or an empty body does nothing. The
    /// equipment name comes back in parameters under weaponName or armorName, and stays empty when
    /// neither key is present.
    /// </summary>
    private void EquipmentUpgradeDone(bool done, string param, Dictionary<string, string> parameters)
    {
        if (!done)
        {
            return;
        }

        if (!string.IsNullOrEmpty(param))
        {
            JsonData jsonData = JsonMapper.ToObject(param);
            string equipmentName = string.Empty;
            if (parameters.ContainsKey("weaponName"))
            {
                equipmentName = parameters["weaponName"];
            }
            else if (parameters.ContainsKey("armorName"))
            {
                equipmentName = parameters["armorName"];
            }

            // Upgrade data is looked up again at reply time; with no next step, nothing is shown
            // and nothing is applied.
            UpgradableEquipmentData nextData = Global.GetNextUpgradableEquipmentData(SelectCharacterType, equipmentName);
            if (nextData != null)
            {
                // A body carrying a result key is not applied. A red message is shown and player
                // data stays as it was.
                if (jsonData.Keys.Contains("result"))
                {
                    // The star-up wording (802) is picked when the next step's level is 1, the
                    // level-up wording (801) otherwise.
                    WarningMessage.Active.ShowMessage(DataTables.GetTextDataByID(1 == nextData.m_level ? 802 : 801) + DataTables.GetTextDataByID(263), Color.red, 4f);
                }
                else
                {
                    // Otherwise the parsed JSON is passed on, to be applied to the player data.
                    EquipmentUpgradeSub(equipmentName, jsonData);
                }
            }

        }
    }

    /// <summary>
    /// Applies one upgrade step and redraws. data is the server JSON on the network path and null
    /// on the offline path.
    /// </summary>
    private void EquipmentUpgradeSub(string EquipmentName, JsonData data = null)
    {
        Actor.EquipEnum type = Global.GetEquipTypeWithName(EquipmentName);
        bool bWeapon = (type == Actor.EquipEnum.Weapon);
        // nextData is read before the server JSON or the offline level-up is applied, so it still
        // describes the step just bought. The casts below assume it is non-null and matches the weapon/outfit type.
        UpgradableEquipmentData nextData = Global.GetNextUpgradableEquipmentData(SelectCharacterType, EquipmentName);

        // Unity's bool check also treats a destroyed label as absent. Weapon attack power prints
        // with one decimal, and outfit hit points print as stored.
        if (PanelUpgradingAttributeText)
        {
            if (bWeapon)
            {
                PanelUpgradingAttributeText.Text = ((UpgradableWeaponData)nextData).m_attackPower.ToString("0.0");
            }
            else
            {
                PanelUpgradingAttributeText.Text = ((UpgradableOutfitData)nextData).m_hitpoint.ToString();
            }
        }

        // The success message makes the same 801/802 choice as EquipmentUpgradeDone, shown in
        // green.
        WarningMessage.Active.ShowMessage(DataTables.GetTextDataByID(1 == nextData.m_level ? 802 : 801) + DataTables.GetTextDataByID(1002), Color.green, 4f);
        // Extra attributes are captured before the change so that a newly added one can be found
        // by comparing counts afterwards.
        List<PlayerInfo.ExtraAttribute> oldAttrs = Global.GetEquipmentExtraAttribute(EquipmentName);
        // Server JSON, when present, is applied through SetPlayerInfoFromJson; otherwise the
        // weapon or outfit level-up runs locally on DataCache.CurrentPlayerInfo.
        if (data != null)
        {
            NetworkRequestUtils.Active.SetPlayerInfoFromJson(data);
        }
        else if (bWeapon) DataCache.CurrentPlayerInfo.WeaponUpgradableLevelUp(SelectCharacterType, EquipmentName);
        else DataCache.CurrentPlayerInfo.OutfitUpgradableLevelUp(SelectCharacterType, EquipmentName);
        List<PlayerInfo.ExtraAttribute> newAttrs = Global.GetEquipmentExtraAttribute(EquipmentName);
        // A longer list means at least one attribute was added. Only the entry at index
        // oldAttrs.Count, the first past the old list, is announced.
        if (newAttrs.Count > oldAttrs.Count)
        {
            // The value is a fraction shown as a percentage with one decimal, so 0.125 becomes
            // "+12.5%".
            string strValue = DataTables.GetTextDataByID(Attribute.AttributeName[((int)newAttrs[oldAttrs.Count].type)]) + "+" + (newAttrs[oldAttrs.Count].value * 100.0f).ToString("0.0") + "%";
            float value = newAttrs[oldAttrs.Count].value;
            // The colour tier compares the value with the quality's maximum, which
            // GetMaxExtraAttribute gives in percent and is divided by 100 here. Each quarter of
            // the maximum moves up one tier: a value of 0.1 against a maximum of 20 (0.2) gives
            // 0.5 / 0.25 = 2, plus 1 is tier 3. Reaching the maximum would give 5, which is
            // clamped to 4.
            float maxOfQuality = GetMaxExtraAttribute(newAttrs[oldAttrs.Count].type, nextData.m_quality) / 100.0f;
            int ratio = (int)(value / maxOfQuality / 0.25f) + 1;
            if (ratio < 1) { ratio = 1; }
            if (ratio > 4) { ratio = 4; }
            string message = Global.GetColorViaQuality(ratio) + string.Format(DataTables.GetTextDataByID(1046), strValue);
            WarningMessage.Active.ShowMessage(message, Color.white, 4f);
        }
        // These refreshes run after the data change, so the info panel, level-up panel, texts,
        // equipped list and top-right corner all read the upgraded values.
        RefreshEquipmentInfo(EquipmentName, true);
        //刷新EquipmentLevelInfo  
        RefreshEquipmentLevelUpInfo(EquipmentName);
        //原来的刷新数据
        UpdateText();
        UpdateEquippedList();
        UpdateTopRightCorner();
        // The level id is read after the change, so UpdateDuelPlayerInfo receives the new level.
        if (bWeapon)
        {
            UpdateDuelPlayerInfo(DataCache.CurrentUuid,type,DataCache.CurrentPlayerInfo.GetWeaponUpgradableLevelId(SelectCharacterType, EquipmentName));
        }
        else
        {
            UpdateDuelPlayerInfo(DataCache.CurrentUuid,type,DataCache.CurrentPlayerInfo.GetOutfitUpgradableLevelId(SelectCharacterType, EquipmentName));
        }

        // Finally the selected character re-equips the item through ChangeEquip, using the
        // upgraded data.
        Actor act = m_selectCharacter.GetComponent<Actor>();
        act.ChangeEquip(EquipmentName, type, false);
    }

    private void HideEquipmentUpgrade()
    {
        HideEquipmentUpgrade(string.Empty);
    }

    /// <summary>
    /// Clearing the attribute label first stops a later EquipmentUpgradeSub from writing into a
    /// label that belonged to this panel.
    /// </summary>
    private void HideEquipmentUpgrade(string equipmentName)
    {
        // panel attribute text
        SetPanelAttributeText(null);
        
        // Only an open panel is animated away. When it is already closed, m_subMenuStatus is left
        // as it is and JoystickBackToMenu is not called, so HideSubMenu can call this without
        // checking.
        if(m_equipmentUpgradeSubmenu && m_equipmentUpgradeSubmenu.activeInHierarchy)
        {
            PlayHideSubMenuAnimation(m_equipmentUpgradeSubmenu);
            m_subMenuStatus = SubMenuStatus.NONE;
            JoystickBackToMenu();
        }
    }

    /// <summary>
    /// 在Infomation界面显示装备替换情况: ShowEquipmentReplace
    /// </summary>
    /// <param name="EquipmentName">Equipment name.</param>
    public void ShowEquipmentReplace(string EquipmentName)
    {
        //传递装备名给EquipmentInfo显示
        ShowEquipmentInfo(EquipmentName, false);
        //ShowEquipmentReplaceInfo: 展示替换装备信息
        ShowEquipmentReplaceInfo(EquipmentName);
        // The replace view combines the info panel and the new-item panel with two decoration
        // panels; HideEquipmentReplace closes the same four.
        PlayShowSubMenuAnimation(m_equipmentDecorationUp);
        PlayShowSubMenuAnimation(m_equipmentDecorationBelow);

    }

    public void HideEquipmentReplace()
    {
        HideEquipmentInfo();
        HideEquipmentReplaceInfo();
        PlayHideSubMenuAnimation(m_equipmentDecorationUp);
        PlayHideSubMenuAnimation(m_equipmentDecorationBelow);
    }

    private void InitEquipmentReplaceInfo()
    {
        //界面刚刚生成时初始化的函数: InitEquipmentReplaceInfo


    }

    private void ShowEquipmentReplaceInfo(string EquipmentName)
    {
        //更新EquipmentReplace界面: ShowEquipmentReplaceInfo
        PlayShowSubMenuAnimation(m_equipmentNewInfo);
        // scale leaf sprite
        if (!m_equipmentNewInfoScaleFlag)
        {
            // Leaf scaling runs once per component. The flag is set before scaling, so every later
            // open skips it.
            m_equipmentNewInfoScaleFlag = true;
            Global.ScaleAllLeavesToFitScreen(m_equipmentNewInfo.transform, m_connectingTime);
        }

        // Icons are set up before the info refresh that fills in the related fields.
        InitEquipmentReplaceIcons(EquipmentName);
        RefreshEquipmentReplaceInfo(EquipmentName); //关联信息界面
    }
}
