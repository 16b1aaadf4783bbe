/*
 * Fills a grid with one row per App.PullList pickup item when it starts, and shows either the
 * "something to pickup" or the "nothing to pickup" widget, depending on whether any exist.
 * SetPickupCount shows the given count on every pickup badge, or hides the badges when the count
 * is zero or less.
 */
using UnityEngine;
using UnityEngine.UI;
using Parse;

public class PullListPickupPanel : MonoBehaviour
{

	[SerializeField]
	private GridLayoutGroup grid;

	[SerializeField]
	private GameObject somethingToPickupWidget;

	[SerializeField]
	private GameObject nothingToPickupWidget;

	[SerializeField]
	private GameObject pickupItemPrefab;

	[SerializeField]
	private GameObject[] pickupIndicators;

	private Text[] pickupTexts;

	void Start()
	{
		somethingToPickupWidget.SetActive(App.PullList.PickupItems.Length > 0);
		nothingToPickupWidget.SetActive(App.PullList.PickupItems.Length == 0);

		if (App.PullList.PickupItems.Length > 0)
		{
			foreach (PickupItem it in App.PullList.PickupItems)
			{
				AddItemToGrid(it);
			}
		}
	}

	public void SetPickupCount(int count)
	{
		// The text array is rebuilt on every call and filled only when count is positive.
		pickupTexts = new Text[pickupIndicators.Length];

		if (count > 0)
		{
			for (int i = 0; i < pickupIndicators.Length; i++)
			{
				pickupIndicators[i].SetActive(true);
				pickupTexts[i] = pickupIndicators[i].GetComponentInChildren<Text>(true);
				pickupTexts[i].text = count.ToString();
			}
		}
		else
		{
			// Null entries in the indicator array are skipped here.
			foreach (GameObject go in pickupIndicators)
			{
				if (go != null)
				{
					go.SetActive(false);
				}
			}
		}
	}


	private void AddItemToGrid(PickupItem item)
	{
		GameObject obj = GameObject.Instantiate(pickupItemPrefab);
		Transform t = obj.transform;
		// Without false, the row keeps its world position as it joins the grid; the scale is then
		// reset to one.
		t.SetParent(grid.transform);
		t.localScale = Vector3.one;
		PullListPickupItem pp = obj.GetComponent<PullListPickupItem>();
		pp.SetInfo(item);
	}
}
