/*
 * Builds small canvases from the app's panel components and checks the panel system: the UI
 * registry and its default panel, a slide-out transition that hides the panel afterwards, tab
 * switching with activation listeners, and whether an instantiated list row points at its own
 * children. Each scene is built in Host.Build; time then advances with Host.Run or Host.Step
 * before the assertions.
 */
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>The app's panel plumbing on the engine stand-in, in small scenes of the app's components.</summary>
public class EngineTests : AppTest
{
    /// <summary>
    /// Each panel's lookup name is its object name, and its title is the name plus " title", which
    /// the header test reads back.
    /// </summary>
    static T Panel<T>(string name, Transform parent) where T : MoveableMainPanel
    {
        return Kit.Make<T>(name, parent).Set("panelName", name).Set("displayName", name + " title");
    }

    [Fact]
    public void UiRegistersPanelsAndShowsOnlyTheDefaultOneWithItsTitle()
    {
        Text title = null;
        Host.Build(() => {
            GameObject canvas = Kit.Make("Canvas", null);
            GameObject header = Kit.Make("Header", canvas.transform);
            title = Kit.Label("Title", header.transform);
            // The header gets every part it holds, with the title label kept for the assertion.
            HeaderPanel hp = header.AddComponent<HeaderPanel>().Set("headerTitle", title)
                .Set("bgImage", Kit.Make<Image>("Bg", header.transform)).Set("logoImage", Kit.Raw("Logo", header.transform))
                .Set("borders", Kit.Make("Borders", header.transform)).Set("alphaCollider", Kit.Make("Alpha", header.transform));
            Panel<NewThisWeekPanel>("NewThisWeek", canvas.transform);
            Panel<MainMenuPanel>("MainMenu", canvas.transform);
            // The loading panel is a StaticPanel and is given only a name.
            Kit.Make<StaticPanel>("Loading", canvas.transform).Set("panelName", "Loading");
            // The UI component is added last, after the header and all three panels exist.
            canvas.AddComponent<UI>().Set("headerPanel", hp);
        });

        // Panels are looked up by panelName and keep their own type.
        Assert.True(App.UI["NewThisWeek"] is NewThisWeekPanel);
        // NewThisWeek is the one panel shown at start, while the menu and loading panels stay
        // hidden.
        Assert.True(((AbstractPanel)App.UI["NewThisWeek"]).Active);
        Assert.False(App.UI.MainMenuIsActive);
        Assert.False(App.UI.LoadingPanelIsActive);
        // The header shows the active panel's display name.
        Assert.Equal("NewThisWeek title", title.text);
        Assert.Equal("NewThisWeek", App.UI.CurrentPanel);
    }

    [Fact]
    public void TransitionSlidesThePanelAndDeactivateDelayedHidesItAfterTheDuration()
    {
        PanelTab tab = null;
        Host.Build(() => {
            GameObject canvas = Kit.Make("Canvas", null);
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(1080, 1920);
            tab = Kit.Make<PanelTab>("Tab", canvas.transform);
        });
        var rt = (RectTransform)tab.transform;

        // TransitionOutToLeft moves the tab one canvas width left, to -1080, over 0.5 s.
        tab.TransitionOutToLeft(0.5f);
        // Halfway through, the tab is between its ends and still active.
        Host.Run(0.25f);
        Assert.InRange(rt.anchoredPosition.x, -1079f, -1f);
        Assert.True(tab.Active);
        // At 0.55 s the move has ended exactly one canvas width left.
        Host.Run(0.3f);
        Assert.Equal(-1080f, rt.anchoredPosition.x, 1);
        // Deactivation comes after the move has ended, not at its start.
        Host.Run(0.1f);
        Assert.False(tab.Active);
    }

    /// <summary>
    /// Counts the activation callbacks its tab makes to it.
    /// </summary>
    class Listener : MonoBehaviour, ITabActivateListener
    {
        public int Calls;
        public void OnTabActivated() { Calls++; }
    }

    [Fact]
    public void TabSwitchSlidesTabsAndCallsTheNewTabsListeners()
    {
        MoveablePanelWithTabs panel = null;
        PanelTab first = null, second = null;
        Host.Build(() => {
            GameObject canvas = Kit.Make("Canvas", null);
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(1080, 1920);
            panel = Kit.Make<MoveablePanelWithTabs>("Tabs", canvas.transform);
            first = Kit.Make<PanelTab>("First", panel.transform);
            second = Kit.Make<PanelTab>("Second", panel.transform);
            second.gameObject.AddComponent<Listener>();
            panel.Set("tabs", new[] { first, second });
        });
        // One step lets the panel and its tabs start before tabs are switched.
        Host.Step(0.1f);

        // Activating the first tab with 0 duration sets the start state at once.
        panel.ActivateTab(first, 0f);
        // The second tab slides in over 0.5 s, well within the 1 s run that follows.
        panel.ActivateTab(second, 0.5f);
        Host.Run(1f);

        // Only the newly activated tab's listener is called, and only once.
        Assert.Equal(1, second.GetComponent<Listener>().Calls);
        Assert.True(second.Active);
        Assert.False(first.Active);
        // The active tab ends centred at x = 0.
        Assert.Equal(0f, ((RectTransform)second.transform).anchoredPosition.x, 1);
    }

    [Fact]
    public void InstantiatedRowKeepsItsOwnChildReferences()
    {
        GameObject prefab = null;
        Host.Build(() => {
            prefab = Kit.Make("Row", null);
            ChecklistPrefabItem row = prefab.AddComponent<ChecklistPrefabItem>();
            foreach (string f in new[] { "titleText", "publisherText", "yearText", "conditionText" })
                row.Set(f, Kit.Label(f, prefab.transform));
            // The buttons are wired to the prefab's own row methods before cloning.
            row.Set("deleteButton", Kit.Button("Delete", prefab.transform, row.Remove)).Set("moveButton", Kit.Button("Move", prefab.transform, row.MoveToCollection));
            Kit.Prefab(prefab);
        });

        // Instantiating must repoint the clone's fields to the clone's own children.
        GameObject clone = Object.Instantiate(prefab);
        var item = new ChecklistItem { Title = "saga", Publisher = "IMAGE", Year = "2012", Condition = "Mint", Issue = 1 };
        // Filling the clone's row writes only to the clone's labels.
        clone.GetComponent<ChecklistPrefabItem>().SetInfo(item, true);

        Assert.Equal("IMAGE", clone.transform.Find("publisherText").GetComponent<Text>().text);
        // The prefab's label keeps its empty text, showing the clone did not write through to it.
        Assert.Equal("", prefab.transform.Find("publisherText").GetComponent<Text>().text);
        Button delete = clone.transform.Find("Delete").GetComponent<Button>();
        // The clone has its own Delete button, not the prefab's.
        Assert.NotSame(prefab.transform.Find("Delete").GetComponent<Button>(), delete);
    }
}
