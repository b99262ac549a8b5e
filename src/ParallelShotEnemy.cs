/*
 * Drives an enemy that walks toward its target and, once in attack range with its cooldown ready,
 * stands still and sweeps its facing through an arc while firing volleys from both hands. When a
 * missile prefab is set, it also fires missiles that alternate between two spine points. AiUpdate
 * runs a three-state machine (LockTarget, Move, Shoot), and every transition goes through the
 * PSState setter, so ChangeState's entry work runs before the new state is stored. Bullets come
 * from two fixed-size pools built once in Start and reused round-robin by GetBullet. Destroy
 * removes the pooled objects that are not in flight.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParallelShotEnemy : Enemy {

	public enum State {
		LockTarget,
		Move,
		Shoot
	};

	public GameObject m_missile;
	
	/// <summary>
	/// Spine muzzles for missiles; they stay null unless m_missile is assigned when Start runs.
	/// </summary>
	private Transform m_spineTransLeft = null;
	private Transform m_spineTransRight = null;
	public float m_shootInteval = 0.5f;
	public float m_rotateAngle = 90f;
	public int m_shootTime = 3;

	/// <summary>
	/// Length of the Shoot sweep in seconds, set in Start as m_shootInteval * (m_shootTime - 1).
	/// With the defaults, 0.5 * 2 gives 1 s, so volleys land at 0, 0.5 and 1 s, with the first and
	/// last at the two ends of the arc.
	/// </summary>
	private float m_shootDuration = 0;
	/// <summary>
	/// Number of volleys fired so far in the current sweep; it sets the next fire time and picks
	/// which spine muzzle the missile uses.
	/// </summary>
	private int m_currentShootIndex = 0;
	private Vector3 m_fromDirection = Vector3.zero;
	private Vector3 m_toDirection = Vector3.zero;
	private float m_rotateElapsedTime = 0f;

	private List<Transform> m_projectileTransform = new List<Transform> ();
	
	/// <summary>
	/// Fixed-size pools; each cache index marks where the next GetBullet search starts.
	/// </summary>
	private GameObject[] m_BulletPool;
	private int m_BulletCacheIndex;
	private GameObject[] m_BulletPoolRocket;
	private int m_BulletCacheIndexRocket;

	private State m_state = State.LockTarget;
	public State PSState {
		get{ return m_state; }
		set{ ChangeState(value); }
	}

	private void ChangeState(State state) {

		switch (state) {
		case State.LockTarget:
			// Re-entering LockTarget keeps an idle loop that is already playing instead of
			// restarting it.
			if (!AnimationManager.IsPlaying(transform, Global.Animation_Idle)) {
				AnimationManager.PlayAnimation(transform, Global.Animation_Idle, WrapMode.Loop);
			}
			break;
		case State.Move:
			m_Actor.SetActorStop(false);
			break;
		case State.Shoot:
			// The cooldown restarts when the sweep begins, so Move cannot trigger another Shoot
			// until it reports ready again.
			m_Actor.SetAttackCoolDown();
			m_Actor.SetActorStop(true);
			// The sweep starts m_rotateAngle / 2 to one side of the target and ends a further 90
			// degrees round, so with the default 90 it runs from +45 to -45 degrees around the
			// target.
			transform.LookAt(m_target.transform.position);
			transform.Rotate(Vector3.up, m_rotateAngle * 0.5f, Space.World);
			m_fromDirection = transform.forward;
			m_toDirection = Quaternion.Euler(new Vector3(0, -90, 0)) * transform.forward;
			m_rotateElapsedTime = 0;
			m_currentShootIndex = 0;

			break;
		}

		m_state = state;
	}

	public override void Start () {
		base.Start();
		PSState = State.LockTarget;
		InitBulletPool();
		Transform shoot1 = Global.GetTransform(transform, "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand/Projectile");
		Transform shoot2 = Global.GetTransform(transform, "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Neck/Bip001 L Clavicle/Bip001 L UpperArm/Bip001 L Forearm/Bip001 L Hand/Projectile1");
		m_projectileTransform.Add(shoot1);
		m_projectileTransform.Add(shoot2);
		m_shootDuration = m_shootInteval * (m_shootTime - 1);

		if (m_missile) {
			m_spineTransLeft = Global.GetTransform(transform, "Bip001/Bip001 Pelvis/Bip001 Spine/Projectile3");
			m_spineTransRight = Global.GetTransform(transform, "Bip001/Bip001 Pelvis/Bip001 Spine/Projectile2");
		}
	}

	/// <summary>
	/// The user-prefab pool is always allocated with 15 slots but stays full of nulls when
	/// m_userPrefab is unset, and GetBullet skips null slots. The rocket pool is allocated only
	/// when m_missile is set.
	/// </summary>
	private void InitBulletPool() {
		m_BulletPool = new GameObject[15];
		if (m_userPrefab) {
			for (int i = 0; i < m_BulletPool.Length; ++i) {
				m_BulletPool[i] = (GameObject)GameObject.Instantiate(m_userPrefab);
				m_BulletPool[i].SetActive(false);
			}
			m_BulletCacheIndex = 0;
		}
		if (m_missile) {
			m_BulletPoolRocket = new GameObject[10];
			for (int i = 0; i < m_BulletPoolRocket.Length; ++i) {
				m_BulletPoolRocket[i] = (GameObject)GameObject.Instantiate(m_missile);
				m_BulletPoolRocket[i].SetActive(false);
			}
			m_BulletCacheIndexRocket = 0;
		}
	}
	
	/// <summary>
	/// Scans at most one full lap starting from the cache index, advancing the index past every
	/// slot it looks at, and returns the first existing inactive object. For example, with index 14
	/// of 15 it checks slot 14, then 0, 1 and so on. It returns null when every slot is active or
	/// the prefab matches neither pool.
	/// </summary>
	private GameObject GetBullet(GameObject bulletPrefab) {
		if (bulletPrefab == m_userPrefab) {
			for (int i = 0; i < m_BulletPool.Length; ++i) {
				GameObject go = m_BulletPool[m_BulletCacheIndex];
				m_BulletCacheIndex = (m_BulletCacheIndex + 1) % m_BulletPool.Length;
				if (go && !go.active) {
					return go;
				}
			}
		}else if (bulletPrefab == m_missile){
			for (int i = 0; i < m_BulletPoolRocket.Length; ++i) {
				GameObject go = m_BulletPoolRocket[m_BulletCacheIndexRocket];
				m_BulletCacheIndexRocket = (m_BulletCacheIndexRocket + 1) % m_BulletPoolRocket.Length;
				if (go && !go.active) {
					return go;
				}
			}
		}
		return null;
	}

	public override void AiUpdate () {
		if (m_Actor.IsDead() || m_Actor.IsVanishing() || m_Actor.IsTeleporting()) {
			return;
		}

		// 检查特殊buff的作用
		GameObject causeBuffCharacter = null;
		// The buff query may overwrite this array through its ref parameter, so this allocation only
		// sets a default.
		float[] causeBuffParam = new float[Global.CARE_PARAM_NUM];
		// FIX_POS takes priority over DIZZY and over the state machine: while it holds, the enemy
		// is pulled toward the buff's caster and does nothing else this update.
		if (m_Actor.BuffCare(Buff.BuffCareEnum.FIX_POS, ref causeBuffCharacter, ref causeBuffParam)) {
			// 催眠
			if (causeBuffCharacter) {
				Vector3 car = causeBuffCharacter.transform.position - m_Actor.LastPos;
				float x = 0;
				float z = 0;
				// On each axis there is no pull within 0.5 units; otherwise the step is the axis
				// sign times the smaller of the distance and |causeBuffParam[0]|. Example: car.x =
				// 3 with param 0.2 gives +0.2 this update, while car.x = -0.3 gives 0.
				if (Mathf.Abs(car.x) > 0.5f) {
					x = car.x / Mathf.Abs(car.x);
				}
				if (Mathf.Abs(car.z) > 0.5f) {
					z = car.z / Mathf.Abs(car.z);
				}
				x *= Mathf.Min(Mathf.Abs(car.x), Mathf.Abs(causeBuffParam[0]));
				z *= Mathf.Min(Mathf.Abs(car.z), Mathf.Abs(causeBuffParam[0]));
				transform.position += new Vector3(x, 0, z);
			}
			return;
		}else if (m_Actor.BuffCare(Buff.BuffCareEnum.DIZZY, ref causeBuffCharacter, ref causeBuffParam)) {
			DoDizzy();
			return;
		}

		switch (PSState) {
		case State.LockTarget:
			// A valid target skips straight to Move; otherwise a new target is looked up each
			// update until one is found.
			if (Global.IsValidObject(m_target)) {
				PSState = State.Move;
			}else{
				m_target = InitTarget();
			}
			break;
		case State.Move:{
				// Targets are refreshed only every tenth frame.
				if (Time.frameCount % 10 == 0) {
					m_target = RefreshTarget();
				}
				if(m_target){
					Vector3 targetPos = m_target.transform.position;
					m_Actor.TargetMovePosition = targetPos;
					float AttackRadius = m_Actor.GetActorAttr( Attribute.AttributeEnum.AttackRadius );
					if ((targetPos - m_Actor.LastPos).sqrMagnitude <= AttackRadius * AttackRadius) {
						// A ready cooldown starts the sweep; otherwise the enemy stays put and
						// turns toward the target.
						if (m_Actor.IsAttackCoolDown()) {
							PSState = State.Shoot;
						}else{
							if (!m_Actor.IsActorMoveStop()) {
								m_Actor.SetActorStop(true);
							}
							Vector3 from = transform.forward;
							Vector3 to = targetPos - m_Actor.LastPos;
							float diff = Vector3.Angle(from, to);
							// Dividing by the remaining angle makes each step a fixed rotateSpeed
							// * deltaTime degrees. For example, speed 180 at 0.02 s turns 3.6
							// degrees, which is t = 0.1 when 36 degrees remain.
							Vector3 result = Vector3.Slerp(from, to, m_Actor.GetActorAttr( Attribute.AttributeEnum.RotateSpeed ) * Time.deltaTime / diff);
							transform.rotation = Quaternion.LookRotation(result);
						}
					}else if (m_Actor.IsActorMoveStop()) {
						m_Actor.SetActorStop(false);
					}
				}
			}
			break;
		case State.Shoot:{
				float shootTime = m_currentShootIndex * m_shootInteval;
				// Fires when this frame's window [elapsed, elapsed + deltaTime] reaches the next
				// volley time. At most one volley fires per update, since the index advances by
				// one.
				if (m_rotateElapsedTime <= shootTime && m_rotateElapsedTime + Time.deltaTime >= shootTime) {
					if (m_missile && m_spineTransLeft && m_spineTransRight) {
						// Even volleys use the left spine muzzle and odd volleys the right.
						if (m_currentShootIndex % 2 == 0) {
							SendBullet(m_missile, m_spineTransLeft.position, transform.forward);
						}else{
							SendBullet(m_missile, m_spineTransRight.position, transform.forward);
						}
					}
					// Each volley also fires one user-prefab bullet from each hand muzzle, all
					// along the current forward.
					for (int i = 0; i < m_projectileTransform.Count; i++) {
						SendBullet(m_userPrefab, m_projectileTransform[i].position, transform.forward);
					}
					AnimationManager.PlayAnimation(transform, Global.Animation_Attack);
					m_currentShootIndex ++;
				}
				m_rotateElapsedTime += Time.deltaTime;
				// Slerp clamps the fraction at 1. The last volley, timed at exactly
				// m_shootDuration, fires in the same update in which the sweep ends and returns to
				// LockTarget.
				Vector3 result = Vector3.Slerp(m_fromDirection, m_toDirection, m_rotateElapsedTime / m_shootDuration);
				transform.rotation = Quaternion.LookRotation(result);

				if (m_rotateElapsedTime >= m_shootDuration) {
					m_rotateElapsedTime = m_shootDuration;
					PSState = State.LockTarget;
				}
			}
			break;
		}
	}

	/// <summary>
	/// Each bullet is positioned and configured while still inactive and only then activated. A
	/// missing prefab or an exhausted pool drops the shot without error.
	/// </summary>
	private void SendBullet(GameObject bulletPrefab, Vector3 pos, Vector3 direction) {
		if (bulletPrefab) {
			GameObject go = GetBullet( bulletPrefab );
			if (go) {
				go.transform.position = pos;
				go.transform.rotation = Quaternion.LookRotation(direction);
				Bullet bul = go.GetComponent<Bullet>();
				bul.SetTarget ( m_target );
				bul.SetDirection ( direction, m_target, 0f );
				bul.SetDamage( m_Actor.GetActorAttr( Attribute.AttributeEnum.AttackPower ), 0, 0 );
				bul.SetOwner( gameObject, -1 );
				bul.m_weaponSendBuff = m_buffPrefabViaWeapon;
				go.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Left empty, so this enemy equips no weapon here; its shots come from the bullet pools.
	/// </summary>
	protected override void CreateWeapon() {
	}

	public override void Destroy() {
		base.Destroy();
		DestroyBulletPool();
	}
	
	/// <summary>
	/// Only inactive pooled objects are destroyed; bullets still active at this point are left in
	/// the scene.
	/// </summary>
	private void DestroyBulletPool() {
		if (m_BulletPool != null) {
			for (int i = 0; i < m_BulletPool.Length; ++i) {
				if (m_BulletPool[i] && !m_BulletPool[i].active) {
					GameObject.Destroy(m_BulletPool[i]);
				}
			}
		}
		
		if (m_BulletPoolRocket != null) {
			for (int i = 0; i < m_BulletPoolRocket.Length; ++i) {
				if (!m_BulletPoolRocket[i].active) {
					GameObject.Destroy(m_BulletPoolRocket[i]);
				}
			}
		}
	}
}
