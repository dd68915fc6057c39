/*
 * Keeps one controller that owns the request manager and user references, and shuts down static
 * data when the registered instance is destroyed. A later duplicate removes only its own component
 * in Awake, leaving instance on the first one.
 */
using DorlaBex.User;
using System.Collections;
using System.Collections.Generic;
using Legal;
using UnityEngine;

public class RequestManagerController : MonoBehaviour
{
    public RequestManager reqManager;
    public User user;
    
    [Header("Settings")]
    public RequestsDataAsset requestSet;
    public RequestsDataAsset requestSetOpenBeta;
    public static RequestManagerController Instance
    {
        get
        {
            return instance;
        }
    }

    static RequestManagerController instance = null;
    StaticDataManager static_data;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            DestroyImmediate(this, true);
        }
    }

    void OnDestroy()
    {
        // Only the registered instance clears the static reference, so destroying a duplicate
        // leaves the live one in place.
        if(object.ReferenceEquals(instance, this))
        {
            if (static_data != null)
                static_data.OnDestroy();

            instance = null;
        }
    }
    
    public void Init()
    {
    }

    bool CheckManager()
    {
        if (reqManager == null)
        {
            Debug.LogError("RequestManager is null");
            return false;
        }
        return true;
    }
    
    void LoadInitialData()
    {
    }

    /// <summary>
    /// Creates the static data manager and polls once per frame until it reports that it is
    /// initialised or had an error; does nothing when reqManager is null.
    /// </summary>
    IEnumerator GetData()
    {
        if (reqManager != null)
        {
            static_data = new StaticDataManager();
            static_data.Init(reqManager, null);
            do
            {
                yield return null;
            }
            while (!static_data.IsInited() && !static_data.HadError());
        }
    }
    
    /// <summary>
    /// Returns the open-beta request set in every case.
    /// </summary>
    public RequestsDataAsset GetRequestAsset()
    {
        return requestSetOpenBeta;
    }
}
