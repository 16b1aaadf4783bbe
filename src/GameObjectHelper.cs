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
            // This tests activeInHierarchy, not activeSelf. If the object is active itself but its
            // parent is inactive, this branch calls SetActive(true), and the object stays hidden
            // because the parent is still inactive.
            if (go.activeInHierarchy)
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
