/*
 * Shows whether the customer's subscription SKU matches the SKU set on this toggle and, when it
 * does, shows the renewal date; it refreshes itself on each enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class SubscriptionToggle : MonoBehaviour {
	[SerializeField] private Toggle toggle;
	[SerializeField] private GameObject endDateWidget;
	[SerializeField] private Text endDateText;

	[SerializeField] private string sku = string.Empty;
	private string actualSku { get { return sku; } }

	private void OnEnable() { Refresh(App.UserInfo.CustomerInfo.SubscriptionSku); }

	public void Refresh(string subscriptionSku) {
		// On, with the renewal date, only for the subscription's own SKU.
		bool state = subscriptionSku == actualSku;

		toggle.isOn = state;
		endDateWidget.SetActive(state);
		if (state) {
			// Formatted day/month/year with a two-digit day and month.
			endDateText.text = "Renews on:\n" + App.UserInfo.CustomerInfo.SubscriptionEndDate.ToString("dd/MM/yyyy");
		}
	}
}
