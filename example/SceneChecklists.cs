using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Checklists screen (collection and wish list tabs, each a ChecklistPanel with its filter,
/// paged grid, add and edit panels) and the shared full-screen dropdown the checklist forms use.
/// </summary>
public static partial class Scene
{
    /// <summary>The conditions offered by the add and edit forms; "Mint" is their default.</summary>
    static readonly string[] ChecklistConditions = { "Mint", "Near Mint", "Very Fine", "Fine", "Very Good", "Good", "Fair" };

    static partial void BuildChecklists()
    {
        var panel = MainPanel<MoveablePanelWithTabs>("Checklists", "Checklists", "CHECKLISTS", new Color(0.13f, 0.55f, 0.13f));
        GameObject root = panel.gameObject;

        // The two ChecklistPanels sit on sibling tab objects: moving a wish-list entry finds the
        // collection panel with GetComponentInSiblings.
        PanelTab collection = BuildChecklistTab<ChecklistCollectionPanel>("Collection", root.transform, false);
        PanelTab wishList = BuildChecklistTab<ChecklistWishListPanel>("WishList", root.transform, true);
        panel.Set("tabs", new[] { collection, wishList });

        Kit.Button("ChecklistsCollectionTabButton", root.transform, () => panel.ActivateTab(collection), "MY COLLECTION");
        Kit.Button("ChecklistsWishListTabButton", root.transform, () => panel.ActivateTab(wishList), "WISH LIST");

        BuildFullscreenDropdown();
    }

    /// <summary>A tab holding a ChecklistPanel of type T; every object name starts with the prefix.</summary>
    static PanelTab BuildChecklistTab<T>(string p, Transform parent, bool wishList) where T : ChecklistPanel
    {
        GameObject go = Kit.Make(p + "Tab", parent, typeof(PanelTab), typeof(T));
        T list = go.GetComponent<T>();
        Transform t = go.transform;

        // Filter: the title button opens the publisher list (also opened the first time the tab
        // shows); a publisher button sets the filter and closes the list.
        Button filterButton = Kit.Button(p + "FilterButton", t, null);
        Text filterTitle = Kit.Label(p + "FilterTitle", filterButton.transform);
        GameObject filterPanel = Kit.Make(p + "FilterPanel", t, typeof(VerticalLayoutGroup)).Off();
        filterButton.onClick.AddListener(() => filterPanel.SetActive(true));
        Kit.Button(p + "FilterClose", filterPanel.transform, () => filterPanel.SetActive(false), "CLOSE");
        var publishers = (Dictionary<string, string>)typeof(ChecklistPanel)
            .GetField("publishers", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(list);
        foreach (KeyValuePair<string, string> publisher in publishers) {
            string value = publisher.Value;
            string name = p + "Filter" + new string(publisher.Key.Where(char.IsLetterOrDigit).ToArray());
            Kit.Button(name, filterPanel.transform, () => { list.SetSearchString(value); filterPanel.SetActive(false); }, publisher.Key);
        }
        list.filterPanel = filterPanel;

        // The grid of rows inside a scroll view; the viewport is hidden while a page loads.
        ScrollRect scroll = Kit.Make<ScrollRect>(p + "Scroll", t);
        GameObject viewport = Kit.Make(p + "Viewport", scroll.transform);
        GameObject content = Kit.Make(p + "Grid", viewport.transform, typeof(GridLayoutGroup), typeof(ContentSizeFitter));
        var contentRect = (RectTransform)content.transform;
        contentRect.anchorMin = new Vector2(0, 1);
        contentRect.pivot = new Vector2(0.5f, 1);
        var grid = content.GetComponent<GridLayoutGroup>();
        grid.cellSize = new Vector2(1040, 220);
        grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
        grid.constraintCount = 1;
        content.GetComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        scroll.viewport = (RectTransform)viewport.transform;
        scroll.content = contentRect;
        scroll.horizontal = false;

        // Paging, count, loading and the empty state.
        Button first = Kit.Button(p + "FirstButton", t, list.GetFirstItems, "<<");
        Button previous = Kit.Button(p + "PreviousButton", t, list.GetPreviousItems, "<");
        Text pageCount = Kit.Label(p + "PageCount", t, "?/?");
        Button next = Kit.Button(p + "NextButton", t, list.GetNextItems, ">");
        Button last = Kit.Button(p + "LastButton", t, list.GetLastItems, ">>");
        GameObject loading = Kit.Make(p + "Loading", t, typeof(Image)).Off();
        Kit.Label(p + "LoadingText", loading.transform, "LOADING...");
        GameObject nothing = Kit.Label(p + "NothingToDisplay", t, "NOTHING TO DISPLAY").gameObject.Off();
        Kit.Button(p + "AddButton", t, list.ShowAddPanel, "ADD");

        // The forms sit under the tab: they find their ChecklistPanel with GetComponentInParent.
        ChecklistAddPanel add = BuildChecklistAddPanel(p, t);
        ChecklistEditPanel edit = BuildChecklistEditPanel(p, t);

        list.Set("checklistItemPrefab", ChecklistRow(p, wishList)).Set("grid", grid).Set("scrollView", scroll)
            .Set("filterTitleText", filterTitle).Set("loadingWidget", loading).Set("nothingToDisplayWidget", nothing)
            .Set("firstButton", first).Set("lastButton", last).Set("previousButton", previous).Set("nextButton", next)
            .Set("pageCountText", pageCount).Set("addPanel", add).Set("editPanel", edit);
        return go.GetComponent<PanelTab>();
    }

    /// <summary>
    /// The row prefab: title, publisher, year, condition; delete and edit buttons, and on the wish
    /// list a move-to-collection button, wired to the row's own methods (rebound on each clone).
    /// </summary>
    static GameObject ChecklistRow(string p, bool withMove)
    {
        GameObject row = Kit.Make(p + "Row", null, typeof(ChecklistPrefabItem));
        var item = row.GetComponent<ChecklistPrefabItem>();
        Transform t = row.transform;
        item.Set("titleText", Kit.Label(p + "RowTitle", t)).Set("publisherText", Kit.Label(p + "RowPublisher", t))
            .Set("yearText", Kit.Label(p + "RowYear", t)).Set("conditionText", Kit.Label(p + "RowCondition", t))
            .Set("deleteButton", Kit.Button(p + "RowDelete", t, item.Remove, "DELETE"));
        Kit.Button(p + "RowEdit", t, item.OpenEdit, "EDIT");
        if (withMove) item.Set("moveButton", Kit.Button(p + "RowMove", t, item.MoveToCollection, "MOVE TO COLLECTION"));
        return Kit.Prefab(row);
    }

    static ChecklistAddPanel BuildChecklistAddPanel(string p, Transform parent)
    {
        GameObject go = Kit.Make(p + "AddPanel", parent, typeof(Image), typeof(ChecklistAddPanel)).Off();
        var add = go.GetComponent<ChecklistAddPanel>();
        Transform t = go.transform;
        // Publisher and year options are filled by the panel each time it opens.
        add.Set("publisherDropdown", DropdownField(p + "AddPublisher", t, "PUBLISHER"));
        InputField title = Kit.Input(p + "AddTitleInput", t);
        title.onEndEdit.AddListener(_ => add.TitleInputCapitalizeFirst());
        add.Set("titleInput", title).Set("issueInput", Kit.Input(p + "AddIssueInput", t));
        Kit.Button(p + "AddIssueMinus", t, add.DecrementIssue, "-");
        Kit.Button(p + "AddIssuePlus", t, add.IncrementIssue, "+");
        add.Set("yearDropdown", DropdownField(p + "AddYear", t, "YEAR"))
            .Set("conditionDropdown", DropdownField(p + "AddCondition", t, "CONDITION", ChecklistConditions));
        Kit.Button(p + "AddConfirm", t, add.Add, "ADD");
        Kit.Button(p + "AddCancel", t, add.Deactivate, "CANCEL");
        return add;
    }

    static ChecklistEditPanel BuildChecklistEditPanel(string p, Transform parent)
    {
        GameObject go = Kit.Make(p + "EditPanel", parent, typeof(Image), typeof(ChecklistEditPanel)).Off();
        var edit = go.GetComponent<ChecklistEditPanel>();
        Transform t = go.transform;
        edit.Set("publisherText", Kit.Label(p + "EditPublisher", t))
            .Set("titleInput", Kit.Input(p + "EditTitleInput", t)).Set("issueInput", Kit.Input(p + "EditIssueInput", t));
        Kit.Button(p + "EditIssueMinus", t, edit.DecrementIssue, "-");
        Kit.Button(p + "EditIssuePlus", t, edit.IncrementIssue, "+");
        edit.Set("yearDropdown", DropdownField(p + "EditYear", t, "YEAR"))
            .Set("conditionDropdown", DropdownField(p + "EditCondition", t, "CONDITION", ChecklistConditions));
        Kit.Button(p + "EditSave", t, edit.Edit, "SAVE");
        Kit.Button(p + "EditCancel", t, edit.Deactivate, "CANCEL");
        return edit;
    }

    /// <summary>A field showing its value; a click opens the shared full-screen dropdown.</summary>
    static FullscreenDropdownOptions DropdownField(string name, Transform parent, string title, params string[] options)
    {
        var field = Kit.Make<FullscreenDropdownOptions>(name, parent);
        field.Set("m_title", title).Set("m_text", Kit.Label(name + "Value", field.transform))
            .Set("m_options", new List<string>(options));
        return field;
    }

    /// <summary>
    /// The full-screen pick list: a background that closes it, a window with the title and a
    /// scrolling list of option rows (the item prefab) whose height the dropdown clamps.
    /// </summary>
    static void BuildFullscreenDropdown()
    {
        GameObject go = Kit.Make("FullscreenDropdown", Canvas, typeof(Image), typeof(FullscreenDropdown));
        var dropdown = go.GetComponent<FullscreenDropdown>();
        GameObject window = Kit.Make("FullscreenDropdownWindow", go.transform, typeof(VerticalLayoutGroup), typeof(ContentSizeFitter));
        window.GetComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        Text title = Kit.Label("FullscreenDropdownTitle", window.transform);
        title.gameObject.AddComponent<LayoutElement>().preferredHeight = 120;
        ScrollRect scroll = Kit.Make<ScrollRect>("FullscreenDropdownScroll", window.transform);
        var scrollLayout = scroll.gameObject.AddComponent<LayoutElement>();
        GameObject viewport = Kit.Make("FullscreenDropdownViewport", scroll.transform);
        GameObject content = Kit.Make("FullscreenDropdownList", viewport.transform, typeof(VerticalLayoutGroup), typeof(ContentSizeFitter));
        var contentRect = (RectTransform)content.transform;
        contentRect.anchorMin = new Vector2(0, 1);
        contentRect.pivot = new Vector2(0.5f, 1);
        content.GetComponent<VerticalLayoutGroup>().childForceExpandHeight = false;
        content.GetComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        scroll.viewport = (RectTransform)viewport.transform;
        scroll.content = contentRect;
        scroll.horizontal = false;

        GameObject option = Kit.Make("DropdownOption", null, typeof(Button), typeof(FullscreenDropdownItem), typeof(LayoutElement));
        option.GetComponent<LayoutElement>().preferredHeight = 120;
        option.GetComponent<FullscreenDropdownItem>().Set("m_itemText", Kit.Label("DropdownOptionText", option.transform))
            .Set("m_selectedObject", Kit.Make("DropdownOptionSelected", option.transform, typeof(Image)));

        dropdown.Set("panelName", "FullscreenDropdown").Set("m_dropdownItemPrefab", Kit.Prefab(option))
            .Set("m_titleText", title).Set("m_scrollRect", scroll).Set("m_scrollRectLayoutElement", scrollLayout);
        Dropdown = dropdown;
    }
}
