using UnityEngine;

// designed for the skill that impaction only one target.
//   such as PlasmaCanon etc.
public class TargetSkill : Skill {

    public TargetType m_tagetType;

    // Prefab of Buffer: GameObject
    public GameObject m_bufferPrefab;

    protected GameObject m_targetObject;

    // override using function.
    protected override void Using() {
        // The target may have been destroyed since selection; in that case the buff is skipped but
        // the skill still finishes.
        if(m_targetObject)
            Buff.AddBuff(m_bufferPrefab, m_skillUser, m_targetObject);
        base.Using();
    }

    // called for check this skill value can be used.
    protected override bool IsCanUse() {
        if (m_skillUser) {
            BaseCharacterAi index = m_skillUser.GetComponent(typeof(BaseCharacterAi)) as BaseCharacterAi;
            
            if (index) {
                GameObject target = index.GetBaseAITarget();
                if (target) {
                    if (((m_tagetType == TargetType.Buff) && (target.tag == m_skillUser.tag))
                            || ((m_tagetType == TargetType.Enemy) && (target.tag != m_skillUser.tag))) {
                        // The target is cached here so Using() applies the buffer to the same
                        // object checked now.
                        m_targetObject = target;
                        State = SKILL_STATE.CASTING;
                        return true;
                    }
                }
            }
        }
        
        ScreenInfo.AddInfo("You Need Select a right target!!");
        return false;
    }
}
