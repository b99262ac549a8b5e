// Stand-in for EZ GUI's UIScrollList: an ordered list of item objects with a scroll position, drawing nothing.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scrolling list. It holds its items in order (each item object becomes a child of the list),
/// keeps their Index and List, and a scroll position from 0 (first item) to 1 (last item). It lays
/// nothing out and clips nothing: item positions stay where the game puts them.
/// </summary>
public class UIScrollList : MonoBehaviour
{
	/// <summary>Width and height of the visible area, in pixels.</summary>
	public Vector2 viewableArea;
	public float extraEndSpacing;
	public bool touchScroll = true;
	public Camera renderCamera;

	List<IUIListObject> m_items = new List<IUIListObject>();
	float m_scrollPos;

	public int Count
	{
		get { return m_items.Count; }
	}

	/// <summary>0 when the first item is at the top, 1 when the last one is.</summary>
	public float ScrollPosition
	{
		get { return m_scrollPos; }
	}

	public IUIListObject GetItem(int index)
	{
		if (index < 0 || index >= m_items.Count)
		{
			return null;
		}
		return m_items[index];
	}

	/// <summary>
	/// Adds an item object at the end. The object's list item component is used, or a
	/// UIListItemContainer is added when it has none (the real prefabs carry one).
	/// </summary>
	public void AddItem(GameObject itemGO)
	{
		if (itemGO == null)
		{
			return;
		}
		IUIListObject item = itemGO.GetComponent(typeof(IUIListObject)) as IUIListObject;
		if (item == null)
		{
			item = itemGO.AddComponent<UIListItemContainer>();
		}
		itemGO.transform.parent = transform;
		item.List = this;
		m_items.Add(item);
		PositionItems();
	}

	public void RemoveItem(int index, bool destroy)
	{
		if (index < 0 || index >= m_items.Count)
		{
			return;
		}
		IUIListObject item = m_items[index];
		m_items.RemoveAt(index);
		DropItem(item, destroy);
		PositionItems();
	}

	public void ClearList(bool destroy)
	{
		List<IUIListObject> old = m_items;
		m_items = new List<IUIListObject>();
		foreach (IUIListObject item in old)
		{
			DropItem(item, destroy);
		}
		m_scrollPos = 0f;
	}

	void DropItem(IUIListObject item, bool destroy)
	{
		Object obj = item as Object;
		if (obj == null)
		{
			return;
		}
		item.List = null;
		if (destroy)
		{
			Destroy(item.gameObject);
		}
	}

	/// <summary>Sets each item's Index to its place in the list (after items are added or removed).</summary>
	public void PositionItems()
	{
		m_items.RemoveAll(delegate(IUIListObject i) { return (i as Object) == null; });
		for (int i = 0; i < m_items.Count; i++)
		{
			m_items[i].Index = i;
		}
		m_scrollPos = Mathf.Clamp01(m_scrollPos);
	}

	public void RepositionItems()
	{
		PositionItems();
	}

	public void ScrollToItem(int index)
	{
		ScrollToItem(index, 0f);
	}

	/// <summary>Scrolls so the item is at the top; the stand-in arrives at once, whatever scrollTime.</summary>
	public void ScrollToItem(int index, float scrollTime)
	{
		int last = m_items.Count - 1;
		m_scrollPos = last > 0 ? Mathf.Clamp01((float)Mathf.Clamp(index, 0, last) / last) : 0f;
	}

	/// <summary>Sets the visible area from a size in pixels (pixels are world units here).</summary>
	public void SetViewableAreaPixelDimensions(Camera cam, int width, int height)
	{
		viewableArea = new Vector2(width, height);
	}
}
