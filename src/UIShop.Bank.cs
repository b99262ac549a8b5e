/*
 * The shop screen's bank and navigation side shows paid and free gacha cards, the currency and
 * energy bank items, and the left-hand tab buttons with their badges. SelectBankTab builds the
 * scroll list for one bank sub-tab, and GachaDone shows the prize when a draw reply arrives.
 * UpdateBankTab, UpdateNewPrice and the badge methods later refresh what was built.
 * RefreshGachaButton stores the draw type in each card's ButtonStrParam, and UpdateBankTab reads
 * it back. m_bankIconCollect is an instantiated icon atlas whose child sprites supply UVs. It must
 * exist before any card is filled, and DelBank destroys it.
 */
using UnityEngine;


using System.Collections.Generic;



public partial class UIShop : MonoBehaviour

{
    /// <summary>
    /// Reply handler for a draw. The JSON is parsed and the player info is updated from it before
    /// any check. A "gem not enough" result only shows text 380 in red for four seconds and
    /// returns, so UpdateText is skipped. Otherwise the prize dialog depends on which key the reply
    /// holds: getEquipment, then getMaterialId. Nothing is shown when done is false or param is
    /// empty.
    /// </summary>
    void GachaDone(bool done, string param, Dictionary<string, string> parameters)
    {
        if (done)
        {
            if (!string.IsNullOrEmpty(param))
            {
                LitJson.JsonData node = LitJson.JsonMapper.ToObject(param);
                NetworkRequestUtils.Active.SetPlayerInfoFromJson(node);
                // The player info is set before this check, so even a failed draw writes whatever
                // the reply carries into the player data.
                if (node.Keys.Contains("result") && node["result"].ToString().Equals("gem not enough"))
                {
                    WarningMessage.Active.ShowMessage(DataTables.GetTextDataByID(380), Color.red, 4.0f);
                    return;
                }
                UpdateText();
                if (node.Keys.Contains("getEquipment"))
                {
                    // A reply holding both getEquipment and getGold shows the gold dialog, with
                    // the "Soft_6" currency icon and the amount followed by text 59. The equipment
                    // is not shown in that case.
                    if (node.Keys.Contains("getGold"))
                    {
                        WarningDialog.Active.ShowWarningDialogType2(DataTables.GetTextDataByID(1014), WarningDialog.IconType.Currency, "Soft_6", node["getGold"].ToString(), string.Empty, string.Format(DataTables.GetTextDataByID(1013), node["getGold"].ToString() + DataTables.GetTextDataByID(59)), this, string.Empty, string.Empty, string.Empty);
                    }
                    else
                    {
                        // The id is split on '_'. Part 0 is compared with the character strings,
                        // and part 2 with the first three Armor categories to choose armor or
                        // weapon. The id must therefore hold at least three parts.
                        string equipmentId = node["getEquipment"].ToString();
                        string[] idParts = equipmentId.Split('_');
                        // These defaults stay in place when part 0 matches neither character. The
                        // equipment is then looked up as a Gunner weapon.
                        WarningDialog.IconType iconType = WarningDialog.IconType.GunnerWeapon;
                        Global.CharIndex charIndex = Global.CharIndex.Gunner;
                        if (idParts[0].Equals(Global.CharString[(int)Global.CharIndex.Gunner]))
                        {
                            if (idParts[2].Equals(Armor.categoryStr[0]) || idParts[2].Equals(Armor.categoryStr[1]) || idParts[2].Equals(Armor.categoryStr[2]))
                                iconType = WarningDialog.IconType.GunnerArmor;
                            else
                                iconType = WarningDialog.IconType.GunnerWeapon;
                            charIndex = Global.CharIndex.Gunner;
                        }
                        else if (idParts[0].Equals(Global.CharString[(int)Global.CharIndex.Explode]))
                        {
                            if (idParts[2].Equals(Armor.categoryStr[0]) || idParts[2].Equals(Armor.categoryStr[1]) || idParts[2].Equals(Armor.categoryStr[2]))
                                iconType = WarningDialog.IconType.ExplodeArmor;
                            else
                                iconType = WarningDialog.IconType.ExplodeWeapon;
                            charIndex = Global.CharIndex.Explode;
                        }
                        // When no equipment data is found for this character and id, no dialog
                        // opens. The text was still refreshed above.
                        UpgradableEquipmentData upgradableEquipmentData = Global.GetCurrentUpgradableEquipmentData(charIndex, equipmentId);
                        if (upgradableEquipmentData != null)
                        {
                            string colorViaQuality = Global.GetColorViaQuality(upgradableEquipmentData.m_quality);
                            // Text 1013 is filled with the quality colour code, the item name, and
                            // a grey "(character name + text 1024)" suffix.
                            WarningDialog.Active.ShowWarningDialogType2(DataTables.GetTextDataByID(1014), iconType, upgradableEquipmentData.m_icon, string.Empty, string.Empty, string.Format(DataTables.GetTextDataByID(1013), colorViaQuality + DataTables.GetTextDataByID(upgradableEquipmentData.m_name) + "[#d3d3d3](" + Global.GetCharName(charIndex) + DataTables.GetTextDataByID(1024) + ")"), this, string.Empty, string.Empty, string.Empty);
                        }
                    }
                }
                else if (node.Keys.Contains("getMaterialId"))
                {
                    // getMaterialId must be an integer string, because int.Parse throws otherwise.
                    // getMaterialCount must also be present for the dialog line.
                    int typeid = int.Parse(node["getMaterialId"].ToString());
                    UpgradeMaterialData materialData = DataTables.GetUpgradableMaterialData(typeid);
                    if (materialData != null)
                        WarningDialog.Active.ShowWarningDialogType2(DataTables.GetTextDataByID(1014), WarningDialog.IconType.Material, DataTables.GetUpgradableMaterialIcon(materialData.m_id), node["getMaterialCount"].ToString(), string.Empty, string.Format(DataTables.GetTextDataByID(1013), "\"" + DataTables.GetTextDataByID(materialData.m_name) + "\""), this, string.Empty, string.Empty, string.Empty);
                }
            }

        }

    }



