using UnityEngine;

// generic parameter class for all drag n drop events
public class EZDragDropParams
{
	public GameObject		draggedObject;	// the object being dragged
	public IUIObject			sourceControl;	// user control the object was dragged from (may be null if not dragged from a user control)
	public IUIObject			dest;			// user control that's currently the target of dragging (may be null if not a target)
	public Vector2			pos;			// the last recorded position of the drag operation
	public Vector2			delta;				// difference in pos vs last pos
	public EZDragDropEvent 	event_type;		// what event is is?
	public KeyCode 			mouseOrLastTouch;
}

/// <summary>
/// Every drag-and-drop event reaches handlers as one EZDragDropParams. Check event_type first, and
/// allow for sourceControl and dest being null.
/// </summary>
public delegate void EZDragDropDelegate(EZDragDropParams parms);

// this enum represents the events sent by EZDragDropManager to the game
public enum EZDragDropEvent
{
	Begin,			// dragging started
	Update,			// dragging updated
	DragEnter,		// dragged object is over a valid target
	DragExit,		// dragged object left a valid target (ondrop will not be called)
	Cancelled,		// drag cancelled
	CancelDone, 	// the done state of a cancel
	Dropped			// the drag was successfully dropped on a valid target
}
