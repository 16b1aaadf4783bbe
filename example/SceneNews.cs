using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The catalogue and news screens: New This Week (with its preview popup), News (Panel_NewsReviews)
/// and Trending (Panel_HotTrending), with the row prefabs they instantiate.
/// </summary>
public static partial class Scene
{
    static partial void BuildNews()
    {
        BuildNewThisWeek();
        BuildNewsReviews();
        BuildTrending();
    }

    /// <summary>A vertical scroll view whose content is a vertical layout group (News and Trending toggle it).</summary>
    static ScrollRect NewsScrollView(string name, Transform parent)
    {
        ScrollRect s = Kit.Make<ScrollRect>(name, parent);
        s.content = (RectTransform)Kit.Make(name.Replace("Scroll", "Content"), s.transform, typeof(VerticalLayoutGroup)).transform;
        s.horizontal = false;
        return s;
    }

    /// <summary>A GameObject that starts switched off with a message in it.</summary>
    static GameObject NewsNotice(string name, Transform parent, string text)
    {
        GameObject go = Kit.Make(name, parent);
        Kit.Label(name + "Text", go.transform, text);
        return go.Off();
    }

    // ---- New This Week ----

    static void BuildNewThisWeek()
    {
        var panel = MainPanel<NewThisWeekPanel>("Panel_NewThisWeek", "NewThisWeek", "New This Week", new Color(0.8f, 0.1f, 0.1f));
        Transform p = panel.transform;

        GameObject row = Kit.Make("NewThisWeekItem", null, typeof(NewThisWeekItem), typeof(Button));
        NewThisWeekItem item = row.GetComponent<NewThisWeekItem>();
        RawImage thumb = Kit.Raw("NewThisWeekThumb", row.transform);
        item.Set("rawImage", thumb).Set("fitter", thumb.gameObject.AddComponent<AspectRatioFitter>())
            .Set("titleText", Kit.Label("NewThisWeekTitle", row.transform))
            .Set("publisherText", Kit.Label("NewThisWeekPublisher", row.transform));
        row.GetComponent<Button>().onClick.AddListener(item.Preview);

        GridLayoutGroup grid;
        ScrollRect scroll = Kit.Scroll("NewThisWeekScroll", p, out grid);
        panel.Set("newThisWeekPrefab", Kit.Prefab(row)).Set("scrollView", scroll)
            .Set("firstButton", Kit.Button("NewThisWeekFirst", p, panel.First, "<<"))
            .Set("previousButton", Kit.Button("NewThisWeekPrevious", p, panel.Previous, "<"))
            .Set("nextButton", Kit.Button("NewThisWeekNext", p, panel.Next, ">"))
            .Set("lastButton", Kit.Button("NewThisWeekLast", p, panel.Last, ">>"))
            .Set("pageCountText", Kit.Label("NewThisWeekPageCount", p, "0/0"))
            .Set("previewPopup", CataloguePreview("NewThisWeekPreview", p, false));
        Kit.Button("NewThisWeekRefresh", p, panel.Refresh, "Refresh");
        panel.offlineObject = NewsNotice("NewThisWeekOffline", p, "No internet connection");
    }

    /// <summary>
    /// The catalogue item preview popup (New This Week; Browse can use it too with withAdd): a click
    /// on it, or on any child without its own handler, closes it; the image zooms; the link opens
    /// the catalogue page.
    /// </summary>
    static PullListBrowsePreview CataloguePreview(string name, Transform parent, bool withAdd)
    {
        PullListBrowsePreview preview = Kit.Make<PullListBrowsePreview>(name, parent);
        Transform p = preview.transform;

        GameObject bg = Kit.Make(name + "ImageBG", p, typeof(RectTweenPosition), typeof(RectTweenWidthHeight));
        RectTweenPosition move = bg.GetComponent<RectTweenPosition>();
        move.from = new Vector2(0, 200); move.to = Vector2.zero; move.duration = 0.3f; move.enabled = false;
        RectTweenWidthHeight size = bg.GetComponent<RectTweenWidthHeight>();
        size.from = new Vector2(600, 900); size.to = new Vector2(1080, 1620); size.duration = 0.3f; size.enabled = false;
        bg.AddComponent<Button>().onClick.AddListener(preview.ZoomImage);

        RawImage image = Kit.Raw(name + "Image", bg.transform);
        image.gameObject.AddComponent<AspectRatioFitter>().aspectMode = AspectRatioFitter.AspectMode.FitInParent;
        RectTweenScale scale = image.gameObject.AddComponent<RectTweenScale>();
        scale.from = Vector3.zero; scale.to = Vector3.one; scale.duration = 0.3f; scale.enabled = false;

        Button add = Kit.Button(name + "AddButton", p, preview.AddCurrentItem, "Add");
        if (!withAdd) add.gameObject.Off();
        OpenURL link = Kit.Make<OpenURL>(name + "Link", p);
        Kit.Label(name + "LinkText", link.transform, "View in catalogue");

        preview.Set("rawImage", image).Set("tweenScale", scale).Set("ImagePreviewBG", bg)
            .Set("spinner", Kit.Make(name + "Spinner", p).Off())
            .Set("imageNotAvailableTexture", new Texture2D(300, 450) { name = "ImageNotAvailable" })
            .Set("titleText", Kit.Label(name + "Title", p)).Set("releaseDateText", Kit.Label(name + "ShipDate", p))
            .Set("writerText", Kit.Label(name + "Writer", p)).Set("artistText", Kit.Label(name + "Artist", p))
            .Set("coverArtistText", Kit.Label(name + "CoverArtist", p))
            .Set("addButton", add).Set("urlLink", link);
        return preview;
    }

