/*
 * Turns pointer input into character movement and enemy targeting each frame. Update stops while
 * the game is paused unless a tutorial is active, then runs UpdateTouch. UpdateTouch drives a
 * virtual joystick from a press on the left half of the screen and writes a scaled velocity into
 * CharacterAi.m_speed of each controllable character. UpdateTouch clears a flag passed by
 * reference when a touch press moves the joystick, so ProcessSelectEnemy does not also treat that
 * press as a tap. ProcessSelectEnemy raycasts taps onto the ground layer and passes the nearest
 * enemy to SelectEnemy. State kept between frames is the owning pointer index and two per-pointer
 * point arrays.
 */
using UnityEngine;
using System;
using Mono;

public class UserControlPlay : MonoBehaviour
{
	public static int MAX_SKILL_SIZE = 3;
    public static int m_SelectIndex = -1;
    public static bool IsSomeThingOpertion = false;
    public static float TouchCheckDistance = 15.0f;
    private GameObject m_selectedGameObject;
    //上次两点的距离  
    private float m_lastDist;
    /// <summary>
    /// Sentinel for an unset point. Both point arrays reset to it on release, and the hold pass
    /// skips movement while either point still equals it.
    /// </summary>
    private static Vector2 INVALID_POS = new Vector2(-1, -1);
    
    public GUISkin m_GuiSkin;
    public Material MOVE_MATERIAL;
    public Material FRIEND_MATERIAL;
    public Material ENEMY_MATERIAL;
    public GameObject ENEMY_SELECT_PERFAB;
    public GameObject FRIEND_SELECT_PERFAB;
    //按下手指的下标
    private Vector2[] basePoints = new Vector2[] { INVALID_POS, INVALID_POS };
    /// <summary>
    /// Holds one slot for each of pointer indices 0 and 1, matching the two-pointer loops in
    /// UpdateTouch. basePoints holds the joystick centre captured on press and currentPoints the
    /// latest held position.
    /// </summary>
    private Vector2[] currentPoints = new Vector2[] { INVALID_POS, INVALID_POS };
    /// <summary>
    /// Index of the pointer that owns the joystick, or -1 when none. The press pass claims it only
    /// while it is -1, so a second finger pressing meanwhile is ignored.
    /// </summary>
    private int m_OnHoldIndex = -1; 

    void Start()
    {
    }

    void Update()
    {
        // The empty tutorial branch lets input run during a tutorial even when
        // LevelInfo.GAME_PAUSE is set; without an active tutorial a pause stops all movement and
        // targeting.
        if (TutorialManager.Active != null && TutorialManager.Active.IsActive())
        {
        }
        else if (LevelInfo.GAME_PAUSE)
        {
            return;
        }
        if (LevelInfo.Active != null && LevelInfo.Active.m_currentCharObjects.Count > 0)
        {
            bool IsMine = false;
            // In a networked game, enemy selection runs only if at least one listed character is
            // owned by this client (networkView.isMine). Offline, selection always runs.
            if (Global.IsNetWork)
            {
                //查詢是否有自己的角色
                for (int i = 0; i < LevelInfo.Active.m_currentCharObjects.Count; ++i)
                {
                    if (LevelInfo.Active.m_currentCharObjects[i] && LevelInfo.Active.m_currentCharObjects[i].networkView.isMine)
                    {
                        IsMine = true;
                        break;
                    }
                }
            }

            // UpdateTouch sets this false when a touch press repositions the joystick, so the same
            // press is not reused to pick a target.
            bool IsCheckSelectEnmey = true;
            UpdateTouch(ref IsCheckSelectEnmey);
            if (IsCheckSelectEnmey)
            {
                if (Global.IsNetWork == true)
                {
                    if (IsMine)
                    {
                        ProcessSelectEnemy();
                    }
                }
                else
                {
                    ProcessSelectEnemy();
                }
            }
        }
    }

