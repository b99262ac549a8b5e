/*
 * A passive skill that reports attribute bonuses: one method maps each requested attribute to a
 * value computed from this skill's own settings. Eight attributes scale the given base value by a
 * fraction, the two critical attributes return a flat amount, and any other attribute yields zero.
 */
using UnityEngine;

public class AttributePassiveSkill : PassiveSkill
{
    /// <summary>
    /// Each PercentFix field is a fraction of the base value, so 0.1 means ten percent.
    /// </summary>
    public float m_MaxHpPercentFix;
    public float m_DefencePercentFix;
    public float m_AttackPercentFix;
    public float m_MoveSpeedPercentFix;
    public float m_RotateSpeedPercentFix;
    public float m_AttackIntervalPercentFix;
    public float m_AttackRadiusPercentFix;
    public float m_AcPercentFix;

    //双暴属性（总加法，1为100%）
    public float m_CriticalRateFix;
    public float m_CriticalDamageFix;

    /// <summary>
    /// Returns only the bonus, not base plus bonus: base MaxHp 200 with m_MaxHpPercentFix 0.1 gives
    /// 20. Critical rate and critical damage ignore baseValue and return their field as it is.
    /// </summary>
    public override float CalculationAttr(float baseValue, Attribute.AttributeEnum attrEnum)
    {
        float result = 0f;
        switch (attrEnum)
        {
            case Attribute.AttributeEnum.MaxHp:
                result = baseValue * m_MaxHpPercentFix;
                break;
            case Attribute.AttributeEnum.Defence:
                result = baseValue * m_DefencePercentFix;
                break;
            case Attribute.AttributeEnum.AttackPower:
                result = baseValue * m_AttackPercentFix;
                break;
            case Attribute.AttributeEnum.MoveSpeed:
                result = baseValue * m_MoveSpeedPercentFix;
                break;
            case Attribute.AttributeEnum.RotateSpeed:
                result = baseValue * m_RotateSpeedPercentFix;
                break;
            case Attribute.AttributeEnum.AttackInterval:
                result = baseValue * m_AttackIntervalPercentFix;
                break;
            case Attribute.AttributeEnum.AttackRadius:
                result = baseValue * m_AttackRadiusPercentFix;
                break;
            case Attribute.AttributeEnum.Ac:
                result = baseValue * m_AcPercentFix;
                break;
            case Attribute.AttributeEnum.CriticalRate:
                result = m_CriticalRateFix;
                break;
            case Attribute.AttributeEnum.CriticalDamage:
                result = m_CriticalDamageFix;
                break;
            default:
                break;
        }
        return result;
    }
}
