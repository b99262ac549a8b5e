/*
 * Runs the shop tutorial one step at a time: each step shows a text dialog, sometimes with a
 * pointer, and accepts a press to close it after a short delay. StartShopGuide opens a step and
 * arms m_actionTimer, Update counts it down, shows the dismiss prompt when it expires and then
 * calls EndShopGuide on input. EndShopGuide hides the step, records finished steps in the player's
 * guide status, reports them to the tutorial URL, and may chain into the next step. The static
 * Active instance and its Index are the shared state that keeps two steps from showing at once.
 */
using UnityEngine;

public class ShopGuideManager : MonoBehaviour
{
    #region 枚举
    /// <summary>
    /// Values index the player's guide status array and are sent to the server as numbers, so
    /// reordering them changes what stored progress means; for example WeaponUpgrade is 3 and
    /// WeaponBounsAttck is 9. ShopGuide_Step_Num comes after the last step, so it equals 12, the
    /// step count.
    /// </summary>
    public enum ShopGuideIndex
    {
        ShopGuide_Invalid = -1,
        ShopGuide_General,
        ShopGuide_Tabs,
        ShopGuide_CharacterUpgrade,
        ShopGuide_WeaponUpgrade,
        ShopGuide_WeaponSystem,
        ShopGuide_Bank,
        ShopGuide_Outfit,
        ShopGuide_Skill,
        ShopGuide_Facilities,
        ShopGuide_WeaponBounsAttck,
        ShopGuide_BlueprintHalfPrice,
        ShopGuide_Component,

        ShopGuide_Step_Num,
    }
    #endregion

    #region 属性
    /// <summary>
    /// ShopGuide_Invalid means no step is showing, which is exactly what IsActive tests.
    /// </summary>
    private ShopGuideIndex m_index = ShopGuideIndex.ShopGuide_Invalid;
    public ShopGuideIndex Index
    {
        get { return m_index; }
        set { m_index = value; }
    }
    #endregion

    /// <summary>
    /// IsActive reads this static instance rather than the one it is called on.
    /// </summary>
    public static ShopGuideManager Active = null;

    /// <summary>
    /// The inspector value is replaced by Global.LanguageType in Start, and every dialog text
    /// lookup uses it.
    /// </summary>
    public TextDataEnum LanguageType = TextDataEnum.ENGLISH;
    /// <summary>
    /// Seconds a step stays up before the dismiss prompt appears and input can end it; at 0 the
    /// prompt never shows, and below 0 the exact zero test in Update never passes, so no press ends
    /// the step.
    /// </summary>
    public float m_actionTime = 1.5f;
    private float m_actionTimer = 0;

    //prefab
    public GameObject m_dialog;
    public GameObject m_dialogAndroid;
    private GameObject m_dialogObject;
    public GameObject m_dialogSmall;
    public GameObject m_dialogSmallAndroid;
    private GameObject m_dialogSmallObject;
    public GameObject m_dialogDismiss;
    public GameObject m_dialogDismissAndroid;
    private GameObject m_dialogDismissObject;

    public GameObject m_pointerTabs;
    public GameObject m_pointerTabsAndroid;
    private GameObject m_pointerTabsObject;
    public GameObject m_pointerCharacter;
    public GameObject m_pointerCharacterAndroid;
    private GameObject m_pointerCharacterObject;
    public GameObject m_pointerNewWeapon;
    public GameObject m_pointerNewWeaponAndroid;
    private GameObject m_pointerNewWeaponObject;
    public GameObject m_pointerWeaponUpgrade;
    public GameObject m_pointerWeaponUpgradeAndroid;
    private GameObject m_pointerWeaponUpgradeObject;
    public GameObject m_pointerWeaponBounsAttck;
    private GameObject m_pointerWeaponBounsAttckObject;
    //outfits
    public GameObject m_pointerOutfits;
    private GameObject m_pointerOutfitsObject;
    // Use this for initialization
    void Start()
    {
        LanguageType = Global.LanguageType;
        Active = this;
        StartShopGuide(ShopGuideIndex.ShopGuide_General);
    }

    void OnDestroy()
    {
        // After destruction, IsActive reports false on any instance, so a new step can start.
        Active = null;
    }

    public bool IsActive()
    {
        return Active ? Active.Index != ShopGuideIndex.ShopGuide_Invalid : false;
    }

