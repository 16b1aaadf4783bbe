/*
 * News list cell for an RSS item: PopulatePrefab writes the decoded title and description into
 * both layouts and shows the text-only one, and Update switches to the image layout once the
 * item's media image arrives. HtmlAsciiStrip is also used by NewsFeature to decode titles.
 */
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class NewsSnippet : MonoBehaviour
{				
	public RawImage image;

	public GameObject Layout1;
	public Text titleL1;
	public Text description1;

	public GameObject Layout2;
	public Text titleL2;
	public Text descriptionL2;

	private rssreader.items newsItem;

    public Texture2D defaultImage;

	private string link;

    public void PopulatePrefab(rssreader.items NewsItem)
    {
        newsItem = NewsItem;
		titleL1.text = HtmlAsciiStrip(NewsItem.title);
		description1.text = HtmlAsciiStrip(NewsItem.description);
		titleL2.text = HtmlAsciiStrip(NewsItem.title);
		descriptionL2.text = HtmlAsciiStrip(NewsItem.description);


		link = NewsItem.link;
		
		Layout1.SetActive(false);
		Layout2.SetActive(true);
	}
	
	public void OnClick()
    {
        Debug.Log("GO TO URL: " + link);
        Application.OpenURL(link);
	}

	/// <summary>
	/// Replaces a fixed set of HTML entities with their characters and leaves any other entity
	/// unchanged. Example: "Tom &amp;amp; Jerry&amp;#58; Part 1" becomes "Tom &amp; Jerry: Part 1".
	/// </summary>
	public static string HtmlAsciiStrip(string s) {
		var stringBuilder = new StringBuilder(s);
    	
    	// Define your replacement keys and values here.
    	var commonAsciiConversions = new Dictionary<string, string>()
    	{
    	    { "&quot;", "\"" },
    	    { "&amp;", "&" },
    	    {"&#8211;", "–"},
    	    {"&#8216;", "‘"},
    	    {"&#8217;", "’"},
    	    {"&#8220;", "“"},
    	    {"&#8221;", "”"},
    	    {"&#63;", "?"},
    	    {"&#58;", ":"},
    	    {"&#59;", ";"}
    	};
    	
    	// Use the StringBuilder
    	foreach (var pair in commonAsciiConversions)
    	    if (s.Contains(pair.Key)) {
    	        stringBuilder.Replace(pair.Key, pair.Value);
    	    }
    	
    	return stringBuilder.ToString();
    }
	
	void Update() {
		if(this != null) {
			// Comparing against image.texture makes the switch happen once per new image rather
			// than every frame.
			if(newsItem != null && !String.IsNullOrEmpty(newsItem.mediaContent) && newsItem.mediaImage != null && newsItem.mediaImage != defaultImage && image.texture != newsItem.mediaImage ) {
                image.texture= newsItem.mediaImage;
				Layout1.SetActive(true);
				Layout2.SetActive(false);
			}
		}
	}
	

	
}
