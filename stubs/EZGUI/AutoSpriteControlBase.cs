// Stand-in for EZ GUI's AutoSpriteControlBase (customised build): base of the sprite controls, with input delivery and invoke-by-name.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A sprite that takes input. Pointer events reach it through OnInput (from UIManager's reading
/// of Input, or from Click(), which a host or test calls as the user's tap). A control takes input
/// only while its object is active, it is enabled and shown, no panel it is in is dismissed, and
/// UIManager lets its layer through (input not locked, special check layer unset or equal to the
/// object's layer).
/// </summary>
public abstract class AutoSpriteControlBase : SpriteRoot, IUIObject
{
	/// <summary>Every live control, for UIManager's hit test.</summary>
	internal static List<AutoSpriteControlBase> s_controls = new List<AutoSpriteControlBase>();

	[SerializeField]
	protected bool m_controlIsEnabled = true;
	protected EZValueChangedDelegate m_changeDelegate;
	protected EZInputDelegate m_inputDelegate;

	protected virtual void Awake()
	{
		s_controls.Add(this);
	}

	protected virtual void OnDestroy()
	{
		s_controls.Remove(this);
	}

	public virtual bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { m_controlIsEnabled = value; }
	}

	public void AddValueChangedDelegate(EZValueChangedDelegate del)
	{
		m_changeDelegate += del;
	}

	public void RemoveValueChangedDelegate(EZValueChangedDelegate del)
	{
		m_changeDelegate -= del;
	}

	public void AddInputDelegate(EZInputDelegate del)
	{
		m_inputDelegate += del;
	}

	public void RemoveInputDelegate(EZInputDelegate del)
	{
		m_inputDelegate -= del;
	}

	/// <summary>Whether a pointer event would reach this control now.</summary>
	public bool TakesInput()
	{
		if (this == null || !enabled || !gameObject.activeInHierarchy || IsHidden() || !controlIsEnabled)
		{
			return false;
		}
		// A dismissed panel is off screen, and so are the controls in it.
		for (Transform t = transform; t != null; t = t.parent)
		{
			UIPanel panel = t.GetComponent<UIPanel>();
			if (panel != null && !panel.IsShowing)
			{
				return false;
			}
		}
		return UIManager.instance.LetsInputTo(gameObject);
	}

	/// <summary>
	/// The user's tap on this control: a press then a tap, as a release over it gives. Returns false
	/// (and logs why) when the control takes no input now.
	/// </summary>
	public bool Click()
	{
		if (!TakesInput())
		{
			Debug.Log("EZ GUI: " + name + " takes no input now (inactive, hidden, disabled, in a dismissed panel, or input locked or limited to another layer)");
			return false;
		}
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.targetObj = this;
		ptr.devicePos = ScreenRect().center;
		ptr.evt = POINTER_INFO.INPUT_EVENT.PRESS;
		OnInput(ref ptr);
		ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
		OnInput(ref ptr);
		return true;
	}

	/// <summary>Input delegates hear the event first, then the control reacts to it.</summary>
	public void OnInput(ref POINTER_INFO ptr)
	{
		if (m_inputDelegate != null)
		{
			m_inputDelegate(ref ptr);
		}
		HandleInput(ref ptr);
	}

	protected abstract void HandleInput(ref POINTER_INFO ptr);

	protected void CallChangeDelegate()
	{
		if (m_changeDelegate != null)
		{
			m_changeDelegate(this);
		}
	}

	/// <summary>
	/// Rectangle the control covers on screen, in pixels: width x height (times the object's scale)
	/// around its position, placed by its anchor; through the placement's camera if it has one.
	/// </summary>
	internal Rect ScreenRect()
	{
		Vector3 scale = transform.lossyScale;
		float w = width * scale.x;
		float h = height * scale.y;
		float ax = 0.5f;
		float ay = 0.5f;
		switch (anchor)
		{
			case ANCHOR_METHOD.UPPER_LEFT: ax = 0f; ay = 1f; break;
			case ANCHOR_METHOD.UPPER_CENTER: ay = 1f; break;
			case ANCHOR_METHOD.UPPER_RIGHT: ax = 1f; ay = 1f; break;
			case ANCHOR_METHOD.MIDDLE_LEFT: ax = 0f; break;
			case ANCHOR_METHOD.MIDDLE_RIGHT: ax = 1f; break;
			case ANCHOR_METHOD.BOTTOM_LEFT: ax = 0f; ay = 0f; break;
			case ANCHOR_METHOD.BOTTOM_CENTER: ay = 0f; break;
			case ANCHOR_METHOD.BOTTOM_RIGHT: ax = 1f; ay = 0f; break;
		}
		Vector3 p = transform.position;
		Vector3 min = new Vector3(p.x - w * ax, p.y - h * ay, p.z);
		Vector3 max = new Vector3(min.x + w, min.y + h, p.z);
		EZScreenPlacement sp = GetComponent<EZScreenPlacement>();
		if (sp != null && sp.renderCamera != null)
		{
			min = sp.renderCamera.WorldToScreenPoint(min);
			max = sp.renderCamera.WorldToScreenPoint(max);
		}
		return Rect.MinMaxRect(Mathf.Min(min.x, max.x), Mathf.Min(min.y, max.y), Mathf.Max(min.x, max.x), Mathf.Max(min.y, max.y));
	}

	/// <summary>
	/// Calls methodName on target by name, private methods included, found on the target's most
	/// derived type and its bases. With no target set (a view built at run time from a prefab
	/// cannot name the scene's script), the nearest script on this object or above it that has
	/// the method is the target. The argument follows the method's parameters. When strParam is
	/// set, the first of these forms that exists is called: (string) with strParam, (string, int)
	/// with strParam and intParam, (), (int) with intParam, (int, control) with intParam and this
	/// control, (a type this control is) with the control. When strParam is empty: (), (int),
	/// (int, control), (string, int), (string), (control).
	/// </summary>
	protected void InvokeByName(MonoBehaviour target, string methodName, string strParam, int intParam)
	{
		if (string.IsNullOrEmpty(methodName))
		{
			return;
		}
		for (Transform t = transform; ReferenceEquals(target, null) && t != null; t = t.parent)
		{
			foreach (MonoBehaviour mb in t.GetComponents<MonoBehaviour>())
			{
				if (!(mb is SpriteRoot) && MethodsNamed(mb, methodName).Count > 0)
				{
					target = mb;
					break;
				}
			}
		}
		if (target == null)
		{
			return;
		}
		List<MethodInfo> found = MethodsNamed(target, methodName);
		string str = strParam ?? string.Empty;
		string[] order = str.Length > 0
			? new string[] { "s", "si", "", "i", "ic", "c" }
			: new string[] { "", "i", "ic", "si", "s", "c" };
		foreach (string form in order)
		{
			foreach (MethodInfo m in found)
			{
				if (FormOf(m) != form)
				{
					continue;
				}
				object[] args;
				switch (form)
				{
					case "s": args = new object[] { str }; break;
					case "si": args = new object[] { str, intParam }; break;
					case "i": args = new object[] { intParam }; break;
					case "ic": args = new object[] { intParam, this }; break;
					case "c": args = new object[] { this }; break;
					default: args = new object[0]; break;
				}
				try
				{
					m.Invoke(m.IsStatic ? null : target, args);
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException ?? e);
				}
				return;
			}
		}
		Debug.LogError("EZ GUI: " + name + " could not invoke " + target.GetType().Name + "." + methodName);
	}

	string FormOf(MethodInfo m)
	{
		ParameterInfo[] ps = m.GetParameters();
		if (ps.Length == 0)
		{
			return "";
		}
		if (ps.Length == 1 && ps[0].ParameterType == typeof(string))
		{
			return "s";
		}
		if (ps.Length == 1 && ps[0].ParameterType == typeof(int))
		{
			return "i";
		}
		if (ps.Length == 2 && ps[0].ParameterType == typeof(string) && ps[1].ParameterType == typeof(int))
		{
			return "si";
		}
		if (ps.Length == 1 && !ps[0].ParameterType.IsByRef && ps[0].ParameterType.IsAssignableFrom(GetType()))
		{
			return "c";
		}
		if (ps.Length == 2 && ps[0].ParameterType == typeof(int) && !ps[1].ParameterType.IsByRef && ps[1].ParameterType.IsAssignableFrom(GetType()))
		{
			return "ic";
		}
		return null;
	}

	static List<MethodInfo> MethodsNamed(MonoBehaviour target, string methodName)
	{
		List<MethodInfo> found = new List<MethodInfo>();
		for (System.Type t = target.GetType(); t != null; t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (m.Name == methodName)
				{
					found.Add(m);
				}
			}
		}
		return found;
	}
}
