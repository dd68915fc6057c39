// Stands in for UnityEngine.PlayerPrefs: kept in the file playerprefs.txt under Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// File format: one entry a line, "type\tkey\tvalue" with type i (int), f (float) or s (string); tab, newline,
    /// carriage return and backslash in key and value are escaped as \t \n \r \\. Loaded on first use; each Set,
    /// DeleteKey, DeleteAll and Save writes it.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, KeyValuePair<char, string>> s_prefs;
        static string s_loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        static Dictionary<string, KeyValuePair<char, string>> Prefs
        {
            get
            {
                // Reloaded when persistentDataPath was pointed elsewhere (tests).
                if (s_prefs == null || s_loadedFrom != FilePath)
                {
                    s_loadedFrom = FilePath;
                    s_prefs = new Dictionary<string, KeyValuePair<char, string>>();
                    if (File.Exists(s_loadedFrom))
                        foreach (string line in File.ReadAllLines(s_loadedFrom))
                        {
                            string[] parts = line.Split('\t');
                            if (parts.Length == 3 && parts[0].Length == 1)
                                s_prefs[Unescape(parts[1])] = new KeyValuePair<char, string>(parts[0][0], Unescape(parts[2]));
                        }
                }
                return s_prefs;
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        static string Unescape(string s)
        {
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    c = s[++i];
                    c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Each Set writes the whole file at once, unlike Unity, which keeps changes in memory
        /// until Save or the application quits.
        /// </summary>
        static void Set(string key, char type, string value) { Prefs[key] = new KeyValuePair<char, string>(type, value); Save(); }

        static bool TryGet(string key, char type, out string value)
        {
            KeyValuePair<char, string> entry;
            bool found = Prefs.TryGetValue(key, out entry) && entry.Key == type;
            value = found ? entry.Value : null;
            return found;
        }

        public static void SetInt(string key, int value) { Set(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, 's', value ?? string.Empty); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            string v;
            return TryGet(key, 'i', out v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            string v;
            return TryGet(key, 'f', out v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string defaultValue)
        {
            string v;
            return TryGet(key, 's', out v) ? v : defaultValue;
        }

        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }
        public static void DeleteAll() { Prefs.Clear(); Save(); }

        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (var kv in Prefs)
                sb.Append(kv.Value.Key).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value.Value)).Append('\n');
            File.WriteAllText(s_loadedFrom, sb.ToString());
        }
    }
}
