/*
 * Shows one catalog item in an overlay: its title, ship date, credits and link are filled at once,
 * and its cover image is downloaded in a coroutine. The image arrives in OnImageReceived, which
 * shows either the download or a placeholder texture, plays the scale tween and fits the aspect
 * ratio. cachedItem records the item on display, so reopening the same item skips the download and
 * only replays the tween. The add button sends cachedItem to the parent PullListBrowsePanel, and a
 * click that no other handler used closes the overlay.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Parse;

public class PullListBrowsePreview : MonoBehaviour, IPointerClickHandler
{

	public delegate void ImageCallback(Texture2D texture);

	[SerializeField]
	private RawImage rawImage;

	[SerializeField]
	private Text titleText;

	[SerializeField]
	private Text releaseDateText;

	[SerializeField]
	private Text writerText;

	[SerializeField]
	private Text artistText;

	[SerializeField]
	private Text coverArtistText;

	[SerializeField]
	private Texture2D imageNotAvailableTexture;

	[SerializeField]
	private RectTweenScale tweenScale;

	[SerializeField]
	private GameObject spinner;

	[SerializeField]
	private GameObject ImagePreviewBG;

	[SerializeField]
	private Button addButton;

	[SerializeField]
	private OpenURL urlLink;

	private DiamondItem cachedItem;

	void OnDisable()
	{
		// Closing stops a download still running, so the item loads again when it is reopened.
		if (spinner.activeSelf)
			cachedItem = null;
		spinner.SetActive(false);
	}

	private bool zoomed = false;

	public void Activate(DiamondItem item)
	{
		gameObject.SetActive(true);

		//cached item is the item in preview currently. If this is the first time you press preview, its null it wont equal.
		ZoomDefault();
		if (cachedItem != item)
		{
			// The last item's downloaded image is released; the placeholder stays.
			if (cachedItem != null && rawImage.texture != imageNotAvailableTexture)
				Destroy(rawImage.texture);
			rawImage.texture = null;
			// The stock number comes from the item's "stockNo" field and must be a string.
			StartCoroutine(GetCatalogImageCoroutine((string)item["stockNo"], OnImageReceived));
			spinner.SetActive(true);
			rawImage.enabled = false;
			tweenScale.NormalizedTime = 0;
			tweenScale.enabled = false;

			titleText.text = item.DisplayTitle;
			releaseDateText.text = item.ShipDate.ToString("MM/dd/yy");
			writerText.text = item.Writer;
			artistText.text = item.Artist;
			coverArtistText.text = item.CoverArtist;

			urlLink.url = "http://www.previewsworld.com/Catalog/" + item.DiamondNo;

		}
		else
		{
			// The same item was already loaded, so its texture is kept and only the scale
			// animation is replayed from the start.
			tweenScale.NormalizedTime = 0;
			tweenScale.enabled = true;
		}

		if (addButton.isActiveAndEnabled)
		{
			// Adding is allowed only when the item is neither waiting to be added nor already in
			// the pull list.
			addButton.interactable = !App.PullList.ContainsItemForAdd(item) && !App.PullList.ContainsItem(item);
		}


		cachedItem = item;
	}

	/// <summary>
	/// Polls the request once per frame until it is done. A texture is passed on only when the
	/// error text is empty, otherwise null is passed. If there is no callback, a downloaded texture
	/// is destroyed so it is not left unused.
	/// </summary>
	public IEnumerator GetCatalogImageCoroutine(string stockNo, ImageCallback callback)
	{
		string url = GetCatalogImageUrl(stockNo);

		WWW www = new WWW(url);
		while (!www.isDone)
			yield return null;

		Texture2D texture = null;
		if (string.IsNullOrEmpty(www.error))
			texture = www.texture;
		www.Dispose();

		if (callback != null)
		{
			callback(texture);
		}
		else if (texture != null)
		{
			Destroy(texture);
		}
	}

	/// <summary>
	/// Builds the image folder from the stock number. Example with "STK123456": the prefix is
	/// "STK", the rest is "123456", dropping its last 4 characters gives 12, which is already even.
	/// start is 120001 and end is 140000, so the folder is "STK120001-140000"; "STK133456" gives
	/// 13, rounded down to 12, and so the same folder. The stock number needs at least 8
	/// characters, with digits after the prefix, or Substring, Remove or int.Parse throws.
	/// </summary>
	private string GetCatalogImageUrl(string stockNo)
	{
		string imagePrefix = stockNo.Substring(0,3);
		string num = stockNo.Remove(0, 3);
		int barcode = int.Parse(num.Remove(num.Length - 4, 4));

		if (barcode % 2 != 0) barcode--;

		int start = barcode * 10000 + 1;
		int end = start + 19999;

		string imageFolder = imagePrefix + start.ToString("000000") + "-" + end.ToString("000000");

		return "http://www.previewsworld.com/catalogimages/STK_IMAGES/" + imageFolder + "/" + stockNo + ".jpg";
	}

	public void AddCurrentItem()
	{
		GetComponentInParent<PullListBrowsePanel>().TryAdd(cachedItem);
	}

	public void DisableAddButton()
	{
		addButton.interactable = false;
	}

	/// <summary>
	/// Only clicks that no other handler marked as used close the preview.
	/// </summary>
	public void OnPointerClick(PointerEventData eventData)
	{
		if (!eventData.used)
			gameObject.SetActive(false);
	}


	private void OnImageReceived(Texture2D texture)
	{
		if (texture)
		{
			rawImage.texture = texture;
		}
		else
		{
			rawImage.texture = imageNotAvailableTexture;
		}

		rawImage.enabled = true;
		tweenScale.PlayForward();

		spinner.SetActive(false);

		AspectRatioFitter fitter = rawImage.GetComponent<AspectRatioFitter>();

		// For a 600 by 900 texture the ratio is 600 / 900, about 0.67.
		fitter.aspectRatio = (float)rawImage.texture.width / (float)rawImage.texture.height;
	}

	/// <summary>
	/// Toggles between zoomed and normal by playing the position and size tweens forward or in
	/// reverse together.
	/// </summary>
	public void ZoomImage()
	{
		if (zoomed)
		{
			ImagePreviewBG.GetComponent<RectTweenPosition>().PlayReverse();
			ImagePreviewBG.GetComponent<RectTweenWidthHeight>().PlayReverse();
			zoomed = false;
		}
		else
		{
			ImagePreviewBG.GetComponent<RectTweenPosition>().PlayForward();
			ImagePreviewBG.GetComponent<RectTweenWidthHeight>().PlayForward();
			zoomed = true;
		}
	}
	public void ZoomDefault()
	{
		ImagePreviewBG.GetComponent<RectTweenPosition>().PlayReverse();
		ImagePreviewBG.GetComponent<RectTweenWidthHeight>().PlayReverse();
		zoomed = false;
	}
}
