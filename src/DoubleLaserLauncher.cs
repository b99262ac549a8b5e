/*
 * An enemy launcher that fires two mirrored lasers plus pooled bullets. Start creates the
 * right-hand effects when a user prefab is set, then a 15-bullet pool. StartAttack spawns both
 * lasers and primes the shoot timer. Each UpdateAttack then sweeps or holds the laser angle and
 * fires bullets on that timer. UpdateEndAttack calls LaserDisappear on both lasers and counts down
 * to GetUp. Die and Destroy run the base versions and then remove this class's extra effects;
 * Destroy also removes both lasers and the idle pooled bullets.
 */
using UnityEngine;

/// <summary>

/// Double laser launcher.

/// </summary>

public class DoubleLaserLauncher : LaserLauncher

{

    /// <summary>
    /// Rotate sweeps the laser angle with the attack timer, turns the launcher and shoots from
    /// Shell1. Static holds the widest angle and picks the shell that faces the target.
    /// </summary>
    public enum AttackPattern

    {

        Rotate = 0,

        Static = 1,

    }



	public AttackPattern    m_attackPattern;



	public float			m_laserMaxAngle = 90.0f;

	

	public float			m_laserMinAngle = 30.0f;

	

	public float			m_shootInterval = 0.5f;



	public GameObject		m_bulletPrefab;

	

	private GameObject[]	m_BulletPool;

	private int   			m_BulletCacheIndex;



	/// <summary>
	/// Static aiming maps index 0 to the front, 1 to the right, 2 to the back and 3 to every other
	/// direction.
	/// </summary>
	private Transform[]		m_bulletTrans = new Transform[4];



	/// <summary>
	/// Counts down from m_shootInterval; a bullet fires only on updates where it exactly equals the
	/// interval.
	/// </summary>
	private float			m_shootTimer;



	// Laser right

	protected GameObject	m_laserRight;



	protected GameObject	m_fireStartEffectRight;



	protected GameObject	m_fireEndEffectRight;



	protected float 		m_laserDamageTimerRight;



	protected float 		m_laserDamageOptimizeRight;



	protected Transform		m_projectileTransRight;



	public float			m_bulletDamageRatio = 1.0f;



	public override void Start()

	{

		base.Start();



	    if( m_userPrefab)

	    {

		    // The right-hand start and end effects exist only when m_userPrefab is set, so later
		    // code null-checks them.
		    m_fireStartEffectRight =  (GameObject )Instantiate( m_userPrefab, m_Actor.LastPos, Quaternion.identity );

		    m_fireStartEffectRight.SetActive(false);	



		    m_fireEndEffectRight =  (GameObject )Instantiate( m_userPrefab, m_Actor.LastPos, Quaternion.identity );

		    m_fireEndEffectRight.SetActive(false);

	    }

		

		InitBulletPool();

	}

	



	/// <summary>

	/// Finds the transforms.

	/// </summary>

	protected override void FindTransforms()

	{

	    // FindChild returns null for a missing path, so a prefab without child/Laser throws on the
	    // next line.
	    TR_Laser = transform.FindChild("child/Laser");

		TR_Laser.gameObject.SetActive(false);

	

		m_projectileTrans		= transform.FindChild("child/Dummy001/Dummy005/projectile3");

		m_projectileTransRight	= transform.FindChild("child/Dummy001/Dummy009/projectile2");

		m_bulletTrans[0]		= transform.FindChild("child/Dummy001/Shell1");

		m_bulletTrans[1]		= transform.FindChild("child/Dummy001/Shell2");

		m_bulletTrans[2]		= transform.FindChild("child/Dummy001/Shell3");

		m_bulletTrans[3]		= transform.FindChild("child/Dummy001/Shell4");

	}

	

	/// <summary>

	/// Inits the bullet pool.

	/// </summary>
	private void InitBulletPool()

	{

		// The array is always allocated, but without a bullet prefab it stays all null, so
		// GetBullet then returns null.
		m_BulletPool = new GameObject[15];

		if( m_bulletPrefab)

		{

		   for( int i = 0; i < m_BulletPool.Length; i ++ )

		   {

		   		m_BulletPool[i] = (GameObject)Instantiate( m_bulletPrefab );

		   		m_BulletPool[i].SetActive(false);

		   }

		   	m_BulletCacheIndex = 0; 

		}    

	} 

    



