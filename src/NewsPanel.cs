/*
 * Gathers stories from the RSS feeds in urlFeeds, keeps those published in the last seven days,
 * drops older copies that share a title, and shows the rest newest first in pages of
 * storiesPerPage. Each page may be led by one featured story. GetAllFeeds, started from Start and
 * Refresh, fills feedItems feed by feed, sorts it, starts PopulateAllfeedImages to fetch story
 * images in the background and calls Populate to build the current page. The page buttons change
 * currentPage and rebuild the grid through CleanUp and Populate. Update checks the grid every
 * frame to show or hide the shared loading panel, and Interstitial keeps the interstitial up only
 * until it is first hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class NewsPanel : MoveableMainPanel
{
    public bool isLoading = false;
    public GameObject contentGrid;
    public ScrollRect scrollrect;
    public GameObject snippetPrefab;
    public GameObject featuredPrefab;
    private List<rssreader.items> feedItems;
    public Texture2D defaultImage;
    /// <summary>
    /// Zero-based page index; the page label adds 1.
    /// </summary>
    private int currentPage = 0;
    public Text pageText;
    /// <summary>
    /// Set once all feeds are read. Next and last stop when currentPage + 1 reaches it.
    /// </summary>
    private int maxPages;
    public string[] urlFeeds;
    private GameObject loading;
    private rssreader rdr;
    public StaticPanel InterstitialPanel;
    public GameObject nothingToDisplay;
    /// <summary>
    /// Latch that keeps the interstitial up only until it is first hidden. Once false, Interstitial
    /// ignores every call.
    /// </summary>
    private bool showInterstitial = true;
    public int storiesPerPage = 20;
    public int storiesPerFeed = 4;

    public void Start()
    {
        // Awake already did this; the repeat changes nothing while the latch is still true.
        Interstitial(true);
        loading = App.UI.LoadingPanel.gameObject;
        feedItems = new List<rssreader.items>();
        StartCoroutine(GetAllFeeds());
    }

    public void Awake()
    {
        Interstitial(true);
    }

    void OnEnable()
    {
        // feedItems is null until Start runs, so the first enable does nothing. Later enables
        // reload only when the grid has fewer than two rows.
        if (feedItems != null && contentGrid.transform.childCount < 2)
            Refresh();
    }

    public IEnumerator GetAllFeeds()
    {
        // The grid stays hidden until the sorted first page has been built.
        contentGrid.SetActive(false);

        currentPage = 0;
        List<rssreader.items> repeatedItems = new List<rssreader.items>();
        foreach (string url in urlFeeds)
        {
            rdr = new rssreader(url);
            yield return rdr.rowNews;
            // A feed whose reader reports the title Exception is skipped entirely.
            if (rdr.rowNews.title != "Exception")
            {
                // The cutoff is measured from now at each feed, so stories older than seven days
                // are never added.
                DateTime lastWeek = DateTime.Now.AddDays(-7);
                foreach (rssreader.items item in rdr.rowNews.item)
                {
                   // Of two stories under the same title the older copy is removed after this feed,
                   // so the newer copy wins.
                   foreach(rssreader.items i in feedItems)
                    {
                        if(i.title == item.title)
                        {
                            // Each title clash puts the older story in repeatedItems; with equal
                            // dates the earlier-listed copy is queued.
                            repeatedItems.Add(ConvertPubDateToDateTime(i.pubDate) > ConvertPubDateToDateTime(item.pubDate) ? item : i);
                        }
                    }
                       

                    DateTime date = ConvertPubDateToDateTime(item.pubDate);
                    // Dates that could not be parsed come back as DateTime.MinValue and fail this
                    // check.
                    if (date > lastWeek)
                    {
                        feedItems.Add(item);
                    }
                }

                // Removal happens after the whole feed is read, so the scan above is never
                // disturbed. A queued story that was never added is simply not found.
                foreach(rssreader.items i in repeatedItems)
                {
                    feedItems.Remove(i);
                }
                repeatedItems.Clear();
            }
        }
        yield return null;
        // Rounds up: 45 stories at 20 per page give 3 pages; an empty list gives 0.
        maxPages = Mathf.CeilToInt((float)feedItems.Count / (float)storiesPerPage);
        pageText.text = (currentPage + 1).ToString() + "/" + maxPages;

        feedItems.Sort((rssreader.items x, rssreader.items y) =>
        {
            // y before x sorts newest first.
            return DateTime.Compare(ConvertPubDateToDateTime(y.pubDate), ConvertPubDateToDateTime(x.pubDate));
        });

        // Started before Populate so images can arrive while the rows already exist; each download
        // writes mediaImage onto the shared story objects.
        StartCoroutine(PopulateAllfeedImages());

        Populate();

        contentGrid.SetActive(true);

    }
    private DateTime ConvertPubDateToDateTime(string pubDate)
    {
        DateTime temp = new DateTime();
        // Only the first 25 characters are parsed, dropping what follows them. Shorter, empty or
        // unreadable dates become DateTime.MinValue, which the seven-day filter then drops.
        if (!string.IsNullOrEmpty(pubDate) && pubDate.Length >= 25)
        {

            DateTime.TryParse(pubDate.Remove(25), out temp);
        }
        return temp;
    }

    public IEnumerator PopulateAllfeedImages()
    {
        // Iterates a copy so that Refresh clearing feedItems cannot break this loop.
        List<rssreader.items> tempfeedItems = new List<rssreader.items>(feedItems);
        foreach (rssreader.items item in tempfeedItems)
        {
            if (item != null)
            {
                string input = item.mediaContent;
                // Strips any query string: a.jpg?w=300 becomes a.jpg. An index of 0 or -1 leaves
                // the URL unchanged.
                int index = input.IndexOf("?");
                if (index > 0)
                    input = input.Substring(0, index);

                WWW www = new WWW(input);
                yield return www;
                if (www.error != null)
                {
                    item.mediaImage = defaultImage;
                }
                else
                {
                    // An 8×8 texture is the size Unity's WWW returns when the data could not be
                    // decoded as an image, so it is treated as a failure too.
                    if (www.texture.width == 8 && www.texture.height == 8)
                    {
                        item.mediaImage = defaultImage;
                    }
                    else
                    {
                        item.mediaImage = www.texture;
                    }

                }

                //hack workaround
                www.Dispose();
                www = null;
                // Runs after every image, so memory no longer referenced is released as the
                // downloads proceed.
                Resources.UnloadUnusedAssets();
            }
        }
    }

    private void Populate()
    {
        if (feedItems.Count > 0)
        {
            nothingToDisplay.SetActive(false);

            //First page of the news
            int start = (feedItems.Count - (feedItems.Count - (currentPage * storiesPerPage)));
            // start reduces to currentPage * storiesPerPage: on page index 2 with 20 per page,
            // start is 40 and the rows cover indices 40 to 59, cut at the list end.
            int current = start;
            bool featureset = false;
            // The loop variable is unused. The loop only gives enough passes, and current walks
            // the page range.
            foreach (rssreader.items item in feedItems)
            {
                if (current <= (start + storiesPerPage - 1) && current < feedItems.Count)
                {

                    //if the first item in the page is a featured story, populate the front news feed with the story
                    if (!string.IsNullOrEmpty(feedItems[current].mediaContent) && !featureset)
                    {
                        // Only a story whose image is not on this particular host can be featured.
                        // A story on that host becomes a plain snippet, and the next story with an
                        // image is tried.
                        if (!feedItems[current].mediaContent.Contains("cbr.imgix.net"))
                        {
                            GameObject temp = Instantiate(featuredPrefab);
                            temp.GetComponent<NewsFeature>().PopulatePrefab(feedItems[current]);
                            temp.transform.SetParent(contentGrid.transform, false);
                            // The featured story moves to the top even when it is not the first
                            // story on the page. featureset limits each page to one.
                            temp.transform.SetAsFirstSibling();
                            featureset = true;
                        }
                        else
                        {
                            GameObject temp = Instantiate(snippetPrefab);
                            temp.GetComponent<NewsSnippet>().PopulatePrefab(feedItems[current]);
                            temp.transform.SetParent(contentGrid.transform, false);
                        }

                        current++;
                    }
                    else //otherwise populate a normal snippet item
                    {
                        GameObject temp = Instantiate(snippetPrefab);
                        temp.GetComponent<NewsSnippet>().PopulatePrefab(feedItems[current]);
                        temp.transform.SetParent(contentGrid.transform, false);
                        current++;
                    }
                }
            }
        }
        else
        {
            // With no stories the interstitial and loading overlay are dropped and the empty
            // notice is shown instead.
            Debug.Log("NO ITEMS IN NEWS FEED");
            Interstitial(false);
            nothingToDisplay.SetActive(true);
            HideLoading();
        }
    }

    public void GetFirstItems()
    {
        if (currentPage != 0)
        {
            currentPage = 0;
            CleanUp();
            Populate();
            StartCoroutine(ResetScrollviewPostion());
        }
    }

    public void GetPreviousItems()
    {
        // True for any page but the first, that is currentPage != 0.
        if (currentPage + 1 != 1)
        {
            currentPage--;
            CleanUp();
            Populate();
            StartCoroutine(ResetScrollviewPostion());
        }

    }

    public void GetNextItems()
    {
        // Stops when the current page is the last one.
        if (currentPage + 1 != maxPages)
        {
            currentPage++;
            CleanUp();
            Populate();
            StartCoroutine(ResetScrollviewPostion());
        }
    }

    public void GetLastItems()
    {
        if (currentPage + 1 != maxPages)
        {
            // Jumps straight to the final zero-based page.
            currentPage = maxPages - 1; // this is technically the last page
            CleanUp();
            Populate();
            StartCoroutine(ResetScrollviewPostion());
        }
    }

    private void CleanUp()
    {
        contentGrid.transform.DestroyChildObjects();
        // The label is rewritten here because currentPage has already changed before CleanUp runs.
        pageText.text = (currentPage + 1).ToString() + "/" + maxPages;
    }

    public void Refresh()
    {
        // Stops any feed or image coroutine still running, so a stale load cannot add stories to
        // the list being rebuilt.
        StopAllCoroutines();
        nothingToDisplay.SetActive(false); ;
        CleanUp();
        feedItems.Clear();
        StartCoroutine(GetAllFeeds());
        StartCoroutine(ResetScrollviewPostion());
    }

    IEnumerator ResetScrollviewPostion()
    {
        // Turning the layout group off for a frame and back on makes it lay out the new rows
        // again.
        contentGrid.GetComponent<VerticalLayoutGroup>().enabled = false;
        yield return new WaitForEndOfFrame();
        contentGrid.GetComponent<VerticalLayoutGroup>().enabled = true;
    }

    public void ShowLoading()
    {
        loading.SetActive(true);
        nothingToDisplay.SetActive(false);
        Debug.Log("ShowLoading ");
        Image tempImage = loading.GetComponent<Image>();
        Color temp = tempImage.color;
        // The loading panel is made active but fully transparent, so it shows nothing while the
        // grid is empty.
        temp.a = 00f;
        tempImage.color = temp;

    }

    public void HideLoading()
    {
        Interstitial(false);
        Debug.Log("HideLoading news reviews");
        Image tempImage = loading.GetComponent<Image>();
        Color temp = tempImage.color;
        // HideLoading puts the alpha back to this value before deactivating the panel.
        temp.a = 192;
        tempImage.color = temp;
        loading.SetActive(false);
    }

    void Update()
    {
        // While the grid is empty and nothing else covers it, the transparent loading panel is
        // shown. Once rows exist, the loading panel or interstitial is hidden.
        if (contentGrid.transform.childCount <= 0)
        {
            if (!InterstitialPanel.isActiveAndEnabled)
            {
                if (!loading.activeInHierarchy && !nothingToDisplay.activeInHierarchy)
                {
                    ShowLoading();
                }
            }
        }
        else
        {
            if (loading.activeInHierarchy)
            {
                HideLoading();
            }
            else if (InterstitialPanel.isActiveAndEnabled)
            {
                HideLoading();
            }
        }

    }
    void Interstitial(bool active)
    {
        // Hiding sets the latch to false, so after that neither Start, Awake nor
        // Interstitial(true) shows the panel again.
        if (showInterstitial)
        {
            InterstitialPanel.SetActive(active);
            showInterstitial = active;
        }
    }
}
