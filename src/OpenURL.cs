/*
 * Opens the serialized URL, which code can change through url, whenever this UI element receives a
 * pointer click.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OpenURL : MonoBehaviour, IPointerClickHandler {
    [SerializeField]
    private string m_url = string.Empty;
    public string url {
        get {
            return m_url;
        }
        set {
            m_url = value;
        }
    }

    public void OnPointerClick(PointerEventData eventData) {
        Application.OpenURL(m_url);
    }
}
