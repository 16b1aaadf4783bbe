// Stand-in for UnityEngine.EventSystems (the UI package): UIBehaviour, the pointer-click handler
// interface, the event data classes and EventSystem (the first enabled one is `current`). There is
// no input module: the host delivers clicks (StandIn/Host Click) the way ExecuteEvents would.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        /// <summary>True when the GameObject is active in the hierarchy and the component enabled.</summary>
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public interface IEventSystemHandler { }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public abstract class AbstractEventData
    {
        protected bool m_Used;
        public virtual bool used { get { return m_Used; } }
        public virtual void Use() { m_Used = true; }
        public virtual void Reset() { m_Used = false; }
    }

    public class BaseEventData : AbstractEventData
    {
        protected readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public InputButton button { get; set; }
        public int clickCount { get; set; }
        public GameObject pointerPress { get; set; }
    }

    /// <summary>Handles input for the UI; the first enabled one is <see cref="current"/>.</summary>
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

        [SerializeField] private int m_DragThreshold = 10;

        public static EventSystem current { get { return s_EventSystems.Count > 0 ? s_EventSystems[0] : null; } }

        /// <summary>Pixels a pointer may move before the gesture counts as a drag.</summary>
        public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }

        private void OnEnable() { s_EventSystems.Add(this); }
        private void OnDisable() { s_EventSystems.Remove(this); }
    }
}
