/*
 * Wraps a ParseImplementation in a Unity MonoBehaviour that runs its coroutines and turns their
 * Dictionary<string, object> results into typed callbacks. Awake creates the backend prefab and
 * registers the Parse subclasses. Start then either creates a default account tied to this device
 * or logs in with credentials cached in PlayerPrefs. The private callbacks fill App.UserInfo and
 * App.PullList and hide the loading panel. Most public methods follow the same steps: start an
 * Impl coroutine, read the Success key first, then either unbox typed values by the
 * ParseImplementation key constants or build a ParseErrorResponse from the same dictionary.
 * Methods that read App.UserInfo.User when called need a finished login first.
 */
using UnityEngine;
using Parse;
using System;
using System.Collections.Generic;

public class ParseBehaviour : MonoBehaviour {

    /// <summary>
    /// Decides which of the three prefab fields Awake instantiates. The value can be read through
    /// CurrentDatabase.
    /// </summary>
    public enum Database {
        Internal,
        Staging,
        Live
    }

    /// <summary>
    /// Start appends this to the device identifier to build the email for an account it creates
    /// automatically, so each device gets its own email.
    /// </summary>
    private const string DefaultEmail = "@shop.example";
    /// <summary>
    /// Password for accounts created automatically per device. OnCreateDefaultUser caches it, and
    /// the UsernameTaken recovery path logs in with it again.
    /// </summary>
    private const string DefaultPassword = "<default-password>";

    /// <summary>
    /// There is one prefab per Database value, and Awake instantiates only the one that matches
    /// database.
    /// </summary>
    [SerializeField]
    private GameObject internalPrefab;
    [SerializeField]
    private GameObject stagingPrefab;
    [SerializeField]
    private GameObject livePrefab;

    /// <summary>
    /// Serialized, so it shows in the Inspector, but Awake sets it to Live before the switch reads
    /// it.
    /// </summary>
    [SerializeField]
    private Database database;
    public Database CurrentDatabase {
        get { return database; }
    }

    /// <summary>
    /// Kept in PlayerPrefs so it lasts across launches. It returns an empty string when never set,
    /// and Start treats that as "no account yet" and creates one. It is written only after a login,
    /// account creation or username change succeeds, or just before the UsernameTaken login retry.
    /// </summary>
    private string CachedUserName {
        get { return PlayerPrefs.GetString("CachedUserName", string.Empty); }
        set { PlayerPrefs.SetString("CachedUserName", value); }
    }

    /// <summary>
    /// Falls back to DefaultPassword when the PlayerPrefs key is missing. Every success path that
    /// writes CachedUserName also writes this value, so the two stay a pair.
    /// </summary>
    private string CachedPassword {
        get { return PlayerPrefs.GetString("CachedPassword", DefaultPassword); }
        set { PlayerPrefs.SetString("CachedPassword", value); }
    }
    
    /// <summary>
    /// Backing field for Impl. It is created on first access and given this behaviour, so every
    /// method here shares one ParseImplementation instance.
    /// </summary>
    private ParseImplementation parse;
    public ParseImplementation Impl {
        get {
            if (parse == null) {
                parse = new ParseImplementation(this);
            }
            return parse;
        }
    }

    /// <summary>
    /// Unity calls Awake before Start, so the backend prefab exists and the subclasses are
    /// registered before the first login coroutine begins.
    /// </summary>
    void Awake() {
        // Because of this assignment, the switch always takes the Live case, whatever value was
        // serialized.
        database = Database.Live;

        switch (database) {
            case Database.Internal:
                Instantiate(internalPrefab);
                break;
            case Database.Staging:
                Instantiate(stagingPrefab);
                break;
            case Database.Live:
                Instantiate(livePrefab);
                break;
        }
        // Parse needs subclasses registered so that query results come back as these types. The
        // callbacks below cast response objects straight to ChecklistItem, DiamondItem and the
        // others, and those casts rely on this.
        ParseObject.RegisterSubclass<ChecklistItem>();
        ParseObject.RegisterSubclass<CustomerInfo>();
        ParseObject.RegisterSubclass<DiamondItem>();
        ParseObject.RegisterSubclass<PickupItem>();
        ParseObject.RegisterSubclass<PullListItem>();
        ParseObject.RegisterSubclass<NorlariaContentItem>();
    }

    void Start() {
        // The loading panel stays visible until a startup callback hides it: OnLoggedIn,
        // OnReceivedPullList or a successful OnCreateDefaultUser.
        App.UI.LoadingPanel.SetActive(true);
        // An empty cached username means this device never stored an account. In that case Start
        // creates one with the device identifier as username, DefaultPassword as password, and the
        // identifier plus DefaultEmail as email. Otherwise it logs in with the cached pair and
        // continues in OnLoggedIn.
        if (string.IsNullOrEmpty(CachedUserName)) {
            StartCoroutine(Impl.CreateUserCoroutine(SystemInfo.deviceUniqueIdentifier, DefaultPassword, SystemInfo.deviceUniqueIdentifier + DefaultEmail, OnCreateDefaultUser));
        }
        else {
            StartCoroutine(Impl.LoginCoroutine(CachedUserName, CachedPassword, OnLoggedIn));
        }
    }

    #region Public Methods

    #region Diamond Item Methods

