using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 3, 4 and 10-14: the pull list through the example's scene and typed commands.</summary>
public class PullListJobTests : AppTest
{
    /// <summary>
    /// Used for ship dates and the active subscription's end date, so seeded items count as
    /// upcoming and the subscription as current. It is computed once, from today's date, when the
    /// class is first used.
    /// </summary>
    static readonly DateTime Later = DateTime.Today.AddDays(40);
    /// <summary>
    /// Opening of a backend pointer object; callers append the class name, then the objectId and
    /// two closing braces, e.g. Pointer + "CustomerInfo\",\"objectId\":\"c42\"}" points at customer
    /// c42.
    /// </summary>
    const string Pointer = "{\"__type\":\"Pointer\",\"className\":\"";

    /// <summary>
    /// A new start of the app on this device (same folders) whose account is already on the backend:
    /// the device id's user with the app's default password, cached as the login, pointing at
    /// customer c42 (shop customer 42 when linked, 0 otherwise; subscription ending in 40 days or
    /// yesterday). The classes given are added to the database.
    /// </summary>
    void StartAs(bool subscribed, bool linked, params string[] classes)
    {
        // The resets come before seeding because one test may call StartAs several times, and
        // nothing from the earlier start may carry over.
        Host.Reset();
        Parse.StandIn.ParseServer.Reload();
        ((Dictionary<Type, MonoBehaviour>)typeof(HardCoreSingleton).GetField("sSingleton", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        // Both are nulled so the new start has to load the user and the pull list again.
        App.UserInfo = null;
        App.PullList = null;
        // Reads the private default password, so the seeded user's hash matches whatever the app
        // logs in with.
        string password = (string)typeof(ParseBehaviour).GetField("DefaultPassword", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        string device = SystemInfo.deviceUniqueIdentifier;
        // With the device id cached as the user name, the app logs in as that user rather than
        // signing up.
        PlayerPrefs.SetString("CachedUserName", device);
        // The hash is the upper-case hex of SHA-256 over the UTF-8 password bytes, as
        // Convert.ToHexString produces it; customerInfo points at c42.
        string user = "{\"objectId\":\"u1\",\"username\":\"" + device + "\",\"_hashed_password\":\"" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password)))
            + "\",\"customerInfo\":" + Pointer + "CustomerInfo\",\"objectId\":\"c42\"}}";
        // A customerId of 0 stands for an unlinked account; the end date of yesterday makes the
        // subscription expired.
        string customer = "{\"objectId\":\"c42\",\"customerId\":" + (linked ? 42 : 0) + ",\"name\":\"Ann Reader\",\"verified\":true,\"subscriptionSku\":\"" + Scene.MonthlySku
            + "\",\"subscriptionEndDate\":" + Date(subscribed ? Later : DateTime.Today.AddDays(-1)) + "}";
        // The user and customer classes always come first, followed by any extra classes the
        // caller passes.
        Seed(new[] { Class("_User", user), Class("CustomerInfo", customer) }.Concat(classes).ToArray());
        StartApp();
    }

    /// <summary>A catalogue item shipping in 40 days (objectId = diamondNo); a series when seriesCode is not "0".</summary>
    static string Comic(string no, string title, string publisher = "MARVEL COMICS", string category = "1", string series = "0")
    {
        // objectId and diamondNo are both the given number, so Entry can point at it; stockNo
        // drops the first three characters, e.g. "JAN250001" gives "STK250001". issueSeqNo is "1"
        // for a single issue and "0" for a series.
        return "{\"objectId\":\"" + no + "\",\"diamondNo\":\"" + no + "\",\"stockNo\":\"STK" + no.Substring(3) + "\",\"publisher\":\"" + publisher + "\",\"mainDesc\":\"" + title
            + "\",\"fullTitle\":\"" + title + "\",\"category\":\"" + category + "\",\"issueNo\":\"1\",\"variantDesc\":\"\",\"seriesCode\":\"" + series
            + "\",\"issueSeqNo\":\"" + (series == "0" ? "1" : "0") + "\",\"shipDate\":" + Date(Later) + "}";
    }

    /// <summary>A PullListItem or PickupItem of customer c42 for that catalogue item.</summary>
    static string Entry(string id, string no, int quantity)
    {
        // The pointer's objectId is the catalogue number, which matches Comic's objectId. Entries
        // are never recurring, and each one belongs to user u1 and customer c42.
        return "{\"objectId\":\"" + id + "\",\"user\":" + Pointer + "_User\",\"objectId\":\"u1\"},\"customerInfo\":" + Pointer + "CustomerInfo\",\"objectId\":\"c42\"},\"diamondItem\":"
            + Pointer + "DiamondItem\",\"objectId\":\"" + no + "\"},\"quantity\":" + quantity + ",\"recurring\":false}";
    }

