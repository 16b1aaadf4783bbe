using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Detects Android Back Button key and invokes a UnityEvent
/// </summary>
public class AndroidBackButton : MonoBehaviour
{
    // Inspector
    [SerializeField]
    private UnityEvent onBackButton;

    private void Update()
    {
        // On Android the back button reports KeyCode.Escape.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            InvokeEvent();
        }
    }

    public void InvokeEvent()
    {
        if (onBackButton != null) {
            onBackButton.Invoke();
        }
    }
}
