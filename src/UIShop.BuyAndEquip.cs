/*
 * Handles the shop's buy and equip actions for weapons and outfits, and facility upgrades. Each
 * action starts in an entry method and then takes one of two paths. With network data, it sends a
 * request whose callback loads the returned JSON into the player info before calling the shared
 * "DoneSub" step. Without network data, it changes DataCache.CurrentPlayerInfo directly and then
 * calls the same step. The DoneSub steps refresh the character models, the scroll lists, the text
 * and the duel player info, and log analytics. The preview and equip name fields, the two
 * character objects and the equip cooldown timers are shared across these calls.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class UIShop : MonoBehaviour
{
	/// <summary>
	/// Runs after a weapon purchase has been applied, so it only reports and refreshes. The price
	/// comes from the weapon's data at upgrade level 1,1. A positive hard price takes priority, and
	/// the soft price is used only when the hard price is zero or less. With neither price, no
	/// analytics are logged but the UI is still refreshed.
	/// </summary>
	private void BuyWeaponDoneSub()
	{
		//updata player character weapons using prefabIndex this weapon
		
		short prefabIndex = DataCache.GetPrefabIndexFromStr(this.m_curPreviewWeaponName);
		// The result is read without a null check, so every purchasable weapon prefab index must
		// have level 1,1 data.
		UpgradableEquipmentData equipdata = DataTables.GetUpgradableWeaponData(prefabIndex, 1, 1);
		if (equipdata.m_hardCurrency > 0)
		{
			int price = equipdata.m_hardCurrency;
			TalkingDataManager.HardCurrencyConsume(DataTables.GetTextDataByID(equipdata.m_name), 1, price);
			//hard consume part flurry point
			FlurryManager.LogEventWithPara(
				FlurryManager.FlurryEventName.SpendGems,
				price.ToString(),
				"BuyWeapon"
			);
			FlurryManager.LogEventWithPara(FlurryManager.FlurryEventName.BuyEquip,
				DataTables.GetTextDataByID(equipdata.m_name),
				"100%:");
		}
		else if (equipdata.m_softCurrency > 0)
		{
			int price = equipdata.m_softCurrency;
			FlurryManager.LogEventWithPara(FlurryManager.FlurryEventName.SpendCoins,
				price.ToString(),
				"BuyWeapon"
			);
			FlurryManager.LogEventWithPara(FlurryManager.FlurryEventName.BuyEquip,
				DataTables.GetTextDataByID(equipdata.m_name),
				"100%:");
		}

		// This runs after both currency branches. The list, text and duel info then reflect the
		// weapon that was just bought.
		HideEquipmentLevelUp();
		UpdateEquippedList();
		UpdateText();


		// The level id is read from the current player info, which must already hold the bought
		// weapon for the lookup to find it.
		UpdateDuelPlayerInfo(
			DataCache.CurrentUuid
            , Actor.EquipEnum.Weapon
            , DataCache.CurrentPlayerInfo.GetWeaponUpgradableLevelId(
                UIShop.SelectCharacterType
                , m_curPreviewWeaponName
            )
		);
	}

	/// <summary>
	/// Refreshes the equip state of every entry in the weapon scroll, but does nothing unless the
	/// weapon tab is active. Each scroll item holds several child entries, and each entry is
	/// updated separately.
	/// </summary>
	private void UpdateEquippedList()
	{
		if (this.m_curTap == TapState.WEAPON)
		{
			for (int index = 0; index < this.m_weaponScroll.Count; index++)
			{
				GameObject curItem = this.m_weaponScroll.GetItem(index).gameObject;
				
				for (int i = 0; i < curItem.transform.childCount; i++)
				{
					GameObject go = curItem.transform.GetChild(i).gameObject;

                    // The button's string parameter must hold the numeric EquipEnum value, because
                    // Int32.Parse throws on any other text.
                    Actor.EquipEnum equipType = (Actor.EquipEnum)Int32.Parse(go.transform.FindChild("Button").GetComponent<UIButton>().ButtonStrParam);
                    bool isWeapon = (equipType == Actor.EquipEnum.Weapon);
                    string equipped;
					if (isWeapon)
					{
						equipped = DataCache.CurrentPlayerInfo.GetCurrentWeapon(UIShop.SelectCharacterType);
					}
					else
					{
						// The cast binds before the subtraction, so the armor category is the
						// EquipEnum value minus one. This relies on the two enums being offset by
						// exactly one for armor types.
						equipped = DataCache.CurrentPlayerInfo.GetCurrentArmor(UIShop.SelectCharacterType, (Armor.Category)equipType - 1);
					}
							
					this.UpdateEquipmentButton(go, equipped, false);
				}
			}
			// Lays out the items again after their contents change.
			m_weaponScroll.PositionItems();
		}
	}
	
	/// <summary>
	/// Plays the equip light and star effects on one entry. A null or destroyed object is ignored.
	/// Each animation starts only if it is not already playing, so repeated calls do not restart it
	/// midway.
	/// </summary>
	private void PlayEquipAnimation(GameObject go)
	{
		if (go)
		{
			PackedSprite equipSprite = go.transform.FindChild("EquipIcon").GetComponent<PackedSprite>();
			PackedSprite ownSprite = go.transform.FindChild("OwnEffect").GetComponent<PackedSprite>();
			Animation ani;

			ani = equipSprite.GetComponent<Animation>();
			if (ani && !ani.isPlaying)
			{
				ani.Play("Equip anim Light");
			}
			
			ani = ownSprite.GetComponent<Animation>();
			if (ani && !ani.isPlaying)
			{
				ani.Play("Equip anim Star");
			}
		}
	}
	
	/// <summary>
	/// In this list the button's string parameter is a prefab name, not an enum number as in the
	/// weapon list.
	/// </summary>
	private void UpdateOutfitesList(string equipName)
	{
		UIScrollList list = this.m_outfitsScroll;
		for (int index = 0; index < list.Count; index++)
		{
			GameObject curItem = list.GetItem(index).gameObject;

			for (int i = 0; i < curItem.transform.childCount; i++) 
			{
                GameObject go = curItem.transform.GetChild(i).gameObject;
				
                string prefabName = go.transform.FindChild("Button").GetComponent<UIButton>().ButtonStrParam;
				
                this.UpdateEquipButton(go, prefabName, Actor.EquipEnum.Pants, this.m_outfitsCollect);
            }

        }
        list.PositionItems();
	}

    /// <summary>
    /// Equips an owned weapon. The call is ignored for a null or empty name, and also while
    /// m_equipWeaponfitsTime is above zero. That timer is reset to m_equipCoolDownTime after each
    /// completed equip.
    /// </summary>
    private void EquipWeapon(string weaponName)
	{
		if (weaponName != null && weaponName != string.Empty && this.m_equipWeaponfitsTime <= 0)
		{
			if(NetworkRequestUtils.UsingNetworkData)
			{
				// The arguments are the player id, the character type number, the weapon name and
				// the Equipped status number. The callback later reads the name back as
				// "weaponName".
				NetworkRequestUtils.Active.Request(
					NetworkRequestUtils.Url_SetWeaponStatus, 
					EquipWeaponDone, 
					new string[] {DataCache.CurrentUuid, ((int)UIShop.SelectCharacterType).ToString(), weaponName, ((int)PlayerInfo.EquipmentStatus.Equipped).ToString()}
				);
			}
			else
			{
				// The offline path takes the character type from the selected character's Actor,
				// while the request above uses SelectCharacterType.
				Actor actor = this.m_selectCharacter.GetComponent<Actor>();
				DataCache.CurrentPlayerInfo.SetWeaponStatus(actor.m_characterType, weaponName, PlayerInfo.EquipmentStatus.Equipped);
				EquipWeaponDoneSub(weaponName);
			}
		}
	}
	
	/// <summary>
	/// Network callback for EquipWeapon. A failed request or an empty response ends here with no UI
	/// change, and the cooldown is not started.
	/// </summary>
	private void EquipWeaponDone(bool done, string param, Dictionary<string, string> parameters)
	{
		if(!done)
		{
			return;
		}
		if(!string.IsNullOrEmpty(param))
		{
			// The player info must be replaced before EquipWeaponDoneSub runs, because that method
			// reads the current weapon level from it.
			LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(param);
			NetworkRequestUtils.Active.SetPlayerInfoFromJson(jsonData);

			string weaponName = parameters["weaponName"];

			EquipWeaponDoneSub(weaponName);
		}
	}

	/// <summary>
	/// Applies an equipped weapon. It swaps the model on the selected character, refreshes the
	/// list, starts the cooldown and shows a green message for 4 seconds. It then refreshes the
	/// equipment detail panels and the duel info.
	/// </summary>
	private void EquipWeaponDoneSub(string weaponName)
	{
		Actor actor = m_selectCharacter.GetComponent<Actor>();
		actor.ChangeEquip(weaponName, Actor.EquipEnum.Weapon);
		UpdateEquippedList();
		
		// Starting the cooldown here means only a completed equip blocks the next one. Ignored or
		// failed requests do not.
		m_equipWeaponfitsTime = this.m_equipCoolDownTime;

		WarningMessage.Active.ShowMessage(
			DataTables.GetTextDataByID(13) 
			+ DataTables.GetTextDataByID(1002),
			Color.green, 4f
		);
		
		RefreshEquipmentInfo(weaponName, false);
		InitEquipmentReplaceIcons(weaponName);
		RefreshEquipmentReplaceInfo(weaponName);
		
		UpdateDuelPlayerInfo(
			DataCache.CurrentUuid
			, Actor.EquipEnum.Weapon
			, DataCache.CurrentPlayerInfo.GetWeaponUpgradableLevelId(
				UIShop.SelectCharacterType
				, weaponName
			)
		);
	}
	
	/// <summary>
	/// The body is empty, so calling it has no effect.
	/// </summary>
	public void HideOutfitesSubmenu()
	{ 
	}

	/// <summary>
	/// Buys the previewed outfit and equips it in the same step, since the status sent or set is
	/// Equipped rather than an owned state.
	/// </summary>
	private void BuyOutfites()
	{
		if (NetworkRequestUtils.UsingNetworkData)
		{
			short prefabIndex = DataCache.GetPrefabIndexFromStr(this.m_curPreviewOutfitsName);
			UpgradableEquipmentData equipdata = DataTables.GetUpgradableOutfitData(prefabIndex, 1, 1);
			// The affordability check runs only on the network path. For example, with a hard
			// price of 0, a soft price of 500 and 300 gold, neither side passes and no request is
			// sent.
			if ((equipdata.m_hardCurrency > 0 && DataCache.CurrentPlayerInfo.GetRealSilicon() >= equipdata.m_hardCurrency)
			    || (equipdata.m_softCurrency > 0 && DataCache.CurrentPlayerInfo.GetRealGold() >= equipdata.m_softCurrency))
			{
				NetworkRequestUtils.Active.Request(
					NetworkRequestUtils.Url_SetArmorStatus,
					BuyOutfitesDone,
					new string[] {DataCache.CurrentUuid, ((int)UIShop.SelectCharacterType).ToString(), this.m_curPreviewOutfitsName, ((int)PlayerInfo.EquipmentStatus.Equipped).ToString()}
				);
			}
		}
		else
		{
			// Maps the equip type to an armor category for the offline path. Any type other than
			// Hat, Upper or Pants keeps the Hat default.
			Actor.EquipEnum equipType = Global.GetEquipTypeWithName(this.m_curPreviewOutfitsName);
			
			Armor.Category ArmorIndex = Armor.Category.Hat;
			switch (equipType)
			{
			case Actor.EquipEnum.Hat:
				ArmorIndex = Armor.Category.Hat;
				break;
			case Actor.EquipEnum.Upper:
				ArmorIndex = Armor.Category.Upper;
				break;
			case Actor.EquipEnum.Pants:
				ArmorIndex = Armor.Category.Pants;
				break;
			}
			
			bool bought = false;
			
			short prefabIndex = DataCache.GetPrefabIndexFromStr(this.m_curPreviewOutfitsName);
			UpgradableEquipmentData equipdata = DataTables.GetUpgradableOutfitData(prefabIndex, 1, 1);
			// As with weapons, a positive hard price takes priority over the soft price.
			if (equipdata.m_hardCurrency > 0)
			{
				int price = equipdata.m_hardCurrency;
				// SubSilicon returns whether the amount was taken. The armor status is set only on
				// success, so a failed payment leaves the outfit unchanged.
				if (DataCache.CurrentPlayerInfo.SubSilicon(price))
				{
					DataCache.CurrentPlayerInfo.SetArmorStatus(SelectCharacterType, ArmorIndex, this.m_curPreviewOutfitsName, PlayerInfo.EquipmentStatus.Equipped);
					bought = true;
				}
			}
			else if (equipdata.m_softCurrency > 0)
			{
				int price = equipdata.m_softCurrency;
				if (DataCache.CurrentPlayerInfo.SubGold(price))
				{
					DataCache.CurrentPlayerInfo.SetArmorStatus(SelectCharacterType, ArmorIndex, m_curPreviewOutfitsName, PlayerInfo.EquipmentStatus.Equipped);
					bought = true;
				}
			}
			
			// BuyOutfitesDoneSub runs only when a payment succeeded, so a free or unaffordable
			// outfit gets no UI update.
			if(bought)
			{
				BuyOutfitesDoneSub();
			}
		}
	}

	/// <summary>
	/// Network callback for BuyOutfites. It loads the returned player info first so the DoneSub
	/// step reads the new state.
	/// </summary>
	private void BuyOutfitesDone(bool done, string param, Dictionary<string, string> parameters)
	{
		if(!done)
		{
			return;
		}
		
		if(!string.IsNullOrEmpty(param))
		{
			LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(param);
			NetworkRequestUtils.Active.SetPlayerInfoFromJson(jsonData);
			BuyOutfitesDoneSub();
		}
	}

	/// <summary>
	/// Refreshes after an outfit purchase. It reads the price again at level 1,1 to choose the same
	/// currency branch as the purchase. Only the hard-currency branch reports the TalkingData
	/// consume event.
	/// </summary>
	private void BuyOutfitesDoneSub()
	{
		Actor.EquipEnum equipType = Global.GetEquipTypeWithName(this.m_curPreviewOutfitsName);
		
		short prefabIndex = DataCache.GetPrefabIndexFromStr(this.m_curPreviewOutfitsName);
		UpgradableEquipmentData equipdata = DataTables.GetUpgradableOutfitData(prefabIndex, 1, 1);
		if (equipdata.m_hardCurrency > 0)
		{
			int price = equipdata.m_hardCurrency;
			TalkingDataManager.HardCurrencyConsume(DataTables.GetTextDataByID(equipdata.m_name), 1, price);
			
			FlurryManager.LogEventWithPara(
				FlurryManager.FlurryEventName.SpendGems,
				price.ToString(),
				"BuyOutfits"
			);
			FlurryManager.LogEventWithPara(FlurryManager.FlurryEventName.BuyEquip,
				DataTables.GetTextDataByID(equipdata.m_name),
				"100%:");

			// Records the bought outfit as equipped before the list refresh reads the equip state.
			this.m_curEquipOutfitsName = this.m_curPreviewOutfitsName;
			UpdateEquippedList();
			// The preview copy may not exist, so it is updated only when present. The current
			// weapon is applied again right after the outfit change.
			if(this.m_selectCharacterCopy)
			{
				Actor actor_copy = this.m_selectCharacterCopy.GetComponent<Actor>();
				actor_copy.ChangeEquip(this.m_curPreviewOutfitsName, equipType);
				actor_copy.ChangeEquip(DataCache.CurrentPlayerInfo.GetCurrentWeapon(UIShop.SelectCharacterType), Actor.EquipEnum.Weapon);
			}
		}
		else if (equipdata.m_softCurrency > 0)
		{
			int price = equipdata.m_softCurrency;
			
			if(this.m_selectCharacterCopy)
			{
				Actor actor_copy = this.m_selectCharacterCopy.GetComponent<Actor>();
				actor_copy.ChangeEquip(this.m_curPreviewOutfitsName, equipType);
				actor_copy.ChangeEquip(DataCache.CurrentPlayerInfo.GetCurrentWeapon(UIShop.SelectCharacterType), Actor.EquipEnum.Weapon);
			}
			
			
			this.m_curEquipOutfitsName = this.m_curPreviewOutfitsName;
			UpdateEquippedList();				

			FlurryManager.LogEventWithPara(
				FlurryManager.FlurryEventName.SpendCoins,
				price.ToString(),
				"BuyOutfits"
			);
			FlurryManager.LogEventWithPara(FlurryManager.FlurryEventName.BuyEquip,
				DataTables.GetTextDataByID(equipdata.m_name),
				"100%:");
		}

		// These run whether or not either price branch matched.
		HideEquipmentLevelUp();
		UpdateText();
		
		// equipType is passed as the slot, so the duel info is updated for whichever outfit slot
		// the name maps to.
		UpdateDuelPlayerInfo(
			DataCache.CurrentUuid
            , equipType
            , DataCache.CurrentPlayerInfo.GetOutfitUpgradableLevelId(
                SelectCharacterType
				, this.m_curPreviewOutfitsName
			)
		);
	}
	
	/// <summary>
	/// Equips an owned outfit. The same name and cooldown guard as EquipWeapon applies, but it uses
	/// the separate m_equipOutfitsTime timer.
	/// </summary>
	private void EquipOutfit(string outfitesName)
	{
		if (outfitesName != null && outfitesName != string.Empty && this.m_equipOutfitsTime <= 0)
		{
			Actor actor = this.m_selectCharacter.GetComponent<Actor>();
			if(NetworkRequestUtils.UsingNetworkData)
			{
				NetworkRequestUtils.Active.Request(
					NetworkRequestUtils.Url_SetArmorStatus,
					EquipOutfitDone,
					new string[] {DataCache.CurrentUuid, ((int)actor.m_characterType).ToString(), outfitesName, ((int)PlayerInfo.EquipmentStatus.Equipped).ToString()}
				);
			}
			else
			{
				// Offline, the category comes from Global.GetArmorCategoryByName rather than from
				// the switch used in BuyOutfites.
				DataCache.CurrentPlayerInfo.SetArmorStatus(actor.m_characterType, Global.GetArmorCategoryByName(outfitesName), outfitesName, PlayerInfo.EquipmentStatus.Equipped);
				EquipOutfitDoneSub(outfitesName);
			}
		}
	}
	
	/// <summary>
	/// Network callback for EquipOutfit. The outfit name is read back from the request parameters
	/// under "armorName".
	/// </summary>
	private void EquipOutfitDone(bool done, string param, Dictionary<string, string> parameters)
	{
		if(!done)
		{
			return;
		}

		if(!string.IsNullOrEmpty(param))
		{
			LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(param);
			NetworkRequestUtils.Active.SetPlayerInfoFromJson(jsonData);

			string outfitesName = parameters["armorName"];
			EquipOutfitDoneSub(outfitesName);
		}
	}

	/// <summary>
	/// Applies an equipped outfit to the selected character and to its copy when one exists. It
	/// then shows the green success message, refreshes the detail panels, list and text, and starts
	/// the outfit cooldown.
	/// </summary>
	private void EquipOutfitDoneSub(string outfitesName)
	{
		Actor.EquipEnum equipType = Global.GetEquipTypeWithName(outfitesName);

		Actor actor = this.m_selectCharacter.GetComponent<Actor>();
		actor.ChangeEquip(outfitesName, equipType);
		// After every outfit change, the current weapon is applied again on both models.
		actor.ChangeEquip(DataCache.CurrentPlayerInfo.GetCurrentWeapon(SelectCharacterType), Actor.EquipEnum.Weapon);
	
		if (this.m_selectCharacterCopy) 
		{
			actor = this.m_selectCharacterCopy.GetComponent<Actor>();
			actor.ChangeEquip(outfitesName, equipType);
			actor.ChangeEquip(DataCache.CurrentPlayerInfo.GetCurrentWeapon(SelectCharacterType), Actor.EquipEnum.Weapon);
					
		}

		WarningMessage.Active.ShowMessage(
			DataTables.GetTextDataByID(13) 
			+ DataTables.GetTextDataByID(1002),
			Color.green, 4f
		);
		
		RefreshEquipmentInfo(outfitesName, false);
		InitEquipmentReplaceIcons(outfitesName);
		RefreshEquipmentReplaceInfo(outfitesName);
		
		UpdateEquippedList();
		UpdateText();
		
		this.m_equipOutfitsTime = this.m_equipCoolDownTime;

		UpdateDuelPlayerInfo(
			DataCache.CurrentUuid
			, equipType
			, DataCache.CurrentPlayerInfo.GetOutfitUpgradableLevelId(
				UIShop.SelectCharacterType
				, outfitesName
			)
		);
	}

	/// <summary>
	/// Fills and shows the upgrade panel for one facility type. It shows stats for the current and
	/// next level, the next upgrade cost, and either the level-up button, the more-coins button or
	/// the max text. If the player's wave level is below the facility's unlock level, it returns
	/// before showing anything or changing the submenu status.
	/// </summary>
	private void ShowFacilitiesSubmenu(int type)
    {
        GameObject gameObjectWithPerfab = FacilitiesManager.Active.GetFacilitiesPerfab(type);
        if (gameObjectWithPerfab)
        {
            FacilitiesBase facilities = gameObjectWithPerfab.GetComponent<FacilitiesBase>();
            if (facilities)
            {
				int wavelevel = DataCache.CurrentPlayerInfo.GetWaveLevel();
				if(wavelevel < facilities.unlockLevel)
				{
					return;
				}

                FlurryManager.LogEventWithPara(
                    FlurryManager.FlurryEventName.PreviewFacilities,
                    gameObjectWithPerfab.name,
                    FlurryManager.FlurryAssistantTag.FacilitiesName.ToString()
                );

                // The next level's data is null once the facility is at its highest level. That
                // case drives the max-level layout further down.
                int curlevel = DataCache.CurrentPlayerInfo.GetFacilitiesLevel(type);
                int nextlevel = curlevel + 1;
				FacilitiesData curLevelData = DataTables.GetFacilitiesData(type, curlevel);
                FacilitiesData nextLevelData = DataTables.GetFacilitiesData(type, nextlevel);
                GameObject subMenu = m_facilitiesSubMenu;
                GameObject icons = m_facilitiesIconCollect;
                subMenu.SetActive(true);
                GameObject moreCoins = subMenu.transform.FindChild("ButtonMoreCoins").gameObject;
                GameObject moreRocks = subMenu.transform.FindChild("ButtonMoreRocks").gameObject;
                SpriteText description = subMenu.transform.FindChild("BGBlack/ScrollList/Mover/DescribeTxt").GetComponent<SpriteText>();
                UIScrollList descriptionList = subMenu.transform.FindChild("BGBlack/ScrollList").GetComponent<UIScrollList>();
                SpriteText faciLevel = subMenu.transform.FindChild("BGBlack/ICON/LevelTxt").GetComponent<SpriteText>();
                SpriteText faciName = subMenu.transform.FindChild("NameTxt").GetComponent<SpriteText>();
                PackedSprite faciIcon = subMenu.transform.FindChild("BGBlack/ICON").GetComponent<PackedSprite>();
                SpriteText maxText = subMenu.transform.FindChild("MaxText").GetComponent<SpriteText>();
                UIButton levelUpBtn = subMenu.transform.FindChild("ButtonLevelUp").GetComponent<UIButton>();
                PackedSprite priceIcon = subMenu.transform.FindChild("Money/MoneyIcon").GetComponent<PackedSprite>();
                EZScreenPlacement placement = subMenu.transform.FindChild("Money/MoneyIcon").GetComponent<EZScreenPlacement>();
                SpriteText upgradeCost = subMenu.transform.FindChild("Money/MoneyNumText").GetComponent<SpriteText>();
                SpriteText upgrade = subMenu.transform.FindChild("ButtonLevelUp/UpgradeText").GetComponent<SpriteText>();
                PackedSprite theIcon = icons.transform.FindChild(facilities.iconName).GetComponent<PackedSprite>();//the icon of turret
                faciIcon.SetUVs(theIcon.GetUVs());//update the icon
                description.Text = DataTables.GetTextDataByID(facilities.DescribeTextId, Global.LanguageType);
                descriptionList.RepositionItems();
                descriptionList.ScrollToItem(0, 0);
                faciName.Text = DataTables.GetTextDataByID(facilities.NameTextId, Global.LanguageType);
                // The level label is text 46 followed by the current level number.
                faciLevel.Text = DataTables.GetTextDataByID(46, Global.LanguageType) + curlevel;
                maxText.Text = DataTables.GetTextDataByID(7, Global.LanguageType);
                levelUpBtn.ButtonParam = type;
                if (nextLevelData != null)
                {
                    upgradeCost.Text = nextLevelData.m_upgradeCost.ToString();
                }
                else
                {
                    upgradeCost.Text = string.Empty;
                }
                // Shifts the money icon left by half the cost text's scaled width. For example, a
                // scaled width of 60 moves it to -30.
                int width3 = (int)(upgradeCost.GetScreenWidth(upgradeCost.Text) * upgradeCost.transform.localScale.x);
                placement.PositionOnScreen(-width3 / 2, 0, 0f);
                upgrade.Text = DataTables.GetTextDataByID(6);
                GameObject line1 = subMenu.transform.FindChild("Recoder1").gameObject;
                GameObject line2 = subMenu.transform.FindChild("Recoder2").gameObject;
                // Only two stat rows exist, and Recoder2 is filled first. Stats are tried in the
                // order HP, attack count, attack power, interval and radius, and a stat gets a row
                // only if its current value is above zero. For example, with HP 0, attack count 3
                // and power 20, Recoder2 shows the count and Recoder1 shows the power.
                List<GameObject> lines = new List<GameObject>();
                lines.Add(line2);
                lines.Add(line1);
                int hpvalue = curLevelData.m_hp;
                int atknumvalue = curLevelData.m_attackNum;
                int atkvalue = curLevelData.m_attackPow;
                float atkIntervalvalue = curLevelData.m_attackInterval;
                float radiusvalue = curLevelData.m_radius;
                // At max level, each "Next" value is the current value, so every row shows no
                // change.
                int hpNext = hpvalue;
                int atkNumNext = atknumvalue;
                int atkNext = atkvalue;
                float atkIntervalNext = atkIntervalvalue;
                float radiusNext = radiusvalue;
                if (nextLevelData != null)
                {
                    hpNext = nextLevelData.m_hp;
                    atkNumNext = nextLevelData.m_attackNum;
                    atkNext = nextLevelData.m_attackPow;
                    atkIntervalNext = nextLevelData.m_attackInterval;
                    radiusNext = nextLevelData.m_radius;
                }
                int index = 0;
                if (hpvalue > 0 && index < lines.Count)
                {
                    processRecodeShow(lines[index], DataTables.GetTextDataByID(8), hpvalue, hpNext, false, string.Empty);
                    index++;
                }
                if (atknumvalue > 0 && index < lines.Count)
                {
                    processRecodeShow(lines[index], DataTables.GetTextDataByID(54), atknumvalue, atkNumNext, false, string.Empty);
                    index++;
                }
                if (atkvalue > 0 && index < lines.Count)
                {
                    processRecodeShow(lines[index], DataTables.GetTextDataByID(41), atkvalue, atkNext, false, string.Empty);
                    index++;
                }
				if (atkIntervalvalue > 0 && index < lines.Count)
				{
					processRecodeShow(lines[index], DataTables.GetTextDataByID(55), atkIntervalvalue, atkIntervalNext, false, string.Empty);
					index++;
				}
                if (radiusvalue > 0 && index < lines.Count)
                {
                    processRecodeShow(lines[index], DataTables.GetTextDataByID(56), radiusvalue, radiusNext, false, string.Empty);
                    index++;
                }
                // Rows left unfilled are hidden so they do not show stale values from a previous
                // facility.
                for (int i = 0; i < lines.Count; i++)
                {
                    if (i < index)
                    {
                        lines[i].SetActive(true);
                    }
                    else
                    {
                        lines[i].SetActive(false);
                    }
                }
                // At max level, the blinking cost animation is stopped before the cost is hidden.
                // The cost and icon are hidden, the max text is shown, and both buttons are
                // removed.
                if (nextLevelData == null)
                {
                    maxText.Hide(false);
                    upgradeCost.gameObject.animation.Stop();
                    upgradeCost.Hide(true);
                    priceIcon.Hide(true);
                    moreCoins.SetActive(false);
                    moreRocks.SetActive(false);
                    levelUpBtn.gameObject.SetActive(false);
                }
                else
                {
                    maxText.Hide(true);
                    // When gold is short, the level-up button is disabled and hidden, the cost
                    // blinks in red, and the more-coins button is offered instead.
                    if (DataCache.CurrentPlayerInfo.GetRealGold() < nextLevelData.m_upgradeCost)
                    {
                        levelUpBtn.controlIsEnabled = false;
                        upgradeCost.SetColor(UIShop.MenuColorRed);
                        upgradeCost.gameObject.animation.Play(Global.Animation_Blink, PlayMode.StopAll);
                        moreCoins.SetActive(true);
                        moreRocks.SetActive(false);
                        levelUpBtn.gameObject.SetActive(false);
                    }
                    else
                    {
                        levelUpBtn.controlIsEnabled = true;
                        upgradeCost.SetColor(UIShop.MenuColorWhite);

						upgradeCost.gameObject.animation.Play(Global.Animation_Static, PlayMode.StopAll);
                        moreCoins.SetActive(false);
                        moreRocks.SetActive(false);
                        levelUpBtn.gameObject.SetActive(true);
                    }
                }
                PlayShowSubMenuAnimation(subMenu);
            }
        }
        // This line is also reached when the prefab or its FacilitiesBase is missing. In that case
        // the status is set even though no panel was filled.
        m_subMenuStatus = SubMenuStatus.TURRET_UPGRADE;
    }


	/// <summary>
	/// Acts only while the panel is active. It then clears the submenu status and returns joystick
	/// focus to the menu.
	/// </summary>
	private void HideFacilitiesUpgrade()
	{
		if (this.m_facilitiesSubMenu.active) 
		{
			this.PlayHideSubMenuAnimation(m_facilitiesSubMenu);
			
			
			m_subMenuStatus = UIShop.SubMenuStatus.NONE;
			JoystickBackToMenu();
		}
	}

    /// <summary>
    /// Raises a facility by one level. It needs data for both the current and the next level, so at
    /// max level the call does nothing. The cost is the next level's m_upgradeCost.
    /// </summary>
    private void FacilitiesUpgrade(int type)
    {
        int level = DataCache.CurrentPlayerInfo.GetFacilitiesLevel(type);

		FacilitiesData curLevelData = DataTables.GetFacilitiesData(type, level);
        FacilitiesData nextLevelData = DataTables.GetFacilitiesData(type, level + 1);
        if (curLevelData != null && nextLevelData != null)
        {
            if(NetworkRequestUtils.UsingNetworkData)
            {
                NetworkRequestUtils.Active.Request(
                    NetworkRequestUtils.Url_FacilityLevelUp,
                    FacilitiesUpgradeDone,
                    new string[] {DataCache.CurrentUuid, type.ToString()}
                );
            }
            else
            {
                // Offline, the level rises only if SubGold succeeds in taking the full cost.
                if(DataCache.CurrentPlayerInfo.SubGold(nextLevelData.m_upgradeCost))
                {
                    DataCache.CurrentPlayerInfo.FacilitiesUpLevel(type);
                    FacilitiesUpgradeDoneSub(type, level + 1);
                }
            }
        }
    }
	
	private void FacilitiesUpgradeDone(bool done, string param, Dictionary<string, string> parameters)
	{
		if(!done)
		{
			return;
		}
		
		if(!string.IsNullOrEmpty(param))
		{
			LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(param);
			NetworkRequestUtils.Active.SetPlayerInfoFromJson(jsonData);

            // The new level is read from the refreshed player info rather than computed, so the
            // server's result is what gets displayed.
            int type = int.Parse(parameters["facilityType"]);
			int newlevel = DataCache.CurrentPlayerInfo.GetFacilitiesLevel(type);
            FacilitiesUpgradeDoneSub(type, newlevel);
		}
	}
	
	/// <summary>
	/// level is the level just reached. Its data holds the cost that was paid: upgrading from 2
	/// uses level 3's cost, and this step then reads level 3's data again. The success message is
	/// shown even if that data is missing.
	/// </summary>
	private void FacilitiesUpgradeDoneSub(int type, int level)
	{
		WarningMessage.Active.ShowMessage(DataTables.GetTextDataByID(6) + DataTables.GetTextDataByID(1002),Color.green, 4f);
		FacilitiesData nextLevelData = DataTables.GetFacilitiesData(type, level);
        if (nextLevelData != null)
		{
			//update
			UpdateText();

			//refresh facility submenu
            ShowFacilitiesSubmenu(type);

			FlurryManager.LogEventWithPara(
				FlurryManager.FlurryEventName.SpendCoins,
				nextLevelData.m_upgradeCost.ToString(),
				FlurryManager.FlurryAssistantTag.FacilityLevelUp.ToString()
			);
			
			// Each child's button holds the facility type in ButtonParam. Every facility entry is
			// refreshed, not only the upgraded one, since the gold spent can change what the other
			// entries can afford.
			for (int index = 0; index < m_facilitiesScroll.Count; index++)
			{
				GameObject curItem = m_facilitiesScroll.GetItem(index).gameObject;
				
				for (int i = 0; i < curItem.transform.childCount; i++)
				{
					GameObject go = curItem.transform.GetChild(i).gameObject;
					int tryTurretType = go.transform.FindChild("Button").GetComponent<UIButton>().ButtonParam;
					GameObject turretPerfab = FacilitiesManager.Active.GetFacilitiesPerfab(tryTurretType);
					if (turretPerfab)
					{
						FacilitiesBase turretClass = turretPerfab.GetComponent<FacilitiesBase>();
						if (turretClass)
						{
							UpdateFacilitiesButton(turretClass, go);
						}
					}
				}
			}
			
			m_facilitiesScroll.PositionItems();
		}
	}
}
