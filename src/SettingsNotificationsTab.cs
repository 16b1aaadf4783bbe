/*
 * Notifications settings tab. It enables the pull-list toggle only for users with an active
 * subscription and shows errors through its own error window.
 */
using UnityEngine;
using Parse;
using UnityEngine.Events;

public class SettingsNotificationsTab : MonoBehaviour
{
    [SerializeField] private ErrorWindow errorWindow = null;
    [SerializeField] private NotificationToggle pullListToggle = null;

    private void Start()
    {
        if (!App.UserInfo.HasActiveSubscription)
        {
            // Without a subscription the toggle is deactivated on start, and EnableNotifications
            // will not turn it back on.
            pullListToggle.Deactivate();
        }
    }

    public void EnableNotifications()
    {
        if (App.UserInfo.HasActiveSubscription)
        {
            pullListToggle.Activate();
        }
    }

    public void ShowError(string title, string message)
    {
        // This overload shows the window with no callback.
        ShowError(title, message, null);
    }

    public void ShowError(string title, string message, UnityAction callback)
    {
        errorWindow.Activate(title, message, callback);
    }
}
