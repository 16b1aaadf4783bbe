/*
 * UI row for a weekly release: Construct fills the title and publisher text from the content and
 * starts a coroutine that downloads the thumbnail. A received texture is shown with its aspect
 * ratio and is owned by this row, which destroys it in OnDestroy. Preview hands the stored item to
 * the panel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class NewThisWeekItem : MonoBehaviour {
	public delegate void ImageCallback(Texture2D texture);

    [SerializeField]
    private RawImage rawImage = null;

    [SerializeField]
    private Text titleText = null;

    [SerializeField]
    private Text publisherText = null;

    [SerializeField]
    private AspectRatioFitter fitter = null;

    private NewThisWeekContent content = null;

    private DiamondItem diamondItem = null;

    private Texture2D texture = null;

    void OnDestroy() {
        if (texture != null) {
            Destroy(texture);
        }
    }

    public void Construct(NewThisWeekContent newThisWeekContent, DiamondItem item) {
        content = newThisWeekContent;

        diamondItem = item;

        titleText.text = content.title;
        publisherText.text = content.publisher;

        StartCoroutine(GetThumbnailCoroutine(content.stockNo, OnThumbnailReceived));
    }


    public IEnumerator GetThumbnailCoroutine(string stockNo, ImageCallback callback) {
        string url = "https://retailerservices.diamondcomics.com/Widgets/Thumbnail/RETAILER_KEY_PLACEHOLDER/" + stockNo;

        WWW www = new WWW(url);

        while (!www.isDone) {
            yield return null;
        }

        // A failed request leaves texture null, and the callback still runs with that null.
        Texture2D texture = null;

        if (string.IsNullOrEmpty(www.error)) {
            texture = www.texture;
        }

        www.Dispose();
        www = null;
        Resources.UnloadUnusedAssets();

        // Whoever receives the texture owns it; with no callback, it is destroyed here.
        if (callback != null) {
            callback(texture);
        } else if (texture != null) {
            Destroy(texture);
        }
    }

    void OnThumbnailReceived(Texture2D tex) {
        texture = tex;

        if (texture != null) {
            if (rawImage != null) {
                rawImage.texture = texture;
                fitter.aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
                // Example: a 300 by 450 thumbnail gives a ratio of about 0.667, and the width
                // follows the height.
                fitter.aspectRatio = (float)texture.width / (float)texture.height;
            } else {
                Destroy(texture);
            }
        }
    }

    public void Preview() {
        App.UI.NewThisWeekPanel.Preview(diamondItem);
    }
}
