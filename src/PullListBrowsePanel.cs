/*
 * Pages through upcoming catalog items for one publisher or one group of categories, fetched
 * through App.Parse. The search type and search string persist in PlayerPrefs. Activating the tab
 * with no page loaded, or changing the search, calls GetCount; its callback stores itemCount and
 * the page count, then calls GetItems for the page at offset. OnItemsReceived fills the grid with
 * PullListBrowseItem rows, sets the paging buttons and label, and shows the scroll view again. The
 * first, last, previous and next handlers move offset by maxItemsToPull and call GetItems again;
 * preview and add requests go to the preview and add panels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Parse;
using UnityEngine.UI;

public class PullListBrowsePanel : MonoBehaviour, ITabActivateListener
{

	public enum PullListSearchType
	{
		PremierePublisher,
		Category
	}

	[SerializeField]
	private int maxItemsToPull = 20;

	[SerializeField]
	private GameObject diamondItemPrefab;

	[SerializeField]
	private GridLayoutGroup grid;

	[SerializeField]
	private ScrollRect scrollRect;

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
	private PullListBrowsePreview preview;

	[SerializeField]
	private PullListAddPanel addPanel;

	[SerializeField]
	private GameObject[] unsavedIndicators;

	private Text[] unsavedTexts;

	/// <summary>
	/// Index of the first item on the current page; it is always a multiple of maxItemsToPull.
	/// </summary>
	private int offset;

	private int pageCount;

	private int itemCount;

	/// <summary>
	/// Starts false and is first set true in GetCount, so SetSearchType ignores calls until a count
	/// request has been made at least once.
	/// </summary>
	private bool waitingToLoad;

	/// <summary>
	/// Holds the items of the loaded page; null before the first load and after CleanUp, which is
	/// what OnTabActivated checks before it reloads.
	/// </summary>
	private List<DiamondItem> items;

	private bool firstTimeOpened = true;

	public bool PreviewIsOn { get { return preview.gameObject.activeInHierarchy; } }
	public PullListBrowsePreview PreviewPanel { get { return preview; } }

	/// <summary>
	/// Defaults to the publisher string when nothing is saved, so the first load needs no prior
	/// setup.
	/// </summary>
	private string SearchString
	{
		get { return PlayerPrefs.GetString("MY_PULL_LIST_SEARCH_STRING", "MARVEL COMICS"); }
		set { PlayerPrefs.SetString("MY_PULL_LIST_SEARCH_STRING", value); }
	}

	private PullListSearchType SearchType
	{
		get
		{
			string type = PlayerPrefs.GetString("MY_PULL_LIST_SEARCH_TYPE", PullListSearchType.PremierePublisher.ToString());
			// Enum.Parse throws if the stored text is not the name of a PullListSearchType member.
			return (PullListSearchType)Enum.Parse(typeof(PullListSearchType), type);
		}
		set { PlayerPrefs.SetString("MY_PULL_LIST_SEARCH_TYPE", value.ToString()); }
	}

	/// <summary>
	/// Each category name maps to the numeric codes passed to the category queries. When SearchType
	/// is Category, SearchString must be one of these keys, or the dictionary lookup throws
	/// KeyNotFoundException.
	/// </summary>
	private Dictionary<string, int[]> categories = new Dictionary<string, int[]>()
	{
		{ "Comics", new int[] { 1 } },
		{ "Magazines", new int[] { 2 } },
		{ "Books", new int[] { 3, 4 } },
		{ "Merchandise", new int[] { 5, 6, 7, 8, 9, 10, 15, 16 } },
		{ "Supplies", new int[] { 11, 12 } },
	};

	private void Start()
	{
		unsavedTexts = new Text[unsavedIndicators.Length];
		for (int i = 0; i < unsavedTexts.Length; i++)
		{
			unsavedTexts[i] = unsavedIndicators[i].GetComponentInChildren<Text>(true);
			unsavedIndicators[i].SetActive(false);
		}
		preview.gameObject.SetActive(false);
		addPanel.gameObject.SetActive(false);

		waitingToLoad = false;
	}

	public void SetSearchType(PullListSearchType searchType, string searchString)
	{
		if (waitingToLoad == false)
		{
			return;
		}

		// A request that repeats the current type and string is ignored, so the current page stays
		// loaded.
		if (searchType != SearchType || searchString != SearchString)
		{
			waitingToLoad = false;

			SearchType = searchType;
			SearchString = searchString;

			filterTitleText.text = SearchString.ToUpper();

			// A new search always restarts at the first page.
			offset = 0;
			CleanUp();
			GetCount();

		}
	}

	public void Preview(DiamondItem item)
	{
		preview.Activate(item);
	}

	public void TryAdd(DiamondItem item)
	{
		addPanel.Activate(item);
	}

	public void EnableAddButtonForItem(DiamondItem item)
	{
		// The true argument includes inactive rows; only the first row whose DiamondNo matches is
		// changed.
		PullListBrowseItem[] itemsOnPage = GetComponentsInChildren<PullListBrowseItem>(true);

		foreach (PullListBrowseItem it in itemsOnPage)
		{
			if (it.DiamondNo == item.DiamondNo)
			{
				it.EnableAddButton();
				break;
			}
		}
	}

	/// <summary>
	/// Each row on the page is checked against every given number, and the inner loop stops at the
	/// first match.
	/// </summary>
	public void EnableAddButtonForItems(string[] items)
	{
		PullListBrowseItem[] itemsOnPage = GetComponentsInChildren<PullListBrowseItem>(true);

		foreach (PullListBrowseItem it in itemsOnPage)
		{
			foreach (string _it in items)
			{
				if (it.DiamondNo == _it)
				{
					it.EnableAddButton();
					break;
				}
			}
		}
	}

	public void Save()
	{
		if (App.PullList.IsDirty)
		{
			((StaticPanel)App.UI["SaveItemsDialog"]).SetActive(true);
		}
	}

	public void GetFirstItems()
	{
		offset = 0;
		CleanUp();

		GetItems();
	}

	public void GetLastItems()
	{
		// Finds the start of the last page. For itemCount 45 and a page size of 20, 45 % 20 is 5,
		// so lessOne is 0 and offset is 2 * 20 = 40. For itemCount 40, lessOne is 1 and offset is
		// (2 - 1) * 20 = 20, so no empty page is requested.
		int lessOne = (itemCount % maxItemsToPull == 0) ? 1 : 0; ;
		offset = ((itemCount / maxItemsToPull) - lessOne) * maxItemsToPull;
		CleanUp();

		GetItems();
	}

	public void GetPreviousItems()
	{
		offset -= maxItemsToPull;
		CleanUp();

		GetItems();
	}

	public void GetNextItems()
	{
		offset += maxItemsToPull;
		CleanUp();

		GetItems();
	}

	private void GetCount()
	{
		// Counts and paging controls are reset while the request runs, so no button can move
		// offset before the totals are known.
		pageCount = 0;
		itemCount = 0;
		waitingToLoad = true;

		firstButton.interactable = false;
		lastButton.interactable = false;
		previousButton.interactable = false;
		nextButton.interactable = false;

		pageCountText.text = "?/?";

		nothingToDisplayWidget.SetActive(false);

		ShowLoading();
		switch (SearchType)
		{
			case PullListSearchType.PremierePublisher: App.Parse.GetDiamondItemCountForPremierePublisher(SearchString, OnCountReceived); break;
			case PullListSearchType.Category: App.Parse.GetDiamondItemCountForCategories(categories[SearchString], OnCountReceived); break;
		}
	}

	/// <summary>
	/// The request is sent first; the viewport and buttons are then hidden until OnItemsReceived
	/// shows them again.
	/// </summary>
	private void GetItems()
	{
		switch (SearchType)
		{
			case PullListSearchType.PremierePublisher: App.Parse.GetUpcomingDiamondItemsByPublisher(offset, maxItemsToPull, SearchString, OnItemsReceived); break;
			case PullListSearchType.Category: App.Parse.GetUpcomingDiamondItemsInCategories(offset, maxItemsToPull, categories[SearchString], OnItemsReceived); break;
		}

		ShowLoading();

		scrollRect.viewport.gameObject.SetActive(false);
		filterTitleText.text = SearchString.ToUpper();
		firstButton.interactable = false;
		lastButton.interactable = false;
		nextButton.interactable = false;
		previousButton.interactable = false;
	}

	/// <summary>
	/// While the loading widget is shown its Image does not take raycasts; HideLoading turns this
	/// back on after hiding the widget.
	/// </summary>
	public void ShowLoading()
	{
		Debug.Log("ShowLoading " + filterPanel.activeInHierarchy);
		loadingWidget.SetActive(true);
		Image loadingWidgetImage = loadingWidget.GetComponent<Image>();
		loadingWidgetImage.raycastTarget = false;
	}
	public void HideLoading()
	{
		Debug.Log("HideLoading ");
		Image loadingWidgetImage = loadingWidget.GetComponent<Image>();
		loadingWidget.SetActive(false);
		loadingWidgetImage.raycastTarget = true;
	}

	public GameObject filterPanel;

	/// <summary>
	/// Reloads only when no page is held. The filter panel is opened automatically on the first
	/// activation only.
	/// </summary>
	public void OnTabActivated()
	{
		if (items == null)
		{
			filterTitleText.text = SearchString.ToUpper();

			if (firstTimeOpened)
			{
				if (filterPanel != null)
				{
					filterPanel.SetActive(true);
				}

				firstTimeOpened = false;
			}

			GetCount();
		}
	}

	/// <summary>
	/// On success, itemCount is replaced and the label is set to page 1. A count of zero shows the
	/// empty widget and fetches nothing. On failure the paging buttons stay disabled.
	/// </summary>
	private void OnCountReceived(bool success,ParseErrorResponse error, long count)
	{
		if (success)
		{
			//Item count = how many individual items in the category/publisher
			Debug.Log(count);
			itemCount = (int)count;

			nothingToDisplayWidget.SetActive(count == 0);

			RecalculatePageCount(1);
			if (count > 0)
			{
				ShowLoading();
			}
			else
				HideLoading();
			
			if (count > 0)
			{
				GetItems();
			}
			else
			{
				// With nothing to fetch, the panel is marked ready here, because OnItemsReceived
				// will not run.
				waitingToLoad = true;
			}
		}
		else
		{
			Debug.Log(error);
			HideLoading();
		}
	}

	private void OnItemsReceived(bool success,ParseErrorResponse error, DiamondItem[] diamondItems)
	{
		// For offset 40 and a page size of 20, currentPage is 40 / 20 + 1 = 3.
		int currentPage = offset / maxItemsToPull + 1;

		HideLoading();

		// First and previous work only after page 1; last and next work only before the final
		// page.
		firstButton.interactable = offset > 0;
		lastButton.interactable = currentPage < pageCount;

		previousButton.interactable = offset > 0;
		nextButton.interactable = currentPage < pageCount;

		pageCountText.text = currentPage + "/" + pageCount;

		// items is set whether or not success is true, so OnTabActivated will not reload after
		// this callback.
		items = new List<DiamondItem>(diamondItems);

		foreach (DiamondItem item in items)
		{
			AddNewItemToGrid(item);
		}

		scrollRect.viewport.gameObject.SetActive(true);

		// A value of 1 scrolls the new page back to its top.
		scrollRect.verticalNormalizedPosition = 1;
		waitingToLoad = true;
	}

	private void AddNewItemToGrid(DiamondItem item)
	{
		GameObject obj = GameObject.Instantiate(diamondItemPrefab);
		PullListBrowseItem t = obj.GetComponent<PullListBrowseItem>();
		t.SetInfo(item);
		Transform objt = obj.GetComponent<Transform>();
		// Passing false for worldPositionStays lets the grid layout place the row instead of
		// keeping the prefab's world position.
		objt.SetParent(grid.transform, false);
		objt.localScale = Vector3.one;

	}

	/// <summary>
	/// Clears the grid's children through DestroyChildObjects and drops the page list, so the next
	/// OnItemsReceived starts from an empty grid.
	/// </summary>
	private void CleanUp()
	{
		grid.transform.DestroyChildObjects();
		items = null;
	}

	/// <summary>
	/// Divides by the page size and rounds up: 45 items at 20 per page give 2 + 1 = 3 pages, and 40
	/// items give exactly 2.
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
			int lessOne = (itemCount % maxItemsToPull == 0) ? 0 : 1;
			pageCount = (itemCount / maxItemsToPull) + lessOne;
			pageCountText.text = currentPage + "/" + pageCount;
		}
	}
}
