// Stand-in for the UI package's auto layout (UnityEngine.UI): LayoutElement, LayoutUtility, the
// Horizontal/Vertical/Grid layout groups, ContentSizeFitter, AspectRatioFitter and
// LayoutRebuilder; and RectOffset (UnityEngine). As in Unity, a rebuild runs the horizontal pass
// over the subtree, then the vertical one; fitters size their own rect, groups place their
// children. Unity rebuilds when the layout is marked dirty; here a group re-lays out in LateUpdate
// when what its layout depends on changed, and fitters apply in LateUpdate.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        [SerializeField] private int m_Left, m_Right, m_Top, m_Bottom;

        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { m_Left = left; m_Right = right; m_Top = top; m_Bottom = bottom; }

        public int left { get { return m_Left; } set { m_Left = value; } }
        public int right { get { return m_Right; } set { m_Right = value; } }
        public int top { get { return m_Top; } set { m_Top = value; } }
        public int bottom { get { return m_Bottom; } set { m_Bottom = value; } }
        public int horizontal { get { return m_Left + m_Right; } }
        public int vertical { get { return m_Top + m_Bottom; } }
    }
}

namespace UnityEngine.UI
{
    /// <summary>Overrides the layout sizes of its rect (values below 0 are unset) or takes it out of layout.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] private bool m_IgnoreLayout;
        [SerializeField] private float m_MinWidth = -1, m_MinHeight = -1;
        [SerializeField] private float m_PreferredWidth = -1, m_PreferredHeight = -1;
        [SerializeField] private float m_FlexibleWidth = -1, m_FlexibleHeight = -1;

