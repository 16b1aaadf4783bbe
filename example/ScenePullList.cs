/*
 * Builds the pull-list screen in code. BuildPullList makes the tabbed panel, its three tabs with
 * their panel components, a tab bar, the browse paging, filter and popup widgets, and the item
 * prefabs. It then fills each component's fields by name through Kit.Set and builds the dialogs
 * last, because they need the panel, the orders tab and the orders component. The helpers return
 * what they create so the caller can hand it to a field. Badge, SearchButtons and PullListDialog
 * are reused under different names. The order of the tabs array decides which tab opens first and
 * which way a tab switch slides.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "MyPullList" screen: a panel with the orders, browse and pickup tabs, the prefabs they
/// instantiate, and the save/remove/unsaved dialogs the pull list opens by name.
/// </summary>
public static partial class Scene
{
    /// <summary>Art shown by the preview when the catalogue image can't be had.</summary>
    static readonly Texture2D ImageNotAvailable = new Texture2D(300, 450);

    static partial void BuildPullList()
    {
        // The MoveablePanelWithTabs and the PullListMainPanel share one GameObject under the
        // canvas.
        var panel = Kit.Make<MoveablePanelWithTabs>("MyPullList", Canvas);
        panel.gameObject.AddComponent<PullListMainPanel>();
        // The panel is registered under PanelName.MyPullList, whose value "MyPullList" is also the
        // GameObject's name.
        Kit.Set(panel, "panelName", PanelName.MyPullList);
        Kit.Set(panel, "displayName", "My Pull List");
        Kit.Set(panel, "colorLogo", Kit.Blank);

        // Tabs carry their panel components: the orders panel finds the browse panel among its
        // siblings, and a tab's listeners are looked up from the tab itself. Orders come first, so
        // opening the pull list shows (and starts) the orders tab before anything is added.
        var ordersTab = Kit.Make<PanelTab>("PullListOrders", panel.transform);
        var browseTab = Kit.Make<PanelTab>("PullListBrowse", panel.transform);
        var pickupTab = Kit.Make<PanelTab>("PullListPickup", panel.transform);
        // ActivateTab picks the slide direction from positions in this array. Going from orders
        // (0) to pickup (2) slides orders out to the left and pickup in from the right. Going from
        // pickup back to browse (1) slides both the other way.
        Kit.Set(panel, "tabs", new[] { ordersTab, browseTab, pickupTab });

        // The tab buttons sit in their own bar object and call the one-argument ActivateTab, so
        // they use App.Options.DefaultTransitionDuration.
        Transform bar = Kit.Make("PullListTabBar", panel.transform).transform;
        // Badge hangs its hidden badge under the button it is given. The orders and pickup badges
        // are kept here so they can go into the indicator arrays further down.
        GameObject ordersBadge = Badge("OrdersTabUnsaved", Kit.Button("PullListOrdersTabButton", bar, () => panel.ActivateTab(ordersTab), "MY ORDERS").transform);
        Kit.Button("PullListBrowseTabButton", bar, () => panel.ActivateTab(browseTab), "BROWSE");
        GameObject pickupBadge = Badge("PickupTab", Kit.Button("PullListPickupTabButton", bar, () => panel.ActivateTab(pickupTab), "PICKUP").transform);

        // Orders tab
        var orders = ordersTab.gameObject.AddComponent<PullListOrdersPanel>();
        GridLayoutGroup ordersGrid;
        // Kit.Scroll gives back the grid it builds through the out parameter, and that grid
        // becomes the orders panel's grid field.
        Kit.Scroll("OrdersScroll", ordersTab.transform, out ordersGrid);
        // SAVE ALL and REMOVE ALL call methods of the orders component directly, so that component
        // has to exist before these listeners are bound.
        Kit.Button("OrdersSaveAllButton", ordersTab.transform, orders.Save, "SAVE ALL");
        Kit.Button("OrdersRemoveAllButton", ordersTab.transform, orders.RemoveAllButtonClicked, "REMOVE ALL");
        Kit.Set(orders, "grid", ordersGrid);
        Kit.Set(orders, "pullListItemPrefab", OrderItemPrefab());

        // Browse tab
        var browse = browseTab.gameObject.AddComponent<PullListBrowsePanel>();
        // The button is built with no listener because the filter panel it opens is made further
        // down. Its listener is added once that object exists.
        Button filterButton = Kit.Button("BrowseFilterButton", browseTab.transform, null);
        // The filter title label is a child of the filter button and is stored as the browse
        // panel's filterTitleText.
        Text filterTitle = Kit.Label("BrowseFilterTitle", filterButton.transform);
        Button saveButton = Kit.Button("BrowseSaveButton", browseTab.transform, browse.Save, "SAVE");
        // The badge on the browse save button goes into both the browse and the orders indicator
        // arrays.
        GameObject browseBadge = Badge("BrowseUnsaved", saveButton.transform);

        // The scroll view is put together by hand: the viewport goes under the ScrollRect, the
        // grid goes under the viewport, and the grid's transform becomes the content. Both casts
        // need the created objects to carry a RectTransform; otherwise they throw
        // InvalidCastException.
        ScrollRect scroll = Kit.Make<ScrollRect>("BrowseScroll", browseTab.transform);
        scroll.viewport = (RectTransform)Kit.Make("BrowseViewport", scroll.transform).transform;
        GameObject browseGrid = Kit.Make("BrowseGrid", scroll.viewport, typeof(GridLayoutGroup));
        scroll.content = (RectTransform)browseGrid.transform;

        Transform paging = Kit.Make("BrowsePaging", browseTab.transform).transform;
        Button first = Kit.Button("BrowseFirstButton", paging, browse.GetFirstItems, "<<");
        Button previous = Kit.Button("BrowsePreviousButton", paging, browse.GetPreviousItems, "<");
        // The page count label reads "?/?" until the browse panel writes to it through
        // pageCountText.
        Text pageCount = Kit.Label("BrowsePageCount", paging, "?/?");
        Button next = Kit.Button("BrowseNextButton", paging, browse.GetNextItems, ">");
        Button last = Kit.Button("BrowseLastButton", paging, browse.GetLastItems, ">>");

        // The loading and nothing-to-display widgets both start inactive.
        GameObject loading = Kit.Make("BrowseLoading", browseTab.transform, typeof(Image)).Off();
        GameObject nothing = Kit.Label("BrowseNothingToDisplay", browseTab.transform, "NOTHING TO DISPLAY").gameObject.Off();

        // The filter panel starts inactive. The filter button opens it, and the CLOSE button or
        // any search choice hides it again.
        GameObject filterPanel = Kit.Make("BrowseFilterPanel", browseTab.transform).Off();
        filterButton.onClick.AddListener(() => filterPanel.SetActive(true));
        // Each pair gives a name part and a search string. For example, "DarkHorse" with "DARK
        // HORSE COMICS" makes FilterDarkHorseButton, labelled and searching "DARK HORSE COMICS".
        SearchButtons(browse, filterPanel, PullListBrowsePanel.PullListSearchType.PremierePublisher,
            "Marvel", "MARVEL COMICS", "DC", "DC COMICS", "DarkHorse", "DARK HORSE COMICS", "IDW", "IDW PUBLISHING", "Image", "IMAGE COMICS");
        // The search strings keep their case while the labels are upper-cased, so "Comics"
        // searches "Comics" under the label "COMICS".
        SearchButtons(browse, filterPanel, PullListBrowsePanel.PullListSearchType.Category,
            "Comics", "Comics", "Magazines", "Magazines", "Books", "Books", "Merchandise", "Merchandise", "Supplies", "Supplies");
        Kit.Button("BrowseFilterCloseButton", filterPanel.transform, () => filterPanel.SetActive(false), "CLOSE");

        Kit.Set(browse, "diamondItemPrefab", BrowseItemPrefab());
        Kit.Set(browse, "grid", browseGrid.GetComponent<GridLayoutGroup>());
        Kit.Set(browse, "scrollRect", scroll);
        Kit.Set(browse, "filterTitleText", filterTitle);
        Kit.Set(browse, "loadingWidget", loading);
        Kit.Set(browse, "nothingToDisplayWidget", nothing);
        Kit.Set(browse, "firstButton", first);
        Kit.Set(browse, "previousButton", previous);
        Kit.Set(browse, "nextButton", next);
        Kit.Set(browse, "lastButton", last);
        Kit.Set(browse, "pageCountText", pageCount);
        // The preview and add popups are children of the browse tab. They move with it, and they
        // go inactive with it when ActivateTab switches the tab off.
        Kit.Set(browse, "preview", BuildPreview(browseTab.transform));
        Kit.Set(browse, "addPanel", BuildAddPanel(browseTab.transform));
        Kit.Set(browse, "unsavedIndicators", new[] { browseBadge });
        // filterPanel is assigned as a field directly, unlike the other browse fields, which go
        // through Kit.Set.
        browse.filterPanel = filterPanel;
        // The orders panel gets its own badge and also the browse save button's badge, so both
        // panels' arrays reach that browse badge object.
        Kit.Set(orders, "unsavedIndicators", new[] { ordersBadge, browseBadge });

        // Pickup tab
        var pickup = pickupTab.gameObject.AddComponent<PullListPickupPanel>();
        // The pickup grid sits inside PickupSomething, so the something and nothing widgets can
        // each be shown or hidden as one object. Neither of them starts inactive here.
        GameObject something = Kit.Make("PickupSomething", pickupTab.transform);
        GridLayoutGroup pickupGrid;
        Kit.Scroll("PickupScroll", something.transform, out pickupGrid);
        GameObject nothingToPickup = Kit.Label("PickupNothing", pickupTab.transform, "NOTHING TO PICK UP").gameObject;
        Kit.Set(pickup, "grid", pickupGrid);
        Kit.Set(pickup, "somethingToPickupWidget", something);
        Kit.Set(pickup, "nothingToPickupWidget", nothingToPickup);
        Kit.Set(pickup, "pickupItemPrefab", PickupItemPrefab());
        // The pickup tab button's badge is the only entry in the pickup indicator array.
        Kit.Set(pickup, "pickupIndicators", new[] { pickupBadge });

        BuildPullListDialogs(panel, ordersTab, orders);
    }

    /// <summary>A hidden badge with a count Text (NAMEBadge / NAMECount) under the parent.</summary>
    static GameObject Badge(string name, Transform parent)
    {
        // For the name "OrdersTabUnsaved" this makes an inactive OrdersTabUnsavedBadge holding the
        // label OrdersTabUnsavedCount, which reads "0".
        GameObject badge = Kit.Make(name + "Badge", parent).Off();
        Kit.Label(name + "Count", badge.transform, "0");
        return badge;
    }

    /// <summary>One SetPullListSearch button per (name, search string) pair; a choice also closes the filter panel.</summary>
    static void SearchButtons(PullListBrowsePanel browse, GameObject filterPanel, PullListBrowsePanel.PullListSearchType type, params string[] pairs)
    {
        // pairs is read two at a time, so it needs an even length; an odd count makes pairs[i + 1]
        // index past the end and throw. pairs[i] only forms the object name, while pairs[i + 1] is
        // both the search string and, upper-cased, the label.
        for (int i = 0; i < pairs.Length; i += 2) {
            Button button = Kit.Button("Filter" + pairs[i] + "Button", filterPanel.transform, null, pairs[i + 1].ToUpper());
            var search = button.gameObject.AddComponent<SetPullListSearch>();
            Kit.Set(search, "target", browse);
            Kit.Set(search, "searchType", type);
            Kit.Set(search, "searchString", pairs[i + 1]);
            // UnityEvent listeners run in the order they were added, so SetSearchCriteria runs
            // before the filter panel is hidden.
            button.onClick.AddListener(search.SetSearchCriteria);
            button.onClick.AddListener(() => filterPanel.SetActive(false));
        }
    }

    static GameObject BrowseItemPrefab()
    {
        // The template is built with no parent and passed through Kit.Prefab. The Image added to
        // its root is the item's background and also the target of bgImage.
        var item = Kit.Make<PullListBrowseItem>("BrowseItem", null);
        Image bg = item.gameObject.AddComponent<Image>();
        Text title = Kit.Label("BrowseItemTitle", item.transform);
        Kit.Button("BrowseItemPreviewButton", item.transform, item.Preview, "PREVIEW");
        Button add = Kit.Button("BrowseItemAddButton", item.transform, item.Add, "ADD");
        Kit.Set(item, "titleText", title);
        Kit.Set(item, "addButton", add);
        Kit.Set(item, "bgImage", bg);
        return Kit.Prefab(item.gameObject);
    }

    static GameObject OrderItemPrefab()
    {
        var item = Kit.Make<PullListOrderItem>("OrderItem", null);
        Kit.Set(item, "bg", item.gameObject.AddComponent<Image>());
        Kit.Set(item, "titleText", Kit.Label("OrderItemTitle", item.transform));
        Kit.Set(item, "publisherText", Kit.Label("OrderItemPublisher", item.transform));
        Kit.Set(item, "quantityText", Kit.Label("OrderItemQuantityLabel", item.transform));
        // The quantity number label lives inside quantityBox, so the box and its number go in
        // separate fields but share one object to show or hide.
        GameObject box = Kit.Make("OrderItemQuantityBox", item.transform);
        Kit.Set(item, "quantityBox", box);
        Kit.Set(item, "quantityNumber", Kit.Label("OrderItemQuantity", box.transform));
        Kit.Set(item, "unsavedNotifier", Kit.Label("OrderItemUnsaved", item.transform, "UNSAVED").gameObject);
        Kit.Set(item, "removeButton", Kit.Button("OrderItemRemoveButton", item.transform, item.Remove, "REMOVE").gameObject);
        Kit.Set(item, "saveButton", Kit.Button("OrderItemSaveButton", item.transform, item.SaveSingle, "SAVE").gameObject);
        // The "ORDER PLACED" Text label's GameObject is what fills the field named
        // orderPlacedButton.
        Kit.Set(item, "orderPlacedButton", Kit.Label("OrderItemPlaced", item.transform, "ORDER PLACED").gameObject);
        return Kit.Prefab(item.gameObject);
    }

    static GameObject PickupItemPrefab()
    {
        // A pickup item carries only its title label.
        var item = Kit.Make<PullListPickupItem>("PickupItem", null);
        Kit.Set(item, "titleText", Kit.Label("PickupItemTitle", item.transform));
        return Kit.Prefab(item.gameObject);
    }

    /// <summary>The item popup: a click on it that no child takes closes it; the image zooms.</summary>
    static PullListBrowsePreview BuildPreview(Transform parent)
    {
        // The image box starts at 600 by 900, grows to 1000 by 1500 and moves to (0, -200). Both
        // sizes keep the 2:3 shape of the 300 by 450 fallback texture.
        var preview = Kit.Make<PullListBrowsePreview>("BrowsePreview", parent);
        GameObject imageBG = Kit.Make("PreviewImageBG", preview.transform);
        var move = imageBG.AddComponent<RectTweenPosition>();
        move.to = new Vector2(0, -200);
        // The position tween, the size tween and the scale tween further down are all added with
        // enabled set to false.
        move.enabled = false;
        var size = imageBG.AddComponent<RectTweenWidthHeight>();
        size.from = new Vector2(600, 900);
        size.to = new Vector2(1000, 1500);
        size.enabled = false;
        RawImage image = Kit.Raw("PreviewImage", imageBG.transform);
        // The AspectRatioFitter is added to the raw image with default settings.
        image.gameObject.AddComponent<AspectRatioFitter>();
        var scale = image.gameObject.AddComponent<RectTweenScale>();
        // The image's scale tween goes from zero to full size in 0.25 seconds.
        scale.from = Vector3.zero;
        scale.to = Vector3.one;
        scale.duration = 0.25f;
        scale.enabled = false;
        // Clicking the image calls ZoomImage through a Button added to the image's own object.
        image.gameObject.AddComponent<Button>().onClick.AddListener(preview.ZoomImage);
        Kit.Set(preview, "rawImage", image);
        Kit.Set(preview, "tweenScale", scale);
        Kit.Set(preview, "ImagePreviewBG", imageBG);
        // The "LOADING..." spinner label sits inside the image box and starts inactive.
        Kit.Set(preview, "spinner", Kit.Label("PreviewSpinner", imageBG.transform, "LOADING...").gameObject.Off());
        Kit.Set(preview, "imageNotAvailableTexture", ImageNotAvailable);
        Kit.Set(preview, "titleText", Kit.Label("PreviewTitle", preview.transform));
        Kit.Set(preview, "releaseDateText", Kit.Label("PreviewShipDate", preview.transform));
        Kit.Set(preview, "writerText", Kit.Label("PreviewWriter", preview.transform));
        Kit.Set(preview, "artistText", Kit.Label("PreviewArtist", preview.transform));
        Kit.Set(preview, "coverArtistText", Kit.Label("PreviewCoverArtist", preview.transform));
        Kit.Set(preview, "addButton", Kit.Button("PreviewAddButton", preview.transform, preview.AddCurrentItem, "ADD TO PULL LIST"));
        // OpenURL is added to the link label's GameObject, and the preview is given that component
        // rather than the Text.
        var link = Kit.Label("PreviewLink", preview.transform, "VIEW ON PREVIEWSWORLD").gameObject.AddComponent<OpenURL>();
        Kit.Set(preview, "urlLink", link);
        return preview;
    }

    /// <summary>The add popup with its single-issue (quantity) and series (all issues) panels.</summary>
    static PullListAddPanel BuildAddPanel(Transform parent)
    {
        var add = Kit.Make<PullListAddPanel>("BrowseAddPanel", parent);

        var single = Kit.Make<PullListAddPanelSingle>("AddSingle", add.transform);
        Kit.Set(single, "titleText", Kit.Label("AddSingleTitle", single.transform));
        // The single-issue quantity label starts at "1", as does the series label further down.
        Kit.Set(single, "quantityText", Kit.Label("AddSingleQuantity", single.transform, "1"));
        Kit.Button("AddSingleMinusButton", single.transform, single.DecrementQuantity, "-");
        Kit.Button("AddSinglePlusButton", single.transform, single.IncrementQuantity, "+");
        Kit.Button("AddSingleAddButton", single.transform, single.AddCurrentItem, "ADD");

        var series = Kit.Make<PullListAddPanelSeries>("AddSeries", add.transform);
        Kit.Set(series, "titleText", Kit.Label("AddSeriesTitle", series.transform));
        // Both toggles join one ToggleGroup on the series panel by writing Toggle's serialized
        // m_Group field. The single-issue toggle is created switched on.
        var group = series.gameObject.AddComponent<ToggleGroup>();
        Toggle singleIssue = Kit.Toggle("AddSeriesSingleIssueToggle", series.transform, true);
        Toggle allIssues = Kit.Toggle("AddSeriesAllIssuesToggle", series.transform);
        Kit.Set(singleIssue, "m_Group", group);
        Kit.Set(allIssues, "m_Group", group);
        Kit.Set(series, "singleIssueToggle", singleIssue);
        Kit.Set(series, "allIssuesToggle", allIssues);
        // The series quantity label and its minus and plus buttons all sit inside quantityWidget,
        // so that one object holds all three.
        GameObject quantity = Kit.Make("AddSeriesQuantityWidget", series.transform);
        Kit.Set(series, "quantityWidget", quantity);
        Kit.Set(series, "quantityText", Kit.Label("AddSeriesQuantity", quantity.transform, "1"));
        Kit.Button("AddSeriesMinusButton", quantity.transform, series.DecrementQuantity, "-");
        Kit.Button("AddSeriesPlusButton", quantity.transform, series.IncrementQuantity, "+");
        Kit.Button("AddSeriesAddButton", series.transform, series.AddCurrentItem, "ADD");

        // CANCEL only deactivates the add panel's GameObject.
        Kit.Button("AddCancelButton", add.transform, () => add.gameObject.SetActive(false), "CANCEL");
        Kit.Set(add, "singlePanel", single);
        Kit.Set(add, "seriesPanel", series);
        return add;
    }

    /// <summary>The dialogs the pull list opens by name, under the canvas.</summary>
    static void BuildPullListDialogs(MoveablePanelWithTabs pullList, PanelTab ordersTab, PullListOrdersPanel orders)
    {
        var unsaved = PullListDialog<UnsavedItemsPanel>("UnsavedItemsDialog", "You have unsaved items on your pull list.");
        // The unsaved-items dialog is given the pull list panel and its orders tab through public
        // fields.
        unsaved.myPullListPanel = pullList;
        unsaved.ordersTab = ordersTab;
        Kit.Button("UnsavedSaveButton", unsaved.transform, unsaved.Save, "SAVE");
        Kit.Button("UnsavedDontSaveButton", unsaved.transform, unsaved.DontSave, "DON'T SAVE");

        var saveAll = PullListDialog<SaveItemsPanel>("SaveItemsDialog", "Save all unsaved items to your pull list?");
        Kit.Button("SaveItemsYesButton", saveAll.transform, saveAll.Save, "SAVE");
        // CANCEL on the save-all dialog only hides it.
        Kit.Button("SaveItemsNoButton", saveAll.transform, () => saveAll.SetActive(false), "CANCEL");

        var saveOne = PullListDialog<SaveItemsPanel>("SaveItemDialog", "Save this item to your pull list?");
        Kit.Button("SaveItemYesButton", saveOne.transform, saveOne.SaveSingleItem, "SAVE");
        // CANCEL calls CancelSingleSave first and then hides the dialog.
        Kit.Button("SaveItemNoButton", saveOne.transform, () => { saveOne.CancelSingleSave(); saveOne.SetActive(false); }, "CANCEL");
        // Only the single-item save and remove dialogs are handed to the orders component. The
        // save-all and remove-all dialogs are not stored on any component here.
        orders.saveItemsPanel = saveOne;

        var removeAll = PullListDialog<RemoveItemsPanel>("RemoveItemsDialog", "Remove all unsaved items?");
        removeAll.pullOrderPanel = orders;
        // The remove-all confirmation runs RemoveAll and then hides the dialog. The single version
        // further down does the same with RemoveSingle.
        Kit.Button("RemoveItemsYesButton", removeAll.transform, () => { removeAll.RemoveAll(); removeAll.SetActive(false); }, "REMOVE");
        Kit.Button("RemoveItemsNoButton", removeAll.transform, () => removeAll.SetActive(false), "CANCEL");

        var removeOne = PullListDialog<RemoveItemsPanel>("RemoveItemDialog", "Remove this item?");
        removeOne.pullOrderPanel = orders;
        Kit.Button("RemoveItemYesButton", removeOne.transform, () => { removeOne.RemoveSingle(); removeOne.SetActive(false); }, "REMOVE");
        Kit.Button("RemoveItemNoButton", removeOne.transform, () => { removeOne.CancelSingleRemove(); removeOne.SetActive(false); }, "CANCEL");
        orders.removeItemsPanel = removeOne;
    }

    static T PullListDialog<T>(string name, string message) where T : StaticPanel
    {
        // T has to be a StaticPanel. panelName gets the same string as the GameObject name:
        // "SaveItemDialog" gives a dialog named and registered as "SaveItemDialog", with a label
        // SaveItemDialogMessage.
        T dialog = Kit.Make<T>(name, Canvas);
        Kit.Set(dialog, "panelName", name);
        Kit.Label(name + "Message", dialog.transform, message);
        return dialog;
    }
}
