/*
 * Implements the single-barrel gun. It fires one pooled bullet per SendBullets call from the
 * "child/Projectile" transform toward the centre of the target's collider. Start must run
 * InitProjectilePosition before anything reads m_projectileTransform[0]. Start also sizes the
 * one-slot muzzle-flash array that PlayEffect reuses. PlayEffect throttles flashes with
 * m_FireEffectTimer and replaces the previous flash each time.
 */
using System;
using UnityEngine;

/// <summary>
/// 普通的发射单颗子弹的机枪
/// </summary>

public class MachineGun : Gun
{
    #region 成员变量

    Vector3 m_angle = new Vector3();

    #endregion

    public override void Start()
    {
        base.Start();

        m_type = Type.Machinegun;

        InitProjectilePosition();

        // There is one slot because this gun has one barrel; PlayEffect always uses index 0.
        m_projectileEffect = new GameObject[1];
    }

    public override void InitProjectilePosition()
    {
        Transform pos = transform.Find("child/Projectile");

        // Without the child transform the list stays empty. SendBullets and PlayEffect then have
        // no muzzle to index.
        if (pos == null)   // 如果没有指定弹孔
            return;

        m_projectileTransform.Add(pos);
    }

    public override void SendBullets()
    {
        // Aiming needs the target to have a collider. Unlike the multi-shot guns, the direction
        // keeps its vertical component, so the bullet can fly up or down.
        Vector3 direction = m_target.collider.bounds.center - m_projectileTransform[0].position;

        GameObject bullet = GetBullet();
        if (bullet)
        {
            bullet.transform.position = m_projectileTransform[0].position;
            bullet.transform.rotation = Quaternion.LookRotation(direction);
            Bullet b = bullet.GetComponent<Bullet>();
            if (b)
            {
                // The bullet is given a target rather than a direction; the Bullet component
                // steers itself.
                b.SetTarget(m_target);

                b.SetDamage(m_damage, m_ownerCriticalRate, m_ownerCriticalDamage);

                b.SetOwner(m_owner);

                b.SetBulletBuff(buffPrefab, m_stunRate, m_poisonRate, m_lifeRestoreRate, m_freezeRate);
                bullet.SetActiveRecursively(true);
            }
        }
    }

    public override void PlayEffect(string animname, float speed)
    {
        // While the timer is still running, no new flash is made, so rapid fire cannot stack
        // effects.
        if (m_FireEffectTimer > 0f)
            return;
        m_FireEffectTimer = m_FireEffectTime;
        // The previous flash is removed before a new one is spawned, so at most one flash exists
        // per gun.
        UnityEngine.Object.Destroy(m_projectileEffect[0]);
        // Skill animations prefer the skill flash and fall back to the normal flash when no skill
        // effect is assigned.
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
            // Parenting the flash to the weapon keeps it attached to the muzzle while the weapon
            // moves.
            m_projectileEffect[0].transform.parent = transform;
        }
    }
}
