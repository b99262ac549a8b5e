/*
 * Holds the shop's enums, which name its start-button modes, tabs, submenu kinds and statuses,
 * bank offer slots, map choices, panel-group transitions, equip slots and upgrade kinds. It also
 * holds the character attribute panel's show, refresh and hide steps and two small data holders.
 * ShowCharacterAttribute brings the panel in and enables its mask collider, then calls
 * RefreshCharacterAttribute, which fills each text line from the selected character's Actor, its
 * current weapon data and the saved play time. HideCharacterAttribute dismisses the panel and
 * disables the collider again. These methods share m_characterAttributePanel and
 * m_characterAttributePanelFlag with the rest of the partial class.
 */
using UnityEngine;
using System;

public partial class UIShop : MonoBehaviour 
{
	public enum StartButtonState
	{
		SINGLE_START = 0,
		MULIT_DONE,
		MULIT_CHANCEL,
		MULIT_START,
		MISSION_SELECT_START,
	}
	
	public enum TapState{
		NONE = -1,
		BANK = 0,
		WEAPON,
		OUTFITS,
		SKILLS,
		FACILITIES,
		COMPONENTS,
	}

	public enum SubMenuType{
		ALL = 0,
		SimpleLevelUp = 1,
		BankBuy = 2,
		BankExchange = 3,
		WeaponPreview = 4,
		FacilitiesUpgrade = 5,
		SkillUpgrade = 6,
	}
	
	/// <summary>
	/// Values run on from PACKAGE_1 = 0 with no gaps, so MAX_NUM is 23, the number of slots before
	/// it, and PURCHASE_ENERGY and GACHA_3 land at 24 and 25; NONE (-1) is the unset default that
	/// BankStruct starts with.
	/// </summary>
	public enum BankButtonType
	{
		NONE = -1,
		PACKAGE_1 = 0,
		PACKAGE_2,
		GACHA_1,
		GACHA_2,
		FREE,
		ENERGY_1,
		SOFT_1,
		SOFT_2,
		SOFT_3,
		SOFT_4,
		SOFT_5,
		SOFT_6,
		EXCHANGE_ENERGY,
		HARD_1,
		HARD_2,
		HARD_3,
		HARD_4,
		HARD_5,
		HARD_6,
		HARD_7,
		HARD_8,
		EXCHANGE,
		EXCHANGE_ANTI,
		MAX_NUM,
		PURCHASE_ENERGY, GACHA_3,	// offers with no bank slot (beyond MAX_NUM): InitBankListStruct leaves them unfilled
	}

	/// <summary>
	/// MAX_NUM is 3, the count of the map entries before it.
	/// </summary>
	public enum MapSelectState
	{
		SINGLE_MAP_1,
		MULTI_MAP_1,
		MISSION_MAP_1,
		MAX_NUM,
	}

	public enum MultiState
	{
		LAN = 0,
		WAN,
	}

	public enum MultiType
	{
		NONE = -1,
		ENDLESS = 0,
		MISSSION,
	}
	
	/// <summary>
	/// The explicit values 4, 9, 11, 13 and 15 equal what implicit numbering would already give
	/// (GROUP_SKILL_TO_MAP is 3), so they only mark groups; adding a member before one of them
	/// without renumbering would give two members the same value. SHOW_RETURN_BUTTON ends up as 20.
	/// </summary>
	public enum PanelGroupState
	{
		WAIT = 0,		
		GROUP_SHOP,
		GROUP_SHOP_TO_SKILL,
		GROUP_SKILL_TO_MAP,

		GROUP_MAP_TO_SKILL = 4,
		GROUP_MAP_TO_SHOP,
		GROUP_SKILL_TO_SHOP,
		GROUP_MAP_TO_EQUIP_TURRET,
		GROUP_EQUIP_TURRET_TO_MAP,

		GROUP_MAP_TO_SINGLE_SELECT_DIFFICUTY = 9,
		GROUP_SINGLE_SELECT_DIFFICUTY_TO_MAP,

		GROUP_MAP_TO_HOST_SET = 11,
		GROUP_HOST_SET_TO_MAP,

		GROUP_MAP_TO_SERACH_WAITTING = 13,
		GROUP_SERACH_WAITTING_TO_MAP,

		GROUP_SERACH_WAITTING_TO_SEARCH_LIST = 15,
		GROUP_SEARCH_LIST_TO_MAP,
		GROUP_SEARCH_LIST_TO_CONNECTING,
		GROUP_SEARCH_LIST_TO_HOST_ROOM,
		GROUP_HOST_WAITTING_TO_HOST_ROOM,

		SHOW_RETURN_BUTTON,
		GROUP_MAP_TO_MISSON_SELECT,
		GROUP_MISSON_SELECT_TO_MAP,
	}

	public enum SelectEquipType
	{
		Weapon_A = 0,
		Weapon_B,
		Outfits_Hat,
		Outfits_Pants,
		Outfits_Torso,
	}

