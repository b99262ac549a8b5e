/*
 * Base class for wearable gear that holds prices, display ids and rank data, and turns inherited
 * stat fields into attribute bonuses. A caller passes a base value and an attribute to
 * CalculationAttr for the gear's own stat, and to CalculateComponentAttr for the bonus from an
 * attached add-on. The add-on's type and level are set through Comp and ComLevel. Per-frame work
 * runs through the virtual EquipmentUpdate, which is skipped while the game is paused.
 */
using UnityEngine;

public class Equipment : EquipAttribute {
	 public int m_InitDataId=-1;
    public int m_softCurrency;
    public int m_hardCurrency;
    
    public int m_unlockLevel;
    public int m_PaidSoftCurrency;
    public int m_PaidHardCurrency;
    public int m_battleIntensity = 1;
    public int m_rank = 1;
    public int m_level = 1;
    
    public int m_nameTextId;
    public string m_IconName;
    public int m_describeId;
    public int m_Order;
	
	
	EquipComponent m_component;
	public EquipComponent Comp
	{
		get { return m_component; }
		set { m_component = value; }
	}
	int m_comLevel;
	public int ComLevel
	{
		get { return m_comLevel; }
		set { m_comLevel = value; }
	}

    void Update()
    {
		// While paused, weapons still get their position corrected each frame, but no subclass
		// update runs.
		if(LevelInfo.GAME_PAUSE)
		{
			if(this is Weapon)
			{
				((Weapon)this).FixWeaponPos();
			}
			return;
		}
        EquipmentUpdate();
    }

	virtual public void EquipmentUpdate()
	{
		
	}
	
	virtual public void InitData(int id = 0)
	{
		
	}
	