    // ---- News ----

    static void BuildNewsReviews()
    {
        var panel = MainPanel<NewsPanel>("Panel_NewsReviews", "News", "News & Reviews", new Color(0.1f, 0.3f, 0.8f));
        Transform p = panel.transform;

        GameObject snippet = Kit.Make("NewsSnippet", null, typeof(NewsSnippet), typeof(Button));
        NewsSnippet s = snippet.GetComponent<NewsSnippet>();
        s.defaultImage = Kit.Blank;
        s.Layout1 = Kit.Make("NewsSnippetLayout1", snippet.transform).Off();
        s.image = Kit.Raw("NewsSnippetImage", s.Layout1.transform);
        s.titleL1 = Kit.Label("NewsSnippetTitle1", s.Layout1.transform);
        s.description1 = Kit.Label("NewsSnippetDescription1", s.Layout1.transform);
        s.Layout2 = Kit.Make("NewsSnippetLayout2", snippet.transform);
        s.titleL2 = Kit.Label("NewsSnippetTitle2", s.Layout2.transform);
        s.descriptionL2 = Kit.Label("NewsSnippetDescription2", s.Layout2.transform);
        snippet.GetComponent<Button>().onClick.AddListener(s.OnClick);

        GameObject featured = Kit.Make("NewsFeature", null, typeof(NewsFeature), typeof(Button));
        NewsFeature f = featured.GetComponent<NewsFeature>();
        f.defaultImage = Kit.Blank;
        f.image = Kit.Raw("NewsFeatureImage", featured.transform);
        f.image.gameObject.AddComponent<AspectRatioFitter>();
        f.title = Kit.Label("NewsFeatureTitle", featured.transform);
        featured.GetComponent<Button>().onClick.AddListener(f.OnClick);

        panel.snippetPrefab = Kit.Prefab(snippet);
        panel.featuredPrefab = Kit.Prefab(featured);
        panel.defaultImage = Kit.Blank;
        panel.scrollrect = NewsScrollView("NewsScroll", p);
        panel.contentGrid = panel.scrollrect.content.gameObject;
        panel.pageText = Kit.Label("NewsPageText", p, "0/0");
        Kit.Button("NewsFirst", p, panel.GetFirstItems, "<<");
        Kit.Button("NewsPrevious", p, panel.GetPreviousItems, "<");
        Kit.Button("NewsNext", p, panel.GetNextItems, ">");
        Kit.Button("NewsLast", p, panel.GetLastItems, ">>");
        Kit.Button("NewsRefresh", p, panel.Refresh, "Refresh");
        panel.nothingToDisplay = NewsNotice("NewsNothingToDisplay", p, "Nothing to display");
        panel.InterstitialPanel = Kit.Make<StaticPanel>("NewsInterstitial", p).Set("panelName", "NewsInterstitial");
        Kit.Label("NewsInterstitialText", panel.InterstitialPanel.transform, "Loading news...");
        panel.urlFeeds = (Environment.GetEnvironmentVariable("NEWS_FEEDS") ?? "")
            .Split(' ', StringSplitOptions.RemoveEmptyEntries);
        NewsPanel = panel;
    }

    // ---- Trending ----

    static void BuildTrending()
    {
        var panel = MainPanel<TrendingPanel>("Panel_HotTrending", "Trending", "Hot & Trending", new Color(0.9f, 0.5f, 0.1f));
        Transform p = panel.transform;

        GameObject row = Kit.Make("TrendingItem", null, typeof(TrendingItem), typeof(Button));
        TrendingItem item = row.GetComponent<TrendingItem>();
        item.Layout1 = Kit.Make("TrendingLayout1", row.transform).Off();
        item.image = Kit.Raw("TrendingImage", item.Layout1.transform);
        item.fitter = item.image.gameObject.AddComponent<AspectRatioFitter>();
        item.titleL1 = Kit.Label("TrendingTitle1", item.Layout1.transform);
        item.description1 = Kit.Label("TrendingBody1", item.Layout1.transform);
        item.Layout2 = Kit.Make("TrendingLayout2", row.transform);
        item.titleL2 = Kit.Label("TrendingTitle2", item.Layout2.transform);
        item.descriptionL2 = Kit.Label("TrendingBody2", item.Layout2.transform);
        row.GetComponent<Button>().onClick.AddListener(item.OnClick);

        panel.trendingPrefab = Kit.Prefab(row);
        panel.contentGrid = NewsScrollView("TrendingScroll", p).content.gameObject;
        Kit.Button("TrendingRefresh", p, panel.Refresh, "Refresh");
        panel.offlineObject = NewsNotice("TrendingOffline", p, "No internet connection");
    }
}
