/// <summary>
/// A request to the game's own server: HttpRequest_WWW's transport (the payload with headers, or
/// the form fields in open beta mode) plus the default headers, and one retry when the session
/// token changed while the request was on its way.
/// </summary>
public class NetRequestBase : HttpRequest_WWW
{
    static readonly string[] ms_defaultHeaderKeys = { "Content-Type", "X-Nonce", "Authorization", "X-User" };

    /// <summary>
    /// The token the headers were built with; TokenUnchanged compares the manager's against it.
    /// </summary>
    string sentToken;

    /// <summary>
    /// Unlike the external API requests, these repeat once when the token changes; a subclass turns
    /// that off per request type.
    /// </summary>
    public NetRequestBase(RequestManager _controller)
        : base(_controller)
    {
        repeatRequest = true;
    }

    /// <summary>
    /// JSON content, a fresh nonce, and the manager's token and user when it has them. Default
    /// headers added before are replaced, so calling it again does not send them twice.
    /// </summary>
    public void AddDefaultHeaders()
    {
        headers.RemoveAll(kv => System.Array.IndexOf(ms_defaultHeaderKeys, kv.Key) >= 0);
        AddHeader("Content-Type", "application/json");
        AddHeader("X-Nonce", GetNonce());

        sentToken = manager != null ? manager.jwt : null;
        if (!string.IsNullOrEmpty(sentToken))
            AddHeader("Authorization", "Bearer " + sentToken);
        if (manager != null && !string.IsNullOrEmpty(manager.uuid))
            AddHeader("X-User", manager.uuid);
    }

    /// <summary>
    /// False when the manager's token was replaced (RequestManager.UpdateToken) after the headers
    /// were built, so the answer was made for an old session.
    /// </summary>
    public override bool TokenUnchanged()
    {
        return manager == null || manager.jwt == sentToken;
    }

    /// <summary>
    /// Before the retry: the headers again, with the current token and a new nonce.
    /// </summary>
    public override void ResetRequest()
    {
        AddDefaultHeaders();
    }
}
