/*
 * Holds panel and swipe tuning values as a ScriptableObject asset that the asset menu can create.
 * The values are edited in the Inspector through serialized private fields and read at runtime
 * through App.Options, which loads the asset from Resources.
 */
using UnityEngine;

[
    CreateAssetMenu(order=10000)
]
public class AppOptions : ScriptableObject
{
    [SerializeField]
    int activePanelDepth = 5;

    [SerializeField]
    string defaultPanelName = string.Empty;

    [SerializeField]
    float defaultTransitionDuration = 0.5f;

    [SerializeField]
    float minimumSwipeDistance = 2;

    [SerializeField]
    float allowedSwipeVariance = 1.5f;

    public int ActivePanelDepth { get { return activePanelDepth; } }
    public string DefaultPanelName { get { return defaultPanelName; } }
    public float DefaultTransitionDuration { get { return defaultTransitionDuration; } }
    public float MinimumSwipeDistance { get { return minimumSwipeDistance; } }
    public float AllowedSwipeVariance { get { return allowedSwipeVariance; } }
}
