/*
 * Wishlist variant of ChecklistPanel: its entries are never owned, and the publisher filter is
 * kept in PlayerPrefs, defaulting to ALL PUBLISHERS so every publisher shows until one is picked.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChecklistWishListPanel : ChecklistPanel
{
    protected override bool ItemsAreOwned
    {
        get
        {
            return false;
        }
    }

    protected override string SearchString
    {
        get
        {
            string key = "MY_WISHLIST_SEARCH_STRING";
            string value = PlayerPrefs.GetString(key, "ALL PUBLISHERS");

            return value;
        }

        set
        {
            string key = "MY_WISHLIST_SEARCH_STRING";

            PlayerPrefs.SetString(key, value);
        }
    }
}
