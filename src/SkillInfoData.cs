/*
 * Field-only record; m_name and m_description are integers, while m_prefab and m_icon are strings.
 */
using UnityEngine;

public class SkillInfoData
{
    public int m_id;
    public string m_prefab;
    public int m_type;
    public int m_unlockLevel;
    public int m_order;
    public string m_icon;
    public int m_name;
    public int m_description;
}