    static bool Shown(string name) { return GameObject.Find(name) != null; }

    /// <summary>The shown objects of that name (rows), in screen order.</summary>
    static List<GameObject> Rows(string name) { return Host.AllObjects().Where(g => g.name == name && g.activeInHierarchy).ToList(); }

    /// <summary>
    /// One title per shown row in screen order; the entry is null where the row's title child is
    /// hidden.
    /// </summary>
    static List<string> Titles(string row, string title) { return Rows(row).Select(r => In(r, title)).ToList(); }

    /// <summary>The text of the row's shown child of that name, or null when it is hidden.</summary>
    static string In(GameObject row, string child) { return row.GetComponentsInChildren<Text>().Where(t => t.name == child).Select(t => t.text).FirstOrDefault(); }

    /// <summary>The 1-based number of the shown row with that title, for "click NAME N".</summary>
    static int RowOf(string row, string titleName, string title)
    {
        // IndexOf gives -1 when the title is missing, so n is 0 and the assert fails. The first
        // row gives 1, matching the 1-based numbers of indexed clicks.
        int n = Titles(row, titleName).IndexOf(title) + 1;
        Assert.True(n > 0, "no row " + title);
        return n;
    }

    /// <summary>
    /// Converts the 1-based row number back into a 0-based index into the same shown-row list.
    /// </summary>
    static GameObject OrderRow(string title) { return Rows("OrderItem(Clone)")[RowOf("OrderItem(Clone)", "OrderItemTitle", title) - 1]; }

    /// <summary>Whether the browse row's add button is enabled; a disabled row is also dimmed.</summary>
    static bool CanAdd(string title)
    {
        GameObject row = Rows("BrowseItem(Clone)")[RowOf("BrowseItem(Clone)", "BrowseItemTitle", title) - 1];
        bool enabled = row.GetComponentsInChildren<Button>().Single(b => b.name == "BrowseItemAddButton").interactable;
        // Every CanAdd call also checks the dimming: alpha 1 when the add button is enabled, 0.25
        // when it is disabled.
        Assert.Equal(enabled ? 1f : 0.25f, row.GetComponent<Image>().color.a);
        return enabled;
    }

    /// <summary>Browse tab: taps the row's add button, then the commands (e.g. the add panel's).</summary>
    static void Add(string title, params string[] commands)
    {
        // Builds e.g. "click BrowseItemAddButton 3" when the title is on the third shown row.
        Do("click BrowseItemAddButton " + RowOf("BrowseItem(Clone)", "BrowseItemTitle", title));
        Do(commands);
    }

    /// <summary>Linked and subscribed, with these items on sale: opens the pull list's browse tab (filter panel closed).</summary>
    void Browse(params string[] items)
    {
        StartAs(true, true, Class("DiamondItem", items));
        // The browse tab opens with its filter panel shown (the paging test checks this), so the
        // panel is closed before the rows are used.
        Do("click HeaderMenuButton", "click MenuPullList", "click PullListBrowseTabButton", "click BrowseFilterCloseButton");
    }

    /// <summary>
    /// SAGA has a series code, so its add button opens the series panel; the other two open the
    /// single-issue panel.
    /// </summary>
    static readonly string[] ThreeComics = { Comic("JAN250001", "X-MEN"), Comic("JAN250002", "SAGA", series: "77"), Comic("JAN250003", "BATMAN") };

    [Fact]
    public void MenuEntryAsksForASubscriptionThenALinkedAccount()
    {
        // Unsubscribed and unlinked: the menu entry shows the not-subscribed dialog in place of
        // the pull list.
        StartAs(false, false);
        Do("click HeaderMenuButton", "click MenuPullList");
        Assert.True(Shown("NotSubscribedDialog"));
        Assert.False(Shown("MyPullList"));
        Do("click NotSubscribedSettingsButton");
        Assert.False(Shown("NotSubscribedDialog") || Shown("MainMenu"));
        Assert.Equal("Settings", Text("HeaderTitle"));
        Assert.True(Shown("SettingsSubscriptionTab") && Shown("NotSubscribedWidget"));
        Do("click HeaderSettingsButton");
        Assert.Equal("New This Week", Text("HeaderTitle"));
        Assert.False(App.UI.SettingsIsActive);
        Assert.True(Shown("Panel_NewThisWeek"));

        // Subscribed but not linked: the menu entry goes straight to the settings sign-up widget,
        // with no dialog.
        StartAs(true, false);
        Do("click HeaderMenuButton", "click MenuPullList");
        Assert.False(Shown("NotSubscribedDialog") || Shown("MyPullList") || Shown("MainMenu") || Shown("HeaderAlphaCollider"));
        Assert.Equal("Settings", Text("HeaderTitle"));
        Assert.True(Shown("SettingsSubscriptionTab") && Shown("SignUpWidget"));

        // Subscribed and linked: the menu entry opens the pull list on its orders tab.
        StartAs(true, true);
        Do("click HeaderMenuButton", "click MenuPullList");
        Assert.False(Shown("NotSubscribedDialog") || Shown("SettingsPanel") || Shown("MainMenu"));
        Assert.Equal("My Pull List", Text("HeaderTitle"));
        Assert.True(Shown("PullListOrders"));
    }

