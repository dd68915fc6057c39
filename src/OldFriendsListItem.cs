/*
 * Defines an empty list-item data type and a list item holding friend and Facebook sprite
 * references. Its SetItem hands the data to the base class and then calls its own Refresh.
 */
using UnityEngine;

public class OldFriendsListItemData:Gfx2DListItemData
{
    
}

public class OldFriendsListItem : Gfx2DListItem
{
    public Gfx2DMesh_Sprite friendRelatedImage;
    public Sprite defaultFriendImage;
    public Sprite facebookLoginImage;
    public Sprite facebookOffLoginImage;
    public Sprite facebookAddFriendImage;
    public Sprite facebookOffAddFriendImage;

    public override void SetItem(Gfx2DListItemData itemData)
    {
        base.SetItem(itemData);
        Refresh();
    }

    public void DoItemAction()
    {
    }

    private void Refresh()
    {
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }
}
