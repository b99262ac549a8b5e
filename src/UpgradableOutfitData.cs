using UnityEngine;

/// <summary>
/// Outfit level row that adds mount and defence stats to the shared equipment data.
/// </summary>
public class UpgradableOutfitData : UpgradableEquipmentData
{
    //分类
    public int m_category;
    //坐骑生命值
    public int m_hitpoint;
    //基础防御力
    public float m_baseExtraHp;
    //攻击范围
    public float m_attackRadius;
    //移动速度
    public float m_moveSpeed;
    //护盾效果
    public float m_shield;
}
