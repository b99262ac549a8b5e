// Stand-in for EZ GUI's UIManager (customised build): the input gate (lock, special check layer), keyboard focus, and pointer input to controls.
using UnityEngine;

/// <summary>
/// The one UI manager (UIManager.instance: the one in the scene, made on first use if there is none).
/// Each frame it reads Input: a press (touch 0, or the left mouse button when there is no touch) over
/// a control presses it, and a release over the same control taps it. A control is under a pointer
/// when the point is inside its ScreenRect; the nearest (smallest z) wins. LockInput/UnlockInput
/// count, and input passes only at count 0. The customised build's SetSpecialCheckLayer lets input
/// reach only controls on that layer until UnSetSpecialCheckLayer.
/// </summary>
public class UIManager : MonoBehaviour
{
	static UIManager s_instance;

	int m_inputLockCount;
	int m_specialCheckLayer = -1;
	IKeyFocusable m_focusObj;
	AutoSpriteControlBase m_pressed;
	int m_hitFrame = -1;
	bool m_hitResult;

	public static UIManager instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = FindObjectOfType(typeof(UIManager)) as UIManager;
				if (s_instance == null)
				{
					s_instance = new GameObject("UIManager").AddComponent<UIManager>();
				}
			}
			return s_instance;
		}
	}

	void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}
	}

	public void LockInput()
	{
		m_inputLockCount++;
	}

	public void UnlockInput()
	{
		if (m_inputLockCount > 0)
		{
			m_inputLockCount--;
		}
	}

	/// <summary>Customised build: only controls on this layer take input.</summary>
	public void SetSpecialCheckLayer(int layer)
	{
		m_specialCheckLayer = layer;
	}

	/// <summary>Customised build: controls on every layer take input again.</summary>
	public void UnSetSpecialCheckLayer()
	{
		m_specialCheckLayer = -1;
	}

	internal bool LetsInputTo(GameObject go)
	{
		return m_inputLockCount == 0 && (m_specialCheckLayer < 0 || go.layer == m_specialCheckLayer);
	}

	/// <summary>The control that gets keyboard text; setting a text field calls its focus delegates.</summary>
	public IKeyFocusable FocusObject
	{
		get { return m_focusObj; }
		set
		{
			if (ReferenceEquals(m_focusObj, value))
			{
				return;
			}
			m_focusObj = value;
			UITextField textField = value as UITextField;
			if (textField != null)
			{
				textField.GotFocus();
			}
		}
	}

	/// <summary>Whether a pointer that is down, or went down or up this frame, is over a control.</summary>
	public bool DidAnyPointerHitUI()
	{
		if (m_hitFrame == Time.frameCount)
		{
			return m_hitResult;
		}
		m_hitFrame = Time.frameCount;
		m_hitResult = false;
		if (Input.touchCount > 0)
		{
			for (int i = 0; i < Input.touchCount && !m_hitResult; i++)
			{
				m_hitResult = ControlAt(Input.GetTouch(i).position) != null;
			}
		}
		else if (Input.GetMouseButton(0) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0))
		{
			m_hitResult = ControlAt(Input.mousePosition) != null;
		}
		return m_hitResult;
	}

	/// <summary>The nearest control that takes input and covers the screen point, or null.</summary>
	AutoSpriteControlBase ControlAt(Vector3 point)
	{
		AutoSpriteControlBase best = null;
		foreach (AutoSpriteControlBase c in AutoSpriteControlBase.s_controls.ToArray())
		{
			if (c == null || !c.TakesInput() || !c.ScreenRect().Contains(new Vector2(point.x, point.y)))
			{
				continue;
			}
			if (best == null || c.transform.position.z < best.transform.position.z)
			{
				best = c;
			}
		}
		return best;
	}

	void Update()
	{
		bool down;
		bool up;
		Vector3 point;
		if (Input.touchCount > 0)
		{
			Touch t = Input.GetTouch(0);
			down = t.phase == TouchPhase.Began;
			up = t.phase == TouchPhase.Ended;
			point = t.position;
		}
		else
		{
			down = Input.GetMouseButtonDown(0);
			up = Input.GetMouseButtonUp(0);
			point = Input.mousePosition;
		}
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.devicePos = point;
		if (down)
		{
			m_pressed = ControlAt(point);
			if (m_pressed != null)
			{
				ptr.targetObj = m_pressed;
				ptr.evt = POINTER_INFO.INPUT_EVENT.PRESS;
				m_pressed.OnInput(ref ptr);
			}
		}
		if (up && m_pressed != null)
		{
			AutoSpriteControlBase pressed = m_pressed;
			m_pressed = null;
			ptr.targetObj = pressed;
			ptr.evt = ControlAt(point) == pressed ? POINTER_INFO.INPUT_EVENT.TAP : POINTER_INFO.INPUT_EVENT.RELEASE_OFF;
			pressed.OnInput(ref ptr);
		}
	}
}
