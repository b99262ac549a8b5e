using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The older ray weapon (base of HealInjector). While the owner plays the attack animation it
/// hits its target through an InjectorRay beam from the weapon, and child rays chain on from
/// each unit hit to the nearest other unit of the same side within reach.
/// </summary>
public class RayWeaponOld : Weapon
{
	// InjectorRay beam; one copy per ray (the main ray first, then the child rays).
	public GameObject m_rayPrefab;

	public int m_initChildRayNum = 0;
	public float m_childRayMaxDistance = 3.0f;
	public float m_mainDamageProportion = 1.0f;
	public float m_childRayDamageProportion = 0.5f;

	protected List<GameObject> m_rayObjects = new List<GameObject>();

	public override void EquipmentUpdate()
	{
		base.EquipmentUpdate();

		// The beam is on while the attack animation plays; damage lands once per SetTarget (the
		// AI sets the target again on each attack cool down).
		Actor actor = m_owner.GetComponent<Actor>();
		if (actor)
		{
			if (AnimationManager.IsPlaying(m_owner.transform, Global.Animation_Attack))
			{
				UpdateAttack();
			}
			else
			{
				StopEffect();
			}
		}
	}

	public override void UpdateAttack()
	{
		if (m_target)
		{
			int childRayNum;
			float childRayMaxDistance;
			float mainDamageProportion;
			float childRayDamageProportion;
			BuffCare(out childRayNum, out childRayMaxDistance, out mainDamageProportion, out childRayDamageProportion);

			UpdateAttack(m_target, m_damage * mainDamageProportion, gameObject, GetRayObject(0));

			// Each child ray starts at the unit the ray before it hit; no unit is hit twice.
			List<GameObject> rayTargets = new List<GameObject>();
			rayTargets.Add(m_target);
			int rayNum = 1;
			for (int i = 0; i < childRayNum; i++)
			{
				GameObject emitter = rayTargets[rayTargets.Count - 1];
				GameObject next = FindChildRayTarget(emitter, childRayMaxDistance, rayTargets);
				if (next == null)
				{
					break;
				}
				UpdateAttack(next, m_damage * childRayDamageProportion, emitter, GetRayObject(rayNum));
				rayTargets.Add(next);
				rayNum++;
			}
			// Rays of a longer chain before this one go out.
			for (int i = rayNum; i < m_rayObjects.Count; i++)
			{
				StopEffect(m_rayObjects[i]);
			}
			SetTarget(null);
		}
	}

	public virtual void UpdateAttack(GameObject target, float damage, GameObject effectEmitter, GameObject effectObject)
	{
		Actor actor = target.GetComponent<Actor>();
		if (actor)
		{
			if (target.collider)
				actor.PlayHurtEffect(target.collider.bounds.center);
			else
				actor.PlayHurtEffect(target.transform.position);

			actor.SetAttacker(m_owner);
			actor.OnApplyDamage(damage, m_owner.GetComponent<Actor>().GetActorAttr(Attribute.AttributeEnum.HitRate));
		}

		StartEffect(effectObject, effectEmitter, target);

		if (actor)
		{
			Buff.AddBuffViaWeapon(buffPrefab, m_owner, target);

			foreach (GameObject skillBuff in m_skillSendBuff)
			{
				Buff.AddBuff(skillBuff, m_owner, target);
			}
		}
	}

	/// <summary>
	/// The chain: child ray count, child ray reach, and the damage shares of the main ray and of
	/// each child ray.
	/// </summary>
	public virtual void BuffCare(out int currentChildRayNum, out float childRayMaxDistance,
		out float mainDamageProportion, out float childRayDamageProportion)
	{
		currentChildRayNum = m_initChildRayNum;
		childRayMaxDistance = m_childRayMaxDistance;
		mainDamageProportion = m_mainDamageProportion;
		childRayDamageProportion = m_childRayDamageProportion;
	}

	/// <summary>
	/// The nearest valid unit of from's side within maxDistance of it, other than the owner and
	/// the units in exclude.
	/// </summary>
	protected GameObject FindChildRayTarget(GameObject from, float maxDistance, List<GameObject> exclude)
	{
		if (LevelInfo.Active == null)
		{
			return null;
		}
		List<GameObject> units = (from.tag == Global.ENEMY_TAG) ?
			LevelInfo.Active.m_currentEnemyObjects : LevelInfo.Active.m_currentCharObjects;
		if (units == null)
		{
			return null;
		}
		GameObject nearest = null;
		float nearestSqrDistance = maxDistance * maxDistance;
		foreach (GameObject go in units)
		{
			if (go && go != m_owner && !exclude.Contains(go) && Global.IsValidObject(go))
			{
				float sqrDistance = (go.transform.position - from.transform.position).sqrMagnitude;
				if (sqrDistance <= nearestSqrDistance)
				{
					nearest = go;
					nearestSqrDistance = sqrDistance;
				}
			}
		}
		return nearest;
	}

	protected GameObject GetRayObject(int index)
	{
		while (m_rayObjects.Count <= index)
		{
			GameObject rayObject = null;
			if (m_rayPrefab)
			{
				rayObject = (GameObject)GameObject.Instantiate(m_rayPrefab, transform.position, transform.rotation);
				rayObject.SetActiveRecursively(false);
			}
			m_rayObjects.Add(rayObject);
		}
		return m_rayObjects[index];
	}

	// The beam from effectEmitter to target.
	public void StartEffect(GameObject effectObject, GameObject effectEmitter, GameObject target)
	{
		if (effectObject)
		{
			if (!effectObject.active)
			{
				effectObject.SetActiveRecursively(true);
			}
			InjectorRay ray = effectObject.GetComponent<InjectorRay>();
			if (ray)
			{
				ray.Emitter = effectEmitter;
				ray.Target = target;
				ray.Emit();
			}
		}
	}

	// All beams out.
	public void StopEffect()
	{
		foreach (GameObject rayObject in m_rayObjects)
		{
			StopEffect(rayObject);
		}
	}

	protected void StopEffect(GameObject effectObject)
	{
		if (effectObject && effectObject.active)
		{
			InjectorRay ray = effectObject.GetComponent<InjectorRay>();
			if (ray)
			{
				ray.StopEmit();
			}
			effectObject.SetActiveRecursively(false);
		}
	}

	public override void Destroy()
	{
		// The rays are not children of the weapon.
		foreach (GameObject rayObject in m_rayObjects)
		{
			if (rayObject)
			{
				GameObject.Destroy(rayObject);
			}
		}
		Destroy(this.gameObject);
	}
}
