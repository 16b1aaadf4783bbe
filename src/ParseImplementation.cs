/*
 * Wraps the app's remote calls as Unity coroutines. Most public methods pack their arguments into
 * a string-keyed parameter dictionary and hand it to CloudCallAsync. CloudCallAsync polls the
 * Parse cloud-function task once per frame, then passes the callback either the server's result
 * dictionary or a success/code/message dictionary built from the first error. Image and
 * new-release page downloads go through WWW instead, and item lookup, logout and password reset
 * poll Parse tasks directly in the same way. Every nested coroutine runs on the MonoBehaviour
 * given to the constructor. Several calls read App.UserInfo.CustomerInfo, so it must be set before
 * they run.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Parse;
using SimpleJSON;

public class ParseImplementation
{

    // Response keys
    public const string Success = "success";
    public const string Text = "text";
    public const string Count = "count";
    public const string Results = "results";
    public const string User = "user";
    public const string CustomerInfo = "customerInfo";
    public const string SavedItem = "savedItem";
    public const string Verified = "verified";
    public const string CustomerId = "customerId";
    public const string SyncedCustomerInfo = "syncedCustomerInfo";
    public const string PullListItems = "pullListItems";
    public const string PickupItems = "pickupItems";
    public const string SavedInfo = "savedInfo";
    public const string EndDate = "endDate";
    public const string Sku = "sku";
    public const string Channel = "channel";
    public const string ValidSubscription = "validSubscription";
    public const string HttpResponse = "httpResponse";
    public const string AppleResponse = "appleResponse";
    public const string GoogleResponse = "googleResponse";
    public const string MillisToExpiration = "millisToExpiration";
    public const string ProductId = "productId";
    public const string IsAutoRenew = "isAutoRenew";

    /// <summary>
    /// Receives the downloaded texture, or null when the download failed; the receiver owns a
    /// non-null texture and must destroy it when done.
    /// </summary>
    public delegate void ImageCallback(Texture2D texture);
    /// <summary>
    /// Receives the outcome of a call: the server's dictionary on success, or a dictionary with
    /// success, code and message keys on failure.
    /// </summary>
    public delegate void ResponseDelegate(Dictionary<string, object> response);

    /// <summary>
    /// Runs every nested coroutine, because this class is not a MonoBehaviour and cannot start
    /// coroutines itself; if it is destroyed or deactivated, pending calls stop and their callbacks
    /// never run.
    /// </summary>
    private MonoBehaviour parent;

    public ParseImplementation(MonoBehaviour parent)
    {
        this.parent = parent;
    }

    ///////////////////////
    /// Parse API Calls ///
    ///////////////////////

    // CHECKLIST

    public IEnumerator GetChecklistCount(string userId, string publisher, bool owned, ResponseDelegate callback)
    {
        // Keys must match the parameter names the named cloud function reads; owned is sent as a
        // bool, not a string.
        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "userId", userId },
            { "publisher", publisher },
            { "owned", owned }
        };
        
        // Yielding on the started coroutine means this wrapper ends only after CloudCallAsync has
        // finished and invoked the callback, so callers can chain calls with yield return; the
        // other wrappers follow the same pattern.
        yield return parent.StartCoroutine(
            CloudCallAsync("GetChecklistCount", parameters, callback)
        );
    }

    public IEnumerator GetAllChecklistCount(string userId, string publisher, bool owned, ResponseDelegate callback)
    {
        // Sends the same parameters as GetChecklistCount; only the cloud function name differs.
        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "userId", userId },
            { "publisher", publisher },
            { "owned", owned },
        };

        yield return parent.StartCoroutine(
            CloudCallAsync("GetAllChecklistCount", parameters, callback)
        );
    }

    public IEnumerator GetChecklistItems(string userId, int skip, int limit, bool owned, string publisher, ResponseDelegate callback)
    {
        // skip and limit are passed unchanged to the server for paging.
        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            {"userId", userId},
            {"skip", skip},
            {"limit", limit},
            {"owned", owned},
            {"publisher", publisher},
        };

        yield return parent.StartCoroutine(
            CloudCallAsync("GetChecklistItems", parameters, callback)
        );
    }

    public IEnumerator GetAllChecklistItems(string userId, int skip, int limit, bool owned, string publisher, ResponseDelegate callback)
    {

        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            {"userId", userId},
            {"skip", skip},
            {"limit", limit},
            {"owned", owned},
            {"publisher", publisher},
        };

        yield return parent.StartCoroutine(
            CloudCallAsync("GetAllChecklistItems", parameters, callback)
        );
    }

    public IEnumerator SaveChecklistItem(ChecklistItem item, ResponseDelegate callback)
    {
        // userId is read from item.User, so the item must have a user set; the fields are nested
        // under itemParams rather than sent at top level.
        Dictionary<string, object> itemParams = new Dictionary<string, object>
        {
            { "userId", item.User.ObjectId },
            { "title", item.Title },
            { "publisher", item.Publisher },
            { "year", item.Year },
            { "condition", item.Condition },
            { "issue", item.Issue },
            { "owned", item.Owned }
        };

        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "itemParams", itemParams }
        };

        // Not yielded on: this coroutine ends at once and the save completes later, so a caller
        // yielding on SaveChecklistItem resumes before the callback runs.
        parent.StartCoroutine(
            CloudCallAsync("SaveChecklistItem", parameters, callback)
        );
        yield break;
    }

    public IEnumerator DeleteChecklistItem(ChecklistItem item, ResponseDelegate callback)
    {
        // Only the object id is sent, so the server identifies the item by that alone.
        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "itemId", item.ObjectId }
        };

        yield return parent.StartCoroutine(
            CloudCallAsync("DeleteChecklistItem", parameters, callback)
        );
    }

    public IEnumerator ConvertChecklistItem(ChecklistItem item, ResponseDelegate callback)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "itemId", item.ObjectId }
        };

        yield return parent.StartCoroutine(
            CloudCallAsync("ConvertChecklistItem", parameters, callback)
        );
    }

    public IEnumerator EditChecklistItem(ChecklistItem item, ResponseDelegate callback)
    {
        // Only these editable fields are sent; publisher, owned and user are not part of this
        // call.
        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "itemId", item.ObjectId },
            { "title", item.Title },
            { "year", item.Year },
            { "condition", item.Condition },
            { "issue", item.Issue }
        };

        yield return parent.StartCoroutine(
            CloudCallAsync("EditChecklistItem", parameters, callback)
        );
    }




    // COMICS

    public IEnumerator GetUpcomingDiamondItemsInCategories(
        int skip, int limit, int[] categories, ResponseDelegate callback)
    {
        // Category numbers are sent as strings; a null categories array throws here before any
        // call is made.
        List<string> cats = new List<string>(categories.Length);
        foreach (int c in categories)
        {
            cats.Add(c.ToString());
        }

        // This is the Wednesday two weeks after the next or current Wednesday. For example, on a
        // Monday there are 2 days to Wednesday, plus 14, giving 16 days ahead.
        DateTime twoWeeksFromNextWednesday =
            GetNextWednesday(2);

        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "fromDate", twoWeeksFromNextWednesday },
            { "skip", skip },
            { "limit", limit },
            { "categories", cats }
        };

        yield return parent.StartCoroutine(
            CloudCallAsync("GetUpcomingDiamondItemsInCategories", parameters, callback)
        );
    }

    public IEnumerator GetUpcomingDiamondItemsByPublisher(
        int skip, int limit, string publisher, ResponseDelegate callback)
    {
        // Same start date as GetUpcomingDiamondItemsInCategories.
        DateTime twoWeeksFromNextWednesday =
            GetNextWednesday(2);
        
        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "fromDate", twoWeeksFromNextWednesday },
            { "skip", skip },
            { "limit", limit },
            { "publisher", publisher }
        };

        yield return parent.StartCoroutine(
            CloudCallAsync("GetUpcomingDiamondItemsByPublisher", parameters, callback)
        );
    }

    public IEnumerator GetUpcomingDiamondItemsNonPremiere(
        int skip, int limit, ResponseDelegate callback)
    {
        DateTime twoWeeksFromNextWednesday =
            GetNextWednesday(2);

        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "fromDate", twoWeeksFromNextWednesday },
            { "skip", skip },
            { "limit", limit }
        };

        yield return parent.StartCoroutine(
            CloudCallAsync("GetUpcomingDiamondItemsNonPremiere", parameters, callback)
        );
    }

    public IEnumerator GetDiamondItemCountForCategories(int[] categories, ResponseDelegate callback)
    {
        List<string> cats = new List<string>(categories.Length);
        foreach (int c in categories)
        {
            cats.Add(c.ToString());
        }

        // Uses the same start date as the upcoming-item queries.
        DateTime twoWeeksFromNextWednesday =
            GetNextWednesday(2);

        Dictionary<string, object> parameters = new Dictionary<string, object>
        { 
            { "fromDate", twoWeeksFromNextWednesday },
            { "categories", cats }
        };

        yield return parent.StartCoroutine(
            CloudCallAsync("GetDiamondItemCountForCategories", parameters, callback)
        );
    }

    public IEnumerator GetDiamondItemCountForPremierePublisher(string publisher, ResponseDelegate callback)
    {
        DateTime twoWeeksFromNextWednesday =
            GetNextWednesday(2);

        Dictionary<string, object> parameters = new Dictionary<string, object>
        { 
            { "fromDate", twoWeeksFromNextWednesday },
            { "publisher", publisher }
        };

        yield return parent.StartCoroutine(
            CloudCallAsync("GetDiamondItemCountForPremierePublisher", parameters, callback)
        );
    }

    public IEnumerator GetDiamondItemCountForNonPremierePublishers(ResponseDelegate callback)
    {
        DateTime twoWeeksFromNextWednesday =
            GetNextWednesday(2);

        Dictionary<string, object> parameters = new Dictionary<string, object>
        { 
            { "fromDate", twoWeeksFromNextWednesday }
        };

        yield return parent.StartCoroutine(
            CloudCallAsync("GetDiamondItemCountForNonPremierePublishers", parameters, callback)
        );
    }

    // NORLARIA
    public IEnumerator GetNewReleasesDiamondItems(int skip, int limit, ResponseDelegate callback)
    {
        // With zero extra weeks this is today when today is Wednesday, and otherwise the coming
        // Wednesday.
        DateTime nextWednesday = GetNextWednesday(0);

        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "fromDate", nextWednesday},
            { "skip", skip },
            { "limit", limit }
        };

        yield return parent.StartCoroutine(
            CloudCallAsync("GetNewReleasesDiamondItems", parameters, callback)
        );
    }

    public IEnumerator ScrapeNewReleasesWebPage(ResponseDelegate callback) 
    {
        // Fetches the page directly rather than through a cloud function, polling once per frame
        // until the download finishes.
        WWW www = new WWW("https://retailerservices.diamondcomics.com/Widgets/NewReleases/YOUR_RETAILER_WIDGET_KEY");
        while (!www.isDone)
        {
            yield return null;
        }

        // Built with the same keys as the Success and Text constants, so callers can read it like
        // the other responses.
        Dictionary<string, object> response = new Dictionary<string, object>
        {
            {"success", false},
            {"text", string.Empty}
        };

        // An empty error means the download succeeded; on failure the error text takes the page
        // text's place and success stays false.
        if (string.IsNullOrEmpty(www.error))
        {
            response["success"] = true;
            response["text"] = www.text;
        }
        else
        {
            response["success"] = false;
            response["text"] = www.error;
        }

        if (callback != null)
        {
            callback(response);
        }
    }

    public IEnumerator GetNorlariaContentItems(ResponseDelegate callback)
    {
        // Sent with an empty parameter dictionary rather than null.
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        yield return parent.StartCoroutine(
            CloudCallAsync("GetNorlariaContentItems", parameters, callback)
        );
    }

    // PULL
    public IEnumerator GetThisWeeksItems(ResponseDelegate callback)
    {
        yield break;
    }


    public IEnumerator GetDiamondItemsFromList(string[] list, ParseBehaviour.GetDiamondItemsFromListDelegate callback)
    {
        
        // list must be non-null, since Length is read here before the query runs.
        Debug.Log("GetDiamondItemsFromList into" + list.Length);
        
		// Matches DiamondItem records whose diamondNo equals any of the given strings.
		var query = new ParseQuery<DiamondItem>()
			.WhereContainedIn ("diamondNo", list);
        
        foreach (string s in list)
        {
            Debug.Log("GetDiamondItemsFromList LIST" + s);
        }
        
		var task = query.FindAsync();
		// Polls once per frame so the main thread keeps running while the query is in flight.
		while (!task.IsCompleted)
		{
			yield return null;
		}

		// Cancel and fault are treated alike: the callback gets null instead of an array, so
		// callers must check for null. A successful query with no matches gives an empty array.
		if (!task.IsCanceled && !task.IsFaulted)
		{
			List<DiamondItem> items = new List<DiamondItem>();
			foreach (DiamondItem item in task.Result)
            {
                items.Add(item);
                Debug.Log("items.Add(item)" +item.StockNo);
            }
			if (callback != null)
			{
				callback(items.ToArray());
			}
		}
		else
		{
			if (callback != null)
			{
				callback(null);
			}
		}
	}
    
    
    
    // PULL LIST
    private DateTime GetNextWednesday(int additionalWeeks)
    {

        // Starts from today at midnight local time, so the returned date has no time part.
        DateTime accessDate = DateTime.Today;
        // Adding 7 before the modulo keeps the result in 0..6. For example, Friday (5) gives (3 -
        // 5 + 7) % 7 = 5 days, and Wednesday gives 0, so today is returned.
        int daysUntilWednesday = ((int)DayOfWeek.Wednesday - (int)accessDate.DayOfWeek + 7) % 7;
        return
            accessDate.AddDays(daysUntilWednesday + (additionalWeeks * 7));
    }

    private DateTime GetLastWednesday()
    {

        DateTime accessDate = DateTime.Today;
        if (accessDate.DayOfWeek == DayOfWeek.Wednesday)
        {
            return accessDate;
        }
        else
        {
     
            // C# % keeps the dividend's sign, so this yields -1..-6. For example, Thursday (4)
            // gives (3 - 4 - 7) % 7 = -1, yesterday, and Tuesday (2) gives -6, the Wednesday six
            // days back.
            int daysUntilWednesday = ((int)DayOfWeek.Wednesday - (int)accessDate.DayOfWeek - 7) % 7;
            return accessDate.AddDays(daysUntilWednesday);   
        }
    }

    public IEnumerator GetPullList(string userObjectId, ResponseDelegate callback)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "userId", userObjectId }
        };

        yield return parent.StartCoroutine(
            CloudCallAsync("GetPullList", parameters, callback)
        );
    }

    public IEnumerator SavePullList(string userObjectId, PullListItem[] itemsToSave, ResponseDelegate callback)
    {
        // Each item is reduced to its diamondNo, quantity and recurring flag, and the full
        // DiamondItem is not sent; an empty array sends an empty list.
        List<object> items = new List<object>();
        foreach (PullListItem item in itemsToSave)
        {
            items.Add(
                new Dictionary<string, object>
                {
                    { "diamondNo", item.DiamondItem.DiamondNo },
                    { "quantity", item.Quantity },
                    { "recurring", item.Recurring }
                }
            );
        }
        
        // Reads App.UserInfo.CustomerInfo, which must be set or this throws before the call is
        // made; the customer's subscription end date is sent along with the items.
        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "userId", userObjectId },
            { "items", items },
            { "customerInfoId", App.UserInfo.CustomerInfo.ObjectId },
            { "subscriptionEndDate", App.UserInfo.CustomerInfo.SubscriptionEndDate }
        };
        
        yield return parent.StartCoroutine(
            CloudCallAsync("SavePullList", parameters, callback)
        );
    }

    // IMAGES
    public IEnumerator GetThumbnailCoroutine(string stockNo, ImageCallback callback)
    {
        // stockNo is appended to the URL as given, without encoding.
        WWW www = new WWW("https://retailerservices.diamondcomics.com/Widgets/Thumbnail/YOUR_RETAILER_WIDGET_KEY/" + stockNo);
        while (!www.isDone)
        {
            yield return null;
        }

        // Stays null on any download error, and that null is what the callback receives.
        Texture2D texture = null;
        if (string.IsNullOrEmpty(www.error))
        {
            texture = www.texture;
        }
        // Disposed before the callback runs; the texture already read from it is a separate object
        // and stays usable.
        www.Dispose();

        if (callback != null)
        {
            callback(texture);
        }
        else
        {
            // With no callback nothing would own the texture, so it is destroyed here to release
            // its memory.
            if (texture != null)
            {
                UnityEngine.Object.Destroy(texture);
            }
        }
    }

    public IEnumerator GetCatalogImageCoroutine(string stockNo, ImageCallback callback)
    {
        // Unlike thumbnails, the URL is derived from stockNo, and GetCatalogImageUrl throws on a
        // malformed stock number before any download starts.
        string url = GetCatalogImageUrl(stockNo);

        WWW www = new WWW(url);
        while (!www.isDone)
        {
            yield return null;
        }

        Texture2D texture = null;
        if (string.IsNullOrEmpty(www.error))
        {
            texture = www.texture;
        }
        www.Dispose();

        if (callback != null)
        {
            callback(texture);
        }
        else
        {
            if (texture != null)
            {
                UnityEngine.Object.Destroy(texture);
            }
        }
    }

    private string GetCatalogImageUrl(string stockNo)
    {
        // Splits stockNo into the first three characters, the middle, and the last four. For
        // example, ABC170123 gives ABC, 17 and 0123.
        string publisher = stockNo.Substring(0, 3);
        string s = stockNo.Remove(0, 3);
        // A stockNo shorter than 8 characters throws, either from Remove or from int.Parse on an
        // empty string, and a non-numeric middle part also throws.
        int issue = int.Parse(s.Remove(s.Length - 4, 4));
        // An odd number is rounded down to even, so 17 becomes 16 and each odd/even pair shares
        // one folder.
        if (issue % 2 != 0)
        {
            issue--;
        }

        // For example, 16 gives 160001 and 180000, so the folder is ABC160001-180000 and the file
        // is ABC170123.jpg.
        string s1 = ((issue * 10000) + 1).ToString("000000"); // this gets zero's pre-padded similar to -D6 in C#
        string s2 = ((issue * 10000) + 20000).ToString("000000"); // this gets zero's pre-padded similar to -D6 in C#
        string date = publisher + s1 + "-" + s2;
        string url = "http://www.previewsworld.com/catalogimages/STK_IMAGES/" + date + "/" + stockNo + ".jpg";
        return url;
    }

    public IEnumerator VerifyAppleSubscription(string base64EncodedReceipt, ResponseDelegate callback)
    {
        // The customer info's ObjectId is sent under the key userId.
        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "base64EncodedReceipt", base64EncodedReceipt },
            { "userId", App.UserInfo.CustomerInfo.ObjectId }
        };

        yield return parent.StartCoroutine(
            CloudCallAsync("VerifyAppleSubscription", parameters, callback)
        );
    }

    public IEnumerator VerifyAndroidSubscription(string receipt, ResponseDelegate callback)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "receipt", receipt },
            { "userId", App.UserInfo.CustomerInfo.ObjectId }
        };

        yield return parent.StartCoroutine(
            CloudCallAsync("VerifyAndroidSubscription", parameters, callback)
        );
    }

    public IEnumerator GetValidSubscriptionByUserId(ResponseDelegate callback)
    {
        // Both values come from the cached App.UserInfo.CustomerInfo rather than from arguments.
        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "customerInfoId", App.UserInfo.CustomerInfo.ObjectId },
            { "subscriptionEndDate", App.UserInfo.CustomerInfo.SubscriptionEndDate }
        };

        yield return parent.StartCoroutine(
            CloudCallAsync("GetValidSubscriptionByUserId", parameters, callback)
        );
    }

    /////////////////////
    /// Cloud Modules ///
    /////////////////////

    // PUSH

    public IEnumerator SubscribeToChannelCoroutine(string username, string channel, ResponseDelegate callback)
    {
        // Push and channel calls pass their strings unchanged to the cloud functions named below.
        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "username", username },
            { "channel", channel }
        };

        yield return parent.StartCoroutine(
            CloudCallAsync("SubscribeToChannel", parameters, callback)
        );
    }

    public IEnumerator UnsubscribeFromChannelCoroutine(string username, string channel, ResponseDelegate callback)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "username", username },
            { "channel", channel }
        };

        yield return parent.StartCoroutine(
            CloudCallAsync("UnsubscribeFromChannel", parameters, callback)
        );
    }

    public IEnumerator PushToChannelCoroutine(string channel, string message, ResponseDelegate callback)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "channel", channel },
            { "message", message }
        };

        yield return parent.StartCoroutine(
            CloudCallAsync("PushToChannel", parameters, callback)
        );
    }

    public IEnumerator PushToUserCoroutine(string username, string message, ResponseDelegate callback)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "username", username },
            { "message", message }
        };

        yield return parent.StartCoroutine(
            CloudCallAsync("PushToUser", parameters, callback)
        );
    }

    // USERMANAGER

    public IEnumerator CreateUserCoroutine(string username, string password, string email, ResponseDelegate callback)
    {
        // A user already signed in is logged out first, and the logout is awaited, so the cloud
        // call runs with no current user.
        if (Parse.ParseUser.CurrentUser != null)
        {
            // this is a fresh app load, fresh login
            Debug.Log("Logging out current user");
            yield return parent.StartCoroutine(LogoutCoroutine());
        }

        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "username", username },
            { "password", password },
            { "email", email }
        };

        yield return parent.StartCoroutine(
            CloudCallAsync("CreateUser", parameters, callback)
        );
    }

    public IEnumerator LoginCoroutine(string username, string password, ResponseDelegate callback)
    {
        if (Parse.ParseUser.CurrentUser != null)
        {
            // this is a fresh app load, fresh login
            Debug.Log("Logging out current user");
            yield return parent.StartCoroutine(LogoutCoroutine());
        }

        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "username", username },
            { "password", password }
        };

        yield return parent.StartCoroutine(
            CloudCallAsync("Login", parameters, callback)
        );
    }

    /// <summary>
    /// callback is optional; when given, it runs once the logout task completes, whether or not the
    /// logout failed.
    /// </summary>
    public IEnumerator LogoutCoroutine(ParseBehaviour.UserLoggedOutDelegate callback = null)
    {
        Task logOutTask = Parse.ParseUser.LogOutAsync();
        while (!logOutTask.IsCompleted)
        {
            yield return null;
        }

        if (callback != null)
        {
            callback();
        }
    }

    public IEnumerator AssignUserToInstallation(
        string username, string installationId, string udid, ResponseDelegate callback)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "username", username },
            { "installationId", installationId },
            { "udid", udid }
        };

        yield return parent.StartCoroutine(
            CloudCallAsync("AssignUserToInstallation", parameters, callback)
        );
    }

    public IEnumerator GetCustomerInfoByNameCoroutine(string name, ResponseDelegate callback)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "name", name }
        };

        yield return parent.StartCoroutine(
            CloudCallAsync("GetCustomerInfoByName", parameters, callback)
        );
    }

    public IEnumerator GetCustomerInfoByIdCoroutine(string id, ResponseDelegate callback)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "id", id }
        };

        yield return parent.StartCoroutine(
            CloudCallAsync("GetCustomerInfoById", parameters, callback)
        );
    }

    public IEnumerator CheckCustomerIdIsVerified(int customerId, ResponseDelegate callback)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            {"customerId", customerId}
        };

        yield return parent.StartCoroutine(
            CloudCallAsync("CheckCustomerIdIsVerified", parameters, callback)
        );
    }

    public IEnumerator SyncCustomerInfo(int customerId, string userId, ResponseDelegate callback)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            {"customerId", customerId},
            {"userId", userId}
        };

        yield return parent.StartCoroutine(
            CloudCallAsync("SyncCustomerInfo", parameters, callback)
        );
    }
    
    /// <summary>
    /// Sends all of the record's fields in one call, keyed by its objectId.
    /// </summary>
    public IEnumerator UpdateCustomerInfo(CustomerInfo info, ResponseDelegate callback)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "objectId", info.ObjectId },
            { "name", info.Name },
            { "address", info.Address },
            { "city", info.City },
            { "province", info.Province },
            { "postalCode", info.PostalCode },
            { "phone", info.Phone },
            { "fax", info.Fax },
            { "notes", info.Notes },
            { "subscriptionEndDate", info.SubscriptionEndDate },
            { "subscriptionSku", info.SubscriptionSku }
        };
        
        yield return parent.StartCoroutine(
            CloudCallAsync("UpdateCustomerInfo", parameters, callback)
        );
    }

    public IEnumerator UpdateSubscription(DateTime endDate, string sku, ResponseDelegate callback)
    {
        // customerId carries the customer info's ObjectId, not its numeric CustomerId.
        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "customerId", App.UserInfo.CustomerInfo.ObjectId },
            { "endDate", endDate },
            { "sku", sku }
        };

        yield return parent.StartCoroutine(
            CloudCallAsync("UpdateSubscription", parameters, callback)
        );
    }

    public IEnumerator SetUsernamePassword(string username, string password, ResponseDelegate callback)
    {
        // Reads the current user's ObjectId from App.UserInfo, so a user must be set.
        string userId = App.UserInfo.User.ObjectId;

        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            {"userId", userId},
            {"username", username},
            {"password", password}
        };

        yield return parent.StartCoroutine(
            CloudCallAsync("SetUsernamePassword", parameters, callback)
        );
    }

    public IEnumerator RequestPasswordReset(string email, ParseBehaviour.ResetPasswordDelegate callback)
    {
        // The callback takes no arguments and runs once the task completes, whether it succeeded
        // or failed, so it cannot report an error.
        Task resetTask = ParseUser.RequestPasswordResetAsync(email);
        while (!resetTask.IsCompleted)
        {
            yield return null;
        }

        if (callback != null)
        {
            callback();
        }
    }


    ////// UTILITY METHODS //////
    public IEnumerator CloudCallAsync(
        string name, Dictionary<string, object> parameters, ResponseDelegate callback, bool isRetry = false)
    {
        // Every wrapper funnels through here. The task is polled once per frame, and a non-null
        // callback is invoked both when the call succeeds and when it faults.
        Task<Dictionary<string, object>> task =
            ParseCloud.CallFunctionAsync<Dictionary<string, object>>(name, parameters);
        
        while (!task.IsCompleted)
        {
            yield return null;
        }

        // When the caller passes isRetry, the offline panel is hidden as soon as the task
        // completes, before its outcome is checked; a failure below can show the panel again.
        if (isRetry)
        {
            App.UI.OfflinePanel.GetComponentInChildren<OfflinePanel>().HidePanel();
        }

        if (task.IsFaulted)
        {  
            Dictionary<string, object> response = new Dictionary<string, object>();

            // Only the first inner exception is used, because the break at the end of the loop
            // stops after it.
            foreach (Exception e in task.Exception.InnerExceptions)
            {
                var error = e as ParseException;

                // An exception happened inside the cloud code function (thrown via response.error)
                if (error != null)
                {
                    // ScriptFailed errors are reported with their code and message unchanged.
                    if (error.Code == ParseException.ErrorCode.ScriptFailed)
                    {
                        response.Add("success", false);
                        response.Add("code", (int)error.Code);
                        response.Add("message", error.Message);
                    }
                    else
                    {
                        // Other Parse errors may carry a JSON body in their message; when that
                        // parses, its success, code and message fields are copied into the
                        // response.
                        JSONNode json = JSON.Parse(error.Message);
                        if (json != null)
                        {
                            response.Add("success", json["success"].AsBool);
                            response.Add("code", json["code"].AsInt);
                            response.Add("message", json["message"].Value);
                        }
                        else
                        {
                            // When the message is not JSON, the raw code and message are reported.
                            // The offline panel is then shown holding this call's name, parameters
                            // and callback.
                            response.Add("success", false);
                            response.Add("code", error.Code);
                            response.Add("message", error.Message);

                            var llc = new OfflinePanel.lastCloudCall
                            {
                                name = name,
                                parameters = parameters,
                                callback = callback
                            };

                            // Passing true to GetComponentInChildren finds the panel component
                            // even while it is inactive.
                            App.UI.OfflinePanel.GetComponentInChildren<OfflinePanel>(true).ShowPanel(true, llc);
                        }
                    }
                }
                else
                {
                    // Not a Parse error: no Parse code applies.
                    response.Add("success", false);
                    // -1 marks an exception that is not a ParseException.
                    response.Add("code", -1);
                    response.Add("message", e.Message);
                }

                break;
            }

            // The callback gets the failure dictionary, which is empty only when the fault had no
            // inner exceptions.
            if (callback != null)
            {
                callback(response);
            }
        }
        else
        {
            if (callback != null)
            {
                // On success the server's dictionary is passed through unchanged.
                callback(task.Result);
            }
        }
    }
}
