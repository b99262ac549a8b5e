/*
 * Holds the shared weapon logic. It loads a weapon's stats from the data tables, holds the current
 * target and damage, times attacks and applies hits. Callers set the damage and the target, then
 * SetAttackTime starts a countdown that FixedUpdate runs on fixed steps; at zero, UpdateAttack
 * hits the target and clears it. A hit deals damage, applies weapon, component, random and skill
 * buffs, may knock the target back, and kills a self-exploding enemy owner. EquipmentUpdate keeps
 * the weapon on its owner's mount.
 */
using UnityEngine;
using System.Collections.Generic;

public class Weapon : Equipment
{    
    //power with bullet
    public GameObject m_weaponSkill;
    public AudioClip m_attackAudio;
    public Global.WeaponType m_weaponType;
    public Global.CharIndex m_OwnerType;
    
    //buff
    public GameObject buffPrefab;
    
    protected GameObject m_target;
    protected float m_damage;
    
    protected float m_ownerCriticalRate;
    protected float m_ownerCriticalDamage;
    
    /// <summary>
    /// The poison, stun, life-restore and freeze rates are chances from 0 to 1 that UpdateAttack
    /// rolls on each hit.
    /// </summary>
    protected float m_slowRate = 0.0f;
    protected float m_woundRate = 0.0f;
    protected float m_poisonRate = 0.0f;
    protected float m_pierceRate = 0.0f;
    protected float m_stunRate = 0.0f;
    protected float m_lifeRestoreRate = 0.0f;
    protected float m_freezeRate = 0.0f;
    
    private CapsuleCollider m_ownerCc = null;
    protected Actor m_ownerActor = null;
    private Enemy m_ownerEnemy = null;
    public Transform m_weaponTrans = null;
    
    public List<GameObject> m_skillSendBuff = new List<GameObject>();
    
    /// <summary>
    /// This is the minimum gap between muzzle effects. m_FireEffectTimer counts down in
    /// EquipmentUpdate, and subclasses refill it when they spawn an effect.
    /// </summary>
    protected float m_FireEffectTime = 0.1f;
    protected float m_FireEffectTimer = 0;
    
    public float PierceRate { get { return m_pierceRate; } }
    public float StunRate { get { return m_stunRate; } }
    public float LifeRestoreRate { get { return m_lifeRestoreRate; } }
    public float FreezeRate { get { return m_freezeRate; } }    
    
    public virtual void Start()
    {
        // A CharIndex below Max marks a player character's weapon, and any other owner type is set
        // up at level 0.
        if (m_OwnerType < Global.CharIndex.Max)
        {
            int weaponLevel = DataCache.CurrentPlayerInfo.GetWeaponLevel(m_OwnerType,m_weaponType);
            // In network play only the owner's own copy runs the setup and reports the level.
            // Other copies keep their cached owner components unset.
            if (Global.IsNetWork)
            {
                m_ownerActor = m_owner.GetComponent<Actor>();
                if (m_ownerActor != null && m_ownerActor.gameObject.networkView.isMine)
                {
                    Event_WeaponInitAttr(weaponLevel);
                    m_ownerActor.SetCharacterEventWeaponLevel(weaponLevel);
                }
            }
            else
            {
                Event_WeaponInitAttr(weaponLevel);
            }
        }
        else    //敌人武器
        {
            Event_WeaponInitAttr(0);
        }
    }

    public override void InitData(int id = 0)
    {
        base.InitData(id);
        
        if (m_OwnerType < Global.CharIndex.Max)
        {
            // Without an explicit id, the id is looked up by this object's name with Unity's
            // (Clone) suffix removed, so Rifle(Clone) becomes Rifle.
            if (id <= 0) id = DataCache.CurrentPlayerInfo.GetWeaponUpgradableLevelId(m_OwnerType,gameObject.name.Replace("(Clone)",string.Empty));
            UpgradableWeaponData data = DataTables.GetUpgradableWeaponData(id);
            // An id with no table row leaves every stat unchanged.
            if (data != null)
            {
                AttackPower = data.m_attackPower;
                AttackRadius = data.m_attackRadius;
                AttackInterval = data.m_attackInteval;
                m_unlockLevel = data.m_unlockLevel;
                m_nameTextId = data.m_name;
                m_describeId = data.m_description;
                m_IconName = data.m_icon;
                m_softCurrency = data.m_softCurrency;
                m_hardCurrency = data.m_hardCurrency;
                m_rank = data.m_rank;
                m_level = data.m_level;
                m_battleIntensity = data.m_battleIntensity;
                m_Order = data.m_order;
                m_pierceRate = data.m_pierceRate;
                m_stunRate = data.m_stunRate;
                m_freezeRate = data.m_freezeRate;
                m_lifeRestoreRate = data.m_lifeRestoreRate;
                m_criticalRate = data.m_criticalRate;
                m_criticalDamage = data.m_criticalDamage;
                m_extraAttackSpeed = data.m_extraAttackSpeed;
                m_extraAttackPower = data.m_extraAttackPower;
                m_extraHp = data.m_extraHp;
                m_dodgeRate = data.m_dodgeRate;
                m_hitRate = data.m_hitRate;
                AttackPowerFixMod = EquipAttribute.AttributeFixMode.ASM_VALUE;
                AttackRadiusFixMod = EquipAttribute.AttributeFixMode.ASM_VALUE;
                AttackIntervalFixMod = EquipAttribute.AttributeFixMode.ASM_VALUE;
            }
        }
    }

