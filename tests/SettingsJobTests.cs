/*
 * Drives the Settings screen end to end through text commands against a seeded backend. It checks
 * which subscription widget each account state shows, the errors the log-in, password-reset and
 * sign-up forms report, how a linked or new customer is saved, how the pull-list notification
 * toggle follows its channel, and that store purchases are declined. Each test starts with Launch,
 * which quits the app, reloads the server, seeds this device's user and CustomerInfo and opens
 * Settings. Shown, Printed and SeeError then read widget state, console output and error windows.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Parse;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>Jobs 18-24: the Settings screen (subscription and notifications tabs) through the example's scene and commands.</summary>
public class SettingsJobTests : AppTest
{
    /// <summary>
    /// Forty days ahead at noon, so an end date built from it is still in the future, and its
    /// dd/MM/yyyy form is what the renew label must show.
    /// </summary>
    static readonly DateTime Later = DateTime.Today.AddDays(40).AddHours(12);
    /// <summary>
    /// Opening of a Parse pointer object; callers append the class name, then the objectId and the
    /// closing brace themselves.
    /// </summary>
    const string Pointer = "{\"__type\":\"Pointer\",\"className\":\"";

    /// <summary>
    /// Upper-case hex SHA-256 of the password's UTF-8 bytes, written into the seeded user's
    /// _hashed_password field.
    /// </summary>
    static string Hash(string password) { return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password))); }

    static string User(string id, string username, string password, string customerInfoId)
    {
        return "{\"objectId\":\"" + id + "\",\"username\":\"" + username + "\",\"email\":\"" + (username.Contains("@") ? username : username + "@shop.example")
            + "\",\"_hashed_password\":\"" + Hash(password) + "\",\"customerInfo\":" + Pointer + "CustomerInfo\",\"objectId\":\"" + customerInfoId + "\"}}";
    }

    /// <summary>
    /// A (re)launch of the app on this device whose account is already on the backend: the device
    /// id's user (app's default password, cached as the login) with CustomerInfo "dev" (customer
    /// number, store sku and subscription end given; no end = never subscribed). Other objects given
    /// (JSON) are added to their classes: "_User" and "CustomerInfo" lists first.
    /// </summary>
    void Launch(DateTime? end, int customerId = 0, string sku = Scene.MonthlySku, string users = "", string customers = "")
    {
        // Quitting and reloading before seeding lets one test call Launch several times, as Job18
        // and Job23 do, with each account state starting from a fresh app and server.
        Quit();
        Parse.StandIn.ParseServer.Reload();
        // The private static DefaultPassword of ParseBehaviour is read by reflection (null target,
        // since it is static), so the seeded device user's hash matches what the app logs in with.
        string password = (string)typeof(ParseBehaviour).GetField("DefaultPassword", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        string device = SystemInfo.deviceUniqueIdentifier;
        // Caches the device id as the last login, so the app starts as the seeded device user.
        PlayerPrefs.SetString("CachedUserName", device);
        // customerId is always written, and 0 is the unlinked case: Job18 shows the sign-up widget
        // with 0 but not with 42. A null sku or end leaves that field out. Launch(Later, 42) gives
        // objectId "dev", customerId 42, the monthly sku and an end date.
        string info = "{\"objectId\":\"dev\",\"customerId\":" + customerId + (sku == null ? "" : ",\"subscriptionSku\":\"" + sku + "\"")
            + (end == null ? "" : ",\"subscriptionEndDate\":" + Date(end.Value)) + "}";
        // users and customers are appended straight after the first object, so callers start each
        // non-empty list with a comma.
        Seed(Class("_User", User("u1", device, password, "dev") + users), Class("CustomerInfo", info + customers));
        StartApp();
        Do("click HeaderSettingsButton");
        // Every test therefore begins on the Settings screen.
        Assert.True(App.UI.SettingsIsActive);
    }

    /// <summary>
    /// Unity's GameObject.Find returns only active objects, so this reports whether the named
    /// object is showing.
    /// </summary>
    static bool Shown(string name) { return GameObject.Find(name) != null; }

    /// <summary>What the app printed on the console while the commands ran.</summary>
    static string Printed(params string[] commands)
    {
        // Console.Out is swapped for a StringWriter. The finally restores it even if a command
        // throws, so later output still reaches the real console.
        TextWriter console = Console.Out;
        var captured = new StringWriter();
        Console.SetOut(captured);
        try { Do(commands); }
        finally { Console.SetOut(console); }
        return captured.ToString();
    }

    /// <summary>The error window NAME shows that title and message; its OK closes it.</summary>
    static void SeeError(string window, string title, string message)
    {
        // Host.Dump() is the failure message, showing the scene when the window is missing. The
        // title must match exactly, but the message need only contain the text. Closing it and
        // checking it is gone keeps it from covering the next step.
        Assert.True(Shown(window + "Window"), Host.Dump());
        Assert.Equal(title, Text(window + "Title"));
        Assert.Contains(message, Text(window + "Message"));
        Do("click " + window + "CloseButton");
        Assert.False(Shown(window + "Window"));
    }

    [Fact]
    public void Job18_SubscriptionTabShowsTheWidgetOfTheAccountState()
    {
        // Never subscribed: the buy buttons, log-in form closed.
        Launch(null, sku: null);
        Assert.True(Shown("NotSubscribedWidget"));
        Assert.True(Shown("BuyMonthlyButton"));
        Assert.False(Shown("LoginEmailInput"));
        Assert.False(Shown("SubscribedWidget"));
        Assert.False(Shown("SignUpWidget"));

        // Subscribed but not linked: the sign-up widget too, and "go to pull list" does nothing yet (mistake).
        Launch(Later);
        Assert.True(Shown("SubscribedWidget"));
        Assert.True(Shown("SignUpQuestion"));
        Assert.False(Shown("NotSubscribedWidget"));
        Do("click SubscribedGoToPullListButton");
        // Not linked yet, so the button leaves Settings open.
        Assert.True(App.UI.SettingsIsActive);

        // Subscribed and linked: renew date on the toggle, manage opens the store, go to the pull list.
        Launch(Later, 42);
        Assert.False(Shown("SignUpWidget"));
        Assert.True(Find<UnityEngine.UI.Toggle>("MonthlySubscriptionToggle").isOn);
        // The seeded sku is the monthly one, so the yearly toggle is off, its end date hidden and,
        // below, not interactable.
        Assert.False(Find<UnityEngine.UI.Toggle>("YearlySubscriptionToggle").isOn || Shown("YearlyEndDate"));
        Assert.False(Find<UnityEngine.UI.Toggle>("YearlySubscriptionToggle").interactable);
        Assert.Equal("Renews on:\n" + Later.ToString("dd/MM/yyyy"), Text("MonthlyEndDateText"));
        // The store page is seen only as the OpenURL line the app prints.
        Assert.Contains("OpenURL: market://details?id=", Printed("click ManageSubscriptionButton"));
        Do("click SubscribedGoToPullListButton");
        Assert.Equal("MyPullList", App.UI.CurrentPanel);
        Assert.False(App.UI.SettingsIsActive);
    }

    [Fact]
    public void Job19_LogInChecksTheFormThenTheServerThenRestoresFromTheStore()
    {
        // The second user ann shares CustomerInfo "dev" with the device user, so a successful
        // log-in still finds no subscription.
        Launch(null, users: "," + User("u2", "ann@shop.example", "secret", "dev"));
        // Checks run in order: empty email, then missing password, then the server's rejection,
        // then success. Each step fills only what the previous error asked for.
        Do("click ShowLoginButton", "click LoginButton");
        SeeError("SubscriptionError", "Error", "Please enter a valid\nemail address.");

        Do("type LoginEmailInput ann@shop.example", "click LoginButton");
        SeeError("SubscriptionError", "Error", "Please enter your password.");

        Do("type LoginPasswordInput wrong", "click LoginButton");
        SeeError("SubscriptionError", "Error", "Invalid username/password.");
        // The loading panel must be gone after a failed server call as well as after success.
        Assert.False(App.UI.LoadingPanelIsActive);

        Do("type LoginPasswordInput secret", "click LoginButton");
        Assert.Equal("ann@shop.example", App.UserInfo.User.Username);
        // The log-in itself succeeded; only the store restore fails, so the not-subscribed widget
        // stays.
        SeeError("SubscriptionError", "Error", "Unable to restore subscription.");
        Assert.False(App.UI.LoadingPanelIsActive);
        Assert.True(Shown("NotSubscribedWidget"));
    }

    [Fact]
    public void Job20_PasswordResetMailsTheAccountsAddress()
    {
        Launch(null, users: "," + User("u2", "ann@shop.example", "secret", "dev"));
        Do("click ShowLoginButton", "click LoginResetPasswordButton");
        SeeError("SubscriptionError", "Error", "Please enter a valid email.");

        Do("type LoginEmailInput ann@shop.example");
        // The reset mail is observed through the console line the server prints, then the "Email
        // Sent" window names the address.
        Assert.Contains("Parse: password reset mail sent to ann@shop.example", Printed("click LoginResetPasswordButton"));
        SeeError("SubscriptionError", "Email Sent", "ann@shop.example");
        Assert.False(App.UI.LoadingPanelIsActive);
    }

    [Fact]
    public void Job21_ExistingCustomerLinksAVerifiedUnlinkedCustomerId()
    {
        // Customer 42 is free, c7 (id 7) is unverified and 99 is absent. u2 points at c50, and the
        // test expects customer 50 to count as linked to another account.
        Launch(Later, users: "," + User("u2", "other", "pw", "c50"),
            customers: "," + Customer(42, Later) + "," + Customer(50, Later) + ",{\"objectId\":\"c7\",\"customerId\":7,\"verified\":false}");
        Assert.True(Shown("SignUpQuestion"));
        Do("click SignUpQuestionSyncButton");
        SeeError("SignUpError", "Error", "Email is invalid.");

        Do("type SignUpQuestionEmailInput ann@shop.example", "type SignUpQuestionPasswordInput secret",
           "type SignUpQuestionConfirmPasswordInput secret", "type SignUpQuestionCustomerIdInput 99", "click SignUpQuestionSyncButton");
        SeeError("SignUpError", "Invalid ID", "That Customer ID does not exist.");
        Do("type SignUpQuestionCustomerIdInput 7", "click SignUpQuestionSyncButton");
        SeeError("SignUpError", "Unverified ID", "has not yet been verified");
        Do("type SignUpQuestionCustomerIdInput 50", "click SignUpQuestionSyncButton");
        SeeError("SignUpError", "Invalid ID", "That Customer ID has already\nbeen linked to another account.");
        Assert.False(App.UI.LoadingPanelIsActive);

        Do("type SignUpQuestionCustomerIdInput 42", "click SignUpQuestionSyncButton");
        // Read before SeeError closes the window, because the success message holds both the sync
        // line and the name.
        Assert.Contains("Successfully synced to Customer ID 42.", Text("SignUpErrorMessage"));
        SeeError("SignUpError", "Success!", "Name: Ann Reader");
        Assert.False(Shown("SignUpWidget"));
        Assert.Equal(42, App.UserInfo.CustomerInfo.CustomerId);
        Assert.True(App.UserInfo.HasLinkedAccount);
        Assert.Equal("ann@shop.example", App.UserInfo.User.Username);
        Assert.False(App.UI.LoadingPanelIsActive);

        // The new username and password log in on the server.
        bool loggedIn = false;
        // Logs in straight through App.Parse with the new credentials. Host.Run(0.2f) lets the
        // callback run before the assertion.
        App.Parse.LogInUser("ann@shop.example", "secret", (ok, e, u, c) => loggedIn = ok && c.CustomerId == 42);
        Host.Run(0.2f);
        Assert.True(loggedIn);
    }

    [Fact]
    public void Job22_NewCustomerSavesTheFormAndIsOfferedThePullList()
    {
        // With customer 42 seeded, the new customer is expected to get 43.
        Launch(Later, customers: "," + Customer(42, Later));
        Do("click SignUpQuestionNewCustomerButton");
        Assert.True(Shown("SignUpCreate"));
        // The province picker starts on Ontario.
        Assert.Equal("Ontario", Text("SignUpCreateProvinceText"));
        Do("click SignUpCreateButton");
        SeeError("SignUpError", "Error", "Name is invalid.");

        Do("type SignUpCreateNameInput Bob Reader", "type SignUpCreateEmailInput bob@shop.example", "type SignUpCreatePasswordInput pw1",
           "type SignUpCreateConfirmPasswordInput pw1", "type SignUpCreateAddressInput 1 Main St", "type SignUpCreateCityInput Toronto",
           "type SignUpCreatePostalCodeLeftInput 4R2", "type SignUpCreatePostalCodeRightInput X1Y",
           "type SignUpCreatePhoneLeftInput 555", "type SignUpCreatePhoneMiddleInput 123", "type SignUpCreatePhoneRightInput 4567",
           "click SignUpCreateButton");
        // "4R2 X1Y" is rejected, and the ID stays 0, so nothing was saved for the failed form.
        SeeError("SignUpError", "Error", "Postal Code is invalid.");
        Assert.Equal(0, App.UserInfo.CustomerInfo.CustomerId);

        Do("type SignUpCreatePostalCodeLeftInput M5V", "type SignUpCreatePostalCodeRightInput 2T6", "click SignUpCreateButton");
        Assert.False(App.UI.LoadingPanelIsActive);
        Assert.False(Shown("SignUpWidget"));
        Assert.True(Shown("GoToPullListButton"));
        CustomerInfo info = App.UserInfo.CustomerInfo;
        Assert.Equal(43, info.CustomerId);
        // The two postal-code halves are joined with a space, and the three phone parts become
        // "(555) 123-4567".
        Assert.Equal(new[] { "Bob Reader", "1 Main St", "Toronto", "M5V 2T6", "Ontario", "(555) 123-4567" },
            new[] { info.Name, info.Address, info.City, info.PostalCode, info.Province, info.Phone });
        Assert.Equal("bob@shop.example", App.UserInfo.User.Username);
        // The db.json file under Dir must hold the new postal code and username, so the sign-up
        // reached storage on disk.
        string db = File.ReadAllText(Path.Combine(Dir, "db.json"));
        Assert.Contains("\"M5V 2T6\"", db);
        Assert.Contains("\"bob@shop.example\"", db);

        Do("click GoToPullListButton");
        Assert.Equal("MyPullList", App.UI.CurrentPanel);
    }

    [Fact]
    public void Job23_PullListNotificationsFollowTheChannelOnAPhoneWithASubscription()
    {
        // Not on a phone: locked even with a subscription.
        Launch(Later, 42);
        Do("click SettingsNotificationsTabButton");
        // UNITY_PLATFORM is unset here, so even a subscribed account cannot use the toggle.
        Assert.False(Find<UnityEngine.UI.Toggle>("PullListNotificationToggle").interactable);

        // Setting UNITY_PLATFORM to Android makes the next launches run as on a phone. The finally
        // clears it so other tests run off-phone.
        Environment.SetEnvironmentVariable("UNITY_PLATFORM", "Android");
        try {
            // On a phone, not subscribed: locked and off.
            Launch(null, sku: null);
            Do("click SettingsNotificationsTabButton");
            var toggle = Find<UnityEngine.UI.Toggle>("PullListNotificationToggle");
            Assert.False(toggle.interactable);
            Assert.False(toggle.isOn);

            // Subscribed: on subscribes the installation to the channel, off unsubscribes it.
            Launch(Later, 42);
            Do("click SettingsNotificationsTabButton");
            toggle = Find<UnityEngine.UI.Toggle>("PullListNotificationToggle");
            Assert.True(toggle.interactable);
            Do("click PullListNotificationToggle");
            Assert.True(toggle.isOn);
            // The installation's channels are checked after each click, so on must add the channel
            // and off must remove it.
            Assert.Contains(Scene.PullListChannel, ParseInstallation.CurrentInstallation.Channels);
            Do("click PullListNotificationToggle");
            Assert.False(toggle.isOn);
            Assert.DoesNotContain(Scene.PullListChannel, ParseInstallation.CurrentInstallation.Channels);

            // Mistake: switching on while offline fails, shows an error and puts the toggle back.
            Do("network off", "click PullListNotificationToggle");
            // A failed subscribe puts the toggle back off and leaves it usable for a retry.
            Assert.False(toggle.isOn);
            Assert.True(toggle.interactable);
            SeeError("NotificationsError", "Error", "Unable to subscribe to channel");
            // The network is turned back on before the platform variable is cleared.
            Do("network on");
        }
        finally {
            Environment.SetEnvironmentVariable("UNITY_PLATFORM", null);
        }
    }

    [Fact]
    public void Job24_BuyingASubscriptionIsDeclinedByTheStore()
    {
        Launch(null, sku: null);
        // Each buy button prints its own declined line naming its sku. Afterwards the account is
        // still unsubscribed.
        Assert.Contains("Store: purchase of " + Scene.MonthlySku + " declined", Printed("click BuyMonthlyButton"));
        Assert.Contains("Store: purchase of " + Scene.YearlySku + " declined", Printed("click BuyYearlyButton"));
        Assert.True(Shown("NotSubscribedWidget"));
        Assert.False(Shown("SubscribedWidget"));
        Assert.False(App.UserInfo.HasActiveSubscription);
    }
}
