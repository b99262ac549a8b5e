/*
 * Implements a continuous beam weapon. While the owner's attack animation plays, every
 * EquipmentUpdate applies a hit to the current target and shows the beam. Once the animation ends,
 * the beam and particles are switched off. SetTarget keeps the last non-null target, and
 * UpdateAttack clears the target after each hit. That remembered target is what FixEffectPos
 * stretches the beam toward and what LeechHpBack sends its effect to. Start builds the beam from a
 * prefab, taken from the owner's Enemy component when there is one, and hides it until the first
 * hit.
 */
using System;
using UnityEngine;

/// <summary>
/// 激光类武器
/// </summary>

public class RayWeapon : Weapon             // 继承自Weapon
{
    #region 成员变量

    /// <summary>
    /// When the owner is an Enemy, Start replaces this with the enemy's m_userPrefab.
    /// </summary>
    public GameObject m_rayPrefab;           // 激光射线预设体


    /// <summary>
    /// Parented to the weapon, and hidden whenever no attack is under way.
    /// </summary>
    protected GameObject m_rayObject;            // 创建出来的激光线

    /// <summary>
    /// Optional component on the beam object. It receives the hand and target transforms so it can
    /// follow both ends.
    /// </summary>
    private LeechRay m_leechRay;         // 光环


    //卡牌激光部分
    private Transform m_handTrans;
    /// <summary>
    /// End piece of the beam, placed at the target's collider centre.
    /// </summary>
    private Transform m_targetTrans;
    /// <summary>
    /// Beam body, positioned at the target end.
    /// </summary>
    private Transform m_rayBodyTrans;




    // 粒子特效
    public GameObject m_effectPrefab;
    /// <summary>
    /// Particle object created without a parent; FixEffectPos moves it to the weapon every update.
    /// </summary>
    protected GameObject m_effectObject;
    /// <summary>
    /// Emission starts off and is toggled by StartEffect and StopEffect.
    /// </summary>
    protected ParticleEmitter m_effectEmitter;

    // 记录上次的目标
    private GameObject m_lastTarget;

    #endregion

    public override void Start()
    {
        base.Start();

        Enemy enemy = m_owner.GetComponent<Enemy>();
        if (enemy)
        {
            m_rayPrefab = enemy.m_userPrefab;

            // Only a FlashEnemy owner supplies a particle prefab this way.
            if (enemy is FlashEnemy)
            {
                m_effectPrefab = ((FlashEnemy)enemy).m_effectPrefab;
            }
        }

       
        //卡牌激光部分
        if (m_rayPrefab)
        {
            m_rayObject = (GameObject)GameObject.Instantiate(
         m_rayPrefab, transform.position, transform.rotation);


            m_rayObject.transform.parent = this.transform;
            // Missing children leave these fields null, and the later steps check each one before
            // use.
            m_handTrans = m_rayObject.transform.FindChild("BufferHand");
            m_targetTrans = m_rayObject.transform.FindChild("Character");
            m_rayBodyTrans = m_rayObject.transform.FindChild("BufferRay");
            m_leechRay = m_rayObject.GetComponent<LeechRay>();
            if (m_leechRay)
            {
                m_leechRay.m_handTrans = m_handTrans;
                m_leechRay.m_targetTrans = m_targetTrans;
            }
            // The beam starts hidden and is shown by StartEffect on the first hit.
            m_rayObject.SetActiveRecursively(false);
        }


        if (m_effectPrefab)
        {
            m_effectObject = (GameObject)GameObject.Instantiate(m_effectPrefab);
            m_effectEmitter = m_effectObject.particleEmitter;
            if (m_effectEmitter)
            {
                // The particle object exists from the start but emits nothing until an attack
                // begins.
                m_effectEmitter.emit = false;
            }
        }
    }

    public override void EquipmentUpdate()
    {
        base.EquipmentUpdate();

        // 掉血效果,检测是否在攻击状态
        Actor actor = m_owner.GetComponent<Actor>();
        if (actor)
        {
            // Damage is driven by the attack animation, not by a timer, so it lands on every
            // update while that animation plays.
            if (AnimationManager.IsPlaying(m_owner.transform, Global.Animation_Attack))
            {
                UpdateAttack();
            }
            else             // 如果动画结束
            {
                StopEffect();
            }
        }
        // Positions are corrected after the attack or stop step, so a beam turned on this update
        // is placed at once.
        FixEffectPos();
    }

    public override void SetTarget(GameObject attackTarget)
    {
        base.SetTarget(attackTarget);
        // Clearing the target with null leaves m_lastTarget untouched.
        if (m_target)
        {
            m_lastTarget = m_target;
        }
    }

    public override void SetAttackTime(float time)
    {
        // Attack timing is ignored; the animation check in EquipmentUpdate decides when hits
        // happen.
        return;
    }

