/*
 * Settings tab that picks which subscription widgets to show from App.UserInfo, forwards purchases
 * to App.Store and refreshes the subscription toggles. It can also move the user from Settings to
 * the MyPullList panel. That move uses the MoveablePanel transitions and DeactivateDelayed with
 * the same default duration, then records the new current panel in App.UI.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SettingsSubscriptionTab : MonoBehaviour, ITabActivateListener
{
    // Inspector
    [SerializeField]
    private SettingsSubscribedWidget subscribedWidget;
    [SerializeField]
    private SettingsNotSubscribedWidget notSubscribedWidget;
    [SerializeField]
    private SettingsSignUpWidget signUpWidget;
    [SerializeField]
    private ErrorWindow errorWindow;
    [SerializeField]
    private AbstractPanel GoToPullList;

    public void OnTabActivated()
    {
        bool isSubscribed = App.UserInfo.HasActiveSubscription;
        bool userLoggedIn = App.UserInfo.HasLinkedAccount;

        // Update widgets
        subscribedWidget.SetActive(isSubscribed);
        notSubscribedWidget.SetActive(!isSubscribed);
        signUpWidget.SetActive(!userLoggedIn && isSubscribed);
        errorWindow.SetActive(false);
    }

    public void BuySubscription(string sku)
    {
        App.Store.Purchase(sku);
    }

    public void UpdateSubscriptionToggles(string sku, DateTime renewDate)
    {
        // Includes inactive toggles, so hidden ones also get the new sku.
        SubscriptionToggle[] toggles = GetComponentsInChildren<SubscriptionToggle>(true);
        foreach (SubscriptionToggle toggle in toggles) {
            toggle.Refresh(sku);
        }
    }

    /// <summary>
    /// Called from SettingsSubscribed component
    /// This should only be called on the first signup button press after subscribing
    /// </summary>
    public void SetSubscribedAsActiveWidget()
    {
        subscribedWidget.SetActive(true);
        notSubscribedWidget.SetActive(false);
    }

    public void TryOpenPullList()
    {
        // Does nothing unless the user is both subscribed and linked.
        if (App.UserInfo.HasActiveSubscription && App.UserInfo.HasLinkedAccount) {
            // Transition Current Panel
            if (App.UI.SettingsIsActive) {
                MoveablePanel settingsPanel = (MoveablePanel)App.UI["Settings"];
                // Settings slides out left and is hidden once the default duration has passed,
                // while the pull list slides in from the right above it at the active depth.
                settingsPanel.TransitionOutToLeft();
                settingsPanel.DeactivateDelayed(App.Options.DefaultTransitionDuration);
            }
            
            // Transition Pull List to active
            MoveablePanel newPanel = (MoveablePanel)App.UI["MyPullList"];
            newPanel.SetDepth(App.Options.ActivePanelDepth);
            newPanel.TransitionInFromRight();
            
            // Transition Current Panel
            MoveablePanel activePanel = (MoveablePanel)App.UI[App.UI.CurrentPanel];
            activePanel.DeactivateDelayed(App.Options.DefaultTransitionDuration);

            // Update Current Panel ref
            App.UI.SetCurrentPanel("MyPullList");
        }
    }
}
