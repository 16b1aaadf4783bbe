/*
 * Restarts the app by loading the first scene in the build settings.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class RestartAppPanel : MonoBehaviour
{
    public void RestartApp()
    {
        SceneManager.LoadScene(0);
    }
}
