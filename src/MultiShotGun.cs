/*
 * Implements a player spread gun. It discovers its barrels from child transforms named Projectile,
 * Projectile_1, Projectile_2 and so on. The number of barrels found sets how many bullets fire and
 * how many flash slots exist. Each bullet aims at the target from its own barrel, flattened to the
 * horizontal plane. It is then rotated by its share of m_multiShotAngle, so the volley fans out
 * symmetrically. PlayEffect shows a single muzzle flash on the middle barrel, spawned with that
 * barrel turned 180° and then turned back.
 */
using System;
using UnityEngine;

/// <summary>
/// 多重射击武器
/// </summary>

public class MultiShotGun : Gun
{
    #region 成员变量

    // 子弹的数量
    int m_multiShotNumber = 3;

    // 每个段距之间的角度
    public float m_multiShotAngle = 90f;

    /// <summary>
    /// Pierce rate handed to every bullet this gun fires.
    /// </summary>
    public float m_pierceRate = 1f;

    #endregion

    #region main

    public override void Start()
    {
        base.Start();

        m_type = Type.MultiShotGun;

        // Barrels are counted before the flash array is sized, because the array length depends on
        // m_multiShotNumber.
        InitProjectilePosition();

        m_projectileEffect = new GameObject[m_multiShotNumber];
    }

    public override void InitProjectilePosition()
    {
        int i = 0;
        while (true)
        {
            // The first barrel has no suffix, and later ones are _1, _2 and so on. The search
            // stops at the first missing name, so a gap in numbering hides any barrels after it.
            Transform pos = transform.Find("child/Projectile" +
                (i == 0 ? string.Empty : "_" + i.ToString()));
            if (pos == null)
                break;

            m_projectileTransform.Add(pos);

            i++;
        }

        // If no barrel is found, the count stays at its default of 3.
        if (i > 0)
        {
            m_multiShotNumber = i;
        }
    }

    public override void SendBullets()
    {
        // The odd and even branches run the same per-bullet steps, so parity does not change the
        // spread.
        if (m_multiShotNumber % 2 == 1)
        {
            for (int i = 0; i < m_multiShotNumber; i++)
            {

                // Each bullet aims from its own barrel at the centre of the target's collider,
                // which must exist.
                Vector3 direction = m_target.collider.bounds.center - m_projectileTransform[i].position;
                direction.y = 0;

                GameObject bullet = GetBullet();
                if (bullet)
                {
                    bullet.transform.position = m_projectileTransform[i].position;
                    // The bullet first faces the target, then the offset below turns it about its
                    // own up axis.
                    bullet.transform.rotation = Quaternion.LookRotation(direction);

                    // 子弹偏移的角度

                    float angleOffset;
                    if (m_multiShotNumber == 1)     // 如果只有一发子弹
                    {
                        angleOffset = 0f;
                    }
                    else
                    {
                        // The offsets step evenly from +angle/2 down to -angle/2. With 5 bullets
                        // and 90°, that gives 45°, 22.5°, 0°, -22.5° and -45°.
                        angleOffset = m_multiShotAngle * 0.5f - m_multiShotAngle / (m_multiShotNumber - 1) * i;
                    }

                    // 使子弹旋转
                    bullet.transform.RotateAround(bullet.transform.position,
                        bullet.transform.up, angleOffset);

                    // 得到子弹最终飞行的方向
                    direction = bullet.transform.forward;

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
            }
        }
        else
        {
            for (int i = 0; i < m_multiShotNumber; i++)
            {
                Vector3 direction = m_target.collider.bounds.center - m_projectileTransform[i].position;

                direction.y = 0;

                GameObject bullet = GetBullet();
                if (bullet)
                {
                    bullet.transform.position = m_projectileTransform[i].position;
                    bullet.transform.rotation = Quaternion.LookRotation(direction);

                    // 子弹偏移的角度

                    float angleOffset;
                    if (m_multiShotNumber == 1)     // 如果只有一发子弹
                    {
                        angleOffset = 0f;
                    }
                    else
                    {
                        // Same formula as the odd branch. With 4 bullets and 90°, that gives 45°,
                        // 15°, -15° and -45°, so no bullet flies straight at the target.
                        angleOffset = m_multiShotAngle * 0.5f - m_multiShotAngle / (m_multiShotNumber - 1) * i;
                    }

                    // 使子弹旋转
                    bullet.transform.RotateAround(bullet.transform.position,
                        bullet.transform.up, angleOffset);

                    // 得到子弹最终飞行的方向
                    direction = bullet.transform.forward;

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
            }
        }

    }

    public override void PlayEffect(string animname, float speed)
    {
        // Throttling by m_FireEffectTimer limits how often a new flash can appear.
        if (m_FireEffectTimer > 0f)
            return;
        
        m_FireEffectTimer = m_FireEffectTime;
        // Integer division picks the middle barrel: 3 barrels gives index 1, and 4 gives index 2.
        int IndexOfMuzzleFlash = m_multiShotNumber / 2;
        
        // This loop runs exactly once, for the middle barrel only.
        for (int i = IndexOfMuzzleFlash; i < (IndexOfMuzzleFlash + 1); i++)
        {
            // Bounds checks guard against a flash array or barrel list shorter than the middle
            // index.
            if (m_projectileEffect != null && i < m_projectileEffect.Length)
            {
                if (m_projectileEffect[i])
                    UnityEngine.Object.Destroy(m_projectileEffect[i]);
            }


            if (m_projectileTransform != null && 
                    i < m_projectileTransform.Count && m_projectileTransform[i])
            {
                // 将gundirection的rotate扭转180度进行开火


                m_projectileTransform[i].Rotate(0f, 180f, 0f);
            }

            if (animname.Contains("skill"))
            {
                if (m_skillFireEffect)
                {
                    m_projectileEffect[i] = UnityEngine.Object.Instantiate(
                                m_skillFireEffect, m_projectileTransform[i].position, m_projectileTransform[i].rotation)
                                as GameObject;
                }
                else if (m_fireSelectEffect)
                {
                    m_projectileEffect[i] = UnityEngine.Object.Instantiate(
                                m_fireSelectEffect,
                                m_projectileTransform[i].position,
                                m_projectileTransform[i].rotation) as GameObject;
                }
            }
            else if (m_fireSelectEffect)
            {
                m_projectileEffect[i] = UnityEngine.Object.Instantiate(
                                m_fireSelectEffect, m_projectileTransform[i].position,
                                m_projectileTransform[i].rotation) as GameObject;
            }
            if (m_projectileEffect[i])
            {
                m_projectileEffect[i].transform.parent = transform;
            }

            // Turning back restores the barrel's rotation. Without this step, each flash would
            // leave the barrel flipped for the next shot.
            m_projectileTransform[i].Rotate(0f, -180f, 0f);
        }
    }

    #endregion

}
