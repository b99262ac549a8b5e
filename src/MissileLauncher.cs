/*
 * Runs a missile launcher that, once crouched, goes straight to Attack and fires a burst of
 * m_bulletNumber pooled missiles, one every m_missileInterval seconds from two alternating
 * muzzles, each aimed at a random point near the target. In networked games the points are drawn
 * from m_NetworkRandomSeed, which the owning side replaces at most every SynRandomSeedTime seconds
 * and sends through CallSynActorRandomSeed. After the exhausted wait it fires again by way of
 * Accumulate if the target is still in range, otherwise it gets up.
 */
using System;

using UnityEngine;

public class MissileLauncher : Launcher
{
    // controls
    public int m_bulletNumber = 5;
    public float m_missileRiseTime = 2.0f;
    public float m_missileSuspendTime = 3.0f;
    public float m_attackTime = 5.0f;
    public float m_missileInterval = 0.5f;
    public float m_bulletDistance = 1.5f;

    /// <summary>
    /// Missiles fired in the current burst; also offsets the network random seed for each missile.
    /// </summary>
    int m_bulletIndex;
    int m_currentProjectile;
    float m_missileTimer;
    bool m_isLaunching;

    public GameObject m_fireEffectPrefab;
    GameObject[] m_BulletPool;
    int m_BulletCacheIndex;
    string m_strProjectilePath = "bone_body/Dummy001";
    string m_strProjectilePrefix = "/projectile";
    Transform[] m_projectileTrans = new Transform[2];

     /// <summary>
     /// Grows only on the owning side in AiOtherUpdate; OnSetAttackCoolDown picks a new seed once
     /// it exceeds SynRandomSeedTime.
     /// </summary>
     float SynRandomSeedTimer = 0.0f;        // 网络同步随机种子使用 计时器
     float SynRandomSeedTime = 2.0f;         // 网络同步随机种子使用 定时器

     public override void Start()
     {
         base.Start();

        // bullet initialize
        m_BulletPool = new GameObject[15];

        if (m_userPrefab)
        {
            for (int i = 0; i < m_BulletPool.Length; i++)
            {
                m_BulletPool[i] = (GameObject)Instantiate(m_userPrefab);
                m_BulletPool[i].SetActive(false);
            }

            m_BulletCacheIndex = 0;
        }

        m_projectileTrans[0] = transform.FindChild("child/Bone009/Projectile001");
        m_projectileTrans[1] = transform.FindChild("child/Bone009/Projectile002");
    }

    /// <summary>
    /// Called on entering Attack; restarts the burst from the first muzzle with no wait.
    /// </summary>
    public override void StartAttack()
    {
        m_attackTimer = m_attackTime;

        m_bulletIndex = 0;
        m_currentProjectile = 0;
        m_missileTimer = 0;
        m_isLaunching = false;
    }

    public override void UpdateAttack()
    {
        if (!m_isLaunching)
        {
            // Once all missiles are out nothing more fires until the attack timer ends; e.g. 5
            // missiles 0.5 s apart go out over the first 2 s of a 5 s attack.
            if (m_bulletIndex < m_bulletNumber)
            {
                Transform projectileTrans = m_projectileTrans[m_currentProjectile];
                // The muzzle index advances even when this muzzle is missing, so the next frame
                // tries the other one; the missile count advances only when a muzzle was found.
                m_currentProjectile = (m_currentProjectile + 1) % 2;
                if (projectileTrans && m_userPrefab)
                {
                    float speedScale = 1;
                    float animationLength = AnimationManager.GetLength(transform, Global.Animation_Attack_Prepare) + AnimationManager.GetLength(transform, Global.Animation_Attack);
                    if (animationLength > m_missileInterval)
                    {
                        speedScale = animationLength / m_missileInterval;
                    }

                    AnimationManager.PlayAnimation(transform, Global.Animation_Attack_Prepare, speedScale);
                    AnimationManager.PlayAnimation(transform, Global.Animation_Attack, true, speedScale);

                    if (m_fireEffectPrefab)
                    {
                        Instantiate(m_fireEffectPrefab, projectileTrans.position, Quaternion.identity);
                    }

                    GameObject bullet = GetBullet();
                    if (bullet && m_target)
                    {
                        bullet.transform.position = projectileTrans.position;
                        bullet.transform.rotation = Quaternion.LookRotation(projectileTrans.forward);

                        ExplodeBullet bulletScript = bullet.GetComponent<ExplodeBullet>();
                        if (bulletScript)
                        {
                            // The landing point lies in a disc of this radius around the target: r
                            // is drawn in [-radius, radius], then z in [-c, c] with c =
                            // sqrt(radius² - r²); e.g. radius 3 and r 1.8 give c 2.4.
                            float radius = bulletScript.m_explodeRadius * m_bulletDistance;
                            // Seeding from the shared seed and the missile index gives every peer
                            // the same offsets for the same missile.
                            if (Global.IsNetWork)
                            {
                                UnityEngine.Random.seed = m_NetworkRandomSeed + m_bulletIndex * 60;
                            }
                            float r = UnityEngine.Random.Range(( -radius), radius);
                            float c = Mathf.Sqrt(radius * radius - r * r);
                            if (Global.IsNetWork)
                            {
                                UnityEngine.Random.seed = m_NetworkRandomSeed - m_bulletIndex * 30;
                            }
                            float z = UnityEngine.Random.Range(( -c), c);
                            Vector3 tempPos = m_target.transform.position;
                            tempPos.x += r;
                            tempPos.z += z;
                            bulletScript.SetPosition(tempPos, m_target.layer, m_missileRiseTime, m_missileSuspendTime);
                            bulletScript.SetDirection(projectileTrans.right, m_target, 0f);
                            bulletScript.SetOwner(gameObject);

                            bulletScript.SetDamage(m_Actor.GetActorAttr(Attribute.AttributeEnum.AttackPower), 0, 0);
                            bulletScript.m_weaponSendBuff = m_buffPrefabViaWeapon;
                            bullet.SetActiveRecursively(true);
                        }
                    }

                    // The interval wait starts, and the missile counts, even when no free bullet
                    // or target was available.
                    m_isLaunching = true;
                    m_missileTimer = m_missileInterval;

                    // next one
                    m_bulletIndex++;
                }
            }
        }
        else
        {
             m_missileTimer -= Time.deltaTime;
             if (m_missileTimer <= 0)
             {
                 m_missileTimer = 0;
                 m_isLaunching = false;

                if (Global.IsNetWork && networkView && networkView.isMine)
                {
                    OnSetAttackCoolDown();
                }
             }
        }
    }

