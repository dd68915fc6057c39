/*
 * One row of the level-up window, showing an icon and a name from LevelUpListItemData. Data of any
 * other type, or no data at all, shows no sprite and the text "(null)".
 */
using UnityEngine;

public class LevelUpListItemData : Gfx2DListItemData
{
	public string	itemName;
	public Sprite	itemSprite;
}

public class LevelUpListItem: Gfx2DListItem
{
	public Gfx2DMesh_Sprite	itemIcon;
	public Gfx2DMesh_Text	itemText;

	public override void RefreshContent ()
	{
        base.RefreshContent();

		LevelUpListItemData t = data as LevelUpListItemData;
        if (t == null)
        {
            itemIcon.SetSprite(null);
            itemText.SetText("(null)");
        }else{
            itemIcon.SetSprite(t.itemSprite);
            itemText.SetText(t.itemName);
        }
	}
	
	public override void SetItem (Gfx2DListItemData itemData)
	{
		base.SetItem (itemData);
		RefreshContent ();
	}
}
