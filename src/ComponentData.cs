/*
 * Field-only record of a component entry: id, type and level, coin and gem costs for equipping and
 * upgrading, and float percentages, possibilities and times for its effects. It has no methods, so
 * value ranges are set by its users.
 */
using UnityEngine;

public class ComponentData
{
    public int m_id;
    public int m_type;
    public int m_level;
    public int m_equipCoinCost;
    public int m_upgradeCoinCost;
    public int m_equipGemCost;
    public int m_upgradeGemCost;
    public float m_hpPercent;
    public float m_atkPercent;
    public float m_atkValue;
    public float m_upgradePossibility;
    public float m_dizzyPossibility;
    public float m_dizzyTime;
    public float m_damagePossibility;
    public float m_damagePercent;
    public float m_damageTime;
    public float m_damageIntervel;
    public float m_immunityPossibility;
    public float m_immunityPercent;
    public float m_revivePercent;
    public float m_reviveDizzyTime;
    public float m_speedPercent;
    public float m_radiusPercent;
}
