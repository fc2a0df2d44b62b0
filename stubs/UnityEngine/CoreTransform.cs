// Stand-in for UnityEngine's Transform and RectTransform (not Unity's code): hierarchy and local/world values, no layout.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        internal Transform() { }

        public Transform parent => parentTransform;
        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentTransform != null)
                    t = t.parentTransform;
                return t;
            }
        }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        // Only the host calls it, with worldPositionStays false: local values are kept.
        public void SetParent(Transform p, bool worldPositionStays)
        {
            // Nothing stops a transform from being parented to itself or to one of its own
            // descendants, which Unity refuses; such a loop would make root spin forever.
            if (p == parentTransform)
                return;
            // The worldPositionStays argument is never read, unlike Unity, where true keeps the
            // world position, rotation and scale.
            bool was = gameObject.activeInHierarchy;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            if (was != gameObject.activeInHierarchy)
                Engine.ActivationChanged(gameObject, !was);
        }

        public void DetachChildren()
        {
            // Each child keeps its local values, so its world position changes once the parent is
            // gone, unlike Unity, where detached children keep their world position.
            foreach (Transform child in children.ToArray())
                child.SetParent(null, true);
        }

        public void SetAsLastSibling()
        {
            // A root transform is left where it is, while Unity moves a root to the end of its
            // scene's root list.
            if (parentTransform != null && parentTransform.children.Remove(this))
                parentTransform.children.Add(this);
        }

        public virtual Vector3 localPosition { get => localPos; set => localPos = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.ToWorld(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.ToLocal(value); }
        }
        public Quaternion rotation
        {
            get { return parentTransform == null ? localRot : Mul(parentTransform.rotation, localRot); }
            set { localRot = parentTransform == null ? value : Mul(Inverse(parentTransform.rotation), value); }
        }
        public Vector3 eulerAngles
        {
            get { return ToEuler(rotation); }
            set { rotation = Euler(value); }
        }

        public void Rotate(Vector3 axis, float angle)
        {
            float len = (float)Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
            if (len == 0f)
                return;
            double half = angle * Math.PI / 360.0, s = Math.Sin(half) / len;
            localRot = Mul(localRot, new Quaternion((float)(axis.x * s), (float)(axis.y * s), (float)(axis.z * s), (float)Math.Cos(half)));
        }

        // A point of this transform's local space in world space, and back.
        Vector3 ToWorld(Vector3 p)
        {
            Vector3 local = localPosition + Rotate(localRot, new Vector3(p.x * localScl.x, p.y * localScl.y, p.z * localScl.z));
            return parentTransform == null ? local : parentTransform.ToWorld(local);
        }
        Vector3 ToLocal(Vector3 world)
        {
            Vector3 p = (parentTransform == null ? world : parentTransform.ToLocal(world)) - localPosition;
            p = Rotate(Inverse(localRot), p);
            return new Vector3(Div(p.x, localScl.x), Div(p.y, localScl.y), Div(p.z, localScl.z));
        }

        internal virtual void CopyFrom(Transform other)
        {
            localPos = other.localPos;
            localRot = other.localRot;
            localScl = other.localScl;
        }

        internal Component ReplaceWith(RectTransform rt)
        {
            rt.CopyFrom(this);
            rt.parentTransform = parentTransform;
            if (parentTransform != null)
                parentTransform.children[parentTransform.children.IndexOf(this)] = rt;
            rt.children.AddRange(children);
            foreach (Transform child in children)
                child.parentTransform = rt;
            children.Clear();
            rt.owner = owner;
            rt.info = info;
            owner.components[owner.components.IndexOf(this)] = rt;
            owner.transform = rt;
            destroyed = true;
            return rt;
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        static Quaternion Mul(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            return n == 0f ? q : new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        static Vector3 Rotate(Quaternion q, Vector3 v)
        {
            // v + 2w(u x v) + 2u x (u x v), u the vector part of q
            float cx = q.y * v.z - q.z * v.y, cy = q.z * v.x - q.x * v.z, cz = q.x * v.y - q.y * v.x;
            return new Vector3(
                v.x + 2f * (q.w * cx + q.y * cz - q.z * cy),
                v.y + 2f * (q.w * cy + q.z * cx - q.x * cz),
                v.z + 2f * (q.w * cz + q.x * cy - q.y * cx));
        }

        // Unity's order: z, then x, then y (degrees).
        static Quaternion Euler(Vector3 e)
        {
            double r = Math.PI / 360.0;
            Quaternion qx = new Quaternion((float)Math.Sin(e.x * r), 0f, 0f, (float)Math.Cos(e.x * r));
            Quaternion qy = new Quaternion(0f, (float)Math.Sin(e.y * r), 0f, (float)Math.Cos(e.y * r));
            Quaternion qz = new Quaternion(0f, 0f, (float)Math.Sin(e.z * r), (float)Math.Cos(e.z * r));
            return Mul(Mul(qy, qx), qz);
        }

        static Vector3 ToEuler(Quaternion q)
        {
            double m12 = 2.0 * (q.y * q.z - q.w * q.x), x, y, z;
            if (Math.Abs(m12) < 0.999999)
            {
                x = Math.Asin(-m12);
                y = Math.Atan2(2.0 * (q.x * q.z + q.w * q.y), 1.0 - 2.0 * (q.x * q.x + q.y * q.y));
                z = Math.Atan2(2.0 * (q.x * q.y + q.w * q.z), 1.0 - 2.0 * (q.x * q.x + q.z * q.z));
            }
            else
            {
                x = m12 < 0 ? Math.PI / 2 : -Math.PI / 2;
                y = Math.Atan2(-2.0 * (q.x * q.z - q.w * q.y), 1.0 - 2.0 * (q.y * q.y + q.z * q.z));
                z = 0;
            }
            return new Vector3(Deg(x), Deg(y), Deg(z));
        }

        static float Deg(double radians)
        {
            double d = radians * 180.0 / Math.PI % 360.0;
            d = d < 0 ? d + 360.0 : d;
            return d > 359.9995 ? 0f : (float)d;
        }
    }

    public sealed class RectTransform : Transform
    {
        Vector2 anchored, size, min = new Vector2(0.5f, 0.5f), max = new Vector2(0.5f, 0.5f), pivotPoint = new Vector2(0.5f, 0.5f);

        internal RectTransform() { }

        public Vector2 anchoredPosition { get => anchored; set => anchored = value; }
        public Vector2 sizeDelta { get => size; set => size = value; }
        public Vector2 anchorMin { get => min; set => min = value; }
        public Vector2 anchorMax { get => max; set => max = value; }
        public Vector2 pivot { get => pivotPoint; set => pivotPoint = value; }

        // The rect in local space: the parent rect's share between the anchors plus sizeDelta, placed around the pivot.
        public Rect rect
        {
            get
            {
                Vector2 s = size;
                if (parentTransform is RectTransform p)
                {
                    Rect pr = p.rect;
                    s = new Vector2(s.x + pr.width * (max.x - min.x), s.y + pr.height * (max.y - min.y));
                }
                return new Rect(-pivotPoint.x * s.x, -pivotPoint.y * s.y, s.x, s.y);
            }
        }

        // localPosition follows anchoredPosition: the anchor reference point in the parent rect plus the offset.
        public override Vector3 localPosition
        {
            get
            {
                Vector2 a = AnchorReference();
                return new Vector3(a.x + anchored.x, a.y + anchored.y, localPos.z);
            }
            set
            {
                Vector2 a = AnchorReference();
                anchored = new Vector2(value.x - a.x, value.y - a.y);
                localPos = new Vector3(0f, 0f, value.z);
            }
        }

        Vector2 AnchorReference()
        {
            if (!(parentTransform is RectTransform p))
                return Vector2.zero;
            Rect pr = p.rect;
            return new Vector2(pr.x + pr.width * (min.x + (max.x - min.x) * pivotPoint.x),
                pr.y + pr.height * (min.y + (max.y - min.y) * pivotPoint.y));
        }

        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            if (other is RectTransform r)
            {
                anchored = r.anchored;
                size = r.size;
                min = r.min;
                max = r.max;
                pivotPoint = r.pivotPoint;
            }
            else
            {
                anchored = new Vector2(other.localPos.x, other.localPos.y);
                localPos = new Vector3(0f, 0f, other.localPos.z);
            }
        }
    }
}