    /// <summary>
    /// Refreshes the draw cards in place, without rebuilding them. It acts only while the bank tab
    /// is open on sub-tab 0, the only sub-tab built from gacha cards.
    /// </summary>
    private void UpdateBankTab()
    {

        if (this.m_curTap == TapState.BANK && this.m_currentBankTabIndex == 0)
        {
            // Each scroll item is a page, and each child of a page is one card. That matches the
            // layout made by CreateItemObject in SelectBankTab.
            for (int page = 0; page < this.m_bankScroll.Count; ++page)
            {
                GameObject pageObject = this.m_bankScroll.GetItem(page).gameObject;
                for (int child = 0; child < pageObject.transform.childCount; ++child)
                {
                    GameObject go = pageObject.transform.GetChild(child).gameObject;
                    // The draw type comes back from the ButtonStrParam that RefreshGachaButton
                    // stored when the card was created. It is passed with isCreate false, so
                    // scaling is not applied again.
                    int type = int.Parse(go.transform.FindChild("Button").GetComponent<UIButton>().ButtonStrParam);
                    this.RefreshGachaButton(go, type, false);
                }
            }

            // Positions are recomputed after the refresh, because labels and icons may have been
            // shown or hidden.
            this.m_bankScroll.PositionItems();
        }
    }



