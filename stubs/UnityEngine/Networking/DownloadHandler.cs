// Stands in for UnityEngine.Networking.DownloadHandler, DownloadHandlerBuffer (keeps the body in memory) and DownloadHandlerFile (writes it to a file).
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    /// <summary>Receives the body of a UnityWebRequest; Begin/Receive/Finish are called from the request's background task.</summary>
    public abstract class DownloadHandler : IDisposable
    {
        volatile bool m_done;

        /// <summary>True once the whole body has been received (or the request has failed).</summary>
        public bool isDone { get { return m_done; } }

        /// <summary>The body received so far; null where raw access is not supported (DownloadHandlerFile).</summary>
        public virtual byte[] data { get { return null; } }

        public virtual string text
        {
            get
            {
                byte[] bytes = data;
                return bytes == null ? null : Encoding.UTF8.GetString(bytes);
            }
        }

        internal virtual void Begin() { }
        internal abstract void Receive(byte[] buffer, int count);
        internal virtual void Finish(bool failed) { m_done = true; }

        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        readonly MemoryStream m_stream = new MemoryStream();

        public override byte[] data { get { lock (m_stream) return m_stream.ToArray(); } }

        internal override void Receive(byte[] buffer, int count) { lock (m_stream) m_stream.Write(buffer, 0, count); }
    }

    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string m_path;
        FileStream m_file;

        /// <summary>When true, the file is deleted if the download is aborted or fails.</summary>
        public bool removeFileOnAbort;

        public DownloadHandlerFile(string path) { m_path = path; }

        internal override void Begin() { m_file = new FileStream(m_path, FileMode.Create, FileAccess.Write); }

        internal override void Receive(byte[] buffer, int count) { m_file.Write(buffer, 0, count); }

        internal override void Finish(bool failed)
        {
            if (m_file != null) { m_file.Dispose(); m_file = null; }
            if (failed && removeFileOnAbort && File.Exists(m_path)) File.Delete(m_path);
            base.Finish(failed);
        }
    }
}
