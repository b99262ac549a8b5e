using UnityEngine;

/// <summary>
/// Weapon variant of the equipment record; being this type makes inherited extra-stat properties
/// read weapon attributes.
/// </summary>
public class UpgradableWeaponData : UpgradableEquipmentData
{
    //攻击力
    public float m_attackPower;
    //攻击间隔
    public float m_attackInteval;
    //攻击半径
    public float m_attackRadius;
    //眩晕概率
    public float m_stunRate;
    //血量恢复概率
    public float m_lifeRestoreRate;
    //穿透概率
    public float m_pierceRate;
    //减速或爆炸冻结
    public float m_freezeRate;
}
