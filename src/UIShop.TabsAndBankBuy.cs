/*
 * Runs the shop's tab bar and its bank page. Switching tabs tears down the previous tab's content
 * and panel, lights the new tab's button, sets the header text and then calls InitTab. Bank
 * buttons lead to one of these: a silicon-to-gold exchange sub-menu, an energy confirmation
 * dialog, a package preview dialog that calls BuyPackage, or a direct UcSdkAgent payment.
 * ShowConnectingIAP locks UI input and shows a loading panel, and HideConnectingIAP unlocks input
 * and hides it. The exchange either sends a network request, whose callback applies the player
 * data the server returns, or changes the local balances directly, and both paths end in
 * ExchangeHardToSoftDoneSub. Helpers also read the selected character's equipped gear stats and
 * lay out stat comparison rows.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class UIShop : MonoBehaviour
{
	public void UpdateText()
	{
		int gold = DataCache.CurrentPlayerInfo.GetRealGold();
		int silicon = DataCache.CurrentPlayerInfo.GetRealSilicon();
		
		// Gold and silicon labels are assigned only when their text differs, so an unchanged value
		// does not rewrite the label; the energy label is rebuilt on every call.
		if (m_goldNum.Text != gold.ToString())
		{
			m_goldNum.Text = gold.ToString();
		}
		
		if (m_siliconNum.Text != silicon.ToString())
		{
			m_siliconNum.Text = silicon.ToString();
		}
		
		m_energyNum.Text = DataCache.CurrentPlayerInfo.GetEnergy().ToString() + "/" + Global.MAX_ENERGY;
		// The energy label's scale is forced back to 0.7 on x and y each time the text is set.
		m_energyNum.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
	}
	
	/// <summary>
	/// Scans the selected character's weapon names in list order and returns the attack power of
	/// the first equipped or prepared one whose name contains "_A_" (for Weapon_1) or "_B_" (for
	/// Weapon_2). Any other WeaponType value, or no match, returns 0.
	/// </summary>
	private float GetCharacterWeaponAtk(Global.WeaponType type)
	{
		List<string> ws = DataCache.m_stringWeapon[(int)SelectCharacterType];
		
		for (int i=0; i<ws.Count; i++)
		{
			string str = ws[i];
			PlayerInfo.EquipmentStatus st = DataCache.CurrentPlayerInfo.GetEquipStatus(str);
			
			if (st == PlayerInfo.EquipmentStatus.Equipped || st == PlayerInfo.EquipmentStatus.Prepared)
			{
				if ((str.Contains("_A_") && type == Global.WeaponType.Weapon_1) || (str.Contains("_B_") && type == Global.WeaponType.Weapon_2))
				{
					return Global.GetWeaponCurrentAttackPower(SelectCharacterType, str);
				}
			}
		}			
		
		return 0;
	}
			
	private float GetCharacterOutfitesHp(Actor.EquipEnum type)
	{
		List<string> os = null;
		
		// Armor slot columns are 0 for Hat, 1 for Upper and 2 for Pants; the cases are listed in a
		// different order. Any other EquipEnum value leaves os null, and the method returns 0.
		switch (type)
		{
		case Actor.EquipEnum.Hat:
			os = DataCache.m_stringArmor[(int)SelectCharacterType, 0];
			break;
		case Actor.EquipEnum.Pants:
			os = DataCache.m_stringArmor[(int)SelectCharacterType, 2];
			break;
		case Actor.EquipEnum.Upper:
			os = DataCache.m_stringArmor[(int)SelectCharacterType, 1];
			break;
		}
		
		if (os != null)
		{
			for (int i=0; i<os.Count; i++)
			{
				string str = os[i];
				PlayerInfo.EquipmentStatus st = DataCache.CurrentPlayerInfo.GetEquipStatus(str);
				
				// Only Equipped counts here, whereas the weapon lookups also accept Prepared.
				if (st == PlayerInfo.EquipmentStatus.Equipped)
				{
					return Global.GetOutfitCurrentHitpoint(SelectCharacterType, str);
				}
			}		
		}
		
		return 0;
	}
	
	/// <summary>
	/// Returns the name of the first equipped or prepared item in the slot. An unsupported
	/// EquipEnum returns string.Empty, but a supported slot with no match returns null, so callers
	/// can tell the two apart. For armor slots the WeaponType argument is ignored.
	/// </summary>
	private string GetCharacterDatacasheCurEquipName(Actor.EquipEnum equipEnum, Global.WeaponType type)
	{
		List<string> os = null;
		
		switch (equipEnum)
		{
		case Actor.EquipEnum.Hat:
			os = DataCache.m_stringArmor[(int)SelectCharacterType, 0];
			break;
		case Actor.EquipEnum.Pants:
			os = DataCache.m_stringArmor[(int)SelectCharacterType, 2];
			break;
		case Actor.EquipEnum.Upper:
			os = DataCache.m_stringArmor[(int)SelectCharacterType, 1];
			break;
		case Actor.EquipEnum.Weapon: 
			os = DataCache.m_stringWeapon[(int)SelectCharacterType];
			break;
		default:
			return string.Empty;
		}
		
		for (int i=0; i<os.Count; i++)
		{
			string str = os[i];
			PlayerInfo.EquipmentStatus st = DataCache.CurrentPlayerInfo.GetEquipStatus(str);
			
			if (st == PlayerInfo.EquipmentStatus.Equipped || st == PlayerInfo.EquipmentStatus.Prepared)
			{
				// For weapons the first qualifying name is skipped unless its "_A_"/"_B_" marker
				// matches the requested type, so the loop keeps looking at later entries.
				if (equipEnum == Actor.EquipEnum.Weapon)
				{
					if (str.Contains("_A_") && type == Global.WeaponType.Weapon_1)
					{
						return str;
					}
					else if (str.Contains("_B_") && type == Global.WeaponType.Weapon_2)
					{
						return str;
					}
				}
				else
				{
					return str;
				}
			}
		}		
				
		return null;
	}
	
	/// <summary>
	/// Vector3 is a struct, so Set changes only the local copy. Callers must assign the returned
	/// value back to localPosition, as the tab code does.
	/// </summary>
	private Vector3 Vector3SetZ(Vector3 vector, float z)
	{
		vector.Set(vector.x, vector.y, z);
		return vector;
	}
	
	/// <summary>
	/// Hides every tab light, undoes the last tab, shows the new one, records m_curTap and finally
	/// calls InitTab. Nothing here stops lastActiveState from equalling activeState; the Tap*
	/// callers guard against reselecting the current tab. An activeState that matches no case
	/// leaves every light hidden and the header text unchanged.
	/// </summary>
	public void SetCurActiveTap(TapState lastActiveState, TapState activeState)
	{
		SpriteText textUI = m_TapNameText.GetComponent<SpriteText>();
		
		PackedSprite bankButtonLight = m_BankButton.transform.FindChild("Light").GetComponent<PackedSprite>();
		PackedSprite weaponButtonLight = m_WeaponButton.transform.FindChild("Light").GetComponent<PackedSprite>();
		PackedSprite skillButtonLight = m_SkillButton.transform.FindChild("Light").GetComponent<PackedSprite>();
		PackedSprite turretButtonLight = m_TurretButton.transform.FindChild("Light").GetComponent<PackedSprite>();
		
		bankButtonLight.SetHideForScroll(true);
		weaponButtonLight.SetHideForScroll(true);
		skillButtonLight.SetHideForScroll(true);
		turretButtonLight.SetHideForScroll(true);
		
		// Teardown for the tab being left: its content is deleted, its panel is dismissed or
		// hidden, and its button goes back to z = 0.
		switch (lastActiveState)
		{
		case TapState.BANK:
			DelBank();
			m_bankPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
			m_BankButton.transform.localPosition = Vector3SetZ(m_BankButton.transform.localPosition, 0);
			break;
		case TapState.FACILITIES:
			DelFacilities();
			HideFacilityPanel();
			m_TurretButton.transform.localPosition = Vector3SetZ(m_TurretButton.transform.localPosition, 0);
			break;
		case TapState.SKILLS:
			DelSkill();
			HideSkillPanel();
			m_SkillButton.transform.localPosition = Vector3SetZ(m_SkillButton.transform.localPosition, 0);
			break;
		case TapState.WEAPON:
			DelWeapon();
			HideSwitchPanel();
			// m_WeaponPanel is tested through Unity's object-to-bool check before its transition
			// is started, here and when the tab is shown.
			if (m_WeaponPanel)
				m_WeaponPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
			m_WeaponButton.transform.localPosition = Vector3SetZ(m_WeaponButton.transform.localPosition, 0);
			break;
		}

		switch (activeState)
		{
		// The new tab's button is moved to z = -1, so only the active button sits at that depth.
		// The header text comes from DataTables by ID.
		case TapState.BANK:
			textUI.Text = DataTables.GetTextDataByID(1);
			bankButtonLight.SetHideForScroll(false);
			m_BankButton.transform.localPosition = Vector3SetZ(m_BankButton.transform.localPosition, -1);
			break;
		case TapState.FACILITIES:
			textUI.Text = DataTables.GetTextDataByID(5);
			turretButtonLight.SetHideForScroll(false);
			m_TurretButton.transform.localPosition = Vector3SetZ(m_TurretButton.transform.localPosition, -1);
			break;
		case TapState.SKILLS:
			textUI.Text = DataTables.GetTextDataByID(4);
			skillButtonLight.SetHideForScroll(false);
			m_SkillButton.transform.localPosition = Vector3SetZ(m_SkillButton.transform.localPosition, -1);
			break;
		case TapState.WEAPON:
			textUI.Text = DataTables.GetTextDataByID(2);
			weaponButtonLight.SetHideForScroll(false);
			// The weapon panel transition and the m_LastSelectWeaponType snapshot happen only
			// while m_firstStar is true; otherwise only the light, title and depth change.
			if (m_firstStar)
			{
				if (m_WeaponPanel)
					m_WeaponPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
				m_LastSelectWeaponType = m_SelectEquipType;
			}
			m_WeaponButton.transform.localPosition = Vector3SetZ(m_WeaponButton.transform.localPosition, -1);
			break;
		}
		
		// m_curTap is set before InitTab so that InitTab builds content for the new tab.
		m_curTap = activeState;

		InitTab();
	}
	
	private void TapBankPromote()
	{
		TapBank(true);
	}

	/// <summary>
	/// bankIndex goes through int.Parse, so non-numeric text throws before any tab switch happens.
	/// The index is stored even if TapBank then does nothing.
	/// </summary>
	private void TapBank(string bankIndex)
	{
		m_currentBankTabIndex = int.Parse(bankIndex);
		TapBank (false);
	}

	private void TapBank()
	{
		TapBank(false);
	}

	private void TapBank(bool flag)
	{
		// The bank tab opens only while NextState is GROUP_SHOP and the bank is not already
		// current. Here sub-menus are hidden after the switch, while TapWeapon and TapFacilites
		// hide them first.
		if (NextState == PanelGroupState.GROUP_SHOP && m_curTap != TapState.BANK)
		{
			FlurryManager.LogEventWithPara("EnterShopTab", "Bank", "TabName");
			
			SetCurActiveTap(m_curTap, TapState.BANK);
			HideSubMenu(SubMenuType.ALL);
		}
	}

	private void TapWeapon()
	{
		if (m_curTap != TapState.WEAPON)
		{
			FlurryManager.LogEventWithPara("EnterShopTab", "Weapon", "TabName");

			HideSubMenu(SubMenuType.ALL);
			SetCurActiveTap(m_curTap, TapState.WEAPON);
		}
	}
	
	/// <summary>
	/// TapSkill switches tabs without calling HideSubMenu.
	/// </summary>
	private void TapSkill()
	{
		if (m_curTap != TapState.SKILLS)
		{
			FlurryManager.LogEventWithPara("EnterShopTab", "Skill", "TabName");

			SetCurActiveTap(m_curTap, TapState.SKILLS);
		}
	}
	
	private void TapFacilites()
	{
		// While no facility is unlocked, a red warning is shown with the unlock level formatted
		// into text 1006, and the tab stays as it was.
		if (!Global.HasUnlockedFacility())
		{
			WarningMessage.Active.ShowMessage(string.Format(DataTables.GetTextDataByID(1006), Global.GetFacilityUpgradeUnlockLevel()), Color.red, 4);
			return;		
		}

		if (m_curTap != TapState.FACILITIES)
		{
			FlurryManager.LogEventWithPara("EnterShopTab", "Facilities", "TabName");

			HideSubMenu(SubMenuType.ALL);
			SetCurActiveTap(m_curTap, TapState.FACILITIES);
		}
	}
		
	private void changeTapButtonColor(GameObject selectText)
	{
	}
	
	/// <summary>
	/// TapBank may do nothing (wrong NextState or bank already open), but HideSubMenu still runs,
	/// so the sub-menus close either way.
	/// </summary>
	private void HideCharacterSubMenuAndGoToBank()
	{
		TapBank();
		HideSubMenu(SubMenuType.ALL);
	}
	
	private void HideWeaponPreviewSubMenuAndGoToBank()
	{
		TapBank();
		HideSubMenu(SubMenuType.ALL);
	}
	
	/// <summary>
	/// Stores the light and the start and end positions that PlaySubMenuBgLightAnim later animates
	/// between.
	/// </summary>
	private void SetCurSubLight(PackedSprite light, Vector3 startV, Vector3 endV)
	{
		m_CurSubMenuBgLight = light;
		m_CurSubMenuBgLightStartV = startV;
		m_CurSubMenuBgLightEndV = endV;
	}
	
	/// <summary>
	/// Fills one stat comparison row, old value num1 against new value num2. Up arrow when num2
	/// &gt; num1, down arrow when it is lower; equal values hide both arrows and num2. Child
	/// objects are found by fixed paths, so the row prefab must contain Arrow/DOWN_ICON,
	/// Arrow/UP_ICON, TITLE_TEXT, Num1_TEXT and Num2_TEXT.
	/// </summary>
	private void processRecodeShow(GameObject recode, string title, float num1, float num2, bool isPercent, string param)
	{
		PackedSprite arrowDOWN = recode.transform.FindChild("Arrow/DOWN_ICON").GetComponent<PackedSprite>();
		EZScreenPlacement arrowDOWN_EZP = recode.transform.FindChild("Arrow/DOWN_ICON").GetComponent<EZScreenPlacement>();
		PackedSprite arrowUP = recode.transform.FindChild("Arrow/UP_ICON").GetComponent<PackedSprite>();
		EZScreenPlacement arrowUP_EZP = recode.transform.FindChild("Arrow/UP_ICON").GetComponent<EZScreenPlacement>();
		SpriteText txtTitle = recode.transform.FindChild("TITLE_TEXT").GetComponent<SpriteText>();		
		EZScreenPlacement txtTitle_EZP = recode.transform.FindChild("TITLE_TEXT").GetComponent<EZScreenPlacement>();
		SpriteText txtNum1 = recode.transform.FindChild("Num1_TEXT").GetComponent<SpriteText>();
		EZScreenPlacement txtNum1_EZP = recode.transform.FindChild("Num1_TEXT").GetComponent<EZScreenPlacement>();
		SpriteText txtNum2 = recode.transform.FindChild("Num2_TEXT").GetComponent<SpriteText>();
		EZScreenPlacement txtNum2_EZP = recode.transform.FindChild("Num2_TEXT").GetComponent<EZScreenPlacement>();
		
		if (num2 > num1)
		{
			arrowUP.Hide(false);
			arrowDOWN.Hide(true);
			txtNum2.Hide(false);
		}
		else if (num2 == num1)
		{
			arrowUP.Hide(true);
			arrowDOWN.Hide(true);
			txtNum2.Hide(true);
		}
		else
		{
			arrowUP.Hide(true);
			arrowDOWN.Hide(false);
			txtNum2.Hide(false);
		}
		
		if (isPercent)
		{
			// With a non-empty param the values are shown as given, with "%" added. With an empty
			// param they are treated as fractions and multiplied by 100, so 0.25 shows as "25%".
			if(!string.IsNullOrEmpty(param))
			{
				txtNum1.Text = num1.ToString() + "% ";
				txtNum2.Text = num2.ToString() + "%";
			}
			else
			{
				num1 = num1 * 100;
				num2 = num2 * 100;
				
				txtNum1.Text = num1.ToString() + "%";
				txtNum2.Text = num2.ToString() + "%";
			}
		}
		else
		{
			txtNum1.Text = num1.ToString();
			txtNum2.Text = num2.ToString();
		}
		
		// A param containing "OnlyArrow" blanks and hides both numbers after they were set,
		// leaving only the arrow and the title.
		if (param.Contains("OnlyArrow"))
		{
			txtNum1.Text = " ";
			txtNum2.Text = " ";
			
			txtNum1.Hide(true);
			txtNum2.Hide(true);
		}
		
		txtTitle.Text = title;
		
		// Arabic mirrors the layout around x = 30. The title sits at 50, and num1 is
		// right-anchored at 30. With num1 40 wide and the arrow 20 wide, the arrow goes to 30 - 40
		// - 10 = -20 and num2 to -30.
		if (Global.LanguageType == TextDataEnum.ARABIC)
		{
			string txt = txtTitle.Text;
			txtTitle.Anchor = SpriteText.Anchor_Pos.Middle_Left;
			txtTitle.Text = txt;

			txtNum1.Anchor = SpriteText.Anchor_Pos.Middle_Right;
			txtNum2.Anchor = SpriteText.Anchor_Pos.Middle_Right;			
			
			float uparrowWidth = arrowUP.ImageSize.x;
			
			// The number's width is its TotalScreenWidth times its local x scale, measured after
			// the text was set, so the arrow follows the real number length.
			float upnumWidth = txtNum1.TotalScreenWidth * txtNum1.transform.localScale.x;
			
			float posZeroX = 30f;
			
			txtTitle_EZP.PositionOnScreen(new Vector3(posZeroX + 20, txtTitle_EZP.screenPos.y, txtTitle_EZP.screenPos.z));
			txtNum1_EZP.PositionOnScreen(new Vector3(posZeroX, txtNum1_EZP.screenPos.y, txtNum1_EZP.screenPos.z));
			arrowUP_EZP.PositionOnScreen(new Vector3(posZeroX - upnumWidth - uparrowWidth / 2, arrowUP_EZP.screenPos.y, arrowUP_EZP.screenPos.z));
			arrowDOWN_EZP.PositionOnScreen(new Vector3(posZeroX - upnumWidth - uparrowWidth / 2, arrowDOWN_EZP.screenPos.y, arrowDOWN_EZP.screenPos.z));
			txtNum2_EZP.PositionOnScreen(new Vector3(posZeroX - upnumWidth - uparrowWidth, txtNum2_EZP.screenPos.y, txtNum2_EZP.screenPos.z));
		}
		else
		{
			float uparrowWidth = arrowUP.ImageSize.x;
			
			float upnumWidth = txtNum1.TotalScreenWidth * txtNum1.transform.localScale.x;
			
			// Left-to-right layout starts at x = 0. With num1 40 wide and the arrow 20 wide, the
			// arrow goes to 50 and num2 to 60.
			float posZeroX = 0f;
			
			txtTitle_EZP.PositionOnScreen(new Vector3(posZeroX, txtTitle_EZP.screenPos.y, txtTitle_EZP.screenPos.z));
			txtNum1_EZP.PositionOnScreen(new Vector3(posZeroX, txtNum1_EZP.screenPos.y, txtNum1_EZP.screenPos.z));
			arrowUP_EZP.PositionOnScreen(new Vector3(posZeroX + upnumWidth + uparrowWidth / 2, arrowUP_EZP.screenPos.y, arrowUP_EZP.screenPos.z));
			arrowDOWN_EZP.PositionOnScreen(new Vector3(posZeroX + upnumWidth + uparrowWidth / 2, arrowDOWN_EZP.screenPos.y, arrowDOWN_EZP.screenPos.z));
			txtNum2_EZP.PositionOnScreen(new Vector3(posZeroX + upnumWidth + uparrowWidth, txtNum2_EZP.screenPos.y, txtNum2_EZP.screenPos.z));
		}
	}
	
	/// <summary>
	/// Hides the background light once its AnimatePositionFinish flag is set.
	/// PlaySubMenuBgLightAnim clears that flag when it starts, so the light is not hidden mid-move.
	/// </summary>
	private void UpdateSubMenuBgLigt()
	{
		if (m_CurSubMenuBgLight && m_CurSubMenuBgLight.AnimatePositionFinish)
		{
			m_CurSubMenuBgLight.Hide(true);
		}
	}
	
	public void ShowBankSubMenuBuy(int type)
	{
	}
	
	private void PlaySubMenuBgLightAnim()
	{
		if (m_CurSubMenuBgLight != null)
		{
			m_CurSubMenuBgLight.Hide(false);
			
			// Linear FromTo move between the two vectors stored by SetCurSubLight, with the
			// light's PositionFinish given as the end delegate.
			AnimatePosition.Do(m_CurSubMenuBgLight.gameObject, EZAnimation.ANIM_MODE.FromTo,
				m_CurSubMenuBgLightStartV, m_CurSubMenuBgLightEndV,
				 EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.5f, 0,
				 null, m_CurSubMenuBgLight.PositionFinish
				);
			m_CurSubMenuBgLight.AnimatePositionFinish = false;
		}
	}
	
	private void HideBankSubMenuBuy()
	{
		m_curSelectBankButtonType = BankButtonType.NONE;
	}

	/// <summary>
	/// Looks up the two count labels again on every open and resets them and m_bankExchangeNum to
	/// zero, so each exchange starts from nothing. AddExchangeNum and SubExchangeNum write to these
	/// labels, so this must run before them.
	/// </summary>
	public void ShowBankSubMenuExchange(bool isAnti)
	{
		m_bankExchangeSubMenuLeftNum = m_bankExchangeSubMenu.transform.FindChild("Content/IconLeft/IconLeftNum").GetComponent<SpriteText>();
		m_bankExchangeSubMenuRightNum = m_bankExchangeSubMenu.transform.FindChild("Content/IconRight/IconLRightNum").GetComponent<SpriteText>();

		m_bankExchangeSubMenuLeftNum.Text = "0";
		m_bankExchangeSubMenuRightNum.Text = "0";
		m_bankExchangeNum = 0;		
		
		PlayShowSubMenuAnimation(m_bankExchangeSubMenu);
		m_bankExchangeSubMenu.SetActive(true);
		m_subMenuStatus = SubMenuStatus.BANK_EXCHANGE;
	}

	/// <summary>
	/// Plays the hide animation and clears the sub-menu status, then returns focus with
	/// JoystickBackToMenu.
	/// </summary>
	public void HideBankSubMenuExchange()
	{
		PlayHideSubMenuAnimation(m_bankExchangeSubMenu);
		m_subMenuStatus = SubMenuStatus.NONE;
		JoystickBackToMenu();
	}

	/// <summary>
	/// Adds the parsed step and then clamps the count twice, first to MAX_EXCHANGE_NUM and then to
	/// the real silicon balance, so the lower limit wins. With 30 silicon, adding 50 to 0 gives 50,
	/// which becomes 30, and the right label shows 30 * hardToSoftRate gold.
	/// </summary>
	public void AddExchangeNum(string param)
	{
		int num = int.Parse(param);
		
		m_bankExchangeNum += num;
		
		if (m_bankExchangeNum > MAX_EXCHANGE_NUM)
		{
			m_bankExchangeNum = MAX_EXCHANGE_NUM;
		}
		
		if (m_bankExchangeNum > DataCache.CurrentPlayerInfo.GetRealSilicon())
		{
			m_bankExchangeNum = DataCache.CurrentPlayerInfo.GetRealSilicon();
		}
		
		m_bankExchangeSubMenuLeftNum.Text = m_bankExchangeNum.ToString();
		m_bankExchangeSubMenuRightNum.Text = (m_bankExchangeNum * Global.hardToSoftRate).ToString();
	}

	/// <summary>
	/// Subtracts the parsed step and floors the count at 0, then shows the gold equivalent again.
	/// </summary>
	public void SubExchangeNum(string param)
	{
		int num = int.Parse(param);
		
		m_bankExchangeNum -= num;
		
		if (m_bankExchangeNum < 0)
		{
			m_bankExchangeNum = 0;
		}		
		
		m_bankExchangeSubMenuLeftNum.Text = m_bankExchangeNum.ToString();	
		m_bankExchangeSubMenuRightNum.Text = (m_bankExchangeNum * Global.hardToSoftRate).ToString();	
	}

	/// <summary>
	/// Re-checks that the count is between 1 and the current silicon balance, since the balance may
	/// have changed after the count was chosen.
	/// </summary>
	public void ExchangeHardToSoft()
	{
		if (m_bankExchangeNum <= DataCache.CurrentPlayerInfo.GetRealSilicon() &&
		    m_bankExchangeNum > 0)
		{
			// In networked mode the server performs the exchange, and the response is handled by
			// ExchangeHardToSoftDone.
			if (NetworkRequestUtils.UsingNetworkData)
			{
				NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_ExchangeCurrency,
				                                   new NetworkRequestUtils.HttpResponse(ExchangeHardToSoftDone),
				                                   DataCache.CurrentUuid,
				                                   m_bankExchangeNum.ToString());
			}
			else
			{
				// Locally, gold is added only if SubSilicon returns true. Exchanging 5 silicon
				// adds 5 * hardToSoftRate gold.
				if (DataCache.CurrentPlayerInfo.SubSilicon(m_bankExchangeNum))
				{
					DataCache.CurrentPlayerInfo.AddGold(m_bankExchangeNum * Global.hardToSoftRate);

					ExchangeHardToSoftDoneSub();
				}
			}
		}
	}

	/// <summary>
	/// A failed request or an empty body is ignored, leaving the sub-menu open. Otherwise the JSON
	/// is parsed with LitJson, the player data is set from it, and the exchange is finished.
	/// </summary>
	private void ExchangeHardToSoftDone(bool done, string param, Dictionary<string, string> parameters)
	{
		if (!done) return;

		if (!string.IsNullOrEmpty(param))
		{
			LitJson.JsonData jd = LitJson.JsonMapper.ToObject(param);
			
			NetworkRequestUtils.Active.SetPlayerInfoFromJson(jd);
			
			ExchangeHardToSoftDoneSub();
		}
	}

	/// <summary>
	/// Shared by the network and local paths. It reads m_bankExchangeNum, which must still hold the
	/// count just exchanged, to report the gold gained and the silicon spent. It then refreshes the
	/// currency labels and closes the sub-menu.
	/// </summary>
	private void ExchangeHardToSoftDoneSub()
	{
		TalkingDataManager.HardCurrencyConsume("Exchange Coin", m_bankExchangeNum * Global.hardToSoftRate, m_bankExchangeNum);

		UpdateText();
		HideBankSubMenuExchange();
		
		FlurryManager.LogEventWithPara("SpendGems", "" + m_bankExchangeNum, "ExchangeSoft");
	}

	/// <summary>
	/// type is a BankButtonType value given as an int. A bought SOFT_1, a hidden energy package, or
	/// a hidden package in the PACKAGE_1..PACKAGE_2 range returns before anything is logged or
	/// selected. The range check depends on the enum's ordering.
	/// </summary>
	public void TapBankButton(int type)
	{
		if (type == (int)BankButtonType.SOFT_1 && DataCache.CurrentPlayerInfo.m_hasBoughtSoft1)
		{
			return;
		}

		if (type == (int)BankButtonType.ENERGY_1 && !DataCache.CurrentPlayerInfo.IsShowEnergyPackage())
		{
			return;
		}

		if ( type >= (int)BankButtonType.PACKAGE_1 && type <= (int)BankButtonType.PACKAGE_2 && !DataCache.CurrentPlayerInfo.IsShowBankPackage((BankButtonType)type))
		{
			return;
		}

		FlurryManager.LogEventWithPara("TapBankButton", ((BankButtonType)type).ToString(), "BankButton");
		
		// A HARD_2 argument only records the selection; it starts no payment and opens no dialog.
		if (type == (int)BankButtonType.HARD_2)
		{
			m_curSelectBankButtonType = (BankButtonType)type;
		}
		else if (type == (int)BankButtonType.EXCHANGE)
		{
			ShowBankSubMenuExchange(false);
			
			m_curSelectBankButtonType = (BankButtonType)type;
		}
		else if (type == (int)BankButtonType.EXCHANGE_ANTI)
		{
			ShowBankSubMenuExchange(true);
			
			m_curSelectBankButtonType = (BankButtonType)type;
		}
		else if (type == (int)BankButtonType.EXCHANGE_ENERGY)
		{
			// With enough silicon, a confirmation dialog calls BuyEnergy on this object by name,
			// and its cancel action calls JoystickBackToMenu. Otherwise a red warning is shown.
			// Both cases record the selection.
			if (DataCache.CurrentPlayerInfo.GetRealSilicon() >= Global.energyHardPrice)
			{
				WarningDialog.Active.ShowWarningDialogType1(string.Format(DataTables.GetTextDataByID(630), Global.energyHardPrice.ToString() + DataTables.GetTextDataByID(199)),
				                                            this, "BuyEnergy", string.Empty, "JoystickBackToMenu");
			}
			else
			{
				WarningMessage.Active.ShowMessage(DataTables.GetTextDataByID(380), Color.red, 4);
			}
			
			m_curSelectBankButtonType = (BankButtonType)type;
		}
		else
		{
			// Every other type is used as an index into m_bankList, and the entry's own m_type
			// decides the flow. An out-of-range index starts nothing but is still recorded as the
			// selection.
			if (type >= 0 && type < m_bankList.Length)
			{
				switch (m_bankList[type].m_type)
				{
				case BankButtonType.ENERGY_1:
					ShowConnectingIAP();
                    // The product index is the entry's type minus the group's first member:
                    // ENERGY_1 here, HARD_1 and SOFT_1 below. HARD_3 gives index 2 when
                    // HARD_1..HARD_3 are consecutive.
                    UcSdkAgent.GetInstance().Pay(PurchaseManager.EnergyPrice[(int)(m_bankList[type].m_type) - (int)(BankButtonType.ENERGY_1)],PurchaseManager.GetEnergyProductId((int)(m_bankList[type].m_type) - (int)(BankButtonType.ENERGY_1)));
					break;
				case BankButtonType.PACKAGE_1:
				case BankButtonType.PACKAGE_2:
					// The package's raw enum value is used directly as the row in PackageContent.
					int index = (int)m_bankList[type].m_type;
					
					// Columns 0 and 4 of the package row are weapons and the rest are outfits. The
					// icon types, icon names and display names are built in that same column
					// order, so the three lists line up item by item.
					List<WarningDialog.IconType> iconTypes = new List<WarningDialog.IconType>{WarningDialog.IconType.GunnerWeapon, WarningDialog.IconType.GunnerArmor, WarningDialog.IconType.GunnerArmor, WarningDialog.IconType.GunnerArmor,
						WarningDialog.IconType.ExplodeWeapon, WarningDialog.IconType.ExplodeArmor, WarningDialog.IconType.ExplodeArmor, WarningDialog.IconType.ExplodeArmor
					};
					
					List<string> bundleNames = new List<string>{DataTables.GetUpgradableWeaponData(DataCache.CurrentPlayerInfo.GetWeaponUpgradableLevelId(SelectCharacterType, DataCache.GetPrefabStrFromIndex((short)(PurchaseManager.PackageContent[index, 0])))).m_icon,
						DataTables.GetUpgradableOutfitData(DataCache.CurrentPlayerInfo.GetOutfitUpgradableLevelId(SelectCharacterType ,DataCache.GetPrefabStrFromIndex((short)(PurchaseManager.PackageContent[index, 1])))).m_icon,
						DataTables.GetUpgradableOutfitData(DataCache.CurrentPlayerInfo.GetOutfitUpgradableLevelId(SelectCharacterType ,DataCache.GetPrefabStrFromIndex((short)(PurchaseManager.PackageContent[index, 2])))).m_icon,
						DataTables.GetUpgradableOutfitData(DataCache.CurrentPlayerInfo.GetOutfitUpgradableLevelId(SelectCharacterType ,DataCache.GetPrefabStrFromIndex((short)(PurchaseManager.PackageContent[index, 3])))).m_icon,
						DataTables.GetUpgradableWeaponData(DataCache.CurrentPlayerInfo.GetWeaponUpgradableLevelId(SelectCharacterType, DataCache.GetPrefabStrFromIndex((short)(PurchaseManager.PackageContent[index, 4])))).m_icon,
 						DataTables.GetUpgradableOutfitData(DataCache.CurrentPlayerInfo.GetOutfitUpgradableLevelId(SelectCharacterType ,DataCache.GetPrefabStrFromIndex((short)(PurchaseManager.PackageContent[index, 5])))).m_icon,
						DataTables.GetUpgradableOutfitData(DataCache.CurrentPlayerInfo.GetOutfitUpgradableLevelId(SelectCharacterType ,DataCache.GetPrefabStrFromIndex((short)(PurchaseManager.PackageContent[index, 6])))).m_icon,
						DataTables.GetUpgradableOutfitData(DataCache.CurrentPlayerInfo.GetOutfitUpgradableLevelId(SelectCharacterType ,DataCache.GetPrefabStrFromIndex((short)(PurchaseManager.PackageContent[index, 7])))).m_icon
					};
					
					List<string> strName = new List<string>{DataTables.GetTextDataByID(DataTables.GetUpgradableWeaponData(DataCache.CurrentPlayerInfo.GetWeaponUpgradableLevelId(SelectCharacterType, DataCache.GetPrefabStrFromIndex((short)(PurchaseManager.PackageContent[index, 0])))).m_name),
						DataTables.GetTextDataByID(DataTables.GetUpgradableOutfitData(DataCache.CurrentPlayerInfo.GetOutfitUpgradableLevelId(SelectCharacterType ,DataCache.GetPrefabStrFromIndex((short)(PurchaseManager.PackageContent[index, 1])))).m_name),
						DataTables.GetTextDataByID(DataTables.GetUpgradableOutfitData(DataCache.CurrentPlayerInfo.GetOutfitUpgradableLevelId(SelectCharacterType ,DataCache.GetPrefabStrFromIndex((short)(PurchaseManager.PackageContent[index, 2])))).m_name),
						DataTables.GetTextDataByID(DataTables.GetUpgradableOutfitData(DataCache.CurrentPlayerInfo.GetOutfitUpgradableLevelId(SelectCharacterType ,DataCache.GetPrefabStrFromIndex((short)(PurchaseManager.PackageContent[index, 3])))).m_name),
						DataTables.GetTextDataByID(DataTables.GetUpgradableWeaponData(DataCache.CurrentPlayerInfo.GetWeaponUpgradableLevelId(SelectCharacterType, DataCache.GetPrefabStrFromIndex((short)(PurchaseManager.PackageContent[index, 4])))).m_name),
						DataTables.GetTextDataByID(DataTables.GetUpgradableOutfitData(DataCache.CurrentPlayerInfo.GetOutfitUpgradableLevelId(SelectCharacterType ,DataCache.GetPrefabStrFromIndex((short)(PurchaseManager.PackageContent[index, 5])))).m_name),
						DataTables.GetTextDataByID(DataTables.GetUpgradableOutfitData(DataCache.CurrentPlayerInfo.GetOutfitUpgradableLevelId(SelectCharacterType ,DataCache.GetPrefabStrFromIndex((short)(PurchaseManager.PackageContent[index, 6])))).m_name),
						DataTables.GetTextDataByID(DataTables.GetUpgradableOutfitData(DataCache.CurrentPlayerInfo.GetOutfitUpgradableLevelId(SelectCharacterType ,DataCache.GetPrefabStrFromIndex((short)(PurchaseManager.PackageContent[index, 7])))).m_name)
					};
					
					string title =PurchaseManager.GetTitleByProductId(PurchaseManager.GetPackageProductId((int)m_bankList[type].m_type));       

					// Confirming the dialog calls BuyPackage by name, passing the package type as
					// an int string.
					WarningDialog.Active.ShowWarningDialogType2(true, title, iconTypes, bundleNames, strName,
                                                                string.Empty, string.Format(DataTables.GetTextDataByID(967),title),
					                                            this, "BuyPackage", ((int)m_bankList[type].m_type).ToString(), string.Empty);
					break;
				case BankButtonType.HARD_1:
				case BankButtonType.HARD_2:
				case BankButtonType.HARD_3:
				case BankButtonType.HARD_4:
				case BankButtonType.HARD_5:
				case BankButtonType.HARD_6:
				case BankButtonType.HARD_7:
				case BankButtonType.HARD_8:
					ShowConnectingIAP();
                   UcSdkAgent.GetInstance().Pay(PurchaseManager.GemPrice[(int)(m_bankList[type].m_type) - (int)(BankButtonType.HARD_1)],PurchaseManager.GetGemProductId((int)(m_bankList[type].m_type) - (int)(BankButtonType.HARD_1)));
					break;
				case BankButtonType.SOFT_1:
				case BankButtonType.SOFT_2:
				case BankButtonType.SOFT_3:
				case BankButtonType.SOFT_4:
				case BankButtonType.SOFT_5:
				case BankButtonType.SOFT_6:
					ShowConnectingIAP();
                   UcSdkAgent.GetInstance().Pay(PurchaseManager.CoinPrice[(int)(m_bankList[type].m_type) - (int)(BankButtonType.SOFT_1)],PurchaseManager.GetCoinProductId((int)(m_bankList[type].m_type) - (int)(BankButtonType.SOFT_1)));
					break;	
				}
			}
			
			m_curSelectBankButtonType = (BankButtonType)type;
		}
	}
	
	/// <summary>
	/// Closes the preview dialog and starts the payment. PackagePrice and the product id are
	/// indexed by the raw enum value, while gem and coin purchases subtract a base value.
	/// </summary>
	private void BuyPackage(string str)
	{
		WarningDialog.Active.HideWarningDialog();
		
		BankButtonType type = (BankButtonType)int.Parse(str);
		
		ShowConnectingIAP();
        UcSdkAgent.GetInstance().Pay(PurchaseManager.PackagePrice[(int)type],PurchaseManager.GetPackageProductId((int)type));

	}
	
	/// <summary>
	/// Runs only on iPhone or OSX players; on other platforms the call changes nothing. Each
	/// non-null bank entry whose product category and m_num match the arguments takes the new price
	/// string, so several matching entries are all updated. The display is refreshed afterwards
	/// with UpdateNewPrice.
	/// </summary>
	public void RefreshPrice(string producttype, int number, string price)
	{
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
		{
			m_hasInitBankList = true;
			
			foreach (BankStruct bs in m_bankList) 
			{
				if (bs != null) 
				{
					switch (bs.m_type) 
					{
					case BankButtonType.HARD_1:
					case BankButtonType.HARD_2:
					case BankButtonType.HARD_3:
					case BankButtonType.HARD_4:
					case BankButtonType.HARD_5:
					case BankButtonType.HARD_6:
					case BankButtonType.HARD_7:
					case BankButtonType.HARD_8:
						if (producttype == PurchaseManager.Gem && number == bs.m_num) 
						{
							bs.m_price = price;
						}
						break;
					case BankButtonType.SOFT_1:
					case BankButtonType.SOFT_2:
					case BankButtonType.SOFT_3:
					case BankButtonType.SOFT_4:
					case BankButtonType.SOFT_5:
					case BankButtonType.SOFT_6:
						if (producttype == PurchaseManager.Coin && number == bs.m_num) 
						{
							bs.m_price = price;
						}
						break;
					case BankButtonType.ENERGY_1:
						if (producttype == PurchaseManager.Energy && number == bs.m_num) 
						{
							bs.m_price = price;
						}
						break;
					case BankButtonType.PACKAGE_1:
					case BankButtonType.PACKAGE_2:
						if (producttype == PurchaseManager.Package && number == bs.m_num) 
						{
							bs.m_price = price;
						}
						break;
					}
				}
				
			}
			UpdateNewPrice();
		}
	}
	
	/// <summary>
	/// UI input is locked only when a UIManager instance exists; the loading panel is shown either
	/// way.
	/// </summary>
	public void ShowConnectingIAP()
	{
		if (UIManager.instance)
		{
			UIManager.instance.LockInput();
		}
		
		PlayShowSubMenuAnimation(m_bankLoading);
		m_bankLoading.SetActive(true);
	}
	
	/// <summary>
	/// Unlocks input and deactivates the loading panel directly, without the hide animation used to
	/// show it.
	/// </summary>
	public void HideConnectingIAP()
	{
		if (UIManager.instance)
		{
			UIManager.instance.UnlockInput();
		}
		
		m_bankLoading.SetActive(false);
	}
}
