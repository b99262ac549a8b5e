/*
 * Drives an enemy that spends most of its time vanished, reappears next to a chosen target for a
 * limited time, attacks it, and vanishes again when that time runs out, when it loses too much
 * health quickly, or when the target is gone. BaseAI is the per-frame loop: being carried or dizzy
 * takes priority, then the appear timer and the disappear timer alternate, with TryToAppear
 * picking a target and a free spot and Appear starting the visible phase. The flash type decides
 * whom it appears next to and what happens on vanish or death: Seal strips buffs it sent, and
 * Life_Suck records damage dealt and heals its victims back on death.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 闪烁怪怪异
/// </summary>
public class FlashEnemy : Enemy
{
    /// <summary>
    /// 攻击类型
    /// </summary>
    public enum FlashType
    {
        Flash_Buff_Friendly,
        Flash_Heal,
        Flash_Seal,
        Flash_Life_Suck,
    }

    /// <summary>
    /// 出现时间
    /// </summary>
    public float m_appearTime = 13.0f;

    /// <summary>
    /// Counts down the visible phase; a value above zero means the enemy is currently shown, and
    /// reaching zero in BaseAI triggers Disappear.
    /// </summary>
    private float m_appearTimer = 0.0f;

    /// <summary>
    /// 消失时间
    /// </summary>
    public float m_disappearTime = 3.0f;

    /// <summary>
    /// Counts down the vanished phase; Disappear refills it from m_disappearTime and BaseAI calls
    /// TryToAppear once it reaches zero.
    /// </summary>
    private float m_disappearTimer = 0.0f;

    /// <summary>
    /// 受到攻击后快速损失超过该比例的最大生命则逃跑
    /// </summary>
    public float m_fleeDamageProportion = 0.5f;

    /// <summary>
    /// Hit points captured in Appear and compared with current hit points in BaseAI, so only damage
    /// taken during the current visible phase counts toward fleeing.
    /// </summary>
    private float m_appearHp;

    /// <summary>
    /// 位置暂存
    /// </summary>
    private Vector3 m_lastPosition = Vector3.zero;

    /// <summary>
    /// 快闪类型
    /// </summary>
    public FlashType m_flashType = FlashType.Flash_Seal;

    /// <summary>
    /// 用于造成吸取伤害的造成的伤害受害者
    /// </summary>
    private Dictionary<GameObject, float> m_damagedObjects = new Dictionary<GameObject, float>();        

    /// <summary>
    /// 刷新时粒子效果
    /// </summary>
    public GameObject m_effectPrefab;

    /// <summary>
    /// 偷血返血比率
    /// </summary>
    public float m_returnLifeProportion = 0.5f;


    /// <summary>
    /// 启动初始化
    /// </summary>
    public override void Start()
    {
        base.Start();

        // Starts the enemy vanished with the disappear timer full, so its first appearance comes
        // m_disappearTime seconds later.
        Disappear();

        // 从随机一名玩家的位置起始传送
        if (LevelInfo.Active)
        {
            List<GameObject> targetArry = LevelInfo.Active.m_currentCharObjects;

            if (targetArry.Count > 0)
            {
                int index = Random.Range(0, targetArry.Count);
                // The index is drawn from the count of m_currentCharObjects but used on
                // m_currentCharActors, so the two lists are expected to line up index for index.
                // The stored position is the anchor TryToAppear uses when no target is found.
                m_lastPosition = LevelInfo.Active.m_currentCharActors[index].LastPos;
            }
        }
    }

    /// <summary>
    /// AI
    /// </summary>
    public override void AiUpdate()
    {
        // The point argument is passed as Actor.INVALID_POS; BaseAI here does not read it.
        BaseAI(m_target, Actor.INVALID_POS);
    }

    /// <summary>
    /// 人工智能
    /// </summary>
    /// <param name="target"></param>
    /// <param name="selectPoint"></param>
    public override void BaseAI(GameObject target, Vector3 selectPoint)
    {
        if (m_Actor.IsDead())
        {
            return;
        }
        // 如果被搬运
        GameObject src = null;
        // BuffCare may overwrite param through ref, so this allocation only gives a defined value
        // when no buff is found.
        float[] param = new float[Global.CARE_PARAM_NUM];
        // A FIX_POS buff while visible means something is carrying this enemy; all other AI is
        // then skipped for the frame, even when the buff reports no source.
        if (!m_Actor.IsVanishing() &&
            null != m_Actor.BuffCare(Buff.BuffCareEnum.FIX_POS, ref src, ref param))
        {
            if (src)
            {
                // 跟随
                Vector3 distance = src.transform.position - m_Actor.LastPos;
                float moveX = 0, moveZ = 0;
                // Each axis moves only when its gap exceeds 0.5 units, and then by at most the
                // absolute value of param[0] per frame, in the gap's direction. Example: a gap of
                // (2, 0, 0.3) with param[0] = 0.4 moves 0.4 along x and nothing along z.
                if (Mathf.Abs(distance.x) > 0.5f)
                {
                    moveX = distance.x / Mathf.Abs(distance.x);
                }
                if (Mathf.Abs(distance.z) > 0.5f)
                {
                    moveZ = distance.z / Mathf.Abs(distance.z);
                }
                moveX *= Mathf.Min(Mathf.Abs(distance.x), Mathf.Abs(param[0]));
                moveZ *= Mathf.Min(Mathf.Abs(distance.z), Mathf.Abs(param[0]));

                transform.position += new Vector3(moveX, 0, moveZ);

                if (!AnimationManager.IsPlaying(transform, Global.Animation_Idle)) { AnimationManager.PlayAnimation(transform, Global.Animation_Idle, WrapMode.Loop); }

                // Leaves the visible timer at a tiny positive value so that, once the carrying
                // buff ends, the next normal frame counts it to zero and the enemy vanishes.
                m_appearTimer = 0.01f;
            }
            return;
        }

        // While dizzy the ray effect is kept off and the state is remembered, so the attack
        // animations can be restarted once it wears off.
        if (null != m_Actor.BuffCare(Buff.BuffCareEnum.DIZZY, ref src, ref param))
        {
            DoDizzy();
            StopEffect();
            lastDizzy = true;
        }
        else
        {
            // On the frame dizziness ends, this forces UpdateAttack to replay the attack
            // animations even if the actor is not back in Idle.
            if (lastDizzy) { m_needToReturnFromSkill = true; }
            lastDizzy = false;

            if (m_appearTimer > 0)
            {
                m_appearTimer -= Time.deltaTime;
                if (m_appearTimer <= 0)
                {
                    m_appearTimer = 0;
                    Disappear();
                    return;
                }
                else
                {
                    // 快速受到减伤害则逃跑
                    if (m_appearHp - m_Actor.Hitpoint >= m_Actor.GetActorAttr(Attribute.AttributeEnum.MaxHp) * m_fleeDamageProportion)
                    {
                        // Example: with MaxHp 200 and m_fleeDamageProportion 0.5, appearing at 150
                        // hp and dropping to 50 or below makes it flee.
                        Disappear();
                        return;
                    }
                }
            }

            // Runs only while vanished. If TryToAppear finds no free spot the timer stays at zero,
            // so this branch retries the appearance every following frame until it succeeds.
            if (m_disappearTimer >= 0 && m_Actor.IsVanishing())
            {
                m_disappearTimer -= Time.deltaTime;
                if (m_disappearTimer <= 0)
                {
                    m_disappearTimer = 0;

                    TryToAppear(); 
                }
            }
            else
            {
                // Reached while visible: with a weapon it attacks a valid target, and a lost or
                // invalid target sends it back into hiding.
                Weapon weapon = (Weapon)m_Actor.GetEquip(Actor.EquipEnum.Weapon);

                if (weapon)
                {
                    if (Global.IsValidObject(target))
                    {
                        UpdateAttack(weapon, target);
                    }
                    else
                    {
                        Disappear();
                    }
                }
            }
        }
    }


    /// <summary>
    /// 构造函数
    /// </summary>
    public FlashEnemy()
    {
    }


    /// <summary>
    /// 更新攻击
    /// </summary>
    /// <param name="weapon"></param>
    /// <param name="target"></param>
    public override void UpdateAttack(Weapon weapon, GameObject target)
    {
        if (weapon == null)
        {
            return;
        }
        if (target == null)
        {
            return;
        }

        // The actor is stopped before MoveToward, and nothing below runs until the facing value
        // MoveToward returns exceeds 0.95.
        m_Actor.SetActorStop(true);

        float facingLevel = m_Actor.MoveToward(target);
        if (facingLevel > 0.95f)
        {
            float rate = 1.0f;
            GameObject src = null;
            float[] param = new float[Global.CARE_PARAM_NUM];
            if (null != m_Actor.BuffCare(Buff.BuffCareEnum.ATTACK_SPEED, ref src, ref param))
            {
                // An ATTACK_SPEED buff scales both attack animations; without one they play at
                // rate 1.0.
                rate = param[0];
            }

            // Animations, weapon target and sound are started only when leaving Idle or returning
            // from dizziness, so a running attack is not restarted every frame.
            if(m_Actor.ActorState == Actor.State.Idle || m_needToReturnFromSkill)
            {
                m_needToReturnFromSkill = false;
                AnimationManager.PlayAnimation(transform, Global.Animation_Attack_Prepare, rate);
                AnimationManager.PlayAnimation(transform, Global.Animation_Attack, true, WrapMode.Loop, rate);

                weapon.SetTarget(target);

                m_Actor.PlaySound(m_Actor.m_attackAudio);
            }
            m_Actor.ActorState = Actor.State.Attack;

            // 动画时间到
            if (m_Actor.IsAttackCoolDown())
            {
                // Each time the cooldown is ready the weapon gets the current target and the
                // actor's attack power, then PostAttack handles what follows the hit.
                weapon.SetTarget(target);
                weapon.SetDamage(m_Actor.GetActorAttr(Attribute.AttributeEnum.AttackPower), 0.0f, 0.0f);

                // 做普通攻击后续
                PostAttack();
            }
        }
    }
    // 消失
    /// <summary>
    /// 消失时的函数
    /// </summary>
    public virtual void Disappear()
    {
        // Besides hiding the actor, clears the target so the next TryToAppear selects one afresh,
        // turns off the ray effect and refills the vanished timer.
        m_Actor.Vanish();

        m_target = null;
        StopEffect();
        m_disappearTimer = m_disappearTime;

        // Only the Seal type removes the buffs it applied to players when it vanishes, and
        // DelMySendBuff does that only in network play.
        if (m_flashType == FlashType.Flash_Seal)
        {
           DelMySendBuff();
        }
    }
    /// <summary>
    /// 隐身停止效果
    /// </summary>
    public void StopEffect()
    {
        Equipment weapon = m_Actor.GetEquip(Actor.EquipEnum.Weapon);

        if (weapon is RayWeapon)
        {
            (weapon as RayWeapon).StopEffect();
        }
    }

    /// <summary>
    /// 删除自己施加给玩家的buff
    /// </summary>
    public void DelMySendBuff()
    {
        // Does nothing outside network play; otherwise asks each player actor to drop buffs sent
        // by this game object, iterating over an array copy of the actor list.
        if (Global.IsNetWork)
        {
            if (LevelInfo.Active)
            {
                Actor[] targetArry = LevelInfo.Active.m_currentCharActors.ToArray();
                if (targetArry != null )
                {
                    for (int i = 0; i < targetArry.Length; i++)
                    {
                        if (targetArry[i] != null)
                        {
                           targetArry[i].DelSomeBodySendBuff(this.gameObject);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 尝试出现
    /// </summary>
    public virtual void TryToAppear()
    {
        // The anchor is the target from SelectATarget or, when there is none, this enemy itself,
        // in which case the position stored in Start is used rather than its current position.
        GameObject target = SelectATarget();

        if (target == null)
        {
            target = gameObject;
        }

        Vector3 pos;

        if (target == gameObject)
        {
            pos = FlashPosition(m_lastPosition);
        }
        else
        {
            pos = FlashPosition(target.transform.position);
        }

        // The spot must be walkable on the pathfinding graph and free of characters and enemies;
        // otherwise nothing happens this frame and BaseAI tries again next frame with a new random
        // spot.
        bool walkable = AstarPath.IsPosNodeWalkable(pos);
        if (walkable)
        {
            CapsuleCollider col = GetComponent<CapsuleCollider>();
            float scale = transform.localScale.x;

            // point0 and point1 are the centres of the capsule's end spheres, scaled by the x
            // scale. Example: height 2, radius 0.5, center (0,1,0) and scale 1 give pos+(0,0.5,0)
            // and pos+(0,1.5,0).
            Vector3 point0 = pos + col.center * scale + Vector3.down * (col.height * scale - col.radius * scale * 2.0f) * 0.5f;
            Vector3 point1 = point0 + Vector3.up * (col.height * scale - col.radius * scale * 2.0f);

            // 确认目标位置没有被角色或敌人占着
            int mask = (1 << LayerMask.NameToLayer(Global.CHARACTER_TAG)) | (1 << LayerMask.NameToLayer(Global.ENEMY_TAG));
            bool occupied = Physics.CheckCapsule(point0, point1, col.radius * scale, mask);
            if (!occupied)
            {
                Appear(target, pos);
            }
        }
    }
    /// <summary>
    /// 出现
    /// </summary>
    /// <param name="target"></param>
    /// <param name="pos"></param>
    public virtual void Appear(GameObject target, Vector3 pos)
    {
        // 保证目标一定
        m_target = target;

        transform.position = pos;

        m_Actor.ActorState = Actor.State.Idle;
        // Snapshot read by the flee check in BaseAI, taken on each appearance.
        m_appearHp = m_Actor.Hitpoint;
        m_appearTimer = m_appearTime;
    }
    /// <summary>
    /// 选择目标
    /// </summary>
    /// <returns></returns>
    public virtual GameObject SelectATarget()
    {
        // When the network check says no change is needed the current target is kept, which may be
        // null after Disappear cleared it.
        if (!NetworkCheckEnemyNeedChangeTarget())
        {
            return m_target;
        }

        List<GameObject> targets = new List<GameObject>();

        switch (m_flashType)
        {
            // Picks uniformly among the valid enemy objects.
            case FlashType.Flash_Buff_Friendly:
                foreach (GameObject obj in LevelInfo.Active.m_currentEnemyObjects)
                {
                    if (Global.IsValidObject(obj))
                    {
                        targets.Add(obj);
                    }
                }
                if (targets.Count > 0)
                {
                    return targets[Random.Range(0, targets.Count)];
                }
                break;
            case FlashType.Flash_Heal:
                GameObject healTarget = null;
                foreach (GameObject obj in LevelInfo.Active.m_currentEnemyObjects)
                {
                    if (Global.IsLivingObject(obj))
                    {
                        // Keeps the living enemy with the largest lost-hp proportion; on ties the
                        // first in list order wins, and null is returned when none are alive.
                        if (healTarget == null || obj.GetComponent<Actor>().LostHpProportion() > healTarget.GetComponent<Actor>().LostHpProportion())
                        {
                            healTarget = obj;
                        }
                    }
                }
                return healTarget;
            // Both hostile types pick a random valid player.
            case FlashType.Flash_Seal:
            case FlashType.Flash_Life_Suck:
                // 拷贝一份,避免foreach中修改列表
                foreach (GameObject obj in LevelInfo.Active.m_currentCharObjects.ToArray())
                {
                    if (Global.IsValidObject(obj))
                    {
                        targets.Add(obj);
                    }
                }
                if (targets.Count > 0)
                {
                    return targets[Random.Range(0, targets.Count)];
                }
                break;
            default:
                break;
        }
        // Null here makes TryToAppear fall back to this enemy and the stored start position.
        return null;
    }
    /// <summary>
    /// 传送位置
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public virtual Vector3 FlashPosition(Vector3 pos)
    {
        // Each axis is offset by 30% to 50% of the attack radius, and one random index picks the
        // same side for x and z, so the result lands in a diagonal band on one of two opposite
        // corners around pos. Example: radius 10 gives offsets of 3 to 5 units; index 0 yields x
        // in [pos.x-5, pos.x-3] and z in [pos.z-5, pos.z-3]. The height is kept from pos.
        float minDistance = m_Actor.GetActorAttr(Attribute.AttributeEnum.AttackRadius) * 0.3f;
        float maxDistance = m_Actor.GetActorAttr(Attribute.AttributeEnum.AttackRadius) * 0.5f;
        float[] xArray = new float[2];
        float[] zArray = new float[2];
        xArray[0] = Random.Range(pos.x - maxDistance, pos.x - minDistance);
        xArray[1] = Random.Range(pos.x + minDistance, pos.x + maxDistance);
        zArray[0] = Random.Range(pos.z - maxDistance, pos.z - minDistance);
        zArray[1] = Random.Range(pos.z + minDistance, pos.z + maxDistance);

        int randomIndex = Random.Range(0, 2);

        return new Vector3(xArray[randomIndex], pos.y, zArray[randomIndex]);
    }

    /// <summary>
    /// 能否造成伤害
    /// </summary>
    /// <returns></returns>
    public bool CannotDamage()
    {
        // Returns true for every flash type except Flash_Life_Suck.
        return m_flashType != FlashType.Flash_Life_Suck;
    }

    /// <summary>
    /// 记录历史伤害
    /// </summary>
    /// <param name="target"></param>
    /// <param name="damage"></param>
    public void RecordHistoryDamage(GameObject target, float damage)
    {
        // Only Life_Suck keeps a tally; damage to the same target is summed so Die can return a
        // share of the total.
        if (m_flashType == FlashType.Flash_Life_Suck)
        {
            if (!m_damagedObjects.ContainsKey(target))
            {
                m_damagedObjects.Add(target, damage);
            }
            else
            {
                m_damagedObjects[target] += damage;
            }
        }
    }

    /// <summary>
    /// 死亡
    /// </summary>
    public override void Die()
    {
        base.Die();
        // Each recorded victim that still exists is healed by its accumulated damage times
        // m_returnLifeProportion through the OnApplyHeal message. Example: 40 total damage with
        // 0.5 heals 20.
        if (m_flashType == FlashType.Flash_Life_Suck)
        {
            foreach (GameObject o in m_damagedObjects.Keys)
            {
                if (o != null)
                {
                    o.SendMessage("OnApplyHeal", m_damagedObjects[o] * m_returnLifeProportion);
                }
            }
        }
        // 返还偷取的血量
        Equipment weapon = m_Actor.GetEquip(Actor.EquipEnum.Weapon);

        // Regardless of flash type, a ray weapon also returns what it leeched.
        if (weapon is RayWeapon)
        {
            (weapon as RayWeapon).LeechHpBack();
        }
    }

    /// <summary>
    /// Dizzy state from the previous BaseAI frame, used to detect the frame dizziness ends.
    /// </summary>
    private bool lastDizzy;

}
