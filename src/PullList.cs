/*
 * Holds a pull list in memory. Stored items and pickup items come in through the constructor, and
 * new entries wait in a separate pending list. AddItem creates a pending entry, RemoveItem drops
 * one, and SaveItem moves one into the stored list. None of these methods call Save on the
 * objects.
 */
using System.Collections.Generic;

using UnityEngine;

using Parse;

public class PullList
{
	List<PullListItem> pullListItems;
	List<PickupItem> pickupItems;
	/// <summary>
	/// Entries made by AddItem that SaveItem has not yet moved; IsDirty is true while this holds
	/// any.
	/// </summary>
	List<PullListItem> itemsToAdd;

	/// <summary>
	/// Starts with both the stored and the pickup lists empty.
	/// </summary>
	public PullList():
		this(new PullListItem[]{}, new PickupItem[]{})
	{
	}

	public PullList(PullListItem[] pullListItems, PickupItem[] pickupItems)
	{
		Debug.Log("received " + pullListItems.Length + " pull list items, " + pickupItems.Length + " pick up items");
		// The arrays are copied into new lists, so later changes here leave the caller's arrays
		// untouched.
		this.pullListItems = new List<PullListItem>(pullListItems);
		this.pickupItems = new List<PickupItem>(pickupItems);
		itemsToAdd = new List<PullListItem>();
	}

	public PullListItem[] PullListItems
	{
		// Each getter returns a new array copy, so callers cannot change the internal lists
		// through it.
		get { return pullListItems.ToArray();}
	}

	public PickupItem[] PickupItems
	{
		get { return pickupItems.ToArray();}
	}

	public PullListItem[] ItemsToAdd
	{
		get { return itemsToAdd.ToArray();}
	}

	public bool IsDirty
	{
		get { return itemsToAdd.Count > 0;}
	}

	/// <summary>
	/// Matches by DiamondNo rather than by object, so two objects for the same diamond count as
	/// one; only stored items are searched, not pending ones.
	/// </summary>
	public bool ContainsItem(DiamondItem item)
	{
		foreach(PullListItem pullListItem in pullListItems)
		{
			if(pullListItem.DiamondItem.DiamondNo == item.DiamondNo)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Uses the same DiamondNo match as ContainsItem, but searches only the pending entries.
	/// </summary>
	public bool ContainsItemForAdd(DiamondItem item)
	{
		foreach(PullListItem pullListItem in itemsToAdd)
		{
			if(pullListItem.DiamondItem.DiamondNo == item.DiamondNo)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Does not check for duplicates, so adding the same diamond twice makes two pending entries;
	/// the entry belongs to the current Parse user.
	/// </summary>
	public void AddItem(DiamondItem item, int quanity, bool recurring)
	{
		PullListItem pullListItem = new PullListItem();
		pullListItem.User = ParseUser.CurrentUser;
		pullListItem.DiamondItem = item;
		pullListItem.Quantity = quanity;
		pullListItem.Recurring = recurring;

		itemsToAdd.Add(pullListItem);
	}

	public void RemoveItem(DiamondItem item)
	{
		RemoveItem(item.DiamondNo);
	}

	/// <summary>
	/// Removes only the first pending entry with that number; stored items are never touched, and
	/// an unknown number changes nothing.
	/// </summary>
	public void RemoveItem(string diamondNo)
	{
		PullListItem itemToRemove = null;

		// find the item
		foreach(PullListItem pullListItem in itemsToAdd)
		{
			if(pullListItem.DiamondItem.DiamondNo == diamondNo)
			{
				itemToRemove = pullListItem;
				break;
			}
		}

		if(itemToRemove != null)
		{
			itemsToAdd.Remove(itemToRemove);
		}
	}

	public void SaveItem(DiamondItem diamondItem)
	{
		SaveItem(diamondItem.DiamondNo);
	}

	/// <summary>
	/// Moves the first pending match into the stored list; if nothing with that number is pending,
	/// both lists stay as they are.
	/// </summary>
	public void SaveItem(string diamondNo)
	{
		PullListItem itemToSave = null;

		// find the item
		foreach(PullListItem pullListItem in itemsToAdd)
		{
			if(pullListItem.DiamondItem.DiamondNo == diamondNo)
			{
				itemToSave = pullListItem;
				break;
			}
		}

		if(itemToSave != null)
		{
			itemsToAdd.Remove(itemToSave);
			pullListItems.Add(itemToSave);
		}
	}
}
