/*
 * Shows splash and channel logos and a login button, and sets the game's language at startup.
 * Every logo method first destroys whatever m_logoObject holds, then loads or clones a new object
 * into that same field, so one logo is shown at a time and callers can switch between them in any
 * order. Logos from Resources are instantiated only if the load succeeded, and their sprite is
 * started before its size is set. The language is resolved in Start, after the resolution check,
 * and copied into Global.LanguageType.
 */
using UnityEngine;

public class UIGameLogo : MonoBehaviour
{
    /// <summary>
    /// Static so InitLanguageType can set it without an instance; after initialisation it matches
    /// Global.LanguageType.
    /// </summary>
    public static TextDataEnum LanguageType = TextDataEnum.ENGLISH;
    private GameObject m_logoObject;
    public GameObject m_SoundLogo;
    public GameObject m_BlackBg;
    private GameObject m_loginButton;
    // Use this for initialization
    void Start()
    {
        Global.CheckSetResolution();
        InitLanguageType();
    }
    public void ShowGameLogo()
    {
        Destroy(m_logoObject);
        string loadingFloder = "LoadingNew";
        // Holds the prefab only briefly; the next step replaces it with the instance, and a failed
        // load leaves the field null so nothing below runs.
        m_logoObject = Resources.Load(loadingFloder + "/GameLogo") as GameObject;
        if (m_logoObject)
        {
            m_logoObject = Instantiate(m_logoObject) as GameObject;
        }
        if (m_logoObject)
        {
            PackedSprite logoSprite = m_logoObject.GetComponent<PackedSprite>();
            if (logoSprite)
            {
                // Called explicitly so the sprite is set up now, before its PixelSize is changed.
                logoSprite.Start();
                logoSprite.PixelSize = Global.ScalePackedSpriteToFit(logoSprite, 0, 0);
            }
        }
    }

    public void ShowLogin()
    {
        // A button made earlier is reactivated instead of rebuilt, which is why HideLogin only
        // deactivates it.
        if (m_loginButton)
        {
            m_loginButton.SetActive(true);
        }
        else
        {
            m_loginButton = Instantiate(Resources.Load("LoadingNew/LoginButton")) as GameObject;
            if (m_loginButton)
            {
                EZScreenPlacement placement = m_loginButton.GetComponent<EZScreenPlacement>();
                if (placement)
                {
                    // Sets the button's y to one tenth of the screen height, 72 on a
                    // 720-pixel-high screen, and keeps its current depth.
                    placement.PositionOnScreen(0, Screen.height / 10, placement.screenPos.z);
                }
                UIButton loginBtn = m_loginButton.GetComponent<UIButton>();
                if (loginBtn)
                {
                    // The button finds Login on this component by method name, so that method must
                    // keep this name.
                    loginBtn.scriptWithMethodToInvoke = this;
                    loginBtn.methodToInvoke = "Login";
                }
                SpriteText btnText = m_loginButton.transform.FindChild("Text").GetComponent<SpriteText>();
                if (btnText)
                {
                    btnText.Text = DataTables.GetTextDataByID(237, Global.LanguageType);
                }
            }
        }
    }

    public void HideLogin()
    {
        if (m_loginButton)
        {
            m_loginButton.SetActive(false);
        }
    }

    public void Login()
    {
        Global.Login();
    }

    public static void InitLanguageType()
    {
        int nSaveLanguageType = DataCache.GetLanguage();
        // -1 means no language has been saved: the default is English, switched to Chinese when
        // the device language is Chinese, and the choice is saved so later launches take the else
        // branch.
        if (nSaveLanguageType == -1)
        {
            LanguageType = TextDataEnum.ENGLISH;
            if (Utility.GetLanguage() == Utility.LanguageId.Chinese)
            {
                LanguageType = TextDataEnum.CHINESE;
            }
            DataCache.SetLanguage((int)LanguageType);
        }
        else
        {
            // The saved int is cast straight back to the enum, so this depends on the enum keeping
            // the numbering it had when the value was stored.
            LanguageType = (TextDataEnum)nSaveLanguageType;
        }
        Global.LanguageType = LanguageType;
    }

