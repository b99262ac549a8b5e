// Stand-in for EZ GUI's animation helpers used by the game: FadeSprite, FadeText, AnimateScale, AnimateScreenPosition, AnimatePosition.
using UnityEngine;

/// <summary>Fades a sprite's colour (SpriteRoot.SetColor).</summary>
public class FadeSprite : EZAnimation
{
	SpriteRoot m_sprite;
	Color m_from;
	Color m_to;

	public static FadeSprite Do(SpriteRoot sprite, ANIM_MODE mode, Color begin, Color dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		FadeSprite anim = new FadeSprite();
		anim.m_sprite = sprite;
		anim.m_from = begin;
		anim.m_to = dest;
		anim.Run(mode, interp, dur, delay, startDel, del);
		return anim;
	}

	protected override bool SubjectAlive()
	{
		return m_sprite != null;
	}

	protected override void Begin()
	{
		if (m_mode == ANIM_MODE.To)
		{
			m_from = m_sprite.Color;
		}
	}

	protected override void Apply(float f)
	{
		m_sprite.SetColor(m_from + (m_to - m_from) * f);
	}
}

/// <summary>Fades a text's colour (SpriteText.SetColor).</summary>
public class FadeText : EZAnimation
{
	SpriteText m_text;
	Color m_from;
	Color m_to;

	public static FadeText Do(SpriteText text, ANIM_MODE mode, Color begin, Color dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		FadeText anim = new FadeText();
		anim.m_text = text;
		anim.m_from = begin;
		anim.m_to = dest;
		anim.Run(mode, interp, dur, delay, startDel, del);
		return anim;
	}

	protected override bool SubjectAlive()
	{
		return m_text != null;
	}

	protected override void Begin()
	{
		if (m_mode == ANIM_MODE.To)
		{
			m_from = m_text.Color;
		}
	}

	protected override void Apply(float f)
	{
		m_text.SetColor(m_from + (m_to - m_from) * f);
	}
}

/// <summary>Scales an object (transform.localScale).</summary>
public class AnimateScale : EZAnimation
{
	GameObject m_subject;
	Vector3 m_from;
	Vector3 m_to;

	public static AnimateScale Do(GameObject sub, ANIM_MODE mode, Vector3 begin, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		AnimateScale anim = new AnimateScale();
		anim.m_subject = sub;
		anim.m_from = begin;
		anim.m_to = dest;
		anim.Run(mode, interp, dur, delay, startDel, del);
		return anim;
	}

	/// <summary>Scales from the current scale to dest.</summary>
	public static AnimateScale Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		return Do(sub, ANIM_MODE.To, Vector3.zero, dest, interp, dur, delay, startDel, del);
	}

	protected override bool SubjectAlive()
	{
		return m_subject != null;
	}

	protected override void Begin()
	{
		if (m_mode == ANIM_MODE.To)
		{
			m_from = m_subject.transform.localScale;
		}
	}

	protected override void Apply(float f)
	{
		m_subject.transform.localScale = m_from + (m_to - m_from) * f;
	}
}

/// <summary>
/// Moves an object on screen through its EZScreenPlacement (screenPos, in the placement's own
/// alignment). An object without a placement is only timed.
/// </summary>
public class AnimateScreenPosition : EZAnimation
{
	GameObject m_subject;
	EZScreenPlacement m_placement;
	Vector3 m_from;
	Vector3 m_to;

	public static AnimateScreenPosition Do(GameObject sub, ANIM_MODE mode, Vector3 begin, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		AnimateScreenPosition anim = new AnimateScreenPosition();
		anim.m_subject = sub;
		anim.m_placement = sub != null ? sub.GetComponent<EZScreenPlacement>() : null;
		anim.m_from = begin;
		anim.m_to = dest;
		anim.Run(mode, interp, dur, delay, startDel, del);
		return anim;
	}

	/// <summary>Moves from the current screen position to dest (the game also passes FromTo here).</summary>
	public static AnimateScreenPosition Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		return Do(sub, ANIM_MODE.To, Vector3.zero, dest, interp, dur, delay, startDel, del);
	}

	protected override bool SubjectAlive()
	{
		return m_subject != null;
	}

	protected override void Begin()
	{
		if (m_mode == ANIM_MODE.To && m_placement != null)
		{
			m_from = m_placement.screenPos;
		}
	}

	protected override void Apply(float f)
	{
		if (m_placement != null)
		{
			m_placement.PositionOnScreen(m_from + (m_to - m_from) * f);
		}
	}
}

/// <summary>Moves an object in its parent's space (transform.localPosition).</summary>
public class AnimatePosition : EZAnimation
{
	GameObject m_subject;
	Vector3 m_from;
	Vector3 m_to;

	public static AnimatePosition Do(GameObject sub, ANIM_MODE mode, Vector3 begin, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		AnimatePosition anim = new AnimatePosition();
		anim.m_subject = sub;
		anim.m_from = begin;
		anim.m_to = dest;
		anim.Run(mode, interp, dur, delay, startDel, del);
		return anim;
	}

	/// <summary>Customised build: no delay and no delegates.</summary>
	public static AnimatePosition Do(GameObject sub, ANIM_MODE mode, Vector3 begin, Vector3 dest, Interpolator interp, float dur)
	{
		return Do(sub, mode, begin, dest, interp, dur, 0f, null, null);
	}

	protected override bool SubjectAlive()
	{
		return m_subject != null;
	}

	protected override void Begin()
	{
		if (m_mode == ANIM_MODE.To)
		{
			m_from = m_subject.transform.localPosition;
		}
	}

	protected override void Apply(float f)
	{
		m_subject.transform.localPosition = m_from + (m_to - m_from) * f;
	}
}
