// Stand-in for EZ GUI's UIRadioBtn: a true/false control in a group of its siblings, invoking methodToInvoke on a tap.
using UnityEngine;

/// <summary>
/// A radio button. Its group is the radio buttons with the same radioGroup under the same parent;
/// setting one true sets the others false. A tap sets it true, or turns it over when it is alone in
/// its group (a lone radio button is an on/off switch); then methodToInvoke is called (no strParam
/// or int here; see AutoSpriteControlBase.InvokeByName). A change of Value calls the value-changed
/// delegates. SetState only changes the state shown (0 = on, 1 = off, 2 = disabled), not Value.
/// </summary>
public class UIRadioBtn : AutoSpriteControlBase, IRadioButton
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = string.Empty;
	public int radioGroup;

	[SerializeField]
	bool m_value;
	[SerializeField]
	int m_stateIndex = 1;

	public bool Value
	{
		get { return m_value; }
		set
		{
			bool was = m_value;
			m_value = value;
			if (value)
			{
				foreach (UIRadioBtn other in GroupMembers())
				{
					if (other != this && other.m_value)
					{
						other.Value = false;
					}
				}
			}
			SetState(m_value ? 0 : 1);
			if (was != m_value)
			{
				CallChangeDelegate();
			}
		}
	}

	public void SetState(int stateNum)
	{
		m_stateIndex = stateNum;
	}

	System.Collections.Generic.List<UIRadioBtn> GroupMembers()
	{
		System.Collections.Generic.List<UIRadioBtn> members = new System.Collections.Generic.List<UIRadioBtn>();
		Transform parent = transform.parent;
		if (parent == null)
		{
			members.Add(this);
			return members;
		}
		for (int i = 0; i < parent.childCount; i++)
		{
			UIRadioBtn r = parent.GetChild(i).GetComponent<UIRadioBtn>();
			if (r != null && r.radioGroup == radioGroup)
			{
				members.Add(r);
			}
		}
		return members;
	}

	protected override void HandleInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
		{
			return;
		}
		Value = GroupMembers().Count > 1 ? true : !m_value;
		InvokeByName(scriptWithMethodToInvoke, methodToInvoke, string.Empty, 0);
	}
}
