/*
 * Runs a single duel scene as a state machine driven from Update. Once level data and the player's
 * characters exist, it clones each character as an enemy, walks both sides to their end points and
 * plays prepare animations. It then shows a 3-2-1-go countdown and watches for one side to be
 * fully dead. The outcome is posted to the server, and once both a minimum wait and a successful
 * reply are in, the win or lose banner and music play before the shop scene loads. Hp bars are
 * created lazily and kept in a dictionary keyed by fighter GameObject, which the public hide and
 * hurt methods also read.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class Duel : MonoBehaviour 
{
	/// <summary>
	/// Set in Start to the running instance.
	/// </summary>
	public static Duel Active = null;
	
    /// <summary>
    /// Read in the Init state when enemies are cloned: a Gunner clone gets enemyGunner, every other
    /// type gets enemyExplode.
    /// </summary>
    public static int[] enemyGunner;
    public static int[] enemyExplode;

    /// <summary>
    /// All four lists are indexed by the actor's character type cast to int, so each needs an entry
    /// for every type used, in enum order.
    /// </summary>
    public List<Transform> MyselfStartPos;
    public List<Transform> MyselfEndPos;
    public List<Transform> EnemyStartPos;
    public List<Transform> EnemyEndPos;
	
	private enum State
	{
		Init,
		Move,
		Show,
		Countdown,
		Battle,
		SendResult,
		ShowResult,
	}
	
	/// <summary>
	/// Zero while Show waits for every fighter to be idle, then a one-second hold counted down to
	/// zero.
	/// </summary>
	private float m_showTimer = 0.0f;
	public AudioClip m_winMusic;
	public AudioClip m_loseMusic;
	
	private State m_state = State.Init;
	/// <summary>
	/// Becomes true only when the "go" image finishes; it gates CheckResult and UpdateHp.
	/// </summary>
	private bool m_ready = false;
	
	/// <summary>
	/// Set once by CheckResult, after which m_result no longer changes.
	/// </summary>
	private bool m_end = false;
	
	private float m_countdownTimer = 0.0f;
    public GameObject m_countdown_1;
    public GameObject m_countdown_2;
    public GameObject m_countdown_3;
    public GameObject m_countdown_go;
    public GameObject m_countdown_bg;
	
	public GameObject m_win;
	public GameObject m_lose;
	
	/// <summary>
	/// True means every enemy died while at least one player character lived.
	/// </summary>
	private bool m_result = false;
	
	private bool m_serverOk = false;
	/// <summary>
	/// Minimum wait in SendResult, started when the request is sent.
	/// </summary>
	private float m_serverTimer = 0.0f;
	
	private float m_endTimer = 0.0f;
	
	public GameObject HpBarPrefab;
	public Camera MainCamera;
	
	/// <summary>
	/// References to one bar instance and its sprites, assigned only when the bar is created, so
	/// dictionary reads can copy the struct freely.
	/// </summary>
	private struct HpBarComponent
	{
		public GameObject go;
		public EZScreenPlacement screenPosition;
		
		public PackedSprite Hp;
		public PackedSprite HpHurtBg;
		public PackedSprite HpLittle;
	}
	
	private Dictionary<GameObject, HpBarComponent> HpBarList = new Dictionary<GameObject, HpBarComponent>();
	
	/// <summary>
	/// Runs the entry work for the new state before storing it; Countdown has none because
	/// InitCountdown is already scheduled from Show.
	/// </summary>
	private void ChangeState(State state)
	{
		switch (state)
		{
		case State.Move:
			MainCamera.animation.Play("Duel");
			break;
		case State.Show:
			foreach (GameObject go in LevelInfo.Active.m_currentCharObjects.ToArray())
			{
				AnimationManager.PlayAnimation(go.transform, Global.Animation_Battle_Prepare, WrapMode.Once);
				AnimationManager.PlayAnimation(go.transform, Global.Animation_Idle, true, WrapMode.Loop);
			}
			foreach (GameObject go in LevelInfo.Active.m_currentEnemyObjects.ToArray())
			{
				AnimationManager.PlayAnimation(go.transform, Global.Animation_Battle_Prepare, WrapMode.Once);
				AnimationManager.PlayAnimation(go.transform, Global.Animation_Idle, true, WrapMode.Loop);
			}
			m_showTimer = 0.0f;
			// Fires by name after 1.5 seconds whether or not Show has finished its idle wait, so
			// the countdown can start ticking while still in Show.
			Invoke("InitCountdown", 1.5f);
			break;
		case State.Countdown:
			break;
		case State.SendResult:
			{
				// A late reply is handled in DuelEndDone, because UpdateServer only returns true
				// on the frame this timer reaches zero.
				m_serverTimer = 2.0f;
				// Sends player uuid, rival uuid, temp key and "1" for a win or "0" for a loss.
				NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_DuelEnd, new NetworkRequestUtils.HttpResponse(DuelEndDone), new string[] { DataCache.CurrentUuid, Global.duelRivalUuid, Global.duelTempKey, m_result ? "1" : "0" });
			}
			break;
		case State.ShowResult:
			StartEnd();
			break;
		}
		m_state = state;
	}
	
	public bool Ready { get { return m_ready; } }
	
	// Use this for initialization
	void Start() 
	{
		Active = this;
		DataCache.Active.InitData();
	}
	
	// Update is called once per frame
	void Update() 
	{
		switch (m_state)
		{
		case State.Init:
			// Waits until data loading has finished and the level has created the player's
			// characters.
			if (DataCache.m_dataLoadReady && !DataCache.m_dataLoading && (LevelInfo.Active) && LevelInfo.m_createDone)
			{
				foreach (GameObject go in LevelInfo.Active.m_currentCharObjects.ToArray())
				{
					Actor actor = go.GetComponent<Actor>();
					go.transform.position = MyselfStartPos[(int)actor.m_characterType].position;
					go.transform.rotation = MyselfStartPos[(int)actor.m_characterType].rotation;
					
					// Each enemy is a clone of the player's own character of the same type, moved
					// to the enemy start slot, retagged and put on the enemy layer.
					GameObject enemy = GameObject.Instantiate(go, EnemyStartPos[(int)actor.m_characterType].position, EnemyStartPos[(int)actor.m_characterType].rotation) as GameObject;
					Actor enemyActor = enemy.GetComponent<Actor>();
					CharacterAi enemyAi = enemy.GetComponent<CharacterAi>();
					enemy.tag = Global.ENEMY_TAG;
					enemy.layer = LayerMask.NameToLayer(Global.Enemy_Layer);
					
					LevelInfo.Active.m_currentEnemyObjects.Add(enemy);
					LevelInfo.Active.m_currentEnemyActors.Add(enemyActor);
					
					if (enemyActor.m_characterType == Global.CharIndex.Gunner)
					{
						enemyAi.m_equipmentIds = enemyGunner;
					}
					else
					{
						enemyAi.m_equipmentIds = enemyExplode;
					}
				}
				
				ChangeState(State.Move);
			}
			break;
		case State.Move:
			// Stays true only if every fighter on both sides is at its end point this frame.
			bool done = true;
			{
				foreach (GameObject go in LevelInfo.Active.m_currentCharObjects.ToArray())
				{
					Actor actor = go.GetComponent<Actor>();
					
					Vector3 targetPos = MyselfEndPos[(int)actor.m_characterType].position;
					Vector3 toTarget = targetPos - actor.transform.position;
					// Movement is horizontal only; any height difference is removed by the snap on
					// arrival.
					toTarget.y = 0.0f;
					// Speed is 4.5 units per second; at 60 fps a step is 0.075, and once the
					// remaining distance is no more than a step the actor snaps to the target.
					Vector3 newOffset = toTarget.normalized * 4.5f * Time.deltaTime;
					
					if (newOffset.magnitude < toTarget.magnitude)
					{
						bool isWalking = AnimationManager.IsPlaying(go.transform, Global.Animation_Walk);
						if (!isWalking)
						{
							AnimationManager.PlayAnimation(go.transform, Global.Animation_Walk, WrapMode.Loop);
						}
						actor.transform.position += newOffset;
						actor.transform.LookAt(targetPos);
						done = false;
					}
					else
					{
						// Arrived actors are re-posed with idle and the end rotation every frame
						// until the rest arrive.
						actor.transform.position = targetPos;
						AnimationManager.PlayAnimation(go.transform, Global.Animation_Idle, WrapMode.Loop);
						actor.transform.rotation = MyselfEndPos[(int)actor.m_characterType].rotation;
					}
				}
			}
			{
				// Same walk as above for the enemy side against EnemyEndPos.
				foreach (GameObject go in LevelInfo.Active.m_currentEnemyObjects.ToArray())
				{
					Actor actor = go.GetComponent<Actor>();
					
					Vector3 targetPos = EnemyEndPos[(int)actor.m_characterType].position;
					Vector3 toTarget = targetPos - actor.transform.position;
					toTarget.y = 0.0f;
					Vector3 newOffset = toTarget.normalized * 4.5f * Time.deltaTime;
					
					if (newOffset.magnitude < toTarget.magnitude)
					{
						bool isWalking = AnimationManager.IsPlaying(go.transform, Global.Animation_Walk);
						if (!isWalking)
						{
							AnimationManager.PlayAnimation(go.transform, Global.Animation_Walk, WrapMode.Loop);
						}
						actor.transform.position += newOffset;
						actor.transform.LookAt(targetPos);
						done = false;
					}
					else
					{
						actor.transform.position = targetPos;
						AnimationManager.PlayAnimation(go.transform, Global.Animation_Idle, WrapMode.Loop);
						actor.transform.rotation = EnemyEndPos[(int)actor.m_characterType].rotation;
					}
				}
			}
			if (done)
			{
				ChangeState(State.Show);
			}
			break;
		case State.Show:
			// Waits for all fighters to reach idle after the prepare animation before starting the
			// one-second hold.
			if (m_showTimer == 0.0f)
			{
				bool start = true;
				foreach (GameObject go in LevelInfo.Active.m_currentCharObjects.ToArray())
				{
					if (!AnimationManager.IsPlaying(go.transform, Global.Animation_Idle))
					{
						start = false;
					}
				}
				foreach (GameObject go in LevelInfo.Active.m_currentEnemyObjects.ToArray())
				{
					if (!AnimationManager.IsPlaying(go.transform, Global.Animation_Idle))
					{
						start = false;
					}
				}
				if (start) m_showTimer = 1.0f;
			}
			else if (m_showTimer > 0.0f)
			{
				m_showTimer -= Time.deltaTime;
				if (m_showTimer <= 0.0f)
				{
					m_showTimer = 0.0f;
					ChangeState(State.Countdown);
				}
			}
			// Ticks the countdown here too, since InitCountdown may fire before Show ends; if "go"
			// finishes meanwhile, Countdown passes straight to Battle.
			UpdateCountdown();
			break;
		case State.Countdown:
			if (UpdateCountdown())
			{
				ChangeState(State.Battle);
			}
			break;
		case State.Battle:
			UpdateHp();
			
			if (CheckResult())
			{
				ChangeState(State.SendResult);
			}
			break;
		case State.SendResult:
			if (UpdateServer())
			{
				ChangeState(State.ShowResult);
			}
			break;
		case State.ShowResult:
			UpdateEnd();
			break;
		}
	}
	
	/// <summary>
	/// Shows "3" with its background and hides both banners; each image lasts one second.
	/// </summary>
	private void InitCountdown()
	{
		m_countdown_1.SetActive(false);
		m_countdown_2.SetActive(false);
		m_countdown_3.SetActive(true);
		m_countdown_go.SetActive(false);
		m_countdown_bg.SetActive(true);
		
		m_win.SetActive(false);
		m_lose.SetActive(false);
		
		m_countdownTimer = 1.0f;
	}
	
	// Returns true if countdown has completed
	private bool UpdateCountdown()
	{
		if (m_countdownTimer > 0.0f)
		{
			m_countdownTimer -= Time.deltaTime;
			if (m_countdownTimer <= 0.0f)
			{
				m_countdownTimer = 0.0f;
				if (m_countdown_3.activeSelf)
				{
					m_countdown_3.SetActive(false);
					m_countdown_2.SetActive(true);
					m_countdownTimer = 1.0f;
				}
				else if (m_countdown_2.activeSelf)
				{
					m_countdown_2.SetActive(false);
					m_countdown_1.SetActive(true);
					m_countdownTimer = 1.0f;
				}
				else if (m_countdown_1.activeSelf)
				{
					m_countdown_1.SetActive(false);
					m_countdown_go.SetActive(true);
					m_countdownTimer = 1.0f;
				}
				else if (m_countdown_go.activeSelf)
				{
					m_countdown_go.SetActive(false);
					m_countdown_bg.SetActive(false);
					
					m_ready = true;
				}
			}
		}
		return m_ready;
	}
	
	// Returns true if Duel has ended
	private bool CheckResult()
	{
		// Evaluated only after the countdown and until a result is fixed.
		if (m_ready && !m_end)
		{
			bool bF = true, bE = true;
			foreach (GameObject go in LevelInfo.Active.m_currentCharObjects.ToArray())
			{
				Actor actor = go.GetComponent<Actor>();
				if (actor.ActorState != Actor.State.Die)
				{
					bF = false;
				}
			}
			
			foreach (GameObject go in LevelInfo.Active.m_currentEnemyObjects.ToArray())
			{
				Actor actor = go.GetComponent<Actor>();
				if (actor.ActorState != Actor.State.Die)
				{
					bE = false;
				}
			}
			
			bool re = false;
			
			// The player side is checked first, so if both sides die in the same frame, or the
			// player list is empty, the duel is a loss.
			if (bF)
			{
				m_end = true;
				re = false;
			}
			else if (bE)
			{
				m_end = true;
				re = true;
			}
			
			if (m_end)
			{
				m_result = re;
			}
		}
		return m_end;
	}
	
	/// <summary>
	/// A failed request or empty body is ignored, leaving m_serverOk false so the state stays in
	/// SendResult.
	/// </summary>
	private void DuelEndDone(bool done, string param, Dictionary<string, string> parameters)
	{
		if (!done) return;
		
		if (!string.IsNullOrEmpty(param))
		{
            JsonData jd = JsonMapper.ToObject(param);
            NetworkRequestUtils.Active.SetPlayerInfoFromJson(jd);
            
            // The temp key is replaced only when the reply carries one; the rival uuid is always
            // cleared.
            if (jd.Keys.Contains("tempKey"))
            {
                Global.duelTempKey = jd["tempKey"].ToString();
            }
            
            Global.duelRivalUuid = string.Empty;
            
			m_serverOk = true;
			// If the two-second wait has already elapsed, advance now, since UpdateServer has
			// already passed its only true frame.
			if (m_serverTimer <= 0.0f)
			{
				ChangeState(State.ShowResult);
			}
		}
	}
	
	/// <summary>
	/// Shows the banner and music matching m_result and hides every hp bar before the three-second
	/// exit timer.
	/// </summary>
	private void StartEnd()
	{
		if (m_result)
		{
			if (!m_win.activeSelf) m_win.SetActive(true);
			AudioManager.PlayMusic(LevelInfo.Active.GetAudioSource(), m_winMusic, 0.4f);
		}
		else
		{
			if (!m_lose.activeSelf) m_lose.SetActive(true);
			AudioManager.PlayMusic(LevelInfo.Active.GetAudioSource(), m_loseMusic, 0.4f);
		}
		
		HideAllHp();
		
		m_endTimer = 3.0f;
	}
	
	/// <summary>
	/// Returns true only on the frame the wait expires with the reply already received.
	/// </summary>
	private bool UpdateServer()
	{
		if (m_end)
		{
			if (m_serverTimer > 0.0f)
			{
				m_serverTimer -= Time.deltaTime;
				if (m_serverTimer <= 0.0f)
				{
					m_serverTimer = 0.0f;
					if (m_serverOk)
					{
						return true;
					}
				}
			}
		}
		return false;
	}
	
	private void UpdateEnd()
	{
		// Both paths into ShowResult satisfy this guard, so only m_endTimer decides when the scene
		// changes.
		if (m_end && m_serverOk && m_serverTimer <= 0.0f)
		{
			if (m_endTimer > 0.0f)
			{
				m_endTimer -= Time.deltaTime;
				if (m_endTimer <= 0.0f)
				{
					m_endTimer = 0.0f;
					
					// The credit passed to the shop depends on the result.
					Global.ShopInitDuelCredit = m_result ? Global.creditWin : Global.creditLose;
					Global.LoadScene(Global.ShopSceneName, UIShop.TapState.WEAPON);
				}
			}
		}
	}
	
	/// <summary>
	/// Runs each Battle frame after the countdown, creating a bar the first time a fighter is seen
	/// and repositioning and resizing it from current hp.
	/// </summary>
	private void UpdateHp()
	{
		if (!m_ready) return;
		
		List<GameObject> goList = new List<GameObject>();
		goList.AddRange(LevelInfo.Active.m_currentCharObjects.ToArray());
		goList.AddRange(LevelInfo.Active.m_currentEnemyObjects.ToArray());
		
		foreach (GameObject go in goList)
		{
			if (!HpBarList.ContainsKey(go))
			{
				HpBarComponent hbc = new HpBarComponent();
				
				GameObject hpBar = GameObject.Instantiate(HpBarPrefab) as GameObject;
				
				hbc.go = hpBar;
				hbc.screenPosition = hpBar.transform.GetComponent<EZScreenPlacement>();
				hbc.Hp = hpBar.transform.FindChild("Hp").GetComponent<PackedSprite>();
				hbc.HpHurtBg = hpBar.transform.FindChild("HpHurtBg").GetComponent<PackedSprite>();
				hbc.HpLittle = hpBar.transform.FindChild("HpLittle").GetComponent<PackedSprite>();
				
				HpBarList.Add(go, hbc);
			}
			
			HpBarComponent hpBarComponent = HpBarList[go];
			
			Actor actor = go.GetComponent<Actor>();
			
			Vector3 pos = go.transform.position;
			// Anchors the bar at the top of the fighter's collider.
			pos.y += go.collider.bounds.size.y;
			pos = MainCamera.WorldToScreenPoint(pos);
			pos.y = Screen.height - pos.y;
			// Screen y is flipped to top-down, then negated and shifted: at Screen.height 480 and
			// screen y 400, 480-400=80 becomes -88, with x moved 8 right.
			pos.y = -pos.y - 8;
			pos.x += 8;
			hpBarComponent.screenPosition.PositionOnScreen(pos);
			
			float maxHp = actor.GetActorAttr(Attribute.AttributeEnum.MaxHp);
			float nowHp = actor.Hitpoint;
			// With a max hp of zero the bar stays full.
			float nowPer = 1.0f;
			if (maxHp > 0.0f)
			{
				nowPer = nowHp / maxHp;
			}
			
			if (nowHp <= 0)
			{
				hpBarComponent.go.SetActive(false);
			}
			else
			{
				hpBarComponent.go.SetActive(true);
				// Above 30% the normal sprite shows; at or below, the little one, e.g. 25/100
				// shows HpLittle cut to 0.25.
				if (nowPer > 0.3f)
				{
					hpBarComponent.HpLittle.Hide(true);
					hpBarComponent.Hp.Hide(false);
				}
				else
				{
					hpBarComponent.Hp.Hide(true);
					hpBarComponent.HpLittle.Hide(false);
				}
			}
			
			// With hp at zero the hide flags from the last frame stay, so a still-visible sprite
			// may be cut to a zero or negative fraction.
			if (!hpBarComponent.Hp.IsHidden())
			{
				hpBarComponent.Hp.TruncateRight(nowPer);
			}
			
			if (!hpBarComponent.HpLittle.IsHidden())
			{
				hpBarComponent.HpLittle.TruncateRight(nowPer);
			}
		}
	}
	
	/// <summary>
	/// Only hides the bar until the next UpdateHp, which reactivates it while the fighter's hp is
	/// above zero.
	/// </summary>
	public void SetHpHide(GameObject go)
	{
		if (HpBarList.ContainsKey(go))
		{
			HpBarList[go].go.SetActive(false);
		}
	}
	
	private void HideAllHp()
	{
		foreach (HpBarComponent hbc in HpBarList.Values)
		{
			hbc.go.SetActive(false);
		}
	}
	
	/// <summary>
	/// Fades the hurt background from opaque to clear over 0.5 seconds, starting only when the
	/// previous fade has finished; fighters without a bar yet are ignored.
	/// </summary>
	public void CharacterHurt(GameObject go)
	{
		if (HpBarList.ContainsKey(go))
		{
			PackedSprite ps = HpBarList[go].go.transform.FindChild("HpHurtBg").GetComponent<PackedSprite>();
			
			if (ps.AnimateAlphaFinish)
			{
				Color from = ps.Color;
				Color to = ps.Color;
				from.a = 1;
				to.a = 0;
				ps.Hide(false);
				FadeSprite.Do(ps, EZAnimation.ANIM_MODE.FromTo, from, to, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f, null, ps.AlphaFinish);
			}
		}
	}
}
