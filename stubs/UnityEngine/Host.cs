// Stand-in for the Unity player: the scene's root objects, lifecycle messages sent by name through
// reflection, the player loop (Start, Update, coroutines, LateUpdate, OnGUI, end of frame,
// deferred destroys), coroutines as Unity runs them, Time, Input set by the host for one frame,
// Screen and SceneManager. Step/Run are the device's part, called by the example and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    public static partial class Host
    {
        internal static readonly List<Transform> RootTransforms = new List<Transform>();
        static readonly HashSet<Behaviour> awoken = new HashSet<Behaviour>();
        static readonly HashSet<Behaviour> started = new HashSet<Behaviour>();
        static readonly List<CoroutineState> coroutines = new List<CoroutineState>();
        static readonly List<(Object obj, float time)> toDestroy = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool building;
        static int pendingScene = -1;

        public static bool QuitRequested;

        public static IEnumerable<GameObject> Roots { get { return RootTransforms.Select(t => t.gameObject).ToList(); } }

        internal static void AddRoot(GameObject go) { if (!RootTransforms.Contains(go.transform)) RootTransforms.Add(go.transform); }
        internal static void RemoveRoot(GameObject go) { RootTransforms.Remove(go.transform); }
        internal static bool IsRoot(GameObject go) { return RootTransforms.Contains(go.transform); }
        internal static void ReplaceRoot(Transform old, Transform now) { int i = RootTransforms.IndexOf(old); if (i >= 0) RootTransforms[i] = now; }

        /// <summary>Takes an object out of the scene as a prefab asset: no messages, not found by searches.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.transform.SetParentRaw(null);
            RemoveRoot(go);
            go.isAsset = true;
            return go;
        }

        /// <summary>The object and all its descendants, in hierarchy order.</summary>
        internal static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToList())
                foreach (GameObject g in Tree(child.gameObject)) yield return g;
        }

        internal static List<GameObject> ActiveTree(GameObject go) { return Tree(go).Where(g => g.activeInHierarchy).ToList(); }

        public static IEnumerable<GameObject> AllObjects() { return Roots.SelectMany(Tree); }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0);
            return methods[(type, name)] = m;
        }

        /// <summary>Sends a lifecycle message; an exception is logged and the loop goes on, as in Unity.</summary>
        internal static void Send(object target, string message)
        {
            MethodInfo m = FindMethod(target.GetType(), message);
            if (m == null) return;
            try {
                object result = m.Invoke(target, null);
                // Here any message method that returns an IEnumerator is run as a coroutine. Unity
                // allows this for Start and some event messages, but not for Awake, Update,
                // LateUpdate or OnGUI.
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>OnEnable or OnDisable when a behaviour's enabled flag changes on an active object.</summary>
        internal static void EnabledChanged(Behaviour b)
        {
            if (!awoken.Contains(b) || !b.gameObject.activeInHierarchy) return;
            if (b.enabled && enabledNow.Add(b)) Send(b, "OnEnable");
            else if (!b.enabled && enabledNow.Remove(b)) Send(b, "OnDisable");
        }

        /// <summary>Awake (first time active) then OnEnable for each behaviour that is now active.</summary>
        internal static void Activate(GameObject go)
        {
            if (building || !go.activeInHierarchy) return;
            foreach (GameObject g in ActiveTree(go))
                foreach (Behaviour b in g.components.OfType<Behaviour>().ToList()) {
                    if (!g.activeInHierarchy || b.destroyed) break;
                    if (awoken.Add(b)) Send(b, "Awake");
                    if (b.enabled && g.activeInHierarchy && !b.destroyed && enabledNow.Add(b)) Send(b, "OnEnable");
                }
        }

        static readonly HashSet<Behaviour> enabledNow = new HashSet<Behaviour>();

        /// <summary>OnDisable for the behaviours that were active, and their coroutines stop.</summary>
        internal static void Deactivated(List<GameObject> wasActive)
        {
            foreach (GameObject g in wasActive)
                if (!g.activeInHierarchy)
                    foreach (Behaviour b in g.components.OfType<Behaviour>().ToList()) {
                        StopCoroutines(b, null);
                        if (enabledNow.Remove(b)) Send(b, "OnDisable");
                    }
        }

        internal static void DestroyLater(Object obj, float t) { toDestroy.Add((obj, Time.time + t)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go) {
                List<GameObject> tree = Tree(go).ToList();
                go.SetActive(false);
                foreach (GameObject g in tree)
                    foreach (Component c in g.components) {
                        if (c is Behaviour b && awoken.Remove(b)) Send(b, "OnDestroy");
                        started.Remove(c as Behaviour);
                        c.destroyed = true;
                    }
                foreach (GameObject g in tree) g.destroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                else RemoveRoot(go);
            }
            else if (obj is Component c && !(c is Transform)) {
                if (c is Behaviour b) {
                    StopCoroutines(b, null);
                    if (enabledNow.Remove(b)) Send(b, "OnDisable");
                    if (awoken.Remove(b)) Send(b, "OnDestroy");
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        // ---- Coroutines ----

        internal sealed class CoroutineState
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public object waitingOn;
            public float resumeAt;
            public bool done;
            public Coroutine handle;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var state = new CoroutineState { owner = owner, routine = routine };
            state.handle = new Coroutine(state);
            coroutines.Add(state);
            Advance(state);
            return state.handle;
        }

        /// <summary>Stops the owner's coroutines: all of them, or those running the given routine.</summary>
        internal static void StopCoroutines(Behaviour owner, IEnumerator routine)
        {
            foreach (CoroutineState s in coroutines)
                if (s.owner == (object)owner && (routine == null || s.routine == routine)) s.done = true;
        }

        static void Advance(CoroutineState s)
        {
            bool more;
            try {
                more = s.routine.MoveNext();
            }
            catch (Exception e) {
                Debug.LogException(e);
                more = false;
            }
            if (!more || s.done) {
                s.done = true;
                return;
            }
            object y = s.routine.Current;
            s.waitingOn = y;
            if (y is WaitForSeconds w) s.resumeAt = Time.time + w.seconds;
        }

        /// <summary>Resumes the coroutines whose wait is over; endOfFrame picks WaitForEndOfFrame ones.</summary>
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (CoroutineState s in coroutines.ToList()) {
                if (s.done) continue;
                // Only Coroutine, the yield instructions and AsyncOperation are waited on here.
                // Unity runs a yielded plain IEnumerator as a nested coroutine and waits for it to
                // finish; here the caller resumes in the next frame, as after yield null.
                object w = s.waitingOn;
                if ((w is WaitForEndOfFrame) != endOfFrame) continue;
                if (w is WaitForSeconds && Time.time < s.resumeAt) continue;
                if (w is Coroutine c && !c.state.done) continue;
                if (w is CustomYieldInstruction cy && cy.keepWaiting) continue;
                if (w is AsyncOperation op && !op.isDone) continue;
                Advance(s);
            }
            coroutines.RemoveAll(s => s.done);
        }

        // ---- Player loop ----

        static List<Behaviour> ActiveBehaviours()
        {
            return AllObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<Behaviour>()).Where(b => b.enabled && awoken.Contains(b)).ToList();
        }

        static void Each(string message)
        {
            foreach (Behaviour b in ActiveBehaviours())
                if (b.isActiveAndEnabled && !b.destroyed) Send(b, message);
        }

        static readonly List<Action> nextFrame = new List<Action>();

        /// <summary>Runs an action at the start of the next frame, as an answer from the network arrives.</summary>
        public static void NextFrame(Action action) { nextFrame.Add(action); }

        /// <summary>One frame of dt seconds.</summary>
        public static void Step(float dt)
        {
            Time.Advance(dt);
            List<Action> arrived = nextFrame.ToList();
            nextFrame.Clear();
            foreach (Action a in arrived) a();
            foreach (Behaviour b in ActiveBehaviours())
                if (b.isActiveAndEnabled && started.Add(b)) Send(b, "Start");
            Each("Update");
            RunCoroutines(false);
            Each("LateUpdate");
            GUI.BeginFrame();
            // OnGUI is sent once per frame here. Unity calls it at least twice a frame, for the
            // layout and repaint events, and again for each input event.
            Each("OnGUI");
            RunCoroutines(true);
            foreach (var d in toDestroy.ToList())
                if (d.time <= Time.time) {
                    toDestroy.Remove(d);
                    DestroyNow(d.obj);
                }
            Input.EndFrame();
            if (pendingScene >= 0) LoadNow();
        }

        /// <summary>When set, Run paces its frames to the clock, as a device does.</summary>
        public static bool RealTime;

        /// <summary>Runs frames of 1/30 s until the seconds have passed.</summary>
        public static void Run(float seconds)
        {
            const float dt = 1f / 30f;
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (float t = 0; t < seconds - 0.0001f && !QuitRequested; t += dt) {
                Step(dt);
                int ahead = (int)((t + dt) * 1000 - clock.ElapsedMilliseconds);
                if (RealTime && ahead > 0) System.Threading.Thread.Sleep(ahead);
            }
        }

        // ---- Scenes ----

        internal static readonly Dictionary<int, (string name, Action build)> Scenes = new Dictionary<int, (string, Action)>();

        internal static void RequestScene(int index)
        {
            if (!Scenes.ContainsKey(index)) {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded");
                return;
            }
            pendingScene = index;
        }

        static void LoadNow()
        {
            int index = pendingScene;
            pendingScene = -1;
            foreach (GameObject root in Roots)
                if (!root.keepOnLoad) DestroyNow(root);
            SceneManagement.SceneManager.active = index;
            Build(Scenes[index].build);
        }

        /// <summary>Builds objects as a scene load does: Awake and OnEnable only once all are made.</summary>
        public static void Build(Action build)
        {
            int before = RootTransforms.Count;
            building = true;
            try { build(); }
            finally { building = false; }
            foreach (GameObject root in Roots.Skip(before).ToList()) Activate(root);
        }

        /// <summary>Forgets every object and scene: a new start of the player, for tests.</summary>
        public static void Reset()
        {
            foreach (GameObject root in Roots) DestroyNow(root);
            RootTransforms.Clear();
            coroutines.Clear();
            toDestroy.Clear();
            nextFrame.Clear();
            awoken.Clear();
            started.Clear();
            enabledNow.Clear();
            Scenes.Clear();
            pendingScene = -1;
            QuitRequested = false;
            Time.Reset();
            Input.EndFrame();
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.StandIn;

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Host.CoroutineState state;
        internal Coroutine(Host.CoroutineState state) { this.state = state; }
        internal void Stop() { state.done = true; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; } = true;
        internal void Complete() { isDone = true; }
        /// <summary>
        /// Only 0 or 1 here, and isDone starts true. Unity reports values in between while the
        /// operation runs.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get { return deltaTime; } }
        public static float time { get; private set; }
        public static float unscaledTime { get { return time; } }
        /// <summary>
        /// Equal to time here and not reset when a scene loads. Unity counts it from the last scene
        /// load.
        /// </summary>
        public static float timeSinceLevelLoad { get { return time; } }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            time += dt;
            frameCount++;
        }

        internal static void Reset() { deltaTime = 0; time = 0; frameCount = 0; }
    }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>Input of the current frame, set by the host before a Step and cleared after it.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly HashSet<int> mouseUp = new HashSet<int>();
        static Touch[] touchList = new Touch[0];

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetMouseButtonUp(int button) { return mouseUp.Contains(button); }
        public static Touch[] touches { get { return touchList; } }
        public static int touchCount { get { return touchList.Length; } }
        public static Touch GetTouch(int index) { return touchList[index]; }

        public static void SetKeyDown(KeyCode key) { keysDown.Add(key); }
        public static void SetMouseButtonUp(int button) { mouseUp.Add(button); }
        public static void SetTouches(Touch[] list) { touchList = list; }

        internal static void EndFrame()
        {
            keysDown.Clear();
            mouseUp.Clear();
            touchList = new Touch[0];
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here. In Unity, width and height are read-only and follow the device's screen
        /// or Screen.SetResolution.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        /// <summary>
        /// Fixed here. Unity reports the device's dpi, or 0 when it is unknown.
        /// </summary>
        public static float dpi { get { return 440; } }
    }
}

