/*
 * Shows a confirmation panel for a checklist entry: Activate writes the five given strings into
 * their labels first, then switches the panel's GameObject on, so the panel is filled before it
 * appears.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChecklistAddConfirmationPanel : MonoBehaviour {
	[SerializeField] private Text publisherText;
	[SerializeField] private Text titleText;
	[SerializeField] private Text issueText;
	[SerializeField] private Text yearText;
	[SerializeField] private Text conditionText;

	public void Activate(string publisher, string title, string issue, string year, string condition) {
		publisherText.text = publisher;
		titleText.text = title;
		issueText.text = issue;
		yearText.text = year;
		conditionText.text = condition;

		gameObject.SetActive(true);
	}
}
