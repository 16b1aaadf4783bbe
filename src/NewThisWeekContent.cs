/// <summary>
/// Unchanging record of one weekly release entry, built either from a JSON node or from four
/// strings. The constructor derives the link URL from the diamondNo field and the image URL from
/// the stock number, appending each to a fixed prefix.
/// </summary>
public class NewThisWeekContent {
    private const string c_linkUrlPrefix = "http://www.previewsworld.com/Catalog/";

    private const string c_imageUrlPrefix = "https://retailerservices.diamondcomics.com/Widgets/Thumbnail/RETAILER_KEY_PLACEHOLDER/";

    private string m_diamondNo;

    private string m_stockNo;

    private string m_title;

    private string m_publisher;

    private string m_linkUrl;

    private string m_imageUrl;

    /// <summary>
    /// The Replace calls remove every double quote from each field's ToString text, including any
    /// quote inside the value itself.
    /// </summary>
    public NewThisWeekContent(SimpleJSON.JSONNode json) : this(json["DiamdNo"].ToString().Replace("\"", string.Empty), json["StockNo"].ToString().Replace("\"", string.Empty), json["Title"].ToString().Replace("\"", string.Empty), json["Publisher"].ToString().Replace("\"", string.Empty)) {

    }

    public NewThisWeekContent(string diamondNo, string stockNo, string title, string publisher) {
        m_diamondNo = diamondNo;
        m_stockNo = stockNo;
        m_title = title;
        m_publisher = publisher;

        // Both URLs are built once here, so they never change after construction.
        m_linkUrl = c_linkUrlPrefix + m_diamondNo;
        m_imageUrl = c_imageUrlPrefix + m_stockNo; 
    }

    public string diamondNo {
        get {
            return m_diamondNo;
        }
    }

    public string stockNo {
        get {
            return m_stockNo;
        }
    }

    public string title {
        get {
            return m_title;
        }
    }

    public string publisher {
        get {
            return m_publisher;
        }
    }

    public string linkUrl {
        get {
            return m_linkUrl;
        }
    }

    public string imageUrl {
        get {
            return m_imageUrl;
        }
    }
}
