/*
 * Runs one skill as a per-frame state machine with a cooldown timer. Update does nothing while the
 * level is paused; otherwise it counts the cooldown down by frame time and then calls the virtual
 * handler for the current State. UseSkill moves an idle, cooled-down skill into STAR_USE and
 * records its user, and the handlers then step it through WAITING_SELECT, CASTING and USING or
 * USE_OVER back to WAITED. Using restarts the cooldown, and subclasses change behaviour by
 * overriding the handlers, IsCanUse, SkillCare and CalculationAttr.
 */
using UnityEngine;

public class Skill : MonoBehaviour{

	public GameObject m_effectPerfab;
	public float m_castTime;

	//技能使用者的类型（当前是Friend还是Enemy）
	public Global.CharIndex m_SkillOwnerType ;
	public SKILL_TYPE m_skillType;
	public int m_describeId;
	public int m_nameTextId;

	public int m_unlockLevel = 1;

	public int m_Order;
	public bool m_isPassiveSkill = false;

	public string UI_NAME = "Skill_Girl_Summon" ;
	/// <summary>
	/// Seconds spent in CASTING. The State setter zeroes it on entry, and Casting sets it to -1
	/// when the cast ends so the finishing step runs only once.
	/// </summary>
	protected float m_curCast;

	public string m_useAnimation = "skill";
	public string m_useEndAnimation = "skill_end";

	protected GameObject m_skillUser ;

	public enum SKILL_TYPE
	{
		NONE = -1 ,
		
		VALKYRIE = 0 ,
		ENERGYORB ,
		FASTRELOAD ,
		MINE ,
		ADRENALINE ,
		BLACK_HOLE , 
		TIME_FREEZE  ,
		DEFLECTION_SHIELD , //防护罩	
		STRENGTHEN ,	  //情绪燃烧
		VACUUM ,		//真空	

		MAX_NUM,

	}

	public enum SkillCareEnum
	{
		AUTO_PICKUP = 0,
		SKILL_CD,
	}
	public enum RadiusPointType
	{
		Myself,
		UserSelectPoint,
		PointOnSelf = Myself,
	}
	public enum TargetType
	{
		Friend,
		Enemy,
		Buff = Friend,
		Self = Friend,
	}

	public enum SKILL_STATE
	{
		WAITED ,		//等待状态
		STAR_USE ,		//开始使用
		WAITING_SELECT ,  //等待选取目标
		CASTING	,			//技能施放
		USING	,			//使用技能
		USE_OVER , 			//完成

		PASSIVE			//被动技能

	}
	private SKILL_STATE m_state = SKILL_STATE.WAITED;
	/// <summary>
	/// Remaining cooldown in seconds. Zero or less means ready, and UpdateCoolDown clamps it at
	/// zero.
	/// </summary>
	private float m_coolDown;
	public float m_coolDownTime;

	public enum SKILL_CARE
	{
		ALL_COOL_DOWN
	}

	public bool IsUsing()
	{
		if (State != Skill.SKILL_STATE.WAITED)
			return true;
		return false;
	}

	public SKILL_STATE State
	{
		get {return m_state; }
		set 
		{ 
			m_state = value;
						
			// Every entry into CASTING restarts the cast timer, including a re-entry from a
			// subclass.
			if (m_state == SKILL_STATE.CASTING)
			{
				m_curCast = 0;
			}
		}
	}

	void Awake()
	{
	}
	
	public virtual void Start () {
	}

	public void SetUser(GameObject user)
	{
		m_skillUser = user;
	}

	public float GetCurrentCoolDown()
	{		
		float coolDown = m_coolDownTime;

		if (m_skillUser != null && m_skillUser.tag == Global.CHARACTER_TAG)
		{
			Actor act = m_skillUser.GetComponent<Actor>() as Actor;
			if (act != null)
			{
				float[] param = new float[Global.CARE_PARAM_NUM];
				// The base time is scaled only when the user is tagged as a character, has an
				// Actor, and ActorSkillCare reports true.
				if (act.ActorSkillCare(SkillCareEnum.SKILL_CD ,  ref param))
				{
				// For example, a base of 10 with param[0] = 0.2 gives 10 + 2 = 12 seconds, while a
				// negative param[0] shortens it.
				coolDown = coolDown + coolDown*param[0];
				}

			}
		}

		return coolDown;
	}

	protected void SetCoolDown(float coolDown)
	{
		m_coolDownTime = coolDown;
	}
	protected void ResetCoolDown()
	{
		m_coolDown = GetCurrentCoolDown();
	}
	public void UpdateCoolDown(float time)
	{
		float preCoolDown = m_coolDown;
		m_coolDown -= time;

		// This test passes only on the frame when the cooldown crosses from positive to zero or
		// below.
		if (preCoolDown > 0 && m_coolDown <=0 && m_skillUser != null && m_skillUser.tag == Global.CHARACTER_TAG)
		{
			Actor act = m_skillUser.GetComponent(typeof(Actor)) as Actor;
			if (act != null)
			{
				//找到本技能在actor中的位置
				for (int i = 0 ; i < Actor.GetSkillSize() ; ++i)
				{
					Skill skill = act.GetSkill(i);
					if (skill != null && skill.gameObject.GetInstanceID() == gameObject.GetInstanceID())
					{
						break;
					}
				}
			}
		}

		// The clamp keeps GetLeftCoolDown from going negative.
		if (m_coolDown < 0)
		{
			m_coolDown = 0;
		}
	}
	public bool IsCoolDown()
	{
		if (m_coolDown <= 0)
		{
			return true;
		}

		return false;
	}
	public int GetLeftCoolDown()
	{
		// The cast truncates, so 2.7 reads as 2. A remaining 0.5 reads as 0 even though IsCoolDown
		// is still false.
		int leftTime = (int)m_coolDown;
		return leftTime;
	}

