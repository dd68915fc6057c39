using System.Collections.Generic;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

/// <summary>
/// Template item, instanced and used for adding items to the list.
/// Item list can be cleared and item reused.
/// To save memory, each list will share same item templates in one global list.
/// </summary>
public class Gfx2DListCtrl_ReusableItems : Gfx2DListCtrl
{
	public enum ScrollType
	{
		None,
		Horizontal,
		Vertical,
	}

	private ScrollType _scrollType = ScrollType.None;

	protected ScrollType GetScrollType
	{
		get
		{
			if (_scrollType == ScrollType.None)
			{
				if (horizontalScroll != ScrollMode.none)
					_scrollType = ScrollType.Horizontal;
				else if (verticalScroll != ScrollMode.none)
					_scrollType = ScrollType.Vertical;
			}
			return _scrollType;
		}
	}

	/// <summary>
	/// Total data (items) of the list.
	/// </summary>
	protected int GetTotalItemsCount
	{
		get
		{
			return itemDataList.Count;
		}
	}

	/// <summary>
	/// Visible items of the list.
	/// </summary>
	protected int GetVisibleItemsCount
	{
		get
		{
			return itemList.Count;
		}
	}

	/// <summary>
	/// Item's index in the visible list
	/// </summary>
	protected int FirstItemIndex
	{
		get
		{
			if (itemList.Count > 0)
				return itemList[0].ItemIndex;
			return -1;
		}
	}

	/// <summary>
	/// Maximum number of visible items
	/// </summary>
	[Tooltip("Maximum number of visible items")]
	public int visibleItemsCount = 1;

	/// <summary>
	/// Extra items created on Refresh(). Default 1, increase this to make SetItem call fewer times.
	/// </summary>
	[Tooltip("Extra items created on Refresh(). Default 1, increase this to make SetItem call fewer times.")]
	public int extraItemsCount = 1;

	/// <summary>
	/// Data of all items
	/// </summary>
	private List<Gfx2DListItemData> itemDataList = new List<Gfx2DListItemData>();

	/// <summary>
	/// Test only: items are out of the mask
	/// </summary>
	private List<Gfx2DListItem> extraItemsList = new List<Gfx2DListItem>();

	public override void Start()
	{
		base.Start();
	}

	/// <summary>
	/// Add one item data to the list
	/// </summary>
	/// <param name="itemData"></param>
	public override void AddItem(Gfx2DListItemData itemData, bool bRefreshLayout = false)
	{
		// Add one item to this list and keeps its index value
		itemData.itemIndex = itemDataList.Count;
		itemDataList.Add(itemData);
	}

	/// <summary>
	/// Remove all item data
	/// </summary>
	public override void Clear()
	{
		base.Clear();
		itemDataList.Clear();
	}

	public override void CreateExtraItems()
	{
		CreateExtraItems(0);
	}

	public override void CreateExtraItems(int maxItems)
	{
		for (int i = 0; i < maxItems + extraItemsCount; i++)
		{
			Gfx2DListItem newItem = GetNewItem(true);
			newItem.gameObject.SetActive(true);
			newItem.Rect2D.SetParent(contentRect);
			extraItemsList.Add(newItem);
		}

		maskRect.RefreshLayout();
	}

	public override void DisposeExtraItems()
	{
		foreach(Gfx2DListItem item in extraItemsList)
		{
			DisposeItem(item);
		}
		extraItemsList.Clear();
	}

