/*
 * Checks the app's backend calls against seeded data by reading what their callbacks report. Each
 * test seeds the classes it needs, if any, and starts the app. It then issues a call whose
 * callback stores a value in a local, runs the host, and asserts on that local. Where one call
 * depends on another's result, such as a renamed account, a synced customer or an edited item, the
 * calls are issued in that order. Some tests start coroutines from App.Parse.Impl directly and
 * read their result dictionary by key ("user", "customerInfo", "count").
 */
using System;
using System.Linq;
using Parse;
using UnityEngine.StandIn;
using Xunit;

/// <summary>ParseBehaviour's calls answered by the backend stand-in, on the started app.</summary>
public class BackendTests : AppTest
{
    /// <summary>
    /// Forty days ahead, so seeded subscriptions ending then are still valid and seeded items dated
    /// then count as upcoming; an item dated today does not count (A3 below).
    /// </summary>
    static readonly DateTime Later = DateTime.Today.AddDays(40);

    [Fact]
    public void AccountsSignInRenameAndRefuseTakenNamesAndBadPasswords()
    {
        StartApp();
        Assert.Equal(0, App.UserInfo.CustomerInfo.CustomerId);
        // The name the app started with, kept so the last assertion can show that the logged-in
        // user is no longer that account.
        string device = App.UserInfo.User.Username;

        bool renamed = false;
        App.Parse.SetUsernameAndPassword("ann@shop.example", "secret", (ok, e) => renamed = ok);
        // Lets the request and its callback complete; every call below is followed by such a run
        // before the value it captured is read.
        Host.Run(0.2f);
        Assert.True(renamed);

        ParseErrorResponse error = null;
        // A wrong password is reported as ObjectNotFound, the same code as an unknown account, not
        // as a separate password error.
        App.Parse.LogInUser("ann@shop.example", "wrong", (ok, e, u, c) => error = e);
        Host.Run(0.2f);
        Assert.Equal(ParseException.ErrorCode.ObjectNotFound, error.ErrorCode);

        ParseUser user = null;
        App.Parse.LogInUser("ann@shop.example", "secret", (ok, e, u, c) => user = u);
        Host.Run(0.2f);
        Assert.Equal("ann@shop.example", user.Username);
        // Logging in replaces ParseUser.CurrentUser with the very instance handed to the callback.
        Assert.Same(user, ParseUser.CurrentUser);

        // The coroutine hands back a result dictionary, wrapped here in ParseErrorResponse so that
        // its error code can be compared.
        App.Parse.StartCoroutine(App.Parse.Impl.CreateUserCoroutine("ann@shop.example", "x", "a@b.c", r => error = new ParseErrorResponse(r)));
        Host.Run(0.2f);
        Assert.Equal(ParseException.ErrorCode.UsernameTaken, error.ErrorCode);
        Assert.NotEqual(device, user.Username);
    }

    [Fact]
    public void CustomerIdsAreVerifiedLinkedOnceAndNumbered()
    {
        Seed(Class("CustomerInfo", Customer(42, Later)));
        StartApp();

        ParseErrorResponse error = null;
        // Only customer 42 is seeded, so 7 fails with this exact message.
        App.Parse.CheckCustomerIdIsVerified(7, (ok, e, v, id) => error = e);
        Host.Run(0.2f);
        Assert.Equal(ParseException.ErrorCode.ObjectNotFound, error.ErrorCode);
        Assert.Equal("Existing customer cannot be found", error.ErrorMessage);

        bool verified = false;
        // Counts as verified only if the flag is set and the callback echoes the same id.
        App.Parse.CheckCustomerIdIsVerified(42, (ok, e, v, id) => verified = v && id == 42);
        Host.Run(0.2f);
        Assert.True(verified);

        CustomerInfo synced = null;
        App.Parse.SyncCustomerInfo(42, (ok, e, info, items, pickups) => synced = info);
        Host.Run(0.2f);
        Assert.Equal("Ann Reader", synced.Name);

        // A second device's account may not take the same customer.
        App.Parse.StartCoroutine(App.Parse.Impl.CreateUserCoroutine("other", "pw", "o@b.c", r => App.UserInfo = new ParseUserInfo((ParseUser)r["user"], (CustomerInfo)r["customerInfo"])));
        Host.Run(0.2f);
        // App.UserInfo now holds the second account created above, so this asks to sync customer
        // 42 for a different user than the one already linked to it.
        App.Parse.SyncCustomerInfo(42, (ok, e, info, items, pickups) => error = e);
        Host.Run(0.2f);
        Assert.Equal((ParseException.ErrorCode)208, error.ErrorCode);

        CustomerInfo saved = null;
        App.UserInfo.CustomerInfo.Name = "New Reader";
        // With 42 the only customer number taken, the record saved for the new account is numbered
        // 43.
        App.Parse.UpdateCustomerInfo(App.UserInfo.CustomerInfo, (ok, e, info) => saved = info);
        Host.Run(0.2f);
        Assert.Equal(43, saved.CustomerId);
    }

