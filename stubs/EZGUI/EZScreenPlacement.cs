// Stand-in for EZ GUI's EZScreenPlacement (customised build): keeps an object's screen position and places its transform from it.
using UnityEngine;

/// <summary>
/// Places its object at screenPos, in pixels from the screen edge, centre or object that relativeTo
/// names (y grows upward, so with SCREEN_TOP a position below the top edge is negative). The screen
/// point becomes a world position through renderCamera; without one the UI is in screen pixels and
/// the world position is the screen point itself. NONE means absolute pixels from the bottom-left.
/// </summary>
public class EZScreenPlacement : MonoBehaviour
{
	public enum HORIZONTAL_ALIGN
	{
		NONE,
		SCREEN_LEFT,
		SCREEN_RIGHT,
		SCREEN_CENTER,
		OBJECT
	}

	public enum VERTICAL_ALIGN
	{
		NONE,
		SCREEN_TOP,
		SCREEN_BOTTOM,
		SCREEN_CENTER,
		OBJECT
	}

	/// <summary>
	/// What screenPos is measured from. A struct, so each placement (and each copy of one) has its own.
	/// </summary>
	[System.Serializable]
	public struct RelativeTo
	{
		public HORIZONTAL_ALIGN horizontal;
		public VERTICAL_ALIGN vertical;

		public RelativeTo(HORIZONTAL_ALIGN h, VERTICAL_ALIGN v)
		{
			horizontal = h;
			vertical = v;
		}
	}

	public Camera renderCamera;
	public Vector3 screenPos = Vector3.zero;
	public RelativeTo relativeTo = new RelativeTo(HORIZONTAL_ALIGN.SCREEN_LEFT, VERTICAL_ALIGN.SCREEN_TOP);
	public Transform relativeObject;
	/// <summary>Customised build: kept as set (the placement does not scale the object here).</summary>
	public bool scaleX;
	public bool scaleY;

	void Start()
	{
		PositionOnScreen();
	}

	/// <summary>Places the object at the current screenPos.</summary>
	public void PositionOnScreen()
	{
		transform.position = ScreenPosToWorld(screenPos);
	}

	public void PositionOnScreen(Vector3 pos)
	{
		screenPos = pos;
		PositionOnScreen();
	}

	public void PositionOnScreen(int x, int y, float depth)
	{
		PositionOnScreen(new Vector3(x, y, depth));
	}

	/// <summary>Customised build: places the object at pos at once, whatever state it is in.</summary>
	public void ForcePositionOnScreen(Vector3 pos)
	{
		PositionOnScreen(pos);
	}

	Vector3 ScreenPosToWorld(Vector3 pos)
	{
		Camera cam = renderCamera;
		Vector3 objScreen = Vector3.zero;
		bool byObject = relativeTo.horizontal == HORIZONTAL_ALIGN.OBJECT || relativeTo.vertical == VERTICAL_ALIGN.OBJECT;
		if (byObject && relativeObject != null)
		{
			objScreen = cam != null ? cam.WorldToScreenPoint(relativeObject.position) : relativeObject.position;
		}

		float x = pos.x;
		switch (relativeTo.horizontal)
		{
			case HORIZONTAL_ALIGN.SCREEN_RIGHT: x = Screen.width + pos.x; break;
			case HORIZONTAL_ALIGN.SCREEN_CENTER: x = Screen.width * 0.5f + pos.x; break;
			case HORIZONTAL_ALIGN.OBJECT: x = objScreen.x + pos.x; break;
		}
		float y = pos.y;
		switch (relativeTo.vertical)
		{
			case VERTICAL_ALIGN.SCREEN_TOP: y = Screen.height + pos.y; break;
			case VERTICAL_ALIGN.SCREEN_CENTER: y = Screen.height * 0.5f + pos.y; break;
			case VERTICAL_ALIGN.OBJECT: y = objScreen.y + pos.y; break;
		}

		if (cam == null)
		{
			return new Vector3(x, y, pos.z);
		}
		// The camera's depth is measured from it; the placement's z is that distance.
		return cam.ScreenToWorldPoint(new Vector3(x, y, pos.z));
	}
}
