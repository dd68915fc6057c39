/*
 * Shows the sprite of its sprite item data in the icon, clears the icon for any other data, and
 * refreshes the layout after each content refresh.
 */
using UnityEngine;

public class GfxMeshSpriteListItem : Gfx2DListItem
{
	public Gfx2DMesh_Sprite		itemIcon;

	public override void RefreshContent()
	{
		base.RefreshContent();

		GfxMeshSpriteListItemData itemData = data as GfxMeshSpriteListItemData;
		if (itemData == null)
		{
			itemIcon.SetSprite(null);
		}
		else
		{
			itemIcon.SetSprite(itemData.sprite);
		}

		Rect2D.RefreshLayout();
	}
	public override void SetItem(Gfx2DListItemData itemData)
	{
		base.SetItem(itemData);
		RefreshContent();
	}
};
