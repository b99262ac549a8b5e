// Stand-in for EZ GUI's UIButton (customised build): state, and on a tap the invoke of methodToInvoke with strParam/ButtonParam.
using UnityEngine;

/// <summary>
/// A push button. A press shows it ACTIVE and a release shows it NORMAL again; a tap calls
/// scriptWithMethodToInvoke's methodToInvoke (see AutoSpriteControlBase.InvokeByName for which form
/// and argument), then the value-changed delegates. The customised build adds strParam (also named
/// ButtonStrParam), ButtonParam, m_buttonType (a button of a type acts on it instead) and
/// SetDisableForActiveAnimation.
/// </summary>
public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE
	{
		NORMAL,
		OVER,
		ACTIVE,
		DISABLED
	}

	/// <summary>Customised build: what a button is for; see ActOnType.</summary>
	public enum ButtonType
	{
		NONE,
		WAVE_END_NEXT,
		WAVE_END_STORE
	}

	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = string.Empty;
	/// <summary>Customised build: the string argument of methodToInvoke.</summary>
	public string strParam = string.Empty;
	/// <summary>Customised build: the int argument of methodToInvoke.</summary>
	public int ButtonParam;
	public ButtonType m_buttonType = ButtonType.NONE;

	[SerializeField]
	CONTROL_STATE m_ctrlState = CONTROL_STATE.NORMAL;

	/// <summary>Customised build: the same value as strParam.</summary>
	public string ButtonStrParam
	{
		get { return strParam; }
		set { strParam = value; }
	}

	public CONTROL_STATE controlState
	{
		get { return m_ctrlState; }
	}

	/// <summary>Disabling shows DISABLED; enabling shows NORMAL.</summary>
	public override bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set
		{
			m_controlIsEnabled = value;
			m_ctrlState = value ? CONTROL_STATE.NORMAL : CONTROL_STATE.DISABLED;
		}
	}

	/// <summary>DISABLED also stops input; any other state lets it in again.</summary>
	public void SetControlState(CONTROL_STATE s)
	{
		m_ctrlState = s;
		m_controlIsEnabled = s != CONTROL_STATE.DISABLED;
	}

	/// <summary>
	/// Customised build: the button takes no more input but keeps the look it has (so its active
	/// animation shows), until controlIsEnabled or SetControlState lets it in again.
	/// </summary>
	public void SetDisableForActiveAnimation()
	{
		m_controlIsEnabled = false;
	}

	/// <summary>
	/// Customised build: a wave-end button plays on (the next wave after a win, the same one after a loss) or opens
	/// the store; when the ending is due it is marked seen and played first, and goes on by the same action.
	/// </summary>
	void ActOnType()
	{
		Ending.EndingAction action = m_buttonType == ButtonType.WAVE_END_STORE ? Ending.EndingAction.Enter_Store
			: Global.isJustWin ? Ending.EndingAction.Enter_NextWave : Ending.EndingAction.Enter_Retry;
		if (Ending.NeedShowEnding())
		{
			Ending.m_action = action;
			if (NetworkRequestUtils.UsingNetworkData)
			{
				NetworkRequestUtils.Active.Request(NetworkRequestUtils.Url_EndStatus, EndStatusDone, DataCache.CurrentUuid, ((int)action).ToString());
				return;
			}
			DataCache.CurrentPlayerInfo.SetEndStatus(true);
			Global.LoadScene(Global.EndingSceneName, UIShop.TapState.WEAPON);
		}
		else if (action == Ending.EndingAction.Enter_Store)
			Global.LoadScene(Global.ShopSceneName, UIShop.TapState.WEAPON);
		else
			Global.LoadNextLevel(Global.isJustWin);
	}

	void EndStatusDone(bool done, string result, System.Collections.Generic.Dictionary<string, string> parameters)
	{
		if (done)
		{
			NetworkRequestUtils.Active.SetPlayerInfoFromJson(LitJson.JsonMapper.ToObject(result));
			Global.LoadScene(Global.EndingSceneName, UIShop.TapState.WEAPON);
		}
	}

	protected override void HandleInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.PRESS:
				m_ctrlState = CONTROL_STATE.ACTIVE;
				break;
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
				m_ctrlState = CONTROL_STATE.NORMAL;
				break;
			case POINTER_INFO.INPUT_EVENT.TAP:
				m_ctrlState = CONTROL_STATE.NORMAL;
				if (m_buttonType == ButtonType.NONE)
					InvokeByName(scriptWithMethodToInvoke, methodToInvoke, strParam, ButtonParam);
				else
					ActOnType();
				CallChangeDelegate();
				break;
		}
	}
}
