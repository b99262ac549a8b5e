/*
 * Runs in-battle tutorial steps one at a time and records each finished step in the current
 * player's m_tutorialStatus. StartTutorial skips a step already marked done. StartTutorialSub
 * opens the step's dialog, starts a read delay of m_actionTime seconds and makes the step the
 * active Index. Update counts the delay down and, in the frame it runs out, shows the step's hand
 * pointer, joystick or dismiss prompt. EndTutorial is accepted only for the active step once the
 * delay is over; it hides the visuals, marks the step done, clears Index and reports the step to
 * the server.
 */
using UnityEngine;


public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Read delay for the active step; EndTutorial is ignored while it is above zero, and it is
    /// clamped to exactly 0 on expiry so the equality check in Update matches.
    /// </summary>
    float m_actionTimer;

    public static TutorialManager Active = null;

    public enum TutorialIndex
    {
        Tutorial_Invalid = -1,
        Tutorial_Move = 0,

        Tutorial_Attack ,
        Tutorial_Attacked,
        Tutorial_Skill,

         Tutorial_Combo,
        Tutorial_Switch,
        Tutorial_SelectEnemy,

        /// <summary>
        /// A count of steps, not a step itself; the values before it index m_tutorialStatus, and
        /// Tutorial_Invalid means no step is running.
        /// </summary>
        Tutorial_Step_Num,
    };


    TutorialIndex m_index = TutorialIndex.Tutorial_Invalid;
    public TutorialIndex Index
    {
        get {return m_index; }
        set { m_index = value; }
    }

    /// <summary>
    /// Overwritten with the global language in Start, so any inspector value matters only before
    /// then.
    /// </summary>
    public TextDataEnum LanguageType = TextDataEnum.ENGLISH;

    public GameObject m_dialog;
    /// <summary>
    /// Unlike the pointer instances, this and m_dialogObjectLow are created anew on every
    /// EnableDialog call.
    /// </summary>
    GameObject m_dialogObject;
    public float m_actionTime = 1.5f;

    public GameObject m_dialogLow;
    GameObject m_dialogObjectLow;

    public GameObject m_handJoystick;
    /// <summary>
    /// Each public prefab below pairs with a private instance that EnablePointer creates on first
    /// use and afterwards only switches on and off.
    /// </summary>
    GameObject m_handJoystickObject;

    public GameObject m_handSkill;
    GameObject m_handSkillObject;

    public GameObject m_handCombo;
    GameObject m_handComboObject;

    public GameObject m_handSwitch;
    GameObject m_handSwitchObject;

    public GameObject m_handSelectEnemy;
    GameObject m_handSelectEnemyObject;
    /// <summary>
    /// The enemy that the select hand was last placed over, as returned by GetSelectEnemy.
    /// </summary>
    GameObject m_selectEnemy;

    public GameObject m_dialogDismiss;
    GameObject m_dialogDismissObject;

       /// <summary>
       /// Set to m_switchTime when the combo step ends while the switch step is still undone;
       /// Update counts it down to 0 only while no step is active.
       /// </summary>
       float m_switchTimer = 0;
       public float m_switchTime = 6;

       float m_SelectEnemyTimer = 0;

        public float m_SelectEnemyTime = 6;

        /// <summary>
        /// Gates both the select-enemy step and the hand placement; Update sets it back to true
        /// once m_SelectEnemyTimer, while running, drops below zero.
        /// </summary>
        bool m_CanSelectEnemy = true;
	// Use this for initialization
	void Start ()
    {
        LanguageType = Global.LanguageType;
        Active = this;
	}

    void OnDestroy()
    {
        Active = null;
    }

    /// <summary>
    /// Reads the static instance's Index rather than this object's, so it answers for whichever
    /// manager last ran Start.
    /// </summary>
    public bool IsActive()
    {
        if (Active.Index != TutorialIndex.Tutorial_Invalid)
        {
            return true;
        }
        else
        {
            return false;
        }

        
    }

    public TutorialIndex GetActiveType()
    {
        return Active.Index;
    }

    /// <summary>
    /// A step already marked done is skipped silently; IsNeedTutorial makes the same test and
    /// returns it as a bool.
    /// </summary>
    public void StartTutorial(TutorialIndex ti)
    {
        if (DataCache.CurrentPlayerInfo.m_tutorialStatus[(int)ti])
        {
            return;
        }

        StartTutorialSub(ti);
    }

    public bool IsNeedTutorial(TutorialIndex ti)
    {
        if (DataCache.CurrentPlayerInfo.m_tutorialStatus[(int)ti])
        {
            return false;
        }

        return true;
    }

    public void InitSelectEnmeyHand(GameObject selectEnemy)
    {
        // The hand is placed only while no step is running, the target exists and selection is
        // allowed.
        if (IsActive())
        {
            return;
        }

        if (selectEnemy == null)
        {
            return;
        }

        if (!m_CanSelectEnemy)
        {
            return;
        }

        if (m_handSelectEnemyObject == null)
        {
            m_handSelectEnemyObject = (GameObject)Instantiate(this.m_handSelectEnemy);
        }
        Vector3 v = Camera.main.WorldToScreenPoint(selectEnemy.transform.position);
        // WorldToScreenPoint counts y up from the bottom; subtracting from Screen.height counts it
        // down from the top, and negating flips the sign. For example, y 100 on a 480-high screen
        // becomes -380, and the hand also sits 70 pixels left of the target.
        v.y = Screen.height - v.y;
        v.y = -v.y;
        EZScreenPlacement m_handSelectEnmey_EZ = ((EZScreenPlacement)m_handSelectEnemyObject.transform.FindChild("TutorialHandSelectEnmey").GetComponent<EZScreenPlacement>());
        m_handSelectEnmey_EZ.PositionOnScreen((int)(v.x-70.0f),(int)v.y,m_handSelectEnmey_EZ.screenPos.z);

        m_selectEnemy = selectEnemy;
    }

    public GameObject GetSelectEnemy()
    {
        return m_selectEnemy;
    }

    bool hasDone = false;
    /// <summary>
    /// Starts a step once per instance without checking the player's completion status; later calls
    /// do nothing.
    /// </summary>
    public void StartTutorialTest(TutorialIndex ti)
    {
        if (hasDone)
        {
            return;
        }
        hasDone = true;
        StartTutorialSub(ti);
    }

    public void StartTutorialSub(TutorialIndex ti)
    {
        // A new step cannot replace one that is running; the call is dropped.
        if (IsActive() == true)
        {
            return;
        }
        switch (ti)
        {
            case TutorialIndex.Tutorial_Move:
                EnableDialog(DataTables.GetTextDataByID(124, LanguageType), ti);
                break;
            case TutorialIndex.Tutorial_Attack:
                EnableDialog(DataTables.GetTextDataByID(139, LanguageType), ti);
                break;
            case TutorialIndex.Tutorial_Attacked:
                EnableDialog(DataTables.GetTextDataByID(141, LanguageType), ti);
                break;
            case TutorialIndex.Tutorial_Skill:
                EnableDialog(DataTables.GetTextDataByID(142, LanguageType), ti);
                break;
            case TutorialIndex.Tutorial_Combo:
                EnableDialog(DataTables.GetTextDataByID(178, LanguageType), ti);
                // Only the combo step shows its hand together with the dialog; the other pointers
                // appear when the read delay ends in Update.
                EnablePointer(m_handCombo, ref m_handComboObject);
                break;
            case TutorialIndex.Tutorial_Switch:
                EnableDialog(DataTables.GetTextDataByID(193, LanguageType), ti);
                break;
            case TutorialIndex.Tutorial_SelectEnemy:
                {
                    // When selection is blocked, the method returns before Index and the delay are
                    // set, so no step starts.
                    if (!m_CanSelectEnemy)
                    {
                        return;
                    }
                    EnableDialog(DataTables.GetTextDataByID(197, LanguageType), ti);
                }
                break;
            default:
            break;
        }

        if (UIGameManager.Active)
        {
            UIGameManager.Active.ShowTutorial(ti);
        }
        

        // Setting Index last is what makes IsActive true for this step.
        m_actionTimer = m_actionTime;
        Index = ti;
    }

    public void EndTutorial(TutorialIndex ti)
    {
        // Ending a step that isn't active, or ending it before the read delay expires, is ignored.
        if (Index != ti || m_actionTimer > 0.0f)
        {
            return;
        }
       

        DisableDialog();

        switch (ti)
        {
            case TutorialIndex.Tutorial_Move:
                DisablePointer(ref m_handJoystickObject);
                break;
            case TutorialIndex.Tutorial_Attack:
                DisabledialogDismiss();
                break;
            case TutorialIndex.Tutorial_Attacked:
                DisabledialogDismiss();
                break;
            case TutorialIndex.Tutorial_Skill:
                DisablePointer(ref m_handSkillObject);
                break;
            case TutorialIndex.Tutorial_Combo:
                {

                    DisabledialogDismiss();
                    DisablePointer(ref m_handComboObject);

                    // Finishing the combo arms m_switchTimer only if the switch step is still
                    // needed.
                    if (!DataCache.CurrentPlayerInfo.m_tutorialStatus[(int)TutorialIndex.Tutorial_Switch])
                    {
                        m_switchTimer = m_switchTime;
                    }
                }
                break;
            case TutorialIndex.Tutorial_Switch:
                DisablePointer(ref m_handSwitchObject);
                break;
            case TutorialIndex.Tutorial_SelectEnemy:
                DisablePointer(ref m_handSelectEnemyObject);
                break;
            default:
                break;
        }

        if (UIGameManager.Active)
        {
            UIGameManager.Active.HideTutorial(ti);
        }
        // The step number is captured before Index is reset; it is sent with the uuid and "0", and
        // no callback handles the reply.
        int teach = (int)Index;
        DataCache.CurrentPlayerInfo.SetTutorialStatus((int)Index, true);
        Index = TutorialIndex.Tutorial_Invalid;
        NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_Tutorial, null, new string[] { DataCache.CurrentUuid, "0", teach.ToString() });
    }

    // Update is called once per frame
    void Update()
    {
        // While no step is active, only the background timers run: the switch timer counts down
        // once combo is done and switch isn't, and stops at 0.
        if (!IsActive())
        {
            if (IsNeedTutorial(TutorialIndex.Tutorial_Combo) == false)
            {
                if ( IsNeedTutorial(TutorialIndex.Tutorial_Switch))
                {
                    m_switchTimer -= Time.deltaTime;
                    if (m_switchTimer <= 0.0f)
                    {
                        m_switchTimer = 0;
                    }
                }
                
            }

            {
                if (m_SelectEnemyTimer > 0.0f)
                {
                    m_SelectEnemyTimer -= Time.deltaTime;
                    if (m_SelectEnemyTimer < 0.0f)
                    {
                        m_CanSelectEnemy = true;
                    }
                }
            }
            return;
        } 
        
        // bInAction is true only in the single frame where the read delay crosses zero, so each
        // pointer or prompt below is shown once.
        bool bInAction = false;
        if (m_actionTimer > 0.0f)
        {
            m_actionTimer -= Time.deltaTime;
            if (m_actionTimer <= 0.0f)
            {
                m_actionTimer = 0.0f ;
                bInAction = true;
            }
        }

       
        switch (Index)
        {
            case TutorialIndex.Tutorial_Move:
                if (bInAction)
                {
                    if (UIGameManager.Active)
                    {
                        EnablePointer(m_handJoystick, ref m_handJoystickObject);
                        UIGameManager.Active.EnableJoystick();
                    }
                    else
                    { // if not in battle, close tutorial
                        // The delay has just been clamped to 0, so this EndTutorial call passes
                        // its timer check.
                        EndTutorial(Index);
                    }
                }
                break;
            case TutorialIndex.Tutorial_Attack:
            case TutorialIndex.Tutorial_Attacked:
            case TutorialIndex.Tutorial_Combo:
                {
                    if (bInAction)
                    {
                        EnableDialogDismiss(DataTables.GetTextDataByID(140, LanguageType));
                    }

                    // From the frame the delay expires onward, pressing button A or B ends these
                    // three steps.
                    if (m_actionTimer == 0.0f)
                    {
                        if (GameInput.OnPressed(GameInput.Button.ButtonA) || GameInput.OnPressed(GameInput.Button.ButtonB))
                        {
                            EndTutorial(Index);
                        }
                    }
                    
                }
                break;
            case TutorialIndex.Tutorial_Skill:
                if (bInAction)
                {
                    EnablePointer(m_handSkill, ref m_handSkillObject);
                    UIGameManager.Active.EnableSkillAfterTutorial();
                }
                
                break;
            case TutorialIndex.Tutorial_Switch:
                // The switch and select-enemy steps only show their hand here; this method has no
                // input check for them.
                if (bInAction)
                {
                    EnablePointer(m_handSwitch, ref m_handSwitchObject);
                }
                break;
            case TutorialIndex.Tutorial_SelectEnemy:
                if (bInAction)
                {
                    EnablePointer(m_handSelectEnemy, ref m_handSelectEnemyObject);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Also true when no step has ever started, since the delay begins at 0.
    /// </summary>
    public bool IsReadTimeOver()
    {
        // check action time
        if (m_actionTimer <= 0.0f)
        {
            return true;
        }

        return false;
    }

    void EnableDialog(string text, TutorialIndex ti)
    {
        // Both dialog prefabs are instantiated anew on each call and start inactive; afterwards
        // only the one chosen for the step is switched on.
        if (m_dialog)
        {
            m_dialogObject = (GameObject)Instantiate(m_dialog);
            m_dialogObject.SetActiveRecursively(false);
        }

        if (m_dialogLow)
        {
            m_dialogObjectLow = (GameObject)Instantiate(m_dialogLow);
            m_dialogObjectLow.SetActiveRecursively(false);
        }

        // Move and Skill use m_dialogObject, and the other listed steps use m_dialogObjectLow; an
        // unlisted step keeps m_dialogObject.
        GameObject GODialog = m_dialogObject;

        switch (ti)
        {
            case TutorialIndex.Tutorial_Move:
                {
                    GODialog = m_dialogObject;
                }
                break;
            case TutorialIndex.Tutorial_Attack:
                {
                    {
                        GODialog = m_dialogObjectLow;
                    }
                }
                break;
            case TutorialIndex.Tutorial_Attacked:
            {
                GODialog = m_dialogObjectLow;
            }
                break;
            case TutorialIndex.Tutorial_Skill:
                {
                    GODialog = m_dialogObject;
                }
                break;
            case TutorialIndex.Tutorial_Combo:
                {
                    {
                        GODialog = m_dialogObjectLow;
                    }
                }
                break;
            case TutorialIndex.Tutorial_Switch:
                {
                    {
                        GODialog = m_dialogObjectLow;
                    }
                }
                break;
            case TutorialIndex.Tutorial_SelectEnemy:
                {
                    {
                        GODialog = m_dialogObjectLow;
                    }
                }
                break;
            default:
                break;
        }

        if (GODialog)
        {
            GODialog.SetActiveRecursively(true);
            SpriteText GODialog_Text = ((SpriteText)GODialog.transform.FindChild("String").GetComponent<SpriteText>());
            GODialog_Text.Text = text;
            // The text is scaled by the screen-fit factors for 1.5; since the instance is new, the
            // factor applies once to the prefab's scale and does not build up across calls.
            GODialog_Text.transform.localScale = new Vector3(GODialog_Text.transform.localScale.x * Global.GetScaleXForFitScreen(1.5f),
                                                              GODialog_Text.transform.localScale.y * Global.GetScaleYForFitScreen(1.5f),
                                                              GODialog_Text.transform.localScale.z);
        }

        
    }
    /// <summary>
    /// Hides both current dialog instances without destroying them.
    /// </summary>
    void DisableDialog()
    {
        if (m_dialogObject)
        {
            m_dialogObject.SetActiveRecursively(false);
        }

        if (m_dialogObjectLow)
        {
            m_dialogObjectLow.SetActiveRecursively(false);
        }
    }
    /// <summary>
    /// The ref lets the caller's field keep the instance, so the prefab is instantiated only the
    /// first time and simply reactivated afterwards.
    /// </summary>
    void EnablePointer(GameObject prefab, ref GameObject obj)
    {
        if (prefab && obj == null)
        {
            obj = (GameObject)Instantiate(prefab);
        }
        if (obj)
        {
            obj.SetActiveRecursively(true);
        }
    }
    /// <summary>
    /// Only deactivates, so EnablePointer can reuse the same instance.
    /// </summary>
    void DisablePointer(ref GameObject obj)
    {
        if (obj)
        {
            obj.SetActiveRecursively(false);
        }
    }
    /// <summary>
    /// Like EnableDialog, creates a new dismiss instance on each call and scales its text the same
    /// way.
    /// </summary>
    void EnableDialogDismiss(string text)
    {
        if (m_dialogDismiss)
        {
            m_dialogDismissObject = (GameObject)Instantiate(m_dialogDismiss);
        }
        if (m_dialogDismissObject)
        {
            m_dialogDismissObject.SetActiveRecursively(true);
            SpriteText GODialog_Text = ((SpriteText)m_dialogDismissObject.transform.FindChild("String").GetComponent<SpriteText>());
            GODialog_Text.Text = text;
            GODialog_Text.transform.localScale = new Vector3(GODialog_Text.transform.localScale.x * Global.GetScaleXForFitScreen(1.5f),
                                                              GODialog_Text.transform.localScale.y * Global.GetScaleYForFitScreen(1.5f),
                                                              GODialog_Text.transform.localScale.z);
        }
    }
    void DisabledialogDismiss()
    {
        if (m_dialogDismissObject)
        {
            m_dialogDismissObject.SetActiveRecursively(false);
        }
    }
}
