// Stand-in for the game's web server: server time, player ids, daily score upload, the day's score list and a blank placeholder for the share pictures.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace GameServer
{
    public class Server
    {
        const string Key = "YOUR_32_CHARACTER_ENCRYPTION_KEY";
        const string IV = "YOUR_32_CHARACTER_ENCRYPTION_IV_";
        // The share pictures: one blank 16x16 PNG placeholder for every picture path.
        static readonly byte[] BlankPicture = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAIAAACQkWg2AAAAFElEQVR42mP4TyJgGNUwqmH4agAAr639H23ooMoAAAAASUVORK5CYII=");

        class Entry { public int result, depth, score, combinedScore; public string deathtype, playername; }

        readonly Dictionary<string, List<Entry>> days = new Dictionary<string, List<Entry>>();
        int lastId;
        HttpListener listener;

        public int Port { get; private set; }
        public Func<DateTime> Clock = () => DateTime.UtcNow;

        public Server(int port) { Port = port; }

        public void Start()
        {
            if (Port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            if (listener == null) return;
            listener.Close();
            listener = null;
        }

        void Loop()
        {
            var l = listener;
            while (l.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = l.GetContext(); } catch { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            int status = 200;
            string body, type = "text/plain";
            byte[] bytes = null;
            try
            {
                string raw = ctx.Request.RawUrl;
                int q = raw.IndexOf('?');
                string path = q < 0 ? raw : raw.Substring(0, q);
                var query = ParseQuery(q < 0 ? "" : raw.Substring(q + 1));

                if (path.EndsWith(".png", StringComparison.OrdinalIgnoreCase)) { bytes = BlankPicture; body = null; type = "image/png"; }
                else if (path.EndsWith("/time.php")) body = Clock().ToString("ddMMyyyyHHmmss", CultureInfo.InvariantCulture);
                else if (path.EndsWith("/Daily/getID.php")) body = Interlocked.Increment(ref lastId).ToString();
                else if (path.EndsWith("/Daily/uploadDailyScore.php")) body = Upload(query["info"]);
                else if (path.EndsWith("/Daily/displayDailyScores.php"))
                {
                    body = Display(DayKey(query["year"], query["month"], query["day"]));
                    type = "application/json";
                }
                else body = "OK";
            }
            catch (Exception e) { status = 400; body = e.Message; }

            bytes = bytes ?? Encoding.UTF8.GetBytes(body);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = body == null ? type : type + "; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        static Dictionary<string, string> ParseQuery(string qs)
        {
            var d = new Dictionary<string, string>();
            foreach (var part in qs.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = part.IndexOf('=');
                string k = eq < 0 ? part : part.Substring(0, eq);
                d[Uri.UnescapeDataString(k)] = eq < 0 ? "" : Uri.UnescapeDataString(part.Substring(eq + 1).Replace('+', ' '));
            }
            return d;
        }

        static string DayKey(string y, string m, string d)
        {
            return int.Parse(y) + "-" + int.Parse(m) + "-" + int.Parse(d);
        }

        string Upload(string info)
        {
            // Base64 has no spaces: a space here is a '+' that came through unescaped.
            string text = Decrypt(Convert.FromBase64String(info.Replace(' ', '+')));
            // ID,result,depth,score,combined,deathtype,username,Y-M-D (the name may itself hold commas)
            var f = text.Split(',');
            if (f.Length < 8) throw new FormatException("bad info");
            var date = f[f.Length - 1].Split('-');
            var e = new Entry
            {
                result = int.Parse(f[1]), depth = int.Parse(f[2]), score = int.Parse(f[3]), combinedScore = int.Parse(f[4]),
                deathtype = f[5], playername = string.Join(",", f, 6, f.Length - 7)
            };
            string key = DayKey(date[0], date[1], date[2]);
            lock (days)
            {
                if (!days.TryGetValue(key, out var list)) days[key] = list = new List<Entry>();
                list.Add(e);
            }
            return "OK";
        }

        static string Decrypt(byte[] data)
        {
            var r = new RijndaelManaged { Padding = PaddingMode.Zeros, Mode = CipherMode.CBC, KeySize = 256, BlockSize = 256 };
            using (var dec = r.CreateDecryptor(Encoding.ASCII.GetBytes(Key), Encoding.ASCII.GetBytes(IV)))
            using (var cs = new CryptoStream(new MemoryStream(data), dec, CryptoStreamMode.Read))
            using (var ms = new MemoryStream())
            {
                cs.CopyTo(ms);
                return Encoding.ASCII.GetString(ms.ToArray()).TrimEnd('\0');
            }
        }

        string Display(string key)
        {
            List<Entry> list;
            lock (days)
                list = days.TryGetValue(key, out var l) ? l.OrderByDescending(e => e.combinedScore).ToList() : new List<Entry>();
            var sb = new StringBuilder("{\"scores\":[");
            for (int i = 0; i < list.Count; i++)
            {
                var e = list[i];
                if (i > 0) sb.Append(',');
                sb.Append("{\"result\":").Append(e.result).Append(",\"depth\":").Append(e.depth)
                  .Append(",\"score\":").Append(e.score).Append(",\"combinedScore\":").Append(e.combinedScore)
                  .Append(",\"deathtype\":").Append(Json(e.deathtype)).Append(",\"playername\":").Append(Json(e.playername)).Append('}');
            }
            return sb.Append("]}").ToString();
        }

        static string Json(string s)
        {
            var sb = new StringBuilder("\"");
            foreach (char c in s)
            {
                if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                else sb.Append(c);
            }
            return sb.Append('"').ToString();
        }
    }
}
