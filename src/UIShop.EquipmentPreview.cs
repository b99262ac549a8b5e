/*
 * Drives two shop sub-menus for one piece of equipment, and buys weapons. The level-up info panel
 * compares the selected character's current and next upgrade data: cost, material, stars, level,
 * main stat and special attribute. The preview sub-menu dresses the selected character model in
 * the equipment and fills price, icon, attributes, intensity and rank stars, plus the buy, equip
 * and upgrade buttons. The preview stores the names that BuyWeapon and HideEquipmentPreviewOld
 * later read (m_curPreviewWeaponName, m_curEquipOutfitsName), so it must run first. BuyWeapon
 * spends currency either through a network request, finished in BuyWeaponDone, or directly on the
 * local player info.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// Equipment level-up info and the old equipment preview.
/// </summary>
public partial class UIShop : MonoBehaviour
{
    #region Equipment level-up info and preview
    /// <summary>
    /// Shows the equipment level-up info panel.
    /// </summary>
    private void ShowEquipmentLevelUpInfo(string EquipmentName)
    {
        // The show animation starts first, and the panel's contents are filled in afterwards by
        // the refresh call below.
        PlayShowSubMenuAnimation(m_equipmentNewInfo);
        // The flag makes the fit-to-screen scaling of the panel's leaves run only on the first
        // show; later shows reuse the panel as it was already scaled.
        if(!m_equipmentNewInfoScaleFlag)
        {
            m_equipmentNewInfoScaleFlag = true;
            Global.ScaleAllLeavesToFitScreen(m_equipmentNewInfo.transform, m_connectingTime);
        }
        RefreshEquipmentLevelUpInfo(EquipmentName);
    }
    /// <summary>
    /// Refreshes the equipment level-up info panel.
    /// </summary>
    private void RefreshEquipmentLevelUpInfo(string EquipmentName)
    {
        // Only a Weapon type counts as a weapon; every other type is treated as an outfit, and the
        // casts further down to UpgradableWeaponData or UpgradableOutfitData depend on this
        // choice.
        Actor.EquipEnum equipType = Global.GetEquipTypeWithName(EquipmentName);
        bool isPreviewWeapon = equipType == Actor.EquipEnum.Weapon;

        UpgradableEquipmentData curData = Global.GetCurrentUpgradableEquipmentData(SelectCharacterType, EquipmentName);
        // A null next entry means there is no further upgrade step, which selects the "Max"
        // section below.
        UpgradableEquipmentData nextData = Global.GetNextUpgradableEquipmentData(SelectCharacterType, EquipmentName);
        // When there is no current data, nothing is changed, so the panel keeps whatever sections
        // and texts were left active by an earlier refresh.
        if(curData != null)
        {
            GameObject upgrade = m_equipmentNewInfo.transform.FindChild("Upgrade").gameObject;
            GameObject replace = m_equipmentNewInfo.transform.FindChild("Replace").gameObject;
            GameObject replacenone = m_equipmentNewInfo.transform.FindChild("ReplaceNone").gameObject;
            // Only the Upgrade section is shown here; Replace and ReplaceNone are always hidden by
            // this method.
            upgrade.SetActive(true);
            replace.SetActive(false);
            replacenone.SetActive(false);

            GameObject max = upgrade.transform.FindChild("Max").gameObject;
            GameObject rankup = upgrade.transform.FindChild("LevelUp").gameObject;
            GameObject starup = upgrade.transform.FindChild("StarUp").gameObject;
            GameObject general = upgrade.transform.FindChild("General").gameObject;

            // All four sub-sections are reset to hidden first, so exactly the ones chosen below
            // end up visible even if a previous refresh showed others.
            max.SetActive(false);
            rankup.SetActive(false);
            starup.SetActive(false);
            general.SetActive(false);

            if(nextData == null)
            {
                max.SetActive(true);
                max.transform.FindChild("Text").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID((short)1001);
            }
            else
            {
                general.SetActive(true);

                SpriteText moneyNum = general.transform.FindChild("Money/MoneyNumText").GetComponent<SpriteText>();
                moneyNum.Text = nextData.m_softCurrency.ToString();
                // The cost shows white when affordable and red otherwise; for example, a cost of
                // 500 with 400 real gold turns it red, and a cost equal to the gold stays white.
                if (nextData.m_softCurrency <= DataCache.CurrentPlayerInfo.GetRealGold())
                {
                    moneyNum.SetColor(MenuColorWhite);
                }
                else
                {
                    moneyNum.SetColor(MenuColorRed);
                }

                // The panel's material icon is not swapped for another object; it copies the UV
                // coordinates of the sprite in m_materialCollect whose child name comes from the
                // material id, so both must share one atlas.
                PackedSprite matIcon = m_materialCollect.transform.FindChild(DataTables.GetUpgradableMaterialIcon(nextData.m_materialId)).GetComponent<PackedSprite>();
                PackedSprite matIconCopy = general.transform.FindChild("Material/MaterialIcon").GetComponent<PackedSprite>();
                matIconCopy.SetUVs(matIcon.GetUVs());

                SpriteText matNum = general.transform.FindChild("Material/MaterialNumText").GetComponent<SpriteText>();
                matNum.Text = nextData.m_materialCount.ToString();
                // Same affordability colouring as the money, but against the player's stock of
                // this particular material id.
                if(nextData.m_materialCount <= DataCache.CurrentPlayerInfo.GetUpgradeMaterial(nextData.m_materialId))
                {
                    matNum.SetColor(MenuColorWhite);
                }
                else
                {
                    matNum.SetColor(MenuColorRed);
                }

                SpriteText tip1 = general.transform.FindChild("Material/Tip").GetComponent<SpriteText>();
                UpgradeMaterialData matData = DataTables.GetUpgradableMaterialData(nextData.m_materialId);
                // Material types 1 and 2 each get their own formatted tip; any other type leaves
                // the tip text unchanged from the previous refresh, and missing material data
                // blanks it.
                if (matData != null)
                {
                    if (matData.m_type == 1)
                    {
                        tip1.Text = String.Format(DataTables.GetTextDataByID(1015), DataTables.GetTextDataByID(839));
                    }
                    else if (matData.m_type == 2)
                    {
                        tip1.Text = String.Format(DataTables.GetTextDataByID(1042), DataTables.GetTextDataByID(954));
                    }
                }
                else
                {
                    tip1.Text = string.Empty;
                }

                // The upgrade button carries the equipment name as its string parameter, so its
                // handler knows which item to upgrade.
                general.transform.FindChild("Button/Button").GetComponent<UIButton>().ButtonStrParam = EquipmentName;

                // A higher rank in the next step selects the star-up layout; the same rank means
                // only the level rises, which selects the rank-up layout.
                if (nextData.m_rank > curData.m_rank)
                {
                    starup.SetActive(true);

                    general.transform.FindChild("Button/Text").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(802);

                    // The star spacing is 30 scaled by the screen-fit factor and capped at 40; for
                    // example, a scale of 1.5 gives 45, which is cut to 40.
                    float starWidth = 30f * Global.GetScaleXForFitScreen(m_connectingTime);
                    if (starWidth > 40f)
                    {
                        starWidth = 40f;
                    }
                    // Exactly five star slots are handled in each row, old and new, and those
                    // above the rank are hidden.
                    for (int i = 1; i <= 5; i++)
                    {
                        bool activeOld = (i <= curData.m_rank);
                        EZScreenPlacement starOld = starup.transform.FindChild("Star/StarsOld/Star" + i).GetComponent<EZScreenPlacement>();
                        starOld.gameObject.SetActive(activeOld);
                        if (activeOld)
                        {
                            // x = (1 - rank) * w / 2 + (i - 1) * w centres the row on zero; with
                            // rank 3 and w 30 the stars sit at -30, 0 and 30.
                            starOld.PositionOnScreen(new Vector3((1 - curData.m_rank) * starWidth / 2 + (i - 1) * starWidth, 0, -5f));
                        }
                        bool activeNew = (i <= nextData.m_rank);
                        EZScreenPlacement starNew = starup.transform.FindChild("Star/StarsNew/Star" + i).GetComponent<EZScreenPlacement>();
                        starNew.gameObject.SetActive(activeNew);
                        if (activeNew)
                        {
                            starNew.PositionOnScreen(new Vector3((1 - nextData.m_rank) * starWidth / 2 + (i - 1) * starWidth, 0, -5f));
                        }
                    }

                    // Weapons show attack power with one decimal place; outfits show hitpoints,
                    // each before and after the step.
                    if (isPreviewWeapon)
                    {
                        starup.transform.FindChild("Attribute/Num1").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(339) + " " + ((UpgradableWeaponData)curData).m_attackPower.ToString("0.0");
                        starup.transform.FindChild("Attribute/Num2").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(339) + " " + ((UpgradableWeaponData)nextData).m_attackPower.ToString("0.0");
                    }
                    else
                    {
                        starup.transform.FindChild("Attribute/Num1").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(8) + " " + ((UpgradableOutfitData)curData).m_hitpoint;
                        starup.transform.FindChild("Attribute/Num2").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(8) + " " + ((UpgradableOutfitData)nextData).m_hitpoint;
                    }

                    // The text id arrays hold four entries, so m_attributeType must be from 1 to
                    // 4; it is read from the next step's data and used for the title.
                    int[] prefixArray;
                    if (isPreviewWeapon)
                    {
                        prefixArray = new int[] { 983, 984, 985, 986 };
                    }
                    else
                    {
                        prefixArray = new int[] { 616, 994, 338, 995 };
                    }
                    starup.transform.FindChild("Special/Title").GetComponent<SpriteText>().Text = String.Format(DataTables.GetTextDataByID(978), DataTables.GetTextDataByID(prefixArray[nextData.m_attributeType - 1]));
                    // The attribute fraction becomes a whole percent; 0.15 gives 15%, and
                    // Convert.ToInt32 rounds halves to even, so 0.125 gives 12%.
                    starup.transform.FindChild("Special/Special/Num1").GetComponent<SpriteText>().Text = System.Convert.ToInt32(curData.m_attributeNumber * 100) + "%";
                    starup.transform.FindChild("Special/Special/Num2").GetComponent<SpriteText>().Text = System.Convert.ToInt32(nextData.m_attributeNumber * 100) + "%";

                    starup.transform.FindChild("Tip").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(992);
                }
                else
                {
                    rankup.SetActive(true);

                    general.transform.FindChild("Button/Text").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(801);

                    // Same capped spacing as in the star-up branch, but the loop here runs up to
                    // Global.EquipmentMaxRank instead of a fixed five.
                    float starWidth = 30f * Global.GetScaleXForFitScreen(m_connectingTime);
                    if (starWidth > 40f)
                    {
                        starWidth = 40f;
                    }
                    for (int i = 1; i <= Global.EquipmentMaxRank; i++)
                    {
                        bool active = (i <= curData.m_rank);
                        EZScreenPlacement star = rankup.transform.FindChild("Stars/Star" + i).GetComponent<EZScreenPlacement>();
                        star.gameObject.SetActive(active);
                        if (active)
                        {
                            // Unlike the star-up rows, which force y to 0 and z to -5, these stars
                            // keep their own y and z and only have x recomputed.
                            star.PositionOnScreen(new Vector3((1 - curData.m_rank) * starWidth / 2 + (i - 1) * starWidth, star.screenPos.y, star.screenPos.z));
                        }
                    }

                    // Level labels show the current and next step's level side by side.
                    rankup.transform.FindChild("Level/Num1").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(93) + " " + curData.m_level;
                    rankup.transform.FindChild("Level/Num2").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(93) + " " + nextData.m_level;

                    if (isPreviewWeapon)
                    {
                        rankup.transform.FindChild("Attribute/Num1").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(339) + " " + ((UpgradableWeaponData)curData).m_attackPower.ToString("0.0");
                        rankup.transform.FindChild("Attribute/Num2").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(339) + " " + ((UpgradableWeaponData)nextData).m_attackPower.ToString("0.0");
                    }
                    else
                    {
                        rankup.transform.FindChild("Attribute/Num1").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(8) + " " + ((UpgradableOutfitData)curData).m_hitpoint;
                        rankup.transform.FindChild("Attribute/Num2").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(8) + " " + ((UpgradableOutfitData)nextData).m_hitpoint;
                    }

                    // The maximum entry is fetched and its following step is asked for; only when
                    // such a step exists is the tip filled with the next step's maximum level,
                    // otherwise it is blanked.
                    UpgradableEquipmentData maxData = Global.GetMaxUpgradableEquipmentData(SelectCharacterType, EquipmentName);
                    UpgradableEquipmentData maxnextData = Global.GetNextUpgradableEquipmentData(SelectCharacterType, EquipmentName, maxData);
                    if (maxnextData != null)
                    {
                        rankup.transform.FindChild("Tip").GetComponent<SpriteText>().Text = String.Format(DataTables.GetTextDataByID(1000), nextData.m_maxLevel);
                    }
                    else
                    {
                        rankup.transform.FindChild("Tip").GetComponent<SpriteText>().Text = string.Empty;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hides the equipment level-up info panel.
    /// </summary>
    private void HideEquipmentLevelUpInfo()
    {
        // Hiding only plays the sub-menu's hide animation; no state is reset here.
        PlayHideSubMenuAnimation(m_equipmentNewInfo);
    }

    /// <summary>
    /// Shows the old equipment preview.
    /// </summary>
    public void ShowEquipmentPreviewOld(string EquipmentName)
    {
        Actor.EquipEnum previewEquipmentType = Global.GetEquipTypeWithName(EquipmentName);
        bool isPreviewWeapon = previewEquipmentType == Actor.EquipEnum.Weapon;

        // The status is read once here and is used both for the price block and for choosing which
        // action buttons appear.
        PlayerInfo.EquipmentStatus status = DataCache.CurrentPlayerInfo.GetEquipStatus(EquipmentName);
        PlayShowSubMenuAnimation(m_equipmentPreveiwSubmenu);
        if(isPreviewWeapon)
        {
            // An analytics event is logged with the equipment name, under a different event and
            // parameter name for weapons and outfits.
            FlurryManager.LogEventWithPara("PreviewWeapon", EquipmentName, "WeaponName");
        }
        else
        {
            FlurryManager.LogEventWithPara("PreviewOutfit", EquipmentName, "OutfitName");
        }

        // The entry looked up by prefab index with the arguments 1 and 1 supplies the price, name,
        // icon and unlock level shown in the preview.
        short equipId = DataCache.GetPrefabIndexFromStr(EquipmentName);
        UpgradableEquipmentData oldData = null;
        if (previewEquipmentType == Actor.EquipEnum.Weapon)
        {
            oldData = DataTables.GetUpgradableWeaponData(equipId, 1, 1);
        }
        else
        {
            oldData = DataTables.GetUpgradableOutfitData(equipId, 1, 1);
        }

        // The current entry comes from the level id the player has stored for this character and
        // item, and it drives the attributes, stars, level and upgrade state.
        UpgradableEquipmentData curData = null;
        if(isPreviewWeapon)
        {
            int curWeaponChestId = DataCache.CurrentPlayerInfo.GetWeaponUpgradableLevelId(SelectCharacterType, EquipmentName);
            curData = DataTables.GetUpgradableWeaponData(curWeaponChestId);
        }
        else
        {
            int curOutfitChestId = DataCache.CurrentPlayerInfo.GetOutfitUpgradableLevelId(SelectCharacterType, EquipmentName);
            curData = DataTables.GetUpgradableOutfitData(curOutfitChestId);
        }

        // A weapon is put on both the character and its copy; the copy is the one made to attack
        // in the view screen below.
        if (isPreviewWeapon)
        {
            m_curPreviewWeaponName = EquipmentName;
            m_selectCharacterCopy.GetComponent<Actor>().ChangeEquip(EquipmentName, Actor.EquipEnum.Weapon, false, 0);
            m_selectCharacter.GetComponent<Actor>().ChangeEquip(EquipmentName, Actor.EquipEnum.Weapon, false, 0);
        }
        else
        {
            // Before an outfit is tried on, the currently equipped outfit name is recorded so that
            // HideEquipmentPreviewOld can put it back.
            m_curEquipOutfitsName = GetCharacterDatacasheCurEquipName(previewEquipmentType, Global.WeaponType.Weapon_1);
            m_curPreviewOutfitsName = EquipmentName;
            Actor playerActor = m_selectCharacter.GetComponent<Actor>();
            playerActor.ChangeEquip(EquipmentName, previewEquipmentType, false, 0);
            // The current weapon is reapplied after the outfit change, so the model is shown
            // holding the player's own weapon.
            playerActor.ChangeEquip(DataCache.CurrentPlayerInfo.GetCurrentWeapon(SelectCharacterType), Actor.EquipEnum.Weapon, false, 0);
        }

        m_equipmentPreveiwSubmenu.SetActive(true);

        UIButton buyBtn = m_equipmentPreveiwSubmenu.transform.FindChild("ButtonBuy").GetComponent<UIButton>();
        GameObject money = m_equipmentPreveiwSubmenu.transform.FindChild("Money").gameObject;
        // Any owned status hides the price, and the block that sets it up is skipped.
        if (Global.IsOwned(status))
        {
            money.SetActive(false);
        }
        else
        {
            money.SetActive(true);
            PackedSprite goldIcon = m_equipmentPreveiwSubmenu.transform.FindChild("Money/MoneyIcon").GetComponent<PackedSprite>();
            PackedSprite silIcon = m_equipmentPreveiwSubmenu.transform.FindChild("Money/HardMoneyIcon").GetComponent<PackedSprite>();
            SpriteText priceTxt = m_equipmentPreveiwSubmenu.transform.FindChild("Money/MoneyNumText").GetComponent<SpriteText>();
            bool canPurchase = false;
            // Halving uses integer division, so a price of 75 becomes 37.
            bool isHalfPrice = DataCache.CurrentPlayerInfo.IsInHalfPriceTime(UICharacterSelect.SelectCharacterType, Actor.EquipEnum.Weapon, EquipmentName);
            int price = 0;
            // Hard currency is checked first and wins if both prices are set; if both are zero,
            // the price text is left untouched and canPurchase stays false.
            if (oldData.m_hardCurrency > 0)
            {
                price = oldData.m_hardCurrency;
                if (isHalfPrice)
                    price = price / 2;
                priceTxt.Text = price.ToString();
                goldIcon.Hide(true);
                silIcon.Hide(false);
                if (DataCache.CurrentPlayerInfo.GetRealSilicon() >= price)
                {
                    canPurchase = true;
                }

            }
            else if (oldData.m_softCurrency > 0)
            {
                price = oldData.m_softCurrency;
                if (isHalfPrice)
                    price = price / 2;
                priceTxt.Text = price.ToString();
                goldIcon.Hide(false);
                silIcon.Hide(true);
                if (DataCache.CurrentPlayerInfo.GetRealGold() >= price)
                {
                    canPurchase = true;
                }
            }

            // Both currency icons are moved left by half the drawn width of the price text; a text
            // 80 units wide puts them at -40.
            int priceWidth = (int)(priceTxt.TotalScreenWidth * priceTxt.transform.localScale.x);
            silIcon.GetComponent<EZScreenPlacement>().PositionOnScreen(-priceWidth / 2, 0, 0);
            goldIcon.GetComponent<EZScreenPlacement>().PositionOnScreen(-priceWidth / 2, 0, 0);

            buyBtn.gameObject.SetActive(true);
            // The buy button calls its handler by method name, so these strings must match method
            // names on the receiving object.
            if (isPreviewWeapon)
                buyBtn.methodToInvoke = "BuyWeapon";
            else
                buyBtn.methodToInvoke = "BuyOutfites";
            // An affordable price is white and static; an unaffordable one is red and blinks.
            if (canPurchase)
            {
                priceTxt.SetColor(MenuColorWhite);
                priceTxt.gameObject.animation.Play(Global.Animation_Static, PlayMode.StopAll);
            }
            else
            {
                priceTxt.SetColor(MenuColorRed);
                priceTxt.gameObject.animation.Play(Global.Animation_Blink, PlayMode.StopAll);
            }
        }

        SpriteText equipName = m_equipmentPreveiwSubmenu.transform.FindChild("Name").GetComponent<SpriteText>();
        equipName.Text = DataTables.GetTextDataByID(oldData.m_name);

        //Model
        PackedSprite weaponIcon_girl = m_equipmentPreveiwSubmenu.transform.FindChild("WeaponIcon_girl").GetComponent<PackedSprite>();
        PackedSprite weaponIcon_explode = m_equipmentPreveiwSubmenu.transform.FindChild("WeaponIcon_explode").GetComponent<PackedSprite>();
        SimpleSprite viewScreen = m_equipmentPreveiwSubmenu.transform.FindChild("ViewScreen").GetComponent<SimpleSprite>();

        PackedSprite outfitIcon_girl = m_equipmentPreveiwSubmenu.transform.FindChild("OutfitIconBg/OutfitIcon_girl").GetComponent<PackedSprite>();
        PackedSprite outfitIcon_explode = m_equipmentPreveiwSubmenu.transform.FindChild("OutfitIconBg/OutfitIcon_explode").GetComponent<PackedSprite>();
        GameObject outfitBg = m_equipmentPreveiwSubmenu.transform.FindChild("OutfitBg").gameObject;

        if (isPreviewWeapon)
        {
            outfitIcon_girl.transform.parent.gameObject.SetActive(false);
            outfitIcon_explode.transform.parent.gameObject.SetActive(false);
            viewScreen.gameObject.SetActive(true);
            outfitBg.SetActive(false);

            // Only the Gunner and Explode characters are handled; for any other character both
            // weapon icons keep their previous state.
            if (SelectCharacterType == Global.CharIndex.Gunner)
            {
                weaponIcon_girl.gameObject.SetActive(true);
                weaponIcon_explode.gameObject.SetActive(false);
                weaponIcon_girl.SetUVs(m_weaponCollect.transform.FindChild(oldData.m_icon).GetComponent<PackedSprite>().GetUVs());
            }
            else if(SelectCharacterType == Global.CharIndex.Explode)
            {
                weaponIcon_girl.gameObject.SetActive(false);
                weaponIcon_explode.gameObject.SetActive(true);
                weaponIcon_explode.SetUVs(m_weaponCollect.transform.FindChild(oldData.m_icon).GetComponent<PackedSprite>().GetUVs());
            }

            // For weapons the copy's attack cooldown is reset, its AI is enabled and
            // m_isNeedAttack is set, so it attacks in the view screen camera; the outfit branch
            // and the hide method turn these off again.
            m_selectCharacterCopy.GetComponent<Actor>().PreviewAttackCoolDown();
            m_selectCharacterCopy.GetComponent<BaseCharacterAi>().enabled = true;
            m_isNeedAttack = true;
            m_ViewScrennCamara.enabled = true;
        }
        else
        {
            weaponIcon_girl.gameObject.SetActive(false);
            weaponIcon_explode.gameObject.SetActive(false);
            viewScreen.gameObject.SetActive(false);
            outfitBg.SetActive(true);

            // As with weapons, only Gunner and Explode pick an outfit icon, and each also
            // re-enables the icon background that the weapon branch hides.
            if (SelectCharacterType == Global.CharIndex.Gunner)
            {
                outfitIcon_explode.gameObject.SetActive(false);
                outfitIcon_girl.gameObject.SetActive(true);
                outfitIcon_girl.transform.parent.gameObject.SetActive(true);
                outfitIcon_girl.SetUVs(m_outfitsCollect.transform.FindChild(oldData.m_icon).GetComponent<PackedSprite>().GetUVs());
            }
            else if(SelectCharacterType == Global.CharIndex.Explode)
            {
                outfitIcon_explode.gameObject.SetActive(true);
                outfitIcon_girl.gameObject.SetActive(false);
                outfitIcon_explode.transform.parent.gameObject.SetActive(true);
                outfitIcon_explode.SetUVs(m_outfitsCollect.transform.FindChild(oldData.m_icon).GetComponent<PackedSprite>().GetUVs());
            }

            m_selectCharacterCopy.GetComponent<BaseCharacterAi>().enabled = false;
            m_isNeedAttack = false;
            m_ViewScrennCamara.enabled = false;
        }

        List<string> equipIncreasedAttributesStr = new List<string>();
        List<string> equipIncreasedExplainsStr = new List<string>();
        // Each returned string holds a title and a number separated by a space; only the first two
        // space-separated parts are used below.
        GetIncreasedAttributes(curData, (UpgradableEquipmentData)null, isPreviewWeapon, ref equipIncreasedAttributesStr, ref equipIncreasedExplainsStr);
        // There are three attribute slots; extra strings are ignored and unused slots are hidden.
        for (int i = 0; i < 3; ++i)
        {
            GameObject attributew = m_equipmentPreveiwSubmenu.transform.FindChild("Attribute" + i).gameObject;
            if( i < equipIncreasedAttributesStr.Count)
            {
                attributew.SetActive(true);
                SpriteText equipAttributeTxt = attributew.transform.FindChild("Title").GetComponent<SpriteText>();
                equipAttributeTxt.Text = equipIncreasedAttributesStr[i].Split(' ')[0];
                SpriteText equipAttributeNumTxt = attributew.transform.FindChild("Number").GetComponent<SpriteText>();
                equipAttributeNumTxt.Text = equipIncreasedAttributesStr[i].Split(' ')[1];
                EZScreenPlacement attribute =  attributew.GetComponent<EZScreenPlacement>();
                // The slots are centred 170 apart: x = i * 170 - (n - 1) * 170 / 2 with n capped
                // at 3, so two slots sit at -85 and 85 and three at -170, 0 and 170.
                attribute.PositionOnScreen(i * 170 - (((equipIncreasedAttributesStr.Count > 3) ? 3 : equipIncreasedAttributesStr.Count) - 1) * 170 / 2, (int)attribute.screenPos.y, attribute.screenPos.z);
            }
            else
            {
                attributew.SetActive(false);
            }
        }

        int waveLevel = DataCache.CurrentPlayerInfo.GetWaveLevel();
        bool isOpen = false;
        // An item counts as open once the player's wave level reaches its unlock level, or
        // whenever it is owned in any form.
        if (oldData.m_unlockLevel <= waveLevel || Global.IsOwned(status))
        {
            isOpen = true;
        }
        SpriteText textLock = m_equipmentPreveiwSubmenu.transform.FindChild("Text_Locked").GetComponent<SpriteText>();
        UIButton btnUpgrade = m_equipmentPreveiwSubmenu.transform.FindChild("ButtonUpgrade").GetComponent<UIButton>();
        SpriteText btnUpgradeText = m_equipmentPreveiwSubmenu.transform.FindChild("ButtonUpgrade/UpgradeText").GetComponent<SpriteText>();
        SpriteText textMax = m_equipmentPreveiwSubmenu.transform.FindChild("Text_Max").GetComponent<SpriteText>();
        UIButton btnEquip = m_equipmentPreveiwSubmenu.transform.FindChild("ButtonEquip").GetComponent<UIButton>();
        // Only the exact Owned status shows both Equip and Upgrade, placed at -110 and 110; other
        // owned statuses fall through to the else branch, where Equip stays hidden.
        if (status == PlayerInfo.EquipmentStatus.Owned)
        {
            btnEquip.gameObject.SetActive(true);
            textLock.Hide(true);
            buyBtn.gameObject.SetActive(false);
            btnUpgrade.gameObject.SetActive(true);
            textMax.gameObject.SetActive(false);
            if (isPreviewWeapon)
                btnEquip.methodToInvoke = "EquipWeapon";
            else
                btnEquip.methodToInvoke = "EquipOutfit";
            btnEquip.strParam = EquipmentName;
            EZScreenPlacement pos = btnEquip.GetComponent<EZScreenPlacement>();
            pos.PositionOnScreen(new Vector3(-110, pos.screenPos.y, pos.screenPos.z));

            bool isRankMax = false;
            // The upgrade label depends on whether the current level has reached that step's
            // maximum level, and the two cases use different text ids.
            if (curData.m_level == curData.m_maxLevel)
            {
                isRankMax = true;
            }
            if (isRankMax)
            {
                btnUpgradeText.Text = DataTables.GetTextDataByID(802);
            }
            else
            {
                btnUpgradeText.Text = DataTables.GetTextDataByID(801);
            }
            btnUpgrade.strParam = EquipmentName;
            pos = btnUpgrade.GetComponent<EZScreenPlacement>();
            pos.PositionOnScreen(new Vector3(110, pos.screenPos.y, pos.screenPos.z));
        }
        else
        {
            btnEquip.gameObject.SetActive(false);
            // A locked item shows its unlock level in the lock text, and all action buttons are
            // hidden.
            if (!isOpen)
            {
                textLock.Text = DataTables.GetTextDataByID(42) + " " + oldData.m_unlockLevel + " " + DataTables.GetTextDataByID(43);
                textLock.Hide(false);
                buyBtn.gameObject.SetActive(false);
                btnUpgrade.gameObject.SetActive(false);
                textMax.gameObject.SetActive(false);
            }
            else
            {
                textLock.Hide(true);
                if(!Global.IsOwned(status))
                {
                    buyBtn.gameObject.SetActive(true);
                    btnUpgrade.gameObject.SetActive(false);
                    textMax.gameObject.SetActive(false);
                }
                else
                {
                    // The next step is found through the current entry's m_nextDataId; when there
                    // is none, the max text replaces the upgrade button.
                    UpgradableEquipmentData nextData = null;
                    if (isPreviewWeapon)
                        nextData = DataTables.GetUpgradableWeaponData(curData.m_nextDataId);
                    else
                        nextData = DataTables.GetUpgradableOutfitData(curData.m_nextDataId);

                    if (nextData == null)
                    {
                        textMax.gameObject.SetActive(true);
                        textMax.Text = DataTables.GetTextDataByID(7);
                        buyBtn.gameObject.SetActive(false);
                        btnUpgrade.gameObject.SetActive(false);
                    }
                    else
                    {
                        textMax.gameObject.SetActive(false);
                        buyBtn.gameObject.SetActive(false);
                        btnUpgrade.gameObject.SetActive(true);

                        bool isRankMax = false;
                        if (curData.m_level == curData.m_maxLevel)
                        {
                            isRankMax = true;
                        }
                        if (isRankMax)
                        {
                            btnUpgradeText.Text = DataTables.GetTextDataByID(802);
                            btnUpgrade.strParam = EquipmentName;
                        }
                        else
                        {
                            btnUpgradeText.Text = DataTables.GetTextDataByID(801);
                            btnUpgrade.strParam = EquipmentName;
                        }

                        EZScreenPlacement pos = btnUpgrade.GetComponent<EZScreenPlacement>();
                        // With Equip hidden, the upgrade button is centred at x 0 instead of the
                        // 110 used beside Equip.
                        pos.PositionOnScreen(new Vector3(0, pos.screenPos.y, pos.screenPos.z));
                    }
                }
            }
        }

        SpriteText battleIntensity = m_equipmentPreveiwSubmenu.transform.FindChild("BattleIntensity/Label").GetComponent<SpriteText>();
        if (isPreviewWeapon)
        {
            battleIntensity.Text = DataTables.GetTextDataByID(663);
        }
        else
        {
            battleIntensity.Text = DataTables.GetTextDataByID(664);
        }
        // Up to five battle intensity icons are laid out 30 apart from x 0, left-aligned rather
        // than centred like the rank stars.
        for (int i = 1; i <= 5; i++)
        {
            bool active = (i <= curData.m_battleIntensity);
            EZScreenPlacement star = m_equipmentPreveiwSubmenu.transform.FindChild("BattleIntensity/IntensityIcon" + i).GetComponent<EZScreenPlacement>();
            star.gameObject.SetActive(active);
            if (active)
            {
                star.PositionOnScreen(new Vector3((i - 1) * 30f, star.screenPos.y, star.screenPos.z));
            }
        }

        Transform levelTxt = m_equipmentPreveiwSubmenu.transform.FindChild("Text_Level");
        for (int i = 1; i <= Global.EquipmentMaxRank; i++)
        {
            bool active = (i <= curData.m_rank);
            EZScreenPlacement star = m_equipmentPreveiwSubmenu.transform.FindChild("Stars/Star" + i).GetComponent<EZScreenPlacement>();
            star.gameObject.SetActive(active);
            if (active)
            {
                // The rank stars use a fixed spacing of 30 with the same centring formula as the
                // level-up panel, without screen scaling.
                star.PositionOnScreen(new Vector3((1 - curData.m_rank) * 30f / 2 + (i - 1) * 30f, star.screenPos.y, star.screenPos.z));
            }
        }
        levelTxt.GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(46) + " " + curData.m_level;

        // Recording WEAPON_PREVIEW marks this sub-menu as the open one for both weapons and
        // outfits.
        m_subMenuStatus = SubMenuStatus.WEAPON_PREVIEW;
    }
    /// <summary>
    /// Hides the old equipment preview.
    /// </summary>
    private void HideEquipmentPreviewOld()
    {
        // The work runs only while the preview is active in the hierarchy, so a second hide call
        // does nothing.
        if (m_equipmentPreveiwSubmenu.activeInHierarchy)
        {
            m_isNeedAttack = false;
            if(m_selectCharacterCopy != null)
            {
                m_selectCharacterCopy.GetComponent<BaseCharacterAi>().enabled = false;
            }
            if(m_selectCharacter != null)
            {
                Actor playAcotr = m_selectCharacter.GetComponent<Actor>();
                // The outfit recorded during the last outfit preview is restored, then the current
                // weapon is reapplied so the model returns to the player's real equipment.
                playAcotr.ChangeEquip(m_curEquipOutfitsName, Global.GetEquipTypeWithName(m_curEquipOutfitsName), false, 0);
                playAcotr.ChangeEquip(DataCache.CurrentPlayerInfo.GetCurrentWeapon(SelectCharacterType), Actor.EquipEnum.Weapon, false, 0);
            }
            PlayHideSubMenuAnimation(m_equipmentPreveiwSubmenu);
            m_ViewScrennCamara.enabled = false;
            m_subMenuStatus = SubMenuStatus.NONE;
            // Once the camera is off and the status is back to NONE, control returns to the menu
            // joystick handling.
            JoystickBackToMenu();
        }
    }

    /// <summary>
    /// Reached through the buy button's method name; it buys whatever weapon m_curPreviewWeaponName
    /// holds, so ShowEquipmentPreviewOld must have run first.
    /// </summary>
    private void BuyWeapon()
    {
        if (NetworkRequestUtils.UsingNetworkData)
        {
            short equipId = DataCache.GetPrefabIndexFromStr(m_curPreviewWeaponName);
            UpgradableEquipmentData oldData = DataTables.GetUpgradableWeaponData(equipId, 1, 1);
            // In the network path affordability is checked locally first, at the full price from
            // the entry looked up with 1 and 1, and then the request is sent with the uuid,
            // character index, weapon name and a fixed status argument.
            if ((oldData.m_hardCurrency > 0 && DataCache.CurrentPlayerInfo.GetRealSilicon() >= oldData.m_hardCurrency) || (oldData.m_softCurrency > 0 && DataCache.CurrentPlayerInfo.GetRealGold() >= oldData.m_softCurrency))
            {
                NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_SetWeaponStatus, BuyWeaponDone, DataCache.CurrentUuid, ((int)SelectCharacterType).ToString(), m_curPreviewWeaponName, 3.ToString());
            }
            else
            {
                // Without enough currency the bank screen is opened and every sub-menu is closed.
                TapBank();
                HideSubMenu(SubMenuType.ALL);
            }
        }
        else
        {
            bool buySuccess = false;
            short equipId = DataCache.GetPrefabIndexFromStr(m_curPreviewWeaponName);
            UpgradableEquipmentData oldData = DataTables.GetUpgradableWeaponData(equipId, 1, 1);
            // The local path has the same hard-over-soft order; Sub calls return success, and only
            // then is the weapon set to Equipped.
            if (oldData.m_hardCurrency > 0)
            {
                int price = oldData.m_hardCurrency;
                if (DataCache.CurrentPlayerInfo.SubSilicon(price))
                {
                    DataCache.CurrentPlayerInfo.SetWeaponStatus(SelectCharacterType, m_curPreviewWeaponName, PlayerInfo.EquipmentStatus.Equipped);
                    buySuccess = true;
                }

            }
            else if (oldData.m_softCurrency > 0)
            {
                int price = oldData.m_softCurrency;
                if (DataCache.CurrentPlayerInfo.SubGold(price))
                {
                    DataCache.CurrentPlayerInfo.SetWeaponStatus(SelectCharacterType, m_curPreviewWeaponName, PlayerInfo.EquipmentStatus.Equipped);
                    buySuccess = true;
                }
            }

            // Success runs the shared completion step directly; failure falls back to the bank
            // just like the network path.
            if (buySuccess)
            {
                BuyWeaponDoneSub();
            }
            else
            {
                TapBank();
                HideSubMenu(SubMenuType.ALL);
            }
        }
    }

    private void BuyWeaponDone(bool done, string param, Dictionary<String, String> parameters)
    {
        // A failed request or an empty response does nothing, so the completion step runs only
        // after the player info has been replaced from the returned JSON.
        if (!done)
        {
            return;
        }
        if (!string.IsNullOrEmpty(param))
        {
            JsonData jd = JsonMapper.ToObject(param);
            NetworkRequestUtils.Active.SetPlayerInfoFromJson(jd);
            BuyWeaponDoneSub();
        }
    }
    #endregion
}
