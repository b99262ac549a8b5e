/*
 * Sets up an actor's equipment and runs its shared per-frame AI decision step. Start looks up the
 * Actor, creates a weapon and three armor pieces, announces the character to other clients in
 * network mode, then fills hitpoints. Each item comes from explicit ids in m_equipmentIds or from
 * the player's saved or default gear. Update calls the virtual hooks AiUpdate and AiOtherUpdate
 * unless the game is paused. BaseAI applies buffs, settles on a target, and then either attacks
 * within range or moves closer, with m_lockAI and m_hasTarget carrying state between calls.
 */
using UnityEngine;

public class BaseCharacterAi : MonoBehaviour {
    #region INTERFACE PARAMETERS
    public float m_weaponLevel;
    #endregion

    /// <summary>
    /// Nothing in this class branches on the attack type; it is only stored in m_attackType, which
    /// defaults to OneShot.
    /// </summary>
    public enum AttackType
    {
        OneShot,
        Melee,
        Continous_Buff,
        Continous_Attack,
        Melee_Hold,
        LayMine,
        MultiShot,
    }

    // character types below this value carry equipment
    private const int EquippableCharacterTypeCount = 4;

    #region protected parameters
    /// <summary>
    /// Set in Awake and again in Start; equipment and AI methods use it without a null check, so
    /// Start returns early and leaves m_isStart false when no Actor exists.
    /// </summary>
    protected Actor m_Actor;
    private GameObject m_attacker;
    /// <summary>
    /// Target chosen on the latest BaseAI pass, possibly null; read by GetBaseAITarget and
    /// CountNewPoint.
    /// </summary>
    protected GameObject m_selectTarget = null;
    /// <summary>
    /// Set true whenever LastTarget receives a live object, and cleared only by BaseAI when an
    /// attacking actor's last target stops being valid.
    /// </summary>
    protected bool m_hasTarget = false;
    /// <summary>
    /// While true, BaseAI returns early until neither the current attack animation nor its end
    /// animation is playing.
    /// </summary>
    protected bool m_lockAI = false;
    private GameObject m_lastSelectTarget = null;
    /// <summary>
    /// Both names stay null unless something assigns them; the lock and chase checks in BaseAI test
    /// them against the playing animation.
    /// </summary>
    protected string m_currentAttackAnim = null;
    protected string m_currentAttackEndAnim = null;
    #endregion

    public GameObject Attacker
    {
        get { return m_attacker; }
        set { m_attacker = value; }
    }

    public GameObject LastTarget
    {
        get { return m_lastSelectTarget; }
        // Assigning null or a destroyed object leaves m_hasTarget unchanged, because Unity's
        // object-to-bool test is false for both; only a live object sets the flag.
        set
        {
            m_lastSelectTarget = value;
            if (m_lastSelectTarget)
                m_hasTarget = true;
        }
    }

    #region public parameters
    /// <summary>
    /// Slot 0 is the weapon id, and slots 1, 2 and 3 are the hat, upper and pants ids. A slot past
    /// the array's end falls back to player data: with length 2, the weapon and hat come from ids
    /// while upper and pants come from player info.
    /// </summary>
    public int[] m_equipmentIds = null;
    public AttackType m_attackType = AttackType.OneShot;
    [HideInInspector]
    public bool m_needToReturnFromSkill;
    #endregion

    #region private parameters
    /// <summary>
    /// Makes Start run its setup once; a second call after a successful run returns immediately.
    /// </summary>
    private bool m_isStart = false;
    #endregion

    #region BASIC INIT
    /// <summary>
    /// Looks up the Actor before any Start runs; Start repeats the lookup and is the one that
    /// reports a missing component.
    /// </summary>
    void Awake()
    {
        m_Actor = gameObject.GetComponent<Actor>();
    }

