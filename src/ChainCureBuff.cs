using UnityEngine;

/// <summary>
/// Chain ray: the holder's ray weapon (HealInjector.BuffCare) jumps to m_childRayNum more targets,
/// on enemies (m_affectAttack) and/or allies (m_affectCure), with the distance and damage shares
/// given here where the m_needChange* flags are set.
/// </summary>
public class ChainCureBuff : Buff
{
	public int m_childRayNum = 1;

	public bool m_affectAttack = true;
	public bool m_affectCure = true;

	public bool m_needChangeChildRayDistance = false;
	public float m_childRayDistance;

	public bool m_needChangeDamage = false;
	public float m_mainDamageProportion = 1.0f;

	public bool m_needChangeChildDamage = false;
	public float m_childRayDamageProportion = 1.0f;

	public override bool BuffCare(BuffCareEnum careEnum, ref GameObject go, ref float[] param)
	{
		if (careEnum == BuffCareEnum.CHAIN_CURE && !m_isFadeOver)
		{
			go = m_sender;
			param[0] = m_childRayNum;
			return true;
		}
		return base.BuffCare(careEnum, ref go, ref param);
	}
}
