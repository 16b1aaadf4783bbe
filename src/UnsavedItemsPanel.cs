/*
 * Prompt panel with two button handlers. Save opens the orders tab of the pull list panel and
 * calls MainMenuPanel.OnClose, DontSave calls ForceOpen, and both then hide the prompt.
 */
using UnityEngine;

public class UnsavedItemsPanel : StaticPanel {

    public MoveablePanelWithTabs myPullListPanel;
    public PanelTab ordersTab;


    public void Save()
    {
        myPullListPanel.ActivateTab(ordersTab);
        App.UI.MainMenuPanel.OnClose();
        SetActive(false);
    }

    /// <summary>
    /// Activated by UI Button
    /// </summary>
    public void DontSave()
    {
        App.UI.MainMenuPanel.ForceOpen();
        SetActive(false);
    }

}