    /// <summary>
    /// When it reaches the caller through OnReceivedDiamondItems, items is an empty array on
    /// failure instead of null, so callers can loop over it without a check.
    /// </summary>
    public delegate void DiamondItemDelegate(bool success, ParseErrorResponse error, DiamondItem[] items);
    /// <summary>
    /// skip, limit and categories go to Impl unchanged. The anonymous delegate adapts the raw
    /// dictionary to the typed callback, and so do the same delegates in the methods that follow.
    /// </summary>
    public void GetUpcomingDiamondItemsInCategories(int skip, int limit, int[] categories, DiamondItemDelegate callback) {
        StartCoroutine(
            Impl.GetUpcomingDiamondItemsInCategories(skip, limit, categories,
                delegate(Dictionary<string, object> response) {
                    OnReceivedDiamondItems(response, callback);
                }
            )
        );
    }

    public void GetUpcomingDiamondItemsByPublisher(int skip, int limit, string publisher, DiamondItemDelegate callback) {
        StartCoroutine(
            Impl.GetUpcomingDiamondItemsByPublisher(skip, limit, publisher,
                delegate(Dictionary<string, object> response) {
                    OnReceivedDiamondItems(response, callback);
                }
            )
        );
    }

    public void GetUpcomingDiamondItemsNonPremiere(int skip, int limit, DiamondItemDelegate callback) {
        StartCoroutine(
            Impl.GetUpcomingDiamondItemsNonPremiere(skip, limit,
                delegate(Dictionary<string, object> response) {
                    OnReceivedDiamondItems(response, callback);
                }
            )
        );
    }

    /// <summary>
    /// The three Diamond count methods share OnReceivedItemCount, which reports a count of 0 with
    /// an error when the call fails.
    /// </summary>
    public void GetDiamondItemCountForCategories(int[] categories, ItemCountDelegate callback) {
        StartCoroutine(
            Impl.GetDiamondItemCountForCategories(categories,
                delegate(Dictionary<string, object> response) {
                    OnReceivedItemCount(response, callback);
                }
            )
        );
    }

    public void GetDiamondItemCountForPremierePublisher(string publisher, ItemCountDelegate callback) {
        StartCoroutine(
            Impl.GetDiamondItemCountForPremierePublisher(publisher,
                delegate(Dictionary<string, object> response) {
                    OnReceivedItemCount(response, callback);
                }
            )
        );
    }

    public void GetDiamondItemCountForNonPremierePublishers(ItemCountDelegate callback) {
        StartCoroutine(
            Impl.GetDiamondItemCountForNonPremierePublishers(
                delegate(Dictionary<string, object> response) {
                    OnReceivedItemCount(response, callback);
                }
            )
        );
    }

    /// <summary>
    /// The callback goes to Impl unchanged, so this class does no Success check or conversion here
    /// and the caller gets only the items.
    /// </summary>
    public delegate void GetDiamondItemsFromListDelegate(DiamondItem[] items);
    public void GetDiamondItemsFromList(string[] list, GetDiamondItemsFromListDelegate callback) {
        StartCoroutine(
            Impl.GetDiamondItemsFromList(list, callback)
        );
    }

    public delegate void CatalogImageDelegate(bool success, ParseErrorResponse error, Texture2D texture);
    /// <summary>
    /// Both image methods pass the ImageCallback straight to Impl, so loading the texture and
    /// reporting errors happen there, not through the dictionary mapping used elsewhere in this
    /// class.
    /// </summary>
    public void GetCatalogImage(string stockNo, ParseImplementation.ImageCallback callback) {
        StartCoroutine(Impl.GetCatalogImageCoroutine(stockNo, callback));
    }

    public void GetThumbnail(string stockNo, ParseImplementation.ImageCallback callback) {
        StartCoroutine(Impl.GetThumbnailCoroutine(stockNo, callback));
    }

    #endregion

    #region Pull List Methods

    public delegate void SaveItemsDelegate(bool success, bool validSubscription, ParseErrorResponse error);
    /// <summary>
    /// callback is invoked without a null check in every branch, so callers must pass one.
    /// </summary>
    public void SavePullList(string userObjectId, PullListItem[] itemsToSave, SaveItemsDelegate callback) {
        StartCoroutine(
            Impl.SavePullList(userObjectId, itemsToSave, 
                delegate(Dictionary<string, object> response) {
                    var success = (bool)response[ParseImplementation.Success];
                    // The && short-circuits, so ValidSubscription is read only when the call
                    // succeeded, and a failure response does not need that key. Count is unboxed
                    // as long, so it must be stored as a boxed long.
                    var validSubscription = success && (bool)response[ParseImplementation.ValidSubscription];

                    // A save that succeeds without a valid subscription still reports success true
                    // and a null error. Callers tell the two cases apart only by
                    // validSubscription.
                    if (success) {
                        if (validSubscription) {
                            Debug.Log("saved " + (long)response[ParseImplementation.Count] + " items");
                            callback(success, validSubscription, null);
                        }
                        else {
                            Debug.Log("validSubscription " + validSubscription);
                            callback(success, validSubscription, null);
                        }
                    }
                    else {
                        callback(success, validSubscription, new ParseErrorResponse(response));
                    }
                }
            )
        );
    }

    #endregion

    #region Checklist Methods

    public delegate void ItemCountDelegate(bool success, ParseErrorResponse error, long count);
    /// <summary>
    /// Reads App.UserInfo.User.ObjectId when called, so a login must already have set App.UserInfo.
    /// publisher and owned go to Impl unchanged, and the count is delivered through
    /// OnReceivedItemCount.
    /// </summary>
    public void GetChecklistCount(string publisher, bool owned, ItemCountDelegate callback) {
        StartCoroutine(
            Impl.GetChecklistCount(App.UserInfo.User.ObjectId, publisher, owned,
                delegate(Dictionary<string, object> response) {
                    OnReceivedItemCount(response, callback);
                }
            )
        );
    }