	/// <summary>
	/// Update list layout
	/// </summary>
	/// <param name="bUpdateMask"></param>
	protected override void UpdateLayoutHorizontal(bool bUpdateMask)
	{
		if (bUpdateMask)
			maskRect.RefreshLayout();

		if (itemList.Count == 0 || itemDataList.Count <= visibleItemsCount)
		{
			contentRect.position = maskRect.position;
			horizontalOffset = 0;
			return;
		}

		bool bContinueUpdateLayout = false;
		float horizontalOffsetValue = horizontalOffset;

		// Scroll from left to right (scroll list items to right from left-most border)
		if (horizontalOffsetValue < 0)
		{
			// List start index > 0, display previous item
			if (FirstItemIndex > 0)
			{
				// Trying to dispose one item from this Content (from the last visible item).
				// This will help to calculate size more accuretely, if item pool is empty
				if (itemPool.Count <= 0)
				{
					DisposeItem(itemList[itemList.Count - 1]);
					contentRect.RefreshLayout(false);
				}
				// Save content size before new layout
				float contentSize = contentRect.size.x;
				// Add one item to left
				AddItemToList(itemDataList[FirstItemIndex - 1], false);
				contentRect.RefreshLayout(false);
				// Get updated content size
				float sizeDiff = contentRect.size.x - contentSize;
				// Update offset based on item size
				horizontalOffsetValue += sizeDiff;
				horizontalOffset = horizontalOffsetValue;
				// Continue updating layout
				bContinueUpdateLayout = true;
			}
			else // The first item: position is zero
			{
				horizontalOffsetValue = horizontalOffset = 0;
			}
		}
		else // Scroll from right to left: display remaining items
		{
			if (-horizontalOffsetValue + contentRect.size.x < maskRect.size.x)
			{
				// Scroll list items
				// There are more items, display the next one
				if (FirstItemIndex + itemList.Count < itemDataList.Count)
				{
					// Dispose one item to cache it for later use, then update size immediately
					// Item pool has one extra item: dispose nothing
					bool bDisposeFirst = false;
					if (itemPool.Count <= 0)
					{
						bDisposeFirst = true;
						DisposeItem(itemList[0]);
						contentRect.RefreshLayout(false);
					}
					// Save content size before new layout
					float contentSize = contentRect.size.x;
					// Add one more item to list
					AddItemToList(itemDataList[FirstItemIndex + itemList.Count], true);
					contentRect.RefreshLayout(false);
					// Update layout status immediately
					float sizeDiff = contentRect.size.x - contentSize;

					// If first item is disposed, the mask position must change
					if (bDisposeFirst)
					{
						horizontalOffsetValue -= sizeDiff;
						horizontalOffset -= sizeDiff;
					}

					// Continue updating layout
					bContinueUpdateLayout = true;
				}
				else // The last item: position is (content size - mask size)
				{
					horizontalOffsetValue = contentRect.size.x - maskRect.size.x;
					horizontalOffset = horizontalOffsetValue;
				}
			}
		}

		horizontalOffsetValue = -horizontalOffsetValue;

		// Mask X and Y coordinate of left-bottom corner
		Vector2 maskCornerPos = new Vector2(maskRect.position.x - maskRect.size.x * maskRect.pivot.x,
																		maskRect.position.y - maskRect.size.y * maskRect.pivot.y);
		// Content pivot position + offset == corner position
		maskCornerPos.x += horizontalOffsetValue;
		contentRect.position = new Vector2(maskCornerPos.x + contentRect.size.x * contentRect.pivot.x,
																			maskCornerPos.y + contentRect.size.y * contentRect.pivot.y);

		if (bContinueUpdateLayout)
			UpdateLayoutHorizontal(bUpdateMask);
	}

