/*
 * Shows a user's checklist entries one page at a time for a single publisher filter, using data
 * from ChecklistDB. A refresh runs GetCount. Its callback OnCountReceived calls GetItems, whose
 * callback OnItemsReceived builds the grid rows and sets the pager. The paging methods move offset
 * and then call GetItems directly. Add, remove, convert and edit send a ChecklistDB request,
 * adjust itemCount locally and reload the affected page from their callbacks. Subclasses decide
 * whether the data is owned or wishlist entries and where the filter string is stored.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections.Generic;

public abstract class ChecklistPanel : MonoBehaviour, ITabActivateListener
{
    /// <summary>
    /// Page size and the divisor in every page calculation, so it must stay above zero.
    /// </summary>
    [MinValue(1)]
    [SerializeField]
    private int maxItemsToPull = 20;
    [SerializeField]
    private GameObject checklistItemPrefab;
    [SerializeField]
    private GridLayoutGroup grid;
    [SerializeField]
    private ScrollRect scrollView;
    [SerializeField]
    private Text filterTitleText;
    [SerializeField]
    private GameObject loadingWidget;
    [SerializeField]
    private GameObject nothingToDisplayWidget;
    [SerializeField]
    private Button firstButton;
    [SerializeField]
    private Button lastButton;
    [SerializeField]
    private Button previousButton;
    [SerializeField]
    private Button nextButton;
    [SerializeField]
    private Text pageCountText;
    [SerializeField]
    private ChecklistAddPanel addPanel;
    [SerializeField]
    private ChecklistEditPanel editPanel;

    //Pagination info
    private int offset;
    /// <summary>
    /// Number of pages for itemCount at maxItemsToPull per page; only RecalculatePageCount sets it,
    /// and GetCount resets it to zero.
    /// </summary>
    private int pageCount;
    /// <summary>
    /// Total number of entries for the current filter; it comes from the count query and is then
    /// adjusted locally by add, remove and convert, without a new count query.
    /// </summary>
    private int itemCount;

    //Nullable. Represents what items are being displayed at the moment
    private List<ChecklistItem> items;

    /// <summary>
    /// True once a count or page load has finished; GetCount and SetSearchString clear it, and
    /// SetSearchString ignores calls while it is false.
    /// </summary>
    private bool waitingToLoad = false;

    public ChecklistItem itemToEdit;

    /// <summary>
    /// Makes OnTabActivated show the filter panel only on the first activation that finds nothing
    /// loaded.
    /// </summary>
    private bool firstTimeOpened = true;

    public GameObject filterPanel;

    /// <summary>
    /// Selects the owned or wishlist queries in ChecklistDB and sets the Owned flag on entries
    /// created by OnAddNewItem.
    /// </summary>
    protected abstract bool ItemsAreOwned { get; }

    /// <summary>
    /// Stored publisher code of the active filter; the value ALL PUBLISHERS switches to the
    /// unfiltered queries.
    /// </summary>
    protected abstract string SearchString { get; set; }

    /// <summary>
    /// Maps the display names the user sees to the publisher codes stored on entries and used as
    /// SearchString.
    /// </summary>
    private Dictionary<string, string> publishers = new Dictionary<string, string>
    {
        {"Archie Comics", "ARCHIE COMIC PUBLICATIONS"},
        {"Boom! Studios", "BOOM! STUDIOS"},
        {"Dark Horse Comics", "DARK HORSE COMICS"},
        {"DC / Vertigo", "DC COMICS" },
        {"Dell Comics", "DELL COMICS" },
        {"Dynamite Entertainment", "D.E./DYNAMITE ENTERTAINMENT" },
        {"Gold Key", "GOLD KEY" },
        {"Harvey Comics", "HARVEY COMICS" },
        {"IDW Publishing", "IDW PUBLISHING" },
        {"Image Comics", "IMAGE COMICS" },
        {"Marvel Comics", "MARVEL COMICS" },
        {"Oni Press", "ONI PRESS INC." },
        {"Titan Comics", "TITAN COMICS" },
        {"Top Cow", "TOP COW" },
        {"Top Shelf Productions", "TOP SHELF PRODUCTIONS" },
        {"Valiant Entertainment", "VALIANT ENTERTAINMENT LLC" },
        {"Viz Media", "VIZ MEDIA LLC" },
        {"Other", "OTHER" },
        {"All Publishers", "ALL PUBLISHERS"}
    };

    /// <summary>
    /// Reverse lookup from the stored code to its display name, e.g. MARVEL COMICS gives Marvel
    /// Comics; a code not in the dictionary gives an empty string.
    /// </summary>
    public string DisplayableSearchString
    {
        get
        {
            string result = string.Empty;

            foreach (string key in publishers.Keys)
            {
                if (publishers[key] == SearchString)
                {
                    result = key;
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Display names only, copied into a new array on each call, so changes to the array do not
    /// reach the dictionary.
    /// </summary>
    public string[] Publishers
    {
        get
        {
            List<string> listOfPublishers = new List<string>(publishers.Keys.ToArray() as string[]);
            return listOfPublishers.ToArray();
        }
    }

    protected virtual void Start()
    {
        addPanel.onAddEvent = OnAddNewItem;
    }

    /// <summary>
    /// Applies a new filter and reloads from page 1; the call is ignored while a load is pending or
    /// when the code matches the current filter.
    /// </summary>
    public void SetSearchString(string searchString)
    {
        if (!waitingToLoad)
        {
            return;
        }

        if (searchString != SearchString)
        {
            waitingToLoad = false;

            SearchString = searchString;

            filterTitleText.text = DisplayableSearchString.ToUpper();

            offset = 0;

            CleanUp();
            GetCount();
        }
    }

    /// <summary>
    /// Loads only when no page is held, that is on first activation or after CleanUp left items
    /// null; otherwise the existing page is kept.
    /// </summary>
    public void OnTabActivated()
    {
        addPanel.Deactivate();

        if (items == null)
        {
            addPanel.Deactivate();

            filterTitleText.text = DisplayableSearchString.ToUpper();

            if (firstTimeOpened)
            {
                if(filterPanel != null)
                {
                    Debug.Log("FISRT TIME OPEN Check");
                    filterPanel.SetActive(true);
                }
                

                firstTimeOpened = false;
            }
            
            GetCount();
        }
    }

    public void GetFirstItems()
    {
        offset = 0;

        CleanUp();
        GetItems();
    }

    /// <summary>
    /// Offset of the last page's first entry. With 20 per page, 45 entries leave remainder 5, so
    /// dif is 0 and offset is 40; 40 entries leave remainder 0, so dif is 1 and offset is 20.
    /// </summary>
    public void GetLastItems()
    {
        int dif = itemCount % maxItemsToPull == 0 ? 1 : 0;
        offset = (itemCount / maxItemsToPull - dif) * maxItemsToPull;

        CleanUp();
        GetItems();
    }

    /// <summary>
    /// The Previous button is enabled only when offset is above zero, so the step stays in range.
    /// </summary>
    public void GetPreviousItems()
    {
        offset -= maxItemsToPull;

        CleanUp();
        GetItems();
    }

    /// <summary>
    /// The Next button is enabled only while the current page is before the last, so offset stays
    /// below itemCount.
    /// </summary>
    public void GetNextItems()
    {
        offset += maxItemsToPull;

        CleanUp();
        GetItems();
    }

    public void ShowAddPanel()
    {
        addPanel.Activate();
    }

    /// <summary>
    /// Decrements itemCount before the delete is confirmed, so OnItemRemoved can check whether the
    /// current page still has entries.
    /// </summary>
    public void RemoveItem(ChecklistItem item)
    {
        itemCount--;

        ShowLoading();

        ChecklistDB.DeleteChecklistItem(item, OnItemRemoved);
    }

    /// <summary>
    /// Moves an entry to the other list. This panel drops it from its count, and a sibling
    /// ChecklistPanel showing the same publisher code is told to add it and update its pager.
    /// </summary>
    public void ConvertItem(ChecklistItem item)
    {
        itemCount--;

        ShowLoading();

        ChecklistDB.ConvertChecklistItem(item, OnItemConverted);

        //Try add to any open collection panel

        ChecklistPanel targetScript = this.GetComponentInSiblings<ChecklistPanel>(false);

        // The Unity bool conversion of targetScript also skips a sibling whose object was
        // destroyed.
        if (targetScript && item.Publisher == targetScript.SearchString)
        {
            targetScript.TryAddNewItemToGrid(item, true);
            targetScript.itemCount++;

            int currentPage = (targetScript.offset / targetScript.maxItemsToPull) + 1;

            targetScript.RecalculatePageCount(currentPage);

            targetScript.firstButton.interactable = targetScript.offset > 0;
            targetScript.lastButton.interactable = currentPage < targetScript.pageCount;

            targetScript.previousButton.interactable = targetScript.offset > 0;
            targetScript.nextButton.interactable = currentPage < targetScript.pageCount;
        }
    }

    public void EditItem(ChecklistItem item)
    {
        ShowLoading();

        ChecklistDB.EditChecklistItem(item, OnItemEdited);
    }

    /// <summary>
    /// Stores the entry for later edits, then activates the edit panel before filling it.
    /// </summary>
    public void OpenEditPanel(ChecklistItem item)
    {
        itemToEdit = item;

        editPanel.Activate();

        editPanel.Populate(item);
    }

    /// <summary>
    /// Removes all row objects and drops items; a null items is what lets OnTabActivated reload.
    /// </summary>
    private void CleanUp()
    {
        grid.transform.DestroyChildObjects();

        items = null;
    }

    /// <summary>
    /// Resets the pager to an unknown state and disables navigation until OnCountReceived arrives.
    /// </summary>
    private void GetCount()
    {
        pageCount = 0;
        itemCount = 0;

        waitingToLoad = false;

        firstButton.interactable = false;
        lastButton.interactable = false;

        previousButton.interactable = false;
        nextButton.interactable = false;

        pageCountText.text = "?/?";

        nothingToDisplayWidget.SetActive(false);

        ShowLoading();
        
        // ALL PUBLISHERS uses a separate count query instead of filtering by that code.
        if(SearchString != "ALL PUBLISHERS")
        {
            ChecklistDB.GetChecklistCount(SearchString, ItemsAreOwned, OnCountReceived);
        }
        else
        {
            ChecklistDB.GetAllChecklistCount(SearchString, ItemsAreOwned, OnCountReceived);
        }
    }

    /// <summary>
    /// Requests the page that starts at offset; OnItemsReceived rebuilds the grid, so the viewport
    /// stays hidden until then.
    /// </summary>
    private void GetItems()
    {        
        grid.gameObject.transform.DestroyChildObjects();

        ShowLoading();
        scrollView.viewport.gameObject.SetActive(false);

        filterTitleText.text = DisplayableSearchString.ToUpper();

        firstButton.interactable = false;
        lastButton.interactable = false;
        
        nextButton.interactable = false;
        previousButton.interactable = false;

        if(SearchString != "ALL PUBLISHERS")
        {
            ChecklistDB.GetChecklistItems(offset, maxItemsToPull, ItemsAreOwned, SearchString, OnItemsReceived);
        }
        else if (ItemsAreOwned)
        {
            ChecklistDB.GetAllChecklistItems(offset, maxItemsToPull, ItemsAreOwned, SearchString, OnItemsReceived);
        }
        else
        {
            ChecklistDB.GetAllWishlistItems(offset, maxItemsToPull, SearchString, OnItemsReceived);
        }
    }

    /// <summary>
    /// Stores the total and loads the first page when there is anything to show; an empty or failed
    /// count ends the load here, with waitingToLoad set.
    /// </summary>
    private void OnCountReceived(bool success, string error, long count)
    {
        if (success)
        {
            itemCount = (int)count;

            nothingToDisplayWidget.SetActive(count == 0); /* We do it here to prevent the widget from beign loaded to fast */
            RecalculatePageCount(1);

            if (count > 0)
            {

                ShowLoading();
            }
            else
            {
                HideLoading();
            }

            if (count > 0)
            {
                GetItems();
                
            }
            else
            {
                waitingToLoad = true;
            }
        }
        else
        {
            Debug.Log(error);
            HideLoading();
            waitingToLoad = true;
        }
    }

    /// <summary>
    /// Builds one row per received entry in the order given, then sets the page label and enables
    /// only the navigation buttons that lead to existing pages.
    /// </summary>
    private void OnItemsReceived(bool success, string error, ChecklistItem[] checklistItems)
    {
        new WaitForEndOfFrame();
        HideLoading();

        // A failed request brings no items: its error is logged and the page is shown empty.
        if (!success)
        {
            Debug.LogError(error);
        }
        items = new List<ChecklistItem>(checklistItems ?? new ChecklistItem[0]);

        foreach (ChecklistItem c in items)
        {
            AddNewItemToGrid(c);
        }

        // e.g. offset 20 with 20 per page and 45 entries is page 2 of 3, so all four buttons are
        // enabled.
        int currentPage = (offset / maxItemsToPull) + 1;

        RecalculatePageCount(currentPage);

        Debug.Log("Current page: " + currentPage);

        firstButton.interactable = offset > 0;
        lastButton.interactable = currentPage < pageCount;

        previousButton.interactable = offset > 0;
        nextButton.interactable = currentPage < pageCount;

        pageCountText.text = currentPage + "/" + pageCount;

        scrollView.viewport.gameObject.SetActive(true);
        // A value of 1 scrolls the list back to its top.
        scrollView.verticalNormalizedPosition = 1f;

        waitingToLoad = true;
    }

    /// <summary>
    /// After a confirmed delete, reloads the current page or steps back one page; with no entries
    /// left it shows the empty widget instead.
    /// </summary>
    private void OnItemRemoved(bool success, string error)
    {
        if (success)
        {
            CleanUp();

            // When the current page now lies past the last entry (e.g. 21 -> 20 items on page 2),
            // the panel steps back one page.
            if (offset >= itemCount && itemCount > 0)
            {
                HideLoading();

                GetPreviousItems();
            }
            else if (itemCount > 0)
            {
                GetItems();
            }
            else
            {
                HideLoading();
                nothingToDisplayWidget.SetActive(true);
            }

            int currentPage = (offset / maxItemsToPull) + 1;

            RecalculatePageCount(currentPage);
        }
        else
        {
            HideLoading();

            Debug.LogError(error);
        }
    }

    /// <summary>
    /// Same page handling as OnItemRemoved, for an entry moved to the other list.
    /// </summary>
    private void OnItemConverted(bool success, string error)
    {
        if (success)
        {
            CleanUp();

            if (offset >= itemCount && itemCount > 0)
            {
                HideLoading();

                GetPreviousItems();
            }
            else if (itemCount > 0)
            {
                GetItems();
            }
            else
            {
                HideLoading();
                nothingToDisplayWidget.SetActive(true);
            }

            int currentPage = (offset / maxItemsToPull) + 1;

            RecalculatePageCount(currentPage);
        }
        else
        {
            HideLoading();

            Debug.LogError(error);
        }
    }
    /// <summary>
    /// Same page handling as OnItemRemoved. An edit leaves itemCount unchanged, so the page is
    /// normally reloaded in place, and the edit panel closes only on success.
    /// </summary>
    private void OnItemEdited(bool success, string error)
    {
        if (success)
        {
            CleanUp();

            if (offset >= itemCount && itemCount > 0)
            {
                HideLoading();

                GetPreviousItems();
            }
            else if (itemCount > 0)
            {
                GetItems();
            }
            else
            {
                HideLoading();
                nothingToDisplayWidget.SetActive(true);
            }

            int currentPage = (offset / maxItemsToPull) + 1;

            RecalculatePageCount(currentPage);

            editPanel.Deactivate();
        }
        else
        {
            HideLoading();

            Debug.LogError(error);
        }
    }

    /// <summary>
    /// Builds an entry from the add form and saves it. It then shows the entry on this filter's
    /// page, or switches the filter to the entry's publisher.
    /// </summary>
    private void OnAddNewItem(string publisher, string title, string issue, string year, string condition)
    {
        Debug.Log("On add event");
        ChecklistItem item = new ChecklistItem();
        // Display names not in the dictionary are stored as OTHER.
        if (!publishers.ContainsKey(publisher))
        {
            item.Publisher = "OTHER";
        }
        else
        {
            item.Publisher = publishers[publisher];
        }

        item.Title = title;

        // An empty issue is stored as -1; any other text must parse as an integer, or int.Parse
        // throws.
        if (string.IsNullOrEmpty(issue))
        {
            item.Issue = -1;
        }
        else
        {
            item.Issue = int.Parse(issue);
        }
        
        item.Year = year;
        item.Condition = condition;
        item.Owned = ItemsAreOwned;
        // A fresh Guid for each entry; ObjectId stays empty until OnItemSaved fills it from the
        // stored copy.
        item.Guid = Guid.NewGuid().ToString();

        ChecklistDB.SaveChecklistItem(item, OnItemSaved);

        if (item.Publisher == SearchString)
        {
            TryAddNewItemToGrid(item, true);

            itemCount++;

            int currentPage = (offset / maxItemsToPull) + 1;

            RecalculatePageCount(currentPage);

            firstButton.interactable = offset > 0;
            lastButton.interactable = currentPage < pageCount;

            previousButton.interactable = offset > 0;
            nextButton.interactable = currentPage < pageCount;
        }
        else
        {
            Debug.Log("Adding from diferent publisher that currently on");
            // Has no effect while a load is pending, since SetSearchString checks waitingToLoad.
            SetSearchString(item.Publisher);
            Debug.Log("SET STRING SEARCH" + item.Publisher);
        }
    }

    /// <summary>
    /// Chooses how to refresh after a new entry, based on where the entry would sort among the rows
    /// now shown. Every branch reloads the current page except one: when the page is full and the
    /// entry sorts after every row, it moves to the next page. For example, with 20 per page and 20
    /// rows, insert 20 goes to GetNextItems.
    /// </summary>
    protected void TryAddNewItemToGrid(ChecklistItem item, bool forceButtonsActive)
    {
        Debug.Log("TryAddNewItemToGrid"+item.DisplayTitle);
        ChecklistPrefabItem[] childArray = grid.GetComponentsInChildren<ChecklistPrefabItem>(true);

        bool firstPage = offset == 0;
        int insert = GetInsertPosition(item, childArray);

        Debug.Log("firstPage: " + firstPage);
        Debug.Log("insert: " + insert);

        if (firstPage && insert == -1)
        {
            Debug.Log("0");
            GetItems();
        }
        else if (insert > -1)
        {
            Debug.Log("2");
            if (childArray.Length < maxItemsToPull)
            {
                Debug.Log("3");
                GetItems();
                nothingToDisplayWidget.SetActive(false);
            }
            else if (insert < childArray.Length)
            {
                Debug.Log("4");
                GetItems();
                nothingToDisplayWidget.SetActive(false);
            }
            else if (childArray.Length >= maxItemsToPull)
            {
                Debug.Log("5");
                GetNextItems();
            }
        }
        else
        {
            GetItems();
        }
    }

    /// <summary>
    /// Appends a row with its buttons enabled; SetParent with false keeps the prefab's local layout
    /// values under the grid.
    /// </summary>
    private void AddNewItemToGrid(ChecklistItem item)
    {
        GameObject gameObject = Instantiate<GameObject>(checklistItemPrefab);

        ChecklistPrefabItem script = gameObject.GetComponent<ChecklistPrefabItem>();
        script.SetInfo(item, true);

        Transform transform = gameObject.GetComponent<Transform>();
        transform.SetParent(grid.transform, false);
        transform.SetAsLastSibling();
        transform.localScale = Vector3.one;
    }

    private void InsertNewItemIntoGrid(ChecklistItem item, int index, bool forceButtonsActive)
    {
        GameObject gameObject = Instantiate<GameObject>(checklistItemPrefab);

        ChecklistPrefabItem script = gameObject.GetComponent<ChecklistPrefabItem>();
        script.SetInfo(item, forceButtonsActive);

        Transform transform = gameObject.GetComponent<Transform>();
        transform.SetParent(grid.transform, false);
        transform.SetSiblingIndex(index);
        transform.localScale = Vector3.one;

        if (items == null)
        {
            items = new List<ChecklistItem>();
        }
        items.Insert(index, item);

        nothingToDisplayWidget.SetActive(false);
    }

    /// <summary>
    /// Rounds up: 45 entries at 20 per page give 2 full pages plus 1, so 3 pages, while 40 entries
    /// give exactly 2.
    /// </summary>
    private void RecalculatePageCount(int currentPage)
    {
        if (itemCount == 0)
        {
            pageCount = 0;

            pageCountText.text = "0/0";
        }
        else
        {
            int dif = itemCount % maxItemsToPull == 0 ? 0 : 1;

            pageCount = (itemCount / maxItemsToPull) + dif;

            pageCountText.text = currentPage + "/" + pageCount;
        }
    }

    /// <summary>
    /// On success, gives the matching row its stored ObjectId.
    /// </summary>
    private void OnItemSaved(bool success, string error, ChecklistItem savedItem)
    {
        if (success)
        {
            UpdateItemIfNecessary(savedItem);
        }
        else
        {
            Debug.Log(error);
        }
    }

    /// <summary>
    /// Returns 0 for an empty grid and -1 if the entry sorts before the first row. Otherwise it
    /// returns the index of the first row the entry sorts before, or the row count if there is
    /// none. For example, rows A, C, E and entry D give 2.
    /// </summary>
    private int GetInsertPosition(ChecklistItem item, ChecklistPrefabItem[] array)
    {
        if (array == null || array.Length == 0)
        {
            return 0;
        }

        if (item.CompareTo(array[0].Item) < 0)
        {
            return -1;
        }

        for (int i = 1; i < array.Length; i++)
        {
            int result = item.CompareTo(array[i].Item);
            if (result < 0)
            {
                return i;
            }
        }

        return array.Length;
    }

    private void RemoveLastItemFromGrid(ChecklistPrefabItem[] array)
    {
        if (array == null || array.Length == 0)
        {
            return;
        }

        int index = array.Length - 1;

        if (index >= 0 && index < array.Length)
        {
            items.Remove(array[index].Item);

            Destroy(array[index].gameObject);
        }
    }

    /// <summary>
    /// Updates only the first row that Equals the saved entry and still has no ObjectId, which
    /// marks it as not yet saved.
    /// </summary>
    private void UpdateItemIfNecessary(ChecklistItem savedItem)
    {
        ChecklistPrefabItem[] array = grid.GetComponentsInChildren<ChecklistPrefabItem>(true);

        foreach (ChecklistPrefabItem script in array)
        {
            if (script.Item.Equals(savedItem) && string.IsNullOrEmpty(script.Item.ObjectId))
            {
                Debug.Log("updating item: " + savedItem.DisplayTitle);
                script.UpdateItem(savedItem.ObjectId);
                break;
            }
        }
    }

    /// <summary>
    /// Guarded so repeated calls do nothing; the widget's image stops catching raycasts while it is
    /// shown.
    /// </summary>
    public void ShowLoading()
    {
        if (!loadingWidget.activeInHierarchy)
        {
            loadingWidget.SetActive(true);
            Debug.Log("ShowLoading ");
            Image image = loadingWidget.GetComponent<Image>();
            image.raycastTarget = false;
        }
    }

    /// <summary>
    /// Reverses ShowLoading, turning raycasts back on for the image after hiding it.
    /// </summary>
    public void HideLoading()
    {
        if (loadingWidget.activeInHierarchy)
        {
            Debug.Log("HideLoading ");
            Image image = loadingWidget.GetComponent<Image>();
            loadingWidget.SetActive(false);
            image.raycastTarget = true;
        }
    }
}
