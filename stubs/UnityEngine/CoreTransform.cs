// Stand-in for UnityEngine's Transform and RectTransform (engine not available here): a real parent/child
// hierarchy; the local pose lives in serialized fields, the world pose is derived through the parents.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [SerializeField] internal Vector3 m_LocalPosition;
        [SerializeField] internal Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] internal Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// Here the parent and child scales multiply axis by axis whatever the rotations, while
        /// Unity derives lossyScale from the world matrix: with a parent scaled (2, 1, 1) and a
        /// child turned 90° about Z, Unity gives about (1, 2, 1) and this stub gives (2, 1, 1).
        /// </summary>
        public Vector3 lossyScale => m_Parent is null ? m_LocalScale : Mul(m_Parent.lossyScale, m_LocalScale);

        public Vector3 position
        {
            get => m_Parent is null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_Parent is null ? m_LocalRotation : Mul(m_Parent.rotation, m_LocalRotation);
            set => m_LocalRotation = m_Parent is null ? value : Mul(Inverse(m_Parent.rotation), value);
        }

        public Transform parent { get => m_Parent; set => SetParent(value); }
        public Transform root => m_Parent is null ? this : m_Parent.root;
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Link(p, worldPositionStays);
            Engine.Refresh(go);
        }

        // Re-parents without sending activation messages (the caller refreshes).
        internal void Link(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_Parent)) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            m_Parent?.children.Remove(this);
            m_Parent = p;
            p?.children.Add(this);
            if (!worldPositionStays) return;
            position = pos;
            rotation = rot;
            m_LocalScale = p is null ? scale : Div(scale, p.lossyScale);
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        // Space.Self: turns about the axis given in local coordinates.
        public void Rotate(Vector3 axis, float angle)
        {
            float h = angle * MathF.PI / 360f, s = MathF.Sin(h) / MathF.Sqrt(Dot(axis, axis));
            m_LocalRotation = Mul(m_LocalRotation, new Quaternion(axis.x * s, axis.y * s, axis.z * s, MathF.Cos(h)));
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = m_LocalPosition + Rotate(m_LocalRotation, Mul(m_LocalScale, p));
            return m_Parent is null ? v : m_Parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (!(m_Parent is null)) p = m_Parent.InverseTransformPoint(p);
            return Div(Rotate(Inverse(m_LocalRotation), p - m_LocalPosition), m_LocalScale);
        }

        // Quaternion and per-axis vector arithmetic used for the hierarchy maths.
        internal static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
        static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);

        static Quaternion Mul(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        internal static Vector3 Rotate(Quaternion q, Vector3 v)
        {
            var r = Mul(Mul(q, new Quaternion(v.x, v.y, v.z, 0f)), Inverse(q));
            return new Vector3(r.x, r.y, r.z);
        }
    }

    // Layout values are kept as plain serialized data; rect follows from sizeDelta, anchors and the parent rect.
    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition, sizeDelta = new Vector2(100f, 100f);

        public Rect rect
        {
            get
            {
                var s = Size();
                return new Rect(-pivot.x * s.x, -pivot.y * s.y, s.x, s.y);
            }
        }

        Vector2 Size()
        {
            var p = m_Parent is RectTransform r ? r.Size() : new Vector2(0f, 0f);
            return new Vector2(sizeDelta.x + (anchorMax.x - anchorMin.x) * p.x, sizeDelta.y + (anchorMax.y - anchorMin.y) * p.y);
        }

        // Moving the lower-left edge by d shrinks the size by d and moves the pivot point by d * (1 - pivot).
        public Vector2 offsetMin
        {
            get => new Vector2(anchoredPosition.x - sizeDelta.x * pivot.x, anchoredPosition.y - sizeDelta.y * pivot.y);
            set
            {
                float dx = value.x - offsetMin.x, dy = value.y - offsetMin.y;
                sizeDelta = new Vector2(sizeDelta.x - dx, sizeDelta.y - dy);
                anchoredPosition = new Vector2(anchoredPosition.x + dx * (1f - pivot.x), anchoredPosition.y + dy * (1f - pivot.y));
            }
        }

        // Moving the upper-right edge by d grows the size by d and moves the pivot point by d * pivot.
        public Vector2 offsetMax
        {
            get => new Vector2(anchoredPosition.x + sizeDelta.x * (1f - pivot.x), anchoredPosition.y + sizeDelta.y * (1f - pivot.y));
            set
            {
                float dx = value.x - offsetMax.x, dy = value.y - offsetMax.y;
                sizeDelta = new Vector2(sizeDelta.x + dx, sizeDelta.y + dy);
                anchoredPosition = new Vector2(anchoredPosition.x + dx * pivot.x, anchoredPosition.y + dy * pivot.y);
            }
        }
    }
}