    /// <summary>
    /// 显示新手教程
    /// </summary>
    /// <param name="sgi"></param>
    public void StartShopGuide(ShopGuideIndex sgi)
    {
        // A finished step is skipped by its status flag, except BlueprintHalfPrice, which can show
        // every time. A step is also refused while another is up, so a chained start only works
        // once Index has been reset.
        if (DataCache.CurrentPlayerInfo.m_shopGuideStatus[(int)sgi] && sgi != ShopGuideIndex.ShopGuide_BlueprintHalfPrice) return;
        if (IsActive()) return;
        if (UIManager.instance)
        {
            // Hands the foreground UI layer to UIManager's special check while the step is up;
            // EndShopGuide unsets it.
            UIManager.instance.SetSpecialCheckLayer(Global.UIFG_Layer);
        }

        GameObject prefabDialog = m_dialog;
        GameObject prefabDialogSmall = m_dialogSmall;

        GameObject prefabPointerTabs = m_pointerTabs;
        GameObject prefabPointerCharacter = m_pointerCharacter;
        GameObject prefabPointerNewWeapon = m_pointerNewWeapon;
        GameObject prefabPointerWeaponUpgrade = m_pointerWeaponUpgrade;

        // General uses the large dialog and every other step the small one; Tabs,
        // CharacterUpgrade, WeaponSystem, WeaponBounsAttck, WeaponUpgrade and Outfit also show a
        // pointer, and the bonus-attack pointer is moved to the shop's right border.
        switch (sgi)
        {
            case ShopGuideIndex.ShopGuide_General:
                EnableDialog(DataTables.GetTextDataByID(179, LanguageType), prefabDialog, ref m_dialogObject);
                break;
            case ShopGuideIndex.ShopGuide_Tabs:
                EnableDialog(DataTables.GetTextDataByID(180, LanguageType), prefabDialogSmall, ref m_dialogSmallObject);
                EnablePointer(prefabPointerTabs, ref m_pointerTabsObject);
                break;
            case ShopGuideIndex.ShopGuide_CharacterUpgrade:
                EnableDialog(DataTables.GetTextDataByID(181, LanguageType), prefabDialogSmall, ref m_dialogSmallObject);
                EnablePointer(prefabPointerCharacter, ref m_pointerCharacterObject);
                break;
            case ShopGuideIndex.ShopGuide_WeaponSystem:
                EnableDialog(DataTables.GetTextDataByID(182, LanguageType), prefabDialogSmall, ref m_dialogSmallObject);
                EnablePointer(prefabPointerNewWeapon, ref m_pointerNewWeaponObject);
                break;
            case ShopGuideIndex.ShopGuide_WeaponBounsAttck:
                EnableDialog(DataTables.GetTextDataByID(294, LanguageType), prefabDialogSmall, ref m_dialogSmallObject);
                EnablePointer(m_pointerWeaponBounsAttck, ref m_pointerWeaponBounsAttckObject);
                PointWeaponBounsAttckPos( m_pointerWeaponBounsAttckObject);
                break;
            case ShopGuideIndex.ShopGuide_WeaponUpgrade:
                EnableDialog(DataTables.GetTextDataByID(183, LanguageType), prefabDialogSmall, ref m_dialogSmallObject);
                EnablePointer(prefabPointerWeaponUpgrade, ref m_pointerWeaponUpgradeObject);
                break;
            case ShopGuideIndex.ShopGuide_Bank:
                EnableDialog(DataTables.GetTextDataByID(189, LanguageType), prefabDialogSmall, ref m_dialogSmallObject);
                break;
            case ShopGuideIndex.ShopGuide_Outfit:
                EnableDialog(DataTables.GetTextDataByID(190, LanguageType), prefabDialogSmall, ref m_dialogSmallObject);
                EnablePointer(m_pointerOutfits, ref m_pointerOutfitsObject);
                break;
            case ShopGuideIndex.ShopGuide_Skill:
                EnableDialog(DataTables.GetTextDataByID(191, LanguageType), prefabDialogSmall, ref m_dialogSmallObject);
                break;
            case ShopGuideIndex.ShopGuide_Facilities:
                EnableDialog(DataTables.GetTextDataByID(192, LanguageType), prefabDialogSmall, ref m_dialogSmallObject);
                break;
            case ShopGuideIndex.ShopGuide_BlueprintHalfPrice:
                EnableDialog(DataTables.GetTextDataByID(469, LanguageType), prefabDialogSmall, ref m_dialogSmallObject);
                break;
            case ShopGuideIndex.ShopGuide_Component:
                EnableDialog(DataTables.GetTextDataByID(569, LanguageType), prefabDialogSmall, ref m_dialogSmallObject);
                break;

        }

        // Arming the timer here keeps both Update and EndShopGuide from closing the step during
        // its first m_actionTime seconds.
        m_actionTimer = m_actionTime;
        Index = sgi;
    }
    /// <summary>
    /// 结束新手教程
    /// </summary>
    /// <param name="sgi"></param>
    public void EndShopGuide(ShopGuideIndex sgi)
    {
        // Ignores a call for a step that is not current, or one still inside its delay.
        if (Index != sgi || m_actionTimer > 0)
            return;

        if (UIManager.instance)
        {
            UIManager.instance.UnSetSpecialCheckLayer();
        }
        // Cleared before the switch because the chained StartShopGuide calls below return early
        // while IsActive is true.
        Index = ShopGuideIndex.ShopGuide_Invalid;
        switch (sgi)
        {
            // General stores no flag of its own and chains into Tabs; its flag is set when Tabs
            // ends.
            case ShopGuideIndex.ShopGuide_General:
                DisableDialog(ref m_dialogObject);
                DisableDialog(ref m_dialogDismissObject);
                StartShopGuide(ShopGuideIndex.ShopGuide_Tabs);
                break;
            case ShopGuideIndex.ShopGuide_Tabs:
                DisableDialog(ref m_dialogSmallObject);
                DisableDialog(ref m_dialogDismissObject);
                DisablePointer(ref m_pointerTabsObject);

                // Marks General, Tabs and CharacterUpgrade (0 to 2) done together and sends them
                // as one pipe-joined list: i=0 gives "0", i=1 gives "0|1", i=2 gives "0|1|2".
                string trutorial = string.Empty;
                for (int i = 0; i <= 2; i++)
                {
                    if (!string.IsNullOrEmpty(trutorial))
                    {
                        trutorial += "|";
                    }
                    DataCache.CurrentPlayerInfo.SetShopGuideStatus(i, true);
                    trutorial += i;               
                }
                NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_Tutorial, null,
                    new string[] { DataCache.CurrentUuid, "1", trutorial });
             
                break;
            // Only hides visuals, because flag 2 was already stored when Tabs ended.
            case ShopGuideIndex.ShopGuide_CharacterUpgrade:
                DisableDialog(ref m_dialogSmallObject);
                DisableDialog(ref m_dialogDismissObject);
                DisablePointer(ref m_pointerCharacterObject);
                break;
            // WeaponSystem chains to WeaponUpgrade, which chains to WeaponBounsAttck; none of the
            // three stores a flag until the last one ends.
            case ShopGuideIndex.ShopGuide_WeaponSystem:
                DisableDialog(ref m_dialogSmallObject);
                DisableDialog(ref m_dialogDismissObject);
                DisablePointer(ref m_pointerNewWeaponObject);
                StartShopGuide(ShopGuideIndex.ShopGuide_WeaponUpgrade);
                break;
            case ShopGuideIndex.ShopGuide_WeaponUpgrade:
                DisableDialog(ref m_dialogSmallObject);
                DisableDialog(ref m_dialogDismissObject);
                DisablePointer(ref m_pointerWeaponUpgradeObject);
                StartShopGuide(ShopGuideIndex.ShopGuide_WeaponBounsAttck);
                break;
            case ShopGuideIndex.ShopGuide_WeaponBounsAttck:
                DisableDialog(ref m_dialogSmallObject);
                DisableDialog(ref m_dialogDismissObject);
                DisablePointer(ref m_pointerWeaponBounsAttckObject);
                // Stores WeaponUpgrade (3), WeaponBounsAttck (9) and WeaponSystem (4) together and
                // sends them as "3|9|4".
                DataCache.CurrentPlayerInfo.SetShopGuideStatus(3, true);
                DataCache.CurrentPlayerInfo.SetShopGuideStatus(9, true);
                DataCache.CurrentPlayerInfo.SetShopGuideStatus(4, true);
                string tut = string.Empty + 3;
                tut += "|" + 9;
                tut += "|" + 4;
                NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_Tutorial, null,
                    new string[] { DataCache.CurrentUuid, "1", tut});
                break;
            // These steps have no pointer, and each stores and sends only its own index, for
            // example Bank sends "5".
            case ShopGuideIndex.ShopGuide_Bank:
            case ShopGuideIndex.ShopGuide_Skill:
            case ShopGuideIndex.ShopGuide_Facilities:
            case ShopGuideIndex.ShopGuide_Component:
                DisableDialog(ref m_dialogSmallObject);
                DisableDialog(ref m_dialogDismissObject);
                DataCache.CurrentPlayerInfo.SetShopGuideStatus((int)sgi, true);
                NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_Tutorial, null,
                    new string[] { DataCache.CurrentUuid, "1", ((int)sgi).ToString() });
                break;
            // Same as the steps above plus hiding the outfit pointer; it sends "6".
            case ShopGuideIndex.ShopGuide_Outfit:
                DisableDialog(ref m_dialogSmallObject);
                DisableDialog(ref m_dialogDismissObject);
                DisablePointer(ref m_pointerOutfitsObject);
                DataCache.CurrentPlayerInfo.SetShopGuideStatus((int)sgi, true);
                NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_Tutorial, null,
                    new string[] { DataCache.CurrentUuid, "1", ((int)sgi).ToString() });
                break;
            // Writes its flag as false and sends nothing; StartShopGuide ignores this flag anyway,
            // so the step can show again later.
            case ShopGuideIndex.ShopGuide_BlueprintHalfPrice:
                DisableDialog(ref m_dialogSmallObject);
                DisableDialog(ref m_dialogDismissObject);
                DataCache.CurrentPlayerInfo.SetShopGuideStatus(10, false);
                break;
            default:
                break;
        }
    }
    // Update is called once per frame
    void Update()
    {
        if (!IsActive()) return;

        bool bstart = false;
        // bstart is true only on the frame the countdown crosses zero, so the dismiss prompt (text
        // 140) is created once per step; with 1.5 s at 60 frames per second that is about frame
        // 90.
        if (m_actionTimer > 0)
        {
            m_actionTimer -= Time.deltaTime;
            if (m_actionTimer <= 0)
            {
                m_actionTimer = 0;
                bstart = true;
            }
        }

        switch (Index)
        {
            case ShopGuideIndex.ShopGuide_General:
            case ShopGuideIndex.ShopGuide_Tabs:
            case ShopGuideIndex.ShopGuide_CharacterUpgrade:
            case ShopGuideIndex.ShopGuide_WeaponUpgrade:
            case ShopGuideIndex.ShopGuide_WeaponSystem:
            case ShopGuideIndex.ShopGuide_Bank:
            case ShopGuideIndex.ShopGuide_Outfit:
            case ShopGuideIndex.ShopGuide_Skill:
            case ShopGuideIndex.ShopGuide_Facilities:
            case ShopGuideIndex.ShopGuide_WeaponBounsAttck:
            case ShopGuideIndex.ShopGuide_BlueprintHalfPrice:
            case ShopGuideIndex.ShopGuide_Component:
                if (bstart)
                    EnableDialog(DataTables.GetTextDataByID(140, LanguageType), m_dialogDismiss,
                         ref m_dialogDismissObject);

                // Input is read only after the delay, and a press on input 0 or 1 ends whichever
                // step is current.
                if (m_actionTimer == 0)
                {
                    if (GameInput.OnPressed(0) || GameInput.OnPressed(1))
                    {
                        EndShopGuide(Index);
                    }
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Instantiates a fresh copy whenever prefab is set, overwriting obj; with a null prefab it
    /// reuses obj if present. The object needs a child named String with a SpriteText, whose text
    /// is set and whose scale is multiplied by Global's fit-screen factors for 1.5.
    /// </summary>
    private void EnableDialog(string text, GameObject prefab, ref GameObject obj)
    {
        if (prefab)
            obj = (GameObject)Instantiate(prefab);
        if (obj)
        {
            obj.SetActiveRecursively(true);
            SpriteText ss = obj.transform.FindChild("String").GetComponent<SpriteText>();
            ss.Text = text;
            ss.transform.localScale = new Vector3(
                ss.transform.localScale.x * Global.GetScaleXForFitScreen(1.5f),
                ss.transform.localScale.y * Global.GetScaleYForFitScreen(1.5f),
                ss.transform.localScale.z);
        }
    }

    /// <summary>
    /// Only deactivates, so obj keeps its reference, and a null obj does nothing.
    /// </summary>
    private void DisableDialog(ref GameObject obj)
    {
        if (obj)
            obj.SetActiveRecursively(false);
    }

    /// <summary>
    /// Unlike EnableDialog, this instantiates only when obj is empty, so each pointer is created
    /// once and reactivated afterwards.
    /// </summary>
    private void EnablePointer(GameObject prefab, ref GameObject obj)
    {
        if (prefab && !obj)
            obj = (GameObject)Instantiate(prefab);
        if (obj)
        {
            obj.SetActiveRecursively(true);
        }
    }
    private void DisablePointer(ref GameObject obj)
    {
        if (obj)
            obj.SetActiveRecursively(false);
    }

    /// <summary>
    /// Needs an open UIShop and a child named ShopGuidePointerCharacter with an EZScreenPlacement;
    /// it keeps the screen y and z and replaces x with the shop's right border.
    /// </summary>
    private void PointWeaponBounsAttckPos( GameObject obj)
    {
        if (UIShop.Active&& obj)
        {
            EZScreenPlacement screenPlacem = obj.transform.Find("ShopGuidePointerCharacter").
                GetComponent<EZScreenPlacement>();
            if (screenPlacem)
            {
                Vector3 targetPos = screenPlacem.screenPos;
                targetPos.x = UIShop.Active.GetRightBorder();
                screenPlacem.PositionOnScreen(targetPos);
            }
        }
    }
}
