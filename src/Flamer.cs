/*
 * A flamethrower that damages its main target and also each opposing object inside its owner's
 * attack radius and within a cone in front of the owner. PrepareObjectsAttacked fills the shared
 * attacked-object list, and UpdateAttack hits the main target and that list, then empties it.
 * PlayEffect, StopEffect and EquipmentUpdate share m_effectTimer and m_effectHasStopped, so the
 * single flame keeps emitting for at least m_effectMinTime.
 */
using UnityEngine;

public class Flamer : Gun
{
	private float m_effectTimer = 0.0f;
	private bool m_effectHasStopped = false;
	private float m_effectMinTime = 1.0f;
	/// <summary>
	/// This is the full width of the cone in degrees. An object counts when its angle from the
	/// owner's forward is at most half of this value, which is 30 degrees by default.
	/// </summary>
	public float m_angle = 60.0f;

	public override void Start()
	{
		base.Start();
		m_type = Gun.Type.Flamer;
		InitProjectilePosition();
		m_projectileEffect = new GameObject[1];
	}

	public override void InitProjectilePosition()
	{
		Transform projectilePos = transform.Find("child/Projectile");
		if (projectilePos == null)
		{
			return;
		}
		else
		{
			m_projectileTransform.Add(projectilePos);
		}
	}

	public override float CalculationAttr(float baseValue, Attribute.AttributeEnum attrEnum)
	{
		if (attrEnum == Attribute.AttributeEnum.AttackRadius)
		{
			// Cuts reach to two thirds, so a base radius of 9 becomes about 6.
			return base.CalculationAttr(baseValue, attrEnum) * 0.667f;
		}
		else
		{
			return base.CalculationAttr(baseValue, attrEnum);
		}
	}

	public override void UpdateAttack()
	{
		if (m_target)
		{
			UpdateAttack(m_target, m_damage);
            SetTarget(null);
		}
		if (m_gameObjectsAttacked.Count > 0)
		{
			foreach (GameObject target in m_gameObjectsAttacked)
			{
				// Objects that are no longer valid are skipped.
				if (Global.IsValidObject(target))
				{
					UpdateAttack(target, m_damage);
				}
			}
			// The list is cleared after use, so the side targets must be prepared again before the
			// next hit.
			ClearObjAttacked();
		}
	}

	public override void PrepareObjectsAttacked(GameObject target)
    {
		if (m_owner.tag == Global.CHARACTER_TAG)
		{
			foreach(GameObject enemy in LevelInfo.Active.m_currentEnemyObjects){
				PrepareObject(target, enemy);
			}
		}
		else if (m_owner.tag == Global.ENEMY_TAG)
		{
			foreach(GameObject character in LevelInfo.Active.m_currentCharObjects.ToArray()){
				PrepareObject(target, character);
			}
		}
	}

	public virtual void PrepareObject(GameObject target, GameObject go)
	{
		Actor actor = m_owner.GetComponent<Actor>();
		if (actor == null)
        {
            return;
        }
		// The main target is left out here because UpdateAttack already hits it separately, and
		// adding it would hit it twice.
		if (go == target)
		{
			return;
		}
		if (!actor.IsInAttackRadius(go))
		{
			return;
		}
		Vector3 direction;
		if (go.collider)
		{
			// Measures to the point of the object's bounds closest to the flamer, so a large body
			// counts even when only part of it lies in the cone.
			direction = go.collider.ClosestPointOnBounds(transform.position) - m_owner.transform.position;
		}
		else
		{
			direction = transform.position - m_owner.transform.position;
		}
		float angle = Vector3.Angle(m_owner.transform.forward, direction);
		if (angle >= -m_angle/2 && angle <= m_angle/2)
		{
			AddObjAttacked(go);
		}
	}

    public override void PlayEffect(string animname, float speed)
    {
        // The effect is created only once. Later calls turn its emission back on, and every call
        // restarts the one-second minimum.
        if (m_projectileEffect[0] == null)
		{
			m_projectileTransform[0].Rotate(0,-90,0);
        	if (m_fireSelectEffect)
        	{
        	    m_projectileEffect[0] = (GameObject)Instantiate(m_fireSelectEffect,m_projectileTransform[0].position, m_projectileTransform[0].rotation);
				m_effectTimer = m_effectMinTime;
				m_effectHasStopped = false;
        	}
			
        	if (m_projectileEffect[0])
        	{
        	    m_projectileEffect[0].transform.parent = transform;
        	}
			m_projectileTransform[0].Rotate(0,90,0);
		}
		else
		{
			m_projectileEffect[0].particleSystem.enableEmission = true;
			m_effectTimer = m_effectMinTime;
			m_effectHasStopped = false;
		}
    }
	
	public void StopEffect()
    {
		// A stop that comes before the minimum time is only recorded, and EquipmentUpdate calls
		// back here once the timer reaches zero. For example, with a play at 0 s and a stop at 0.3
		// s, emission ends about 1 s after the play.
		if (m_effectTimer <= 0)
		{
			if (m_projectileEffect != null && m_projectileEffect[0])
			{
				m_projectileEffect[0].particleSystem.enableEmission = false;
			}
			m_effectHasStopped = false;
		}
		else
		{
			m_effectHasStopped = true;
		}
    }

	public override void EquipmentUpdate()
	{
		base.EquipmentUpdate();
		m_effectTimer -= Time.deltaTime;
		if (m_effectTimer <= 0)
		{
			m_effectTimer = 0.0f;
			if (m_effectHasStopped)
			{
				StopEffect();
			}
		}
	}
}
