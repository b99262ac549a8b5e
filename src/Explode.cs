/*
 * An area skill that hurts its own user and then every opposing actor near the skill's position.
 * Using reads the user's attack power once, applies self damage, picks the character or enemy list
 * by the user's tag, and damages each actor whose collider lies within the radius. Both the self
 * damage and the target damage are scaled by that same power.
 */
using UnityEngine;

public class Explode : Skill
{
    public float m_selfDamage = 2f;
    public float m_damage = 5f;
    public float m_radius = 3f;
    protected override void Using()
    {
        float attackPower = 0f;
        Actor actor = m_skillUser.GetComponent<Actor>();
        if (actor)
        {
            attackPower = actor.GetActorAttr(Attribute.AttributeEnum.AttackPower);
            // With attack power 10 and the default values, the user takes 20 here and each target
            // in range later takes 50.
            actor.OnApplyDamage(m_selfDamage * attackPower, 0f);
        }
        GameObject[] targets = null;

        if (m_skillUser.tag == Global.ENEMY_TAG)
        {
            targets = LevelInfo.Active.m_currentCharObjects.ToArray();
        }
        else if (m_skillUser.tag == Global.CHARACTER_TAG)
        {
            targets = LevelInfo.Active.m_currentEnemyObjects.ToArray();
        }
        foreach (GameObject go in targets)
        {
            if (IsInExplodeRadius(go))
            {
                Actor target = go.GetComponent<Actor>();
                if (target)
                {
                    if (go.collider)
                    {
                        //显示受击效果
                        target.PlayHurtEffect(go.collider.bounds.center);
                    }
                    else
                    {
                        target.PlayHurtEffect(go.transform.position);
                    }
                    target.SetAttacker(m_skillUser);
                    target.OnApplyDamage(m_damage * attackPower, actor.GetActorAttr(Attribute.AttributeEnum.HitRate));
                }
            }
        }
        base.Using();
    }

    /// <summary>
    /// Measures from the skill's own transform to the nearest point on the target's collider
    /// bounds, so large colliders are reached sooner. An object without a collider always returns
    /// false.
    /// </summary>
    private bool IsInExplodeRadius(GameObject target)
    {
        if (target && target.collider)
        {
            Vector3 Center = this.transform.position;
            Vector3 TargetBounds = target.collider.ClosestPointOnBounds(Center);
            float Cha2 = (TargetBounds - Center).sqrMagnitude;
            if (Cha2 <= (m_radius * m_radius))
            {
                return true;
            }
        }
        return false;
    }
}
