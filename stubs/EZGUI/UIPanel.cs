// Stand-in for EZ GUI's UIPanel, UIPanelManager.SHOW_MODE and the transition records (EZTransitionList, EZTransition, AnimParams).
using UnityEngine;

/// <summary>
/// Holds the show modes a panel's transition can be started with.
/// </summary>
public class UIPanelManager : MonoBehaviour
{
	public enum SHOW_MODE
	{
		BringInForward,
		BringInBack,
		DismissForward,
		DismissBack
	}
}

/// <summary>
/// One step of a transition. The game rewrites vec (the distance a panel slides by); the stand-in
/// keeps it and takes only the timing (delay + duration) from a step.
/// </summary>
public class AnimParams
{
	public float delay;
	public float duration = 0.5f;
	public Vector3 vec;
}

/// <summary>
/// The steps a panel runs for one show mode.
/// </summary>
public class EZTransition
{
	public AnimParams[] animParams = new AnimParams[] { new AnimParams() };

	/// <summary>How long the transition takes: the latest end of its steps.</summary>
	internal float Length()
	{
		float len = 0f;
		foreach (AnimParams p in animParams)
		{
			if (p != null)
			{
				len = Mathf.Max(len, p.delay + p.duration);
			}
		}
		return len;
	}
}

/// <summary>
/// A panel's transitions, one per UIPanelManager.SHOW_MODE in its order.
/// </summary>
public class EZTransitionList
{
	public EZTransition[] list = new EZTransition[]
	{
		new EZTransition(), new EZTransition(), new EZTransition(), new EZTransition()
	};
}

/// <summary>
/// A group of controls brought in and dismissed together. A bring-in shows the panel at once
/// (activating its object if it was inactive); a dismiss hides it when its transition ends (and
/// deactivates the object when deactivateAllOnDismiss is set). IsTransitioning is true while a
/// transition runs (0.5 s unless the transition's steps say otherwise).
/// </summary>
public class UIPanel : MonoBehaviour
{
	public bool deactivateAllOnDismiss;

	EZTransitionList m_transitions;
	PanelTransition m_running;
	bool m_showing = true;

	public EZTransitionList Transitions
	{
		get
		{
			if (m_transitions == null)
			{
				m_transitions = new EZTransitionList();
			}
			return m_transitions;
		}
	}

	public EZTransition GetTransition(UIPanelManager.SHOW_MODE mode)
	{
		return Transitions.list[(int)mode];
	}

	public bool IsTransitioning
	{
		get { return m_running != null; }
	}

	/// <summary>Shown (brought in, or never dismissed); false once a dismiss has ended.</summary>
	public bool IsShowing
	{
		get { return m_showing; }
	}

	public void BringIn()
	{
		StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
	}

	public void Dismiss()
	{
		StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
	}

	public void StartTransition(UIPanelManager.SHOW_MODE mode)
	{
		if (m_running != null)
		{
			m_running.Stop();
			m_running = null;
		}
		bool bringIn = mode == UIPanelManager.SHOW_MODE.BringInForward || mode == UIPanelManager.SHOW_MODE.BringInBack;
		if (bringIn)
		{
			if (!gameObject.activeSelf)
			{
				gameObject.SetActive(true);
			}
			m_showing = true;
		}
		m_running = PanelTransition.Do(this, bringIn, GetTransition(mode).Length());
	}

	internal void TransitionEnded(PanelTransition t, bool bringIn)
	{
		if (m_running != t)
		{
			return;
		}
		m_running = null;
		if (!bringIn)
		{
			m_showing = false;
			if (deactivateAllOnDismiss)
			{
				gameObject.SetActive(false);
			}
		}
	}
}

/// <summary>
/// The timing of a panel transition, stepped with the EZ GUI animations.
/// </summary>
internal class PanelTransition : EZAnimation
{
	UIPanel m_panel;
	bool m_bringIn;

	internal static PanelTransition Do(UIPanel panel, bool bringIn, float length)
	{
		PanelTransition t = new PanelTransition();
		t.m_panel = panel;
		t.m_bringIn = bringIn;
		t.Run(ANIM_MODE.To, null, length, 0f, null, t.Ended);
		return t;
	}

	void Ended(EZAnimation anim)
	{
		m_panel.TransitionEnded(this, m_bringIn);
	}

	protected override bool SubjectAlive()
	{
		return m_panel != null;
	}

	protected override void Begin()
	{
	}

	protected override void Apply(float f)
	{
	}
}
