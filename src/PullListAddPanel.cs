/*
 * Picks the series or the single sub-panel for a DiamondItem and, once an add is confirmed,
 * records it in App.PullList and updates the other views. After an add, the preview panel and
 * every browse row with the same DiamondNo get their add button disabled. The orders panel under
 * the MyPullList UI receives a temporary row. Disabling this object also deactivates both
 * sub-panels.
 */
using UnityEngine;

public class PullListAddPanel : MonoBehaviour
{
    [SerializeField]
    private PullListAddPanelSeries seriesPanel;
    [SerializeField]
    private PullListAddPanelSingle singlePanel;

    private void OnDisable()
    {
        seriesPanel.Deactivate();
        singlePanel.Deactivate();

        gameObject.SetActive(false);
    }

    public void Activate(DiamondItem item)
    {
        gameObject.SetActive(true);

        // All four field checks must hold for the series panel; any other item goes to the single
        // panel.
        if (!string.IsNullOrEmpty(item.SeriesCode)
            && item.SeriesCode != "0"
            && item.IssueSeqNo == "0"
            && item.Category == "1")
        {
            /* It's a series */

            seriesPanel.Activate(item);
            singlePanel.Deactivate();
        }
        else
        {
            /* Is a single */

            singlePanel.Activate(item);
            seriesPanel.Deactivate();
        }
    }

    public void AddItemAndDeactivateSelf(DiamondItem item, bool recurring, int quantity)
    {
        App.PullList.AddItem(item, quantity, recurring);

        PullListBrowsePanel browsePanel = GetComponentInParent<PullListBrowsePanel>();

        if (browsePanel.PreviewIsOn)
        {
            browsePanel.PreviewPanel.DisableAddButton();
        }

        PullListBrowseItem[] items = browsePanel.GetComponentsInChildren<PullListBrowseItem>();

        foreach (PullListBrowseItem i in items)
        {
            if (i.DiamondNo == item.DiamondNo)
            {
                i.DisableAddButton();
            }
        }

        // Passing true finds the orders panel even while it is inactive.
        PullListOrdersPanel orderPanel = (App.UI["MyPullList"] as AbstractPanel).GetComponentInChildren<PullListOrdersPanel>(true);
        orderPanel.AddTempItemToGrid(item, recurring, quantity);

        gameObject.SetActive(false);
    }
}
