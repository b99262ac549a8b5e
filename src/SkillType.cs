using UnityEngine;

/// <summary>
/// Skill type numbers of the skill tables (SkillInfoData.m_type, SkillData.m_type); the same
/// numbers as Skill.SKILL_TYPE.
/// </summary>
public enum SkillType
{
	SKILL_HASTE = (int)Skill.SKILL_TYPE.FASTRELOAD,
	SKILL_REMOTEMINE = (int)Skill.SKILL_TYPE.MINE,
}
