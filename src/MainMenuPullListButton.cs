/*
 * Gates pull-list navigation: only subscribers with a linked account get the normal transition;
 * subscribers without one are sent to the settings subscription tab, and everyone else sees the
 * not-subscribed dialog.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MainMenuPullListButton : MainMenuButton {
    public override void OnClick() {
        if (App.UserInfo.HasActiveSubscription) {
            if (App.UserInfo.HasLinkedAccount) {
                base.OnClick();
            } else {
                App.UI.MainMenuPanel.TransitionOutToLeft();
                App.UI.SettingsPanel.OpenToSubscriptionTab();
            }
        } else {
            ((AbstractPanel)App.UI["NotSubscribedDialog"]).SetActive(true);
        }
    }
}
