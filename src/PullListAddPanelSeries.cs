/*
 * Shows one item's title, lets the user pick a quantity and whether to follow all issues, and
 * passes the choice to the enclosing PullListAddPanel. The quantity lives only in quantityText, so
 * Activate must seed it before the other methods parse it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PullListAddPanelSeries : MonoBehaviour
{
    [SerializeField]
    private Text titleText = null;
    [SerializeField]
    private Toggle allIssuesToggle = null;
    [SerializeField]
    private Toggle singleIssueToggle = null;
    [SerializeField]
    private GameObject quantityWidget = null;
    [SerializeField]
    private Text quantityText = null;

    private DiamondItem cachedItem = null;

    private void Start()
    {
        singleIssueToggle.onValueChanged.AddListener(OnSingleIssueValueChanged);
    }

    public void Activate(DiamondItem item)
    {
        gameObject.SetActive(true);
        titleText.text = item.DisplayTitle;
        cachedItem = item;

        // Each opening starts from single issue and quantity 1, so an earlier item's choices do
        // not carry over.
        allIssuesToggle.isOn = false;
        quantityWidget.SetActive(true);
        quantityText.text = "1";
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }

    public void AddCurrentItem()
    {
        bool shouldSubscribeToSeries = allIssuesToggle.isOn;
        int quantity = int.Parse(quantityText.text);
        // The parent panel is looked up on each call and receives the item stored by Activate.
        GetComponentInParent<PullListAddPanel>().AddItemAndDeactivateSelf(cachedItem, shouldSubscribeToSeries, quantity);
    }

    public void OnSingleIssueValueChanged(bool isSelected)
    {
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
        // Holds the quantity at 1 or more; pressing at 1 changes nothing.
        if (quantity > 1)
        {
            quantity--;
            quantityText.text = quantity.ToString();
        }
    }
}
