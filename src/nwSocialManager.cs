using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Entry point to the social networks: each platform (an nwSocialPlatform subclass, e.g.
/// nwSocialFacebook) is made on first use and kept; callers name it by its type.
/// </summary>
public class nwSocialManager : MonoBehaviour
{
    private static nwSocialManager ms_instance = null;
    public static nwSocialManager Instance
    {
        get
        {
            return ms_instance;
        }
    }

    /// <summary>
    /// One platform per type, made once and reused.
    /// </summary>
    Dictionary<Type, nwSocialPlatform> m_platforms = new Dictionary<Type, nwSocialPlatform>();

    void Awake()
    {
        if (ms_instance == null)
        {
            ms_instance = this;
        }
        else if (ms_instance != this)
        {
            // Only the duplicate component is destroyed, not its GameObject.
            Destroy(this);
        }
    }

    void OnDestroy()
    {
        if (ms_instance == this)
        {
            ms_instance = null;
        }
    }

    public nwSocialPlatform GetSocialPlatform(Type platformType)
    {
        nwSocialPlatform platform;
        if (!m_platforms.TryGetValue(platformType, out platform))
        {
            // platformType must be a concrete nwSocialPlatform subclass with a public
            // parameterless constructor; otherwise Activator or the cast throws. A null type makes
            // TryGetValue throw ArgumentNullException.
            platform = (nwSocialPlatform)Activator.CreateInstance(platformType);
            m_platforms.Add(platformType, platform);
        }
        return platform;
    }

    public void Authenticate(Type platformType, bool bInteractive)
    {
        GetSocialPlatform(platformType).Authenticate(bInteractive);
    }

    public void Logout(Type platformType, bool bInteractive)
    {
        GetSocialPlatform(platformType).Logout(bInteractive);
    }

    public void InviteFriend(Type platformType, bool bInteractive)
    {
        GetSocialPlatform(platformType).InviteFriend(bInteractive);
    }

    public void Share(Type platformType, bool bInteractive)
    {
        GetSocialPlatform(platformType).Share(bInteractive);
    }
}
