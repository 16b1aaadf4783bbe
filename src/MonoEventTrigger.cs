/*
 * Sends Unity's per-object messages to UnityEvents set up in the inspector. Each message handler
 * asks FindTrigger for the entry whose EventID matches that message and invokes its Callback if
 * one exists. Only the first matching entry in the serialized triggers list fires; later entries
 * with the same type are never reached. Arguments that Unity passes with a message, such as focus
 * state or level index, are dropped, so callbacks always run with no data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// <para>A sequence of Events and a callback class.</para>
/// <para>This class has callbacks for Unity's main messages, such as OnCollisionEnter, Start, Update, etc</para>
/// <para>This is a clone EventTrigger class with all the standard callback methods of a MonoBehaviour/GameObject event interations in Unity</para>
/// </summary>
public class MonoEventTrigger : MonoBehaviour
{
    /// <summary>Type of registered Event</summary>
    public enum EventTriggerType
    {
        /// <summary>
        /// Members take implicit values 0 to 31 in declaration order; inserting or reordering
        /// members shifts the number stored in each saved Entry's eventID.
        /// </summary>
        Awake,
        Start,
        OnDestroy,
        OnEnable,
        OnDisable,
        Update,
        LateUpdate,
        FixedUpdate,
        OnApplicationFocus,
        OnApplicationPause,
        OnApplicationQuit,
        OnLevelWasLoaded,
        OnPreCull,
        OnBecameVisible,
        OnBecameInvisible,
        OnWillRenderObject,
        OnPreRender,
        OnRenderObject,
        OnPostRender,
        OnRenderImage,
        OnCollisionEnter,
        OnCollisionExit,
        OnCollisionStay,
        OnCollisionEnter2D,
        OnCollisionExit2D,
        OnCollisionStay2D,
        OnTriggerEnter,
        OnTriggerExit,
        OnTriggerStay,
        OnTriggerEnter2D,
        OnTriggerExit2D,
        OnTriggerStay2D,
    }

    /// <summary>
    /// Filled in the inspector and read on every message by FindTrigger; order matters because
    /// lookup stops at the first match.
    /// </summary>
    [SerializeField]
    private List<Entry> triggers = new List<Entry>();

    /// <summary>The list of Entries</summary>
    public Entry[] Triggers
    {
        // ToArray builds a new array on each read, so callers cannot add to or remove from the
        // list through it, and each call allocates.
        get { return triggers.ToArray(); }
    }

    void Awake()
    {
        // Runs when the component loads, before Start, so an Awake entry fires even if the
        // component starts disabled.
        Entry entry = FindTrigger(EventTriggerType.Awake);

        if (entry != null)
        {
            entry.Callback.Invoke();
        }
    }

    void Start()
    {
        Entry entry = FindTrigger(EventTriggerType.Start);

        if (entry != null)
        {
            entry.Callback.Invoke();
        }
    }

    void OnEnable()
    {
        Entry entry = FindTrigger(EventTriggerType.OnEnable);

        if (entry != null)
        {
            entry.Callback.Invoke();
        }
    }

    void OnDisable()
    {
        Entry entry = FindTrigger(EventTriggerType.OnDisable);

        if (entry != null)
        {
            entry.Callback.Invoke();
        }
    }

    void OnDestroy()
    {
        Entry entry = FindTrigger(EventTriggerType.OnDestroy);

        if (entry != null)
        {
            entry.Callback.Invoke();
        }
    }

    /// <summary>
    /// The list is searched every frame here and in LateUpdate and FixedUpdate, so per-frame cost
    /// grows with the number of entries.
    /// </summary>
    void Update()
    {
        Entry entry = FindTrigger(EventTriggerType.Update);

        if (entry != null)
        {
            entry.Callback.Invoke();
        }
    }

    void LateUpdate()
    {
        Entry entry = FindTrigger(EventTriggerType.LateUpdate);

        if (entry != null)
        {
            entry.Callback.Invoke();
        }
    }

    void FixedUpdate()
    {
        Entry entry = FindTrigger(EventTriggerType.FixedUpdate);

        if (entry != null)
        {
            entry.Callback.Invoke();
        }
    }

    void OnApplicationFocus(bool focusStatus)
    {
        // focusStatus is ignored, so the callback fires both when focus is gained and when it is
        // lost.
        Entry entry = FindTrigger(EventTriggerType.OnApplicationFocus);

        if (entry != null)
        {
            entry.Callback.Invoke();
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // pauseStatus is ignored, so the callback fires both on pause and on resume.
        Entry entry = FindTrigger(EventTriggerType.OnApplicationPause);

        if (entry != null)
        {
            entry.Callback.Invoke();
        }
    }

    void OnApplicationQuit()
    {
        Entry entry = FindTrigger(EventTriggerType.OnApplicationQuit);

        if (entry != null)
        {
            entry.Callback.Invoke();
        }
    }

    void OnLevelWasLoaded(int level)
    {
        // The loaded level index is discarded; callbacks cannot tell which level arrived.
        Entry entry = FindTrigger(EventTriggerType.OnLevelWasLoaded);

        if (entry != null)
        {
            entry.Callback.Invoke();
        }
    }

    void OnPreCull()
    {
        Entry entry = FindTrigger(EventTriggerType.OnPreCull);

        if (entry != null)
        {
            entry.Callback.Invoke();
        }
    }

    void OnBecameVisible()
    {
        Entry entry = FindTrigger(EventTriggerType.OnBecameVisible);

        if (entry != null)
        {
            entry.Callback.Invoke();
        }
    }

    void OnBecameInvisible()
    {
        Entry entry = FindTrigger(EventTriggerType.OnBecameInvisible);

        if (entry != null)
        {
            entry.Callback.Invoke();
        }
    }

    void OnWillRenderObject()
    {
        Entry entry = FindTrigger(EventTriggerType.OnWillRenderObject);

        if (entry != null)
        {
            entry.Callback.Invoke();
        }
    }

    void OnPreRender()
    {
        Entry entry = FindTrigger(EventTriggerType.OnPreRender);

        if (entry != null)
        {
            entry.Callback.Invoke();
        }
    }

    void OnRenderObject()
    {
        Entry entry = FindTrigger(EventTriggerType.OnRenderObject);

        if (entry != null)
        {
            entry.Callback.Invoke();
        }
    }

    void OnPostRender()
    {
        Entry entry = FindTrigger(EventTriggerType.OnPostRender);

        if (entry != null)
        {
            entry.Callback.Invoke();
        }
    }

    /// <summary>
    /// Defining OnRenderImage makes Unity treat this as an image effect, so the handler copies src
    /// to dest to keep the camera's output.
    /// </summary>
    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        // The blit runs before the lookup, so the frame is copied whether or not an OnRenderImage
        // entry exists and before its callback runs.
        Graphics.Blit(src, dest);
        Entry entry = FindTrigger(EventTriggerType.OnRenderImage);

        if (entry != null)
        {
            entry.Callback.Invoke();
        }
    }

    /// <summary>
    /// Declared without the Collision parameter, so contact and other-object data never reach the
    /// callbacks; this holds for all collision handlers below.
    /// </summary>
    void OnCollisionEnter()
    {
        Entry entry = FindTrigger(EventTriggerType.OnCollisionEnter);

        if (entry != null)
        {
            entry.Callback.Invoke();
        }
    }

    void OnCollisionExit()
    {
        Entry entry = FindTrigger(EventTriggerType.OnCollisionExit);

        if (entry != null)
        {
            entry.Callback.Invoke();
        }
    }

    void OnCollisionStay()
    {
        Entry entry = FindTrigger(EventTriggerType.OnCollisionStay);

        if (entry != null)
        {
            entry.Callback.Invoke();
        }
    }

    void OnCollisionEnter2D()
    {
        Entry entry = FindTrigger(EventTriggerType.OnCollisionEnter2D);

        if (entry != null)
        {
            entry.Callback.Invoke();
        }
    }

    void OnCollisionExit2D()
    {
        Entry entry = FindTrigger(EventTriggerType.OnCollisionExit2D);

        if (entry != null)
        {
            entry.Callback.Invoke();
        }
    }

    void OnCollisionStay2D()
    {
        Entry entry = FindTrigger(EventTriggerType.OnCollisionStay2D);

        if (entry != null)
        {
            entry.Callback.Invoke();
        }
    }

    /// <summary>
    /// Like the collision handlers, the trigger handlers take no Collider, so callbacks cannot tell
    /// which object entered, stayed or left.
    /// </summary>
    void OnTriggerEnter()
    {
        Entry entry = FindTrigger(EventTriggerType.OnTriggerEnter);

        if (entry != null)
        {
            entry.Callback.Invoke();
        }
    }

    void OnTriggerExit()
    {
        Entry entry = FindTrigger(EventTriggerType.OnTriggerExit);

        if (entry != null)
        {
            entry.Callback.Invoke();
        }
    }

    void OnTriggerStay()
    {
        Entry entry = FindTrigger(EventTriggerType.OnTriggerStay);

        if (entry != null)
        {
            entry.Callback.Invoke();
        }
    }

    void OnTriggerEnter2D()
    {
        Entry entry = FindTrigger(EventTriggerType.OnTriggerEnter2D);

        if (entry != null)
        {
            entry.Callback.Invoke();
        }
    }

    void OnTriggerExit2D()
    {
        Entry entry = FindTrigger(EventTriggerType.OnTriggerExit2D);

        if (entry != null)
        {
            entry.Callback.Invoke();
        }
    }

    void OnTriggerStay2D()
    {
        Entry entry = FindTrigger(EventTriggerType.OnTriggerStay2D);

        if (entry != null)
        {
            entry.Callback.Invoke();
        }
    }

    /// <summary>
    /// List.Find scans front to back and returns the first entry whose EventID equals triggerType,
    /// or null when none matches; the handlers check for that null.
    /// </summary>
    private Entry FindTrigger(EventTriggerType triggerType)
    {
        // Use lamda to find event
        return triggers.Find((entry) =>
        {
            return entry.EventID == triggerType;
        });
    }

    /// <summary>A container for callbacks</summary>
    [Serializable]
    public class Entry
    {
        /// <summary>Constructs a new Entry.</summary>
        public Entry()
        {
            // A newly constructed Entry starts with a non-null UnityEvent, and the handlers call
            // Callback.Invoke with no null check of their own.
            callback = new UnityEvent();
        }

        /// <summary>Which type the event is.</summary>
        [SerializeField]
        private EventTriggerType eventID;

        /// <summary>Output event type.</summary>
        public EventTriggerType EventID
        {
            get
            {
                // There is no setter; eventID is assigned only through the serialized field.
                return eventID;
            }
        }

        /// <summary>Callback which will be executed when corresponding event is dispatched.</summary>
        [SerializeField]
        private UnityEvent callback;

        /// <summary>Callback which will be executed when corresponding event is dispatched.</summary>
        public UnityEvent Callback
        {
            get
            {
                return callback;
            }
        }
    }
}
