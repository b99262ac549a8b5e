using UnityEngine;

/// <summary>
/// Changes attributes by a fraction of their value: base 200 with m_AttackPercentFix 0.15 adds 30.
/// m_ReduceDamagePercentFix is the fraction of damage taken away (REDUCE_DAMAGE_PERCENT).
/// </summary>
public class AttributeBuff : Buff
{
	public float m_AttackPercentFix;
	public float m_MoveSpeedPercentFix;
	public float m_AttackIntervalPercentFix;
	public float m_ReduceDamagePercentFix;

	public override float CalculationAttr(float baseValue, Attribute.AttributeEnum attrEnum)
	{
		if (m_isFadeOver)
		{
			return 0.0f;
		}
		float result = 0.0f;
		switch (attrEnum)
		{
		case Attribute.AttributeEnum.AttackPower:
			result = baseValue * m_AttackPercentFix;
			break;
		case Attribute.AttributeEnum.MoveSpeed:
			result = baseValue * m_MoveSpeedPercentFix;
			break;
		case Attribute.AttributeEnum.AttackInterval:
			result = baseValue * m_AttackIntervalPercentFix;
			break;
		}
		return result;
	}

	public override bool BuffCare(BuffCareEnum careEnum, ref GameObject go, ref float[] param)
	{
		if (careEnum == BuffCareEnum.REDUCE_DAMAGE_PERCENT && m_ReduceDamagePercentFix != 0 && !m_isFadeOver)
		{
			go = m_sender;
			param[0] = m_ReduceDamagePercentFix;
			return true;
		}
		return base.BuffCare(careEnum, ref go, ref param);
	}

	/// <summary>
	/// A slowing debuff is not added to an actor that holds a slow immunity.
	/// </summary>
	public override bool CanAddTo(Actor accepter)
	{
		if (m_IsDebuff && m_MoveSpeedPercentFix < 0)
		{
			GameObject go = null;
			float[] param = new float[Global.CARE_PARAM_NUM];
			if (accepter.BuffCare(BuffCareEnum.SLOW_IMMUNITY, ref go, ref param) != null)
			{
				return false;
			}
		}
		return base.CanAddTo(accepter);
	}
}
