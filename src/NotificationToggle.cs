/*
 * Binds a Toggle to a push channel on mobile: Start reads whether the Parse installation already
 * lists the channel, then user changes subscribe or unsubscribe through App.Parse, and the result
 * callbacks report errors and roll the toggle back. The awaiting flag blocks further requests
 * until a result arrives, and it also lets code change isOn without sending a request. On other
 * platforms the toggle is forced off and disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Parse;

[RequireComponent(typeof(Toggle))]
public class NotificationToggle : MonoBehaviour {
    private Toggle toggle;

    [SerializeField]
    private string channel = string.Empty;

    private bool awaiting = false;

    private Toggle Toggle {
        get {
            if (!toggle) {
                toggle = GetComponent<Toggle>();
            }
            return toggle;
        }
    }

    void Start () { 
        if (Application.isMobilePlatform) {
            if (ParseInstallation.CurrentInstallation.Channels != null) {
                // isOn is set before the listener is added, so the initial state sends no request.
                Toggle.isOn = ParseInstallation.CurrentInstallation.Channels.Contains(channel);
            } else {
                Toggle.isOn = false;
            }
            Toggle.onValueChanged.AddListener(OnToggleValueChanged);
        } else {
            Toggle.isOn = false;
            Toggle.interactable = false;
        }
	}

    public void Deactivate() {
        // Sets awaiting around the isOn change so the listener ignores it, then restores the prior
        // value so a pending request still clears the flag when its result arrives.
        bool awaitingCache = awaiting;
        awaiting = true;
        Toggle.isOn = false;
        Toggle.interactable = false;
        awaiting = awaitingCache;
    }

    public void Activate() {
        Toggle.interactable = true;
    }

    void OnToggleValueChanged(bool value) {
        Debug.Log("OnToggleValueChanged: " + value);
        if (awaiting) {
            return;
        }
        awaiting = true;
        if (value) {
            Toggle.interactable = false;
            App.Parse.SubscribeToChannel(channel, OnSubscribedToChannel);
        } else {
            App.Parse.UnsubscribeFromChannel(channel, OnUnsubscribedFromChannel);
        }
    }

    void OnSubscribedToChannel(bool success, ParseErrorResponse error, string subbedChannel) {
        if (success) {
            Debug.Log("subscribed to channel: " + subbedChannel);
        } else {
            Debug.Log(error);

            string message = "Unable to subscribe to channel: " + subbedChannel + ".\n";
            message += "Please try again.";

            GetComponentInParent<SettingsNotificationsTab>().ShowError("Error", message);

            // Rolling isOn back fires the listener while awaiting is still true, so it sends
            // nothing; awaiting is cleared only afterwards.
            Toggle.isOn = false;
        }
        Toggle.interactable = true;
        awaiting = false;
    }

    void OnUnsubscribedFromChannel(bool success, ParseErrorResponse error, string unsubbedChannel) {
        if (success) {
            Debug.Log("unsubscribed to channel: " + unsubbedChannel);
        } else {
            Debug.Log(error);

            string message = "Unable to unsubscribe to channel: " + unsubbedChannel + ".\n";
            message += "Please try again.";

            GetComponentInParent<SettingsNotificationsTab>().ShowError("Error", message);

            Toggle.isOn = true;
        }
        Toggle.interactable = true;
        awaiting = false;
    }
}
