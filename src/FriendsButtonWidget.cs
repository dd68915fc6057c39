/*
 * Opens and closes a friends list and rebuilds its entries from the Facebook platform's local
 * user. While enabled, it closes the list when a hud panel opens or the building manager reports a
 * tap. It also rebuilds after a successful friends fetch or logout callback. Listeners are added
 * in OnEnable and removed in OnDisable, and the list always starts hidden when the widget is
 * enabled.
 */
using UnityEngine;

public class FriendsButtonWidget : MonoBehaviour
{
    public Gfx2DListCtrlLite friendsList;

    void OnEnable()
    {
        friendsList.gameObject.SetActive(false);

        // The tap listener is added only inside the hud check, so without a hud neither close
        // trigger is hooked up.
        if(MainGameObject.Instance != null && MainGameObject.Instance.hudObject != null)
        {
            MainGameObject.Instance.hudObject.events.openPanelEvent.AddListener(CloseFriendsList);
            BuildingManager.Instance.onTapEvent.AddListener(CloseFriendsList);
        }

        if(nwSocialManager.Instance != null)
        {
            nwSocialManager.Instance.GetSocialPlatform(typeof(nwSocialFacebook)).m_callbacks.ProcessGetFriends.AddListener(OnRefresh);
            nwSocialManager.Instance.GetSocialPlatform(typeof(nwSocialFacebook)).m_callbacks.ProcessLogout.AddListener(OnRefresh);
        }
    }

    /// <summary>
    /// Failed callbacks leave the list as it was.
    /// </summary>
    void OnRefresh(bool success)
    {
        if(success)
        {
            Refresh();
        }
    }

    void OnDisable()
    {
        if (MainGameObject.Instance != null && MainGameObject.Instance.hudObject != null)
            MainGameObject.Instance.hudObject.events.openPanelEvent.RemoveListener(CloseFriendsList);

        if (BuildingManager.Instance != null && BuildingManager.Instance.onTapEvent != null)
            BuildingManager.Instance.onTapEvent.RemoveListener(CloseFriendsList);

        if (nwSocialManager.Instance != null)
        {
            nwSocialManager.Instance.GetSocialPlatform(typeof(nwSocialFacebook)).m_callbacks.ProcessGetFriends.RemoveListener(OnRefresh);
            nwSocialManager.Instance.GetSocialPlatform(typeof(nwSocialFacebook)).m_callbacks.ProcessLogout.RemoveListener(OnRefresh);
        }
    }

    public void TogglefriendsList()
    {
        if(friendsList.gameObject.activeInHierarchy)
            CloseFriendsList();
        else
            OpenFriendsList();
    }

    public void OpenFriendsList()
    {
        friendsList.gameObject.SetActive(true);
        Refresh();
    }

    /// <summary>
    /// Refresh runs after hiding, but since it rebuilds only an active list, closing just hides it.
    /// </summary>
    public void CloseFriendsList()
    {
        friendsList.gameObject.SetActive(false);
        Refresh();
    }

    /// <summary>
    /// Rebuilds only when the list is visible. A logged-in user gets their own entry first, then
    /// one per friend, then logout, add-friend and share entries. With no local user, only a login
    /// entry is added.
    /// </summary>
    void Refresh()
    {
        if(friendsList.gameObject.activeInHierarchy)
        {
            // The template item is hidden so it is not shown among the generated entries.
            friendsList.templateItem.gameObject.SetActive(false);
            friendsList.Clear();

            if (nwSocialManager.Instance.GetSocialPlatform(typeof(nwSocialFacebook)).SocialLocalUser != null)
            {
                friendsList.AddItem(new FriendsListItemData(FriendListType.SELF, (nwSocialUserProfile)nwSocialManager.Instance.GetSocialPlatform(typeof(nwSocialFacebook)).SocialLocalUser), false);

                foreach (nwSocialUserProfile data in nwSocialManager.Instance.GetSocialPlatform(typeof(nwSocialFacebook)).SocialLocalUser.friends)
                {
                    friendsList.AddItem(new FriendsListItemData(FriendListType.FRIEND, data), false);
                }
                friendsList.AddItem(new FriendsListItemData(FriendListType.FACEBOOK_LOGOUT, null), false);
                friendsList.AddItem(new FriendsListItemData(FriendListType.FACEBOOK_ADDFRIEND, null), false);
                friendsList.AddItem(new FriendsListItemData(FriendListType.FACEBOOK_SHARE, null), false);
            }
            else
            {
                friendsList.AddItem(new FriendsListItemData(FriendListType.FACEBOOK_LOGIN, null), false);
            }

            // The layout is refreshed after all entries are added, so the list size matches the
            // new count.
            friendsList.GetComponent<Gfx2DRect>().RefreshLayout();
        }
    }
}
