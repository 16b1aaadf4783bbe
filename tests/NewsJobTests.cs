/*
 * Drives the four news screens through the full app. A local HttpListener answers web requests
 * from an in-memory table of paths and bytes, and the RSS feeds are files under Dir. The
 * constructor starts the listener and points UNITY_WWW_BASE at it. Each test fills the table with
 * Serve or direct writes, writes feed files with Feed and lists them in NEWS_FEEDS, then starts
 * the app. Downloads run in the background, so the tests wait with RunUntil for a visible
 * condition before asserting. The screen helpers read only active objects; Dispose clears both
 * variables and closes the listener.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Jobs 6-9 (New This Week, its preview popup, News, Trending) through the example's scene and
/// commands, with the web answered by a local HttpListener (UNITY_WWW_BASE) and the news feeds
/// read from files (NEWS_FEEDS).
/// </summary>
public class NewsJobTests : AppTest, IDisposable
{
    const string Widget = "/Widgets/NewReleases/YOUR_WIDGET_ID";
    const string Thumbs = "/Widgets/Thumbnail/RETAILER_KEY_PLACEHOLDER/";
    /// <summary>
    /// The table maps a request's absolute path, without its query, to the bytes of the answer;
    /// tests may change it while the app runs.
    /// </summary>
    readonly ConcurrentDictionary<string, byte[]> web = new ConcurrentDictionary<string, byte[]>();
    readonly HttpListener listener = new HttpListener();

    public NewsJobTests()
    {
        // Binding to port 0 makes the system pick a free port, which is read back and then
        // released for the HttpListener.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        // The background loop answers one request at a time until GetContextAsync throws, which
        // happens once Dispose closes the listener.
        Task.Run(async () => {
            while (true) {
                HttpListenerContext c;
                try { c = await listener.GetContextAsync(); } catch (Exception) { return; }
                // A path that is not in the table gets a 404 with an empty body, which lets tests
                // simulate a missing file.
                if (!web.TryGetValue(c.Request.Url.AbsolutePath, out byte[] body)) { c.Response.StatusCode = 404; body = new byte[0]; }
                c.Response.OutputStream.Write(body);
                c.Response.Close();
            }
        });
        // The app's web requests are sent to this listener through the variable.
        Environment.SetEnvironmentVariable("UNITY_WWW_BASE", "http://127.0.0.1:" + port);
    }

    /// <summary>
    /// Because this class lists IDisposable itself, the interface maps to this method rather than
    /// to the hidden base one, so both run.
    /// </summary>
    public new void Dispose()
    {
        Environment.SetEnvironmentVariable("UNITY_WWW_BASE", null);
        Environment.SetEnvironmentVariable("NEWS_FEEDS", null);
        listener.Close();
        base.Dispose();
    }

    // ---- generators ----

    void Serve(string path, string text) { web[path] = Encoding.UTF8.GetBytes(text); }

    /// <summary>Just enough of a PNG for its size to be read.</summary>
    static byte[] Png(int w, int h)
    {
        // Only the 24-byte header is written: the width as a big-endian integer at byte 16, and
        // the height at byte 20.
        byte[] b = new byte[24];
        new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(b, 0);
        BinaryPrimitives.WriteInt32BigEndian(b.AsSpan(16), w);
        BinaryPrimitives.WriteInt32BigEndian(b.AsSpan(20), h);
        return b;
    }

    /// <summary>The retailer widget page: item i has DiamdNo JAN24000i and StockNo STK70000i.</summary>
    void ServeWidget(params string[] titles)
    {
        // For item 0 the ids are JAN240000 and STK700000, matching the thumbnail and catalogue
        // paths the tests serve. The item list is the first array in pageItems, and the second is
        // empty.
        Serve(Widget, "<html><script>var w = {\"pageItems\":[[" + string.Join(",", titles.Select((t, i) =>
            "{\"DiamdNo\":\"JAN24" + i.ToString("0000") + "\",\"StockNo\":\"STK7" + i.ToString("00000") + "\",\"Title\":\"" + t
            + "\",\"Publisher\":\"PUB\",\"Category\":\"1\"}")) + "],[]]};</script></html>");
    }

    /// <summary>An RSS 2.0 feed file; each story is (title, age in hours, image URL or null).</summary>
    string Feed(string name, params (string title, double hours, string image)[] stories)
    {
        // Writing a feed under an existing name replaces that file, which the News test uses to
        // change a feed between refreshes.
        string path = Path.Combine(Dir, name + ".xml");
        File.WriteAllText(path, "<rss version=\"2.0\" xmlns:media=\"http://search.yahoo.com/mrss/\"><channel><title>" + name
            + "</title><link>http://news.example/</link><description>d</description>" + string.Concat(stories.Select(s =>
                "<item><title>" + s.title + "</title><link>http://news.example/" + s.title.Replace(' ', '-') + "</link><description>About "
                + s.title + "</description><pubDate>" + DateTime.Now.AddHours(-s.hours).ToString("ddd, dd MMM yyyy HH:mm:ss", CultureInfo.InvariantCulture)
                + " +0000</pubDate>" + (s.image == null ? "" : "<media:content url=\"" + s.image + "\"/>") + "</item>")) + "</channel></rss>");
        return path;
    }

    // ---- what the screen shows ----

    static GameObject[] Active(string name) { return Host.AllObjects().Where(g => g.name == name && g.activeInHierarchy).ToArray(); }

    /// <summary>
    /// Each active match must have a Text component.
    /// </summary>
    static string[] Texts(string name) { return Active(name).Select(g => g.GetComponent<Text>().text).ToArray(); }

    /// <summary>
    /// Objects that are inactive in the hierarchy count as not shown.
    /// </summary>
    static bool Shown(string name) { return Active(name).Length > 0; }

    /// <summary>
    /// Single throws unless exactly one active object has that name.
    /// </summary>
    static Texture Image(string name) { return Active(name).Single().GetComponent<RawImage>().texture; }

    /// <summary>Runs the commands and returns what they printed.</summary>
    static string Printed(params string[] commands)
    {
        // Console output is captured while the commands run and restored even if one throws.
        TextWriter was = Console.Out;
        var sw = new StringWriter();
        Console.SetOut(sw);
        try { Do(commands); } finally { Console.SetOut(was); }
        return sw.ToString();
    }

    // ---- jobs ----

    [Fact]
    public void Job6NewThisWeekListsTheWidgetPageByTitleInPagesOfTwenty()
    {
        // The titles T01 to T25 are served in reverse, so a title order on the page comes from
        // sorting, not from the feed's order.
        string[] titles = Enumerable.Range(1, 25).Select(i => "T" + i.ToString("00")).Reverse().ToArray();
        ServeWidget(titles);
        // Every item's thumbnail is served, so every visible thumb can load its 60-pixel-wide
        // image.
        for (int i = 0; i < 25; i++) web[Thumbs + "STK7" + i.ToString("00000")] = Png(60, 90);
        StartApp();
        // The count reads 0/0 until the page has loaded.
        RunUntil(() => Text("NewThisWeekPageCount") != "0/0");

        // 25 items at 20 per page make two pages, and the first holds T01 to T20.
        Assert.Equal("1/2", Text("NewThisWeekPageCount"));
        Assert.Equal(titles.OrderBy(t => t).Take(20), Texts("NewThisWeekTitle"));
        RunUntil(() => Active("NewThisWeekThumb").All(g => g.GetComponent<RawImage>().texture?.width == 60));
        Assert.False(Find<Button>("NewThisWeekPrevious").interactable);

        Do("click NewThisWeekNext");
        Assert.Equal("2/2", Text("NewThisWeekPageCount"));
        // The second page holds the last five items.
        Assert.Equal(new[] { "T21", "T22", "T23", "T24", "T25" }, Texts("NewThisWeekTitle"));
        Assert.False(Find<Button>("NewThisWeekLast").interactable);
        Do("click NewThisWeekFirst");
        Assert.Equal("1/2", Text("NewThisWeekPageCount"));

        ServeWidget("ONLY ONE");
        // Refresh fetches the page again, and the single item now served makes one page.
        Do("click NewThisWeekRefresh");
        RunUntil(() => Text("NewThisWeekPageCount") != "0/0");
        Assert.Equal(new[] { "ONLY ONE" }, Texts("NewThisWeekTitle"));
        Assert.Equal("1/1", Text("NewThisWeekPageCount"));

        // When the refresh fails, the offline note shows and the list is emptied.
        Do("network off", "click NewThisWeekRefresh");
        Assert.True(Shown("NewThisWeekOffline"));
        Assert.Equal("0/0", Text("NewThisWeekPageCount"));
    }

    [Fact]
    public void Job7PreviewShowsTheItemItsImageOrNotAvailableArtAndTheCatalogueLink()
    {
        ServeWidget("A TITLE", "B TITLE");
        // Only item 0 has a catalogue image, which is 600 pixels wide.
        web["/catalogimages/STK_IMAGES/STK700001-720000/STK700000.jpg"] = Png(600, 900);
        StartApp();
        RunUntil(() => Text("NewThisWeekPageCount") != "0/0");

        // Items are clicked by a one-based index, so 1 opens A TITLE.
        Do("click NewThisWeekTitle 1");
        Assert.True(Shown("NewThisWeekPreview"));
        Assert.Equal("A TITLE", Text("NewThisWeekPreviewTitle").Trim());
        // The widget item has no creator fields, so each shows N/A.
        Assert.Equal("N/A", Text("NewThisWeekPreviewWriter"));
        Assert.Equal("N/A", Text("NewThisWeekPreviewArtist"));
        Assert.Equal("N/A", Text("NewThisWeekPreviewCoverArtist"));
        Assert.False(Shown("NewThisWeekPreviewAddButton"));
        RunUntil(() => Find<RawImage>("NewThisWeekPreviewImage").enabled);
        Assert.Equal(600, Image("NewThisWeekPreviewImage").width);
        Texture first = Image("NewThisWeekPreviewImage");
        // The printed catalogue link ends in the item's DiamdNo, JAN240000.
        Assert.Contains("OpenURL: http://www.previewsworld.com/Catalog/JAN240000", Printed("click NewThisWeekPreviewLink"));

        // Clicking the image background widens it to the full 1080 width.
        Do("click NewThisWeekPreviewImageBG");
        Assert.Equal(1080, ((RectTransform)GameObject.Find("NewThisWeekPreviewImageBG").transform).rect.width, 0);
        Do("click NewThisWeekPreviewTitle");
        Assert.False(Shown("NewThisWeekPreview"));

        // Offline, the image request fails and the preview falls back to its not-available art.
        Do("network off", "click NewThisWeekTitle 2");   // the image request fails at once
        Assert.Equal("B TITLE", Text("NewThisWeekPreviewTitle").Trim());
        RunUntil(() => Find<RawImage>("NewThisWeekPreviewImage").enabled);
        Assert.Equal("ImageNotAvailable", Image("NewThisWeekPreviewImage").name);
        // Showing another item destroys the texture of the one before.
        Assert.False(first);   // the first item's image is destroyed
        // The enlarged background returns to 600 wide.
        Assert.Equal(600, ((RectTransform)GameObject.Find("NewThisWeekPreviewImageBG").transform).rect.width, 0);
        Do("click NewThisWeekPreview");
        Assert.False(Shown("NewThisWeekPreview"));

        // Closed while its image downloads, the item loads its image when opened again.
        Do("network on");
        // Host.Click is used here so the preview opens and closes straight away.
        Host.Click("NewThisWeekTitle", 1);
        Host.Click("NewThisWeekPreview");
        Do("click NewThisWeekTitle 1");
        RunUntil(() => Find<RawImage>("NewThisWeekPreviewImage").enabled, 3);
        Assert.Equal(600, Image("NewThisWeekPreviewImage").width);
    }

    [Fact]
    public void Job8NewsMergesRecentFeedsNewestFirstFeaturedFirstAndRefreshes()
    {
        // Both images are served by path.
        web["/img/feature.png"] = Png(1200, 600);
        web["/img/snippet.png"] = Png(100, 100);
        // Feed a has a ten-day-old story, a shared story 30 h old, and a 1 h featured story with
        // an image.
        string a = Feed("a", ("Old story", 24 * 10, null), ("Shared story", 30, null), ("Featured story", 1, "http://img.example/img/feature.png?w=1"));
        // Feed b repeats the shared story and adds a 20 h picture story and twenty fillers aged 41
        // to 60 h.
        string b = Feed("b", new[] { ("Shared story", 30.0, (string)null), ("Picture story", 20.0, "http://img.example/img/snippet.png") }
            .Concat(Enumerable.Range(1, 20).Select(i => ("Filler " + i.ToString("00"), 40.0 + i, (string)null))).ToArray());
        // NEWS_FEEDS lists the feed files, separated by spaces.
        Environment.SetEnvironmentVariable("NEWS_FEEDS", a + " " + b);
        StartApp();
        Do("click HeaderMenuButton", "click MenuNews");
        RunUntil(() => Shown("NewsFeature(Clone)") && Shown("NewsSnippetTitle1"));

        // 23 recent stories (the old one and one shared copy dropped): two pages.
        Assert.Equal("1/2", Text("NewsPageText"));
        Assert.Equal(new[] { "Featured story" }, Texts("NewsFeatureTitle"));
        // The feature row is the first child of its list.
        Assert.Equal(0, Active("NewsFeature(Clone)")[0].transform.GetSiblingIndex());
        Assert.Equal(new[] { "Picture story" }, Texts("NewsSnippetTitle1"));
        string[] rest = Texts("NewsSnippetTitle2");
        Assert.Equal(new[] { "Shared story", "Filler 01", "Filler 02" }, rest.Take(3));
        // 18 text rows plus the picture story plus the feature fill the 20-story first page:
        // Featured, Picture, Shared, then Filler 01 to 17.
        Assert.Equal(19, rest.Length + 1);
        Assert.DoesNotContain("Old story", rest);
        RunUntil(() => Image("NewsFeatureImage").width == 1200);
        // The story link replaces the title's spaces with hyphens.
        Assert.Contains("OpenURL: http://news.example/Featured-story", Printed("click NewsFeatureTitle"));

        Do("click NewsNext");
        Assert.Equal("2/2", Text("NewsPageText"));
        // The 23 stories leave 3 for page two, the oldest fillers.
        Assert.Equal(new[] { "Filler 18", "Filler 19", "Filler 20" }, Texts("NewsSnippetTitle2"));
        Do("click NewsFirst");
        Assert.Equal("1/2", Text("NewsPageText"));

        // Pull to refresh picks up a new story; Refresh with no feeds left shows nothing to display.
        Feed("a", ("Breaking story", 0.5, "http://img.example/img/feature.png"));
        // Dragging the content down by 400 pulls to refresh, and the new newest story becomes the
        // feature.
        Do("drag NewsContent -400");
        RunUntil(() => Texts("NewsFeatureTitle").SequenceEqual(new[] { "Breaking story" }));
        File.Delete(a);
        File.Delete(b);
        // With both files deleted, refresh finds no stories.
        Do("click NewsRefresh");
        Assert.True(Shown("NewsNothingToDisplay"));
        Assert.Empty(Active("NewsSnippet(Clone)"));
    }

    [Fact]
    public void Job9TrendingShowsOneItemPerManifestFolderAndGoesOffline()
    {
        // Each folder's text file is a JSON array holding one title and body pair; only the first
        // folder has an image.
        Serve("/uploads/first/text.txt", "[[\"Big event\",\"Everyone is talking\"]]");
        web["/uploads/first/image.png"] = Png(1200, 600);
        Serve("/uploads/second/text.txt", "[[\"Quiet news\",\"No picture here\"]]");
        StartApp();
        Do("click HeaderMenuButton", "click MenuTrending");
        // Without a manifest the fetch gets a 404, and the screen shows offline.
        RunUntil(() => Shown("TrendingOffline"), 3);   // no manifest yet
        // The manifest mixes CRLF and LF line ends; both must split into the two folder names.
        Serve("/uploads/manifest.txt", "first\r\nsecond\n");
        Do("click TrendingRefresh");
        RunUntil(() => Shown("TrendingTitle1") && Shown("TrendingTitle2"));

        Assert.Equal(2, Active("TrendingItem(Clone)").Length);
        Assert.Equal(new[] { "Big event" }, Texts("TrendingTitle1"));
        Assert.Equal(new[] { "Everyone is talking" }, Texts("TrendingBody1"));
        // The first folder's image loads at full width.
        Assert.Equal(1200, Image("TrendingImage").width);
        Assert.Equal(new[] { "Quiet news" }, Texts("TrendingTitle2"));

        // Going offline clears the items and shows the offline note.
        Do("network off", "click TrendingRefresh");
        Assert.True(Shown("TrendingOffline"));
        Assert.Empty(Active("TrendingItem(Clone)"));

        Do("network on", "click TrendingRefresh");
        RunUntil(() => Active("TrendingItem(Clone)").Length == 2);
        Assert.False(Shown("TrendingOffline"));

        Serve("/uploads/manifest.txt", "second\n");
        // A pull refresh reloads the manifest, now naming only the second folder.
        Do("drag TrendingContent -400");
        RunUntil(() => Active("TrendingItem(Clone)").Length == 1 && Shown("TrendingTitle2"));
        Assert.Equal(new[] { "Quiet news" }, Texts("TrendingTitle2"));

        // A refresh while the items still load starts the list again.
        Serve("/uploads/manifest.txt", string.Concat(Enumerable.Repeat("second\n", 30)));
        // The second refresh restarts the list while the first is still loading, so the items do
        // not pile up.
        Do("click TrendingRefresh", "click TrendingRefresh");
        RunUntil(() => Active("TrendingItem(Clone)").Length >= 30);
        // Waiting lets late loads land, so an over-count would show as more than 30.
        Do("wait 1");
        Assert.Equal(30, Active("TrendingItem(Clone)").Length);
    }
}