	/// <summary>
	/// Update list layout
	/// </summary>
	/// <param name="bUpdateMask"></param>
	protected override void UpdateLayoutVertical(bool bUpdateMask)
	{
		if (bUpdateMask)
			maskRect.RefreshLayout();

		if (itemList.Count == 0 || itemDataList.Count <= visibleItemsCount)
		{
			// The same as the first item. Just display at the top.
			float newContentWorldY = maskRect.size.y - contentRect.size.y;
			contentRect.position = maskRect.position + new Vector2(0, newContentWorldY);
			verticalOffset = 0;
			return;
		}

		bool bContinueUpdateLayout = false;
		float verticalOffsetValue = verticalOffset;
		float contentBorder = -verticalOffsetValue + contentRect.size.y;

		// Scroll from left to right (scroll list items to right from left-most border)
		if (verticalOffsetValue < 0)
		{
			// List start index > 0, display previous item
			if (FirstItemIndex > 0)
			{
				// Item pool has one extra item: dispose nothing
				bool bDisposeLast = false;

				if (itemPool.Count <= 0)
				{
					bDisposeLast = true;
					DisposeItem(itemList[itemList.Count - 1]);
					contentRect.RefreshLayout(false);
				}
				// Save content size before new layout
				float contentSize = contentRect.size.y;
				// Add one item to left
				AddItemToList(itemDataList[FirstItemIndex - 1], false);
				contentRect.RefreshLayout(false);
				// Get updated content size
				float sizeDiff = contentRect.size.y - contentSize;

				// If last item is disposed, the mask position must chang
				if (bDisposeLast)
				{
					// Update offset based on item size
					verticalOffsetValue += sizeDiff;
					verticalOffset = verticalOffsetValue;
				}

				// From (0 -> content size), convert to (content size -> 0)
				verticalOffsetValue = contentRect.size.y - maskRect.size.y - verticalOffsetValue;
				// Continue updating layout
				bContinueUpdateLayout = true;
			}
			else // The first item: position is zero
			{
				verticalOffsetValue = contentRect.size.y - maskRect.size.y;
				verticalOffset = 0;
			}
		}
		else // Scroll from right to left: display remaining items
		{
			// Change contentRect height and move up Y
			if (verticalOffsetValue + maskRect.size.y > contentRect.size.y)
			{
				// Scroll list items, or resize when the last item is repositioned
				// There are more items, display the next one
				if (FirstItemIndex + itemList.Count < itemDataList.Count)
				{
					bool bDisposeFirst = false;

					if (itemPool.Count <= 0)
					{
						bDisposeFirst = true;
						DisposeItem(itemList[0]);
						contentRect.RefreshLayout(false);
					}

					float contentSize = contentRect.size.y;
					// Add one more item to list
					AddItemToList(itemDataList[FirstItemIndex + itemList.Count], true);
					contentRect.RefreshLayout(false);
					// Update layout status immediately
					float sizeDiff = contentRect.size.y - contentSize;

					// If first item is disposed, the mask position must change
					if (bDisposeFirst)
					{
						verticalOffsetValue -= sizeDiff;
						verticalOffset = verticalOffsetValue;
					}

					bContinueUpdateLayout = true;
				}
				else // The last item: position is (content size - mask size)
				{
					verticalOffsetValue = contentRect.size.y - maskRect.size.y;
					verticalOffset = verticalOffsetValue;
				}
			}

			// From (0 -> content size), convert to (content size -> 0)
			verticalOffsetValue = contentRect.size.y - maskRect.size.y - verticalOffsetValue;
		}

		verticalOffsetValue = -verticalOffsetValue;

		// Mask X and Y coordinate of left-bottom corner
		Vector2 maskCornerPos = new Vector2(	maskRect.position.x - maskRect.size.x * maskRect.pivot.x,
																			maskRect.position.y - maskRect.size.y * maskRect.pivot.y);
		// Content pivot position + offset == corner position
		maskCornerPos.y += verticalOffsetValue;

		contentRect.position = new Vector2(maskCornerPos.x + contentRect.size.x * contentRect.pivot.x,
																		maskCornerPos.y + contentRect.size.y * contentRect.pivot.y);

		if (bContinueUpdateLayout)
			UpdateLayoutVertical(bUpdateMask);
	}

	protected override void RefreshItemIndex()
	{
		for (int i = 0; i < itemDataList.Count; i++)
		{
			itemDataList[i].itemIndex = i;
		}
	}

	/// <summary>
	/// Dispose one item and refresh list layout
	/// </summary>
	/// <param name="itemIdx"></param>
	/// <param name="bRefreshLayout"></param>
	public override void DisposeItem(int itemIdx, bool bRefreshLayout = true)
	{
		Gfx2DListItem item = GetItem(itemIdx);
		base.DisposeItem(itemIdx, item != null);

		if (item != null)
		{
			// Next item becomes the new first item
			int nextItemIndex = FirstItemIndex + itemList.Count;
			if (nextItemIndex < itemDataList.Count - 1)
			{
				AddItemToList(itemDataList[nextItemIndex], true);
				nextItemIndex++;
			}
			else
			if (FirstItemIndex > 0)
			{
				AddItemToList(itemDataList[FirstItemIndex - 1], false);
			}
		}
	}

	/// <summary>
	/// Datas must have item index set already
	/// </summary>
	public override void Refresh()
	{
		base.Clear();

		int maxItemCount = Mathf.Min(visibleItemsCount, itemDataList.Count);

		// List is empty, just add some more items
		for (int index = 0; index < maxItemCount; index++)
		{
			Gfx2DListItemData data = itemDataList[index];
			AddItemToList(data);
		}

		horizontalOffset = 0;
		verticalOffset = 0;

		// Update last index
		OnScroll(Vector2.one);
	}

	private void AddItemToList(Gfx2DListItemData data, bool bLast = true)
	{
		Gfx2DListItem item = GetNewItem(true);

		Gfx2DRect rect = item.Rect2D;
		rect.SetParent(contentRect);

		if (bLast)
		{
			rect._transform.SetAsLastSibling();
			itemList.Add(item);
		}
		else
		{
			rect._transform.SetAsFirstSibling();
			itemList.Insert(0, item);
		}

		item.gameObject.SetActive(true);
		item.SetItem(data);
	}

