/*
 * Offline notice that remembers the last cloud call so it can be replayed, and offers a news
 * refresh or a full restart.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class OfflinePanel : MonoBehaviour
{
    public struct lastCloudCall
    {
        public string name;
        public Dictionary<string, object> parameters;
        public ParseImplementation.ResponseDelegate callback;
    }

    private lastCloudCall lcc;
    public NewsPanel newsPanel;

    public void ShowPanel(bool visible, lastCloudCall lastCall)
    {
        gameObject.SetActive(visible);
        // Saves the call even when the panel is being hidden, so RetryLastCloudCall resends
        // whatever was passed last.
        lcc = lastCall;
    }

    public void HidePanel()
    {
        // The news panel reloads only if it is currently showing.
        if (newsPanel.isActiveAndEnabled)
        {
            newsPanel.nothingToDisplay.SetActive(false);
            newsPanel.Refresh();
        }

        App.UI.OfflinePanel.SetActive(false);
    }

    public void RetryLastCloudCall()
    {
        Debug.Log("Retry Last Cloud Call: " + lcc.name);
        // Replays the saved name, parameters and callback through the Parse coroutine runner.
        App.Parse.StartCoroutine(App.Parse.Impl.CloudCallAsync(lcc.name, lcc.parameters, lcc.callback, true));
    }

    public void RestartApp()
    {
        // Scene 0 is the first scene in the build settings, so the app starts over.
        SceneManager.LoadScene(0);
    }
}