    /// <summary>
    /// Fills one draw card for type 0 or 1: icon, tip, reward progress, free-draw timer, and the
    /// price or "free" label. With isCreate true it also scales the card and its button collider
    /// once. That is only done from SelectBankTab, because repeating it on each refresh would
    /// compound the scaling.
    /// </summary>
    private void RefreshGachaButton(GameObject go, int type, bool isCreate)
    {
        UIButton cardButton = go.transform.FindChild("Button").GetComponent<UIButton>();

        // The type is saved on the card button so that UpdateBankTab can find it later. The Gacha
        // button receives the same value as its string parameter.
        cardButton.ButtonStrParam = type.ToString();

        UIButton gachaButton = go.transform.FindChild("ButtonGacha").GetComponent<UIButton>();

        gachaButton.scriptWithMethodToInvoke = this;

        gachaButton.methodToInvoke = "Gacha";

        gachaButton.strParam = type.ToString();

        if (isCreate)
        {
            Global.ScaleAllLeavesToFitScreen(go.transform, 1.4f);

            BoxCollider collider = cardButton.GetComponent<BoxCollider>();

            if (collider != null)
            {
                // Collider size is scaled against a 640-pixel reference up to a screen height of
                // 800, and against 800 above it. At 480 px the factor is 640/480 ≈ 1.33. At 1080
                // px it is 800/1080 ≈ 0.74.
                if (Screen.height <= 800)

                    collider.size = new Vector3(collider.size.x * 640f / (float)Screen.height, collider.size.y * 640f / (float)Screen.height, collider.size.z);
                else

                    collider.size = new Vector3(collider.size.x * 800f / (float)Screen.height, collider.size.y * 800f / (float)Screen.height, collider.size.z);
            }
        }

        PackedSprite icon = go.transform.FindChild("Icon").GetComponent<PackedSprite>();

        // The atlas children are named from 1, so type 0 takes the icon from "Package_1" and type
        // 1 from "Package_2".
        PackedSprite packageIcon = this.m_bankIconCollect.transform.FindChild("Package_" + (type + 1)).GetComponent<PackedSprite>();

        icon.SetUVs(packageIcon.GetUVs());

        // The tip and reward texts are consecutive ids per type: 1007/1008 and 1009/1010.
        go.transform.FindChild("Tip").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(1007 + type);

        SpriteText rewardText = go.transform.FindChild("Reward").GetComponent<SpriteText>();

        // The reward line is hidden once that draw's total count reaches gachaCountForRewarding.
        // Otherwise it shows the target and the current count.
        if (type == 0 && Global.gacha1TotalCount >= Global.gachaCountForRewarding || type == 1 && Global.gacha2TotalCount >= Global.gachaCountForRewarding)

            rewardText.gameObject.SetActive(false);

        else
        {
            rewardText.gameObject.SetActive(true);

            rewardText.Text = string.Format(DataTables.GetTextDataByID(1009 + type), Global.gachaCountForRewarding, type == 0 ? Global.gacha1TotalCount : Global.gacha2TotalCount);

        }

        SpriteText freeTimeText = go.transform.FindChild("FreeTime").GetComponent<SpriteText>();

        // Type 0 has both a cooldown and a daily cap, while type 1 has only a cooldown. Server
        // time and free-time stamps are compared in seconds.
        if (type == 0)
        {
            // Once the cooldown has passed, a last free draw on an earlier day means the full
            // daily allowance is shown (for example 3/3). Otherwise the label shows the remaining
            // draws, or stays empty when the day's draws are used up.
            if (Global.GetServerTime() - Global.gacha1FreeTime >= Global.gacha1FreeInteval)
            {
                if (!Global.IsToday(Global.gacha1FreeTime))
                    freeTimeText.Text = DataTables.GetTextDataByID(1011) + ": " + Global.gacha1FreeDailyCount + "/" + Global.gacha1FreeDailyCount;

                else if (Global.gacha1FreeCount >= Global.gacha1FreeDailyCount)
                    freeTimeText.Text = string.Empty;
                else
                    freeTimeText.Text = DataTables.GetTextDataByID(1011) + ": " + (Global.gacha1FreeDailyCount - Global.gacha1FreeCount) + "/" + Global.gacha1FreeDailyCount;

            }

            else if (Global.gacha1FreeCount >= Global.gacha1FreeDailyCount)
                freeTimeText.Text = string.Empty;
            else
            {
                // While cooling down, the remaining seconds are formatted as hh:mm:ss. For
                // example, 3725 gives 3725/3600 = 1, 125/60 = 2 and 125%60 = 5, which is
                // "01:02:05".
                int secondsLeft = Global.gacha1FreeInteval - (Global.GetServerTime() - Global.gacha1FreeTime);

                freeTimeText.Text = string.Format(DataTables.GetTextDataByID(1012), string.Format("{0:D2}:{1:D2}:{2:D2}", secondsLeft / 3600, secondsLeft % 3600 / 60, secondsLeft % 3600 % 60));
            }
        }
        else if (Global.GetServerTime() - Global.gacha2FreeTime >= Global.gacha2FreeInteval)

            freeTimeText.Text = string.Empty;
        else
        {
            // Same countdown for type 1, driven by its own interval and time stamp.
            int secondsLeft = Global.gacha2FreeInteval - (Global.GetServerTime() - Global.gacha2FreeTime);

            freeTimeText.Text = string.Format(DataTables.GetTextDataByID(1012), string.Format("{0:D2}:{1:D2}:{2:D2}", secondsLeft / 3600, secondsLeft % 3600 / 60, secondsLeft % 3600 % 60));
        }

        // isFreeNow marks a free draw as available now, which swaps the price and gem icon for the
        // "free" label.
        bool isFreeNow = false;

        if (type == 0)
        {
            // For type 0, a draw is free when the last free draw was on an earlier day. If it was
            // today, the cooldown must have passed and draws must remain. A zero daily count never
            // makes the draw free.
            int freeDraws = 0;

            if (Global.IsToday(Global.gacha1FreeTime))
            {
                if (Global.GetServerTime() - Global.gacha1FreeTime >= Global.gacha1FreeInteval)
                    freeDraws = Global.gacha1FreeDailyCount - Global.gacha1FreeCount;

            }
            else

                freeDraws = Global.gacha1FreeDailyCount;

            if (freeDraws > 0)
                isFreeNow = true;
        }
        else if (type == 1 && Global.GetServerTime() - Global.gacha2FreeTime >= Global.gacha2FreeInteval)

            isFreeNow = true;

        SpriteText freeText = go.transform.FindChild("Free").GetComponent<SpriteText>();

        SpriteText costText = go.transform.FindChild("Cost").GetComponent<SpriteText>();

        PackedSprite gemIcon = go.transform.FindChild("GemIcon").GetComponent<PackedSprite>();

        if (isFreeNow)
        {
            gemIcon.gameObject.SetActive(false);

            costText.gameObject.SetActive(false);

            freeText.gameObject.SetActive(true);

            // Text 12 is the "free" label, the same id that FREE bank items show as their amount.
            freeText.Text = DataTables.GetTextDataByID(12);

        }
        else
        {
            gemIcon.gameObject.SetActive(true);

            costText.gameObject.SetActive(true);

            freeText.gameObject.SetActive(false);

            // The price label is set only for types 0 and 1. Other values leave the text as it
            // was.
            if (type == 0) costText.Text = Global.gacha1Price.ToString();
            else if (type == 1) costText.Text = Global.gacha2Price.ToString();
        }
    }