    /// <summary>
    /// Same user requirement and result mapping as GetChecklistCount. Only the Impl coroutine
    /// differs.
    /// </summary>
    public void GetAllChecklistCount(string publisher, bool owned, ItemCountDelegate callback) {
        StartCoroutine(
            Impl.GetAllChecklistCount(App.UserInfo.User.ObjectId, publisher, owned,
                delegate(Dictionary<string, object> response) {
                    OnReceivedItemCount(response, callback);
                }
            )
        );
    }

    public delegate void ChecklistItemDelegate(bool success, ParseErrorResponse error, ChecklistItem[] items);
    /// <summary>
    /// Needs the logged-in user's ObjectId, like the count methods. Results go through
    /// OnReceivedChecklistItems, which gives an empty array on failure.
    /// </summary>
    public void GetChecklistItems(int skip, int limit, bool owned, string publisher, ChecklistItemDelegate callback) {
        StartCoroutine(
            Impl.GetChecklistItems(App.UserInfo.User.ObjectId, skip, limit, owned,
                publisher,
                delegate(Dictionary<string, object> response) {
                    OnReceivedChecklistItems(response, callback);
                }
            )
        );
    }    

    /// <summary>
    /// Same parameters and mapping as GetChecklistItems, but it calls the GetAllChecklistItems
    /// coroutine instead.
    /// </summary>
    public void GetAllChecklistItems(int skip, int limit, bool owned, string publisher, ChecklistItemDelegate callback) {
        StartCoroutine(
            Impl.GetAllChecklistItems(App.UserInfo.User.ObjectId, skip, limit, owned, 
                publisher, 
                delegate(Dictionary<string, object> response) {
                    OnReceivedChecklistItems(response, callback);
                }
            )
        );
    }

    public delegate void SaveItemDelegate(bool success, ParseErrorResponse error, ChecklistItem savedItem);
    /// <summary>
    /// The saved item comes from the response's SavedItem entry, not from the argument, so the
    /// caller gets the object as Impl returned it. On failure the item is null.
    /// </summary>
    public void SaveChecklistItem(ChecklistItem item, SaveItemDelegate callback) {
        StartCoroutine(
            Impl.SaveChecklistItem(item,
                delegate(Dictionary<string, object> response) {
                    var success = (bool)response[ParseImplementation.Success];
                    if (success) {
                        if (callback != null) callback(true, ParseErrorResponse.Empty, (ChecklistItem)response[ParseImplementation.SavedItem]);
                    }
                    else {
                        if (callback != null) callback(false, new ParseErrorResponse(response), null);
                    }
                }
            )
        );
    }

    public delegate void DeleteItemDelegate(bool success, ParseErrorResponse error);
    /// <summary>
    /// A failed delete builds the error from the response. A successful one passes
    /// ParseErrorResponse.Empty.
    /// </summary>
    public void DeleteChecklistItem(ChecklistItem item, DeleteItemDelegate callback) {
        StartCoroutine(
            Impl.DeleteChecklistItem(item,
                delegate(Dictionary<string, object> response) {
                    var success = (bool)response[ParseImplementation.Success];
                    if (success) {
                        if (callback != null) callback(true, ParseErrorResponse.Empty);
                    }
                    else {
                        if (callback != null) callback(false, new ParseErrorResponse(response));
                    }
                }
            )
        );
    }

    public delegate void ConvertItemDelegate(bool success, ParseErrorResponse error);
    /// <summary>
    /// Maps the result to ConvertItemDelegate: true with an empty error, or false with an error
    /// built from the response.
    /// </summary>
    public void ConvertChecklistItem(ChecklistItem item, ConvertItemDelegate callback) {
        StartCoroutine(
            Impl.ConvertChecklistItem(item,
                delegate(Dictionary<string, object> response) {
                    var success = (bool)response[ParseImplementation.Success];
                    if (success) {
                        if (callback != null) callback(true, ParseErrorResponse.Empty);
                    }
                    else {
                        if (callback != null) callback(false, new ParseErrorResponse(response));
                    }
                }
            )
        );
    }

    /// <summary>
    /// Uses ConvertItemDelegate and the same success and failure mapping as ConvertChecklistItem.
    /// Only the Impl coroutine differs.
    /// </summary>
    public void EditChecklistItem(ChecklistItem item, ConvertItemDelegate callback) {
        StartCoroutine(
            Impl.EditChecklistItem(item,
                delegate(Dictionary<string, object> response) {
                    var success = (bool)response[ParseImplementation.Success];
                    if (success) {
                        if (callback != null) callback(true, ParseErrorResponse.Empty);
                    }
                    else {
                        if (callback != null) callback(false, new ParseErrorResponse(response));
                    }
                }
            )
        );
    }

    #endregion

    #region Catch-all Username

    public delegate void SetUsernamePasswordDelegate(bool success, ParseErrorResponse error);
    /// <summary>
    /// On success, the returned ParseUser replaces App.UserInfo.User before the credentials are
    /// cached, so later calls that read the user see the updated account. On failure, both the
    /// cache and App.UserInfo keep their old values.
    /// </summary>
    public void SetUsernameAndPassword(string username, string password, SetUsernamePasswordDelegate callback) {
        StartCoroutine(
            Impl.SetUsernamePassword(username, password,
                delegate(Dictionary<string, object> response) {
                    var success = (bool)response[ParseImplementation.Success];
                    if (success) {
                        var user = (ParseUser)response[ParseImplementation.User];
                        App.UserInfo.User = user;
                        OnUsernamePasswordSet(true, ParseErrorResponse.Empty, username, password, callback);
                    }
                    else {
                        OnUsernamePasswordSet(false, new ParseErrorResponse(response), username, password, callback);
                    }
                }
            )
        );
    }

