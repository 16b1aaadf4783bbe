/*
 * Instance wrappers around SceneManager and Application calls, so Inspector events such as button
 * clicks can load or unload scenes by index or name, open a URL or quit.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ApplicationHelper : MonoBehaviour
{
    public void LoadLevel(int index)
    {
        SceneManager.LoadScene(index);
    }

    public void LoadLevel(string levelName)
    {
        SceneManager.LoadScene(levelName);
    }

    public void UnloadLevel(int index)
    {
        SceneManager.UnloadScene(index);
    }

    public void UnloadLevel(string levelName)
    {
        SceneManager.UnloadScene(levelName);
    }

    public void OpenURL(string url)
    {
        Application.OpenURL(url);
    }

    public void Quit()
    {
        Application.Quit();
    }
}
