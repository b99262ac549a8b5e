/*
 * Marks up to m_maxHitNum of the nearest targets within m_effectRadius, one target per timer tick,
 * and then launches a missile at each mark once its animation ends. IsCanUse loads damage and the
 * hit cap from the skill table and then fills m_aimObject. Using starts the repeating logic calls,
 * which place marks and advance m_count. UseOver stops the timer once m_count reaches the number
 * selected, then steps each mark through PlayAnim, Missile and Explode. The skill finishes when
 * every mark has reached Explode.
 */
using UnityEngine;

//designed for Skill Valkyrie
public class Valkyrie : Skill {
    // Number of targets that could be marked at once
    private const int m_aimListSize = 10;
    // Prefab for marking enemies
    public GameObject m_targetEffectPrefab;
    /// <summary>
    /// Spawned once for each mark after the mark's animation stops; it is aimed at the marked
    /// object.
    /// </summary>
    public GameObject m_missilePrefab;

    // List of all targets that got marked
    private GameObject[] m_aimObject = new GameObject[m_aimListSize];
    /// <summary>
    /// Kept in step with m_aimObject, so index i holds the mark effect placed on target i.
    /// </summary>
    private GameObject[] m_aimEffectObject = new GameObject[m_aimListSize];
    public TargetType m_tagetType = TargetType.Enemy;

    // Radius for chosing the closest enemies
    public float m_effectRadius = 5;
    // Total amount of damage
    public float m_damage = 30;
    // Intervals between two marks
    public float m_Interval = 0.5f;
    // Maximum number of taregts to hit
    public int m_maxHitNum = 3;
    // Counter for processing targets on each interval
    private int m_count = 0;

    /// <summary>
    /// Number of targets FindTaget stored; UseOver compares m_count against it.
    /// </summary>
    private int m_SelectNum = 0;

    protected override bool IsCanUse() {
        // Both values are read before FindTaget, so the table's hit cap limits this search.
        int skillLev = Global.GetActorSkillLevel((int)m_skillType, m_skillUser.GetComponent<Actor>());
        SkillData skillData = DataTables.GetSkillData((int)m_skillType, skillLev);
        if (skillData != null) {
            m_damage = skillData.m_attack_power;
            // A table value outside 1..m_aimListSize leaves the previous cap in place.
            SetMaxHitNum(skillData.m_valkyrie_number);
        }

        m_SelectNum = FindTaget();
        // With no target in range, the skill cannot start.
        if (m_SelectNum <= 0) {
            return false;
        }
        
        return true;
    }

    override protected void WaitingSelect() {
        base.WaitingSelect();
        // Resets the mark index so the next use starts at the first target.
        m_count = 0;
    }

    // to set the maxHitNum arbitrarily; values outside 1..m_aimListSize are ignored
    public void SetMaxHitNum(int num) {
        if (num > 0 && num <= m_aimListSize) {
            m_maxHitNum = num;
        }
    }

    // Finds the closest enemies inside the m_effectRadius
    private int FindTaget() {
        // Counts stored targets; it also serves as the next free slot in m_aimObject.
        int num = 0;

        if (m_skillUser != null) {
            GameObject[] actorObjects = null;
            if (m_tagetType == TargetType.Enemy) {
                actorObjects = LevelInfo.Active.m_currentEnemyObjects.ToArray();
            } else if (m_tagetType == TargetType.Buff) {

                actorObjects = LevelInfo.Active.m_currentCharObjects.ToArray();
            }
            // Compares every pair and swaps so that nearer objects move toward the front; squared
            // distances avoid square roots, and pairs with a null entry are left as they are.
            for (int i = 0; i < actorObjects.Length; i++) {
                for (int j = i + 1; j < actorObjects.Length; j++) {

                    if (actorObjects[i] && actorObjects[j]) {
                        Vector3 curr = m_skillUser.transform.position;
                        float mi = (actorObjects[i].transform.position - curr).sqrMagnitude;
                        float mj = (actorObjects[j].transform.position - curr).sqrMagnitude;
                        if (mj < mi) {
                            GameObject temp = actorObjects[i];
                            actorObjects[i] = actorObjects[j];
                            actorObjects[j] = temp;
                        }
                    }
                }
            }
            for (int i = 0; i < actorObjects.Length; i++) {
                
                if (actorObjects[i]) {
                    // The radius is squared to match sqrMagnitude; a radius of 5 keeps targets
                    // whose squared distance is below 25.
                    if ((actorObjects[i].transform.position - m_skillUser.transform.position).sqrMagnitude
                        < (m_effectRadius * m_effectRadius)) {

                        m_aimObject[num] = actorObjects[i];
                        num++;
                        // Stops at the cap; with m_maxHitNum 3 and five enemies in range, only the
                        // three nearest are kept.
                        if (num >= m_maxHitNum) {
                            break;
                        }
                    }
                }
            }
        }
        return num;
    }

