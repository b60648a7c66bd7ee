// Stand-in for UnityEngine's PlayerPrefs (headless player): a key/value file in the data folder.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public sealed class PlayerPrefs
    {
        const string FileName = "playerprefs.json";

        // Each entry: [kind ("int", "float" or "string"), value in invariant text].
        static Dictionary<string, string[]> entries;
        static bool dirty;

        static Dictionary<string, string[]> Entries
        {
            // Values live in one JSON file in the data folder, read on first use, unlike Unity,
            // which keeps them in a per-platform store such as the Windows registry.
            get
            {
                if (entries != null) return entries;
                entries = new Dictionary<string, string[]>();
                string file = Path.Combine(Path.GetFullPath(Headless.EngineSettings.DataDir), FileName);
                if (File.Exists(file))
                {
                    try
                    {
                        Dictionary<string, string[]> loaded = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file));
                        if (loaded != null) entries = loaded;
                    }
                    catch (JsonException e)
                    {
                        Debug.LogWarning("PlayerPrefs: unreadable " + file + ": " + e.Message);
                    }
                }
                return entries;
            }
        }

        static void Set(string key, string kind, string value)
        {
            Entries[key] = new[] { kind, value };
            dirty = true;
        }

        static string Get(string key, string kind)
        {
            string[] e;
            if (key != null && Entries.TryGetValue(key, out e) && e != null && e.Length == 2 && e[0] == kind) return e[1];
            return null;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, "int", value.ToString(CultureInfo.InvariantCulture));
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            int v;
            string s = Get(key, "int");
            return s != null && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            float v;
            string s = Get(key, "float");
            return s != null && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, "string", value ?? "");
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            return Get(key, "string") ?? defaultValue;
        }

        public static bool HasKey(string key)
        {
            return key != null && Entries.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            if (key != null && Entries.Remove(key)) dirty = true;
        }

        public static void DeleteAll()
        {
            Entries.Clear();
            dirty = true;
        }

        // Writes the file when something changed since the last save.
        public static void Save()
        {
            if (entries == null || !dirty) return;
            string file = Path.Combine(Headless.EngineSettings.EnsureDataDir(), FileName);
            File.WriteAllText(file, JsonSerializer.Serialize(entries));
            dirty = false;
        }

        // Saves pending changes and forgets the cache (the next use reads the file again).
        internal static void Unload()
        {
            Save();
            entries = null;
            dirty = false;
        }
    }
}
