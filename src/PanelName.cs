/// <summary>
/// Names of the panels that code looks up in UI.
/// </summary>
public static class PanelName
{
    public const string MyPullList = "MyPullList";
}
