/*
 * Shows one item's title and a quantity kept as text, then adds the item to the parent
 * PullListAddPanel with the subscribe flag always false.
 */
using UnityEngine;
using UnityEngine.UI;

public class PullListAddPanelSingle : MonoBehaviour
{
    [SerializeField]
    private Text titleText = null;
    [SerializeField]
    private Text quantityText = null;

    private DiamondItem cachedItem = null;

    public void Activate(DiamondItem item)
    {
        gameObject.SetActive(true);
        titleText.text = item.DisplayTitle;
        cachedItem = item;
        // Reset to 1 on every opening, since increment, decrement and add all parse this text.
        quantityText.text = "1";
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }

    public void AddCurrentItem()
    {
        int quantity = int.Parse(quantityText.text);
        GetComponentInParent<PullListAddPanel>().AddItemAndDeactivateSelf(cachedItem, false, quantity);
    }

    public void IncrementQuantity()
    {
        int quantity = int.Parse(quantityText.text);
        quantity++;
        quantityText.text = quantity.ToString();
    }

    public void DecrementQuantity()
    {
        int quantity = int.Parse(quantityText.text);
        // 1 is the floor: decrementing from 2 gives 1, and from 1 nothing happens.
        if (quantity > 1)
        {
            quantity--;
            quantityText.text = quantity.ToString();
        }
    }
}
