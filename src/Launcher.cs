/*
 * Defines the shared attack cycle for launcher enemies as a state machine run by AiUpdate: lock a
 * target, move into attack radius, crouch, accumulate, hold direction, attack, rest while
 * exhausted, get up, then lock a target again. Assigning LaserState runs the new state's entry
 * action before storing it, and AiUpdate then does the per-frame work of the current state.
 * Subclasses supply StartAttack, UpdateAttack and UpdateEndAttack and may replace the crouch,
 * accumulate and look-direction steps. DamageAdjust returns a lower value, and may show a shield
 * effect, outside the charging and firing states.
 */
using UnityEngine;

public abstract class Launcher : Enemy
{
    public enum State
    {
        LockTarget,
        Move,
        Crouch,
        Accumulate,
        LockDirection,
        Attack,
        Exhausted,
        GetUp,
    }

    // controls
    public float m_lockDirectionTime = 2.0f;
    public float m_exhaustedTime = 5.0f;

    /// <summary>
    /// Set by StartAttack in subclasses and counted down in the Attack state; reaching zero moves
    /// to Exhausted.
    /// </summary>
    protected float m_attackTimer;
    float m_lockDirectionTimer;
    protected float m_exhaustedTimer;

    State m_state;

    public GameObject m_defenceShield;
    /// <summary>
    /// Time.time of the last shield spawn, used to keep spawns at least 0.5 s apart.
    /// </summary>
    public float m_shieldTime;

	protected string Animation_Crouch = "crouch";
	protected string Animation_Accumulate = "accumulate";
	protected string Animation_Exhausted = "after_attack_idle";
	protected string Animation_Get_Up = "get_up";

    public float m_moveDamageProportion = 0.25f; //移动时受伤伤害降低


    /// <summary>
    /// Setting always runs the entry action, even when the value equals the current state.
    /// </summary>
    public State LaserState
    {
        get
        {
            return m_state;
        }
        set
        {
            ChangeState(value);
        }
    }

    /// <summary>
    /// m_state is updated only after the entry action, so StartAttack or EndAttack called from here
    /// still see the previous state.
    /// </summary>
    void ChangeState(State state)
    {
        switch (state)
        {
            case State.LockTarget:
                {
                    if (!AnimationManager.IsPlaying(transform, Global.Animation_Idle))
                    {
                        AnimationManager.PlayAnimation(transform, Global.Animation_Idle, WrapMode.Loop);
                    }
                }
                break;
            case State.Move:
                {
                    m_Actor.SetActorStop(false);
                }
                break;
            case State.Crouch:
                {
                    m_Actor.SetActorStop(true);
                    AnimationManager.PlayAnimation(transform, Animation_Crouch);
                }
                break;
            case State.Accumulate:
                {
                    AnimationManager.PlayAnimation(transform, Animation_Accumulate);
                }
                break;
            case State.LockDirection:
                {
                    m_lockDirectionTimer = m_lockDirectionTime;
                }
                break;
            case State.Attack:
                {
                    StartAttack();
                }
                break;
            case State.Exhausted:
                {
                    EndAttack();
                    AnimationManager.PlayAnimation(transform, Animation_Exhausted, true, WrapMode.Loop);
                    m_exhaustedTimer = m_exhaustedTime;
                }
                break;
            case State.GetUp:
                {
                    AnimationManager.PlayAnimation(transform, Animation_Get_Up);
                }
                break;
        }

        m_state = state;
    }

    public abstract void StartAttack();
    public abstract void UpdateAttack();
    public virtual void EndAttack()
    {
        AnimationManager.PlayAnimation(transform, Global.Animation_Attack_End);
    }
    public abstract void UpdateEndAttack();

    public override void Start()
    {
        base.Start();

        LaserState = State.LockTarget;
    }

