/*
 * Navigates from the main menu to the panel named by targetName: the menu, and settings if open,
 * slide out left and deactivate after the default transition, and the header collider turns off.
 * Unless the target is already current, it slides in from the right at the active depth while the
 * old panel deactivates.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class MainMenuButton : MonoBehaviour {
    protected const string MainMenu = "MainMenu";
    protected const string Settings = "Settings";

    [SerializeField]
    protected string targetName = string.Empty;

    public virtual void OnClick() {
        MoveablePanel mainMenu = (MoveablePanel)App.UI[MainMenu];
        mainMenu.TransitionOutToLeft();
        mainMenu.DeactivateDelayed(App.Options.DefaultTransitionDuration);

        App.UI.HeaderPanel.turnOnCollider(false);

        if (App.UI.SettingsIsActive) {
            MoveablePanel settings = (MoveablePanel)App.UI[Settings];
            settings.TransitionOutToLeft();
            settings.DeactivateDelayed(App.Options.DefaultTransitionDuration);
        }

        // The old panel must be looked up by CurrentPanel before SetCurrentPanel changes that
        // name.
        if (App.UI.CurrentPanel != targetName) {
            MoveablePanel target = (MoveablePanel)App.UI[targetName];
            target.SetDepth(App.Options.ActivePanelDepth);
            target.TransitionInFromRight();

            MoveablePanel current = (MoveablePanel)App.UI[App.UI.CurrentPanel];
            current.DeactivateDelayed(App.Options.DefaultTransitionDuration);

            App.UI.SetCurrentPanel(targetName);
        }
    }
}
