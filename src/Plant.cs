/*
 * Runs a burrowing plant enemy that cycles through Hide, TryToAppear, Move, Appear and Attack.
 * After hiding it picks a free spot near a target, moves there, surfaces, and attacks until the
 * target leaves alarm range; then it hides again and leaves an aura behind. Transitions go through
 * ChangeState, which applies them locally when offline and on the server, and the server forwards
 * them to other peers by RPC. Halfway through the hide and unhide animations, Invoke switches the
 * collider between trigger and solid and sets m_Actor.m_invalid to match.
 */
using UnityEngine;

public class Plant : MultiShotEnemy {

	public enum State {
		TryToAppear,
		Appear,
		Attack,
		Hide,
		Move
	};
	
	public float m_attackIdleTime = 0.5f;
	
	private string Animation_Unhide = "unhide";
	private string Animation_Hide = "hide";
	private string Animation_Attack_Idle = "attack_idle";
	private float timer;
	/// <summary>
	/// Starts true so that a Plant whose Hide entry never ran through ChangeStateSub, as on a
	/// networked non-server peer at Start, stays in Hide instead of leaving it on a zero timer.
	/// </summary>
	private bool m_hideDone = true;

	private State m_state = State.Hide;
	
	/// <summary>
	/// Offline, the change is applied locally; on the server, it is applied and broadcast. A
	/// networked client does nothing here and changes state only when an RPC arrives.
	/// </summary>
	private void ChangeState(State state) {
		if (!Global.IsNetWork) {
			ChangeStateSub(state);
		}
		if (Network.isServer) {
			ChangeStateSub(state);	
			CallChangeState((int)state);
		}
	}
	
	private void CallChangeState(int state) {
		if (networkView) {
			networkView.RPC("RPC_ChangeState", RPCMode.Others, state);
		}
	}
	
	[RPC]
	protected void RPC_ChangeState(int state)
    {
		ChangeStateSub((State)state);
	}
	
	private void ChangeStateSub(State state) {
		switch (state) {
		case State.TryToAppear:
			m_Actor.SetActorStop( true );
			break;
		case State.Appear:
			m_Actor.SetActorStop( true );
			AnimationManager.PlayAnimation(transform, Animation_Unhide);
			// timer holds the full unhide length for the Appear countdown in AiUpdate, while the
			// collider becomes solid at half that time.
			timer = AnimationManager.GetRealLength( transform, Animation_Unhide );
			Invoke( "MakeValid", timer * 0.5f );
			break;
		case State.Attack:{
				// Attack opens with m_attackIdleTime of cooldown. An ATTACK_SPEED buff sets the
				// idle loop's play rate to the buff's first parameter.
				m_Actor.SetAttackCoolDown( m_attackIdleTime );
				float fRate = 1f;
				GameObject causeBuffCharacter = null;
				float[] causeBuffParam = new float[Global.CARE_PARAM_NUM];
				if (m_Actor.BuffCare(Buff.BuffCareEnum.ATTACK_SPEED, ref causeBuffCharacter, ref causeBuffParam)) {
					fRate = causeBuffParam[0];
				}
				AnimationManager.PlayAnimation(transform, Animation_Attack_Idle, false, WrapMode.Loop, fRate);
			}
			break;
		case State.Hide:
			AnimationManager.PlayAnimation(transform, Animation_Hide);
			timer = AnimationManager.GetRealLength( transform, Animation_Hide );
			// Setting m_hideDone to false arms the one-time exit in AiUpdate's Hide branch.
			m_hideDone = false;
			Invoke( "MakeInvalid", timer * 0.5f );
			break;
		case State.Move:
			// In networked play the target is looked up again on entering Move, so a peer that
			// reached Move through an RPC, without running TryToAppear, also has one.
			if (Global.IsNetWork) {
				m_target = InitTarget();
			}
			m_Actor.SetActorStop( false );
			break;
		}
		m_state = state;
	}
	
	private void MakeInvalid() {
		collider.isTrigger = true;
		m_Actor.m_invalid = true;
	}
	
	private void MakeValid() {
		collider.isTrigger = false;
		m_Actor.m_invalid = false;
	}
	
	public override void Start () {
		base.Start();
		ChangeState(State.Hide);
	}

	public bool CanBeDizzy()
	{
		// Stunning is possible only while surfaced and attacking.
		return m_state == State.Attack;
	}
	
