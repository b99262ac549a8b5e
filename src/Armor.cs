/*
 * Armor equipment whose stats come from an upgrade table row. The object's name, minus the
 * "(Clone)" suffix, gives its style and category. When an owner exists, the owner's character type
 * plus that name select the row, and the row's values are copied into the inherited stat fields.
 * GetArmorIndexViaString maps a category word to the enum by its position in categoryStr.
 */
using UnityEngine;
using Prime31;

public class Armor : Equipment{
	
	/// <summary>
	/// Same order as Category, so a word's index here is its enum value; e.g. "pants" is at index
	/// 2, which casts to Pants.
	/// </summary>
	public static string[] categoryStr ={ "hat", "upper", "pants"};
	public enum Category
	{
		Hat,
		Upper,
		Pants,
		NumCategories
	}
	
	public Global.CharIndex m_class;
	public Category m_category;
	public string m_style;
	public string m_name;
	
	public static Category GetArmorIndexViaString(string str)
	{
		for(int i = 0; i<categoryStr.Length; ++i)
		{
			if(categoryStr[i].Equals(str))
			{
				return (Category)i;
			}
		}
		// Any word not in the list, including null, falls back to Hat.
		return Category.Hat;
	}
	public override void InitData (int id = 0)
	{
		base.InitData (id);
	    m_name = gameObject.name.Replace("(Clone)",string.Empty);
	    // The name must contain at least one underscore, since the second part becomes the style.
	    string[] m_nameParam = m_name.Split('_');
		
		m_style = m_nameParam[1];
		m_category = Global.GetArmorCategoryByName(m_name);
		
		if(m_owner)
		{
			Global.CharIndex m_characterType = m_owner.GetComponent<Actor>().m_characterType;
			string name = gameObject.name.Replace("(Clone)",string.Empty);
			if(id<=0)
			{
				id = DataCache.CurrentPlayerInfo.GetOutfitUpgradableLevelId(m_characterType , name);	
			}
			UpgradableOutfitData data = DataTables.GetUpgradableOutfitData(id);
			if(data!=null)
			{
				MaxHitpoint = data.m_hitpoint;
				AttackRadius = data.m_attackRadius;
				m_unlockLevel = data.m_unlockLevel;
				m_style = name.Split('_')[1];
				m_nameTextId = data.m_name;
				m_describeId = data.m_description;
				m_IconName = data.m_icon;
				m_softCurrency = data.m_softCurrency;
				m_hardCurrency = data.m_hardCurrency;
				m_rank = data.m_rank;
				m_level = data.m_level;
				m_battleIntensity = data.m_battleIntensity;
				m_Order = data.m_order;
								
				m_attackRadius = data.m_attackRadius;
				AttackRadiusFixMod = AttributeFixMode.ASM_PERCENTAGE;
				
				m_shield = data.m_shield;
				
				m_moveSpeed = data.m_moveSpeed;
				MoveSpeedFixMod = AttributeFixMode.ASM_PERCENTAGE;
				
				m_extraHp = data.m_baseExtraHp;
				m_criticalRate = data.m_criticalRate;
				m_criticalDamage = data.m_criticalDamage;
				m_extraAttackSpeed = data.m_extraAttackSpeed;
				m_extraAttackPower = data.m_extraAttackPower;
				// Total extra HP is the row's base extra HP plus its extra HP.
				m_extraHp += data.m_extraHp;				
				m_dodgeRate = data.m_dodgeRate;
				m_hitRate = data.m_hitRate;
				AttackRadiusFixMod = AttributeFixMode.ASM_VALUE;
				
				
			}
		}
	}
}