    /// <summary>
    /// Public and virtual, so it may be called directly as well as by Unity. The weapon is created
    /// before the armors, and MaxHp is read only after every equip call has run, so hitpoints
    /// reflect whatever those calls changed.
    /// </summary>
    virtual public void Start()
    {
        if (m_isStart)
            return;

        m_Actor = GetComponent(typeof(Actor)) as Actor;
        if (m_Actor == null)
        {
            Debug.LogError("Error! No m_Actor for: " + gameObject.name);
            return;
        }
        CreateWeapon();
        CreateArmors();
        // Only equippable character types owned by this client announce their initialization, so
        // each character is sent once across the session.
        if (Global.IsNetWork && (int)m_Actor.m_characterType < EquippableCharacterTypeCount &&
            networkView && networkView.isMine)
        {
            m_Actor.CallCharacterInitToOtherClient();
        }
        m_Actor.Hitpoint = m_Actor.GetActorAttr(Attribute.AttributeEnum.MaxHp);
        m_Actor.InitLastHp();
        m_isStart = true;
    }

    /// <summary>
    /// The pause flag skips both hooks for the whole frame, so no AI runs while
    /// LevelInfo.GAME_PAUSE is set.
    /// </summary>
    void Update()
    {
        if (LevelInfo.GAME_PAUSE)
        {
            return;
        }
        AiUpdate();
        AiOtherUpdate();
    }

    virtual public void AiUpdate()
    { }

    virtual public void AiOtherUpdate()
    { }
    #endregion

    #region CREATE EQUIPMENT
    /// <summary>
    /// Character types 4 and above get no weapon. Without an id in slot 0, it uses the player's
    /// current weapon for this character type. If that is null, it equips default weapon B, picks
    /// default weapon A or the first table entry, and marks the pick as equipped.
    /// </summary>
    virtual protected void CreateWeapon()
    {
        if ((int)m_Actor.m_characterType >= EquippableCharacterTypeCount)
            return;

        int id = 0;
        string strWeapon = string.Empty;
        if (m_equipmentIds == null || m_equipmentIds.Length <= 0)
        {
            strWeapon = DataCache.CurrentPlayerInfo.GetCurrentWeapon(m_Actor.m_characterType);

            if (strWeapon == null)
            {
                //use default weapon if current weapon is null
                if (!string.IsNullOrEmpty(m_Actor.m_defaultWeaponB))
                {
                    // Default weapon B goes through ChangeEquip into the weapon slot with id 0
                    // before the main weapon below is chosen and created.
                    m_Actor.ChangeEquip(m_Actor.m_defaultWeaponB, Actor.EquipEnum.Weapon, false, 0);
                }
                if (!string.IsNullOrEmpty(m_Actor.m_defaultWeaponA))
                {
                    strWeapon = m_Actor.m_defaultWeaponA;
                }
                else
                {
                    // Falls back to the first weapon name listed for this character type in
                    // DataCache.m_stringWeapon.
                    strWeapon = DataCache.m_stringWeapon[(int)m_Actor.m_characterType][0];
                }
                // Try to catch the user redeploy in network solution.
                if (NetworkRequestUtils.UsingNetworkData == false)
                {
                    DataCache.CurrentPlayerInfo.SetWeaponStatus(m_Actor.m_characterType, strWeapon, PlayerInfo.EquipmentStatus.Equipped);
                }
            }
            // On this path the id is derived from the chosen name; on the explicit-id path below,
            // the name is derived from the id's table entry.
            id = DataCache.CurrentPlayerInfo.GetWeaponUpgradableLevelId(m_Actor.m_characterType, strWeapon);
        }
        else
        {
            id = m_equipmentIds[0];
            strWeapon = DataCache.GetPrefabStrFromIndex(DataTables.GetUpgradableWeaponData(id).m_equipIndex);
        }

        // In network mode only the owning instance creates the weapon, then hands the name,
        // component and level to the actor; non-owning instances do nothing here.
        if (Global.IsNetWork)
        {
            if (networkView.isMine)
            {
                CharacterCreateWeapon(strWeapon, id);
                EquipComponent comp = null;
                int compLv = 0;
                EquipComponent.GetMyComponentTypeAndLevel(strWeapon, Actor.EquipEnum.Weapon, ref comp, ref compLv);
                m_Actor.SetCharacterEventCreateWeapon(strWeapon, comp, compLv);
            }
        }
        else
        {
            CharacterCreateWeapon(strWeapon, id);
        }
    }

    /// <summary>
    /// Receives the same weapon, component and level shape that CreateWeapon passes to
    /// SetCharacterEventCreateWeapon, and equips with component data instead of an upgrade id.
    /// </summary>
    public void Event_CharacterCreateWeapon(string weapon, EquipComponent comp, int level)
    {
        m_Actor.ChangeEquipWithComponentData(weapon, Actor.EquipEnum.Weapon, false, comp, level);
    }

