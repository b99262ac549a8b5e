using UnityEngine;

/// <summary>
/// The AI of every enemy. It keeps a target (the nearest living character), walks to it and
/// attacks it through BaseAI, and on death leaves the level's enemy lists, counts the kill, drops
/// its coins, fades out and is destroyed. In network play the server chooses the targets and the
/// random seeds, and sends them to the other peers.
/// </summary>
public class Enemy : BaseCharacterAi
{
	/// <summary>
	/// What the enemy sends: the bullet of its gun, the ray of its ray weapon, the fire effect of a
	/// laser, the missiles or bullets of the launchers.
	/// </summary>
	public GameObject m_userPrefab;
	/// <summary>
	/// The buff carried by the bullets the enemy fires itself.
	/// </summary>
	public GameObject m_buffPrefabViaWeapon;
	public bool m_isBoss = false;
	/// <summary>
	/// The enemy dies after its first weapon hit.
	/// </summary>
	public bool m_isSelfExplode = false;
	/// <summary>
	/// Coins dropped on death.
	/// </summary>
	public int m_drop = 0;
	/// <summary>
	/// Effect played where the enemy is hit, at most once a second.
	/// </summary>
	public GameObject m_hurtSelectEffect;
	/// <summary>
	/// The stronger version used past Global.MAX_LEVEL and in later endless laps.
	/// </summary>
	public GameObject m_advancedVersion;
	[HideInInspector]
	public bool m_isAdv = false;

	protected GameObject m_target = null;
	/// <summary>
	/// Seed shared by the peers, so that random attacks fall the same way on each of them.
	/// </summary>
	protected int m_NetworkRandomSeed = 0;

	private float m_fadeOutTimer = 0.0f;
	private bool m_isDestroyed = false;
	private GameObject m_synTarget = null;

	public override void AiUpdate()
	{
		if (m_Actor.IsDead())
		{
			return;
		}

		// The target is looked for again every 10th frame only, to limit the cost.
		if (!Global.IsValidObject(m_target))
		{
			m_target = InitTarget();
		}
		else if ((Time.frameCount % 10) == 0)
		{
			m_target = RefreshTarget();
		}

		BaseAI(m_target, Actor.INVALID_POS);
	}

	/// <summary>
	/// The heartbeat of every enemy, dead or alive: the fade-out after death and the target sent to
	/// the other peers.
	/// </summary>
	public override void AiOtherUpdate()
	{
		if (m_Actor.ActorState == Actor.State.Die)
		{
			if (!AnimationManager.IsPlaying(transform, Global.Animation_Die))
			{
				m_Actor.ActorState = Actor.State.FadeOut;
				m_fadeOutTimer = m_Actor.m_fadeOutTime;
			}
		}
		else if (m_Actor.ActorState == Actor.State.FadeOut)
		{
			m_fadeOutTimer -= Time.deltaTime;
			if (m_fadeOutTimer <= 0 && !m_isDestroyed)
			{
				m_isDestroyed = true;
				m_Actor.DestroyActor();
			}
		}
		else if (Global.IsNetWork && Network.isServer && networkView && m_target != m_synTarget)
		{
			m_synTarget = m_target;
			if (m_target && m_target.networkView)
			{
				networkView.RPC("RPC_EventCallSetEnemyTarget", RPCMode.Others, m_target.networkView.viewID);
			}
		}
	}

	protected override void CreateWeapon()
	{
		// Enemy weapons are the prefabs of Character_Equipment/Weapon/enemy/.
		m_Actor.ChangeEquip(m_Actor.m_defaultWeaponA, Actor.EquipEnum.Weapon, false);
	}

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

		m_Actor.SetActorStop(true);
		float facingLevel = m_Actor.MoveToward(target);
		if (facingLevel <= 0.95f)
		{
			return;
		}

		float rate = 1.0f;
		GameObject caster = null;
		float[] param = new float[Global.CARE_PARAM_NUM];
		if (m_Actor.BuffCare(Buff.BuffCareEnum.ATTACK_SPEED, ref caster, ref param))
		{
			rate = param[0];
		}

		if (m_attackType == AttackType.Continous_Buff || m_attackType == AttackType.Continous_Attack)
		{
			// The wind-up and the attack loop start once; afterwards the weapon works each cooldown.
			if (m_Actor.ActorState == Actor.State.Idle || m_needToReturnFromSkill)
			{
				m_needToReturnFromSkill = false;
				AnimationManager.PlayAnimation(transform, Global.Animation_Attack_Prepare, rate);
				AnimationManager.PlayAnimation(transform, Global.Animation_Attack, true, WrapMode.Loop, rate);
				weapon.SetTarget(target);
				m_Actor.PlaySound(m_Actor.m_attackAudio);
			}
			m_Actor.ActorState = Actor.State.Attack;

			if (m_Actor.IsAttackCoolDown())
			{
				weapon.SetTarget(target);
				weapon.SetDamage(m_Actor.GetActorAttr(Attribute.AttributeEnum.AttackPower), 0, 0);
				PostAttack();
			}
			return;
		}

