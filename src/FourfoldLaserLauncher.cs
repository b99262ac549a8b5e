/*
 * Runs an attack that fires four lasers at fixed yaw offsets, either spinning the whole launcher
 * about a vertical axis or swinging the beams back and forth, while launching a sequence of pooled
 * projectiles one per interval. StartAttack makes the random choices for a round, UpdateAttack
 * advances laser angles and the projectile sequence each frame, and UpdateEndAttack fades the
 * lasers and waits out the exhausted timer. Projectiles come from three fixed-size pools reused
 * round-robin. In network play each random draw is preceded by reseeding from a shared seed plus
 * the attack round, so peers make the same choices, and the owner periodically broadcasts a new
 * seed.
 */
using UnityEngine;

public class FourfoldLaserLauncher : LaserLauncher
{
    public enum BulletPattern
    {
        Redirect,
        RandomExplode,
        SplashBomb,
        TypeNumber
    }
    public enum LaserPattern
    {
        Rotate,
        Swing
    }
    /// <summary>
    /// Projectiles fired per attack, indexed by BulletPattern: 5 for Redirect, 5 for RandomExplode,
    /// 6 for SplashBomb.
    /// </summary>
    public int[] m_bulletNumber = new int[] { 5, 5, 6 };

    /// <summary>
    /// Seconds between two projectiles, indexed by BulletPattern like m_bulletNumber.
    /// </summary>
    public float[] m_missileInterval = new float[] { 0.5f, 0.2f, 0.3f };

    /// <summary>
    /// Multiplier on the bullet's explosion radius that sets how far from the target RandomExplode
    /// projectiles may land.
    /// </summary>
    public float m_bulletDistance = 1.5f;

    public float m_missileRiseTime = 2.0f;

    public float m_missileSuspendTime = 3.0f;

    public float m_bulletDamageRatio = 1.0f;

    public FourfoldLaserLauncher.LaserPattern m_laserPattern;

    /// <summary>
    /// Rotation axis for the Rotate pattern; up or down picks the spin direction.
    /// </summary>
    private Vector3 m_axis = Vector3.zero;

    /// <summary>
    /// Swing side for the Swing pattern; it mirrors which pairs of beams close in first.
    /// </summary>
    private bool m_isLeftSwing;

    public FourfoldLaserLauncher.BulletPattern m_bulletPattern;

    /// <summary>
    /// Projectiles already fired this attack; launching stops when it reaches the count for the
    /// current pattern.
    /// </summary>
    private int m_bulletIndex;

    private float m_missileTimer;

    /// <summary>
    /// True while waiting out the interval after a shot, which m_missileTimer counts down.
    /// </summary>
    private bool m_isLaunching;

    /// <summary>
    /// Yaw offset in degrees added to every SplashBomb direction so the ring's orientation varies
    /// between attacks.
    /// </summary>
    private float m_bulltInitAngle;

    public GameObject m_fireEffectPrefab;

    public GameObject m_bulletPrefab;

    private GameObject[] m_BulletPool;

    /// <summary>
    /// Slot where the next search of the bullet pool starts; the rocket and bomb pools keep their
    /// own.
    /// </summary>
    private int m_BulletCacheIndex;

    public GameObject m_bulletPrefabRocket;

    private GameObject[] m_BulletPoolRocket;

    private int m_BulletCacheIndexRocket;

    public GameObject m_bulletPrefabBomb;

    private GameObject[] m_BulletPoolBomb;

    private int m_BulletCacheIndexBomb;

    private Transform m_bulletSendTrans;
    /// <summary>
    /// Counts StartAttack calls; mixed into every network reseed so each round draws different but
    /// shared values.
    /// </summary>
    private int m_attackRound;
    private float SynRandomSeedTime = 2.0f; // 同步一次ai随机数的时间
    private float SynRandomSeedTimer = 0.0f; // 时间计算

