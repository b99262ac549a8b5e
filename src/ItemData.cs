using UnityEngine;

/// <summary>
/// One level of a usable item, unlocked by wave and upgraded with money.
/// </summary>
public class ItemData
{
    //道具ID
    public int m_id;
    //种类
    public int m_Type;
    //等级
    public int m_Level;
    //解锁波数
    public int m_UnLockWaveLevel;
    //升级消耗所需金钱
    public int m_UpgradeMoney;
    //道具可回复hp
    public int m_Recovery;
    //道具持续时间
    public float m_Duration;
    //护盾HP
    public float m_shieldHp;
    //生效范围
    public float m_Radius;
    //生效corps伤害
    public int m_attackPower;
    //减速时间
    public float m_slowTime;
    //攻击间隔
    public float m_attackInterval;
    //技能CD（秒）
    public float m_skillCd;
}
