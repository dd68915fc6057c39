/*
 * Shows the social manager's main player name and refreshes again on each login or logout while
 * enabled.
 */
using UnityEngine;

public class SocialPlayerWidget : MonoBehaviour
{
    public Gfx2DMesh_Sprite playerIcon;
    public Gfx2DMesh_Text playerName;

    public void OnEnable()
    {
        if (SocialManager.Instance != null)
        {
            SocialManager.Instance.onUserLoggedInOrOut.AddListener(Refresh);
        }
    }

    public void OnDisable()
    {
        if (SocialManager.Instance != null)
        {
            SocialManager.Instance.onUserLoggedInOrOut.RemoveListener(Refresh);
        }
    }

    /// <summary>
    /// Activates the widget when logged in but never deactivates it. The name is written in both
    /// cases, so mainPlayer must be set.
    /// </summary>
    public void Refresh()
    {
        if (SocialManager.Instance.IsLoggedIn)
        {
            this.gameObject.SetActive(true);
        }

        playerName.SetText(SocialManager.Instance.mainPlayer.name);
        this.gameObject.GetComponent<Gfx2DRect>().RefreshLayout();
    }
}