    /// <summary>
    /// Builds bank sub-tab index (0 to 2). It marks the tab frame, loads a fresh icon atlas, clears
    /// the scroll list and fills it page by page from GetBankItemList. Sub-tab 0 uses the gacha
    /// card template and its own per-page capacity, while the other tabs use the plain item
    /// template.
    /// </summary>
    private void SelectBankTab(int index)
    {
        this.m_currentBankTabIndex = index;

        for (int tab = 0; tab < 3; ++tab)
        {
            GameObject frame = this.m_bankPanel.transform.FindChild("Icon" + tab + "/Frame").gameObject;

            bool isSelected = tab == index;

            frame.SetActive(isSelected);
        }

        // The atlas is kept inactive because only its child sprites' UVs are copied onto the
        // cards. DelBank destroys it.
        this.m_bankIconCollect = Object.Instantiate(Resources.Load("UI/SHOP/Icon_Bank")) as GameObject;

        this.m_bankIconCollect.SetActive(false);

        this.m_curSelectBankButtonType = BankButtonType.NONE;

        this.m_bankScroll = this.m_ShopPanel.transform.FindChild("ScrollList").GetComponent<UIScrollList>();

        this.m_bankScroll.ClearList(true);

        GameObject template = index != 0 ? Resources.Load("UI/SHOP/Item_Bank") as GameObject : Resources.Load("UI/SHOP/Item_BankGacha") as GameObject;

        List<BankStruct> bankItemList = this.GetBankItemList(index);

        int count = bankItemList.Count;

        GameObject go = null;

        List<GameObject> objList = null;

       
        int maxContainItemNum = this.CountMaxContainItemNum();
        if (index == 0)
            maxContainItemNum = this.CountEquipmentMaxContainItemNum();

        // Number of pages, rounded up. For example, 7 items with 3 per page gives 7/3 = 2 with
        // remainder 1, so 3 pages.
        int pageCount = count / maxContainItemNum;
        if (count % maxContainItemNum != 0)
            ++pageCount;
        int serialNumber = 0;
        for (int page = 0; page < pageCount; ++page)
        {
            // CreateItemObject hands back the page object in go and its slot objects in objList
            // through the ref arguments. Every slot is then filled with the next list entry, and
            // the page is added to the scroll list after the loop.
            this.CreateItemObject(ref go, ref objList, template, ref count, maxContainItemNum, index == 0);
            for (int slot = 0; slot < objList.Count; ++slot)
            {
                // Each NONE entry found from serialNumber to the end of the list advances
                // serialNumber by one before the slot is assigned.
                for (int skip = serialNumber; skip < bankItemList.Count; ++skip)
                {
                    if (bankItemList[skip].m_type == BankButtonType.NONE)
                        ++serialNumber;
                }

                // The slot object is stored on the list entry, so UpdateNewPrice can find its
                // labels and buttons later.
                bankItemList[serialNumber].m_bankButton = objList[slot];
                // GACHA_1 and GACHA_2 are the two draws. They map to draw types 0 and 1 and skip
                // the price setup below.
                if ((int)bankItemList[serialNumber].m_type >= (int)BankButtonType.GACHA_1 && (int)bankItemList[serialNumber].m_type <= (int)BankButtonType.GACHA_2)
                {
                    // GACHA_1 maps to type 0 and GACHA_2 to type 1. The enum values between them
                    // must stay contiguous for this subtraction.
                    int type = (int)bankItemList[serialNumber].m_type - (int)BankButtonType.GACHA_1;

                    this.RefreshGachaButton(bankItemList[serialNumber].m_bankButton, type, true);
                    ++serialNumber;
                    continue;
                }

                UIButton buyButton = bankItemList[serialNumber].m_bankButton.transform.FindChild("Button/Button").GetComponent<UIButton>();

                PackedSprite icon = bankItemList[serialNumber].m_bankButton.transform.FindChild("Icon").GetComponent<PackedSprite>();

                SpriteText priceText = bankItemList[serialNumber].m_bankButton.transform.FindChild("Button/ButtonText").GetComponent<SpriteText>();

                SpriteText amountText = bankItemList[serialNumber].m_bankButton.transform.FindChild("NumText").GetComponent<SpriteText>();

                SpriteText hotText = bankItemList[serialNumber].m_bankButton.transform.FindChild("Text_Hot").GetComponent<SpriteText>();

                PackedSprite gemIcon = bankItemList[serialNumber].m_bankButton.transform.FindChild("Button/HardMoneyIcon").GetComponent<PackedSprite>();

                // The icon comes from the atlas child whose name is the entry's m_iconName, so
                // every non-gacha entry needs a matching child there.
                PackedSprite atlasIcon = this.m_bankIconCollect.transform.FindChild(bankItemList[serialNumber].m_iconName).GetComponent<PackedSprite>();

                icon.SetUVs(atlasIcon.GetUVs());

                // The buy button carries the item's enum value as its int parameter.
                buyButton.ButtonParam = (int)bankItemList[serialNumber].m_type;

                hotText.SetHideForScroll(true);

                // The gem icon starts hidden and is shown again only for EXCHANGE_ENERGY, which is
                // priced in hard currency.
                gemIcon.Hide(true);

                BoxCollider buttonCollider = buyButton.GetComponent<BoxCollider>();

                if (buttonCollider != null)
                {
                    // The buy-button collider uses the same 640/800 reference scaling as the gacha
                    // card button.
                    if (Screen.height <= 800)

                        buttonCollider.size = new Vector3(buttonCollider.size.x * 640f / (float)Screen.height, buttonCollider.size.y * 640f / (float)Screen.height, buttonCollider.size.z);
                    else

                        buttonCollider.size = new Vector3(buttonCollider.size.x * 800f / (float)Screen.height, buttonCollider.size.y * 800f / (float)Screen.height, buttonCollider.size.z);
                }
                if (bankItemList[serialNumber].m_type == BankButtonType.EXCHANGE || bankItemList[serialNumber].m_type == BankButtonType.EXCHANGE_ANTI)
                {
                    // Both exchange entries show text 9 on the button and no amount. Text 9 is
                    // also the title of the exchange sub-menu.
                    priceText.Text = DataTables.GetTextDataByID(9);

                    amountText.Text = string.Empty;
                }
                else if (bankItemList[serialNumber].m_type == BankButtonType.EXCHANGE_ENERGY)
                {
                    gemIcon.Hide(false);

                    // The energy exchange shows its hard-currency price and the energy amount from
                    // Global.
                    priceText.Text = string.Empty + Global.energyHardPrice;

                    amountText.Text = string.Empty + Global.energyHardNumber;
                }
                else if (bankItemList[serialNumber].m_type == BankButtonType.FREE)
                {
                    priceText.Text = DataTables.GetTextDataByID(10);

                    amountText.Text = DataTables.GetTextDataByID(12);
                }
                else
                {
                    priceText.Text = this.GetBankItemPriceString(bankItemList[serialNumber]);

                    // The button stays visible, but is hidden for a SOFT_1 already bought, an
                    // ENERGY_1 the player should not see, or a package not offered to this player.
                    // GetBankItemPriceString shows text 943 in those same cases.
                    if (bankItemList[serialNumber].m_type == BankButtonType.SOFT_1 && DataCache.CurrentPlayerInfo.m_hasBoughtSoft1)

                        buyButton.Hide(true);

                    if (bankItemList[serialNumber].m_type == BankButtonType.ENERGY_1 && !DataCache.CurrentPlayerInfo.IsShowEnergyPackage())

                        buyButton.Hide(true);

                    if ((int)bankItemList[serialNumber].m_type >= (int)BankButtonType.PACKAGE_1 && (int)bankItemList[serialNumber].m_type <= (int)BankButtonType.PACKAGE_2 && !DataCache.CurrentPlayerInfo.IsShowBankPackage(bankItemList[serialNumber].m_type))

                        buyButton.Hide(true);

                    amountText.Text = bankItemList[serialNumber].m_num.ToString();

                    // For PACKAGE_1 and PACKAGE_2, the store title of the package product replaces
                    // the plain amount.
                    if ((int)bankItemList[serialNumber].m_type >= (int)BankButtonType.PACKAGE_1 && (int)bankItemList[serialNumber].m_type <= (int)BankButtonType.PACKAGE_2)

                        amountText.Text = PurchaseManager.GetTitleByProductId(PurchaseManager.GetPackageProductId((int)bankItemList[serialNumber].m_type));

                }

                ++serialNumber;

            }

            // The filled page goes into the list only after all of its slots are set.
            this.m_bankScroll.AddItem(go);

        }

        // The list is reset to the first page, and the exchange sub-menu and purchase result are
        // hidden.
        this.m_bankScroll.ScrollToItem(0, 0.0f);

        this.InitBankSubMenu();

    }



