using DorlaBex.Utils;

/// <summary>
/// One social network as nwSocialManager drives it. Every action reports its result through
/// m_callbacks (true on success); SocialLocalUser is the signed-in user, null while signed out.
/// </summary>
public abstract class nwSocialPlatform
{
    public class Callbacks
    {
        public BoolEvent ProcessAuthenticate = new BoolEvent();
        public BoolEvent ProcessLogout = new BoolEvent();
        public BoolEvent ProcessGetFriends = new BoolEvent();
        public BoolEvent ProcessInviteFriend = new BoolEvent();
        public BoolEvent ProcessShare = new BoolEvent();
    }

    public Callbacks m_callbacks = new Callbacks();

    public nwSocialUserProfile SocialLocalUser { get; protected set; }

    public bool IsLoggedIn
    {
        get { return SocialLocalUser != null; }
    }

    /// <summary>
    /// bInteractive: the player asked for it, so the platform may show its own dialog; otherwise
    /// only a session that is still open is taken up.
    /// </summary>
    public abstract void Authenticate(bool bInteractive);
    public abstract void Logout(bool bInteractive);
    public abstract void InviteFriend(bool bInteractive);
    public abstract void Share(bool bInteractive);
}
