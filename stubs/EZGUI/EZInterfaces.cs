// Stand-in for EZ GUI's control interfaces and pointer record (IUIObject, IUIListObject, IKeyFocusable, IEZDragDrop, POINTER_INFO).
using UnityEngine;

/// <summary>
/// What every EZ GUI control offers: its object, its name and its enabled flag.
/// </summary>
public interface IUIObject
{
	GameObject gameObject { get; }

	Transform transform { get; }

	string name { get; set; }

	bool controlIsEnabled { get; set; }
}

/// <summary>
/// An item held by a UIScrollList.
/// </summary>
public interface IUIListObject : IUIObject
{
	int Index { get; set; }

	UIScrollList List { get; set; }
}

/// <summary>
/// A control that takes keyboard text while it has the focus (UIManager.FocusObject).
/// </summary>
public interface IKeyFocusable
{
	string Content { get; }

	/// <summary>
	/// Sets the text as typed; insert comes back as the caret position after it.
	/// </summary>
	string SetInputText(string inputText, ref int insert);

	/// <summary>
	/// The keyboard's Done/Return: the typed text is final.
	/// </summary>
	void Commit();
}

/// <summary>
/// A control that can be dragged and dropped.
/// </summary>
public interface IEZDragDrop
{
	void SetDragDropDelegate(EZDragDropDelegate del);

	void OnEZDragDrop_Internal(EZDragDropParams parms);
}

/// <summary>
/// One pointer (mouse or touch) event as a control receives it.
/// </summary>
public struct POINTER_INFO
{
	public enum INPUT_EVENT
	{
		NO_CHANGE,
		PRESS,
		RELEASE,
		TAP,
		MOVE,
		DRAG,
		RELEASE_OFF
	}

	public INPUT_EVENT evt;
	/// <summary>Pointer position in screen pixels.</summary>
	public Vector3 devicePos;
	public IUIObject targetObj;
}
