using UnityEngine;

/// <summary>
/// Changes attributes by absolute amounts: m_AttackFix is added to the attack power as it is.
/// </summary>
public class AttributeABSBuff : Buff
{
	public float m_AttackFix;

	public override float CalculationAttr(float baseValue, Attribute.AttributeEnum attrEnum)
	{
		if (m_isFadeOver)
		{
			return 0.0f;
		}
		if (attrEnum == Attribute.AttributeEnum.AttackPower)
		{
			return m_AttackFix;
		}
		return 0.0f;
	}
}