    public void CharacterCreateWeapon(string weapon, int id)
    {
        m_Actor.ChangeEquip(weapon, Actor.EquipEnum.Weapon, false, id);
    }

    public void Event_CharacterCreateTrinket(string trinket)
    {
    }

    /// <summary>
    /// Repeats the weapon logic once per slot: hat, upper and pants use id slots 1 to 3 and armor
    /// table columns 0 to 2. There is no pre-equip step like weapon B. strArmor and id are
    /// overwritten by each block, so no value carries between slots.
    /// </summary>
    virtual public void CreateArmors()
    {
        if ((int)m_Actor.m_characterType >= EquippableCharacterTypeCount)
            return;

        int id = 0;
        string strArmor = string.Empty;

        #region hat
        // Length <= 1 means index 1 is absent, so the hat comes from player or default data.
        if (m_equipmentIds == null || m_equipmentIds.Length <= 1)
        {
            strArmor = DataCache.CurrentPlayerInfo.GetCurrentArmor(m_Actor.m_characterType, Armor.Category.Hat);

            if (strArmor == null)
            {
                //use default hat if current hat is null
                if (!string.IsNullOrEmpty(m_Actor.m_defaultArmorHat))
                {
                    strArmor = m_Actor.m_defaultArmorHat;
                }
                else
                {
                    // The armor table is indexed by character type and category column; column 0
                    // is the hat, and element 0 is the first listed name.
                    strArmor = DataCache.m_stringArmor[(int)m_Actor.m_characterType, 0][0];
                }
                // Try to catch the user redeploy in network solution.
                if (NetworkRequestUtils.UsingNetworkData == false)
                {
                    DataCache.CurrentPlayerInfo.SetArmorStatus(m_Actor.m_characterType, Armor.Category.Hat, strArmor, PlayerInfo.EquipmentStatus.Equipped);
                }
            }
            id = DataCache.CurrentPlayerInfo.GetOutfitUpgradableLevelId(m_Actor.m_characterType, strArmor);
        }
        else
        {
            id = m_equipmentIds[1];
            strArmor = DataCache.GetPrefabStrFromIndex(DataTables.GetUpgradableOutfitData(id).m_equipIndex);
        }

        if (Global.IsNetWork)
        {
            if (networkView.isMine)
            {
                CharacterCreateHat(strArmor, id);
                EquipComponent comp = null;
                int compLv = 0;
                EquipComponent.GetMyComponentTypeAndLevel(strArmor, Actor.EquipEnum.Hat, ref comp, ref compLv);
                m_Actor.SetCharacterEventCreateHat(strArmor, comp, compLv);
            }
        }
        else
        {
            CharacterCreateHat(strArmor, id);
        }
        #endregion
        #region upper
        // Length <= 2 means the upper id in slot 2 is absent.
        if (m_equipmentIds == null || m_equipmentIds.Length <= 2)
        {
            strArmor = DataCache.CurrentPlayerInfo.GetCurrentArmor(m_Actor.m_characterType, Armor.Category.Upper);

            if (strArmor == null)
            {
                //use default upper if current upper is null
                if (!string.IsNullOrEmpty(m_Actor.m_defaultArmorUpper))
                {
                    strArmor = m_Actor.m_defaultArmorUpper;
                }
                else
                {
                    strArmor = DataCache.m_stringArmor[(int)m_Actor.m_characterType, 1][0];
                }
                // Try to catch the user redeploy in network solution.
                if (NetworkRequestUtils.UsingNetworkData == false)
                {
                    DataCache.CurrentPlayerInfo.SetArmorStatus(m_Actor.m_characterType, Armor.Category.Upper, strArmor, PlayerInfo.EquipmentStatus.Equipped);
                }
            }
            id = DataCache.CurrentPlayerInfo.GetOutfitUpgradableLevelId(m_Actor.m_characterType, strArmor);
        }
        else
        {
            id = m_equipmentIds[2];
            strArmor = DataCache.GetPrefabStrFromIndex(DataTables.GetUpgradableOutfitData(id).m_equipIndex);
        }

        if (Global.IsNetWork)
        {
            if (networkView.isMine)
            {
                CharacterCreateUpper(strArmor, id);
                EquipComponent comp = null;
                int compLv = 0;
                EquipComponent.GetMyComponentTypeAndLevel(strArmor, Actor.EquipEnum.Upper, ref comp, ref compLv);
                m_Actor.SetCharacterEventCreateUpper(strArmor, comp, compLv);
            }
        }
        else
        {
            CharacterCreateUpper(strArmor, id);
        }
        #endregion
        #region pants
        // Length <= 3 means the pants id in slot 3 is absent.
        if (m_equipmentIds == null || m_equipmentIds.Length <= 3)
        {
            strArmor = DataCache.CurrentPlayerInfo.GetCurrentArmor(m_Actor.m_characterType, Armor.Category.Pants);

            if (strArmor == null)
            {
                //use default pants if current pants is null
                if (!string.IsNullOrEmpty(m_Actor.m_defaultArmorPants))
                {
                    strArmor = m_Actor.m_defaultArmorPants;
                }
                else
                {
                    strArmor = DataCache.m_stringArmor[(int)m_Actor.m_characterType, 2][0];
                }
                // Try to catch the user redeploy in network solution.
                if (NetworkRequestUtils.UsingNetworkData == false)
                {
                    DataCache.CurrentPlayerInfo.SetArmorStatus(m_Actor.m_characterType, Armor.Category.Pants, strArmor, PlayerInfo.EquipmentStatus.Equipped);
                }
            }
            id = DataCache.CurrentPlayerInfo.GetOutfitUpgradableLevelId(m_Actor.m_characterType, strArmor);
        }
        else
        {
            id = m_equipmentIds[3];
            strArmor = DataCache.GetPrefabStrFromIndex(DataTables.GetUpgradableOutfitData(id).m_equipIndex);
        }

        if (Global.IsNetWork)
        {
            if (networkView.isMine)
            {
                CharacterCreatePants(strArmor, id);
                EquipComponent comp = null;
                int compLv = 0;
                EquipComponent.GetMyComponentTypeAndLevel(strArmor, Actor.EquipEnum.Pants, ref comp, ref compLv);
                m_Actor.SetCharacterEventCreatePants(strArmor, comp, compLv);
            }
        }
        else
        {
            CharacterCreatePants(strArmor, id);
        }
        #endregion
    }