    // Starts aiming
    protected override void Using() {
        base.Using();
        // The first mark appears after 0.1 s and each following mark after m_Interval; at 0.5 s,
        // three targets are marked at 0.1, 0.6 and 1.1 s.
        InvokeRepeating("logic", .1f, m_Interval);
    }
    protected override void UseOver() {
        // Missiles are handled only after every selected target has been marked.
        if (m_count >= m_SelectNum) {
            CancelInvoke("logic");

            bool overall = true;
            foreach (GameObject valkyrieEffect in m_aimEffectObject) {
                if (valkyrieEffect) {
                    ValkyrieEffect ve = valkyrieEffect.GetComponent("ValkyrieEffect") as ValkyrieEffect;
                    switch (ve.ValkyrieState) {
                        case ValkyrieEffect.State.PlayAnim:
                            if (!valkyrieEffect.animation.IsPlaying(Global.Animation_Valkyrie)) {
                                GameObject tmpMissile = Instantiate(m_missilePrefab) as GameObject;
                                Vector3 tmpV = valkyrieEffect.transform.position;
                                // The missile starts 9 units above the mark, with a random
                                // sideways z offset between -9 and 9.
                                tmpMissile.transform.position = new Vector3(tmpV.x, tmpV.y + 9, tmpV.z + Random.Range(-9.0f, 9.0f));
                                Bullet tmpBullet = tmpMissile.GetComponent("Bullet") as Bullet;
                                tmpBullet.SetTarget(valkyrieEffect.transform.parent.gameObject);
                                ve.Missile = tmpBullet;
                                ve.ValkyrieState = ValkyrieEffect.State.Missile;
                                ve.Hide();
                            }
                            break;
                        case ValkyrieEffect.State.Missile:
                            // A missing or destroying bullet counts as a hit, so the mark moves to
                            // Explode.
                            if (ve.Missile == null || ve.Missile.IsDestroying) {
                                ve.ValkyrieState = ValkyrieEffect.State.Explode;
                                valkyrieEffect.SendMessage("StarExplode", SendMessageOptions.DontRequireReceiver);
                            }
                            break;
                    }
                    if (ve.ValkyrieState != ValkyrieEffect.State.Explode)
                        overall = false;
                }
            }
            // Stays true when no mark exists, so the skill also ends in that case.
            if (overall)
                State = SKILL_STATE.WAITED;
        }
    }

    // Show the sphere model for the marked enemy
    private void logic() {
        for (int i = 0; i < m_aimObject.Length; i++) {
            // Only the slot at m_count is handled; a null slot advances m_count and lets the loop
            // carry on to the next slot in the same call.
            if (m_count == i) {
                if (m_aimObject[i] == null) {
                    m_count++;
                    continue;
                }

                if (m_targetEffectPrefab) {
                    Actor uActor = m_skillUser.GetComponent(typeof(Actor)) as Actor;
                    GameObject em = (GameObject)Instantiate(m_targetEffectPrefab, m_aimObject[i].transform.position, m_aimObject[i].transform.rotation);
                    Animation anim = em.GetComponent(typeof(Animation)) as Animation;
                    if (anim) {
                        m_aimEffectObject[i] = anim.gameObject;
                        anim.transform.parent = m_aimObject[i].transform;
                        anim.wrapMode = WrapMode.Once;
                        // The animation plays at 0.6 speed, so missile launch in UseOver waits for
                        // this slower playback.
                        anim[Global.Animation_Valkyrie].speed = 0.6f;
                        anim.Play(Global.Animation_Valkyrie);

                        ValkyrieEffect valkyrieEffect = m_aimEffectObject[i].GetComponent<ValkyrieEffect>();
                        if (valkyrieEffect && uActor) {
                            valkyrieEffect.SetDamage(m_damage);
                            valkyrieEffect.SetUser(m_skillUser);
                            valkyrieEffect.SetPlayHurt(true);
                            valkyrieEffect.ValkyrieState = ValkyrieEffect.State.PlayAnim;
                        }

                        m_count++;
                        break;
                    }
                } else {
                    // Without a mark prefab, each slot is counted as done at once, so no mark or
                    // missile is created.
                    m_count++;
                }
            }
        }
    }

    // destroy effect
    public override void Destroy() {
        // Marks are children of their targets, so they are destroyed explicitly before the skill's
        // own object.
        foreach (GameObject valkyrieEffect in m_aimEffectObject) {
            if ((valkyrieEffect) != null) {
                Destroy(valkyrieEffect);
            }
        }
        Destroy(gameObject);
    }
}
