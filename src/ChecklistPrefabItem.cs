/*
 * A grid row that displays one checklist entry and passes its delete, move and edit actions, with
 * the cached entry, to the nearest ChecklistPanel above it in the hierarchy.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChecklistPrefabItem : MonoBehaviour
{
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text publisherText;
    [SerializeField]
    private Text yearText;
    [SerializeField]
    private Text conditionText;

    [SerializeField]
    private Button deleteButton;
    [SerializeField]
    private Button moveButton;

    private ChecklistItem cachedItem;

    public ChecklistItem Item
    {
        get
        {
            return cachedItem;
        }
    }

    /// <summary>
    /// Either button may be left unassigned; the Unity null checks skip it.
    /// </summary>
    public void SetInfo(ChecklistItem item, bool buttonsAreActive)
    {
        cachedItem = item;

        titleText.text = item.DisplayTitle;
        publisherText.text = item.Publisher;
        yearText.text = item.Year;
        conditionText.text = item.Condition;

        if (deleteButton)
        {
            deleteButton.interactable = buttonsAreActive;
        }

        if (moveButton)
        {
            moveButton.interactable = buttonsAreActive;
        }
    }

    /// <summary>
    /// Records the stored id on the cached entry and enables both buttons; OnItemSaved leads here
    /// once the save is reported.
    /// </summary>
    public void UpdateItem(string objectId)
    {
        cachedItem.ObjectId = objectId;

        if (deleteButton)
        {
            deleteButton.interactable = true;
        }

        if (moveButton)
        {
            moveButton.interactable = true;
        }
    }

    /// <summary>
    /// The panel handles the deletion, the count and the reload.
    /// </summary>
    public void Remove()
    {
        GetComponentInParent<ChecklistPanel>().RemoveItem(cachedItem);
    }

    public void MoveToCollection()
    {
        GetComponentInParent<ChecklistPanel>().ConvertItem(cachedItem);
    }

    public void OpenEdit()
    {
        Debug.Log("OPEN EDIT");
        GetComponentInParent<ChecklistPanel>().OpenEditPanel(cachedItem);
    }
}
