/// <summary>
/// Told by MoveablePanelWithTabs when the tab it sits in becomes the active tab.
/// </summary>
public interface ITabActivateListener
{
    void OnTabActivated();
}
