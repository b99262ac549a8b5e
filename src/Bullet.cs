/*
 * Moves a projectile every frame, detects what it hits, and applies damage, buffs and explosion
 * effects. A spawner sets it up through SetOwner, SetDamage, SetBulletBuff and one of SetPosition,
 * SetTarget or SetDirection. Which of m_riseTime, m_position, m_direction, m_target and
 * m_targetLastPos ends up set picks the movement mode that BulletUpdate runs from LateUpdate. A
 * hit goes through Explode, which spawns effects, may start Destroy and then calls DoDamage.
 * Destroy hides the bullet and later calls DestroyImmediately, which either destroys an ownerless
 * bullet or resets an owned one with ClearBullet and deactivates it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Bullet : MonoBehaviour
{
    protected GameObject m_target;
    /// <summary>
    /// Last known point on the target; INVALID_POS means none. In homing mode it is the closest
    /// point on the target's bounds. Once the target is no longer valid, the bullet flies to this
    /// point and explodes there.
    /// </summary>
    protected Vector3 m_targetLastPos;
    /// <summary>
    /// When m_riseTime is above zero, the bullet first flies along m_direction for m_riseTime
    /// seconds. It then hovers for m_suspendTime seconds and finally dives at m_position.
    /// </summary>
    protected float m_riseTime;
    protected float m_riseTimer;
    protected float m_suspendTimer;
    public GameObject m_aimEffect;
    private GameObject m_aimObject;
    protected float m_bulletExtraSpeed;
    [HideInInspector]
    public GameObject m_weaponSendBuff;
    public GameObject m_weaponStunBuff;
    public GameObject m_weaponPoisonBuff;
    public GameObject m_weaponLifeRestoreBuff;
	public GameObject m_weaponFreezeBuff;
    [HideInInspector]
    public float m_ownerHitRate;
    public bool isNeedAddForce;

    protected GameObject m_owner;
    protected int m_ownerOrbIndex;
    protected string m_ownerTag;
    protected float m_damage;
    protected float m_criticalRate;
    protected float m_criticalDamage;
    /// <summary>
    /// Chance from 0 to 1 that a hit leaves the bullet flying. At 0, the first hit always ends the
    /// bullet.
    /// </summary>
    protected float m_pierceRate;

    /// <summary>
    /// Counts BulletUpdate calls, including those made while destroying. It is used to run the
    /// underground check on every third call.
    /// </summary>
    private int aiFrameCount;
    /// <summary>
    /// Position at the start of the current update. Collision checks, hurt effects and explosion
    /// placement all use it, so they lag one move behind the transform.
    /// </summary>
    protected Vector3 m_lastPos;

    /// <summary>
    /// INVALID_POS marks a direction or position that has not been set, and BulletUpdate uses this
    /// to choose a mode.
    /// </summary>
    protected Vector3 m_direction = Actor.INVALID_POS;
    protected Vector3 m_position = Actor.INVALID_POS;
    protected float m_suspendTime = 3.0f;
    public float m_bulletSpeed = 1.0f;
    public float m_bulletRotatSpeed = 1f;
    /// <summary>
    /// Stays -1 until SetPosition or SetTarget sets it. It is passed to CheckSphere and compared
    /// with the hit object's layer in Explode.
    /// </summary>
    protected int m_targetLayer = -1;
    //子弹尾带的BUFF
    protected List<GameObject> m_skillSendBuff = new List<GameObject>();
    public float m_collideRadius = 1.0f;
    /// <summary>
    /// Objects already damaged by this bullet while it kept flying. Later hits skip them, so each
    /// pierced object is damaged only once.
    /// </summary>
    protected List<GameObject> m_piercedGameObject = new List<GameObject>();
    /// <summary>
    /// Acceleration per second that is added to m_currentSpeedVector. A nonzero value selects the
    /// ballistic mode in BulletUpdate.
    /// </summary>
    private Vector3 m_speedAdjustVector = Vector3.zero;

    public GameObject m_explosion;
    public GameObject m_explosionNvidia;
    [HideInInspector]
    public GameObject m_explosionSelectEffect;
    /// <summary>
    /// Explosion effects spawned by this bullet. Destroy waits for their longest animation, and
    /// DestroyImmediately removes them when the bullet has no owner.
    /// </summary>
    private List<GameObject> m_explosionObject = new List<GameObject>();

    /// <summary>
    /// Seconds between homing corrections in straight-flight mode; infinity turns homing off.
    /// </summary>
    public float m_retargetInterval = float.PositiveInfinity;
    /// <summary>
    /// Maximum degrees the direction may turn in one homing correction.
    /// </summary>
    public float m_maxDirectionChangeAngle = 20.0f;
    private Vector3 m_currentSpeedVector;
    /// <summary>
    /// Lifetime in seconds; infinity means the bullet never expires. m_curLifeTime counts down from
    /// it, is reloaded in Start and ClearBullet, and can be shortened by DelayExplode.
    /// </summary>
    public float m_lifeTime = float.PositiveInfinity;
    private float m_curLifeTime = float.PositiveInfinity;
    /// <summary>
    /// Set when a ballistic bullet touches the background. It stops moving while its delayed
    /// explosion is pending.
    /// </summary>
    private bool m_bulletStay = false;
    private float m_retargetTimer;
    public bool IsNeedCheckMaxDistanceForChracter = true;
    public GameObject m_auraPrefab;
    /// <summary>
    /// True from Destroy until ClearBullet. While it is set, BulletUpdate only counts frames.
    /// </summary>
    private bool m_isDestroying = false;

    //正常子弹朝向错误则使用这个修正
    public bool isNeddMoveRotatFix = false;

    public bool isNeedFixRotation_1 = false;
    //move方法，使用rotate控制朝向 新制作使用这个
    public bool isNeedRotateFixNew = false;


    /// <summary>
    /// Seconds a ballistic bullet waits after touching the ground before exploding; 0 explodes at
    /// once.
    /// </summary>
    public float m_delayExplodeTime = 0;

    /// <summary>
    /// Base speed plus extra speed, for example 8 + 2 = 10. Every movement method uses it, and so
    /// do the suspend-time and launch-velocity calculations.
    /// </summary>
    public float BulletSpeed
    {
        get { return m_bulletSpeed + m_bulletExtraSpeed; }
    }

    public float ExtraBulletSpeed
    {
        get { return m_bulletExtraSpeed; }
        set { m_bulletExtraSpeed = value; }
    }

    public bool IsDestroying
    {
        get { return m_isDestroying; }
    }

    /// <summary>
    /// Running in LateUpdate and returning while paused freezes every bullet timer and movement
    /// during a pause.
    /// </summary>
    void LateUpdate()
    {
        if (LevelInfo.GAME_PAUSE)
        {
            return;
        }

        BulletUpdate();
    }

    void Start()
    {
        m_curLifeTime = m_lifeTime;
        m_explosionSelectEffect = m_explosion;
        m_explosionSelectEffect = m_explosionNvidia;
    }

    /// <summary>
    /// Returns the bullet to the unconfigured state so it can be set up again after
    /// DestroyImmediately deactivates it. It re-enables the renderers and emitters that Destroy
    /// turned off. Owner, buff prefabs, target layer and speed adjustment are not reset here.
    /// </summary>
    public void ClearBullet()
    {
        m_riseTime = 0;
        m_riseTimer = 0;
        m_suspendTimer = 0;
        m_position = Actor.INVALID_POS;
        m_direction = Actor.INVALID_POS;
        m_targetLastPos = Actor.INVALID_POS;
        m_target = null;
        m_isDestroying = false;
        m_curLifeTime = m_lifeTime;
        m_bulletStay = false;
        m_criticalRate = 0;
        m_criticalDamage = 0;
        m_pierceRate = 0;
        m_damage = 0;
        m_piercedGameObject.Clear();

        if (m_aimObject)
        {
            m_aimObject.SetActiveRecursively(false);
        }

        MeshRenderer[] renderers = gameObject.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer renderer in renderers)
        {
            if (renderer != null)
            {
                renderer.enabled = true;
            }
        }
        SkinnedMeshRenderer[] skinRenderers = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (SkinnedMeshRenderer renderer in skinRenderers)
        {
            if (renderer != null)
            {
                renderer.enabled = true;
            }
        }
        ParticleEmitter[] emitters = gameObject.GetComponentsInChildren<ParticleEmitter>();
        foreach (ParticleEmitter emitter in emitters)
        {
            if (emitter != null)
            {
                // Leftover particles are cleared before emission restarts, so no trail from the
                // previous flight shows.
                emitter.ClearParticles();
                emitter.emit = true;
            }
        }
    }

    /// <summary>
    /// Picks one mode per frame in fixed priority. The order is rise/suspend/dive when m_riseTime
    /// &gt; 0, then fly to m_position, then fly along m_direction (ballistic or straight), then
    /// home on a valid m_target, then fly to m_targetLastPos. With none of these set, the bullet is
    /// removed. Lifetime, underground and black-hole checks run first, and the character-distance
    /// check runs last.
    /// </summary>
    public virtual void BulletUpdate()
    {
        aiFrameCount++;

        if (m_isDestroying)
        {
            return;
        }

        if (m_curLifeTime != float.PositiveInfinity)
        {
            m_curLifeTime -= Time.deltaTime;
            if (m_curLifeTime <= 0)
            {
                m_curLifeTime = 0;
                // Explode with no hit object only spawns effects and starts Destroy; DoDamage then
                // gets null and damages nothing.
                Explode(null, true);
                return;
            }
        }

        m_lastPos = base.transform.position;
        //添加一个处于地面以下的检测
        bool needDestory = false;
        //每3帧检测一次，性能问题
        if (aiFrameCount%3 == 0 && !AstarPath.IsPosNodeWalkable(m_lastPos) && LevelInfo.Active != null && LevelInfo.Active.IsInWalls(m_lastPos))
        {//isInWalls 用A*的寻路系统来判断，在寻路系统内才判断
            // Both tests must agree: the A* node under the bullet must be unwalkable, and
            // IsInWalls must report the point as inside walls.
            needDestory = true;
        }

        //黑洞摧毁子弹
        if (LevelInfo.Active != null && LevelInfo.Active.ActiveBlackHole != null)
        {
            //不要黑洞附近的玩家死亡
            if (m_owner == null || m_owner.GetComponent<Actor>() == null || !Global.IsCharacterActor(m_owner.GetComponent<Actor>().m_characterType))
            {
                float range = LevelInfo.Active.ActiveBlackHole.m_checkRaiuds;
                // Squared distances avoid a square root; a radius of 4 means a squared distance of
                // at most 16.
                if ((m_lastPos - LevelInfo.Active.ActiveBlackHole.transform.position).sqrMagnitude <= range * range)
                {
                    needDestory = true;
                }
            }
        }

        if (needDestory)
        {
            Explode(null, true);
            return;
        }

        if (m_riseTime > 0)
        {
            if (m_riseTimer < m_riseTime)
            {
                m_riseTimer += Time.deltaTime;
                // When the rise ends, the aim effect is placed at m_position, or reused if it
                // already exists, to mark where the dive will land.
                if (m_riseTimer >= m_riseTime)
                {
                    m_riseTimer = m_riseTime;

                    if (m_aimEffect)
                    {
                        if (m_aimObject)
                        {
                            m_aimObject.transform.position = m_position;
                            m_aimObject.transform.rotation = Quaternion.identity;
                            m_aimObject.SetActiveRecursively(true);
                        }
                        else
                        {
                            m_aimObject = (GameObject)Instantiate(m_aimEffect, m_position, Quaternion.identity);
                        }
                    }
                }
                MoveAlong(m_direction);
                base.transform.rotation = Quaternion.LookRotation(m_direction);
                m_lastPos = base.transform.position;
            }
            else if (m_suspendTimer < m_suspendTime)
            {
                m_suspendTimer += Time.deltaTime;
                if (m_suspendTimer >= m_suspendTime)
                {
                    m_suspendTimer = m_suspendTime;
                }
            }
            else
            {
                // Dive phase: the bullet faces m_position and moves forward, and the hit checks
                // use the position after this move.
                base.transform.LookAt(m_position);
                MoveAlong(transform.forward);
                m_lastPos = base.transform.position;

                if (LevelInfo.Active)
                {
                    GameObject hitObj = LevelInfo.Active.CheckSphere(m_lastPos, m_collideRadius, m_targetLayer);
                    bool hitWall = LevelInfo.Active.IsCollideBackGound(m_lastPos);

                    // An object hit is checked before a wall hit, so a bullet touching both
                    // damages the object.
                    if (hitObj)
                    {
                        Explode(hitObj, true);
                        return;
                    }

                    if (hitWall)
                    {
                        Explode(null, true);
                        return;
                    }
                }
            }
        }
        else if (m_position != Actor.INVALID_POS)
        {
            // Flying to a fixed point: the hit test uses the position from before this frame's
            // move. m_position.y was set to half the collide radius in SetPosition.
            if (LevelInfo.Active)
            {
                GameObject hitObj = LevelInfo.Active.CheckSphere(m_lastPos, m_collideRadius, m_targetLayer);
                bool hitWall = LevelInfo.Active.IsCollideBackGound(m_lastPos);

                if (hitObj)
                {
                    Explode(hitObj, true);
                    return;
                }

                if (hitWall)
                {
                    Explode(null, true);
                    return;
                }
            }
            MoveTowards(m_position);
        }
        else if (m_direction != Actor.INVALID_POS)
        {
            if (m_speedAdjustVector != Vector3.zero)
            {
                if (LevelInfo.Active)
                {
                    GameObject hitObj = LevelInfo.Active.CheckSphere(m_lastPos, m_collideRadius, m_targetLayer);
                    if (hitObj)
                    {
                        if (m_pierceRate == 0.0f)
                        {
                            Explode(hitObj, true);
                            return;
                        }
                        else if (!m_piercedGameObject.Contains(hitObj))
                        {
                            // A pierce roll keeps the bullet alive when Random < m_pierceRate.
                            // With a rate of 0.3, a roll of 0.5 destroys it, while a roll of 0.2
                            // keeps it flying and records hitObj as pierced. There is no return,
                            // so the bullet still moves this frame.
                            Explode(hitObj, UnityEngine.Random.Range(0.0f, 1.0f) >= m_pierceRate);
                        }
                    }
                    else if (!m_bulletStay && LevelInfo.Active.IsCollideBackGound(m_lastPos))
                    {
                        m_bulletStay = true;
                        DelayExplode();
                    }
                }

                if (!m_bulletStay)
                {
                    // Simple Euler step: velocity gains acceleration × dt, then position gains
                    // velocity × dt. With an adjustment of (0, -10, 0) and dt 0.1, the vertical
                    // speed drops by 1 each frame.
                    m_currentSpeedVector = m_currentSpeedVector + m_speedAdjustVector * Time.deltaTime;
                    transform.Translate(m_currentSpeedVector * Time.deltaTime, Space.World);
                }
            }
            else
            {
                // Straight flight: only a living Actor stops the bullet, so dead actors and
                // non-actor objects on the target layer are passed through. This mode has no wall
                // check.
                if (LevelInfo.Active)
                {
                    GameObject hitObj = LevelInfo.Active.CheckSphere(m_lastPos, m_collideRadius, m_targetLayer);
                    if (hitObj)
                    {
                        Actor hitActor = hitObj.GetComponent<Actor>();
                        if (hitActor && !hitActor.IsDead())
                        {
                            if (m_pierceRate == 0.0f)
                            {
                                Explode(hitObj, true);
                                return;
                            }
                            else if (!m_piercedGameObject.Contains(hitObj))
                            {
                                Explode(hitObj, UnityEngine.Random.Range(0.0f, 1.0f) >= m_pierceRate);
                            }
                        }
                    }
                }

                if (Global.IsValidObject(m_target) && m_retargetInterval != float.PositiveInfinity)
                {
                    m_retargetTimer += Time.deltaTime;
                    if (m_retargetTimer >= m_retargetInterval)
                    {
                        // Subtracting the interval instead of zeroing keeps leftover time, so
                        // corrections stay on schedule.
                        m_retargetTimer -= m_retargetInterval;
                        Vector3 targetPos = m_target.collider.bounds.center;
                        Vector3 directionToTarget = targetPos - m_lastPos;
                        directionToTarget = directionToTarget.normalized;
                        float retargetAngle = Vector3.Angle(m_direction, directionToTarget);
                        if (retargetAngle > m_maxDirectionChangeAngle)
                        {
                            // The turn is limited by slerping only part of the way. For a 60° gap
                            // and a 20° limit, the fraction is 20/60 = 1/3, so the direction turns
                            // 20°.
                            m_direction = Vector3.Slerp(m_direction, directionToTarget, m_maxDirectionChangeAngle / retargetAngle);
                        }
                        else
                        {
                            m_direction = directionToTarget;
                        }
                        if (m_lastPos.y < targetPos.y)
                        {
                            // When the bullet is below the target, the vertical part is dropped so
                            // the bullet does not climb. MoveAlong normalizes the resulting
                            // vector.
                            m_direction.y = 0;
                        }
                    }
                }

                MoveAlong(m_direction);

                if (LevelInfo.Active)
                {
                    // The bullet is removed once the pre-move position leaves the level's XZ
                    // bounds.
                    if (m_lastPos.x < LevelInfo.Active.BoundMinX
                        || m_lastPos.x > LevelInfo.Active.BoundMaxX
                        || m_lastPos.z < LevelInfo.Active.BoundMinZ
                        || m_lastPos.z > LevelInfo.Active.BoundMaxZ)
                    {
                        DestroyImmediately();
                    }
                }
            }
        }
        else if (Global.IsValidObject(m_target))
        {
            // The closest bounds point is used for the hit test, while steering aims at the bounds
            // centre.
            m_targetLastPos = m_target.collider.ClosestPointOnBounds(m_lastPos);
            MoveTowards(m_target.collider.bounds.center);
            float distance = (m_lastPos - m_targetLastPos).sqrMagnitude;
            // The second test catches overshoot. If the vectors from the target point to the old
            // and new positions differ by more than 90°, the bullet crossed past the point this
            // frame. For example, 1 unit in front followed by 1 unit behind gives 180°, which
            // counts as a hit even if no frame was inside the radius.
            if (distance <= m_collideRadius * m_collideRadius
                || Vector3.Angle(m_lastPos - m_targetLastPos, base.transform.position - m_targetLastPos) > 90)
            {
                if (m_pierceRate == 0.0f)
                {
                    Explode(m_target, true);
                    return;
                }
                else if (!m_piercedGameObject.Contains(m_target))
                {
                    Explode(m_target, UnityEngine.Random.Range(0.0f, 1.0f) >= m_pierceRate);
                }
            }
        }
        else if (m_targetLastPos != Actor.INVALID_POS)
        {
            Vector3 targetPos = m_targetLastPos;
            // Arrival is tested without Y, so only the X and Z separation counts. A squared
            // distance under 0.25 means within 0.5 units.
            targetPos.y = 0;
            Vector3 currentPos = m_lastPos;
            currentPos.y = 0;

            if ((targetPos - currentPos).sqrMagnitude < 0.25f)
            {
                Explode(null, true);
                Destroy();
            }
            else
            {
                MoveTowards(m_targetLastPos);
            }
        }
        else
        {
            // No mode was configured, or the target was lost without a stored point, so the bullet
            // is removed at once.
            DestroyImmediately();
        }

        if (Application.loadedLevelName != Global.ShopSceneName)
        {
            CheckAwayCharacter();
        }
    }

    /// <summary>
    /// Finds the nearest character by squared distance and keeps its real distance. If that
    /// distance exceeds 15 units, the bullet is removed. With no characters the distance stays
    /// 1000, which also removes the bullet. m_currentCharActors is read with the same index as
    /// m_currentCharObjects, so the two lists must stay aligned.
    /// </summary>
    private void CheckAwayCharacter()
    {
        if (IsNeedCheckMaxDistanceForChracter)
        {
            float distance = 1000.0f;
            float maxDistanceSquare = 15.0f;
            if (LevelInfo.Active != null)
            {
                for (int i = 0; i < LevelInfo.Active.m_currentCharObjects.Count; ++i)
                {
                    GameObject obj = LevelInfo.Active.m_currentCharObjects[i];
                    if (obj != null)
                    {
                        Actor chActor = LevelInfo.Active.m_currentCharActors[i];
                        float cDis = (chActor.LastPos - m_lastPos).sqrMagnitude;
                        if (cDis < distance * distance)
                        {
                            distance = Mathf.Sqrt(cDis);
                        }
                    }
                }
            }
            //超过15m销毁自己
            if (distance > maxDistanceSquare)
            {
                DestroyImmediately();
            }
        }
    }

    public virtual void DoDamage(float damage, GameObject hitObj, bool pierce = false)
    {
        if (hitObj)
        {
            // Only hits that did not destroy the bullet are recorded, and a duplicate entry is
            // never added.
            if (pierce && !m_piercedGameObject.Contains(hitObj))
            {
                m_piercedGameObject.Add(hitObj);
            }

            Buff.AddBuffViaWeapon(m_weaponSendBuff, m_owner, hitObj);
            Buff.AddBuffViaWeapon(m_weaponStunBuff, m_owner, hitObj);
            Buff.AddBuffViaWeapon(m_weaponPoisonBuff, m_owner, hitObj);
            // The life-restore buff goes to the owner, not to the hit object.
            Buff.AddBuffViaWeapon(m_weaponLifeRestoreBuff, m_owner, m_owner);
            Buff.AddBuffViaWeapon(m_weaponFreezeBuff, m_owner, hitObj);

            foreach (GameObject skillBuff in m_skillSendBuff)
            {
                Buff.AddBuff(skillBuff, m_owner, hitObj);
            }

            hitObj.SendMessage("PlayHurtEffect", m_lastPos);

            if (m_owner)
            {
                hitObj.SendMessage("SetAttacker", m_owner);
            }

            bool isCritDamage = false;
            // Critical damage is applied first, then the target's OnApplyDamage adjusts the result
            // using the owner's hit rate.
            damage = Global.CalculateUltimateDamage(damage, m_criticalRate, m_criticalDamage, out isCritDamage);
            Actor actor = hitObj.GetComponent<Actor>();
            if (actor)
            {
                damage = actor.OnApplyDamage(damage, m_ownerHitRate);
                if (!Global.IsCharacterActor(actor.m_characterType))
                {
                    // Numbers appear only on non-character targets and only when the rounded
                    // damage is positive. For example, 12.4 shows as 12, while 0.4 rounds to 0 and
                    // shows nothing.
                    int intDamage = Mathf.RoundToInt(damage);
                    if (intDamage > 0)
                    {
                        // Colour rule: yellow for a critical hit, light blue when the owner is
                        // missing or is not a character actor, and white for a character owner.
                        if (isCritDamage)
                        {
                            LevelInfo.Active.PlayCriticalDamageNumber(actor, intDamage.ToString(), UIShop.MenuColorYellow, m_ownerOrbIndex);
                        }
                        else if (m_owner == null || m_owner.GetComponent<Actor>() == null || !Global.IsCharacterActor(m_owner.GetComponent<Actor>().m_characterType))
                        {
                            LevelInfo.Active.PlayCriticalDamageNumber(actor, intDamage.ToString(), UIShop.MenuColorLightBlue, m_ownerOrbIndex);
                        }
                        else
                        {
                            LevelInfo.Active.PlayCriticalDamageNumber(actor, intDamage.ToString(), UIShop.MenuColorWhite, m_ownerOrbIndex);
                        }
                    }
                }
            }
        }

        // This part runs even when hitObj is null, so any explosion from a character-owned bullet
        // can start the attack tutorial.
        if (TutorialManager.Active != null && m_owner != null && m_owner.tag == Global.CHARACTER_TAG)
        {
            TutorialManager.Active.StartTutorial(TutorialManager.TutorialIndex.Tutorial_Attack);
        }
    }

    public void SetPosition(Vector3 position, int layer)
    {
        SetPosition(position, layer, 0.0f, 0.0f);
    }

    /// <summary>
    /// The target height is forced to half the collide radius. The suspend time is reduced by the
    /// time needed to fall the camera's height at bullet speed and is clamped at 0. For example, a
    /// suspend of 3, camera height 20 and speed 10 give 3 − 2 = 1.
    /// </summary>
    public void SetPosition(Vector3 position, int layer, float riseTime, float suspendTime)
    {
        position.y = m_collideRadius * 0.5f;
        m_position = position;
        m_targetLayer = layer;
        m_riseTime = riseTime;
        m_suspendTime = suspendTime - Camera.main.transform.position.y / BulletSpeed;
        if (m_suspendTime < 0)
        {
            m_suspendTime = 0;
        }
    }

    public void SetTarget(GameObject target)
    {
        // Adopting the target's layer makes CheckSphere and Explode treat that layer as hittable.
        // Storing its position lets the bullet still reach that point if the target goes invalid.
        m_target = target;
        if (m_target)
        {
            m_targetLayer = m_target.layer;
            m_targetLastPos = target.transform.position;
        }
    }

    public void SetDirection(Vector3 direction, GameObject target, float pierceRate)
    {
        SetDirection(direction, target, pierceRate, Vector3.zero);
    }

    public void SetDirection(Vector3 direction, GameObject target, float pierceRate, Vector3 speedAdjust)
    {
        SetTarget(target);
        // Clearing m_targetLastPos right after SetTarget means losing the target in direction mode
        // does not switch to the fly-to-last-point mode. m_position must still be INVALID_POS,
        // because that mode takes priority.
        m_targetLastPos = Actor.INVALID_POS;
        this.m_direction = direction;
        m_pierceRate = pierceRate;
        m_speedAdjustVector = speedAdjust;
        if (speedAdjust != Vector3.zero)
        {
            m_currentSpeedVector = direction * BulletSpeed;
            //目标点的坐标
            Vector3 start = base.transform.position; //初始点
            // The landing time solves start.y + vy·t − c·t²/2 = 0 for the later root, where c is
            // the downward acceleration. For start.y 5, vy 0 and c 10, this gives t = sqrt(1) = 1,
            // and the landing point is the start XZ plus the horizontal velocity × 1.
            float c = -speedAdjust.y;
            float t = (m_currentSpeedVector.y / c) + Mathf.Sqrt((2 * start.y / c) + (m_currentSpeedVector.y * m_currentSpeedVector.y / (c * c)));
            Vector3 end = new Vector3(start.x, 0, start.z) + new Vector3(m_currentSpeedVector.x, 0, m_currentSpeedVector.z) * t;

            // The aim effect marks the predicted landing point on the ground.
            if (m_aimEffect)
            {
                if (m_aimObject)
                {
                    m_aimObject.transform.position = end;
                    m_aimObject.transform.rotation = Quaternion.identity;
                    m_aimObject.SetActiveRecursively(true);
                }
                else
                {
                    m_aimObject = (GameObject)Instantiate(m_aimEffect, end, Quaternion.identity);
                }
            }
        }
    }

    public void SetDamage(float damage, float criticalRate = 0, float criticalDamage = 0)
    {
        m_damage = damage;
        m_criticalRate = criticalRate;
        m_criticalDamage = criticalDamage;
    }

    public void SetOwner(GameObject owner, int orb = -1)
    {
        m_owner = owner;
        m_ownerOrbIndex = orb;

        m_ownerHitRate = 0;
        // Skill buffs are rebuilt from scratch, so buffs from a previous owner do not carry over.
        m_skillSendBuff.Clear();

        if (m_owner)
        {
            m_ownerTag = m_owner.tag;

            Actor ownerActor = m_owner.GetComponent<Actor>();
            if (ownerActor)
            {
                m_ownerHitRate = ownerActor.GetActorAttr(Attribute.AttributeEnum.HitRate);

                //增加本身的皮肤技能的buff效果
                for (int i = 0; i < ownerActor.GetSkillNum(true); i++)
                {
                    Skill skill = ownerActor.GetSkill(i);
                    // Only SelfBuffWithHitBuffSkill skills with a hit-buff prefab and an active
                    // buff add their prefab to every hit.
                    if (skill != null && skill is SelfBuffWithHitBuffSkill)
                    {
                        GameObject m_buffPrefabByHit = (skill as SelfBuffWithHitBuffSkill).m_buffPrefabByHit;
                        if (m_buffPrefabByHit != null)
                        {
                            if ((skill as SelfBuffWithHitBuffSkill).BuffExist)
                            {
                                m_skillSendBuff.Add(m_buffPrefabByHit);
                            }
                        }
                    }
                }
            }
        }
    }

    public void SetBulletBuff(GameObject buffPrefab, float stunRate, float poisonRate, float lifeRestoreRate, float freezeRate)
    {
        m_weaponSendBuff = buffPrefab;

        // Each effect is rolled once here, so the rate is a chance per bullet, not per hit. A stun
        // rate of 0.25 means about one bullet in four stuns every object it damages.
        if (UnityEngine.Random.Range(0.0f, 1.0f) < stunRate)
        {
            m_weaponStunBuff = (GameObject)Resources.Load("Buff/DizzyStun");
        }
        else
        {
            m_weaponStunBuff = null;
        }

        if (UnityEngine.Random.Range(0.0f, 1.0f) < poisonRate)
        {
            m_weaponPoisonBuff = (GameObject)Resources.Load("Buff/Poison");
        }
        else
        {
            m_weaponPoisonBuff = null;
        }

        if (UnityEngine.Random.Range(0.0f, 1.0f) < lifeRestoreRate)
        {
            m_weaponLifeRestoreBuff = (GameObject)Resources.Load("Buff/LifeRestore");
        }
        else
        {
            m_weaponLifeRestoreBuff = null;
        }

        if (UnityEngine.Random.Range(0.0f, 1.0f) < freezeRate)
        {
            m_weaponFreezeBuff = (GameObject)Resources.Load("Buff/DizzyFrozen");
        }
        else
        {
            m_weaponFreezeBuff = null;
        }
    }

    public void MoveTowards(Vector3 position)
    {
        // If position equals m_lastPos, the normalized direction is zero and the bullet does not
        // move.
        Vector3 direction = (position - m_lastPos).normalized;
        transform.LookAt(position);

        Vector3 realDirection = direction;
        // realDirection equals direction, so the dot is 1 for any nonzero direction and the speed
        // is simply BulletSpeed.
        float dot = Vector3.Dot(realDirection, direction);
        dot = Mathf.Clamp01(dot);
        float speedMod = BulletSpeed;
        direction = realDirection * speedMod * dot * dot;
        transform.Translate(direction * Time.deltaTime, Space.World);
    }

    public void MoveAlong(Vector3 direction)
    {
        // Only yaw is turned toward the flattened direction, by a slerp step of m_bulletRotatSpeed
        // × dt. Movement follows the flattened direction.
        if (isNeddMoveRotatFix)
        {//正常子弹
            //先调整到这个方向
            direction.y = 0.0f;
            direction = direction.normalized;
            Vector3 thisDirec = transform.TransformDirection(Vector3.forward);
            float thisrealDot = Vector3.Dot(thisDirec, direction);
            if (thisrealDot < 1.0f)
            {
                Quaternion thislookDir = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(direction), m_bulletRotatSpeed * Time.deltaTime);
                transform.eulerAngles = new Vector3(transform.eulerAngles.x, thislookDir.eulerAngles.y, transform.eulerAngles.z);
            }
        }
        else if (isNeedRotateFixNew)
        {//全部使用rotate，修正炸弹偏左问题
            // The slerped angles are added onto the current Euler angles rather than assigned.
            direction = direction.normalized;
            Vector3 thisDirec = transform.TransformDirection(Vector3.forward);
            float thisrealDot = Vector3.Dot(thisDirec, direction);
            if (thisrealDot < 1.0f)
            {
                Quaternion thislookDir = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(direction), m_bulletRotatSpeed * Time.deltaTime);
                transform.eulerAngles = new Vector3(transform.eulerAngles.x + thislookDir.eulerAngles.x, thislookDir.eulerAngles.y + transform.eulerAngles.y, thislookDir.eulerAngles.z + transform.eulerAngles.z);
            }
        }
        else if (direction.sqrMagnitude != 1.0f)
        {
            direction = direction.normalized;
        }

        transform.Translate(direction * Time.deltaTime * BulletSpeed, Space.World);
    }

    public virtual void DelayExplode()
    {
        if (m_delayExplodeTime > 0)
        {
            // The remaining life is only ever shortened; a bullet already due to expire sooner
            // keeps its shorter time.
            if (m_curLifeTime > m_delayExplodeTime)
            {
                m_curLifeTime = m_delayExplodeTime;
            }
        }
        else
        {
            Explode(null, true);
        }
    }

    public virtual void Explode(GameObject hitObj, bool destroy = true)
    {
        Vector3 pos = m_lastPos;
        if (m_explosionSelectEffect)
        {
			// Outside the shop scene, effects spawned below ground are lifted to height 0.
			if (Application.loadedLevelName != Global.ShopSceneName && pos.y < 0)
			{
				pos.y = 0;
			}
            m_explosionObject.Add((GameObject)Instantiate(m_explosionSelectEffect, pos, Quaternion.identity));
        }

        //子弹只有一次爆炸和伤害，且只能有障碍物和各方单位中的一个发生
        if (destroy)
        {
            //为防止摄像机上升导致囚笼爆炸光环显示不全，爆炸使用掉落之地
            if (m_auraPrefab)
            {
                // The aura is placed at ground height 0.1 below the impact, with the bullet's
                // owner as its owner.
                GameObject aura = (GameObject)Instantiate(m_auraPrefab, new Vector3(pos.x, 0.1f, pos.z), Quaternion.identity);
                Aura auraScript = aura.GetComponent<Aura>();
                auraScript.Owner = m_owner;
            }

            Destroy();
        }

        if (hitObj)
        {
            // Only objects on the target layer take damage. Any other hit calls DoDamage with
            // null, which runs only the tutorial check.
            if (hitObj.layer == m_targetLayer)
            {
                // A hit that leaves the bullet alive passes pierce = true, so the object is
                // recorded and not hit again.
                DoDamage(m_damage, hitObj, !destroy);
            }
            else
            {
                DoDamage(m_damage, null, false);
            }
        }
        else
        {
            DoDamage(m_damage, null, false);
        }
    }

    public virtual void Destroy()
    {
        m_isDestroying = true;
        // The bullet lingers for at least 2 seconds, or for the longest explosion animation if
        // that is longer, for example 3.5 seconds.
        float maxLifeLen = 2.0f;
        foreach (GameObject explosion in m_explosionObject)
        {
            if (explosion && explosion.animation)
            {
                float explosionLen = explosion.animation.clip.length;
                if (explosionLen > maxLifeLen)
                {
                    maxLifeLen = explosionLen;
                }
            }
        }
        // The bullet is hidden now and fully removed or reset after the linger time, which lets
        // attached effects finish.
        Invoke("DestroyImmediately", maxLifeLen);

        Animation[] animations = gameObject.GetComponentsInChildren<Animation>();
        foreach (Animation animation in animations)
        {
            if (animation)
            {
                animation.Stop();
            }
        }
        MeshRenderer[] renderers = gameObject.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer renderer in renderers)
        {
            if (renderer != null)
            {
                renderer.enabled = false;
            }
        }
        SkinnedMeshRenderer[] skinRenderers = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (SkinnedMeshRenderer renderer in skinRenderers)
        {
            if (renderer != null)
            {
                renderer.enabled = false;
            }
        }

        ParticleEmitter[] emitters = gameObject.GetComponentsInChildren<ParticleEmitter>();
        foreach (ParticleEmitter emitter in emitters)
        {
            if (emitter != null)
            {
                emitter.emit = false;
            }
        }

        if (m_aimObject)
        {
            m_aimObject.SetActiveRecursively(false);
        }
    }

    public void DestroyImmediately()
    {
        // Bullets without an owner are destroyed along with their explosions and aim marker. Owned
        // bullets are reset and deactivated instead, and their explosion objects are left in
        // place.
        if (m_owner == null)
        {
            foreach (GameObject explosion in m_explosionObject)
            {
                Destroy(explosion);
            }
            if (m_aimObject)
            {
                Destroy(m_aimObject);
            }
            Destroy(gameObject);
        }
        else
        {
            ClearBullet();
            gameObject.SetActiveRecursively(false);
        }
    }
}