    [Fact]
    public void PullListSavesOnlyWithAValidSubscription()
    {
        Seed(Class("CustomerInfo", Customer(42, Later)),
             Class("DiamondItem", Item("JAN250001", "MARVEL COMICS", "X-MEN #1", "1", Later)));
        StartApp();
        // Syncing sets App.UserInfo.CustomerInfo to the seeded customer, whose subscription ends
        // at Later, so the first save below runs while subscribed.
        App.Parse.SyncCustomerInfo(42, (ok, e, info, items, pickups) => App.UserInfo.CustomerInfo = info);
        Host.Run(0.2f);

        // The item names only its DiamondNo; the MainDesc checked after GetPullList is filled in
        // from the seeded catalogue entry.
        var item = new PullListItem { DiamondItem = new DiamondItem { DiamondNo = "JAN250001" }, Quantity = 2 };
        bool valid = false;
        App.Parse.SavePullList(App.UserInfo.User.ObjectId, new[] { item }, (ok, v, e) => valid = v);
        Host.Run(0.2f);
        Assert.True(valid);

        PullListItem[] list = null;
        App.Parse.GetPullList((ok, e, items, pickups) => list = items);
        Host.Run(0.2f);
        Assert.Equal("X-MEN #1", list.Single().DiamondItem.MainDesc);
        Assert.Equal(2, list[0].Quantity);

        // An end date of yesterday makes the subscription lapse, so the next save is refused.
        App.Parse.UpdateSubscription("sku", DateTime.Today.AddDays(-1), (ok, e, end, sku) => { });
        Host.Run(0.2f);
        // Reset to true, so that false can only come from the callback.
        valid = true;
        App.Parse.SavePullList(App.UserInfo.User.ObjectId, new[] { item }, (ok, v, e) => valid = v);
        Host.Run(0.2f);
        Assert.False(valid);
    }

    [Fact]
    public void ReceiptsAreValidOnlyWhenTheStoreIssuedThem()
    {
        StartApp();
        // The receipt is issued by the store for this product; the forged string below is one the
        // store never issued.
        string receipt = App.Store.RecordPurchase("sub.monthly", DateTime.UtcNow.AddDays(30), true);

        string product = null;
        bool valid = false;
        App.Parse.VerifyAndroidSubscription(receipt, (ok, e, v, end, p) => { valid = v; product = p; });
        Host.Run(0.2f);
        Assert.True(valid);
        Assert.Equal("sub.monthly", product);

        // Reset so that false proves the callback ran and rejected the receipt.
        valid = true;
        App.Parse.VerifyAppleSubscription("forged", (ok, e, v, end, p) => valid = v);
        Host.Run(0.2f);
        Assert.False(valid);
    }

