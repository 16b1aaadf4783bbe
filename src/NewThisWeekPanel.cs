/*
 * Downloads a new-releases web page, cuts out the JSON object embedded in it and lists the items
 * of its first page of results, twenty per screen, with first, previous, next and last paging.
 * Start and Refresh launch the download coroutine, and its callback OnScrapeFinished fills two
 * parallel lists sorted by title. localDiamondItems is paged by position, and newThisWeekContent
 * is searched by diamond number to pair each shown item with its content. GetDiamondItems copies
 * the current slice and passes it to GetDiamondItemsFromList, which calls back at once, so
 * OnItemsReceived rebuilds the scroll view and nav buttons before GetDiamondItems returns. The
 * skip field holds the index of the first item on the current page.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class NewThisWeekPanel : MoveableMainPanel
{
    //
    // DELEGATES
    //

    public delegate void ScrapeNewReleasesDelegate(bool success, string error, string text);
    public delegate void GetDiamondItemsFromListDelegate(DiamondItem[] items);

    //
    // PRIVATE VARIABLES
    // 

    // Used for sorting results
    private List<NewThisWeekContent> newThisWeekContent = new List<NewThisWeekContent>();

    //
    // CONSTANTS
    // 

    private const int limit = 20;

    //
    // SERIALIZED
    //

    [SerializeField] private GameObject newThisWeekPrefab = null;
    [SerializeField] private ScrollRect scrollView = null;

    [SerializeField] private Button firstButton = null;
    [SerializeField] private Button previousButton = null;
    [SerializeField] private Button nextButton = null;
    [SerializeField] private Button lastButton = null;

    [SerializeField] private Text pageCountText = null;

    [SerializeField] private PullListBrowsePreview previewPopup = null;

    /// <summary>
    /// Shown only when the download fails with an unresolved-host error; Refresh hides it again.
    /// </summary>
    public GameObject offlineObject;

    //
    // PRIVATE
    //

    private int skip;
    /// <summary>
    /// Number of parsed feed items, counted from newThisWeekContent; paging bounds every slice by
    /// it.
    /// </summary>
    private int itemCount;
    /// <summary>
    /// Pages needed for itemCount at limit items each, rounded up; 0 when the feed is empty.
    /// </summary>
    private int pageCount;
    /// <summary>
    /// The feed's items in title order, as newThisWeekContent; paging indexes into this list by
    /// position.
    /// </summary>
    private List<DiamondItem> localDiamondItems;

    void Start()
    {
        previewPopup.gameObject.SetActive(false);

        App.UI.LoadingPanel.SetActive(true);
        // skip is still 0 here, so every nav button is disabled and the counter reads 0/0 until
        // the download finishes.
        UpdateNavInput(0, 0);
        localDiamondItems = new List<DiamondItem>();

        StartCoroutine(ScrapeNewReleasesWebPage(OnScrapeFinished));
    }

    //
    // WEB PAGE SCRAPING
    //

    public IEnumerator ScrapeNewReleasesWebPage(ScrapeNewReleasesDelegate callback)
    {
        WWW www = new WWW("https://retailerservices.diamondcomics.com/Widgets/NewReleases/YOUR_WIDGET_ID");

        // The request is polled once per frame, so the code below runs only after the download has
        // completed or failed.
        while (!www.isDone)
            yield return null;

        Dictionary<string,object> response = new Dictionary<string, object>();
        response.Add("success", (bool) false);
        response.Add("text", (string) string.Empty);

        // On failure the error message travels in the text slot, and the callback's error argument
        // is always empty, so OnScrapeFinished reads the message from text.
        if (string.IsNullOrEmpty(www.error))
        {
            response["success"] = true;
            response["text"] = www.text;
        }
        else
        {
            response["success"] = false;
            response["text"] = www.error;
        }
        // The body or error string was already stored in the dictionary, so disposing here loses
        // nothing the callback needs.
        www.Dispose();

        // Return results by invoking callback method
        if (callback != null)
            callback(bool.Parse(response["success"].ToString()), string.Empty, response["text"].ToString());
    }

    //
    // BUTTONS
    //     

    public void First()
    {
        skip = 0;
        GetDiamondItems();
    }

    public void Last()
    {
        // When itemCount divides evenly the last page starts one page earlier. With 45 items a is
        // 0 and skip is 2*20 = 40; with 40 items a is 1 and skip is (2-1)*20 = 20.
        int a = itemCount % limit == 0 ? 1 : 0;
        skip = (itemCount / limit - a) * limit;
        GetDiamondItems();
    }

    public void Next()
    {
        // No bounds check: the button is disabled on the last page by UpdateNavInput.
        skip += limit;
        GetDiamondItems();
    }

    public void Previous()
    {
        // No bounds check: the button is disabled on the first page by UpdateNavInput.
        skip -= limit;
        GetDiamondItems();
    }

    public void Preview(DiamondItem item)
    {
        previewPopup.Activate(item);
    }

    private void OnScrapeFinished(bool success, string error, string text)
    {
        if (success)
        {
            // The JSON runs from the first '{' up to the first "};". The +1 keeps the '}' and
            // drops the ';'. For var x = {"a":1}; trimStart is 8, trimEnd is 15, and the substring
            // is {"a":1}.
            int trimStart = text.IndexOf('{');
            int trimEnd = text.IndexOf("};") + 1;
            string trimmedText = text.Substring(trimStart, trimEnd - trimStart);

            // Parse text as JSON
            SimpleJSON.JSONNode rootNode = SimpleJSON.JSON.Parse(trimmedText);
            SimpleJSON.JSONNode pageItemsNode = rootNode["pageItems"];
            // Only the first entry of pageItems is read.
            SimpleJSON.JSONNode firstPageItems = pageItemsNode[0];
            foreach (SimpleJSON.JSONNode currentItem in firstPageItems.Childs)
            {
                newThisWeekContent.Add(new NewThisWeekContent(currentItem));

                // MainDesc copies Title, so both lists sort on the same text. IssueNo is left
                // empty.
                DiamondItem tempItem = new DiamondItem();
                tempItem.DiamondNo = (string)currentItem["DiamdNo"];
                tempItem.StockNo = (string)currentItem["StockNo"];
                tempItem.FullTitle = (string)currentItem["Title"];
                tempItem.MainDesc = (string)currentItem["Title"];
                tempItem.IssueNo = string.Empty;
                tempItem.Publisher = (string)currentItem["Publisher"];
                tempItem.Category = (string)currentItem["Category"];
                localDiamondItems.Add(tempItem);
            }

            // Release titles sorted by title
            newThisWeekContent.Sort((NewThisWeekContent a, NewThisWeekContent b) => { return a.title.CompareTo(b.title); });
            // Sorting both lists by title keeps each page of localDiamondItems in the same order
            // OnItemsReceived later sorts by.
            localDiamondItems.Sort((DiamondItem a, DiamondItem b) => { return string.Compare(a.MainDesc, b.MainDesc); });

            // Display results
            skip = 0;
            itemCount = newThisWeekContent.Count;
            if (itemCount == 0)
            {
                pageCount = 0;
            }
            else
            {
                // Rounds up: 45 items give 2 + 1 = 3 pages, and 40 items give 2 + 0 = 2.
                int r = itemCount % limit == 0 ? 0 : 1;
                pageCount = itemCount / limit + r;
            }

            // Get list of items for the current page
            GetDiamondItems();

        } else
        {
            App.UI.LoadingPanel.SetActive(false);
            Debug.Log(text);
            // Only an unresolved-host error shows the offline object; any other failure just hides
            // the loading panel.
            if (text.Contains("Could not resolve host"))
                offlineObject.SetActive(true);
        }
    }

    //
    // DISPLAY RESULTS
    //            

    private void GetDiamondItems()
    {
        App.UI.LoadingPanel.SetActive(true);
        // Clamps the slice to the list end. With skip 40 and 45 items, maxIndex is 45 and the page
        // holds items 40 to 44.
        int maxIndex = Mathf.Min(skip + limit, itemCount);
        List<DiamondItem> list = new List<DiamondItem>(maxIndex - skip);
        for (int i = skip; i < maxIndex; i++)
            list.Add(localDiamondItems[i]);

        // The callback runs synchronously on an array copy, so clearing the list afterwards does
        // not touch what was displayed.
        GetDiamondItemsFromList(list, OnItemsReceived);
        list.Clear();
    }

    private void OnItemsReceived(DiamondItem[] items)
    {
        // Previous page rows are destroyed before the new ones are built, including when items is
        // null.
        scrollView.content.DestroyChildObjects();
        if (items != null)
        {
            List<Tuple<NewThisWeekContent, DiamondItem>> candidates = new List<Tuple<NewThisWeekContent, DiamondItem>>();
            foreach (DiamondItem item in items)
            {
                // Find returns the first content entry with the same diamond number. An item with
                // no match gets no row.
                NewThisWeekContent current = newThisWeekContent.Find(c => c.diamondNo == item.DiamondNo);
                if (current != null)
                    candidates.Add(new Tuple<NewThisWeekContent, DiamondItem>(current, item));
            }

            // Sort
            candidates.Sort(
                (Tuple<NewThisWeekContent, DiamondItem> a, Tuple<NewThisWeekContent, DiamondItem> b) => { return a.Item1.title.CompareTo(b.Item1.title); }
            );

            // Instantiate list of items
            foreach (Tuple<NewThisWeekContent, DiamondItem> item in candidates)
            {
                GameObject obj = Instantiate(newThisWeekPrefab);
                obj.transform.SetParent(scrollView.content, false);
                NewThisWeekItem c = obj.GetComponent<NewThisWeekItem>();
                c.Construct(item.Item1, item.Item2);
            }
        }

        // Enable/disable nav buttons depending on current page
        LayoutRebuilder.ForceRebuildLayoutImmediate(scrollView.content);
        // The forced layout rebuild lets the reset to 1, the top of the list, apply to the new
        // content size.
        scrollView.verticalNormalizedPosition = 1f;
        // Converts skip to a 1-based page: skip 40 gives page 3.
        int currentPage = skip / limit + 1;
        UpdateNavInput(currentPage, pageCount);
        App.UI.LoadingPanel.SetActive(false);
    }

    private void UpdateNavInput(int currentPage, int pageCount)
    {
        // First and previous depend on skip, while last and next compare the pages. On page 3 of 3
        // only first and previous stay enabled.
        firstButton.interactable = skip > 0;
        lastButton.interactable = currentPage < pageCount;
        previousButton.interactable = skip > 0;
        nextButton.interactable = currentPage < pageCount;
        if (pageCount == 0)
            pageCountText.text = "0/0";
        else
            pageCountText.text = currentPage + "/" + pageCount;
    }

    public void Refresh()
    {
        offlineObject.SetActive(false);
        previewPopup.gameObject.SetActive(false);
        App.UI.LoadingPanel.SetActive(true);
        UpdateNavInput(0, 0);
        // Both lists are emptied before the new download, because OnScrapeFinished appends to
        // them.
        newThisWeekContent.Clear();
        if (localDiamondItems != null)
            localDiamondItems.Clear();
        StartCoroutine(ScrapeNewReleasesWebPage(OnScrapeFinished));
    }

    public void GetDiamondItemsFromList(List<DiamondItem> dItemsList, GetDiamondItemsFromListDelegate callback)
    {
        // Returns immediately through the callback, so GetDiamondItems finishes only after
        // OnItemsReceived has run.
        callback(dItemsList.ToArray());
    }
}
