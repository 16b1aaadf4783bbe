/*
 * Checklist panel whose items all count as owned, with its search string kept in PlayerPrefs and
 * defaulting to "MARVEL COMICS" when none is stored.
 */
using UnityEngine;

public class ChecklistCollectionPanel : ChecklistPanel {
	protected override bool ItemsAreOwned {
		get { return true; }
	}

	protected override string SearchString {
		get { return PlayerPrefs.GetString("MY_COLLECTION_SEARCH_STRING", "MARVEL COMICS"); }
		set { PlayerPrefs.SetString("MY_COLLECTION_SEARCH_STRING", value); }
	}
}