    public override void UpdateAttack()
    {
        if (m_target)
        {
            UpdateAttack(m_target, m_damage, gameObject, m_rayObject); 
            // The target is cleared after one hit, so a new SetTarget is needed before the next
            // hit lands.
            SetTarget(null);
        }
    }

    public virtual void UpdateAttack(GameObject target, float damage, GameObject effectEmitter,
        GameObject effectObject)
    {
        // This is cleared only while a FlashEnemy owner reports CannotDamage. In that window the
        // hurt effect and damage are skipped, but the beam and buffs still apply.
        bool bActiveForceBarrier = true;

        Actor actor = target.GetComponent <Actor>();

        FlashEnemy targetFlashEnemy = m_owner.GetComponent<FlashEnemy>();
        if (targetFlashEnemy && targetFlashEnemy.CannotDamage()) // 攻击无伤的瞬间
        {
            bActiveForceBarrier = false;
        }


        if (bActiveForceBarrier &&
            actor)
        {
            if (target.collider)
                actor.PlayHurtEffect(target.collider.bounds.center);
            else
                actor.PlayHurtEffect(target.transform.position);

            actor.SetAttacker(m_owner);

            // Damage uses the owner's HitRate and the limited-silence damage path.
            actor.OnApplyLimitedSilenceDamage(damage,
                m_ownerActor.GetActorAttr(Attribute.AttributeEnum.HitRate));
        }

        // 开始发射特效
        StartEffect();

        // 卡牌 技能 创建 BUFF
        if (actor)
        {
            // Buffs are applied to any target with an Actor, whatever its tag and even while
            // damage is suppressed.
            Buff.AddBuffViaWeapon(buffPrefab, m_owner, target);

            foreach (GameObject skilleffect in m_skillSendBuff)
            {
                Buff.AddBuff(skilleffect, m_owner, target);
            }
        }
    }

    // 特效开始
    public void StartEffect()
    {
        if (m_rayObject)
        {
            m_rayObject.SetActiveRecursively(true);

        }

        if (m_leechRay)
        {
            m_leechRay.StartCircle();
        }

        // Emission needs both the particle object and its emitter.
        if (m_effectObject && m_effectEmitter)
        {
            m_effectEmitter.emit = true;
        }
    }

    // 特效结束
    public void StopEffect()
    {
        // Stopping only hides and pauses; DestroyEffect is what actually removes the objects.
        if (m_rayObject)
        {
            m_rayObject.SetActiveRecursively(false);
        }

        if (m_leechRay)
        {
            m_leechRay.StopCircle();
        }

        if (m_effectObject && m_effectEmitter)
        {
            m_effectEmitter.emit = false;
        }
    }

    // 摧毁特效
    public void DestroyEffect()
    {
        if (m_rayObject)
        {
            GameObject.Destroy(m_rayObject);
        }

        if (m_leechRay)
        {
            m_leechRay.DestroyCircle();
        }

        if (m_effectObject)
        {
            GameObject.Destroy(m_effectObject);
        }
    }

    public void FixEffectPos()
    {
        if (m_rayObject &&
            m_rayObject.active &&
            m_lastTarget)
        {
            Vector3 beginPos = transform.position;
            // The beam ends at the target's collider centre, so the remembered target must have a
            // collider.
            Vector3 endPos = m_lastTarget.collider.bounds.center;

            // This vector points from the target back toward the weapon, and both end pieces face
            // along it.
            Vector3 beginToEnd = beginPos - endPos;

            if (m_handTrans)
            {
                m_handTrans.position = beginPos;
                // Up is set toward the main camera, so each end piece faces the viewer.
                m_handTrans.up = (Camera.main.transform.position - beginPos);
                m_handTrans.forward = beginToEnd;
            }
            if (m_targetTrans)
            {
                m_targetTrans.position = endPos;
                m_targetTrans.up = (Camera.main.transform.position - endPos);
                m_targetTrans.forward = beginToEnd;
            }
            if (m_rayBodyTrans)
            {
                m_rayBodyTrans.position = endPos;
            }
        }
        if (m_effectObject &&
            m_effectObject.active)
        {
            // Particles follow the weapon only while the object is active.
            m_effectObject.transform.position = transform.position;
        }
    }

    public override void Destroy()
    {
        // The beam and particles are removed before the weapon itself, since the particle object
        // is not a child of the weapon.
        DestroyEffect();
        Destroy(this.gameObject);
    }

    public void LeechHpBack()
    {
        if (m_leechRay && m_leechRay.m_dropHpEffect)
        {
            // Spawned at the weapon and sent toward the last target hit; nothing happens when the
            // beam has no drop effect.
            GameObject effectObj =
                (GameObject)GameObject.Instantiate(m_leechRay.m_dropHpEffect, transform.position, Quaternion.identity);

            DropHpAi dropHpAi = effectObj.GetComponent<DropHpAi>();
            if (dropHpAi)
            {
                dropHpAi.Target = m_lastTarget;
            }
        }
    }
}
