/*
 * Turns a machine gun into one that cycles through several side-by-side muzzle slots, firing one
 * bullet per SendBullets call. m_currentBulletProjectile remembers which slot fires next and wraps
 * back to zero. Each bullet is shifted sideways from the first projectile transform.
 * AttackByEnergyOrb additionally fires one bullet from each active energy orb at the current
 * target. Its damage comes from the owner's FAKE_GUN buff rather than from the weapon.
 */
using System;
using UnityEngine;

/// <summary>
/// 重机枪,每次发射不同数量的子弹
/// </summary>

public class HeavyMachineGun : MachineGun
{
    #region 成员变量

    // 记录发射子弹的位置
    int m_currentBulletProjectile;
    // 子弹数量
    int m_bulletCount = 2;

    #endregion

    public HeavyMachineGun()
    {

    }

    /// <summary>
    /// 初始化武器数据
    /// </summary>
    public override void InitData(int id = 0)
    {
        base.InitData(id);
    }

    public override float CalculationAttr(float baseValue, Attribute.AttributeEnum attrEnum)
    {
        return base.CalculationAttr(baseValue, attrEnum);
    }

    public override void SendBullets()
    {
        // Bullets fly along the owner's facing, flattened to the horizontal plane, not toward the
        // target's position.
        Vector3 direction = m_owner.transform.forward;
        direction.y = 0;
        for (int i = 0; i < m_bulletCount; i++)
        {
            // Only the slot matching the rotating index fires, so consecutive calls alternate
            // between slots.
            if (i == m_currentBulletProjectile)
            {
                GameObject bullet = GetBullet();
                if (bullet)
                {
                    float bulletDistance = 0.5f;
                    // Rotating forward by 90° about Y gives the owner's right-hand side. The
                    // offset spreads the slots evenly across 0.5 units, centred on the muzzle:
                    // with 2 slots, slot 0 sits at -0.25 and slot 1 at +0.25.
                    bullet.transform.position = m_projectileTransform[0].position + Quaternion.Euler(0f, 90f, 0f) * direction.normalized * (i * bulletDistance / (m_bulletCount - 1) - (m_bulletCount - 1) * bulletDistance / 2);


                    bullet.transform.rotation = Quaternion.LookRotation(direction);
                    Bullet b = bullet.GetComponent<Bullet>();
                    if (b)
                    {
                        b.SetDirection(direction, m_target, m_pierceRate);
                        b.SetDamage(m_damage, m_ownerCriticalRate, m_ownerCriticalDamage);
                        b.SetOwner(m_owner);
                        b.SetBulletBuff(buffPrefab, m_stunRate, m_poisonRate, m_lifeRestoreRate, m_freezeRate);
                        bullet.SetActiveRecursively(true);
                    }
                }
                // The index advances even if the pool returned no bullet, so a missed shot still
                // moves to the next slot.
                m_currentBulletProjectile++;
                if (m_currentBulletProjectile >= m_bulletCount)
                {
                    m_currentBulletProjectile = 0;
                }
                break;    // 一次只发射一发子弹
            }
        }
    }

    public override void AttackByEnergyOrb()
    {
        if (m_target)
        {
            GameObject go = null;
            float[] param = new float[Global.CARE_PARAM_NUM];
            // The FAKE_GUN buff fills param, and param[1] is used as the orb bullets' damage.
            m_owner.GetComponent<Actor>().BuffCare(Buff.BuffCareEnum.FAKE_GUN, ref go, ref param);
            for (int i = 0; i < m_EnergyArray.Length; i++)
            {
                // Inactive or missing orbs are skipped, so only active orbs fire, and each fires
                // at most one bullet per call.
                if (m_EnergyArray[i] && m_EnergyArray[i].active)
                {
                    if (!m_EnergyRenderArray[i].enabled)
                    {
                        m_EnergyRenderArray[i].enabled = true;
                    }
                    Transform trans = m_EnergyTrArray[i];
                    if (trans)
                    {
                        GameObject bullet = GetBullet();
                        if (bullet)
                        {
                            Vector3 direction = m_target.transform.position - trans.position;
                            direction.y = 0;

                            bullet.transform.position = trans.position;
                            bullet.transform.rotation = Quaternion.LookRotation(direction);
                            Bullet b = bullet.GetComponent<Bullet>();
                            if (b)
                            {
                                // Orb bullets get pierce 0 and all status rates 0, so they carry
                                // only the buff prefab.
                                b.SetDirection(direction, m_target, 0);
                                b.SetDamage(param[1], m_ownerCriticalRate, m_ownerCriticalDamage);
                                // The orb index is passed along with the owner, so the bullet
                                // knows which orb fired it.
                                b.SetOwner(m_owner, i);
                                b.SetBulletBuff(buffPrefab, 0f, 0f, 0f, 0f);
                                bullet.SetActiveRecursively(true);
                            }
                        }
                    }
                }
            }
        }
    }
}
