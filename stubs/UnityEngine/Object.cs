// Stand-in for UnityEngine's object model: Object (Unity null, Instantiate, deferred Destroy),
// GameObject, Component, Behaviour, MonoBehaviour and ScriptableObject. Lifecycle messages are
// found by name through reflection and sent by the player loop in StandIn/Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        internal bool destroyed;

        public virtual string name { get; set; }

        public int GetInstanceID() { return id; }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        public static implicit operator bool(Object o) { return Alive(o); }

        public static bool operator ==(Object a, Object b)
        {
            bool aa = Alive(a), ba = Alive(b);
            if (!aa || !ba) return aa == ba;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !Alive(this); }

        public override int GetHashCode() { return id; }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (!Alive(obj)) return;
            Host.DestroyLater(obj, t);
        }

        public static void DestroyImmediate(Object obj) { if (Alive(obj)) Host.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // The root of the hierarchy is kept here, even when a child is passed. Unity accepts
            // only root objects: given a child, it warns and keeps nothing.
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : class { return (T)(object)FindObjectOfType(typeof(T)); }

        /// <summary>
        /// Only components are searched here, so a GameObject or ScriptableObject type finds
        /// nothing. Unity also returns loaded objects of those types.
        /// </summary>
        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Host.AllObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        /// <summary>
        /// The same limit applies: FindObjectsOfType&lt;GameObject&gt;() is empty here, while Unity
        /// returns every active GameObject.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Host.AllObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null, false); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so) {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                Cloner.CopyFields(so, copy, new Dictionary<object, object>());
                copy.name = so.name + "(Clone)";
                return (T)(Object)copy;
            }
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<object, object>();
            GameObject clone = Cloner.Clone(source, map);
            clone.name = source.name + "(Clone)";
            if (parent != null) clone.transform.SetParent(parent, worldPositionStays);
            else Host.AddRoot(clone);
            Host.Activate(clone);
            return (T)map[original];
        }

        public static Object Instantiate(Object original) { return Instantiate<Object>(original); }
    }

    /// <summary>Deep copy of a GameObject hierarchy the way Unity's Instantiate copies serialized data.</summary>
    static class Cloner
    {
        public static GameObject Clone(GameObject source, Dictionary<object, object> map)
        {
            var copies = new List<(Component, Component)>();
            GameObject clone = CloneTree(source, null, map, copies);
            foreach (var (from, to) in copies) CopyFields(from, to, map);
            return clone;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map, List<(Component, Component)> copies)
        {
            var go = new GameObject(source.name, source.transform is RectTransform, false);
            go.layer = source.layer;
            go.activeSelfField = source.activeSelfField;
            map[source] = go;
            foreach (Component c in source.components) {
                Component copy = c is Transform ? go.transform : go.Attach(c.GetType(), false);
                map[c] = copy;
                copies.Add((c, copy));
            }
            if (parent != null) go.transform.SetParentRaw(parent);
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, go.transform, map, copies);
            return go;
        }

        internal static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField));
        }

        internal static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f)) yield return f;
        }

        public static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
                f.SetValue(to, Value(f.GetValue(from), map));
            if (from is Transform tf) ((Transform)to).CopyLocal(tf);
        }

        static object Value(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (v is Events.UnityEventBase ev) return ev.CloneRemapped(x => x is Object xo && map.TryGetValue(xo, out object xm) ? xm : x);
            if (v is Array a) {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Value(a.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v) list.Add(Value(item, map));
                return list;
            }
            if (t.IsDefined(typeof(SerializableAttribute)) && !typeof(Delegate).IsAssignableFrom(t)) {
                object copy = Activator.CreateInstance(t, true);
                CopyFields(v, copy, map);
                return copy;
            }
            // A field of any other reference type, such as a Dictionary or a class without
            // [Serializable], ends up sharing the original's object. Unity does not serialize such
            // fields, so its clone keeps its own initial value.
            return v;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool keepOnLoad;
        internal bool isAsset;
        Transform tf;

        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here. Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false, true) { }

        public GameObject(string name, params Type[] types) : this(name, false, true)
        {
            foreach (Type t in types) AddComponent(t);
        }

        internal GameObject(string name, bool rect, bool register)
        {
            this.name = name;
            tf = rect ? new RectTransform() : new Transform();
            tf.gameObject = this;
            components.Add(tf);
            if (register) Host.AddRoot(this);
        }

        public Transform transform { get { return tf; } }
        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return activeSelfField; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !activeSelfField) return false;
                Transform p = tf.parent;
                return p == null ? !isAsset && Host.IsRoot(this) : p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfField) return;
            if (value) {
                activeSelfField = true;
                Host.Activate(this);
            }
            else {
                List<GameObject> wasActive = Host.Tree(this).Where(g => g.activeInHierarchy).ToList();
                activeSelfField = false;
                Host.Deactivated(wasActive);
            }
        }

        internal Component Attach(Type type, bool send)
        {
            if (type == typeof(RectTransform) || type == typeof(Transform)) {
                if (type == typeof(RectTransform) && !(tf is RectTransform)) {
                    var rt = new RectTransform();
                    rt.gameObject = this;
                    rt.TakeOver(tf);
                    components[components.IndexOf(tf)] = rt;
                    tf = rt;
                }
                return tf;
            }
            foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
                foreach (Type rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && GetComponent(rt) == null) Attach(rt, send);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            if (send && activeInHierarchy) Host.Activate(this);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)Attach(typeof(T), true); }
        public Component AddComponent(Type type) { return Attach(type, true); }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Host.Tree(this).Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = tf; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy) {
                    T c = t.gameObject.GetComponent<T>();
                    if (c != null) return c;
                }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            // Only whole names match here. Unity also accepts a path such as "Parent/Child" and
            // searches the hierarchy by it.
            return Host.AllObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        /// <summary>A component has its GameObject's name; setting it renames the object, as in Unity.</summary>
        public override string name { get { return gameObject != null ? gameObject.name : base.name; } set { if (gameObject != null) gameObject.name = value; else base.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (value == m_Enabled) return;
                m_Enabled = value;
                Host.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + gameObject.name + "' is inactive!");
                return null;
            }
            return Host.StartCoroutine(this, routine);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            // When no parameterless method has that name, m is null and a NullReferenceException
            // follows. Unity logs that the coroutine couldn't be started instead.
            MethodInfo m = Host.FindMethod(GetType(), methodName);
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine) { Host.StopCoroutines(this, routine); }
        public void StopAllCoroutines() { Host.StopCoroutines(this, null); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = string.Empty;
            Host.Send(so, "Awake");
            Host.Send(so, "OnEnable");
            return so;
        }
    }
}
