/*
 * A single row of the orders list. The three-argument SetInfo shows a new, unsaved entry with its
 * remove and save buttons and a full-opacity background. SetInfo(PullListItem) and
 * ConvertFromTempToPermanent show a saved entry: the order-placed button is visible and the
 * background is dimmed to 25% opacity. IsTemp is read back from the remove button's active state,
 * and Remove and SaveSingle hand the row's item to the parent PullListOrdersPanel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Parse;

public class PullListOrderItem : MonoBehaviour
{

	[SerializeField]
	private Text titleText;

	[SerializeField]
	private Text publisherText;

	[SerializeField]
	private Text quantityText;

	[SerializeField]
	private Text quantityNumber;

	[SerializeField]
	private GameObject quantityBox;

	[SerializeField]
	private GameObject unsavedNotifier;

	[SerializeField]
	private GameObject removeButton;

	[SerializeField]
	private GameObject saveButton;

	[SerializeField]
	private GameObject orderPlacedButton;

	[SerializeField]
	private Image bg;

	private DiamondItem diamondItem;

	public string DiamondNo { get { return diamondItem.DiamondNo; } }

	/// <summary>
	/// True only while the remove button is shown, which the three-argument SetInfo does and the
	/// other setters undo.
	/// </summary>
	public bool IsTemp { get { return removeButton.activeSelf; } }

	public void SetInfo(DiamondItem item, bool recurring, int quantity)
	{
		diamondItem = item;

		// Recurring entries show the main description and hide the quantity box; others show the
		// display title and the quantity.
		if (recurring)
		{
			titleText.text = item.MainDesc;
			quantityBox.SetActive(false);
			quantityNumber.text = string.Empty;
			quantityText.text = "RECURRING SERIES";
		}
		else
		{
			titleText.text = item.DisplayTitle;
			quantityBox.SetActive(true);
			quantityText.text = "QTY: ";
			quantityNumber.text = quantity.ToString();
		}

		publisherText.text = (item.Publisher == string.Empty) 
			? "PUBLISHER UNAVAILABLE" : item.Publisher;

		unsavedNotifier.SetActive(true);
		removeButton.SetActive(true);
		saveButton.SetActive(true);
		orderPlacedButton.SetActive(false);

		Color tempColor = bg.color;
		tempColor.a = 1f;
		bg.color = tempColor;
	}

	public void SetInfo(PullListItem item)
	{
		diamondItem = item.DiamondItem;

		if (item.Recurring)
		{
			titleText.text = item.DiamondItem.MainDesc;
			quantityBox.SetActive(false);
			quantityNumber.text = string.Empty;
			quantityText.text = "RECURRING SERIES";
		}
		else
		{
			titleText.text = item.DiamondItem.DisplayTitle;
			quantityBox.SetActive(true);
			quantityText.text = "QTY: ";
			quantityNumber.text = item.Quantity.ToString();
		}

		publisherText.text = (item.DiamondItem.Publisher == string.Empty)
			? "PUBLISHER UNAVAILABLE" : item.DiamondItem.Publisher;

		unsavedNotifier.SetActive(false);
		removeButton.SetActive(false);
		saveButton.SetActive(false);
		orderPlacedButton.SetActive(true);

		Color tempColor = bg.color;
		tempColor.a = 0.25f;
		bg.color = tempColor;
	}

	public void Remove()
	{
		// The item is stored on the remove panel before the dialog opens, so the dialog knows
		// which entry it is about.
		GetComponentInParent<PullListOrdersPanel>().removeItemsPanel.itemToRemove = diamondItem;
		((StaticPanel)App.UI["RemoveItemDialog"]).SetActive(true);
	}
	public void SaveSingle()
	{
		GetComponentInParent<PullListOrdersPanel>().SaveTempItem(diamondItem);
	}

	public void ConvertFromTempToPermanent()
	{
		unsavedNotifier.SetActive(false);
		removeButton.SetActive(false);
		saveButton.SetActive(false);
		orderPlacedButton.SetActive(true);

		Color tempColor = bg.color;
		tempColor.a = 0.25f;
		bg.color = tempColor;
	}

	/// <summary>
	/// Returns today if today is Wednesday. Otherwise it adds the days up to the next Wednesday: on
	/// a Friday, (3 - 5 + 7) % 7 = 5 days.
	/// </summary>
	private DateTime NextWednesday()
	{
		DateTime today = DateTime.Today;
		int daysUntilWednesday = ((int)DayOfWeek.Wednesday - (int)today.DayOfWeek + 7) % 7;
		return today.AddDays(daysUntilWednesday);
	}
}
