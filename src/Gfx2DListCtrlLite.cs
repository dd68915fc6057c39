using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Template item, instanced and used for adding items to the list.
/// Item list can be cleared and item reused.
/// To save memory, each list will share same item templates in one global list.
/// </summary>
[RequireComponent(typeof(Gfx2DRect))]
[ExecuteInEditMode]
public class Gfx2DListCtrlLite : Gfx2DComponent, IGfx2DList
{
	public enum ScrollMode
	{
		none,			//no scroll
		ascending,		//scroll to the same direction with ScrollWidgetGFX
		descending		//scroll to the opposite direction with ScrollWidgetGFX
	}

	/// <summary>
	/// Item template used to instantiate
	/// </summary>
	public Gfx2DListItem templateItem;

	/// <summary>
	/// Item container, visible content
	/// </summary>
	private Gfx2DRect _contentR;
	public Gfx2DRect contentRect
	{
		get
		{
			if ( _contentR == null )
			{
				_contentR = GetComponent<Gfx2DRect>();
			}
			return _contentR;
		}
	}

	/// <summary>
	/// Instanced item list
	/// </summary>
	[HideInInspector]
	public List<Gfx2DListItem> itemList;		//A combination of itemQueue and itemSet

	/// <summary>
	/// Remove all item templates (remove invisible items too)
	/// </summary>
	public void Clear()
	{
		// The template is kept in the scene only as a source for Instantiate, so it stays hidden
		// and is never destroyed here.
		templateItem.gameObject.SetActive(false);

		foreach (Gfx2DListItem item in itemList)
		{
			if (item != null)
			{
				// Destroy is deferred and only allowed in play mode; in the editor under
				// ExecuteInEditMode, DestroyImmediate is needed.
				if (Application.isPlaying) 
				{
					// Hidden now, so a layout refreshed before the frame ends leaves it out.
					item.gameObject.SetActive(false);
					Destroy (item.gameObject);
				}
				else
				{
					DestroyImmediate(item.gameObject);
				}
			}
		}
		// Null entries left by destroyed objects are dropped too, so the next AddItem numbers from
		// zero.
		itemList.Clear();
	}

	/// <summary>
	/// Add one item data to the list
	/// </summary>
	/// <param name="itemData"></param>
	public void AddItem(Gfx2DListItemData itemData, bool bRefreshLayout = true)
	{
		Gfx2DListItem item = (Gfx2DListItem)GameObject.Instantiate(templateItem);
		item.gameObject.SetActive(true);
		item.GetComponent<Gfx2DRect>().SetParent(contentRect);
		// Index equals position in itemList, e.g. the third item added gets 2, so index and list
		// order match as long as only Clear removes items.
		itemData.itemIndex = itemList.Count;
		itemList.Add(item);
		item.SetItem(itemData);
		item.Select(false);
		item.listCtrl = this;
		// Callers adding many items can pass false and refresh once afterwards.
		if (bRefreshLayout)
		{
			contentRect.RefreshLayout();
		}
	}
}
