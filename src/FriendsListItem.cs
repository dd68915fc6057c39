/*
 * Shows one entry of the friends list and runs its action. Profile entries, self and friends, show
 * the profile image or wait for it to load, while Facebook action entries show a fixed sprite.
 * DoAction sends the matching login, logout, invite or share request for Facebook.
 */
using UnityEngine;

public class FriendsListItem : Gfx2DListItem
{
    public Gfx2DMesh_Sprite playerIcon;
    public Sprite defaultIcon;

    public Sprite FacebookLoginSprite;
    public Sprite FacebookLogoutSprite;
    public Sprite FacebookAddFriendSprite;
    public Sprite FacebookShareSprite;

    public override void SetItem(Gfx2DListItemData itemData)
    {
        base.SetItem(itemData);

        FriendsListItemData data = itemData as FriendsListItemData;
        // The data must be a FriendsListItemData. Self and friend entries also need a non-null
        // profile.
        if (data.friendType == FriendListType.FRIEND || data.friendType == FriendListType.SELF)
        {
            if (data.friendData.image == null)
            {
                // The listener builds the sprite once the image arrives, then clears every
                // listener on that profile's event, not only this one.
                data.friendData.onImageLoaded.AddListener(() =>
                {
                    Sprite s = CreateSpriteFromTexture(data.friendData.image);
                    SetIcon(s);
                    data.friendData.onImageLoaded.RemoveAllListeners();
                });
            }
            else
            {
                Sprite s = CreateSpriteFromTexture(data.friendData.image);
                SetIcon(s);
            }
        }
        else if(data.friendType == FriendListType.FACEBOOK_LOGIN)
        {
            SetIcon(FacebookLoginSprite);
        }
        else if (data.friendType == FriendListType.FACEBOOK_LOGOUT)
        {
            SetIcon(FacebookLogoutSprite);
        }
        else if (data.friendType == FriendListType.FACEBOOK_ADDFRIEND)
        {
            SetIcon(FacebookAddFriendSprite);
        }
        else if (data.friendType == FriendListType.FACEBOOK_SHARE)
        {
            SetIcon(FacebookShareSprite);
        }
    }

    Sprite CreateSpriteFromTexture(Texture2D tex)
    {
        return Util.CreateSpriteFromTexture(tex, Vector2.zero, tex.width, tex.height, Vector2.one);
    }

    void Refresh()
    {
        FriendsListItemData friendItemData = data as FriendsListItemData;
        Sprite s = Sprite.Create(friendItemData.friendData.image, new Rect(0, 0, friendItemData.friendData.image.width, friendItemData.friendData.image.height), Vector2.zero);
        SetIcon(s);
    }

    /// <summary>
    /// A null sprite falls back to the default icon, and the icon's layout is refreshed after the
    /// change.
    /// </summary>
    void SetIcon(Sprite icon)
    {
        Util.SetDynamicSprite(playerIcon, icon != null ? icon : defaultIcon, icon != null);
        playerIcon.GetComponent<Gfx2DRect>().RefreshLayout();
    }

    private void OnDisable()
    {
        FriendsListItemData friendItemData = data as FriendsListItemData;
        if (friendItemData != null && friendItemData.friendData != null)
        {
        }
    }

    public void DoAction()
    {
        FriendsListItemData friendItemData = data as FriendsListItemData;
        // Self and friend entries have no action.
        switch(friendItemData.friendType)
        {
            case FriendListType.SELF:
                break;
            case FriendListType.FRIEND:
                break;
            case FriendListType.FACEBOOK_LOGOUT:
                nwSocialManager.Instance.Logout(typeof(nwSocialFacebook), true);
                break;
            case FriendListType.FACEBOOK_LOGIN:
                nwSocialManager.Instance.Authenticate(typeof(nwSocialFacebook), true);
                break;
            case FriendListType.FACEBOOK_ADDFRIEND:
                nwSocialManager.Instance.InviteFriend(typeof(nwSocialFacebook), true);
                break;
            case FriendListType.FACEBOOK_SHARE:
                nwSocialManager.Instance.Share(typeof(nwSocialFacebook), true);
                break;
        }
    }
}