	/// <summary>

	/// Gets the bullet.

	/// </summary>

	/// <returns>The bullet.</returns>

	private GameObject GetBullet( )

	{

		// Scans round-robin from the cached index over at most 15 slots. The index advances even
		// on a hit, so the next call starts past the returned bullet. Returns null when every
		// bullet is active.
		for( int i = 0; i < m_BulletPool.Length; i ++  )

		{

			

			GameObject tempBullet = m_BulletPool[m_BulletCacheIndex];



			m_BulletCacheIndex = (m_BulletCacheIndex + 1) % m_BulletPool.Length;

		

		    if(tempBullet && !tempBullet.activeSelf )

		    {

			    return tempBullet;

		    }

		}	

		

		return null;

	}	

	/// <summary>

    /// Starts the attack.

    /// </summary>

    public override void StartAttack()

	{

		AnimationManager.PlayAnimation( transform, Global.Animation_Attack_Prepare );

		AnimationManager.PlayAnimation( transform, Global.Animation_Attack, true, WrapMode.Loop );

        

		m_attackTimer = m_attackRotateTime;

		m_laserDamageOptimize = 0.0f;



		// The left laser starts at minus half the max angle and the right at plus half, e.g. -45
		// and 45 with the default 90.
		CreateNewLaser( ref m_laser, ref m_fireStartEffect, ref m_fireEndEffect, -1 * m_laserMaxAngle / 2, m_projectileTrans );

		CreateNewLaser( ref m_laserRight, ref m_fireStartEffectRight, ref m_fireEndEffectRight, m_laserMaxAngle / 2, m_projectileTransRight );



		// Setting the timer equal to the interval makes the first UpdateAttack fire a bullet at
		// once.
		m_shootTimer = m_shootInterval;

	}	

	

	/// <summary>

    /// Updates the attack.

    /// </summary>

    public override void UpdateAttack()

	{

		float angle = m_laserMaxAngle / 2;

		if( m_attackPattern == AttackPattern.Rotate)

		{

		    // The half-angle runs from min/2 to max/2 with the timer ratio. The defaults 30 and 90
		    // give 15 + 30 * ratio: 45 when m_attackTimer equals m_attackRotateTime, and 15 when
		    // it reaches zero.
		    angle = m_laserMinAngle / 2 + ( m_laserMaxAngle - m_laserMinAngle ) / 2 * m_attackTimer / m_attackRotateTime;

		}	

		UpdateLaser( ref m_laser, ref m_laserDamageTimer, ref m_laserDamageOptimize, ref m_fireStartEffect, ref m_fireEndEffect,  -1 * angle, m_projectileTrans );

		UpdateLaser( ref m_laserRight, ref m_laserDamageTimerRight, ref m_laserDamageOptimizeRight, ref m_fireStartEffectRight, ref m_fireEndEffectRight, angle, m_projectileTransRight );



		if( m_shootTimer == m_shootInterval )

        {

			if( m_attackPattern == AttackPattern.Rotate)

			{

			    SendBullet( m_bulletPrefab, m_bulletTrans[0].position, transform.forward );

			}

			else if( m_attackPattern == AttackPattern.Static)

			{

				Vector3 targetPos = m_target.transform.position;

				Vector3 diff = targetPos - m_Actor.LastPos;

				Transform shootPos;



			    // Picks the shell on the side where the target lies: within 45 degrees of forward,
			    // right or back, otherwise Shell4.
			    if( Vector3.Angle( diff, transform.forward) <= 45)

				{

				shootPos  = m_bulletTrans[0];

				}	

				else if( Vector3.Angle( diff, transform.right) <= 45)

				{

				shootPos  = m_bulletTrans[1];

				}

				else if( Vector3.Angle( diff, -transform.forward) <= 45)

				{

				shootPos  = m_bulletTrans[2];

				}	

				else

				{

				shootPos  = m_bulletTrans[3];

				}



				Vector3 direction = targetPos - shootPos.position;

				// Flattening y keeps the shot horizontal even if the target is above or below the
				// shell.
				direction.y = 0.0f;

			    SendBullet( m_bulletPrefab, shootPos.position, direction.normalized );

			}

		}	



        m_shootTimer -= Time.deltaTime;

		// Resetting to exactly m_shootInterval makes the next update pass the equality check, so
		// shots come about once per interval plus one frame.
		if( m_shootTimer <= 0 )

		{

			m_shootTimer = m_shootInterval;

		}	





		if( m_attackPattern == AttackPattern.Rotate)

		{

		    RotateTowards();

		}	

    }	