        public bool ignoreLayout { get { return m_IgnoreLayout; } set { m_IgnoreLayout = value; } }
        public float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; } }
        public float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }
        public float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
        public float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
        public float flexibleWidth { get { return m_FlexibleWidth; } set { m_FlexibleWidth = value; } }
        public float flexibleHeight { get { return m_FlexibleHeight; } set { m_FlexibleHeight = value; } }

        /// <summary>kind: 0 min, 1 preferred, 2 flexible.</summary>
        internal float Get(int axis, int kind)
        {
            if (kind == 0) return axis == 0 ? m_MinWidth : m_MinHeight;
            return kind == 1 ? (axis == 0 ? m_PreferredWidth : m_PreferredHeight) : (axis == 0 ? m_FlexibleWidth : m_FlexibleHeight);
        }
    }

    public static class LayoutUtility
    {
        public static float GetMinSize(RectTransform rect, int axis) { return Get(rect, axis, 0); }
        public static float GetPreferredSize(RectTransform rect, int axis) { return Mathf.Max(Get(rect, axis, 0), Get(rect, axis, 1)); }
        public static float GetFlexibleSize(RectTransform rect, int axis) { return Get(rect, axis, 2); }

        // A LayoutElement's set values win (it has the higher priority); then a layout group's, then a Text's; otherwise 0.
        static float Get(RectTransform rect, int axis, int kind)
        {
            // Only a LayoutElement, an enabled layout group and a Text report sizes in this stub.
            // In Unity every ILayoutElement counts, so an Image with a sprite gives its sprite's
            // size as its preferred size. Among components of equal priority, Unity takes the
            // largest value, not the first one found.
            if (rect == null) return 0;
            var element = rect.GetComponent<LayoutElement>();
            if (element != null && element.isActiveAndEnabled && element.Get(axis, kind) >= 0) return element.Get(axis, kind);
            foreach (LayoutGroup group in rect.GetComponents<LayoutGroup>())
                if (group.isActiveAndEnabled) return group.Get(axis, kind);
            var text = rect.GetComponent<Text>();
            if (text != null && text.isActiveAndEnabled && kind == 1) return text.PreferredSize(axis);
            return 0;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;
        private int m_Signature;

        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
        public TextAnchor childAlignment { get { return m_ChildAlignment; } set { m_ChildAlignment = value; } }
        protected RectTransform rectTransform { get { return (RectTransform)transform; } }

        /// <summary>Active child rects taking part in layout, in sibling order.</summary>
        protected List<RectTransform> rectChildren
        {
            get
            {
                var list = new List<RectTransform>();
                foreach (Transform t in transform) {
                    var rt = t as RectTransform;
                    if (rt == null || !t.gameObject.activeInHierarchy) continue;
                    var element = rt.GetComponent<LayoutElement>();
                    if (element == null || !element.isActiveAndEnabled || !element.ignoreLayout) list.Add(rt);
                }
                return list;
            }
        }

        /// <summary>The group's own layout sizes (kind: 0 min, 1 preferred, 2 flexible).</summary>
        internal abstract float Get(int axis, int kind);
        /// <summary>Places the children along one axis (0 horizontal, 1 vertical).</summary>
        protected abstract void SetLayout(int axis);

        internal void Apply(int axis)
        {
            SetLayout(axis);
            if (axis == 1) m_Signature = Signature();
        }

        /// <summary>
        /// Signature never returns 0, so resetting it here makes the group rebuild at its next
        /// LateUpdate. Unity instead marks the layout for rebuild in OnEnable.
        /// </summary>
        private void OnEnable() { m_Signature = 0; }

        private void LateUpdate()
        {
            if (Signature() != m_Signature) LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
        }

        // What the layout is made from: the rect's size and each child's identity, size and layout sizes.
        int Signature()
        {
            var hash = new HashCode();
            hash.Add(rectTransform.rect.size);
            foreach (RectTransform child in rectChildren) {
                hash.Add(child.GetInstanceID());
                hash.Add(child.sizeDelta);
                for (int axis = 0; axis < 2; axis++) {
                    hash.Add(LayoutUtility.GetMinSize(child, axis));
                    hash.Add(LayoutUtility.GetPreferredSize(child, axis));
                    hash.Add(LayoutUtility.GetFlexibleSize(child, axis));
                }
            }
            int h = hash.ToHashCode();
            return h == 0 ? 1 : h;
        }

        protected static float A(Vector2 v, int axis) { return axis == 0 ? v.x : v.y; }
        protected float Pad(int axis) { return axis == 0 ? m_Padding.horizontal : m_Padding.vertical; }

        protected float GetAlignmentOnAxis(int axis)
        {
            int a = (int)m_ChildAlignment;
            return axis == 0 ? (a % 3) * 0.5f : (a / 3) * 0.5f;
        }

        /// <summary>Where content of that size starts from the left/top edge, given padding and alignment.</summary>
        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float surplus = A(rectTransform.rect.size, axis) - requiredSpaceWithoutPadding - Pad(axis);
            return (axis == 0 ? m_Padding.left : m_Padding.top) + surplus * GetAlignmentOnAxis(axis);
        }

        /// <summary>Anchors the child to the left (axis 0) or top (axis 1) edge, `pos` from it; a negative size keeps its size.</summary>
        protected static void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size = -1)
        {
            if (size < 0) size = A(rect.sizeDelta, axis);
            Vector2 anchorMin = rect.anchorMin, anchorMax = rect.anchorMax, sizeDelta = rect.sizeDelta;
            if (axis == 0) { anchorMin.x = anchorMax.x = 0; sizeDelta.x = size; }
            else { anchorMin.y = anchorMax.y = 1; sizeDelta.y = size; }
            rect.anchorMin = anchorMin;
            rect.anchorMax = anchorMax;
            rect.sizeDelta = sizeDelta;
            Vector2 p = rect.anchoredPosition;
            if (axis == 0) p.x = pos + size * rect.pivot.x;
            else p.y = -pos - size * (1 - rect.pivot.y);
            rect.anchoredPosition = p;
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildForceExpandWidth = true;
        [SerializeField] protected bool m_ChildForceExpandHeight = true;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public bool childForceExpandWidth { get { return m_ChildForceExpandWidth; } set { m_ChildForceExpandWidth = value; } }
        public bool childForceExpandHeight { get { return m_ChildForceExpandHeight; } set { m_ChildForceExpandHeight = value; } }
        public bool childControlWidth { get { return m_ChildControlWidth; } set { m_ChildControlWidth = value; } }
        public bool childControlHeight { get { return m_ChildControlHeight; } set { m_ChildControlHeight = value; } }

        protected abstract bool isVertical { get; }

        bool Control(int axis) { return axis == 0 ? m_ChildControlWidth : m_ChildControlHeight; }
        bool Expand(int axis) { return axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight; }
        bool Across(int axis) { return isVertical != (axis == 1); }

        // A child the group does not size counts with its current size and no flexibility.
        void ChildSizes(RectTransform child, int axis, out float min, out float pref, out float flex)
        {
            if (!Control(axis)) { min = pref = A(child.sizeDelta, axis); flex = 0; }
            else {
                min = LayoutUtility.GetMinSize(child, axis);
                pref = LayoutUtility.GetPreferredSize(child, axis);
                flex = LayoutUtility.GetFlexibleSize(child, axis);
            }
            if (Expand(axis)) flex = Mathf.Max(flex, 1);
        }

        // Along the group's direction the children add up with spacing; across it the largest counts.
        void Totals(int axis, out float totalMin, out float totalPref, out float totalFlex)
        {
            float pad = Pad(axis);
            totalMin = totalPref = pad;
            totalFlex = 0;
            List<RectTransform> children = rectChildren;
            foreach (RectTransform child in children) {
                ChildSizes(child, axis, out float min, out float pref, out float flex);
                if (Across(axis)) {
                    totalMin = Mathf.Max(min + pad, totalMin);
                    totalPref = Mathf.Max(pref + pad, totalPref);
                    totalFlex = Mathf.Max(flex, totalFlex);
                }
                else {
                    totalMin += min + m_Spacing;
                    totalPref += pref + m_Spacing;
                    totalFlex += flex;
                }
            }
            if (!Across(axis) && children.Count > 0) { totalMin -= m_Spacing; totalPref -= m_Spacing; }
            totalPref = Mathf.Max(totalMin, totalPref);
        }

        internal override float Get(int axis, int kind)
        {
            Totals(axis, out float min, out float pref, out float flex);
            return kind == 0 ? min : kind == 1 ? pref : flex;
        }

        protected override void SetLayout(int axis)
        {
            float size = A(rectTransform.rect.size, axis);
            float alignment = GetAlignmentOnAxis(axis);
            List<RectTransform> children = rectChildren;
            if (Across(axis)) {
                float inner = size - Pad(axis);
                foreach (RectTransform child in children) {
                    ChildSizes(child, axis, out float min, out float pref, out float flex);
                    float required = Mathf.Clamp(inner, min, flex > 0 ? size : pref);
                    float start = GetStartOffset(axis, required);
                    if (Control(axis)) SetChildAlongAxis(child, axis, start, required);
                    else SetChildAlongAxis(child, axis, start + (required - A(child.sizeDelta, axis)) * alignment);
                }
                return;
            }
            float pos = axis == 0 ? m_Padding.left : m_Padding.top;
            Totals(axis, out float totalMin, out float totalPref, out float totalFlex);
            float perFlex = 0, surplus = size - totalPref;
            if (surplus > 0) {
                if (totalFlex == 0) pos = GetStartOffset(axis, totalPref - Pad(axis));
                else perFlex = surplus / totalFlex;
            }
            float minToPref = totalMin != totalPref ? Mathf.Clamp01((size - totalMin) / (totalPref - totalMin)) : 0;
            foreach (RectTransform child in children) {
                ChildSizes(child, axis, out float min, out float pref, out float flex);
                float childSize = Mathf.Lerp(min, pref, minToPref) + flex * perFlex;
                if (Control(axis)) SetChildAlongAxis(child, axis, pos, childSize);
                else SetChildAlongAxis(child, axis, pos + (childSize - A(child.sizeDelta, axis)) * alignment);
                pos += childSize + m_Spacing;
            }
        }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override bool isVertical { get { return true; } }
    }

    /// <summary>Places children in cells filled left to right, then top to bottom, from the upper left.</summary>
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        [SerializeField] protected Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;
        [SerializeField] protected Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] protected int m_ConstraintCount = 2;

        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public Constraint constraint { get { return m_Constraint; } set { m_Constraint = value; } }
        public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Mathf.Max(1, value); } }

        static int CeilDiv(int n, int d) { return Mathf.CeilToInt(n / (float)d - 0.001f); }

        // How many cells fit across the rect's current size on that axis.
        int Fitting(int axis)
        {
            float step = A(m_CellSize, axis) + A(m_Spacing, axis);
            if (step <= 0) return int.MaxValue;
            return Mathf.Max(1, Mathf.FloorToInt((A(rectTransform.rect.size, axis) - Pad(axis) + A(m_Spacing, axis) + 0.001f) / step));
        }

        internal override float Get(int axis, int kind)
        {
            if (kind == 2) return 0;
            int n = rectChildren.Count, count;
            if (axis == 0)
                count = m_Constraint == Constraint.FixedColumnCount ? m_ConstraintCount
                    : m_Constraint == Constraint.FixedRowCount ? CeilDiv(n, m_ConstraintCount)
                    : kind == 0 ? 1 : Mathf.CeilToInt(Mathf.Sqrt(n));
            else
                count = m_Constraint == Constraint.FixedColumnCount ? CeilDiv(n, m_ConstraintCount)
                    : m_Constraint == Constraint.FixedRowCount ? m_ConstraintCount
                    : CeilDiv(n, Fitting(0));
            return Pad(axis) + (A(m_CellSize, axis) + A(m_Spacing, axis)) * count - A(m_Spacing, axis);
        }

        protected override void SetLayout(int axis)
        {
            List<RectTransform> children = rectChildren;
            int n = children.Count;
            if (n == 0) return;
            int cellsX, cellsY;
            if (m_Constraint == Constraint.FixedColumnCount) {
                cellsX = m_ConstraintCount;
                cellsY = n > cellsX ? CeilDiv(n, cellsX) : 1;
            }
            else if (m_Constraint == Constraint.FixedRowCount) {
                cellsY = m_ConstraintCount;
                cellsX = n > cellsY ? CeilDiv(n, cellsY) : 1;
            }
            else {
                cellsX = Fitting(0);
                cellsY = Fitting(1);
            }
            int perRow = cellsX;
            int actual = axis == 0 ? Mathf.Clamp(cellsX, 1, n) : Mathf.Clamp(cellsY, 1, Mathf.CeilToInt(n / (float)perRow));
            float cell = A(m_CellSize, axis), gap = A(m_Spacing, axis);
            float start = GetStartOffset(axis, cell * actual + gap * (actual - 1));
            for (int i = 0; i < n; i++) {
                int index = axis == 0 ? i % perRow : i / perRow;
                SetChildAlongAxis(children[i], axis, start + (cell + gap) * index, cell);
            }
        }
    }

    /// <summary>Sizes its own rect to its layout's min or preferred size.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained = 0, MinSize = 1, PreferredSize = 2 }

        [SerializeField] protected FitMode m_HorizontalFit = FitMode.Unconstrained;
        [SerializeField] protected FitMode m_VerticalFit = FitMode.Unconstrained;

        public FitMode horizontalFit { get { return m_HorizontalFit; } set { m_HorizontalFit = value; } }
        public FitMode verticalFit { get { return m_VerticalFit; } set { m_VerticalFit = value; } }

        private void LateUpdate() { Fit(0); Fit(1); }

        internal void Fit(int axis)
        {
            FitMode mode = axis == 0 ? m_HorizontalFit : m_VerticalFit;
            if (mode == FitMode.Unconstrained) return;
            var rt = (RectTransform)transform;
            float size = mode == FitMode.MinSize ? LayoutUtility.GetMinSize(rt, axis) : LayoutUtility.GetPreferredSize(rt, axis);
            if (!Mathf.Approximately(size, axis == 0 ? rt.rect.width : rt.rect.height))
                rt.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
        }
    }

    /// <summary>Keeps its rect at an aspect ratio (width / height), sized by its width, its height or its parent.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }

        [SerializeField] private AspectMode m_AspectMode = AspectMode.None;
        [SerializeField] private float m_AspectRatio = 1;

        public AspectMode aspectMode { get { return m_AspectMode; } set { if (m_AspectMode != value) { m_AspectMode = value; UpdateRect(); } } }
        public float aspectRatio { get { return m_AspectRatio; } set { if (m_AspectRatio != value) { m_AspectRatio = value; UpdateRect(); } } }

        private void OnEnable() { UpdateRect(); }
        private void LateUpdate() { UpdateRect(); }

        internal void UpdateRect()
        {
            if (!IsActive()) return;
            var rt = (RectTransform)transform;
            switch (m_AspectMode) {
                case AspectMode.HeightControlsWidth:
                    rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rt.rect.height * m_AspectRatio);
                    break;
                case AspectMode.WidthControlsHeight:
                    rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rt.rect.width / m_AspectRatio);
                    break;
                case AspectMode.FitInParent:
                case AspectMode.EnvelopeParent:
                    var parent = rt.parent as RectTransform;
                    Vector2 parentSize = parent != null ? parent.rect.size : Vector2.zero;
                    rt.anchorMin = Vector2.zero;
                    rt.anchorMax = Vector2.one;
                    rt.anchoredPosition = Vector2.zero;
                    // Stretched over the parent, sizeDelta is what the size differs from the parent's.
                    Vector2 sizeDelta = Vector2.zero;
                    if ((parentSize.y * m_AspectRatio < parentSize.x) ^ (m_AspectMode == AspectMode.FitInParent))
                        sizeDelta.y = parentSize.x / m_AspectRatio - parentSize.y;
                    else
                        sizeDelta.x = parentSize.y * m_AspectRatio - parentSize.x;
                    rt.sizeDelta = sizeDelta;
                    break;
            }
        }
    }

    public class LayoutRebuilder
    {
        /// <summary>Lays out the rect and everything under it now: the horizontal pass, then the vertical one.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            Rebuild(layoutRoot, 0);
            Rebuild(layoutRoot, 1);
        }

        // Top down: the rect's own fitters size it, then its layout group places its children.
        static void Rebuild(RectTransform rect, int axis)
        {
            if (rect == null || !rect.gameObject.activeInHierarchy) return;
            foreach (UIBehaviour c in rect.GetComponents<UIBehaviour>()) {
                if (!c.enabled) continue;
                if (c is ContentSizeFitter fitter) fitter.Fit(axis);
                else if (c is AspectRatioFitter aspect) aspect.UpdateRect();
            }
            foreach (LayoutGroup group in rect.GetComponents<LayoutGroup>())
                if (group.enabled) group.Apply(axis);
            foreach (Transform child in rect) Rebuild(child as RectTransform, axis);
        }
    }
}
