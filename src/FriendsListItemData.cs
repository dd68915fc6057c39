/*
 * Pairs a social profile with the kind of friends-list entry it represents. Action entries carry a
 * null profile.
 */
using UnityEngine;

public class FriendsListItemData:Gfx2DListItemData
{
    public nwSocialUserProfile friendData ;
    public FriendListType friendType;

    /// <summary>
    /// Leaves friendType at its default enum value.
    /// </summary>
    public FriendsListItemData(nwSocialUserProfile friendData_)
    {
        friendData = friendData_;
    }

    public FriendsListItemData(FriendListType friendType_, nwSocialUserProfile friendData_)
    {        
        friendType = friendType_;
        friendData = friendData_;
    }
}
