// Stand-in for the Unity engine (UnityEngine): Shader and Material as plain holders of named properties.
// Not the engine; written for this project's scripts. Nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        [Serializable]
        struct Prop { public string key; public int kind; public Color color; public Texture texture; }
        const int KColor = 0, KTexture = 2;

        List<Prop> m_props = new List<Prop>();
        // The renderer that made this copy through its `material` getter (or was given it through `material =`).
        internal Renderer m_owner;

        /// <summary>Stand-in only: a material with no shader (tests build scene materials with it).</summary>
        public Material() { }
        /// <summary>A copy of every property of source.</summary>
        public Material(Material source)
        {
            m_props = new List<Prop>(source.m_props);
            name = source.name;
        }

        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        int Find(string key, int kind) { for (int i = 0; i < m_props.Count; i++) if (m_props[i].kind == kind && m_props[i].key == key) return i; return -1; }
        void Put(Prop p) { int i = Find(p.key, p.kind); if (i >= 0) m_props[i] = p; else m_props.Add(p); }

        public void SetColor(string key, Color value) => Put(new Prop { key = key, kind = KColor, color = value });
        /// <summary>A color never set reads white for "_Color" and black otherwise.</summary>
        public Color GetColor(string key) { int i = Find(key, KColor); return i >= 0 ? m_props[i].color : key == "_Color" ? Color.white : Color.black; }
        public void SetTexture(string key, Texture value) => Put(new Prop { key = key, kind = KTexture, texture = value });
        public Texture GetTexture(string key) { int i = Find(key, KTexture); return i >= 0 ? m_props[i].texture : null; }
    }
}