    /// <summary>
    /// Releases what SelectBankTab created: the icon atlas and the list items. The bool test uses
    /// Unity's object conversion, which is false for a missing or destroyed list, so the method
    /// also works before any bank tab was built.
    /// </summary>
    private void DelBank()
    {
        Object.Destroy(this.m_bankIconCollect);

        if (!this.m_bankScroll)
            return;

        this.m_bankScroll.ClearList(true);
    }



    /// <summary>
    /// Re-applies prices from GetBankItemPriceString to the current sub-tab's built items, and
    /// re-hides buy buttons whose offer is no longer shown. It returns at once while
    /// UIShop.m_bankList is null.
    /// </summary>
    private void UpdateNewPrice()
    {
        if (UIShop.m_bankList == null)
            return;

        List<BankStruct> bankItemList = this.GetBankItemList(this.m_currentBankTabIndex);

        for (int i = 0; i < bankItemList.Count; ++i)
        {
            // Exchange, free and energy-exchange items keep their fixed labels. Entries not yet
            // placed in a slot have no m_bankButton and are passed over.
            if (bankItemList[i] != null && bankItemList[i].m_type != BankButtonType.EXCHANGE && (bankItemList[i].m_type != BankButtonType.EXCHANGE_ANTI && bankItemList[i].m_type != BankButtonType.FREE) && (bankItemList[i].m_type != BankButtonType.EXCHANGE_ENERGY && bankItemList[i].m_bankButton != null))
            {
                Transform priceTransform = bankItemList[i].m_bankButton.transform.FindChild("Button/ButtonText");

                // Objects without a "Button/ButtonText" child, such as draw cards, are skipped by
                // this null check.
                if (priceTransform != null)
                {
                    SpriteText priceText = priceTransform.GetComponent<SpriteText>();

                    if (priceText != null)
                    {
                        string shownPrice = priceText.Text;

                        string bankItemPriceString = this.GetBankItemPriceString(bankItemList[i]);

                        // The label is replaced only by a different non-empty string, so a blank
                        // price result never clears a price already shown.
                        if (!(shownPrice == bankItemPriceString) && bankItemPriceString != null && !string.IsNullOrEmpty(bankItemPriceString))

                            priceText.Text = bankItemPriceString;

                        if (bankItemList[i].m_type == BankButtonType.SOFT_1 && DataCache.CurrentPlayerInfo.m_hasBoughtSoft1)

                            bankItemList[i].m_bankButton.transform.FindChild("Button/Button").GetComponent<UIButton>().Hide(true);

                        if (bankItemList[i].m_type == BankButtonType.ENERGY_1 && !DataCache.CurrentPlayerInfo.IsShowEnergyPackage())

                            bankItemList[i].m_bankButton.transform.FindChild("Button/Button").GetComponent<UIButton>().Hide(true);

                        if ((int)bankItemList[i].m_type >= (int)BankButtonType.PACKAGE_1 && (int)bankItemList[i].m_type <= (int)BankButtonType.PACKAGE_2 && !DataCache.CurrentPlayerInfo.IsShowBankPackage(bankItemList[i].m_type))

                            bankItemList[i].m_bankButton.transform.FindChild("Button/Button").GetComponent<UIButton>().Hide(true);
                    }
                }
            }
        }
    }



