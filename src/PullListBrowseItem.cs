using UnityEngine;
using UnityEngine.UI;

public class PullListBrowseItem : MoveableMainPanel
{
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Button addButton;
    [SerializeField]
    private Image bgImage;

    private DiamondItem item;

    public string DiamondNo
    {
        get
        {
            return item.DiamondNo;
        }
    }

    public void Preview()
    {
        GetComponentInParent<PullListBrowsePanel>().Preview(item);
    }

    public void Add()
    {
        GetComponentInParent<PullListBrowsePanel>().TryAdd(item);
    }

    /// <summary>
    /// Items already in the pull list or waiting to be saved start disabled and dimmed to 25%
    /// alpha. The button is never re-enabled here, so reused rows depend on EnableAddButton.
    /// </summary>
    public void SetInfo(DiamondItem diamondItem)
    {

        if (App.PullList.ContainsItem(diamondItem) || App.PullList.ContainsItemForAdd(diamondItem))
        {
            addButton.interactable = false;

            Color temp = bgImage.color;
            temp.a = .25f;
            bgImage.color = temp;
        }
        item = diamondItem;
        titleText.text = diamondItem.DisplayTitle;




    }

    /// <summary>
    /// Restores full alpha, matching the dimming done in DisableAddButton.
    /// </summary>
    public void EnableAddButton()
    {
        addButton.interactable = true;

        Color temp = bgImage.color;
        temp.a = 1;
        bgImage.color = temp;


    }

    public void DisableAddButton()
    {
        addButton.interactable = false;

        Color temp = bgImage.color;
        temp.a = .25f;
        bgImage.color = temp;
    }
}