    public void CharacterCreateHat(string hat, int id)
    {
        m_Actor.ChangeEquip(hat, Actor.EquipEnum.Hat, false, id);
    }

    public void CharacterCreateUpper(string upper, int id)
    {
        m_Actor.ChangeEquip(upper, Actor.EquipEnum.Upper, false, id);
    }

    public void CharacterCreatePants(string pants, int id)
    {
        m_Actor.ChangeEquip(pants, Actor.EquipEnum.Pants, false, id);
    }

    public void Event_CharacterCreateHat(string hat, EquipComponent comp, int level)
    {
        m_Actor.ChangeEquipWithComponentData(hat, Actor.EquipEnum.Hat, false, comp, level);
    }

    public void Event_CharacterCreateUpper(string upper, EquipComponent comp, int level)
    {
        m_Actor.ChangeEquipWithComponentData(upper, Actor.EquipEnum.Upper, false, comp, level);
    }

    public void Event_CharacterCreatePants(string pants, EquipComponent comp, int level)
    {
        m_Actor.ChangeEquipWithComponentData(pants, Actor.EquipEnum.Pants, false, comp, level);
    }
    #endregion

    public GameObject GetBaseAITarget()
    {
        return m_selectTarget;
    }

    protected bool m_skillPause = false;
    public void SetPause()
    {
        m_skillPause = true;
    }
    #region AI END
    /// <summary>
    /// The order of steps matters: drag buff, dizzy buff, animation lock, last-target reuse,
    /// invalid-target reset, forced target, then attack or move. FixSelectPoint runs only if no
    /// early return is taken.
    /// </summary>
    virtual public void BaseAI(GameObject selectTarget, Vector3 selectPoint)
    {
        // Dead, vanishing or teleporting actors skip everything, including the drag movement and
        // the selection-circle update.
        if (m_Actor.IsDead() || m_Actor.IsVanishing() || m_Actor.IsTeleporting())
            return;

        GameObject attacker = null;
        // attacker and careParam are shared by all three BuffCare calls, so each call sees the
        // previous call's values unless it overwrites them.
        float[] careParam = new float[Global.CARE_PARAM_NUM];
        if (m_Actor.BuffCare(Buff.BuffCareEnum.FIX_POS, ref attacker, ref careParam))// drag buff, fix position
        {
            if (attacker)
            {
                // Each axis moves one step toward the attacker, at most |careParam[0]|, and an
                // axis within 0.5 does not move. Example: Diff (3, 0, -0.2) with careParam[0] = 1
                // gives X = 1, Z = 0, so the actor moves 1 unit along x.
                Vector3 Diff = attacker.transform.position - m_Actor.LastPos;
                float X = 0;
                float Z = 0;
                if (Mathf.Abs(Diff.x) > 0.5f)
                    X = Diff.x / Mathf.Abs(Diff.x);
                if (Mathf.Abs(Diff.z) > 0.5f)
                    Z = Diff.z / Mathf.Abs(Diff.z);
                X *= Mathf.Min(Mathf.Abs(Diff.x), Mathf.Abs(careParam[0]));//dist
                Z *= Mathf.Min(Mathf.Abs(Diff.z), Mathf.Abs(careParam[0]));
                transform.position += new Vector3(X, 0, Z);  
            }
        }

        // Dizziness returns before any target or weapon handling, so a stunned actor neither
        // attacks nor moves this call.
        if (m_Actor.BuffCare(Buff.BuffCareEnum.DIZZY, ref attacker, ref careParam))
        {
            DoDizzy();
            return;
        }

        Weapon weapon = (Weapon)m_Actor.GetEquip(Actor.EquipEnum.Weapon);

        // Destroyed or invalid objects become null here, so every later check treats them as
        // having no target.
        if(!Global.IsValidObject(selectTarget))
        {
            selectTarget = null;
        }

        // The lock is released in this same call once both animations have finished, and the call
        // then continues normally.
        if (m_lockAI == true)
        {
            if (!AnimationManager.IsPlaying(transform, m_currentAttackAnim) &&
                !AnimationManager.IsPlaying(transform, m_currentAttackEndAnim))
            {
                m_lockAI = false;
            }
            else
            {
                return;
            }
        }

        // LastTarget is reused only when the caller gives neither a target nor a point, which it
        // signals with INVALID_POS, and the old target is still valid and within attack radius.
        if (selectTarget == null &&
            selectPoint == Actor.INVALID_POS &&
            LastTarget &&
            m_Actor.IsInAttackRadius(LastTarget) &&
            Global.IsValidObject(LastTarget))
        {
            selectTarget = LastTarget;
        }

        // An attacking actor whose remembered target became invalid drops to Idle, stops and
        // locks. The next call clears the lock once no attack animation is playing.
        if (m_Actor.ActorState == Actor.State.Attack && m_hasTarget &&
            !Global.IsValidObject(LastTarget) && !m_lockAI)
        {
            m_Actor.ActorState = Actor.State.Idle;
            m_hasTarget = false;
            m_lockAI = true;
            m_Actor.SetActorStop(true);
            return;
        }

        // The forced-target buff replaces any chosen target with its attacker, including one the
        // caller passed in, as long as that attacker is valid.
        if (m_Actor.BuffCare(Buff.BuffCareEnum.TARGET_SELECT, ref attacker, ref careParam))
        {
            if (Global.IsValidObject(attacker))
            {
                selectTarget = attacker;
            }
        }
        
        // Stored before the weapon check, so GetBaseAITarget reports the choice even for an actor
        // with no weapon.
        m_selectTarget = selectTarget;
        // Without a weapon the actor neither attacks, moves nor stops here.
        if (weapon)
        {
            if (selectTarget)
            {
                LastTarget = selectTarget;
                if (m_Actor.IsInAttackRadius(selectTarget))
                {
                    // Only targets carrying an Actor or StationaryActor are attacked; other
                    // objects in range are remembered but ignored.
                    if (selectTarget.GetComponent<Actor>() || selectTarget.GetComponent<StationaryActor>())
                    {
                        UpdateAttack(weapon, selectTarget);
                    }
                }
                else
                {
                    // The actor does not chase while an attack or attack-end animation is still
                    // playing, so attacks are not cut short.
                    if (!AnimationManager.IsPlaying(transform, m_currentAttackAnim) &&
                        !AnimationManager.IsPlaying(transform, m_currentAttackEndAnim))
                    {
                        SetPositionAndMove(selectTarget);
                    }
                }
            }
            else
            {
                // With no target the actor holds the position it last recorded.
                m_Actor.TargetMovePosition = m_Actor.LastPos;
                m_Actor.SetActorStop(true);
            }
        }
        FixSelectPoint();

    }

