/*
 * Named panel without movement, registered in UI by its Inspector panelName.
 */
using UnityEngine;

public class StaticPanel : AbstractPanel, INamedPanel
{
    [SerializeField]
    private string panelName = string.Empty;

    public string PanelName {
        get {
            return panelName;
        }
    }
}
