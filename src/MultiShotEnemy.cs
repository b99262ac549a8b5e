/*
 * Fires attacks in groups, with short cooldowns between shots and the full cooldown after each
 * group.
 */
using UnityEngine;

public class MultiShotEnemy : Enemy
{

    // controls
    public int m_bulletNumber = 3;
    public float m_bulletAngle = 90.0f;
    public int m_shotTime = 2;
    public float m_shotInterval = 0.5f;

    // data
    // attack step
    int m_shotIndex = 0;

    public override void Start()
    {
        base.Start();

        m_attackType = AttackType.MultiShot;
    }

    /// <summary>
    /// With m_shotTime 2, the first call waits m_shotInterval and the second resets the count and
    /// uses the full cooldown.
    /// </summary>
    public override void PostAttack()
    {
        m_shotIndex++;
        if (m_shotIndex >= m_shotTime)
        {
            m_shotIndex = 0;
            m_Actor.SetAttackCoolDown();
        }
        else
        {
            m_Actor.SetAttackCoolDown(m_shotInterval);
        }
    }
}
