// Stand-in for UnityEngine.WWW (Unity engine): https://HOST/PATH served from the JIGSAW_CONTENT folder (FOLDER/HOST/PATH) on the next frame; without it a real HTTP request in the background.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        readonly string m_Url;
        readonly string m_Folder;
        readonly int m_Frame;
        volatile bool m_Done;
        string m_Error;
        byte[] m_Bytes = new byte[0];

        public WWW(string url)
        {
            m_Url = url;
            m_Frame = Time.frameCount;
            m_Folder = Environment.GetEnvironmentVariable("JIGSAW_CONTENT");
            if (string.IsNullOrEmpty(m_Folder) && !url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                Task.Run(() => Fetch(url));
        }

        async Task Fetch(string url)
        {
            try
            {
                using (HttpResponseMessage r = await s_Http.GetAsync(url).ConfigureAwait(false))
                {
                    byte[] body = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!r.IsSuccessStatusCode) m_Error = (int)r.StatusCode + " " + r.ReasonPhrase;
                    else m_Bytes = body;
                }
            }
            catch (Exception e)
            {
                m_Error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            m_Done = true;
        }

        // Local answers (content folder, file://) arrive on the frame after the request.
        void Check()
        {
            if (m_Done || Time.frameCount <= m_Frame) return;
            if (!string.IsNullOrEmpty(m_Folder) || m_Url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string path = LocalPath();
                if (path != null && File.Exists(path)) m_Bytes = File.ReadAllBytes(path);
                else m_Error = "404 Not Found";
                m_Done = true;
            }
        }

        string LocalPath()
        {
            Uri uri;
            if (!Uri.TryCreate(m_Url, UriKind.Absolute, out uri)) return null;
            if (uri.IsFile) return uri.LocalPath;
            string rel = Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/');
            return Path.Combine(m_Folder, uri.Host, rel.Replace('/', Path.DirectorySeparatorChar));
        }

        public string url { get { return m_Url; } }
        public bool isDone { get { Check(); return m_Done; } }
        public string error { get { Check(); return m_Done ? m_Error : null; } }
        public byte[] bytes { get { Check(); return m_Done && m_Error == null ? m_Bytes : new byte[0]; } }
        public int bytesDownloaded { get { return bytes.Length; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        /// <summary>
        /// Progress jumps from 0 to 1 in this stub, while Unity reports a fraction that grows as
        /// the download goes on.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public Texture2D texture
        {
            get
            {
                Texture2D tex = new Texture2D(2, 2);
                tex.LoadImage(bytes);
                return tex;
            }
        }
        public override bool keepWaiting { get { return !isDone; } }
        /// <summary>
        /// Dispose does nothing in this stub, whereas Unity's WWW aborts an unfinished request and
        /// frees its resources.
        /// </summary>
        public void Dispose() { }
    }
}
