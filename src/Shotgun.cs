/*
 * Implements a shotgun. A hit on the main target also hits other opponents inside an area in front
 * of the owner. PrepareObjectsAttacked gathers those extra victims with a different test per owner
 * side. Character owners use a radius-and-cone check against enemies, and enemy owners use a
 * trapezoid check against characters. UpdateAttack then damages the main target and each collected
 * object, and clears the list. Character owners also have their attack radius cut to two thirds.
 * The fire effect is chosen from m_shotgunFireEffects by weapon rank.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 散弹枪
/// </summary>

public class Shotgun : Gun
{
    #region 成员变量

    // 近处射程宽
    public float m_nearWidth = 2.0f;

    // 远处射程宽
    public float m_farWidth = 4.0f;

    // 张角大小 
    public float m_angle = 40.0f;

    // 特效数组
    public List<GameObject> m_shotgunFireEffects = new List<GameObject>();

    #endregion

    #region main

    public override void Start()
    {
        base.Start();

        m_type = Type.Shotgun;

        InitProjectilePosition();

        m_projectileEffect = new GameObject[1];

        // The rank effect is used only if the list is long enough. Rank 2 needs at least 2
        // entries; otherwise the current m_fireSelectEffect is kept.
        if (m_shotgunFireEffects.Count > m_rank - 1)
        {
            m_fireSelectEffect = m_shotgunFireEffects[m_rank - 1];
        }
    }

    public override void InitProjectilePosition()
    {
        // Only the first barrel, Projectile_1, is used, and the single flash slot matches it.
        Transform pos = transform.Find("child/Projectile_1");

        if (pos == null)   // 如果没有指定弹孔
            return;

        m_projectileTransform.Add(pos);
    }

    public override float CalculationAttr(float baseValue, Attribute.AttributeEnum attrEnum)
    {
        // Only character-owned shotguns have AttackRadius scaled. A base radius of 6 becomes about
        // 4.0.
        if (m_owner && m_owner.tag == Global.CHARACTER_TAG && attrEnum == Attribute.AttributeEnum.AttackRadius)
        {
            return base.CalculationAttr(baseValue, attrEnum) * 0.667f;       // 为完成平衡的需求,将散弹枪的射程缩小为原来的2/3,增加命中率
        }
        else
            return base.CalculationAttr(baseValue, attrEnum);
    }

    /// <summary>
    /// 初始化武器数据
    /// </summary>
    public override void InitData(int id = 0)
    {
        base.InitData(id);
    }

    public override void EquipmentUpdate()
    {
        base.EquipmentUpdate();
    }

    public override void UpdateAttack()
    {
        if (m_target)
        {
            // The main target is hit first and cleared, then the area victims collected earlier
            // are hit.
            UpdateAttack(m_target, m_damage);
            SetTarget(null);
        }

        if (m_gameObjectsAttacked.Count > 0)
        {
            foreach (GameObject go in m_gameObjectsAttacked)
            {
                // Victims that have become invalid since they were collected are skipped.
                if (Global.IsValidObject(go))
                {
                    UpdateAttack(go, m_damage);
                }
            }
            // The list is cleared after each volley, so victims are never hit twice by one
            // prepared shot.
            ClearObjAttacked();
        }
    }

    // 当攻击一个目标时,记录扇形区域内的目标
    public override void PrepareObjectsAttacked(GameObject target)
    {
        GameObject[] gos = null;

        // 确定扇形区域内的目标

        if (m_owner.tag == Global.CHARACTER_TAG)   // 如果持有者为友军,检索敌军数组
        {
            // The enemy list is copied to an array, so changes to the level list during the scan
            // don't affect it.
            gos = LevelInfo.Active.m_currentEnemyObjects.ToArray();

            Actor actor = m_owner.GetComponent<Actor>();
            if (actor)      
            {
                Vector3 p0 = m_owner.transform.position;

                foreach (GameObject go in gos)
                {                
                    // The main target is excluded because UpdateAttack hits it separately.
                    if (go == target)       // 减去已经击中的目标
                        continue;

                    Vector3 p1 = go.transform.position;

                    // 判断 go 是否在射程范围内
                    float radiusGo = 0f;
                    // Only capsule colliders enlarge the range, by their radius; other shapes add
                    // nothing.
                    if (go.collider && go.collider is CapsuleCollider)
                        radiusGo = ((CapsuleCollider)go.collider).radius;

                    float totalRadius = actor.GetActorAttr(Attribute.AttributeEnum.AttackRadius)
                        + radiusGo;

                    // Squared distances avoid a square root. A radius of 4 plus a capsule radius
                    // of 0.5 admits targets up to 4.5 units away.
                    if ((p1 - p0).sqrMagnitude > totalRadius * totalRadius)
                        continue;     // 如果超出透视范围, 认为没有

                    // 判断是否在扇形区域内
                    Vector3 p30 = p1 - p0;

                    // 判断方向是否正确
                    float angle0 = Vector3.Angle(m_owner.transform.forward, p30);     // 求夹角
                    // The cone is symmetric, so half of m_angle is the limit on each side.
                    if (angle0 > m_angle / 2)
                        continue;

                    AddObjAttacked(go);
                }
            }
        }
        else if (m_owner.tag == Global.ENEMY_TAG)  // 如果持有者为敌军,检索友军数组
        {
            gos = LevelInfo.Active.m_currentCharObjects.ToArray();

            Actor actor = m_owner.GetComponent<Actor>();
            if (actor)
            {
                Vector3 p0 = m_owner.transform.position;

                foreach (GameObject go in gos)
                {
                    if (go == target)       // 减去已经击中的目标
                        continue;

                    Vector3 goPos = go.transform.position;

                    float distanceToGo = actor.GetActorAttr(Attribute.AttributeEnum.AttackRadius);
                    // The enemy-side range check uses the bare attack radius, with no collider
                    // radius added.
                    if ((goPos - p0).sqrMagnitude > distanceToGo * distanceToGo)
                        continue;     // 如果超出透视范围

                    Vector3 pBottom;
                    if (go.collider)
                    {
                        // The angle is measured to the point on the target's bounds nearest the
                        // weapon, so large targets are caught at their edge.
                        pBottom = go.collider.ClosestPointOnBounds(transform.position);
                    }
                    else
                    {
                        pBottom = transform.position;
                    }

                    Vector3 v1 = pBottom - p0;

                    float distance = Vector3.Distance(goPos, p0);
                    float angle = Vector3.Angle(m_owner.transform.forward, v1);     // 求夹角
                    // Anything at 90° or more, beside or behind the owner, is rejected before the
                    // trapezoid test.
                    if (angle >= 90f)
                        continue;

                    // 判断go是否落在梯形内
                    float d = distance * Mathf.Sin(angle * Mathf.PI / 180);
                    float x = distance * Mathf.Cos(angle * Mathf.PI / 180);
                    // The half-width grows linearly with forward distance. With widths 2 and 4,
                    // radius 10 and x = 5, half-width = 1 + (2 − 1) × 0.5 = 1.5, so a target with
                    // d ≤ 1.5 is hit.
                    float width = m_nearWidth * 0.5f + (m_farWidth * 0.5f - m_nearWidth * 0.5f) * x / distanceToGo;
                    if (d > width)
                        continue;

                    AddObjAttacked(go);
                }
            }
        }
    }

    public override void PlayEffect(string animname, float speed)
    {
        if (m_FireEffectTimer > 0f)
            return;
        m_FireEffectTimer = m_FireEffectTime;
        UnityEngine.Object.Destroy(m_projectileEffect[0]);

        // The barrel is turned 90° only while the flash is created, so the effect spawns sideways
        // to it.
        m_projectileTransform[0].Rotate(0f, -90f, 0f);

        if (animname.Contains("skill"))
        {
            if (m_skillFireEffect)
            {
                m_projectileEffect[0] = UnityEngine.Object.Instantiate(
                            m_skillFireEffect, m_projectileTransform[0].position, m_projectileTransform[0].rotation)
                            as GameObject;
            }
            else if (m_fireSelectEffect)
            {
                m_projectileEffect[0] = UnityEngine.Object.Instantiate(
                            m_fireSelectEffect,
                            m_projectileTransform[0].position,
                            m_projectileTransform[0].rotation) as GameObject;
            }
        }
        else if (m_fireSelectEffect)
        {
            m_projectileEffect[0] = UnityEngine.Object.Instantiate(
                            m_fireSelectEffect, m_projectileTransform[0].position,
                            m_projectileTransform[0].rotation) as GameObject;
        }
        if (m_projectileEffect[0])
        {
            m_projectileEffect[0].transform.parent = transform;
        }

        // Turning back restores the barrel, so repeated flashes don't accumulate rotation.
        m_projectileTransform[0].Rotate(0f, 90f, 0f);
    }

    #endregion

}