	public override void AiUpdate() {
		if (m_Actor.IsDead() || m_Actor.IsVanishing() || m_Actor.IsTeleporting()) {
			return;
		}

		switch (m_state) {
		case State.TryToAppear:
			TryToAppear();
			break;
		case State.Appear:
			// While surfacing, the plant keeps turning toward its target; Attack starts once the
			// full unhide length has elapsed.
			m_Actor.MoveToward( m_target );
			timer -= Time.deltaTime;
			if (timer <= 0) {
				timer = 0;
				ChangeState(State.Attack);
			}
			break;
		case State.Attack:
		        // Bosses skip the FIX_POS and DIZZY checks here.
		        if (!m_isBoss)
				{
					// 检查特殊buff的作用
					GameObject causeBuffCharacter = null;
					float[] causeBuffParam = new float[Global.CARE_PARAM_NUM];
					// Uses the same pull toward the caster as elsewhere: no step within 0.5 units
					// on an axis, otherwise at most |causeBuffParam[0]| per update. The pending
					// attack is then cancelled, and the break leaves the switch.
					if (m_Actor.BuffCare(Buff.BuffCareEnum.FIX_POS, ref causeBuffCharacter, ref causeBuffParam) && causeBuffCharacter) 
					{// 催眠
							Vector3 car = causeBuffCharacter.transform.position - m_Actor.LastPos;
							float x = 0;
							float z = 0;
							if (Mathf.Abs(car.x) > 0.5f) {
								x = car.x / Mathf.Abs(car.x);
							}
							if (Mathf.Abs(car.z) > 0.5f) {
								z = car.z / Mathf.Abs(car.z);
							}
							x *= Mathf.Min(Mathf.Abs(car.x), Mathf.Abs(causeBuffParam[0]));
							z *= Mathf.Min(Mathf.Abs(car.z), Mathf.Abs(causeBuffParam[0]));
							transform.position += new Vector3(x, 0, z);
							if (!AnimationManager.IsPlaying(transform, Animation_Attack_Idle)){
								AnimationManager.PlayAnimation(transform, Animation_Attack_Idle, WrapMode.Loop);
							}
							CancelAttack();
						    break;
					}
					if (m_Actor.BuffCare(Buff.BuffCareEnum.DIZZY, ref causeBuffCharacter, ref causeBuffParam)) 
					{// 晕眩
						DoDizzy();
						CancelAttack();
					    break;
					}
				}
			// A lost or invalid target, or one beyond alarm radius, sends the plant back into
			// Hide.
			if(!Global.IsValidObject(m_target)){
				m_target = null;
			}
			if (m_target) {
				float AlarmRadius = m_Actor.GetActorAttr( Attribute.AttributeEnum.AlarmRadius );
				if ((m_Actor.LastPos - m_target.transform.position).sqrMagnitude <= AlarmRadius * AlarmRadius) {
					UpdateAttack( (Weapon)m_Actor.GetEquip(Actor.EquipEnum.Weapon), m_target );
				}else{
					ChangeState(State.Hide);
				}
			}else{
				ChangeState(State.Hide);
			}
			break;
		case State.Hide:
			timer -= Time.deltaTime;
			// After the hide animation's full length, the aura is dropped once and the search for
			// a new spot begins.
			if (timer <= 0 && !m_hideDone) {
				timer = 0;
				m_hideDone = true;
				LeaveBulletAura();
				ChangeState(State.TryToAppear);
			}
			break;
		case State.Move:
			if (m_Actor.IsActorMoveStop()) {
				// Move ends when the actor has stopped. If the target is now farther than two
				// thirds of the alarm radius (beyond 6 for radius 9), a new spot is sought;
				// otherwise the plant surfaces.
				float AlarmRadius = m_Actor.GetActorAttr( Attribute.AttributeEnum.AlarmRadius ) * 2 / 3;
				if(m_target && (m_Actor.LastPos - m_target.transform.position).sqrMagnitude > AlarmRadius * AlarmRadius){
					ChangeState(State.TryToAppear);
				}
				else{
					// Only the view's owner surfaces. If that owner is not the server, ChangeState
					// does nothing locally, and CallPlantChangeState makes the server apply and
					// broadcast Appear.
					if (Global.IsNetWork) {
						if (networkView && networkView.isMine) {
							ChangeState(State.Appear);
                            CallPlantChangeState(((int)State.Appear));
						}
					}else{
						ChangeState(State.Appear);
					}
				}
			}
			break;
		}
	}

	void CancelAttack() 
	{
		Weapon weapon = ( Weapon )m_Actor.GetEquip( Actor.EquipEnum.Weapon );
		if (weapon) 
		{
			weapon.ClearAttackTime();
		}
	}
	
	/// <summary>
	/// Spawns the user bullet prefab's aura, if it has one, at the plant's last position at height
	/// 0.1, owned by the plant. It runs when a hide finishes and on death.
	/// </summary>
	private void LeaveBulletAura() {
		Bullet b = m_userPrefab.GetComponent<Bullet>();
		if (b.m_auraPrefab) {
			Vector3 aurapos = m_Actor.LastPos;
			aurapos.y = 0.1f;
			GameObject aura = (GameObject)GameObject.Instantiate(b.m_auraPrefab, aurapos, Quaternion.identity);
			Aura au = aura.GetComponent<Aura>();
			au.Owner = this.gameObject;
		}
	}

