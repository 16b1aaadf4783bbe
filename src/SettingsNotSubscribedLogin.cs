/*
 * Logs in an existing account from the settings screen and restores its subscription. LogIn
 * validates the inputs, logs out any current user and logs in. OnRestore then restores store
 * purchases and sends every receipt for verification. OnSubscriptionVerified counts the replies.
 * The first valid receipt stores its expiry and product, updates the subscription on the server
 * and requests the pull list. OnReceivedPullList then reports the renewal date and updates the
 * subscription tab. If every reply arrives without a valid receipt, an error is shown and the
 * panel closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Parse;


public class SettingsNotSubscribedLogin : AbstractPanel 
{
    [SerializeField] private InputField emailInput = null;
	[SerializeField] private InputField passwordInput = null;

    /// <summary>
    /// True from the start of Restore until the first valid receipt arrives. Later valid receipts
    /// are then only logged.
    /// </summary>
    private bool verifyingSubscription = false;
    /// <summary>
    /// Number of receipts sent for verification, compared with responseCount to detect the last
    /// reply.
    /// </summary>
    private int verificationCount = 0;
    private int responseCount = 0;
    private DateTime cachedExpirationDate;
    private string cachedProductId;

	// Called by "Log In" button
	public void LogIn()
	{
		// Each failed check shows its own message and stops before any network call.
		if (!ValidateEmail())
		{
            var win = transform.parent.GetComponentInSiblings<ErrorWindow>(false);
            win.Activate("Error", "Please enter a valid\nemail address.");
            return;
		}
		if (!ValidatePassword())
		{
            var win = transform.parent.GetComponentInSiblings<ErrorWindow>(false);
            win.Activate("Error", "Please enter your password.");
			return;
		}

		TryLogIn();
	}

    // Called by a text button with an email input
	public void RequestPasswordReset()
	{
		if (!ValidateEmail())
		{
            var win = transform.parent.GetComponentInSiblings<ErrorWindow>(false);
            win.Activate("Error", "Please enter a valid email.");
			return;
		}

        App.UI.LoadingPanel.SetActive(true);
        App.Parse.RequestPasswordReset(emailInput.text, OnPasswordResetRequest);
	}

    private void OnPasswordResetRequest()
    {
        string message = "An email has been sent to\n";
        message += emailInput.text + "\n";
        message += "Please use the link provided in\n";
        message += "the email to reset your password.";

        var win = transform.parent.GetComponentInSiblings<ErrorWindow>(false);
        win.Activate("Email Sent", message);
        App.UI.LoadingPanel.SetActive(false);
    }

	private bool ValidateEmail()
	{
		string email = emailInput.text;

		// Check the bare minimums first

		if (email.Length < 5 || !email.Contains("@") || !email.Contains("."))
			return false;

		// Check for characters before the @
		
		int atIndex = email.IndexOf("@");
		// At least one character must come before the first @.
		string nameString = email.Substring(0, atIndex);

		if (nameString.Length < 1)
			return false;

		// Check for characters before the period

		string afterAtString = email.Substring(atIndex);

		// The remainder still begins with the @, so a length of 3 means at least two characters
		// after it.
		if (afterAtString.Length < 3 || !afterAtString.Contains("."))
			return false;

		// We alread know this first char is the @
		afterAtString = afterAtString.Substring(1);

		int periodIndex = afterAtString.IndexOf(".");
		string companyString = afterAtString.Substring(0, periodIndex);
		
		if (companyString.Length < 1)
			return false;

		// Finally check for characters after the period

		string afterPeriodString = afterAtString.Substring(periodIndex + 1);

		if (afterPeriodString.Length < 1)
			return false;

		return true;
	}

	private bool ValidatePassword()
	{
		return passwordInput.text.Length > 0;
	}

	private void TryLogIn()
	{
        App.UI.LoadingPanel.SetActive(true);

            // Any signed-in user is logged out first, so the login in OnLogOut starts from no
            // current user.
            if (ParseUser.CurrentUser == null)
            {
                OnLogOut();
            }
            else
            {
                App.Parse.LogOutUser(OnLogOut);
            }
    }

    void OnLogOut()
    {
        App.Parse.LogInUser(emailInput.text, passwordInput.text, OnNewUserLoggedIn);
    }

	
    void OnNewUserLoggedIn(bool success, ParseErrorResponse error, ParseUser user, CustomerInfo customerInfo)
	{
		if (success)
		{
            App.UserInfo = new ParseUserInfo(user, customerInfo);
            // The loading panel stays up through the restore and verification chain.
            App.Store.RestorePurchases(OnRestore);
		}
		else
		{
            ErrorWindow win = transform.parent.GetComponentInSiblings<ErrorWindow>(false);
            win.Activate("Error", error.ErrorMessage);
            App.UI.LoadingPanel.SetActive(false);
		}
	}

    void OnRestore(bool result)
    {
        Debug.Log("restore successful: " + result);

        if (result)
        {
            // iOS and Android both go on to verify receipts; any other platform gets an error.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Restore();
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                Restore();
            }
            else
            {
                var win = transform.parent.GetComponentInSiblings<ErrorWindow>(false);
                win.Activate("Error", "Restored on invalid platform.");
                App.UI.LoadingPanel.SetActive(false);
            }
        }
        else
        {
            var win = transform.parent.GetComponentInSiblings<ErrorWindow>(false);
            win.Activate("Error", "Unable to restore subscription.");
            App.UI.LoadingPanel.SetActive(false);
        }
    }

    void Restore()
    {
        verifyingSubscription = true;
        // Each receipt gets exactly one callback, counted in responseCount.
        verificationCount = App.Store.Receipts.Count;
        responseCount = 0;
        foreach (string receipt in App.Store.Receipts)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                App.Parse.VerifyAppleSubscription(receipt, OnSubscriptionVerified);
            }
            else
            {
                // On every platform other than iOS the Android check is used. OnRestore only lets
                // iOS and Android reach here.
                App.Parse.VerifyAndroidSubscription(receipt, OnSubscriptionVerified);
            }
        }
    }

    void OnSubscriptionVerified(bool success, ParseErrorResponse error, bool validSubscription, DateTime expirationDate, string productId)
    {
        if (success)
        {
            if (verifyingSubscription)
            {
                if (validSubscription)
                {
                    // Clearing the flag first means later valid replies are ignored and the
                    // no-subscription error cannot follow.
                    verifyingSubscription = false;
                    cachedExpirationDate = expirationDate;

                    // Add subscription end date to player info
                    App.UserInfo.CustomerInfo.SubscriptionEndDate = expirationDate;

                    // Add to cached variables to tell players somewhere
                    cachedProductId = productId;

                    Debug.Log("Received valid sub, expires: " + expirationDate);
                    App.Parse.UpdateSubscription(productId, expirationDate, OnSubscriptionUpdated);
                    // The success message and tab update wait for the pull-list reply, which reads
                    // the cached date and product.
                    App.Parse.GetPullList(OnReceivedPullList);
                }
                else
                {
                    Debug.Log("Subscription is not valid");
                }
            }
            else
            {
                Debug.Log("Received sub receipt after sub is verified");
            }
        }
        else
        {
            Debug.Log(error);
        }

        // Failed and invalid replies count too, so the check below still fires once every receipt
        // has answered.
        responseCount++;

        // With no valid receipt among all replies, the error is shown and the panel closes. The
        // loading panel is hidden in both cases.
        if (responseCount >= verificationCount)
        {
            if (verifyingSubscription)
            {
                var win = transform.parent.GetComponentInSiblings<ErrorWindow>(false);
                win.Activate("Error", "You do not have\nan active subscription.");
                SetActive(false);
            }

            App.UI.LoadingPanel.SetActive(false);
        }
    }

    void OnReceivedPullList(bool success, ParseErrorResponse error, PullListItem[] pullListItems, PickupItem[] pickupItems)
    {
        App.UI.LoadingPanel.SetActive(false);

        if (success)
        {
            SetActive(false);
            App.PullList = new PullList(pullListItems, pickupItems);
            ErrorWindow win = transform.parent.GetComponentInSiblings<ErrorWindow>(false);

            string msg = "Your subscription has been restored!\n";
            // The date shows day first. The tab below receives the same date converted to local
            // time.
            msg += "It will renew on " + cachedExpirationDate.ToString("dd/MM/yyyy") + "\n";

            win.Activate("Restore Complete", msg);
            SettingsSubscriptionTab subTab = gameObject.GetComponentInParent<SettingsSubscriptionTab>();
            subTab.UpdateSubscriptionToggles(cachedProductId, cachedExpirationDate.ToLocalTime());
            subTab.SetSubscribedAsActiveWidget();
        }
        else
        {
            ErrorWindow win = transform.parent.GetComponentInSiblings<ErrorWindow>(false);
            win.Activate("Error", error.ErrorMessage);
        }
    }

    void OnSubscriptionUpdated(bool success, ParseErrorResponse error, DateTime endDate, string sku)
    {
        if (success)
        {
            // The result is only logged; the login flow does not wait for it.
            Debug.Log("Updated subscription: " + success + ", " + endDate + ", " + sku);
        }
        else
        {
            Debug.Log("Updated subscription: " + success + ", " + error);
        }
    }
}
