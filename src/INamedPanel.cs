/// <summary>
/// A panel that UI registers under its name.
/// </summary>
public interface INamedPanel
{
    string PanelName { get; }

    T GetComponentInChildren<T>(bool includeInactive);
}
