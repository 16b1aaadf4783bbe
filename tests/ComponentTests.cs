/*
 * Tests the app's reusable components, each in a small scene: tweens and the chain that sequences
 * them, enable-triggered tween groups, a timer, event and lifecycle relays, layout and object
 * helpers, a singleton that outlives a scene load, asset path references and a touch-opened log
 * display. Each test builds its objects inside Host.Build and keeps them in locals. It then
 * advances time with Host.Run or Host.Step and asserts between runs. The assertions depend on the
 * gaps between runs, so changing a run length can move a check across a delay or duration
 * boundary.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The app's general-purpose components (jobs 28-30), each in a small scene of its own.</summary>
public class ComponentTests : AppTest
{
    /// <summary>
    /// The cast throws if the object's transform is not a RectTransform.
    /// </summary>
    static RectTransform Rect(GameObject go) { return (RectTransform)go.transform; }

    /// <summary>A stopped position tween from (0,0) to (100,0) on an object that starts at x = -1.</summary>
    static RectTweenPosition Slide(string name, Transform parent, float duration, bool enabled = false)
    {
        // Kit.Make gives the tween a parent, or no parent when it is passed null.
        RectTweenPosition tween = Kit.Make<RectTweenPosition>(name, parent);
        // Starting at -1 instead of the tween's start value 0 lets a check of X == -1 show that
        // the tween has not yet written any frame.
        tween.RectTransform.anchoredPosition = new Vector2(-1, 0);
        tween.to = new Vector2(100, 0);
        tween.duration = duration;
        // Disabled by default so the tween waits for a Play call or a trigger; only the first test
        // passes enabled: true.
        tween.enabled = enabled;
        return tween;
    }

    /// <summary>
    /// Reads anchoredPosition, the value the position tweens drive, not the world position.
    /// </summary>
    static float X(Component c) { return ((RectTransform)c.transform).anchoredPosition.x; }

    // ---- Job 28: tweens ----

    [Fact]
    public void TweenWaitsOutItsDelayPlaysToTheEndFiresFinishedAndPlaysBackInReverse()
    {
        // The tween is captured from inside the Build lambda so the assertions after it can reach
        // it.
        RectTweenPosition tween = null;
        int finished = 0;
        Host.Build(() => {
            tween = Slide("Slide", null, 1f, enabled: true);
            tween.delay = 0.5f;
            tween.onFinishedEvent.AddListener(() => finished++);
        });

        // At 0.4 s the tween is still inside its 0.5 s delay, so the object has not moved from -1.
        Host.Run(0.4f);
        Assert.Equal(-1f, X(tween), 3);
        // At 1.0 s the tween is 0.5 s into its 1 s run, so x lies strictly between the ends.
        Host.Run(0.6f);
        Assert.InRange(X(tween), 1f, 99f);
        // At 1.6 s the run has ended at 1.5 s, so x is at the target of 100 and the finished event
        // has fired exactly once.
        Host.Run(0.6f);
        Assert.Equal(100f, X(tween), 3);
        Assert.Equal(1, finished);
        // A finished tween disables itself; this lets PlayReverse re-enable it.
        Assert.False(tween.enabled);

        // Reverse play starts from the target value, not from the -1 the object began at.
        tween.PlayReverse();
        // Reverse play also waits out the 0.5 s delay, so after 0.4 s the object is still at 100.
        Host.Run(0.4f);
        Assert.Equal(100f, X(tween), 3);
        // 0.4 + 1.2 = 1.6 s covers the delay plus the 1 s run, which ends at the start value 0;
        // the same event fires a second time.
        Host.Run(1.2f);
        Assert.Equal(0f, X(tween), 3);
        Assert.Equal(2, finished);
    }

    /// <summary>
    /// Builds one chain entry: the link to play, what its start waits on, and how long after that
    /// it starts.
    /// </summary>
    static TweenChain.Link Link(TweenLink link, TweenChain.LinkStartCondition when, float startTime)
    {
        return new TweenChain.Link().Set("tweenLink", link).Set("startCondition", when).Set("startTime", startTime);
    }

    [Fact]
    public void ChainStartsEachLinkAfterItsPredecessorAndReportsTheLastOnesFinish()
    {
        // Each of the three slides lasts 0.5 s and is driven only through its TweenLink, never
        // enabled directly.
        RectTweenPosition a = null, b = null, c = null;
        TweenChain chain = null;
        int chainFinished = 0;
        Host.Build(() => {
            GameObject root = Kit.Make("Sequence", null);
            a = Slide("A", root.transform, 0.5f);
            b = Slide("B", root.transform, 0.5f);
            c = Slide("C", root.transform, 0.5f);
            TweenLink la = Kit.Make<TweenLink>("LinkA", root.transform).Set("tweenTargets", new[] { a.gameObject });
            TweenLink lb = Kit.Make<TweenLink>("LinkB", root.transform).Set("tweenTargets", new[] { b.gameObject });
            TweenLink lc = Kit.Make<TweenLink>("LinkC", root.transform).Set("tweenTargets", new[] { c.gameObject });
            var onFinished = new UnityEvent();
            onFinished.AddListener(() => chainFinished++);
            // The chain's links follow this list's order, and "previous link" means the entry
            // before in it: A at 0 s, B when A finishes at 0.5 s, and C 0.25 s after B starts, at
            // 0.75 s.
            chain = root.AddComponent<TweenChain>().Set("onFinishedEvent", onFinished).Set("links", new List<TweenChain.Link> {
                Link(la, TweenChain.LinkStartCondition.TimeSinceChainStarted, 0f),
                Link(lb, TweenChain.LinkStartCondition.TimeSincePreviousLinkFinished, 0f),
                Link(lc, TweenChain.LinkStartCondition.TimeSincePreviousLinkStarted, 0.25f),
            });
        });

        chain.Play();
        // At 0.3 s only A is moving; B still waits for A to finish.
        Host.Run(0.3f);
        Assert.InRange(X(a), 1f, 99f);
        Assert.Equal(-1f, X(b), 3);
        // At 0.7 s A has ended at 0.5 s, B is 0.2 s into its run, and C is not due until 0.75 s.
        Host.Run(0.4f);
        Assert.Equal(100f, X(a), 3);
        Assert.InRange(X(b), 1f, 99f);
        Assert.Equal(-1f, X(c), 3);
        // At 0.9 s C has run 0.15 s; the range starts at 0 because a first frame may sit on the
        // start value.
        Host.Run(0.2f);
        Assert.InRange(X(c), 0f, 99f);
        Assert.Equal(0, chainFinished);
        // At 1.5 s C has ended at 1.25 s; the chain's finished event fires once, when its last
        // link finishes.
        Host.Run(0.6f);
        Assert.Equal(100f, X(c), 3);
        Assert.Equal(1, chainFinished);

        a.duration = 0f;                             // a tween that ends within its own start still counts
        // Replaying the same chain restarts every link; with A instant, B runs 0 to 0.5 s and C
        // 0.25 to 0.75 s, well inside the 1.5 s run.
        chain.Play();
        Host.Run(1.5f);
        Assert.Equal(2, chainFinished);
    }

    [Fact]
    public void PlayTweenOnEnableReplaysItsGroupInReverseEachTimeTheObjectIsEnabled()
    {
        // Panel and trigger start inactive so that their SetActive(true) calls are the enable
        // events under test.
        GameObject panel = null, trigger = null;
        RectTweenPosition slide = null, other = null, remote = null;
        Host.Build(() => {
            panel = Kit.Make("Panel", null).Off();
            // The component on the panel plays only its own and its children's tweens in group 1,
            // and plays them in reverse.
            panel.AddComponent<PlayTweenOnEnable>().Set("includeChildren", true).Set("group", 1).Set("direction", TweenBase.TweenDirection.Reverse);
            slide = Slide("Slide", panel.transform, 0.5f);
            // Only Slide joins group 1; Other keeps the default group and must stay untouched.
            slide.group = 1;
            other = Slide("Other", panel.transform, 0.5f);
            remote = Slide("Remote", null, 0.5f);
            trigger = Kit.Make("Trigger", null).Off();
            // This trigger has a target and no other settings, so it plays the remote object's
            // tweens in the default direction.
            trigger.AddComponent<PlayTweenOnEnable>().Set("target", remote.gameObject);
        });

        // Enabling the panel starts the reverse play at once, before any time passes, so Slide
        // already sits at 100.
        panel.SetActive(true);
        Assert.Equal(100f, X(slide), 3);
        Assert.True(slide.enabled);
        // After 1 s the 0.5 s reverse run has ended at the start value 0.
        Host.Run(1f);
        Assert.Equal(0f, X(slide), 3);
        // Other shares the parent but not the group, so it is neither enabled nor moved from -1.
        Assert.False(other.enabled);
        Assert.Equal(-1f, X(other), 3);

        // Deactivating and reactivating fires OnEnable again, which replays the group from its
        // target value.
        panel.SetActive(false);
        panel.SetActive(true);
        // The range allows the replay to have taken a small first step from 100.
        Assert.InRange(X(slide), 90f, 100f);
        Assert.True(slide.enabled);

        trigger.SetActive(true);                     // a set target's tweens play, not the trigger's own
        Assert.True(remote.enabled);
    }

    [Fact]
    public void CameraSizeAndAudioVolumeTweensReachTheirTargets()
    {
        // Neither object gets a Camera or AudioSource here; the assertions expect them to be
        // present after the tween components are added.
        TweenCameraOrthoSize zoom = null;
        TweenAudioSourceVolume fade = null;
        Host.Build(() => {
            // Components added with AddComponent start enabled, so both tweens play from the first
            // frame.
            zoom = new GameObject("Camera").AddComponent<TweenCameraOrthoSize>();
            zoom.to = 10f;
            zoom.duration = 0.5f;
            // Both the from and the to value are set for the volume, but only the to value for the
            // camera size.
            fade = new GameObject("Music").AddComponent<TweenAudioSourceVolume>();
            fade.from = 1f;
            fade.to = 0.2f;
            fade.duration = 0.5f;
        });

        // One second covers both 0.5 s durations, so each value has reached its target.
        Host.Run(1f);
        Assert.Equal(10f, zoom.GetComponent<Camera>().orthographicSize, 3);
        Assert.Equal(0.2f, fade.GetComponent<AudioSource>().volume, 3);
    }

    // ---- Job 29: helpers ----

    [Fact]
    public void TimerFiresOnceAfterItsDurationAndAPauseHoldsTheElapsedTime()
    {
        // The timer is created outside Host.Build; its time still advances with Host.Run.
        int fired = 0;
        Timer timer = Timer.Create(0.5f, () => fired++);

        // After 0.3 s of the 0.5 s, the timer is paused.
        Host.Run(0.3f);
        timer.PauseTimer();
        // The paused second does not count, so the timer has still run only 0.3 s.
        Host.Run(1f);
        Assert.Equal(0, fired);
        // Resuming keeps the 0.3 s already run, so 0.3 s more reaches 0.6 s ≥ 0.5 s and fires it.
        timer.ResumeTimer();
        Host.Run(0.3f);
        Assert.Equal(1, fired);
        Host.Run(1f);
        // The timer fires once per start; a further second adds no call.
        Assert.Equal(1, fired);

        // StartTimer counts from zero again: it has not fired after 0.4 s, and has fired after 0.6
        // s.
        timer.StartTimer();
        Host.Run(0.4f);
        Assert.Equal(1, fired);
        Host.Run(0.2f);
        Assert.Equal(2, fired);
    }

    [Fact]
    public void EventReceiverFiresEveryEventOfTheExactName()
    {
        // The log records which listener ran, in order, so the assertion checks both matching and
        // order.
        var log = new List<string>();
        // Builds a named entry whose listener appends its mark to the log.
        EventReceiver.Event Ev(string name, string mark)
        {
            var e = new UnityEvent();
            e.AddListener(() => log.Add(mark));
            return new EventReceiver.Event().Set("eventName", name).Set("unityEvent", e);
        }
        EventReceiver receiver = null;
        // Two entries share the name "open"; the receiver must fire both of them, not only the
        // first.
        Host.Build(() => receiver = Kit.Make<EventReceiver>("Receiver", null).Set("events", new[] { Ev("open", "a"), Ev("close", "b"), Ev("open", "c") }));

        // Firing "open" runs a and then c, in list order, and skips "close".
        receiver.InvokeEvent("open");
        // Names match by case, so "Open" fires nothing.
        receiver.InvokeEvent("Open");
        Assert.Equal(new[] { "a", "c" }, log);
        Assert.True(receiver.ContainsEvent("close"));
        Assert.False(receiver.ContainsEvent("quit"));
    }

    [Fact]
    public void MonoEventTriggerRelaysTheLifecycleMessages()
    {
        var log = new List<string>();
        // Each entry logs its own type name, so the log shows which lifecycle messages were
        // relayed and in what order.
        MonoEventTrigger.Entry On(MonoEventTrigger.EventTriggerType type)
        {
            var entry = new MonoEventTrigger.Entry().Set("eventID", type);
            entry.Callback.AddListener(() => log.Add(type.ToString()));
            return entry;
        }
        MonoEventTrigger trigger = null;
        // Each lifecycle type appears once; Select(On) turns each one into an entry.
        Host.Build(() => trigger = Kit.Make<MonoEventTrigger>("Trigger", null).Set("triggers", new[] {
            MonoEventTrigger.EventTriggerType.Awake, MonoEventTrigger.EventTriggerType.OnEnable, MonoEventTrigger.EventTriggerType.Start,
            MonoEventTrigger.EventTriggerType.Update, MonoEventTrigger.EventTriggerType.OnDisable, MonoEventTrigger.EventTriggerType.OnDestroy,
        }.Select(On).ToList()));

        // One frame while active produces Awake, OnEnable, Start and one Update.
        Host.Step(0.1f);
        // Deactivating sends OnDisable at once and stops further Updates.
        trigger.gameObject.SetActive(false);
        // Destroy takes effect at the end of a frame, so this step is what delivers OnDestroy.
        Object.Destroy(trigger.gameObject);
        Host.Step(0.1f);

        // The exact sequence checks that Update is logged only once and that no message repeats.
        Assert.Equal(new[] { "Awake", "OnEnable", "Start", "Update", "OnDisable", "OnDestroy" }, log);
    }

    [Fact]
    public void SmallHelpersToggleObjectsPlaceAndSizeRectsAndScaleTheDragThreshold()
    {
        // All helpers share one canvas that is shifted to x = 10, so world and local positions
        // differ by 10.
        GameObject on = null, off = null;
        RectTransformHelper box = null;
        TabText tabs = null;
        GameObjectHelper toggler = null;
        EventSystem events = null;
        Host.Build(() => {
            GameObject canvas = Kit.Make("Canvas", null);
            Rect(canvas).sizeDelta = new Vector2(400, 200);
            canvas.transform.position = new Vector3(10, 0, 0);
            box = Kit.Make<RectTransformHelper>("Box", canvas.transform);
            on = Kit.Make("On", canvas.transform);
            off = Kit.Make("Off", canvas.transform);
            tabs = canvas.AddComponent<TabText>().Set("activeObject", on).Set("inactiveObject", off);
            toggler = canvas.AddComponent<GameObjectHelper>();
            events = new GameObject("EventSystem", typeof(EventSystem)).GetComponent<EventSystem>();
            // The drag threshold scales with heightFrac.
            events.gameObject.AddComponent<AdjustDragByResolution>().heightFrac = 0.05f;
        });
        // One step lets the new components run their start-up before anything is read.
        Host.Step(0.1f);

        // The expected 96 is heightFrac 0.05 times 1920.
        Assert.Equal(96, events.pixelDragThreshold);

        // TabText shows its inactive object and hides its active one when it is set to false.
        tabs.SetActive(false);
        Assert.False(on.activeSelf);
        Assert.True(off.activeSelf);
        // Each ToggleActive flips one object, so the pair swaps back.
        toggler.ToggleActive(on);
        toggler.ToggleActive(off);
        Assert.True(on.activeSelf);
        Assert.False(off.activeSelf);

        // The position is given in world space and stored relative to the canvas.
        box.SetPosition(new Vector3(15, 2, 0));
        // World x 15 minus the canvas's world x of 10 gives local x 5.
        Assert.Equal(5f, box.transform.localPosition.x, 3);
        Assert.Equal(2f, box.transform.localPosition.y, 3);
        // Width and height set the drawn rect size, whatever the anchors are.
        box.SetWidthHeight(new Vector2(100, 50));
        Assert.Equal(100f, box.RectTransform.rect.width, 3);
        Assert.Equal(50f, box.RectTransform.rect.height, 3);
        // The box's anchors span the 400-wide canvas, so a 100-wide rect needs sizeDelta.x = 100 -
        // 400 = -300.
        Assert.Equal(-300f, box.RectTransform.sizeDelta.x, 3);
    }

    [Fact]
    public void AttachToRectEdgeKeepsTheObjectOnTheTargetsTopEdgeAsTheTargetMoves()
    {
        // The target is centred on the canvas and 200 by 100 in size; the badge is meant to sit 10
        // units above its top edge.
        RectTransform target = null;
        AttachToRectEdge badge = null;
        Host.Build(() => {
            GameObject canvas = Kit.Make("Canvas", null);
            Rect(canvas).sizeDelta = new Vector2(1080, 1920);
            target = Rect(Kit.Make("Target", canvas.transform));
            target.anchorMin = target.anchorMax = new Vector2(0.5f, 0.5f);
            target.sizeDelta = new Vector2(200, 100);
            target.anchoredPosition = new Vector2(100, 0);
            // The badge sets its own position from the target and the padding; none is set on it
            // here.
            badge = Kit.Make<AttachToRectEdge>("Badge", canvas.transform).Set("edge", AttachToRectEdge.Edge.Top).Set("target", target).Set("padding", 10f);
        });

        // The badge follows on a frame step, not when the target is assigned.
        Host.Step(0.1f);
        Assert.Equal(100f, badge.transform.position.x, 3);
        // y = target centre 0 + half height 50 + padding 10 = 60; x follows the target's centre at
        // 100.
        Assert.Equal(60f, badge.transform.position.y, 3);
        // The target moves after setup, so this checks that the badge keeps tracking rather than
        // placing itself once.
        target.anchoredPosition = new Vector2(-50, 200);
        Host.Step(0.1f);
        Assert.Equal(-50f, badge.transform.position.x, 3);
        // 200 + 50 + 10 = 260, and x follows the target to -50.
        Assert.Equal(260f, badge.transform.position.y, 3);
    }

    /// <summary>
    /// An empty component type, used only as the type the singleton guards.
    /// </summary>
    public class Keeper : MonoBehaviour { }

    [Fact]
    public void LevelLoadReplacesTheSceneButTheSingletonKeepsItsOneCopy()
    {
        Keeper first = null;
        // The same builder makes the first scene and, through the registration, the reloaded one,
        // so a second Keeper appears on load.
        void Build()
        {
            Kit.Make<ApplicationHelper>("SceneObject", null);
            var go = new GameObject("Keeper");
            // The singleton is told which component type to guard by its assembly-qualified type
            // name.
            go.AddComponent<HardCoreSingleton>().Set("singletonTypeName", typeof(Keeper).AssemblyQualifiedName);
            Keeper k = go.AddComponent<Keeper>();
            // Only the Keeper from the first build is kept, so the assertions can tell it from the
            // duplicate.
            first = first ?? k;
        }
        // Index 0 and the name "Main" both point at Build, so LoadLevel("Main") rebuilds the same
        // objects.
        SceneManager.Register(0, "Main", Build);
        Host.Build(Build);
        GameObject old = GameObject.Find("SceneObject");

        old.GetComponent<ApplicationHelper>().LoadLevel("Main");
        // The load is deferred, so the old scene object still exists straight after the call.
        Assert.True(old);
        // Two steps give the load and the removal of the duplicate time to finish.
        Host.Step(0.1f);
        Host.Step(0.1f);

        // A destroyed engine object compares false, so this shows that the old scene object is
        // gone.
        Assert.False(old);
        Assert.NotNull(GameObject.Find("SceneObject"));
        Keeper[] keepers = Object.FindObjectsOfType<Keeper>();
        // Exactly one Keeper survives, and it is the original rather than the newly built copy.
        Assert.Single(keepers);
        Assert.Same(first, keepers[0]);
        // The duplicate's whole object is removed, not just its component.
        Assert.Single(Host.AllObjects(), g => g.name == "Keeper");
    }

    [Fact]
    public void HelperExtensionsSortFindSiblingsRepivotInPlaceAndDestroyChildren()
    {
        // The list is a root object, which the sibling lookup below relies on.
        RectTransform list = null;
        Host.Build(() => {
            list = Rect(Kit.Make("List", null));
            list.sizeDelta = new Vector2(300, 300);
            foreach (string n in new[] { "C", "A", "B" }) Kit.Make(n, list);
        });

        // An ordinal sort of C, A, B reorders the children to A, B, C.
        list.SortChildren((x, y) => string.CompareOrdinal(x.name, y.name));
        Assert.Equal("ABC", string.Concat(list.Cast<Transform>().Select(t => t.name)));

        Transform a = list.Find("A"), c = list.Find("C");
        UnityEngine.UI.Text onA = a.gameObject.AddComponent<UnityEngine.UI.Text>(), onC = c.gameObject.AddComponent<UnityEngine.UI.Text>();
        // Excluding itself, A's sibling search skips B, which has no Text, and finds C's.
        Assert.Same(onC, onA.GetComponentInSiblings<UnityEngine.UI.Text>(false));
        // Including itself, the search checks A first and returns A's own Text.
        Assert.Same(onA, onA.GetComponentInSiblings<UnityEngine.UI.Text>(true));
        Assert.Null(list.GetComponentInSiblings<UnityEngine.UI.Text>(true));   // a root object: no parent

        RectTransform b = (RectTransform)list.Find("B");
        b.anchorMin = b.anchorMax = new Vector2(0.5f, 0.5f);
        b.sizeDelta = new Vector2(100, 50);
        var before = new Vector3[4];
        var after = new Vector3[4];
        b.GetWorldCorners(before);
        // SetPivot moves the pivot and compensates the position, so the rect does not move on
        // screen.
        b.SetPivot(Vector2.zero);
        b.GetWorldCorners(after);
        Assert.Equal(Vector2.zero, b.pivot);
        // The four world corners must compare equal with ==, before and after.
        for (int i = 0; i < 4; i++) Assert.True(before[i] == after[i], "corner " + i + " moved: " + before[i] + " -> " + after[i]);

        // Child destruction is deferred, so all three children are still counted until a step
        // passes.
        list.DestroyChildObjects();
        Assert.Equal(3, list.childCount);
        Host.Step(0.1f);
        Assert.Equal(0, list.childCount);
    }

    [Fact]
    public void AssetReferencesCutTheirPathsAtTheResourceFoldersAndLoad()
    {
        // Both references get their paths by name, as an editor would store them.
        var options = new ResourceReference().Set("path", "Assets/Resources/AppOptions.json");
        var feed = new StreamingAssetReference().Set("path", "Assets/StreamingAssets/feeds/news.txt");

        // The name drops everything up to the Resources folder and the extension, leaving the load
        // name.
        Assert.Equal("AppOptions", options.ToString());
        Assert.IsType<AppOptions>(options.Load<AppOptions>());
        Assert.IsType<AppOptions>(options.LoadAsync(typeof(AppOptions)).asset);
        // A path outside a Resources folder has no load name, so Load returns null.
        Assert.Null(new ResourceReference().Set("path", "Assets/Art/Logo.png").Load());
        // Streaming asset names keep their subfolder and extension.
        Assert.Equal("feeds/news.txt", feed.ToString());
    }

    // ---- Job 30: the debug console ----

    static Touch[] Fingers(params (float x, float y)[] points)
    {
        // Each point becomes a just-began touch whose finger id is its index.
        return points.Select((p, i) => new Touch { fingerId = i, position = new Vector2(p.x, p.y), phase = TouchPhase.Began }).ToArray();
    }

    [Fact]
    public void DebugDisplayShowsTheLogAfterAFourFingerTouch()
    {
        // The display starts disabled, so the test enables it by hand before logging.
        DebugDisplay console = null;
        Host.Build(() => console = new GameObject("DebugDisplay").AddComponent<DebugDisplay>());
        Assert.False(console.enabled);
        console.enabled = true;
        Debug.Log("hello");

        // With no touch, the display draws nothing of the log.
        Host.Step(0.1f);
        Assert.DoesNotContain("hello", GUI.Recorded);
        // Four fingers close together do not open the log, even after two steps.
        Input.SetTouches(Fingers((500, 900), (520, 900), (540, 900), (560, 900)));
        Host.Step(0.1f);
        Host.Step(0.1f);
        Assert.DoesNotContain("hello", GUI.Recorded);

        // Four fingers each 50 px in from a corner of a 1080 by 1920 area open the log.
        Input.SetTouches(Fingers((50, 50), (1030, 50), (50, 1870), (1030, 1870)));
        Host.Step(0.1f);
        Assert.Contains("hello", GUI.Recorded);
        // The log is still drawn a step later.
        Host.Step(0.1f);
        Assert.Contains("hello", GUI.Recorded);
    }
}
