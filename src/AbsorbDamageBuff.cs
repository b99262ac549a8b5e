/*
 * Keeps a damage pool, filled from m_maxAbsorbDamage at InitBuff, that each ABSORB_DAMAGE query
 * draws down while writing back the damage that gets through.
 */
using UnityEngine;

/// <summary>
/// A shield: takes damage off each hit (ABSORB_DAMAGE) until m_maxAbsorbDamage in all is used up,
/// then ends.
/// </summary>
public class AbsorbDamageBuff : Buff
{
	public int m_maxAbsorbDamage;

	protected float m_absorbDamageLeft;

	public void SetMaxAbsorbDamage(int maxAbsorbDamage)
	{
		m_maxAbsorbDamage = maxAbsorbDamage;
	}

	public override void InitBuff(GameObject sender, GameObject accepter)
	{
		base.InitBuff(sender, accepter);
		// SetMaxAbsorbDamage must be called before this, because a later call leaves the pool
		// unchanged.
		m_absorbDamageLeft = m_maxAbsorbDamage;
	}

	public override bool BuffCare(BuffCareEnum careEnum, ref GameObject go, ref float[] param)
	{
		if (careEnum == BuffCareEnum.ABSORB_DAMAGE && !m_isFadeOver)
		{
			float damage = param[0];
			if (damage <= m_absorbDamageLeft)
			{
				m_absorbDamageLeft -= damage;
				param[0] = 0.0f;
			}
			else
			{
				// With 30 left and a hit of 50, 20 gets through and the pool drops to 0.
				param[0] = damage - m_absorbDamageLeft;
				m_absorbDamageLeft = 0.0f;
			}
			// A pool of 0 passes the first hit in full and ends the buff.
			if (m_absorbDamageLeft <= 0)
			{
				BuffFadeOver();
				Destroy();
			}
			return true;
		}
		return base.BuffCare(careEnum, ref go, ref param);
	}
}