namespace UnityEngine.SceneManagement
{
    using UnityEngine.StandIn;

    public struct Scene
    {
        public int buildIndex;
        public string name;
    }

    public static class SceneManager
    {
        internal static int active;

        /// <summary>Host side: the build index of a scene and the code that builds its objects.</summary>
        public static void Register(int index, string name, Action build) { Host.Scenes[index] = (name, build); }

        public static Scene GetActiveScene() { return new Scene { buildIndex = active, name = Host.Scenes.TryGetValue(active, out var s) ? s.name : "" }; }

        /// <summary>Loads at the end of the frame: every object not kept by DontDestroyOnLoad goes.</summary>
        public static void LoadScene(int sceneBuildIndex) { Host.RequestScene(sceneBuildIndex); }

        public static void LoadScene(string sceneName)
        {
            foreach (var s in Host.Scenes)
                if (s.Value.name == sceneName) { Host.RequestScene(s.Key); return; }
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
        }

        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(int sceneBuildIndex) { return Unload(sceneBuildIndex); }

        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(string sceneName)
        {
            foreach (var s in Host.Scenes)
                if (s.Value.name == sceneName) return Unload(s.Key);
            return false;
        }

        static bool Unload(int index)
        {
            if (index != active) return false;
            foreach (GameObject root in Host.Roots)
                if (!root.keepOnLoad) Object.DestroyImmediate(root);
            return true;
        }
    }
}
