/*
 * Builds the settings screen in code: a tabbed SettingsPanel under the canvas with a subscription
 * tab and a notifications tab. Each tab's component goes on the tab's own GameObject, and its
 * widgets are handed over through chained Set calls. The subscription tab holds the subscribed,
 * not-subscribed and sign-up widgets, plus an account-ready widget that starts off.
 * MakeSubscriptionToggle and MakeErrorWindow are reused with name prefixes. The sku and channel
 * constants carry the same strings to the toggles, the buy buttons and the notification toggle,
 * and the whole panel is switched off as the last step.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Settings screen: a panel with a subscription tab (subscribed / not subscribed / sign-up
/// widgets, log in, buy buttons) and a notifications tab (the pull-list push channel toggle).
/// </summary>
public static partial class Scene
{
    /// <summary>The store's subscription products (SubscriptionToggle skus and buy buttons).</summary>
    public const string MonthlySku = "subscription.monthly";
    public const string YearlySku = "subscription.yearly";

    /// <summary>The installation's push channel for pull-list news.</summary>
    public const string PullListChannel = "PullList";

    /// <summary>
    /// BuildSubscriptionTab copies these thirteen names into a new List for the dropdown, so the
    /// dropdown's list and this array are separate objects.
    /// </summary>
    static readonly string[] Provinces = {
        "Alberta", "British Columbia", "Manitoba", "New Brunswick", "Newfoundland and Labrador",
        "Northwest Territories", "Nova Scotia", "Nunavut", "Ontario", "Prince Edward Island",
        "Quebec", "Saskatchewan", "Yukon"
    };

    static partial void BuildSettings()
    {
        // The panel: a MoveablePanelWithTabs registered as "Settings" (RectTweenPosition comes with it).
        SettingsPanel settings = Kit.Make<SettingsPanel>("SettingsPanel", Canvas);
        // The Set calls chain on the settings panel. The background is a dark grey of 0.2 in each
        // channel.
        settings.Set("panelName", "Settings").Set("displayName", "Settings")
            .Set("backgroundColor", new Color(0.2f, 0.2f, 0.2f)).Set("colorLogo", Kit.Blank);

        PanelTab subscriptionTab = Kit.Make<PanelTab>("SettingsSubscriptionTab", settings.transform);
        PanelTab notificationsTab = Kit.Make<PanelTab>("SettingsNotificationsTab", settings.transform);
        // The notifications tab starts inactive. When the panel opens, ActivateTab would switch it
        // off anyway, because it is neither the tab being shown nor the current one.
        notificationsTab.gameObject.Off();
        // Subscription has index 0, so it opens first, and a switch to notifications (index 1)
        // slides that tab in from the right.
        settings.Set("tabs", new[] { subscriptionTab, notificationsTab }).Set("subscriptionTab", subscriptionTab);

        // The two tab buttons are children of the panel itself, not of either tab.
        Kit.Button("SettingsSubscriptionTabButton", settings.transform, () => settings.ActivateTab(subscriptionTab), "Subscription");
        Kit.Button("SettingsNotificationsTabButton", settings.transform, () => settings.ActivateTab(notificationsTab), "Notifications");

        BuildSubscriptionTab(subscriptionTab.transform);
        BuildNotificationsTab(notificationsTab.transform);

        // Not the default panel: UI.Awake switches it off; starting off keeps its widgets asleep until opened.
        settings.gameObject.Off();
    }

    static void BuildSubscriptionTab(Transform tab)
    {
        // The tab component sits on the tab's own GameObject.
        SettingsSubscriptionTab subTab = tab.gameObject.AddComponent<SettingsSubscriptionTab>();

        // Subscribed: the renew dates, manage subscription, go to the pull list.
        SettingsSubscribedWidget subscribed = Kit.Make<SettingsSubscribedWidget>("SubscribedWidget", tab);
        Kit.Label("SubscribedText", subscribed.transform, "You are subscribed.");
        // There is one toggle per plan, and each sku ties a toggle to the same product string the
        // buy buttons use.
        MakeSubscriptionToggle(subscribed.transform, "Monthly", MonthlySku);
        MakeSubscriptionToggle(subscribed.transform, "Yearly", YearlySku);
        // The button is made with no listener because ManageSubscriptionButton has to be added to
        // its GameObject before the component's OnClick can be bound.
        Button manageButton = Kit.Button("ManageSubscriptionButton", subscribed.transform, null, "Manage subscription");
        manageButton.onClick.AddListener(manageButton.gameObject.AddComponent<ManageSubscriptionButton>().OnClick);
        // This button and the account-ready one further down both call TryOpenPullList on the same
        // tab component.
        Kit.Button("SubscribedGoToPullListButton", subscribed.transform, subTab.TryOpenPullList, "Go to my pull list");

        // Not subscribed: buy buttons and the (hidden) log-in form for an existing account.
        SettingsNotSubscribedWidget notSubscribed = Kit.Make<SettingsNotSubscribedWidget>("NotSubscribedWidget", tab);
        Kit.Label("NotSubscribedText", notSubscribed.transform, "Subscribe to keep a pull list at the shop.");
        // Each buy button passes its sku constant to BuySubscription.
        Kit.Button("BuyMonthlyButton", notSubscribed.transform, () => notSubscribed.BuySubscription(MonthlySku), "Buy monthly subscription");
        Kit.Button("BuyYearlyButton", notSubscribed.transform, () => notSubscribed.BuySubscription(YearlySku), "Buy yearly subscription");
        SettingsNotSubscribedLogin login = Kit.Make<SettingsNotSubscribedLogin>("Login", notSubscribed.transform);
        // The log-in form is a child of the not-subscribed widget, so it can only show while that
        // widget is active; this button switches it on.
        Kit.Button("ShowLoginButton", notSubscribed.transform, () => login.SetActive(true), "Already subscribed? Log in");
        login.Set("emailInput", Kit.Input("LoginEmailInput", login.transform))
            .Set("passwordInput", Kit.Input("LoginPasswordInput", login.transform));
        Kit.Button("LoginButton", login.transform, login.LogIn, "Log In");
        Kit.Button("LoginResetPasswordButton", login.transform, login.RequestPasswordReset, "Forgot password?");
        notSubscribed.Set("loginPanel", login);

        // Sign-up (subscribed, no linked account): existing customer form, new customer form, its error window.
        SettingsSignUpWidget signUp = Kit.Make<SettingsSignUpWidget>("SignUpWidget", tab);
        SettingsSignUpQuestion question = Kit.Make<SettingsSignUpQuestion>("SignUpQuestion", signUp.transform);
        SettingsSignUpCreate create = Kit.Make<SettingsSignUpCreate>("SignUpCreate", signUp.transform);
        // The sign-up error window lives inside the sign-up widget and is separate from the tab's
        // own error window.
        ErrorWindow signUpError = MakeErrorWindow("SignUpError", signUp.transform);
        signUp.Set("questionWidget", question).Set("createPanel", create).Set("errorWindow", signUpError);

        Kit.Label("SignUpQuestionText", question.transform, "Already a customer of the shop? Link your Customer ID.");
        question.Set("emailInput", Kit.Input("SignUpQuestionEmailInput", question.transform))
            .Set("passwordInput", Kit.Input("SignUpQuestionPasswordInput", question.transform))
            .Set("confirmPasswordInput", Kit.Input("SignUpQuestionConfirmPasswordInput", question.transform))
            .Set("customerIdInput", Kit.Input("SignUpQuestionCustomerIdInput", question.transform));
        Kit.Button("SignUpQuestionSyncButton", question.transform, question.TrySync, "Link account");
        // The new-customer button hides the question form and then shows the create form. The Back
        // button further down reverses the swap.
        Kit.Button("SignUpQuestionNewCustomerButton", question.transform, () => { question.SetActive(false); create.SetActive(true); }, "I'm a new customer");

        Transform c = create.transform;
        FullscreenDropdownOptions province = Kit.Make<FullscreenDropdownOptions>("SignUpCreateProvinceDropdown", c);
        // The dropdown's m_title, m_options and m_text are filled directly. Its label starts on
        // "Ontario", one of the listed options.
        province.Set("m_title", "Province").Set("m_options", new List<string>(Provinces))
            .Set("m_text", Kit.Label("SignUpCreateProvinceText", province.transform, "Ontario"));
        // The postal code is split across two inputs and the phone number across three.
        create.Set("nameInput", Kit.Input("SignUpCreateNameInput", c))
            .Set("emailInput", Kit.Input("SignUpCreateEmailInput", c))
            .Set("passwordInput", Kit.Input("SignUpCreatePasswordInput", c))
            .Set("confirmPasswordInput", Kit.Input("SignUpCreateConfirmPasswordInput", c))
            .Set("addressInput", Kit.Input("SignUpCreateAddressInput", c))
            .Set("cityInput", Kit.Input("SignUpCreateCityInput", c))
            .Set("postalCodeInputLeft", Kit.Input("SignUpCreatePostalCodeLeftInput", c))
            .Set("postalCodeInputRight", Kit.Input("SignUpCreatePostalCodeRightInput", c))
            .Set("provinceDropdown", province)
            .Set("phoneInputLeft", Kit.Input("SignUpCreatePhoneLeftInput", c))
            .Set("phoneInputMiddle", Kit.Input("SignUpCreatePhoneMiddleInput", c))
            .Set("phoneInputRight", Kit.Input("SignUpCreatePhoneRightInput", c));
        Kit.Button("SignUpCreateButton", c, create.TryCreateAccount, "Create account");
        Kit.Button("SignUpCreateBackButton", c, () => { create.SetActive(false); question.SetActive(true); }, "Back");

        // Offered once a new customer's account is made.
        SettingsSubscribedWidget goToPullList = Kit.Make<SettingsSubscribedWidget>("GoToPullList", tab);
        Kit.Label("GoToPullListText", goToPullList.transform, "Your account is ready.");
        Kit.Button("GoToPullListButton", goToPullList.transform, subTab.TryOpenPullList, "Go to my pull list");
        goToPullList.gameObject.Off();
        create.Set("GoToPullList", goToPullList);

        // The tab's error window: a sibling of the not-subscribed widget, where the log-in form looks.
        subTab.Set("subscribedWidget", subscribed).Set("notSubscribedWidget", notSubscribed).Set("signUpWidget", signUp)
            .Set("errorWindow", MakeErrorWindow("SubscriptionError", tab)).Set("GoToPullList", goToPullList);
    }

    static void BuildNotificationsTab(Transform tab)
    {
        SettingsNotificationsTab notifications = tab.gameObject.AddComponent<SettingsNotificationsTab>();
        Kit.Label("PullListNotificationText", tab, "Pull list notifications");
        // NotificationToggle is added to the object Kit.Toggle made, and its channel is
        // PullListChannel.
        NotificationToggle toggle = Kit.Toggle("PullListNotificationToggle", tab).gameObject.AddComponent<NotificationToggle>();
        toggle.Set("channel", PullListChannel);
        // The notifications tab gets its own error window, NotificationsErrorWindow.
        notifications.Set("pullListToggle", toggle).Set("errorWindow", MakeErrorWindow("NotificationsError", tab));
    }

    /// <summary>A subscription toggle (display only) with its "Renews on" end-date widget.</summary>
    static void MakeSubscriptionToggle(Transform parent, string plan, string sku)
    {
        Toggle toggle = Kit.Toggle(plan + "SubscriptionToggle", parent);
        // With interactable set to false the user cannot flip the toggle; it only displays.
        toggle.interactable = false;
        Kit.Label(plan + "SubscriptionLabel", toggle.transform, plan + " subscription");
        // The end-date widget sits under the toggle and holds the end-date text that
        // SubscriptionToggle receives.
        GameObject endDate = Kit.Make(plan + "EndDate", toggle.transform);
        toggle.gameObject.AddComponent<SubscriptionToggle>().Set("toggle", toggle).Set("sku", sku)
            .Set("endDateWidget", endDate).Set("endDateText", Kit.Label(plan + "EndDateText", endDate.transform));
    }

    /// <summary>A closed ErrorWindow (NAMEWindow) with NAMETitle, NAMEMessage and NAMECloseButton.</summary>
    static ErrorWindow MakeErrorWindow(string name, Transform parent)
    {
        // For "SignUpError" this makes SignUpErrorWindow holding SignUpErrorTitle,
        // SignUpErrorMessage and SignUpErrorCloseButton.
        ErrorWindow window = Kit.Make<ErrorWindow>(name + "Window", parent);
        window.Set("titleText", Kit.Label(name + "Title", window.transform))
            .Set("messageText", Kit.Label(name + "Message", window.transform))
            .Set("closeButton", Kit.Button(name + "CloseButton", window.transform, null, "OK"));
        window.gameObject.Off();
        return window;
    }
}
