// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform. Not the engine; written for
// this project's scripts. Keeps the hierarchy (parent, children in sibling order) and local position,
// rotation and scale; world values are computed through the parents.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition = Vector3.zero;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        public bool hasChanged { get; set; }

        // ---- hierarchy ----
        public Transform parent
        {
            get => m_parent;
            set => SetParent(value, true);
        }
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
            hasChanged = true;
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (!(t.m_parent is null)) t = t.m_parent;
                return t;
            }
        }
        public int childCount => m_children.Count;
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_children.Count) throw new UnityException("Transform child out of bounds");
            return m_children[index];
        }
        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; !(t is null); t = t.m_parent)
                if (ReferenceEquals(t, p)) return true;
            return false;
        }

        internal Transform FindDirectChild(string n)
        {
            foreach (Transform c in m_children)
                if (c.name == n) return c;
            return null;
        }
        /// <summary>A direct child by name, or a path of names separated by '/'.</summary>
        public Transform Find(string n)
        {
            if (n == null) throw new ArgumentNullException(nameof(n));
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                if (part == "..") { t = t.m_parent; if (t is null) return null; continue; }
                t = t.FindDirectChild(part);
                if (t is null) return null;
            }
            return t;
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

        public int GetSiblingIndex() => m_parent is null ? Engine.RootIndex(this) : m_parent.m_children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            if (m_parent is null) return;
            List<Transform> s = m_parent.m_children;
            s.Remove(this);
            s.Insert(Math.Max(0, Math.Min(index, s.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();

        // ---- local values ----
        public Vector3 localPosition { get => m_localPosition; set { m_localPosition = value; hasChanged = true; } }
        public Quaternion localRotation { get => m_localRotation; set { m_localRotation = Quaternion.Normalize(value); hasChanged = true; } }
        public Vector3 localScale { get => m_localScale; set { m_localScale = value; hasChanged = true; } }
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
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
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

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

        // ---- conversions ----
        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, p);
            return m_parent is null ? v : m_parent.TransformPoint(v);
        }
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = m_parent is null ? p : m_parent.InverseTransformPoint(p);
            v = Quaternion.Inverse(m_localRotation) * (v - m_localPosition);
            return new Vector3(Div(v.x, m_localScale.x), Div(v.y, m_localScale.y), Div(v.z, m_localScale.z));
        }
        public Vector3 InverseTransformPoint(float x, float y, float z) => InverseTransformPoint(new Vector3(x, y, z));
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 TransformDirection(float x, float y, float z) => TransformDirection(new Vector3(x, y, z));
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        public Vector3 TransformVector(Vector3 v) => TransformPoint(v) - TransformPoint(Vector3.zero);
        public Vector3 InverseTransformVector(Vector3 v) => InverseTransformPoint(v) - InverseTransformPoint(Vector3.zero);

        static float Div(float a, float b) => Math.Abs(b) < 1e-12f ? 0f : a / b;

        // ---- moving ----
        public void Translate(Vector3 translation) => Translate(translation, Space.Self);
        public void Translate(Vector3 translation, Space relativeTo)
        {
            if (relativeTo == Space.World) position += translation;
            else position += TransformDirection(translation);
        }
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);
        public void Translate(float x, float y, float z, Space relativeTo) => Translate(new Vector3(x, y, z), relativeTo);
        public void Translate(Vector3 translation, Transform relativeTo)
        {
            if (relativeTo is null) position += translation;
            else position += relativeTo.TransformDirection(translation);
        }

        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = m_localRotation * q;
            else rotation = q * rotation;
        }
        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) => Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);
        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);
        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self) localRotation = m_localRotation * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude < 1e-12f) return;
            rotation = Quaternion.LookRotation(dir, worldUp);
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }

        internal Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_pivot = new Vector2(0.5f, 0.5f);
        internal Vector2 m_sizeDelta = new Vector2(100f, 100f);

        public Vector2 anchorMin { get => m_anchorMin; set => KeepAnchored(() => m_anchorMin = value); }
        public Vector2 anchorMax { get => m_anchorMax; set => KeepAnchored(() => m_anchorMax = value); }
        public Vector2 pivot { get => m_pivot; set => m_pivot = value; }
        public Vector2 sizeDelta { get => m_sizeDelta; set { m_sizeDelta = value; hasChanged = true; } }

        void KeepAnchored(Action change) { Vector2 a = anchoredPosition; change(); anchoredPosition = a; }

        // The parent's rectangle size (zero when the parent is not a RectTransform).
        Vector2 ParentSize() => m_parent is RectTransform p ? p.rect.size : Vector2.zero;

        // Where the anchor reference point lies relative to the parent's pivot.
        Vector2 AnchorOffset()
        {
            if (!(m_parent is RectTransform p)) return Vector2.zero;
            Vector2 size = p.rect.size;
            float ax = m_anchorMin.x + (m_anchorMax.x - m_anchorMin.x) * m_pivot.x;
            float ay = m_anchorMin.y + (m_anchorMax.y - m_anchorMin.y) * m_pivot.y;
            return new Vector2((ax - p.m_pivot.x) * size.x, (ay - p.m_pivot.y) * size.y);
        }

        /// <summary>Position of the pivot relative to the anchors (the local position in the default, centred layout).</summary>
        public Vector2 anchoredPosition
        {
            get { Vector2 o = AnchorOffset(); return new Vector2(m_localPosition.x - o.x, m_localPosition.y - o.y); }
            set { Vector2 o = AnchorOffset(); localPosition = new Vector3(value.x + o.x, value.y + o.y, m_localPosition.z); }
        }
        public Vector3 anchoredPosition3D
        {
            get { Vector2 a = anchoredPosition; return new Vector3(a.x, a.y, m_localPosition.z); }
            set { anchoredPosition = new Vector2(value.x, value.y); localPosition = new Vector3(m_localPosition.x, m_localPosition.y, value.z); }
        }

        /// <summary>The rectangle in local space: its size is sizeDelta plus the stretch between the anchors.</summary>
        public Rect rect
        {
            get
            {
                Vector2 ps = ParentSize();
                float w = m_sizeDelta.x + (m_anchorMax.x - m_anchorMin.x) * ps.x;
                float h = m_sizeDelta.y + (m_anchorMax.y - m_anchorMin.y) * ps.y;
                return new Rect(-m_pivot.x * w, -m_pivot.y * h, w, h);
            }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(m_sizeDelta, m_pivot);
            set { Vector2 d = value - offsetMin; sizeDelta = m_sizeDelta - d; anchoredPosition += Vector2.Scale(d, Vector2.one - m_pivot); }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(m_sizeDelta, Vector2.one - m_pivot);
            set { Vector2 d = value - offsetMax; sizeDelta = m_sizeDelta + d; anchoredPosition += Vector2.Scale(d, m_pivot); }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 ps = ParentSize();
            if (axis == Axis.Horizontal) sizeDelta = new Vector2(size - (m_anchorMax.x - m_anchorMin.x) * ps.x, m_sizeDelta.y);
            else sizeDelta = new Vector2(m_sizeDelta.x, size - (m_anchorMax.y - m_anchorMin.y) * ps.y);
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }
    }
}
