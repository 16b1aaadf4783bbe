/*
 * Collects publisher, title, issue, year and condition for a new checklist entry and passes them
 * to whatever is subscribed to onAddEvent. OnEnable clears the form and rebuilds the year and
 * publisher options from the ancestor ChecklistPanel each time the object turns on. Activate turns
 * the object on and then chooses the publisher: it restores cachedAddInfo when the cached
 * publisher matches the panel's search string, and otherwise matches that string against the
 * publisher list. Add caches the entered values, raises the event and hides the panel, so the next
 * Activate for the same publisher refills the form.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class ChecklistAddPanel : MonoBehaviour
{
	[SerializeField]
	private FullscreenDropdownOptions publisherDropdown;

	[SerializeField]
	private InputField titleInput;

	[SerializeField]
	private InputField issueInput;

	[SerializeField]
	private FullscreenDropdownOptions yearDropdown;

	[SerializeField]
	[FormerlySerializedAs("conditionDropdownOptions")]
	private FullscreenDropdownOptions conditionDropdown;

	[SerializeField]
	private ChecklistAddConfirmationPanel confirmationPanel;

	public delegate void OnAddDelegate(string publisher, string title, string issue, string year,
		string condition);

	public OnAddDelegate onAddEvent;

	/// <summary>
	/// Null until the first successful Add, and null again after ClearCacheAddInfo. Once built it
	/// holds exactly the five keys that Activate reads by indexer.
	/// </summary>
	public Dictionary<string, string> cachedAddInfo;

	private void OnEnable()
	{
		titleInput.text = string.Empty;
		issueInput.text = string.Empty;
		conditionDropdown.value = "Mint";

		int curYear = DateTime.Now.Year;
		int minYear = 1900;
		// Both ends are inclusive, so a current year of Y gives Y - 1899 entries, newest first.
		int nbYears = curYear - minYear + 1;

		var years = new string[nbYears];
		for (int i = 0; i < nbYears; i++)
		{
			years[i] = (curYear - i).ToString();
		}

		yearDropdown.options = years;

		// Selects the first entry, which is the current year.
		yearDropdown.value = curYear.ToString();

		// Needs a ChecklistPanel ancestor. Options are refreshed from it on every enable; a new
		// entry can't be filed under "All Publishers".
		var checklistPanel = GetComponentInParent<ChecklistPanel>();
		publisherDropdown.options = Array.FindAll(checklistPanel.Publishers, p => p != "All Publishers");
	}

	public void Activate()
	{
		// Enabling first lets OnEnable's reset run before the values below are set, so a restored
		// cache is not wiped by it. OnEnable only runs if the object was inactive.
		gameObject.SetActive(true);

		var checklistPanel = GetComponentInParent<ChecklistPanel>();


		//check if we have something in cache
		if (cachedAddInfo == null)
		{
			//do defult managment
			int i = 0;
			// Each non-matching entry before the match sets options[0], so with no match the
			// dropdown ends on options[0]. With an empty list nothing is set. The index i counts
			// positions in checklistPanel.Publishers and is used to index
			// publisherDropdown.options.
			foreach (string option in checklistPanel.Publishers)
			{
				if (checklistPanel.DisplayableSearchString == option)
				{
					if (option != "All Publishers")
					{
						Debug.Log(
							"Add Panel Set Defult Dropdown to :  " + option +
							" - index : " + i);

						publisherDropdown.value = publisherDropdown.options[i];
					}
					else
					{
						Debug.Log(
							"Add Panel Set Defult Dropdown to :  OTHER" +
							" - index : " + 17);

						// When the search string is "All Publishers", the fixed entry at index 17
						// is chosen instead.
						publisherDropdown.value =
							publisherDropdown.options[17];
					}
					break;
				}
				else
				{
					publisherDropdown.value = publisherDropdown
						.options[0];
				}

				i++;
			}
		}
		else if (cachedAddInfo["publisher"] ==
		         checklistPanel.DisplayableSearchString)
		{
			Debug.Log("ACTIVATE SET CACHEd INFO : ");
			titleInput.text = cachedAddInfo["title"];
			issueInput.text = cachedAddInfo["issue"];
			yearDropdown.value = cachedAddInfo["year"];
			conditionDropdown.value = cachedAddInfo["condition"];
			publisherDropdown.value = cachedAddInfo["publisher"];
		}
		else
		{
			// Drops the stale entry, then makes the same default selection as the first branch.
			ClearCacheAddInfo();
			int i = 0;
			foreach (string option in checklistPanel.Publishers)
			{
				if (checklistPanel.DisplayableSearchString == option)
				{
					if (option != "All Publishers")
					{
						Debug.Log(
							"Add Panel Set Defult Dropdown to :  " + option +
							" - index : " + i);

						publisherDropdown.value = publisherDropdown.options[i];
					}
					else
					{
						Debug.Log(
							"Add Panel Set Defult Dropdown to :  OTHER" +
							" - index : " + 17);

						publisherDropdown.value =
							publisherDropdown.options[17];
					}
					break;
				}
				else
				{
					publisherDropdown.value = publisherDropdown
						.options[0];
				}

				i++;
			}
		}
	}

	public void Deactivate()
	{
		gameObject.SetActive(false);
	}

	public void Add()
	{
		// With no subscriber or an empty title nothing happens and the panel stays open. The issue
		// may be empty.
		if (onAddEvent != null && !string.IsNullOrEmpty(titleInput.text))
		{
			string publisher = publisherDropdown.value;

			string title = titleInput.text;
			string issue = issueInput.text;

			string year = yearDropdown.value;

			string condition = conditionDropdown.value;

			// Caching happens before the panel hides, so reopening it for the same publisher
			// refills these values.
			SetCachedAddInfo(publisher, title, issue, year, condition);

			onAddEvent(publisher, title, issue, year, condition);
			Deactivate();
		}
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
			// int.Parse throws on non-numeric text or on values outside the int range.
			issue = int.Parse(issueInput.text);
			issue = issue + 1;
		}

		issueInput.text = issue.ToString();
	}

	public void DecrementIssue()
	{
		int issue = -1;

		// An empty field becomes 1, as in increment. Positive values drop by one, while zero and
		// negatives stay as they are, so "1" gives "0" and "0" stays "0".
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

	private void SetCachedAddInfo(string publisher, string title, string issue,
		string year, string condition)
	{
		// Built lazily with all five keys so later indexer reads in Activate find them.
		if (cachedAddInfo == null)
		{
			cachedAddInfo = new Dictionary<string, string>();
			cachedAddInfo.Add("publisher", string.Empty);
			cachedAddInfo.Add("title", string.Empty);
			cachedAddInfo.Add("issue", string.Empty);
			cachedAddInfo.Add("year", string.Empty);
			cachedAddInfo.Add("condition", string.Empty);
		}

		cachedAddInfo["publisher"] = publisher;
		cachedAddInfo["title"] = title;
		cachedAddInfo["issue"] = issue;
		cachedAddInfo["year"] = year;
		cachedAddInfo["condition"] = condition;
	}


	/// <summary>
	/// Returns the last matching index, or 0 when nothing matches, so a missing value looks the
	/// same as a match at index 0.
	/// </summary>
	private int GetDropdownIndex(string textValue, Dropdown dropdown)
	{
		int index = 0, i = 0;

		foreach (Dropdown.OptionData option in dropdown.options)
		{
			if (option.text == textValue)
			{
				index = i;
			}

			i++;
		}

		return index;
	}

	public void TitleInputCapitalizeFirst()
	{
		//need to manualy cap the letters for title
		if (!string.IsNullOrEmpty(titleInput.text))
		{
			// Only the first character is upper-cased and the rest are left as typed, so "batman"
			// becomes "Batman".
			char[] a = titleInput.text.ToCharArray();

			a[0] = Char.ToUpper(a[0]);

			titleInput.text = new string(a);
		}
	}

	public void ClearCacheAddInfo()
	{
		// With the cache null, the next Activate makes the default publisher selection.
		cachedAddInfo = null;
	}
}
