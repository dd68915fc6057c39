using System.Collections.Generic;
using Facebook;

/// <summary>
/// Facebook as a social platform: sign-in, the friends who also play, invites and sharing, through
/// the Facebook service. Signing in also loads the friends.
/// </summary>
public class nwSocialFacebook : nwSocialPlatform
{
    public override void Authenticate(bool bInteractive)
    {
        FacebookService.LogIn(bInteractive, OnLogIn);
    }

    /// <summary>
    /// A null account means the sign-in did not succeed: false is reported and the current user is
    /// kept.
    /// </summary>
    void OnLogIn(FacebookUser account)
    {
        if (account == null)
        {
            m_callbacks.ProcessAuthenticate.Invoke(false);
            return;
        }

        SocialLocalUser = CreateProfile(account);
        // Success is reported before friends are loaded, so the friends arrive later through
        // ProcessGetFriends.
        m_callbacks.ProcessAuthenticate.Invoke(true);
        FacebookService.GetFriends(OnGetFriends);
    }

    void OnGetFriends(List<FacebookUser> friends)
    {
        // The player may have signed out before the answer came.
        if (SocialLocalUser == null || friends == null)
        {
            m_callbacks.ProcessGetFriends.Invoke(false);
            return;
        }

        // The list is cleared first so that a repeated load replaces it instead of adding to it.
        SocialLocalUser.friends.Clear();
        foreach (FacebookUser friend in friends)
            SocialLocalUser.friends.Add(CreateProfile(friend));
        m_callbacks.ProcessGetFriends.Invoke(true);
    }

    static nwSocialUserProfile CreateProfile(FacebookUser account)
    {
        // The picture comes later through SetImage; the profile is returned without it.
        nwSocialUserProfile profile = new nwSocialUserProfile(account.id, account.name);
        FacebookService.GetPicture(account.id, profile.SetImage);
        return profile;
    }

    public override void Logout(bool bInteractive)
    {
        FacebookService.LogOut();
        SocialLocalUser = null;
        // Logout is always reported as successful.
        m_callbacks.ProcessLogout.Invoke(true);
    }

    public override void InviteFriend(bool bInteractive)
    {
        // Signed-out callers get false without a dialog.
        if (IsLoggedIn)
            FacebookService.ShowDialog(FacebookService.Dialog.AppRequest, m_callbacks.ProcessInviteFriend.Invoke);
        else
            m_callbacks.ProcessInviteFriend.Invoke(false);
    }

    public override void Share(bool bInteractive)
    {
        if (IsLoggedIn)
            FacebookService.ShowDialog(FacebookService.Dialog.ShareLink, m_callbacks.ProcessShare.Invoke);
        else
            m_callbacks.ProcessShare.Invoke(false);
    }
}
