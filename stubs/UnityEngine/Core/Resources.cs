// Stand-in for the Unity engine (UnityEngine): Resources, ResourceRequest and TextAsset. Not the engine;
// written for this project's scripts. Looks in <AppContext.BaseDirectory>/Resources (the game's
// src/Resources copied beside it): a TextAsset from <path>.json/.txt/...; a Texture2D, Sprite or
// AudioClip is a blank placeholder when a file with that path stem (any extension) exists, else null;
// a GameObject (prefab) is what Engine.RegisterPrefab registered. The same path and type give the same object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_bytes;

        internal TextAsset(byte[] bytes) { m_bytes = bytes; }

        public string text
        {
            get
            {
                // Skips a UTF-8 byte order mark, as the engine does.
                int skip = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_bytes, skip, m_bytes.Length - skip);
            }
        }
        public override string ToString() => text;
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_asset;
        public Object asset => m_asset;
    }

    public static class Resources
    {
        static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt" };
        static readonly Dictionary<(string, Type), Object> s_cache = new Dictionary<(string, Type), Object>();

        static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            // Prefabs registered by the host or a test (looked up each time: they may be registered again).
            if (type == typeof(GameObject) && Engine.s_prefabs.TryGetValue(path, out GameObject prefab) && prefab) return prefab;
            var key = (path, type);
            if (s_cache.TryGetValue(key, out Object cached) && cached) return cached;
            Object found = Find(path, type);
            if (!(found is null)) s_cache[key] = found;
            return found;
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var r = new ResourceRequest { m_asset = Load(path, type) };
            r.Complete();
            return r;
        }

        static Object Find(string path, Type type)
        {
            string full = Path.Combine(Folder, path.Replace('/', Path.DirectorySeparatorChar));
            string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            string file = null;
            foreach (string f in Directory.GetFiles(dir, stem + ".*"))
                if (Path.GetFileNameWithoutExtension(f) == stem && !f.EndsWith(".meta")) { file = f; break; }
            if (file == null) return null;
            string name = stem;

            if (type == typeof(TextAsset))
            {
                foreach (string te in TextExtensions)
                {
                    string tf = Path.Combine(dir, stem + te);
                    if (File.Exists(tf)) return new TextAsset(File.ReadAllBytes(tf)) { name = name };
                }
                return null;
            }
            if (type == typeof(Texture2D))
                return Placeholder(file, name);
            if (type == typeof(AudioClip))
            {
                WavInfo(file, out int samples, out int channels, out int frequency);
                return AudioClip.Create(name, samples, channels, frequency, false);
            }
            return null;
        }

        // A blank texture of the placeholder's size when it is a readable PNG, else 4x4.
        static Texture2D Placeholder(string file, string name)
        {
            var tex = new Texture2D(4, 4);
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (ext == ".png" || ext == ".jpg" || ext == ".jpeg")
            {
                try { tex.LoadImage(File.ReadAllBytes(file)); } catch (Exception) { tex = new Texture2D(4, 4); }
            }
            tex.name = name;
            return tex;
        }

        // Length of a PCM .wav (0 samples, i.e. unknown length, for anything else).
        static void WavInfo(string file, out int samples, out int channels, out int frequency)
        {
            samples = 0; channels = 1; frequency = 44100;
            if (!file.EndsWith(".wav", StringComparison.OrdinalIgnoreCase)) return;
            try
            {
                byte[] b = File.ReadAllBytes(file);
                if (b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF" || Encoding.ASCII.GetString(b, 8, 4) != "WAVE") return;
                int pos = 12, bits = 16;
                while (pos + 8 <= b.Length)
                {
                    string id = Encoding.ASCII.GetString(b, pos, 4);
                    int size = BitConverter.ToInt32(b, pos + 4);
                    if (id == "fmt " && pos + 24 <= b.Length)
                    {
                        channels = Math.Max(1, (int)BitConverter.ToInt16(b, pos + 10));
                        frequency = Math.Max(1, BitConverter.ToInt32(b, pos + 12));
                        bits = Math.Max(8, (int)BitConverter.ToInt16(b, pos + 22));
                    }
                    else if (id == "data")
                    {
                        int bytes = Math.Min(size, b.Length - pos - 8);
                        samples = Math.Max(0, bytes / (channels * bits / 8));
                        return;
                    }
                    pos += 8 + size + (size & 1);
                }
            }
            catch (Exception) { samples = 0; }
        }

        internal static void ResetState() => s_cache.Clear();
    }
}
