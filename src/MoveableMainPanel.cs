/*
 * Slide-in panel with a registry name plus header data: a display name, a background color and a
 * logo. On each transition in, when changeHeaderTitle is set, it pushes these to
 * App.UI.HeaderPanel. UI.Awake calls ChangeHeaderTitle directly for the starting panel, because
 * that panel never transitions in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MoveableMainPanel : MoveablePanel, INamedPanel
{

    [SerializeField]
    protected Texture2D colorLogo;

    [SerializeField]
    protected string panelName = string.Empty;

    [SerializeField]
    protected bool changeHeaderTitle = true;

    [SerializeField]
    protected string displayName = string.Empty;

    [SerializeField]
    protected Color backgroundColor = Color.white;

    public string PanelName {
        get {
            return panelName;
        }
    }

    public string DisplayName {
        get {
            return displayName;
        }
    }

    public Color BackgroundColor {
        get {
            return backgroundColor;
        }
    }

    public Texture2D ColorLogo
    {
        get
        {
            return colorLogo;
        }
    }

    protected override void OnTransitionIn()
    {
        // When the flag is cleared, a transition in leaves the header untouched.
        if (changeHeaderTitle) {
            ChangeHeaderTitle();
        }
    }

    public void ChangeHeaderTitle()
    {
        App.UI.HeaderPanel.SetHeaderTitle(displayName, backgroundColor, colorLogo);
    }

    private IEnumerator SetActiveDelayed(bool state, float delay)
    {
        if (delay > 0) {
            yield return new WaitForSeconds(delay);
        }

        SetActive(state);
    }
}
