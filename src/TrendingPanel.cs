using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using SimpleJSON;
using UnityEngine.UI;

/// <summary>
/// Downloads a manifest of item folders and creates one item per folder in manifest order.
/// </summary>
public class TrendingPanel : MoveableMainPanel
{

    public GameObject contentGrid;
    public GameObject trendingPrefab;

    public GameObject loadingFeedPrefab;

    private List<string> trendingManifest;

    public GameObject offlineObject;

    private rssreader rdr;

    /// <summary>
    /// Base URL for the feed. The manifest and each item's "text.txt" and "image.png" sit under it.
    /// </summary>
    private string trendingpath  = "https://cdn.example/uploads/";
    /// <summary>
    /// Start This instance.
    /// </summary>    
    public void Start()
    {
        StartCoroutine(GetTrendingManifest());
    }

    /// <summary>
    /// Gets the manifest for all the news items.
    /// </summary>
    /// <returns>The RSS manifest.</returns>
    IEnumerator GetTrendingManifest()
    {
        WWW www = new WWW(trendingpath + "manifest.txt");
        yield return (www);
        if(www.error != null){
            Debug.Log("ERROR: " + www.error);
            // Any failure shows the offline object, so no items are loaded from a missing manifest.
            offlineObject.SetActive(true);
        }
        else{
            offlineObject.SetActive(false);
            trendingManifest = new List<string>();
            // Handles both "\n" and "\r\n" endings and drops blank lines.
            string[] manifestArray = www.text.Split(new string[] {"\n", "\r\n"}, StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in manifestArray) {
                Debug.Log("Manifest item: " + s);
                trendingManifest.Add(s);
            }
        }
        yield return null;
        // Loading items starts only while the offline object is hidden.
        if (!offlineObject.activeInHierarchy)
        {
            StartCoroutine(GetAndPopulateTrendingItems(trendingManifest, true));
        }
    }

    /// <summary>
    /// Gets and populates the items.
    /// </summary>
    /// <returns>The and populate items.</returns>
    /// <param name="TrendingItems">Trending items.</param>
    /// <param name="isFirst">If set to <c>true</c> is first.</param>
    IEnumerator GetAndPopulateTrendingItems(List<string> TrendingItems, bool isFirst)
    {
        // Takes the head of the list, starts a new coroutine for the rest, and stops when the list
        // is empty.
        if (TrendingItems.Count > 0)
        {
            Texture useImage = null;
            WWW wwwText = new WWW(trendingpath + TrendingItems[0] + "/text.txt");
            yield return (wwwText);
            string Title = string.Empty;
            string Body = string.Empty;
            if (wwwText.error != null){
                Debug.Log("ERROR: " + wwwText.error);
            }
            else{
                
                // Expects the first JSON element to hold the title at index 0 and the body at
                // index 1. After a failed download both stay empty and the item is still created.
                Title = JSON.Parse(wwwText.text)[0][0];
                Body = JSON.Parse(wwwText.text)[0][1];
            }
            GameObject go = GameObject.Instantiate(trendingPrefab);
            StartCoroutine(go.GetComponent<TrendingItem>().PopulateLocal(Title, Body, trendingpath + TrendingItems[0] + "/image.png", isFirst));
            go.transform.SetParent(contentGrid.transform, false);
            // Removes the consumed entry from the shared list, which is the list that the next
            // call reads.
            TrendingItems.RemoveAt(0);
            StartCoroutine(GetAndPopulateTrendingItems(trendingManifest, false));
        }
        else{
            Debug.Log("Populate Finish...");
        }
    }

    private void OnEnable()
    {
    }

    private void CleanUp(){
        // Removes the current items so a refresh does not duplicate them.
        contentGrid.transform.DestroyChildObjects();
    }

    /// <summary>
    /// Refresh this instance.
    /// </summary>
    public void Refresh()
    {
        // Stops the load still running, so its items are not added after the cleanup.
        StopAllCoroutines();
        offlineObject.SetActive(false);
        CleanUp();
        StartCoroutine(GetTrendingManifest());
        StartCoroutine(ResetScrollviewPostion());
    }

    /// <summary>
    /// Resets the scrollview postion.
    /// </summary>
    /// <returns>The scrollview postion.</returns>
    private IEnumerator ResetScrollviewPostion(){
        contentGrid.GetComponent<VerticalLayoutGroup>().enabled = false;
        yield return new WaitForEndOfFrame();
        contentGrid.GetComponent<VerticalLayoutGroup>().enabled = true;

    }
}
