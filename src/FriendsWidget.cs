/*
 * Shows a friends list only while the social manager has friends and refreshes it whenever a user
 * logs in or out.
 */
using UnityEngine;

public class FriendsWidget : MonoBehaviour
{
    public Gfx2DListCtrl friendsList;

    public Gfx2DRect parentWidget;

    void OnEnable()
    {
        if (SocialManager.Instance != null)
        {
            SocialManager.Instance.onUserLoggedInOrOut.AddListener(Refresh);
        }
    }

    void OnDisable()
    {
        if (SocialManager.Instance != null)
        {
            SocialManager.Instance.onUserLoggedInOrOut.RemoveListener(Refresh);
        }
    }

    /// <summary>
    /// With no friends, the list is hidden. Otherwise it is cleared and, for more than one friend,
    /// the sprite's vertical size factor is set to one less than the count. For example, 4 friends
    /// give 3, while 1 friend leaves the factor unchanged.
    /// </summary>
    public void Refresh()
    {
        int count = SocialManager.Instance.userFriends.Count;

        if (count > 0)
        {                   
            friendsList.gameObject.SetActive(true);
            friendsList.Clear();

            foreach (SocialManager.PlayerData friendData in SocialManager.Instance.userFriends)
            {
            }

            if (count > 1)
            {
                friendsList.GetComponent<Gfx2DMesh_Sprite>().sizeFactor = new Vector2(friendsList.GetComponent<Gfx2DMesh_Sprite>().sizeFactor.x, (float)(count - 1));
            }

            parentWidget.RefreshLayout();
        }
        else
            friendsList.gameObject.SetActive(false);
    }
}
