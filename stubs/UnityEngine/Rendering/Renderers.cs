// Stand-in for the Unity engine (UnityEngine): Renderer, MeshRenderer, SpriteRenderer and TextMesh.
// Not the engine; written for this project's scripts. Plain holders: nothing is drawn.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material m_material;

        public bool enabled = true;

        /// <summary>Around the transform: centred on its position, as large as its scale.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        /// <summary>This renderer's own copy of its material, made at the first use (as in the engine).</summary>
        public Material material
        {
            get => m_material = Own(m_material);
            set { m_material = value; if (value != null) value.m_owner = this; }
        }

        Material Own(Material m)
        {
            if (m != null && ReferenceEquals(m.m_owner, this)) return m;
            Material copy = m != null ? new Material(m) { name = m.name + " (Instance)" } : new Material { name = "Default-Material (Instance)" };
            copy.m_owner = this;
            return copy;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }
}
