/// <summary>
/// The kind of a row in the friends list: a player (a friend, or the signed-in user) or one of
/// the Facebook buttons. A row made from a profile alone is a FRIEND.
/// </summary>
public enum FriendListType
{
    FRIEND,
    SELF,
    FACEBOOK_LOGIN,
    FACEBOOK_LOGOUT,
    FACEBOOK_ADDFRIEND,
    FACEBOOK_SHARE
}
