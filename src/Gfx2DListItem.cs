using UnityEngine;

/// <summary>
/// Constant data for list/scroll item to reference. This data will not change once its added to UI list.
/// </summary>
public class Gfx2DListItemData
{
	public bool selected = false;

	/// <summary>
	/// Item's local position within the list
	/// </summary>
	public int itemIndex = -1;
}

/// <summary>
/// Dynamic data of a list item: [info], [selected flag] tells the netterminal which item is now selected so that you can process player action.
/// Item size is defined by MeshNode->GridRect style.
/// "isDraggable": check if it can be controlled by parent TableGFX
/// </summary>
public class Gfx2DListItem : Gfx2DComponent
{
	/// <summary>
	/// Constant data
	/// </summary>
	public Gfx2DListItemData data
	{
		get;
		set;
	}

	/// <summary>
	/// Any extra data?
	/// </summary>
	public int customData
	{
		get;
		set;
	}

	/// <summary>
	/// Owner list
	/// </summary>
	public IGfx2DList listCtrl = null;

	/// <summary>
	/// Item move animation playing, item should disable collider so that it cannot turn scroll
	/// animation into drag animation
	/// </summary>
	public bool isDraggable = true;

	/// <summary>
	/// Item's local position in the list
	/// </summary>
	public int ItemIndex
	{
		get
		{
			// Returns -1 while no data is assigned, matching the default itemIndex of unlisted
			// data.
			return data == null ? -1 : data.itemIndex;
		}
	}

	/// <summary>
	/// Slow removal done, fast removal will call this method immediately.
	/// </summary>
	/// <param name="animated">True if this item is removed by swiping</param>
	public virtual void OnDone(bool animated)
	{
	}

	/// <summary>
	/// Specify selected state.
	/// </summary>
	public virtual void Select(bool bSelect)
	{
		if (data != null)
			data.selected = bSelect;
		// Runs even with no data so a subclass can redraw the unselected look.
		RefreshContent ();
	}

	/// <summary>
	/// Assign item data
	/// </summary>
	public virtual void SetItem(Gfx2DListItemData itemData)
	{
		data = itemData;
	}

	/// <summary>
	/// Update widget appearance
	/// </summary>
	public virtual void RefreshContent()
	{
	}

	/// <summary>
	/// If current item can be changed by selection. For example, ring item cannot be equipped,
	/// so clicking on it will not result in current item switch. Button item can be switched
	/// when clicked. Disabled items, i.e. locked inventory, will be disabled.
	/// </summary>
	public virtual bool CanSelect()
	{
		return true;
	}

	/// <summary>
	/// Set item rect parent RenderQueue as MASK_CONTENT, child item as MASK_CUSTOM_1 + MASK index
	/// </summary>
	/// <param name="maskId"> 1 ~ Gfx2DConfig.MAX_MASK_COUNT, select from MASK_CUSTOM_1 + maskId </param>
	public virtual void SetMaskData(int maskId, bool bRenderMask)
	{
		Rect2D.maskId = maskId;
		// A maskId of zero or below turns masking off, so valid ids start at 1.
		Rect2D.isMask = maskId > 0;
		Rect2D.renderMask = bRenderMask;
		// Cleared so that an item reused from another list does not keep skipping the mask.
		Rect2D.ignoreMask = false;
	}

	/// <summary>
	/// Occurs in a rectangle fill layout group and its child items
	/// </summary>
	/// <param name="contentLayoutGroup"></param>
	/// <returns></returns>
	public virtual Vector2 GetSize(Gfx2DLayoutGroup contentLayoutGroup)
	{
		// Horizontal fixed, return item horizontal size
		if (Rect2D.aspectRatio > 0)
		{
			// With a fixed width the height follows from the aspect ratio, e.g. width 100 at ratio
			// 2 gives height 50.
			if (contentLayoutGroup.IsHorizontalFixed())
			{
				float itemHorizontalSize = contentLayoutGroup.GetItemHorizontalSize();
				return new Vector2(itemHorizontalSize, itemHorizontalSize / Rect2D.aspectRatio);
			}
			else		// Horizontal free: use item fixed size to calculate actual item size
			{
				// Otherwise the height is fixed and the width is derived, e.g. height 50 at ratio
				// 2 gives width 100.
				float itemVerticalSize = contentLayoutGroup.GetItemVerticalSize();
				return new Vector2(itemVerticalSize * Rect2D.aspectRatio, itemVerticalSize);
			}
		}
		else
		{
			// An aspect ratio of zero or less means none is set, so the minimum size is used.
			return Rect2D.minSize;
		}
	}

	/// <summary>
	/// Notify list and parent view: invoked when dragging an item begins
	/// </summary>
	public virtual void OnDrag()
	{
	}
}
