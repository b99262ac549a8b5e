/*
 * Implements a gun that drops mines. It spawns a bullet at the weapon and hands it the target's
 * position and layer instead of a flight direction. Re-arming through SetAttackTime first settles
 * any attack still pending.
 */
using UnityEngine;


public class MineLayer : Gun
{
    #region main

    public override void Start()
    {
        base.Start();

        m_type = Type.MineLayer;
    }

    public override void SetAttackTime(float time)
    {
        // If the previous timer has not run out, its attack fires now, so it is not lost when the
        // timer is overwritten.
        if (attackTimer > 0f)
        {
            UpdateAttack();
        }
        attackTimer = time;
    }

    public override void SendBullets()
    {
        GameObject bullet = GetBullet();
        if (bullet)
        {
            bullet.transform.position = transform.position;
            bullet.transform.rotation = transform.rotation;
            Bullet b = bullet.GetComponent<Bullet>();
            if (b)
            {
                // The mine gets a fixed destination point and the target's layer, not a live
                // reference to the target.
                b.SetPosition(m_target.transform.position,m_target.layer);

                b.SetDamage(m_damage, m_ownerCriticalRate, m_ownerCriticalDamage);

                b.SetOwner(m_owner);

                b.SetBulletBuff(buffPrefab, m_stunRate, m_poisonRate, m_lifeRestoreRate, m_freezeRate);

                bullet.SetActiveRecursively(true);
            }
        }
    }

    #endregion

}
