/*
 * Shows a pickup item's display title, and only logs when the item or its DiamondItem is null.
 */
using UnityEngine;
using UnityEngine.UI;
using Parse;

public class PullListPickupItem : MonoBehaviour
{

	[SerializeField]
	private Text titleText;

	public void SetInfo(PickupItem item)
	{
		if (item == null)
		{
			Debug.Log("null item");
		}
		else
		{
			if (item.DiamondItem == null)
			{
				Debug.Log("null diamond item");
			}
			else
			{
				titleText.text = item.DiamondItem.DisplayTitle;
			}
		}
	}
}