    public bool IsEnmeyWeapon()
    {
        if(m_ownerEnemy != null)
        {
            return true;
        }
        return false;
    }

    public Enemy GetEnemyScript()
    {
        return m_ownerEnemy;
    }
    
    public override void EquipmentUpdate()
    {
        FixWeaponPos();
        m_FireEffectTimer -= Time.deltaTime;
    }
    
    public void Event_WeaponInitAttr(int weaponLevel)
    {
        // Caches the owner components used later: the capsule gives the hit origin, and the Enemy
        // component marks an enemy weapon.
        m_ownerCc = (CapsuleCollider)(m_owner.GetComponent("CapsuleCollider"));
        m_ownerActor = (Actor)(m_owner.GetComponent("Actor"));
        m_ownerEnemy = (Enemy)(m_owner.GetComponent("Enemy"));
        m_weaponTrans = m_ownerActor.GetWeaponTransfrom();
    }
    
    public virtual void SetTarget(GameObject attackTarget)
    {
        m_target = attackTarget;
        // Only a non-null target rebuilds the on-hit buff list, taken from the owner's
        // SelfBuffWithHitBuffSkill skills whose buff currently exists. Clearing the target keeps
        // the old list.
        if (m_target != null)
        {
            m_skillSendBuff.Clear();
            Actor actorOwner = m_ownerActor;
            if (actorOwner != null)
            {
                for (int i = 0; i < actorOwner.GetSkillNum(true);i++)
                {
                    Skill skill = actorOwner.GetSkill(i);
                    if (skill != null && skill is SelfBuffWithHitBuffSkill)
                    {
                        GameObject buff = ((SelfBuffWithHitBuffSkill)skill).m_buffPrefabByHit;
                        if (buff != null && (skill as SelfBuffWithHitBuffSkill).BuffExist)
                        {
                            m_skillSendBuff.Add(buff);
                        }
                    }
                }
            }
        }
    }

    public virtual void SetDamage(float damage,float criticalRate = 0.0f,float criticalDamage = 0.0f)
    {
        m_damage = damage;
        m_ownerCriticalRate = criticalRate;
        m_ownerCriticalDamage = criticalDamage;
    }

    public virtual void PlayEffect(string animname, float speed) { }
        
    protected float attackTimer = 0.0f;
    
    public virtual void SetAttackTime(float time)
    {
        // A pending attack is delivered now so that rescheduling never drops a hit.
        if (attackTimer > 0.0f) UpdateAttack();
        
        attackTimer = time;
    }

    public virtual void ClearAttackTime()
    {
        attackTimer = 0.0f;
    }
    
    public virtual void FixedUpdate()
    {
        // The countdown runs in fixed steps. A time of 0.25 s with 0.02 s steps fires on about the
        // 13th step, when the timer drops to roughly -0.01 and is clamped to 0.
        if (attackTimer > 0.0f)
        {
            attackTimer -= Time.fixedDeltaTime;
            
            if (attackTimer <= 0.0f)
            {
                attackTimer = 0.0f;
                UpdateAttack();
            }
        }
    }
    
    public virtual void UpdateAttack()
    {
        if (m_target)
        {
            UpdateAttack(m_target, m_damage);
            SetTarget(null);
        }
    }
    
