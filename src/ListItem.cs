using UnityEngine;

/// <summary>
/// A list item whose SetItem and Select are empty, so it shows only what its prefab already holds.
/// </summary>
public class ListItem : Gfx2DListItem
{
    public override void SetItem(Gfx2DListItemData itemData)
    {
    }

    public override void Select(bool bSelect)
    {
    }
}