	/// <summary>
	/// WarningDialog sets WARNING_DIALOG_WITH_BUTTON while it shows and puts NONE back when it
	/// hides, whatever status was there before.
	/// </summary>
	public enum SubMenuStatus{
		NONE	 = 0 ,
		BANK_EXCHANGE, 	
		WEAPON_PREVIEW,	
		WEAPON_UPGRADE ,
		OUTFIT_PREVIEW,
		SKILL_UPGRADE, 
		TURRET_UPGRADE,	
		CHARACTER_UPGRADE,
		TURRET_EQUIP   ,
		LAN_MENU,
		WAN_MENU,
		EXIT_MENU,
		EQUIPMENT_UPGRADE,
		WARNING_DIALOG_WITH_BUTTON,
	}
	
	/// <summary>
	/// WEAPONA and WEAPONB follow CHARACTER_LEVEL as 2 and 3.
	/// </summary>
	public enum UpgradeType{
		NONE           = 0,
		CHARACTER_LEVEL = 1,
		WEAPONA    ,      
		WEAPONB           
	}

	//=========================================PlayerSelectPanel (character attribute) ==============================================	
	private void ShowCharacterAttribute()
	{
		if(!m_characterAttributePanelFlag) //第一次展開Panel動態調整螢幕尺寸，以後用小按鈕展開就不用動態調整了
		{
			Global.ScaleAllLeavesToFitScreen(m_characterAttributePanel.transform, m_connectingTime);
			m_characterAttributePanelFlag = true;
		}
		// The MaskLeft collider is on only while the panel is shown; HideCharacterAttribute turns
		// it off in the same step as the dismiss transition.
		m_characterAttributePanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		m_characterAttributePanel.transform.FindChild("Bg/MaskLeft").collider.enabled = true;

		// Runs on every show, so the text reflects the character selected at that moment and not
		// the one from the first opening.
		RefreshCharacterAttribute();
	}
	