    [Fact]
    public void LeavingWithUnsavedAddsAsksToSaveFirst()
    {
        Browse(ThreeComics);
        // One unsaved add is enough to make leaving through the menu ask first.
        Add("X-MEN #1", "click AddSingleAddButton");
        Do("click HeaderMenuButton");
        Assert.True(Shown("UnsavedItemsDialog"));
        Assert.False(Shown("MainMenu"));

        // After the save button, the user stays on the orders tab, with neither the menu nor the
        // browse tab shown, and the row still carries its UNSAVED label.
        Do("click UnsavedSaveButton");
        Assert.False(Shown("UnsavedItemsDialog") || Shown("MainMenu") || Shown("PullListBrowse"));
        Assert.Equal("UNSAVED", In(OrderRow("X-MEN #1"), "OrderItemUnsaved"));

        // Choosing not to save lets the menu open.
        Do("click HeaderMenuButton", "click UnsavedDontSaveButton");
        Assert.False(Shown("UnsavedItemsDialog"));
        Assert.True(Shown("MenuPullList"));
    }

    [Fact]
    public void BrowseListsUpcomingItemsByPublisherOrCategoryInPages()
    {
        // Twenty-one items on one filter make two pages: rows 01 to 20 on page 1 and 21 alone on
        // page 2.
        var items = Enumerable.Range(1, 21).Select(i => Comic("JAN2501" + i.ToString("00"), "MARVEL " + i.ToString("00"))).ToList();
        items.Add(Comic("JAN250201", "DC ONE", "DC COMICS"));
        items.Add(Comic("JAN250301", "ART BOOK", "TITAN BOOKS", "3"));
        // A saved pull-list entry for MARVEL 01 is what disables its add button.
        StartAs(true, true, Class("DiamondItem", items.ToArray()), Class("PullListItem", Entry("p1", "JAN250101", 1)));
        Do("click HeaderMenuButton", "click MenuPullList", "click PullListBrowseTabButton");
        Assert.True(Shown("BrowseFilterPanel"));
        Assert.Equal("MARVEL COMICS", Text("BrowseFilterTitle"));
        Assert.Equal("1/2", Text("BrowsePageCount"));
        Assert.Equal(Enumerable.Range(1, 20).Select(i => "MARVEL " + i.ToString("00") + " #1"), Titles("BrowseItem(Clone)", "BrowseItemTitle"));
        Assert.False(CanAdd("MARVEL 01 #1"));
        Assert.True(CanAdd("MARVEL 02 #1"));
        Assert.True(Find<Button>("BrowseNextButton").interactable && Find<Button>("BrowseLastButton").interactable);
        Assert.False(Find<Button>("BrowsePreviousButton").interactable);

        Do("click BrowseFilterCloseButton", "click BrowseNextButton");
        Assert.False(Shown("BrowseFilterPanel") || Shown("BrowseLoading"));
        Assert.Equal("2/2", Text("BrowsePageCount"));
        Assert.Equal(new[] { "MARVEL 21 #1" }, Titles("BrowseItem(Clone)", "BrowseItemTitle"));
        Assert.False(Find<Button>("BrowseNextButton").interactable);
        Assert.True(Find<Button>("BrowseFirstButton").interactable);

        // Each filter button replaces the list and resets the page count. The BOOKS filter shows
        // the item with category "3" even though its publisher differs.
        Do("click BrowseFilterButton", "click FilterDCButton");
        Assert.Equal(("DC COMICS", "1/1"), (Text("BrowseFilterTitle"), Text("BrowsePageCount")));
        Assert.Equal(new[] { "DC ONE #1" }, Titles("BrowseItem(Clone)", "BrowseItemTitle"));
        Do("click BrowseFilterButton", "click FilterBooksButton");
        Assert.Equal("BOOKS", Text("BrowseFilterTitle"));
        Assert.Equal(new[] { "ART BOOK #1" }, Titles("BrowseItem(Clone)", "BrowseItemTitle"));
        // A filter with no items shows "0/0", the nothing-to-display widget and no rows.
        Do("click BrowseFilterButton", "click FilterIDWButton");
        Assert.Equal(("IDW PUBLISHING", "0/0"), (Text("BrowseFilterTitle"), Text("BrowsePageCount")));
        Assert.True(Shown("BrowseNothingToDisplay"));
        Assert.Empty(Rows("BrowseItem(Clone)"));
    }

