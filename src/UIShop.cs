/*
 * Runs the shop screen's startup and its per-frame loop, as one part of a partial MonoBehaviour.
 * Start locks UI input and prepares duel, exchange, cached data and equipment replace info.
 * LateUpdate then calls InitCharacter and ShopInit every frame until both the character and the
 * shop are marked initialized; ShopInit waits for DataCache.m_dataLoadReady before running Init.
 * After that, LateUpdate runs the update helpers each frame, some of them only on certain frame
 * counts. It then shows at most one reward or promotion popup per frame, and only while the shop
 * guide and any warning dialog are idle. Init does its work only while the static Active is null
 * and sets Active to this instance at the end.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using LitJson;

public partial class UIShop : MonoBehaviour
{
    private const float m_networkSearchTime = 8f;

    private const float m_connectingTime = 10f;

    public UIPanel m_TopRightCornerPanel;
    public GameObject m_BeginBgPerfab;
    public GameObject m_levelInfoObj;
    public Camera m_bgCamera;

    /// <summary>
    /// One entry per slot, four in all. Init resets each entry to zero before any panel setup runs.
    /// </summary>
    private int[] m_playAnimationStats = new int[4] {
        0, 0, 0, 0
    };

    private int m_ShopPanleScrollistWidth;

    private const int m_ShopPanelScrollListItemWidth = 174;

    private const int m_EquipmentItemWidth = 360;

    private GameObject m_BeginBg;

    private bool m_hasInitCharacter;

    private List<UIPanel> m_curSelectPanels = new List<UIPanel>();

    private Vector3 m_lastPressPos;

    private GameObject m_selectCharacter;

    private GameObject m_selectCharacterCopy;

    private Vector3 m_selectCharacterStarPos;

    private Vector3 m_selectCharacterEndPos;

    public GameObject m_freeGemPrefab;
    private GameObject m_freeGem;
    public GameObject m_globalFreeAdBg;
    public GameObject m_hkAdBg;
    /// <summary>
    /// Set by ShopInit once the data is ready. From then on, ShopInit returns at once and
    /// LateUpdate switches to its normal per-frame path.
    /// </summary>
    private bool m_hasInit = false;

    public GameObject m_dummy;

    private bool m_RotateCharacter;

    public Camera m_ViewScrennCamara;

    public GameObject m_MoneyAndADI;

    private SpriteText m_energyNum;
    private SpriteText m_goldNum;
    private SpriteText m_siliconNum;

    public GameObject m_PanelButtons;

    public GameObject m_buttonListGameObjct;

    public GameObject m_TapNameText;

    TapState m_curTap = TapState.NONE;

    public GameObject m_shopPageTitleText;

    /// <summary>
    /// On screens 600 pixels tall or shorter, ShopInit hides the large title and points
    /// m_shopPageTitleText at this object. Later writes to the title therefore land on the small
    /// variant.
    /// </summary>
    public GameObject m_shopPageTitleSmallText;

    public GameObject m_WaveText;

    private UIPanel m_buttonListPanel;

    private UIScrollList m_buttonList;

    private GameObject m_BankButton;

    private GameObject m_SkillButton;

    private GameObject m_TurretButton;

    private GameObject m_WeaponButton;

    private GameObject m_TapNameBg;

    private string m_TapNameAniIn = "TabNameIn";

    private string m_TapNameAniOut = "TabNameOut";

    private string m_TapNameBgAniOut = "TabNameBGOut";

    public UIPanel m_characterPanel;
    public UIPanel m_WeaponPanel;
    public UIPanel m_ShopPanel;
    public UIPanel m_bankPanel;
    public UIPanel m_skillPanel;
    public UIPanel m_facilityPanel;
    public UIPanel m_switchPanel;


    public GameObject m_BGBoard;

    bool m_IsNeedPlayPanelAnim;

    bool m_IsNeedCheckTapAnim;

    public MapSelectState m_MapSelectState;

    private StartButtonState m_StartButtonState;

    // CharacterSwitch
    public GameObject m_CharacterSwitch;
    public GameObject m_CharacterLevelUp;
    private UIPanel m_CharacterLevelUpPanel;
    private UIPanel m_CharacterSwitchPanel;
    private UIButton m_CharacterLevelUpButton;
    private SpriteText m_CharacterLevelUpMoneyText;
    private SpriteText m_CharacterLevelUpUpgradText;
    private SpriteText m_CharacterLevelUpMaxText;
    private PackedSprite m_CharacterLevelUpMoneyIcon;
    private SpriteText m_CharacterLevelText;

    // Bank
    private GameObject m_bankIconCollect;
    private UIScrollList m_bankScroll;
    public GameObject m_bankExchangeSubMenu;
    private SpriteText m_bankExchangeSubMenuLeftNum;
    private SpriteText m_bankExchangeSubMenuRightNum;
    private Vector3 m_bankExchangeSubMenuLightStarV;
    private Vector3 m_bankExchangeSubMenuLightEndV;
    private int m_bankExchangeNum = 0;
    private PackedSprite m_CurSubMenuBgLight;
    private Vector3 m_CurSubMenuBgLightStartV;
    private Vector3 m_CurSubMenuBgLightEndV;
    public GameObject m_bankLoading;
    public GameObject m_IapReslut;

    // Weapon
    public GameObject m_equipmentPreveiwSubmenu;
    public GameObject m_equipmentUpgradeSubmenu;
    private GameObject m_materialCollect;
    private GameObject m_weaponCollect;
    private GameObject m_weaponTypeIconCollect;
    private UIScrollList m_weaponScroll;
    private SpriteText m_weaponLevelText;
    private SpriteText m_weaponAtkText;
    private SpriteText m_weaponMoneyText;
    private SpriteText m_weaponMaxText;
    private SpriteText m_weaponUpgradText;
    private PackedSprite m_weaponArrow;
    private PackedSprite m_weaponIconMoney;
    private bool m_isNeedAttack = false;
    private Vector3 m_weaponPrevieSubMenuLightStarV;
    private Vector3 m_weaponPrevieSubMenuLightEndV;
    private string m_curPreviewWeaponName;
    public GameObject m_bestBuySubmenu;
    public GameObject m_paySubmenu;
    public GameObject m_payPromptSubmenu;
    public GameObject m_outfitesSubmenu;
    private GameObject m_outfitsIconGameobject;
    private UIScrollList m_outfitsScroll;
    private GameObject m_outfitsCollect;
    private string m_curEquipOutfitsName;
    private string m_curPreviewOutfitsName;
    // Facilities
    private UIScrollList m_facilitiesScroll;
    private GameObject m_facilitiesIconCollect;
    public GameObject m_facilitiesManger;
    public GameObject m_facilitiesSubMenu;

    // Skill
    public GameObject m_skillSubMenu;
    private GameObject m_skillButtonPanel;
    private GameObject m_skillCollect;
    private UIScrollList m_skillScroll;

    public SubMenuStatus m_subMenuStatus = SubMenuStatus.NONE;
    public GameObject m_selectSkill;
    public GameObject m_selectFacilities;
    public GameObject m_SM_EquipFacilities;
    public GameObject m_EquipBG;

    private UIPanel m_selectSkillPanel;
    private UIScrollList m_selectSkillScrollListUp;
    private UIScrollList m_selectMissionScrollList;
    private UIScrollList m_selectSkillScrollListDown;

    private int m_CurSelectSkillIndex = 0;

    private int m_CurSelectFacilitiesIndex;

    /// <summary>
    /// Filled by AutoAddSkillAndFacilities with skill keys. Which keys go in depends on the
    /// tutorial flag and on whether skills were auto-added before.
    /// </summary>
    private List<string> m_selectSkillNameListUp = new List<string>();

    private UIPanel m_selectFacilitiesPanel;
    private UIScrollList m_selectFacilitiesScrollList;

    private List<GameObject> m_selectPosList;

    public string m_lastInputName = string.Empty;
    /// <summary>
    /// These defaults are what the name, password and search fields hold until the player enters
    /// something.
    /// </summary>
    private string m_lastPasswordName = "1234";

    private string m_lastSearchName = "Player";

    private bool isFacilitiesUnlock = false;

    public SimpleSprite m_menuBG;
    private Color m_menuBGColor;

    public GameObject nextGroupButton;
    public GameObject returnGroupButton;
    public GameObject moreGamesButton;
    public GameObject startGroupButton;

    public GameObject m_SubMenuMask;
    public GameObject m_LoadingObj;

    public GameObject m_IapConfirmSubMenu;

    public GameObject m_skillSlotUnlockSubMenu;

    public GameObject m_MultiPlayer_Host;
    public GameObject m_MultiPlayer_Search;
    public GameObject m_SinglePlayer_Difficulty;
    public GameObject m_SelectMap;
    public GameObject m_duelItem;
    public GameObject m_duelItemBig;
    public GameObject m_exchangeItem;
    public GameObject m_exchangeItemBig;
    public GameObject m_MissionSelectMap;

    private UIButton m_lastPressButton;

    /// <summary>
    /// Static, so it outlives this component. Init overwrites it from
    /// UICharacterSelect.SelectCharacterType before InitTopRight reads it to choose which attribute
    /// block to hide.
    /// </summary>
    public static Global.CharIndex SelectCharacterType = Global.CharIndex.Gunner;

    public static int SELECT_MISSION_INDEX = 0;

    /// <summary>
    /// Points to the initialized shop. Because Init does its setup only while this is null, a
    /// second shop instance that reaches Init while the first is still referenced skips every setup
    /// step.
    /// </summary>
    public static UIShop Active = null;

    private AnimateScreenPosition m_SelectMapDesAni;

    private bool m_IsMissionSingle = true;

    public PanelGroupState NextState = PanelGroupState.GROUP_SHOP;
    public GameObject m_SM_MultiPlayerMessage;
    public GameObject m_SM_Naming;
    public GameObject m_SM_LanNaming;
    public GameObject m_SM_Password;
    public GameObject m_SM_SearchPlayer;
    public GameObject m_SM_GoToMainMenu;

    private GameObject m_networkPlayerTempObject;

    private MultiState m_MultiState;

    private MultiType m_MultiType = MultiType.NONE;

    private float m_equipOutfitsTime = 0;

    private float m_equipWeaponfitsTime = 0;

    private float m_equipCoolDownTime = 0.5f;

    private float m_networkSearchTimer;

    private SelectEquipType m_SelectEquipType;

    private SelectEquipType m_LastSelectWeaponType;

    private PanelGroupState m_panelGroupState;

    /// <summary>
    /// Both angles start at 150 degrees, so the selected angle begins equal to the default one.
    /// </summary>
    private float m_characterDefaultAngles = 150f;

    private float m_characterSelectAngles = 150f;

    private float m_characterSelectDragMove;

    public GameObject m_shopGuideManager;
    private GameObject m_shopGuideObject;

    public GameObject m_quieGameSubmenu;
    private GameObject m_quieGameSubmenuObj;

    public GameObject m_unlockMapSubmenu;
    private GameObject m_unlockMapSubmenuObj;

    private int m_currentBankTabIndex;
    private int m_mapIndex;
    private bool m_hasRequestDuelPlayerInfo;
    public GameObject m_panelDuel;
    public GameObject m_panelDuelBig;
    private int m_myRanking;
    public GameObject m_panelExchange;
    private bool m_switchPanelScaleFlag;
    private bool m_skillPanelScaleFlag;
    private bool m_facilityPanelScaleFlag;
    private bool isShowingMaterialInfo;
    private SpriteText PanelUpgradingAttributeText;
    public Material GirlWeaponMaterial;
    public Material GirlArmorMaterial;
    public Material ExplodeWeaponMaterial;
    public Material ExplodeArmorMaterial;
    public GameObject m_equipmentInfo;
    private bool m_equipmentInfoScaleFlag;
    public GameObject m_equipmentNewInfo;
    private bool m_equipmentNewInfoScaleFlag;
    public GameObject m_equipmentDecorationUp;
    public GameObject m_equipmentDecorationBelow;
    private float m_equipmentReplaceInfoIconTimer;
    private float m_connectingTimer;
    public bool BattleStartIgnore;
    private bool IsServerRemove;
    private int m_lastSelectServer;
    private bool m_needUpdateHostWaiting;
    private SpriteText m_UpdateHostWaitingText;
    private float m_lastUpdateHostWaitingTime;
    private bool m_isJoinPassWord;
    private bool m_isSearchName;
    private LANBroadcastService m_lanBS;
    private string m_lastEffectPassword;
    private string connectIP;
    private string connectGUID;
    private string connectPassword;
    private int connectPort;
    private string m_iapConfirmItemId;
    private string m_iapConfirmItemStr;
    public UIPanel m_characterAttributePanel;
    private bool m_characterAttributePanelFlag;

    private BankButtonType m_curSelectBankButtonType = BankButtonType.NONE;
    private List<Ping> m_searchPlayerPingList = new List<Ping>();
    private bool m_firstStar = true;

    private Vector3 SpillingInitPos = default(Vector3);
    private Vector3 BulletHole1InitPos = default(Vector3);
    private Vector3 BulletHole2InitPos = default(Vector3);
    private Vector3 BulletHole3InitPos = default(Vector3);

    private List<DuelPlayerInfo> m_duelPlayerInfos = new List<DuelPlayerInfo>();
    private List<GameObject> exchangeMaterialList = new List<GameObject>();

    /// <summary>
    /// Wave paging starts at wave 1; each page covers WAVE_COUNT_PER_PAGE waves, so the first page
    /// covers waves 1 to 10.
    /// </summary>
    private int m_currentPageStartWaveIndex = 1;
    private int m_currentPageSelectWaveIndex = 1;
    private int WAVE_COUNT_PER_PAGE = 10;

    public List<GameObject> m_equipmentReplaceInfoIconPos = new List<GameObject>();
    private List<GameObject> m_equipmentReplaceInfoIcons = new List<GameObject>();
    private List<string> m_equipmentReplaceInfoIconName = new List<string>();
    private float m_equipmentReplaceInfoIconInteval = 0.1f;
    private List<Vector3> m_equipmentReplaceInfoIconTargetStartSize = new List<Vector3>();
    private List<Vector3> m_equipmentReplaceInfoIconTargetStartPosition = new List<Vector3>();
    private List<Vector3> m_equipmentReplaceInfoIconTargetEndSize = new List<Vector3>();
    private List<Vector3> m_equipmentReplaceInfoIconTargetEndPosition = new List<Vector3>();
    /// <summary>
    /// Starts at -1, which is below every valid list index.
    /// </summary>
    private int m_equipmentReplaceInfoIconLastIndex = -1;
    private List<string> m_currentReplaceEquipments = new List<string>();

    public static int MAX_EXCHANGE_NUM = 99999;

    public static Color MenuColorYellow = new Color(1f, 0.77f, 0f, 1f);
    public static Color MenuColorRed = new Color(0.8117f, 0f, 0f, 1f);
    public static Color MenuColorWhite = new Color(0.8235f, 0.8235f, 0.8235f, 1f);
    /// <summary>
    /// The values are red 1, green 0, blue 0, as written.
    /// </summary>
    public static Color MenuColorGray = new Color(1f, 0f, 0f, 1f);
    public static Color MenuColorLightBlue = new Color(0.3922f, 0.7843f, 1f, 1f);

    /// <summary>
    /// Filled by InitBlueDescription, keyed by each blueprint string.
    /// </summary>
    public Dictionary<string, string> m_blueDescription = new Dictionary<string, string>();

    public static int SingleDiffLeve = 0;
    public static int MultiDiffLeve = 0;

    /// <summary>
    /// Static and sized by BankButtonType.MAX_NUM, so each bank button type up to MAX_NUM has one
    /// slot. m_hasInitBankList sits beside it to record whether the slots have been filled.
    /// </summary>
    public static BankStruct[] m_bankList = new BankStruct[(int)BankButtonType.MAX_NUM];
    public static bool m_hasInitBankList = false;
    public static float m_accumDeltaTime = 0f;

    /// <summary>
    /// Locks UI input first, then prepares duel, exchange, cached data and replace info. The rest
    /// of the shop setup waits for ShopInit, which LateUpdate retries each frame until the data is
    /// ready.
    /// </summary>
    void Start()
    {
        UIManager.instance.LockInput();
        InitDuel();
        InitExchange();
        DataCache.Active.InitData();
        InitEquipmentReplaceInfo();
    }

    void ShopInit()
    {
        // Guards against repeating setup, because LateUpdate keeps calling this method for as long
        // as InitCharacter has not finished.
        if (m_hasInit)
        {
            return;
        }

        // While the cached data is not ready, this returns without setting m_hasInit, so the next
        // LateUpdate tries again.
        if (!DataCache.m_dataLoadReady)
        {
            return;
        }

        // The flag is set before Init runs. A later call returns at once, even while Init's other
        // work is still in the same frame.
        m_hasInit = true;
        Init();
        PurchaseManager.LoadStore();

        if (m_hkAdBg)
            m_hkAdBg.SetActive(false);
        if (m_globalFreeAdBg)
            m_globalFreeAdBg.transform.FindChild("Pro_Icon").gameObject.SetActive(false);

        // The guide manager is created only when no guide object exists yet. A repeat call
        // therefore does not spawn a second guide.
        if (m_shopGuideManager && m_shopGuideObject == null)
        {
            m_shopGuideObject = (GameObject)Instantiate(m_shopGuideManager);
        }

        // Resources.Load returns null for a missing asset, and the as-cast then leaves
        // m_materialCollect null.
        m_materialCollect = Instantiate(Resources.Load("UI/SHOP/Icon_Material")) as GameObject;

        // For example, a height of 600 uses the small title and hides the large one, while a
        // height of 601 keeps the large title and hides the small one.
        if (Screen.height <= 600)
        {
            m_shopPageTitleText.SetActive(false);
            m_shopPageTitleText = m_shopPageTitleSmallText;
        }
        else
        {
            m_shopPageTitleSmallText.SetActive(false);
        }
        
		// uc sdk
		UcSdkAgent.GetInstance().ShowFloatButton();
    }
    
    void Pause(string s)
    {
    }

    public void OnApplicationPause(bool pause)
    {
    }
    
    // uc sdk
    public void OnExit()
    {
        UcSdkAgent.GetInstance().HideFloatButton();
    }
    
    private void LateUpdate()
    {

        // Either flag being false sends control back through both setup calls. ShopInit's own
        // guard keeps shop setup from repeating while InitCharacter is still finishing.
        if (!m_hasInitCharacter||!m_hasInit)
        {
            InitCharacter(); 
            ShopInit();
        }
        else
        {
            //////////Android Back Button ////////
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape is the key the Android back button sends in Unity.
                HandleEscapeButton(false);
            }
            UpdateCharacter();
            UpdatePanelAniamtion();
            UpdateDebug();
            UpdateNetworkSearch();
            UpdateSubMenuBgLigt();

            UpdateAttack();
            UpdatePanelGroup();
            UpdateCoolDown();

            UpdateSearchListPing();
            UpdateHostWaitingText();

            UpdateEquipmentReplaceInfoIcon();

            // These updates are throttled by frame count. Frame 600 runs all four, since 600 is a
            // multiple of 200, 60 and 10, while frame 30 runs only the bank tab update.
            if (Time.frameCount % 200 == 0)
            {
                UpdateText();
            }

            if (Time.frameCount % 60 == 0)
            {
                UpdateNewPrice();
            }            

            if (Time.frameCount % 10 == 0)
            {
                UpdateBankTab();
            }

            if (Time.frameCount % 200 == 0)
            {
                UpgradeButtonListBadge();
            }
    
            // to control pop window queue
            Boolean showShopGuide = UpdateShopGuide();
            // The shop guide comes first. Reward and promotion popups are considered only when the
            // guide is not showing and no warning dialog is visible, so popups queue up across
            // frames instead of overlapping.
            if (false == showShopGuide)
            {
                if (WarningDialog.Active == null || WarningDialog.Active.IsShowing == false)
                {
                    // A ranking with no gold or gem bonus is neither shown nor cleared here, and
                    // the checks fall through to the promotion chain.
                    if (Global.lastWeekRanking > 0)
                    {
                        if (Global.lastWeekBonusGold > 0 || Global.lastWeekBonusGem > 0)
                        {
                            // The three lists are parallel, each item adding an icon, a name and a
                            // quantity together. For example, gold 500 and gem 0 give one entry in
                            // each list: Currency, Soft_6, "500".
                            List<WarningDialog.IconType> iconTypes = new List<WarningDialog.IconType>();
                            if (Global.lastWeekBonusGold > 0) iconTypes.Add(WarningDialog.IconType.Currency);
                            if (Global.lastWeekBonusGem > 0) iconTypes.Add(WarningDialog.IconType.Currency);

                            List<string> names = new List<string>();
                            if (Global.lastWeekBonusGold > 0) names.Add("Soft_6");
                            if (Global.lastWeekBonusGem > 0) names.Add("Hard_6");

                            List<string> quantity = new List<string>();
                            if (Global.lastWeekBonusGold > 0) quantity.Add(Global.lastWeekBonusGold.ToString());
                            if (Global.lastWeekBonusGem > 0) quantity.Add(Global.lastWeekBonusGem.ToString());

                            WarningDialog.Active.ShowWarningDialogType2(DataTables.GetTextDataByID(847), iconTypes, names, quantity,
                                DataTables.GetTextDataByID(923), string.Format(DataTables.GetTextDataByID(924), Global.lastWeekRanking),
                                this, string.Empty, "JoystickBackToMenu", string.Empty);

                            // The ranking and bonuses are cleared right after showing, so this
                            // dialog appears once. The return ends the frame before any other
                            // popup can show.
                            Global.lastWeekRanking = 0;
                            Global.lastWeekBonusGold = 0;
                            Global.lastWeekBonusGem = 0;
                            return;
                        }
                    }

                    // Clearing m_showPromote means only one of the two promotion dialogs in this
                    // chain can show until the flag is set again.
                    if (Global.HasFreeGacha() && Global.m_showPromote)
                    {
                        Global.m_showPromote = false;
                        List<int> freeGachaTypes = Global.GetFreeGacha();

                        List<WarningDialog.IconType> iconTypes = new List<WarningDialog.IconType>();
                        List<string> names = new List<string>();
                        List<string> quantity = new List<string>();
                        // The caption uses the highest free gacha type found, offset by 1007. For
                        // example, types [0, 2] give names Package_1 and Package_3 and caption
                        // text 1009. The empty quantities keep the three lists the same length.
                        int captionTextId = 1007;
                        for (int i = 0; i < freeGachaTypes.Count; ++i)
                        {
                            iconTypes.Add(WarningDialog.IconType.Currency);
                            names.Add("Package_" + (freeGachaTypes[i] + 1));
                            quantity.Add(string.Empty);
                            if (captionTextId < freeGachaTypes[i] + 1007)
                                captionTextId = freeGachaTypes[i] + 1007;
                        }
                        WarningDialog.Active.ShowWarningDialogType2(DataTables.GetTextDataByID(1037), iconTypes, names, quantity, string.Empty,
                            DataTables.GetTextDataByID(1038) + " " + DataTables.GetTextDataByID(captionTextId), this, "HideWarningAndTapBank", "0", string.Empty);
                    }
                    else if (!DataCache.CurrentPlayerInfo.m_hasBoughtSoft1 && Global.m_showPromote)
                    {
                        Global.m_showPromote = false;
                        // The soft currency offer shows the first entries of the price and count
                        // arrays. Its callback opens the bank with parameter "2".
                        WarningDialog.Active.ShowWarningDialogType2(DataTables.GetTextDataByID(846), WarningDialog.IconType.Currency, "Soft_6", PurchaseManager.CoinNumber[0].ToString(), DataTables.GetTextDataByID(945),
                            string.Format(DataTables.GetTextDataByID(944), PurchaseManager.CoinPrice[0], PurchaseManager.CoinNumber[0]), this, "HideWarningAndTapBank", "2", "JoystickBackToMenu");
                    }
                    else if (Global.currentGift != null && Global.currentGift.Count > Global.currentGiftShowIndex)
                    {
                        JsonData data = Global.currentGift[Global.currentGiftShowIndex];
                        string title = data["title"].ToString();
                        string subtitle = data["subtitle"].ToString();
                        string description = data["description"].ToString();
                        // int.Parse throws if these fields do not hold whole numbers. That would
                        // stop this LateUpdate before currentGiftShowIndex advances.
                        int type = int.Parse(data["type"].ToString());
                        int subId = int.Parse(data["subId"].ToString());
                        int count = int.Parse(data["count"].ToString());

                        WarningDialog.IconType iconType = WarningDialog.IconType.Currency;
                        string icon = string.Empty;
                        // Types 1 to 3 map to fixed currency icons and type 4 to a material icon
                        // looked up by subId. Any other type keeps the Currency icon type with an
                        // empty icon name.
                        switch (type)
                        {
                            case 1:
                                iconType = WarningDialog.IconType.Currency;
                                icon = "Soft_6";
                                break;
                            case 2:
                                iconType = WarningDialog.IconType.Currency;
                                icon = "Hard_6";
                                break;
                            case 3:
                                iconType = WarningDialog.IconType.Currency;
                                icon = "Energy";
                                break;
                            case 4:
                                iconType = WarningDialog.IconType.Material;
                                icon = DataTables.GetUpgradableMaterialIcon(subId);
                                break;
                            default: break;
                        }
                        WarningDialog.Active.ShowWarningDialogType2(title, iconType, icon, count.ToString(), subtitle,
                            description, this, string.Empty, string.Empty, string.Empty);

                        Global.currentGiftShowIndex++;
                    }
                    else if (Global.ShopInitDuelCredit > 0)    // new player enter shop
                    {
                        // Map index 1 is set before StarGroupShopToMap runs, and NextState sends
                        // the panel group on from skills to the map. The credit is then cleared,
                        // so this redirect happens once.
                        m_mapIndex = 1;
                        StarGroupShopToMap();
                        NextState = PanelGroupState.GROUP_SKILL_TO_MAP;
                        // The message shows the credit amount in green; 5 is passed as its last
                        // argument.
                        WarningMessage.Active.ShowMessage(string.Format(DataTables.GetTextDataByID(1025), Global.ShopInitDuelCredit), Color.green, 5);
                        Global.ShopInitDuelCredit = 0;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The warning dialogs in LateUpdate name this method as their callback, passing "0" or "2".
    /// The dialog is hidden first, and the parameter then goes to TapBank.
    /// </summary>
    void HideWarningAndTapBank(string param)
    {
        WarningDialog.Active.HideWarningDialog();
        TapBank(param);
    }
    
    private void Init()
    {
        // Setup runs only when no shop is active yet. Active is set last, so a failure partway
        // through leaves it null and a later call could run the setup again.
        if (Active == null)
        {
            m_CurSubMenuBgLight = null;

            // The character type must be copied here, before InitTopRight reads it.
            SelectCharacterType = UICharacterSelect.SelectCharacterType;
            DataCache.CurrentPlayerInfo.SetSelectCharacterType(SelectCharacterType);

            m_hasInitCharacter = false;
            m_RotateCharacter = false;
            if (m_BeginBgPerfab)
            {
                m_BeginBg = (GameObject)Instantiate(m_BeginBgPerfab);
            }
            for (int i = 0; i < m_playAnimationStats.Length; i++)
            {
                m_playAnimationStats[i] = 0;
            }
            // Auto-adding skills and facilities comes before any panel or list is built. Those
            // later steps can then see the skills and facilities already added for this run.
            AutoAddSkillAndFacilities();
            InitLevelInfo();
            InitMoneyPanelPerfab();
            InitPanels();
            InitTopRight();
            InitButtonList();
            InitOther();
            InitQuitGameSubMenu();
            InitBankListStruct();
            InitMultiPlayerUI();
            InitBlueDescription();
            UpdateMapSelect();
            CheckFacilitiesUnlock();
            InitWave();
            UpdateText();

            // The initial tab comes from Global.ShopInitState. Any other state leaves the tab that
            // the earlier setup produced.
            if (Global.ShopInitState == TapState.WEAPON)
            {
                TapWeapon();
            }
            else if (Global.ShopInitState == TapState.BANK)
            {
                TapBank();
            }
            else if (Global.ShopInitState == TapState.SKILLS)
            {
                TapSkill();
            }
            else if (Global.ShopInitState == TapState.FACILITIES)
            {
                TapFacilites();
            }

            Active = this;
        }
    }

    /// <summary>
    /// Chooses which skills and facilities to add for this run. The tutorial adds every currently
    /// unlocked skill. Later visits add skills that are both unlocked and currently unlocked. The
    /// first visit after setup adds only skills with a use countdown above zero, then sets
    /// m_hasAutoAddSkillOnce and saves, so the next visit takes the second path.
    /// </summary>
    private void AutoAddSkillAndFacilities()
    {
        if (Global.m_isTutorial)
        {
            for (int i = 0; i < DataTables.m_skillPool.Count; i++)
            {
                if (DataCache.CurrentPlayerInfo.IsSkillCurrentlyUnlocked(i))
                {
                    DataCache.CurrentPlayerInfo.AddSkillEachRun(i);
                }
            }
            for (int j = 0; j < DataTables.m_skillPool.Count; j++)
            {
                // In the tutorial, the key list gets every pool skill except indices 13 and 14,
                // whether or not that skill was added above.
                if (j != 13 && j != 14)
                {
                    m_selectSkillNameListUp.Add(DataTables.m_skillPool[j].m_key);
                }
            }
        }
        else if (DataCache.CurrentPlayerInfo.m_hasAutoAddSkillOnce)
        {
            for (int k = 0; k < DataTables.m_skillPool.Count; k++)
            {
                if (DataCache.CurrentPlayerInfo.IsSkillUnlocked(k) && DataCache.CurrentPlayerInfo.IsSkillCurrentlyUnlocked(k))
                {
                    DataCache.CurrentPlayerInfo.AddSkillEachRun(k);
                    m_selectSkillNameListUp.Add(DataTables.m_skillPool[k].m_key);
                }
            }
        }
        else
        {
            for (int l = 0; l < DataCache.CurrentPlayerInfo.m_playerSkills.Length; l++)
            {
                if (DataCache.CurrentPlayerInfo.m_playerSkills[l].useCountdown > 0)
                {
                    // The skill's stored index, not the loop position, picks both the skill to add
                    // and the pool entry whose key is listed.
                    DataCache.CurrentPlayerInfo.AddSkillEachRun(DataCache.CurrentPlayerInfo.m_playerSkills[l].index);
                    m_selectSkillNameListUp.Add(DataTables.m_skillPool[DataCache.CurrentPlayerInfo.m_playerSkills[l].index].m_key);
                }
            }
            DataCache.CurrentPlayerInfo.m_hasAutoAddSkillOnce = true;
            DataCache.CurrentPlayerInfo.Save();
        }
        // For each unlocked skill index, this adds the skill when any of its adaptable equipment
        // is in the auto-equipping armor or weapon list. The break stops after the first match, so
        // this loop adds each skill at most once, though the skill may already have been added
        // above.
        for (int m = 0; m < Global.AdaptableSkillForEquipments.Length; m++)
        {
            if (DataCache.CurrentPlayerInfo.IsSkillUnlocked(m))
            {
                for (int n = 0; n < Global.AdaptableSkillForEquipments[m].Length; n++)
                {
                    if (Global.AutoEquipingArmorList.Contains(DataTables.GetIndexForEquipment(Global.m_armorListFull, Global.AdaptableSkillForEquipments[m][n])))
                    {
                        DataCache.CurrentPlayerInfo.AddSkillEachRun(m);
                        break;
                    }
                    if (Global.AutoEquipingWeaponList.Contains(DataTables.GetIndexForEquipment(Global.m_weaponListFull, Global.AdaptableSkillForEquipments[m][n])))
                    {
                        DataCache.CurrentPlayerInfo.AddSkillEachRun(m);
                        break;
                    }
                }
            }
        }
        // Facilities follow the same first-time rule. Once the flag is set, unlocked and currently
        // unlocked facilities are added and the method returns early; otherwise only facilities
        // with a use countdown above zero are added, and the flag is set and saved.
        if (DataCache.CurrentPlayerInfo.m_hasAutoAddFacilityOnce)
        {
            for (int facilityIndex = 0; facilityIndex < DataTables.m_facilitiesPool.Count; facilityIndex++)
            {
                if (DataCache.CurrentPlayerInfo.IsFacilityUnlocked(facilityIndex) && DataCache.CurrentPlayerInfo.IsFacilityCurrentlyUnlocked(facilityIndex))
                {
                    DataCache.CurrentPlayerInfo.AddFacilityEachRun(facilityIndex);
                }
            }
            return;
        }
        for (int i = 0; i < DataCache.CurrentPlayerInfo.m_playerFacilities.Length; i++)
        {
            if (DataCache.CurrentPlayerInfo.m_playerFacilities[i].useCountdown > 0)
            {
                DataCache.CurrentPlayerInfo.AddFacilityEachRun(DataCache.CurrentPlayerInfo.m_playerFacilities[i].index);
            }
        }
        DataCache.CurrentPlayerInfo.m_hasAutoAddFacilityOnce = true;
        DataCache.CurrentPlayerInfo.Save();
    }

    /// <summary>
    /// Builds one description per blueprint by putting its unlock level in place of the first '#'
    /// in text 437. For example, the template "Level #" with level 5 becomes "Level 5". A template
    /// with no '#' is stored unchanged, and a repeated blueprint string keeps the last value
    /// written.
    /// </summary>
    private void InitBlueDescription()
    {
        for (int i = 0; i < Global.BlueprintString.Length; ++i)
        {
            string blueString = Global.BlueprintString[i];
            string attemptString = DataTables.GetTextDataByID(437);
            int index = attemptString.IndexOf("#");
            if (index > -1)
            {
                // Global.BlueprintUnlockLevel must have at least as many entries as
                // Global.BlueprintString, since both are read with the same index.
                attemptString = attemptString.Substring(0, index) + Global.BlueprintUnlockLevel[i] + attemptString.Substring(index + 1);
            }
            m_blueDescription[blueString] = attemptString;
        }
    }

    private void InitOther()
    {
        // The original colour is saved before anything can change it, so it can be restored later.
        m_menuBGColor = m_menuBG.Color;
        SimpleSprite bg = m_menuBG.GetComponent<SimpleSprite>();
        // The background is sized to the full screen width and one pixel taller than the screen
        // height.
        bg.PixelSize = new Vector2(Screen.width, Screen.height + 1);
        m_CharacterSwitch.SetActive(false);

        UpdateTopRightCorner();
    }

    private void InitTopRight()
    {
        // Hides the attribute block that belongs to the other character: Gunner hides
        // AttributeStallone and Explode hides AttributeStatham. Any other character type hides
        // neither block.
        if (SelectCharacterType == Global.CharIndex.Gunner)
        {
            m_TopRightCornerPanel.transform.FindChild("AttributeStallone").gameObject.SetActive(false);
        }
        else if (SelectCharacterType == Global.CharIndex.Explode)
        {
            m_TopRightCornerPanel.transform.FindChild("AttributeStatham").gameObject.SetActive(false);
        }

        m_TopRightCornerPanel.transform.FindChild("AttributeLabel").GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(1033) + DataTables.GetTextDataByID(1043);
        // All child elements are scaled to fit the screen with a factor of 1.6 before the panel
        // transitions in.
        Global.ScaleAllLeavesToFitScreen(m_TopRightCornerPanel.transform, 1.6f);
        m_TopRightCornerPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
    }

    /// <summary>
    /// Adds up the reward counts for both argument values and shows the badge with that total. For
    /// example, 2 and 1 show "3", while a total of zero hides both the badge and its text.
    /// </summary>
    public void UpdateTopRightCorner()
    {
        int count = AchievementManager.CountRewardNumber(true) + AchievementManager.CountRewardNumber(false);
        
        if (count > 0)
        {
            m_TopRightCornerPanel.transform.FindChild("AchievementNotification").gameObject.SetActive(true);
            m_TopRightCornerPanel.transform.FindChild("AchievementNotificationText").gameObject.SetActive(true);
            m_TopRightCornerPanel.transform.FindChild("AchievementNotificationText").GetComponent<SpriteText>().Text = count.ToString();
        }
        else
        {
            m_TopRightCornerPanel.transform.FindChild("AchievementNotification").gameObject.SetActive(false);
            m_TopRightCornerPanel.transform.FindChild("AchievementNotificationText").gameObject.SetActive(false);
        }
    }
}
