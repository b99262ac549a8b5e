/*
 * Field-only record of a facility entry: type, level, unlock level, upgrade cost, hp and attack
 * values.
 */
using UnityEngine;


public class FacilitiesData
{
    public int m_id;
    public int m_type;
    public int m_level;
    public int m_unlockLevel;
    public int m_upgradeCost;
    public int m_hp;
    public float m_radius;
    public int m_attackPow;
    public float m_attackInterval;
    public int m_attackNum;
}