	virtual public float CalculationAttr(float baseValue, Attribute.AttributeEnum attrEnum)
	{
		// Attributes without a case leave attrVal at 0 and so return 0.
		float attrVal = 0.0f;
		AttributeFixMode mode = AttributeFixMode.ASM_VALUE;
		switch(attrEnum)
		{
		case Attribute.AttributeEnum.MaxHp:
			attrVal = MaxHitpoint;
			mode = HpFixMod;
			break;
		case Attribute.AttributeEnum.Defence:
			attrVal = Defence;
			mode = DefenceFixMod;
			break;
		case Attribute.AttributeEnum.AttackPower:
			attrVal = AttackPower;
			mode = AttackPowerFixMod;
			break;
		case Attribute.AttributeEnum.MoveSpeed:
			attrVal = MoveSpeed;
			// Move speed is always treated as a multiplier of the base, whatever MoveSpeedFixMod
			// holds.
			mode = AttributeFixMode.ASM_PERCENTAGE;
			break;
		case Attribute.AttributeEnum.RotateSpeed:
			attrVal = RotationSpeed;
			mode = RotationSpeedFixMod;
			break;
		case Attribute.AttributeEnum.AttackInterval:
			attrVal = AttackInterval;
			mode = AttackIntervalFixMod;
			break;
		case Attribute.AttributeEnum.AttackRadius:
			attrVal = AttackRadius;
			mode = AttackRadiusFixMod;
			break;
		case Attribute.AttributeEnum.Ac:
			attrVal = Ac;
			mode = ACFixMod;
			break;
		case Attribute.AttributeEnum.AlarmRadius:
			attrVal = AlarmRadius;
			mode = AlarmRadiusFixMod;
			break;
		case Attribute.AttributeEnum.CriticalRate:
			attrVal = m_criticalRate;
			mode = AttributeFixMode.ASM_VALUE;
			break;
		case Attribute.AttributeEnum.CriticalDamage:
			attrVal = m_criticalDamage;
			mode = AttributeFixMode.ASM_VALUE;
			break;
		case Attribute.AttributeEnum.DodgeRate:
			attrVal = m_dodgeRate;
			mode = AttributeFixMode.ASM_VALUE;
			break;
		case Attribute.AttributeEnum.HitRate:
			attrVal = m_hitRate;
			mode = AttributeFixMode.ASM_VALUE;
			break;
		case Attribute.AttributeEnum.ExtraHp:
			attrVal = m_extraHp;
			mode = AttributeFixMode.ASM_VALUE;
			break;
		case Attribute.AttributeEnum.ExtraAttackPower:
			attrVal = m_extraAttackPower;
			mode = AttributeFixMode.ASM_VALUE;
			break;
		case Attribute.AttributeEnum.ExtraAttackSpeed:
			attrVal = m_extraAttackSpeed;
			mode = AttributeFixMode.ASM_VALUE;
			break;
		case Attribute.AttributeEnum.Shield:
			attrVal = m_shield;
			mode = AttributeFixMode.ASM_VALUE;
			break;
		}
		 
		// Magnitudes under 0.01 count as no bonus in either mode.
		if(Mathf.Abs(attrVal) < 0.01)
		{
			return 0;
		}
		
		switch(mode)
		{
		case AttributeFixMode.ASM_VALUE:
            return attrVal;
		// The stat multiplies the base directly: MoveSpeed 0.2 on a base of 5 returns 1.
		case AttributeFixMode.ASM_PERCENTAGE:			
			float valueTemp = attrVal * baseValue;
			return valueTemp;
		}
		return 0.0f;
	}
	/// <summary>
	/// Returns an absolute amount to add. It is 0 unless an add-on is set, its table row for
	/// ComLevel exists, and the add-on names attrEnum in either affect field.
	/// </summary>
	virtual public float CalculateComponentAttr(float baseValue, Attribute.AttributeEnum attrEnum)
	{
		float addtivePercent = 0;
		if(Comp != null)
		{
			ComponentData component = DataTables.GetComponentData((int)Comp.m_componentType, ComLevel);
			if(component != null)
			{
				if( (Comp.affectAttribute == attrEnum) || (Comp.affectAttributeExtra == attrEnum) )
				{
					switch(attrEnum)
					{
						case Attribute.AttributeEnum.MaxHp:
						if(component.m_hpPercent>0)
						{
							// Table percentages are whole numbers: a base of 200 with m_hpPercent
							// 10 adds 20.
							addtivePercent = baseValue*component.m_hpPercent/100;
						}
						break;
						case Attribute.AttributeEnum.AttackPower:
						if(component.m_atkPercent>0)
						{
							// Rounded up: a base of 47 at 10% gives ceil(4.7) = 5.
							addtivePercent = Mathf.Ceil(baseValue*component.m_atkPercent/100);
						}
						// A positive flat value replaces the percentage result rather than adding
						// to it.
						if(component.m_atkValue > 0)
						{
							addtivePercent = component.m_atkValue;
						}
						break;
						case Attribute.AttributeEnum.MoveSpeed:
						if(component.m_speedPercent>0)
						{
							addtivePercent = baseValue*component.m_speedPercent/100;
						}
						break;
						case Attribute.AttributeEnum.AttackRadius:
						if(component.m_radiusPercent>0)
						{
							addtivePercent = baseValue*component.m_radiusPercent/100;
						}
						break;
					}
				}
			}
		}
		return addtivePercent;
	}
	
	public virtual void BeginDefence()
	{
		
	}

    public virtual void SendAura()
    {

    }

    public virtual void Destroy()
    {
        Destroy(gameObject);
    }
	
	public int GetHardCurrency()
	{
		return m_hardCurrency;
	}
	
	public int GetSoftCurrency()
	{
		return m_softCurrency;
	}
	
	/// <summary>
	/// Returns the add-on's buff prefab, or null when no add-on is set.
	/// </summary>
	public GameObject GetComponentBuffPrefab()
	{
		EquipComponent comp = Comp;
		if(comp)
		{
			if(comp.affectBuff)
			{	
				Buff pBuff = comp.affectBuff.GetComponent<Buff>();
				// For a poison buff, the owner's current attack power is written onto the buff
				// component of the affectBuff object itself before it is returned, so copies
				// instantiated from it afterwards carry that value.
				if(pBuff is ChangeAttrIntervalPoisonBuff)
				{
					if(m_owner)
					{
						Actor m_actor = m_owner.GetComponent<Actor>();
						if(m_actor)
						{
							((ChangeAttrIntervalPoisonBuff)pBuff).m_actorAtkPow = m_actor.GetActorAttr(Attribute.AttributeEnum.AttackPower);
						}
					}
				}
			}
			return comp.affectBuff;
		}
		return null;
	}
	
}
