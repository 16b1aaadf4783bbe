/*
 * Panel that shows a title and message and, when its close button is clicked, optionally hides
 * itself and then runs the callback passed to the most recent Activate. Start registers the close
 * listener once.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ErrorWindow : AbstractPanel {
    [SerializeField]
    private Text titleText = null;

    [SerializeField]
    private Text messageText = null;

    [SerializeField]
    private Button closeButton = null;

    [SerializeField]
    private bool closeWindowOnClick = true;

    /// <summary>
    /// Replaced on every Activate, so the two-argument overload sets it to null and drops any
    /// earlier callback.
    /// </summary>
    private UnityAction closeClickCallback = null;

    void Start() {
        if (closeButton) {
            closeButton.onClick.AddListener(OnCloseClick);
        }
    }

    public void Activate(string title, string message) {
        Activate(title, message, null);
    }

    public void Activate(string title, string message, UnityAction callback) {
        closeClickCallback = callback;

        titleText.text = title;
        messageText.text = message;

        SetActive(true);
    }

    void OnCloseClick() {
        // The window hides before the callback runs, so a callback that shows another error here
        // keeps it shown.
        if (closeWindowOnClick) {
            SetActive(false);
        }

        if (closeClickCallback != null) {
            closeClickCallback();
        }
    }
}
