/*
 * Fires one explosive bullet from each muzzle of the gun's current muzzle group at once, and
 * spawns a matching muzzle effect at each muzzle. InitProjectilePosition loads one group into
 * m_projectileTransform and sets m_multiShotNumber to its size. SendBullets and PlayEffect index
 * that list from 0 up to that count, so the list and the count must stay in step.
 */
using UnityEngine;

public class ExplodeGun : Gun 
{

	public float m_bulletExplodeRadius = 3.0f;
	public float m_bulletExplodeDamageProportion = 0.3f;
    
    /// <summary>
    /// Chooses which muzzle group the next InitProjectilePosition call loads. Group 0 has no number
    /// in its names, while group 1 uses Projectile1, and so on.
    /// </summary>
    private int m_shotLineIndex = 0;
    private int m_multiShotNumber = 1;
    
    public override void Start()
    {
        base.Start();
        m_type = Gun.Type.ExplodeGun;
        InitProjectilePosition();
        
        // This is allocated after InitProjectilePosition so there is one effect slot for each
        // muzzle it found.
        m_projectileEffect = new GameObject[m_multiShotNumber];
    }
    
    public override void InitProjectilePosition()
    {
        Transform projectilePos = transform.Find("child/Projectile");
        if (projectilePos == null) return;
		m_projectileTransform.Clear();
        //数一下有多少个子弹口
        int i = 0;
        // Probes names until one is missing. Group 0 tries child/Projectile, then
        // child/Projectile_1 and child/Projectile_2, while group 2 tries child/Projectile2 and
        // then child/Projectile2_1.
        for (; ; i++) 
        {
            projectilePos = transform.Find( "child/Projectile" + (m_shotLineIndex == 0 ? string.Empty : string.Empty + m_shotLineIndex) + 
                                     (i == 0 ? string.Empty : "_" + i));
            if (projectilePos == null) break;
            m_projectileTransform.Add(projectilePos);
        }
        
        //如果发现有可用的子弹口，就切换到下组子弹口(如果有可用的话)
        if (i > 0)
        {
            // The group's size becomes the shot count, and the index advances so the next call
            // loads the following group.
            m_multiShotNumber = i;
            m_shotLineIndex += 1;
        }
        else
        {
            // The requested group has no first muzzle, so it wraps to group 0 and retries. The
            // check at the top ensures group 0 exists, so this recursion stops after one step.
            m_shotLineIndex = 0;
            InitProjectilePosition();
        }
    }
    
    public override void SendBullets()
    {
        //设置多个子弹口
        for (int i = 0;i < m_multiShotNumber;i++) {
            // Each bullet aims from its own muzzle at the centre of the target's collider bounds.
            // A muzzle fires nothing when the pool has no free bullet.
            Vector3 direction = m_target.collider.bounds.center - m_projectileTransform[i].position;
            GameObject bulletObject = GetBullet();
            if (bulletObject)
            {
                bulletObject.transform.position = m_projectileTransform[i].position;
                bulletObject.transform.rotation = Quaternion.LookRotation(direction);
                Bullet bullet = (Bullet)bulletObject.GetComponent("Bullet");
                if (bullet)
                {
                    bullet.SetTarget(m_target);
                    bullet.SetDamage(m_damage, m_ownerCriticalRate, m_ownerCriticalDamage);
                    bullet.SetOwner(m_owner, -1);
                    bullet.SetBulletBuff(buffPrefab, m_stunRate, m_poisonRate, m_lifeRestoreRate, m_freezeRate);
                    if (bullet is ExplodeBullet)
                    {
                        ((ExplodeBullet)bullet).m_explodeRadius = m_bulletExplodeRadius;
                        ((ExplodeBullet)bullet).m_explodeDamageProportion = m_bulletExplodeDamageProportion;    
                    }
                    bulletObject.SetActiveRecursively(true);
                }
            }
        }
    }

    public override void PlayEffect(string animname, float speed)
    {
        // m_FireEffectTimer runs down in Weapon.EquipmentUpdate, so effects spawn at most once per
        // m_FireEffectTime.
        if (m_FireEffectTimer > 0) return;
        m_FireEffectTimer = m_FireEffectTime;

        // Grows the array and keeps the old entries when a later group has more muzzles than the
        // one sized in Start.
        if (m_projectileEffect.Length < m_multiShotNumber)
        {
            GameObject[] effects = new GameObject[m_multiShotNumber];
            m_projectileEffect.CopyTo(effects, 0);
            m_projectileEffect = effects;
        }

        for (int i = 0; i < m_multiShotNumber; i++)
        {
            if (m_projectileEffect[i])
			{
				Destroy(m_projectileEffect[i]);
			}
			// The muzzle turns 180 degrees about Y so the effect spawns facing backwards, and it
			// turns back at the end of the loop. Removing either turn would leave the muzzle
			// flipped.
			m_projectileTransform[i].Rotate(0,180,0);
			// Skill animations prefer m_skillFireEffect and fall back to the normal fire effect.
			if (animname.Contains("skill"))
            {
                if (m_skillFireEffect)
				{
					m_projectileEffect[i] = (GameObject)Instantiate(m_skillFireEffect,m_projectileTransform[i].position, m_projectileTransform[i].rotation);
				}
                else if (m_fireSelectEffect)
                {
                    m_projectileEffect[i] = (GameObject)Instantiate(m_fireSelectEffect, m_projectileTransform[i].position, m_projectileTransform[i].rotation);
                }
            }
            else
            {
                if (m_fireSelectEffect)
				{
					m_projectileEffect[i] = (GameObject)Instantiate(m_fireSelectEffect,m_projectileTransform[i].position, m_projectileTransform[i].rotation);
				}
            }

            if (m_projectileEffect[i])
            {
                m_projectileEffect[i].transform.parent = transform;
            }
			m_projectileTransform[i].Rotate(0,-180,0);
        }
    }
}