    public delegate void CustomerIdVerifyDelegate(bool success, ParseErrorResponse error, bool verified, int customerId);
    /// <summary>
    /// The callback gets the customer id from the response, not the argument. On failure it gets
    /// verified false and -1 as the id.
    /// </summary>
    public void CheckCustomerIdIsVerified(int customerId, CustomerIdVerifyDelegate callback) {
        StartCoroutine(
            Impl.CheckCustomerIdIsVerified(customerId,
                delegate(Dictionary<string, object> response) {
                    var success = (bool)response[ParseImplementation.Success];
                    if (success) {
                        var verified = (bool)response[ParseImplementation.Verified];
                        // The value is boxed as long, so it has to be unboxed as long before being
                        // narrowed to int. A direct (int) cast of the object would throw
                        // InvalidCastException.
                        var verifiedCustomerId = (int)(long)response[ParseImplementation.CustomerId];

                        if (callback != null) callback(true, ParseErrorResponse.Empty, verified, verifiedCustomerId);
                    }
                    else {
                        if (callback != null) callback(false, new ParseErrorResponse(response), false, -1);
                    }
                }
            )
        );
    }

    #endregion

    #region Settings Methods

    public delegate void SyncInfoDelegate(bool success, ParseErrorResponse error, CustomerInfo syncedInfo, PullListItem[] pullListItems, PickupItem[] pickupItems);
    /// <summary>
    /// Sends the customer id and the current user's ObjectId together. OnSyncedCustomerInfo returns
    /// the synced info, pull list and pickups in one callback.
    /// </summary>
    public void SyncCustomerInfo(int customerId, SyncInfoDelegate callback) {
        StartCoroutine(
            Impl.SyncCustomerInfo(customerId, App.UserInfo.User.ObjectId,
                delegate(Dictionary<string, object> response) {
                    OnSyncedCustomerInfo(response, callback);
                }
            )
        );
    }

    public delegate void UpdateInfoDelegate(bool success, ParseErrorResponse error, CustomerInfo savedInfo);
    /// <summary>
    /// The callback gets the SavedInfo object from the response. On failure it gets null.
    /// </summary>
    public void UpdateCustomerInfo(CustomerInfo customerInfo, UpdateInfoDelegate callback) {
        StartCoroutine(
            Impl.UpdateCustomerInfo(customerInfo,
                delegate(Dictionary<string, object> response) {
                    var success = (bool)response[ParseImplementation.Success];
                    if (success) {
                        var savedInfo = (CustomerInfo)response[ParseImplementation.SavedInfo];
                        if (callback != null) callback(true, ParseErrorResponse.Empty, savedInfo);
                    }
                    else {
                        if (callback != null) callback(false, new ParseErrorResponse(response), null);
                    }
                }
            )
        );
    }

    public delegate void UpdateSubscriptionDelegate(bool success, ParseErrorResponse error, DateTime endDate, string sku);
    /// <summary>
    /// Impl takes renewDate first and sku second, the reverse of this method's parameter order.
    /// OnSubscriptionUpdated turns the result into an end date and sku.
    /// </summary>
    public void UpdateSubscription(string sku, DateTime renewDate, UpdateSubscriptionDelegate callback) {
        StartCoroutine(
            Impl.UpdateSubscription(renewDate, sku,
                delegate(Dictionary<string, object> response) {
                    OnSubscriptionUpdated(response, callback);
                }
            )
        );
    }

    public delegate void SubscribePushDelegate(bool success, ParseErrorResponse error, string channel);
    /// <summary>
    /// Reads the current user's Username, so a login must be complete. The channel name in the
    /// callback comes from the response; on failure it is an empty string.
    /// </summary>
    public void SubscribeToChannel(string channel, SubscribePushDelegate callback) {
        StartCoroutine(
            Impl.SubscribeToChannelCoroutine(
                App.UserInfo.User.Username, channel,
                delegate(Dictionary<string,object> response) {
                    var success = (bool)response[ParseImplementation.Success];
                    if (success) {
                        var channelName = (string)response[ParseImplementation.Channel];
                        if (callback != null) { callback(true, ParseErrorResponse.Empty, channelName); }
                    }
                    else {
                        if (callback != null) { callback(false, new ParseErrorResponse(response), string.Empty); }
                    }
                }
            )
        );
    }

    /// <summary>
    /// Same user requirement and result mapping as SubscribeToChannel, using the unsubscribe
    /// coroutine.
    /// </summary>
    public void UnsubscribeFromChannel(string channel, SubscribePushDelegate callback) {
        StartCoroutine(
            Impl.UnsubscribeFromChannelCoroutine(
                App.UserInfo.User.Username, channel,
                delegate(Dictionary<string,object> response) {
                    var success = (bool)response[ParseImplementation.Success];
                    if (success) {
                        var channelName = (string)response[ParseImplementation.Channel];
                        if (callback != null) { callback(true, ParseErrorResponse.Empty, channelName); }
                    }
                    else {
                        if (callback != null) { callback(false, new ParseErrorResponse(response), string.Empty); }
                    }
                }
            )
        );
    }

    #endregion

    #region Scraping Methods

    /// <summary>
    /// Uses the same DiamondItemDelegate mapping as the upcoming-item queries, through
    /// OnReceivedDiamondItems.
    /// </summary>
    public void GetNewReleasesDiamondItems(int skip, int limit, DiamondItemDelegate callback) {
        StartCoroutine(
            Impl.GetNewReleasesDiamondItems(skip, limit,
                delegate(Dictionary<string, object> response) {
                    OnReceivedDiamondItems(response, callback);
                }
            )
        );
    }

