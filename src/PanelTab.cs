/*
 * A MoveablePanel that deactivates itself after the default transition duration whenever it
 * transitions out.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelTab : MoveablePanel {
    protected override void OnTransitionOut() {
        DeactivateDelayed(App.Options.DefaultTransitionDuration);
    }
}
