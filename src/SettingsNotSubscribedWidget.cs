/*
 * Settings widget for users without a subscription. It hides its login sub-panel on start and
 * passes purchase requests to the parent subscription tab.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsNotSubscribedWidget : AbstractPanel 
{
    [SerializeField] private SettingsNotSubscribedLogin loginPanel = null;

    void Start()
    {
        loginPanel.SetActive(false);
    }

	//Called by "BUY SUBSCRIPTION" button
    public void BuySubscription(string sku)
    {
        SettingsSubscriptionTab subscriptionTab = gameObject.GetComponentInParent<SettingsSubscriptionTab>();
        // The tab is found by searching up from this object, and the product id comes from the
        // button.
        subscriptionTab.BuySubscription(sku);
    }
}