    public void ChangeLogoToNvidiaLogo()
    {
        Destroy(m_logoObject);
        string coopFloder = "Splash/ChannelLogo";
        m_logoObject = Resources.Load(coopFloder + "/NvidiaLogo") as GameObject;
        if (m_logoObject)
        {
            m_logoObject = Instantiate(m_logoObject) as GameObject;
        }
        if (m_logoObject)
        {
            PackedSprite logoSprite = m_logoObject.GetComponent<PackedSprite>();
            if (logoSprite)
            {
                logoSprite.Start();
                // Unlike the other channel logos, this one is sized by
                // Global.ScalePackedSpriteToFit instead of being stretched to the screen.
                logoSprite.PixelSize = Global.ScalePackedSpriteToFit(logoSprite, 0, 0);
            }
        }
    }

    public void ChangeLogoToVerzionLogo()
    {
        Destroy(m_logoObject);
        string coopFloder = "Splash/ChannelLogo";
        m_logoObject = Resources.Load(coopFloder + "/VerizonLogo") as GameObject;
        if (m_logoObject)
        {
            m_logoObject = Instantiate(m_logoObject) as GameObject;
        }
        if (m_logoObject)
        {
            PackedSprite logoSprite = m_logoObject.GetComponent<PackedSprite>();
            if (logoSprite)
            {
                logoSprite.Start();
                // Stretches the sprite 5 pixels past the screen in each dimension, e.g. 1280x720
                // becomes 1285x725, so it covers the screen edge to edge.
                logoSprite.PixelSize = new Vector2(Screen.width + 5, Screen.height + 5);
            }
        }
    }
    public void ChangeLogoToPeakLogo()
    {
        Destroy(m_logoObject);
        string coopFloder = "Splash/ChannelLogo";
        m_logoObject = Resources.Load(coopFloder + "/PeakLogo") as GameObject;
        if (m_logoObject)
        {
            m_logoObject = Instantiate(m_logoObject) as GameObject;
        }
        if (m_logoObject)
        {
            PackedSprite logoSprite = m_logoObject.GetComponent<PackedSprite>();
            if (logoSprite)
            {
                logoSprite.Start();
                logoSprite.PixelSize = new Vector2(Screen.width + 5, Screen.height + 5);
            }
        }
    }

    public void ChangeLogoToTaiwanLogo()
    {
        Destroy(m_logoObject);
        string coopFloder = "Splash/ChannelLogo";
        m_logoObject = Resources.Load(coopFloder + "/AuerLogo") as GameObject;
        if (m_logoObject)
        {
            m_logoObject = Instantiate(m_logoObject) as GameObject;
        }
        if (m_logoObject)
        {
            PackedSprite logoSprite = m_logoObject.GetComponent<PackedSprite>();
            if (logoSprite)
            {
                logoSprite.Start();
                logoSprite.PixelSize = new Vector2(Screen.width + 5, Screen.height + 5);
            }
        }
    }
	public void ChangeLogoToSoundLogo()
	{
		Destroy(m_logoObject);
		// Clones the prefab assigned in the Inspector rather than loading from Resources, so
		// m_SoundLogo must be set before this is called.
		m_logoObject = Instantiate(m_SoundLogo) as GameObject;
		SpriteText btnText = m_logoObject.transform.FindChild("Text").GetComponent<SpriteText>();
		if (btnText)
		{
            btnText.Text = DataTables.GetTextDataByID(377, TextDataEnum.INVALID);
		}
	}

	public void ChangeLogoToBlackLogo()
	{
		Destroy(m_logoObject);
		// Same full-screen stretch as the channel logos, but applied to a SimpleSprite on the
		// Inspector-assigned m_BlackBg.
		m_logoObject = Instantiate(m_BlackBg) as GameObject;
		if (m_logoObject) {
			SimpleSprite logoSprite = m_logoObject.GetComponent<SimpleSprite>();
			if (logoSprite) {
				logoSprite.Start();
				logoSprite.PixelSize = new Vector2(Screen.width + 5, Screen.height + 5);
			}
		}

	}
}
