// Stands in for the outside legal (EULA) server that Legal.LegalHandler and SettingsWindowContent call: answers Get_Eula, acceptEula and the GDPR link as they read them, and records each acceptance.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

/// <summary>
/// An HTTP server on 127.0.0.1 at a free port, started by the constructor. To point the game at it, set the
/// RequestsDataAsset's serverAddress to Address, useHttps off, and the apiName of getEula, acceptEula and gdprLink
/// to GetEulaPath, AcceptEulaPath and GdprLinkPath. Fields come from the query string and the form body.
/// </summary>
public sealed class LegalServer : IDisposable
{
    public const string GetEulaPath = "/eula/get";
    public const string AcceptEulaPath = "/eula/accept";
    public const string GdprLinkPath = "/gdpr/link";
    const string EulaPagePath = "/eula", PrivacyPagePath = "/privacy";

    /// <summary>The agreement version now published; raising it makes every user accept again.</summary>
    public string EulaVersion = "1";
    public string ShortEula = "Terms of Use. By playing this game you agree to these terms and to the Privacy Policy.";
    public string Agree = "I agree to the Terms of Use and the Privacy Policy.";
    public string Agreement = "Please read and accept the Terms of Use to play.";
    public string Play = "Play";
    public string PrivacyPolicy = "Privacy Policy. The game keeps your player id and the versions of the Terms of Use you accepted.";

    readonly HttpListener m_listener;
    readonly object m_lock = new object();
    readonly HashSet<string> m_users = new HashSet<string>();
    readonly Dictionary<string, string> m_acceptedVersions = new Dictionary<string, string>();
    readonly List<Dictionary<string, string>> m_acceptances = new List<Dictionary<string, string>>();

    /// <summary>"127.0.0.1:port", what RequestsDataAsset.serverAddress takes.</summary>
    public string Address { get; }
    /// <summary>"http://127.0.0.1:port", no trailing slash.</summary>
    public string BaseUrl { get { return "http://" + Address; } }

    public LegalServer()
    {
        for (int attempt = 0; ; attempt++)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            try { listener.Start(); }
            catch (HttpListenerException) when (attempt < 10) { listener.Close(); continue; }
            m_listener = listener;
            Address = "127.0.0.1:" + port;
            break;
        }
        Task.Run(Serve);
    }

    /// <summary>The version the user accepted last, or null.</summary>
    public string AcceptedVersion(string user)
    {
        lock (m_lock) return m_acceptedVersions.TryGetValue(user ?? string.Empty, out string version) ? version : null;
    }

    /// <summary>Every acceptance received, in order, with all its form fields (game, user, platform, lang, eula_version, ...).</summary>
    public List<Dictionary<string, string>> Acceptances
    {
        get { lock (m_lock) return m_acceptances.ConvertAll(a => new Dictionary<string, string>(a)); }
    }

    public void Dispose()
    {
        if (m_listener.IsListening) m_listener.Close();
    }

    async Task Serve()
    {
        while (m_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await m_listener.GetContextAsync(); }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) { return; }
            try { Handle(context); }
            catch (Exception e)
            {
                try { Reply(context, 500, "text/plain", e.Message); }
                catch (Exception) { context.Response.Abort(); }
            }
        }
    }

    void Handle(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        NameValueCollection fields = new NameValueCollection(request.QueryString);
        if (request.HasEntityBody && (request.ContentType ?? string.Empty).StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                fields.Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));
        }
        string lang = fields["lang"] ?? "en_US";

        switch (request.Url.AbsolutePath)
        {
            case GetEulaPath:
                if (string.IsNullOrEmpty(fields["game"])) { Reply(context, 400, "text/plain", "game missing"); return; }
                // A device without an id gets a new one; an id sent back is known from then on.
                string user = string.IsNullOrEmpty(fields["user"]) ? Guid.NewGuid().ToString("N") : fields["user"];
                string accepted;
                lock (m_lock) { m_users.Add(user); m_acceptedVersions.TryGetValue(user, out accepted); }
                // LegalHandler reads the entries of the reply joined by commas, without brackets: here one agreement.
                ReplyJson(context, new
                {
                    user,
                    eula_version = accepted ?? string.Empty,
                    new_eula = accepted == EulaVersion ? 0 : 1,
                    new_eula_version = EulaVersion,
                    texts = new
                    {
                        short_eula = ShortEula,
                        agree = Agree,
                        agreement = Agreement,
                        play = Play,
                        eula_link = PageLink(EulaPagePath, lang),
                        privacy_policy_link = PageLink(PrivacyPagePath, lang),
                    },
                });
                return;

            case AcceptEulaPath:
                string acceptingUser = fields["user"], version = fields["eula_version"];
                lock (m_lock)
                {
                    if (string.IsNullOrEmpty(acceptingUser) || !m_users.Contains(acceptingUser)) { Reply(context, 400, "text/plain", "unknown user"); return; }
                    if (version != EulaVersion) { Reply(context, 400, "text/plain", "eula_version " + version + " is not the current one (" + EulaVersion + ")"); return; }
                    m_acceptedVersions[acceptingUser] = version;
                    var acceptance = new Dictionary<string, string>();
                    foreach (string key in fields.AllKeys) if (key != null) acceptance[key] = fields[key];
                    m_acceptances.Add(acceptance);
                }
                ReplyJson(context, new { user = acceptingUser, eula_version = version, gdpr_link = PageLink(PrivacyPagePath, lang), eula_link = PageLink(EulaPagePath, lang) });
                return;

            case GdprLinkPath:
                ReplyJson(context, new { game = fields["game"], user = fields["user"], gdpr_link = PageLink(PrivacyPagePath, lang) });
                return;

            case EulaPagePath:
                Reply(context, 200, "text/plain; charset=utf-8", ShortEula);
                return;

            case PrivacyPagePath:
                Reply(context, 200, "text/plain; charset=utf-8", PrivacyPolicy);
                return;
        }
        Reply(context, 404, "text/plain", "not found");
    }

    string PageLink(string path, string lang)
    {
        return BaseUrl + path + "?lang=" + Uri.EscapeDataString(lang);
    }

    static void ReplyJson(HttpListenerContext context, object body)
    {
        Reply(context, 200, "application/json; charset=utf-8", JsonSerializer.Serialize(body));
    }

    static void Reply(HttpListenerContext context, int status, string contentType, string body)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(body);
        context.Response.StatusCode = status;
        context.Response.ContentType = contentType;
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }
}
