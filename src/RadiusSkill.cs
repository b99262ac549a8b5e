/*
 * An area skill that first fixes a target point, then damages, buffs and heals the actors of the
 * chosen side around it and spawns an effect there. WaitingSelect either takes the user's own
 * position at once or waits for a left click on the background layer within a selection radius.
 * Either way it stores the point in m_UseSkillPoint and starts the cast timer, and Using reads
 * that point afterwards.
 */
using UnityEngine;

public class RadiusSkill : Skill
{
    public RadiusPointType m_RadiusPointType;

    //攻击范围半径
    public float m_selectPointRadius = 1f;

    //攻击最终半径
    public float m_effectRadius = 3f;

    public TargetType m_tagetType = TargetType.Enemy;

    public GameObject m_SendbuffPerfab;

    public float m_damage;

    public float m_cure;

    private Vector3 m_UseSkillPoint = Vector3.zero;

    protected override void WaitingSelect()
    {
        // Without a user there is no position to aim from, so the state is set to WAITED and
        // selection stops.
        if (m_skillUser == null)
        {
            State = SKILL_STATE.WAITED;
            return;
        }
        base.WaitingSelect();
        if(m_RadiusPointType == RadiusPointType.PointOnSelf)
        {
            State = SKILL_STATE.CASTING;
            m_UseSkillPoint = m_skillUser.gameObject.transform.position;
            m_curCast = m_castTime;
        }
        else
        {
            // The flag stays set while the player is aiming, even after an out-of-range click, and
            // is cleared only once a valid point is chosen.
            UserControlPlay.IsSomeThingOpertion = true;
            // Requires the button to be held while no IMGUI control is active, so clicks on GUI
            // widgets do not pick a point.
            if (Input.GetMouseButton(0) && GUIUtility.hotControl == 0)
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, 1000f, 1 << LayerMask.NameToLayer(Global.Bg_Layer)))
                {
                    // The check is strict and uses squared distances: with radius 1, a point 0.9
                    // away passes (0.81 < 1) but one exactly 1 away fails.
                    if ((hit.point - m_skillUser.gameObject.transform.position).sqrMagnitude < m_selectPointRadius * m_selectPointRadius)
                    {
                        State = SKILL_STATE.CASTING;
                        m_UseSkillPoint = hit.point;
                        m_curCast = m_castTime;
                        UserControlPlay.IsSomeThingOpertion = false;
                    }
                    else
                    {
                        ScreenInfo.AddInfo("OUT OF RADIUS!!!");
                    }
                }
            }
        }
    }

    protected override void Using()
    {
        GameObject[] targets = null;
        if (m_tagetType == TargetType.Enemy)
        {
            targets = LevelInfo.Active.m_currentEnemyObjects.ToArray();
        }
        else if (m_tagetType == TargetType.Self)
        {
            targets = LevelInfo.Active.m_currentCharObjects.ToArray();
        }
        foreach (GameObject go in targets)
        {
            if (go)
            {
                // Distance is taken from the target's pivot, not its collider, and compared
                // squared: with effect radius 3, a target 2.9 away (8.41) is inside.
                if ((go.transform.position - m_UseSkillPoint).sqrMagnitude <= m_effectRadius * m_effectRadius)
                {
                    Actor tmp = go.GetComponent<Actor>();
                    if (tmp)
                    {
                        if (m_damage > 0f)
                        {
                            //显示受击效果
                            if (go.collider)
                            {
                                tmp.PlayHurtEffect(go.collider.bounds.center);
                            }
                            else
                            {
                                tmp.PlayHurtEffect(go.transform.position);
                            }
                            tmp.SetAttacker(m_skillUser);

                            // The hit rate falls back to 0 when the user is gone or has no Actor.
                            float activedRate = 0f;
                            if(m_skillUser)
                            {
                                Actor actor = m_skillUser.GetComponent<Actor>();
                                if (actor)
                                {
                                    activedRate = actor.GetActorAttr(Attribute.AttributeEnum.HitRate);
                                }
                            }
                            tmp.OnApplyDamage(m_damage, activedRate);
                        }
                        // The buff goes to every actor in range, whether or not it took damage.
                        Buff.AddBuff(m_SendbuffPerfab, m_skillUser, go);
                        if (m_cure > 0f)
                        {
                            tmp.OnApplyHeal(m_cure);
                        }
                    }
                }
            }
        }
        if (m_effectPerfab)
        {
            float y = 0f;
            if (m_skillUser)
            {
                // The effect is raised to the height of the user's collider centre, or stays at
                // the point when there is no user; Translate moves it along its own axes.
                y = m_skillUser.gameObject.collider.bounds.center.y;
            }
            GameObject tmpEffect = (GameObject)Object.Instantiate(m_effectPerfab, m_UseSkillPoint, m_effectPerfab.transform.rotation);
            tmpEffect.transform.parent = this.transform;
            tmpEffect.transform.Translate(new Vector3(0f, y, 0f));
        }
        base.Using();
    }

    public override bool UseSkill(GameObject mySelf)
    {
        return base.UseSkill(mySelf);
    }
}
