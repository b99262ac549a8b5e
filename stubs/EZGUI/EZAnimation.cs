// Stand-in for EZ GUI's EZAnimation and its EZAnimator runner: timed value animations stepped each frame by Time.deltaTime.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One running animation of a value (colour, scale, position). It waits delay seconds, calls its
/// start delegate, moves the value from its start to its end over duration seconds by the
/// interpolator, sets the end value and then calls its completion delegate. The hidden EZAnimator
/// object steps all of them once a frame; a Do helper never finishes an animation before the next
/// frame, so code that clears a finish flag right after Do always sees the delegate set it later.
/// An animation whose subject is destroyed stops without calling its completion delegate.
/// </summary>
public abstract class EZAnimation
{
	public enum ANIM_MODE
	{
		To,
		FromTo
	}

	public enum EASING_TYPE
	{
		Linear
	}

	/// <summary>Value at time t of a move from start by delta over duration.</summary>
	public delegate float Interpolator(float time, float start, float delta, float duration);

	public delegate void CompletionDelegate(EZAnimation anim);

	protected ANIM_MODE m_mode;
	protected Interpolator m_interpolator;
	protected float m_duration;
	protected float m_delay;
	protected float m_elapsed;
	protected bool m_begun;
	protected bool m_running;
	protected CompletionDelegate m_startDelegate;
	protected CompletionDelegate m_completedDelegate;

	public static Interpolator GetInterpolator(EASING_TYPE type)
	{
		return Linear;
	}

	static float Linear(float time, float start, float delta, float duration)
	{
		if (duration <= 0f)
		{
			return start + delta;
		}
		return delta * (time / duration) + start;
	}

	/// <summary>Forgets the start and completion delegates.</summary>
	public void Clear()
	{
		m_startDelegate = null;
		m_completedDelegate = null;
	}

	/// <summary>Stops the animation where it is; the completion delegate is not called.</summary>
	public void Stop()
	{
		m_running = false;
		EZAnimator.Remove(this);
	}

	/// <summary>False once the animated object is destroyed.</summary>
	protected abstract bool SubjectAlive();

	/// <summary>Reads the start value (To mode: the current value) when the animation begins.</summary>
	protected abstract void Begin();

	/// <summary>Sets the value at fraction f (0 = start, 1 = end) of the move.</summary>
	protected abstract void Apply(float f);

	protected void Run(ANIM_MODE mode, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		m_mode = mode;
		m_interpolator = interp ?? GetInterpolator(EASING_TYPE.Linear);
		m_duration = Mathf.Max(0f, dur);
		m_delay = Mathf.Max(0f, delay);
		m_elapsed = 0f;
		m_begun = false;
		m_running = true;
		m_startDelegate = startDel;
		m_completedDelegate = del;
		if (m_delay <= 0f)
		{
			BeginNow();
		}
		EZAnimator.Add(this);
	}

	void BeginNow()
	{
		m_begun = true;
		Begin();
		Apply(0f);
		if (m_startDelegate != null)
		{
			m_startDelegate(this);
		}
	}

	/// <summary>Advances by dt seconds; false when the animation is over.</summary>
	internal bool Step(float dt)
	{
		if (!m_running)
		{
			return false;
		}
		if (!SubjectAlive())
		{
			m_running = false;
			return false;
		}
		m_elapsed += dt;
		if (!m_begun)
		{
			if (m_elapsed < m_delay)
			{
				return true;
			}
			m_elapsed -= m_delay;
			BeginNow();
			if (!m_running)
			{
				return false;
			}
		}
		if (m_elapsed < m_duration)
		{
			Apply(m_interpolator(m_elapsed, 0f, 1f, m_duration));
			return true;
		}
		Apply(1f);
		m_running = false;
		if (m_completedDelegate != null)
		{
			m_completedDelegate(this);
		}
		return false;
	}
}

/// <summary>
/// The hidden object that steps every running EZAnimation once a frame. It is made on first use
/// and survives scene loads.
/// </summary>
public class EZAnimator : MonoBehaviour
{
	static EZAnimator s_runner;
	static List<EZAnimation> s_anims = new List<EZAnimation>();

	internal static void Add(EZAnimation anim)
	{
		if (s_runner == null)
		{
			GameObject go = new GameObject("EZAnimator");
			DontDestroyOnLoad(go);
			s_runner = go.AddComponent<EZAnimator>();
		}
		if (!s_anims.Contains(anim))
		{
			s_anims.Add(anim);
		}
	}

	internal static void Remove(EZAnimation anim)
	{
		s_anims.Remove(anim);
	}

	void Update()
	{
		float dt = Time.deltaTime;
		// Animations started by a completion delegate wait for the next frame.
		EZAnimation[] now = s_anims.ToArray();
		foreach (EZAnimation anim in now)
		{
			if (!s_anims.Contains(anim))
			{
				continue;
			}
			bool goesOn;
			try
			{
				goesOn = anim.Step(dt);
			}
			catch (System.Exception e)
			{
				Debug.LogException(e);
				goesOn = false;
			}
			if (!goesOn)
			{
				s_anims.Remove(anim);
			}
		}
	}
}
