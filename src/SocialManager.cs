using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The signed-in player and their friends as the HUD shows them, whatever the network. It follows
/// the Facebook platform of nwSocialManager and raises onUserLoggedInOrOut after each change.
/// </summary>
public class SocialManager : MonoBehaviour
{
    public class PlayerData
    {
        public string id;
        public string name;

        public PlayerData(string _id, string _name)
        {
            id = _id;
            name = _name;
        }
    }

    private static SocialManager ms_instance = null;
    public static SocialManager Instance
    {
        get
        {
            return ms_instance;
        }
    }

    public UnityEvent onUserLoggedInOrOut = new UnityEvent();

    /// <summary>
    /// Never null: while signed out it is a player with an empty name.
    /// </summary>
    public PlayerData mainPlayer = new PlayerData(string.Empty, string.Empty);
    public List<PlayerData> userFriends = new List<PlayerData>();

    public bool IsLoggedIn { get; private set; }

    nwSocialPlatform m_platform;

    void Awake()
    {
        if (ms_instance == null)
        {
            ms_instance = this;
        }
        else if (ms_instance != this)
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// In Start, so that nwSocialManager has had its Awake.
    /// </summary>
    void Start()
    {
        if (ms_instance != this || nwSocialManager.Instance == null)
            return;

        m_platform = nwSocialManager.Instance.GetSocialPlatform(typeof(nwSocialFacebook));
        m_platform.m_callbacks.ProcessAuthenticate.AddListener(OnPlatformChanged);
        m_platform.m_callbacks.ProcessLogout.AddListener(OnPlatformChanged);
        m_platform.m_callbacks.ProcessGetFriends.AddListener(OnPlatformChanged);
        Refresh();
    }

    void OnDestroy()
    {
        if (ms_instance != this)
            return;

        if (m_platform != null)
        {
            m_platform.m_callbacks.ProcessAuthenticate.RemoveListener(OnPlatformChanged);
            m_platform.m_callbacks.ProcessLogout.RemoveListener(OnPlatformChanged);
            m_platform.m_callbacks.ProcessGetFriends.RemoveListener(OnPlatformChanged);
        }
        ms_instance = null;
    }

    void OnPlatformChanged(bool success)
    {
        Refresh();
    }

    /// <summary>
    /// Copies the platform's signed-in user and friends, then tells the listeners.
    /// </summary>
    void Refresh()
    {
        nwSocialUserProfile localUser = m_platform != null ? m_platform.SocialLocalUser : null;

        IsLoggedIn = localUser != null;
        mainPlayer = IsLoggedIn ? new PlayerData(localUser.id, localUser.name) : new PlayerData(string.Empty, string.Empty);
        userFriends.Clear();
        if (IsLoggedIn)
        {
            foreach (nwSocialUserProfile friend in localUser.friends)
                userFriends.Add(new PlayerData(friend.id, friend.name));
        }

        onUserLoggedInOrOut.Invoke();
    }
}
