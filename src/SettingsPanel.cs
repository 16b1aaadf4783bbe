using UnityEngine;
using UnityEngine.UI;

using Parse;


public class SettingsPanel : MoveablePanelWithTabs
{
	[SerializeField] private PanelTab subscriptionTab = null;

	public void Close()
	{
		TransitionOutToRight();
		DeactivateDelayed(App.Options.DefaultTransitionDuration);
	}

	public void OpenToSubscriptionTab()
	{
		// Opens as the header's settings button does (menu closed, the screen before kept), then
		// the tab at once with zero transition time while the panel slides in.
		App.UI.HeaderPanel.TryOpenSettingsMenu();
		ActivateTab(subscriptionTab, 0f);
	}
}