    [Fact]
    public void AddingASingleIssueOrASeriesMakesUnsavedRows()
    {
        Browse(ThreeComics);
        Add("X-MEN #1");
        Assert.True(Shown("AddSingle") && !Shown("AddSeries"));
        Assert.Equal(("X-MEN #1", "1"), (Text("AddSingleTitle"), Text("AddSingleQuantity")));
        // Starting from 1: two pluses and one minus leave 2.
        Do("click AddSinglePlusButton", "click AddSinglePlusButton", "click AddSingleMinusButton");
        Assert.Equal("2", Text("AddSingleQuantity"));
        Do("click AddSingleAddButton");
        Assert.False(Shown("BrowseAddPanel"));
        // A pending add disables its row's add button, and the unsaved count goes up by one.
        Assert.False(CanAdd("X-MEN #1"));
        Assert.Equal("1", Text("BrowseUnsavedCount"));

        Add("SAGA #1");
        Assert.True(Shown("AddSeries") && !Shown("AddSingle"));
        Do("click AddSeriesAllIssuesToggle");
        Assert.True(Find<Toggle>("AddSeriesAllIssuesToggle").isOn);
        Do("click AddSeriesAddButton");
        Assert.False(CanAdd("SAGA #1"));
        Assert.True(CanAdd("BATMAN #1"));
        Assert.Equal("2", Text("BrowseUnsavedCount"));
        // Switching to another filter and back reloads the page; the pending items must still be
        // disabled after the reload.
        Do("click BrowseFilterButton", "click FilterDCButton", "click BrowseFilterButton", "click FilterMarvelButton");
        Assert.False(CanAdd("X-MEN #1") || CanAdd("SAGA #1"));   // still pending when the page loads again

        Do("click PullListOrdersTabButton");
        Assert.Equal("2", Text("OrdersTabUnsavedCount"));
        Assert.Equal(("2", "UNSAVED"), (In(OrderRow("X-MEN #1"), "OrderItemQuantity"), In(OrderRow("X-MEN #1"), "OrderItemUnsaved")));
        Assert.Equal(("RECURRING SERIES", "UNSAVED"), (In(OrderRow("SAGA"), "OrderItemQuantityLabel"), In(OrderRow("SAGA"), "OrderItemUnsaved")));
        // ItemsToAdd keeps the order the items were added in: X-MEN as a single issue, then SAGA
        // as recurring.
        Assert.Equal(new[] { false, true }, App.PullList.ItemsToAdd.Select(i => i.Recurring));
    }

