// Stand-in for Transform and RectTransform: hierarchy, local/world position, rotation, scale, UI rect.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 lp;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = Vector3.one;
        [NonSerialized] internal Transform par;
        [NonSerialized] internal List<Transform> kids = new List<Transform>();

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value.Normalized(); } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }

        public Vector3 position
        {
            get { return par == null ? lp : par.TransformPoint(lp); }
            set { lp = par == null ? value : par.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return par == null ? lr : par.rotation * lr; }
            set { lr = (par == null ? value : Quaternion.Inverse(par.rotation) * value).Normalized(); }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        /// <summary>
        /// This is a per-axis product of local scales that ignores rotation; Unity derives
        /// lossyScale from the whole world matrix, so the two differ under rotated, non-uniformly
        /// scaled parents.
        /// </summary>
        public Vector3 lossyScale { get { return par == null ? ls : Vector3.Scale(par.lossyScale, ls); } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            var q = lp + lr * Vector3.Scale(ls, p);
            return par == null ? q : par.TransformPoint(q);
        }

        public Vector3 InverseTransformPoint(Vector3 w)
        {
            var p = par == null ? w : par.InverseTransformPoint(w);
            var q = Quaternion.Inverse(lr) * (p - lp);
            return new Vector3(Div(q.x, ls.x), Div(q.y, ls.y), Div(q.z, ls.z));
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) localRotation = lr * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) localRotation = lr * Quaternion.Euler(eulers);
            else rotation = Quaternion.Euler(eulers) * rotation;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }

        // ---- hierarchy ----
        public Transform parent { get { return par; } set { SetParent(value, true); } }
        public Transform root { get { return par == null ? this : par.root; } }
        public int childCount { get { return kids.Count; } }
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= kids.Count) throw new UnityException("Transform child out of bounds");
            return kids[index];
        }

        public bool IsChildOf(Transform p)
        {
            for (var t = this; t != null; t = t.par) if (t == p) return true;
            return false;
        }

        /// <summary>Direct child by name, or a path "a/b".</summary>
        public Transform Find(string n)
        {
            Transform cur = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var k in cur.kids) if (!k.destroyed && k.name == part) { next = k; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        public IEnumerator GetEnumerator() { return kids.ToArray().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == par) return;
            if (p != null && p.IsChildOf(this)) return;
            var before = Lifecycle.Snapshot(gameObject);
            if (worldPositionStays)
            {
                var wp = position; var wr = rotation; var wsc = lossyScale;
                SetParentRaw(p);
                position = wp; rotation = wr;
                var psc = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(wsc.x, psc.x), Div(wsc.y, psc.y), Div(wsc.z, psc.z));
            }
            else SetParentRaw(p);
            if (p != null && p.gameObject.isAsset && !gameObject.isAsset) gameObject.MakeAsset();
            else Lifecycle.Apply(before);
        }

        internal void SetParentRaw(Transform p)
        {
            if (par != null) par.kids.Remove(this);
            par = p;
            if (p != null) p.kids.Add(this);
        }

        internal IEnumerable<Transform> Subtree()
        {
            yield return this;
            foreach (var k in kids.ToArray())
                foreach (var x in k.Subtree()) yield return x;
        }

        /// <summary>Hands the hierarchy place and local values to a replacing transform (RectTransform).</summary>
        internal void MoveTo(Transform n)
        {
            n.lp = lp; n.lr = lr; n.ls = ls;
            n.par = par;
            if (par != null) par.kids[par.kids.IndexOf(this)] = n;
            n.kids = kids;
            foreach (var k in kids) k.par = n;
            kids = new List<Transform>();
            par = null;
        }
    }

    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// These rect fields never feed localPosition or position, while in Unity changing
        /// anchoredPosition moves the transform.
        /// </summary>
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set
            {
                var offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                var offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, pivot);
            }
        }

        public Rect rect
        {
            get
            {
                var prt = par as RectTransform;
                var ps = prt != null ? prt.rect.size : new Vector2(Screen.width, Screen.height);
                var size = sizeDelta + Vector2.Scale(ps, anchorMax - anchorMin);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }
    }
}