    /// <summary>
    /// Goes straight to UpdateAttack with the equipped weapon, skipping BaseAI's buff, lock and
    /// radius checks.
    /// </summary>
    virtual public void Attack(GameObject target)
    {
        Weapon weapon = (Weapon)m_Actor.GetEquip(Actor.EquipEnum.Weapon);
        UpdateAttack(weapon, target);
    }

    virtual public void UpdateAttack(Weapon weapon, GameObject target)
    { }

    virtual public void PostAttack()
    {
        m_Actor.SetAttackCoolDown();
    }

    /// <summary>
    /// Non-character actors always get a move point. Characters flagged as unable to find a path
    /// have their user-selected target cleared and their move point left unchanged. Both cases
    /// resume movement.
    /// </summary>
    virtual public void SetPositionAndMove(GameObject selectTarget)
    {
        if (!Global.IsCharacterActor(m_Actor.m_characterType))
        {
            m_Actor.TargetMovePosition = FindClosetPoint(selectTarget);
        }

        else
        {
            if (m_Actor.CantFindTheWayToPoint)
            {
                m_Actor.SetUserSelectTarget(null);
            }
            else
            {
                m_Actor.TargetMovePosition = FindClosetPoint(selectTarget);
            }
        }
        m_Actor.SetActorStop(false);
    }