    [Fact]
    public void CatalogueCountsAndPagesUpcomingItems()
    {
        // Marvel is the only premiere publisher; BOOM STUDIOS counts as non-premiere.
        Seed("\"Config\":{\"premierePublishers\":[\"MARVEL COMICS\"]}",
             Class("DiamondItem", Item("A1", "MARVEL COMICS", "B TITLE", "1", Later), Item("A2", "MARVEL COMICS", "A TITLE", "1", Later),
                   Item("A3", "MARVEL COMICS", "OLD", "1", DateTime.Today), Item("B1", "BOOM STUDIOS", "Z", "3", Later)));
        StartApp();

        long count = 0;
        // Passed in lower case and still matched. Of the three Marvel items only A1 and A2 are
        // upcoming; A3 is dated today, so the count is 2.
        App.Parse.GetDiamondItemCountForPremierePublisher("marvel comics", (ok, e, c) => count = c);
        Host.Run(0.2f);
        Assert.Equal(2, count);

        DiamondItem[] page = null;
        // The upcoming Marvel items in title order are A TITLE, then B TITLE; with the arguments 1
        // and 1, the one item returned is B TITLE.
        App.Parse.GetUpcomingDiamondItemsByPublisher(1, 1, "MARVEL COMICS", (ok, e, items) => page = items);
        Host.Run(0.2f);
        Assert.Equal("B TITLE", page.Single().MainDesc);

        // The fourth Item argument is what matches here: only B1 was seeded with "3".
        App.Parse.GetUpcomingDiamondItemsInCategories(0, 10, new[] { 3 }, (ok, e, items) => page = items);
        Host.Run(0.2f);
        Assert.Equal("B1", page.Single().DiamondNo);

        // Only B1, the BOOM STUDIOS item, is from a publisher outside the premiere list.
        App.Parse.GetDiamondItemCountForNonPremierePublishers((ok, e, c) => count = c);
        Host.Run(0.2f);
        Assert.Equal(1, count);

        // A lookup by number returns A3 even though it is not upcoming; the result is sorted
        // before comparing because its order is not relied on.
        App.Parse.GetDiamondItemsFromList(new[] { "A3", "B1" }, items => page = items);
        Host.Run(0.2f);
        Assert.Equal(new[] { "A3", "B1" }, page.Select(i => i.DiamondNo).OrderBy(n => n));
    }

    [Fact]
    public void ServerChecklistSavesConvertsEditsAndDeletes()
    {
        StartApp();
        ChecklistItem saved = null;
        App.Parse.SaveChecklistItem(new ChecklistItem { User = App.UserInfo.User, Title = "Saga", Publisher = "IMAGE", Year = "2012", Condition = "Mint", Issue = 1 }, (ok, e, i) => saved = i);
        Host.Run(0.2f);
        Assert.NotNull(saved.ObjectId);

        bool converted = false;
        // The owned count for IMAGE is read only after the conversion, and it is 1.
        App.Parse.ConvertChecklistItem(saved, (ok, e) => converted = ok);
        Host.Run(0.2f);
        long owned = 0;
        App.Parse.GetChecklistCount("IMAGE", true, (ok, e, c) => owned = c);
        Host.Run(0.2f);
        Assert.True(converted);
        Assert.Equal(1, owned);

        saved.Title = "Saga Deluxe";
        // The edit and the read are issued before a single run; the assertion relies on the edit
        // being stored before the read answers.
        App.Parse.EditChecklistItem(saved, (ok, e) => { });
        ChecklistItem[] items = null;
        App.Parse.GetChecklistItems(0, 10, true, "IMAGE", (ok, e, list) => items = list);
        Host.Run(0.2f);
        Assert.Equal("Saga Deluxe", items.Single().Title);

        App.Parse.DeleteChecklistItem(saved, (ok, e) => { });
        ParseErrorResponse error = null;
        // The first delete removed the item, so this second delete of the same item fails with
        // ObjectNotFound.
        App.Parse.DeleteChecklistItem(saved, (ok, e) => error = e);
        Host.Run(0.2f);
        Assert.Equal(ParseException.ErrorCode.ObjectNotFound, error.ErrorCode);
    }

