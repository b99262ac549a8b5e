// Stand-in for EZ GUI's SpriteText (customised build): text state, colour, hidden, and a plain width/line measure.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A text label. It keeps the text, colour, anchor and hidden state and draws nothing.
/// Measuring rule (no font metrics here; the UI works in screen pixels): a character is
/// characterSize * characterSpacing * 0.5 pixels wide, or twice that for a full-width (CJK) character
/// at U+2E80 or above; a line break is zero wide. When maxWidth is above 0 a line is wrapped before
/// the character that would make it wider than maxWidth, at the last space of the line if it has one.
/// </summary>
public class SpriteText : MonoBehaviour
{
	public enum Anchor_Pos
	{
		Upper_Left,
		Upper_Center,
		Upper_Right,
		Middle_Left,
		Middle_Center,
		Middle_Right,
		Lower_Left,
		Lower_Center,
		Lower_Right
	}

	public string text = string.Empty;
	public TextAsset font;
	/// <summary>Height of a character in pixels.</summary>
	public float characterSize = 20f;
	/// <summary>Spacing factor between characters: 1 is the font's own spacing.</summary>
	public float characterSpacing = 1f;
	/// <summary>Widest a line may be before it wraps, in pixels; 0 never wraps.</summary>
	public float maxWidth;
	public Anchor_Pos anchor = Anchor_Pos.Upper_Left;
	public Color color = Color.white;
	public Camera renderCamera;
	public bool hideAtStart;
	/// <summary>Customised build: for right-to-left languages, digits are kept in their order.</summary>
	public bool dontReverseNumber;
	/// <summary>Customised build: a scroll list must not show this text when it shows its item.</summary>
	public bool IsNeedAlwayHide;
	/// <summary>Customised build: true until an animation passing AnimationFinish is started and this is cleared.</summary>
	public bool m_AnimateFinish = true;

	[SerializeField]
	bool m_hidden;
	bool m_hideForScroll;
	bool m_started;

	public string Text
	{
		get { return text; }
		set { text = value; }
	}

	public Anchor_Pos Anchor
	{
		get { return anchor; }
		set { anchor = value; }
	}

	public Color Color
	{
		get { return color; }
		set { SetColor(value); }
	}

	public void SetColor(Color c)
	{
		color = c;
	}

	/// <summary>Customised build: changes only the alpha of the colour.</summary>
	public void SetColorAlpha(float a)
	{
		color.a = a;
	}

	/// <summary>
	/// The game calls Start by hand on texts it sets up before their first frame; running it twice
	/// changes nothing.
	/// </summary>
	public void Start()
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

	public void Hide(bool tf)
	{
		m_hidden = tf;
	}

	public bool IsHidden()
	{
		return m_hidden;
	}

	/// <summary>
	/// Customised build: hides or shows the text and records it, so a scroll list that shows its
	/// items again leaves this one as it was set here.
	/// </summary>
	public void SetHideForScroll(bool tf)
	{
		m_hideForScroll = tf;
		Hide(tf);
	}

	/// <summary>Customised build: completion delegate that sets m_AnimateFinish.</summary>
	public void AnimationFinish(EZAnimation anim)
	{
		m_AnimateFinish = true;
	}

	float CharWidth(char c)
	{
		if (c == '\n' || c == '\r')
		{
			return 0f;
		}
		float w = characterSize * characterSpacing * 0.5f;
		return c >= '\u2E80' ? w * 2f : w;
	}

	float LineWidth(string line)
	{
		float w = 0f;
		for (int i = 0; i < line.Length; i++)
		{
			w += CharWidth(line[i]);
		}
		return w;
	}

	/// <summary>The lines the text shows as, after its line breaks and wrapping at maxWidth.</summary>
	List<string> WrapLines(string s)
	{
		List<string> lines = new List<string>();
		string[] paragraphs = (s ?? string.Empty).Replace("\r\n", "\n").Split('\n');
		foreach (string para in paragraphs)
		{
			if (maxWidth <= 0f)
			{
				lines.Add(para);
				continue;
			}
			string rest = para;
			while (true)
			{
				float w = 0f;
				int fit = 0;
				while (fit < rest.Length && (fit == 0 || w + CharWidth(rest[fit]) <= maxWidth))
				{
					w += CharWidth(rest[fit]);
					fit++;
				}
				if (fit >= rest.Length)
				{
					lines.Add(rest);
					break;
				}
				int space = rest[fit] == ' ' ? fit : rest.LastIndexOf(' ', fit - 1, fit);
				int cut = space > 0 ? space + 1 : fit;
				lines.Add(rest.Substring(0, cut).TrimEnd(' '));
				rest = rest.Substring(cut);
			}
		}
		return lines;
	}

	/// <summary>Width in pixels the given string takes in this text's size (its widest line).</summary>
	public float GetScreenWidth(string s)
	{
		float widest = 0f;
		foreach (string line in (s ?? string.Empty).Replace("\r\n", "\n").Split('\n'))
		{
			widest = Mathf.Max(widest, LineWidth(line));
		}
		return widest;
	}

	/// <summary>Width in pixels of the widest shown line of the current text.</summary>
	public float TotalScreenWidth
	{
		get
		{
			float widest = 0f;
			foreach (string line in WrapLines(text))
			{
				widest = Mathf.Max(widest, LineWidth(line));
			}
			return widest;
		}
	}

	/// <summary>Customised build: how many lines the current text shows as (see the rule above).</summary>
	public int GetDisplayLineCount()
	{
		return WrapLines(text).Count;
	}
}
