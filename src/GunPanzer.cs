/*
 * Drives a turret-style launcher that, during the Attack phase of the Launcher state machine,
 * fires pooled bullets from two alternating muzzle points while turning toward its target at a
 * capped rate. Start builds a 50-object pool from m_userPrefab and looks up the muzzles.
 * StartAttack arms the timer the base class counts down, and UpdateAttack then fires one bullet
 * each m_bulletInteval seconds. GetBullet hands out inactive pool entries through a cursor kept
 * between calls, and UpdateEndAttack waits out the exhausted timer before GetUp.
 */
using System;

using UnityEngine;

public class GunPanzer : Launcher
{
    // Controls
    public float m_attackRotateSpeed = 30.0f;
    public float m_attackRotateTime = 12.0f;
    // data
    protected Transform[] m_projectileTrans = new Transform[2];
    protected float m_laserAnimateSpeed = 100.0f;
    //--常量数据
    float m_bulletInteval = 0.08f;
    int m_curProjectileIndex = 0;
    public GameObject m_fireEffectPrefab;

    /// <summary>
    /// A pooled bullet counts as free while inactive, so activating it in UpdateAttack reserves it
    /// until the bullet deactivates itself.
    /// </summary>
    GameObject[] m_BulletPool;
    int m_BulletCacheIndex;
    float m_bulletTimer = 0;

    public override void Start()
    {
        base.Start();

        FindTransforms();

        m_BulletPool = new GameObject[50];

        if (m_userPrefab)
        {
            for (int i = 0; i < m_BulletPool.Length; i++)
            {
                m_BulletPool[i] = (GameObject)Instantiate(m_userPrefab);
                m_BulletPool[i].SetActive(false);
            }

            m_BulletCacheIndex = 0;
        }
    }

    protected virtual void FindTransforms()
    {
        m_projectileTrans[0] = transform.FindChild("child/Bone008/Projectile001");
        m_projectileTrans[1] = transform.FindChild("child/Bone008/Projectile002");
    }

    public override void StartAttack()
    {
        // m_attackTimer is counted down by Launcher.AiUpdate in the Attack state and moves to
        // Exhausted at zero; clearing m_bulletTimer lets the first bullet go out on the first
        // UpdateAttack.
        m_attackTimer = m_attackRotateTime;
        m_bulletTimer = 0;
    }

    public override void UpdateAttack()
    {
        if (m_bulletTimer > 0)
        {
            m_bulletTimer -= Time.deltaTime;
        }

        // A shot is tried on every frame the timer is at zero; the timer is rearmed only after a
        // bullet with a Bullet component is launched, so a failed try repeats next frame.
        if (m_bulletTimer <= 0)
        {
            m_bulletTimer = 0;

            GameObject bullet = GetBullet();
            if (bullet && m_target)
            {
                float speedScale = 1;
                float animationLength = AnimationManager.GetLength(transform, Global.Animation_Attack_Prepare) + AnimationManager.GetLength(transform, Global.Animation_Attack);
                // Speeds the clips up so prepare plus attack fit in one shot interval; e.g. clips
                // totalling 0.8 s with a 0.08 s interval give speedScale 10, while shorter clips
                // keep normal speed.
                if (animationLength > m_bulletInteval)
                {
                    speedScale = animationLength / m_bulletInteval;
                }

                AnimationManager.PlayAnimation(transform, Global.Animation_Attack_Prepare, speedScale);
                AnimationManager.PlayAnimation(transform, Global.Animation_Attack, true, speedScale);

                if (m_fireEffectPrefab)
                {
                    Instantiate(m_fireEffectPrefab, m_projectileTrans[m_curProjectileIndex].position, Quaternion.identity);
                }

                bullet.transform.position = m_projectileTrans[m_curProjectileIndex].position;
                Vector3 dir = transform.forward;
                bullet.transform.rotation = Quaternion.LookRotation(dir);

                m_curProjectileIndex = (m_curProjectileIndex + 1) % 2;

                Bullet bulletScript = bullet.GetComponent<Bullet>();
                if (bulletScript)
                {
                    bulletScript.SetDirection(dir, m_target, 1f);
                    bulletScript.SetDamage(m_Actor.GetActorAttr(Attribute.AttributeEnum.AttackPower), 0, 0);
                    bulletScript.SetOwner(gameObject, -1);
                    bullet.SetActiveRecursively(true);

                    m_bulletTimer = m_bulletInteval;
                }
            }
        }

        if (m_target)
        {
            RotateTowards();
        }
    }

    /// <summary>
    /// Turns forward toward the target by at most m_attackRotateSpeed degrees per second, measured
    /// from m_Actor.LastPos; e.g. speed 30 and a 0.02 s frame give 0.6 degrees, and a target 10
    /// degrees off is approached by Slerp fraction 0.06. A remaining angle within one step,
    /// including zero, snaps exactly.
    /// </summary>
    protected virtual void RotateTowards()
    {
        float rotateAngle = m_attackRotateSpeed * Time.deltaTime;
        Vector3 targetDirection = ((m_target.transform.position - m_Actor.LastPos).normalized);
        float currentAngle = Vector3.Angle(transform.forward, targetDirection);
        Vector3 newDirection;
        if (rotateAngle >= currentAngle)
        {
            newDirection = targetDirection;
        }
        else
        {
            newDirection = Vector3.Slerp(transform.forward, targetDirection, rotateAngle / currentAngle);
        }
        transform.rotation = Quaternion.LookRotation(newDirection);
    }

    public override void EndAttack()
    {
        base.EndAttack();
    }

    /// <summary>
    /// m_exhaustedTimer is loaded from m_exhaustedTime when the base class enters Exhausted; once
    /// it runs out the launcher moves to GetUp.
    /// </summary>
    public override void UpdateEndAttack()
    {
        m_exhaustedTimer -= Time.deltaTime;
        if (m_exhaustedTimer <= 0)
        {
            m_exhaustedTimer = 0;
            LaserState = State.GetUp;
        }
    }

    public override void Die()
    {
        base.Die();
    }

    public override void Destroy()
    {
        if(m_BulletPool != null)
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

    /// <summary>
    /// Checks each slot at most once, starting at the shared cursor, and returns the first inactive
    /// bullet, or null if every slot is active or empty; the cursor moves past each checked slot,
    /// so e.g. from cursor 49 a busy slot 49 leads to slot 0.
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
}
