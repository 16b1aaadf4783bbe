// Stand-in for Unity's Canvas and CanvasGroup (UnityEngine) and the UI package's components
// (UnityEngine.UI): Graphic, Text, Image, RawImage, Selectable, Button, Toggle, ToggleGroup,
// InputField, Dropdown and ScrollRect. Nothing is drawn; each keeps the state Unity keeps and raises
// the same events. Serialized state lives in m_ fields so Instantiate copies it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>The root of a UI; it renders its children (nothing is rendered here).</summary>
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour { }

    /// <summary>Alpha, interactability and raycast blocking for a whole UI subtree.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;
        [SerializeField] private bool m_IgnoreParentGroups;

        public float alpha { get { return m_Alpha; } set { m_Alpha = value; } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
        public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }

        /// <summary>Whether the enabled groups on the object and above it (up to one that ignores its parents) all allow `flag`.</summary>
        internal static bool Allows(GameObject go, Func<CanvasGroup, bool> flag)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>()) {
                    if (!g.enabled) continue;
                    if (!flag(g)) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        /// <summary>Whether the graphic can be hit by pointer events.</summary>
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public virtual Texture mainTexture { get { return null; } }
    }

    public class Text : Graphic
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] private int m_FontSize = 14;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }

        /// <summary>Layout size without a font: glyphs half the font size wide, lines 1.15 times it high, wrapped at the current width.</summary>
        internal float PreferredSize(int axis)
        {
            string[] lines = m_Text.Split('\n');
            float glyph = m_FontSize * 0.5f;
            if (axis == 0) return lines.Max(l => l.Length) * glyph;
            float width = rectTransform.rect.width;
            double perLine = width >= glyph ? Math.Floor(width / glyph) : double.MaxValue;
            int count = lines.Sum(l => Math.Max(1, (int)Math.Ceiling(l.Length / perLine)));
            return count * Mathf.Ceil(m_FontSize * 1.15f);
        }
    }

    /// <summary>Shows a sprite (not drawn here); its color is kept.</summary>
    public class Image : Graphic { }

    public class RawImage : Graphic
    {
        static Texture2D s_WhiteTexture;
        [SerializeField] private Texture m_Texture;

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }

        /// <summary>The texture shown: texture, or Unity's 4x4 white texture when none is set.</summary>
        public override Texture mainTexture
        {
            get { return m_Texture != null ? m_Texture : s_WhiteTexture ?? (s_WhiteTexture = new Texture2D(4, 4) { name = "UnityWhite" }); }
        }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        /// <summary>Interactable, and no CanvasGroup above forbids interaction.</summary>
        public virtual bool IsInteractable() { return m_Interactable && CanvasGroup.Allows(gameObject, g => g.interactable); }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        /// <summary>A left click on an active, interactable button raises onClick.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private ToggleGroup m_Group;
        [SerializeField] private bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group { get { return m_Group; } set { SetToggleGroup(value, true); } }

        /// <summary>Setting a different value raises onValueChanged; in a group turning one on turns the others off.</summary>
        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        private void OnEnable() { SetToggleGroup(m_Group, false); }
        private void OnDisable() { SetToggleGroup(null, false); }

        private void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            if (m_Group != null) m_Group.UnregisterToggle(this);
            if (setMemberValue) m_Group = newGroup;
            if (newGroup != null && IsActive()) newGroup.RegisterToggle(this);
            if (newGroup != null && m_IsOn && IsActive()) newGroup.NotifyToggleOn(this);
        }

        private void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            // A group that does not allow switching off keeps its last toggle on.
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive()
                && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))) {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this, sendCallback);
            }
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        /// <summary>A left click on an active, interactable toggle flips it.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;
        private readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

        private void Start() { EnsureValidState(); }

        /// <summary>Turns every other toggle of the group off.</summary>
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            if (!m_Toggles.Contains(toggle)) throw new ArgumentException(string.Format("Toggle {0} is not part of ToggleGroup {1}", toggle, this));
            foreach (Toggle t in m_Toggles.ToList())
                if (t != toggle) {
                    if (sendCallback) t.isOn = false;
                    else t.SetIsOnWithoutNotify(false);
                }
        }

        public void RegisterToggle(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
        public void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }
        public bool AnyTogglesOn() { return m_Toggles.Any(t => t.isOn); }

        /// <summary>Without switch-off allowed, the first toggle is turned on when none is.</summary>
        public void EnsureValidState()
        {
            if (!m_AllowSwitchOff && !AnyTogglesOn() && m_Toggles.Count != 0) {
                m_Toggles[0].isOn = true;
                NotifyToggleOn(m_Toggles[0]);
            }
        }
    }

    public class InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] protected string m_Text = "";
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; UpdateLabel(); } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        /// <summary>Single-line text (null becomes "", line breaks and tabs are dropped); a change raises onValueChanged.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                if (m_Text == value) return;
                value = (value ?? "").Replace("\0", "").Replace("\n", "").Replace("\t", "");
                if (m_Text == value) return;
                m_Text = value;
                UpdateLabel();
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        private void OnEnable() { UpdateLabel(); }

        /// <summary>The text component shows the text; the placeholder shows only while it is empty.</summary>
        protected void UpdateLabel()
        {
            if (m_TextComponent != null) m_TextComponent.text = m_Text;
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;
            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public string text { get { return m_Text; } set { m_Text = value; } }
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private Text m_CaptionText;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; RefreshShownValue(); } }
        public List<OptionData> options { get { return m_Options; } set { m_Options = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        /// <summary>The selected index, clamped to the options; a change raises onValueChanged.</summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || m_Options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                RefreshShownValue();
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        private void Start() { RefreshShownValue(); }

        /// <summary>The caption shows the selected option's text.</summary>
        public void RefreshShownValue()
        {
            if (m_CaptionText == null) return;
            m_CaptionText.text = m_Options.Count > 0 ? m_Options[Mathf.Clamp(m_Value, 0, m_Options.Count - 1)].text : "";
        }

        public void AddOptions(List<string> options) { m_Options.AddRange(options.Select(o => new OptionData(o))); RefreshShownValue(); }
        public void ClearOptions() { m_Options.Clear(); m_Value = 0; RefreshShownValue(); }
    }

    /// <summary>
    /// Scrolls its content inside the viewport. There is no inertia or elastic motion: the content
    /// moves only when set (normalized positions) or dragged by the host.
    /// </summary>
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private RectTransform m_Viewport;
        private bool m_Dragging;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }

        /// <summary>0 = content's left edge at the view's left, 1 = its right edge at the view's right.</summary>
        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }
        /// <summary>1 = content's top at the view's top, 0 = its bottom at the view's bottom.</summary>
        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }

        /// <summary>Set by the host while a finger holds the content.</summary>
        internal bool dragging { get { return m_Dragging; } set { m_Dragging = value; } }

        RectTransform viewRect { get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; } }

        static float A(Vector2 v, int axis) { return axis == 0 ? v.x : v.y; }

        // View and content bounds in the view's space; content smaller than the view counts as view-sized, grown around its pivot.
        void Bounds(int axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize)
        {
            RectTransform view = viewRect;
            viewMin = A(view.rect.min, axis);
            viewSize = A(view.rect.size, axis);
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            float a = A(view.InverseTransformPoint(corners[0]), axis), b = A(view.InverseTransformPoint(corners[2]), axis);
            contentMin = Mathf.Min(a, b);
            contentSize = Mathf.Abs(b - a);
            float excess = viewSize - contentSize;
            if (excess > 0) {
                contentMin -= excess * A(m_Content.pivot, axis);
                contentSize = viewSize;
            }
        }

        float GetNormalized(int axis)
        {
            if (m_Content == null) return 0;
            Bounds(axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize);
            if (contentSize <= viewSize) return viewMin > contentMin ? 1 : 0;
            return (viewMin - contentMin) / (contentSize - viewSize);
        }

        void SetNormalized(float value, int axis)
        {
            if (m_Content == null) return;
            Bounds(axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize);
            float delta = viewMin - value * (contentSize - viewSize) - contentMin;
            if (Mathf.Abs(delta) <= 0.01f) return;
            Vector3 p = m_Content.localPosition;
            if (axis == 0) p.x += delta; else p.y += delta;
            m_Content.localPosition = p;
        }
    }
}
