/*
 * Picks the display language from the device's system language. Korean, Chinese, Turkish, Arabic
 * or Japanese is chosen only when the matching Global flag is set; every other case falls back to
 * English.
 */
using UnityEngine;

public class Utility
{
    /// <summary>
	/// This Enmu list contains the list of native languages 
	/// that will be shown on the interface of our game.
	/// </summary>
    public enum LanguageId
    {
        English = 0,
        Chinese = 1,
		Korean = 2,
        Turkey = 3,
        Arabic = 4,
		ChineseTra = 5,
		Japanese = 6,
    }
	
	public static LanguageId GetLanguage()
	{
		// For example, a Korean system with m_HaveLanguageKo false returns English, not Korean.
		if(Application.systemLanguage == SystemLanguage.Korean)
		{
			if(Global.m_HaveLanguageKo)
			{
				return LanguageId.Korean;
			}
			else
			{
				return LanguageId.English;
			}
		}
		else if(Application.systemLanguage == SystemLanguage.Chinese)
		{
			if(Global.m_HaveLanguageCh)
			{
				return LanguageId.Chinese;
			}
			else
			{
				return LanguageId.English;
			}
		}	
		else if(Application.systemLanguage == SystemLanguage.Turkish)
		{
			if(Global.m_HaveLanguageTu)
			{
				return LanguageId.Turkey;
			}
			else
			{
				return LanguageId.English;
			}
		}	
		else if(Application.systemLanguage == SystemLanguage.Arabic)
		{
			if(Global.m_HaveLanguageAr)
			{
				return LanguageId.Arabic;
			}
			else
			{
				return LanguageId.English;
			}
		}	
		else if(Application.systemLanguage == SystemLanguage.Japanese)
		{
			if(Global.m_HaveLanguageJp)
			{
				return LanguageId.Japanese;
			}
			else
			{
				return LanguageId.English;
			}
		}	
		else
		{
			// Any system language not tested above, English included, gives English.
			return LanguageId.English;
		}
	}
}
