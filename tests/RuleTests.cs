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

/// <summary>The rules the app's jobs rest on: local checklists, catalogue lines, pull list, input checks, errors, paging, news, tweens.</summary>
public class RuleTests : AppTest
{
    // ---- helpers ----

    /// <summary>Calls an instance method (private ones of base classes included); the method's own exception is rethrown.</summary>
    static object Call(object target, string name, params object[] args)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType) {
            MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (m == null) continue;
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
        throw new MissingMethodException(target.GetType().Name, name);
    }

    static T Get<T>(object target, string field)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType) {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null) return (T)f.GetValue(target);
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    static ChecklistItem Comic(string publisher, string title, string year, int issue, bool owned)
    {
        return new ChecklistItem { Publisher = publisher, Title = title, Year = year, Issue = issue, Condition = "Mint", Owned = owned, Guid = Guid.NewGuid().ToString() };
    }

    static void Save(params ChecklistItem[] items) { foreach (ChecklistItem i in items) ChecklistDB.SaveChecklistItem(i, (ok, e, saved) => Assert.True(ok)); }

    static string List(Action<ChecklistDB.ChecklistItemDelegate> query)
    {
        ChecklistItem[] items = null;
        query((ok, e, found) => items = found);
        return string.Join(", ", items.Select(i => i.Title + " " + i.Year + " #" + i.Issue));
    }

    static long Count(Action<ChecklistDB.ItemCountDelegate> query)
    {
        long n = -1;
        query((ok, e, c) => n = c);
        return n;
    }

    static InputField Field(Component form, string name)
    {
        InputField f = Kit.Input(name, form.transform);
        form.Set(name, f);
        return f;
    }

    /// <summary>A form with an input field for each name, built as the scene load does.</summary>
    static T Form<T>(params string[] inputs) where T : Component
    {
        T form = null;
        Host.Build(() => {
            form = Kit.Make<T>(typeof(T).Name, Kit.Make("Container", Kit.Make("Root", null).transform).transform);
            foreach (string name in inputs) Field(form, name);
        });
        return form;
    }

    static void Type(Component form, string field, string text) { Get<InputField>(form, field).text = text; }

    /// <summary>Runs the form's ValidateInput; "" when the input passes, else its message.</summary>
    static string Validate(Component form)
    {
        var args = new object[] { null };
        return (bool)Call(form, "ValidateInput", args) ? "" : (string)args[0];
    }

    static readonly DateTime Now = DateTime.Now;

    static string Rss(string items) =>
        "<rss version=\"2.0\" xmlns:media=\"http://search.yahoo.com/mrss/\" xmlns:content=\"http://purl.org/rss/1.0/modules/content/\">"
        + "<channel><title>Comic News</title><link>http://news.example/</link><description>All the news</description>" + items + "</channel></rss>";

    static string Story(string title, string link, double? daysAgo, string extra = "")
    {
        string date = daysAgo == null ? "" : "<pubDate>" + Now.AddDays(-daysAgo.Value).ToString("ddd, dd MMM yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + " +0000</pubDate>";
        return "<item><title>" + title + "</title><link>" + link + "</link>" + date + extra + "</item>";
    }

    string FeedFile(string name, string xml)
    {
        string path = Path.Combine(Dir, name);
        File.WriteAllText(path, xml);
        return path;
    }

    // ---- ChecklistDB ----

    [Fact]
    public void ChecklistDbFiltersByPublisherAndOwnedSortsPagesAndCounts()
    {
        string file = Application.persistentDataPath + "/insiderDB.txt";
        Assert.Equal(0, Count(cb => ChecklistDB.GetChecklistCount("MARVEL COMICS", true, cb)));
        Assert.Equal("", List(cb => ChecklistDB.GetAllChecklistItems(0, 10, true, "MARVEL COMICS", cb)));
        Assert.False(File.Exists(file));

        Save(Comic("MARVEL COMICS", "X-Men", "1990", 2, true), Comic("MARVEL COMICS", "X-Men", "1990", 5, true),
             Comic("MARVEL COMICS", "X-Men", "2001", 1, true), Comic("MARVEL COMICS", "Avengers", "1985", 3, true),
             Comic("MARVEL COMICS", "Hulk", "2010", 1, false), Comic("DC COMICS", "Batman", "1989", 1, true),
             Comic("DC COMICS", "Aquaman", "2011", 4, false));

        Assert.Equal(4, Count(cb => ChecklistDB.GetChecklistCount("MARVEL COMICS", true, cb)));
        Assert.Equal(1, Count(cb => ChecklistDB.GetChecklistCount("MARVEL COMICS", false, cb)));
        Assert.Equal(5, Count(cb => ChecklistDB.GetAllChecklistCount("ALL PUBLISHERS", true, cb)));
        Assert.Equal(2, Count(cb => ChecklistDB.GetAllChecklistCount("ALL PUBLISHERS", false, cb)));

        // Title ascending, then year and issue descending; skip/limit window over that order.
        Assert.Equal("Avengers 1985 #3, X-Men 2001 #1, X-Men 1990 #5, X-Men 1990 #2", List(cb => ChecklistDB.GetAllChecklistItems(0, 10, true, "MARVEL COMICS", cb)));
        Assert.Equal("X-Men 2001 #1, X-Men 1990 #5", List(cb => ChecklistDB.GetChecklistItems(1, 2, true, "MARVEL COMICS", cb)));
        Assert.Equal("X-Men 1990 #2", List(cb => ChecklistDB.GetAllChecklistItems(3, 2, true, "MARVEL COMICS", cb)));
        Assert.Equal("", List(cb => ChecklistDB.GetAllChecklistItems(4, 2, true, "MARVEL COMICS", cb)));
        // The all-publishers wish list: every unowned entry, grouped by publisher.
        Assert.Equal("Aquaman 2011 #4, Hulk 2010 #1", List(cb => ChecklistDB.GetAllWishlistItems(0, 10, "ALL PUBLISHERS", cb)));
    }

    [Fact]
    public void ChecklistDbFileKeepsOneEntryPerGuidThroughSaveEditConvertAndDelete()
    {
        ChecklistItem hulk = Comic("MARVEL COMICS", "Hulk", "2010", 1, false);
        Save(hulk);
        hulk.Condition = "Good";
        Save(hulk);
        ChecklistItem[] found = null;
        ChecklistDB.GetAllChecklistItems(0, 10, false, "MARVEL COMICS", (ok, e, items) => found = items);
        Assert.Equal(hulk.Guid, found.Single().Guid);
        Assert.Equal("Good", found[0].Condition);

        hulk.Title = "Hulk Smash";
        ChecklistDB.EditChecklistItem(hulk, (ok, e) => Assert.True(ok));
        Assert.Equal("Hulk Smash 2010 #1", List(cb => ChecklistDB.GetAllChecklistItems(0, 10, false, "MARVEL COMICS", cb)));

        ChecklistDB.ConvertChecklistItem(hulk, (ok, e) => Assert.True(ok));
        Assert.Equal(0, Count(cb => ChecklistDB.GetChecklistCount("MARVEL COMICS", false, cb)));
        Assert.Equal(1, Count(cb => ChecklistDB.GetChecklistCount("MARVEL COMICS", true, cb)));

        // A title typed with quotes comes back as typed and leaves the other entries readable.
        Save(Comic("MARVEL COMICS", "Spider-Man \"Blue\"", "2002", 1, true));
        Assert.Equal("Hulk Smash 2010 #1, Spider-Man \"Blue\" 2002 #1", List(cb => ChecklistDB.GetAllChecklistItems(0, 10, true, "MARVEL COMICS", cb)));

        ChecklistDB.DeleteChecklistItem(Comic("MARVEL COMICS", "Nobody", "2000", 1, true), (ok, e) => Assert.True(ok));
        ChecklistDB.DeleteChecklistItem(hulk, (ok, e) => Assert.True(ok));
        Assert.Equal(1, Count(cb => ChecklistDB.GetChecklistCount("MARVEL COMICS", true, cb)));
    }

    // ---- DiamondItem ----

    static string Line(Dictionary<string, string> values)
    {
        return string.Join("\t", DiamondItem.Columns.Select(c => values.TryGetValue(c, out string v) ? v : ""));
    }

    [Fact]
    public void CatalogueLineParsesColumnsDatesAndSearchFieldsAndUpdatesAnotherItem()
    {
        DiamondItem item = DiamondItem.CreateItem(Line(new Dictionary<string, string> {
            { "diamondNo", "JAN250001" }, { "mainDesc", "X-Men" }, { "publisher", "MARVEL COMICS" }, { "issueNo", "1" },
            { "writer", "Na" }, { "artist", "Jim Lee" }, { "shipDate", "01/08/2025" }, { "prntDate", "07/00/2015" }, { "focDate", "TBD" }, { "category", "1" } }));
        Assert.Equal("JAN250001", item.DiamondNo);
        Assert.Equal("x-men", item.SearchableTitle);
        Assert.Equal("marvel comics", item.SearchablePublisher);
        Assert.Equal(new DateTime(2025, 1, 8), item.ShipDate);
        Assert.Equal(new DateTime(2015, 7, 1), item.PrintDate);
        Assert.Null(item["focDate"]);
        Assert.Equal("N/A", item.Writer);
        Assert.Equal("Jim Lee", item.Artist);
        Assert.Equal("X-Men #1", item.DisplayTitle);

        DiamondItem blank = DiamondItem.CreateItem("");
        Assert.False(blank.TryGetValue("diamondNo", out string none));

        // A newer line for the same item replaces its columns and search fields; a partial item only its own.
        item.UpdateFromOther(DiamondItem.CreateItem(Line(new Dictionary<string, string> {
            { "diamondNo", "JAN250001" }, { "mainDesc", "Uncanny X-Men" }, { "publisher", "Marvel" }, { "issueNo", "1" }, { "shipDate", "02/12/2025" } })));
        Assert.Equal("uncanny x-men", item.SearchableTitle);
        Assert.Equal("marvel", item.SearchablePublisher);
        Assert.Equal(new DateTime(2025, 2, 12), item.ShipDate);
        Assert.Equal("N/A", item.Artist);

        item.UpdateFromOther(new DiamondItem { MainDesc = "Astonishing X-Men" });
        Assert.Equal("astonishing x-men", item.SearchableTitle);
        Assert.Equal("Marvel", item.Publisher);
        item.UpdateFromOther(null);
        Assert.Equal("Astonishing X-Men", item.MainDesc);
    }

    // ---- PullList ----

    static DiamondItem Diamond(string no) { return new DiamondItem { DiamondNo = no }; }

    [Fact]
    public void PullListKeepsNewItemsPendingUntilSavedAndCountsEachOnce()
    {
        var saved = new[] { new PullListItem { DiamondItem = Diamond("A"), Quantity = 1 } };
        var list = new PullList(saved, new[] { new PickupItem() });
        Assert.False(list.IsDirty);
        Assert.True(list.ContainsItem(Diamond("A")));
        Assert.Single(list.PickupItems);

        list.AddItem(Diamond("B"), 2, true);
        list.AddItem(Diamond("C"), 1, false);
        Assert.True(list.IsDirty);
        Assert.True(list.ContainsItemForAdd(Diamond("B")));
        Assert.False(list.ContainsItem(Diamond("B")));

        list.RemoveItem("A");                   // saved items are not removed from here
        list.RemoveItem(Diamond("C"));
        Assert.Equal(new[] { "B" }, list.ItemsToAdd.Select(i => i.DiamondItem.DiamondNo));
        Assert.Single(list.PullListItems);

        list.SaveItem("B");
        list.SaveItem("B");                     // already saved: not added twice
        list.SaveItem(Diamond("Z"));            // never pending: nothing happens
        Assert.False(list.IsDirty);
        Assert.Equal(new[] { "A", "B" }, list.PullListItems.Select(i => i.DiamondItem.DiamondNo));
        Assert.Equal(2, list.PullListItems[1].Quantity);
        Assert.True(list.PullListItems[1].Recurring);
        Assert.Single(saved);
    }

    // ---- sign-up and login input checks ----

    [Theory]
    [InlineData("ann@shop.example", true)]
    [InlineData("ann.shop.example", false)]   // no @
    [InlineData("@shop.example", false)]      // nothing before the @
    [InlineData("ann@.example", false)]       // nothing between the @ and the dot
    [InlineData("ann@shop.", false)]          // nothing after the dot
    [InlineData("a@b", false)]                // too short, no dot
    public void EveryFormAppliesTheSameEmailRule(string email, bool valid)
    {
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
        Assert.Equal("Name is invalid.", Validate(form));
        foreach (var (f, v) in new[] { ("nameInput", "Ann Reader"), ("emailInput", "ann@shop.example"), ("passwordInput", "pw"), ("confirmPasswordInput", "pw"),
                                      ("addressInput", "1 Main St"), ("cityInput", "Halifax"), ("postalCodeInputLeft", "B3H"), ("postalCodeInputRight", "4R2"),
                                      ("phoneInputLeft", "902"), ("phoneInputMiddle", "555"), ("phoneInputRight", "0100") })
            Type(form, f, v);
        Assert.Equal("", Validate(form));

        // Each broken field alone gives its message; the field is put back after.
        foreach (var (field, text, error) in new[] { ("confirmPasswordInput", "pw2", "Passwords do not match."), ("cityInput", "", "City is invalid."),
                 ("postalCodeInputLeft", "33H", "Postal Code is invalid."), ("postalCodeInputRight", "4R", "Postal Code is invalid."),
                 ("phoneInputRight", "01x0", "Phone Number is invalid."), ("phoneInputMiddle", "55", "Phone Number is invalid.") }) {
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
        var question = Form<SettingsSignUpQuestion>("emailInput", "passwordInput", "confirmPasswordInput", "customerIdInput");
        Type(question, "emailInput", "ann@shop.example");
        Assert.Equal("Passwords do not match.", Validate(question));  // both empty
        Type(question, "passwordInput", "pw");
        Type(question, "confirmPasswordInput", "px");
        Assert.Equal("Passwords do not match.", Validate(question));
        Type(question, "confirmPasswordInput", "pw");
        foreach (var (id, ok) in new[] { ("007", true), ("", false), ("000", false), ("12a", false), ("-5", false), ("99999999999", false) }) {
            Type(question, "customerIdInput", id);
            Assert.Equal(ok ? "" : "Customer ID is not valid.", Validate(question));
        }

        // Login reports through the ErrorWindow beside its container.
        SettingsNotSubscribedLogin login = Form<SettingsNotSubscribedLogin>("emailInput", "passwordInput");
        ErrorWindow window = null;
        Host.Build(() => {
            window = Kit.Make<ErrorWindow>("ErrorWindow", login.transform.parent.parent);
            window.Set("titleText", Kit.Label("ErrorTitle", window.transform)).Set("messageText", Kit.Label("ErrorMessage", window.transform)).gameObject.Off();
        });
        Type(login, "emailInput", "ann.shop");
        login.LogIn();
        Assert.True(window.Active);
        Assert.Equal("Please enter a valid\nemail address.", Get<Text>(window, "messageText").text);
        Type(login, "emailInput", "ann@shop.example");
        login.LogIn();
        Assert.Equal("Please enter your password.", Get<Text>(window, "messageText").text);
    }

    // ---- ParseErrorResponse and CloudCallAsync ----

    static Dictionary<string, object> Failure(ParseException.ErrorCode code, string message)
    {
        return new Dictionary<string, object> { { "success", false }, { "code", (int)code }, { "message", message } };
    }

    [Fact]
    public void ErrorResponseUnpacksScriptErrorsAndKeepsOtherMessages()
    {
        var unpacked = new ParseErrorResponse(Failure(ParseException.ErrorCode.ScriptFailed, "{\"code\":208,\"message\":\"Customer ID is already linked\"}"));
        Assert.Equal(ParseException.ErrorCode.AccountAlreadyLinked, unpacked.ErrorCode);
        Assert.Equal("Customer ID is already linked", unpacked.ErrorMessage);

        var plain = new ParseErrorResponse(Failure(ParseException.ErrorCode.ScriptFailed, "Invalid function"));
        Assert.Equal(ParseException.ErrorCode.ScriptFailed, plain.ErrorCode);
        Assert.Equal("Invalid function", plain.ErrorMessage);

        var other = new ParseErrorResponse(Failure(ParseException.ErrorCode.ConnectionFailed, "{\"code\":101,\"message\":\"x\"}"));
        Assert.Equal(100, other.IntErrorCode);

        Assert.Equal(-1, ParseErrorResponse.Empty.IntErrorCode);
        Assert.Equal("", ParseErrorResponse.Empty.ErrorMessage);

        // A script's own message that is not JSON but holds a bracket is still a plain message.
        var bracket = new ParseErrorResponse(Failure(ParseException.ErrorCode.ScriptFailed, "Unexpected token } in JSON at position 0"));
        Assert.Equal(ParseException.ErrorCode.ScriptFailed, bracket.ErrorCode);
        Assert.Equal("Unexpected token } in JSON at position 0", bracket.ErrorMessage);
    }

    [Fact]
    public void CloudCallsPassScriptErrorsOnAndShowTheOfflinePanelUntilARetrySucceeds()
    {
        StartApp();
        var none = new Dictionary<string, object>();
        Dictionary<string, object> r = null;
        App.Parse.StartCoroutine(App.Parse.Impl.CloudCallAsync("Login", new Dictionary<string, object> { { "username", "nobody" }, { "password", "x" } }, x => r = x));
        Host.Run(0.1f);
        Assert.False((bool)r["success"]);
        Assert.Equal(141, Convert.ToInt32(r["code"]));
        Assert.Equal(101, JSON.Parse((string)r["message"])["code"].AsInt);
        Assert.Equal("Invalid username/password.", new ParseErrorResponse(r).ErrorMessage);
        Assert.False(App.UI.OfflinePanel.Active);

        Network.Online = false;
        int calls = 0;
        App.Parse.StartCoroutine(App.Parse.Impl.CloudCallAsync("GetNorlariaContentItems", none, x => { r = x; calls++; }));
        Host.Run(0.1f);
        Assert.Equal(1, calls);
        Assert.False((bool)r["success"]);
        Assert.Equal(ParseException.ErrorCode.ConnectionFailed, new ParseErrorResponse(r).ErrorCode);
        Assert.True(App.UI.OfflinePanel.Active);

        Network.Online = true;
        App.UI.OfflinePanel.GetComponent<OfflinePanel>().RetryLastCloudCall();
        Host.Run(0.1f);
        Assert.Equal(2, calls);
        Assert.True(r.ContainsKey("results"));
        Assert.False(App.UI.OfflinePanel.Active);
    }

    // ---- paging ----

    static ChecklistCollectionPanel CollectionPanel(int perPage)
    {
        ChecklistCollectionPanel panel = null;
        Host.Build(() => {
            GameObject go = Kit.Make("Collection", null, typeof(ChecklistCollectionPanel));
            Transform t = go.transform;
            panel = go.GetComponent<ChecklistCollectionPanel>();
            GameObject row = Kit.Make("Row", null, typeof(ChecklistPrefabItem));
            foreach (string f in new[] { "titleText", "publisherText", "yearText", "conditionText" })
                row.GetComponent<ChecklistPrefabItem>().Set(f, Kit.Label(f, row.transform));
            ScrollRect scroll = Kit.Scroll("Scroll", t, out GridLayoutGroup grid);
            scroll.viewport = (RectTransform)Kit.Make("Viewport", scroll.transform).transform;
            panel.Set("maxItemsToPull", perPage).Set("checklistItemPrefab", Kit.Prefab(row)).Set("grid", grid).Set("scrollView", scroll)
                .Set("filterTitleText", Kit.Label("Filter", t)).Set("loadingWidget", Kit.Make("Loading", t, typeof(Image)))
                .Set("nothingToDisplayWidget", Kit.Make("Nothing", t).Off()).Set("pageCountText", Kit.Label("Pages", t))
                .Set("addPanel", Kit.Make("Add", t, typeof(ChecklistAddPanel)).Off().GetComponent<ChecklistAddPanel>());
            foreach (string b in new[] { "firstButton", "previousButton", "nextButton", "lastButton" }) panel.Set(b, Kit.Button(b, t, null));
        });
        return panel;
    }

    /// <summary>The page text, the rows' titles and whether next/last can be pressed, once the frame's destroys are done.</summary>
    static string Page(ChecklistPanel panel)
    {
        Host.Step(0);
        string rows = string.Join(",", Get<GridLayoutGroup>(panel, "grid").GetComponentsInChildren<ChecklistPrefabItem>().Select(r => r.Item.Title));
        return Get<Text>(panel, "pageCountText").text + " " + rows + (Get<Button>(panel, "lastButton").interactable ? " >>" : "");
    }

    [Fact]
    public void ChecklistPagesCountAndFindTheLastPageForNoneExactAndOneOver()
    {
        Save(Enumerable.Range(1, 5).Select(i => Comic("MARVEL COMICS", "M" + i, "2000", 1, true)).ToArray());
        Save(Enumerable.Range(1, 4).Select(i => Comic("DC COMICS", "D" + i, "2000", 1, true)).ToArray());
        ChecklistCollectionPanel panel = CollectionPanel(2);

        panel.OnTabActivated();                                 // MARVEL COMICS, the default: 5 items
        Assert.Equal("1/3 M1,M2 >>", Page(panel));
        panel.GetLastItems();
        Assert.Equal("3/3 M5", Page(panel));

        panel.SetSearchString("DC COMICS");                     // 4 items, an exact multiple
        Assert.Equal("1/2 D1,D2 >>", Page(panel));
        panel.GetLastItems();
        Assert.Equal("2/2 D3,D4", Page(panel));

        panel.SetSearchString("IMAGE COMICS");                  // none
        Assert.Equal("0/0 ", Page(panel));
        Assert.True(Get<GameObject>(panel, "nothingToDisplayWidget").activeSelf);

        // Removing from the first page so that the count becomes an exact multiple keeps the first page.
        panel.SetSearchString("MARVEL COMICS");
        panel.RemoveItem(Get<GridLayoutGroup>(panel, "grid").GetComponentsInChildren<ChecklistPrefabItem>()[0].Item);
        Assert.Equal("1/2 M2,M3 >>", Page(panel));
    }

    // ---- news ----

    [Fact]
    public void RssReaderReadsItemsAndMarksUnreadableFeedsAsException()
    {
        string feed = FeedFile("feed.xml", Rss(
            Story("First", "http://news.example/1", 1, "<description><![CDATA[<p> Lead para </p><p>More</p>]]></description>"
                + "<content:encoded><![CDATA[<p><img src=\"https://cbr.imgix.net/a.jpg?auto=format\" /></p>]]></content:encoded>")
            + Story("Second", "http://news.example/2", 2, "<description>Plain words</description><media:content url=\"http://img.example/b.jpg\" />")));
        var reader = new rssreader(feed);
        Assert.Equal("Comic News", reader.rowNews.title);
        Assert.Equal(2, reader.rowNews.item.Count);
        rssreader.items first = reader.rowNews.item[0], second = reader.rowNews.item[1];
        Assert.Equal("First", first.title);
        Assert.Equal("Lead para", first.description);
        Assert.Equal("https://cbr.imgix.net/a.jpg?", first.mediaContent);
        Assert.Equal("Plain words", second.description);
        Assert.Equal("http://img.example/b.jpg", second.mediaContent);
        Assert.StartsWith(Now.AddDays(-2).ToString("ddd, dd MMM yyyy", System.Globalization.CultureInfo.InvariantCulture), second.pubDate);

        foreach (string bad in new[] { FeedFile("atom.xml", "<feed><title>x</title></feed>"),
                                       FeedFile("nolink.xml", "<rss><channel><title>x</title><description>d</description></channel></rss>"),
                                       FeedFile("broken.xml", "<rss><channel>"), Path.Combine(Dir, "missing.xml") }) {
            var r = new rssreader(bad);
            Assert.Equal("Exception", r.rowNews.title);
            Assert.Null(r.rowNews.item);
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
        panel.urlFeeds = new[] {
            FeedFile("one.xml", Rss(Story("Alpha", "one/alpha", 1) + Story("Old", "one/old", 8) + Story("Beta", "one/beta", 2)
                                    + Story("Gamma", "one/gamma", 1) + Story("Undated", "one/undated", null))),
            Path.Combine(Dir, "offline.xml"),
            FeedFile("two.xml", Rss(Story("Alpha", "two/alpha", 0.1) + Story("Gamma", "two/gamma", 9))) };
        typeof(NewsPanel).GetField("feedItems", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(panel, new List<rssreader.items>());

        // The feeds are read and filtered before the routine's last frame; run it up to there.
        IEnumerator routine = panel.GetAllFeeds();
        for (int i = 0; i <= panel.urlFeeds.Length; i++) Assert.True(routine.MoveNext());
        var kept = Get<List<rssreader.items>>(panel, "feedItems").Select(s => s.link).OrderBy(l => l);

        // Alpha from the later feed replaces the first; Gamma's stale copy must not hide its recent one.
        Assert.Equal(new[] { "one/beta", "one/gamma", "two/alpha" }, kept);
    }

    // ---- tweens ----

    [Fact]
    public void TweensPlayOnceLoopAndPingPongThenStopAtTheirEnds()
    {
        var finished = new Dictionary<TweenBase.TweenStyle, int>();
        var tweens = new List<RectTweenPosition>();
        Host.Build(() => {
            GameObject canvas = Kit.Make("Canvas", null);
            foreach (var (style, loops) in new[] { (TweenBase.TweenStyle.Once, 0), (TweenBase.TweenStyle.Loop, 2), (TweenBase.TweenStyle.PingPong, 1) }) {
                RectTweenPosition tween = Kit.Make<RectTweenPosition>(style.ToString(), canvas.transform);
                tween.style = style;
                tween.loopCount = loops;
                tween.from = Vector2.zero;
                tween.to = new Vector2(100, 0);
                tween.animationCurve = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));
                finished[style] = 0;
                tween.onFinishedEvent.AddListener(() => finished[style]++);
                tweens.Add(tween);
            }
        });
        Func<string> x = () => string.Join(" ", tweens.Select(t => Math.Round(t.Value.x)));
        Action<int> frames = n => { for (int i = 0; i < n; i++) Host.Step(0.3f); };

        Host.Step(0);
        Assert.Equal("0 0 0", x());
        frames(2);                                   // 0.6 s
        Assert.Equal("60 60 60", x());
        frames(2);                                   // 1.2 s: once ends, loop wraps, ping-pong turns back
        Assert.Equal("100 20 80", x());
        Assert.False(tweens[0].enabled);
        Assert.Equal(1, finished[TweenBase.TweenStyle.Once]);
        Assert.Equal(1, finished[TweenBase.TweenStyle.Loop]);
        frames(2);                                   // 1.8 s
        Assert.Equal("100 80 20", x());
        frames(1);                                   // 2.1 s: the second loop and the ping-pong cycle end
        frames(3);
        Assert.Equal("100 100 0", x());
        Assert.Equal(2, finished[TweenBase.TweenStyle.Loop]);
        Assert.Equal(1, finished[TweenBase.TweenStyle.PingPong]);
        Assert.True(tweens.All(t => !t.enabled));

        tweens[0].PlayReverse();                     // once, backwards: ends at 'from' and reports it
        frames(4);
        Assert.Equal(0, tweens[0].Value.x, 1);
        Assert.Equal(2, finished[TweenBase.TweenStyle.Once]);
    }
}
