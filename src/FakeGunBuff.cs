using UnityEngine;

/// <summary>
/// Energy orbs: while it lasts the holder's gun shows FakeGunNum orbs that shoot bullets of
/// AttackPow damage (FAKE_GUN; Gun.EquipmentUpdate, Gun.AttackByEnergyOrb).
/// </summary>
public class FakeGunBuff : Buff
{
	public int m_fakeGunNum;
	public int m_attackPow;

	public int FakeGunNum
	{
		get { return m_fakeGunNum; }
		set { m_fakeGunNum = value; }
	}

	public int AttackPow
	{
		get { return m_attackPow; }
		set { m_attackPow = value; }
	}

	public override bool BuffCare(BuffCareEnum careEnum, ref GameObject go, ref float[] param)
	{
		if (careEnum == BuffCareEnum.FAKE_GUN && !m_isFadeOver)
		{
			go = m_sender;
			param[0] = m_fakeGunNum;
			param[1] = m_attackPow;
			return true;
		}
		return base.BuffCare(careEnum, ref go, ref param);
	}
}
