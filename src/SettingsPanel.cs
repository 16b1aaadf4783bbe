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
		TransitionInFromRight();
		// Opens the tab at once with zero transition time while the panel slides in.
		ActivateTab(subscriptionTab, 0f);
	}
}