    public virtual void UpdateAttack(GameObject target, float damage)
    {
        Vector3 position;

        // The hit point is the target's point closest to the owner's capsule centre, or to the
        // weapon when the owner has no capsule.
        CapsuleCollider cc = m_ownerCc;
        if (cc != null)
            position = cc.bounds.center; 
        else
            position = transform.position;

        Vector3 hitPos = Global.GetClosestPoint(position, target);
        Actor targetActor = target.GetComponent<Actor>();
        if (targetActor != null)
        {
            targetActor.PlayHurtEffect(hitPos);
            targetActor.SetAttacker(m_owner);
            targetActor.OnApplyDamage(damage, m_owner.GetComponent<Actor>().GetActorAttr(Attribute.AttributeEnum.HitRate));
        }
        
        //buff
        Buff.AddBuffViaWeapon(buffPrefab, m_owner, target);
        Buff.AddBuffViaWeapon(GetComponentBuffPrefab(), m_owner, target);
        
        // Each proc is an independent roll. With m_stunRate at 0.2, about one hit in five stuns,
        // and a rate of 0 never triggers.
        if ( Random.Range(0.0f,1.0f) < m_stunRate )	//眩晕
        {
            Buff.AddBuffViaWeapon( (GameObject)Resources.Load("Buff/DizzyStun"), m_owner, target);
        }
        
        if ( Random.Range(0.0f,1.0f) < m_poisonRate )		//中毒
        {
            Buff.AddBuffViaWeapon( (GameObject)Resources.Load("Buff/Poison"), m_owner, target);
        }
        
        if ( Random.Range(0.0f,1.0f) < m_lifeRestoreRate )		//恢复生命力
        {
            Buff.AddBuffViaWeapon( (GameObject)Resources.Load("Buff/LifeRestore"), m_owner, target);
        }
        
        if ( Random.Range(0.0f,1.0f) < m_freezeRate )		//冻结
        {
            Buff.AddBuffViaWeapon( (GameObject)Resources.Load("Buff/DizzyFrozen"), m_owner, target);
        }

        foreach (GameObject skillBuff in m_skillSendBuff)
        {
            Buff.AddBuff(skillBuff, m_owner, target);
        }
        
        //武器攻击附带状态
        Actor oActor = m_ownerActor;
        //如果有击退buff则附加弹开力
        GameObject ob = null;
        float[] data = new float[Global.CARE_PARAM_NUM];
        bool knockBackFlag = false;
        // Knockback needs a KNOCK_BACK buff on the owner and a Rigidbody on the target. The push
        // is horizontal, points away from the owner and uses a force of AddForceNum.
        if (oActor != null && oActor.BuffCare(Buff.BuffCareEnum.KNOCK_BACK, ref ob, ref data))
        {
            knockBackFlag = true;
        }
        if (target.rigidbody && (knockBackFlag))
        {
            Vector3 direction = target.transform.position - m_owner.transform.position;
            direction.y = 0;
            target.rigidbody.AddForce(direction.normalized * AddForceNum);
        }
        //若武器持有者是敌人且属性为 自爆 则死亡
        Enemy ene = m_ownerEnemy;
        // A self-exploding enemy dies right after it delivers its hit.
        if (ene != null && ene.m_isSelfExplode )
        {
            m_owner.SendMessage("Die");
        }
    }
    public static float AddForceNum = 1000.0f;

    public void AddObjAttacked(GameObject go)
    {
        m_gameObjectsAttacked.Add(go);
    }
    public void ClearObjAttacked()
    {
        m_gameObjectsAttacked.Clear();   
    }
    /// <summary>
    /// Extra targets for area weapons are added through PrepareObjectsAttacked and AddObjAttacked.
    /// The subclass empties this list after hitting them.
    /// </summary>
    protected List<GameObject> m_gameObjectsAttacked = new List<GameObject>();
    
    //指定将要被攻击的对象，可选项
    public virtual void PrepareObjectsAttacked(GameObject target)
    {

    }
    
    public virtual void FixWeaponPos()
    {
        // The mount is looked up again while it is still unset, so a mount that appears later is
        // picked up.
        if (m_weaponTrans == null && m_ownerActor != null)
        {
            m_weaponTrans = m_ownerActor.GetWeaponTransfrom();
        }
        
        // Snaps and reparents only while the weapon is not yet a child of the mount. After that,
        // the parent keeps it in place.
        if (m_weaponTrans != null && transform.parent != m_weaponTrans)
        {
            transform.position = m_weaponTrans.position;
            transform.rotation = m_weaponTrans.rotation;
            transform.parent = m_weaponTrans;
        }
    }
}