    public delegate void ScrapeNewReleasesDelegate(bool success, ParseErrorResponse error, string text);
    /// <summary>
    /// The Text key carries the page text on success and the error message on failure. On failure
    /// it becomes a ParseErrorResponse with code -1 and the text argument is null. callback is
    /// called without a null check.
    /// </summary>
    public void ScrapeNewReleasesWebpage(ScrapeNewReleasesDelegate callback) {
        StartCoroutine(
            Impl.ScrapeNewReleasesWebPage(
                delegate(Dictionary<string, object> response) {
                    var success = (bool)response[ParseImplementation.Success];
                    var webpageText = success ? (string)response[ParseImplementation.Text] : null;
                    callback(success, success ? ParseErrorResponse.Empty : new ParseErrorResponse(-1, (string)response[ParseImplementation.Text]), webpageText);
                }
            )
        );
    }

    #endregion

    #region Norlaria Content Methods

    public delegate void NorlariaItemDelegate(bool success, ParseErrorResponse error, NorlariaContentItem[] items);
    /// <summary>
    /// Takes no paging arguments. OnReceivedNorlariaItems logs the count and gives an empty array
    /// on failure.
    /// </summary>
    public void GetNorlariaContentItems(NorlariaItemDelegate callback) {
        StartCoroutine(
            Impl.GetNorlariaContentItems(
                delegate(Dictionary<string, object> response) {
                    OnReceivedNorlariaItems(response, callback);
                }
            )
        );
    }

    #endregion

    #region Subscription Methods

    public delegate void VerifyReceiptDelegate(bool success, ParseErrorResponse error, bool validSubscription, DateTime expirationDate, string productId);
    /// <summary>
    /// When callback is null, every branch below skips it, so the call only logs. Each failure path
    /// passes DateTime.UtcNow as a filler expiration date.
    /// </summary>
    public void VerifyAppleSubscription(string base64EncodedReceipt, VerifyReceiptDelegate callback) {
        StartCoroutine(
            Impl.VerifyAppleSubscription(base64EncodedReceipt,
                delegate(Dictionary<string, object> response) {

                    var success = (bool)response[ParseImplementation.Success];

                    // Success only means the verification call returned. The HTTP code and the
                    // store status, both unboxed as long, decide whether the receipt counts as
                    // valid.
                    if (success) {
                        var httpResponse = (long)response[ParseImplementation.HttpResponse];
                        var appleResponse = (long)response[ParseImplementation.AppleResponse];

                        Debug.Log("Verify succeeded, httpResponse: " + httpResponse + ", appleResponse: " + appleResponse);
                        // Only HTTP 200 together with store status 0 counts as verified.
                        // MillisToExpiration goes through JsEpochToDateTime, so it is read as
                        // milliseconds since 1970.
                        if (httpResponse == 200 && appleResponse == 0) {
                            var validSub = (bool)response[ParseImplementation.ValidSubscription];
                            var millis = (long)response[ParseImplementation.MillisToExpiration];
                            var productId = (string)response[ParseImplementation.ProductId];

                            Debug.Log("Valid sub: " + validSub + ", millis: " + millis + ", productId: " + productId);
                            if (callback != null) { callback(true, ParseErrorResponse.Empty, validSub, JsEpochToDateTime(millis), productId); }
                        }
                        else if (appleResponse == -1 && callback != null) { //http error
                            Debug.Log("bad http");
                            callback(false, new ParseErrorResponse((int)httpResponse, "HTTP error"), false, DateTime.UtcNow, string.Empty);
                        }
                        else if (callback != null) {
                            Debug.Log("bad apple");
                            callback(false, new ParseErrorResponse((int)appleResponse, "Apple error"), false, DateTime.UtcNow, string.Empty);
                        }
                    }
                    else if (callback != null) {
                        Debug.Log("verify failed");
                        callback(false, new ParseErrorResponse(response), false, DateTime.UtcNow, string.Empty);
                    }
                }
            )
        );
    }

    public delegate void VerifyAndroidReceiptDelegate(bool success, ParseErrorResponse error, bool validSubscription, DateTime expirationDate, string productId);
    /// <summary>
    /// Uses the same decision steps as the Apple path, with GoogleResponse in place of
    /// AppleResponse. IsAutoRenew is read and logged but not passed to the callback.
    /// </summary>
    public void VerifyAndroidSubscription(string receipt, VerifyAndroidReceiptDelegate callback) {
        StartCoroutine(
            Impl.VerifyAndroidSubscription(receipt, 
                delegate(Dictionary<string, object> response) {

                    var success = (bool)response[ParseImplementation.Success];

                    if (success) {
                        var httpResponse = (long)response[ParseImplementation.HttpResponse];
                        var googleResponse = (long)response[ParseImplementation.GoogleResponse];

                        Debug.Log("Verify succeeded, httpResponse: " + httpResponse + ", googleResponse: " + googleResponse);
                        if (httpResponse == 200 && googleResponse == 0) {
                            var validSub = (bool)response[ParseImplementation.ValidSubscription];
                            var millis = (long)response[ParseImplementation.MillisToExpiration];
                            var isAutoRenew = (bool)response[ParseImplementation.IsAutoRenew];
                            var productId = (string)response[ParseImplementation.ProductId];

                            Debug.Log("Valid sub: " + validSub + ", millis: " + millis + ", productId: " + productId + ", isAutoRenew: " + isAutoRenew);
                            if (callback != null) { callback(true, ParseErrorResponse.Empty, validSub, JsEpochToDateTime(millis), productId); }
                        }
                        else if (googleResponse == -1 && callback != null) { //http error
                            Debug.Log("bad http");
                            callback(false, new ParseErrorResponse((int)httpResponse, "HTTP error"), false, DateTime.UtcNow, string.Empty);
                        }
                        else if (callback != null) {
                            Debug.Log("bad apple");
                            callback(false, new ParseErrorResponse((int)googleResponse, "Apple error"), false, DateTime.UtcNow, string.Empty);
                        }
                    }
                    else if (callback != null) {
                        Debug.Log("verify failed");
                        callback(false, new ParseErrorResponse(response), false, DateTime.UtcNow, string.Empty);
                    }
                }
            )
        );
    }