    [Fact]
    public void SavingPlacesOrdersUnlessTheSubscriptionHasExpired()
    {
        Browse(ThreeComics);
        Add("X-MEN #1", "click AddSingleAddButton");
        Add("BATMAN #1", "click AddSingleAddButton");
        Do("click PullListOrdersTabButton");
        // Saves just the X-MEN row through its own indexed save button; BATMAN stays unsaved.
        Do("click OrderItemSaveButton " + RowOf("OrderItem(Clone)", "OrderItemTitle", "X-MEN #1"));
        Assert.True(Shown("SaveItemDialog"));
        Do("click SaveItemYesButton");
        Assert.False(Shown("SaveItemDialog"));
        Assert.Equal(("ORDER PLACED", null), (In(OrderRow("X-MEN #1"), "OrderItemPlaced"), In(OrderRow("X-MEN #1"), "OrderItemUnsaved")));
        Assert.Equal("UNSAVED", In(OrderRow("BATMAN #1"), "OrderItemUnsaved"));
        Assert.Equal("1", Text("OrdersTabUnsavedCount"));

        // Offline, Save all shows the offline panel; Retry saves.
        Do("network off", "click OrdersSaveAllButton", "click SaveItemsYesButton");
        // The offline panel takes over: the confirm dialog and the loading panel are both gone.
        Assert.True(Shown("OfflinePanel"));
        Assert.False(Shown("SaveItemsDialog") || App.UI.LoadingPanelIsActive);
        Do("network on", "click OfflineRetryButton");
        Assert.False(Shown("OfflinePanel") || Shown("OrdersTabUnsavedBadge"));
        Assert.Equal("ORDER PLACED", In(OrderRow("BATMAN #1"), "OrderItemPlaced"));
        // Reads the backend directly to confirm that both saves reached it. Host.Run lets the
        // asynchronous callback fire, and the titles are sorted so the backend's order does not
        // matter.
        PullListItem[] saved = null;
        App.Parse.GetPullList((ok, e, items, pickups) => saved = items);
        Host.Run(0.2f);
        Assert.Equal(new[] { "BATMAN", "X-MEN" }, saved.Select(i => i.DiamondItem.MainDesc).OrderBy(t => t));

        Do("click PullListBrowseTabButton");
        Add("SAGA #1", "click AddSeriesAddButton");
        // Expires the subscription on the backend. The next save then shows the restart panel and
        // leaves SAGA unsaved.
        App.Parse.UpdateSubscription(Scene.MonthlySku, DateTime.Today.AddDays(-1), (ok, e, end, sku) => Assert.True(ok));
        Host.Run(0.2f);
        Do("click BrowseSaveButton", "click SaveItemsYesButton");
        Assert.True(Shown("RestartAppPanel"));
        Do("click PullListOrdersTabButton");
        Assert.Equal("UNSAVED", In(OrderRow("SAGA #1"), "OrderItemUnsaved"));
    }

    [Fact]
    public void RemovingUnsavedRowsEnablesTheirAddButtonsAgain()
    {
        Browse(ThreeComics);
        Add("X-MEN #1", "click AddSingleAddButton");
        Add("BATMAN #1", "click AddSingleAddButton");
        Do("click PullListOrdersTabButton");
        // Removing a pending row drops it from the orders list and frees its browse row's add
        // button.
        Do("click OrderItemRemoveButton " + RowOf("OrderItem(Clone)", "OrderItemTitle", "X-MEN #1"));
        Assert.True(Shown("RemoveItemDialog"));
        Do("click RemoveItemYesButton");
        Assert.Equal(new[] { "BATMAN #1" }, Titles("OrderItem(Clone)", "OrderItemTitle"));
        Assert.Equal("1", Text("OrdersTabUnsavedCount"));
        Do("click PullListBrowseTabButton");
        Assert.True(CanAdd("X-MEN #1"));
        Assert.False(CanAdd("BATMAN #1"));

        // Remove all clears every pending row, and both unsaved badges disappear.
        Do("click PullListOrdersTabButton", "click OrdersRemoveAllButton");
        Assert.True(Shown("RemoveItemsDialog"));
        Do("click RemoveItemsYesButton");
        Assert.Empty(Rows("OrderItem(Clone)"));
        Assert.False(Shown("RemoveItemsDialog") || Shown("OrdersTabUnsavedBadge"));
        Do("click PullListBrowseTabButton");
        Assert.True(CanAdd("BATMAN #1"));
        Assert.False(Shown("BrowseUnsavedBadge"));
    }

    [Fact]
    public void OrdersAndPickupTabsShowTheSavedListAndPickups()
    {
        // Seeds one saved pull-list entry (X-MEN, quantity 2) and two pickups.
        StartAs(true, true, Class("DiamondItem", ThreeComics), Class("PullListItem", Entry("p1", "JAN250001", 2)),
            Class("PickupItem", Entry("k1", "JAN250002", 1), Entry("k2", "JAN250003", 1)));
        Do("click HeaderMenuButton");
        // The menu's pickup count is the number of pickup entries, 2.
        Assert.Equal("2", Text("MenuPickupCount"));
        Do("click MenuPullList");
        Assert.Equal(new[] { "X-MEN #1" }, Titles("OrderItem(Clone)", "OrderItemTitle"));
        Assert.Equal(("2", "ORDER PLACED", null), (In(OrderRow("X-MEN #1"), "OrderItemQuantity"), In(OrderRow("X-MEN #1"), "OrderItemPlaced"), In(OrderRow("X-MEN #1"), "OrderItemUnsaved")));
        Assert.False(Shown("OrdersTabUnsavedBadge"));
        Assert.Equal("2", Text("PickupTabCount"));

        Do("click PullListPickupTabButton");
        // Sorted, since the pickup order is not part of the rule.
        Assert.Equal(new[] { "BATMAN #1", "SAGA #1" }, Titles("PickupItem(Clone)", "PickupItemTitle").OrderBy(t => t));
        Assert.False(Shown("PickupNothing"));
    }
}
