/*
 * Links an existing customer ID to a new login. TrySync validates the email, the matching
 * passwords and a numeric ID, then calls App.Parse.CheckCustomerIdIsVerified. SyncCustomerInfo
 * runs only for a verified ID, and SetUsernameAndPassword comes after it. The sync step stores the
 * customer info, builds App.PullList and sets the pickup count on the MyPullList panel before the
 * credentials are set. Messages go through the parent SettingsSignUpWidget, and the loading panel
 * shown at the start is hidden wherever the chain stops.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Parse;

public class SettingsSignUpQuestion : AbstractPanel
{
    // Inspector
    [SerializeField]
    private InputField emailInput;
    [SerializeField]
    private InputField passwordInput;
    [SerializeField]
    private InputField confirmPasswordInput;
    [SerializeField]
    private InputField customerIdInput;

    /// <summary>
    /// Only the customer ID is cleared each time the panel is enabled; the email and password boxes
    /// keep their text.
    /// </summary>
    private void OnEnable()
    {
        customerIdInput.text = string.Empty;
    }

    public void TrySync()
    {
        string error = string.Empty;

        if (ValidateInput(out error)) {

            // This cannot throw: ValidateCustomerID already required all digits and a value that
            // int.TryParse accepts.
            int customerId = int.Parse(customerIdInput.text);

            // Display loading panel while processing
            App.UI.LoadingPanel.SetActive(true);
            App.Parse.CheckCustomerIdIsVerified(customerId, OnVerifyCheck);
        }
        else {
            GetComponentInParent<SettingsSignUpWidget>().ShowError("Error", error);
        }
    }

    private bool ValidateInput(out string error)
    {
        error = string.Empty;

        if (!ValidateEmail()) {
            error = "Email is invalid.";
            return false;
        }
        if (!ValidatePassword()) {
            error = "Passwords do not match.";
            return false;
        }
        if (!ValidateCustomerID()) {
            error = "Customer ID is not valid.";
            return false;
        }

        return true;
    }

    private bool ValidateEmail()
    {
        string email = emailInput.text;
        // Same rules as the email check in SettingsSignUpCreate: at least five characters, text
        // before the first @, and text on both sides of the first dot after it.
        if (email.Length < 5 || !email.Contains("@") || !email.Contains("."))
            return false;

        int atSymbolIndex = email.IndexOf("@");
        string preAtSymbol = email.Substring(0, atSymbolIndex);
        if (preAtSymbol.Length < 1)
            return false;

        string postAtSymbol = email.Substring(atSymbolIndex);
        if (postAtSymbol.Length < 3 || !postAtSymbol.Contains("."))
            return false;

        postAtSymbol = postAtSymbol.Substring(1);
        int periodSymbolIndex = postAtSymbol.IndexOf(".");
        string preDot = postAtSymbol.Substring(0, periodSymbolIndex);
        if (preDot.Length < 1)
            return false;

        string postDot = postAtSymbol.Substring(periodSymbolIndex + 1);
        if (postDot.Length < 1)
            return false;

        return true;
    }

    private bool ValidatePassword()
    {
        return (passwordInput.text == confirmPasswordInput.text) && (passwordInput.text.Length > 0) && (confirmPasswordInput.text.Length > 0);
    }

    private bool ValidateCustomerID()
    {
        string cid = customerIdInput.text;
        
        if (cid.Length == 0) 
            return false;

        // Every character must be a digit, so signs, spaces and separators are rejected before
        // parsing.
        for (int i = 0; i < cid.Length; ++i)
            if (!Char.IsDigit(cid[i]))
                return false;

        // Some CIDs starts with leading 0
        int id;
        // Leading zeros parse away, so "007" is accepted as 7; "000" parses to 0 and is refused,
        // and digit strings too long for an int fail TryParse.
        if (!int.TryParse(cid, out id) || id < 1)
            return false;

        return true;
    }

    private void OnVerifyCheck(bool success, ParseErrorResponse error, bool verified, int customerId)
    {
        if (success) {
            // An unverified ID ends the chain here with its own message instead of syncing.
            if (verified) {
                App.Parse.SyncCustomerInfo(customerId, OnSync);
            }
            else {
                App.UI.LoadingPanel.SetActive(false);
                GetComponentInParent<SettingsSignUpWidget>().ShowError("Unverified ID", "This ID has not yet been verified.\nPlease contact Harbor Street Books\nto verify your Customer ID.");
            }
        }
        else {
            App.UI.LoadingPanel.SetActive(false);
            // Only a missing ID gets a message; any other failure of the check is logged without
            // telling the user.
            if (error.ErrorCode == ParseException.ErrorCode.ObjectNotFound) {
                GetComponentInParent<SettingsSignUpWidget>().ShowError("Invalid ID", "That Customer ID does not exist.");
            }
            Debug.Log(error);
        }
    }

    private void OnSync(bool success, ParseErrorResponse error, CustomerInfo syncedInfo, PullListItem[] pullListItems, PickupItem[] pickupItems)
    {
        if (success) {

            // Pull list pickup pill
            PullListPickupPanel pullListPickupPanel = ((AbstractPanel)App.UI["MyPullList"]).GetComponentInChildren<PullListPickupPanel>(true);
            pullListPickupPanel.SetPickupCount(pickupItems.Length);

            // Create a local CustomerInfo on success
            App.UserInfo.CustomerInfo = syncedInfo;

            // Load the user's pull list
            App.PullList = new PullList(pullListItems, pickupItems);
            // Credentials come last because OnSetUsernameAndPassword reads both the customer info
            // and App.PullList to build its summary.
            App.Parse.SetUsernameAndPassword(emailInput.text, passwordInput.text, OnSetUsernameAndPassword);
        }
        else {
            App.UI.LoadingPanel.SetActive(false);
            // Errors are told apart by code and exact message text, so a server message with other
            // wording falls through to the log-only branch.
            if (error.ErrorCode == ParseException.ErrorCode.ObjectNotFound 
                        && error.ErrorMessage == "Existing customer cannot be found")
            {
                GetComponentInParent<SettingsSignUpWidget>().ShowError("Invalid ID", "That Customer ID does not exist.");
            }
            else if ((int)error.ErrorCode == 208 && error.ErrorMessage == "Customer ID is already linked") {
                GetComponentInParent<SettingsSignUpWidget>().ShowError("Invalid ID", "That Customer ID has already\nbeen linked to another account.");
            }
            else {
                Debug.LogError(error);
            }
        }
    }

    private void OnSetUsernameAndPassword(bool success, ParseErrorResponse error)
    {
        App.UI.LoadingPanel.SetActive(false);

        if (success) {
            // Built from the values stored in OnSync, for example "Successfully synced to Customer
            // ID 7.", followed by the name and both item counts.
            string message = "Successfully synced to Customer ID " + App.UserInfo.CustomerInfo.CustomerId + ".\n";
            message += "Name: " + App.UserInfo.CustomerInfo.Name + "\n";
            message += "Number of pull list items: " + App.PullList.PullListItems.Length + "\n";
                   message += "Number of pick up items: " + App.PullList.PickupItems.Length;

            SetActive(false);
            // The summary goes through the error window with OnErrorClicked as its callback, which
            // hides the parent.
            GetComponentInParent<SettingsSignUpWidget>().ShowError("Success!", message, OnErrorClicked);
        }
        else {
            // On failure this panel stays active, and the customer info and pull list set in
            // OnSync stay in place.
            GetComponentInParent<SettingsSignUpWidget>().ShowError("Error", error.ErrorMessage);
        }
    }

    private void OnErrorClicked()
    {
        transform.parent.gameObject.SetActive(false);
    }
}