    /// <summary>
    /// A target still within attack radius after the wait restarts from Accumulate, which the base
    /// leads on to LockDirection and Attack; otherwise the launcher gets up.
    /// </summary>
    public override void UpdateEndAttack()
    {
        m_exhaustedTimer -= Time.deltaTime;
        if (m_exhaustedTimer <= 0)
        {
            m_exhaustedTimer = 0;

            float attackRadius = m_Actor.GetActorAttr(Attribute.AttributeEnum.AttackRadius);
            if (m_target)
            {
                Vector3 deltaV = m_target.transform.position - m_Actor.LastPos;
                if (deltaV.sqrMagnitude <= attackRadius * attackRadius)
                {
                    LaserState = State.Accumulate;
                }
                else
                {
                    LaserState = State.GetUp;
                }
            }
            else
            {
                LaserState = State.GetUp;
            }
        }
    }

    /// <summary>
    /// Crouch leads straight to Attack when its animation ends, skipping Accumulate and
    /// LockDirection, and proceeds even without a target.
    /// </summary>
    public override void UpdateCrouch()
    {
        if (m_target)
        {
            transform.rotation = Quaternion.LookRotation(m_target.transform.position - m_Actor.LastPos);
        }

        if (!AnimationManager.IsPlaying(transform, Animation_Crouch))
        {
            LaserState = State.Attack;
        }
    }

    /// <summary>
    /// Accumulate neither turns nor gives up without a target; the base moves on once its animation
    /// ends.
    /// </summary>
    public override void UpdateAccumulate()
    {
    }

    /// <summary>
    /// One pass at most from the shared cursor, returning the first inactive missile or null when
    /// all slots are busy.
    /// </summary>
    public GameObject GetBullet()
    {
        for (int i = 0; i < m_BulletPool.Length; i++)
        {
            GameObject bullet = m_BulletPool[m_BulletCacheIndex];
            m_BulletCacheIndex = (m_BulletCacheIndex + 1) % m_BulletPool.Length;
            if (bullet && !bullet.activeSelf)
            {
                return bullet;
            }
        }
        return null;
    }

    public override void Destroy()
    {
        if (m_BulletPool != null)
        {
            for (int i = 0; i < m_BulletPool.Length; i++)
            {
                if (m_BulletPool[i] && !m_BulletPool[i].activeSelf)
                {
                    Destroy(m_BulletPool[i]);
                }
            }
        }

        Destroy(gameObject);
    }

    public override void AiOtherUpdate()
    {
        base.AiOtherUpdate();

        if(Global.IsNetWork && networkView.isMine)
        {
            SynRandomSeedTimer += Time.deltaTime;
        }
    }

    /// <summary>
    /// The owner picks a seed in [0, 10000) and sends it only after more than SynRandomSeedTime
    /// accumulated seconds, then restarts the timer.
    /// </summary>
    public void OnSetAttackCoolDown()
    {
        if (Global.IsNetWork && networkView.isMine && SynRandomSeedTimer > SynRandomSeedTime)
        {
            SynRandomSeedTimer = 0;
            m_NetworkRandomSeed = UnityEngine.Random.Range(0, 10000);
            CallSynActorRandomSeed(m_NetworkRandomSeed);
        }
    }
}
