/*
 * Runs a laser-beam launcher: entering Attack clones a hidden template beam, and each attack frame
 * stretches it from the muzzle to the nearest wall or valid character, damages that character at
 * most once per m_laserDamageInterval, and turns toward the target at a capped rate. After the
 * attack the beam narrows until hidden and the launcher waits out the exhausted timer before
 * GetUp. CreateNewLaser, UpdateLaser and LaserDisappear take the beam, timers and effects by ref
 * along with a yaw angle, while width and length conversion are stored once on the instance.
 */
using System;

using UnityEngine;

public class LaserLauncher : Launcher
{
    /// <summary>
    /// Counts down to zero; damage is dealt only while it is zero, after which it is reset to
    /// m_laserDamageInterval.
    /// </summary>
    protected float m_laserDamageTimer;
    /// <summary>
    /// Time.time of the last raycast pass; StartAttack resets it to 0 so the first attack frame
    /// casts at once.
    /// </summary>
    protected float m_laserDamageOptimize = 0;
    /// <summary>
    /// Ratio of the beam's local to world Z scale, used to turn a world hit distance into a local Z
    /// scale.
    /// </summary>
    protected float m_lossyToLocalLength;

    protected GameObject m_laser;

    public GameObject m_auraPrefab;
    protected GameObject m_aura;
    protected Transform TR_Laser;

    /// <summary>
    /// Full beam width taken from the template's X scale; the beam grows from 0 up to it and
    /// shrinks back to hide.
    /// </summary>
    protected float m_laserWidth;
    protected Transform m_projectileTrans;
    protected GameObject m_fireStartEffect;
    protected GameObject m_fireEndEffect;

    // Controls
    public float m_attackRotateSpeed = 30.0f;
    public float m_attackRotateTime = 12.0f;
    public float m_laserDamageInterval = 1.0f;

    // data
    protected float m_laserAnimateSpeed = 100.0f;
    protected float m_initLaserLength = 40.0f;

    public override void Start()
    {
        base.Start();

        FindTransforms();

        if (m_auraPrefab)
        {
            m_aura = (GameObject)Instantiate(m_auraPrefab, m_Actor.LastPos, transform.rotation);
            m_aura.transform.parent = transform;
        }

        // One prefab serves as both muzzle and impact effect; both stay hidden until
        // CreateNewLaser shows them.
        if (m_userPrefab)
        {
            m_fireStartEffect = (GameObject)Instantiate(m_userPrefab, m_Actor.LastPos, Quaternion.identity);
            m_fireEndEffect = (GameObject)Instantiate(m_userPrefab, m_Actor.LastPos, Quaternion.identity);
            m_fireStartEffect.SetActive(false);
            m_fireEndEffect.SetActive(false);
        }
    }

    protected virtual void FindTransforms()
    {
        TR_Laser = transform.FindChild("child/Laser");
        // The scene beam is only a template, hidden here and cloned for the attack.
        TR_Laser.gameObject.SetActive(false);
        m_projectileTrans = transform.FindChild("child/bone_body/projectile");
    }

    public override void StartAttack()
    {
        AnimationManager.PlayAnimation(transform, Global.Animation_Attack_Prepare);
        AnimationManager.PlayAnimation(transform, Global.Animation_Attack, true, WrapMode.Loop);
        m_attackTimer = m_attackRotateTime;
        m_laserDamageOptimize = 0;

        // start laser
        CreateNewLaser(ref m_laser, ref m_fireStartEffect, ref m_fireEndEffect, 0, m_projectileTrans);
    }

