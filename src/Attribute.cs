/*
 * Stores a unit's numeric stats as public float fields, with an enum naming each stat and a
 * parallel int table. Nothing in this class links the enum or the table to the fields or
 * properties, so any mapping between them is left to callers. Nine properties read and write the
 * first nine fields directly, with no clamping or validation.
 */
using UnityEngine;

public class Attribute : MonoBehaviour
{
	public enum AttributeEnum 
	{
		MaxHp = 0,
		Defence,
		AttackPower,
		MoveSpeed,
		RotateSpeed,
		AttackInterval,
		AttackRadius,
		Ac,
		AlarmRadius,
		CriticalRate,
		CriticalDamage,
		DodgeRate,
		HitRate,
		ExtraHp,
		ExtraAttackPower,
        ExtraAttackSpeed,
        Shield,
		Unknown

	}
    /// <summary>
    /// Has 17 entries, matching the enum members from MaxHp through Shield in order; Unknown, the
    /// last member, has no entry.
    /// </summary>
    public static int[] AttributeName = new int[]
    {
        8,//iAttributeCapacity = 0,        //最大生命
        -1,//iAttributeDef = 1,             //防御
        339,
        338,
        -1,
        55,//iAttribut = 4,                 //攻击间隔
        56,//iAttributeRange = 5,           //攻击距离
        -1,
        -1,//iAttributeLot = 7,             //警戒范围
        620,//暴击
        621,//暴击伤害
        987,//闪避
        988,//命中率
        1039,//额外hp
        1040,//额外攻击
        990, //额外攻速
        994 //护盾
    };

    /// <summary>
    /// The first nine stats start at 1. The stats from m_criticalRate on have no initializer and
    /// start at 0.
    /// </summary>
    public float m_hp = 1f;	
    public float m_defence = 1f;
    public float m_attackPower = 1f;
    public float m_moveSpeed = 1f;
    public float m_rotationSpeed = 1f;
    public float m_attackInterval = 1f;
    public float m_attackRadius = 1f;
    public float m_AC = 1f;
    public float m_alarmRadius = 1f;
    /// <summary>
    /// These eight stats have no property and are read and written as fields.
    /// </summary>
    public float m_criticalRate;
    public float m_criticalDamage;
    public float m_dodgeRate;
    public float m_hitRate;
    public float m_extraHp;
    public float m_extraAttackPower;
    public float m_extraAttackSpeed;
    public float m_shield;
    public float AlarmRadius
    {
        get { return m_alarmRadius; }
        set { m_alarmRadius = value; }
    }
    public float MaxHitpoint
    {
        get { return m_hp; }
        set { m_hp = value; }
    }
    public  float Defence
    {
        get { return m_defence; }
        set { m_defence = value; }
    }
    public  float AttackPower
    {
        get { return m_attackPower; }
        set { m_attackPower = value; }
    }
    public float MoveSpeed
    {
        get { return m_moveSpeed; }
        set { m_moveSpeed = value; }
    }
    public float AttackRadius
    {
        get { return m_attackRadius; }
        set { m_attackRadius = value; }
    }
    public float AttackInterval
    {
        get { return m_attackInterval; }
        set { m_attackInterval = value; }
    }
    public float RotationSpeed
    {
        get { return m_rotationSpeed; }
        set { m_rotationSpeed = value; }
    }
    public float Ac
    {
        get { return m_AC; }
        set { m_AC = value; }
    }
}
