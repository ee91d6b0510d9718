using UnityEngine;

// A long list shown with a few reused items: the children of this object. Item realIndex stands
// at x = realIndex * itemSize, and the window shows two items fewer than there are, with one
// spare item on each side. Dragging an item scrolls the list by moving this object sideways (a
// drag of one pixel moves one unit). Items that leave the window move to the indices that come
// into it and are refilled through onInitializeItem(item, its child index, its realIndex).
// realIndex stays within 0..count-1.
public class NewWrapContent : MonoBehaviour
{
	public delegate void OnInitializeItem(Transform item, int index, int realIndex);
	public OnInitializeItem onInitializeItem;

	public int itemSize = 200;
	public int count = 60;

	private Transform[] items;
	private Vector3 origin;
	// How far the list has moved left, in x units; scroll / itemSize is the realIndex at the left
	// edge of the window.
	private float scroll;

	void Awake()
	{
		origin = transform.localPosition;
		items = new Transform[transform.childCount];
		for (int i = 0; i < items.Length; i++)
		{
			items[i] = transform.GetChild(i);
			UIEventListener.Get(items[i].gameObject).onDrag += OnDragItem;
		}
	}

	// Scrolls so that the item of realIndex `to` stands at the left edge (as far as the ends
	// allow), and refills every item. The list keeps its own position, so `from`, the index the
	// caller last saw there, is not needed to get there.
	public void MoveRelative(int from, int to)
	{
		SetScroll(to * itemSize);
		Reset();
	}

	// Lays the items out one after another from the first index the window needs and refills all
	// of them.
	public void Reset()
	{
		int first = FirstIndex();
		for (int i = 0; i < items.Length; i++)
		{
			Place(i, first + i);
		}
	}

	// Moves only the items outside the window to the indices it lacks, and refills those.
	public void WrapContent()
	{
		int first = FirstIndex();
		bool[] held = new bool[items.Length];
		for (int i = 0; i < items.Length; i++)
		{
			int slot = GetRealIndex(items[i]) - first;
			if (slot >= 0 && slot < items.Length)
			{
				held[slot] = true;
			}
		}
		int free = 0;
		for (int i = 0; i < items.Length; i++)
		{
			int slot = GetRealIndex(items[i]) - first;
			if (slot < 0 || slot >= items.Length)
			{
				while (held[free])
				{
					free++;
				}
				held[free] = true;
				Place(i, first + free);
			}
		}
	}

	public int GetRealIndex(Transform item)
	{
		return GetRealIndex(item.localPosition.x);
	}

	public int GetRealIndex(float x)
	{
		return Mathf.RoundToInt(x / itemSize);
	}

	// The realIndex of the first item: one before the left edge, kept within the list.
	private int FirstIndex()
	{
		return Mathf.Clamp(Mathf.FloorToInt(scroll / itemSize) - 1, 0, count - items.Length);
	}

	private void Place(int index, int realIndex)
	{
		Vector3 pos = items[index].localPosition;
		pos.x = realIndex * itemSize;
		items[index].localPosition = pos;
		if (onInitializeItem != null)
		{
			onInitializeItem(items[index], index, realIndex);
		}
	}

	// At the far end the window shows the last items, up to realIndex count - 1.
	private void SetScroll(float x)
	{
		scroll = Mathf.Clamp(x, 0f, (count - items.Length + 2) * itemSize);
		transform.localPosition = origin - new Vector3(scroll, 0f, 0f);
	}

	private void OnDragItem(GameObject go, Vector2 delta)
	{
		SetScroll(scroll - delta.x);
		WrapContent();
	}
}