    /// <summary>
    /// Returns the point on the target collider's bounding box nearest the actor's last position,
    /// or Vector3.zero for a null target.
    /// </summary>
    public Vector3 FindClosetPoint(GameObject target)
    {
        Vector3 point = Vector3.zero;

        if (target)
        {
            point = target.collider.ClosestPointOnBounds(m_Actor.LastPos);
        }

        return point;
    }

    /// <summary>
    /// Resets the selection circle to the actor's own last position, which BaseAI does at the end
    /// of each full pass.
    /// </summary>
    public void FixSelectPoint()
    {
        if (m_Actor)
        {
            m_Actor.SetUserSelectCirclePos(m_Actor.LastPos);
        }
    }

    /// <summary>
    /// Places the move target around the selected target: r = AttackRadius × CantFindTheWayScale
    /// builds the offset (r, 0, r). Example: radius 2 and scale 1.5 give (3, 0, 3). That offset is
    /// turned by a random rotation whose x and z parts are zeroed, so the new point has no vertical
    /// offset from the target.
    /// </summary>
    public void CountNewPoint()
    {
        if (m_selectTarget)
        {
            float fRadius = m_Actor.GetActorAttr(Attribute.AttributeEnum.AttackRadius) *
                            m_Actor.CantFindTheWayScale;
            Vector3 offset = m_selectTarget.transform.TransformDirection(Vector3.forward);
            Quaternion r = Random.rotation;
            r.z = 0;
            r.x = 0;
            Vector3 newPos = r * offset;

            newPos = r * new Vector3(fRadius, 0, fRadius) + m_selectTarget.transform.position;
            m_Actor.TargetMovePosition = newPos;
        }
    }
    #endregion

    #region ATTACKED
    /// <summary>
    /// Always stops movement. Characters loop the stun animation, starting it only if it is not
    /// already playing so it does not restart; other actors have all animation stopped.
    /// </summary>
    public void DoDizzy()
    {
        m_Actor.SetActorStop(true);
        if (Global.IsCharacterActor(m_Actor.m_characterType))
        {
            if (!AnimationManager.IsPlaying(transform, Global.Animation_Stun))
            {
                AnimationManager.PlayAnimation(transform, Global.Animation_Stun, WrapMode.Loop);
            }
        }
        else
        {
            AnimationManager.StopAnimation(transform);
        }
    }

