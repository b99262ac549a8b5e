/*
 * Shows a modal warning dialog in two layouts and hides it again through one instance, created on
 * first use, that survives scene loads. Type1 shows a message; Type2 shows a title, name,
 * description and a centred grid of icons whose sprites are copied from icon-sheet prefabs loaded
 * on first need. Both show paths bind the main button to the caller's method or to
 * HideWarningDialog, store a target and a back-to-menu method name, and mark UIShop's submenu
 * status. HideWarningDialog dismisses the panel, clears that status, destroys the icons and may
 * invoke the stored method. The show and hide animation helpers keep IsShowing and UIManager's
 * special check layer in step with the panel transition.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 警告訊息元件，使用時請參考範例UI/Global/WarningDialog
/// </summary>
public class WarningDialog : MonoBehaviour {
    /// <summary>
    /// Each value indexes IconCollect; IconTypeNum (6) is that array's length and is not an icon
    /// itself.
    /// </summary>
    public enum IconType : int
    {
        Currency = 0,
        GunnerWeapon,
        GunnerArmor,
        ExplodeWeapon,
        ExplodeArmor,
        Material,
        IconTypeNum,
    }

    /// <summary>
    /// The Type2 loop assigns these materials to the icon renderer according to its IconType.
    /// </summary>
    public Material Bank;

    public Material GirlWeapon;
    public Material GirlArmor;
    public Material ExplodeWeapon;
    public Material ExplodeArmor;
    public Material MaterialIcon;

    /// <summary>
    /// Cloned once per icon slot: Icon normally, IconSmall when the smallIcon overload asks for it.
    /// </summary>
    public GameObject Icon;
    public GameObject IconSmall;

    private bool isShowing = false;

    private MonoBehaviour m_warningDialogTarget;//Button按下時呼叫的物件
    //返回到菜單時呼叫的方法
    private string m_warningDialogMethodBackToMenu = string.Empty;

    /// <summary>
    /// Active creates the dialog only while this is null, so a destroyed instance, which Unity
    /// compares equal to null, is rebuilt on the next access.
    /// </summary>
    public static WarningDialog _instance = null;
    public static WarningDialog Active
    {
        get
        {
            if(_instance == null)
            {
                // Loads the dialog prefab from Resources and keeps the clone alive across scene
                // loads.
                GameObject tempGameObject = (GameObject)Instantiate(Resources.Load("UI/Global/WarningDialog"));

                _instance = tempGameObject.GetComponent<WarningDialog>();
                // Renames the clone after its component type, dropping the "(Clone)" suffix that
                // Instantiate adds.
                tempGameObject.name = _instance.GetType().ToString();
                DontDestroyOnLoad(tempGameObject);

                _instance.IsShowing = false;
            }

            return _instance;
        }
    }

    /// <summary>
    /// Icon clones indexed by position in the Type2 grid. Hiding destroys them but leaves the
    /// entries in the list; those entries then compare equal to null, which lets the next show
    /// recreate them at the same index.
    /// </summary>
    List<GameObject> IconObjects = new List<GameObject>();
    /// <summary>
    /// One instance per IconType of an icon-sheet prefab, kept inactive for the dialog's lifetime
    /// and used only as a source of sprite UVs.
    /// </summary>
    GameObject[] IconCollect = new GameObject[(int)IconType.IconTypeNum];

    public bool IsShowing {
        get
        {
            return isShowing;
        }
        set
        {
            isShowing = value;
        }
    }
    

    /// <summary>
    /// This overload always keeps the close button visible.
    /// </summary>
    public void ShowWarningDialogType1(string title,MonoBehaviour buttonTarget,string buttonMethod="",string buttonParam="",string MethodBackToMenu="")
    {
        ShowWarningDialogType1(title, buttonTarget, buttonMethod, buttonParam, false, MethodBackToMenu);
    }

    /// <summary>
    /// IsShowing is set inside PlayShowSubMenuAnimation, since gameObject is never null there.
    /// </summary>
    public void ShowWarningDialogType1(string title,MonoBehaviour buttonTarget, string buttonMethod, string buttonParam, bool hideCloseButton, string MethodBackToMenu = "")
    {
        PlayShowSubMenuAnimation(gameObject);

        // The shop's status is only touched when a shop instance exists.
        if (UIShop.Active)
        {
            UIShop.Active.m_subMenuStatus = UIShop.SubMenuStatus.WARNING_DIALOG_WITH_BUTTON;
        }

        Transform type1 = this.gameObject.transform.FindChild("Type1");
        Transform type2 = this.gameObject.transform.FindChild("Type2");

        type1.gameObject.SetActive(true);
        type2.gameObject.SetActive(false);
        
        SpriteText txt_Description = gameObject.transform.FindChild("Type1/Text_Description").GetComponent<SpriteText>();
        txt_Description.Text = title;

        UIButton btn = gameObject.transform.FindChild("Button").GetComponent<UIButton>();
        
        // An empty method name makes the button just close the dialog, through the parameterless
        // HideWarningDialog; buttonTarget is then not used for the click but is still stored
        // below.
        if (string.IsNullOrEmpty(buttonMethod))
        {
            btn.scriptWithMethodToInvoke = this;
            btn.strParam = string.Empty;
            btn.methodToInvoke = "HideWarningDialog";
        }
        else
        {
            btn.scriptWithMethodToInvoke = buttonTarget;
            btn.strParam = buttonParam;
            btn.methodToInvoke = buttonMethod;
        }

        // The target and back-to-menu method are stored whether or not the close button is shown.
        m_warningDialogTarget = buttonTarget;
        m_warningDialogMethodBackToMenu = MethodBackToMenu;
        if (hideCloseButton)
        {
            gameObject.transform.FindChild("ReturnButton").gameObject.SetActive(false);
        }
        else
        {
            gameObject.transform.FindChild("ReturnButton").gameObject.SetActive(true);
        }
    }
    
    /// <summary>
    /// Wraps one icon into one-element lists and always uses the normal icon size.
    /// </summary>
    public void ShowWarningDialogType2(string title, IconType type, string icon, string number, string name, string desc, MonoBehaviour buttonTarget, string buttonMethod, string buttonParam, string MethodBackToMenu = "")
    {
        ShowWarningDialogType2(title,
                               new List<IconType>() {type},
                               new List<string>() { icon },
                               new List<string>() { number },
                               name,
                               desc,
                               buttonTarget,
                               buttonMethod,
                               buttonParam,
                               MethodBackToMenu);
    }

    public void ShowWarningDialogType2(string title, List<IconType> types, List<string> icons, List<string> numbers, string name, string desc, MonoBehaviour buttonTarget, string buttonMethod, string buttonParam, string MethodBackToMenu = "")
    {
        this.ShowWarningDialogType2(false, title, types, icons, numbers, name, desc, buttonTarget, buttonMethod, buttonParam, MethodBackToMenu);
    }

    /// <summary>
    /// icons and numbers must hold at least types.Count entries, because they are indexed by the
    /// same i, and each icons[i] must name a child of that type's icon sheet.
    /// </summary>
    public void ShowWarningDialogType2(bool smallIcon, string title, List<IconType> types, List<string> icons, List<string> numbers, string name, string desc, MonoBehaviour buttonTarget, string buttonMethod, string buttonParam, string MethodBackToMenu = "")
    {
        PlayShowSubMenuAnimation(gameObject);
        isShowing = true;

        if (UIShop.Active)
        {
            UIShop.Active.m_subMenuStatus = UIShop.SubMenuStatus.WARNING_DIALOG_WITH_BUTTON;
        }
        
        Transform type1 = this.gameObject.transform.FindChild("Type1");
        Transform type2 = this.gameObject.transform.FindChild("Type2");

        type1.gameObject.SetActive(false);
        type2.gameObject.SetActive(true);
        
        SpriteText txt_Title = gameObject.transform.FindChild("Type2/Text_Title").GetComponent<SpriteText>();
        txt_Title.Text = title;


        SpriteText txt_Name = gameObject.transform.FindChild("Type2/Text_Name").GetComponent<SpriteText>();
        txt_Name.Text = name;

        SpriteText txt_Description = gameObject.transform.FindChild("Type2/Text_Description").GetComponent<SpriteText>();
        txt_Description.Text = desc;


        for (int i = 0; i < types.Count; ++i)
        {
            IconType type = types[i];

            GameObject IconObject;
            // Reuses the slot's clone while it is still alive. Otherwise it clones the chosen
            // prefab, places it under Type2 and records it at index i, either appending or
            // replacing a destroyed entry.
            if (i >= IconObjects.Count || IconObjects[i] == null)
            {
                if (smallIcon)
                {
                    IconObject = (GameObject)GameObject.Instantiate(IconSmall);
                }
                else
                {
                    IconObject = (GameObject)GameObject.Instantiate(Icon);
                }
                
                // Placing the icon relative to Type2 makes the PositionOnScreen offsets below
                // measure from that panel.
                EZScreenPlacement Placement = IconObject.transform.FindChild("WarningDialogIcon").GetComponent<EZScreenPlacement>();
                Placement.relativeObject = this.gameObject.transform.FindChild("Type2");
                IconObject.transform.parent = Placement.relativeObject;
                
                if (i >= IconObjects.Count)
                    IconObjects.Add(IconObject);
                else
                    IconObjects[i] = IconObject;
            }
            else
            {
                IconObject = IconObjects[i];
            }

            // Each type sets its material and loads its icon sheet only the first time it is
            // needed.
            if (type == IconType.GunnerWeapon)
            {
                IconObject.transform.FindChild("WarningDialogIcon").GetComponent<MeshRenderer>().material = GirlWeapon;
                if (IconCollect[(int)type] == null)
                {
                    IconCollect[(int)type] = (GameObject)Instantiate(Resources.Load("UI/SHOP/Icon_GunerWeapon"));
                }
            }
            else if (type == IconType.GunnerArmor)
            {
                IconObject.transform.FindChild("WarningDialogIcon").GetComponent<MeshRenderer>().material = GirlArmor;
                if (IconCollect[(int)type] == null)
                {
                    IconCollect[(int)type] = (GameObject)Instantiate(Resources.Load("UI/SHOP/Icon_GunnerOutfits"));
                }
            }
            else if (type == IconType.ExplodeWeapon)
            {
                IconObject.transform.FindChild("WarningDialogIcon").GetComponent<MeshRenderer>().material = ExplodeWeapon;
                if (IconCollect[(int)type] == null)
                {
                    IconCollect[(int)type] = (GameObject)Instantiate(Resources.Load("UI/SHOP/Icon_ExploderWeapon"));
                }
            }
            else if (type == IconType.ExplodeArmor)
            {
                IconObject.transform.FindChild("WarningDialogIcon").GetComponent<MeshRenderer>().material = ExplodeArmor;
                if (IconCollect[(int)type] == null)
                {
                    IconCollect[(int)type] = (GameObject)Instantiate(Resources.Load("UI/SHOP/Icon_ExploderOutfits"));
                }
            }
            else if (type == IconType.Currency)
            {
                IconObject.transform.FindChild("WarningDialogIcon").GetComponent<MeshRenderer>().material = Bank;
                if (IconCollect[(int)type] == null)
                {
                    IconCollect[(int)type] = (GameObject)Instantiate(Resources.Load("UI/SHOP/Icon_Bank"));
                }
            }
            else if (type == IconType.Material)
            {
                IconObject.transform.FindChild("WarningDialogIcon").GetComponent<MeshRenderer>().material = MaterialIcon;
                if (IconCollect[(int)type] == null)
                {
                    IconCollect[(int)type] = (GameObject)Instantiate(Resources.Load("UI/SHOP/Icon_Material"));
                }
            }
            
            if (IconCollect[(int)type])
            {
                // The sheet stays hidden; only the UVs of its child named icons[i] are copied to
                // the icon's sprite.
                IconCollect[(int)type].SetActive(false);
                PackedSprite temp = IconCollect[(int)type].transform.FindChild(icons[i]).GetComponent<PackedSprite>();
                
                IconObject.transform.FindChild("WarningDialogIcon").GetComponent<PackedSprite>().SetUVs(temp.GetUVs());
                
                // Scale reference: a 720 px tall screen gives 1000 (the floor) × 720 / 640 = 1125,
                // and a 1080 px screen gives 1080 × 1080 / 640 = 1822.5.
                float longPixel = (Screen.height < 1000) ? 1000 : Screen.height;

                if (Screen.height > 500)
                    longPixel *= Screen.height / 640.0f;
                else
                    longPixel *= Screen.height / 500.0f;

                // With 1125, currency and material icons get 500 / 1125 ≈ 0.44 and the others 800
                // / 1125 ≈ 0.71, so icons shrink as the screen grows.
                if (type == IconType.Currency || type == IconType.Material)
                    IconObject.transform.localScale = new Vector3(500.0f / longPixel, 500.0f / longPixel, 1);
                else
                    IconObject.transform.localScale = new Vector3(800.0f / longPixel, 800.0f / longPixel, 1);

                EZScreenPlacement Placement = IconObject.transform.FindChild("WarningDialogIcon").GetComponent<EZScreenPlacement>();
                
                // The grid starts lower without a name line (60 instead of 33) and scales with
                // height in integer math: 33 × 720 / 640 = 37.
                int HightOffset = 33;

                if (string.IsNullOrEmpty(name))
                    HightOffset = 60;

                HightOffset = HightOffset * Screen.height / 640;

                // Four icons per row. columnIndex is the number of icons in this icon's row, and
                // LimitRowNum is the row count: 6 icons give rows of 4 and 2 and LimitRowNum = 5 /
                // 4 + 1 = 2.
                int ULPixelWidth = 140 * Screen.width / 960;                
                int OnecolumnHaveIconNum = 4; 
                int RowIndex = i / OnecolumnHaveIconNum;
                int columnIndex = (RowIndex + 1) * OnecolumnHaveIconNum <= types.Count ? OnecolumnHaveIconNum : types.Count - OnecolumnHaveIconNum * RowIndex;
                int OneRowIndex = i % OnecolumnHaveIconNum;

                int LimitRowNum = (types.Count - 1) / OnecolumnHaveIconNum + 1;
                int ConfirmTransfromIconSpace = 100 * Screen.height / 640;

                // Centres each row and the block of rows. At 960 × 640 with 6 icons, icon 0 lands
                // at x = -210, icon 3 at 210 and icon 5 at 140 - 140 / 2 = 70; row 0 is at y = 33
                // - 50 = -17 and row 1 at 83.
                Placement.PositionOnScreen(OneRowIndex * ULPixelWidth - (columnIndex - 1) * ULPixelWidth / 2,
                                           HightOffset + RowIndex * ConfirmTransfromIconSpace - (LimitRowNum - 1) * ConfirmTransfromIconSpace / 2,
                                           Placement.screenPos.z);

                SpriteText tableText = Placement.transform.FindChild("Text_Number").GetComponent<SpriteText>();

                // A count of exactly "0" hides the number label; any other string is shown as
                // given.
                if (!numbers[i].Equals("0"))
                    tableText.Text = numbers[i];
                else
                    tableText.gameObject.SetActive(false);

                EZScreenPlacement textPlacement = tableText.GetComponent<EZScreenPlacement>();

                // A single row of icons puts the number label lower (-75 × height / 800) than a
                // multi-row grid does (-45 × height / 800).
                if (types.Count <= OnecolumnHaveIconNum)
                {
                    textPlacement.PositionOnScreen((int)textPlacement.screenPos.x, (int)(-75.0f * Screen.height / 800.0f), textPlacement.screenPos.z);
                }
                else
                {
                    textPlacement.PositionOnScreen((int)textPlacement.screenPos.x, (int)(-45.0f * Screen.height / 800.0f), textPlacement.screenPos.z);
                }
            }

        }

        // Type2 always shows the close button.
        gameObject.transform.FindChild("ReturnButton").gameObject.SetActive(true);

        UIButton btn = gameObject.transform.FindChild("Button").GetComponent<UIButton>();

        if (string.IsNullOrEmpty(buttonMethod))
        {
            btn.scriptWithMethodToInvoke = this;
            btn.strParam = string.Empty;
            btn.methodToInvoke = "HideWarningDialog";
        }
        else
        {
            btn.scriptWithMethodToInvoke = buttonTarget;
            btn.strParam = buttonParam;
            btn.methodToInvoke = buttonMethod;
        }
        
        // As in Type1, the target and back-to-menu method are always stored here; the close
        // button is always shown.
        m_warningDialogTarget = buttonTarget;
        m_warningDialogMethodBackToMenu = MethodBackToMenu;
    }
    
    /// <summary>
    /// The default button binds to this method by name, so closing a dialog without its own button
    /// method also runs the stored back-to-menu method.
    /// </summary>
    public void HideWarningDialog()
    {
        HideWarningDialog(true);
    }

    /// <summary>
    /// Passing false hides the dialog without invoking the stored back-to-menu method.
    /// </summary>
    public void HideWarningDialog(bool executeMethodBackToMenu)
    {
        PlayHideSubMenuAnimation(gameObject);

        if(UIShop.Active)
        {
            UIShop.Active.m_subMenuStatus = UIShop.SubMenuStatus.NONE;
        }
        
        // Destroys the clones at once but keeps the list entries; see IconObjects for how the next
        // show reuses the slots.
        foreach(GameObject g in IconObjects)
        {
            if (g)
                DestroyImmediate(g);
        }

        // Runs only when asked to and when a method name was stored. Invoke with zero delay
        // schedules the method through Unity instead of calling it directly, on the stored target
        // if there is one and otherwise on whatever script the button is bound to.
        if (executeMethodBackToMenu && !string.IsNullOrEmpty(m_warningDialogMethodBackToMenu))
        {
            UIButton btn = gameObject.transform.FindChild("Button").GetComponent<UIButton>();

            if (m_warningDialogTarget != null)
            {
                m_warningDialogTarget.Invoke(m_warningDialogMethodBackToMenu, 0);
            }
            else if (btn.scriptWithMethodToInvoke != null)
            {
                btn.scriptWithMethodToInvoke.Invoke(m_warningDialogMethodBackToMenu, 0);
            }
        }
    }

    /// <summary>
    /// Activates the dialog if needed and marks it as showing; scaling, the transition and the
    /// input layer apply only when it has a UIPanel.
    /// </summary>
    public void PlayShowSubMenuAnimation(GameObject subMenu)
    {
        if (subMenu)
        {
            if (!subMenu.activeSelf)
                subMenu.SetActive(true);

            IsShowing = true;

            UIPanel panel = subMenu.GetComponent<UIPanel>();
            
            if(panel)
            {
                // Scales this dialog to the screen height: 720 px gives 1.5 and 480 px gives 1.
                this.transform.localScale = Vector3.one * (Screen.height / 480.0f);

                panel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
                // Sets UIManager's special check layer to the UIFG layer while the dialog is
                // shown; the hide path unsets it.
                UIManager.instance.SetSpecialCheckLayer(Global.UIFG_Layer);
            }
        }
    }

    /// <summary>
    /// Clears IsShowing and starts the dismiss transition but does not deactivate the object, so
    /// the next show only has to replay the transition.
    /// </summary>
    public void PlayHideSubMenuAnimation(GameObject subMenu)
    {
        if (subMenu)
        {
            IsShowing = false;

            UIPanel panel = subMenu.GetComponent<UIPanel>();
            if(panel)
            {
                panel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
                UIManager.instance.UnSetSpecialCheckLayer();
            }
        }
    }
}
