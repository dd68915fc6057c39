// Stands in for UnityEngine.WWW and WWWForm: WWW runs a UnityWebRequest (real HTTP), as Unity's own WWW does.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    /// <summary>Form fields sent as application/x-www-form-urlencoded.</summary>
    public class WWWForm
    {
        readonly StringBuilder m_data = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (m_data.Length > 0) m_data.Append('&');
            m_data.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value ?? string.Empty));
        }

        public byte[] data { get { return Encoding.UTF8.GetBytes(m_data.ToString()); } }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }

    /// <summary>A download that a coroutine waits for with "yield return www" (it keeps waiting until done).</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest m_request;

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        /// <summary>A POST of postData with the given headers, or a GET when postData is null.</summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_request = new UnityWebRequest(url, postData == null ? "GET" : "POST") { downloadHandler = new DownloadHandlerBuffer() };
            if (postData != null)
            {
                m_request.SetUploadData(postData);
                m_request.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            }
            if (headers != null)
                foreach (var header in headers) m_request.SetRequestHeader(header.Key, header.Value);
            m_request.SendWebRequest();
        }

        public override bool keepWaiting { get { return !m_request.isDone; } }

        public string url { get { return m_request.url; } }

        /// <summary>Null on success; the network error, or "code reason" (e.g. "404 Not Found") for an HTTP error status.</summary>
        public string error
        {
            get
            {
                if (!m_request.isDone) return null;
                if (m_request.isNetworkError) return m_request.error;
                return m_request.responseCode >= 400 ? m_request.responseCode + " " + m_request.reasonPhrase : null;
            }
        }

        public string text { get { return m_request.isDone ? m_request.downloadHandler.text : string.Empty; } }

        /// <summary>The response headers plus "STATUS" holding the status line (e.g. "HTTP/1.1 200 OK"); empty until done or when no answer came.</summary>
        public Dictionary<string, string> responseHeaders
        {
            get
            {
                var headers = m_request.GetResponseHeaders() ?? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                if (m_request.isDone && m_request.responseCode > 0)
                    headers["STATUS"] = "HTTP/1.1 " + m_request.responseCode + " " + m_request.reasonPhrase;
                return headers;
            }
        }

        public void Dispose() { m_request.Dispose(); }
    }
}
