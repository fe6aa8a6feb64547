// Stand-in for the Unity engine (UnityEngine): PlayerPrefs. Not the engine; written for this project's
// scripts. Kept in memory; written to <Application.persistentDataPath>/PlayerPrefs.json by Save() and by
// Engine.Quit(); read back from that file at the first use after start (or after Engine.Reset, or after
// persistentDataPath was changed), so a second start with the same data folder continues the saved game.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.json";

        static readonly Dictionary<string, string> s_entries = new Dictionary<string, string>(StringComparer.Ordinal);
        static bool s_loaded;
        static string s_loadedFrom;
        static readonly object s_lock = new object();

        /// <summary>Stand-in only: the file Save() writes (under the current persistentDataPath).</summary>
        public static string FilePath => Path.Combine(Application.persistentDataPath, FileName);

        // Loads the file at the first use, and again when persistentDataPath was changed since.
        static void EnsureLoaded()
        {
            if (s_loaded && s_loadedFrom == Application.s_persistentDataPath) return;
            s_loaded = true;
            string path = FilePath;
            s_loadedFrom = Application.s_persistentDataPath;
            s_entries.Clear();
            if (!File.Exists(path)) return;
            try
            {
                using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path, Encoding.UTF8));
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                    s_entries[p.Name] = p.Value.GetProperty("v").GetString();
            }
            catch (Exception e) { Debug.LogError("PlayerPrefs: could not read " + path + ": " + e.Message); }
        }

        public static void SetString(string key, string value) { lock (s_lock) { EnsureLoaded(); s_entries[Key(key)] = value ?? ""; } }

        public static string GetString(string key)
        {
            lock (s_lock) { EnsureLoaded(); return s_entries.TryGetValue(Key(key), out string s) ? s : ""; }
        }

        public static bool HasKey(string key) { lock (s_lock) { EnsureLoaded(); return s_entries.ContainsKey(Key(key)); } }
        public static void DeleteKey(string key) { lock (s_lock) { EnsureLoaded(); s_entries.Remove(Key(key)); } }
        public static void DeleteAll() { lock (s_lock) { EnsureLoaded(); s_entries.Clear(); } }

        public static void Save()
        {
            lock (s_lock)
            {
                EnsureLoaded();
                string path = FilePath;
                try
                {
                    using var ms = new MemoryStream();
                    using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
                    {
                        w.WriteStartObject();
                        foreach (KeyValuePair<string, string> kv in s_entries)
                        {
                            w.WriteStartObject(kv.Key);
                            w.WriteString("t", "s"); w.WriteString("v", kv.Value);
                            w.WriteEndObject();
                        }
                        w.WriteEndObject();
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    string tmp = path + ".tmp";
                    File.WriteAllBytes(tmp, ms.ToArray());
                    File.Move(tmp, path, true);
                }
                catch (Exception e) { Debug.LogError("PlayerPrefs: could not write " + path + ": " + e.Message); }
            }
        }

        static string Key(string key) => key ?? throw new ArgumentNullException(nameof(key));

        internal static void ResetState()
        {
            lock (s_lock) { s_entries.Clear(); s_loaded = false; }
        }
    }
}