    public delegate void ValidSubscriptionByUserIdDelegate(bool success, ParseErrorResponse error, bool verified);
    /// <summary>
    /// Takes no user argument. Success true with verified false means the lookup worked but found
    /// no valid subscription. callback is null-checked only in the failure branch.
    /// </summary>
    public void GetValidSubscriptionByUserId(ValidSubscriptionByUserIdDelegate callback) {
        StartCoroutine(Impl.GetValidSubscriptionByUserId(
            delegate(Dictionary<string, object> response) {
                var success = (bool)response[ParseImplementation.Success];
                var validSubscription = success && (bool)response[ParseImplementation.ValidSubscription];
                if (success) {
                    if (validSubscription) {
                        callback(true, ParseErrorResponse.Empty, true);
                    }
                    else {
                        callback(true, ParseErrorResponse.Empty, false);
                    }
                }
                else {
                    if (callback != null) { callback(false, new ParseErrorResponse(response), false); }
                }
            }
        ));
    }

    #endregion

    #region User Methods

    public delegate void UserLoggedOutDelegate();
    /// <summary>
    /// The callback goes to Impl unchanged. This class does not clear CachedUserName or
    /// CachedPassword here, so the next Start logs in again with the cached pair.
    /// </summary>
    public void LogOutUser(UserLoggedOutDelegate callback) {
        StartCoroutine(Impl.LogoutCoroutine(callback));
    }

