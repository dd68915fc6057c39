/*
 * Runs requests as coroutines on this MonoBehaviour, holds the user's credentials, and gives
 * subclasses hooks for success, error and download completion. MakeRequest binds the request to
 * this manager and starts ProcessRequest, which resends once after a reset when OnRequestDone
 * reports a changed token.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DorlaBex.Utils;
using DorlaBex.User;

/*
 * Base class that handles http calls
 */
public class RequestManager : MonoBehaviour
{
    [HideInInspector]
    public int id;
    [HideInInspector]
    public string userName;
    [HideInInspector]
    public string jwt;
    [HideInInspector]
    public string uuid;

    [HideInInspector]
    public StringEvent onTokenUpdated = new StringEvent();

    public void SetCredentials(Credentials cred)
    {
        userName = cred.username;
        jwt = cred.token;
        uuid = cred.uuid;
    }

    /// <summary>
    /// The resend happens at most once and its OnRequestDone result is ignored, so a second token
    /// change ends without any callback.
    /// </summary>
    public virtual IEnumerator ProcessRequest(RequestBase request)
    {
        yield return request.OnProcess();

        if (!request.OnRequestDone())
        {
            if(request.repeatRequest)
            {
                request.ResetRequest();
                yield return request.OnProcess();
                request.OnRequestDone();
            }
        }
    }

    public virtual void DefaultSuccessHandler(RequestBase request) { }
    public virtual void DefaultErrorHandler(RequestBase request) { }

    public virtual void OnDownloadComplete(RequestBase request, string payload, int responseCode) { }

    public void MakeRequest(RequestBase request)
    {
        request.SetManager(this);
        StartCoroutine(ProcessRequest(request));
    }

    /// <summary>
    /// Each header becomes one "Key: Value" line ending in a newline; a null dictionary yields an
    /// empty string.
    /// </summary>
    public string HeadersToString(Dictionary<string, string> headers)
    {
        string ReqHeaderString = string.Empty;
        if (headers != null)
        {
            foreach (KeyValuePair<string, string> kvp in headers)
            {
                ReqHeaderString += kvp.Key + ": " + kvp.Value + "\n";
            }
        }
        return ReqHeaderString;
    }

    /// <summary>
    /// Listeners on onTokenUpdated receive the new token after jwt has been replaced.
    /// </summary>
    public void UpdateToken(string _token)
    {
        jwt = _token;
        if (onTokenUpdated != null) 
            onTokenUpdated.Invoke(_token);
    }
}
