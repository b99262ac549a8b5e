/*
 * Runs the in-play HUD of a Unity level. Start builds every overlay from prefabs: HP bars, enemy
 * markers, progress bar, joystick, skill buttons, combo counter, menus, revive screens and the
 * wave-end panel. It then publishes the instance through the static Active and starts the wave
 * intro chosen for endless, mission or story levels. Update retries skill setup and steps the
 * intro. LateUpdate, unless a tutorial is active, either refreshes the HUD or, once StartWaveEnd
 * has run, plays the wave-end sequence. Much state is shared through statics such as
 * LevelInfo.GAME_PAUSE, LevelInfo.Active and Global.SelectedWave, and integer step fields move
 * timed sequences forward one frame at a time.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Most prefab fields below are paired with an instance built from them in Start or later. Many
/// instances are searched by child name, so the prefabs' child names are part of what this class
/// depends on.
/// </summary>
public class UIGameManager : MonoBehaviour
{
		/// <summary>
		/// Cached pieces of one enemy HP widget slot. Components are looked up by child name the
		/// first time a slot is drawn and reused after that. lastHpScal holds the fraction last
		/// passed to TruncateRight, so the bar is only re-cut when HP changes. iconName records
		/// which icon iconChild and icon belong to, so they are fetched again only when the slot's
		/// enemy uses a different icon name.
		/// </summary>
		private struct EnemyTemp
		{
				public Vector3 lastPos;
				public Vector3 lastScreenPos;
				public float lastHpScal;
				public EZScreenPlacement screnPlace;
				public PackedSprite EnmeyBg;
				public PackedSprite EnmeyHp;
				public PackedSprite EnmeyIcon;
				public Transform iconChild;
				public PackedSprite icon;
				public string iconName;
		}
	
		/// <summary>
		/// Per-slot cache for a player HP widget, indexed like
		/// LevelInfo.Active.m_currentCharObjects (slots 0 to 3). Components are fetched on first
		/// use, and the last* fields remember what was drawn so bars are re-cut only on change. The
		/// Power members are filled and used only in network games, whose widget prefab has a
		/// ConnectBar.
		/// </summary>
		private struct MainPlayerTemp
		{
				public Vector3 lastPos;
				public Vector3 lastScreenPos;
		
				public float lastHpScal;
				public float lastHpDyingScal;
		
				public PackedSprite Hp;
				public PackedSprite HpBg;
				public PackedSprite HpHurtBg;
				public PackedSprite HpLittle;
				public EZScreenPlacement HpscrenPlace;
				public EZScreenPlacement HpLittlescrenPlace;
				public EZScreenPlacement screenPlace;
		
				public float lastPowerPortion;
				public PackedSprite Power;
				public SpriteText PowerLevelText;
				public SpriteText PowerUpText;
				public GameObject PowerUpObject;
				public Animation PowerUpAnimation;
		}

		/// <summary>
		/// Player HP widgets, one per character slot, at most four. Entries stay null until
		/// processMainCharHpFollow first meets a visible character in that slot, so every user
		/// checks for null.
		/// </summary>
		private GameObject[] m_playerHpList = new GameObject[4];
		private MainPlayerTemp[] m_mainPlayerTemp = new MainPlayerTemp[4];
		/// <summary>
		/// Enemy HP widgets, all created up front by InitEnemyHp. A slot is not bound to a
		/// particular enemy: each frame processEnemyCharHpFollow hands out slots in list order to
		/// the enemies it draws and hides the rest.
		/// </summary>
		private GameObject[] m_enmeyHpList = new GameObject[Global.MAX_ENEMY_NUM];
		private EnemyTemp[] m_enemyTemp = new EnemyTemp[Global.MAX_ENEMY_NUM];
		/// <summary>
		/// Player HP widget prefab used in network games; m_playerHpSinglePerfab is used otherwise.
		/// Only the network one is read for ConnectBar children.
		/// </summary>
		public GameObject m_playerHpPerfab;
		public GameObject m_playerHpSinglePerfab;
		public GameObject m_criticalDamagePrefab;
		public GameObject m_enmeyHpPerfab;

		/// <summary>
		/// InitProgressBar overwrites this with a fresh instance of the Resources prefab, so any
		/// inspector value is replaced.
		/// </summary>
		public GameObject m_progressBar;
		/// <summary>
		/// Enemy count the progress bar is measured against, summed from spawners. A looping
		/// spawner counts five times its configured numbers.
		/// </summary>
		public int totalEnemyNum;
		public int killedEnemyNum;
		/// <summary>
		/// killedEnemyNum / totalEnemyNum capped at 1, as written by CalcTrunValue.
		/// </summary>
		public float trunValue;
		/// <summary>
		/// Screen x of the left end of the Fg bar, where the Head marker sits at 0% progress.
		/// beginY is the Head's y and beginLength the drawn bar width in pixels.
		/// </summary>
		public float beginX;
		public float beginY;
		public float beginLength;

		/// <summary>
		/// Countdown and phase for the Fg/Fg2 blink that Update runs while a mission is ending; the
		/// phase flips every 0.2 s.
		/// </summary>
		private float hideTime;
		private bool hideFlag = true;

		/// <summary>
		/// Subtracted inside the right-hand limit of player HP widgets in processMainCharHpFollow,
		/// so a positive value lets widgets sit further right.
		/// </summary>
		private static float RightHpXfix = 0;

		/// <summary>
		/// Screen edge that RadarScan used when it pinned an off-screen marker to the border.
		/// </summary>
		public enum DirectionFlag
		{
				LEFT = 0,
				RIGHT,
				TOP,
				BOTTOM,
		}

		/// <summary>
		/// Steps of the low-HP overlay pulse driven by UpdatePlayerDiying. INIT sets half alpha;
		/// FADE/WAIT_FADE and SHOW/WAIT_SHOW then alternate until StopPlayerDiying returns to NONE.
		/// </summary>
		public enum PLAYER_DIYING_SATET
		{
				NONE = 0,
				INIT,
				FADE,
				WAIT_FADE,
				SHOW,
				WAIT_SHOW,
		}

		/// <summary>
		/// Low-HP overlay, one object shared by all local players; its PackedSprite children are
		/// what pulse.
		/// </summary>
		public GameObject m_playerDiyingPerfab;
		private GameObject m_playerDiying;

		/// <summary>
		/// Change-equipment button. Only InitChangeEquip creates it, and Start does not call that,
		/// so every user checks m_changeEquip for null.
		/// </summary>
		public GameObject m_changeEquipPerfab;
		private GameObject m_changeEquip;
		private GameObject m_changeEquipActive;

		/// <summary>
		/// Holder whose children are the enemy icons, looked up by an enemy's CharacterHpIcon name.
		/// It stays inactive and only lends its UVs to the border icon sprites.
		/// </summary>
		public GameObject m_enemyIconPerfab;
		private GameObject m_enemyIconList;

		public GameObject m_robotPerfab;

		/// <summary>
		/// Item button set built by InitItemCollect. The item animation helpers look up buttons in
		/// it by UI name.
		/// </summary>
		public GameObject m_ItemCollectPerfab;
		private GameObject m_ItemCollect;
		/// <summary>
		/// Skill button set with one child per skill, named after Skill.UI_NAME. InitUnlock also
		/// copies skill icons from it.
		/// </summary>
		public GameObject m_SkillCollectPerfab;
		private GameObject m_SkillCollect;
		public GameObject m_FacilitiesCollectPerfab;
		private GameObject m_FacilitiesCollect;
    public GameObject m_LostEquipCollectPerfab;
    private GameObject m_LostEquipCollect;
    
		private bool m_InitSkill = false;

		/// <summary>
		/// Per-skill-slot request to play the cooldown-finished pulse, read by processSkillUpdate
		/// when a skill becomes available. It has room for ten slots.
		/// </summary>
		private bool[] m_playSkillCoolDown = new bool[10];

		private struct ItemTemp
		{
				public Transform itemTR;
				public UIButton button;
				public PackedSprite ItemActive;
				public PackedSprite ItemNoActive;
				public SpriteText ItemText;
				public SpriteText ItemText1;
				public PackedSprite ItemIcon;
				public string StringText;
				public string StringText1;
		}

		/// <summary>
		/// Cached parts of one skill button, stored in m_skillTemp at the skill's index on the
		/// local actor. InitSkillCollect fills most fields; processSkillUpdate fills any that are
		/// still null by child name.
		/// </summary>
		private struct SkillTemp
		{
				public Transform skillTR;
				public UIButton button;
				public PackedSprite SkillActive;
				public PackedSprite SkillNoActive;
				public SpriteText SkillText;
				public PackedSprite SkillIcon;
				public string StringText;
		}

		/// <summary>
		/// One entry per skill of the local character, allocated by InitSkillCollect. It is null
		/// until that succeeds, which is why every show/hide loop checks it first.
		/// </summary>
		private SkillTemp[] m_skillTemp;

		public GameObject UI_PLAYER_HEADPerfab;
		private GameObject UI_PLAYER_HEAD;

		public GameObject m_pausePerfab;
		private GameObject m_pause;
		private GameObject m_pauseActive;
	
		public GameObject m_forumPrefab;
		private GameObject m_forum;
	
		public GameObject m_gameMenuPerfab;
		private GameObject m_gameMenu;

		private SpriteText MusicText;
		private UIRadioBtn MusicButton;

		/// <summary>
		/// Gates for UseSkill and UseItem and for the cooldown numbers. Both start false, and Start
		/// turns them on through EnableAllSkillAndItem.
		/// </summary>
		private bool m_enableAllSkill = false;
		private bool m_enableAllItem = false;
	
		/// <summary>
		/// While true, processGameMenu keeps the game menu hidden even when the game is paused.
		/// Start sets it for the story dialog pause and InitWaveStart clears it.
		/// </summary>
		public bool m_IsNeedNoShowPauseMenu = false;

		/// <summary>
		/// Set once the wave intro has started. Before that EnableJoystick refuses and
		/// UpdateWaveDialog advances dialog lines; after it, paused frames stop moving the HP
		/// widgets.
		/// </summary>
		private bool m_hasPlayedWaveStart = false;

		/// <summary>
		/// Combo display tiers, also used as indices into m_CombosTemp. processComBos picks SMALL
		/// below 20 hits, MIDDLE below 50 and BIG from 50 on.
		/// </summary>
		public enum COMBOS
		{
				SMALL = 0,
				MIDDLE = 1,
				BIG = 2,
				MAX_NUM = 3,
		}
	
		/// <summary>
		/// Title and number text of one combo tier, with the screen placements used to slide the
		/// number. NumString is the text last written, so the number is only reset and slid again
		/// when it changes.
		/// </summary>
		private struct CombosTemp
		{
				public EZScreenPlacement Title;
				public SpriteText TitleText;
				public EZScreenPlacement Num;
				public SpriteText NumText;
				public string NumString;
		}

		public GameObject m_CombosCollectPerfab;
		private GameObject m_CombosCollect;
		/// <summary>
		/// New-record label placed beside the big tier title. processComBos blinks it only when the
		/// language is Chinese.
		/// </summary>
		private PackedSprite m_CombosNewRecodeC;
		
		private CombosTemp[] m_CombosTemp = new CombosTemp[3];

		/// <summary>
		/// True while the current combo number slides from x = -20 to x = 20; one flag is shared by
		/// all three tiers.
		/// </summary>
		private bool m_isPlayAnimation = false;

		public int frameFreq = 30;

		public GameObject m_joyStickPerfab;
		private GameObject m_joyStick;
		private bool m_enableJoystick;
		/// <summary>
		/// Screen placements of the stick and its background. Their starting positions are saved in
		/// m_JoystickInitPos and m_JoystickBgInitPos for ResetJoyStick.
		/// </summary>
		private EZScreenPlacement m_joyStickSP;
		private EZScreenPlacement m_joyStickBGSP;
		private Vector3 m_JoystickBgInitPos;
		private Vector3 m_JoystickInitPos;
		private PackedSprite m_joyStickBGPS;
	
		public GameObject m_gameBgPerfab;
		private GameObject m_gameBg;
	
		public GameObject m_startWavePerfab;
		/// <summary>
		/// Step of the non-endless intro in UpdateWaveStartAnimation: 0 idle, 1 start, 2 and 3 wait
		/// for light-bar moves, 4 waits for the fade, 5 done. Outside endless levels PauseGame only
		/// works at 5.
		/// </summary>
		private int m_startWaveState = 0;
		[HideInInspector]
		public GameObject m_startWave;
		private PackedSprite StartBg;
		private PackedSprite LightLeft;
		private PackedSprite LightRight;
		private SpriteText WaveText;
		private SpriteText StartText;
		private PackedSprite GameBeginBg;
		private EZScreenPlacement LightLeftSp;
		private EZScreenPlacement LightRightSp;
		/// <summary>
		/// Horizontal offset, in pixels from their anchors, that the two intro light bars slide to.
		/// </summary>
		private int m_WaveStartXfix = 80;

		private BlurEffect m_blurEffect;
		private PostEffectsBase m_colorCorrectionCurves;
		private BloomAndLensFlares m_BloomAndLensFlares;
		private Fisheye m_Fisheye;
	
		public GameObject m_WaveEndPerfab;
		public GameObject m_WaveClearPerfect;
		public GameObject m_WaveClearPerfectIcon;
		private GameObject m_WaveEnd;
		private SpriteText WaveAwardText;
		private SpriteText WaveAwardNumText;
		private SpriteText CollectedText;
		private SpriteText CollectedNumText;
		private SpriteText PerfectAwardText;
		private SpriteText PerfectAwardNumText;
		private SpriteText NoneLabel;
		private SpriteText SpecialDropLabel;
		/// <summary>
		/// Three slots for special material drops on the story wave-end panel. StartWaveEnd fills
		/// one slot per Global.MaterialDrop entry and switches off the rest.
		/// </summary>
		private EZScreenPlacement[] SpecialDrop = new EZScreenPlacement[3];
		private PackedSprite[] MaterialIcon = new PackedSprite[3];
		private SpriteText[] MaterialNum = new SpriteText[3];
		private SpriteText[] MaterialName = new SpriteText[3];
		private SpriteText CurTotalText;
		private SpriteText CurTotalNumText;
		
		private SpriteText StoreButtonText;
		private SpriteText NextButtonText;
		private SpriteText RetryButtonText;
		private EZScreenPlacement StoreButtonSp;
		private EZScreenPlacement NextButtonSp;
		private EZScreenPlacement RetryButtonSp;
		
		private SpriteText Unlock1Text;
		private SpriteText Unlock2Text;
		private UIPanel Unlock2Panel;
		private SpriteText Unlock3Text;
		private UIPanel Unlock3Panel;
		private SpriteText UnlockBonusText;
		private PackedSprite UnlockBonusIcon;
		private UIPanel UnlockBonusPanel;
		private SpriteText WaveEndShopTip;
		private SpriteText WaveEndText;
		private UIPanel WaveEndPanel;
		private UIButton StoreButton;
		private UIButton NextButton;
		private UIButton RetryButton;
		private PackedSprite DownLight;
		private PackedSprite UpLight;
		private PackedSprite MiddleLight;
		
		public GameObject m_UnlockPerfab;
	
		public GameObject m_UnlockExploaderPerfab;
		public GameObject m_UnlockPerfabAndroid;
	
		public GameObject m_UnlockExploaderPerfabAndroid;
		private GameObject m_UnlockObject;
		private GameObject m_UnlockTapContinue;
		
		private GameObject m_UnlockExploader;
		
		public GameObject m_MissionUnlockPerfab;

		/// <summary>
		/// True from StartWaveEnd until ClearWaveEnd. While it is set, LateUpdate skips the HUD and
		/// runs UpdateWaveEnd, and EnableJoystick refuses.
		/// </summary>
		[HideInInspector]
		public bool m_waveIsEnd = false;
		/// <summary>
		/// Whether the story wave was won. It chooses the finished music in UpdateWaveEnd and
		/// whether the shop tip appears with the buttons.
		/// </summary>
		private bool m_waveEndResult = false;
		/// <summary>
		/// Current step of UpdateWaveEnd's story sequence; 100 means finished.
		/// </summary>
		private int m_waveEndState = 0;
		/// <summary>
		/// Countdown for the wave-end sequence. SetWaveEndWaitTime loads it, UpdateWaveEnd lowers
		/// it every frame, and CheckWaveEndWaitOk passes once it drops below zero.
		/// </summary>
		private float m_waveEndTime;
		/// <summary>
		/// Row multiplier for placing unlock texts in UpdateWaveEnd. Each row moves a text
		/// m_unlockFixY pixels further from the screen middle.
		/// </summary>
		private int m_unlockCount = 0;
		/// <summary>
		/// Unlock popup kind passed to InitUnlock: 0 skill, 1 facility, anything else a popup with
		/// no icon. StartWaveEnd writes it together with the next three fields.
		/// </summary>
		private int m_unlockType = 0;
		private int m_unlockNameId = 0;
		private int m_unlockDescribeId = 0;
		private float m_unlockFixX = -60f;
		private float m_unlockFixY = -30f;
		private string m_unlockIconName = string.Empty;
	
		/// <summary>
		/// Mission-unlock text built by IsMap3MissonUnlock and shown by InitMissionUnlock.
		/// </summary>
		private string m_unlockRuinMissionText = string.Empty;
		
		/// <summary>
		/// Pending unlock popups. StartWaveEnd raises them. UpdateWaveEnd step 0 shows the
		/// skill/facility one first, then the character one, then the mission one, and clears each
		/// flag as it is shown.
		/// </summary>
		private bool m_isHaveUnlockSkillOrFacilities = false;

		private bool m_isHaveUnlockExploader = false;

		private bool m_isHaveUnlockRuinMission = false;
		
	
		public GameObject m_pauseBgPerfab;
		public GameObject m_finishedBgPerfab;
		public GameObject m_failBgPerfab;
	
	
		private GameObject m_pauseBg;
		private GameObject m_finishedBg;
		private GameObject m_failBg;
		
		private AudioSource m_sfxSource;
	
		public AudioClip WaveFinishedMusic;
		public AudioClip WaveFailedMusic;

		private PLAYER_DIYING_SATET m_palyerDiyingState = PLAYER_DIYING_SATET.NONE;

		/// <summary>
		/// Material icon holder loaded from Resources in Start. StartWaveEnd copies icon UVs from
		/// its children, so it must exist before a story wave ends.
		/// </summary>
		private GameObject m_materialCollect;
	
		/// <summary>
		/// Play time is saved through Global.SavePlayTime each time this many seconds of frame time
		/// pass.
		/// </summary>
		private float m_saveTimeInterval = 60.0f;
		private float m_saveTimeCoolDonw;

		/// <summary>
		/// Dialog script for a story wave. m_dialogChars holds the speaker of each line (0 left, 1
		/// right) and m_dialogs the text id at the same index; m_dialogsIndex is the next line to
		/// show.
		/// </summary>
		private List<int> m_dialogChars = new List<int>();
		private List<int> m_dialogs = new List<int>();
		/// <summary>
		/// True while the skill tutorial is not yet completed. Skill buttons stay hidden until
		/// EnableSkillAfterTutorial clears it.
		/// </summary>
		private bool m_skillTutorialHanging = false;
		
		public GameObject m_dialogPrefab;
		private GameObject m_dialogObject;
		private int m_dialogsIndex = 0;
		/// <summary>
		/// Seconds left before the current dialog line advances on its own; 0 means no timer is
		/// running.
		/// </summary>
		private float m_dialogsTimer = 0f;
		
		[HideInInspector]
		public Animation[] m_waveStartAnimations;
		
		public GameObject m_reviveMenu;
		private GameObject m_reviveObject;
		/// <summary>
		/// Number of times the revive menu has been opened. It is passed to UIRevive.Popup before
		/// being increased, so the first popup gets 0.
		/// </summary>
		private int m_reviveTime = 0;
	
		public GameObject m_reviveButtonPrefab;
		private GameObject m_reviveButton;
		private EZScreenPlacement m_reviveButtonSP;
		/// <summary>
		/// Arrow shown only on the partner-revive button. Whether it is active is how
		/// SelfReviveButton and PartnerReviveButton tell apart the two uses of the one button.
		/// </summary>
		private GameObject m_reviveArrow;
		private Animation m_reviveArrowAnim;
		/// <summary>
		/// Currency icons on the revive button; one is switched off according to the cost currency.
		/// </summary>
		private GameObject m_reviveSoft;
		private GameObject m_reviveHard;
		private SpriteText m_reviveText;
		private SpriteText m_reviveCostNumText;
		/// <summary>
		/// Remote character the partner-revive button follows on screen.
		/// </summary>
		private GameObject m_revivePartner;
	
		public GameObject m_retreatButtonPrefab;
		private GameObject m_retreatButton;
		private SpriteText m_retreatButtonText;
							
		/// <summary>
		/// Effect flying from the combo counter to the local actor. GetBuffSpeed is its speed in
		/// units per second in the combo text's render space and becomes 0 on arrival. GetBuffIndex
		/// is the orb handed to LevelInfo.AddEnergyOrb at the end.
		/// </summary>
		private GameObject GetBuffEffect;
		private float GetBuffSpeed;
		private int GetBuffIndex;
		
		/// <summary>
		/// Scene-wide instance. Start only builds the HUD while it is null and then sets it;
		/// OnDestroy clears it.
		/// </summary>
		public static UIGameManager Active;

		/// <summary>
		/// Endless and mission wave-end controllers that InitWaveEnd takes from the wave-end
		/// prefab. When one of them is set, the story panel is not used.
		/// </summary>
		[HideInInspector]
		public EndlessLevelEnd m_endlessWaveEndScript = null;

		[HideInInspector]
		public MissionLevelEnd m_MissionWaveEndScript = null;

		/// <summary>
		/// Margin in pixels that keeps player HP widgets away from the screen edges.
		/// </summary>
		static float HpOffset = 20f;
		/// <summary>
		/// HP fraction at or below which a player's small bar and the low-HP overlay replace the
		/// full bar.
		/// </summary>
		static float m_DyingHpScale = 0.3f;
	
		/// <summary>
		/// Read by the skill and facility unlock checks and the upgrade recommendation, which only
		/// act on a wave for which it is true.
		/// </summary>
		[HideInInspector]
		public bool newWave = false;
		/// <summary>
		/// Perfect-wave bonus shown on the story wave-end panel. A value of 0 or less shows a
		/// placeholder text instead.
		/// </summary>
		[HideInInspector]
		public int perfectWaveAward;
	
		void Start ()
		{
			// Runs before the Active check, so it also runs in a second manager that otherwise
			// does nothing.
			DataCache.Active.InitData();
				if (Active == null) {
						m_IsNeedNoShowPauseMenu = false;
				
                        // Order matters in part: InitSkillAndFacilitiesCollect must run before
                        // InitSkillCollect (called from Update) and InitUnlock, because both look
                        // up children of m_SkillCollect.
                        InitEffect ();
						InitWaveEnd ();
						InitMainCharacterHp ();
						InitEnemyHp ();
						InitProgressBar ();
						InitPlayerDiying ();
						InitEnemyIcon ();
						InitPause ();
						InitGameMenu ();
						InitCombosCollect ();
						InitJoyStick ();
						InitGameBg ();
						// Skills and items are usable from the start; DisableAllSkillAndItem is
						// what blocks them.
						EnableAllSkillAndItem ();
						InitSavePlayTime();
						InitRevive();
						InitSkillAndFacilitiesCollect();
				
						// Kept for StartWaveEnd, which copies material icon UVs from its children.
						m_materialCollect = Instantiate(Resources.Load ("UI/SHOP/Icon_Material")) as GameObject;
				
						UIGameManager.Active = this;

						// Endless levels show wave 1 at once and enable the joystick. Mission
						// levels start the intro for the selected mission. Story waves pause the
						// game and either play the dialog first or go straight to the intro.
						if (EndlessLevel.Active) {
							InitWaveStart (1);
							m_hasPlayedWaveStart = true;
							EnableJoystick ();
						} else if (MissionLevel.Active) {
							InitWaveStart (UIShop.SELECT_MISSION_INDEX);
						} else {
							LevelInfo.GAME_PAUSE = true;
							m_IsNeedNoShowPauseMenu = true;
							CheckInitWaveDialog(Global.SelectedWave);
						}
						// Sets only the flag; whether the joystick object is visible is left to
						// EnableJoystick and DisableJoystick.
						m_enableJoystick = true;
										
				}
		}

		public void PlaySfx (AudioClip sound)
		{
				AudioManager.PlaySfx (m_sfxSource, sound);
		}


		void Update ()
		{
				// Retried every frame until a local character with skills exists. The delayed
				// collider enlargement is scheduled once, when a retry succeeds.
				if (!m_InitSkill) {
						InitSkillCollect ();
						if (m_InitSkill)
								Invoke ("ModifySkillBoxcollider", 1.0f);
				}
				
				// Runs outside LateUpdate's tutorial and pause checks, so the intro keeps stepping
				// in any state.
				UpdateWaveStartAnimation();
	
				// While a mission is ending and the wave has not yet ended, Fg and Fg2 swap
				// visibility every 0.2 s to blink the progress bar. FixProgressBar restores the
				// normal look.
				if (!m_waveIsEnd && MissionManager.Active != null && MissionManager.Active.IsEnding) {
						if (m_progressBar) {
								PackedSprite fg = m_progressBar.transform.FindChild ("Fg").GetComponent<PackedSprite> ();
								PackedSprite fg2 = m_progressBar.transform.FindChild ("Fg2").GetComponent<PackedSprite> ();
								fg.Hide (hideFlag);	
								fg2.Hide ( !hideFlag );
						}
								
						hideTime -= Time.deltaTime;
						if (hideTime <= 0.0f) {
								hideFlag = !hideFlag;
								hideTime = 0.2f;
						}
				}
				
				// Any character whose animation has stopped is put back on the looping idle clip,
				// so no character is left without an animation.
				if (LevelInfo.Active != null)
						for (int i = 0; i < LevelInfo.Active.m_currentCharObjects.Count; i++)
						{
								GameObject playerObj = LevelInfo.Active.m_currentCharObjects[i];
		
								if (playerObj != null && !AnimationManager.IsPlaying(playerObj.transform) )
								{
										AnimationManager.PlayAnimation(playerObj.transform, Global.Animation_Idle, WrapMode.Loop);
								}
						}
		}
		

		void LateUpdate ()
		{	
				// Nothing below runs while a tutorial is active, including Escape handling and the
				// wave-end sequence.
				if (TutorialManager.Active != null && TutorialManager.Active.IsActive ())
						return;
						
				if (!m_waveIsEnd) {
						// GetKey is true on every frame the key is held. PauseGame does nothing
						// once the game is paused, but the network pause call repeats on each held
						// frame.
						if ( Input.GetKey( KeyCode.Escape ) )
                        {
                                PauseGame();
                                if( Global.IsNetWork && NetworkLevelLoad.ACTIVE != null )
                                {
                                        NetworkLevelLoad.ACTIVE.CallGamePause();
                                }
                        }
		
						// While paused, only the menu and the story dialog advance. HP widgets
						// keep following until the intro has started, so they are placed during
						// the opening dialog.
						if (LevelInfo.GAME_PAUSE)
						{
								processGameMenu();
								
								UpdateWaveDialog();
								if (!m_hasPlayedWaveStart) {
									processMainCharHpFollow ();
									processEnemyCharHpFollow ();
								}
						}
						else
						{
								// The full HUD refresh runs only while unpaused.
								processMainCharHpFollow ();
								processEnemyCharHpFollow ();
								processComBos ();
								processSkillUpdate ();
								UpdatePlayerDiying();
								processChangeEquip ();
								processPause ();
								processGameMenu ();
								processRevivePartnerButton();
						}
						// The buff effect keeps moving whether paused or not.
						UpdateGetBuffEffect();
				} else {
					UpdateWaveEnd();
				}
				// Play-time saving and the half-price timer run in every state except an active
				// tutorial.
				UpdateSavePlayTime();
				UpdateHalfPriceTime();
		}
		
		public void InitSavePlayTime()
		{
			m_saveTimeCoolDonw = m_saveTimeInterval;
		}
	
		/// <summary>
		/// Counts down by frame time. Each time it passes below zero it saves play time and reloads
		/// the 60 s interval.
		/// </summary>
		public void UpdateSavePlayTime()
		{
			m_saveTimeCoolDonw -= Time.deltaTime;
			if (m_saveTimeCoolDonw < 0f)
			{
				m_saveTimeCoolDonw = m_saveTimeInterval;
				SavePlayTime();
			}
			
		}
	
		public void InitRevive()
		{
			// Each part is created only when its prefab is set and it does not exist yet, so
			// calling this again creates no duplicates.
			if (m_reviveMenu && m_reviveObject == null)
			{
				m_reviveObject = (GameObject)Instantiate(m_reviveMenu);
				m_reviveObject.SetActive(false);
			}
			
			if (m_reviveButtonPrefab && m_reviveButton == null)
			{
				m_reviveButton = (GameObject)Instantiate(m_reviveButtonPrefab);
				m_reviveButtonSP = m_reviveButton.GetComponent<EZScreenPlacement>();
				
				// Each named child of the revive button must exist, because the lookups are used
				// without null checks.
				m_reviveArrow = m_reviveButton.transform.FindChild("Arrow").gameObject;
				m_reviveArrowAnim = m_reviveButton.transform.FindChild("Arrow/Arrow").GetComponent<Animation>();
				m_reviveSoft = m_reviveButton.transform.FindChild("IconMoney").gameObject;
				m_reviveHard = m_reviveButton.transform.FindChild("IconRocks").gameObject;
				m_reviveText = m_reviveButton.transform.FindChild("Text_Revive").GetComponent<SpriteText>();
				m_reviveText.Text = DataTables.GetTextDataByID(351, Global.LanguageType);
				m_reviveCostNumText = m_reviveButton.transform.FindChild("Text_Number").GetComponent<SpriteText>();
				
				// Hidden until EndReviveMenu or ShowRevivePartnerButton shows it.
				m_reviveButton.SetActive(false);
			}
			
			if (m_retreatButtonPrefab && m_retreatButton == null)
			{
				m_retreatButton = (GameObject)Instantiate(m_retreatButtonPrefab);
				m_retreatButtonText = m_retreatButton.transform.FindChild("RetreatText").GetComponent<SpriteText>();
				m_retreatButtonText.Text = DataTables.GetTextDataByID(121, Global.LanguageType);
				m_retreatButton.SetActive(false);
			}
		}
	
		
	
		public void InitUnlock(int type, string iconName, int nameId, int DescripttionId)
		{
			// Builds a new popup instance on each call and keeps it in m_UnlockObject;
			// UpdateWaveEnd hides it after a tap.
			if (m_UnlockPerfab)
			{
				m_UnlockObject = (GameObject)Instantiate(m_UnlockPerfab);
				SpriteText titleText = m_UnlockObject.transform.FindChild("Text_Unlock").GetComponent<SpriteText>();
				SpriteText nameText = m_UnlockObject.transform.FindChild("Text_Name").GetComponent<SpriteText>();
				SpriteText toStoreText = m_UnlockObject.transform.FindChild("Text_GoToStore").GetComponent<SpriteText>();
				SpriteText descriptText = m_UnlockObject.transform.FindChild("Text_Description").GetComponent<SpriteText>();
				SpriteText tapContinueText = m_UnlockObject.transform.FindChild("Text_TapToContinue").GetComponent<SpriteText>();
				
				PackedSprite skillIcon = m_UnlockObject.transform.FindChild("ICON_Skill").GetComponent<PackedSprite>();
				PackedSprite turretIcon = m_UnlockObject.transform.FindChild("ICON_Turret").GetComponent<PackedSprite>();
				
				// Type 0 borrows icon UVs from the '<iconName>/SkillIcon' child of m_SkillCollect
				// and type 1 from the iconName child of m_FacilitiesCollect. Any other type hides
				// both icons. Both collections come from InitSkillAndFacilitiesCollect.
				if (type == 0)
				{
					titleText.Text = DataTables.GetTextDataByID(135, Global.LanguageType);
					PackedSprite sprite = m_SkillCollect.transform.FindChild(iconName+"/SkillIcon").GetComponent<PackedSprite>();
					skillIcon.SetUVs(sprite.GetUVs());
					turretIcon.Hide(true);
				}
				else if (type == 1)
				{
					titleText.Text = DataTables.GetTextDataByID(137, Global.LanguageType);
					PackedSprite sprite = m_FacilitiesCollect.transform.FindChild(iconName).GetComponent<PackedSprite>();
					turretIcon.SetUVs(sprite.GetUVs());
					skillIcon.Hide(true);
				}
				else
				{
					titleText.Text = DataTables.GetTextDataByID(387, Global.LanguageType);
					skillIcon.Hide(true);
					turretIcon.Hide(true);
				}
				
				nameText.Text = DataTables.GetTextDataByID(nameId, Global.LanguageType);
				descriptText.Text = DataTables.GetTextDataByID(DescripttionId, Global.LanguageType);
				toStoreText.Text = DataTables.GetTextDataByID(253, Global.LanguageType);
				tapContinueText.Text = DataTables.GetTextDataByID(237, Global.LanguageType);
				// Hidden here. UpdateWaveEnd step 23 shows it once the 2 s wait ends and only then
				// accepts a tap.
				m_UnlockTapContinue = tapContinueText.gameObject;
				m_UnlockTapContinue.SetActive(false);
			}
		}
		
		public void InitMissionUnlock()
		{
			// Same flow as InitUnlock, but with a fixed title and the description prepared by
			// IsMap3MissonUnlock, so that call must come first.
			if (m_MissionUnlockPerfab)
			{
				m_UnlockObject = (GameObject)Instantiate(m_MissionUnlockPerfab);
				SpriteText titleText = m_UnlockObject.transform.FindChild("Text_Unlock").GetComponent<SpriteText>();
				SpriteText descriptText = m_UnlockObject.transform.FindChild("Text_Description").GetComponent<SpriteText>();
				SpriteText tapContinueText = m_UnlockObject.transform.FindChild("Text_TapToContinue").GetComponent<SpriteText>();
				
				titleText.Text = DataTables.GetTextDataByID(388, Global.LanguageType);
				descriptText.Text = m_unlockRuinMissionText;
				tapContinueText.Text = DataTables.GetTextDataByID(237, Global.LanguageType);
				m_UnlockTapContinue = tapContinueText.gameObject;
				m_UnlockTapContinue.SetActive(false);
			}
		}
		
		public void InitUnlockExploader()
		{
			// Popup for the unlocked character. Like the other popups it replaces m_UnlockObject
			// and waits in step 23.
			if (m_UnlockExploaderPerfab)
			{
				m_UnlockObject = (GameObject)Instantiate(m_UnlockExploaderPerfab);
				SpriteText title = m_UnlockObject.transform.FindChild("Text_Unlock").GetComponent<SpriteText>();
				SpriteText tapToContinue = m_UnlockObject.transform.FindChild("Text_TapToContinue").GetComponent<SpriteText>();
				SpriteText goToStore = m_UnlockObject.transform.FindChild("Text_GoToStore").GetComponent<SpriteText>();
				
				title.Text = DataTables.GetTextDataByID(138, Global.LanguageType);
				tapToContinue.Text = DataTables.GetTextDataByID(237, Global.LanguageType);
				goToStore.Text = DataTables.GetTextDataByID(255, Global.LanguageType);
				m_UnlockTapContinue = tapToContinue.gameObject;
				m_UnlockTapContinue.SetActive(false);
			}
		}
		
		public void InitGameBg()
		{
				m_gameBg = (GameObject)Instantiate (m_gameBgPerfab);
				PackedSprite ps = m_gameBg.GetComponent<PackedSprite> ();
				// Start is called by hand so the freshly created sprite is set up before PixelSize
				// is changed.
				ps.Start ();
				// 40 pixels larger than the screen in each dimension, so the screen stays covered.
				ps.PixelSize = new Vector2 (Screen.width + 40, Screen.height + 40);
		}
		

		public void InitGameDemo()
		{
				// The instance is not stored, so nothing here can later hide or destroy it.
				GameObject demoPerfab = Resources.Load ("UI/SHOP/Logo_Lite") as GameObject;
				demoPerfab = (GameObject)Instantiate (demoPerfab);
		}
	
	
		public void InitJoyStick()
		{
				m_joyStick = (GameObject)Instantiate (m_joyStickPerfab);
				m_joyStickSP = m_joyStick.transform.FindChild ("Joystick").GetComponent<EZScreenPlacement> ();
				m_joyStickBGSP = m_joyStick.transform.FindChild ("BG").GetComponent<EZScreenPlacement> ();
				m_joyStickBGPS = m_joyStick.transform.FindChild ("BG").GetComponent<PackedSprite> ();
				// Starting positions saved for ResetJoyStick.
				m_JoystickBgInitPos = m_joyStickBGSP.screenPos;
				m_JoystickInitPos = m_joyStickSP.screenPos;
				// Starts hidden; it is shown later through EnableJoystick.
				DisableJoystick();
		}
		
		// Handle all progress bar process
		public void InitProgressBar()
		{
				// Always loads the bar from Resources, replacing any inspector value of
				// m_progressBar.
				GameObject progressPerfab = (GameObject)Resources.Load("UI/GameUI/UI_ProgressBar");
				m_progressBar = (GameObject)Instantiate(progressPerfab);
				if (m_progressBar)
				{
						SpriteText progressText = m_progressBar.transform.FindChild("Text").GetComponent<SpriteText>();
						// The label is a text followed by the selected wave number; for wave 7 it
						// ends in '7'.
						progressText.Text = DataTables.GetTextDataByID(42, TextDataEnum.INVALID) + Global.SelectedWave;

						// Fg2 is the second bar for the end-of-mission blink. It starts empty and
						// hidden.
						PackedSprite fg2 = m_progressBar.transform.FindChild("Fg2").GetComponent<PackedSprite>();
						fg2.TruncateRight(0);
						fg2.Hide(true);
				
						PackedSprite fg = m_progressBar.transform.FindChild("Fg").GetComponent<PackedSprite>();
		
						EZScreenPlacement head = m_progressBar.transform.FindChild("Head").GetComponent<EZScreenPlacement> ();
						// Bar width in pixels is image width times local x scale. For example, 200
						// × 1.5 = 300; with Head at x = 400 the left end is 400 − 150 = 250, where
						// Head is moved to show 0% progress.
						beginLength = fg.ImageSize.x * fg.transform.localScale.x;
						beginX = head.screenPos.x - beginLength / 2.0f;
						beginY = head.screenPos.y;
						head.PositionOnScreen((int)beginX, (int)beginY, -2.0f);
						fg.TruncateRight ( 0 );
				}
				
				// totalEnemyNum is only added to here, so it keeps any value it already had. Each
				// non-null prefab entry adds its m_enemyNumber, and a looping spawner adds five
				// times as much: counts {3, 2} on a looping spawner add 25.
				GameObject[] objs = GameObject.FindGameObjectsWithTag(Global.SPAWNER_TAG);
		
				foreach (GameObject obj in objs) {
						Spawner spawner = obj.GetComponent<Spawner>();
						if (spawner)
						{
								for (int i = 0; i < spawner.m_enemyPrefabs.Length; i++)
								{
										if (spawner.m_enemyPrefabs[i])
										{
												if (spawner.m_loop)
													totalEnemyNum += 5 * spawner.m_enemyNumber[i];
												else
													totalEnemyNum += spawner.m_enemyNumber[i];
										}
								}
						}
				}
		}
		
		public float CalcTrunValue()
		{
				// Multiplying by 1.0f forces float division, so 7 of 20 gives 0.35, and the result
				// is capped at 1. With totalEnemyNum 0, positive kills give infinity, which the
				// cap turns into 1. Zero kills give NaN, which the comparison leaves unchanged.
				trunValue = 1.0f * killedEnemyNum / totalEnemyNum;
				trunValue = (trunValue > 1.0f) ? 1.0f : trunValue;
		
				return trunValue;
		}
		
		public void UpdateProgressBar (float val)
		{
				if (m_progressBar) {
						// val is a 0..1 fraction. The Head moves to beginX + beginLength × val,
						// cut to whole pixels; for example 250 + 300 × 0.5 = 400.
						int pos = (int)( beginX + beginLength * val );
						int posY = (int)beginY;
						
						// Children are looked up by name on every call.
						EZScreenPlacement head = m_progressBar.transform.FindChild ("Head").GetComponent<EZScreenPlacement> ();
						head.PositionOnScreen ((int)pos, (int)posY, -2.0f);
				
						PackedSprite fg = m_progressBar.transform.FindChild ("Fg").GetComponent<PackedSprite> ();
						// Both bars are cut to the same length, so whichever one the blink shows
						// matches.
						fg.TruncateRight ( val );
				
						PackedSprite fg2 = m_progressBar.transform.FindChild ("Fg2").GetComponent<PackedSprite> ();
						fg2.TruncateRight ( val );
				}
		}
		
		public void ResetProgressBar ()
		{
				// Returns to 0%: Fg shown and empty, Fg2 hidden, Head at the left end. beginX and
				// beginY must already have been set by InitProgressBar.
				if (m_progressBar) {
						PackedSprite fg = m_progressBar.transform.FindChild ("Fg").GetComponent<PackedSprite> ();
						fg.TruncateRight ( 0 );
						fg.Hide(false);

						PackedSprite fg2 = m_progressBar.transform.FindChild ("Fg2").GetComponent<PackedSprite> ();
						fg2.TruncateRight ( 0 );
						fg2.Hide(true);
						
						EZScreenPlacement head = m_progressBar.transform.FindChild ("Head").GetComponent<EZScreenPlacement> ();
						head.PositionOnScreen ((int)beginX, (int)beginY, -2.0f);
				}
		}

		public void ResetEndlessEnemyNum ()
		{
				// Counts are reset first. Only spawners under the current endless spawner object
				// are counted, with the same five-times rule for looping spawners as
				// InitProgressBar. Without an endless level both counts stay 0.
				killedEnemyNum = 0;
				totalEnemyNum = 0;
				if (EndlessLevel.Active != null && EndlessLevel.Active.m_currentSpawner) {
						Spawner[] spawners = EndlessLevel.Active.m_currentSpawner.GetComponentsInChildren<Spawner> ();
						foreach (Spawner spawner in spawners) {
								if (spawner) {
										for (int i = 0; i < spawner.m_enemyPrefabs.Length; i++) {
												if (spawner.m_enemyPrefabs [i]) {
														if (spawner.m_loop)
																totalEnemyNum += 5 * spawner.m_enemyNumber [i];
														else
																totalEnemyNum += spawner.m_enemyNumber [i];
												}
										}
								}
						}
				}
		}
		
		public void FixProgressBar ()
		{
				// Ends the blink by showing Fg and hiding Fg2, without changing their lengths.
				if (m_progressBar) {
						PackedSprite fg = m_progressBar.transform.FindChild ("Fg").GetComponent<PackedSprite> ();
						fg.Hide(false);

						PackedSprite fg2 = m_progressBar.transform.FindChild ("Fg2").GetComponent<PackedSprite> ();
						fg2.Hide(true);
				}
		}
		
		// Enemy Hp Start
		public void InitEnemyHp ()
		{
		
				// All MAX_ENEMY_NUM widgets exist from the start and are switched on and off each
				// frame rather than created per enemy.
				for (int i = 0; i < Global.MAX_ENEMY_NUM; i++) {
						m_enmeyHpList [i] = (GameObject)Instantiate (m_enmeyHpPerfab);
				}
		}
		// Enemy Hp End

		public void InitPlayerDiying ()
		{
				// Created hidden; StarPlayerDiying activates it when a player's HP drops low.
				m_playerDiying = (GameObject)Instantiate (m_playerDiyingPerfab);
				m_playerDiying.SetActive (false);
		}

		public void InitEnemyIcon ()
		{
				// Icons are read from this object's children, so it can stay inactive.
				m_enemyIconList = (GameObject)Instantiate (m_enemyIconPerfab);
				m_enemyIconList.SetActive (false);
		}
		
		private void ShowJoystickTipIcon(bool show)
		{
				// Works only on the first local character: the loop ends after it, or at once if
				// it has no skills. In network games, remote characters are skipped.
				if (LevelInfo.Active == null) return;
		
				for (int i = 0; i < LevelInfo.Active.m_currentCharObjects.Count; i++) {
						GameObject playerObj = LevelInfo.Active.m_currentCharObjects [i];
						if (playerObj != null) {
								if (Global.IsNetWork && !playerObj.networkView.isMine)
										continue;

								Actor actor = playerObj.GetComponent<Actor> ();
								int skillNum = actor.GetSkillNum (false);
								if (skillNum <= 0) {
										break;
								}
				
								for (int j = 0; j < skillNum; j++) {
										Skill skill = actor.GetSkill (j);
										if (skill) {
												Transform skillTR = m_SkillCollect.transform.FindChild (skill.UI_NAME);
												if (skillTR) {
														// Passive skills get no input hint.
														if (skill.m_isPassiveSkill)
																continue;
				
														// All keyboard and pad hints are hidden first;
														// afterwards at most one pad hint is shown per
														// skill.
														UIButton JButton = null, KButton = null, LButton = null, SemicolonButton = null;
														Transform J = skillTR.FindChild ("KB_J");
														Transform K = skillTR.FindChild ("KB_K");
														Transform L = skillTR.FindChild ("KB_L");
														Transform Semicolon = skillTR.FindChild ("KB_Semicolon");
														if (J != null)	JButton = J.GetComponent<UIButton>();
														if (K != null)	KButton = K.GetComponent<UIButton>();
														if (L != null)	LButton = L.GetComponent<UIButton>();
														if (Semicolon != null){	SemicolonButton = Semicolon.GetComponent<UIButton>();}
													
														if (JButton != null)
															JButton.Hide(true);
														if (KButton != null)
															KButton.Hide(true);
														if (LButton != null)
															LButton.Hide(true);
														if (SemicolonButton != null)
															SemicolonButton.Hide(true);
															
												
														UIButton AButton = null, BButton = null, XButton = null, YButton = null;
														Transform A = skillTR.FindChild ("KB_A");
														Transform B = skillTR.FindChild ("KB_B");
														Transform X = skillTR.FindChild ("KB_X");
														Transform Y = skillTR.FindChild ("KB_Y");
														
														if (A != null)	AButton = A.GetComponent<UIButton>();
														if (B != null)	BButton = B.GetComponent<UIButton>();
														if (X != null)	XButton = X.GetComponent<UIButton>();
														if (Y != null)	YButton = Y.GetComponent<UIButton>();
													
														if (AButton != null)
															AButton.Hide(true);
														if (BButton != null)
															BButton.Hide(true);
														if (XButton != null)
															XButton.Hide(true);
														if (YButton != null)
															YButton.Hide(true);
													
														// Hints are chosen by position counted from the end:
														// the last skill gets X, then A, B and Y. With 3
														// skills, j = 0 gives 2 (B), j = 1 gives 1 (A) and j
														// = 2 gives 0 (X); a fifth skill from the end or
														// beyond gets none.
														if (show && skillNum >= 1) {
																// for 360
																switch (skillNum - 1 - j) {
																case 0:
																		if (XButton != null)
																				XButton.Hide(false);
																		break;
																case 1:
																		if (AButton != null)
																				AButton.Hide(false);
																		break;
																case 2:
																		if (BButton != null)
																				BButton.Hide(false);
				
																		break;
																case 3:
																		if (YButton != null)
																				YButton.Hide(false);
				
																		break;
																}
														}
												}
										}
								}
								break;
						}
				}
				
				// The change-equip button's R hint follows the same show flag.
				if (m_changeEquip)
				{
					Transform changeEquipTipR = m_changeEquip.transform.FindChild("KB_R");
					if (changeEquipTipR)
					{
						PackedSprite ps=changeEquipTipR.GetComponent<PackedSprite>();
						if (show)
						{
							ps.Hide(false);
						}
						else
						{
							ps.Hide(true);
						}
			
					}
				}
				
				// The open warning dialog's B hint is toggled through its renderer rather than
				// hidden.
				if (WarningDialog.Active)
				{
					Transform toolDialogTipB = WarningDialog.Active.transform.FindChild("ReturnButton/KB_B");
					if (toolDialogTipB)
					{
						toolDialogTipB.renderer.enabled = show;
					}
				}
		}
		
		/// <summary>
		/// Enlarges the skill touch areas by a further 30%. It runs 1 s after InitSkillCollect
		/// succeeds, which has already applied 1.3.
		/// </summary>
		private void ModifySkillBoxcollider()
		{
				if (LevelInfo.Active == null)
						return;
		
				// Only the first local character is handled; if it has no skills nothing changes.
				for (int i = 0; i < LevelInfo.Active.m_currentCharObjects.Count; i++) {
						GameObject playerObj = LevelInfo.Active.m_currentCharObjects [i];
						if (playerObj != null) {
								if (Global.IsNetWork && !playerObj.networkView.isMine)
										continue;
										
								Actor actor = playerObj.GetComponent<Actor> ();
								int skillNum = actor.GetSkillNum (false);
								if (skillNum <= 0) {
										break;
								}
				
								for (int j = 0; j < skillNum; j++) {
										Skill skill = actor.GetSkill (j);
										if (skill) {
												Transform skillTR = m_SkillCollect.transform.FindChild (skill.UI_NAME);
												if (skillTR) {
														// Each skill's SkillBg child must exist. Only x and
														// y grow, so after both passes a 100 × 60 collider
														// measures 169 × 101.4.
														BoxCollider boxCollider = skillTR.FindChild ("SkillBg").GetComponent<BoxCollider> ();
														if (boxCollider != null)
																boxCollider.size = new Vector3 (boxCollider.size.x * 1.3f, boxCollider.size.y * 1.3f, boxCollider.size.z);
												}
										}
								}
				
								break;
						}
				}
		}
		
		public void InitSkillCollect ()
		{
				// Returns without setting m_InitSkill when there is no level or no suitable
				// character yet; Update then retries on the next frame.
				if (LevelInfo.Active == null)
						return;
		
				// Uses the first local character that has at least one skill; characters without
				// skills are passed over.
				for (int i = 0; i < LevelInfo.Active.m_currentCharObjects.Count; i++) {
						GameObject playerObj = LevelInfo.Active.m_currentCharObjects [i];
						if (playerObj != null) {
								if (Global.IsNetWork && !playerObj.networkView.isMine)
										continue;
								Actor actor = playerObj.GetComponent<Actor> ();
								
								int skillNum = actor.GetSkillNum (false);
								if (skillNum <= 0) {
										continue;
								}
								
								// If the skill tutorial is still pending, the buttons are laid out
								// but kept hidden until EnableSkillAfterTutorial.
								if (TutorialManager.Active != null && !DataCache.CurrentPlayerInfo.m_tutorialStatus[(int)TutorialManager.TutorialIndex.Tutorial_Skill]) {
										m_skillTutorialHanging = true;
								}
				
				
								int col = 1;
								// The gap between buttons is a tenth of the screen width, fixed at
								// 64 px on screens wider than 1024.
								int offsetX = UnityEngine.Screen.width > 1024 ? 1024 / 16 : UnityEngine.Screen.width / 10;
								int offsetY = -30;
								int right = 20;
				
								// Sized to this actor's skill count; processSkillUpdate indexes it
								// by the same skill positions.
								m_skillTemp = new SkillTemp[skillNum];
				
								int waveIndex = Global.SelectedWave;
								
								// Only the buttons of equipped skills are activated, because
								// InitSkillAndFacilitiesCollect deactivated every child.
								m_SkillCollect.SetActive (true);
								for (int j = 0; j < skillNum; j++) {
										Skill skill = actor.GetSkill (j);
										if (skill) {
												Transform skillTR = m_SkillCollect.transform.FindChild (skill.UI_NAME);
												m_skillTemp [j].skillTR = skillTR;
												if (skillTR) {
								
														skillTR.gameObject.SetActive (true);
														EZScreenPlacement ezSp = skillTR.GetComponent<EZScreenPlacement> ();
														PackedSprite SkillActive = skillTR.FindChild ("SkillActive").GetComponent<PackedSprite> ();
														m_skillTemp [j].SkillNoActive = skillTR.FindChild ("SkillNoActive").GetComponent<PackedSprite> ();
														m_skillTemp [j].SkillText = skillTR.FindChild ("SkillText").GetComponent<SpriteText> ();
														m_skillTemp [j].SkillActive = SkillActive;
												
														// SkillBg is also where processSkillUpdate reads the
														// button state.
														BoxCollider boxCollider = skillTR.FindChild ("SkillBg").GetComponent<BoxCollider> ();
														if (boxCollider != null)
																boxCollider.size = new Vector3 (boxCollider.size.x * 1.3f, boxCollider.size.y * 1.3f, boxCollider.size.z);
												
														// Buttons are placed right to left, starting 20 px
														// inside the right edge. On a 960-wide screen (gap
														// 96) with 80-px buttons, col 1 lands at 960 − 20 −
														// 80 = 860 and col 2 at 960 − 20 − 160 − 96 = 684. y
														// is the button height plus 30.
														float x = Screen.width - right - SkillActive.width * col - offsetX * (col - 1);
														float y = SkillActive.height - offsetY;
												
														
														Vector3 pos = new Vector3 (x, y, ezSp.screenPos.z);
												
														ezSp.PositionOnScreen (pos);
												
														// col advances only when the button exists, so a
														// missing button leaves no gap.
														col++;
														
												// An analytics event is logged for each equipped
												// skill, with 'Clone' removed from the object name.
												FlurryManager.LogEventWithPara("EquippedSkill", skill.gameObject.name.Replace("Clone", string.Empty), "Wave_" + waveIndex);
														
													if (m_skillTutorialHanging) {
														m_skillTemp[j].skillTR.gameObject.SetActive(false);
													}
														
														// Passive skills show a fixed label and neither the
														// highlight nor the grey overlay; processSkillUpdate
														// skips them after its icon check.
														if (skill.m_isPassiveSkill)
														{
															m_skillTemp[j].SkillText.Text = DataTables.GetTextDataByID(196, Global.LanguageType);
															m_skillTemp[j].SkillNoActive.Hide(true);
															m_skillTemp[j].SkillActive.Hide(true);
				
														}
														else
														{
															// Active skills start with every keyboard and pad
															// hint hidden; ShowJoystickTipIcon can show them
															// later.
															UIButton JButton = null, KButton = null, LButton = null, SemicolonButton = null;
															Transform J = skillTR.FindChild ("KB_J");
															Transform K = skillTR.FindChild ("KB_K");
															Transform L = skillTR.FindChild ("KB_L");
															Transform Semicolon = skillTR.FindChild ("KB_Semicolon");
															if (J != null)	JButton = J.GetComponent<UIButton>();
															if (K != null)	KButton = K.GetComponent<UIButton>();
															if (L != null)	LButton = L.GetComponent<UIButton>();
															if (Semicolon != null){	SemicolonButton = Semicolon.GetComponent<UIButton>();}
														
															if (JButton != null)
																JButton.Hide(true);
															if (KButton != null)
																KButton.Hide(true);
															if (LButton != null)
																LButton.Hide(true);
															if (SemicolonButton != null)
																SemicolonButton.Hide(true);
																
													
															UIButton AButton = null, BButton = null, XButton = null, YButton = null;
															Transform A = skillTR.FindChild ("KB_A");
															Transform B = skillTR.FindChild ("KB_B");
															Transform X = skillTR.FindChild ("KB_X");
															Transform Y = skillTR.FindChild ("KB_Y");
															
															if (A != null)	AButton = A.GetComponent<UIButton>();
															if (B != null)	BButton = B.GetComponent<UIButton>();
															if (X != null)	XButton = X.GetComponent<UIButton>();
															if (Y != null)	YButton = Y.GetComponent<UIButton>();
														
															if (AButton != null)
																AButton.Hide(true);
															if (BButton != null)
																BButton.Hide(true);
															if (XButton != null)
																XButton.Hide(true);
															if (YButton != null)
																YButton.Hide(true);
														}
												}
										}
								}
									// A wave-start event is logged with the character name. For
									// scenes whose load name contains 'Wave', a stage-begin event
									// is sent too.
									FlurryManager.LogEventWithPara ("WaveStart", "Wave_" + waveIndex, Global.CharString[(int)actor.m_characterType]);
								if (UILoading.LOAD_SCENE.Contains("Wave"))
								{
									TalkingDataManager.StageBegin("Wave_" + waveIndex);
								}
								// Ends Update's retries; Update then schedules the collider
								// enlargement.
								m_InitSkill = true;
								break;
						}
				}
		}
		// Skill End
		// hp Start
		public void InitMainCharacterHp ()
		{
		}
	// HP End
	
		// Effect Start
		public void InitEffect ()
		{
				m_pauseBg = (GameObject)Instantiate (m_pauseBgPerfab);
				m_finishedBg = (GameObject)Instantiate (m_finishedBgPerfab);
				m_failBg = (GameObject)Instantiate (m_failBgPerfab);
				
				PackedSprite pauseBgSprite = m_pauseBg.GetComponent<PackedSprite> ();
				// Start is called on each freshly created sprite before it is resized. Each
				// background is 10 px larger than the screen in both dimensions.
				pauseBgSprite.Start ();
				pauseBgSprite.PixelSize = new Vector2 (Screen.width + 10, Screen.height + 10);
				
				PackedSprite finishedBgSprite = m_finishedBg.GetComponent<PackedSprite> ();
				finishedBgSprite.Start ();
				finishedBgSprite.PixelSize = new Vector2 (Screen.width + 10, Screen.height + 10);
				
				PackedSprite failBgSprite = m_failBg.GetComponent<PackedSprite> ();
				failBgSprite.Start ();
				failBgSprite.PixelSize = new Vector2 (Screen.width + 10, Screen.height + 10);
		
				// All three backgrounds start hidden; PauseGame and StartWaveEnd show them.
				m_pauseBg.SetActive (false);
				m_finishedBg.SetActive (false);
				m_failBg.SetActive (false);
				
				// Bloom and fisheye effects on the main camera are switched off if present.
				m_BloomAndLensFlares = (BloomAndLensFlares)Camera.main.GetComponent (typeof(BloomAndLensFlares));
				m_Fisheye = (Fisheye)Camera.main.GetComponent (typeof(Fisheye));
		
				if (m_BloomAndLensFlares) {
						m_BloomAndLensFlares.TurnUnEnable ();
				}
		
				if (m_Fisheye) {
						m_Fisheye.TurnUnEnable ();
				}
		}
		// Effect End
		
		// Pause Start
		public void InitPause ()
		{
				m_pause = (GameObject)Instantiate (m_pausePerfab);
				if(m_pause)
				{
					// The optional Active child is the pressed highlight and starts hidden.
					// processPause uses m_pauseActive without a null check, so the prefab needs
					// this child.
					Transform active = m_pause.transform.FindChild("Active");
					if (active)
					{
						m_pauseActive = active.gameObject;
						m_pauseActive.SetActive(false);
					}
				}
		}
		// Pause End 

		public void InitGameMenu ()
		{
				m_gameMenu = (GameObject)Instantiate (m_gameMenuPerfab);
				MusicText = m_gameMenu.transform.FindChild ("MusicText").GetComponent<SpriteText> ();
				SpriteText pauseText = m_gameMenu.transform.FindChild ("PauseText").GetComponent<SpriteText> ();
				SpriteText storeText = m_gameMenu.transform.FindChild ("StoreText").GetComponent<SpriteText> ();
				SpriteText resumeText = m_gameMenu.transform.FindChild ("ResumeText").GetComponent<SpriteText> ();
				pauseText.Text = DataTables.GetTextDataByID (123, Global.LanguageType);
				storeText.Text = DataTables.GetTextDataByID (121, Global.LanguageType);
				resumeText.Text = DataTables.GetTextDataByID (122, Global.LanguageType);
				
				MusicButton = m_gameMenu.transform.FindChild ("MusicButton").GetComponent<UIRadioBtn> ();
				// The music label and toggle start from the current listener volume: exactly 0
				// counts as off, anything else as on.
				if (AudioListener.volume == 0f) {
						MusicText.Text = DataTables.GetTextDataByID (101, Global.LanguageType);
						MusicButton.Value = false;
				} else {
						MusicText.Text = DataTables.GetTextDataByID (100, Global.LanguageType);
						MusicButton.Value = true;
				}
				// The toggle calls ChangeMusic on this component by method name.
				MusicButton.scriptWithMethodToInvoke = this;
				MusicButton.methodToInvoke = "ChangeMusic";
				
				m_gameMenu.SetActive (false);
		}
		
		public void ChangeMusic ()
		{
				// The toggle does nothing while DataCache is refreshing player info.
				if (DataCache.Active.isRefreshingPlayerInfo) {
						return;
				}
				
				// Flips the volume between exactly 0 and 1 and stores the choice in the player
				// info. A volume between 0 and 1 counts as on, so the next press mutes.
				if (AudioListener.volume == 0f) {
						MusicText.Text = DataTables.GetTextDataByID (100, Global.LanguageType);
						MusicButton.Value = true;
						AudioListener.volume = 1f;
						DataCache.CurrentPlayerInfo.SetVolume (1f);
				} else {
						MusicText.Text = DataTables.GetTextDataByID (101, Global.LanguageType);
						MusicButton.Value = false;
						AudioListener.volume = 0f;
						DataCache.CurrentPlayerInfo.SetVolume (0f);
				}
		}
		
		public void InitChangeEquip ()
		{
				// Not called from Start. Until something calls it, m_changeEquip stays null and
				// ShowChangeEquip and HideChangeEquip do nothing.
				m_changeEquip = (GameObject)Instantiate (m_changeEquipPerfab);
				if (m_changeEquip)
				{
					Transform active = m_changeEquip.transform.FindChild ("Active");
					if (active)
					{
						m_changeEquipActive = active.gameObject;
						m_changeEquipActive.SetActive (false);
					}
					
					// The R key hint starts hidden; ShowJoystickTipIcon toggles it.
					Transform changeEquipTipR = m_changeEquip.transform.FindChild ("KB_R");
					if (changeEquipTipR)
					{
						PackedSprite ps = changeEquipTipR.GetComponent<PackedSprite> ();
						ps.Hide (true);
					}
				}
		}
		
		public void ShowChangeEquip ()
		{
				if (m_changeEquip) {
						m_changeEquip.SetActive (true);
				}
		}
		
		public void HideChangeEquip ()
		{
				if (m_changeEquip) {
						m_changeEquip.SetActive (false);
				}
		}
		
		public void InitSkillAndFacilitiesCollect ()
		{
				// Each collection is created once, only if its prefab is set, and starts inactive.
				if (m_SkillCollect == null && m_SkillCollectPerfab) {
						m_SkillCollect = (GameObject)Instantiate (m_SkillCollectPerfab);
						m_SkillCollect.SetActive (false);
						// Every skill button is deactivated so InitSkillCollect can turn on just
						// the equipped ones.
						for (int i = 0; i < m_SkillCollect.transform.childCount; i++) {
								m_SkillCollect.transform.GetChild (i).gameObject.SetActive (false);
						}
				}
				
				if (m_FacilitiesCollect == null && m_FacilitiesCollectPerfab) {
						m_FacilitiesCollect = (GameObject)Instantiate (m_FacilitiesCollectPerfab);
						m_FacilitiesCollect.SetActive (false);
				}
				
				if (m_LostEquipCollect == null && m_LostEquipCollectPerfab) {
						m_LostEquipCollect = (GameObject)Instantiate (m_LostEquipCollectPerfab);
						m_LostEquipCollect.SetActive (false);
				}
		}
		
		public void InitItemCollect ()
		{
				// Creates the item set inactive. Only buttons for those of the nine item types the
				// pack holds at least one of are activated and placed.
				m_ItemCollect = (GameObject)Instantiate (m_ItemCollectPerfab);
				m_ItemCollect.SetActive (false);
				
				int col = 1;
				int offsetX = 45;
				int offsetY = 0;
				
				for (int i = 0; i < 9; i++) {
						Item item = UserPack.GetItemByType ((Item.ItemType)i);
						if (item.GetItemNum () > 0) {
								Transform itemTR = m_ItemCollect.transform.FindChild (item.UI_NAME);
								if (itemTR) {
										itemTR.gameObject.SetActive (true);
										EZScreenPlacement ezSp = itemTR.GetComponent<EZScreenPlacement> ();
										PackedSprite itemActive = itemTR.FindChild ("ItemActive").GetComponent<PackedSprite> ();
										
										// Placed leftwards with negative x: x = −(w·col + 190 +
										// 45·(col − 1)). With 60-px buttons, col 1 sits at −250
										// and col 2 at −355.
										float x = -(itemActive.width * col + 190f + offsetX * (col - 1));
										float y = itemActive.height + offsetY;
										
										Vector3 pos = new Vector3 (x, y, ezSp.screenPos.z);
										ezSp.PositionOnScreen (pos);
										col++;
								}
						}
				}
		}
		
		// Wave Dialog Start
		private void CheckInitWaveDialog (int level)
		{
				// With dialog lines, the first line appears at once and the HUD is hidden without
				// blur. Otherwise the intro starts immediately, which also unpauses.
				if (CheckShowDialog (level)) {
						ShowNextWaveDialogSub ();
						HidePauseButton (false);
				} else {
						InitWaveStart (level);
				}
		}
		
		private bool CheckShowDialog (int level)
		{
				// Only the speaker list is cleared here; text ids are appended to m_dialogs.
				m_dialogChars.Clear ();
				
				// speaker per line: 0 = left character, 1 = right character; text ids are consecutive
				int[] speakers = null;
				int firstTextId = 0;
				// Level 5, for example, gives speakers {0, 1, 0} and text ids 872, 873 and 874.
				// Waves below 2 or above 25 have no dialog.
				switch (level) {
				case 2: speakers = new int[] { 1, 0 }; firstTextId = 866; break;
				case 3: speakers = new int[] { 1, 0 }; firstTextId = 868; break;
				case 4: speakers = new int[] { 1, 0 }; firstTextId = 870; break;
				case 5: speakers = new int[] { 0, 1, 0 }; firstTextId = 872; break;
				case 6: speakers = new int[] { 0, 1 }; firstTextId = 875; break;
				case 7: speakers = new int[] { 0, 1, 0 }; firstTextId = 877; break;
				case 8: speakers = new int[] { 0, 1 }; firstTextId = 880; break;
				case 9: speakers = new int[] { 0, 1, 0 }; firstTextId = 882; break;
				case 10: speakers = new int[] { 0, 1, 0 }; firstTextId = 885; break;
				case 11: speakers = new int[] { 0, 1 }; firstTextId = 888; break;
				case 12: speakers = new int[] { 0, 1 }; firstTextId = 890; break;
				case 13: speakers = new int[] { 0, 1 }; firstTextId = 892; break;
				case 14: speakers = new int[] { 0, 1 }; firstTextId = 894; break;
				case 15: speakers = new int[] { 0, 1 }; firstTextId = 896; break;
				case 16: speakers = new int[] { 0, 1 }; firstTextId = 898; break;
				case 17: speakers = new int[] { 0, 1, 0 }; firstTextId = 900; break;
				case 18: speakers = new int[] { 0, 1, 0 }; firstTextId = 903; break;
				case 19: speakers = new int[] { 0, 1 }; firstTextId = 906; break;
				case 20: speakers = new int[] { 0, 1 }; firstTextId = 908; break;
				case 21: speakers = new int[] { 0, 1 }; firstTextId = 910; break;
				case 22: speakers = new int[] { 0, 1 }; firstTextId = 912; break;
				case 23: speakers = new int[] { 0, 1 }; firstTextId = 914; break;
				case 24: speakers = new int[] { 1, 0 }; firstTextId = 916; break;
				case 25: speakers = new int[] { 0, 1, 0 }; firstTextId = 918; break;
				default:
						break;
				}
				
				if (speakers != null) {
						for (int i = 0; i < speakers.Length; i++) {
								m_dialogChars.Add (speakers [i]);
								m_dialogs.Add (firstTextId + i);
						}
				}
				
				// Any lines reset the index to 0 and return true.
				if (m_dialogChars.Count > 0) {
						m_dialogsIndex = 0;
						return true;
				}
				return false;
		}
		
		private void ShowNextWaveDialog ()
		{
				// Hides the current line before ShowNextWaveDialogSub shows the next one or
				// finishes.
				if (m_dialogObject) {
						m_dialogObject.SetActive (false);
				}
				ShowNextWaveDialogSub ();
		}
		
		private void ShowNextWaveDialogSub ()
		{
				// The index is checked against m_dialogs, while the speaker is read from
				// m_dialogChars at the same index.
				if (m_dialogsIndex >= 0 && m_dialogsIndex < m_dialogs.Count) {
						if (m_dialogObject == null) {
								m_dialogObject = (GameObject)Instantiate (m_dialogPrefab);
						}
						m_dialogObject.SetActive (true);
						
						Transform leftChar = m_dialogObject.transform.FindChild ("Statham");
						Transform rightChar = m_dialogObject.transform.FindChild ("Stallone");
						Transform leftText = m_dialogObject.transform.FindChild ("StathamText");
						Transform rightText = m_dialogObject.transform.FindChild ("StalloneText");
						leftChar.gameObject.SetActive (false);
						rightChar.gameObject.SetActive (false);
						leftText.gameObject.SetActive (false);
						rightText.gameObject.SetActive (false);
						
						// Only the speaker's portrait and text are shown; a speaker value other
						// than 0 or 1 shows neither.
						if (m_dialogChars [m_dialogsIndex] == 0) {
								leftChar.gameObject.SetActive (true);
								leftText.gameObject.SetActive (true);
								leftText.GetComponent<SpriteText> ().Text = DataTables.GetTextDataByID (m_dialogs [m_dialogsIndex], TextDataEnum.INVALID);
						} else if (m_dialogChars [m_dialogsIndex] == 1) {
								rightChar.gameObject.SetActive (true);
								rightText.gameObject.SetActive (true);
								rightText.GetComponent<SpriteText> ().Text = DataTables.GetTextDataByID (m_dialogs [m_dialogsIndex], TextDataEnum.INVALID);
						}
						
						// Each line stays up to 8 s before UpdateWaveDialog moves on.
						m_dialogsTimer = 8f;
						m_dialogsIndex++;
				} else {
						// After the last line the HUD comes back without blur and the intro starts
						// for the selected wave.
						ShowPauseButton (false);
						InitWaveStart (Global.SelectedWave);
				}
		}
		
		private void UpdateWaveDialog ()
		{
				// Stops once the intro has begun; dialog is only advanced before it.
				if (m_hasPlayedWaveStart) {
						return;
				}
				
				// A press on input 0 or 1 skips to the next line, which restarts the 8 s timer for
				// the new line.
				if (GameInput.OnPressed (0) || GameInput.OnPressed (1)) {
						ShowNextWaveDialog ();
				}
				
				// With no input, the line advances when its 8 s run out.
				if (m_dialogsTimer > 0f) {
						m_dialogsTimer -= Time.deltaTime;
						if (m_dialogsTimer <= 0f) {
								m_dialogsTimer = 0f;
								ShowNextWaveDialog ();
						}
				}
		}
		// Wave Dialog End
		
		// Wave Start
		public void InitWaveStart (int level)
		{
				// Does nothing without the intro prefab. The instance is created once and
				// reactivated on later calls.
				if (m_startWavePerfab) {
						if (m_startWave == null) {
								m_startWave = (GameObject)Instantiate (m_startWavePerfab);
						} else {
								m_startWave.SetActive (true);
						}
						
						// Endless levels use the prefab's own Animation clips, started after 1 s.
						// This path leaves GAME_PAUSE and m_hasPlayedWaveStart to the caller.
						if (EndlessLevel.Active) {
								m_waveStartAnimations = m_startWave.GetComponentsInChildren<Animation> ();
								StartText = m_startWave.transform.FindChild ("Text/Text").GetComponent<SpriteText> ();
								StartText.Text = DataTables.GetTextDataByID (42, Global.LanguageType) + level;
								Invoke ("PlayWaveStarAnimation", 1f);
						} else {
								// The optional GameBeginBg is sized to the full screen and is
								// later faded and destroyed.
								Transform gameBeginBg = m_startWave.transform.FindChild ("GameBeginBg");
								if (gameBeginBg) {
										GameBeginBg = gameBeginBg.GetComponent<PackedSprite> ();
										GameBeginBg.Start ();
										GameBeginBg.SetSize (Screen.width, Screen.height);
								}
								
								StartBg = m_startWave.transform.FindChild ("StartBg").GetComponent<PackedSprite> ();
								LightLeft = StartBg.gameObject.transform.FindChild ("LightLeft").GetComponent<PackedSprite> ();
								LightRight = StartBg.gameObject.transform.FindChild ("LightRight").GetComponent<PackedSprite> ();
								LightLeftSp = m_startWave.transform.FindChild ("StartBg/LightLeft").GetComponent<EZScreenPlacement> ();
								LightRightSp = m_startWave.transform.FindChild ("StartBg/LightRight").GetComponent<EZScreenPlacement> ();
								// The lights start hidden. StartBg is sized from the light sprite:
								// twice its width and 35 times its height.
								LightLeft.Start ();
								LightLeft.Hide (true);
								LightRight.Hide (true);
								StartBg.Start ();
								StartBg.SetSize (LightLeft.width * 2f, LightLeft.height * 35f);
								
								WaveText = StartBg.gameObject.transform.FindChild ("WaveText").GetComponent<SpriteText> ();
								// Mission levels display level + 1, so index 0 shows 1; other
								// levels display the level as given.
								if (MissionLevel.Active) {
										WaveText.Text = DataTables.GetTextDataByID (422, Global.LanguageType) + (level + 1);
								} else {
										WaveText.Text = DataTables.GetTextDataByID (42, Global.LanguageType) + level;
								}
								
								StartText = StartBg.gameObject.transform.FindChild ("StartText").GetComponent<SpriteText> ();
								StartText.Text = DataTables.GetTextDataByID (120, Global.LanguageType);
								
								// Restores full alpha and the enlarged text scales in case an
								// earlier intro faded them.
								InitWaveStarAnimation ();
								// UpdateWaveStartAnimation begins its steps when this fires 1 s
								// later.
								Invoke ("PlayWaveStarAnimation", 1f);
								// The game is unpaused as soon as the intro starts, so
								// LateUpdate's HUD refresh runs underneath the animation.
								LevelInfo.GAME_PAUSE = false;
								m_IsNeedNoShowPauseMenu = false;
								m_hasPlayedWaveStart = true;
						}
				}
		}
		
		public void InitWaveStarAnimation ()
		{
				// Requires the non-endless InitWaveStart path to have found StartBg, StartText and
				// WaveText.
				Color color = StartBg.Color;
				color.a = 1f;
				StartBg.Color = color;
				
				color = StartText.Color;
				color.a = 1f;
				StartText.Color = color;
				
				color = WaveText.Color;
				color.a = 1f;
				WaveText.Color = color;
				
				if (GameBeginBg) {
						color = GameBeginBg.Color;
						color.a = 1f;
						GameBeginBg.Color = color;
				}
				
				StartText.transform.localScale = new Vector3 (1.5f, 1.5f, 1.5f);
				WaveText.transform.localScale = new Vector3 (2f, 2f, 2f);
		}
		
		public void PlayWaveStarAnimation ()
		{
				// Endless intros play every child animation once; other levels hand over to the
				// step machine by setting step 1.
				if (EndlessLevel.Active) {
						foreach (Animation anim in m_waveStartAnimations) {
								anim.wrapMode = WrapMode.Once;
								anim.Play ();
						}
				} else {
						m_startWaveState = 1;
				}
		}
		
		public void DestroyGameBeginBg (EZAnimation ani)
		{
				// Finish callback of the last GameBeginBg fade; removes the backdrop for good.
				if (GameBeginBg) {
						Destroy (GameBeginBg.gameObject);
				}
		}
		
		public void UpdateWaveStartAnimation ()
		{
				// Endless intros are driven by their own animations instead.
				if (EndlessLevel.Active) {
						return;
				}
				
				switch (m_startWaveState) {
				case 0:
						break;
				case 1:
				{
						// Step 1: both light bars slide in from off screen over 0.5 s, the left to
						// −80 and the right to +80 (m_WaveStartXfix), while the backdrop fades to
						// half alpha.
						Vector3 leftFrom = new Vector3 (-(LightLeft.width + Screen.width / 2), LightLeftSp.screenPos.y, LightLeftSp.screenPos.z);
						Vector3 leftTo = new Vector3 (-m_WaveStartXfix, LightLeftSp.screenPos.y, LightLeftSp.screenPos.z);
						Vector3 rightFrom = new Vector3 (Screen.width + LightLeft.width, LightRightSp.screenPos.y, LightRightSp.screenPos.z);
						Vector3 rightTo = new Vector3 (m_WaveStartXfix, LightRightSp.screenPos.y, LightRightSp.screenPos.z);
						
						LightLeft.Hide (false);
						LightRight.Hide (false);
						
						AnimateScreenPosition.Do (LightLeft.gameObject, EZAnimation.ANIM_MODE.FromTo, leftFrom, leftTo, EZAnimation.GetInterpolator (EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f,
				               null, LightLeft.PositionFinish);
						// Each finish flag is cleared after its move starts. The next step waits
						// until both flags are set again, which is left to the PositionFinish
						// callback given to the move.
						LightLeft.AnimatePositionFinish = false;
						AnimateScreenPosition.Do (LightRight.gameObject, EZAnimation.ANIM_MODE.FromTo, rightFrom, rightTo, EZAnimation.GetInterpolator (EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f,
				               null, LightRight.PositionFinish);
						LightRight.AnimatePositionFinish = false;
						m_startWaveState = 2;
						
						if (GameBeginBg) {
								Color src = GameBeginBg.Color;
								Color dst = GameBeginBg.Color;
								src.a = 1.0f;
								dst.a = 0.5f;
								FadeSprite.Do (GameBeginBg, EZAnimation.ANIM_MODE.FromTo,
				               src, dst, EZAnimation.GetInterpolator (EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f,
				               null, null);
						}
						
						// While the move tutorial is pending the joystick is hidden. The
						// change-equip button is hidden while the switch tutorial is pending but
						// is not the active one.
						if (TutorialManager.Active != null) {
								if (TutorialManager.Active.IsNeedTutorial (TutorialManager.TutorialIndex.Tutorial_Move)) {
										DisableJoystick ();
								}
								if (TutorialManager.Active.IsNeedTutorial (TutorialManager.TutorialIndex.Tutorial_Switch) && TutorialManager.Active.GetActiveType () != TutorialManager.TutorialIndex.Tutorial_Switch) {
										HideChangeEquip ();
								}
						}
						break;
				}
				case 2:
						// Step 2: the bars cross over 1.5 s, the left to +80 and the right to −80.
						if (LightLeft.AnimatePositionFinish && LightRight.AnimatePositionFinish) {
								Vector3 leftTo = new Vector3 (m_WaveStartXfix, LightLeftSp.screenPos.y, LightLeftSp.screenPos.z);
								Vector3 rightTo = new Vector3 (-m_WaveStartXfix, LightRightSp.screenPos.y, LightRightSp.screenPos.z);
								
								AnimateScreenPosition.Do (LightLeft.gameObject, EZAnimation.ANIM_MODE.FromTo, leftTo, EZAnimation.GetInterpolator (EZAnimation.EASING_TYPE.Linear), 1.5f, 0.0f,
				                       null, LightLeft.PositionFinish);
								LightLeft.AnimatePositionFinish = false;
								AnimateScreenPosition.Do (LightRight.gameObject, EZAnimation.ANIM_MODE.FromTo, rightTo, EZAnimation.GetInterpolator (EZAnimation.EASING_TYPE.Linear), 1.5f, 0.0f,
				                       null, LightRight.PositionFinish);
								LightRight.AnimatePositionFinish = false;
								m_startWaveState = 3;
						}
						break;
				case 3:
						// Step 3: the bars leave the screen on the opposite side in 0.5 s and
						// StartBg fades out over 1 s. The texts fade in 0.3 s while doubling their
						// scale (2 to 4 and 1.5 to 3).
						if (LightLeft.AnimatePositionFinish && LightRight.AnimatePositionFinish) {
								Vector3 leftOut = new Vector3 (Screen.width + LightLeft.width, LightLeftSp.screenPos.y, LightLeftSp.screenPos.z);
								Vector3 rightOut = new Vector3 (-(Screen.width + LightLeft.width), LightRightSp.screenPos.y, LightRightSp.screenPos.z);
								
								AnimateScreenPosition.Do (LightLeft.gameObject, EZAnimation.ANIM_MODE.FromTo, leftOut, EZAnimation.GetInterpolator (EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f,
				                       null, LightLeft.PositionFinish);
								LightLeft.AnimatePositionFinish = false;
								AnimateScreenPosition.Do (LightRight.gameObject, EZAnimation.ANIM_MODE.FromTo, rightOut, EZAnimation.GetInterpolator (EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f,
				                       null, LightRight.PositionFinish);
								LightRight.AnimatePositionFinish = false;
								
								Color src = StartBg.Color;
								Color dst = StartBg.Color;
								src.a = 1.0f;
								dst.a = 0.0f;
								FadeSprite.Do (StartBg, EZAnimation.ANIM_MODE.FromTo,
				               src, dst, EZAnimation.GetInterpolator (EZAnimation.EASING_TYPE.Linear), 1.0f, 0.0f,
				               null, StartBg.AlphaFinish);
								StartBg.AnimateAlphaFinish = false;
								
								src = WaveText.Color;
								dst = WaveText.Color;
								src.a = 1.0f;
								dst.a = 0.0f;
								FadeText.Do (WaveText, EZAnimation.ANIM_MODE.FromTo,
				             src, dst, EZAnimation.GetInterpolator (EZAnimation.EASING_TYPE.Linear), 0.3f, 0.0f,
				             null, null);
								AnimateScale.Do (WaveText.gameObject, EZAnimation.ANIM_MODE.FromTo,
				                 new Vector3 (2f, 2f, 2f), new Vector3 (4f, 4f, 4f), EZAnimation.GetInterpolator (EZAnimation.EASING_TYPE.Linear), 0.3f, 0.0f,
				                 null, null);
								
								src = StartText.Color;
								dst = StartText.Color;
								src.a = 1.0f;
								dst.a = 0.0f;
								FadeText.Do (StartText, EZAnimation.ANIM_MODE.FromTo,
				             src, dst, EZAnimation.GetInterpolator (EZAnimation.EASING_TYPE.Linear), 0.3f, 0.0f,
				             null, null);
								AnimateScale.Do (StartText.gameObject, EZAnimation.ANIM_MODE.FromTo,
				                 new Vector3 (1.5f, 1.5f, 1.5f), new Vector3 (3f, 3f, 3f), EZAnimation.GetInterpolator (EZAnimation.EASING_TYPE.Linear), 0.3f, 0.0f,
				                 null, null);
								
								// The backdrop fades from half alpha to clear and
								// DestroyGameBeginBg removes it when done.
								if (GameBeginBg) {
										src = GameBeginBg.Color;
										dst = GameBeginBg.Color;
										src.a = 0.5f;
										dst.a = 0.0f;
										FadeSprite.Do (GameBeginBg, EZAnimation.ANIM_MODE.FromTo,
				                   src, dst, EZAnimation.GetInterpolator (EZAnimation.EASING_TYPE.Linear), 0.3f, 0.0f,
				                   null, DestroyGameBeginBg);
								}
								
								m_startWaveState = 4;
						}
						break;
				case 4:
						// Step 4 ends the intro once StartBg's fade reports done: the intro object
						// is hidden, the move tutorial starts if there is a tutorial manager, and
						// the joystick is enabled.
						if (StartBg.AnimateAlphaFinish) {
								m_startWaveState = 5;
								m_startWave.SetActive (false);
								if (TutorialManager.Active != null) {
										TutorialManager.Active.StartTutorial (TutorialManager.TutorialIndex.Tutorial_Move);
								}
								EnableJoystick ();
						}
						break;
				case 5:
						break;
				}
		}
		// Wave Start End
	
	// HUD Start
	private bool RadarScan (ref Vector2 pos, float left, float right, float top, float bottom)
	{		
		// Screen space here has y running from 0 at the top down to −Screen.height at the bottom,
		// as produced by the HP follow code. Rays are measured from the screen centre.
		Vector2 center = new Vector2( Screen.width / 2, - Screen.height / 2 );
		Vector2 posV = new Vector2( pos.x, pos.y );
		
		Vector2 posLeftTop = new Vector2( 0, 0 );
		Vector2 posRightTop = new Vector2( Screen.width, 0 );
		Vector2 posLeftBottom = new Vector2( 0, -Screen.height );
		Vector2 posRightBottom = new Vector2( Screen.width, -Screen.height );
		
		Vector2 ray = posV - center;
		Vector2 rayLT = posLeftTop - center;
		Vector2 rayRT = posRightTop - center;
		Vector2 rayRB = posRightBottom - center;
		Vector2 rayLB = posLeftBottom - center;

		
		// Each axis outside the screen is clamped to its bound and noted in a bit mask: 1 left, 2
		// right, 4 top, 8 bottom. top is the highest y allowed (near 0) and bottom the lowest.
		bool intersect = false;
		int result = 0;
		if (pos.x < 0.0f) 
		{
			pos.x = left;
			intersect = true;
			result |= 0x01;
		}
		else if (pos.x > Screen.width) 
		{
			pos.x = right;
			intersect = true;
			result |= 0x02;
		}
		
		
		if (pos.y > 0.0f) 
		{
			pos.y = top;
			intersect = true;
			result |= 0x04;
		}
		else if (pos.y < -Screen.height) 
		{
			pos.y = bottom;
			intersect = true;
			result |= 0x08;
		}
		
		// For an off-screen point, the centre-to-point ray is tested against the flagged edges in
		// the order top, right, bottom, left. The first hit on its edge replaces the coordinate
		// along that edge, so the marker sits where the line toward the target crosses the border.
		// Both axes are then clamped to the bounds again.
		if (intersect)
		{
			Vector2 v = Vector2.zero;
			DirectionFlag flag = DirectionFlag.LEFT;
			for (int i = 0; i < 4; i++) {
				switch (i) {
					case 0:
						if ((result & 0x04) != 0) {
							// A zero result from Global.GetPointIntersection, or a hit beyond the
							// ends of the edge, counts as no hit.
							v = Global.GetPointIntersection (Vector2.zero, ray, rayLT, rayRT);
							if (v.x < rayLT.x || v.x > rayRT.x)
								v = Vector2.zero;
							flag = DirectionFlag.TOP;
						}
						break;
					case 1:
						if ((result & 0x02) != 0) {
							v = Global.GetPointIntersection(Vector2.zero,ray, rayRT, rayRB);
							if (v.y > rayRT.y || v.y < rayRB.y)
								v = Vector2.zero;
							flag = DirectionFlag.RIGHT;
						}
						break;
					case 2:
						if ((result & 0x08) != 0) {
							v = Global.GetPointIntersection (Vector2.zero, ray,rayRB, rayLB);
							if (v.x < rayLB.x || v.x > rayRB.x)
								v = Vector2.zero;
							flag = DirectionFlag.BOTTOM;
						}
						break;
					case 3:
						if ((result & 0x01) != 0) {
							v = Global.GetPointIntersection (Vector2.zero, ray,rayLB, rayLT);
							if (v.y > rayLT.y || v.y < rayLB.y)
								v = Vector2.zero;
							flag = DirectionFlag.LEFT;
						}
						break;
				}
				// Example on an 800 × 600 screen with the point at (1200, −300): x is first
				// clamped to right. The ray (800, 0) meets the right edge at (400, 0) relative to
				// the centre, so y becomes −300.
				if (v != Vector2.zero) {
					if (flag == DirectionFlag.TOP || flag == DirectionFlag.BOTTOM) {
						pos.x = (center + v).x;
					} else {
						pos.y = (center + v).y;
					}
					
							if (pos.x < left) {
							pos.x = left;
							}
							else if (pos.x > right) {
									pos.x = right;
									}
						if (pos.y > top) {
							pos.y = top;
						}
						else if (pos.y < bottom) {
								pos.y = bottom;
							}
						break;
				}
			}
		}	
		
		// True means pos was moved onto the border; false leaves it untouched.
		return intersect;
	}
	

	void processMainCharHpFollow ()
		{
			if( LevelInfo.Active == null )
			{
				return;
			}
			// At most four slots are drawn, matching m_playerHpList.
			for (int i = 0; i < LevelInfo.Active.m_currentCharObjects.Count; i++) {
				if (i >= 4) {
					break;
				}
				GameObject playerObj = LevelInfo.Active.m_currentCharObjects[i];
				if (playerObj != null) {
					Actor actor = playerObj.GetComponent<Actor> ();
					if (actor != null) {
						// Teleporting or vanishing characters have their widget hidden instead.
						if (!actor.IsTeleporting () && !actor.IsVanishing ()) {
							CharacterAi ai = playerObj.GetComponent<CharacterAi> ();
							
							if (m_playerHpList[i] == null) {
								GameObject playerHPPerfab = null;
								// Widgets are created on first need from the network or
								// single-player prefab. If that prefab is missing, the whole pass
								// stops here.
								if (Global.IsNetWork) {
									playerHPPerfab = m_playerHpPerfab;
								} else {
									playerHPPerfab = m_playerHpSinglePerfab;
								}
								
								if (playerHPPerfab == null) {
									return;
								}
								
								m_playerHpList [i] = (GameObject)Instantiate (playerHPPerfab);
							} else if (!m_playerHpList [i].activeSelf) {
								m_playerHpList [i].SetActive (true);
							}
							
							if (m_mainPlayerTemp [i].screenPlace == null) {
								m_mainPlayerTemp [i].screenPlace = m_playerHpList[i].GetComponent<EZScreenPlacement> ();
							}
							
							EZScreenPlacement ezSp = m_mainPlayerTemp [i].screenPlace;
							// The anchor is the character's top: its position raised by the
							// collider height, projected, then flipped into negative-y screen
							// space. On a 600-px screen, a point 450 px up becomes −(600 − 450) =
							// −150.
							Vector3 pos = playerObj.transform.position;
							pos.y += playerObj.collider.bounds.size.y;
							pos = Camera.main.WorldToScreenPoint (pos);
							pos.y = Screen.height - pos.y;
							pos.y = -pos.y;
							
							// Nudged 8 px right. Below, the widget is also shifted left by half
							// its hurt background's width and up by its height.
							pos.x += 8;
							
							float hpMax = actor.GetActorAttr (Attribute.AttributeEnum.MaxHp);
							float hp = actor.Hitpoint;
							float hpPortion = 1.0f;
							
							if (m_mainPlayerTemp [i].Hp == null) {
								m_mainPlayerTemp [i].Hp = m_playerHpList[i].transform.FindChild ("Hp").GetComponent<PackedSprite> ();
							}
							PackedSprite hpSprite = m_mainPlayerTemp [i].Hp;
							
							if (m_mainPlayerTemp [i].HpHurtBg == null) {
								m_mainPlayerTemp [i].HpHurtBg = m_playerHpList[i].transform.FindChild ("HpHurtBg").GetComponent<PackedSprite> ();
							}
							PackedSprite hpHurtBgSprite = m_mainPlayerTemp [i].HpHurtBg;
							
							//HpLittle
							if (m_mainPlayerTemp [i].HpLittle == null) {
								m_mainPlayerTemp [i].HpLittle = m_playerHpList[i].transform.FindChild ("HpLittle").GetComponent<PackedSprite> ();
							}
							PackedSprite hpLittleSprite = m_mainPlayerTemp [i].HpLittle;
							
							//Power
							if (Global.IsNetWork) {
								if (m_mainPlayerTemp [i].Power == null) {
									m_mainPlayerTemp [i].Power = m_playerHpList[i].transform.FindChild ("ConnectBar/Fill").GetComponent<PackedSprite> ();
								}
								PackedSprite powerSprite = m_mainPlayerTemp [i].Power;
								
								if (m_mainPlayerTemp [i].PowerLevelText == null) {
									m_mainPlayerTemp [i].PowerLevelText = m_playerHpList[i].transform.FindChild ("ConnectBar/Text_Level").GetComponent<SpriteText> ();
									m_mainPlayerTemp [i].PowerLevelText.Text = "" + ai.m_powerLevel;
									// A value of −1 forces the first power value to be drawn.
									m_mainPlayerTemp [i].lastPowerPortion = -1f;
								}
								
								if (m_mainPlayerTemp [i].PowerUpText == null) {
									m_mainPlayerTemp [i].PowerUpText = m_playerHpList[i].transform.FindChild ("ConnectBar/Text_PowerUp/Text_PowerUp").GetComponent<SpriteText> ();
									m_mainPlayerTemp [i].PowerUpAnimation = m_mainPlayerTemp [i].PowerUpText.animation;
								}
								
								if (m_mainPlayerTemp [i].PowerUpObject == null) {
									m_mainPlayerTemp [i].PowerUpObject = m_playerHpList[i].transform.FindChild ("ConnectBar/Text_PowerUp").gameObject;
								}
								
								// A power change updates the level number; a power-up also shows
								// its text and plays the clip once. Both flags are reset here, so
								// each change is shown once.
								if (ai.m_isPowerUp || ai.m_isPowerDown) {
									int newPowerLevel = ai.m_powerLevel;
									m_mainPlayerTemp [i].PowerLevelText.Text = "" + newPowerLevel;
									if (ai.m_isPowerUp) {
										m_mainPlayerTemp [i].PowerUpObject.SetActive (true);
										m_mainPlayerTemp [i].PowerUpText.Text = ai.m_powerUpText;
										Animation ani = (Animation)m_mainPlayerTemp [i].PowerUpAnimation;
										string anim = "ConnectBarAttackUp";
										ani [anim].wrapMode = WrapMode.Once;
										ani.Play (anim);
										ai.m_isPowerUp = false;
									}else if (ai.m_isPowerDown){
										ai.m_isPowerDown = false;
									}
								} else if (!m_mainPlayerTemp [i].PowerUpAnimation.isPlaying) {
									m_mainPlayerTemp [i].PowerUpObject.SetActive (false);
								}
								
								// m_currentPowerPercentage runs 0–100, so 45 cuts the bar to 0.45,
								// only when the value changed and the bar is visible.
								float powerPortion = ai.m_currentPowerPercentage / 100f;
								if (!powerSprite.IsHidden () && m_mainPlayerTemp [i].lastPowerPortion != powerPortion) {
									m_mainPlayerTemp [i].lastPowerPortion = powerPortion;
									powerSprite.TruncateRight (powerPortion);
								}
							}
							
							pos.z = ezSp.screenPos.z;
							pos.x -= hpHurtBgSprite.width / 2;
							pos.y += hpHurtBgSprite.height;
				
							// The limits keep the widget HpOffset pixels inside the screen, with a
							// full widget width left at the right. Off-screen characters get their
							// widget pinned to the border by RadarScan.
							float minX = hpHurtBgSprite.width / 2 + HpOffset;
							float maxX = Screen.width - (hpHurtBgSprite.width + HpOffset - RightHpXfix);
							float minY = -(hpHurtBgSprite.height / 2 + HpOffset);
							float maxY = -Screen.height + hpHurtBgSprite.height / 2 + HpOffset;
							Vector2 posV = new Vector2( pos.x, pos.y );
							if ( RadarScan(ref posV, minX, maxX, minY, maxY) )
							{
							pos.x = posV.x;
							pos.y = posV.y;
							pos.z = ezSp.screenPos.z;
							}
							ezSp.PositionOnScreen (pos);
				
							// An hpMax of 0 or less keeps the fraction at 1.
							if (hpMax > 0) {
								hpPortion = hp / hpMax;
							}
							
							// Bars are re-cut only when the fraction changed and they are visible,
							// so a hidden bar catches up on the first frame it is shown.
							if (!hpSprite.IsHidden () && m_mainPlayerTemp [i].lastHpScal != hpPortion) {
								m_mainPlayerTemp [i].lastHpScal = hpPortion;
								hpSprite.TruncateRight (hpPortion);
							}
							
							if (!hpLittleSprite.IsHidden () && m_mainPlayerTemp [i].lastHpDyingScal != hpPortion) {
								m_mainPlayerTemp [i].lastHpDyingScal = hpPortion;
								hpLittleSprite.TruncateRight (hpPortion);
							}
							
							// Dead characters lose their widget. Above 30% (m_DyingHpScale) the
							// full bar shows and the overlay stops; at or below it the small bar
							// shows and the overlay starts. With 30 HP of 100 the fraction is 0.3,
							// which counts as low.
							if (hp <= 0) {
								if (m_playerHpList[i].activeSelf)
									m_playerHpList[i].SetActive (false);
							} else {
								if (hpPortion > m_DyingHpScale) {
									hpLittleSprite.Hide (true);
									hpSprite.Hide (false);
									StopPlayerDiying ();
								} else {
									hpSprite.Hide (true);
									hpLittleSprite.Hide (false);
									StarPlayerDiying ();
								}
							}
						} else if (m_playerHpList[i] != null && m_playerHpList[i].activeSelf) {
							m_playerHpList[i].SetActive (false);
						}
					}
				} else if (m_playerHpList [i] && m_playerHpList[i].activeSelf) {
					m_playerHpList [i].SetActive (false);
				}
			}
		
		// Slots past the current character count are hidden.
		int count = LevelInfo.Active.m_currentCharObjects.Count;
		for (int i = count;i<m_playerHpList.Length;i++) {
			if (m_playerHpList [i] && m_playerHpList[i].activeSelf) {
				m_playerHpList [i].SetActive (false);
			}
		}
	}
	
		void processChangeEquip ()
		{
				// Shows the highlight child only while the button is in the OVER state; requires
				// InitChangeEquip to have run.
				if (m_changeEquipActive) {
						UIButton btn = m_changeEquip.GetComponent<UIButton> ();
						if (btn) {
								if (btn.controlState == UIButton.CONTROL_STATE.OVER) {
										if (!m_changeEquipActive.activeSelf) {
												m_changeEquipActive.SetActive (true);
										}
								} else {
										if (m_changeEquipActive.activeSelf) {
												m_changeEquipActive.SetActive (false);
										}
								}
						}
				}
		}
		
		void processPause ()
		{
				// Reads the pause button's state each frame; m_pauseActive must exist whenever
				// m_pause carries a UIButton.
				if (m_pause) {
						UIButton btn = m_pause.GetComponent<UIButton> ();
						if (btn) {
								if (btn.controlState == UIButton.CONTROL_STATE.OVER) {
										if (!m_pauseActive.activeSelf) {
												m_pauseActive.SetActive (false);
										}
								} else {
										if (m_pauseActive.activeSelf) {
												m_pauseActive.SetActive (false);
										}
								}
						}
				}
		}
	
		public void OnApplicationPause( bool pause )
		{
				// Outside the desktop editors, any pause notification, whatever its value, pauses
				// the game and, in network games, tells the other side. The pause argument is not
				// read.
				if( Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor )
				{
						PauseGame();
			
						if( Global.IsNetWork && NetworkLevelLoad.ACTIVE != null )
						{
								NetworkLevelLoad.ACTIVE.CallGamePause();
						}
				}
		}
	
		void Pause( string s )
		{
		
		}
		
		public void SwitchPause()
		{
				// Toggles only while the pause button or the game menu is active, using the legacy
				// active property.
				if (m_pause.active || m_gameMenu.active)
				{
						if (!LevelInfo.GAME_PAUSE)
						{
								PauseGame ();
						}
						else
						{
								UnPauseGame ();
						}
				}
		}
		
		public void PauseGame()
		{
			// A no-op when already paused, when no manager or level is registered, or, outside
			// endless levels, before the intro has finished (m_startWaveState 5).
			if (LevelInfo.GAME_PAUSE == false)
			{
				if (Active != null && LevelInfo.Active != null)
				{
					if (EndlessLevel.Active != null || m_startWaveState == 5)
					{
					// GAME_PAUSE is set even while the revive menu or retreat button is up; only
					// the HUD hiding, blur and pause backdrop are skipped then.
					LevelInfo.GAME_PAUSE = true;
					if (m_reviveObject == null || !m_reviveObject.active)
					{
					if (m_retreatButton == null || !m_retreatButton.active)
					{
						HidePauseButton(true);
						if (m_pauseBg)
						{
							m_pauseBg.SetActive (true);
						}
					}
					
				}
				}
				}
				}
		}
		
		public void UnPauseGame()
		{
				// Undoes PauseGame: unpauses, brings back the HUD, and removes the blur and pause
				// backdrop. Does nothing if the game is not paused.
				if (LevelInfo.GAME_PAUSE == true && LevelInfo.Active != null)
				{
						LevelInfo.GAME_PAUSE = false;
					ShowPauseButton(true);
						if (m_pauseBg)
						{
								m_pauseBg.SetActive (false);
						}
				}
		}
		
		
		void processEnemyCharHpFollow ()
		{
				// Iterates a copy of the enemy list, so changes to LevelInfo's list during the
				// pass do not affect it. Requires LevelInfo.Active.
				List<GameObject> gameObjectList = LevelInfo.Active.m_currentEnemyObjects;
				GameObject[] enemyObjects = gameObjectList.ToArray ();
				
				// j is the next free widget slot. Once all MAX_ENEMY_NUM slots are used, further
				// enemies get none.
				int j = 0;
				foreach (GameObject enemyObj in enemyObjects) {
						if (enemyObj != null) {
								Actor actor = enemyObj.GetComponent<Actor> ();
								if (actor != null && !actor.IsTeleporting () && !actor.IsVanishing ()) {
										// Uses the actor's LastPos rather than its transform,
										// raised by the collider height and converted like the
										// player widgets.
										Vector3 pos = actor.LastPos;
										pos.y += enemyObj.collider.bounds.size.y;
										pos = Camera.main.WorldToScreenPoint (pos);
										pos.y = Screen.height - pos.y;
										pos.y = -pos.y;
										
										// The unclamped point is kept for the icon fade below.
										Vector3 forwardPos = pos;
							
										
										// Uses the base-only MaxHp attribute for the fraction.
										float hpMax = actor.GetActorAttrOnlyBase (Attribute.AttributeEnum.MaxHp);
										float hp = actor.Hitpoint;
										float hpPortion = 1.0f;
										
										if (hpMax > 0) {
												hpPortion = hp / hpMax;
										}
								
										// A negative fraction (HP below 0) gets no widget and uses
										// no slot.
										if (hpPortion >= 0f && j >= 0 && j < Global.MAX_ENEMY_NUM) {
												if (!m_enmeyHpList [j].activeSelf) {
														m_enmeyHpList [j].SetActive (true);
												}
												
												if (m_enemyTemp [j].screnPlace == null) {
														m_enemyTemp [j].screnPlace = m_enmeyHpList [j].GetComponent<EZScreenPlacement> ();
												}
												EZScreenPlacement ezSp = m_enemyTemp [j].screnPlace;
												
												if (m_enemyTemp [j].EnmeyBg == null) {
														m_enemyTemp [j].EnmeyBg = m_enmeyHpList [j].transform.FindChild ("EnmeyBg").GetComponent<PackedSprite> ();
												}
												PackedSprite bgSprite = m_enemyTemp [j].EnmeyBg;
												
												if (m_enemyTemp [j].EnmeyHp == null) {
														m_enemyTemp [j].EnmeyHp = m_enmeyHpList [j].transform.FindChild ("EnmeyHp").GetComponent<PackedSprite> ();
												}
												PackedSprite hpSprite = m_enemyTemp [j].EnmeyHp;
												
												if (m_enemyTemp [j].EnmeyIcon == null) {
														m_enemyTemp [j].EnmeyIcon = m_enmeyHpList [j].transform.FindChild ("EnmeyIcon").GetComponent<PackedSprite> ();
												}
												PackedSprite iconSprite = m_enemyTemp [j].EnmeyIcon;
												
												
												pos.z = ezSp.screenPos.z;
												
												// Re-cut only on change, like the player bars.
												if (m_enemyTemp [j].lastHpScal != hpPortion) {
														m_enemyTemp [j].lastHpScal = hpPortion;
														hpSprite.TruncateRight (hpPortion);
												}
												float minX = iconSprite.width;
												float maxX = Screen.width - iconSprite.width;
												float minY = -(iconSprite.height);
												float maxY = -Screen.height + iconSprite.height;
												Vector2 posV = new Vector2 (pos.x, pos.y);
												// Off screen, the bar is swapped for the enemy's
												// icon pinned to the border; on screen, the bar is
												// shown at the enemy.
												if (RadarScan(ref posV, minX, maxX, minY, maxY)) {
														bgSprite.Hide (true);
														hpSprite.Hide (true);
														iconSprite.Hide (false);
														
														pos = posV;
														pos.z = ezSp.screenPos.z;
										
														if (m_enemyIconList) {
																Transform tr;
																string iconName = actor.CharacterHpIcon;
																// The icon child is looked up again only when this
																// slot's enemy has a different icon name than last
																// time.
																if (m_enemyTemp [j].iconChild == null || m_enemyTemp [j].iconName != iconName) {
																		m_enemyTemp [j].iconChild = m_enemyIconList.transform.FindChild (iconName);
																}
																tr = m_enemyTemp [j].iconChild;
														
																if (tr) {
																		if (m_enemyTemp [j].icon == null || m_enemyTemp [j].iconName != iconName) {
																				m_enemyTemp [j].icon = tr.GetComponent<PackedSprite> ();
																				m_enemyTemp [j].iconName = iconName;
																		}
																		PackedSprite sp = m_enemyTemp [j].icon;
																
																		// The border icon takes its UVs from the matching
																		// icon child.
																		if (iconSprite.GetUVs () != sp.GetUVs ()) {
																				iconSprite.SetUVs (sp.GetUVs ());
																		}
																
																		// The birth position is flipped into the same
																		// negative-y space.
																		Vector3 screenBirthPos = actor.GetBornScreenPos ();
																		screenBirthPos.y = Screen.height - screenBirthPos.y;
																		screenBirthPos.y = -screenBirthPos.y;
																		float s1 = Vector3.Distance (posV, screenBirthPos);
																		float s2 = Vector3.Distance (forwardPos, screenBirthPos);
																
																		// Alpha is the distance from the birth point to the
																		// unclamped point divided by the distance to the
																		// border point; 100 / 200 gives 0.5. When the border
																		// point coincides with the birth point, alpha stays
																		// 1.
																		Color c = iconSprite.Color;
																		c.a = 1f;
																		if (s1 > 0) {
																				c.a = s2 / s1;
																		}
																
																		iconSprite.Color = c;
																}
														}
										
														ezSp.PositionOnScreen (pos);
												} else {
														bgSprite.Hide (false);
														hpSprite.Hide (false);
														iconSprite.Hide (true);
														ezSp.PositionOnScreen (pos);
												}
												j++;
										}
								}
						}
				}
		
				// Slots left over this frame are hidden.
				for (int i = j; i < Global.MAX_ENEMY_NUM; i++) {
						if (m_enmeyHpList [i].activeSelf) {
								m_enmeyHpList [i].SetActive (false);
						}
				}
		}
	
		public void CharacterHurt (Global.CharIndex charType)
		{
				int type = (int)charType;
		
				// Only character indices 0–3 have a widget slot.
				if (type >= 0 && type < 4)
						if (m_playerHpList [type]) {
								PackedSprite hpBgSprite = m_playerHpList [type].transform.FindChild ("HpHurtBg").GetComponent<PackedSprite> ();
								// A new flash starts only when the previous hurt fade has
								// finished. The hurt background then goes from opaque to clear in
								// 0.5 s.
								if (hpBgSprite.AnimateAlphaFinish) {
										Color src = hpBgSprite.Color;
										Color dst = hpBgSprite.Color;
										
										src.a = 1.0f;
										dst.a = 0.0f;
										
										hpBgSprite.Hide (false);
										
										FadeSprite.Do (hpBgSprite, EZAnimation.ANIM_MODE.FromTo,
				               src, dst, EZAnimation.GetInterpolator (EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f,
				               null, hpBgSprite.AlphaFinish);	
								}
						}
		}
		
		public void StarPlayerDiying ()
		{
				// Starts only from NONE, so being called every frame while HP is low does not
				// restart the pulse.
				if (m_palyerDiyingState == PLAYER_DIYING_SATET.NONE && m_playerDiying) {
						m_palyerDiyingState = PLAYER_DIYING_SATET.INIT;
						m_playerDiying.SetActive (true);
				}
		}
		
		public void processInitPlayerDiying ()
		{
				if (m_playerDiying) {
						int count = m_playerDiying.transform.GetChildCount ();
						// All PackedSprite children start at half alpha before the first FADE
						// step.
						for (int i = 0; i < count; i++) {
								PackedSprite child = m_playerDiying.transform.GetChild (i).GetComponent<PackedSprite> ();
								if (child && m_playerDiying) {		
										Color color = child.Color;
										color.a = 0.5f;
										child.Color = color;	
								}
						}
						m_palyerDiyingState = PLAYER_DIYING_SATET.FADE;
				}	
		}		
		
		public void processFadePlayerDiying ()
		{
				if (m_playerDiying) {
						int count = m_playerDiying.transform.GetChildCount ();
						// Each child fades from full to half alpha over 0.5 s. The finish flag is
						// cleared so WAIT_FADE can wait for the callback to set it.
						for (int i = 0; i < count; i++) {
								PackedSprite child = m_playerDiying.transform.GetChild (i).GetComponent<PackedSprite> ();
								if (child && m_playerDiying) {
										Color src = child.Color;
										Color dst = child.Color;
										
										src.a = 1.0f;
										dst.a = 0.5f;
										
										FadeSprite.Do (child, EZAnimation.ANIM_MODE.FromTo,
							               src, dst, EZAnimation.GetInterpolator (EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f,
							               null, child.AlphaFinish);	
										child.AnimateAlphaFinish = false;
								}
						}
		
						m_palyerDiyingState = PLAYER_DIYING_SATET.WAIT_FADE;
				}
		}
		
		public void processFadeWaitPlayerDiying ()
		{
				if (m_playerDiying) {
						// Moves to SHOW only once every child's fade has finished.
						bool fadeFinished = true;
		
						int count = m_playerDiying.transform.GetChildCount ();
						for (int i = 0; i < count; i++) {
								PackedSprite child = m_playerDiying.transform.GetChild (i).GetComponent<PackedSprite> ();
								if (child && m_playerDiying && !child.AnimateAlphaFinish) {
										fadeFinished = false;
										break;
								}
						}
		
						if (fadeFinished) {
								m_palyerDiyingState = PLAYER_DIYING_SATET.SHOW;
						}
				}
		}
		
		public void processShowPlayerDiying ()
		{
				if (m_playerDiying) {
						int count = m_playerDiying.transform.GetChildCount ();
						for (int i = 0; i < count; i++) {
								PackedSprite child = m_playerDiying.transform.GetChild (i).GetComponent<PackedSprite> ();
								// Children whose fade is done go back from half to full alpha in
								// 0.5 s.
								if (child && m_playerDiying && child.AnimateAlphaFinish) {
										Color src = child.Color;
										Color dst = child.Color;
										
										src.a = 0.5f;
										dst.a = 1.0f;
										
										FadeSprite.Do (child, EZAnimation.ANIM_MODE.FromTo,
							               src, dst, EZAnimation.GetInterpolator (EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f,
							               null, child.AlphaFinish);	
											child.AnimateAlphaFinish = false;
								}
						}
						m_palyerDiyingState = PLAYER_DIYING_SATET.WAIT_SHOW;
				}
		}
		
		public void processShowWaitPlayerDiying ()
		{
				if (m_playerDiying) {
						bool showFinished = true;
		
						int count = m_playerDiying.transform.GetChildCount ();
						for (int i = 0; i < count; i++) {
								PackedSprite child = m_playerDiying.transform.GetChild (i).GetComponent<PackedSprite> ();
								if (child && m_playerDiying && !child.AnimateAlphaFinish) {
										showFinished = false;
										break;
								}
						}
		
						// Returns to FADE, so the overlay keeps pulsing between half and full
						// alpha until StopPlayerDiying.
						if (showFinished) {
								m_palyerDiyingState = PLAYER_DIYING_SATET.FADE;
						}
				}
		}
		
		public void UpdatePlayerDiying ()
		{
				// Advances the pulse one step per call; LateUpdate calls it only while unpaused.
				switch (m_palyerDiyingState) {
				case PLAYER_DIYING_SATET.NONE:
			
						break;
				case PLAYER_DIYING_SATET.INIT:
						processInitPlayerDiying ();
						break;
				case PLAYER_DIYING_SATET.FADE:
						processFadePlayerDiying ();
						break;
				case PLAYER_DIYING_SATET.WAIT_FADE:
						processFadeWaitPlayerDiying ();
						break;
				case PLAYER_DIYING_SATET.SHOW:
						processShowPlayerDiying ();
						break;
				case PLAYER_DIYING_SATET.WAIT_SHOW:
						processShowWaitPlayerDiying ();
						break;
				}
		}
		
		public void StopPlayerDiying ()
		{
				if (m_playerDiying) {
						// Back to NONE, so the next StarPlayerDiying starts again from INIT.
						m_palyerDiyingState = PLAYER_DIYING_SATET.NONE;
						m_playerDiying.SetActive (false);
				}
		}

		private void processSkillUpdate ()
		{
				// Needs InitSkillCollect to have succeeded, because it indexes m_skillTemp.
				if (!m_InitSkill) {
						return;
				}
				Actor actor = null;
		
				if (LevelInfo.Active == null)
						return;
		
				// Takes the first local character with an Actor; m_skillTemp must have an entry
				// for each of its skills.
				for (int i = 0; i < LevelInfo.Active.m_currentCharObjects.Count; i++) {
						GameObject playerObj = LevelInfo.Active.m_currentCharObjects [i];
						if (playerObj != null) {
								if (Global.IsNetWork && !playerObj.networkView.isMine)
										continue;
								actor = playerObj.GetComponent<Actor> ();
								if (actor)
										break;
						}
				}
		
				if (actor) {
						for (int i = 0; i < actor.GetSkillNum (false); i++) {
								Skill skill = actor.GetSkill (i);
								if (skill) {
										// Missing cached parts are found again by child name, so
										// the cache refills any entry that is still null.
										if (m_skillTemp [i].skillTR == null) {
												m_skillTemp [i].skillTR = m_SkillCollect.transform.FindChild (skill.UI_NAME);
										}
								
										Transform skillTR = m_skillTemp [i].skillTR;
										if (skillTR) {
												if (m_skillTemp [i].button == null) {
														m_skillTemp [i].button = skillTR.FindChild ("SkillBg").GetComponent<UIButton> ();
												}
												UIButton button = m_skillTemp [i].button;
										
												if (m_skillTemp [i].SkillActive == null) {
														m_skillTemp [i].SkillActive = skillTR.FindChild ("SkillActive").GetComponent<PackedSprite> ();
												}
												PackedSprite activeSprite = m_skillTemp [i].SkillActive;
										
												if (m_skillTemp [i].SkillNoActive == null) {
														m_skillTemp [i].SkillNoActive = skillTR.FindChild ("SkillNoActive").GetComponent<PackedSprite> ();
												}
												PackedSprite noActiveSprite = m_skillTemp [i].SkillNoActive;
										
												if (m_skillTemp [i].SkillText == null) {
														m_skillTemp [i].SkillText = skillTR.FindChild ("SkillText").GetComponent<SpriteText> ();
												}
												SpriteText noActiveText = m_skillTemp [i].SkillText;
										
												if (m_skillTemp [i].SkillIcon == null) {
														m_skillTemp [i].SkillIcon = skillTR.FindChild ("SkillIcon").GetComponent<PackedSprite> ();
												}
												PackedSprite skillIconSprite = m_skillTemp [i].SkillIcon;
										
												// An icon left enlarged after its pulse is scaled
												// back once both its fade and its scale have
												// finished.
												if (skillIconSprite.transform.localScale != Vector3.one && skillIconSprite.AnimateAlphaFinish && skillIconSprite.AnimateScaleFinish) {
														playSkillCoolDownBackAnim (skill.UI_NAME);
												}
								
												if (skill.m_isPassiveSkill) {
														continue;
												}
								
												// Unavailable means in use, still cooling down, or
												// skills disabled. The grey overlay shows a
												// whole-second count: the current cooldown truncated
												// while the skill is in use (4.7 shows 4), otherwise
												// the left cooldown.
												if (skill.IsUsing () || !skill.IsCoolDown () || !m_enableAllSkill) {
														int num = 0;
														if (skill.IsUsing ()) {
																num = (int)(skill.GetCurrentCoolDown ());
														} else {
																num = skill.GetLeftCoolDown ();
														}
							
														// No Active 
														if (m_enableAllSkill) {
																if (noActiveText.Text != num.ToString ()) {
																		noActiveText.Text = num.ToString ();
																}
																noActiveText.Hide (false);
														} else {
																noActiveText.Hide (true);
														}
														
														noActiveSprite.Hide (false);
														// The highlight is hidden only after its use
														// animation has finished, so the fade-out stays
														// visible.
														if (activeSprite.AnimateAlphaFinish && activeSprite.AnimateScaleFinish) {
																activeSprite.Hide (true);
								
														}
											
												} else {
								
														if (m_playSkillCoolDown [i]) {
																playSkillCoolDonwAnim (skill.UI_NAME);
														}
								
			
														noActiveText.Hide (true);
														noActiveSprite.Hide (true);
							
														// In NORMAL or DISABLED state the highlight is
														// hidden. In any other state it is shown, and once
														// its use animation is over it is restored to full
														// size and alpha.
														if (button.controlState == UIButton.CONTROL_STATE.NORMAL || button.controlState == UIButton.CONTROL_STATE.DISABLED) {
																activeSprite.Hide (true);
														} else {
																if (activeSprite.AnimateAlphaFinish && activeSprite.AnimateScaleFinish) {
									
																		if (activeSprite.transform.localScale != Vector3.one) {
																				activeSprite.transform.localScale = Vector3.one;
																		}
								
																		Color color = activeSprite.Color;
																		if (color.a != 1.0f) {
																				color.a = 1.0f;
																				activeSprite.Color = color;
																		}
																}
									
																activeSprite.Hide (false);
														}
												}
										}
								}
						}
				}
		}
	
		private void playMpEnoughItemAnim (string name)
		{
				if (m_ItemCollect) {
						Transform tr = m_ItemCollect.transform.FindChild (name);
						if (tr && tr.gameObject.active) {
								PackedSprite itemIconSprite = tr.FindChild ("ItemIcon").GetComponent<PackedSprite> ();
								
								itemIconSprite.Hide (false);
								
								// Item icon pulse: alpha 0.5 to 1 and scale 1 to 1.5 over 0.2 s.
								// Both finish flags are cleared after starting so callers can wait
								// for them.
								Color src = itemIconSprite.Color;
								Color dst = itemIconSprite.Color;
								
								src.a = 0.5f;
								dst.a = 1.0f;
								
								FadeSprite.Do (itemIconSprite, EZAnimation.ANIM_MODE.FromTo,
				               src, dst, EZAnimation.GetInterpolator (EZAnimation.EASING_TYPE.Linear), 0.2f, 0.0f,
				               null, itemIconSprite.AlphaFinish);
												
												
												
								AnimateScale.Do (itemIconSprite.gameObject, EZAnimation.ANIM_MODE.FromTo,
					               Vector3.one, Vector3.one * 1.5f, EZAnimation.GetInterpolator (EZAnimation.EASING_TYPE.Linear), 0.2f, 0.0f,
					               null, itemIconSprite.ScaleFinish);
												
								itemIconSprite.AnimateAlphaFinish = false;
								itemIconSprite.AnimateScaleFinish = false;
						}
				}
		}
		
		private void playMpEnoughItemBackAnim (string name)
		{
				if (m_ItemCollect) {
						Transform tr = m_ItemCollect.transform.FindChild (name);
						if (tr && tr.gameObject.active) {
								PackedSprite itemIconSprite = tr.FindChild ("ItemIcon").GetComponent<PackedSprite> ();
								
								itemIconSprite.Hide (false);
								
								// Returns the icon to normal scale in 0.1 s.
								AnimateScale.Do (itemIconSprite.gameObject, EZAnimation.ANIM_MODE.To,
					               Vector3.one, EZAnimation.GetInterpolator (EZAnimation.EASING_TYPE.Linear), 0.1f, 0.0f,
					               null, itemIconSprite.ScaleFinish);
							
								itemIconSprite.AnimateScaleFinish = false;
						}
				}	
		}
		
		private void playUseItemAnim (string name)
		{
				if (m_ItemCollect) {
						Transform tr = m_ItemCollect.transform.FindChild (name);
						if (tr && tr.gameObject.active) {
								PackedSprite itemActiveSprite = tr.FindChild ("ItemActive").GetComponent<PackedSprite> ();
		
								itemActiveSprite.Hide (false);
								
								// Use feedback: the item highlight fades from opaque to clear
								// while growing to 1.5× over 0.5 s.
								Color src = itemActiveSprite.Color;
								Color dst = itemActiveSprite.Color;
								
								src.a = 1.0f;
								dst.a = 0.0f;
								
								FadeSprite.Do (itemActiveSprite, EZAnimation.ANIM_MODE.FromTo,
				               src, dst, EZAnimation.GetInterpolator (EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f,
				               null, itemActiveSprite.AlphaFinish);
				               
				               AnimateScale.Do (itemActiveSprite.gameObject, EZAnimation.ANIM_MODE.FromTo,
					               Vector3.one, Vector3.one * 1.5f, EZAnimation.GetInterpolator (EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f,
					               null, itemActiveSprite.ScaleFinish);
					               
					              
							
								itemActiveSprite.AnimateAlphaFinish = false;
								itemActiveSprite.AnimateScaleFinish = false;
						}
				}
		}
	
		private void playUseSkillAnim (string name)
		{
				if (m_SkillCollect) {
						Transform tr = m_SkillCollect.transform.FindChild (name);
						if (tr && tr.gameObject.active) {
								PackedSprite itemActiveSprite = tr.FindChild ("SkillActive").GetComponent<PackedSprite> ();
								
								itemActiveSprite.Hide (false);
								
								
								// The same 0.5 s fade-and-grow on the skill highlight;
								// processSkillUpdate waits for both flags before hiding or
								// resetting it.
								Color src = itemActiveSprite.Color;
								Color dst = itemActiveSprite.Color;
								
								src.a = 1.0f;
								dst.a = 0.0f;
								
								FadeSprite.Do (itemActiveSprite, EZAnimation.ANIM_MODE.FromTo,
				               src, dst, EZAnimation.GetInterpolator (EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f,
				               null, itemActiveSprite.AlphaFinish);
				               
				               AnimateScale.Do (itemActiveSprite.gameObject, EZAnimation.ANIM_MODE.FromTo,
					               Vector3.one, Vector3.one * 1.5f, EZAnimation.GetInterpolator (EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f,
					               null, itemActiveSprite.ScaleFinish);
					               
				               itemActiveSprite.AnimateAlphaFinish = false;
								itemActiveSprite.AnimateScaleFinish = false;
					}
				}
		}
		
		private void playSkillCoolDonwAnim (string name)
		{
				if (m_SkillCollect) {
						Transform tr = m_SkillCollect.transform.FindChild (name);
						if (tr && tr.gameObject.active) {
								PackedSprite skillIconSprite = tr.FindChild ("SkillIcon").GetComponent<PackedSprite> ();
								
								
								
								// Cooldown-finished pulse on the skill icon: alpha 0.5 to 1 and
								// scale to 1.5× over 0.2 s. processSkillUpdate scales it back when
								// both finish.
								Color src = skillIconSprite.Color;
								Color dst = skillIconSprite.Color;
								
								src.a = 0.5f;
								dst.a = 1.0f;
								
								FadeSprite.Do (skillIconSprite, EZAnimation.ANIM_MODE.FromTo,
				               src, dst, EZAnimation.GetInterpolator (EZAnimation.EASING_TYPE.Linear), 0.2f, 0.0f,
				               null, skillIconSprite.AlphaFinish);
															
								AnimateScale.Do (skillIconSprite.gameObject, EZAnimation.ANIM_MODE.FromTo,
					               Vector3.one, Vector3.one * 1.5f, EZAnimation.GetInterpolator (EZAnimation.EASING_TYPE.Linear), 0.2f, 0.0f,
					               null, skillIconSprite.ScaleFinish);
								
								skillIconSprite.AnimateAlphaFinish = false;
								skillIconSprite.AnimateScaleFinish = false;
				}
		}
		}
		
		private void playSkillCoolDownBackAnim (string name)
		{
				if (m_SkillCollect) {
						Transform tr = m_SkillCollect.transform.FindChild (name);
						if (tr && tr.gameObject.active) {
							
								PackedSprite skillIconSprite = tr.FindChild ("SkillIcon").GetComponent<PackedSprite> ();
								
								// Scales the icon back to 1 in 0.1 s.
								AnimateScale.Do (skillIconSprite.gameObject, EZAnimation.ANIM_MODE.To,
					               Vector3.one, EZAnimation.GetInterpolator (EZAnimation.EASING_TYPE.Linear), 0.1f, 0.0f,
					               null, skillIconSprite.ScaleFinish);
											
								skillIconSprite.AnimateScaleFinish = false;
						}
				}	
		}
		
		private void playFadeOutAnim (PackedSprite sprite)
		{
				if (sprite != null) {	
						// Fades any sprite from opaque to clear in 0.5 s and clears its alpha
						// finish flag. processComBos pairs it with playFadeInAnim to blink the
						// new-record label.
						Color src = sprite.Color;
						Color dst = sprite.Color;
												
						src.a = 1.0f;
						dst.a = 0.0f;

						EZAnimation animation = FadeSprite.Do (sprite, EZAnimation.ANIM_MODE.FromTo,
				               src, dst, EZAnimation.GetInterpolator (EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f,
				               null, sprite.AlphaFinish);
				               
				       sprite.AnimateAlphaFinish = false;
				}
		}
		
		private void playFadeInAnim (PackedSprite sprite)
		{
				if (sprite != null) {	
						// The reverse of playFadeOutAnim: clear to opaque in 0.5 s.
						Color src = sprite.Color;
						Color dst = sprite.Color;
												
						src.a = 0.0f;
						dst.a = 1.0f;

						EZAnimation animation = FadeSprite.Do (sprite, EZAnimation.ANIM_MODE.FromTo,
				               src, dst, EZAnimation.GetInterpolator (EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f,
				               null, sprite.AlphaFinish);
				               
				       sprite.AnimateAlphaFinish = false;
				}
		}
	
		public void UseSkill (string skillUiName)
		{
				// The call is ignored while skills are disabled or when there is no level.
				if (!m_enableAllSkill) {
						return;
				}
		
				if (LevelInfo.Active == null)
						return;
		
				// Only the first local character with an Actor is asked. Its UseSkill result
				// decides whether the use animation plays and the skill tutorial ends.
				for (int i = 0; i < LevelInfo.Active.m_currentCharObjects.Count; i++) {
						GameObject playerObj = LevelInfo.Active.m_currentCharObjects [i];
						if (playerObj != null) {
								if (Global.IsNetWork && !playerObj.networkView.isMine)
										continue;
				
								Actor actor = playerObj.GetComponent<Actor> ();
								if (actor) {
										if (actor.UseSkill (skillUiName)) {
												playUseSkillAnim (skillUiName);
		                    if (TutorialManager.Active != null)
		                    {
		                        TutorialManager.Active.EndTutorial(TutorialManager.TutorialIndex.Tutorial_Skill);
		                    }
										}
				
										break;
								}
						}
				}
		}
	
		public void UseSkill (int index)
		{
				if (!m_enableAllSkill) {
						return;
				}
		
				if (LevelInfo.Active == null)
						return;
		
				for (int i = 0; i < LevelInfo.Active.m_currentCharObjects.Count; i++) {
						GameObject playerObj = LevelInfo.Active.m_currentCharObjects [i];
						if (playerObj != null) {
								if (Global.IsNetWork && !playerObj.networkView.isMine)
										continue;
										
								Actor actor = playerObj.GetComponent<Actor> ();
								if (actor) {
										// The index counts from the last skill: with 3 skills,
										// index 0 uses slot 2 and index 2 uses slot 0; an index at
										// or past the count uses slot 0. ShowJoystickTipIcon
										// likewise gives the X hint to the last skill.
										int i2 = 0;
				
				if (actor.GetSkillNum(false) > index){
					i2 = actor.GetSkillNum(false) - index -1;
				}
				
										Skill skill = actor.GetSkill (i2);
										if (skill) {
												UseSkill (skill.UI_NAME);
										}
				
										break;
								}
						}
				}
		}
	
		public void UseItem (string ItemUiName)
		{
				if (LevelInfo.Active == null)
						return;
		
				if (!m_enableAllItem) {
						return;
				}
		
				// The item is looked up by its UI name; an unknown name does nothing.
				Item item = UserPack.GetItem (ItemUiName);
		
				GameObject playerObj = null;
				// Picks the last non-null local character. For a remote one it continues, and a
				// null entry is skipped.
				for (int i = 0; i < LevelInfo.Active.m_currentCharObjects.Count; i++) {
						playerObj = LevelInfo.Active.m_currentCharObjects [i];
						if (playerObj != null && Global.IsNetWork && !playerObj.networkView.isMine)
								continue;
						if (playerObj != null) {	
								break;
						}
				}
		
				// Passive items cannot be used by hand. Otherwise the use animation plays only
				// when UserPack reports success.
				if (item) {
						if (item.IsPassive()){
								return;
						}
						
						if (UserPack.UserItem (item.GetItemType (),playerObj)) {
								playUseItemAnim (ItemUiName);
						}
				}
		}
	
		public void processGameMenu ()
		{		
				// Menu suppression takes priority over everything else.
				if (m_IsNeedNoShowPauseMenu ) {
						if (m_gameMenu.active) {
								m_gameMenu.SetActive (false);
						}
				
						return;
				}
		
				// While paused, the menu appears unless the retreat button or the revive menu is
				// showing; while unpaused it is hidden.
				if (LevelInfo.GAME_PAUSE) {
						if (!m_gameMenu.active) {
								if (m_retreatButton == null || !m_retreatButton.active)
								{
								if (m_reviveObject == null || !m_reviveObject.active)
								{
										m_gameMenu.SetActive (true);
								}
						}
				}
				} else {
						if (m_gameMenu.active) {
								m_gameMenu.SetActive (false);
						}
				}
		}
	
		public void DisableAllSkillAndItem ()
		{
				// Blocks UseSkill and UseItem and hides the cooldown numbers in
				// processSkillUpdate.
				m_enableAllSkill = false;
				m_enableAllItem = false;
		}
		
		public void EnableAllSkillAndItem ()
		{
				m_enableAllSkill = true;
				m_enableAllItem = true;
		}
		
		public void InitCombosCollect ()
		{
				if (m_CombosCollectPerfab) {
						m_CombosCollect = (GameObject)Instantiate (m_CombosCollectPerfab);
						
						// Each tier needs 'small', 'middle' and 'big' children with TitleText and
						// NumText; processComBos uses them without null checks.
						Transform smallCombos = m_CombosCollect.transform.Find ("small");
						if (smallCombos) {
								Transform smallCombosTitle = smallCombos.Find ("TitleText");
								if (smallCombosTitle) {
										m_CombosTemp [(int)COMBOS.SMALL].Title = smallCombosTitle.GetComponent<EZScreenPlacement> ();
										m_CombosTemp [(int)COMBOS.SMALL].TitleText = smallCombosTitle.GetComponent<SpriteText> ();
										m_CombosTemp [(int)COMBOS.SMALL].TitleText.Text = DataTables.GetTextDataByID (241, Global.LanguageType);
								}
								
								Transform smallCombosNum = smallCombos.Find ("NumText");
								if (smallCombosNum) {
										m_CombosTemp [(int)COMBOS.SMALL].Num = smallCombosNum.GetComponent<EZScreenPlacement> ();
										m_CombosTemp [(int)COMBOS.SMALL].NumText = smallCombosNum.GetComponent<SpriteText> ();
								}
						}
						
						Transform middleCombos = m_CombosCollect.transform.Find ("middle");
						if (middleCombos) {
								Transform middleCombosTitle = middleCombos.Find ("TitleText");
								if (middleCombosTitle) {
										m_CombosTemp [(int)COMBOS.MIDDLE].Title = middleCombosTitle.GetComponent<EZScreenPlacement> ();
										m_CombosTemp [(int)COMBOS.MIDDLE].TitleText = middleCombosTitle.GetComponent<SpriteText> ();
										m_CombosTemp [(int)COMBOS.MIDDLE].TitleText.Text = DataTables.GetTextDataByID (241, Global.LanguageType);
								}
								
								Transform middleCombosNum = middleCombos.Find ("NumText");
								if (middleCombosNum) {
										m_CombosTemp [(int)COMBOS.MIDDLE].Num = middleCombosNum.GetComponent<EZScreenPlacement> ();
										m_CombosTemp [(int)COMBOS.MIDDLE].NumText = middleCombosNum.GetComponent<SpriteText> ();
								}
						}
						
						Vector3 car = Vector3.zero;
						
						Transform bigCombos = m_CombosCollect.transform.Find ("big");
						if (bigCombos) {
								Transform bigCombosTitle = bigCombos.Find ("TitleText");
								if (bigCombosTitle) {
										m_CombosTemp [(int)COMBOS.BIG].Title = bigCombosTitle.GetComponent<EZScreenPlacement> ();
										m_CombosTemp [(int)COMBOS.BIG].TitleText = bigCombosTitle.GetComponent<SpriteText> ();
										m_CombosTemp [(int)COMBOS.BIG].TitleText.Text = DataTables.GetTextDataByID (241, Global.LanguageType);
										// Start is called before measuring the big title's width.
										m_CombosTemp [(int)COMBOS.BIG].TitleText.Start ();
										// car takes the big title's screen position, with x
										// replaced by the title's width.
										car = m_CombosTemp [(int)COMBOS.BIG].Title.screenPos;
										car.x = m_CombosTemp [(int)COMBOS.BIG].TitleText.GetScreenWidth (m_CombosTemp [(int)COMBOS.BIG].TitleText.Text);
										car.z = 0;
								}
								
								Transform bigCombosNum = bigCombos.Find ("NumText");
								if (bigCombosNum) {
										m_CombosTemp [(int)COMBOS.BIG].Num = bigCombosNum.GetComponent<EZScreenPlacement> ();
										m_CombosTemp [(int)COMBOS.BIG].NumText = bigCombosNum.GetComponent<SpriteText> ();
								}
						}
						
						Transform newRecodeC = m_CombosCollect.transform.Find ("NewRecod_C");
						if (newRecodeC) {
								Vector3 newRecodeCCar = car;
													
						m_CombosNewRecodeC = newRecodeC.GetComponent<PackedSprite> ();
						
								// The new-record label is placed 30 px right of that width, at its
								// own depth, and starts hidden.
								newRecodeCCar.x += 30;
								EZScreenPlacement newRecodeCSP = newRecodeC.GetComponent<EZScreenPlacement> ();
								newRecodeCCar.z = newRecodeCSP.screenPos.z;
								newRecodeCSP.PositionOnScreen (newRecodeCCar);
								
								m_CombosNewRecodeC.Hide (true);
						}

				}
				m_isPlayAnimation = false;
		}
		
		public void processComBos ()
		{
				// Combo count from LevelInfo; 0 or less hides every tier and the new-record label.
				int combos = LevelInfo.Combo; 
				string num = combos.ToString ();
		
				int left = -20;
				int right = 20;
				int speed = 4;
				if (combos <= 0) {
						// Remove All
						for (int i = 0; i < m_CombosTemp.Length; i++) {
								m_CombosTemp [i].NumText.Hide (true);
								m_CombosTemp [i].TitleText.Hide (true);
								m_CombosTemp [i].NumString = string.Empty;
						}
						m_isPlayAnimation = false;
						
						m_CombosNewRecodeC.Hide (true);
				} else {
						// A new record blinks the label by alternating 0.5 s fades, but only when
						// the language is Chinese. In other languages the label is left as it was.
						if (LevelInfo.IsCombosNewRecord())
						{
							if (Global.LanguageType == TextDataEnum.CHINESE) {
									if (m_CombosNewRecodeC.AnimateAlphaFinish) {
											if (m_CombosNewRecodeC.Color.a == 0) {							
													playFadeInAnim (m_CombosNewRecodeC);
											} else {
													playFadeOutAnim (m_CombosNewRecodeC);
											}
									}
									m_CombosNewRecodeC.Hide (false);	
								}
						}
						else
						{
							m_CombosNewRecodeC.Hide (true);	
						}
						// For example, 19 hits use SMALL, 20 to 49 MIDDLE, and 50 or more BIG.
						int combosType = 0;
						if (combos < 20) {				
								combosType = (int)COMBOS.SMALL;
						} else if (combos < 50) {
								combosType = (int)COMBOS.MIDDLE;
						} else {
								combosType = (int)COMBOS.BIG;
						}
			
						for (int i = 0; i < m_CombosTemp.Length; i++) {
								if (i == combosType) {
										m_CombosTemp [i].NumText.Hide (false);
										m_CombosTemp [i].TitleText.Hide (false);
										// While sliding, the number moves 4 px right per frame. On
										// the frame it would pass 20 it is set to 20 and the slide
										// ends, so a slide from −20 takes eleven frames. A new
										// count is only written after the slide ends.
										if (m_isPlayAnimation) {				
												Vector3 pos = m_CombosTemp [i].Num.screenPos;
												pos.x += speed;
												if (pos.x > right) {
														pos.x = right;
														m_isPlayAnimation = false;
												}
						
												m_CombosTemp [i].Num.PositionOnScreen (pos);
										} else if (m_CombosTemp [i].NumString != num) {
												// A changed count resets the number to x = −20 and
												// starts a slide.
												m_CombosTemp [i].NumString = num;
												m_CombosTemp [i].NumText.Text = num;
												Vector3 pos = m_CombosTemp [i].Num.screenPos;
												pos.x = left;
												m_CombosTemp [i].Num.PositionOnScreen (pos);
												m_isPlayAnimation = true;
										}
								} else {
										m_CombosTemp [i].NumText.Hide (true);
										m_CombosTemp [i].TitleText.Hide (true);
								}
						}
				}
		}

		public void StartGetBuffEffect(int index)
		{
			// Both effects start at the small-tier combo number. The local actor becomes immortal
			// for 5 s; EndGetBuffEffect cancels that on arrival.
			GameObject bang = (GameObject)Instantiate(Resources.Load("UI/GameUI/GetBuff_Start") );
			bang.transform.position = m_CombosTemp[(int)COMBOS.SMALL].NumText.transform.position;
			
			GetBuffEffect = (GameObject)Instantiate(Resources.Load("UI/GameUI/GetBuff"));
			GetBuffEffect.transform.position = m_CombosTemp[(int)COMBOS.SMALL].NumText.transform.position;
			GetBuffIndex = index;
			GetBuffSpeed = 500f;
			LevelInfo.Active.m_myActor.ShortImmortal(5f, false);
		}
		
		public void UpdateGetBuffEffect()
		{
			if (GetBuffEffect && GetBuffSpeed > 0)
			{
				// The target is the local actor's collider centre, projected by the main camera
				// and unprojected by the combo text's camera, so the effect travels in the UI's
				// space toward the actor.
				Vector3 EndPoint = m_CombosTemp[(int)COMBOS.SMALL].NumText.renderCamera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(LevelInfo.Active.m_myActor.collider.bounds.center));
				Vector3 degree = EndPoint - GetBuffEffect.transform.position;
				Vector3 offset = degree.normalized * GetBuffSpeed * Time.deltaTime;
				// Arrival is when the remaining distance is no more than one step; at 500 units/s
				// and 0.02 s frames a step is 10 units. The effect then snaps to the target, stops
				// (speed 0) and ends 0.3 s later.
				if (degree.sqrMagnitude <= offset.sqrMagnitude)
				{
					GetBuffSpeed = 0;
					GetBuffEffect.transform.position = EndPoint;
					Invoke("EndGetBuffEffect", 0.3f);
				} else {
					GetBuffEffect.transform.position += offset;
				}
			}
		}

		private void EndGetBuffEffect()
		{
			// Destroys the effect, grants the orb stored by StartGetBuffEffect, and ends the
			// immortality early.
			Destroy(GetBuffEffect);
			LevelInfo.Active.AddEnergyOrb(GetBuffIndex);
			LevelInfo.Active.m_myActor.CancelImmortal();
		}
		
		public void ChangeJoyStickPos (Vector2 newPos)
		{
				if (m_joyStickSP != null) {
						// Coordinates are cut to whole pixels; depth is kept.
						m_joyStickSP.PositionOnScreen ((int)newPos.x, (int)newPos.y, m_joyStickSP.screenPos.z);
				}
		}
		
		public void ChangeJoyStickBGPos (Vector3 newPos)
		{
				if (m_joyStickBGSP != null) {
						m_joyStickBGSP.PositionOnScreen ((int)newPos.x, (int)newPos.y, m_joyStickBGSP.screenPos.z);
				}
		}
		
		public void ResetJoyStick ()
		{
				if (m_joyStickBGSP != null && m_joyStickSP != null) {
						// Moves both back to the positions saved in InitJoyStick; the stick uses
						// the forced variant.
						m_joyStickBGSP.PositionOnScreen (m_JoystickBgInitPos);
						m_joyStickSP.ForcePositionOnScreen (m_JoystickInitPos);
				}
		}
	
		public void ShowJoyStick()
		{
			EnableJoystick();
		}
	
		
		
		public Vector2 GetJoyStickBGPos ()
		{
				// Zero when the joystick was never set up.
				if (m_joyStickBGSP != null) {
						return new Vector2 (m_joyStickBGSP.screenPos.x, m_joyStickBGSP.screenPos.y);
				}
		
				return Vector2.zero;
		}
		
		public float GetJoyStickBGWidth ()
		{
				if (m_joyStickBGPS) {
						// The width is truncated to whole pixels although it is returned as a
						// float.
						return (int)(m_joyStickBGPS.width);
				}
		
				return 0;
		}
		
		public float GetJoyStickBGHight ()
		{
				if (m_joyStickBGPS) {
						return (int)(m_joyStickBGPS.height);
				}
		
				return 0;
		}
		
		public float GetMaxJoyStickOffset ()
		{
				// Half the background width; 200 px gives 100.
				return GetJoyStickBGWidth () * 0.5f;
		}
		
		public void OnDestroy()
		{
				// Clears the shared instance so the manager of a later scene can set itself up in
				// Start.
				UIGameManager.Active = null;
		}

		public void HidePauseButton(bool blur)
	{
		// Hides the in-play HUD: skill buttons, every HP widget, joystick, combos, change-equip
		// and pause buttons, game menu and progress bar. The HP follow passes switch widgets back
		// on when they next run.
		if (m_skillTemp != null)
		for (int i = 0; i < m_skillTemp.Length; i++)
		{
			if (m_skillTemp[i].skillTR)
			{
			m_skillTemp[i].skillTR.gameObject.SetActive(false);
			}
		}
		
		for (int i = 0; i < m_enmeyHpList.Length; i++)
		{
			if (m_enmeyHpList[i])
			{
				m_enmeyHpList[i].SetActive(false);
			}
		}
		
		for (int i = 0; i < m_playerHpList.Length; i++)
		{
			if (m_playerHpList [i])
			{
				m_playerHpList [i].SetActive(false);
			}
		}
		
		DisableJoystick();

		
		if (m_CombosCollect)
		{
			m_CombosCollect.SetActive(false);
		}
		
		HideChangeEquip();
		
		if (m_pause)
		{
			m_pause.SetActive(false);
		}
		
		if (m_gameMenu)
		{
			m_gameMenu.SetActive(false);
		}
		
		if (m_progressBar)
		{
			m_progressBar.SetActive(false);
		}
		
		// PauseGame and StartWaveEnd pass true; the dialog and revive paths pass false.
		if (blur)
		{
		EnableBlurEffect();
		}
	}
	
	public void ShowPauseButton(bool blur)
	{
		
	if (m_skillTemp != null)
	for (int i = 0; i < m_skillTemp.Length; i++)
	{
		if (m_skillTemp[i].skillTR)
		{
			m_skillTemp[i].skillTR.gameObject.SetActive(true);
		}
	}
		
		// Every enemy widget is switched on, and processEnemyCharHpFollow hides unused ones on its
		// next pass. Entries are used without a null check, so InitEnemyHp must have run.
		for (int i = 0; i < m_enmeyHpList.Length; i++)
		{
			m_enmeyHpList[i].SetActive(true);
		}
		
		for (int i = 0; i < m_playerHpList.Length; i++)
		{
			if (m_playerHpList [i])
			{
				m_playerHpList [i].SetActive(true);
			}
		}
		
		EnableJoystick();
		
		if (m_CombosCollect)
		{
			m_CombosCollect.SetActive(true);
		}
		
		// The change-equip button stays hidden while the switch tutorial is still pending.
		if (m_changeEquip)
		{
			if (TutorialManager.Active != null)
			{
				if (TutorialManager.Active.IsNeedTutorial(TutorialManager.TutorialIndex.Tutorial_Switch))
				{
					HideChangeEquip();
				}else
				{
					ShowChangeEquip();
				}
			}else
			{
				ShowChangeEquip();
			}
		}
		
		if (m_pause)
		{
			m_pause.SetActive(true);
		}
		
		// The game menu stays hidden here; processGameMenu decides when it appears.
		if (m_gameMenu)
		{
			m_gameMenu.SetActive(false);
		}

		if (m_progressBar)
		{
			m_progressBar.SetActive(true);
		}
		
		if (blur)
		{
		DisableBlurEffect();
		}
	}
		
		public bool IsJoystickEnabled()
		{
			return m_enableJoystick;
		}
		
		public void EnableJoystick()
		{
			// Refused before the intro has started and after the wave has ended; otherwise sets
			// the flag and shows the joystick.
			if (!m_hasPlayedWaveStart)
			{
				return;
			}

			if (m_waveIsEnd)
			{
				return;
			}

			m_enableJoystick = true;
			if (m_joyStick)
			{
				m_joyStick.SetActive(true);
			}
		}
		
		public void DisableJoystick()
		{
			m_enableJoystick = false;
			
			if (m_joyStick)
			{
				m_joyStick.SetActive(false);
			}
		}

		/// <summary>
		/// Whether enemies may be selected; ShowTutorial turns it off and HideTutorial turns it
		/// back on.
		/// </summary>
		private bool m_enableEnemySelect = true;

		public bool IsEnemySelectEnabled()
		{
				return m_enableEnemySelect;
		}

		public void EnableEnemySelect()
		{
			m_enableEnemySelect = true;
		}

		public void DisableEnemySelect()
		{
			m_enableEnemySelect = false;
		}
		
		public bool IsSkillTutorialHanging()
	{
		return m_skillTutorialHanging;
	}
	
	public void SavePlayTime()
	{
		Global.SavePlayTime();
	}
	
	public void EnableSkillAfterTutorial()
	{
		// Ends the pending skill tutorial and shows every laid-out skill button.
		m_skillTutorialHanging = false;
		if (m_skillTemp != null)
		for (int i = 0; i < m_skillTemp.Length; i++)
		{
			if (m_skillTemp[i].skillTR)
			{
				m_skillTemp[i].skillTR.gameObject.SetActive(true);
			}
		}
	}

	public void ShowTutorial(TutorialManager.TutorialIndex ti)
	{
		
		// Hides the HUD for a tutorial as HidePauseButton does, except the HP widgets and game
		// menu, and also blocks enemy selection. It then shows again only the element the tutorial
		// is about.
		if (m_skillTemp != null)
		for (int i = 0; i < m_skillTemp.Length; i++)
		{
			if (m_skillTemp[i].skillTR)
			{
				m_skillTemp[i].skillTR.gameObject.SetActive(false);
			}
		}
		
		DisableJoystick();
		DisableEnemySelect();
		if (m_CombosCollect)
		{
			m_CombosCollect.SetActive(false);
		}
		
		HideChangeEquip();

		if (m_pause)
		{
			m_pause.SetActive(false);
		}
		
		if (m_progressBar)
		{
			m_progressBar.SetActive(false);
		}
		
		// The combo tutorial keeps the combo counter, and the switch tutorial the change-equip
		// button.
		if (ti == TutorialManager.TutorialIndex.Tutorial_Combo)
		{
			if (m_CombosCollect)
			{
				m_CombosCollect.SetActive(true);
			}
		}
		else if (ti == TutorialManager.TutorialIndex.Tutorial_Switch)
		{
			if (m_changeEquip)
			{
				ShowChangeEquip();
			}
		}
	}
	
	public void HideTutorial(TutorialManager.TutorialIndex ti)
	{
		// Skill buttons come back only when no skill tutorial is pending.
		if (m_skillTemp != null && !m_skillTutorialHanging)
		for (int i = 0; i < m_skillTemp.Length; i++)
		{
			if (m_skillTemp[i].skillTR)
			{
			m_skillTemp[i].skillTR.gameObject.SetActive(true);
				}
		}
		
		EnableJoystick();
		EnableEnemySelect();
		if (m_CombosCollect)
		{
			m_CombosCollect.SetActive(true);
		}
		
		// Without a tutorial manager, the change-equip button is shown again if it exists.
		if (TutorialManager.Active != null && m_changeEquip)
		{
			if (TutorialManager.Active.IsNeedTutorial(TutorialManager.TutorialIndex.Tutorial_Switch))
			{
				HideChangeEquip();
			}else
			{
				ShowChangeEquip();
			}
		}else
		{
			ShowChangeEquip();
		}

		if (m_pause)
		{
			m_pause.SetActive(true);
		}
		
		if (m_progressBar)
		{
			m_progressBar.SetActive(true);
		}
	}
	
	public void EnableBlurEffect()
	{
		// Toggles the camera blur used behind the pause and wave-end screens, if one is set.
		if (m_blurEffect)
		{
			m_blurEffect.enabled = true;
		}
	}
	
	public void DisableBlurEffect()
	{
		if (m_blurEffect)
		{
			m_blurEffect.enabled = false;
		}
	}
	
	public void EnableBooldEffect()
	{
		// Turns on the color-correction effect, which StartWaveEnd uses when a wave is lost, if
		// one is set.
		if (m_colorCorrectionCurves)
		{
			m_colorCorrectionCurves.TurnEnable();
		}
	}
		
	public void UpdateBlurEffect()
	{
		
	}
	
	public bool isCanRevive()
	{
		int waveIndex = Global.SelectedWave;
		
		// Story waves below 2 allow no revive; mission levels always allow it. Wave 1 gives false
		// and wave 2 gives true.
		if (waveIndex < 2 && !MissionLevel.Active)
			return false;
			
		return true;
	}
	
	public void StartReviveMenu()
	{
		StartReviveMenu(false);
	}
	
	public void StartReviveMenu(bool tapOK)
	{
		if (m_reviveMenu)
		{
			// The HUD is hidden without blur behind the revive menu.
			HidePauseButton(false);
			if (m_reviveObject)
			{
				m_reviveObject.SetActive(true);
				UIRevive revive = m_reviveObject.GetComponentInChildren<UIRevive>();
				if (revive)
				{
					// Popup receives how many times the menu was opened before, starting at 0.
					revive.Popup(m_reviveTime ++);
					// With tapOK the menu confirms itself at once, and the revive and retreat
					// buttons are removed.
					if (tapOK)
					{
						revive.TapOK();
						EndReviveButton();
					}
				}
			}
		}
	}

	public void EndReviveMenu(bool showButton, Global.CurrencyType type, int number)
	{
		if (m_reviveObject)
		{
			m_reviveObject.SetActive(false);
		} 
		// With showButton, the single revive button becomes a self-revive button: no arrow, pinned
		// 50 px below the top centre, showing the cost. The retreat button appears too.
		if (showButton)
		{
			if (m_reviveButton)
			{
				m_reviveButton.SetActive(true);
				m_reviveArrow.SetActive(false);
				// Only the icon of the other currency is switched off; a type other than Coin or
				// Walnutrium leaves both icons on.
				if (type == Global.CurrencyType.Coin)
				{
					m_reviveHard.SetActive(false);
				}else if (type == Global.CurrencyType.Walnutrium)
				{
					m_reviveSoft.SetActive(false);
				}
				m_reviveCostNumText.Text = "" + number;
				m_reviveButtonSP.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_CENTER;
				m_reviveButtonSP.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_TOP;
				m_reviveButtonSP.PositionOnScreen(0, -50, m_reviveButtonSP.screenPos.z);
			}
			ShowRetreatButton();
		}
	}

	public void EndReviveButton()
	{
		// Hides both the revive button and the retreat button.
		if (m_reviveButton)
		{
			m_reviveButton.SetActive(false);
		}
		EndRetreatButton();
	}

	public void ShowRevivePartnerButton(Global.CurrencyType type, int number)
	{
		if (m_reviveButton)
		{
			// Check Money
			if (EndlessLevel.Active || MissionLevel.Active)
			{
				// In endless and mission levels, the level's own revive price is checked against
				// the player's silicon or gold, and no button appears if it cannot be paid. The
				// displayed cost uses the type and number passed in.
				int needNum = 0;
				Global.CurrencyType needType =  Global.CurrencyType.Walnutrium;
				if(EndlessLevel.Active)
				{
					EndlessLevel.Active.GetCurrencyTypeNumber(ref needType ,ref needNum,true);
				}
				if(MissionLevel.Active)
				{
					MissionLevel.Active.GetCurrencyTypeNumber(ref needType ,ref needNum,true);
				}
				if (( needType == Global.CurrencyType.Walnutrium ) && DataCache.CurrentPlayerInfo.GetRealSilicon() < needNum) {
					return;
				}
				if (needType == Global.CurrencyType.Coin && DataCache.CurrentPlayerInfo.GetRealGold() < needNum)
				{
					return;
				}
			}

			// The first character-tagged object with a network view not owned locally and an Actor
			// becomes the partner. The looping arrow marks the button as a partner-revive button.
			GameObject[] games = GameObject.FindGameObjectsWithTag(Global.CHARACTER_TAG);
			foreach (GameObject game in games)
			{
				if (game.networkView && !game.networkView.isMine)
				{
					Actor actor = game.GetComponent<Actor>();
					if (actor)
					{
						m_revivePartner = game;
						m_reviveButton.SetActive(true);
						m_reviveArrow.SetActive(true);
						if (type == Global.CurrencyType.Coin)
						{
							m_reviveHard.SetActive(false);
						}else if (type == Global.CurrencyType.Walnutrium)
						{
							m_reviveSoft.SetActive(false);
						}
						m_reviveCostNumText.Text = "" + number;
						m_reviveArrowAnim.wrapMode = WrapMode.Loop;
						m_reviveArrowAnim.Play();
						break;
					}
				}
			}
		}
	}
	
	public void processRevivePartnerButton()
	{
		// Each unpaused frame the partner button is placed above the partner's head, using the
		// same top-left, negative-y conversion as the HP widgets.
		if (PartnerReviveButton())
		{
			m_reviveButtonSP.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_LEFT;
			m_reviveButtonSP.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_TOP;
			Vector3 pos = m_revivePartner.transform.position;
			pos.y += m_revivePartner.collider.bounds.size.y;
			pos = Camera.main.WorldToScreenPoint(pos);
			pos.y = Screen.height - pos.y;
			pos.y = -pos.y;
			pos.z = m_reviveButtonSP.screenPos.z;
			m_reviveButtonSP.PositionOnScreen(pos);
		}
	}
	
	public bool SelfReviveButton()
	{
		// True when the revive button is up without its arrow, which is the self-revive form.
		if (m_reviveButton && m_reviveButton.active)
		{
			if (m_reviveArrow.active)
			{
				return false;
			}else
			{
				return true;
			}
		}
		return false;	
	}
	
	public bool PartnerReviveButton()
	{
		// True when the revive button is up with its arrow.
		if (m_reviveButton && m_reviveButton.active)
		{
			if (m_reviveArrow.active)
			{
				return true;
			}else
			{
				return false;
			}
		}
		return false;
	}

	public void ShowRetreatButton()
	{
		if (m_retreatButton)
		{
			m_retreatButton.SetActive(true);
		}
	}
	
	public void EndRetreatButton()
	{
		if (m_retreatButton)
		{
			m_retreatButton.SetActive(false);
		}
	}
	
	public void ReviveBuySuccess(bool succeeded)
	{
		// Requires the revive menu to have been created by InitRevive.
		UIRevive revive = m_reviveObject.GetComponentInChildren<UIRevive>();
		if (revive)
		{
			revive.HideConnectingIAP(succeeded);
		}
	}
	
	public void ShowWaveClear()
	{
		m_WaveClearPerfect = (GameObject)GameObject.Instantiate(m_WaveClearPerfect);
		SpriteText waveClearPerfectText = m_WaveClearPerfect.transform.FindChild("WaveClear_Perfect/Text").GetComponent<SpriteText>();
		waveClearPerfectText.Text = DataTables.GetTextDataByID(298, Global.LanguageType);
		
		Animation[] animations = m_WaveClearPerfect.GetComponentsInChildren<Animation>();
		// Each clip is rewound to time 0 and sampled before playing once, so it starts from its
		// first frame.
		foreach (Animation animation in animations)
		{
			animation.wrapMode = WrapMode.Once;
			AnimationState state = animation[animation.clip.name];
			state.normalizedTime = 0;
			animation.Sample();
			animation.Play();
		}
		
		m_WaveClearPerfectIcon = (GameObject)GameObject.Instantiate(m_WaveClearPerfectIcon);
		// The icon scale grows as screen height shrinks: 9600 / height, so 640 gives 15 and 960
		// gives 10.
		m_WaveClearPerfectIcon.transform.localScale = new Vector3((float)9600/Screen.height, (float)9600/Screen.height, 1);
	}
	
	// WaveEnd Start
	public void InitWaveEnd ()
		{
			m_WaveEnd = (GameObject)GameObject.Instantiate(m_WaveEndPerfab);
			
				// Endless and mission levels hand the end screen to the script on the prefab; only
				// story waves cache the panel's parts here.
				if (EndlessLevel.Active)
				{
					m_endlessWaveEndScript = m_WaveEnd.GetComponent<EndlessLevelEnd>();
				}
				else if (MissionLevel.Active)
				{
					m_MissionWaveEndScript = m_WaveEnd.GetComponent<MissionLevelEnd>();
				}
				else
				{
					WaveEndText = m_WaveEnd.transform.FindChild ("WaveEndText").GetComponent<SpriteText>();
					WaveEndPanel = m_WaveEnd.transform.FindChild ("WaveEndText").GetComponent<UIPanel>();
					WaveAwardText = m_WaveEnd.transform.FindChild ("WaveAwardText").GetComponent<SpriteText> ();
					// For Arabic, several labels are anchored left and given fixed x positions.
					if (Global.LanguageType == TextDataEnum.ARABIC) {
						WaveAwardText.Anchor = SpriteText.Anchor_Pos.Middle_Left;
						EZScreenPlacement WaveAwardEZ = WaveAwardText.GetComponent<EZScreenPlacement>();
						WaveAwardEZ.screenPos.x = 70;
					}
					
					WaveAwardNumText = m_WaveEnd.transform.FindChild ("WaveAwardNumText").GetComponent<SpriteText> ();
					if (Global.LanguageType == TextDataEnum.ARABIC) {
						EZScreenPlacement WaveAwardNumEZ = WaveAwardNumText.GetComponent<EZScreenPlacement>();
						WaveAwardNumEZ.screenPos.x = -220;
					}
					CollectedText = m_WaveEnd.transform.FindChild ("CollectedText").GetComponent<SpriteText> ();
					if (Global.LanguageType == TextDataEnum.ARABIC) {
						CollectedText.Anchor = SpriteText.Anchor_Pos.Middle_Left;
						
					}
					
					CollectedNumText = m_WaveEnd.transform.FindChild ("CollectedNumText").GetComponent<SpriteText> ();
					
					PerfectAwardText = m_WaveEnd.transform.FindChild ("PerfectAwardText").GetComponent<SpriteText> ();
					if (Global.LanguageType == TextDataEnum.ARABIC) {
						PerfectAwardText.Anchor = SpriteText.Anchor_Pos.Middle_Left;
						
					}
					
					PerfectAwardNumText = m_WaveEnd.transform.FindChild ("PerfectAwardNumText").GetComponent<SpriteText> ();
				
					// Three material-drop slots, each with an icon, a count and a name.
					NoneLabel = m_WaveEnd.transform.FindChild("SpecialDrop/NoneLabel").GetComponent<SpriteText>();
					SpecialDropLabel = m_WaveEnd.transform.FindChild("SpecialDrop/SpecialDropLabel").GetComponent<SpriteText>();
					SpecialDrop[0] = m_WaveEnd.transform.FindChild("SpecialDrop/SpecialDrop1").GetComponent<EZScreenPlacement>();
					MaterialIcon[0] = m_WaveEnd.transform.FindChild("SpecialDrop/SpecialDrop1/MaterialIcon").GetComponent<PackedSprite>();
					MaterialNum[0]  = m_WaveEnd.transform.FindChild("SpecialDrop/SpecialDrop1/MaterialNum").GetComponent<SpriteText>();
					MaterialName[0]  = m_WaveEnd.transform.FindChild("SpecialDrop/SpecialDrop1/MaterialName").GetComponent<SpriteText>();
				
					SpecialDrop[1] = m_WaveEnd.transform.FindChild("SpecialDrop/SpecialDrop2").GetComponent<EZScreenPlacement>();
					MaterialIcon[1] = m_WaveEnd.transform.FindChild("SpecialDrop/SpecialDrop2/MaterialIcon").GetComponent<PackedSprite>();
					MaterialNum[1]  = m_WaveEnd.transform.FindChild("SpecialDrop/SpecialDrop2/MaterialNum").GetComponent<SpriteText>();
					MaterialName[1]  = m_WaveEnd.transform.FindChild("SpecialDrop/SpecialDrop2/MaterialName").GetComponent<SpriteText>();
					
					SpecialDrop[2] = m_WaveEnd.transform.FindChild("SpecialDrop/SpecialDrop3").GetComponent<EZScreenPlacement>();
					MaterialIcon[2] = m_WaveEnd.transform.FindChild("SpecialDrop/SpecialDrop3/MaterialIcon").GetComponent<PackedSprite>();
					MaterialNum[2]  = m_WaveEnd.transform.FindChild("SpecialDrop/SpecialDrop3/MaterialNum").GetComponent<SpriteText>();
					MaterialName[2]  = m_WaveEnd.transform.FindChild("SpecialDrop/SpecialDrop3/MaterialName").GetComponent<SpriteText>();
				
					CurTotalText = m_WaveEnd.transform.FindChild ("CurTotalText").GetComponent<SpriteText> ();
					
					if (Global.LanguageType == TextDataEnum.ARABIC) {
						CurTotalText.Anchor = SpriteText.Anchor_Pos.Middle_Left;
						
					}
					
					CurTotalNumText = m_WaveEnd.transform.FindChild ("CurTotalNumText").GetComponent<SpriteText> ();
					
					StoreButtonSp = m_WaveEnd.transform.FindChild ("StoreButton").GetComponent<EZScreenPlacement> ();
					NextButtonSp = m_WaveEnd.transform.FindChild ("NextButton").GetComponent<EZScreenPlacement> ();
					RetryButtonSp = m_WaveEnd.transform.FindChild ("RetryButton").GetComponent<EZScreenPlacement> ();
					
					StoreButtonText = m_WaveEnd.transform.FindChild ("StoreButton/Text").GetComponent<SpriteText> ();
					NextButtonText = m_WaveEnd.transform.FindChild ("NextButton/Text").GetComponent<SpriteText> ();
					RetryButtonText = m_WaveEnd.transform.FindChild ("RetryButton/Text").GetComponent<SpriteText> ();
					
					WaveEndShopTip  =  m_WaveEnd.transform.FindChild ("Text_ShopTip").GetComponent<SpriteText> ();
					
					Unlock1Text = m_WaveEnd.transform.FindChild ("Unlock1Text").GetComponent<SpriteText> ();
					Unlock2Text = m_WaveEnd.transform.FindChild ("Unlock2Text").GetComponent<SpriteText> ();
					Unlock2Panel = m_WaveEnd.transform.FindChild ("Unlock2Text").GetComponent<UIPanel> ();
					Unlock3Text = m_WaveEnd.transform.FindChild ("Unlock3Text").GetComponent<SpriteText> ();
					Unlock3Panel = m_WaveEnd.transform.FindChild ("Unlock3Text").GetComponent<UIPanel> ();
					
					UnlockBonusPanel = m_WaveEnd.transform.FindChild ("UnlockBonus").GetComponent<UIPanel> ();
					UnlockBonusIcon = m_WaveEnd.transform.FindChild ("UnlockBonus/UnlockBonusIcon").GetComponent<PackedSprite> ();
					UnlockBonusText = m_WaveEnd.transform.FindChild ("UnlockBonus/UnlockBonusText").GetComponent<SpriteText>();
					
					StoreButton = m_WaveEnd.transform.FindChild ("StoreButton").GetComponent<UIButton> ();
					NextButton = m_WaveEnd.transform.FindChild ("NextButton").GetComponent<UIButton> ();
					RetryButton = m_WaveEnd.transform.FindChild ("RetryButton").GetComponent<UIButton> ();
					
					DownLight = m_WaveEnd.transform.FindChild ("DownLight").GetComponent<PackedSprite> ();
					UpLight = m_WaveEnd.transform.FindChild ("UpLight").GetComponent<PackedSprite> ();
					MiddleLight = m_WaveEnd.transform.FindChild ("MiddleLight").GetComponent<PackedSprite> ();
					
					if (Global.LanguageType == TextDataEnum.ARABIC) {
						EZScreenPlacement DownEzSP = DownLight.GetComponent<EZScreenPlacement>();
						DownEzSP.screenPos.x = -50;
						
						EZScreenPlacement UpEzSP = UpLight.GetComponent<EZScreenPlacement>();
						UpEzSP.screenPos.x = -50;
								
						EZScreenPlacement MiddleEzSP = MiddleLight.GetComponent<EZScreenPlacement>();
						MiddleEzSP.screenPos.x = -50;
					}
				
					// Resets the story sequence state and hides the panel until StartWaveEnd.
					ClearWaveEnd();
					m_WaveEnd.SetActive(false);
				}
	}
		
	public void ClearWaveEnd()
		{
				// m_waveIsEnd is cleared in every mode; the result and step are reset only outside
				// endless levels.
				m_waveIsEnd = false;
		
				if (EndlessLevel.Active != null) {
						return;
				}
		
				m_waveEndResult = false;
				m_waveEndState = 0;
		}
	
		public void StartWaveEnd (bool resultValue)
		{
		// Endless and mission levels close the revive screens, mark the wave ended so LateUpdate
		// calls UpdateWaveEnd, and activate the level-end script.
		if (EndlessLevel.Active != null || MissionLevel.Active != null)
		{
		Active.EndReviveMenu(false, Global.CurrencyType.Walnutrium, 0);
		Active.EndReviveButton();
		m_waveIsEnd = true;
				m_WaveEnd.SetActive(false);
				if (m_endlessWaveEndScript)
				{
					m_endlessWaveEndScript.Activate();
					// In network games this player's slot is 1 on the server and 0 on a client. It
					// is marked as quit and not ready to restart when an endless wave is won, or
					// when a mission has disconnected.
					if (Global.IsNetWork && resultValue)
					{
						int index = Network.isServer ? 1 : 0;
						m_endlessWaveEndScript.m_quitAlready[index] = true;
						m_endlessWaveEndScript.m_restartReady[index] = false;
					}
				}
				else if (m_MissionWaveEndScript)
				{
					m_MissionWaveEndScript.Activate(resultValue);
					if (Global.IsNetWork && MissionLevel.Active.m_isDisconect)
					{
						int index = Network.isServer ? 1 : 0;
						m_MissionWaveEndScript.m_quitAlready[index] = true;
						m_MissionWaveEndScript.m_restartReady[index] = false;
					}
				}
				// The HUD is hidden with blur, the game paused, and every character put on idle.
				HidePauseButton(true);
				LevelInfo.GAME_PAUSE = true;
				if (LevelInfo.Active && LevelInfo.Active.m_currentCharObjects.Count > 0)
			{
				foreach (GameObject player in LevelInfo.Active.m_currentCharObjects) {
					if (player)
					{
						AnimationManager.PlayAnimation(player.transform, Global.Animation_Idle,WrapMode.Loop);
						CharacterAi ai = player.GetComponent<CharacterAi>();
						if (ai)
						{
							ai.SetWalkBumpAnimWeight(Global.Animation_Walk_Bump, AnimationBlendMode.Blend);
						}	
					}
				}
				}
				
				DataCache.CurrentPlayerInfo.SaveEnemyKillNum();
				if (!resultValue) {
						EnableBooldEffect();
				}
				
				// In these modes the fail backdrop is shown whatever the result.
				if (m_failBg) {
					m_failBg.SetActive (true);	
				}
			return;
		}
		// Story waves from here on.
		DisableJoystick();
		EndReviveMenu(false, Global.CurrencyType.Walnutrium, 0);
				// Gold collected during the wave is taken and the counter cleared.
				int restGold = LevelInfo.GetGainGold ();
				LevelInfo.ClearGainGlod ();
			
				int awardGold = 0;
				int waveIndex = Global.SelectedWave;
				bool success = false;
				// Energy is charged only with local data, and its success gates the gold and
				// material rewards below. With server data, success stays false.
				if (!NetworkRequestUtils.UsingNetworkData)
				{
					success = DataCache.CurrentPlayerInfo.SubEnergy(Global.GetWaveEnergy(waveIndex));
				}
				
				int waveName = waveIndex;
				WaveData waveData = DataTables.GetWaveData (waveIndex);
				
				// The wave's coin award is paid only on a win.
				if (waveData != null) {
						if (resultValue) {
								awardGold = waveData.m_coin;
						} else {
								awardGold = 0;
						}
			
						// Waves past MAX_LEVEL scale collected gold by coin(this) / coin(base) / 2,
						// multiplied first so that integer division truncates only the result.
						if (waveIndex > Global.MAX_LEVEL) {
							// Example: 300 collected, coin 200, base coin 100 gives 300 × 200 /
							// 100 / 2 = 300.
							WaveData baseWaveData = DataTables.GetWaveData( waveIndex - Global.MAX_LEVEL );
							restGold = restGold * waveData.m_coin / baseWaveData.m_coin / 2;
						}
				}		
			
				TextDataEnum language = Global.LanguageType;		   
				
				// Title and backdrop depend on the result: the finished backdrop on a win, the
				// fail one otherwise.
				if (resultValue) {
						WaveEndText.Text = DataTables.GetTextDataByID (261, language) + " " + waveName + " " + DataTables.GetTextDataByID (262, language);
						WaveEndText.SetColor(UIShop.MenuColorYellow);
						if (m_finishedBg) {
						m_finishedBg.SetActive (true);
						}
				} else {
						WaveEndText.Text = DataTables.GetTextDataByID (261, language) + " " + waveName + " " + DataTables.GetTextDataByID (263, language);
						WaveEndText.SetColor(UIShop.MenuColorWhite);
						if (m_failBg) {
						m_failBg.SetActive (true);	
						}
				}
				
				WaveEndShopTip.Text = DataTables.GetTextDataByID(292, language);
				
				WaveAwardText.Text = DataTables.GetTextDataByID (127, language);
				WaveAwardNumText.Text = awardGold.ToString ();
				
				CollectedText.Text = DataTables.GetTextDataByID (128, language);
				CollectedNumText.Text = restGold.ToString ();
				
				PerfectAwardText.Text = DataTables.GetTextDataByID (436, language);
				// A placeholder text is shown when there is no perfect bonus.
				PerfectAwardNumText.Text = perfectWaveAward > 0 ? perfectWaveAward.ToString () : DataTables.GetTextDataByID (662, TextDataEnum.INVALID);
				
				// Material drops are added to the player only with local data and a successful
				// energy charge.
				if (!NetworkRequestUtils.UsingNetworkData)
				{
				if (success)
				{
				foreach (int uType in Global.MaterialDrop.Keys)
				{
					DataCache.CurrentPlayerInfo.AddUpgradeMaterial(uType, Global.MaterialDrop[uType]);
				}
				}
				}
				
				int num = Global.MaterialDrop.Keys.Count;
				
				SpecialDropLabel.Text = DataTables.GetTextDataByID(633, language);
				if (num == 0)
				{
					NoneLabel.gameObject.active = true;
				}else
				{
					NoneLabel.gameObject.active = false;
				}
				int i = 0;
				
				// Slots are spread across 220 px: three drops sit at −110, 0 and 110, two at −110
				// and 110, and a single one at 0.
				foreach (int m in Global.MaterialDrop.Keys)
				{
					SpecialDrop[i].gameObject.active = true;
					SpecialDrop[i].PositionOnScreen(num > 1 ? i * 220 / (num - 1) - 110 : 0, 0 ,0);

					UpgradeMaterialData matData = DataTables.GetUpgradableMaterialData(m);
					// Icon UVs come from the material holder loaded in Start.
					PackedSprite packedSprite = m_materialCollect.transform.FindChild(DataTables.GetUpgradableMaterialIcon(matData.m_id)).GetComponent<PackedSprite>();
					MaterialIcon[i].SetUVs(packedSprite.GetUVs());
					MaterialName[i].Text = DataTables.GetTextDataByID(matData.m_name, language);
					MaterialNum[i].Text = "x"+Global.MaterialDrop[m].ToString();
					i++;
				}
				
				// Unused slots are switched off.
				for (int j = num; j < 3; j++)
				{
					SpecialDrop[j].gameObject.active = false;
				}
				
				// The award and the collected gold are credited together, under the same
				// conditions as the materials.
				if (!NetworkRequestUtils.UsingNetworkData && success) {
					DataCache.CurrentPlayerInfo.AddGold (awardGold + restGold);
				}
				
				CurTotalText.Text = DataTables.GetTextDataByID (131, language);
				CurTotalNumText.Text = DataCache.CurrentPlayerInfo.GetRealGold ().ToString ();
				StoreButtonText.Text = DataTables.GetTextDataByID (132, language);
				NextButtonText.Text = DataTables.GetTextDataByID (66, language);
				RetryButtonText.Text = DataTables.GetTextDataByID (133, language);
				
				if (!resultValue) {
						EnableBooldEffect ();
				}
		
				// The store button is hidden; retry moves to x = −150 and next to x = 150 at the
				// store button's height. The retry button is then given the WAVE_END_NEXT type
				// with parameter 2, and the next button the WAVE_END_STORE type.
				StoreButtonSp.gameObject.active = false;
				RetryButtonSp.PositionOnScreen (new Vector3 (-150,
			                                             RetryButtonSp.screenPos.y,
			                                             RetryButtonSp.screenPos.z));
				NextButtonSp.PositionOnScreen (new Vector3 (150,
				                                            StoreButtonSp.screenPos.y,
				                                            StoreButtonSp.screenPos.z));
			
				((RetryButtonText.transform.parent as Transform).GetComponent<UIButton> () as UIButton).m_buttonType = UIButton.ButtonType.WAVE_END_NEXT;
				((RetryButtonText.transform.parent as Transform).GetComponent<UIButton> () as UIButton).ButtonParam = 2;
				((NextButtonText.transform.parent as Transform).GetComponent<UIButton> () as UIButton).m_buttonType = UIButton.ButtonType.WAVE_END_STORE;
			
				// Unlock texts start empty.
				Unlock1Text.Text = string.Empty;
				Unlock2Text.Text = string.Empty;
				Unlock3Text.Text = string.Empty;
				UnlockBonusText.Text = string.Empty;
				// On a win, the highest wave advances only when this was that wave and local data
				// is in use. The unlock checks below run after that call.
				if (resultValue) {
						//Increase the wave_level
			
			if (!NetworkRequestUtils.UsingNetworkData && waveIndex == DataCache.CurrentPlayerInfo.GetWaveLevel())
						DataCache.CurrentPlayerInfo.WaveLevelUp ((int)UICharacterSelect.SelectCharacterType);
			
						System.Collections.Generic.List<string> unlockList = new System.Collections.Generic.List<string> ();
						unlockList.Clear ();
						
						// IsWeaponUnlock and IsOutfitUnlcok record new gear as a side effect and
						// return false, so their branches are empty.
						if (IsWeaponUnlock ()) {
						}
		
			
						SkillInfoData skillData = null;
						// A skill unlock fills the popup details with type 0. A facility unlock
						// found after it overwrites them with type 1, so at most one of the two
						// gets a popup.
						if (IsSkillUnlock (ref skillData) && skillData != null) {
								m_unlockType = 0;
								m_unlockIconName = skillData.m_icon;
								m_unlockNameId = skillData.m_name;
								m_unlockDescribeId = skillData.m_description;
								m_isHaveUnlockSkillOrFacilities = true;
						}
		
						if (IsOutfitUnlcok ()) {
						}
		
						GameObject obj = null;
						if (IsFacilitiesUnlock (ref obj)) {
								FacilitiesBase facilitiesBase = obj.GetComponent<FacilitiesBase>();
								if(facilitiesBase != null)
								{
									m_unlockType = 1;
									m_unlockIconName = facilitiesBase.iconName;
									m_unlockNameId = facilitiesBase.NameTextId;
									m_unlockDescribeId = facilitiesBase.DescribeTextId;
									m_isHaveUnlockSkillOrFacilities = true;
								}
						}
				
						// The mission and character popups have flags of their own and are shown
						// after the skill/facility one.
						if (IsMap3MissonUnlock ()) {
							m_isHaveUnlockRuinMission = true;
						}
					
						if (IsCharacterUnlcok ()) {
							m_isHaveUnlockExploader = true;
			}
		
						// List entry 0 goes to Unlock3Text, entry 1 to Unlock2Text and entry 2 to
						// Unlock1Text.
						for (int u = 0; u < unlockList.Count; u++) {
								switch (u) {
								case 0:
										Unlock3Text.Text = unlockList [u];
										break;
								case 1:
										Unlock2Text.Text = unlockList [u];
										break;
								case 2:
										Unlock1Text.Text = unlockList [u];
										break;
								}
						}
				}
				
				// The panel is activated and its masks stretched to the screen width plus 10 px.
				// Every element is then hidden so UpdateWaveEnd can reveal them step by step.
				m_WaveEnd.SetActive(true);
				PackedSprite maskUP = m_WaveEnd.transform.FindChild ("MaskUp").GetComponent<PackedSprite> ();
				PackedSprite maskDOWN = m_WaveEnd.transform.FindChild ("MaskDown").GetComponent<PackedSprite> ();
				maskUP.Start ();
				maskDOWN.Start ();
				maskUP.PixelSize = new Vector2 (Screen.width + 10, maskUP.ImageSize.y);
				maskDOWN.PixelSize = new Vector2 (Screen.width + 10, maskDOWN.ImageSize.y);
		
				WaveEndText.Hide (true);
				WaveAwardText.Hide (true);
				WaveAwardNumText.Hide (true);
				CollectedText.Hide (true);
				CollectedNumText.Hide (true);
				PerfectAwardText.Hide (true);
				PerfectAwardNumText.Hide (true);
				
				SpecialDropLabel.Hide (true);
				NoneLabel.Hide (true);
				
				MaterialIcon[0].Hide (true);
				MaterialNum[0].Hide (true);
				MaterialName[0].Hide (true);
				
				MaterialIcon[1].Hide (true);
				MaterialNum[1].Hide (true);
				MaterialName[1].Hide (true);
				
				MaterialIcon[2].Hide (true);
				MaterialNum[2].Hide (true);
				MaterialName[2].Hide (true);
				
				CurTotalText.Hide (true);
				CurTotalNumText.Hide (true);
				StoreButtonText.Hide (true);
				NextButtonText.Hide (true);
				RetryButtonText.Hide (true);
				Unlock1Text.Hide (true);
				Unlock2Text.Hide (true);
				Unlock3Text.Hide (true);
				UnlockBonusText.Hide(true);
				UnlockBonusIcon.Hide(true);
				
				StoreButton.Hide (true);
				NextButton.Hide (true);
				RetryButton.Hide (true);
				
				DownLight.Hide (true);
				UpLight.Hide (true);
				MiddleLight.Hide (true);
				
				// The sequence starts at step 0 after a 1 s wait; m_waveIsEnd now routes
				// LateUpdate to UpdateWaveEnd.
				m_waveEndState = 0;
				m_waveIsEnd = true;
				m_waveEndResult = resultValue;
				
				HidePauseButton(true);
				((WaveEndShopTip as SpriteText).gameObject as GameObject).active = false;
				SetWaveEndWaitTime (1.0f);
				LevelInfo.GAME_PAUSE = true;
				// Failure music plays now; win music waits for step 0. Only the first character is
				// put on idle here.
				if (LevelInfo.Active) {
						if (!resultValue) {
								AudioManager.PlayMusicOneShot (LevelInfo.Active.GetAudioSource (), WaveFailedMusic);
						}
						
						if (LevelInfo.Active.m_currentCharObjects.Count > 0) {
							AnimationManager.PlayAnimation(LevelInfo.Active.m_currentCharObjects[0].transform, Global.Animation_Idle,WrapMode.Loop);
								
								CharacterAi ai = LevelInfo.Active.m_currentCharObjects[0].GetComponent<CharacterAi>();
								if (ai)
								{
									ai.SetWalkBumpAnimWeight(Global.Animation_Walk_Bump, AnimationBlendMode.Blend);
								}
						}
				}
				
				// The kill count is saved only with local data.
				if (!NetworkRequestUtils.UsingNetworkData)
				{
					DataCache.CurrentPlayerInfo.SaveEnemyKillNum ();
				}
		}
	
		public bool CheckWaveEndWaitOk ()
		{
				// Passes once the countdown is below zero; a 0.3 s wait at 60 fps passes at about
				// the 19th frame.
				if (m_waveEndTime < 0.0f) {
						return true;
				}
		
				return false;
		}
	
		public void SetWaveEndWaitTime (float time)
		{
				m_waveEndTime = time;
		}
	
		public void UpdateWaveEndWaitTime ()
		{
				m_waveEndTime = m_waveEndTime - Time.deltaTime;
		}
	
		public void UpdateWaveEnd ()
		{
				// Endless and mission levels are updated by their own scripts; the rest is the
				// story sequence.
				if (EndlessLevel.Active != null) {
						m_endlessWaveEndScript.UpdateLevelEnd ();
						return;
				}
				
				if (MissionLevel.Active != null) {
					m_MissionWaveEndScript.UpdateLevelEnd ();
					return;
				}
				
				// Pause between revealed elements.
				float waitTimeGap = 0.3f;
				
				if (m_waveIsEnd) {
						UpdateWaveEndWaitTime ();
						switch (m_waveEndState) {
						// Step 0, after the wait: a pending unlock popup is shown first (skill or
						// facility, then character, then mission), each going to step 23 with a 2
						// s wait. With none left, the win music and the title panel start.
						case 0:
								if (CheckWaveEndWaitOk ()) {
										if (m_isHaveUnlockSkillOrFacilities) {
												InitUnlock(m_unlockType, m_unlockIconName, m_unlockNameId, m_unlockDescribeId);
												m_waveEndState = 23;
												SetWaveEndWaitTime (2.0f);
												m_isHaveUnlockSkillOrFacilities = false;
										} else if (m_isHaveUnlockExploader) {
											InitUnlockExploader();
											m_waveEndState = 23;
											SetWaveEndWaitTime (2.0f);
											m_isHaveUnlockExploader = false;
										} else if (m_isHaveUnlockRuinMission) {
											InitMissionUnlock();
											m_waveEndState = 23;
											SetWaveEndWaitTime (2.0f);
											m_isHaveUnlockRuinMission = false;
										} 
										
										else {
											if (m_waveEndResult) {
													AudioManager.PlayMusicOneShot (LevelInfo.Active.GetAudioSource (), WaveFinishedMusic);
											}
								
											WaveEndText.Hide (false);
											WaveEndPanel.BringIn ();
											m_waveEndState = 1;
											m_unlockCount = 1;
										}
								}
								break;
						// Step 1 waits for the title panel's transition, then loads a 0.3 s wait.
						case 1:
								if (!WaveEndPanel.IsTransitioning) {
										SetWaveEndWaitTime (waitTimeGap);
										m_waveEndState = 2;
								}
								break;
						// Step 2 shows the labels and lights. Steps 3 to 10 then reveal the award,
						// collected, perfect bonus and total numbers one at a time, each followed
						// by a 0.3 s wait.
						case 2:
								if (CheckWaveEndWaitOk ()) {
										WaveAwardText.Hide (false);
										CollectedText.Hide (false);
										PerfectAwardText.Hide (false);
										
										SpecialDropLabel.Hide(false);
										
										CurTotalText.Hide (false);
										
										DownLight.Hide (false);
										UpLight.Hide (false);
										MiddleLight.Hide (false);
					
										m_waveEndState = 3;
								}
								break;
						case 3:
								WaveAwardNumText.Hide (false);
								SetWaveEndWaitTime (waitTimeGap);
								m_waveEndState = 4;
								break;
						case 4:
								if (CheckWaveEndWaitOk ()) {
											m_waveEndState = 5;
								}
					
								break;
						case 5:
										CollectedNumText.Hide (false);
										SetWaveEndWaitTime (waitTimeGap);
										m_waveEndState = 6;
								break;
						case 6:
								if (CheckWaveEndWaitOk ()) {
											m_waveEndState = 7;
								}
					
								break;
						case 7:
														PerfectAwardNumText.Hide (false);
										
										SetWaveEndWaitTime (waitTimeGap);
										m_waveEndState = 8;
								break;
						case 8:
								if (CheckWaveEndWaitOk ()) {
											m_waveEndState = 9;
								}
					
								break;
						case 9:
						
										CurTotalNumText.Hide (false);
										
										SetWaveEndWaitTime (waitTimeGap);
										m_waveEndState = 10;
								break;
						case 10:
								if (CheckWaveEndWaitOk ()) {
											m_waveEndState = 11;
								}
					
								break;
						// Step 11 shows either the 'none' label or the icon, count and name of
						// each dropped material.
						case 11:
										if (Global.MaterialDrop.Count == 0)
										{
											NoneLabel.Hide(false);
										}else
										{
											for (int i = 0; i < Global.MaterialDrop.Count; i++)
											{
												MaterialIcon[i].Hide(false);
												MaterialNum[i].Hide(false);
												MaterialName[i].Hide (false);
											}
										}
										
										SetWaveEndWaitTime (waitTimeGap);
										m_waveEndState = 12;
										break;
						// Step 12 moves to step 13, which idles, and starts the achievement and
						// upgrade dialog chain; the chain or its dialogs move on to step 20.
						case 12:
										if (CheckWaveEndWaitOk ()) {
											m_waveEndState = 13;
											CheckNextStepAfterAchievement();
										}
										
										break;
						case 13:
										break;
						// Steps 14 to 19 and 22 bring in the unlock texts one at a time and slide
						// each to its row, returning to step 2 when done.
						case 14:
								if (!UnlockBonusPanel.IsTransitioning) {
										m_waveEndState = 15;
										m_unlockCount++;
								}
								break;
						case 15:
								if (Unlock3Text.Text != string.Empty) {
										Unlock3Text.Hide (false);
										Unlock3Panel.BringIn ();
										m_waveEndState = 16;
								} else {
									SetWaveEndWaitTime (waitTimeGap);
									m_waveEndState = 2;
								}
								break;
						case 16:
								if (!Unlock3Panel.IsTransitioning) {
										// x centres the text and shifts it by m_unlockFixX; y
										// moves m_unlockFixY per row from the middle. On a 960 ×
										// 640 screen with a 200-px text in row 2: x = 480 − 100 −
										// 60 = 320 and y = −(320 − 60) = −260.
										int len = (int)Unlock3Text.GetScreenWidth (Unlock3Text.Text);
										Vector3 pos = new Vector3 (Screen.width / 2 - len / 2 + m_unlockFixX, -(Screen.height / 2 + m_unlockFixY * m_unlockCount), -1);
										
										AnimateScreenPosition.Do (Unlock3Text.gameObject, EZAnimation.ANIM_MODE.To, pos, EZAnimation.GetInterpolator (EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f,
				                  null, Unlock3Text.AnimationFinish);
										Unlock3Text.m_AnimateFinish = false;
										m_waveEndState = 17;
										m_unlockCount++;
								}
								break;
						case 17:
								if (Unlock3Text.m_AnimateFinish) {
										if (Unlock2Text.Text != string.Empty) {
												Unlock2Text.Hide (false);
												Unlock2Panel.BringIn ();
												m_waveEndState = 18;
										} else {
												SetWaveEndWaitTime (waitTimeGap);
												m_waveEndState = 2;
										}
								}
								break;
						case 18:
								if (!Unlock2Panel.IsTransitioning) {
										int len = (int)Unlock3Text.GetScreenWidth (Unlock2Text.Text);
										Vector3 pos = new Vector3 (Screen.width / 2 - len / 2 + m_unlockFixX, -(Screen.height / 2 + m_unlockFixY * m_unlockCount), -1);
		
										AnimateScreenPosition.Do (Unlock2Text.gameObject, EZAnimation.ANIM_MODE.To, pos, EZAnimation.GetInterpolator (EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f,
				                  null, Unlock2Text.AnimationFinish);
										Unlock2Text.m_AnimateFinish = false;
										m_waveEndState = 19;
										m_unlockCount++;
								}
								break;
						case 19:
								if (Unlock2Text.m_AnimateFinish) {
										SetWaveEndWaitTime (waitTimeGap);
										m_waveEndState = 2;
								}
								break;
						// Step 20 waits; step 21 then shows the three buttons, plus the shop tip
						// after a loss, and ends at 100.
						case 20:
								if (CheckWaveEndWaitOk ()) {
											m_waveEndState = 21;
								}
					
								break;
						case 21:
						
						StoreButton.Hide (false);
						StoreButtonText.Hide (false);
						NextButton.Hide (false);
						NextButtonText.Hide (false);
						RetryButton.Hide (false);
						RetryButtonText.Hide (false);
					if (!m_waveEndResult)
					{
									(WaveEndShopTip.gameObject as GameObject).active = true;
							}
						m_waveEndState = 100;
					break;
					
					case 22:
								if (Unlock3Text.Text != string.Empty) {
										Unlock3Text.Hide (false);
										Unlock3Panel.BringIn ();
										m_waveEndState = 16;
								} else {
									SetWaveEndWaitTime (waitTimeGap);
									m_waveEndState = 2;
								}
								break;
					// Step 23: once the wait ends the tap hint appears. A press on input 0 hides
					// the popup and returns to step 0 for the next unlock or the panel.
					case 23:
								if (CheckWaveEndWaitOk ()) {
									if (!m_UnlockTapContinue.activeSelf)
									{
										m_UnlockTapContinue.SetActive(true);
									}
									if (GameInput.OnPressed(0))
										{
											m_waveEndState = 0;
											m_UnlockObject.SetActive(false);
										}
								}
								break;
						}
				}
		}
	

	/// <summary>
	/// Achievements waiting to be announced at wave end, in order; AddAchievedAchievements ignores
	/// duplicates.
	/// </summary>
	List<int> AchievedAchievements = new List<int>();
	public void AddAchievedAchievements(int achievement)
	{
		if (!AchievedAchievements.Contains(achievement))
		{
			AchievedAchievements.Add(achievement);
		}
	}

	bool ShowNextAchievement()
	{
		// Shows the oldest queued achievement. A gem reward uses the hard-currency icon and
		// amount, otherwise the coin reward is used; daily achievements get a suffix. Accepting
		// calls GetAchievementReward with the id, and closing calls CheckNextStepAfterAchievement.
		// The entry leaves the queue at once.
		if (AchievedAchievements.Count > 0)
		{
		WarningDialog.Active.ShowWarningDialogType2(DataTables.GetTextDataByID(847, Global.LanguageType),
		WarningDialog.IconType.Currency, AchievementManager.AchievementRewardsGems[AchievedAchievements[0]] > 0 ? "Hard_6" : "Soft_6", 
		AchievementManager.AchievementRewardsGems[AchievedAchievements[0]] > 0 ? AchievementManager.AchievementRewardsGems[AchievedAchievements[0]].ToString() : AchievementManager.AchievementRewardsCoins[AchievedAchievements[0]].ToString(),
		AchievementManager.IsDailyAchievement((AchievementManager.Achievement)AchievedAchievements[0]) ? 
		AchievementManager.GetAchievementIdString((AchievementManager.Achievement)AchievedAchievements[0]) + "("+ DataTables.GetTextDataByID(939, TextDataEnum.INVALID) + ")" :
		AchievementManager.GetAchievementIdString((AchievementManager.Achievement)AchievedAchievements[0]),
		AchievementManager.GetAchievementDescription((AchievementManager.Achievement)AchievedAchievements[0]),
		 this,
		"GetAchievementReward", AchievedAchievements[0].ToString(),
		"CheckNextStepAfterAchievement");
		AchievedAchievements.RemoveAt(0);
		return true;
		}
		return false;
	}
	
	void GetAchievementReward(string buttonParam)
	{
		// buttonParam is the achievement id written by ShowNextAchievement.
		int achievement = int.Parse(buttonParam);
		// With server data, the reward is claimed by request and applied in
		// GetAchievementRewardDone. Locally it is granted only if the achievement is marked
		// achieved: coins and gems are added, reward status and time recorded, and the dialog
		// closed.
		if (NetworkRequestUtils.UsingNetworkData)
		{
			NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_GetAchievementReward, new NetworkRequestUtils.HttpResponse(GetAchievementRewardDone), new string[] { DataCache.CurrentUuid, achievement.ToString() });
		}else
		{
			if (DataCache.CurrentPlayerInfo.m_achievementStatus[achievement])
			{
				DataCache.CurrentPlayerInfo.SetAchievementRewardStatus(achievement, true);
				DataCache.CurrentPlayerInfo.SetAchievementAchieveTime(achievement, Global.GetServerTime());
				DataCache.CurrentPlayerInfo.AddGold(AchievementManager.AchievementRewardsCoins[achievement]);
				DataCache.CurrentPlayerInfo.AddSilicon(AchievementManager.AchievementRewardsGems[achievement]);
				WarningDialog.Active.HideWarningDialog();
			}
		}
	}
	
	void GetAchievementRewardDone(bool done, string param, Dictionary<string, string> parameters)
	{
		// Only a successful, non-empty response is parsed as JSON and applied to the player info.
		if (done && !string.IsNullOrEmpty(param))
		{
			LitJson.JsonData result = LitJson.JsonMapper.ToObject(param);
			NetworkRequestUtils.Active.SetPlayerInfoFromJson(result);
			WarningDialog.Active.HideWarningDialog();
		}
	}
	void CheckNextStepAfterAchievement()
	{
		// Called after step 12 and as each dialog's close action. Achievements come one per call,
		// then one upgrade recommendation; when neither remains, the buttons step (20) begins.
		if (!ShowNextAchievement() && !ShowRecommandUpgrade())
		{
			m_waveEndState = 20;
		}
	}

	bool ShowFirstPayNotice()
	{
		// Offered only on waves 3 and 7, once per wave, while the first-silicon achievement is not
		// yet reached. Accepting opens the shop at the bank tab.
		if (!DataCache.CurrentPlayerInfo.m_achievementStatus[(int)AchievementManager.Achievement.FIRST_GET_SILICON])
		{
			if (Global.SelectedWave == 3 || Global.SelectedWave == 7)
			{
			if (!DataCache.CurrentPlayerInfo.GetFirstPayFlag(Global.SelectedWave))
			{
	WarningDialog.Active.ShowWarningDialogType2(DataTables.GetTextDataByID(846, Global.LanguageType),
		WarningDialog.IconType.Currency, "Soft_6", AchievementManager.AchievementRewardsCoins[(int)AchievementManager.Achievement.FIRST_GET_SILICON].ToString(),
		DataTables.GetTextDataByID(481, Global.LanguageType), DataTables.GetTextDataByID(554, Global.LanguageType),
		 this,
		"HideDialogAndLoadShopScene", string.Empty,
		"CheckNextStepAfterAchievement");
		loadShopState = UIShop.TapState.BANK;
		DataCache.CurrentPlayerInfo.SetFirstPayFlag(Global.SelectedWave);
		return true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Shop tab that LoadShopScene opens.
	/// </summary>
	UIShop.TapState loadShopState = UIShop.TapState.WEAPON;
	bool ShowRecommandUpgrade()
	{
		// No recommendation when the ending is due, after isJustWin on any wave but 5 and 10, or
		// on waves 5 and 10 unless they were newly reached.
		if (Ending.NeedShowEnding())
		{
		return false;
		}
		
		if (Global.isJustWin && Global.SelectedWave != 5 && Global.SelectedWave != 10)
		{
			return false;
		}
		
		if (Global.SelectedWave == 5 && !newWave)
		{
			return false;
		}
		
		if (Global.SelectedWave == 10 && !newWave)
		{
			return false;
		}
		
		if (LevelInfo.Active.m_myActor)
		{
			// Equipment slots are checked from Weapon upward. The first whose next upgrade level
			// the player can pay for in gold, silicon and material (material id 0 means none
			// needed) gets the dialog. Accepting goes to the shop and closing goes straight to the
			// buttons.
			for (Actor.EquipEnum i = Actor.EquipEnum.Weapon; i < Actor.EquipEnum.Max; i++)
			{
				Equipment equip = LevelInfo.Active.m_myActor.GetEquip(i);
				if (equip)
				{
				
					UpgradableEquipmentData data = null;
					UpgradableEquipmentData nextData = null;
					int dataID = 0;
					WarningDialog.IconType iconType = WarningDialog.IconType.GunnerWeapon;
					
					if (i == Actor.EquipEnum.Weapon)
					{
										
					dataID = DataCache.CurrentPlayerInfo.GetWeaponUpgradableLevelId(LevelInfo.Active.m_myActor.m_characterType, equip.gameObject.name);
					data = DataTables.GetUpgradableWeaponData(dataID);
					
					if (data != null) { nextData = DataTables.GetUpgradableWeaponData(data.m_nextDataId); }
					
					if (LevelInfo.Active.m_myActor.m_characterType == Global.CharIndex.Gunner)
					{
					iconType = WarningDialog.IconType.GunnerWeapon;
					}else if (LevelInfo.Active.m_myActor.m_characterType == Global.CharIndex.Explode)
					{
					iconType = WarningDialog.IconType.ExplodeWeapon;
					}
					
					}else
					{
					dataID = DataCache.CurrentPlayerInfo.GetOutfitUpgradableLevelId(LevelInfo.Active.m_myActor.m_characterType, equip.gameObject.name);
					data = DataTables.GetUpgradableOutfitData(dataID);
					
					if (data != null) { nextData = DataTables.GetUpgradableOutfitData(data.m_nextDataId); }
					
					if (LevelInfo.Active.m_myActor.m_characterType == Global.CharIndex.Gunner)
					{
					iconType = WarningDialog.IconType.GunnerArmor;
					}else if (LevelInfo.Active.m_myActor.m_characterType == Global.CharIndex.Explode)
					{
					iconType = WarningDialog.IconType.ExplodeArmor;
					}
					}
					
					if (nextData != null && nextData.m_softCurrency <= DataCache.CurrentPlayerInfo.GetRealGold()
						&& nextData.m_hardCurrency <= DataCache.CurrentPlayerInfo.GetRealSilicon())
					{
					
					if (nextData.m_materialId == 0 || nextData.m_materialCount <= DataCache.CurrentPlayerInfo.GetUpgradeMaterial(nextData.m_materialId))
					{	
					WarningDialog.Active.ShowWarningDialogType2(DataTables.GetTextDataByID(848, Global.LanguageType),
					iconType, nextData.m_icon, "0", DataTables.GetTextDataByID(nextData.m_name, Global.LanguageType),
					string.Format(DataTables.GetTextDataByID(851, Global.LanguageType), DataTables.GetTextDataByID(nextData.m_name, Global.LanguageType)),
					 this,
					"HideDialogAndLoadShopScene", string.Empty,
					"SkepToShowButton");
					
					// Non-weapon slots set the tab to WEAPON; a weapon slot keeps the tab already
					// chosen.
					if (i > Actor.EquipEnum.Weapon)
					{
						loadShopState = UIShop.TapState.WEAPON;
					}
					return true;
					}
					}
				}
			}
		}
		return false;
	}
	
	void HideDialogAndLoadShopScene()
	{
	WarningDialog.Active.HideWarningDialog(false);
	// The shop scene is loaded 0.1 s after the dialog closes.
	this.Invoke("LoadShopScene", 0.1f);
	}
	
	void LoadShopScene()
	{
	Global.LoadScene(Global.ShopSceneName, loadShopState);
	}
	
	void SkepToShowButton()
	{
	// Close action of the upgrade dialog: moves straight to the buttons step.
	m_waveEndState = 20;
	}

	
	public bool IsSkillUnlock (ref SkillInfoData data)
	{
			// Looks for a skill whose unlock level equals the player's wave level, only on a newly
			// reached wave. The first match is equipped when local data is in use, marked new for
			// the selected character, and returned.
			int level = DataCache.CurrentPlayerInfo.GetWaveLevel ();
	
			System.Collections.Generic.List<string> LIST_SKILL = DataCache.m_stringSkill;
			for (int i = 0; i < LIST_SKILL.Count; i++) {
					SkillInfoData skilldata = DataTables.GetSkillInfo (LIST_SKILL [i]);
					if (skilldata != null) {
							if (skilldata.m_unlockLevel == level && newWave) {
									data = skilldata;
									
									if (!NetworkRequestUtils.UsingNetworkData)
									{
										DataCache.CurrentPlayerInfo.AddEquippedSkill(LIST_SKILL[i]);
									}
									DataCache.CurrentPlayerInfo.AddNewSkill(UICharacterSelect.SelectCharacterType, (short)skilldata.m_type);
									return true;
							}
					}
			}
	
			return false;
	
	}

	public bool IsMap3MissonUnlock()
	{
		int level = DataCache.CurrentPlayerInfo.GetWaveLevel ();
		bool ret = false;
		// Each Global.MissionData row holds an unlock wave and a text id. On the first row
		// matching both the wave level and the selected wave, the first '#' in the text is
		// replaced by the 1-based row number, so row 0 gives '1'.
		for (int i = 0;i<Global.MissionData.GetLength(0);i++)
		{
			int unlockWaveLevel = Global.MissionData[i,0];
			if ((level == unlockWaveLevel) && (level == Global.SelectedWave))
			{
				int MissionTextId = Global.MissionData[i,1];
				m_unlockRuinMissionText = DataTables.GetTextDataByID(MissionTextId, Global.LanguageType);
				int position = m_unlockRuinMissionText.IndexOf("#");
				if (position > -1)
				{
				m_unlockRuinMissionText = m_unlockRuinMissionText.Substring(0, position) + (i + 1) + m_unlockRuinMissionText.Substring(position + 1);
				}
				ret = true;
				return ret;
			}
		}
		return ret;
	}

	public bool IsFacilitiesUnlock (ref GameObject perfab)
	{
			
			int level = DataCache.CurrentPlayerInfo.GetWaveLevel ();
			if(FacilitiesManager.Active != null)
			{
				// Scans every facility type except MEDI_KIT. The first whose unlock level equals
				// the wave level on a new wave is recorded (with local data) and marked new for
				// the Gunner character.
				for(int i = 0; i < (int)FacilitiesManager.Facilities.MAX_NUM; i++ )
				{
					if ( i == (int)FacilitiesManager.Facilities.MEDI_KIT )
						continue;
					GameObject fPerfab = FacilitiesManager.Active.GetFacilitiesPerfab(i);
					
					if (fPerfab)
					{
					FacilitiesBase fb = fPerfab.GetComponent<FacilitiesBase>();
					
						if(fb != null && fb.unlockLevel == level && newWave) {
							perfab = fPerfab;
							if (!NetworkRequestUtils.UsingNetworkData)
							{
							DataCache.CurrentPlayerInfo.AddFacilitiesPosType((int)fb.m_type);
							}
							DataCache.CurrentPlayerInfo.AddNewFacilities(Global.CharIndex.Gunner, (short)fb.m_type);
							return true;
						}
					}
				}
			}
			return false;
	}
	
	public bool IsWeaponUnlock ()
	{
			int level = DataCache.CurrentPlayerInfo.GetWaveLevel ();
			System.Collections.Generic.List<string> LIST_WEAPON = DataCache.m_stringWeapon[(int)UICharacterSelect.SelectCharacterType];
	
			// Marks as new every weapon of the selected character whose level-1 data unlocks at
			// the current wave level, provided that wave is the selected one. Returns false in
			// every case.
			for (int i = 0; i < LIST_WEAPON.Count; i++) {
					string prefabName = LIST_WEAPON[i];
					short prefabIndex = DataCache.GetPrefabIndexFromStr(prefabName); 
					UpgradableEquipmentData data = null;
					data = DataTables.GetUpgradableWeaponData (prefabIndex, 1, 1);
						
					if (data != null) {
							if (data.m_unlockLevel == level && level == Global.SelectedWave) {
									DataCache.CurrentPlayerInfo.AddNewWeapon(UICharacterSelect.SelectCharacterType, prefabName);
							}
					}
			}
	
			return false;
		}
	
	public bool IsOutfitUnlcok ()
	{
			int level = DataCache.CurrentPlayerInfo.GetWaveLevel ();
	
			int selChar = (int)UICharacterSelect.SelectCharacterType;
			
			// Same as IsWeaponUnlock, over the selected character's three armor lists.
			for (int j = 0; j < 3; j++) {
					for (int i = 0; i < DataCache.m_stringArmor[selChar,j].Count; i++) {
							
							string prefabName = DataCache.m_stringArmor[selChar,j][i];
							short prefabIndex = DataCache.GetPrefabIndexFromStr(prefabName);
							UpgradableEquipmentData data = null;
							data = DataTables.GetUpgradableOutfitData(prefabIndex, 1, 1);
							
							if (data != null) {
								
									if (data.m_unlockLevel == level && level == Global.SelectedWave) {
											DataCache.CurrentPlayerInfo.AddNewOutfit(UICharacterSelect.SelectCharacterType, prefabName);
									}
							}
					}
			}
			return false;
	}
	
	public bool IsCharacterUnlcok()
	{
					int level = DataCache.CurrentPlayerInfo.GetWaveLevel ();
					
					// True once: at the set unlock level, on that selected wave, when the
					// character is not yet selectable; it then becomes selectable.
					if (level == Global.EXPLODE_UNLOCK_LEVEL && level == Global.SelectedWave && !DataCache.CurrentPlayerInfo.IsCanSelectExpload())
					{
						DataCache.CurrentPlayerInfo.SetCanSelectExpload(true);
						return true;
					}
					
					return false;
	}

	public bool IsGotWalnutrium (ref int num)
	{
			int level = DataCache.CurrentPlayerInfo.GetWaveLevel ();
			// Uses the wave level minus one. A bonus is given once per level, tracked by the bonus
			// level, and only on that selected wave: 3 at level 1, 5 at level 5, and 2 at each
			// multiple of 5 from 10 to 50. Wave level 11 with selected wave 10 and bonus level 5
			// gives 2 and records 10.
			--level;
			int bonusLevel = DataCache.CurrentPlayerInfo.GetBonusWalnutriumLevel ();
			bool ret = false;
			num = 0;
			if (bonusLevel < level && level == Global.SelectedWave) {
					switch (level) {
					case 1:
							ret = true;
							num = 3;
							DataCache.CurrentPlayerInfo.SetBonusWalnutriumLevel (level);
							break;
					case 5:
							ret = true;
							num = 5;
							DataCache.CurrentPlayerInfo.SetBonusWalnutriumLevel (level);
							break;
					case 10:
					case 15:
					case 20:
					case 25:
					case 30:
					case 35:
					case 40:
					case 45:
					case 50:
							ret = true;
							num = 2;
							DataCache.CurrentPlayerInfo.SetBonusWalnutriumLevel (level);
							break;
					}
			}
			return ret;
	}
	
	public void ShowRate ()
	{
			// Hides the intro and end panels before showing the rate prompt, whose Explode and
			// Gunner children must exist.
			m_startWave.SetActive(false);
			m_WaveEnd.SetActive(false);
			GameObject rate = Resources.Load ("UI/GameUI/RateApp") as GameObject;
			GameObject rateObject = (GameObject)(GameObject.Instantiate (rate));
			GameObject explode = rateObject.transform.FindChild ("Explode").gameObject;
			GameObject gunner = rateObject.transform.FindChild ("Gunner").gameObject;
	}
	
	public void ShowLevelPackage ()
	{
			m_startWave.SetActive(false);
			m_WaveEnd.SetActive(false);
	
			GameObject levelPerfab = Resources.Load ("UI/GameUI/LevelPackage") as GameObject;
			// Instantiated only when the prefab loads.
			if (levelPerfab) {
					GameObject.Instantiate (levelPerfab);
			}
	}
	
	public void ShowFacebookPost ()
	{
			m_startWave.SetActive(false);
			m_WaveEnd.SetActive(false);
			GameObject fbPerfab = Resources.Load ("UI/GameUI/FacebookPost") as GameObject;
			if (fbPerfab) {
					GameObject.Instantiate (fbPerfab);
			}
	}
	
		public void PlayNvidiaEffect (string aniName)
	{
	}
		
		void OnApplicationFocus(bool pause)
	{
		// Same as OnApplicationPause: gaining or losing focus outside the editors pauses the game.
		if( Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor )
		{
				PauseGame();
	
				if( Global.IsNetWork && NetworkLevelLoad.ACTIVE != null )
				{
						NetworkLevelLoad.ACTIVE.CallGamePause();
				}
		}
	}
	
	public void UpdateHalfPriceTime ()
	{
			// Frame time collects in UIShop.m_accumDeltaTime. At 1 s or more the whole amount is
			// taken off the half-price time and the sum restarts at 0, so 0.6 + 0.5 reports 1.1.
			UIShop.m_accumDeltaTime += Time.deltaTime;
	
			if (UIShop.m_accumDeltaTime >= 1f) {
					DataCache.CurrentPlayerInfo.ReduceHalfPriceTime (UIShop.SelectCharacterType, UIShop.m_accumDeltaTime);
					UIShop.m_accumDeltaTime = 0;
			}
	}
	
	private IEnumerator ActiveGameForAD()
	{
		// Runs only while AdActiveGame is 0. The URL is Global.ActiveGameUrl with '~' replaced by
		// the device MAC address. An exact match of the response text with the expected literal
		// sets AdActiveGame to 1, so later runs skip the request.
		if(DataCache.CurrentPlayerInfo != null && DataCache.CurrentPlayerInfo.AdActiveGame == 0)
		{
			string url = Global.ActiveGameUrl.Replace("~",Global.GetMacAddress());
			WWW httpRequest = new WWW(url);
			
			Debug.Log(url);
			yield return httpRequest;
			if(httpRequest.isDone)
			{
				Debug.Log("ActiveGameForAD:"+url+"Text:"+httpRequest.text);
				if(httpRequest.text != null && httpRequest.text == "{\"c\":0}<br/>")
				{
					DataCache.CurrentPlayerInfo.AdActiveGame = 1;
					Debug.Log("Save Ok!");
				}
			}
		}
	}		
}