    public delegate void UserLoggedInDelegate(bool success, ParseErrorResponse error, ParseUser user, CustomerInfo customerInfo);
    /// <summary>
    /// Credentials are cached only on success. This method does not set App.UserInfo: the user and
    /// customer info reach only the callback.
    /// </summary>
    public void LogInUser(string email, string password, UserLoggedInDelegate callback) {
        StartCoroutine(Impl.LoginCoroutine(email, password, 
            delegate(Dictionary<string, object> response) {
                var success = (bool)response[ParseImplementation.Success];
                if (success) {
                    CachedUserName = email;
                    CachedPassword = password;

                    var user = (ParseUser)response[ParseImplementation.User];
                    var customerInfo = (CustomerInfo)response[ParseImplementation.CustomerInfo];

                    if (callback != null) { callback(true, ParseErrorResponse.Empty, user, customerInfo); }

                    // Assigning the user to the installation happens only on Android and iPhone
                    // players, after the callback has run. OnUserAssignedToInstallation only logs
                    // the result.
                    if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
                        Debug.Log("try assign user to installation");
                        var deviceId = SystemInfo.deviceUniqueIdentifier;
                        StartCoroutine(Impl.AssignUserToInstallation(user.Username, ParseInstallation.CurrentInstallation.ObjectId, deviceId, OnUserAssignedToInstallation));
                    }
                }
                else {
                    if (callback != null) { callback(false, new ParseErrorResponse(response), null, null); }
                }
            }
        ));
    }

    public delegate void GetPullListDelegate(bool success, ParseErrorResponse error, PullListItem[] pullListItems, PickupItem[] pickupItems);
    /// <summary>
    /// Unlike OnReceivedPullList, this updates the pickup count on the pull list panel but leaves
    /// App.PullList as it was. Callers get the arrays, which are empty on failure.
    /// </summary>
    public void GetPullList(GetPullListDelegate callback) {
        StartCoroutine(Impl.GetPullList(App.UserInfo.User.ObjectId, 
            delegate(Dictionary<string, object> response) {
                var success = (bool)response[ParseImplementation.Success];
                if (success) {
                    var pullListItems = (List<object>)response[ParseImplementation.PullListItems];
                    var pickupItems = (List<object>)response[ParseImplementation.PickupItems];

                    // The entries are copied one by one because a List<object> cannot be cast to a
                    // typed array. Each element cast throws if an entry has a different type.
                    var itemArray = new PullListItem[pullListItems.Count];
                    var pickupArray = new PickupItem[pickupItems.Count];

                    for (int i = 0; i < itemArray.Length; i++) {
                        itemArray[i] = (PullListItem)pullListItems[i];
                    }
                    for (int i = 0; i < pickupArray.Length; i++) {
                        pickupArray[i] = (PickupItem)pickupItems[i];
                    }

                    // Passing true to GetComponentInChildren also searches inactive children, so
                    // the count is set even while the pull list panel is hidden.
                    var panel = App.UI[PanelName.MyPullList].GetComponentInChildren<PullListPickupPanel>(true);
                    panel.SetPickupCount(pickupArray.Length);

                    if (callback != null) { callback(true, ParseErrorResponse.Empty, itemArray, pickupArray); }
                }
                else {
                    if (callback != null) { callback(false, new ParseErrorResponse(response), new PullListItem[0], new PickupItem[0]); }
                }
            }
        ));
    }

    public delegate void ResetPasswordDelegate();
    /// <summary>
    /// The callback goes to Impl unchanged. It has no parameters, so any success or error detail
    /// stays in Impl.
    /// </summary>
    public void RequestPasswordReset(string email, ResetPasswordDelegate callback) {
        StartCoroutine(Impl.RequestPasswordReset(email, callback));
    }
        

    #endregion

    #endregion

    #region Callbacks

    /// <summary>
    /// Handles the login from Start and the UsernameTaken retry. It replaces App.UserInfo, then
    /// either loads the pull list, where OnReceivedPullList hides the loading panel, or installs an
    /// empty PullList and hides the panel right away.
    /// </summary>
    private void OnLoggedIn(Dictionary<string, object> response) {
        var success = (bool)response[ParseImplementation.Success];
        if (success) {
            var user = (ParseUser)response[ParseImplementation.User];
            var customerInfo = (CustomerInfo)response[ParseImplementation.CustomerInfo];

            App.UserInfo = new ParseUserInfo(user, customerInfo);

            Debug.Log("User  has active sub: " + App.UserInfo.HasActiveSubscription);
            Debug.Log("User  has linked account: " + App.UserInfo.HasLinkedAccount);

            // Only users with an active subscription fetch their pull list at startup. Everyone
            // else gets an empty PullList, so App.PullList is set on both paths after a successful
            // login.
            if (App.UserInfo.HasActiveSubscription) {
                StartCoroutine(Impl.GetPullList(user.ObjectId, OnReceivedPullList));
            }
            else {
                App.PullList = new PullList();
                App.UI.LoadingPanel.SetActive(false);
            }
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
                Debug.Log("try assign user to installation");
                var deviceId = SystemInfo.deviceUniqueIdentifier;
                StartCoroutine(Impl.AssignUserToInstallation(user.Username, ParseInstallation.CurrentInstallation.ObjectId, deviceId, OnUserAssignedToInstallation));
            }
        }
        else {
            // A failed login hides the panel and logs the error. App.UserInfo keeps whatever value
            // it had.
            App.UI.LoadingPanel.SetActive(false);
            var response2 = new ParseErrorResponse(response);
            Debug.Log(response2);
        }
    }

    /// <summary>
    /// Handles account creation from Start. On success the device username and DefaultPassword are
    /// cached, so the next launch takes the login path in Start.
    /// </summary>
    private void OnCreateDefaultUser(Dictionary<string, object> response) {
        var success = (bool)response[ParseImplementation.Success];
        if (success) {

            var user = (ParseUser)response[ParseImplementation.User];
                        
            CachedUserName = user.Username;
            CachedPassword = DefaultPassword;
            Debug.Log(user.Username);

            App.UserInfo = new ParseUserInfo(user, (CustomerInfo)response[ParseImplementation.CustomerInfo]);

            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
                Debug.Log("try assign user to installation");
                var deviceId = SystemInfo.deviceUniqueIdentifier;
                StartCoroutine(Impl.AssignUserToInstallation(user.Username, ParseInstallation.CurrentInstallation.ObjectId, deviceId, OnUserAssignedToInstallation));
            }
            App.UI.LoadingPanel.SetActive(false);

        }
        else {
            var errorResponse = new ParseErrorResponse(response);
            Debug.Log(new ParseErrorResponse(response));
            // UsernameTaken means an account already exists for this device identifier. The code
            // caches that identifier with DefaultPassword and retries through OnLoggedIn. Any
            // other error is only logged.
            if (errorResponse.ErrorCode == Parse.ParseException.ErrorCode.UsernameTaken) {
                CachedUserName = SystemInfo.deviceUniqueIdentifier; //in case the default password got reset in app.
                CachedPassword = DefaultPassword;
                StartCoroutine(Impl.LoginCoroutine(CachedUserName, CachedPassword, OnLoggedIn));
            }
        }
        // Runs after both branches, so App.PullList is an empty list straight away. On the retry
        // path, OnLoggedIn replaces it later.
        App.PullList = new PullList();
    }

    private void OnUserAssignedToInstallation(Dictionary<string, object> response) {
        var success = (bool)response[ParseImplementation.Success];
        if (success) {
            Debug.Log("assigned user to installation");
        }
        else {
            Debug.Log(new ParseErrorResponse(response));
        }
    }

    /// <summary>
    /// Failure gives a null CustomerInfo and empty arrays. On success each List&lt;object&gt; entry
    /// is cast element by element, and the cast throws if an entry is of another type.
    /// </summary>
    private void OnSyncedCustomerInfo(Dictionary<string, object> response, SyncInfoDelegate callback) {
        var success = (bool)response[ParseImplementation.Success];
        if (success) {
            var savedInfo = (CustomerInfo)response[ParseImplementation.SyncedCustomerInfo];
            var pullListItems = (List<object>)response[ParseImplementation.PullListItems];
            var pickupItems = (List<object>)response[ParseImplementation.PickupItems];

            var pullListArray = new PullListItem[pullListItems.Count];
            for (int i = 0; i < pullListItems.Count; i++) {
                pullListArray[i] = (PullListItem)pullListItems[i];
            }

            var pickupArray = new PickupItem[pickupItems.Count];
            for (int i = 0; i < pickupItems.Count; i++) {
                pickupArray[i] = (PickupItem)pickupItems[i];
            }

            if (callback != null) { callback(true, ParseErrorResponse.Empty, savedInfo, pullListArray, pickupArray); }
        }
        else {
            if (callback != null) { callback(false, new ParseErrorResponse(response), null, new PullListItem[0], new PickupItem[0]); }
        }
    }

    /// <summary>
    /// EndDate is unboxed as DateTime. On failure DateTime.Now, which is local time, is passed as
    /// the filler date.
    /// </summary>
    private void OnSubscriptionUpdated(Dictionary<string, object> response, UpdateSubscriptionDelegate callback) {
        var success = (bool)response[ParseImplementation.Success];
        if (success) {
            var endDate = (DateTime)response[ParseImplementation.EndDate];
            var sku = (string)response[ParseImplementation.Sku];
            if (callback != null) { callback(true, ParseErrorResponse.Empty, endDate, sku); }
        }
        else {
            if (callback != null) { callback(false, new ParseErrorResponse(response), DateTime.Now, string.Empty); }
        }
    }

    /// <summary>
    /// Reached only from OnLoggedIn for users with an active subscription. It builds App.PullList
    /// from both arrays and hides the loading panel whether or not the fetch succeeded, which ends
    /// the startup flow.
    /// </summary>
    private void OnReceivedPullList(Dictionary<string, object> response) {
        var success = (bool)response[ParseImplementation.Success];
        if (success) {
            var pullListItems = (List<object>)response[ParseImplementation.PullListItems];
            var pickupItems = (List<object>)response[ParseImplementation.PickupItems];

            var itemArray = new PullListItem[pullListItems.Count];
            var pickupArray = new PickupItem[pickupItems.Count];

            for (int i = 0; i < itemArray.Length; i++) {
                itemArray[i] = (PullListItem)pullListItems[i];
            }
            for (int i = 0; i < pickupArray.Length; i++) {
                pickupArray[i] = (PickupItem)pickupItems[i];
            }

            var panel = App.UI[PanelName.MyPullList].GetComponentInChildren<PullListPickupPanel>(true);

            panel.SetPickupCount(pickupArray.Length);

            App.PullList = new PullList(itemArray, pickupArray);
        }
        else {
            Debug.Log(new ParseErrorResponse(response));
        }
        App.UI.LoadingPanel.SetActive(false);
    }

    /// <summary>
    /// Shared by every Diamond item query. The Results list is copied into a typed array; on
    /// failure the array is empty instead of null.
    /// </summary>
    private void OnReceivedDiamondItems(Dictionary<string, object> response, DiamondItemDelegate callback) {
        var success = (bool)response[ParseImplementation.Success];
        if (success) {
            var itemList = (List<object>)response[ParseImplementation.Results];
            var itemArray = new DiamondItem[itemList.Count];

            for (int i = 0; i < itemArray.Length; i++) {
                itemArray[i] = (DiamondItem)itemList[i];
            }

            if (callback != null) { callback(true, ParseErrorResponse.Empty, itemArray); }
        }
        else {
            if (callback != null) { callback(false, new ParseErrorResponse(response), new DiamondItem[0]); }
        }
    }

    /// <summary>
    /// Same mapping as OnReceivedDiamondItems for NorlariaContentItem, with the received count
    /// logged first.
    /// </summary>
    private void OnReceivedNorlariaItems(Dictionary<string, object> response, NorlariaItemDelegate callback) {
        var success = (bool)response[ParseImplementation.Success];
        if (success) {
            var itemList = (List<object>)response[ParseImplementation.Results];

            Debug.Log("OnReceivedNorlariaItems Count  : " + itemList.Count);
            var itemArray = new NorlariaContentItem[itemList.Count];

            for (int i = 0; i < itemArray.Length; i++) {
                itemArray[i] = (NorlariaContentItem)itemList[i];
            }

            if (callback != null) { callback(true, ParseErrorResponse.Empty, itemArray); }
        }
        else {
            if (callback != null) { callback(false, new ParseErrorResponse(response), new NorlariaContentItem[0]); }
        }
    }

    /// <summary>
    /// A null callback sends a successful call into the else branch, whose own null check then does
    /// nothing. Count is unboxed as long, and failure reports 0.
    /// </summary>
    private void OnReceivedItemCount(Dictionary<string, object> response, ItemCountDelegate callback) {
        var success = (bool)response[ParseImplementation.Success];
        if (success && callback != null) {
            var count = (long)response[ParseImplementation.Count];
            callback(true, ParseErrorResponse.Empty, count);
        }
        else {
            if (callback != null) { callback(false, new ParseErrorResponse(response), 0); }
        }
    }

    /// <summary>
    /// Same conversion as OnReceivedDiamondItems for ChecklistItem. Failure passes an empty array.
    /// </summary>
    private void OnReceivedChecklistItems(Dictionary<string, object> response, ChecklistItemDelegate callback) {
        var success = (bool)response[ParseImplementation.Success];
        if (success) {
            var itemList = (List<object>)response[ParseImplementation.Results];
            var itemArray = new ChecklistItem[itemList.Count];

            for (int i = 0; i < itemArray.Length; i++) {
                itemArray[i] = (ChecklistItem)itemList[i];
            }

            if (callback != null) { callback(true, ParseErrorResponse.Empty, itemArray); }
        }
        else {
            if (callback != null) { callback(false, new ParseErrorResponse(response), new ChecklistItem[0]); }
        }
    }

    /// <summary>
    /// Caches the new username and password only when success is true, then forwards success and
    /// error to the caller's callback.
    /// </summary>
    private void OnUsernamePasswordSet(bool success, ParseErrorResponse error, string username, string password, SetUsernamePasswordDelegate callback) {
        if (success) {
            CachedUserName = username;
            CachedPassword = password;
        }
        if (callback != null) { callback(success, error); }
    }

    #endregion

    #region Public Helpers

    /// <summary>
    /// Adds the milliseconds to midnight at the start of 1970: 86,400,000 gives exactly one day
    /// later, and negative values give times before 1970. The result has DateTimeKind.Unspecified
    /// because the epoch is built without a kind.
    /// </summary>
    public DateTime JsEpochToDateTime(long millisFromEpoch) {
        var jsEpoch = new DateTime(1970, 1, 1);
        return jsEpoch.AddMilliseconds((double)millisFromEpoch);
    }

    #endregion
}
