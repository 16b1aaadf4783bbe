/*
 * Registry and entry point for the app's panels. Awake collects every INamedPanel under this
 * object, inactive ones included, into a dictionary keyed by PanelName. It then activates and
 * raises the default panel from App.Options and hides all others. Typed properties and the string
 * indexer look panels up by fixed names, and currentPanel holds only a name that callers update
 * through SetCurrentPanel.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI : MonoBehaviour
{
    // Inspector
    [SerializeField]
    private HeaderPanel headerPanel;
    [SerializeField]
    private FullscreenDropdown fullscreenDropdown;

    private Dictionary<string, INamedPanel> panels;
    private string currentPanel = string.Empty;

    public string CurrentPanel {
        get {
            return currentPanel;
        }
    }

    public HeaderPanel HeaderPanel {
        get {
            return headerPanel;
        }
    }

    public FullscreenDropdown FullscreenDropdown {
        get {
            return fullscreenDropdown;
        }
    }

    public MainMenuPanel MainMenuPanel {
        get {
            // Each typed accessor casts the registered panel: a missing name throws
            // KeyNotFoundException, and a panel of another type throws InvalidCastException.
            return (MainMenuPanel)panels["MainMenu"];
        }
    }

    public SettingsPanel SettingsPanel {
        get {
            return (SettingsPanel)panels["Settings"];
        }
    }

    public NewThisWeekPanel NewThisWeekPanel {
        get {
            return (NewThisWeekPanel)panels["NewThisWeek"];
        }
    }

    public AbstractPanel LoadingPanel {
        get {
            return (AbstractPanel)panels["Loading"];
        }
    }

    public AbstractPanel OfflinePanel
    {
        get
        {
            return (AbstractPanel)panels["OfflinePanel"];
        }
    }

    public AbstractPanel RenewPanel {
        get
        {
            return (AbstractPanel)panels["RenewPanel"];
        }
    }

    public AbstractPanel RestartAppPanel {
        get
        {
            return (AbstractPanel)panels["RestartAppPanel"];
        }
    }

    public INamedPanel this[string name] {
        get {
            return panels[name];
        }
    }

    public bool SettingsIsActive
    {
        get
        {
            return ((AbstractPanel)panels["Settings"]).Active;
        }
    }

    public bool MainMenuIsActive {
        get {
            return ((AbstractPanel)panels["MainMenu"]).Active;
        }
    }

    public bool LoadingPanelIsActive {
        get {
            return LoadingPanel.Active;
        }
    }

    private void Awake()
    {
        currentPanel = App.Options.DefaultPanelName;
        panels = new Dictionary<string, INamedPanel>();

        // Set initial panel states
        INamedPanel[] namedPanels = GetComponentsInChildren<INamedPanel>(true);
        foreach (INamedPanel panel in namedPanels) {

            // Setup panels
            panels.Add(panel.PanelName, panel);
            if (panel.PanelName == currentPanel) {
                // The default panel must be a MoveableMainPanel; it gets the header title directly
                // because no transition runs at start.
                MoveableMainPanel movablePanel = (MoveableMainPanel)panel;
                movablePanel.ChangeHeaderTitle();
                movablePanel.SetActive(true);
                movablePanel.SetDepth(App.Options.ActivePanelDepth);
            }
            else {
                // Every other named panel must derive from AbstractPanel for this cast, and each
                // starts hidden.
                AbstractPanel staticPanel = (AbstractPanel)panel;
                staticPanel.SetActive(false);
            }
        }

        headerPanel.gameObject.SetActive(true);
    }

    public void SetCurrentPanel(string panelName)
    {
        // Only the name changes; showing, hiding and depth are left to the caller, as in
        // SettingsSubscriptionTab.TryOpenPullList.
        currentPanel = panelName;
    }
}
