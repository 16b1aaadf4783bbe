/*
 * Container for the sign-up views. Enabling it starts on the question view with the create panel
 * and error window hidden, and child views show messages through its ErrorWindow; the two-argument
 * form passes no callback.
 */
using UnityEngine;
using UnityEngine.Events;

public class SettingsSignUpWidget : AbstractPanel
{
    // Inspector
    [SerializeField]
    private SettingsSignUpQuestion questionWidget;
    [SerializeField]
    private SettingsSignUpCreate createPanel;
    [SerializeField]
    private ErrorWindow errorWindow;

    private void OnEnable()
    {
        questionWidget.SetActive(true);
        createPanel.SetActive(false);
        errorWindow.SetActive(false);
    }

    public void ShowError(string title, string message)
    {
        ShowError(title, message, null);
    }

    public void ShowError(string title, string message, UnityAction callback)
    {
        errorWindow.Activate(title, message, callback);
    }
}
