using System;
using DorlaBex.User;
using Legal;
using UnityEngine;

/// <summary>
/// Loads what the request manager needs before the game's own requests: the player's id and token
/// that the legal flow saved (credentials.data), handed to the manager as Credentials.
/// RequestManagerController polls IsInited and HadError.
/// </summary>
public class StaticDataManager
{
    RequestManager manager;
    bool inited = false;
    bool hadError = false;

    /// <summary>
    /// Without saved credentials (the agreement was never accepted on this device) it reports an
    /// error and the manager keeps what it had. onInited, if given, is called once loaded.
    /// </summary>
    public void Init(RequestManager _manager, Action onInited)
    {
        manager = _manager;
        inited = hadError = false;

        UserTokenHelper saved = LegalHandler.LoadCredentialsData();
        if (manager == null || saved == null || saved.user_id == null || string.IsNullOrEmpty(saved.user_id.uuid))
        {
            Debug.LogWarning("StaticDataManager: no saved credentials");
            hadError = true;
            return;
        }

        Credentials credentials = new Credentials();
        credentials.token = saved.token;
        credentials.uuid = saved.user_id.uuid;
        // The legal flow saves no user name.
        credentials.username = string.Empty;
        manager.SetCredentials(credentials);

        inited = true;
        if (onInited != null)
            onInited();
    }

    public bool IsInited()
    {
        return inited;
    }

    public bool HadError()
    {
        return hadError;
    }

    /// <summary>
    /// Called by the controller when it goes; the manager is no longer referenced.
    /// </summary>
    public void OnDestroy()
    {
        manager = null;
        inited = false;
    }
}
