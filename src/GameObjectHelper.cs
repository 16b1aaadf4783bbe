using UnityEngine;

/// <summary>
/// <para>A helper class to control gameObjects that are components of this</para>
/// </summary>
public class GameObjectHelper : MonoBehaviour
{

    /// <summary>Toggles a gameObject to be active or inactive</summary>
    /// <param name="go">The gameObject to toggle</param>
    public void ToggleActive(GameObject go)
    {
        // The Unity bool conversion also treats a destroyed GameObject as false, so it is skipped
        // as well as a null reference.
        if (go)
        {
            // This tests activeSelf, so an object under an inactive parent is still switched off.
            if (go.activeSelf)
            {
                go.SetActive(false);
            }
            else
            {
                go.SetActive(true);
            }
        }
    }
}
