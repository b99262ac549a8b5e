/*
 * Adds splash damage to a bullet. The direct hit takes full damage, and every opposing unit whose
 * bounds lie within m_explodeRadius of the impact takes m_explodeDamageProportion of it.
 */
using UnityEngine;

public class ExplodeBullet : Bullet
{
    public float m_explodeRadius = 3.0f;
    public float m_explodeDamageProportion = 0.3f;

    public override void DoDamage(float damage, GameObject hitObj, bool pierce = false)
    {
        if (hitObj)
        {
            base.DoDamage(damage, hitObj);
        }
        // Enemy bullets splash characters; character and facility bullets splash enemies; any
        // other owner tag gets no splash.
        GameObject[] damageObjs = null;
        if (m_ownerTag == Global.ENEMY_TAG)
        {
            damageObjs = LevelInfo.Active.m_currentCharObjects.ToArray();
        }
        else if (m_ownerTag == Global.CHARACTER_TAG || m_ownerTag == Global.FACILITIES_TAG)
        {
            damageObjs = LevelInfo.Active.m_currentEnemyObjects.ToArray();
        }
        if (damageObjs != null)
        {
            foreach (GameObject damageObj in damageObjs)
            {
                // The direct target is excluded so it is not damaged twice. Splash hits never
                // count as pierced.
                if (IsInExplodeRadius(damageObj) && damageObj != hitObj)
                {
                    base.DoDamage(damage * m_explodeDamageProportion, damageObj);
                }
            }
        }
    }

    private bool IsInExplodeRadius(GameObject target)
    {
        if (target && target.collider)
        {
            Vector3 start = m_lastPos;
            Vector3 end = target.collider.ClosestPointOnBounds(start);
            float distance = (end - start).sqrMagnitude;
            if (distance <= m_explodeRadius * m_explodeRadius)
            {
                return true;
            }
        }
        return false;
    }
}