    public void UnDoDizzy()
    {

    }
    #endregion

    #region SKILL
    /// <summary>
    /// Scans every skill without breaking early. It returns true if any skill is casting or in use,
    /// or if its use or use-end animation is playing.
    /// </summary>
    public bool IsPlayingSkillAnim()
    {
        bool result = false;
        for (int i = 0; i < m_Actor.GetSkillNum(true); ++i)
        {
            Skill skill = m_Actor.GetSkill(i);
            if (skill)
            {
                if (skill.State == Skill.SKILL_STATE.CASTING
                    || skill.State == Skill.SKILL_STATE.USING
                    || AnimationManager.IsPlaying(transform, skill.m_useAnimation)
                    || AnimationManager.IsPlaying(transform, skill.m_useEndAnimation))
                {
                    result = true;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the animations of the first self-buff skill whose buff is active and whose two
    /// animation names are both non-empty. When it returns false, the out values may still hold the
    /// last inspected skill's names.
    /// </summary>
    public bool UseSkillAttackAnim(out string attack, out string attackend)
    {
        bool result = false;
        attack = null;
        attackend = null;
        for (int i = 0; i < m_Actor.GetSkillNum(true); ++i)
        {
            Skill skill = m_Actor.GetSkill(i);
            if (skill && skill is SelfBuffSkill && ((SelfBuffSkill)skill).BuffExist) // combo skill
            {
                attack = ((SelfBuffSkill)skill).m_attackAnimation;
                attackend = ((SelfBuffSkill)skill).m_attackEndAnimation;
                if (attack != string.Empty && attack != null &&
                    attackend != string.Empty && attackend != null)
                {
                    result = true;
                    break;
                }
            }
        }
        return result;
    }
    #endregion

    #region DESTROY
    virtual public void Destroy()
    { }

    /// <summary>
    /// Stops the actor, zeroes hitpoints, sets the Die state and plays the death animation before
    /// hiding the duel HP display.
    /// </summary>
    virtual public void Die()
    {
        m_Actor.SetActorStop(true);
        m_Actor.Hitpoint = 0;
        m_Actor.ActorState = Actor.State.Die;
        AnimationManager.PlayAnimation(transform, Global.Animation_Die);
        if (Duel.Active) Duel.Active.SetHpHide(this.gameObject);
        if (m_Actor)
        {
            // The Bloom effect plays for three prefab names, and Bloom_Small for two others.
            if (m_Actor.m_meshPrefab.name == "Domo_Boss" ||
                m_Actor.m_meshPrefab.name == "LaserLauncher" ||
                m_Actor.m_meshPrefab.name == "MissileLauncher")
            {
                if (UIGameManager.Active)
                {
                    UIGameManager.Active.PlayNvidiaEffect("Bloom");
                }
            }
            if (m_Actor.m_meshPrefab.name == "BadRobot" ||
                m_Actor.m_meshPrefab.name == "BadRobot_Explode")
            {
                if (UIGameManager.Active)
                {
                    UIGameManager.Active.PlayNvidiaEffect("Bloom_Small");
                }
            }
        }
    }

    /// <summary>
    /// The level argument is ignored; the result is the actor's base value, or 0 when there is no
    /// Actor.
    /// </summary>
    virtual public float GetBasicMaxExp(int level)
    {
        if (m_Actor)
        {
            return m_Actor.m_exp;
        }
        return 0.0f;
    }

    virtual public float GetBasicMaxHp(int level)
    {
        if (m_Actor)
        {
            return m_Actor.m_hp;
        }
        return 0.0f;
    }

    virtual public float GetBasicAttack(int level)
    {
        if (m_Actor)
        {
            return m_Actor.m_attackPower;
        }
        return 0.0f;
    }

    /// <summary>
    /// Returns -1 rather than 0 when there is no Actor, unlike the other base-stat getters.
    /// </summary>
    virtual public float GetBasicDefence(int level)
    {
        if (m_Actor)
        {
            return m_Actor.m_defence;
        }
        return -1.0f;
    }

    /// <summary>
    /// The base class always returns 1.0.
    /// </summary>
    virtual public float DamageAdjust()
    {
        return 1.0f;
    }
    #endregion
}
