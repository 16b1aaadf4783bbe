using UnityEngine;
using UnityEngine.Events;
using System;

/// <summary>
/// <para>A script that allows custom event invokation from gameObject in the scene</para>
/// </summary>
public class EventReceiver : MonoBehaviour
{
    /// <summary>An array of events</summary>
    [SerializeField]
    private Event[] events;

    /// <summary>Invokes an even of given name</summary>
    /// <param name="eventName">The name of the event to trigger</param>
    public void InvokeEvent(string eventName)
    {
        // Every event with a matching name fires, in array order, so names do not have to be
        // unique.
        foreach (Event ev in events)
        {
            // Names are compared exactly and with case; an unknown name fires nothing and raises
            // no error.
            if (ev.EventName == eventName)
            {
                ev.Invoke();
            }
        }
    }

    /// <summary>Determines if an event exists with the given name</summary>
    /// <param name="eventName">The name of the event to check</param>
    public bool ContainsEvent(string eventName)
    {
        // A null array makes this foreach throw, as it does in InvokeEvent; the serialized field
        // is normally an empty array rather than null.
        foreach (Event ev in events)
        {
            if (ev.EventName == eventName)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>An internal class to store an event by string name</summary>
    [Serializable]
    public class Event
    {
        /// <summary>The name of the event</summary>
        [SerializeField]
        private string eventName = string.Empty;

        /// <summary>A UnityEvent object to call subscribed methods to</summary>
        [SerializeField]
        private UnityEvent unityEvent = new UnityEvent();

        /// <summary>The name of this event</summary>
        public string EventName
        {
            get { return eventName; }
        }

        /// <summary>Invokes this event</summary>
        public void Invoke()
        {
            // Serialized data can leave this field null, so it is checked before Invoke.
            if (unityEvent != null)
            {
                unityEvent.Invoke();
            }
        }
    }
}
