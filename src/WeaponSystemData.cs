using UnityEngine;

/// <summary>
/// One level of a weapon bound to a character type.
/// </summary>
public class WeaponSystemData
{
    //数据ID
    public int m_id;
    //对应角色类型
    public int m_characterType;
    //武器类型
    public int m_weaponType;
    //武器等级
    public int m_level;
    //图标
    public string m_icon;
    //解锁普通波数
    public int m_unlockWaveLevel;
    //基础攻击力
    public float m_atkPow;
    //基础攻击间隔
    public float m_atkInterval;
    //武器价格
    public int m_cost;
}
