/*
 * Feature story cell for an RSS item: PopulatePrefab shows the decoded title with the default
 * image and keeps the link, a click opens that link, and Update swaps in the item's media image
 * once it is set. Releasing the mouse while the parent is pulled below -355 in local y refreshes
 * the news panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class NewsFeature : MonoBehaviour {
	public RawImage image;					
	public Text title;						
	
	public string link;					
	public NewsPanel newsPanel;			
	
	public Texture2D defaultImage;
	
	private rssreader.items newsItem;
	
	public void PopulatePrefab(rssreader.items NewsItem) {
        image.texture = defaultImage;

		newsItem = NewsItem;
		title.text = NewsSnippet.HtmlAsciiStrip(NewsItem.title);
		link = NewsItem.link;
	}
	

	public void OnClick() {
		
		Debug.Log ("FEATURE STORY GO : " + link);
        Application.OpenURL(link);
		}
	
	
	void Update() {
		if(this != null) {
			
			
			if(gameObject.transform.parent.localPosition.y < -355 && Input.GetMouseButtonUp(0)) {
				
				Debug.Log ("REFRESH FROM PULL : " + gameObject.transform.parent.localPosition.y);
				NewsPanel newsPanel = GameObject.Find("Panel_NewsReviews").GetComponent<NewsPanel>();

				newsPanel.Refresh();
			}
			
			if(newsItem != null && !String.IsNullOrEmpty(newsItem.mediaContent) && newsItem.mediaImage != null && newsItem.mediaImage != defaultImage && image.texture != newsItem.mediaImage) {
				image.texture= newsItem.mediaImage;
				
				image.gameObject.GetComponent<AspectRatioFitter>().aspectRatio = (float)image.mainTexture.width / (float)image.mainTexture.height;
			}
		}
	}

}
