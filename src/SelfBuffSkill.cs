/*
 * A skill that applies a buff to its own user. For four skill types, Using first looks up the
 * user's skill level and that level's data row, then writes duration and effect values onto the
 * buff prefab. It then spawns the buff on the user and keeps the resulting object, and BuffExist
 * reports whether that object is still alive.
 */
using UnityEngine;

public class SelfBuffSkill : Skill
{
    public GameObject m_buffPrefab;

    public string m_attackAnimation;

    public string m_attackEndAnimation;

    protected GameObject m_buffObject;

    /// <summary>
    /// Unity's null comparison also treats a destroyed object as null, so this turns false once the
    /// buff object is destroyed.
    /// </summary>
    public bool BuffExist
    {
        get
        {
            return m_buffObject != null;
        }
    }

    public override void SkillUpdate()
    {
        base.SkillUpdate();
    }

    protected override void Using()
    {
        // Values are written to the prefab's components, so they carry into the buff spawned
        // below. When no data row exists, the prefab keeps whatever values it last had.
        if(m_skillType == SKILL_TYPE.FASTRELOAD)
        {
            int level = Global.GetActorSkillLevel((int)m_skillType, m_skillUser.GetComponent<Actor>());
            SkillData tmpData = DataTables.GetSkillData((int)m_skillType, level);
            if (tmpData != null)
            {
                AttributeBuff tmpBuff = m_buffPrefab.GetComponent<AttributeBuff>();
                if (tmpBuff)
                {
                    // Negated so the interval shrinks: a data value of 0.3 becomes -0.3.
                    tmpBuff.m_AttackIntervalPercentFix = -tmpData.m_attack_interval;
                    tmpBuff.BuffTime = tmpData.m_duration;
                }
            }
        }
        if (m_skillType == SKILL_TYPE.ADRENALINE)
        {
            int level = Global.GetActorSkillLevel((int)m_skillType, m_skillUser.GetComponent<Actor>());
            SkillData tmpData = DataTables.GetSkillData((int)m_skillType, level);
            if (tmpData != null)
            {
                AttributeABSBuff tmpBuff = m_buffPrefab.GetComponent<AttributeABSBuff>();
                if (tmpBuff)
                {
                    tmpBuff.BuffTime = tmpData.m_duration;
                    Actor tmpActor = m_skillUser.GetComponent<Actor>();
                    // Characters of type Explode get the data's attack value multiplied by
                    // Global.ExploaderFixAttack instead of the plain value.
                    if (tmpActor && tmpActor.m_characterType == Global.CharIndex.Explode)
                    {
                        tmpBuff.m_AttackFix = tmpData.m_attack_power * Global.ExploaderFixAttack;
                    }
                    else
                    {
                        tmpBuff.m_AttackFix = tmpData.m_attack_power;
                    }
                }
            }
        }
        if (m_skillType == SKILL_TYPE.DEFLECTION_SHIELD)
        {
            int level = Global.GetActorSkillLevel((int)m_skillType, m_skillUser.GetComponent<Actor>());
            SkillData tmpData = DataTables.GetSkillData((int)m_skillType, level);
            if (tmpData != null)
            {
                AbsorbDamageBuff tmpBuff = m_buffPrefab.GetComponent<AbsorbDamageBuff>();
                if (tmpBuff)
                {
                    tmpBuff.SetMaxAbsorbDamage(tmpData.m_shieldHp);
                    tmpBuff.BuffTime = tmpData.m_duration;
                }
            }
        }
        if (m_skillType == SKILL_TYPE.TIME_FREEZE)
        {
            int level = Global.GetActorSkillLevel((int)m_skillType, m_skillUser.GetComponent<Actor>());
            SkillData tmpData = DataTables.GetSkillData((int)m_skillType, level);
            if (tmpData != null)
            {
                AttributeBuff tmpBuff = m_buffPrefab.GetComponent<AttributeBuff>();
                if (tmpBuff)
                {
                    // The data's slow value goes straight into the move speed fraction.
                    tmpBuff.m_MoveSpeedPercentFix = tmpData.m_slowTime;
                    tmpBuff.BuffTime = tmpData.m_duration;
                }
            }
        }
        // Stored so that BuffExist can follow the spawned buff.
        m_buffObject = Buff.AddBuff(m_buffPrefab, m_skillUser, m_skillUser).gameObject;
        base.Using();
    }
}
