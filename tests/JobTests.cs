/*
 * Runs the app's start-up, navigation and system flows through the full scene. Each test drives it
 * with text commands passed to Do, such as "click Name", "swipe left" or "network on". Each test
 * starts the app with StartApp and then checks visible objects, header text and App state. Quit
 * followed by StartApp acts as a relaunch, which shows that the account survives it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The start, navigation and system jobs, typed into the example's scene.</summary>
public class JobTests : AppTest
{
    /// <summary>
    /// True when GameObject.Find locates an object by that name.
    /// </summary>
    static bool Shown(string name) { return GameObject.Find(name) != null; }

    [Fact]
    public void StartCreatesTheDeviceAccountThenLogsItIn()
    {
        StartApp();
        // The account's username is the device's unique identifier.
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, App.UserInfo.User.Username);
        Assert.Equal("New This Week", Text("HeaderTitle"));
        Assert.False(App.UI.LoadingPanelIsActive);

        // Quit and StartApp again must log the same account back in rather than create a new one.
        string userId = App.UserInfo.User.ObjectId;
        Quit();
        StartApp();
        Assert.Equal(userId, App.UserInfo.User.ObjectId);
        Assert.False(App.UI.LoadingPanelIsActive);
    }

    [Fact]
    public void MenuOpensScreensAndSettingsReturnsToThePreviousScreen()
    {
        StartApp();
        Do("click HeaderMenuButton");
        Assert.True(App.UI.MainMenuIsActive);
        // Choosing a menu entry closes the menu and replaces the shown panel.
        Do("click MenuChecklists");
        Assert.False(App.UI.MainMenuIsActive);
        Assert.True(Shown("Checklists"));
        Assert.False(Shown("Panel_NewThisWeek"));
        Assert.Equal("Checklists", App.UI.CurrentPanel);

        // A left swipe closes the open menu and hides the header's alpha collider.
        Do("click HeaderMenuButton", "swipe left");
        Assert.False(App.UI.MainMenuIsActive);
        Assert.False(Shown("HeaderAlphaCollider"));

        Do("click HeaderSettingsButton");
        Assert.True(App.UI.SettingsIsActive);
        // Clicking the settings button again closes settings and returns to the panel that was
        // open before.
        Do("click HeaderSettingsButton");
        Assert.False(App.UI.SettingsIsActive);
        Assert.Equal("Checklists", App.UI.CurrentPanel);
        Assert.True(Shown("Checklists"));

        Do("click HeaderMenuButton", "click HeaderSettingsButton");   // from the open menu the screen slides out too
        Assert.True(App.UI.SettingsIsActive);
        // A negative x means the checklists panel has slid off to the left.
        Assert.True(((RectTransform)GameObject.Find("Checklists").transform).anchoredPosition.x < 0);
    }

    [Fact]
    public void BackKeyClosesTheMenu()
    {
        StartApp();
        Do("click HeaderMenuButton", "key Escape");
        Assert.False(App.UI.MainMenuIsActive);
    }

    [Fact]
    public void OfflineCallShowsThePanelAndRetryRepeatsIt()
    {
        // The network is off before start-up, so the first call fails and the user stays null.
        UnityEngine.StandIn.Network.Online = false;
        StartApp();
        Assert.True(Shown("OfflinePanel"));
        Assert.Null(App.UserInfo);

        // Retry repeats the failed call and, now online, creates the account.
        Do("network on", "click OfflineRetryButton");
        Assert.False(Shown("OfflinePanel"));
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, App.UserInfo.User.Username);
    }

    [Fact]
    public void RestartReloadsTheSceneAndKeepsOneParseBehaviour()
    {
        StartApp();
        GameObject canvas = GameObject.Find("Canvas");
        // The restart panel is opened directly rather than through the menu.
        App.UI.RestartAppPanel.SetActive(true);
        Do("click RestartAppButton");
        // The old canvas is destroyed, and a destroyed object compares false.
        Assert.False(canvas);
        Assert.True(GameObject.Find("Canvas"));
        // Exactly one ParseBehaviour remains after the reload.
        Assert.Single(Object.FindObjectsOfType<ParseBehaviour>());
        Assert.Equal("New This Week", Text("HeaderTitle"));
    }

    [Fact]
    public void LoadingTriviaChangesEveryThreeSeconds()
    {
        StartApp();
        App.UI.LoadingPanel.SetActive(true);
        // One step sets the first trivia line before it is read.
        Host.Step(0.1f);
        string first = Text("LoadingTrivia");
        // At 2.6 s the line is unchanged; by 3.6 s it has changed.
        Host.Run(2.5f);
        Assert.Equal(first, Text("LoadingTrivia"));
        Host.Run(1f);
        Assert.NotEqual(first, Text("LoadingTrivia"));
    }
}