    /// <summary>
    /// Builds the button text for a bank item. A price stored on the entry is used if present;
    /// otherwise text 371 is followed by the store price. SOFT_1, ENERGY_1 and the package types
    /// then get either a suffix or text 943 alone when the offer is unavailable.
    /// </summary>
    private string GetBankItemPriceString(BankStruct info)
    {
        string str = info.m_price;

        if (string.IsNullOrEmpty(info.m_price))

            str = DataTables.GetTextDataByID(371) + PurchaseManager.GetPrice(info.m_type);

        // A SOFT_1 not yet bought gets "(text 942)" appended. Once bought, the whole label becomes
        // text 943.
        if (info.m_type == BankButtonType.SOFT_1)

            str = !DataCache.CurrentPlayerInfo.m_hasBoughtSoft1 ? str + "(" + DataTables.GetTextDataByID(942) + ")" : DataTables.GetTextDataByID(943);

        // ENERGY_1 is shown with text 952 formatted with 1 as a suffix. If the energy package is
        // not offered, the label becomes text 943.
        if (info.m_type == BankButtonType.ENERGY_1)

            str = !DataCache.CurrentPlayerInfo.IsShowEnergyPackage() ? DataTables.GetTextDataByID(943) : str + "(" + string.Format(DataTables.GetTextDataByID(952), 1) + ")";

        // The PACKAGE_1 to PACKAGE_2 range follows the same rule, based on IsShowBankPackage for
        // the exact type.
        if ((int)info.m_type >= (int)BankButtonType.PACKAGE_1 && (int)info.m_type <= (int)BankButtonType.PACKAGE_2)

            str = !DataCache.CurrentPlayerInfo.IsShowBankPackage(info.m_type) ? DataTables.GetTextDataByID(943) : str + "(" + DataTables.GetTextDataByID(942) + ")";

        return str;
    }



    private void InitBankSubMenu()
    {
        // The purchase result panel and the exchange sub-menu start hidden each time a bank tab is
        // built. The exchange title is set to text 9.
        this.m_IapReslut.SetActive(false);

        this.m_bankExchangeSubMenu.transform.FindChild("TitleText").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(9);

        this.m_bankExchangeSubMenu.SetActive(false);

    }



    /// <summary>
    /// The icon of the selected character is hidden, so the switch shows the other character. The
    /// level shown is also the other character's: Explode's when Gunner is selected, otherwise
    /// Gunner's.
    /// </summary>
    private void InitCharacterSwitch()
    {
        GameObject exploderIcon = this.m_CharacterSwitch.transform.FindChild("IconExploder").gameObject;

        GameObject gunnerIcon = this.m_CharacterSwitch.transform.FindChild("IconGunner").gameObject;

        SpriteText levelText = this.m_CharacterSwitch.transform.FindChild("LevelText").GetComponent<SpriteText>();

        int otherLevel;

        if (UIShop.SelectCharacterType == Global.CharIndex.Gunner)
        {
            gunnerIcon.SetActive(false);

            otherLevel = DataCache.CurrentPlayerInfo.GetCharacterLevel((int)Global.CharIndex.Explode);

        }
        else
        {
            exploderIcon.SetActive(false);

            otherLevel = DataCache.CurrentPlayerInfo.GetCharacterLevel((int)Global.CharIndex.Gunner);
        }
        // The label is text 46 followed by the number. For example, level 12 is appended as "12".
        levelText.Text = DataTables.GetTextDataByID(46) + otherLevel;
    }



