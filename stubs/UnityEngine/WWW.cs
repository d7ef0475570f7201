// Stand-in for UnityEngine.WWW: a real HTTP GET on a background thread; Engine.ServerBase redirects non-loopback hosts to the local server.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly ManualResetEvent finished = new ManualResetEvent(false);
        volatile bool done;
        Texture2D tex;

        public string url { get; }
        public string error { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public bool isDone { get { return done; } }
        /// <summary>
        /// Progress is only ever 0 or 1 here, unlike Unity, which reports values in between during
        /// a download.
        /// </summary>
        public float progress { get { return done ? 1f : 0f; } }
        public override bool keepWaiting { get { return !done; } }

        public WWW(string url)
        {
            this.url = url;
            new Thread(Fetch) { IsBackground = true }.Start();
        }

        // Unity makes a texture for any body; one that is not an image gives the 8x8 "?" texture.
        public Texture2D texture
        {
            get
            {
                if (tex != null) return tex;
                byte[] b = bytes;
                bool png = b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
                return tex = png ? new Texture2D(BigEndian(b, 16), BigEndian(b, 20)) : new Texture2D(8, 8);
            }
        }

        static int BigEndian(byte[] b, int i) { return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3]; }

        internal void WaitUntilDone() { finished.WaitOne(30000); }

        /// <summary>
        /// This does nothing in the stub, unlike Unity, which aborts the request, so the fetch
        /// thread keeps running to the end.
        /// </summary>
        public void Dispose() { }

        void Fetch()
        {
            try
            {
                var req = (HttpWebRequest)WebRequest.Create(Target(url));
                req.Proxy = null;
                req.Timeout = req.ReadWriteTimeout = 15000;
                using (var resp = (HttpWebResponse)req.GetResponse()) bytes = Read(resp);
            }
            catch (WebException e) when (e.Response is HttpWebResponse r)
            {
                error = (int)r.StatusCode + " " + r.StatusDescription;
                bytes = Read(r);
            }
            catch (Exception e) { error = e.Message; }
            finally { done = true; finished.Set(); }
        }

        static byte[] Read(HttpWebResponse r)
        {
            using (var s = r.GetResponseStream())
            using (var m = new MemoryStream()) { s.CopyTo(m); return m.ToArray(); }
        }

        // With Engine.ServerBase set, a request to any non-loopback http(s) host goes to that base, keeping path and query.
        static string Target(string url)
        {
            string server = Engine.ServerBase;
            if (string.IsNullOrEmpty(server) || !Uri.TryCreate(url, UriKind.Absolute, out Uri u) || (u.Scheme != "http" && u.Scheme != "https") || u.IsLoopback) return url;
            int start = url.IndexOf("://", StringComparison.Ordinal) + 3;
            int rest = url.IndexOfAny(new[] { '/', '?' }, start);
            return server.TrimEnd('/') + (rest < 0 ? "/" : url[rest] == '?' ? "/" + url.Substring(rest) : url.Substring(rest));
        }

        public static string EscapeURL(string s)
        {
            var sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(s))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || "-_.!*'()".IndexOf(c) >= 0) sb.Append(c);
                else if (c == ' ') sb.Append('+');
                else sb.Append('%').Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
