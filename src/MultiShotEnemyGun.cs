/*
 * Implements an enemy spread gun whose bullet count and fan angle come from the owner's
 * MultiShotEnemy component. Every shot starts from the owner's single weapon transform.
 * SendBullets launches one bullet per count, each turned by an even share of the fan angle around
 * the line toward the target. SetAttackTime settles any pending attack before re-arming.
 */
using System;
using UnityEngine;

/// <summary>
/// 多重射击武器
/// </summary>

public class MultiShotEnemyGun : Gun
{
    #region 成员变量

    // 子弹的数量
    int m_multiShotNumber = 0;         

    // 每个段距之间的角度
    public float m_multiShotAngle = 90f;     

    #endregion

    #region main

    public override void Start()
    {
        base.Start();

        m_type = Type.MultiShotGun;

        InitProjectilePosition();
    }

    public override void InitProjectilePosition()
    {
        MultiShotEnemy mse = m_owner.GetComponent<MultiShotEnemy>();
        if (mse)
        {
            m_multiShotNumber = mse.m_bulletNumber;

            m_multiShotAngle = mse.m_bulletAngle;

            // The same weapon transform is added once per bullet, so every bullet starts from the
            // same point and only the angle varies.
            Transform trans = m_owner.GetComponent<Actor>().GetWeaponTransfrom();

            for (int i = 0; i < m_multiShotNumber; i++)
            {
                m_projectileTransform.Add(trans);
            }
        }
    }

    public override void SendBullets()
    {
        // Whatever the parity of the count, SendBulletsSub does the firing.
        if (m_multiShotNumber % 2 == 1)
        {
            SendBulletsSub();
        }
        else
        {
            SendBulletsSub();
        }
    }

    private void SendBulletsSub()
    {
        // Firing stops early if the owner is no longer a valid object.
        if (!Global.IsValidObject(m_owner))
        {
            return;
        }
        for (int i = 0; i < m_multiShotNumber; i++)
        {
            Vector3 direction = m_target.collider.bounds.center - m_projectileTransform[i].position;

            // The aim is flattened to the horizontal plane before the fan is applied.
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
                    // The offsets run from +angle/2 down to -angle/2 in equal steps. With 3
                    // bullets and 90°, that gives 45°, 0° and -45°.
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
                    // Enemy spread bullets get a pierce rate of 0.
                    b.SetDirection(direction, m_target, 0f);

                    b.SetDamage(m_damage, m_ownerCriticalRate, m_ownerCriticalDamage);

                    b.SetOwner(m_owner);

                    b.SetBulletBuff(buffPrefab, m_stunRate, m_poisonRate, m_lifeRestoreRate, m_freezeRate);

                    bullet.SetActiveRecursively(true);
                }
            }
        }
    }

    // 设置攻击时间
    public override void SetAttackTime(float time)
    {
        // A pending attack is resolved before the timer is replaced, as in the mine layer.
        if (attackTimer > 0f)
        {
            UpdateAttack();
        }
        attackTimer = time;
    }


    #endregion

}
