// Stand-in for EZ GUI's UITextField (customised build): text entry state with focus, validation and commit delegates.
using UnityEngine;

/// <summary>
/// A text entry field. A tap (or UIManager.instance.FocusObject = field) gives it the focus and
/// calls the focus delegates. Typing is SetInputText: the validation delegate may change the text
/// first. Commit (the keyboard's Done) calls the commit delegates. The text shows in spriteText.
/// </summary>
public class UITextField : AutoSpriteControlBase, IKeyFocusable
{
	public delegate void FocusDelegate(UITextField field);

	/// <summary>Customised build: two parameters; returns the text to keep.</summary>
	public delegate string ValidationDelegate(UITextField field, string text);

	public SpriteText spriteText;

	[SerializeField]
	string m_text = string.Empty;
	FocusDelegate m_focusDelegate;
	EZKeyboardCommitDelegate m_commitDelegate;
	ValidationDelegate m_validationDelegate;

	public string Text
	{
		get { return m_text; }
		set
		{
			m_text = value ?? string.Empty;
			if (spriteText != null)
			{
				spriteText.Text = m_text;
			}
		}
	}

	public string Content
	{
		get { return Text; }
	}

	public void SetFocusDelegate(FocusDelegate del)
	{
		m_focusDelegate = del;
	}

	public void AddFocusDelegate(FocusDelegate del)
	{
		m_focusDelegate += del;
	}

	public void AddCommitDelegate(EZKeyboardCommitDelegate del)
	{
		m_commitDelegate += del;
	}

	public void SetValidationDelegate(ValidationDelegate del)
	{
		m_validationDelegate = del;
	}

	public string SetInputText(string inputText, ref int insert)
	{
		string t = inputText ?? string.Empty;
		if (m_validationDelegate != null)
		{
			t = m_validationDelegate(this, t);
		}
		Text = t;
		insert = Text.Length;
		return Text;
	}

	public void Commit()
	{
		if (m_commitDelegate != null)
		{
			m_commitDelegate(this);
		}
	}

	/// <summary>Called by UIManager when the field gets the focus.</summary>
	internal void GotFocus()
	{
		if (m_focusDelegate != null)
		{
			m_focusDelegate(this);
		}
	}

	protected override void HandleInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			UIManager.instance.FocusObject = this;
		}
	}
}
