/// <summary>
/// Panel type with no members of its own; all behavior comes from AbstractPanel.
/// </summary>
public class SettingsSubscribedWidget : AbstractPanel
{
    
}