    /// <summary>
    /// The first call clones the template under the same parent, aims it along forward turned angle
    /// degrees about Y, places it at the muzzle and zeroes its X scale so UpdateLaser widens it in;
    /// later calls just reactivate the beam. Nothing happens without a template.
    /// </summary>
    protected void CreateNewLaser(ref GameObject laser, ref GameObject fireStartEffect, ref GameObject fireEndEffect, float angle, Transform projectileTransform)
    {
        Transform TR_Laser = this.TR_Laser;
        if (TR_Laser)
        {
            if (fireStartEffect)
            {
                fireStartEffect.SetActive(true);
            }

            if (fireEndEffect)
            {
                fireEndEffect.SetActive(true);
            }

            if (laser == null)
            {
                laser = (GameObject)Instantiate(TR_Laser.gameObject, TR_Laser.position, TR_Laser.rotation);
                laser.transform.parent = TR_Laser.parent;
                laser.transform.localScale = new Vector3(TR_Laser.localScale.x, TR_Laser.localScale.y, TR_Laser.localScale.z);
                laser.SetActive(true);
                laser.transform.rotation = Quaternion.LookRotation(transform.forward) * Quaternion.Euler(new Vector3(0, angle, 0));
                laser.transform.position = projectileTransform.position;
                Vector3 scale = laser.transform.localScale;
                m_laserWidth = scale.x;
                laser.transform.localScale = new Vector3(0, scale.y, scale.z);
                m_lossyToLocalLength = laser.transform.localScale.z / laser.transform.lossyScale.z;
            }
            else
            {
                laser.SetActive(true);
            }
        }
    }

    public override void UpdateAttack()
    {
        UpdateLaser(ref m_laser, ref m_laserDamageTimer, ref m_laserDamageOptimize, ref m_fireStartEffect, ref m_fireEndEffect, 0, m_projectileTrans);    
        RotateTowards();
    }

    /// <summary>
    /// Counts the damage timer down, recasts at most every 0.1 s to find beam length, hit point and
    /// damage target, then sets width and length and moves the beam and effects to follow the
    /// muzzle and facing.
    /// </summary>
    protected void UpdateLaser(ref GameObject laser, ref float laserDamageTimer, ref float laserDamageOptimize, ref GameObject fireStartEffect, ref GameObject fireEndEffect, float angle, Transform projectileTransform)
    {
        if (laser)
        {
            laserDamageTimer -= Time.deltaTime;
            if (laserDamageTimer <= 0)
            {
                laserDamageTimer = 0;
            }

            float targetLength = 0;
            RaycastHit raycastHit;
            Vector3 targetHitPoint = Vector3.zero;
            // On frames without a cast, targetLength stays 0 and targetHitPoint stays zero, so the
            // beam keeps its previous length and the impact effect stays where it was.
            float checkInterval = Time.time - laserDamageOptimize;
            if (checkInterval > 0.1f)
            {
                // targetLength
                if (Physics.Raycast(projectileTransform.position, laser.transform.forward, out raycastHit, m_initLaserLength, 1 << LayerMask.NameToLayer(Global.Wall_Layer)))
                {
                    targetLength = raycastHit.distance;
                    targetHitPoint = raycastHit.point;
                }

                // laser damage
                if (targetLength == 0)
                {
                    targetLength = 50;
                }

            RaycastHit[] raycastHits = Physics.RaycastAll(projectileTransform.position, laser.transform.forward, m_initLaserLength, 1 << LayerMask.NameToLayer(Global.Char_Layer));
            if (raycastHits.Length > 0)
            {
                RaycastHit targetRay = new RaycastHit();
                bool condition = false;
                // Keeps the nearest hit that passes Global.IsValidObject and lies closer than the
                // wall; only that one can be damaged.
                foreach (RaycastHit raycast in raycastHits)
                {
                    if (Global.IsValidObject(raycast.transform.gameObject))
                    {
                        if (raycast.distance < targetLength)
                        {
                            targetLength = raycast.distance;
                            targetHitPoint = raycast.point;
                            targetRay = raycast;
                            condition = true;
                        }
                    }
                }

                // With an interval of 1 and casts every 0.1 s, a character standing in the beam is
                // hit on the first cast and then at the first cast after each further second.
                if (laserDamageTimer == 0 && condition)
                {
                    Actor temp = targetRay.transform.GetComponent<Actor>();
                    if (temp)
                    {
                        // play damage effect
                        temp.PlayHurtEffect(targetHitPoint);

                        // play offset
                        temp.SetAttacker(gameObject);

                        temp.OnApplyDamage(m_Actor.GetActorAttr(Attribute.AttributeEnum.AttackPower));
                    }

                    laserDamageTimer = m_laserDamageInterval;
                }
                }

                laserDamageOptimize = Time.time;
        }

            // size and position
            if (targetLength != 0)
            {
                // Width grows by m_laserWidth times m_laserAnimateSpeed per second; at speed 100
                // and a 0.02 s frame that is two full widths, so it is clamped to full width in
                // one frame. Length is hit distance times m_lossyToLocalLength divided by 1000,
                // e.g. 20 with ratio 1 gives local Z 0.02.
                float newWidth = laser.transform.localScale.x + m_laserWidth * m_laserAnimateSpeed * Time.deltaTime;
                if (newWidth < m_laserWidth)
                {
                    laser.transform.localScale = new Vector3(newWidth, laser.transform.localScale.y, targetLength * m_lossyToLocalLength / 1000.0f);
                }
                else
                {
                    laser.transform.localScale = new Vector3(m_laserWidth, laser.transform.localScale.y, targetLength * m_lossyToLocalLength / 1000.0f);
                }
            }

            laser.transform.position = projectileTransform.position;
            laser.transform.rotation = Quaternion.LookRotation(transform.forward) * Quaternion.Euler(new Vector3(0, angle, 0));
            if(fireStartEffect)
            {
                fireStartEffect.transform.position = projectileTransform.position;
            }

            // A zero hit point marks a frame with no hit, so the impact effect is not moved.
            if(fireEndEffect && targetHitPoint != Vector3.zero)
            {
                fireEndEffect.transform.position = targetHitPoint;
            }
        }
    }