    private void InitPanels()
    {
        // The shop panel is set up before the sub-menu mask, and the panel animation flag is
        // cleared after both.
        this.InitShopPanel();

        this.InitSubMask();

        this.m_IsNeedPlayPanelAnim = false;

    }



    private void ShowAchievements()
    {
        //so it seems that achievements are on the character select scene

        UICharacterSelect.m_initAction = UICharacterSelect.InitAction.Achievement;

        Global.LoadScene(Global.CharacterSceneName, UIShop.TapState.WEAPON);
    }



    private void ShowLeaderboard()
    {
        //same as above.

        UICharacterSelect.m_initAction = UICharacterSelect.InitAction.Leaderboard;

        Global.LoadScene(Global.CharacterSceneName, UIShop.TapState.WEAPON);
    }



    private void SwitchCharacter(string param)
    {
        // param must be the integer value of a Global.CharIndex. The shop scene then reloads on
        // the weapon tab.
        UICharacterSelect.SelectCharacterType = (Global.CharIndex)int.Parse(param);

        Global.LoadScene(Global.ShopSceneName, UIShop.TapState.WEAPON);
    }



    private void InitSubMask()
    {
        // The mask is placed at screen origin with depth 150, then hidden until a sub-menu opens.
        this.m_SubMenuMask.GetComponentInChildren<EZScreenPlacement>().PositionOnScreen(0, 0, 150f);

        this.m_SubMenuMask.SetActive(false);
    }



    private void InitMoneyPanelPerfab()
    {
        // The three currency labels are looked up under the parent of m_MoneyAndADI and are shrunk
        // to 70% in x and y.
        this.m_energyNum = this.m_MoneyAndADI.transform.parent.FindChild("EnergyIcon/num").GetComponent<SpriteText>();

        this.m_energyNum.transform.localScale = new Vector3(0.7f, 0.7f, 1f);

        this.m_goldNum = this.m_MoneyAndADI.transform.parent.FindChild("MoneyIcon/num").GetComponent<SpriteText>();

        this.m_goldNum.transform.localScale = new Vector3(0.7f, 0.7f, 1f);

        this.m_siliconNum = this.m_MoneyAndADI.transform.parent.FindChild("HardMoneyIcon/num").GetComponent<SpriteText>();

        this.m_siliconNum.transform.localScale = new Vector3(0.7f, 0.7f, 1f);

    }



    /// <summary>
    /// Finds the four tab buttons and sets the turret button's locked or unlocked look. It then
    /// sizes and places the button scroll list for the screen height, adds the buttons in order
    /// (Bank, Weapon, Skill, Turret) and sets their badges.
    /// </summary>
    private void InitButtonList()
    {
        this.m_BankButton = this.m_PanelButtons.transform.FindChild("Bank").gameObject;

        this.m_SkillButton = this.m_PanelButtons.transform.FindChild("Skill").gameObject;

        this.m_WeaponButton = this.m_PanelButtons.transform.FindChild("Weapon").gameObject;

        this.m_TurretButton = this.m_PanelButtons.transform.FindChild("Turret").gameObject;

        // Icon, Locked, BG and BGLocked are toggled in pairs, so exactly one of each pair is
        // visible.
        if (Global.HasUnlockedFacility())
        {
            this.m_TurretButton.transform.FindChild("Icon").gameObject.SetActive(true);

            this.m_TurretButton.transform.FindChild("Locked").gameObject.SetActive(false);

            this.m_TurretButton.transform.FindChild("BG").gameObject.SetActive(true);

            this.m_TurretButton.transform.FindChild("BGLocked").gameObject.SetActive(false);

        }
        else
        {
            this.m_TurretButton.transform.FindChild("Icon").gameObject.SetActive(false);

            this.m_TurretButton.transform.FindChild("Locked").gameObject.SetActive(true);

            this.m_TurretButton.transform.FindChild("BG").gameObject.SetActive(false);

            this.m_TurretButton.transform.FindChild("BGLocked").gameObject.SetActive(true);

        }

        SpriteText nameText = this.m_buttonListGameObjct.transform.FindChild("CornerUp/Name").GetComponent<SpriteText>();

        // The user name is written to the label, but the label is then hidden.
        nameText.Text = DataCache.UserName;

        nameText.gameObject.SetActive(false);

        this.m_buttonListPanel = this.m_buttonListGameObjct.GetComponent<UIPanel>();

        UIButton skillButtonBg = this.m_SkillButton.transform.FindChild("BG").GetComponent<UIButton>();

        UIScrollList buttonScroll = this.m_buttonListGameObjct.transform.FindChild("ScrollList").GetComponent<UIScrollList>();

        EZScreenPlacement scrollPlacement = this.m_buttonListGameObjct.transform.FindChild("ScrollList").GetComponent<EZScreenPlacement>();

        EZScreenPlacement cornerBelowPlacement = this.m_buttonListGameObjct.transform.FindChild("CornerBelow").GetComponent<EZScreenPlacement>();

        this.m_buttonListPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);

