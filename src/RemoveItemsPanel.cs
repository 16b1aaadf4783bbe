/*
 * Confirmation panel whose buttons forward removals of temporary pull-list items to the linked
 * PullListOrdersPanel.
 */
using UnityEngine;

public class RemoveItemsPanel : StaticPanel
{
	public PullListOrdersPanel pullOrderPanel;

	// Item to be removed
	public DiamondItem itemToRemove;

	public void RemoveAll()
	{
		pullOrderPanel.RemoveAllTempItems();
	}

	public void RemoveSingle()
	{
		pullOrderPanel.RemoveTempItem(itemToRemove);
	}
	
	public void CancelSingleRemove()
	{
		Debug.Log("CancelSingleRemove");
		// Clears the pending item, so a later RemoveSingle passes null.
		itemToRemove = null;
	}
}
