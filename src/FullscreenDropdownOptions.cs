/*
 * Field-like control that shows its current value in a Text and, when clicked, opens the shared
 * full-screen dropdown with its options and current value. A chosen option replaces the shown
 * text, while dismissing the dropdown, which reports null, leaves it unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FullscreenDropdownOptions : MonoBehaviour, IPointerClickHandler {
    [SerializeField]
    private string m_title;

    [SerializeField]
    private Text m_text = null;

    [SerializeField]
    private List<string> m_options;

    public Text text
    {
        get
        {
            return m_text;
        }
    }

    /// <summary>
    /// The getter returns a copy and the setter stores a copy, so caller arrays and the internal
    /// list stay independent.
    /// </summary>
    public string[] options
    {
        get
        {
            return m_options.ToArray();
        }
        set 
        {
            m_options = new List<string>(value);
        }
    }

    public string value
    {
        get
        {
            return m_text.text;
        }
        set
        {
            m_text.text = value;
        }
    }

    public void AddOption(string option) 
    {
        m_options.Add(option);
    }

    public void OnPointerClick(PointerEventData eventData) 
    {
        App.UI.FullscreenDropdown.Construct(m_title, m_options.ToArray(), m_text.text, OnSelected);
    }

    private void OnSelected(string option)
    {
        if(option != null)
        {
            value = option;    
        }
    }
}
