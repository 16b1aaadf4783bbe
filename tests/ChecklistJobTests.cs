/*
 * Drives the Checklists screen end to end and checks what it shows and what it writes back. Each
 * test writes a local insiderDB.txt in the shape the app reads, starts the app and opens
 * Checklists from the header menu. It then issues typed commands through Do and checks on-screen
 * texts, button states and the file the app saves. The helpers find active objects by name among
 * Host.AllObjects and read their Text, and Stored reads the saved file back, keyed by display
 * title.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 15-17: the Checklists screen through the example's scene and typed commands.</summary>
public class ChecklistJobTests : AppTest
{
    /// <summary>
    /// The one path that SeedChecklist writes and Stored reads, so a test compares the file it
    /// seeded with the one the app rewrote.
    /// </summary>
    string DbFile { get { return Path.Combine(Dir, "device", "insiderDB.txt"); } }

    /// <summary>Writes insiderDB.txt as ChecklistDB does: one object keyed by guid, every value a string.</summary>
    void SeedChecklist(params (string publisher, string title, int issue, string year, bool owned)[] entries)
    {
        // The device folder may not exist yet in a fresh test directory.
        Directory.CreateDirectory(Path.GetDirectoryName(DbFile));
        // Keys run g0, g1 and so on by position; issue and owned are written as quoted strings,
        // and a bool becomes "True" or "False", the spelling the tests later check in the saved
        // file.
        File.WriteAllText(DbFile, "{" + string.Join(",", entries.Select((e, i) =>
            "\"g" + i + "\":{\"checklistItem\":{\"title\":\"" + e.title + "\",\"publisher\":\"" + e.publisher + "\",\"year\":\"" + e.year
            + "\",\"condition\":\"Mint\",\"issue\":\"" + e.issue + "\",\"owned\":\"" + e.owned + "\",\"guid\":\"g" + i
            + "\",\"displayTitle\":\"" + e.title + " #" + e.issue + "\"}}")) + "}");
    }

    /// <summary>The stored entries' fields, by title and issue ("X #1").</summary>
    Dictionary<string, JsonElement> Stored()
    {
        // Each element is cloned because the JsonDocument is disposed when the using ends; two
        // entries with the same display title would make ToDictionary throw.
        using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(DbFile)))
            return doc.RootElement.EnumerateObject().Select(p => p.Value.GetProperty("checklistItem").Clone())
                .ToDictionary(e => e.GetProperty("displayTitle").GetString());
    }

    /// <summary>
    /// Only objects active in the hierarchy count, so a panel that exists but is hidden is not
    /// Shown.
    /// </summary>
    static bool Shown(string name) { return Host.AllObjects().Any(g => g.name == name && g.activeInHierarchy); }

    /// <summary>The texts of the named objects on screen, in order (e.g. every row's title).</summary>
    static string[] Texts(string name)
    {
        return Host.AllObjects().Where(g => g.name == name && g.activeInHierarchy).Select(g => g.GetComponent<Text>().text).ToArray();
    }

    /// <summary>
    /// Checks interactable, not visibility: the paging buttons stay on screen but are disabled at
    /// either end.
    /// </summary>
    static bool Enabled(string button) { return Find<Button>(button).interactable; }

    static void OpenChecklists() { Do("click HeaderMenuButton", "click MenuChecklists"); }

    [Fact]
    public void Job15FilterKeptCountSortedPagesAndNothingToDisplay()
    {
        var entries = new List<(string, string, int, string, bool)>();
        // Three titles cycle while the issue rises every three entries, for example i = 14 gives
        // Hulk #5. Issues 1 to 5 are from 1990 and 6 to 15 from 2001.
        for (int i = 0; i < 45; i++) {
            int issue = i / 3 + 1;   // 15 issues each of three titles, written unsorted
            entries.Add(("MARVEL COMICS", new[] { "X-Men", "Avengers", "Hulk" }[i % 3], issue, issue <= 5 ? "1990" : "2001", true));
        }
        // Batman and Aquaman are owned DC entries; Thor and Sandman are not owned, so they appear
        // only in the wish list.
        entries.Add(("DC COMICS", "Batman", 1, "1990", true));
        entries.Add(("DC COMICS", "Aquaman", 3, "1990", true));
        entries.Add(("MARVEL COMICS", "Thor", 1, "2010", false));
        entries.Add(("DC COMICS", "Sandman", 2, "1989", false));
        SeedChecklist(entries.ToArray());
        StartApp();
        OpenChecklists();

        // First showing: the publisher list opens by itself; Marvel owned only, 45 → 3 pages of 20,
        // sorted by title, then year and issue descending.
        Assert.True(Shown("CollectionFilterPanel"));
        Assert.Equal("MARVEL COMICS", Text("CollectionFilterTitle"));
        // 45 owned Marvel entries at 20 a page is 3 pages. Page 1 holds Avengers #15 to #1 (rows 0
        // to 14) and then Hulk #15 to #11. Row 9 is #6 from 2001 and row 10 is #5 from 1990.
        Assert.Equal("1/3", Text("CollectionPageCount"));
        string[] rows = Texts("CollectionRowTitle");
        Assert.Equal(20, rows.Length);
        Assert.Equal(new[] { "Avengers #15", "Avengers #14" }, rows.Take(2));
        Assert.Equal(new[] { "Avengers #6", "Avengers #5" }, rows.Skip(9).Take(2));
        Assert.Equal(new[] { "Hulk #15", "Hulk #11" }, new[] { rows[15], rows[19] });
        Assert.False(Shown("CollectionLoading") || Shown("CollectionNothingToDisplay"));
        Assert.False(Enabled("CollectionFirstButton") || Enabled("CollectionPreviousButton"));

        Do("click CollectionFilterClose", "click CollectionNextButton");
        Assert.False(Shown("CollectionFilterPanel"));
        Assert.Equal("2/3", Text("CollectionPageCount"));
        // Page 2 is Hulk #10 to #1 followed by X-Men #15 to #6, leaving X-Men #5 to #1 for page 3.
        Assert.Equal("Hulk #10", Texts("CollectionRowTitle")[0]);
        Do("click CollectionLastButton");
        Assert.Equal("3/3", Text("CollectionPageCount"));
        Assert.Equal(new[] { "X-Men #5", "X-Men #4", "X-Men #3", "X-Men #2", "X-Men #1" }, Texts("CollectionRowTitle"));
        Assert.False(Enabled("CollectionNextButton") || Enabled("CollectionLastButton"));
        Do("click CollectionPreviousButton");
        Assert.Equal("2/3", Text("CollectionPageCount"));
        Do("click CollectionFirstButton");
        Assert.Equal("1/3", Text("CollectionPageCount"));
        Assert.Equal("Avengers #15", Texts("CollectionRowTitle")[0]);

        Do("click CollectionFilterButton", "click CollectionFilterDCVertigo");
        Assert.False(Shown("CollectionFilterPanel"));
        Assert.Equal("DC / VERTIGO", Text("CollectionFilterTitle"));
        // The filter shows "DC / VERTIGO" for the entries stored under "DC COMICS".
        Assert.Equal("1/1", Text("CollectionPageCount"));
        Assert.Equal(new[] { "Aquaman #3", "Batman #1" }, Texts("CollectionRowTitle"));

        // All publishers: every owned entry, in the same order.
        Do("click CollectionFilterButton", "click CollectionFilterAllPublishers");
        // 47 owned entries make 3 pages, and Aquaman sorts ahead of every Marvel title.
        Assert.Equal("1/3", Text("CollectionPageCount"));
        Assert.Equal(new[] { "Aquaman #3", "Avengers #15" }, Texts("CollectionRowTitle").Take(2));

        Do("click CollectionFilterButton", "click CollectionFilterTopCow");
        Assert.Equal("TOP COW", Text("CollectionFilterTitle"));
        // With no entries the counter reads 0/0 rather than 1/0, and no rows are created.
        Assert.Equal("0/0", Text("CollectionPageCount"));
        Assert.True(Shown("CollectionNothingToDisplay"));
        Assert.Empty(Texts("CollectionRowTitle"));

        // The wish list starts on all publishers, grouped by publisher; then Marvel only.
        Do("click ChecklistsWishListTabButton");
        Assert.True(Shown("WishListFilterPanel"));
        Assert.Equal("ALL PUBLISHERS", Text("WishListFilterTitle"));
        // Neither wish-list entry is owned; Sandman (DC) comes before Thor (Marvel).
        Assert.Equal(new[] { "Sandman #2", "Thor #1" }, Texts("WishListRowTitle"));
        Do("click WishListFilterMarvelComics");
        Assert.Equal(new[] { "Thor #1" }, Texts("WishListRowTitle"));
        Assert.Equal("1/1", Text("WishListPageCount"));

        // A restart on the same device keeps both filters (PlayerPrefs).
        Host.Reset();
        StartApp();
        OpenChecklists();
        // The collection filter comes back as the last one picked, Top Cow, with its empty state,
        // and the wish list comes back on Marvel.
        Assert.Equal("TOP COW", Text("CollectionFilterTitle"));
        Assert.True(Shown("CollectionNothingToDisplay"));
        Do("click ChecklistsWishListTabButton");
        Assert.Equal("MARVEL COMICS", Text("WishListFilterTitle"));
        Assert.Equal(new[] { "Thor #1" }, Texts("WishListRowTitle"));
    }

    [Fact]
    public void Job16AddAnEntryThroughTheAddPanel()
    {
        // Marvel: 13 Avengers and 7 Spider-Man fill page 1, 3 X-Men on page 2.
        SeedChecklist(new[] { ("Avengers", 13), ("Spider-Man", 7), ("X-Men", 3) }
            .SelectMany(t => Enumerable.Range(1, t.Item2).Select(i => ("MARVEL COMICS", t.Item1, i, "1990", true))).ToArray());
        StartApp();
        OpenChecklists();
        // 23 Marvel entries make two pages.
        Assert.Equal("1/2", Text("CollectionPageCount"));
        Do("click CollectionFilterClose", "click CollectionAddButton");
        Assert.True(Shown("CollectionAddPanel"));
        // The add form shows the filter's publisher in title case, while the filter title is in
        // capitals.
        Assert.Equal("Marvel Comics", Text("CollectionAddPublisherValue"));   // the filter's publisher
        Assert.Equal("Mint", Text("CollectionAddConditionValue"));
        Assert.Equal(DateTime.Now.Year.ToString(), Text("CollectionAddYearValue"));

        // Publisher, year and condition are picked in the full-screen dropdown.
        Do("click CollectionAddPublisher");
        Assert.Equal("PUBLISHER", Text("FullscreenDropdownTitle"));
        // Options are listed from 0 here, but the click commands number them from 1:
        // "DropdownOptionText 4" picks DC / Vertigo, while Marvel Comics is the eleventh option.
        Assert.Equal("Marvel Comics", Texts("DropdownOptionText")[10]);
        Assert.Equal("Other", Texts("DropdownOptionText").Last());   // no "All Publishers" entry
        Do("click DropdownOptionText 4");
        Assert.False(Shown("FullscreenDropdown"));
        Assert.Equal("DC / Vertigo", Text("CollectionAddPublisherValue"));
        // The typed title is saved with a capital first letter; the issue goes 7, 8, 9 and back to
        // 8.
        Do("type CollectionAddTitleInput sandman", "type CollectionAddIssueInput 7",
           "click CollectionAddIssuePlus", "click CollectionAddIssuePlus", "click CollectionAddIssueMinus");
        Assert.Equal("Sandman", Find<InputField>("CollectionAddTitleInput").text);
        Assert.Equal("8", Find<InputField>("CollectionAddIssueInput").text);
        string year = (DateTime.Now.Year - 2).ToString();
        // The year list starts at the current year, so option 3 is two years back.
        Do("click CollectionAddYear", "click DropdownOptionText 3");
        Assert.Equal(year, Text("CollectionAddYearValue"));
        Do("click CollectionAddCondition");
        Assert.Equal(new[] { "Mint", "Near Mint", "Very Fine", "Fine", "Very Good", "Good", "Fair" }, Texts("DropdownOptionText"));
        Do("click FullscreenDropdownTitle");   // dismissed: the value stays
        Assert.Equal("Mint", Text("CollectionAddConditionValue"));
        Do("click CollectionAddCondition", "click DropdownOptionText 2");
        Assert.Equal("Near Mint", Text("CollectionAddConditionValue"));

        // Added → saved, the list switches to its publisher and shows it.
        Do("click CollectionAddConfirm");
        Assert.False(Shown("CollectionAddPanel"));
        JsonElement saved = Stored()["Sandman #8"];
        // The publisher is stored under its catalogue name "DC COMICS", not the label shown, and
        // owned is "True" because the entry was added from the collection tab.
        Assert.Equal(new[] { "DC COMICS", "8", year, "Near Mint", "True" },
            new[] { "publisher", "issue", "year", "condition", "owned" }.Select(f => saved.GetProperty(f).GetString()));
        Assert.Equal("DC / VERTIGO", Text("CollectionFilterTitle"));
        Assert.Equal(new[] { "Sandman #8" }, Texts("CollectionRowTitle"));
        Assert.Equal(new[] { "Near Mint" }, Texts("CollectionRowCondition"));
        Assert.Equal("1/1", Text("CollectionPageCount"));
        Assert.False(Shown("CollectionNothingToDisplay"));

        // The last entry is offered again while its publisher is shown.
        Do("click CollectionAddButton");
        Assert.Equal("Sandman", Find<InputField>("CollectionAddTitleInput").text);
        Assert.Equal("8", Find<InputField>("CollectionAddIssueInput").text);
        Assert.Equal(new[] { "DC / Vertigo", year, "Near Mint" },
            new[] { "CollectionAddPublisherValue", "CollectionAddYearValue", "CollectionAddConditionValue" }.Select(Text));
        Do("click CollectionAddCancel");
        Assert.False(Shown("CollectionAddPanel"));
        // 23 seeded entries plus Sandman; cancelling adds nothing.
        Assert.Equal(24, Stored().Count);

        // On Marvel's full page 1, an entry sorting first, or among a title's issues (year and
        // issue descending), is shown on this page.
        Do("click CollectionFilterButton", "click CollectionFilterMarvelComics", "click CollectionAddButton",
           "type CollectionAddTitleInput alpha flight", "click CollectionAddConfirm");
        // No issue is typed here, and the row shows the title alone, sorted ahead of Avengers.
        // Marvel now has 24 entries, still two pages.
        Assert.Equal("1/2", Text("CollectionPageCount"));
        Assert.Equal(new[] { "Alpha flight", "Avengers #13" }, Texts("CollectionRowTitle").Take(2));
        Do("click CollectionAddButton", "type CollectionAddTitleInput Spider-Man", "type CollectionAddIssueInput 8", "click CollectionAddConfirm");
        Assert.Equal("1/2", Text("CollectionPageCount"));
        // The new Spider-Man #8 gets the default current year, so it sorts ahead of #7 (1990). Row
        // 0 is Alpha flight, rows 1 to 13 are Avengers and row 14 is the new entry.
        Assert.Equal(new[] { "Spider-Man #8", "Spider-Man #7" }, Texts("CollectionRowTitle").Skip(14).Take(2));
    }

    [Fact]
    public void Job17EditDeleteAndMoveAWishListEntry()
    {
        // 21 wish-list entries and a full page of owned ones.
        var entries = new List<(string, string, int, string, bool)> { ("MARVEL COMICS", "Thor", 2, "2010", false),
            ("DC COMICS", "Batman", 1, "1990", false), ("MARVEL COMICS", "Hulk", 5, "1985", false) };
        // 18 Zine entries under OTHER bring the wish list to 21, one more than a page.
        for (int i = 1; i <= 18; i++) entries.Add(("OTHER", "Zine", i, "1999", false));
        // 20 owned Avengers exactly fill one collection page, so moving one more entry in opens
        // page 2.
        for (int i = 1; i <= 20; i++) entries.Add(("MARVEL COMICS", "Avengers", i, "2000", true));
        SeedChecklist(entries.ToArray());
        StartApp();
        OpenChecklists();
        Assert.Equal("1/1", Text("CollectionPageCount"));
        Do("click ChecklistsWishListTabButton", "click WishListFilterClose");
        // Entries sort by title, and a title's issues sort in descending order, so Zine #18 leads
        // the Zine rows.
        Assert.Equal(new[] { "Batman #1", "Hulk #5", "Thor #2", "Zine #18" }, Texts("WishListRowTitle").Take(4));
        Assert.Equal("1/2", Text("WishListPageCount"));

        // Delete on page 1, 21 -> 20 entries: page 1 stays.
        Do("click WishListRowDelete 1");
        Assert.Equal(new[] { "Hulk #5", "Thor #2" }, Texts("WishListRowTitle").Take(2));
        Assert.Equal("1/1", Text("WishListPageCount"));
        Assert.False(Stored().ContainsKey("Batman #1"));

        // Edit: the form holds the entry; title, issue, year and condition change.
        Do("click WishListRowEdit 1");
        Assert.True(Shown("WishListEditPanel"));
        Assert.Equal("Hulk", Find<InputField>("WishListEditTitleInput").text);
        Assert.Equal("5", Find<InputField>("WishListEditIssueInput").text);
        Assert.Equal("1985", Text("WishListEditYearValue"));
        // Issue 5 becomes 6, year option 1 is the current year, and condition option 3 is Very
        // Fine.
        Do("type WishListEditTitleInput Incredible Hulk", "click WishListEditIssuePlus",
           "click WishListEditYear", "click DropdownOptionText 1", "click WishListEditCondition", "click DropdownOptionText 3",
           "click WishListEditSave");
        Assert.False(Shown("WishListEditPanel") || Shown("WishListLoading"));
        Assert.Equal(new[] { "Incredible Hulk #6", "Thor #2" }, Texts("WishListRowTitle").Take(2));
        Assert.Equal(new[] { DateTime.Now.Year.ToString(), "Very Fine" }, new[] { Texts("WishListRowYear")[0], Texts("WishListRowCondition")[0] });
        Assert.Equal("6", Stored()["Incredible Hulk #6"].GetProperty("issue").GetString());
        Assert.Equal("1/1", Text("WishListPageCount"));

        // Move to the collection: gone from the wish list, owned, shown on the collection's new page 2.
        Do("click WishListRowMove 2");
        Assert.Equal(new[] { "Incredible Hulk #6", "Zine #18" }, Texts("WishListRowTitle").Take(2));
        Assert.Equal(19, Texts("WishListRowTitle").Length);
        Assert.Equal("True", Stored()["Thor #2"].GetProperty("owned").GetString());
        Do("click ChecklistsCollectionTabButton");
        Assert.Equal(new[] { "Thor #2" }, Texts("CollectionRowTitle"));
        // Thor becomes the 21st owned Marvel entry and sorts after Avengers, so it is alone on
        // page 2.
        Assert.Equal("2/2", Text("CollectionPageCount"));

        // Deleting the last page's only entry steps back a page.
        Do("click CollectionRowDelete 1");
        Assert.Equal("1/1", Text("CollectionPageCount"));
        Assert.Equal("Avengers #20", Texts("CollectionRowTitle")[0]);
        // 41 seeded entries less Batman and Thor, the two deleted, leaves 39.
        Assert.Equal(39, Stored().Count);
    }
}
