/*
 * Full-screen list picker: Construct shows the panel, builds one item per string under the scroll
 * content, sizes the scroll area to fit between min and max, and scrolls toward the selected
 * entry. A click on an item passes its text to the stored callback, while a click on the panel
 * itself passes null; both routes hide the panel and destroy the items before the callback runs.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FullscreenDropdown : StaticPanel, IPointerClickHandler {
    public delegate void OnItemSelectedDelegate(string item);

    [SerializeField]
    private GameObject m_dropdownItemPrefab = null;

    [SerializeField]
    private Text m_titleText = null;

    [SerializeField]
    private ScrollRect m_scrollRect = null;

    [SerializeField]
    private LayoutElement m_scrollRectLayoutElement = null;

    private OnItemSelectedDelegate m_callback = null;

    [MinValue(0)]
    [SerializeField]
    private float m_minSize = 200;

    [SerializeField]
    private float m_maxSize = 1800;

    public void Construct(string title, string[] items, string selected, OnItemSelectedDelegate callback)
    {
        SetActive(true);

        m_titleText.text = title;
        m_callback = callback;
        // Clears rows left from a previous Construct so repeated calls don't stack items.
        m_scrollRect.content.DestroyChildObjects();

        int selectedIndex = -1;
        for(int i = 0; i < items.Length; ++i)
        {
            GameObject go = (GameObject)GameObject.Instantiate(m_dropdownItemPrefab);
            go.transform.SetParent(m_scrollRect.content, false);
            FullscreenDropdownItem item = go.GetComponent<FullscreenDropdownItem>();
            bool isSelected = items[i] == selected;
            item.Construct(items[i], isSelected, OnItemSelected);
            if(isSelected)
            {
                selectedIndex = i;
            }
        }
        // Forces layout now so content.rect.height reflects the new rows in this same frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(m_scrollRect.content);

        m_scrollRectLayoutElement.preferredHeight = Mathf.Clamp(m_scrollRect.content.rect.height, m_minSize, m_maxSize);
        // Example: selected index 2 of 8 gives 1 - 2/8 = 0.75, near the top; with no match the
        // index stays -1 and the result is 1.125, above the top.
        m_scrollRect.verticalNormalizedPosition = 1.0f - (float)selectedIndex / (float)items.Length;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        OnItemSelected(null);
    }

    private void OnItemSelected(string text)
    {
        SetActive(false);
        m_scrollRect.content.DestroyChildObjects();
        if(m_callback != null)
        {
            m_callback(text);
        }
    }
}
