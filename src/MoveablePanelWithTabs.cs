using UnityEngine;

/// <summary>
/// Main panel with tabs: one tab shows at a time, and a switch slides the old tab out and the new
/// one in, then tells the new tab's listeners.
/// </summary>
public class MoveablePanelWithTabs : MoveableMainPanel
{
    [SerializeField]
    protected PanelTab[] tabs = new PanelTab[0];

    private PanelTab currentTab;

    protected override void OnTransitionIn()
    {
        base.OnTransitionIn();
        ActivateTab(currentTab ? currentTab : tabs[0], 0f);
    }

    public void ActivateTab(PanelTab tab)
    {
        ActivateTab(tab, App.Options.DefaultTransitionDuration);
    }

    /// <summary>
    /// A tab to the right of the current one slides in from the right, one to the left from the
    /// left.
    /// </summary>
    public void ActivateTab(PanelTab tab, float duration)
    {
        if (currentTab && currentTab != tab) {
            if (System.Array.IndexOf(tabs, tab) > System.Array.IndexOf(tabs, currentTab)) {
                currentTab.TransitionOutToLeft(duration);
                tab.TransitionInFromRight(duration);
            }
            else {
                currentTab.TransitionOutToRight(duration);
                tab.TransitionInFromLeft(duration);
            }
        }
        else {
            tab.TransitionInFromRight(0f);
        }

        foreach (PanelTab other in tabs) {
            if (other != tab && other != currentTab) {
                other.SetActive(false);
            }
        }

        currentTab = tab;

        foreach (ITabActivateListener listener in tab.GetComponentsInChildren<ITabActivateListener>(true)) {
            listener.OnTabActivated();
        }
    }
}
