using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the app's main scene in code, as Unity would load it from the scene file: the canvas
/// with every panel, the prefabs the panels instantiate, ParseBehaviour, Store and EventSystem.
/// </summary>
public static partial class Scene
{
    /// <summary>The root of the UI, 1080 x 1920 like the phone's screen.</summary>
    public static Transform Canvas;
    public static HeaderPanel Header;
    public static NewsPanel NewsPanel;
    public static FullscreenDropdown Dropdown;

    static partial void BuildNews();
    static partial void BuildPullList();
    static partial void BuildChecklists();
    static partial void BuildSettings();

    public static void Build()
    {
        new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
        var events = new GameObject("EventSystem", typeof(EventSystem));
        events.AddComponent<AdjustDragByResolution>().Set("heightFrac", 0.01f);

        // ParseBehaviour lives across scene loads; a second copy destroys itself on a reload.
        var parseObject = new GameObject("ParseBehaviour");
        parseObject.AddComponent<HardCoreSingleton>().Set("singletonTypeName", typeof(ParseBehaviour).AssemblyQualifiedName);
        GameObject live = Kit.Prefab(new GameObject("ParseInitializeBehaviour (Live)"));
        parseObject.AddComponent<ParseBehaviour>().Set("livePrefab", live).Set("internalPrefab", live).Set("stagingPrefab", live);
        new GameObject("Store", typeof(Store));

        GameObject canvas = Kit.Make("Canvas", null, typeof(Canvas));
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        Canvas = canvas.transform;
        BuildHeader();

        BuildNews();
        BuildPullList();
        BuildChecklists();
        BuildSettings();
        BuildMainMenu();
        BuildDialogs();

        canvas.AddComponent<UI>().Set("headerPanel", Header).Set("fullscreenDropdown", Dropdown);

        var back = new GameObject("AndroidBackButton").AddComponent<AndroidBackButton>();
        var onBack = new UnityEngine.Events.UnityEvent();
        onBack.AddListener(() => App.UI.MainMenuPanel.OnClose());
        back.Set("onBackButton", onBack);

        // The debug console starts switched off; this stands in for the way a tester turns it on.
        DebugDisplay debug = new GameObject("DebugDisplay").AddComponent<DebugDisplay>();
        Kit.Button("DebugDisplayEnableButton", Canvas, () => debug.enabled = true);
    }

    static void BuildHeader()
    {
        GameObject header = Kit.Make("Header", Canvas);
        Header = header.AddComponent<HeaderPanel>();
        GameObject borders = Kit.Make("HeaderBorders", header.transform);
        Kit.Make<Image>("HeaderBorderBottom", borders.transform);
        Button collider = Kit.Button("HeaderAlphaCollider", Canvas, () => Header.TryOpenMainMenu());
        collider.gameObject.Off();
        Header.Set("headerTitle", Kit.Label("HeaderTitle", header.transform))
            .Set("bgImage", Kit.Make<Image>("HeaderBackground", header.transform))
            .Set("logoImage", Kit.Raw("HeaderLogo", header.transform))
            .Set("borders", borders)
            .Set("alphaCollider", collider.gameObject);
        Kit.Button("HeaderMenuButton", header.transform, Header.TryOpenMainMenu);
        Kit.Button("HeaderSettingsButton", header.transform, Header.TryOpenSettingsMenu);
    }

    static T MainPanel<T>(string objectName, string panelName, string displayName, Color color) where T : MoveableMainPanel
    {
        T panel = Kit.Make<T>(objectName, Canvas);
        panel.Set("panelName", panelName).Set("displayName", displayName).Set("backgroundColor", color).Set("colorLogo", Kit.Blank);
        return panel;
    }

    static void BuildMainMenu()
    {
        MainMenuPanel menu = MainPanel<MainMenuPanel>("MainMenu", "MainMenu", "Menu", Color.white);
        menu.Set("changeHeaderTitle", false);
        GameObject pickup = Kit.Make("MenuPickupIndicator", menu.transform);
        Kit.Label("MenuPickupCount", pickup.transform);
        pickup.Off();
        menu.Set("pickupIndicator", pickup);
        MenuEntry<MainMenuButton>("MenuNewThisWeek", menu, "NewThisWeek");
        MenuEntry<MainMenuButton>("MenuNews", menu, "News");
        MenuEntry<MainMenuButton>("MenuTrending", menu, "Trending");
        MenuEntry<MainMenuPullListButton>("MenuPullList", menu, "MyPullList");
        MenuEntry<MainMenuButton>("MenuChecklists", menu, "Checklists");
    }

    static void MenuEntry<T>(string name, MainMenuPanel menu, string target) where T : MainMenuButton
    {
        Button button = Kit.Button(name, menu.transform, null, target);
        T entry = button.gameObject.AddComponent<T>();
        entry.Set("targetName", target);
        button.onClick.AddListener(entry.OnClick);
    }

    static StaticPanel Dialog<T>(string name) where T : Component
    {
        GameObject go = Kit.Make(name, Canvas);
        if (!typeof(StaticPanel).IsAssignableFrom(typeof(T))) go.AddComponent<StaticPanel>();
        go.AddComponent<T>();
        StaticPanel panel = go.GetComponent<StaticPanel>();
        panel.Set("panelName", name);
        return panel;
    }

    static void BuildDialogs()
    {
        StaticPanel loading = Dialog<StaticPanel>("Loading");
        loading.gameObject.AddComponent<Image>();
        loading.gameObject.AddComponent<TriviaTimer>().description = Kit.Label("LoadingTrivia", loading.transform);

        StaticPanel offlinePanel = Dialog<OfflinePanel>("OfflinePanel");
        OfflinePanel offline = offlinePanel.GetComponent<OfflinePanel>();
        offline.newsPanel = NewsPanel;
        Kit.Label("OfflineMessage", offlinePanel.transform, "No connection");
        Kit.Button("OfflineRetryButton", offlinePanel.transform, offline.RetryLastCloudCall, "Retry");
        Kit.Button("OfflineRestartButton", offlinePanel.transform, offline.RestartApp, "Restart");

        StaticPanel renew = Dialog<RenewPanel>("RenewPanel");
        Kit.Button("RenewCloseButton", renew.transform, () => renew.SetActive(false), "Close");

        StaticPanel restartPanel = Dialog<RestartAppPanel>("RestartAppPanel");
        Kit.Label("RestartAppMessage", restartPanel.transform, "Your subscription has expired.");
        Kit.Button("RestartAppButton", restartPanel.transform, restartPanel.GetComponent<RestartAppPanel>().RestartApp, "Restart");

        StaticPanel notSubscribed = Dialog<NotSubscribedDialog>("NotSubscribedDialog");
        NotSubscribedDialog dialog = notSubscribed.GetComponent<NotSubscribedDialog>();
        Kit.Label("NotSubscribedMessage", notSubscribed.transform, "A subscription is needed for the pull list.");
        Kit.Button("NotSubscribedSettingsButton", notSubscribed.transform, () => {
            dialog.GoToSettingsSubscription();
            notSubscribed.SetActive(false);
        }, "Subscribe");
        Kit.Button("NotSubscribedCloseButton", notSubscribed.transform, () => notSubscribed.SetActive(false), "Close");
    }
}