	private void RefreshCharacterAttribute()
	{
		// Every attribute below is read from this Actor, so m_selectCharacter must carry one.
		Actor actor = m_selectCharacter.GetComponent<Actor>();
		// The name text ID depends only on whether the character is the Gunner; every other
		// character gets the second ID.
		m_characterAttributePanel.transform.FindChild("Name").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(SelectCharacterType == Global.CharIndex.Gunner ? 92 : 91);
		m_characterAttributePanel.transform.FindChild("Attributes/BattlePoint").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(955) + ": " + Global.GetBattlePoint(SelectCharacterType);
		
		// Play time is split into hours, minutes and seconds: 3725.9 s gives hour 1, minute
		// (3725.9 - 3600) / 60 = 2, second 3725.9 % 60 = 5, shown as "01:02:05". D2 pads to two
		// digits but does not cap, so 100 hours prints three digits.
		float playTimeS = DataCache.CurrentPlayerInfo.GetPlayTime((int)SelectCharacterType);
		int hour = (int)(playTimeS / 3600);
		int minute = (int)((playTimeS - hour * 3600) / 60);
		int second = (int)((playTimeS % 60));
		m_characterAttributePanel.transform.FindChild("Attributes/BattleTime").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(99) + ": " + string.Format("{0:D2}", hour) + ":" + string.Format("{0:D2}", minute) + ":" + string.Format("{0:D2}", second);
		
		// DPS is attack power divided by attack interval, shown to one decimal: 50 / 0.5 gives
		// "100.0".
		m_characterAttributePanel.transform.FindChild("Attributes/Dps").GetComponent<SpriteText>().Text = (DataTables.GetTextDataByID(993) + ": " + ((actor.GetActorAttr(Attribute.AttributeEnum.AttackPower)/actor.GetActorAttr(Attribute.AttributeEnum.AttackInterval)).ToString("0.0")));
		m_characterAttributePanel.transform.FindChild("Attributes/Hp").GetComponent<SpriteText>().Text = (DataTables.GetTextDataByID(8) + ": " + actor.GetActorAttr(Attribute.AttributeEnum.MaxHp).ToString("0.0"));
		float speed = actor.GetActorAttr(Attribute.AttributeEnum.MoveSpeed);
		float speedBase = actor.GetActorAttrOnlyBase(Attribute.AttributeEnum.MoveSpeed);
		// Shows the base speed, then a colour tag, then the bonus as total minus base. Base 3.0
		// and total 3.6 give "3.0[#fff135]+0.6".
		m_characterAttributePanel.transform.FindChild("Attributes/MoveSpeed").GetComponent<SpriteText>().Text = (DataTables.GetTextDataByID(338) + ": " + speedBase.ToString("0.0") + "[#fff135]" + "+" + (speed-speedBase).ToString("0.0"));
		// The range base comes from the current weapon's upgrade data, not from the actor's base
		// attribute. The cast assumes that data is an UpgradableWeaponData.
		UpgradableEquipmentData weaponData = Global.GetCurrentUpgradableEquipmentData(SelectCharacterType, DataCache.CurrentPlayerInfo.GetCurrentWeapon(SelectCharacterType));
		float range = actor.GetActorAttr(Attribute.AttributeEnum.AttackRadius);
		float rangeBase = ((UpgradableWeaponData)weaponData).m_attackRadius;
		m_characterAttributePanel.transform.FindChild("Attributes/AttackRadius").GetComponent<SpriteText>().Text = (DataTables.GetTextDataByID(56) + ": " + rangeBase.ToString("0.0") + "[#fff135]" + "+" + (range-rangeBase).ToString("0.0"));
		
		// Both branches fill the same two text slots: the Gunner shows stun and life-restore
		// rates, and any other character shows pierce and freeze rates.
		if(SelectCharacterType == Global.CharIndex.Gunner)
		{
			// Rates are fractions scaled to percent and rounded by Convert.ToInt32, which sends
			// halves to the even neighbour: 0.125 gives 12.5, shown as "12%".
			m_characterAttributePanel.transform.FindChild("Attributes/Stun_Pierce").GetComponent<SpriteText>().Text = (DataTables.GetTextDataByID(983) + ": " + Convert.ToInt32(((Weapon)actor.GetEquip(Actor.EquipEnum.Weapon)).StunRate*100f) + "%");
			m_characterAttributePanel.transform.FindChild("Attributes/LifeRestore_Freeze").GetComponent<SpriteText>().Text = (DataTables.GetTextDataByID(984) + ": " + Convert.ToInt32(((Weapon)actor.GetEquip(Actor.EquipEnum.Weapon)).LifeRestoreRate*100f) + "%");
		}
		else
		{
			m_characterAttributePanel.transform.FindChild("Attributes/Stun_Pierce").GetComponent<SpriteText>().Text = (DataTables.GetTextDataByID(985) + ": " + Convert.ToInt32(((Weapon)actor.GetEquip(Actor.EquipEnum.Weapon)).PierceRate*100f) + "%");
			m_characterAttributePanel.transform.FindChild("Attributes/LifeRestore_Freeze").GetComponent<SpriteText>().Text = (DataTables.GetTextDataByID(986) + ": " + Convert.ToInt32(((Weapon)actor.GetEquip(Actor.EquipEnum.Weapon)).FreezeRate*100f) + "%");
		}
		
		// The actor's rate attributes go through the same fraction-to-percent conversion as the
		// weapon rates above.
		m_characterAttributePanel.transform.FindChild("Attributes/Shield").GetComponent<SpriteText>().Text = (DataTables.GetTextDataByID(994) + ": " + Convert.ToInt32(actor.GetActorAttr(Attribute.AttributeEnum.Shield)*100f) + "%");
		m_characterAttributePanel.transform.FindChild("Attributes/Critical").GetComponent<SpriteText>().Text = (DataTables.GetTextDataByID(620) + ": " + Convert.ToInt32(actor.GetActorAttr(Attribute.AttributeEnum.CriticalRate)*100f) + "%");
		m_characterAttributePanel.transform.FindChild("Attributes/CriticalDamage").GetComponent<SpriteText>().Text = (DataTables.GetTextDataByID(621) + ": " + Convert.ToInt32(actor.GetActorAttr(Attribute.AttributeEnum.CriticalDamage)*100f) + "%");
		m_characterAttributePanel.transform.FindChild("Attributes/Hit").GetComponent<SpriteText>().Text = (DataTables.GetTextDataByID(988) + ": " + Convert.ToInt32(actor.GetActorAttr(Attribute.AttributeEnum.HitRate)*100f) + "%");
		m_characterAttributePanel.transform.FindChild("Attributes/Dodge").GetComponent<SpriteText>().Text = (DataTables.GetTextDataByID(987) + ": " + Convert.ToInt32(actor.GetActorAttr(Attribute.AttributeEnum.DodgeRate)*100f) + "%");
	}
	
	private void HideCharacterAttribute()
	{
		m_characterAttributePanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
		m_characterAttributePanel.transform.FindChild("Bg/MaskLeft").collider.enabled = false;
	}
	
	/// <summary>
	/// Describes one bank button. m_type stays NONE and m_price stays empty until the slot is
	/// filled.
	/// </summary>
	public class BankStruct
	{
		public global::UIShop.BankButtonType m_type = global::UIShop.BankButtonType.NONE;
		public string m_price = string.Empty;
		public string m_iconName;
		public int m_num;
		public GameObject m_bankButton;
	}

	/// <summary>
	/// Each instance allocates two fixed four-slot equipment arrays, one per character type,
	/// whether or not they are filled later.
	/// </summary>
	private class DuelPlayerInfo
	{
		public DuelPlayerInfo()
		{
		}
		
		public string uuid;
		public string username;
		public int ranking;
		public int[] equipmentGunner = new int[4];
		public int[] equipmentExplode = new int[4];
	}
}
