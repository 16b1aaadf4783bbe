/*
 * One row of the full-screen dropdown: Construct sets its label and selected marker and wires the
 * button to report the label text to the given callback.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class FullscreenDropdownItem : MonoBehaviour {
    [SerializeField]
    private Text m_itemText = null;

    [SerializeField]
    private GameObject m_selectedObject = null;

    private Button m_button = null;

    private FullscreenDropdown.OnItemSelectedDelegate m_callback = null;

    public void Construct(string text, bool selected, FullscreenDropdown.OnItemSelectedDelegate callback)
    {
        m_itemText.text = text;
        m_selectedObject.SetActive(selected);
        m_callback = callback;
        m_button = GetComponent<Button>();
        // Each call adds another listener; the dropdown calls Construct once on each newly
        // instantiated row.
        m_button.onClick.AddListener(OnButtonClick);
    }

    private void OnButtonClick()
    {
        if(m_callback != null)
        {
            m_callback(m_itemText.text);
        }
    }
}
