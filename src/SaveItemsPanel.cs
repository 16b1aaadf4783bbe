/*
 * Confirmation panel that saves either all pending pull-list additions or the one matching
 * itemToSave. Both saves show the loading panel, and each callback hides it, forwards the result
 * to the PullListOrdersPanel under MyPullList and closes this panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class SaveItemsPanel : StaticPanel {

    // Item to be saved
    public PullListOrderItem itemToSave;

    // Called when the player wants to save all temp items
    public void Save()
    {
        App.UI.LoadingPanel.SetActive(true);
        App.Parse.SavePullList(App.UserInfo.User.ObjectId, App.PullList.ItemsToAdd, OnPullListSaved);
    }

    // Called when the player wants to save item in main pull list
    public void SaveSingleItem()
    {
        List<PullListItem> candidates = new List<PullListItem>();
        foreach (PullListItem currentItem in App.PullList.ItemsToAdd)
        {
            Debug.Log("item in list :" + currentItem.DiamondItem.DiamondNo);
            // Matches by diamond number. Only the first match is saved, because of the break.
            if (currentItem.DiamondItem.DiamondNo == itemToSave.DiamondNo)
            {
                Debug.Log("SaveSingleTempItem :" + currentItem.DiamondItem.DisplayTitle);
                // Shows the loading panel only when a match is found; OnPullListSavedSingle hides
                // it.
                App.UI.LoadingPanel.SetActive(true);
                candidates.Add(currentItem);
                // The save is sent with a one-element array.
                App.Parse.SavePullList(App.UserInfo.User.ObjectId, candidates.ToArray(), OnPullListSavedSingle);
                break;
            }
        }
    }

    public void CancelSingleSave()
    {
        Debug.Log("CancelSingleSave");
        itemToSave = null;
    }

    void OnPullListSaved(bool success, bool validSubscription, ParseErrorResponse error)
    {
        App.UI.LoadingPanel.SetActive(false);
        // The true argument finds the orders panel even while it is inactive.
        PullListOrdersPanel pullListOrdersPanel = App.UI["MyPullList"].GetComponentInChildren<PullListOrdersPanel>(true);
        pullListOrdersPanel.OnPullListSaved(success, validSubscription, error);
        SetActive(false);
    }

    void OnPullListSavedSingle(bool success, bool validSubscription, ParseErrorResponse error)
    {
        App.UI.LoadingPanel.SetActive(false);
        PullListOrdersPanel pullListOrdersPanel = App.UI["MyPullList"].GetComponentInChildren<PullListOrdersPanel>(true);
        pullListOrdersPanel.OnPullListSavedSingle(success, validSubscription, itemToSave, error);
        SetActive(false);
    }
}