    protected GameObject[] m_lasers = new GameObject[4];

    protected GameObject[] m_fireStartEffects = new GameObject[4];

    protected GameObject[] m_fireEndEffects = new GameObject[4];

    protected float[] m_laserDamageTimers = new float[4];

    protected float[] m_laserDamageOptimizes = new float[4];

    protected Transform[] m_projectileTransforms = new Transform[4];

    /// <summary>
    /// Base yaw of each laser in degrees, indexed like m_projectileTransforms; neighbouring beams
    /// are 90 degrees apart.
    /// </summary>
    private float[] m_laserAngles = new float[]
	{
		45f,
		135f,
		-135f,
		-45f
	};

    /// <summary>
    /// Smallest gap in degrees that swinging leaves between two neighbouring beams; it must stay
    /// below 90.
    /// </summary>
    public float m_minAngle = 30f;

    protected enum LaserDire
    {
        Front,
        Right,
        Back,
        Left,
        DireNum
    }

    public override void Start()
	{
		base.Start();
		// Each laser gets its own start and end effect instance, created hidden from m_userPrefab;
		// without that prefab none are made.
		if (this.m_userPrefab)
		{
			for (int i = 0; i < 4; i++)
			{
				this.m_fireStartEffects[i] = (GameObject)Object.Instantiate(this.m_userPrefab, this.m_Actor.LastPos, Quaternion.identity);
				this.m_fireStartEffects[i].SetActive(false);
				this.m_fireEndEffects[i] = (GameObject)Object.Instantiate(this.m_userPrefab, this.m_Actor.LastPos, Quaternion.identity);
				this.m_fireEndEffects[i].SetActive(false);
			}
		}
		this.InitBulletPool();
	}
	protected override void FindTransforms()
	{
		this.TR_Laser = base.transform.FindChild("child/Laser");
		this.TR_Laser.gameObject.SetActive(false);
		// Muzzle i is paired with m_laserAngles[i], so this order fixes which beam fires from
		// which muzzle.
		this.m_projectileTransforms[0] = base.transform.FindChild("child/Dummy001/Dummy009/projectile2");
		this.m_projectileTransforms[1] = base.transform.FindChild("child/Dummy001/Dummy002/projectile1");
		this.m_projectileTransforms[2] = base.transform.FindChild("child/Dummy001/Dummy007/projectile4");
		this.m_projectileTransforms[3] = base.transform.FindChild("child/Dummy001/Dummy005/projectile3");
		this.m_bulletSendTrans = base.transform.FindChild("child/Dummy001/projectile");
	}
	private void InitBulletPool()
	{
		// Pool arrays are always allocated so GetBullet can index them; entries stay null when the
		// prefab is missing and are skipped there.
		this.m_BulletPool = new GameObject[15];
		if (this.m_bulletPrefab)
		{
			for (int i = 0; i < this.m_BulletPool.Length; i++)
			{
				this.m_BulletPool[i] = (GameObject)Object.Instantiate(this.m_bulletPrefab);
				this.m_BulletPool[i].SetActive(false);
			}
			this.m_BulletCacheIndex = 0;
		}
		this.m_BulletPoolRocket = new GameObject[8];
		if (this.m_bulletPrefabRocket)
		{
			for (int j = 0; j < this.m_BulletPoolRocket.Length; j++)
			{
				this.m_BulletPoolRocket[j] = (GameObject)Object.Instantiate(this.m_bulletPrefabRocket);
				this.m_BulletPoolRocket[j].SetActive(false);
			}
			this.m_BulletCacheIndexRocket = 0;
		}
		this.m_BulletPoolBomb = new GameObject[10];
		if (this.m_bulletPrefabBomb)
		{
			for (int k = 0; k < this.m_BulletPoolBomb.Length; k++)
			{
				this.m_BulletPoolBomb[k] = (GameObject)Object.Instantiate(this.m_bulletPrefabBomb);
				this.m_BulletPoolBomb[k].SetActive(false);
			}
			this.m_BulletCacheIndexBomb = 0;
		}
	}
	/// <summary>
	/// Searches the pool belonging to the given prefab for one full lap from its cursor and returns
	/// the first inactive object. The cursor moves past each slot checked, so the next call starts
	/// after the last hand-out. Example: with 15 slots and cursor 14, slot 14 is checked and the
	/// cursor wraps to 0. Returns null when every object is active, the slots are empty or the
	/// prefab matches no pool.
	/// </summary>
	private GameObject GetBullet(GameObject bulletPrefab)
	{
		if (bulletPrefab == this.m_bulletPrefab)
		{
			for (int i = 0; i < this.m_BulletPool.Length; i++)
			{
				GameObject result = this.m_BulletPool[this.m_BulletCacheIndex];
				this.m_BulletCacheIndex = (this.m_BulletCacheIndex + 1) % this.m_BulletPool.Length;
				if (result && !result.activeSelf)
				{
					return result;
				}
			}
		}
		else if (bulletPrefab == this.m_bulletPrefabRocket)
		{
			for (int j = 0; j < this.m_BulletPoolRocket.Length; j++)
			{
				GameObject result = this.m_BulletPoolRocket[this.m_BulletCacheIndexRocket];
				this.m_BulletCacheIndexRocket = (this.m_BulletCacheIndexRocket + 1) % this.m_BulletPoolRocket.Length;
				if (result && !result.activeSelf)
				{
					return result;
				}
			}
		}
		else if (bulletPrefab == this.m_bulletPrefabBomb)
		{
			for (int k = 0; k < this.m_BulletPoolBomb.Length; k++)
			{
				GameObject result = this.m_BulletPoolBomb[this.m_BulletCacheIndexBomb];
				this.m_BulletCacheIndexBomb = (this.m_BulletCacheIndexBomb + 1) % this.m_BulletPoolBomb.Length;
				if (result && !result.activeSelf)
				{
					return result;
				}
			}
		}
		return null;
	}
	public override void StartAttack()
	{
		// The round number feeds every network reseed below.
		this.m_attackRound++;
		AnimationManager.PlayAnimation(base.transform, Global.Animation_Attack_Prepare);
		AnimationManager.PlayAnimation(base.transform, Global.Animation_Attack, true, WrapMode.Loop);
		this.m_attackTimer = this.m_attackRotateTime;
		this.m_laserDamageOptimize = 0f;
		if (Global.IsNetWork)
		{
			// Each random decision is reseeded with its own multiple of the round, such as 100,
			// 40, 60 or 80, so peers sharing m_NetworkRandomSeed reach the same laser pattern,
			// start angle, swing side and spin axis.
			Random.seed = this.m_NetworkRandomSeed + this.m_attackRound * 100;
		}
		this.m_laserPattern = ((Random.Range(0, 2) != 0) ? FourfoldLaserLauncher.LaserPattern.Swing : FourfoldLaserLauncher.LaserPattern.Rotate);
		if (Global.IsNetWork)
		{
			Random.seed = this.m_NetworkRandomSeed + this.m_attackRound * 10;
		}
		// The bullet pattern is set to SplashBomb on every attack, so the start angle below is
		// drawn every time.
		this.m_bulletPattern = FourfoldLaserLauncher.BulletPattern.SplashBomb;
		if (this.m_bulletPattern == FourfoldLaserLauncher.BulletPattern.SplashBomb)
		{
			if (Global.IsNetWork)
			{
				Random.seed = this.m_NetworkRandomSeed + this.m_attackRound * 40;
			}
			// The start angle stays within one step of the spread: with 6 bombs, 0 to 60 degrees.
			this.m_bulltInitAngle = Random.Range(0f, 360f / this.m_bulletNumber[(int)this.m_bulletPattern]);
		}
		// Lasers are created at their base yaws; the chosen pattern moves them from the next
		// UpdateAttack on.
		for (int i = 0; i < 4; i++)
		{
			this.CreateNewLaser(ref this.m_lasers[i], ref this.m_fireStartEffects[i], ref this.m_fireEndEffects[i], this.m_laserAngles[i], this.m_projectileTransforms[i]);
		}
		FourfoldLaserLauncher.LaserPattern laserPattern = this.m_laserPattern;
		if (laserPattern != FourfoldLaserLauncher.LaserPattern.Rotate)
		{
			if (laserPattern == FourfoldLaserLauncher.LaserPattern.Swing)
			{
				if (Global.IsNetWork)
				{
					Random.seed = this.m_NetworkRandomSeed + this.m_attackRound * 60;
				}
				this.m_isLeftSwing = ((Random.Range(0, 2) == 0) ? true : false);
				// With m_minAngle at 90 or above the swing range in UpdateAttack is zero or
				// negative, so it is logged here.
				if (this.m_minAngle >= 90f)
				{
					Debug.Log("Wrong minimum angle when swiping. It should be less than 90 degree. m_minAngle: " + this.m_minAngle);
				}
			}
		}
		else
		{
			if (Global.IsNetWork)
			{
				Random.seed = this.m_NetworkRandomSeed + this.m_attackRound * 80;
			}
			this.m_axis = ((Random.Range(0, 2) != 0) ? Vector3.down : Vector3.up);
		}
		// Resets the projectile sequence so the first shot fires on the next UpdateAttack.
		this.m_bulletIndex = 0;
		this.m_missileTimer = 0f;
		this.m_isLaunching = false;
	}
	public override void UpdateAttack()
	{
		FourfoldLaserLauncher.LaserPattern laserPattern = this.m_laserPattern;
		if (laserPattern != FourfoldLaserLauncher.LaserPattern.Rotate)
		{
			if (laserPattern == FourfoldLaserLauncher.LaserPattern.Swing)
			{
				// The swing offset follows a triangle wave over four phases of swingRange degrees
				// each: up from 0 to range, back to 0, down to -range, back to 0. Example:
				// m_minAngle 30 gives range 30; speed 20 after 2 s gives total 40, step 1, offset
				// 30 - 10 = 20.
				float swingRange = (90f - this.m_minAngle) / 2f;
				float swingTotal = this.m_attackRotateSpeed * (this.m_attackRotateTime - this.m_attackTimer);
				int swingStep = (int)(swingTotal / swingRange);
				float swingOffset;
				switch (swingStep % 4)
				{
				default:
					swingOffset = swingTotal - swingRange * (float)swingStep;
					break;
				case 1:
					swingOffset = swingRange - (swingTotal - swingRange * (float)swingStep);
					break;
				case 2:
					swingOffset = -(swingTotal - swingRange * (float)swingStep);
					break;
				case 3:
					swingOffset = -(swingRange - (swingTotal - swingRange * (float)swingStep));
					break;
				}
				float[] angles = new float[4];
				// Beams move in mirror image. A positive offset narrows the gaps between beams 0
				// and 3 and between 1 and 2 by twice the offset in the left swing, or between 0
				// and 1 and between 2 and 3 in the right swing; negative offsets narrow the other
				// pairs. At full range the gap is 90 - 2 * range, which equals m_minAngle.
				if (this.m_isLeftSwing)
				{
					angles[0] = 45f - swingOffset;
					angles[3] = swingOffset - 45f;
					angles[1] = 135f + swingOffset;
					angles[2] = -swingOffset - 135f;
				}
				else
				{
					angles[0] = swingOffset + 45f;
					angles[3] = -swingOffset - 45f;
					angles[1] = 135f - swingOffset;
					angles[2] = swingOffset - 135f;
				}
				for (int i = 0; i < 4; i++)
				{
					this.UpdateLaser(ref this.m_lasers[i], ref this.m_laserDamageTimers[i], ref this.m_laserDamageOptimizes[i], ref this.m_fireStartEffects[i], ref this.m_fireEndEffects[i], angles[i], this.m_projectileTransforms[i]);
				}
			}
		}
		else
		{
			// In Rotate mode the beams keep their base yaws relative to the launcher while the
			// whole transform spins at m_attackRotateSpeed degrees per second.
			for (int j = 0; j < 4; j++)
			{
				this.UpdateLaser(ref this.m_lasers[j], ref this.m_laserDamageTimers[j], ref this.m_laserDamageOptimizes[j], ref this.m_fireStartEffects[j], ref this.m_fireEndEffects[j], this.m_laserAngles[j], this.m_projectileTransforms[j]);
			}
			base.transform.Rotate(this.m_axis, Time.deltaTime * this.m_attackRotateSpeed);
		}
		if (!this.m_isLaunching)
		{
			// One projectile per interval until the pattern's count is reached; TR_Laser and
			// m_userPrefab must both exist or no shot is taken.
			if (this.m_bulletIndex < this.m_bulletNumber[(int)this.m_bulletPattern])
			{
				Transform laser = this.TR_Laser;
				if (laser && this.m_userPrefab)
				{
					if (this.m_fireEffectPrefab)
					{
						Object.Instantiate(this.m_fireEffectPrefab, laser.position, Quaternion.identity);
					}
					switch (this.m_bulletPattern)
					{
					case FourfoldLaserLauncher.BulletPattern.RandomExplode:
					{
						GameObject bullet = this.GetBullet(this.m_bulletPrefab);
						if (bullet)
						{
							bullet.transform.position = this.m_bulletSendTrans.position;
							bullet.transform.rotation = Quaternion.identity;
							ExplodeBullet explodeBullet = bullet.GetComponent<ExplodeBullet>();
							if (explodeBullet)
							{
								// The landing point is drawn within a circle of radius r around
								// the target: x uniformly in [-r, r], then z within the circle's
								// half-chord at that x. Example: r = 3 and offsetX = 1.8 give z in
								// [-2.4, 2.4].
								float radius = explodeBullet.m_explodeRadius * this.m_bulletDistance;
								if (Global.IsNetWork)
								{
									Random.seed = this.m_NetworkRandomSeed + (this.m_attackRound + this.m_bulletIndex) * 60;
								}
								float offsetX = Random.Range(-radius, radius);
								float maxOffsetZ = Mathf.Sqrt(radius * radius - offsetX * offsetX);
								if (Global.IsNetWork)
								{
									Random.seed = this.m_NetworkRandomSeed + (this.m_attackRound + this.m_bulletIndex) * 30;
								}
								float offsetZ = Random.Range(-maxOffsetZ, maxOffsetZ);
								Vector3 position = this.m_target.transform.position;
								position.x += offsetX;
								position.z += offsetZ;
								explodeBullet.SetPosition(position, this.m_target.layer, this.m_missileRiseTime, this.m_missileSuspendTime);
								explodeBullet.SetOwner(base.gameObject, -1);
								explodeBullet.SetDamage(this.m_Actor.GetActorAttr(Attribute.AttributeEnum.AttackPower) * this.m_bulletDamageRatio, 0f, 0f);
								explodeBullet.m_weaponSendBuff = this.m_buffPrefabViaWeapon;
								bullet.SetActive(true);
							}
						}
						break;
					}
					case FourfoldLaserLauncher.BulletPattern.Redirect:
					{
						GameObject rocketObject = this.GetBullet(this.m_bulletPrefabRocket);
						if (rocketObject)
						{
							rocketObject.transform.position = this.m_bulletSendTrans.position;
							// Rockets leave pointing straight up, with the target set on them.
							rocketObject.transform.rotation = Quaternion.LookRotation(Vector3.up);
							Bullet rocket = rocketObject.GetComponent<Bullet>();
							if (rocket)
							{
								rocket.SetTarget(this.m_target);
								rocket.SetDirection(Vector3.up, this.m_target, 0f);
								rocket.SetDamage(this.m_Actor.GetActorAttr(Attribute.AttributeEnum.AttackPower) * this.m_bulletDamageRatio, 0f, 0f);
								rocket.SetOwner(base.gameObject, -1);
								rocket.m_weaponSendBuff = this.m_buffPrefabViaWeapon;
								rocketObject.SetActive(true);
							}
						}
						break;
					}
					case FourfoldLaserLauncher.BulletPattern.SplashBomb:
					{
						GameObject bombObject = this.GetBullet(this.m_bulletPrefabBomb);
						if (bombObject)
						{
							bombObject.transform.position = this.m_bulletSendTrans.position;
							bombObject.transform.rotation = Quaternion.identity;
							ExplodeBullet bomb = bombObject.GetComponent<ExplodeBullet>();
							if (bomb)
							{
								// Bomb i of n flies along yaw 360/n * i plus the start angle;
								// setting y to the horizontal length tilts it 45 degrees upward,
								// and the random factor of 0.5 to 1.5 varies its speed. The vector
								// (0, -15, 0) is passed alongside to SetDirection.
								Vector3 direction = this.GetDirection(this.m_bulletIndex, this.m_bulletNumber[(int)this.m_bulletPattern], this.m_bulltInitAngle);
								direction.y = direction.magnitude;
								if (Global.IsNetWork)
								{
									Random.seed = this.m_NetworkRandomSeed + (this.m_attackRound + this.m_bulletIndex) * 20;
								}
								bomb.SetDirection(direction.normalized * Random.Range(0.5f, 1.5f), this.m_target, 0f, new Vector3(0f, -15f, 0f));
								bomb.SetOwner(base.gameObject, -1);
								bomb.SetDamage(this.m_Actor.GetActorAttr(Attribute.AttributeEnum.AttackPower) * this.m_bulletDamageRatio, 0f, 0f);
								bomb.m_weaponSendBuff = this.m_buffPrefabViaWeapon;
								bombObject.SetActive(true);
							}
						}
						break;
					}
					}
					// The shot slot is consumed and the interval starts even if the pool had no
					// free object.
					this.m_isLaunching = true;
					this.m_missileTimer = this.m_missileInterval[(int)this.m_bulletPattern];
					this.m_bulletIndex++;
				}
			}
		}
		else
		{
			// After the interval the next shot is allowed; on the owning peer this is also where a
			// new random seed may be broadcast.
			this.m_missileTimer -= Time.deltaTime;
			if (this.m_missileTimer <= 0f)
			{
				this.m_missileTimer = 0f;
				this.m_isLaunching = false;
				if (Global.IsNetWork && base.networkView && base.networkView.isMine)
				{
					this.OnSetAttackCoolDown();
				}
			}
		}
	}
	/// <summary>
	/// Example: 6 bullets, index 2 and start angle 10 give yaw 130 degrees; sin goes to x and cos
	/// to z, so yaw 0 is the launcher's local forward, and the result is turned into world space.
	/// </summary>
	private Vector3 GetDirection(int idx, int num, float angle)
	{
		// Bullets are spread evenly as 360/num steps from the start offset.
		return base.transform.TransformDirection(new Vector3(Mathf.Sin((360f / num * idx + angle) * Mathf.Deg2Rad), 0f, Mathf.Cos((360f / num * idx + angle) * Mathf.Deg2Rad)));
	}
	public override void EndAttack()
	{
		base.EndAttack();
		// Only hides the effects; the lasers themselves are faded by UpdateEndAttack.
		for (int i = 0; i < 4; i++)
		{
			if (this.m_fireStartEffects[i])
			{
				this.m_fireStartEffects[i].SetActive(false);
			}
			if (this.m_fireEndEffects[i])
			{
				this.m_fireEndEffects[i].SetActive(false);
			}
		}
	}
	public override void UpdateEndAttack()
	{
		for (int i = 0; i < 4; i++)
		{
			// Each frame of the end phase fades all four lasers while the exhausted timer runs; at
			// zero the launcher switches to GetUp.
			this.LaserDisappear(ref this.m_lasers[i]);
		}
		this.m_exhaustedTimer -= Time.deltaTime;
		if (this.m_exhaustedTimer <= 0f)
		{
			this.m_exhaustedTimer = 0f;
			this.LaserState = Launcher.State.GetUp;
		}
	}
	public override void Die()
	{
		// Effects are destroyed at death, but the lasers and bullet pools remain until Destroy.
		Object.Destroy(this.m_aura);
		base.Die();
		for (int i = 0; i < 4; i++)
		{
			if (this.m_fireStartEffects[i])
			{
				Object.Destroy(this.m_fireStartEffects[i]);
			}
			if (this.m_fireEndEffects[i])
			{
				Object.Destroy(this.m_fireEndEffects[i]);
			}
		}
	}
	public override void Destroy()
	{
		base.Destroy();
		for (int i = 0; i < 4; i++)
		{
			Object.Destroy(this.m_lasers[i]);
		}
		for (int j = 0; j < 4; j++)
		{
			if (this.m_fireStartEffects[j])
			{
				Object.Destroy(this.m_fireStartEffects[j]);
			}
			if (this.m_fireEndEffects[j])
			{
				Object.Destroy(this.m_fireEndEffects[j]);
			}
		}
		this.DestroyBulletPool();
	}
	/// <summary>
	/// Pool objects that are still active are left alone, so projectiles already in flight are not
	/// removed.
	/// </summary>
	private void DestroyBulletPool()
	{
		if (this.m_BulletPool != null)
		{
			for (int i = 0; i < this.m_BulletPool.Length; i++)
			{
				if (this.m_BulletPool[i] && !this.m_BulletPool[i].activeSelf)
				{
					Object.Destroy(this.m_BulletPool[i]);
				}
			}
		}
		if (this.m_bulletPrefabRocket != null)
		{
			for (int j = 0; j < this.m_BulletPoolRocket.Length; j++)
			{
				if (this.m_BulletPoolRocket[j] && !this.m_BulletPoolRocket[j].activeSelf)
				{
					Object.Destroy(this.m_BulletPoolRocket[j]);
				}
			}
		}
		if (this.m_BulletPoolBomb != null)
		{
			for (int k = 0; k < this.m_BulletPoolBomb.Length; k++)
			{
				if (this.m_BulletPoolBomb[k] && !this.m_BulletPoolBomb[k].activeSelf)
				{
					Object.Destroy(this.m_BulletPoolBomb[k]);
				}
			}
		}
	}

	public override void AiOtherUpdate() // 统一所有敌人的ai心跳， 主要包括根据时间间隔发送同步目标随机数
	{
        base.AiOtherUpdate();
		if (Global.IsNetWork && base.networkView.isMine )
		{
			// Only the owning peer accumulates time toward the next seed broadcast.
			SynRandomSeedTimer += Time.deltaTime;
        } 
    }


	public void OnSetAttackCoolDown() // 在射子弹开始冷却时发送随机值同步请求
	{
        // A new seed is chosen only when more than SynRandomSeedTime seconds have passed since the
        // last one, so shots that end sooner keep the current seed. The new seed is sent to the
        // other peers through CallSynActorRandomSeed.
        if (Global.IsNetWork && base.networkView.isMine && SynRandomSeedTimer > SynRandomSeedTime) // 间隔时间
        {
			SynRandomSeedTimer = 0.0f;
            m_NetworkRandomSeed = Random.Range(0, 10000);
			CallSynActorRandomSeed(m_NetworkRandomSeed);            
        } 
    }
}