	/// <summary>
	/// Stops the actor and turns it toward the target. An attack starts only when MoveToward's
	/// return value exceeds 0.95 and the cooldown reports ready.
	/// </summary>
	public override void UpdateAttack (Weapon weapon, GameObject target) {

		if (weapon == null) {
			return;
		}
		if (target == null) {
			return;
		}
		m_Actor.SetActorStop( true );
		float diffDegree = m_Actor.MoveToward( target );

		if (diffDegree > 0.95f && m_Actor.IsAttackCoolDown()) {

			string attackAnimation = Global.Animation_Attack;
			string attackEndAnimation = Global.Animation_Attack_End;
			
			float fRate = 1f;
			GameObject causeBuffCharacter = null;
			float[] causeBuffParam = new float[Global.CARE_PARAM_NUM];
			if (m_Actor.BuffCare(Buff.BuffCareEnum.ATTACK_SPEED, ref causeBuffCharacter, ref causeBuffParam)) {
				fRate = causeBuffParam[0];
			}
			AnimationManager.PlayAnimation(transform, attackAnimation, fRate);
			AnimationManager.PlayAnimation(transform, attackEndAnimation, true, fRate);
			AnimationManager.PlayAnimation(transform, Animation_Attack_Idle, true, WrapMode.Loop, fRate);

			weapon.SetTarget( target );
			weapon.SetDamage( m_Actor.GetActorAttr( Attribute.AttributeEnum.AttackPower ), 0, 0 );
			weapon.PrepareObjectsAttacked( target );
			weapon.PlayEffect( attackAnimation, fRate );
			// Attack time is the clip length divided by the buff rate; for example, a 1.2 s clip
			// at rate 1.5 gives 0.8 s.
			weapon.SetAttackTime( AnimationManager.GetLength(transform, attackAnimation) / fRate );
			PostAttack();
			m_Actor.PlaySound( m_Actor.m_attackAudio );
			m_Actor.ActorState = Actor.State.Attack;
		}
	}

	/// <summary>
	/// Nothing happens when no target is found, the chosen spot is not walkable, or the plant's
	/// capsule placed there would overlap the character or enemy layers. The search simply repeats
	/// next update.
	/// </summary>
	public void TryToAppear() {
		
		GameObject target = InitTarget();
		if (target == null) {
			return;
		}
		
		Vector3 TargetPos = SelectPos(target.transform.position);
		bool isNodeWalkable = AstarPath.IsPosNodeWalkable(TargetPos);
		if (isNodeWalkable) {
			CapsuleCollider cc = GetComponent<CapsuleCollider>();
			float r = transform.localScale.x;
			
			// Capsule end centres are scaled by localScale.x. With height 2, radius 0.5, center
			// (0,1,0) and scale 1, the ends sit 0.5 and 1.5 above the spot.
			Vector3 point0 = TargetPos + (cc.center * r) + Vector3.down * (cc.height * r - cc.radius * r * 2) * 0.5f;
			Vector3 point1 = point0 + Vector3.up * (cc.height * r - cc.radius * r * 2);
			int nojump = 1 << LayerMask.NameToLayer( Global.CHARACTER_TAG )| 1 << LayerMask.NameToLayer( Global.ENEMY_TAG );
			bool overlap = Physics.CheckCapsule(point0, point1, cc.radius * r, nojump);
			if (!overlap) {
				m_target = target;
				m_Actor.TargetMovePosition = TargetPos;
				ChangeState(State.Move);
			}
		}
	}
	
	/// <summary>
	/// Offsets pos by a third to a half of the attack radius on each axis, using one random index
	/// for both axes, so the x and z offsets are either both negative or both positive. Example:
	/// radius 9 gives x in [pos.x-4.5, pos.x-2.97] with z in the matching negative range, or both
	/// positive.
	/// </summary>
	public Vector3 SelectPos(Vector3 pos) {
		
		float attackRange = m_Actor.GetActorAttr( Attribute.AttributeEnum.AttackRadius ) * 0.33f;
		float appearRange = m_Actor.GetActorAttr( Attribute.AttributeEnum.AttackRadius ) * 0.5f;
		
		float[] x = new float[2];
		float[] z = new float[2];
		x[0] = Random.Range(pos.x - appearRange, pos.x - attackRange);
		x[1] = Random.Range(pos.x + attackRange, pos.x + appearRange);
		z[0] = Random.Range(pos.z - appearRange, pos.z - attackRange);
		z[1] = Random.Range(pos.z + attackRange, pos.z + appearRange);
		
		int index = Random.Range(0, 2);
		Vector3 newpos = new Vector3(x[index], pos.y, z[index]);
		
		return newpos;
	}
	
	public override void Die()
    {
		LeaveBulletAura();
		base.Die();
	}
	public void CallPlantChangeState(int state)
    {
		if (networkView)
        {
			networkView.RPC("RPC_EventCallPlantChangeState", RPCMode.Others, state);
		}
	}
	[RPC]
	protected void RPC_EventCallPlantChangeState(int state)
    {
		// Applies through ChangeState, so only the server or offline play acts on it, and the
		// server then broadcasts it.
		Plant pt = GetComponent<Plant>();
		if (pt)
        {
			pt.ChangeState((State)state);
		}
	}
}
