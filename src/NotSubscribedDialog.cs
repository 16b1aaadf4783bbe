/*
 * Sends a user without a subscription to the subscription tab of settings, sliding the main menu
 * out first.
 */
using UnityEngine;

public class NotSubscribedDialog : MonoBehaviour
{
	public void GoToSettingsSubscription()
	{
		MoveablePanel mainMenuPanel = (MoveablePanel)App.UI["MainMenu"];
        mainMenuPanel.TransitionOutToLeft();
        // The menu is deactivated only after its slide-out has had time to finish.
        mainMenuPanel.DeactivateDelayed(App.Options.DefaultTransitionDuration);
        App.UI.SettingsPanel.OpenToSubscriptionTab();
	} 
}
