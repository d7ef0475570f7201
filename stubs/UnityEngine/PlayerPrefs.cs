// Stand-in for UnityEngine.PlayerPrefs: typed keys kept in Engine.DataFolder/prefs.txt (one "type key value" line each, escaped), written on every change.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, KeyValuePair<char, string>> values = new Dictionary<string, KeyValuePair<char, string>>();
        static string loadedFrom;
        static readonly object sync = new object();

        static string PrefsFile { get { return Path.Combine(Engine.DataFolder, "prefs.txt"); } }

        static void Load()
        {
            if (loadedFrom == Engine.DataFolder) return;
            loadedFrom = Engine.DataFolder;
            values.Clear();
            if (!File.Exists(PrefsFile)) return;
            foreach (string line in File.ReadAllLines(PrefsFile, Encoding.UTF8))
            {
                string[] p = line.Split('\t');
                if (p.Length == 3 && p[0].Length == 1) values[Unescape(p[1])] = new KeyValuePair<char, string>(p[0][0], Unescape(p[2]));
            }
        }

        public static void Save()
        {
            lock (sync)
            {
                Load();
                Directory.CreateDirectory(Engine.DataFolder);
                var sb = new StringBuilder();
                foreach (var kv in values) sb.Append(kv.Value.Key).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value.Value)).Append('\n');
                File.WriteAllText(PrefsFile, sb.ToString(), new UTF8Encoding(false));
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        static void Set(string key, char type, string value)
        {
            lock (sync) { Load(); values[key] = new KeyValuePair<char, string>(type, value); }
            // Each change is written to disk at once, unlike Unity, which keeps changes in memory
            // until Save or quit.
            Save();
        }

        static string Get(string key, char type)
        {
            lock (sync) { Load(); return values.TryGetValue(key, out var v) && v.Key == type ? v.Value : null; }
        }

        public static void SetInt(string key, int value) { Set(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, 's', value ?? ""); }
        public static int GetInt(string key, int defaultValue = 0) { string v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
        public static float GetFloat(string key, float defaultValue = 0f) { string v = Get(key, 'f'); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, 's') ?? defaultValue; }
        public static bool HasKey(string key) { lock (sync) { Load(); return values.ContainsKey(key); } }

        public static void DeleteKey(string key)
        {
            lock (sync) { Load(); values.Remove(key); }
            Save();
        }

        public static void DeleteAll()
        {
            lock (sync) { Load(); values.Clear(); }
            Save();
        }
    }
}