		if (m_Actor.IsAttackCoolDown())
		{
			m_currentAttackAnim = Global.Animation_Attack;
			m_currentAttackEndAnim = Global.Animation_Attack_End;
			AnimationManager.PlayAnimation(transform, m_currentAttackAnim, rate);
			AnimationManager.PlayAnimation(transform, m_currentAttackEndAnim, true, rate);
			AnimationManager.PlayAnimation(transform, Global.Animation_Idle, true, WrapMode.Loop);

			weapon.SetTarget(target);
			weapon.SetDamage(m_Actor.GetActorAttr(Attribute.AttributeEnum.AttackPower), 0, 0);
			weapon.PrepareObjectsAttacked(target);
			weapon.PlayEffect(m_currentAttackAnim, rate);
			// The hit comes with the attack clip, scaled by the attack-speed buff.
			weapon.SetAttackTime(AnimationManager.GetLength(transform, m_currentAttackAnim) / rate);
			// PostAttack comes before the shot, which a gun fires on a later frame: it may still
			// turn the gun (RandomShotEnemy).
			PostAttack();
			m_Actor.PlaySound(m_Actor.m_attackAudio);
			m_Actor.ActorState = Actor.State.Attack;
		}
	}

	public override void Die()
	{
		// A self-exploding enemy is also told to die by its weapon, so a second call is ignored.
		if (m_Actor.IsDead())
		{
			return;
		}
		base.Die();
		m_target = null;

		if (LevelInfo.Active != null)
		{
			LevelInfo.Active.m_currentEnemyObjects.Remove(gameObject);
			LevelInfo.Active.m_currentEnemyActors.Remove(m_Actor);
			LevelInfo.Active.EnemyKillNum++;
			if (LevelInfo.Active.ActiveTimeFreeze)
			{
				LevelInfo.Active.m_killNumberDuringTimeFreeze++;
			}
			if (m_isBoss)
			{
				LevelInfo.Active.Event_RefreshBoss();
			}
		}

		if (UIGameManager.Active != null)
		{
			UIGameManager.Active.killedEnemyNum++;
			UIGameManager.Active.UpdateProgressBar(UIGameManager.Active.CalcTrunValue());
		}

		// The endless score board counts the kill for the character that made it; its owner sends
		// the new count to the other peer.
		CharacterAi killer = Attacker ? Attacker.GetComponent<CharacterAi>() : null;
		if (killer && EndlessLevel.Active != null && (!Global.IsNetWork || killer.networkView.isMine))
		{
			killer.Endless_EnemyKilledNumber = killer.Endless_EnemyKilledNumber + 1;
			if (m_isBoss)
			{
				killer.Endless_BossKilledNumber = killer.Endless_BossKilledNumber + 1;
			}
			if (Global.IsNetWork)
			{
				killer.networkView.RPC("RPC_EventCallEnemyKilledNumber", RPCMode.Others, killer.Endless_EnemyKilledNumber);
				if (m_isBoss)
				{
					killer.networkView.RPC("RPC_EventCallBossKilledNumber", RPCMode.Others, killer.Endless_BossKilledNumber);
				}
			}
		}

		if (m_drop > 0 && UserPack.Active)
		{
			UserPack.Active.InitCoin(m_Actor.LastPos, m_drop);
		}
	}

	/// <summary>
	/// Coins for the given level: the value set on the prefab, as the basic stats of
	/// BaseCharacterAi are.
	/// </summary>
	virtual public int GetDrop(int level)
	{
		return m_drop;
	}

	/// <summary>
	/// The first target: the nearest valid character. Where another peer chooses (network
	/// client), the target it sent.
	/// </summary>
	protected virtual GameObject InitTarget()
	{
		if (!NetworkCheckEnemyNeedChangeTarget())
		{
			return m_target;
		}
		return GetNearestCharacter();
	}

	/// <summary>
	/// The target looked at again: a valid target within attack radius is kept, otherwise the
	/// nearest valid character (null if none is left).
	/// </summary>
	protected virtual GameObject RefreshTarget()
	{
		if (!NetworkCheckEnemyNeedChangeTarget())
		{
			return m_target;
		}
		if (Global.IsValidObject(m_target) && m_Actor.IsInAttackRadius(m_target))
		{
			return m_target;
		}
		return GetNearestCharacter();
	}

	private GameObject GetNearestCharacter()
	{
		if (LevelInfo.Active == null)
		{
			return null;
		}
		GameObject nearest = null;
		float nearestDistance = 0;
		foreach (GameObject character in LevelInfo.Active.m_currentCharObjects)
		{
			if (Global.IsValidObject(character))
			{
				float distance = (character.transform.position - m_Actor.LastPos).sqrMagnitude;
				if (nearest == null || distance < nearestDistance)
				{
					nearest = character;
					nearestDistance = distance;
				}
			}
		}
		return nearest;
	}

	/// <summary>
	/// Whether this peer chooses the enemy's targets: offline always, in network play the server,
	/// which sends its choice to the others (AiOtherUpdate).
	/// </summary>
	protected bool NetworkCheckEnemyNeedChangeTarget()
	{
		if (!Global.IsNetWork)
		{
			return true;
		}
		return Network.isServer;
	}

	protected void CallSynActorRandomSeed(int seed)
	{
		if (networkView)
		{
			networkView.RPC("RPC_EventCallSynActorRandomSeed", RPCMode.Others, seed);
		}
	}

	[RPC]
	protected void RPC_EventCallSynActorRandomSeed(int seed)
	{
		m_NetworkRandomSeed = seed;
	}

	[RPC]
	protected void RPC_EventCallSetEnemyTarget(NetworkViewID viewId)
	{
		if (LevelInfo.Active)
		{
			foreach (GameObject character in LevelInfo.Active.m_currentCharObjects)
			{
				if (character && character.networkView && character.networkView.viewID == viewId)
				{
					m_target = character;
					break;
				}
			}
		}
	}
}
