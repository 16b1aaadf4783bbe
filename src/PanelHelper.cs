/*
 * Exposes the four slide transitions of a named MoveablePanel as methods taking one string, a
 * signature that UI events such as button clicks can call. Each call looks the panel up by name in
 * App.UI and casts it.
 */
using UnityEngine;

public class PanelHelper : MonoBehaviour {
    public void TransitionInFromLeft(string panelName) {
        ((MoveablePanel)App.UI[panelName]).TransitionInFromLeft();
    }

    public void TransitionInFromRight(string panelName) {
        ((MoveablePanel)App.UI[panelName]).TransitionInFromRight();
    }

    public void TransitionOutToLeft(string panelName) {
        ((MoveablePanel)App.UI[panelName]).TransitionOutToLeft();
    }

    public void TransitionOutToRight(string panelName) {
        ((MoveablePanel)App.UI[panelName]).TransitionOutToRight();
    }
}
