/*
 * Provides the base gun behaviour. It keeps a pool of bullet objects, fires pooled bullets, and
 * runs the energy orbs that appear while the owner has the FAKE_GUN buff. Weapon's attack timer
 * calls UpdateAttack, which fires through SendBullets and then clears the target; subclasses
 * replace SendBullets or UpdateAttack. EquipmentUpdate sets up and places the orbs,
 * AttackByEnergyOrb makes them fire from the same bullet pool, and the orbs fly away when the buff
 * ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class Gun : Weapon
{
    public Type m_type;

    //子弹管理
    public GameObject m_userPrefab;	//要发射的子弹
    /// <summary>
    /// Bullets are reused instead of being created for each shot. An inactive bullet is free, and
    /// an active one is in flight.
    /// </summary>
    private GameObject[] m_BulletPool;	//子弹池
    /// <summary>
    /// Marks where the next search for a free bullet starts.
    /// </summary>
    private int m_BulletCacheIndex;	//子弹池的起始位置
    
    //预制特效
    public GameObject m_fireEffect;
    public GameObject m_fireEffectNvidia;

    public GameObject m_skillFireEffect;

    [HideInInspector]
    public GameObject m_fireSelectEffect;
    
    //各个子弹口的声明，发射的子弹数量，特效声明；
    protected List<Transform> m_projectileTransform = new List<Transform>();
    protected GameObject[] m_projectileEffect = null; 
    
    //幻象
    [HideInInspector]
    public bool m_hasFakeGun = false;
    /// <summary>
    /// When this is true, EquipmentUpdate does no orb handling.
    /// </summary>
    [HideInInspector]
    public bool m_isFakeGun = false;
    public GameObject m_EnergyOrbPerfab = null;
    /// <summary>
    /// Slot i of these three arrays describes the same orb: its object, its Projectile muzzle and
    /// its body renderer.
    /// </summary>
    protected GameObject[] m_EnergyArray = new GameObject[Global.ENERGY_ORB_MAX_NUM];
    protected Transform[] m_EnergyTrArray = new Transform[Global.ENERGY_ORB_MAX_NUM];
    protected Renderer[] m_EnergyRenderArray = new Renderer[Global.ENERGY_ORB_MAX_NUM]; 
    /// <summary>
    /// Becomes true once the orbs are placed for the current buff. It is reset when they fly away,
    /// so the next buff sets them up again.
    /// </summary>
    private bool m_IsEnergyInit = false;
    
    //附加属性，是否指定子弹方向
    private bool m_adjustDirection;
    private Vector3 m_bulletDirection;
    
    
    public override void Start()
    {
        base.Start();
        GameObject bulletPrefab = null;

        // m_ownerEnemy is filled by Event_WeaponInitAttr during base.Start, so base.Start must run
        // first. Enemy weapons get 15 bullets and take the prefab from their Enemy script, while
        // other weapons get 70.
        if (IsEnmeyWeapon())
        {
            m_BulletPool = new GameObject[15];
            bulletPrefab = GetEnemyScript().m_userPrefab;
        }
        else
        {
            m_BulletPool = new GameObject[70];
            bulletPrefab = m_userPrefab;
        }

        // Without a prefab the pool holds only nulls, so GetBullet returns null and nothing is
        // fired.
        if (bulletPrefab)
        {
            for (int i = 0; i < m_BulletPool.Length; i++)
            {
                m_BulletPool[i] = (GameObject)Instantiate(bulletPrefab);
                m_BulletPool[i].SetActiveRecursively(false);
            }
            m_BulletCacheIndex = 0;
        }
        m_fireSelectEffect = m_fireEffect; 
        m_fireSelectEffect = m_fireEffectNvidia;  
    }
    
    public GameObject GetBullet()
    {
        //寻找子弹池中未使用的子弹，如果子弹池中没有可用的子弹，则返回空
        for (int i = 0; i < m_BulletPool.Length; i++) 
        {
            // This is a round-robin scan of at most one full lap from the cache index, and the
            // index moves past every slot it checks. With 70 bullets and an index of 69, the next
            // search starts at 0. The method returns null when every bullet is active.
            GameObject bullet = m_BulletPool[m_BulletCacheIndex];
            m_BulletCacheIndex = (m_BulletCacheIndex + 1) % m_BulletPool.Length;
            
            if (bullet && !bullet.active)
            {
                return bullet;
            }
        }
        return null;
    }
    
    //获取子弹口的数目及子弹口的坐标；
    public virtual void InitProjectilePosition()
    {
        
    }
    
    public override void EquipmentUpdate()
    {
        base.EquipmentUpdate();
        
        if(m_isFakeGun)
            return;
        
        //幻象处理
        GameObject enerperfab = null;
        float[] enerparam = new float[Global.CARE_PARAM_NUM];
        // This is checked every frame, so the orbs follow the buff as it is gained or lost.
        if (m_owner && m_owner.GetComponent<Actor>().BuffCare(Buff.BuffCareEnum.FAKE_GUN, ref enerperfab, ref enerparam))
        {
            m_hasFakeGun = true;
        }
        else
        {
            m_hasFakeGun = false;
        }

        if (m_hasFakeGun)
        {
            if (!m_IsEnergyInit)
            {
                // enerparam[0] holds the orb count. The orbs are placed once here and then move
                // with the owner as its children.
                InitEnergyOrb((int)enerparam[0]);
                UpdateEnergyOrb();
            }
        }
        else
        {
            UpdateDestroyEnergyOrb();
        }
    }
    //初始化幻象炮
    public void InitEnergyOrb(int num)
    {
        // Missing orbs are created once and kept. The owner's CharacterAi microbot prefab takes
        // priority over m_EnergyOrbPerfab.
        for (int i = 0; i < m_EnergyArray.Length; i++)
        {
            if (m_EnergyArray[i] == null)
            {
                CharacterAi cai = m_owner.GetComponent<CharacterAi>();
                if (cai && cai.m_microbot)
                {
                    m_EnergyArray[i] = (GameObject)Instantiate(cai.m_microbot);
                }
                else
                {
                    m_EnergyArray[i] = (GameObject)Instantiate(m_EnergyOrbPerfab);
                }
                m_EnergyTrArray[i] = m_EnergyArray[i].transform.FindChild("Projectile");
                m_EnergyRenderArray[i] = m_EnergyArray[i].transform.FindChild("Robot/Dummy001/Robot").GetComponent<Renderer>();
            }
        }
        // A negative count becomes 1 and a count above the maximum is capped, while 0 leaves every
        // orb inactive. With num at 2, slots 0 and 1 are shown and the rest are hidden.
        if(num < 0)
        {
            num = 1;
        }
        if (num > Global.ENERGY_ORB_MAX_NUM)
        {
            num = Global.ENERGY_ORB_MAX_NUM;
        }
        for (int i = 0; i < m_EnergyArray.Length; i++)
        {
            if (i < num)
            {
                m_EnergyRenderArray[i].enabled = true;
                m_EnergyArray[i].SetActiveRecursively(true);
            }
            else
            {
                m_EnergyArray[i].SetActiveRecursively(false);
            }
        }
        m_IsEnergyInit = true;
    }
    //幻象攻击
    public virtual void AttackByEnergyOrb()
    {
        if (m_target)
        {
            //幻象子弹伤害
            GameObject enerperfab = null;
            float[] enerparam = new float[Global.CARE_PARAM_NUM];
            // Reads the buff again so that enerparam[1] supplies the damage for each orb bullet.
            m_owner.GetComponent<Actor>().BuffCare(Buff.BuffCareEnum.FAKE_GUN, ref enerperfab, ref enerparam);
            // Each active orb fires one pooled bullet along its muzzle's facing, using the main
            // gun's pool.
            for (int i = 0; i < m_EnergyArray.Length; i++)
            {
                if (m_EnergyArray[i] && m_EnergyArray[i].active)
                {
                    if (m_EnergyRenderArray[i].enabled == false)
                    {
                        m_EnergyRenderArray[i].enabled = true;
                    }
                    Transform projTr = m_EnergyTrArray[i];
                    if (projTr)
                    {
                        GameObject bulletObject = GetBullet();
                        if (bulletObject)
                        {
                            bulletObject.transform.position = projTr.position;
                            bulletObject.transform.rotation = projTr.rotation;
                            Bullet bullet = (Bullet)bulletObject.GetComponent("Bullet");
                            if (bullet)
                            {
                                bullet.SetTarget(m_target);
                                bullet.SetDamage(enerparam[1], m_ownerCriticalRate, m_ownerCriticalDamage);
                                //加载状态
                                bullet.SetOwner(m_owner, i);
                                bullet.m_weaponSendBuff = this.buffPrefab;
                                // The proc rates are zero, so orb shots carry the weapon buff but
                                // never roll stun, poison, life restore or freeze.
                                bullet.SetBulletBuff(buffPrefab, 0, 0, 0, 0);
                                bulletObject.SetActiveRecursively(true);
                            }
                        }
                    }
                }
            }
        }
    }
    //幻象炮位置更新
    public void UpdateEnergyOrb()
    {
        // Orbs sit at half the owner's collider height. For character types other than the two
        // listed, the offsets stay zero, which places the orbs at the owner's position.
        float halftall = m_owner.collider.bounds.size.y / 2;
        Vector3[] offsetPos = new Vector3[4];
        if (m_ownerActor.m_characterType == Global.CharIndex.Gunner)
        {
            offsetPos = new Vector3[4]{
                                                new Vector3(-1.0f, halftall,  0.0f),
                                                new Vector3( 1.0f, halftall,  0.0f),
                                                new Vector3( 0.5f, halftall, -0.5f),
                                                new Vector3(-0.5f, halftall, -0.5f)
            };
        }
        else if(m_ownerActor.m_characterType == Global.CharIndex.Explode)
        {
            offsetPos = new Vector3[4]{
                                                new Vector3(-1.3f, halftall,  0.0f),
                                                new Vector3( 1.0f, halftall,  0.0f),
                                                new Vector3( 0.5f, halftall, -0.5f),
                                                new Vector3(-0.8f, halftall, -0.5f)
            };
        }

        for (int i = 0; i < m_EnergyArray.Length; i++)
        {
            if (m_EnergyArray[i] && m_EnergyArray[i].active)
            {
                m_EnergyArray[i].transform.parent = m_owner.transform;
                m_EnergyArray[i].transform.position = m_owner.transform.position;
                m_EnergyArray[i].transform.rotation = m_owner.transform.rotation;
                // Offsets are applied in the owner's local frame, so for a Gunner, slot 0 sits 1
                // unit to the owner's left.
                m_EnergyArray[i].transform.Translate(offsetPos[i],Space.Self);
            }
        }
    }
    //幻象炮飞走
    public void UpdateDestroyEnergyOrb()
    {
        // Detached orbs rise 30 units per second until they reach a world height of 20, then they
        // are deactivated but not destroyed. Starting from y = 2, the climb takes 0.6 s.
        float speed = 30;
        float destroyheight = 20;
        for (int i = 0; i < m_EnergyArray.Length;i++ )
        {
            if (m_EnergyArray[i] != null)
            {
                m_EnergyArray[i].transform.parent = null;
                Vector3 oldpos = m_EnergyArray[i].transform.position;
                if (oldpos.y < destroyheight)
                {
                    oldpos += new Vector3(0, speed * Time.deltaTime, 0);
                    m_EnergyArray[i].transform.position = oldpos;
                }
                else if (m_EnergyArray[i].active)
                {
                    m_EnergyArray[i].SetActiveRecursively(false);
                }
            }
        }
        //修正
        m_IsEnergyInit = false;
    }

    public override void UpdateAttack()
    {
        if (m_target)
        {
			Enemy enemy = m_owner.GetComponent<Enemy>();
			if (enemy)
			{
				m_userPrefab = enemy.m_userPrefab;
			}
            // A direction set through SetDirection is used for one shot only and then dropped.
            if (m_adjustDirection)
            {
                SendBullets(m_bulletDirection);
                m_adjustDirection = false;
            }
            else
            {
                SendBullets();
            }
            SetTarget(null);    
        }
    }
    
    public virtual void SetDirection(Vector3 direction)
    {
        m_adjustDirection = true;
        m_bulletDirection = direction;
    }

    public virtual void SendBullets()
    {
        Vector3 direction = m_owner.transform.forward;
        // The direction is flattened so the bullet flies level, and it is not renormalised. A
        // forward of (0, 0.6, 0.8) becomes (0, 0, 0.8).
        direction.y = 0;
        
        SendBullets(direction);
    }
    
    public virtual void SendBullets(Vector3 direction)
    {
        Quaternion rotation = transform.rotation;
        GameObject bulletObject = GetBullet();
        if (bulletObject)
        {
			Bullet bullet = (Bullet)bulletObject.GetComponent("Bullet");
			if (bullet)
			{
				bulletObject.transform.position = transform.position;
                //某些子弹需要调整到面朝方向
                if (bullet.isNeedFixRotation_1)
                {
                    bulletObject.transform.rotation = Quaternion.LookRotation(direction);
                }
                else
                {
                    // Other bullets keep the gun's own rotation, and the direction still reaches
                    // them through SetDirection.
                    bulletObject.transform.rotation = rotation;
                }
				bullet.SetTarget(m_target);
				bullet.SetDirection(direction, m_target, 0.0f);
				bullet.SetDamage(m_damage, m_ownerCriticalRate, m_ownerCriticalDamage);
				bullet.SetOwner(m_owner,-1);
				bullet.SetBulletBuff(buffPrefab, m_stunRate, m_poisonRate, m_lifeRestoreRate, m_freezeRate);
				bulletObject.SetActiveRecursively(true);
			}
        }
    }
    
    public override void SetAttackTime(float time)
    {
        // Ignores the requested time so the attack lands on the next fixed step.
        // Weapon.SetAttackTime first fires any attack that is still pending.
        base.SetAttackTime(0.0001f);    //near zero, wait until next fixupdate
    }

    private void DestroyFakeGuns()
    {
        foreach(GameObject energyOrb in m_EnergyArray)
        {
            Destroy(energyOrb);
        }
    }

	public override void Destroy()
	{
        DestroyFakeGuns();
		// Only idle bullets are destroyed here, and bullets already in flight are left alone.
		if (m_BulletPool != null)
        {
		    for (int i = 0; i < m_BulletPool.Length;i++)
		    {
		        if (m_BulletPool[i] && !m_BulletPool[i].active)
		        {
		            Destroy(m_BulletPool[i]);
		        }
		    }
        }
		Destroy(gameObject);
	}

    public enum Type
    {
		Machinegun,
        Shotgun,
        MultiShotGun,
        ExplodeGun,
        MineLayer,
        Flamer,        
    }
}
