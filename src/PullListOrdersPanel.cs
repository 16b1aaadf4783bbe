/*
 * Lists the pull list: saved PullListItems are added in Start, and unsaved entries are added at
 * the top by AddTempItemToGrid. Saving goes through dialogs, and the save callbacks turn unsaved
 * rows into saved ones and call App.PullList.SaveItem. Removing unsaved rows destroys them,
 * re-enables the matching add buttons in the sibling PullListBrowsePanel and removes them from
 * App.PullList. Badges in unsavedIndicators show App.PullList.ItemsToAdd.Length; their texts are
 * cached in unsavedTexts, which Start or AddTempItemToGrid builds before ShowUnsavedCount uses
 * them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Parse;

public class PullListOrdersPanel : MonoBehaviour
{
	[SerializeField]
	private GameObject pullListItemPrefab;

	[SerializeField]
	private GridLayoutGroup grid;

	[SerializeField]
	private GameObject[] unsavedIndicators;

	public SaveItemsPanel saveItemsPanel;
	public RemoveItemsPanel removeItemsPanel;

	private Text[] unsavedTexts;

	void Start()
	{
		// Add any parse items that you are subscribe to

		foreach (PullListItem it in App.PullList.PullListItems)
		{
			AddItemToGrid(it);
		}

		// Update unsaved widget (orange)

		unsavedTexts = new Text[unsavedIndicators.Length];
		for (int i = 0; i < unsavedTexts.Length; i++)
		{
			unsavedTexts[i] = unsavedIndicators[i].GetComponentInChildren<Text>(true);
			unsavedIndicators[i].SetActive(false);
		}

	}

	public void Save()
	{
		if (App.PullList.IsDirty)
		{
			((StaticPanel)App.UI["SaveItemsDialog"]).SetActive(true);
		}
	}

	/// <summary>
	/// All badges are hidden first, whatever the outcome. With a valid subscription, every unsaved
	/// row, including inactive ones, becomes saved and is recorded through SaveItem. An invalid
	/// subscription opens the restart panel instead.
	/// </summary>
	public void OnPullListSaved(bool success, bool validSubscription, ParseErrorResponse error)
	{

		foreach (GameObject go in unsavedIndicators)
			go.SetActive(false);

		if (success)
		{
			if (validSubscription)
			{
				PullListOrderItem[] items = grid.GetComponentsInChildren<PullListOrderItem>(true);

				foreach (PullListOrderItem it in items)
				{
					if (it.IsTemp)
					{
						it.ConvertFromTempToPermanent();
						App.PullList.SaveItem(it.DiamondNo);
					}
				}
			}
			else
			{
				Debug.Log("Invalid Subscription - Restart to Update");
				App.UI.RestartAppPanel.SetActive(true);
			}

			

		}
		else
		{
			Debug.Log(error);
		}
	}

	/// <summary>
	/// Like OnPullListSaved, but it converts only the rows whose DiamondNo matches the given item,
	/// and it refreshes the badges afterwards instead of hiding them.
	/// </summary>
	public void OnPullListSavedSingle(bool success, bool validSubscription, PullListOrderItem item, ParseErrorResponse error)
	{
		if (success)
		{
			if (validSubscription)
			{
				PullListOrderItem[] items = grid.GetComponentsInChildren<PullListOrderItem>(true);

				foreach (PullListOrderItem it in items)
				{
					if (it.DiamondNo == item.DiamondNo)
					{
						if (it.IsTemp)
						{
							it.ConvertFromTempToPermanent();
							App.PullList.SaveItem(it.DiamondNo);
						}
					}
					
				}
			}else{
				Debug.Log("Invalid Subscription - Restart to Update");
				App.UI.RestartAppPanel.SetActive(true);
			}


		}
		else
		{
			Debug.Log(error);
		}

		ShowUnsavedCount();
	}

	/// <summary>
	/// The new row becomes the first child, so unsaved entries appear above saved ones.
	/// </summary>
	public void AddTempItemToGrid(DiamondItem item, bool recurring, int quantity)
	{
		GameObject obj = GameObject.Instantiate(pullListItemPrefab);
		PullListOrderItem t = obj.GetComponent<PullListOrderItem>();
		t.SetInfo(item, recurring, quantity);
		Transform objt = obj.GetComponent<Transform>();
		objt.SetParent(grid.transform, false);
		objt.SetAsFirstSibling();
		objt.localScale = Vector3.one;

		// The badge texts are built here if Start has not run yet, so the loop below can use them.
		if (unsavedTexts == null)
		{
			unsavedTexts = new Text[unsavedIndicators.Length];
			for (int i = 0; i < unsavedTexts.Length; i++)
			{
				unsavedTexts[i] = unsavedIndicators[i].GetComponentInChildren<Text>(true);
			}
		}

		for (int i = 0; i < unsavedIndicators.Length; i++)
		{
			unsavedIndicators[i].SetActive(true);
			unsavedTexts[i].text = App.PullList.ItemsToAdd.Length.ToString();
		}

	}

	/// <summary>
	/// Only active rows are searched, and only the first match is destroyed before the item is
	/// removed from the pull list.
	/// </summary>
	public void RemoveTempItem(DiamondItem item)
	{
		PullListOrderItem[] items = GetComponentsInChildren<PullListOrderItem>();

		foreach (PullListOrderItem it in items)
		{
			if (it.DiamondNo == item.DiamondNo)
			{
				Destroy(it.gameObject);
				break;
			}
		}

		PullListBrowsePanel panel = this.GetComponentInSiblings<PullListBrowsePanel>(true);
		panel.EnableAddButtonForItem(item);
		App.PullList.RemoveItem(item);

		ShowUnsavedCount();

	}

	/// <summary>
	/// Does nothing unless the pull list has unsaved changes. The first active row that matches is
	/// handed to the save panel before the single-save dialog opens.
	/// </summary>
	public void SaveTempItem(DiamondItem item)
	{
		Debug.Log("SaveTempItem in Order Panel");
		if (App.PullList.IsDirty)
		{
			PullListOrderItem[] items = GetComponentsInChildren<PullListOrderItem>();

			foreach (PullListOrderItem it in items)
			{
				if (it.DiamondNo == item.DiamondNo)
				{
					Debug.Log("Assigned pullitem to save item panel: " + it.DiamondNo);
					saveItemsPanel.itemToSave = it;
					break;
				}
			}
			((StaticPanel)App.UI["SaveItemDialog"]).SetActive(true);
		}
	}

	/// <summary>
	/// The dialog opens only when at least one unsaved row exists, counting inactive rows too.
	/// </summary>
	public void RemoveAllButtonClicked()
	{
		int count = 0;
		PullListOrderItem[] items = grid.GetComponentsInChildren<PullListOrderItem>(true);
		foreach (PullListOrderItem it in items)
		{
			if (it.IsTemp)
			{
				count++;
			}
		}

		if (count > 0)
			((StaticPanel)App.UI["RemoveItemsDialog"]).SetActive(true);


	}


	/// <summary>
	/// The numbers are collected while the rows are destroyed. Destroy takes effect at the end of
	/// the frame, so DiamondNo can still be read here.
	/// </summary>
	public void RemoveAllTempItems()
	{
		PullListOrderItem[] items = GetComponentsInChildren<PullListOrderItem>();

		List<string> diamondNos = new List<string>();

		foreach (PullListOrderItem it in items)
		{
			if (it.IsTemp)
			{
				diamondNos.Add(it.DiamondNo);
				Destroy(it.gameObject);
			}
		}

		PullListBrowsePanel panel = this.GetComponentInSiblings<PullListBrowsePanel>(true);
		panel.EnableAddButtonForItems(diamondNos.ToArray());

		foreach (string str in diamondNos)
		{
			App.PullList.RemoveItem(str);
		}

		ShowUnsavedCount();
	}

	private void ShowUnsavedCount()
	{
		for (int i = 0; i < unsavedIndicators.Length; i++)
		{
			// Badges stay visible only while unsaved adds remain, and show their count.
			unsavedIndicators[i].SetActive(App.PullList.ItemsToAdd.Length > 0);
			unsavedTexts[i].text = App.PullList.ItemsToAdd.Length.ToString();
		}
	}

	private void AddItemToGrid(PullListItem item)
	{
		GameObject obj = GameObject.Instantiate(pullListItemPrefab);
		PullListOrderItem t = obj.GetComponent<PullListOrderItem>();
		if (item == null)
		{
			Debug.Log("null item");
		}
		t.SetInfo(item);
		Transform objt = obj.GetComponent<Transform>();
		objt.SetParent(grid.transform, false);
		objt.localScale = Vector3.one;
	}
}