	public void InitSkillData(int dataId)
	{
	}

	protected virtual void Waited()
	{
	}
	
	protected virtual void StarUse()
	{
		State = SKILL_STATE.WAITING_SELECT;
	}
	
	protected virtual void WaitingSelect()
	{
		//上面技能选择界面时直接进入施法状态；
		//下面的可由子类再加等待选择目标
		State = SKILL_STATE.CASTING;
	}
	
	private void PlayUseEffect()
	{
		if (m_effectPerfab)
		{
			// The effect spawns at the user's pose and is parented to the user so it follows them.
			// This needs m_skillUser, which StartAnimationAndEffect checks first.
			GameObject effect = (GameObject)GameObject.Instantiate(m_effectPerfab , m_skillUser.transform.position , m_skillUser.transform.rotation) as GameObject;
			//使用技能的角色朝向与进行绑定
			effect.transform.parent = m_skillUser.transform;
		}
	}
	private void PlayGeneralEffect()
	{
	}
	
	protected virtual void Casting()
	{
		//这个仅仅显示技能施放动态过程，不伤害与目标发生作用
		if (m_curCast != -1)
		{
			// With m_castTime 0, the cast finishes on the first CASTING frame. Otherwise deltaTime
			// accumulates until it reaches m_castTime.
			if (m_curCast >= m_castTime)
			{
				m_curCast = -1;
				PlayGeneralEffect();
				StartAnimationAndEffect();
			}
			else
			{
				m_curCast += Time.deltaTime;
			}
		}
	}

	
	protected void StartAnimationAndEffect()
	{
		if (m_skillUser)
		{
			//播放特效
			PlayUseEffect();

			//转入使用技能状态
			Using();
		}
		else
		{
			//没有用户释放技能直接退出
			State = SKILL_STATE.USING;
		}
	}

	protected virtual void Using()
	{
		// The cooldown starts when the skill takes effect, not when UseSkill is called.
		ResetCoolDown();
		State = SKILL_STATE.USE_OVER;
	}

	protected virtual void UseOver()
	{
		State = SKILL_STATE.WAITED;
	}
	
	public virtual void PassiveUpdate()
	{
		
	}

	public virtual bool UseSkill(GameObject mySelf)
	{
		if (State == SKILL_STATE.PASSIVE)
		{
			ScreenInfo.AddInfo("THIS IS A PASSIVE SKILL !!!");
			return false;
		}

		if (IsCoolDown())
		{
			// The user is recorded before IsCanUse runs, even if the use is then refused. A
			// refusal from IsCanUse returns false with no message.
			m_skillUser = mySelf;

			if (IsCanUse())
			{
				if (State == SKILL_STATE.WAITED)
				{
					State = SKILL_STATE.STAR_USE;
					return true;
				}
				else
				{
					ScreenInfo.AddInfo("IN USING");
					return false;
				}
			}
		}
		else
		{
			ScreenInfo.AddInfo("NOT COOL DOWN!!!");
		}

		return false;
	}

	protected virtual bool IsCanUse()
	{
		return true;
	}
	//作为技能状态的
	public virtual bool SkillCare(SkillCareEnum careType , ref float[] param)
	{
		
		return false;
	}
	public virtual float CalculationAttr(float baseValue , Attribute.AttributeEnum attrEnum)
	{
		// The base class returns 0 for every attribute, whatever baseValue is.
		float value = 0;

		switch (attrEnum)
		{
		case Attribute.AttributeEnum.MaxHp:
			break;
		case Attribute.AttributeEnum.Defence:
			break;
		case Attribute.AttributeEnum.AttackPower:
			break;
		case Attribute.AttributeEnum.MoveSpeed:
			break;
		case Attribute.AttributeEnum.RotateSpeed:
			break;
		case Attribute.AttributeEnum.AttackInterval:
			break;
		case Attribute.AttributeEnum.AttackRadius:
			break;
		case Attribute.AttributeEnum.Ac:
			break;
		case Attribute.AttributeEnum.CriticalRate:
			break;
		case Attribute.AttributeEnum.CriticalDamage:
			break;
		}


		return value;
	}
	//-------主循环------
	// Update is called once per frame
	void Update () {
		// While paused, both the cooldown and the state machine stand still.
		if (LevelInfo.GAME_PAUSE == true)
			return;

		UpdateCoolDown(Time.deltaTime);
		SkillUpdate();
	}

	public virtual void SkillUpdate()
	{
		switch (State)
		{
			case Skill.SKILL_STATE.WAITED:
				Waited();
				break;
			case Skill.SKILL_STATE.STAR_USE:
				StarUse();
				break;
			case Skill.SKILL_STATE.WAITING_SELECT:
				WaitingSelect();
				break;
			case Skill.SKILL_STATE.CASTING:
				Casting();
				break;
			case Skill.SKILL_STATE.USING:
				Using();
				break;
			case Skill.SKILL_STATE.USE_OVER:
				UseOver();
				break;
			case Skill.SKILL_STATE.PASSIVE:
				PassiveUpdate();
				break;
		}
	}

	public virtual void Destroy()
	{
		// With one argument, this resolves to Unity's static Object.Destroy and not to this
		// method.
		Destroy(gameObject);
	}
}
