// Stand-in for the Unity engine (UnityEngine): Renderer, MeshRenderer, SpriteRenderer and TextMesh.
// Not the engine; written for this project's scripts. Plain holders: nothing is drawn.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool m_enabled = true;
        Material[] m_materials = new Material[0];

        public bool enabled { get => m_enabled; set => m_enabled = value; }
        public bool isVisible => m_enabled && gameObject.activeInHierarchy;
        public int sortingOrder;
        public string sortingLayerName = "Default";

        /// <summary>Around the transform: centred on its position, as large as its scale.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        public Material sharedMaterial
        {
            get => m_materials.Length > 0 ? m_materials[0] : null;
            set { if (m_materials.Length == 0) m_materials = new Material[1]; m_materials[0] = value; }
        }
        public Material[] sharedMaterials { get => (Material[])m_materials.Clone(); set => m_materials = value != null ? (Material[])value.Clone() : new Material[0]; }

        /// <summary>This renderer's own copy of its first material, made at the first use (as in the engine).</summary>
        public Material material
        {
            get
            {
                if (m_materials.Length == 0) m_materials = new Material[1];
                m_materials[0] = Own(m_materials[0]);
                return m_materials[0];
            }
            set { sharedMaterial = value; if (value != null) value.m_owner = this; }
        }
        public Material[] materials
        {
            get { for (int i = 0; i < m_materials.Length; i++) m_materials[i] = Own(m_materials[i]); return (Material[])m_materials.Clone(); }
            set { sharedMaterials = value; foreach (Material m in m_materials) if (m != null) m.m_owner = this; }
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
        public bool flipX, flipY;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
        public int fontSize;
        public float characterSize = 1f;
    }
}
