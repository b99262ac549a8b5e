// Stand-in for EZ GUI's UIListItemContainer (customised build): an object holding controls, as one item of a UIScrollList.
using UnityEngine;

/// <summary>
/// One item of a scroll list that groups the controls under it. The customised build's control
/// edge (IsNeedControlEdge, ControlEdgeTopY, ControlEdgeBottomY: pixel offsets above and below the
/// item within which its controls take part in the list's clipping) is kept as the game sets it;
/// the stand-in list clips nothing.
/// </summary>
public class UIListItemContainer : MonoBehaviour, IUIListObject
{
	public bool IsNeedControlEdge;
	public int ControlEdgeTopY;
	public int ControlEdgeBottomY;

	[SerializeField]
	bool m_controlIsEnabled = true;
	int m_index;
	UIScrollList m_list;

	public int Index
	{
		get { return m_index; }
		set { m_index = value; }
	}

	public UIScrollList List
	{
		get { return m_list; }
		set { m_list = value; }
	}

	public bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { m_controlIsEnabled = value; }
	}
}
