using UnityEngine;

/// <summary>
/// A timed state on an actor. The buff object is a child of the actor that holds it and sits in
/// that actor's buff list (Actor.AddBuff). While it lives it can change attributes
/// (CalculationAttr) and answer care queries (BuffCare); after BuffTime seconds it ends itself.
/// </summary>
public class Buff : MonoBehaviour {

	/// <summary>
	/// What a buff can be asked about through Actor.BuffCare. A plain Buff answers the one set in
	/// m_buffCare with its sender and m_careParam; subclasses answer their own.
	/// </summary>
	public enum BuffCareEnum
	{
		NONE = -1,

		DIZZY = 0,				// stunned or frozen: the AI only plays dizzy
		ATTACK_SPEED,			// param[0] = attack animation speed multiplier
		FIX_POS,				// go = the puller, param[0] = largest step per frame
		FAKE_GUN,				// param[0] = energy orb count, param[1] = orb bullet damage
		TARGET_SELECT,			// go = the target the holder must attack
		REDUCE_DAMAGE_PERCENT,	// param[0] = fraction of damage taken away
		KNOCK_BACK,				// the holder's hits knock back
		DOUBLE_COMBO,			// the holder's kills count two combos
		CHAIN_CURE,				// param[0] = child ray count (ChainCureBuff)
		CANOT_DAMAGE,			// the holder takes no damage
		ABSORB_DAMAGE,			// param[0] = damage in, damage left out (AbsorbDamageBuff)
		SLOW_IMMUNITY,			// slowing debuffs are not added to the holder
		POISON_IMMUNITY,		// poison debuffs are not added to the holder
	}

	// "Family_Level": a buff of the same family replaces one of a lower or equal level.
	public string m_buffType;
	public bool m_IsDebuff = false;
	// When the same buff is added again, the new copy replaces the old one (its time restarts);
	// otherwise the old one stays and the copy is dropped.
	public bool m_IsNeedToReplace = true;

	public BuffCareEnum m_buffCare = BuffCareEnum.NONE;
	public float[] m_careParam = new float[Global.CARE_PARAM_NUM];

	// Seconds; 0 or less lasts until the buff is removed.
	public float m_buffTime = 0.0f;
	public float BuffTime
	{
		get { return m_buffTime; }
		set { m_buffTime = value; }
	}

	protected GameObject m_sender;
	protected GameObject m_accepter;
	protected Actor m_accepterActor;
	protected float m_sendTime;
	protected float m_lifeTime;
	protected bool m_isInit = false;
	protected bool m_isFadeOver = false;

	/// <summary>
	/// Puts a buff on accepter through its Actor. Returns the buff the actor holds for it, or null
	/// when there is no prefab, no Actor, the actor is immune, or a stronger buff of the family is
	/// already on.
	/// </summary>
	public static Buff AddBuff(GameObject buffPrefab, GameObject sender, GameObject accepter)
	{
		if (buffPrefab == null || accepter == null)
		{
			return null;
		}
		Actor actor = accepter.GetComponent<Actor>();
		Buff buff = buffPrefab.GetComponent<Buff>();
		if (actor == null || buff == null)
		{
			return null;
		}
		if (!buff.CanAddTo(actor))
		{
			return null;
		}
		return actor.AddBuff(buffPrefab, sender, accepter);
	}

	/// <summary>
	/// A buff carried by a weapon hit. The on-hit buff of the sender's weapon component lands only
	/// with the component's chance, for the component's time (table of the component's level).
	/// </summary>
	public static Buff AddBuffViaWeapon(GameObject buffPrefab, GameObject sender, GameObject accepter)
	{
		if (buffPrefab == null || accepter == null)
		{
			return null;
		}
		if (sender)
		{
			Actor senderActor = sender.GetComponent<Actor>();
			Equipment weapon = senderActor ? senderActor.GetEquip(Actor.EquipEnum.Weapon) : null;
			if (weapon && weapon.Comp && weapon.Comp.affectBuff == buffPrefab)
			{
				ComponentData data = DataTables.GetComponentData((int)weapon.Comp.m_componentType, weapon.ComLevel);
				Buff buff = buffPrefab.GetComponent<Buff>();
				if (data != null && buff)
				{
					// As the skills do, the values are written on the prefab before it is copied.
					float possibility;
					if (buff is ChangeAttrIntervalPoisonBuff)
					{
						ChangeAttrIntervalPoisonBuff poison = (ChangeAttrIntervalPoisonBuff)buff;
						possibility = data.m_damagePossibility;
						poison.m_damagePercent = data.m_damagePercent;
						poison.m_damageInterval = data.m_damageIntervel;
						poison.BuffTime = data.m_damageTime;
					}
					else
					{
						possibility = data.m_dizzyPossibility;
						buff.BuffTime = data.m_dizzyTime;
					}
					// Possibilities are whole percentages.
					if (Random.Range(0.0f, 1.0f) >= possibility / 100)
					{
						return null;
					}
				}
			}
		}
		return AddBuff(buffPrefab, sender, accepter);
	}

	/// <summary>
	/// Called on the prefab's buff before a copy is added. Bosses (m_canDizzy off) and plants that
	/// are not above ground cannot be stunned.
	/// </summary>
	public virtual bool CanAddTo(Actor accepter)
	{
		if (m_buffCare == BuffCareEnum.DIZZY)
		{
			if (!accepter.m_canDizzy)
			{
				return false;
			}
			Plant plant = accepter.GetComponent<Plant>();
			if (plant && !plant.CanBeDizzy())
			{
				return false;
			}
		}
		return true;
	}

	public virtual void InitBuff(GameObject sender, GameObject accepter)
	{
		m_sender = sender;
		m_accepter = accepter;
		m_accepterActor = accepter.GetComponent<Actor>();
		m_sendTime = Time.time;
		m_lifeTime = 0.0f;
		m_isInit = true;
		m_isFadeOver = false;
		transform.position = accepter.transform.position;
	}

	void Start()
	{
		// A copy the actor did not take (a weaker or kept duplicate) was never initialised.
		if (!m_isInit)
		{
			Destroy(gameObject);
		}
	}

	void Update()
	{
		if (LevelInfo.GAME_PAUSE)
		{
			return;
		}
		BuffUpdate();
	}

	protected virtual void BuffUpdate()
	{
		if (!m_isInit || m_isFadeOver)
		{
			return;
		}
		m_lifeTime += Time.deltaTime;
		if (m_buffTime > 0 && m_lifeTime >= m_buffTime)
		{
			BuffFadeOver();
			Destroy();
		}
	}

	public virtual bool BuffCare(BuffCareEnum careEnum, ref GameObject go, ref float[] param)
	{
		if (m_isFadeOver || careEnum == BuffCareEnum.NONE || careEnum != m_buffCare)
		{
			return false;
		}
		go = m_sender;
		for (int i = 0; i < param.Length && i < m_careParam.Length; i++)
		{
			param[i] = m_careParam[i];
		}
		return true;
	}

	/// <summary>
	/// The amount this buff adds to the attribute (baseValue is the value before buffs).
	/// </summary>
	public virtual float CalculationAttr(float baseValue, Attribute.AttributeEnum attrEnum)
	{
		return 0.0f;
	}

	public GameObject GetSender()
	{
		return m_sender;
	}

	public float GetSendTime()
	{
		return m_sendTime;
	}

	/// <summary>
	/// Ends the buff's effect; the object goes with Destroy (it is gone only at the end of the frame).
	/// </summary>
	public virtual void BuffFadeOver()
	{
		m_isFadeOver = true;
	}

	public virtual void Destroy()
	{
		Destroy(gameObject);
	}
}
