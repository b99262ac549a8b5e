/*
 * Field-only record of a skill entry: level, unlock and upgrade cost, duration, counts, attack,
 * radius, slow, shield, cooldown.
 */
using UnityEngine;

public class SkillData
{
    public int m_id;
    public int m_type;
    public int m_level;
    public int m_unlock_level;
    public int m_upgrade_cost;
    public float m_duration;
    public int m_energy_orb_number;
    public int m_valkyrie_number;
    public int m_attack_power;
    public float m_attack_interval;
    public float m_radius;
    public float m_slowTime;
    public int m_shieldHp;
    public float m_skillCd;
}