    /// <summary>
    /// Dead actors do nothing; non-boss actors holding a DIZZY buff run DoDizzy and skip the state
    /// machine that frame.
    /// </summary>
    public override void AiUpdate()
    {
        if (m_Actor.IsDead())
        {
            return;
        }

        // 【外部处理】眩晕状态
        if (!m_isBoss)
        {
            GameObject caster = null;
            float[] careParams = new float[Global.CARE_PARAM_NUM];
            // 眩晕buff严格人物状态
            if (m_Actor.BuffCare(Buff.BuffCareEnum.DIZZY, ref caster, ref careParams) != null)
            {
                DoDizzy();
                return;
            }
        }

        switch (m_state)
        {
            case State.LockTarget:
                if (Global.IsValidObject(m_target))
                {
                    LaserState = State.Move;
                }
                else
                {
                    m_target = InitTarget();
                }
                break;
            case State.Move:
                // The target is refreshed only every tenth frame, while the move position follows
                // the current target every frame.
                if ((Time.frameCount % 10) == 0)
                {
                    m_target = RefreshTarget();
                }

                if (m_target != null)
                {
                    m_Actor.TargetMovePosition = FindClosetPoint(m_target);
                    float attackRadius = m_Actor.GetActorAttr(Attribute.AttributeEnum.AttackRadius);
                    Vector3 deltaV = m_target.transform.position - m_Actor.LastPos;
                    // Squared distance against squared radius; e.g. radius 10 and a target 8 away
                    // give 64 ≤ 100, so the launcher crouches.
                    if (deltaV.sqrMagnitude <= attackRadius * attackRadius)
                    {
                        LaserState = State.Crouch;
                    }
                }
                break;
            case State.Crouch:
                UpdateCrouch();
                break;
            case State.Accumulate:
                UpdateAccumulate();
                // UpdateAccumulate may already have moved to GetUp, so LockDirection follows only
                // if still in Accumulate once its animation ends.
                if (m_state == State.Accumulate && !AnimationManager.IsPlaying(transform, Animation_Accumulate))
                {
                    LaserState = State.LockDirection;
                }
                break;
            case State.LockDirection:
                UpdateLookDirection();
                m_lockDirectionTimer -= Time.deltaTime;
                if (m_lockDirectionTimer <= 0)
                {
                    m_lockDirectionTimer = 0;
                    LaserState = State.Attack;
                }
                break;
            case State.Attack:
                UpdateAttack();
                m_attackTimer -= Time.deltaTime;
                if (m_attackTimer <= 0)
                {
                    m_attackTimer = 0;
                    LaserState = State.Exhausted;
                }
                break;
            case State.Exhausted:
                UpdateEndAttack();
                break;
            case State.GetUp:
                if (!AnimationManager.IsPlaying(transform, Animation_Get_Up))
                {
                    LaserState = State.LockTarget;
                }
                break;
        }
    }

    /// <summary>
    /// Faces the target until the crouch animation ends, then starts accumulating; with no target
    /// it moves on at once.
    /// </summary>
    public virtual void UpdateCrouch()
    {
        if (m_target)
        {
            transform.rotation = Quaternion.LookRotation(m_target.transform.position - m_Actor.LastPos);
            if (!AnimationManager.IsPlaying(transform, Animation_Crouch))
            {
                LaserState = State.Accumulate;
            }
        }
        else
        {
            LaserState = State.Accumulate;
        }
    }

    /// <summary>
    /// Losing the target while accumulating abandons the attack and goes to GetUp.
    /// </summary>
    public virtual void UpdateAccumulate()
    {
        if (m_target)
        {
            transform.rotation = Quaternion.LookRotation(m_target.transform.position - m_Actor.LastPos);
        }
        else
        {
            LaserState = State.GetUp;
        }
    }

    public virtual void UpdateLookDirection()
    {
        if (m_target)
        {
        }
    }

    public override void BaseAI(GameObject selectTarget, Vector3 selectPoint)
    {
    }

    public override void UpdateAttack(Weapon weapon, GameObject target)
    {
    }

    protected override void CreateWeapon()
    {
    }

    /// <summary>
    /// Returns m_moveDamageProportion, default 0.25, in LockTarget, Move, Crouch and GetUp and 1
    /// otherwise; in those states a shield effect is also spawned at the actor's position no more
    /// than once per 0.5 s.
    /// </summary>
    public override float DamageAdjust()
    {
        if ((m_state == State.LockTarget) || (m_state == State.Move) || (m_state == State.Crouch) || (m_state == State.GetUp))
        {
            if(m_defenceShield)
            {
                float deltaTime = Time.time - m_shieldTime;
                if (deltaTime > 0.5f)
                {
                    Instantiate(m_defenceShield, m_Actor.LastPos, Quaternion.identity);
                    m_shieldTime = Time.time;
                }
            }

            return m_moveDamageProportion;
        }

        return 1.0f;
    }
}