	public override Gfx2DListItemData GetSelectedItemData()
	{
		if (SelectedIndex < 0||	SelectedIndex >= itemDataList.Count)
		{
			return null;
		}

		return itemDataList[SelectedIndex];
	}

	public override int GetListItemCount()
	{
		return GetTotalItemsCount;
	}

	/// <summary>
	/// Returns max scrollable list position
	/// </summary>
	/// <returns></returns>
	public override float GetMaxScroll()
	{
		if (itemList.Count <= 1)
		{
			return 0;
		}
		else
		{
			int invisibleItemCount = this.itemDataList.Count - itemList.Count - FirstItemIndex;

			if (horizontalScroll != ScrollMode.none)
			{
				float itemOffset = Mathf.Abs(itemList[0].Rect2D.position.x - itemList[1].Rect2D.position.x);
				return contentRect.size.x - maskRect.size.x + invisibleItemCount * itemOffset;
			}
			else
			if (verticalScroll != ScrollMode.none)
			{
				float itemOffset = Mathf.Abs(itemList[0].Rect2D.position.y - itemList[1].Rect2D.position.y);
				return contentRect.size.y - maskRect.size.y + invisibleItemCount * itemOffset;
			}
			else
			{
				return 0;
			}
		}
	}

	/// <summary>
	/// Returns min scrollable list position
	/// </summary>
	/// <returns></returns>
	public override float GetMinScroll()
	{
		if (itemList.Count <= 1)
		{
			return 0;
		}
		else
		{
			int invisibleItemCount = itemDataList.Count - itemList.Count - FirstItemIndex;

			if (horizontalScroll != ScrollMode.none)
			{
				float itemOffset = Mathf.Abs(itemList[0].Rect2D.position.x - itemList[1].Rect2D.position.x);
				return -horizontalOffset - FirstItemIndex * itemOffset;
			}
			else
			if (verticalScroll != ScrollMode.none)
			{
				float itemOffset = Mathf.Abs(itemList[0].Rect2D.position.y - itemList[1].Rect2D.position.y);
				return -verticalOffset - FirstItemIndex * itemOffset;
			}
			else
			{
				return 0;
			}
		}
	}

	public override float GetItemScrollOffset(int itemIndex)
	{
		float maskTopOffsetValue = 0;
		if (itemList.Count < 1)
		{
			return 0;
		}
		else
			if (horizontalScroll != ScrollMode.none)
		{
			maskTopOffsetValue = maskRect.position.x - maskRect.pivot.x * maskRect.size.x;
		}
		else
		{
			maskTopOffsetValue = maskRect.position.y - maskRect.pivot.y * maskRect.size.y;
		}

		Gfx2DListItem item = GetItem(itemIndex);
		float itemScrollPos = 0;

		if (item != null)
		{
			if (itemIndex == 0)
			{
				if (horizontalScroll != ScrollMode.none)
				{
					return -horizontalOffset;
				}
				else
				{
					return -verticalOffset;
				}
			}
			else
			if (horizontalScroll != ScrollMode.none)
			{
				itemScrollPos = item.Rect2D.position.x - item.Rect2D.pivot.x * item.Rect2D.size.x;
			}
			else
			{
				itemScrollPos = item.Rect2D.position.y - item.Rect2D.pivot.y * item.Rect2D.size.y;
			}
		}
		else
		{
			if (itemList.Count <= 1)
			{
				return 0;
			}

			if (horizontalScroll != ScrollMode.none)
			{
				float itemOffset = Mathf.Abs(itemList[0].Rect2D.position.x - itemList[1].Rect2D.position.x);
				itemScrollPos = itemList[0].Rect2D.position.x - itemList[0].Rect2D.pivot.x * itemList[0].Rect2D.size.x;
				itemScrollPos += (itemIndex - FirstItemIndex) * itemOffset;

				if (itemIndex == 0)
				{
					// Focused on first item
					float posDiff = contentRect.position.x - contentRect.pivot.x * contentRect.size.x;
					itemScrollPos += itemScrollPos - posDiff;
				}
			}
		
			if (verticalScroll != ScrollMode.none)
			{
				float itemOffset = Mathf.Abs(itemList[0].Rect2D.position.y - itemList[1].Rect2D.position.y);
				itemScrollPos = itemList[0].Rect2D.position.y - itemList[0].Rect2D.pivot.y * itemList[0].Rect2D.size.y;
				itemScrollPos += (itemIndex - FirstItemIndex) * itemOffset;
			}
		}

		return itemScrollPos - maskTopOffsetValue;
	}
}
