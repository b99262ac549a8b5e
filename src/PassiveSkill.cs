using UnityEngine;

/// <summary>
/// A skill that is never used: it stays in the PASSIVE state (UseSkill refuses it) and works only
/// through CalculationAttr and PassiveUpdate.
/// </summary>
public class PassiveSkill : Skill
{
	void Awake()
	{
		m_isPassiveSkill = true;
		State = SKILL_STATE.PASSIVE;
	}
}
