/*
 * Implements a ray weapon that damages targets with a different tag from its owner and heals
 * targets with the same tag. UpdateAttack settles the hit, starts the ray effect, and then applies
 * buffs whose debuff flag fits that relation. BuffCare works out the child-ray settings for the
 * current shot. It starts from the weapon's own values and lets a ChainCureBuff on the owner
 * override them when the buff covers attacking or curing for the current target.
 */
using UnityEngine;

/// <summary>
/// 补血注射器
/// </summary>

public class HealInjector : RayWeaponOld
{
    // 伤害转化比率
    public float m_damageProportion = 0.3f;

    public override void UpdateAttack(GameObject target, float damage, GameObject effectEmitter,
        GameObject effectObject)
    {
        // With no Actor on the target, damage, heal and buffs are all skipped, but the effect
        // below still starts.
        Actor actor = target.GetComponent<Actor>();
        if (actor)
        {
            // Friend or foe is decided only by comparing GameObject tags with the owner.
            if (target.tag != m_owner.tag)      // 目标是敌人
            {
                // 受击效果
                if (target.collider)
                    actor.PlayHurtEffect(target.collider.bounds.center);
                else
                    actor.PlayHurtEffect(target.transform.position);

                // The attacker is recorded before the damage call, so whatever OnApplyDamage
                // triggers can already see who hit.
                actor.SetAttacker(m_owner);

                // The hit check uses the owner's HitRate, which requires the owner to carry an
                // Actor component.
                actor.OnApplyDamage(damage * m_damageProportion,
                    m_owner.GetComponent<Actor>().GetActorAttr(Attribute.AttributeEnum.HitRate));
            }

            else if (target.tag == m_owner.tag)     // 目标是友军
            {
                // Healing takes the raw damage value; m_damageProportion is not applied here.
                actor.OnApplyHeal(damage);
            }
        }

        // 开始发射特效
        StartEffect(effectObject, effectEmitter, target);

        // 创建 BUFF
        if (actor &&
            buffPrefab)
        {
            // The Buff component on the prefab is read only for its m_IsDebuff flag, which decides
            // whether to apply it to this target.
            Buff b = buffPrefab.GetComponent(typeof(Buff)) as Buff;

            // 如果具有增益Buff并且自己是友军 或者 如果具有减益Buff并且是敌军
            if ((m_owner.tag == target.tag && !b.m_IsDebuff) ||
                m_owner.tag != target.tag && b.m_IsDebuff)
            {
                Buff.AddBuffViaWeapon(buffPrefab, m_owner, target);

                foreach (GameObject skilleffect in m_skillSendBuff)
                {
                    Buff.AddBuff(skilleffect, m_owner, m_target);
                }
            }
        }
    }

    /// <summary>
    /// The out values are first set to the weapon's defaults, so callers get usable numbers even
    /// when no chain-cure buff is found.
    /// </summary>
    public override void BuffCare(out int currentChildRayNum, out float childRayMaxDistance,
        out float mainDamageProportion, out float childRayDamageProportion)
    {
        currentChildRayNum = m_initChildRayNum;
        childRayMaxDistance = m_childRayMaxDistance;
        mainDamageProportion = m_mainDamageProportion;
        childRayDamageProportion = m_childRayDamageProportion;

        bool affectAttack = true;
        bool affectCure = true;

        GameObject bufferRay = null;
        float[] param = new float[Global.CARE_PARAM_NUM];
        // BuffCare fills param for CHAIN_CURE, and param[0] is later read as the child-ray count.
        Buff b = m_owner.GetComponent<Actor>().BuffCare(Buff.BuffCareEnum.CHAIN_CURE, 
            ref bufferRay, ref param);
        if (b &&
            (b is ChainCureBuff))
        {
            ChainCureBuff ccb = (ChainCureBuff)b;
            affectAttack = ccb.m_affectAttack;
            affectCure = ccb.m_affectCure;

            // The buff only changes this shot if it covers the current relation to m_target:
            // attack for enemies, cure for allies.
            if ((affectAttack && m_owner.tag != m_target.tag) ||
                (affectCure && m_owner.tag == m_target.tag))
            {
                // The cast truncates the value: 3.0 gives 3 rays, and 2.9 gives 2.
                currentChildRayNum = (int)param[0];
                // Each override has its own flag, so a buff can change the distance without
                // changing the damage shares.
                if (ccb.m_needChangeChildRayDistance)
                {
                    childRayMaxDistance = ccb.m_childRayDistance;
                }
                if (ccb.m_needChangeDamage)
                {
                    mainDamageProportion = ccb.m_mainDamageProportion;
                }
                if (ccb.m_needChangeChildDamage)
                {
                    childRayDamageProportion = ccb.m_childRayDamageProportion;
                }
            }
        }
    }
}