    /// <summary>
    /// Same capped turn as the other launchers: at most m_attackRotateSpeed degrees per second
    /// toward the target from m_Actor.LastPos, snapping once the remaining angle fits in one step.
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

    /// <summary>
    /// Only the effects are hidden here; the beam is shrunk away by LaserDisappear during
    /// Exhausted.
    /// </summary>
    public override void EndAttack()
    {
        base.EndAttack();

        // disable laser
        if (m_fireStartEffect)
        {
            m_fireStartEffect.SetActive(false);
        }

        if (m_fireEndEffect)
        {
            m_fireEndEffect.SetActive(false);
        }
    }

    public override void UpdateEndAttack()
    {
        LaserDisappear(ref m_laser);

        m_exhaustedTimer -= Time.deltaTime;
        if (m_exhaustedTimer <= 0)
        {
            m_exhaustedTimer = 0;
            LaserState = State.GetUp;
        }
    }

    /// <summary>
    /// Narrows at a twentieth of the growth rate: with speed 100 and width w that is 5w per second,
    /// so about 0.2 s from full width until hidden; length is left as it was.
    /// </summary>
    protected void LaserDisappear(ref GameObject laser)
    {
        if (laser)
        {
            float newWidth = laser.transform.localScale.x - m_laserWidth * m_laserAnimateSpeed / 20 * Time.deltaTime;
            if (newWidth < 0)
            {
                laser.SetActive(false);
            }
            else
            {
                laser.transform.localScale = new Vector3(newWidth, laser.transform.localScale.y, laser.transform.localScale.z);
            }
        }
    }

    public override void Die()
    {
        Destroy(m_aura);

        base.Die();

        if(m_fireStartEffect)
        {
            Destroy(m_fireStartEffect);
        }

        if (m_fireEndEffect)
        {
            Destroy(m_fireEndEffect);
        }
    }

    public override void Destroy()
    {
        base.Destroy();

        Destroy(m_laser);

        if (m_fireStartEffect)
        {
            Destroy(m_fireStartEffect);
        }

        if (m_fireEndEffect)
        {
            Destroy(m_fireEndEffect);
        }
    }
}
