// Stand-in for the Unity engine (UnityEngine): Rect, Bounds and Ray value types.
// Not the engine; written for this project's scripts from the way they call it.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        float m_x, m_y, m_w, m_h;

        public Rect(float x, float y, float width, float height) { m_x = x; m_y = y; m_w = width; m_h = height; }

        /// <summary>
        /// These read-only properties are the only access here; Unity's Rect also lets x, y, width
        /// and height be set.
        /// </summary>
        public float x => m_x;
        public float y => m_y;
        public float width => m_w;
        public float height => m_h;

        public bool Equals(Rect o) => m_x == o.m_x && m_y == o.m_y && m_w == o.m_w && m_h == o.m_h;
        public override bool Equals(object o) => o is Rect r && Equals(r);
        public override int GetHashCode() => HashCode.Combine(m_x, m_y, m_w, m_h);
        public override string ToString() => "(x:" + Vector2.F(m_x) + ", y:" + Vector2.F(m_y) + ", width:" + Vector2.F(m_w) + ", height:" + Vector2.F(m_h) + ")";
    }

    [Serializable]
    public struct Bounds : IEquatable<Bounds>
    {
        Vector3 m_center, m_extents;

        public Bounds(Vector3 center, Vector3 size) { m_center = center; m_extents = size * 0.5f; }

        public Vector3 center => m_center;

        public bool Equals(Bounds o) => m_center.Equals(o.m_center) && m_extents.Equals(o.m_extents);
        public override bool Equals(object o) => o is Bounds b && Equals(b);
        public override int GetHashCode() => HashCode.Combine(m_center, m_extents);
        public override string ToString() => "Center: " + m_center + ", Extents: " + m_extents;
    }

    [Serializable]
    public struct Ray
    {
        Vector3 m_origin, m_direction;

        /// <summary>
        /// Origin and direction are kept but not exposed here, while Unity's Ray offers both as
        /// properties; as in Unity, the direction is normalized.
        /// </summary>
        public Ray(Vector3 origin, Vector3 direction) { m_origin = origin; m_direction = direction.normalized; }
        public override string ToString() => "Origin: " + m_origin + ", Dir: " + m_direction;
    }
}
