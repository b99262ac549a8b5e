using UnityEngine;

/// <summary>
/// Poison: every m_damageInterval seconds the holder takes m_damagePercent percent of
/// m_actorAtkPow, the attack power of the attacker (written on the prefab by
/// Equipment.GetComponentBuffPrefab), credited to the sender.
/// </summary>
public class ChangeAttrIntervalPoisonBuff : Buff
{
	public float m_actorAtkPow;
	public float m_damagePercent;
	public float m_damageInterval = 1.0f;

	protected float m_intervalTimer;

	public override void InitBuff(GameObject sender, GameObject accepter)
	{
		base.InitBuff(sender, accepter);
		m_intervalTimer = 0.0f;
	}

	protected override void BuffUpdate()
	{
		if (m_isInit && !m_isFadeOver && m_damageInterval > 0)
		{
			m_intervalTimer += Time.deltaTime;
			while (m_intervalTimer >= m_damageInterval)
			{
				m_intervalTimer -= m_damageInterval;
				if (m_accepterActor && !m_accepterActor.IsDead())
				{
					if (m_sender)
					{
						m_accepterActor.SetAttacker(m_sender);
					}
					m_accepterActor.OnApplyDamage(m_actorAtkPow * m_damagePercent / 100);
				}
			}
		}
		base.BuffUpdate();
	}

	/// <summary>
	/// Poison is not added to an actor that holds a poison immunity.
	/// </summary>
	public override bool CanAddTo(Actor accepter)
	{
		GameObject go = null;
		float[] param = new float[Global.CARE_PARAM_NUM];
		if (accepter.BuffCare(BuffCareEnum.POISON_IMMUNITY, ref go, ref param) != null)
		{
			return false;
		}
		return base.CanAddTo(accepter);
	}
}
