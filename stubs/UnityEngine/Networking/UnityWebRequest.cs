// Stands in for UnityEngine.Networking.UnityWebRequest: a real HTTP request (System.Net.Http) run on a background task; file:// URLs read the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Cookies from a response are never stored or sent again in this stub, unlike Unity, which
        /// keeps them between requests until UnityWebRequest.ClearCookieCache clears them.
        /// </summary>
        static readonly HttpClient s_client = new HttpClient(new SocketsHttpHandler { UseCookies = false, AllowAutoRedirect = true }) { Timeout = Timeout.InfiniteTimeSpan };
        static int s_running;

        /// <summary>Stand-in only: waits up to timeoutMs until no request is on its way; false if one still is.</summary>
        internal static bool WaitForRunning(int timeoutMs)
        {
            return SpinWait.SpinUntil(() => Volatile.Read(ref s_running) == 0, timeoutMs);
        }

        public string url;
        public string method;
        public DownloadHandler downloadHandler;
        /// <summary>Seconds before the request fails with "Request timeout"; 0 waits for ever.</summary>
        public int timeout;

        readonly Dictionary<string, string> m_requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        byte[] m_uploadData;
        Dictionary<string, string> m_responseHeaders;
        UnityWebRequestAsyncOperation m_operation;
        CancellationTokenSource m_cancel;
        Task m_task;
        volatile bool m_done, m_aborted;
        bool m_networkError;
        string m_error, m_reason;
        long m_responseCode = -1, m_downloadedBytes, m_contentLength = -1;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() }; }

        /// <summary>The request body (what Unity's UploadHandlerRaw holds); used by WWW.</summary>
        internal void SetUploadData(byte[] data) { m_uploadData = data; }

        public void SetRequestHeader(string name, string value) { m_requestHeaders[name] = value; }

        public Dictionary<string, string> GetResponseHeaders()
        {
            return m_done && m_responseHeaders != null ? new Dictionary<string, string>(m_responseHeaders, StringComparer.OrdinalIgnoreCase) : null;
        }

        public bool isDone { get { return m_done; } }
        /// <summary>True when no answer came: connection or DNS failure, timeout, abort.</summary>
        public bool isNetworkError { get { return m_done && m_networkError; } }
        public bool isHttpError { get { return m_done && !m_networkError && m_responseCode >= 400; } }
        /// <summary>-1 until the response status line arrives.</summary>
        public long responseCode { get { return Interlocked.Read(ref m_responseCode); } }
        public ulong downloadedBytes { get { return (ulong)Interlocked.Read(ref m_downloadedBytes); } }
        internal string reasonPhrase { get { return m_reason; } }

        public string error
        {
            get
            {
                if (isNetworkError) return m_error;
                return isHttpError ? "HTTP/1.1 " + m_responseCode + " " + m_reason : null;
            }
        }

        /// <summary>0..1 of the body by its Content-Length (0 while that is unknown); 1 when done; -1 with no download handler.</summary>
        public float downloadProgress
        {
            get
            {
                if (downloadHandler == null) return -1f;
                if (m_done) return 1f;
                long length = Interlocked.Read(ref m_contentLength);
                return length > 0 ? Math.Min(1f, (float)downloadedBytes / length) : 0f;
            }
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be altered");
            m_operation = new UnityWebRequestAsyncOperation(this);
            m_cancel = new CancellationTokenSource();
            if (timeout > 0) m_cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            Interlocked.Increment(ref s_running);
            m_task = Task.Run(() => Run(m_cancel.Token));
            return m_operation;
        }

        /// <summary>Stops the request now: it is done, with the network error "Request aborted".</summary>
        public void Abort()
        {
            if (m_task == null || m_done) return;
            m_aborted = true;
            m_cancel.Cancel();
            try { m_task.Wait(); } catch (AggregateException) { }
        }

        public void Dispose()
        {
            Abort();
            if (downloadHandler != null) downloadHandler.Dispose();
        }

        async Task Run(CancellationToken token)
        {
            bool failed = true;
            try
            {
                Uri uri = new Uri(url);
                Stream body;
                HttpResponseMessage response = null;
                if (uri.IsFile)
                {
                    if (!File.Exists(uri.LocalPath)) throw new HttpRequestException("Cannot connect to destination host");
                    body = File.OpenRead(uri.LocalPath);
                    m_contentLength = body.Length;
                    m_reason = "OK";
                    m_responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    Interlocked.Exchange(ref m_responseCode, 200);
                }
                else
                {
                    var message = new HttpRequestMessage(new HttpMethod(method), uri);
                    if (m_uploadData != null) message.Content = new ByteArrayContent(m_uploadData);
                    foreach (var header in m_requestHeaders)
                        if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                        {
                            message.Content.Headers.Remove(header.Key);
                            message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    response = await s_client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token);
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var header in response.Headers) headers[header.Key] = string.Join(", ", header.Value);
                    foreach (var header in response.Content.Headers) headers[header.Key] = string.Join(", ", header.Value);
                    m_responseHeaders = headers;
                    m_reason = response.ReasonPhrase;
                    Interlocked.Exchange(ref m_contentLength, response.Content.Headers.ContentLength ?? -1);
                    Interlocked.Exchange(ref m_responseCode, (long)response.StatusCode);
                    body = await response.Content.ReadAsStreamAsync(token);
                }
                using (response)
                using (body)
                {
                    if (downloadHandler != null) downloadHandler.Begin();
                    byte[] buffer = new byte[65536];
                    int count;
                    while ((count = await body.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                    {
                        if (downloadHandler != null) downloadHandler.Receive(buffer, count);
                        Interlocked.Add(ref m_downloadedBytes, count);
                    }
                }
                failed = false;
            }
            catch (OperationCanceledException) { m_error = m_aborted ? "Request aborted" : "Request timeout"; }
            catch (HttpRequestException e)
            {
                m_error = e.HttpRequestError == HttpRequestError.NameResolutionError ? "Cannot resolve destination host"
                    : responseCode < 0 ? "Cannot connect to destination host" : "Receiving data failed";
            }
            catch (Exception e) { m_error = e.Message; }
            m_networkError = failed;
            try { if (downloadHandler != null) downloadHandler.Finish(failed); }
            finally { m_done = true; Interlocked.Decrement(ref s_running); }
        }
    }

    /// <summary>What SendWebRequest returns: done when its request is.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

        public UnityWebRequest webRequest { get; private set; }
        public override bool isDone { get { return webRequest.isDone; } }
        public override float progress { get { return webRequest.isDone ? 1f : Math.Max(0f, webRequest.downloadProgress); } }
    }
}
