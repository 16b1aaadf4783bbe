/*
 * Edits an existing checklist item held by the ancestor ChecklistPanel. OnEnable clears the
 * fields, rebuilds the year list newest first and shows the current search string as a fixed
 * publisher label. Populate must run after enabling, since enabling clears the fields. Edit writes
 * the fields back onto itemToEdit and passes it to EditItem.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChecklistEditPanel : MonoBehaviour
{
	[SerializeField]
	private Text publisherText;

	[SerializeField]
	private InputField titleInput;

	[SerializeField]
	private InputField issueInput;

	[SerializeField]
	private FullscreenDropdownOptions yearDropdown;

	[SerializeField]
	private FullscreenDropdownOptions conditionDropdown;

	[SerializeField]
	private ChecklistAddConfirmationPanel confirmationPanel;

	private void OnEnable()
	{
		titleInput.text = string.Empty;
		issueInput.text = string.Empty;
		conditionDropdown.value = "Mint";

		int curYear = DateTime.Now.Year;
		int minYear = 1900;
		int nbYears = curYear - minYear + 1;

		var years = new string[nbYears];
		for (int i = 0; i < nbYears; i++)
		{
			years[i] = (curYear - i).ToString();
		}

		yearDropdown.options = years;

		yearDropdown.value = curYear.ToString();

		var checklistPanel = GetComponentInParent<ChecklistPanel>();
		publisherText.text = checklistPanel.DisplayableSearchString;
	}

	public void Activate()
	{
		gameObject.SetActive(true);
	}

	public void Deactivate()
	{
		gameObject.SetActive(false);
	}

	public void Edit()
	{
		var item = GetComponentInParent<ChecklistPanel>().itemToEdit;

		// The title is copied even when empty, unlike Add, which requires one.
		item.Title = titleInput.text;

		int issue = 0;
		// The issue changes only when the text parses, so empty or non-numeric text keeps the old
		// number.
		if (int.TryParse(issueInput.text, out issue))
		{
			item.Issue = issue;
		}

		item.Year = yearDropdown.value;

		item.Condition = conditionDropdown.value;

		// The panel stays open after the edit.
		GetComponentInParent<ChecklistPanel>().EditItem(item);
	}

	public void Populate(ChecklistItem item)
	{
		titleInput.text = item.Title;

		issueInput.text = item.Issue.ToString();
		yearDropdown.value = item.Year;
		conditionDropdown.value = item.Condition;
	}

	public void IncrementIssue()
	{
		int issue = -1;

		if (string.IsNullOrEmpty(issueInput.text))
		{
			issue = 1;
		}
		else
		{
			// Parsing throws on non-numeric text, as in the add panel.
			issue = int.Parse(issueInput.text);
			issue = issue + 1;
		}

		issueInput.text = issue.ToString();
	}

	public void DecrementIssue()
	{
		int issue = -1;

		// An empty field becomes 1. Positive values decrease by one and zero stays zero.
		if (string.IsNullOrEmpty(issueInput.text))
		{
			issue = 1;
		}
		else
		{
			issue = int.Parse(issueInput.text);

			if (issue > 0)
			{
				issue--;
			}
		}

		issueInput.text = issue.ToString();
	}
}
