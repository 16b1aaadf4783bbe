// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy (parent, children, sibling
// order) and local/world positions, rotations and scales; RectTransform adds anchors, pivot,
// anchoredPosition and sizeDelta and computes its rect from the parent's rect as Unity does.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentField;
        protected Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        public Transform parent
        {
            get { return parentField; }
            set { SetParent(value); }
        }

        public Transform root { get { return parentField == null ? this : parentField.root; } }
        public int childCount { get { return children.Count; } }
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, unlike Unity,
        /// which throws a UnityException for it.
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

        public virtual Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }
        public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }

        public Quaternion rotation
        {
            get { return parentField == null ? localRot : parentField.rotation * localRot; }
            set { localRot = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return parentField == null ? localPosition : parentField.TransformPoint(localPosition); }
            set { localPosition = parentField == null ? value : parentField.InverseTransformPoint(value); }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPosition + localRot * Vector3.Scale(localScl, p);
            return parentField == null ? local : parentField.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = parentField == null ? p : parentField.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(localRot) * (local - localPosition);
            return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
        }

        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 world = position;
            Quaternion worldRot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            var before = wasActive ? Host.ActiveTree(gameObject) : null;
            SetParentRaw(p);
            if (worldPositionStays) {
                position = world;
                rotation = worldRot;
            }
            bool nowActive = gameObject.activeInHierarchy;
            if (!wasActive && nowActive) Host.Activate(gameObject);
            else if (wasActive && !nowActive) Host.Deactivated(before);
        }

        internal void SetParentRaw(Transform p)
        {
            if (parentField != null) parentField.children.Remove(this);
            else Host.RemoveRoot(gameObject);
            parentField = p;
            if (p != null) p.children.Add(this);
            else Host.AddRoot(gameObject);
        }

        public int GetSiblingIndex() { return Siblings().IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            List<Transform> list = Siblings();
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        List<Transform> Siblings() { return parentField != null ? parentField.children : Host.RootTransforms; }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/')) {
                t = t.children.Find(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }

        internal virtual void CopyLocal(Transform from)
        {
            localPos = from.localPos;
            localRot = from.localRot;
            localScl = from.localScl;
        }

        internal void TakeOver(Transform old)
        {
            CopyLocal(old);
            parentField = old.parentField;
            if (parentField != null) parentField.children[parentField.children.IndexOf(old)] = this;
            else Host.ReplaceRoot(old, this);
            children.AddRange(old.children);
            foreach (Transform c in children) c.parentField = this;
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        public enum Edge { Left, Right, Top, Bottom }

        Vector2 anchorMinField = new Vector2(0.5f, 0.5f);
        Vector2 anchorMaxField = new Vector2(0.5f, 0.5f);
        Vector2 pivotField = new Vector2(0.5f, 0.5f);
        Vector2 sizeDeltaField = new Vector2(100, 100);

        public Vector2 anchorMin { get { return anchorMinField; } set { Keep(() => anchorMinField = value); } }
        public Vector2 anchorMax { get { return anchorMaxField; } set { Keep(() => anchorMaxField = value); } }
        public Vector2 sizeDelta { get { return sizeDeltaField; } set { sizeDeltaField = value; } }

        /// <summary>Changing the pivot keeps the anchored position, so the rect moves around it.</summary>
        public Vector2 pivot { get { return pivotField; } set { Keep(() => pivotField = value); } }

        // Anchors, pivot and size change what the reference point is; the anchored position stays.
        void Keep(System.Action change)
        {
            Vector2 anchored = anchoredPosition;
            change();
            anchoredPosition = anchored;
        }

        Rect ParentRect
        {
            get
            {
                var p = parent as RectTransform;
                return p != null ? p.rect : new Rect(0, 0, 0, 0);
            }
        }

        Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                float x = pr.x + pr.width * (anchorMinField.x + (anchorMaxField.x - anchorMinField.x) * pivotField.x);
                float y = pr.y + pr.height * (anchorMinField.y + (anchorMaxField.y - anchorMinField.y) * pivotField.y);
                return new Vector2(x, y);
            }
        }

        public Vector2 anchoredPosition
        {
            get { Vector2 r = AnchorReference; return new Vector2(localPos.x - r.x, localPos.y - r.y); }
            set { Vector2 r = AnchorReference; localPos = new Vector3(value.x + r.x, value.y + r.y, localPos.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { Vector2 a = anchoredPosition; return new Vector3(a.x, a.y, localPos.z); }
            set { anchoredPosition = new Vector2(value.x, value.y); localPos.z = value.z; }
        }

        public Rect rect
        {
            get
            {
                Rect pr = ParentRect;
                float w = pr.width * (anchorMaxField.x - anchorMinField.x) + sizeDeltaField.x;
                float h = pr.height * (anchorMaxField.y - anchorMinField.y) + sizeDeltaField.y;
                return new Rect(-pivotField.x * w, -pivotField.y * h, w, h);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDeltaField, pivotField); }
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDeltaField -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - pivotField);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDeltaField, Vector2.one - pivotField); }
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDeltaField += offset;
                anchoredPosition += Vector2.Scale(offset, pivotField);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Rect pr = ParentRect;
            if (axis == Axis.Horizontal) sizeDeltaField.x = size - pr.width * (anchorMaxField.x - anchorMinField.x);
            else sizeDeltaField.y = size - pr.height * (anchorMaxField.y - anchorMinField.y);
        }

        /// <summary>Corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0));
        }

        internal override void CopyLocal(Transform from)
        {
            var rt = from as RectTransform;
            if (rt != null) {
                anchorMinField = rt.anchorMinField;
                anchorMaxField = rt.anchorMaxField;
                pivotField = rt.pivotField;
                sizeDeltaField = rt.sizeDeltaField;
            }
            base.CopyLocal(from);
        }
    }
}
