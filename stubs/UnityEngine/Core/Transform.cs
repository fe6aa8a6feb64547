// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform. Not the engine; written for
// this project's scripts. Keeps the hierarchy (parent, children in sibling order) and local position,
// rotation and scale; world values are computed through the parents.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition = Vector3.zero;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        // ---- hierarchy ----
        public Transform parent => m_parent;
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_parent)) return;
            if (!(p is null))
                for (Transform t = p; !(t is null); t = t.m_parent)
                    if (ReferenceEquals(t, this)) { Debug.LogError("SetParent: a transform cannot become a child of itself or of its children."); return; }
            Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
            Attach(p, -1);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = p is null ? Vector3.one : p.lossyScale;
                m_localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            Engine.RefreshHierarchy(gameObject);
        }

        // Moves this transform under p (null: root) at sibling index (-1: last); no lifecycle calls.
        internal void Attach(Transform p, int index)
        {
            m_parent?.m_children.Remove(this);
            m_parent = p;
            if (!(p is null))
            {
                if (index < 0 || index > p.m_children.Count) p.m_children.Add(this);
                else p.m_children.Insert(index, this);
            }
        }

        public int childCount => m_children.Count;
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_children.Count) throw new UnityException("Transform child out of bounds");
            return m_children[index];
        }

        /// <summary>A direct child by name.</summary>
        public Transform Find(string n)
        {
            foreach (Transform c in m_children)
                if (c.name == n) return c;
            return null;
        }

        public void DetachChildren()
        {
            foreach (Transform c in m_children.ToArray())
            {
                Vector3 wp = c.position; Quaternion wr = c.rotation;
                c.Attach(null, -1);
                c.position = wp; c.rotation = wr;
                Engine.RefreshHierarchy(c.gameObject);
            }
        }

        void SetSiblingIndex(int index)
        {
            // On a root transform this returns without moving anything, unlike Unity, where
            // SetAsFirstSibling and SetAsLastSibling also reorder the root objects of the scene.
            if (m_parent is null) return;
            List<Transform> s = m_parent.m_children;
            s.Remove(this);
            s.Insert(Math.Max(0, Math.Min(index, s.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();

        // ---- local values ----
        public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
        public Quaternion localRotation { get => m_localRotation; set => m_localRotation = Quaternion.Normalize(value); }
        public Vector3 localScale { get => m_localScale; set => m_localScale = value; }
        public Vector3 localEulerAngles { get => m_localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        // ---- world values ----
        public Vector3 position
        {
            get => TransformPoint(Vector3.zero);
            set => localPosition = m_parent is null ? value : m_parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_parent is null ? m_localRotation : m_parent.rotation * m_localRotation;
            set => localRotation = m_parent is null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }
        public Vector3 eulerAngles => rotation.eulerAngles;
        /// <summary>Approximate world scale (exact when no parent is rotated against a non-uniform scale).</summary>
        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = m_localScale;
                for (Transform p = m_parent; !(p is null); p = p.m_parent) s = Vector3.Scale(s, p.m_localScale);
                return s;
            }
        }

        // ---- conversions ----
        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, p);
            return m_parent is null ? v : m_parent.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = m_parent is null ? p : m_parent.InverseTransformPoint(p);
            v = Quaternion.Inverse(m_localRotation) * (v - m_localPosition);
            return new Vector3(Div(v.x, m_localScale.x), Div(v.y, m_localScale.y), Div(v.z, m_localScale.z));
        }

        static float Div(float a, float b) => Math.Abs(b) < 1e-12f ? 0f : a / b;

        // ---- moving (relative to the transform's own axes) ----
        public void Translate(Vector3 translation) => position += rotation * translation;

        public void Rotate(Vector3 eulers) => localRotation = m_localRotation * Quaternion.Euler(eulers);
        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle));

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude < 1e-12f) return;
            rotation = Quaternion.LookRotation(dir, worldUp);
        }
    }

    public sealed class RectTransform : Transform
    {
        internal Vector2 m_sizeDelta = new Vector2(100f, 100f);

        public Vector2 sizeDelta { get => m_sizeDelta; set => m_sizeDelta = value; }

        /// <summary>Position of the pivot relative to the anchors: the local position (anchors and pivots are centred).</summary>
        public Vector2 anchoredPosition
        {
            get => new Vector2(m_localPosition.x, m_localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, m_localPosition.z);
        }
    }
}
