/*
 * Trending feed entry that writes its title and description into two layouts, downloads the image,
 * and shows the image layout only when the download yields a texture. The first item also watches
 * for a pull past a threshold, which refreshes the trending panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TrendingItem : MonoBehaviour
{
	public RawImage image;
	public AspectRatioFitter fitter;
	public GameObject Layout1;
	public Text titleL1;
	public Text description1;

	public GameObject Layout2;
	public Text  titleL2;
	public Text descriptionL2;


	public bool isFirstItem;


	private string link;

	/// <summary>
	/// Runs as a coroutine, so the download finishes before either layout is chosen.
	/// </summary>
	public IEnumerator PopulateLocal(string title, string description, string imageUrl, bool isFirst)
	{
		isFirstItem = isFirst;
		titleL1.text = title;
		description1.text = description;
		titleL2.text = title;
		descriptionL2.text = description;

		WWW www = new WWW (imageUrl);
		Texture imageTex;
		yield return www;
		if (www.error != null) {
			imageTex = null;
		} else {
			imageTex = www.texture;
		}

		if (imageTex != null) {
			image.texture = imageTex;
			fitter.aspectMode =  AspectRatioFitter.AspectMode.FitInParent;
			// The ratio is width over height; for example, a 640 by 480 image gives about 1.33.
			fitter.aspectRatio = (float)image.mainTexture.width / (float)image.mainTexture.height;
			Layout1.SetActive (true);
			Layout2.SetActive (false);
		} else {
			Layout1.SetActive (false);
			Layout2.SetActive (true);
		}
		www.Dispose();
		www = null;
		Resources.UnloadUnusedAssets ();
	}


	public void OnClick()
	{
		Debug.Log ("GO TO URL: " );
	}

	void Update(){
		if(isFirstItem)
		{
			// Refresh fires on the frame mouse button 0 is released while the parent sits below
			// -355 on its local y axis.
			if (gameObject.transform.parent.localPosition.y <  -355 &&  Input.GetMouseButtonUp (0)) {
				Debug.Log ("REFRESH FROM PULL : " + gameObject.transform.parent.localPosition.y);
				TrendingPanel trendingPanel = GameObject.Find ("Panel_HotTrending").GetComponent<TrendingPanel> ();
				trendingPanel.Refresh ();
			}
		}
	}

}
