// Stand-in for EZ GUI's SpriteRoot (customised build): the state of a sprite (size, colour, UVs, hidden) without drawing it.
using UnityEngine;

/// <summary>
/// Base of every EZ GUI sprite and control. It keeps what the game reads and writes (size, colour,
/// UVs, hidden, truncation) and draws nothing. The UI works in screen pixels here: one world unit
/// of a sprite is one pixel, so PixelSize and width/height are the same numbers.
/// The customised build adds the Animate*Finish flags: each is true until the game clears it after
/// starting an animation that passes the matching *Finish method as its completion delegate.
/// </summary>
public abstract class SpriteRoot : MonoBehaviour
{
	public enum ANCHOR_METHOD
	{
		UPPER_LEFT,
		UPPER_CENTER,
		UPPER_RIGHT,
		MIDDLE_LEFT,
		MIDDLE_CENTER,
		MIDDLE_RIGHT,
		BOTTOM_LEFT,
		BOTTOM_CENTER,
		BOTTOM_RIGHT,
		TEXTURE_OFFSET
	}

	public float width;
	public float height;
	public Color color = Color.white;
	public ANCHOR_METHOD anchor = ANCHOR_METHOD.MIDDLE_CENTER;
	public bool hideAtStart;
	/// <summary>Customised build: a scroll list must not show this sprite when it shows its item.</summary>
	public bool IsNeedAlwayHide;

	/// <summary>Customised build: completion flags, true until an animation is started and cleared.</summary>
	public bool AnimateAlphaFinish = true;
	public bool AnimateScaleFinish = true;
	public bool AnimatePositionFinish = true;

	[SerializeField]
	protected Rect m_uvs = new Rect(0f, 0f, 1f, 1f);
	[SerializeField]
	protected Vector2 m_imageSize;
	[SerializeField]
	protected bool m_hidden;
	protected bool m_hideForScroll;
	protected float m_truncateRight = 1f;
	protected bool m_started;

	/// <summary>
	/// The image is as large as the sprite was first made unless a prefab says otherwise: the size
	/// is taken before the first resize or the first read.
	/// </summary>
	void LatchImageSize()
	{
		if (m_imageSize == Vector2.zero)
		{
			m_imageSize = new Vector2(width, height);
		}
	}

	/// <summary>
	/// The game calls Start by hand on sprites it sets up before their first frame; running it
	/// twice changes nothing.
	/// </summary>
	public virtual void Start()
	{
		if (m_started)
		{
			return;
		}
		m_started = true;
		if (hideAtStart)
		{
			Hide(true);
		}
	}

	public virtual void Hide(bool tf)
	{
		m_hidden = tf;
	}

	public bool IsHidden()
	{
		return m_hidden;
	}

	/// <summary>
	/// Customised build: hides or shows the sprite and records it, so a scroll list that shows its
	/// items again leaves this one as it was set here.
	/// </summary>
	public void SetHideForScroll(bool tf)
	{
		m_hideForScroll = tf;
		Hide(tf);
	}

	public Color Color
	{
		get { return color; }
		set { SetColor(value); }
	}

	public virtual void SetColor(Color c)
	{
		color = c;
	}

	public void SetSize(float w, float h)
	{
		LatchImageSize();
		width = w;
		height = h;
	}

	/// <summary>Size on screen in pixels; setting it resizes the sprite (1 unit = 1 pixel).</summary>
	public Vector2 PixelSize
	{
		get { return new Vector2(width, height); }
		set { SetSize(value.x, value.y); }
	}

	public void SetPixelDimensions(Vector2 size)
	{
		SetSize(size.x, size.y);
	}

	public void SetPixelDimensions(int w, int h)
	{
		SetSize(w, h);
	}

	/// <summary>Size in pixels of the source image, whatever size the sprite is shown at.</summary>
	public Vector2 ImageSize
	{
		get
		{
			LatchImageSize();
			return m_imageSize;
		}
	}

	public virtual Rect GetUVs()
	{
		return m_uvs;
	}

	public virtual void SetUVs(Rect uv)
	{
		m_uvs = uv;
	}

	/// <summary>
	/// Shows only the left part of the sprite: 1 shows it whole, 0 shows nothing.
	/// </summary>
	public void TruncateRight(float pct)
	{
		m_truncateRight = Mathf.Clamp01(pct);
	}

	/// <summary>Completion delegate for an alpha animation: sets AnimateAlphaFinish.</summary>
	public void AlphaFinish(EZAnimation anim)
	{
		AnimateAlphaFinish = true;
	}

	/// <summary>Completion delegate for a scale animation: sets AnimateScaleFinish.</summary>
	public void ScaleFinish(EZAnimation anim)
	{
		AnimateScaleFinish = true;
	}

	/// <summary>Completion delegate for a position animation: sets AnimatePositionFinish.</summary>
	public void PositionFinish(EZAnimation anim)
	{
		AnimatePositionFinish = true;
	}
}
