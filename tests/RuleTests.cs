/*
 * Checks the rules the app rests on mostly by calling members directly instead of clicking: the
 * local checklist store, catalogue line parsing, the in-memory pull list, the form validators,
 * error unpacking and cloud-call retry, checklist paging, RSS reading with news filtering, and
 * tween playback. Call and Get reach private members by walking the type's base classes. Forms and
 * panels are built with Kit inside Host.Build, their fields are filled by name with Set, and
 * Host.Step or Host.Run advance frames. Callback APIs are run with lambdas that capture the
 * result, so the checks right after a call rely on the callback having already fired.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Parse;
using SimpleJSON;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The rules the app's jobs rest on: the local checklists file, catalogue lines, the pull list, the
/// sign-up and login checks, error unpacking, paging, the news feeds and the tweens.
/// </summary>
public class RuleTests : AppTest
{
    /// <summary>
    /// DeclaredOnly limits each lookup to the class being visited, and Call and Get therefore visit
    /// the base classes themselves; reflection on a derived type does not return a base class's
    /// private members.
    /// </summary>
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    const string Marvel = "MARVEL COMICS";

    /// <summary>Calls an instance method (private ones of base classes included), rethrowing the method's own exception.</summary>
    static object Call(object target, string name, params object[] args)
    {
        // The first class up the chain that declares the name wins. If one class has several
        // overloads of the name, GetMethod throws AmbiguousMatchException.
        for (Type t = target.GetType(); t != null; t = t.BaseType) {
            if (!(t.GetMethod(name, Any) is MethodInfo m)) continue;
            // Invoke writes out and ref values back into args, which Validate relies on. The inner
            // exception is rethrown with its own stack trace, so tests see the method's real
            // exception type.
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
        // Reached only when no class in the chain declares the name.
        throw new MissingMethodException(target.GetType().Name, name);
    }

    static T Get<T>(object target, string field)
    {
        // Same base-class walk as Call, for fields; the cast throws when the field holds a value
        // of another type.
        for (Type t = target.GetType(); t != null; t = t.BaseType)
            if (t.GetField(field, Any) is FieldInfo f) return (T)f.GetValue(target);
        throw new MissingFieldException(target.GetType().Name, field);
    }

    // ---- ChecklistDB ----

    static ChecklistItem Comic(string publisher, string title, string year, int issue, bool owned) =>
        new ChecklistItem { Publisher = publisher, Title = title, Year = year, Issue = issue, Condition = "Mint", Owned = owned, Guid = Guid.NewGuid().ToString() };

    /// <summary>
    /// Each save's callback must report success.
    /// </summary>
    static void Save(params ChecklistItem[] items) { foreach (ChecklistItem i in items) ChecklistDB.SaveChecklistItem(i, (ok, e, saved) => Assert.True(ok)); }

    /// <summary>
    /// Formats each item as "Title Year #Issue", plus the condition unless it is Mint, e.g. "Hulk
    /// 2010 #1 Good". If the callback has not run, items is still null and Select throws.
    /// </summary>
    static string List(Action<ChecklistDB.ChecklistItemDelegate> query)
    {
        ChecklistItem[] items = null;
        query((ok, e, found) => items = found);
        return string.Join(", ", items.Select(i => i.Title + " " + i.Year + " #" + i.Issue + (i.Condition == "Mint" ? "" : " " + i.Condition)));
    }

    /// <summary>
    /// Starts at -1, so a callback that never ran shows as -1 rather than looking like an empty
    /// count of 0.
    /// </summary>
    static long Count(Action<ChecklistDB.ItemCountDelegate> query) { long n = -1; query((ok, e, c) => n = c); return n; }

    [Fact]
    public void ChecklistDbFiltersByPublisherAndOwnedSortsPagesAndCounts()
    {
        // On an empty store the count is 0 and the list is empty, and reading does not create the
        // file.
        Assert.Equal(0, Count(cb => ChecklistDB.GetChecklistCount(Marvel, true, cb)));
        Assert.Equal("", List(cb => ChecklistDB.GetAllChecklistItems(0, 10, true, Marvel, cb)));
        Assert.False(File.Exists(Application.persistentDataPath + "/insiderDB.txt"));

        // Seven entries: four owned and one unowned under one publisher, plus one owned and one
        // unowned under another.
        Save(Comic(Marvel, "X-Men", "1990", 2, true), Comic(Marvel, "X-Men", "1990", 5, true), Comic(Marvel, "X-Men", "2001", 1, true),
             Comic(Marvel, "Avengers", "1985", 3, true), Comic(Marvel, "Hulk", "2010", 1, false),
             Comic("DC COMICS", "Batman", "1989", 1, true), Comic("DC COMICS", "Aquaman", "2011", 4, false));
        // Per publisher, owned gives 4 and unowned gives 1.
        Assert.Equal((4L, 1L), (Count(cb => ChecklistDB.GetChecklistCount(Marvel, true, cb)), Count(cb => ChecklistDB.GetChecklistCount(Marvel, false, cb))));
        // Across all publishers, owned gives 4 + 1 = 5 and unowned gives 1 + 1 = 2.
        Assert.Equal((5L, 2L), (Count(cb => ChecklistDB.GetAllChecklistCount("ALL PUBLISHERS", true, cb)), Count(cb => ChecklistDB.GetAllChecklistCount("ALL PUBLISHERS", false, cb))));

        // Title ascending, then year and issue descending; skip/limit take a window of that order.
        Assert.Equal("Avengers 1985 #3, X-Men 2001 #1, X-Men 1990 #5, X-Men 1990 #2", List(cb => ChecklistDB.GetChecklistItems(0, 10, true, Marvel, cb)));
        // Skip 1 and limit 2 over the four sorted entries give the second and third.
        Assert.Equal("X-Men 2001 #1, X-Men 1990 #5", List(cb => ChecklistDB.GetChecklistItems(1, 2, true, Marvel, cb)));
        // Skip 3 leaves only the fourth entry, even though the limit is 2; skip 4 is past the end
        // and gives nothing.
        Assert.Equal("X-Men 1990 #2", List(cb => ChecklistDB.GetChecklistItems(3, 2, true, Marvel, cb)));
        Assert.Equal("", List(cb => ChecklistDB.GetChecklistItems(4, 2, true, Marvel, cb)));
        // All publishers' owned entries, paged as GetAllChecklistCount counts them.
        Assert.Equal("Batman 1989 #1, X-Men 2001 #1", List(cb => ChecklistDB.GetAllChecklistItems(1, 2, true, "ALL PUBLISHERS", cb)));
        // The all-publishers wish list: every unowned entry, grouped by publisher.
        Assert.Equal("Aquaman 2011 #4, Hulk 2010 #1", List(cb => ChecklistDB.GetAllWishlistItems(0, 10, "ALL PUBLISHERS", cb)));
    }

    [Fact]
    public void ChecklistDbFileKeepsOneEntryPerGuidThroughSaveEditConvertAndDelete()
    {
        // Saving, editing, converting and deleting all key on the Guid, so each step changes the
        // one entry in place.
        ChecklistItem hulk = Comic(Marvel, "Hulk", "2010", 1, false);
        Save(hulk);
        hulk.Condition = "Good";
        Save(hulk);                                                 // same Guid: replaces the entry
        Assert.Equal("Hulk 2010 #1 Good", List(cb => ChecklistDB.GetAllChecklistItems(0, 10, false, Marvel, cb)));

        hulk.Title = "Hulk Smash";
        ChecklistDB.EditChecklistItem(hulk, (ok, e) => Assert.True(ok));
        Assert.Equal("Hulk Smash 2010 #1 Good", List(cb => ChecklistDB.GetAllChecklistItems(0, 10, false, Marvel, cb)));

        // Converting turns the unowned entry into an owned one: the unowned count drops to 0 and
        // the owned list shows it.
        ChecklistDB.ConvertChecklistItem(hulk, (ok, e) => Assert.True(ok));
        Assert.Equal(0, Count(cb => ChecklistDB.GetChecklistCount(Marvel, false, cb)));
        Assert.Equal("Hulk Smash 2010 #1 Good", List(cb => ChecklistDB.GetAllChecklistItems(0, 10, true, Marvel, cb)));

        // Deleting an entry that was never saved still reports success and leaves the count at 1.
        ChecklistDB.DeleteChecklistItem(Comic(Marvel, "Nobody", "2000", 1, true), (ok, e) => Assert.True(ok));
        Assert.Equal(1, Count(cb => ChecklistDB.GetChecklistCount(Marvel, true, cb)));
        ChecklistDB.DeleteChecklistItem(hulk, (ok, e) => Assert.True(ok));
        Assert.Equal(0, Count(cb => ChecklistDB.GetChecklistCount(Marvel, true, cb)));
    }

    // ---- DiamondItem ----

    static DiamondItem Catalogue(params (string column, string value)[] values) =>
        DiamondItem.CreateItem(string.Join("\t", DiamondItem.Columns.Select(c => values.FirstOrDefault(v => v.column == c).value ?? "")));

    [Fact]
    public void CatalogueLinesParseColumnsDatesAndSearchFieldsAndUpdateAnotherItem()
    {
        // Catalogue fills each column from the given pairs in DiamondItem.Columns order, blank
        // where no pair names it, and joins them with tabs into one catalogue line.
        DiamondItem item = Catalogue(("diamondNo", "JAN250001"), ("mainDesc", "X-Men"), ("publisher", Marvel), ("artist", "Jim Lee"),
                                     ("shipDate", "01/08/2025"), ("prntDate", "07/00/2015"), ("focDate", "TBD"));
        // The search fields are lower-case copies of the title and the publisher.
        Assert.Equal(("JAN250001", "x-men", "marvel comics"), (item.DiamondNo, item.SearchableTitle, item.SearchablePublisher));
        Assert.Equal((new DateTime(2025, 1, 8), new DateTime(2015, 7, 1)), (item.ShipDate, item.PrintDate));   // month/day/year; day 00 is the 1st
        Assert.Null(item["focDate"]);                               // not a date: cleared
        // An empty line yields an item with no diamondNo.
        Assert.False(DiamondItem.CreateItem("").TryGetValue("diamondNo", out string none));

        // A newer line replaces every column and the search fields; a partial item only what it holds.
        item.UpdateFromOther(Catalogue(("diamondNo", "JAN250001"), ("mainDesc", "Uncanny X-Men"), ("publisher", "Marvel"), ("shipDate", "02/12/2025")));
        // The full update also clears artist to "", because the newer line leaves that column
        // blank.
        Assert.Equal(("uncanny x-men", "marvel"), (item.SearchableTitle, item.SearchablePublisher));
        Assert.Equal((new DateTime(2025, 2, 12), ""), (item.ShipDate, item["artist"]));
        // An item holding only a title changes the title and keeps the publisher; a null update is
        // ignored without throwing.
        item.UpdateFromOther(new DiamondItem { MainDesc = "Astonishing X-Men" });
        item.UpdateFromOther(null);
        Assert.Equal(("astonishing x-men", "Marvel"), (item.SearchableTitle, item.Publisher));
    }

    // ---- PullList ----

    static DiamondItem Diamond(string no) { return new DiamondItem { DiamondNo = no }; }

    [Fact]
    public void PullListKeepsNewItemsPendingUntilSavedAndHoldsEachOnce()
    {
        var saved = new[] { new PullListItem { DiamondItem = Diamond("A"), Quantity = 1 } };
        var list = new PullList(saved, new[] { new PickupItem() });
        // A list built only from saved items is not dirty, and ContainsItem finds the saved items.
        Assert.Equal((false, true), (list.IsDirty, list.ContainsItem(Diamond("A"))));

        list.AddItem(Diamond("B"), 2, true);
        list.AddItem(Diamond("C"), 1, false);
        // B is only pending: ContainsItemForAdd finds it, ContainsItem does not.
        Assert.Equal((true, true, false), (list.IsDirty, list.ContainsItemForAdd(Diamond("B")), list.ContainsItem(Diamond("B"))));

        list.RemoveItem("A");                   // saved items are not removed from here
        list.RemoveItem(Diamond("C"));
        Assert.Equal(new[] { "B" }, list.ItemsToAdd.Select(i => i.DiamondItem.DiamondNo));

        // Saving moves B from pending to saved and keeps its quantity 2 and recurring flag.
        list.SaveItem("B");
        list.SaveItem("B");                     // already saved: not added twice
        list.SaveItem(Diamond("Z"));            // never pending: nothing happens
        Assert.False(list.IsDirty);
        // Saved items keep their order, with B appended after A.
        Assert.Equal(new[] { "A", "B" }, list.PullListItems.Select(i => i.DiamondItem.DiamondNo));
        Assert.Equal((2, true), (list.PullListItems[1].Quantity, list.PullListItems[1].Recurring));
        Assert.Equal((1, 1), (list.PickupItems.Length, saved.Length));
    }

    // ---- sign-up and login input checks ----

    /// <summary>A form under Root/Container with an input field for each name, built as the scene load does.</summary>
    static T Form<T>(params string[] inputs) where T : Component
    {
        // Builds Root, then Container, then the form, and puts one input under the form per name,
        // assigned by name to the form's field.
        T form = null;
        Host.Build(() => {
            form = Kit.Make<T>(typeof(T).Name, Kit.Make("Container", Kit.Make("Root", null).transform).transform);
            foreach (string name in inputs) form.Set(name, Kit.Input(name, form.transform));
        });
        return form;
    }

    /// <summary>
    /// Sets the text of the form's private input field with that name.
    /// </summary>
    static void Type(Component form, string field, string text) { Get<InputField>(form, field).text = text; }

    /// <summary>Runs the form's ValidateInput: "" when the input passes, else its message.</summary>
    static string Validate(Component form)
    {
        // A one-slot array for ValidateInput's out message; Invoke writes the message back into
        // args[0].
        var args = new object[] { null };
        return (bool)Call(form, "ValidateInput", args) ? "" : (string)args[0];
    }

    [Theory]
    [InlineData("ann@shop.example", true)]
    [InlineData("ann.shop.example", false)]   // no @
    [InlineData("@shop.example", false)]      // nothing before the @
    [InlineData("ann@.example", false)]       // nothing between the @ and the dot
    [InlineData("ann@shop.", false)]          // nothing after the dot
    [InlineData("a@b", false)]                // too short, no dot
    public void EveryFormAppliesTheSameEmailRule(string email, bool valid)
    {
        // All three forms must agree on every address.
        foreach (Component form in new Component[] { Form<SettingsSignUpCreate>("emailInput"), Form<SettingsSignUpQuestion>("emailInput", "customerIdInput"), Form<SettingsNotSubscribedLogin>("emailInput") }) {
            Type(form, "emailInput", email);
            Assert.True(valid == (bool)Call(form, "ValidateEmail"), form.GetType().Name + " on " + email);
        }
    }

    [Fact]
    public void SignUpChecksEachFieldInFormOrder()
    {
        var form = Form<SettingsSignUpCreate>("nameInput", "emailInput", "passwordInput", "confirmPasswordInput", "addressInput", "cityInput",
            "postalCodeInputLeft", "postalCodeInputRight", "phoneInputLeft", "phoneInputMiddle", "phoneInputRight");
        // With every field empty, the name check fails first.
        Assert.Equal("Name is invalid.", Validate(form));
        foreach (var (f, v) in new[] { ("nameInput", "Ann Reader"), ("emailInput", "ann@shop.example"), ("passwordInput", "pw"), ("confirmPasswordInput", "pw"),
                                      ("addressInput", "1 Main St"), ("cityInput", "Halifax"), ("postalCodeInputLeft", "B3H"), ("postalCodeInputRight", "4R2"),
                                      ("phoneInputLeft", "902"), ("phoneInputMiddle", "555"), ("phoneInputRight", "0100") })
            Type(form, f, v);
        // Every field filled with a valid value passes.
        Assert.Equal("", Validate(form));

        // Each broken field alone gives its message; the field is put back after.
        foreach (var (field, text, error) in new[] { ("confirmPasswordInput", "pw2", "Passwords do not match."), ("cityInput", "", "City is invalid."),
                 ("postalCodeInputLeft", "33H", "Postal Code is invalid."), ("postalCodeInputRight", "4R", "Postal Code is invalid."),
                 ("phoneInputRight", "01x0", "Phone Number is invalid."), ("phoneInputMiddle", "55", "Phone Number is invalid.") }) {
            // Each case restores its field afterwards, so only one field is broken at a time.
            string before = Get<InputField>(form, field).text;
            Type(form, field, text);
            Assert.Equal(error, Validate(form));
            Type(form, field, before);
        }
        Type(form, "emailInput", "nope");             // earlier fields are reported first
        Type(form, "phoneInputLeft", "");
        Assert.Equal("Email is invalid.", Validate(form));
    }

    [Fact]
    public void CustomerIdPasswordAndLoginChecksRejectBadInputWithTheirMessages()
    {
        // Login reports through the ErrorWindow beside its container.
        SettingsNotSubscribedLogin login = Form<SettingsNotSubscribedLogin>("emailInput", "passwordInput");
        // The window goes under Root, the container's parent, and starts inactive.
        ErrorWindow window = null;
        Host.Build(() => {
            window = Kit.Make<ErrorWindow>("ErrorWindow", login.transform.parent.parent);
            window.Set("titleText", Kit.Label("ErrorTitle", window.transform)).Set("messageText", Kit.Label("ErrorMessage", window.transform)).gameObject.Off();
        });
        Type(login, "emailInput", "ann.shop");
        login.LogIn();
        // An invalid email opens the window with that message.
        Assert.True(window.Active);
        Assert.Equal("Please enter a valid\nemail address.", Get<Text>(window, "messageText").text);
        Type(login, "emailInput", "ann@shop.example");
        login.LogIn();
        Assert.Equal("Please enter your password.", Get<Text>(window, "messageText").text);

        var question = Form<SettingsSignUpQuestion>("emailInput", "passwordInput", "confirmPasswordInput", "customerIdInput");
        Type(question, "emailInput", "ann@shop.example");
        // The email is valid here, so the empty passwords alone fail: empty passwords do not pass
        // as matching.
        Assert.Equal("Passwords do not match.", Validate(question));  // both empty
        Type(question, "passwordInput", "pw");
        Type(question, "confirmPasswordInput", "px");
        Assert.Equal("Passwords do not match.", Validate(question));
        Type(question, "confirmPasswordInput", "pw");
        // A customer id of digits only, not all zero, passes ("007" does); empty, all-zero,
        // non-digit and negative ids fail.
        foreach (var (id, ok) in new[] { ("007", true), ("", false), ("000", false), ("12a", false), ("-5", false) }) {
            Type(question, "customerIdInput", id);
            Assert.Equal(ok ? "" : "Customer ID is not valid.", Validate(question));
        }
    }

    // ---- ParseErrorResponse and CloudCallAsync ----

    static ParseErrorResponse Error(ParseException.ErrorCode code, string message) =>
        new ParseErrorResponse(new Dictionary<string, object> { { "success", false }, { "code", (int)code }, { "message", message } });

    [Fact]
    public void ErrorResponseUnpacksScriptErrorsAndKeepsOtherMessages()
    {
        // A script failure whose message is JSON with a code and a message is unpacked: the inner
        // code and text replace the outer ones.
        ParseErrorResponse unpacked = Error(ParseException.ErrorCode.ScriptFailed, "{\"code\":208,\"message\":\"Customer ID is already linked\"}");
        Assert.Equal((ParseException.ErrorCode.AccountAlreadyLinked, "Customer ID is already linked"), (unpacked.ErrorCode, unpacked.ErrorMessage));
        // A script failure with plain text keeps its code and message.
        ParseErrorResponse plain = Error(ParseException.ErrorCode.ScriptFailed, "Invalid function");
        Assert.Equal((ParseException.ErrorCode.ScriptFailed, "Invalid function"), (plain.ErrorCode, plain.ErrorMessage));
        // Text that is not JSON, and JSON without a code, are kept unchanged.
        foreach (string text in new[] { "Unexpected token } in JSON at position 12", "Bad value [x]", "{\"error\":\"Timed out\"}" }) {
            ParseErrorResponse kept = Error(ParseException.ErrorCode.ScriptFailed, text);
            Assert.Equal((ParseException.ErrorCode.ScriptFailed, text), (kept.ErrorCode, kept.ErrorMessage));
        }
        // Only script failures are unpacked; here the response keeps its own code as an int even
        // though its message holds one.
        Assert.Equal(100, Error(ParseException.ErrorCode.ConnectionFailed, "{\"code\":101,\"message\":\"x\"}").IntErrorCode);
        // The empty response gives -1 and an empty message.
        Assert.Equal((-1, ""), (ParseErrorResponse.Empty.IntErrorCode, ParseErrorResponse.Empty.ErrorMessage));
    }

    [Fact]
    public void CloudCallsPassScriptErrorsOnAndShowTheOfflinePanelUntilARetrySucceeds()
    {
        StartApp();
        Dictionary<string, object> r = null;
        int calls = 0;
        // A script error from the backend reaches the callback unchanged: the outer code, with the
        // inner JSON code in the message, and no offline panel.
        App.Parse.StartCoroutine(App.Parse.Impl.CloudCallAsync("Login", new Dictionary<string, object> { { "username", "nobody" }, { "password", "x" } }, x => r = x));
        Host.Run(0.1f);
        Assert.Equal((false, 141, 101), ((bool)r["success"], Convert.ToInt32(r["code"]), JSON.Parse((string)r["message"])["code"].AsInt));
        Assert.False(App.UI.OfflinePanel.Active);

        // Offline, the callback runs once with a connection failure, and the offline panel opens.
        Network.Online = false;
        App.Parse.StartCoroutine(App.Parse.Impl.CloudCallAsync("GetNorlariaContentItems", new Dictionary<string, object>(), x => { r = x; calls++; }));
        Host.Run(0.1f);
        Assert.Equal((1, false, ParseException.ErrorCode.ConnectionFailed), (calls, (bool)r["success"], new ParseErrorResponse(r).ErrorCode));
        Assert.True(App.UI.OfflinePanel.Active);

        Network.Online = true;
        // Retry repeats the last cloud call, so the same callback runs a second time, now with
        // results, and the panel closes.
        App.UI.OfflinePanel.GetComponent<OfflinePanel>().RetryLastCloudCall();
        Host.Run(0.1f);
        Assert.Equal((2, true, false), (calls, r.ContainsKey("results"), App.UI.OfflinePanel.Active));
    }

    // ---- paging ----

    static ChecklistCollectionPanel CollectionPanel(int perPage)
    {
        // The panel gets perPage as its page size, a row prefab with four labels, a scroll view
        // with a grid and the page controls.
        ChecklistCollectionPanel panel = null;
        Host.Build(() => {
            panel = Kit.Make<ChecklistCollectionPanel>("Collection", null);
            Transform t = panel.transform;
            ChecklistPrefabItem row = Kit.Make<ChecklistPrefabItem>("Row", null);
            foreach (string f in new[] { "titleText", "publisherText", "yearText", "conditionText" }) row.Set(f, Kit.Label(f, row.transform));
            ScrollRect scroll = Kit.Scroll("Scroll", t, out GridLayoutGroup grid);
            scroll.viewport = (RectTransform)Kit.Make("Viewport", scroll.transform).transform;
            panel.Set("maxItemsToPull", perPage).Set("checklistItemPrefab", Kit.Prefab(row.gameObject)).Set("grid", grid).Set("scrollView", scroll)
                .Set("filterTitleText", Kit.Label("Filter", t)).Set("loadingWidget", Kit.Make("Loading", t, typeof(Image)))
                .Set("nothingToDisplayWidget", Kit.Make("Nothing", t).Off()).Set("pageCountText", Kit.Label("Pages", t))
                .Set("addPanel", Kit.Make("Add", t, typeof(ChecklistAddPanel)).Off().GetComponent<ChecklistAddPanel>());
            // The paging buttons have no click handler; the test calls the panel's methods
            // directly.
            foreach (string b in new[] { "firstButton", "previousButton", "nextButton", "lastButton" }) panel.Set(b, Kit.Button(b, t, null));
        });
        return panel;
    }

    static ChecklistPrefabItem[] Rows(ChecklistPanel panel) { return Get<GridLayoutGroup>(panel, "grid").GetComponentsInChildren<ChecklistPrefabItem>(); }

    /// <summary>The page text, the rows' titles and " >>" when the last button is on, once the frame's destroys are done.</summary>
    static string Page(ChecklistPanel panel)
    {
        Host.Step(0);
        return Get<Text>(panel, "pageCountText").text + " " + string.Join(",", Rows(panel).Select(r => r.Item.Title))
            + (Get<Button>(panel, "lastButton").interactable ? " >>" : "");
    }

    [Fact]
    public void ChecklistPagesCountAndFindTheLastPageForNoneExactAndOneOver()
    {
        // Five items under one publisher and four under another, two per page.
        Save(Enumerable.Range(1, 5).Select(i => Comic(Marvel, "M" + i, "2000", 1, true)).ToArray());
        Save(Enumerable.Range(1, 4).Select(i => Comic("DC COMICS", "D" + i, "2000", 1, true)).ToArray());
        ChecklistCollectionPanel panel = CollectionPanel(2);

        panel.OnTabActivated();                                 // MARVEL COMICS, the default: 5 items
        // Five items at two per page give 3 pages (rounded up); the last button is on.
        Assert.Equal("1/3 M1,M2 >>", Page(panel));
        panel.GetLastItems();
        // The last page holds 5 - 2 * 2 = 1 item.
        Assert.Equal("3/3 M5", Page(panel));

        panel.SetSearchString("DC COMICS");                     // 4 items, an exact multiple
        // Four items at two per page give exactly 2 pages, and the last page is full rather than
        // an empty third.
        Assert.Equal("1/2 D1,D2 >>", Page(panel));
        panel.GetLastItems();
        Assert.Equal("2/2 D3,D4", Page(panel));

        panel.SetSearchString("IMAGE COMICS");                  // none
        // No items give "0/0", no rows and the nothing-to-display widget.
        Assert.Equal("0/0 ", Page(panel));
        Assert.True(Get<GameObject>(panel, "nothingToDisplayWidget").activeSelf);
    }

    // ---- news ----

    static readonly DateTime Now = DateTime.Now;

    static string Rss(string items) =>
        "<rss version=\"2.0\" xmlns:media=\"http://search.yahoo.com/mrss/\" xmlns:content=\"http://purl.org/rss/1.0/modules/content/\"><channel>"
        + "<title>Comic News</title><link>http://news.example/</link><description>All the news</description>" + items + "</channel></rss>";

    /// <summary>
    /// The pubDate is written in invariant culture, so day and month names are English, with a
    /// +0000 offset. A null daysAgo leaves pubDate out.
    /// </summary>
    static string Story(string title, string link, double? daysAgo, string extra = "") =>
        "<item><title>" + title + "</title><link>" + link + "</link>" + extra + (daysAgo == null ? "" : "<pubDate>"
        + Now.AddDays(-daysAgo.Value).ToString("ddd, dd MMM yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + " +0000</pubDate>") + "</item>";

    /// <summary>The path of a feed file in the test's folder, written when there is text for it.</summary>
    string Feed(string name, string xml = null)
    {
        string path = Path.Combine(Dir, name);
        if (xml != null) File.WriteAllText(path, xml);
        return path;
    }

    [Fact]
    public void RssReaderReadsItemsAndMarksUnreadableFeedsAsException()
    {
        // The first story has an HTML description and an image in its encoded content; the second
        // has plain text and a media:content image.
        var reader = new rssreader(Feed("feed.xml", Rss(
            Story("First", "http://news.example/1", 1, "<description><![CDATA[<p> Lead para </p><p>More</p>]]></description>"
                + "<content:encoded><![CDATA[<p><img src=\"https://cbr.imgix.net/a.jpg?auto=format\" /></p>]]></content:encoded>")
            + Story("Second", "http://news.example/2", 2, "<description>Plain words</description><media:content url=\"http://img.example/b.jpg\" />"))));
        Assert.Equal(("Comic News", 2), (reader.rowNews.title, reader.rowNews.item.Count));
        rssreader.items first = reader.rowNews.item[0], second = reader.rowNews.item[1];
        // The description becomes the first paragraph's trimmed text, and the image URL loses
        // everything after its '?'.
        Assert.Equal(("First", "Lead para", "https://cbr.imgix.net/a.jpg?"), (first.title, first.description, first.mediaContent));
        Assert.Equal(("Plain words", "http://img.example/b.jpg"), (second.description, second.mediaContent));
        // pubDate keeps the feed's own string; only its date part is compared.
        Assert.StartsWith(Now.AddDays(-2).ToString("ddd, dd MMM yyyy", System.Globalization.CultureInfo.InvariantCulture), second.pubDate);

        // An Atom feed, a cut-off file, a channel without a link and a file that does not exist
        // must all read as the "Exception" title with a null item list.
        foreach (string bad in new[] { Feed("atom.xml", "<feed><title>x</title></feed>"), Feed("broken.xml", "<rss><channel>"),
                                       Feed("nolink.xml", "<rss><channel><title>x</title><description>d</description></channel></rss>"), Feed("missing.xml") }) {
            var r = new rssreader(bad);
            Assert.Equal(("Exception", null), (r.rowNews.title, r.rowNews.item));
        }
    }

    [Fact]
    public void NewsKeepsTheLastSevenDaysAndOneStoryPerTitle()
    {
        NewsPanel panel = null;
        Host.Build(() => {
            panel = Kit.Make<NewsPanel>("News", null);
            panel.contentGrid = Kit.Make("Grid", panel.transform);
            panel.InterstitialPanel = Kit.Make<StaticPanel>("Interstitial", panel.transform);
        });
        // Feed one mixes kept, stale, undated, oddly dated and duplicate titles; the unreachable
        // feed's file is never written; feed two has a newer Alpha and a stale Delta.
        panel.urlFeeds = new[] {
            Feed("one.xml", Rss(Story("Alpha", "one/alpha", 1) + Story("Old", "one/old", 8) + Story("Beta", "one/beta", 2)
                                + Story("Gamma", "one/gamma", 1) + Story("Undated", "one/undated", null)
                                + Story("Odd", "one/odd", null, "<pubDate>sometime during the last week</pubDate>")
                                + Story("Weekly", "one/weekly", 1) + Story("Weekly", "one/weekly-old", 8))),
            Feed("unreachable.xml"),
            Feed("two.xml", Rss(Story("Alpha", "two/alpha", 0.1) + Story("Delta", "two/delta", 9))) };
        // The list is set by hand because Start is not run.
        panel.Set("feedItems", new List<rssreader.items>());     // as Start leaves it

        // The feeds are read and filtered before the routine's last frame (sorting and showing); run it up to there.
        IEnumerator routine = panel.GetAllFeeds();
        // With three feeds this takes 4 steps, and each must return true; the routine's sorting
        // and showing frame is never reached.
        for (int i = 0; i <= panel.urlFeeds.Length; i++) Assert.True(routine.MoveNext());

        // The newer Alpha and the recent Weekly stay; stale, undated and unreadable stories are dropped.
        Assert.Equal(new[] { "one/beta", "one/gamma", "one/weekly", "two/alpha" }, Get<List<rssreader.items>>(panel, "feedItems").Select(s => s.link).OrderBy(l => l));
    }

    // ---- tweens ----

    [Fact]
    public void TweensPlayOnceLoopAndPingPongThenStopAtTheirEnds()
    {
        // Indexed by each style's enum value; each slot counts its tween's finished events.
        var finished = new int[3];
        var tweens = new List<RectTweenPosition>();
        Host.Build(() => {
            GameObject canvas = Kit.Make("Canvas", null);
            foreach (var (style, loops) in new[] { (TweenBase.TweenStyle.Once, 0), (TweenBase.TweenStyle.Loop, 2), (TweenBase.TweenStyle.PingPong, 1) }) {
                RectTweenPosition tween = Kit.Make<RectTweenPosition>(style.ToString(), canvas.transform);
                (tween.style, tween.loopCount, tween.to) = (style, loops, new Vector2(100, 0));
                tween.animationCurve = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));   // linear
                tween.onFinishedEvent.AddListener(() => finished[(int)style]++);
                tweens.Add(tween);
            }
        });
        // Each tween's x value, rounded, joined in the order Once, Loop, PingPong.
        Func<string> x = () => string.Join(" ", tweens.Select(t => Math.Round(t.Value.x)));
        Action<int> frames = n => { for (int i = 0; i < n; i++) Host.Step(0.3f); };

        // A zero-length first frame starts every tween at 0.
        Host.Step(0);
        Assert.Equal("0 0 0", x());
        frames(2);                                   // 0.6 s
        // 60 after 0.6 s, with the linear curve, points to one cycle of one second from 0 to 100.
        Assert.Equal("60 60 60", x());
        frames(2);                                   // 1.2 s: once ends, loop wraps, ping-pong turns back
        // At 1.2 s, once is clamped at 100, loop has wrapped to 0.2 of a cycle (20), and ping-pong
        // is heading back at 0.8 (80).
        Assert.Equal("100 20 80", x());
        Assert.False(tweens[0].enabled);
        Assert.Equal(new[] { 1, 0, 0 }, finished);   // the loop reports only its last cycle
        frames(2);                                   // 1.8 s
        // At 1.8 s, loop is at 0.8 of its second cycle (80), and ping-pong is back at 0.2 (20).
        Assert.Equal("100 80 20", x());
        frames(4);                                   // 2.1 s: the second loop and the ping-pong cycle end; then nothing moves
        Assert.Equal(new[] { 1, 1, 1 }, finished);
        Assert.True(tweens.All(t => !t.enabled));
        Assert.Equal("100 100 0", x());              // each stopped at its end

        tweens[0].PlayReverse();                     // once, backwards: ends at 'from' and reports it, a toggle on the way keeping it
        tweens[1].PlayReverse();                     // loop, backwards: wraps below 0 and stops at 0 after two cycles
        frames(1);
        tweens[0].Toggle();
        frames(8);
        // Once reported again at 'from', and loop reported its second run's end; ping-pong did not
        // run again.
        Assert.Equal(new[] { 2, 2, 1 }, finished);
        Assert.Equal("0 0 0", x());
    }
}