        const int topOffset = 60;
        const int bottomOffset = 60;

        float rowHeight = skillButtonBg.ImageSize.y;

        float endSpacing = buttonScroll.extraEndSpacing;

        // The list needs room for five button rows plus 60 plus end spacing at both ends. For
        // example, rows of 100 and spacing 10 give 580.
        float neededHeight = (float)((double)rowHeight * 5.0 + 60.0 + (double)endSpacing * 2.0);

        // Screen height minus 110 and the 60-pixel top offset. A 640-pixel screen leaves 470, so
        // the list is capped at 470.
        float availableHeight = (float)((double)Screen.height - 110.0 - (double)topOffset);

        float listHeight = Mathf.Min(neededHeight, availableHeight);

        cornerBelowPlacement.PositionOnScreen(new Vector3(cornerBelowPlacement.screenPos.x, (float)-(Screen.height - bottomOffset), cornerBelowPlacement.screenPos.z));

        // Touch scrolling is turned off only when all rows fit. In the example, 470 is less than
        // 580, so scrolling stays on. On a 1080-pixel screen the available height is 910, so 580
        // is used and scrolling is off.
        if ((double)listHeight == (double)neededHeight)

            buttonScroll.touchScroll = false;

        else

            buttonScroll.touchScroll = true;

        // The list's centre is placed below the top offset. For a height of 470 that is 60 + 235 =
        // 295, and screen y grows negative downwards, hence the minus sign.
        float listCentreY = topOffset + listHeight / 2f;

        scrollPlacement.PositionOnScreen(new Vector3(scrollPlacement.screenPos.x, -listCentreY, scrollPlacement.screenPos.z));
        buttonScroll.SetViewableAreaPixelDimensions(buttonScroll.renderCamera, (int)buttonScroll.viewableArea.x, (int)listHeight);
        buttonScroll.AddItem(this.m_BankButton);
        buttonScroll.AddItem(this.m_WeaponButton);

        // The weapon button is pulled forward to z = -1 after the list has placed it.
        this.m_WeaponButton.transform.localPosition = this.Vector3SetZ(this.m_WeaponButton.transform.localPosition, -1f);

        buttonScroll.AddItem(this.m_SkillButton);

        buttonScroll.AddItem(this.m_TurretButton);

        buttonScroll.ScrollToItem(0, 0.0f);

        this.UpgradeButtonListBadge();
    }



    /// <summary>
    /// Refreshes all four tab badges. Each badge is hidden on the tab that is open, and otherwise
    /// reflects whether something there needs attention.
    /// </summary>
    private void UpgradeButtonListBadge()
    {
        this.UpdateBankBadge();

        this.UpdateEquipmentBadge();

        this.UpdateSkillBadge();

        this.UpdateFacilityBadge();
    }



    private void UpdateBankBadge()
    {
        GameObject gameObject = this.m_BankButton.transform.FindChild("Badge").gameObject;

        // The bank badge appears on other tabs while a free draw is available.
        if (this.m_curTap == TapState.BANK)

            gameObject.SetActive(false);

        else

            gameObject.SetActive(Global.HasFreeGacha());
    }



    private void UpdateEquipmentBadge()
    {
        GameObject gameObject = this.m_WeaponButton.transform.FindChild("Badge").gameObject;

        // On other tabs the weapon badge shows when the selected character can afford an equipment
        // upgrade or has better gear.
        if (this.m_curTap == TapState.WEAPON)

            gameObject.SetActive(false);

        else

            gameObject.SetActive(Global.CanAffordUpgradeEquipment(UIShop.SelectCharacterType) || Global.HasBetterGear(UIShop.SelectCharacterType));

    }



    private void UpdateSkillBadge()
    {
        GameObject gameObject = this.m_SkillButton.transform.FindChild("Badge").gameObject;

        // The skill badge follows whether any skill upgrade is affordable.
        if (this.m_curTap == TapState.SKILLS)

            gameObject.SetActive(false);

        else

            gameObject.SetActive(Global.CanAffordUpgradeSkill());

    }



    private void UpdateFacilityBadge()
    {
        GameObject gameObject = this.m_TurretButton.transform.FindChild("Badge").gameObject;

        // The facility badge follows whether any facility upgrade is affordable.
        if (this.m_curTap == TapState.FACILITIES)

            gameObject.SetActive(false);

        else

            gameObject.SetActive(Global.CanAffordUpgradeFacility());
    }
}