    [Fact]
    public void ChannelsFollowTheInstallationAndPushesAreCounted()
    {
        // Set before StartApp, so the app starts on this platform; cleared in finally so that
        // later tests do not inherit it.
        Environment.SetEnvironmentVariable("UNITY_PLATFORM", "Android");
        try {
            StartApp();
            string channel = null;
            App.Parse.SubscribeToChannel("pulllist", (ok, e, c) => channel = c);
            Host.Run(0.2f);
            Assert.Equal("pulllist", channel);
            Assert.Contains("pulllist", ParseInstallation.CurrentInstallation.Channels);

            long sent = -1;
            // One installation, this app's, is on the channel, so the push reports a count of 1.
            App.Parse.StartCoroutine(App.Parse.Impl.PushToChannelCoroutine("pulllist", "New arrivals", r => sent = (long)r["count"]));
            Host.Run(0.2f);
            Assert.Equal(1, sent);

            App.Parse.UnsubscribeFromChannel("pulllist", (ok, e, c) => { });
            Host.Run(0.2f);
            Assert.DoesNotContain("pulllist", ParseInstallation.CurrentInstallation.Channels);
        }
        finally {
            Environment.SetEnvironmentVariable("UNITY_PLATFORM", null);
        }
    }

    [Fact]
    public void CallsNoScreenMakesAnswerFromTheBackend()
    {
        DateTime today = DateTime.Today;
        // The coming Wednesday, today included: on a Friday (5), (3 - 5 + 7) % 7 = 5 days ahead;
        // on a Wednesday, 0.
        DateTime wednesday = today.AddDays(((int)DayOfWeek.Wednesday - (int)today.DayOfWeek + 7) % 7);
        // W1 is dated that Wednesday at UTC midnight and L1 forty days out; only W1 is expected as
        // a new release.
        Seed(Class("CustomerInfo", Customer(42, Later)),
             Class("DiamondItem", Item("W1", "IMAGE COMICS", "SAGA #1", "1", new DateTime(wednesday.Year, wednesday.Month, wednesday.Day, 0, 0, 0, DateTimeKind.Utc)), Item("L1", "IMAGE COMICS", "LATER", "1", Later)),
             Class("NorlariaContentItem", "{\"objectId\":\"n1\",\"title\":\"Store hours\"}"));
        StartApp();

        DiamondItem[] releases = null;
        App.Parse.GetNewReleasesDiamondItems(0, 10, (ok, e, items) => releases = items);
        NorlariaContentItem[] content = null;
        App.Parse.GetNorlariaContentItems((ok, e, items) => content = items);
        CustomerInfo byId = null;
        // Looks the customer up by the object id "c42", which the assertion below expects to be
        // customer 42.
        App.Parse.StartCoroutine(App.Parse.Impl.GetCustomerInfoByIdCoroutine("c42", r => byId = (CustomerInfo)r["customerInfo"]));
        Host.Run(0.2f);
        Assert.Equal("W1", releases.Single().DiamondNo);
        Assert.Equal("Store hours", content.Single().Title);
        Assert.Equal(42, byId.CustomerId);

        App.Parse.SyncCustomerInfo(42, (ok, e, info, items, pickups) => App.UserInfo.CustomerInfo = info);
        Host.Run(0.2f);
        bool valid = false;
        // This call and the push are issued before one shared run; the push to this user reaches
        // no device and reports 0.
        App.Parse.GetValidSubscriptionByUserId((ok, e, v) => valid = v);
        long pushed = -1;
        App.Parse.StartCoroutine(App.Parse.Impl.PushToUserCoroutine(App.UserInfo.User.Username, "Your order is in", r => pushed = (long)r["count"]));
        Host.Run(0.2f);
        Assert.True(valid);
        Assert.Equal(0, pushed);

        // A customer the backend doesn't have: the call fails and still answers.
        bool? found = null;
        // found starts as null, so Assert.False fails if the callback never runs instead of
        // passing on a default false.
        App.UserInfo.CustomerInfo = new CustomerInfo { ObjectId = "gone" };
        App.Parse.GetValidSubscriptionByUserId((ok, e, v) => found = ok);
        Host.Run(0.2f);
        Assert.False(found);
    }
}
