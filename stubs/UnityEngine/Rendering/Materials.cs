// Stand-in for the Unity engine (UnityEngine): Shader and Material as plain holders of named properties.
// Not the engine; written for this project's scripts. Nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>Always answers a shader of that name (there is no shader library to miss in).</summary>
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name) => StringComparer.Ordinal.GetHashCode(name);
    }

    public class Material : Object
    {
        [Serializable]
        struct Prop { public string key; public int kind; public Color color; public float number; public Texture texture; }
        const int KColor = 0, KFloat = 1, KTexture = 2;

        List<Prop> m_props = new List<Prop>();
        List<string> m_keywords = new List<string>();
        Shader m_shader;
        // The renderer that made this copy through its `material` getter (or was given it through `material =`).
        internal Renderer m_owner;
        public int renderQueue = -1;

        /// <summary>Stand-in only: a material with no shader (tests build scene materials with it).</summary>
        public Material() { }
        public Material(Shader shader) { m_shader = shader; }
        /// <summary>A copy of every property of source.</summary>
        public Material(Material source)
        {
            m_shader = source.m_shader;
            m_props = new List<Prop>(source.m_props);
            m_keywords = new List<string>(source.m_keywords);
            renderQueue = source.renderQueue;
            name = source.name;
        }

        public Shader shader { get => m_shader; set => m_shader = value; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        int Find(string key, int kind) { for (int i = 0; i < m_props.Count; i++) if (m_props[i].kind == kind && m_props[i].key == key) return i; return -1; }
        void Put(Prop p) { int i = Find(p.key, p.kind); if (i >= 0) m_props[i] = p; else m_props.Add(p); }

        public bool HasProperty(string key) => Find(key, KColor) >= 0 || Find(key, KFloat) >= 0 || Find(key, KTexture) >= 0;
        public void SetColor(string key, Color value) => Put(new Prop { key = key, kind = KColor, color = value });
        /// <summary>A color never set reads white for "_Color" and black otherwise.</summary>
        public Color GetColor(string key) { int i = Find(key, KColor); return i >= 0 ? m_props[i].color : key == "_Color" ? Color.white : Color.black; }
        public void SetFloat(string key, float value) => Put(new Prop { key = key, kind = KFloat, number = value });
        public float GetFloat(string key) { int i = Find(key, KFloat); return i >= 0 ? m_props[i].number : 0f; }
        public void SetInt(string key, int value) => SetFloat(key, value);
        public int GetInt(string key) => (int)GetFloat(key);
        public void SetTexture(string key, Texture value) => Put(new Prop { key = key, kind = KTexture, texture = value });
        public Texture GetTexture(string key) { int i = Find(key, KTexture); return i >= 0 ? m_props[i].texture : null; }
        public void EnableKeyword(string keyword) { if (!m_keywords.Contains(keyword)) m_keywords.Add(keyword); }
        public void DisableKeyword(string keyword) => m_keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => m_keywords.Contains(keyword);
    }
}