    /// <summary>
    /// Runs four passes over pointers 0 and 1 in a fixed order: press claims the joystick, hold
    /// computes a direction, release frees it, and a last check drops ownership of a pointer that
    /// vanished. The resulting direction is then applied to characters. Nothing happens without a
    /// UI manager or while the joystick is disabled.
    /// </summary>
    private void UpdateTouch(ref bool IsCheckSelectEnmey)
    {
        if (UIGameManager.Active == null)
            return;

        if (!UIGameManager.Active.IsJoystickEnabled() )
            return;

        Vector2 targetDir = Vector2.zero;       // 方向

        for (int i = 0; i < 2; i++)
        {
            //手指按下场景  
            if (GameInput.OnPressed(i) && !UIManager.instance.DidAnyPointerHitUI())
            {
                //按屏幕右半边无效  
                if (GameInput.GetMousePoint(i).x < Screen.width / 2 && m_OnHoldIndex == -1)
                {
                    // A press counts only on the left half; Screen.width / 2 is integer division,
                    // so a width of 1281 splits at 640. On touch platforms the joystick jumps to
                    // the press point, except during the select-enemy tutorial. On mouse platforms
                    // it stays where it is.
                    bool IsCheck = false;
                    if (Application.platform == RuntimePlatform.Android
                        || Application.platform == RuntimePlatform.IPhonePlayer
                        || Application.platform == RuntimePlatform.WP8Player)
                    {
                        IsCheck = true;
                        if (TutorialManager.Active != null && UIGameManager.Active != null && LevelInfo.Active != null && TutorialManager.Active.GetActiveType() == TutorialManager.TutorialIndex.Tutorial_SelectEnemy)
                        {
                            IsCheck = false;
                        }
                    }

                    if (IsCheck == true)
                    {
                        UIGameManager.Active.ChangeJoyStickBGPos(GameInput.GetMousePoint(i));
                        UIGameManager.Active.ChangeJoyStickPos(GameInput.GetMousePoint(i));
                        IsCheckSelectEnmey = false;
                    }
                    // The press is captured only within twice the max offset of the joystick base;
                    // with an offset of 50 that means within 100 pixels. basePoints then records
                    // the base, not the press point. After a touch reposition the distance is
                    // zero, so it always passes.
                    if (Vector2.Distance(GameInput.GetMousePoint(i), UIGameManager.Active.GetJoyStickBGPos()) <= UIGameManager.Active.GetMaxJoyStickOffset() * 2)
                    {
                        basePoints[i] = UIGameManager.Active.GetJoyStickBGPos();
                        UIGameManager.Active.ChangeJoyStickPos(GameInput.GetMousePoint(i) - UIGameManager.Active.GetJoyStickBGPos());
                    }
                    // Ownership is taken even when the press fell outside the capture radius, in
                    // which case basePoints is not updated by this press.
                    m_OnHoldIndex = i;
                    
                }
            }
            
        }

        for (int i = 0; i < 2; i++)
        {
            if (i == m_OnHoldIndex)
            {
                //手指移动过程
                if (GameInput.OnHeld(i))
                {
                    currentPoints[i] = GameInput.GetMousePoint(i);
                    if (basePoints[i] != INVALID_POS && currentPoints[i] != INVALID_POS)
                    {
                        if (basePoints[i].x < Screen.width / 2)
                        {
                            Vector2 tmp = currentPoints[i] - basePoints[i];
                            float maxOffset = UIGameManager.Active.GetMaxJoyStickOffset();
                            Vector2 nor_tmp = tmp.normalized;
                            float tmpValue = tmp.sqrMagnitude;
                            // Three bands relative to maxOffset, compared as squared lengths to
                            // avoid a square root. Beyond maxOffset the direction is a unit vector
                            // and the knob is clamped to the rim. Within half of it the direction
                            // has length 0.5. Between the two it is the raw offset over maxOffset.
                            // With maxOffset 40: (100,0) gives 1 and a knob at (40,0); (30,0)
                            // gives 0.75; (10,0) gives 0.5.
                            if (tmpValue > maxOffset * maxOffset)
                            {
                                UIGameManager.Active.ChangeJoyStickPos(nor_tmp * maxOffset);
                                targetDir = nor_tmp;
                            }
                            else
                            {
                                UIGameManager.Active.ChangeJoyStickPos(GameInput.GetMousePoint(i) - UIGameManager.Active.GetJoyStickBGPos());
                                // A zero offset normalises to zero, so a finger resting exactly on
                                // the centre produces no movement even in this half-speed band.
                                if (tmpValue <= maxOffset * 0.5f * (maxOffset * 0.5f))
                                {
                                    targetDir = nor_tmp * 0.5f;
                                }
                                else
                                {
                                    targetDir = tmp / maxOffset;
                                }
                            }
                        }
                    }
                }
            }
        }

        for (int i = 0; i < 2; i++)
        {
            if (i == m_OnHoldIndex)
            {
                // A release over UI is ignored, leaving the joystick owned until a release
                // elsewhere or the vanish check below clears it.
                if (GameInput.OnReleased(i) && !UIManager.instance.DidAnyPointerHitUI())
                {
                    basePoints[i] = INVALID_POS;
                    currentPoints[i] = INVALID_POS;
                    UIGameManager.Active.ResetJoyStick();
                    m_OnHoldIndex = -1;
                }
            }
        }

        //在遙桿範圍外手指移動到其他地方 停止動作
        if (m_OnHoldIndex != -1)
        {
            // Drops ownership when the owning pointer is neither held nor newly pressed, for
            // example a touch index that no longer exists. Unlike a release, this leaves the point
            // arrays and the on-screen joystick as they were.
            for (int i = 0; i < 2; i++)
            {
                if (i == m_OnHoldIndex)
                {
                    if (GameInput.OnHeld(i) == false && GameInput.OnPressed(i) == false && GameInput.OnPressed(i) == false)
                    {
                        m_OnHoldIndex = -1;
                    }
                }
            }
        }

        //遍历当前移动围绕的角色  
        if (LevelInfo.Active != null && LevelInfo.Active.m_currentCharObjects.Count > 0)
        {
            // joystickDir keeps the joystick result because the keyboard check below overwrites
            // targetDir for each character; it is restored at the top of every iteration.
            Vector2 joystickDir = targetDir;
            for (int i = 0; i < LevelInfo.Active.m_currentCharObjects.Count; i++)
            {
                targetDir = joystickDir;
                if (LevelInfo.Active.m_currentCharObjects[i] != null)
                {
                    CharacterAi characterAi = LevelInfo.Active.m_currentCharObjects[i].GetComponent<CharacterAi>();
                    Actor actor = LevelInfo.Active.m_currentCharObjects[i].GetComponent<Actor>();

                    // In a networked game only characters owned by this client are moved, and a
                    // character whose actor has no networkView is skipped.
                    if (Global.IsNetWork == true)
                    {
                        if (actor.networkView == null)
                        {
                            continue;
                        }
                        else if (actor.networkView.isMine == false)
                        {
                            continue;
                        }
                    }

                    if (characterAi != null && actor != null)
                    {
                        // m_speed is a per-frame displacement: direction times frame time times
                        // the MoveSpeed attribute. A direction of length 0.75, a deltaTime of 0.02
                        // and a speed of 5 give 0.075 per frame.
                        characterAi.m_speed = targetDir * Time.deltaTime * actor.GetActorAttr(Attribute.AttributeEnum.MoveSpeed);

                        //如果目前摇杆有移动  那就代表教学过了移动这一项  不需要再做移动的教学了
                        if (targetDir != Vector2.zero)
                        {
                            if (TutorialManager.Active != null)
                            {
                                TutorialManager.Active.EndTutorial(TutorialManager.TutorialIndex.Tutorial_Move);
                            }
                        }

                        // On every platform, held W, A, S and D keys replace the joystick value.
                        // Opposite keys cancel, and a diagonal is normalised so it is no faster
                        // than one key. With no key down, the joystick result above stands.
                        targetDir = Vector2.zero;

                        //编辑器模式测试用键盘移动
                        if (Input.GetKey(KeyCode.W))
                            targetDir += new Vector2(0.0f, 1.0f);
                        if (Input.GetKey(KeyCode.A))
                            targetDir += new Vector2(-1.0f, 0.0f);
                        if (Input.GetKey(KeyCode.S))
                            targetDir += new Vector2(0.0f, -1.0f);
                        if (Input.GetKey(KeyCode.D))
                            targetDir += new Vector2(1.0f, 0.0f);

                        if (targetDir != Vector2.zero)
                            characterAi.m_speed = targetDir.normalized * Time.deltaTime * actor.GetActorAttr(Attribute.AttributeEnum.MoveSpeed);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Matches a character by identity against LevelInfo.Active.m_charObject, testing slots 0, 2, 1
    /// and 3 in that order, and returns -1 on no match. LevelInfo.Active must be set and the array
    /// long enough for each slot tested.
    /// </summary>
    public static int GetIndexByPlayer(GameObject go)
    {
        if (go == LevelInfo.Active.m_charObject[0])
        {
            return 0;
        }
        else if (go == LevelInfo.Active.m_charObject[2])
        {
            return 2;
        }
        else if (go == LevelInfo.Active.m_charObject[1])
        {
            return 1;
        }
        else if (go == LevelInfo.Active.m_charObject[3])
        {
            return 3;
        }
        return -1;
    }



    void UiShrinkSkillAnimtion( int charIndex )
    {
    }
	

	void UiExtendSkillAnimtion( int charIndex  )
    {

    }
	
	void UiSkillAnimtion( int charIndex  )
	{
	}
	
    /// <summary>
    /// Picks at most one target per frame. For each new press on pointer 0 or 1, a ray from the
    /// main camera hits the ground layer and enemy colliders within 2 units of that point are
    /// gathered. The closest is selected, and the loop stops at the first pointer that finds a
    /// target.
    /// </summary>
    void ProcessSelectEnemy()
    {
        if (UIGameManager.Active == null)
            return;

        //教學階段也必須能選目標
        if (!UIGameManager.Active.IsEnemySelectEnabled() && (TutorialManager.Active == null || TutorialManager.Active.GetActiveType() != TutorialManager.TutorialIndex.Tutorial_SelectEnemy))
            return;

        //遍历2只手指
        for (int i = 0; i < 2; i++)
        {
            if (GameInput.OnPressed(i))
            {
                //射线由摄像机发出，穿过鼠标点击位置  
                Ray ray = Camera.main.ScreenPointToRay(GameInput.GetMousePoint(i));

                RaycastHit hit;
                //判断射线是否撞中地板  
                if (Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << LayerMask.NameToLayer(Global.Bg_Layer)))
                {
                    //计算这个位置是否正负3个格子以內，
                    Collider[] colliders = Physics.OverlapSphere(hit.point, 2.0f, 1 << LayerMask.NameToLayer(Global.Enemy_Layer));
                    // Range starts at 100 so any overlap candidate qualifies, then shrinks to each
                    // closer one, measured to the enemy's transform. Squared distances 1.69 then
                    // 0.25 set Range to 1.3 then 0.5, and the second enemy wins.
                    float Range = 100.0f;
                    GameObject target = null;
                    foreach (Collider c in colliders)
                    {
                        float r = (hit.point - c.gameObject.transform.position).sqrMagnitude;
                        if (r < Range * Range)
                        {
                            target = c.gameObject;
                            Range = Mathf.Sqrt(r);
                        }
                    }

                    if (target != null)
                    {
                        SelectEnemy(target);
                        if (LevelInfo.Active != null)
                        {
                            // Counts every successful selection on the level, whether or not a
                            // tutorial is running.
                            LevelInfo.Active.m_selectEnemyTime++;
                        }
                        if (TutorialManager.Active != null && TutorialManager.Active.GetSelectEnemy() == target)
                        {
                            //如果选到了引导指定的目标  那么就关闭教学
                            TutorialManager.Active.EndTutorial(TutorialManager.TutorialIndex.Tutorial_SelectEnemy);
                        }

                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Acts only for the first character in the current list. The target is assigned only when it
    /// is within attack radius, but the aim effect is spawned either way. No new effect is made
    /// while AimEffectObj is still set, even for a different target.
    /// </summary>
    void SelectEnemy( GameObject hit)
    {
        if (Global.IsValidObject(hit) == false)		// 选中的目标无效
            return;
        
        if (LevelInfo.Active != null && LevelInfo.Active.m_currentCharObjects.Count > 0)
        {
            GameObject activeGo = LevelInfo.Active.m_currentCharObjects[0];

            if (activeGo == null)
                return;

			Actor actor = activeGo.GetComponent<Actor>();
			CharacterAi characterAi = activeGo.GetComponent<CharacterAi>();
			
			if (actor == null || characterAi == null)
				return;
			
			if ( actor.IsInAttackRadius(hit.transform.gameObject))
			{
				actor.SetUserSelectTarget(hit.transform.gameObject);
			}
			
			if (characterAi.m_aimEffect != null)
	        {
	            if (characterAi.AimEffectObj == null)
	            {
	                GameObject aim_effect = (GameObject)Instantiate(characterAi.m_aimEffect, hit.transform.position, hit.transform.rotation);
	                characterAi.AimEffectObj = aim_effect;

	                // Parenting to the target makes the effect follow it and be destroyed along
	                // with it.
	                aim_effect.transform.parent = hit.transform;
					
					//Aim effect 销毁回调
					ValkyrieEffect valkyEffect = aim_effect.GetComponent<ValkyrieEffect>() as ValkyrieEffect;
					if (valkyEffect != null)
					{
						valkyEffect.SetSelfDestroy(true);
					}
	            }
	        } 
        }
    }
} 