	/// <summary>

	/// Sends the bullet.

	/// </summary>

	/// <param name="bulletPrefab">Bullet prefab.</param>

	/// <param name="pos">Position.</param>

	/// <param name="direction">Direction.</param>

	private void SendBullet( GameObject bulletPrefab, Vector3 pos, Vector3 direction )

	{



		if( bulletPrefab )

		{

			GameObject bullet = GetBullet( );

			if( !bullet )
				return;



			bullet.transform.position = pos;

			

			// The bullet faces its travel direction, then is turned 270 degrees about its own X
			// axis.
			bullet.transform.rotation = Quaternion.LookRotation( direction ) * Quaternion.Euler(270, 0, 0);

			

			Bullet b = bullet.GetComponent<Bullet>();

			

			b.SetTarget( m_target );

           	b.SetDirection( direction, m_target, 0.0f );

            // Damage is the actor's attack power times m_bulletDamageRatio; the other two values
            // are passed as zero.
            b.SetDamage( m_Actor.GetActorAttr( Attribute.AttributeEnum.AttackPower ) * m_bulletDamageRatio,

						 0.0f,

						 0.0f );

			
            b.SetOwner( this.gameObject, -1 );

			b.m_weaponSendBuff    = m_buffPrefabViaWeapon;

			// The bullet is activated last, after position, target and damage are set, and this
			// also marks its slot as taken for GetBullet.
			bullet.SetActive( true );

		}	

	}



	/// <summary>

	/// Ends the attack.

	/// </summary>

	public override void EndAttack()

	{

		base.EndAttack();



		if( m_fireStartEffect )

		m_fireStartEffect.SetActive(false);



        if( m_fireStartEffectRight )

		m_fireStartEffectRight.SetActive(false);



		if( m_fireEndEffect )

		m_fireEndEffect.SetActive(false);



        if( m_fireEndEffectRight )

		m_fireEndEffectRight.SetActive(false);

	}	

	

	/// <summary>

    /// Updates the end attack.

    /// </summary>

    public override void UpdateEndAttack()

	{

		LaserDisappear( ref m_laser );

        LaserDisappear( ref m_laserRight);



		m_exhaustedTimer -= Time.deltaTime;

		// When the exhaustion countdown expires, it is clamped to zero and the launcher moves to
		// GetUp.
		if(  m_exhaustedTimer <= 0.0f )

		{

			m_exhaustedTimer  = 0.0f;

			LaserState = Launcher.State.GetUp;

		}

	}	

	

	/// <summary>

    /// Dies this instance.

    /// </summary>

	public override void Die()

	{

		Destroy(m_aura);

		base.Die();

		

		if( m_fireStartEffect )

		Destroy( m_fireStartEffect );



		if( m_fireStartEffectRight )

		Destroy( m_fireStartEffectRight );



        if( m_fireEndEffect )

		Destroy( m_fireEndEffect );



        if( m_fireEndEffectRight )

		Destroy( m_fireEndEffectRight );

	}

	

	/// <summary>

    /// Destroys this instance.

    /// </summary>

	public override void Destroy()

	{

		base.Destroy();

		

		Destroy( m_laser );

		Destroy( m_laserRight);



		if( m_fireStartEffect )

		Destroy( m_fireStartEffect );



		if( m_fireStartEffectRight )

		Destroy( m_fireStartEffectRight );



        if( m_fireEndEffect )

		Destroy( m_fireEndEffect );



        if( m_fireEndEffectRight )

		Destroy( m_fireEndEffectRight );



		DestroyBulletPool();

	}	

	

	private void DestroyBulletPool()

	{



	    if( m_BulletPool != null )

	    {

		    for( int i = 0; i < m_BulletPool.Length; i ++ )

		    {

		   		// Only inactive bullets are destroyed; bullets still in flight stay in the scene.
		   		if( m_BulletPool[i] && !m_BulletPool[i].activeSelf)

		    	{

					Destroy(m_BulletPool[i]);

		    	}	

		    }	

		}   

	}

}	
