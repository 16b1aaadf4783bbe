/*
 * Sign-up form that creates a new customer account. TryCreateAccount validates the fields, copies
 * them into the customer info and calls App.Parse.UpdateCustomerInfo. On success,
 * OnCustomerInfoSaved stores the returned info and sets the email and password as the login,
 * ending in OnSetUsernameAndPassword. The loading panel stays up across both calls and is hidden
 * wherever the chain stops. The email is used only as the username and is not put into the
 * customer info.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Parse;

public class SettingsSignUpCreate : AbstractPanel
{
    // Inspector
    [SerializeField]
    private InputField nameInput;
    [SerializeField]
    private InputField emailInput;
    [SerializeField]
    private InputField passwordInput;
    [SerializeField]
    private InputField confirmPasswordInput;
    [SerializeField]
    private InputField addressInput;
    [SerializeField]
    private InputField cityInput;
    [SerializeField]
    private InputField postalCodeInputLeft;
    [SerializeField]
    private InputField postalCodeInputRight;
    [SerializeField]
    private FullscreenDropdownOptions provinceDropdown;
    [SerializeField]
    private InputField phoneInputLeft;
    [SerializeField]
    private InputField phoneInputMiddle;
    [SerializeField]
    private InputField phoneInputRight;
    [SerializeField]
    private AbstractPanel GoToPullList;

    // Private
    private string PostalCodeInput { get { return postalCodeInputLeft.text + " " + postalCodeInputRight.text; } }
    /// <summary>
    /// Joins the three phone boxes 555, 123 and 4567 as "(555) 123-4567"; the postal code above is
    /// joined with one space, as "K1A 0B1".
    /// </summary>
    private string PhoneInput { get { return "(" + phoneInputLeft.text + ") " + phoneInputMiddle.text + "-" + phoneInputRight.text; } }

    public void TryCreateAccount()
    {
        string error = string.Empty;

        // Validation stops at the first failing field, and only that field's message is shown.
        if (ValidateInput(out error)) {

            // The form values overwrite name, address, city, postal code, province and phone on
            // the info taken from App.UserInfo; OnCustomerInfoSaved later replaces it with the
            // info the server returns.
            CustomerInfo info = App.UserInfo.CustomerInfo;
            info.Name = nameInput.text;
            info.Address = addressInput.text;
            info.City = cityInput.text;
            info.PostalCode = PostalCodeInput;
            info.Province = provinceDropdown.value;
            info.Phone = PhoneInput;

            // Display loading panel while processing
            App.UI.LoadingPanel.SetActive(true);
            App.Parse.UpdateCustomerInfo(info, OnCustomerInfoSaved);
        }
        else {
            // On invalid input no server call is made; the message goes to the first ErrorWindow
            // found among this panel's siblings.
            this.GetComponentInSiblings<ErrorWindow>(false).Activate("Error", error);
            Debug.LogWarning("Invalid input");
        }
    }

    private bool ValidateInput(out string error)
    {
        error = string.Empty;

        // The order of checks decides which message is shown when several fields are wrong: name,
        // email, passwords, address, city, postal code, phone.
        if (!ValidateName()) {
            error = "Name is invalid.";
            return false;
        }
        if (!ValidateEmail()) {
            error = "Email is invalid.";
            return false;
        }
        if (!ValidatePassword()) {
            error = "Passwords do not match.";
            return false;
        }
        if (!ValidateAddress()) {
            error = "Address is invalid.";
            return false;
        }
        if (!ValidateCity()) {
            error = "City is invalid.";
            return false;
        }
        if (!ValidatePostalCode()) {
            error = "Postal Code is invalid.";
            return false;
        }
        if (!ValidatePhone()) {
            error = "Phone Number is invalid.";
            return false;
        }

        return true;
    }

    private bool ValidateName()
    {
        return !string.IsNullOrEmpty(nameInput.text);
    }

    private bool ValidateEmail()
    {
        string email = emailInput.text;
        if (email.Length < 5 || !email.Contains("@") || !email.Contains("."))
            return false;

        // Only the first @ splits the text; a second @ stays inside the part after it.
        int atSymbolIndex = email.IndexOf("@");
        string preAtSymbol = email.Substring(0, atSymbolIndex);
        if (preAtSymbol.Length < 1)
            return false;

        // This tail still starts with the @, so a length of 3 means two characters after it, and
        // the dot must come after the @; "a.b@c" fails here.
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
        // An empty pair would compare equal, so both lengths must also be above zero; an empty
        // pair still gets the mismatch message.
        return (passwordInput.text == confirmPasswordInput.text) && (passwordInput.text.Length > 0) && (confirmPasswordInput.text.Length > 0);
    }

    private bool ValidateAddress()
    {
        return (addressInput.text.Length > 0);
    }

    private bool ValidateCity()
    {
        return (cityInput.text.Length > 0);
    }

    private bool ValidatePostalCode()
    {
        string l = postalCodeInputLeft.text;
        string r = postalCodeInputRight.text;
        // Needs letter, digit, letter and then digit, letter, digit, as K1A and 0B1; case is not
        // checked. Any other box length fails before characters are read, which keeps the indexing
        // in range.
        if (l.Length == 3 && r.Length == 3) 
            return Char.IsLetter(l[0]) && Char.IsDigit(l[1]) && Char.IsLetter(l[2]) && Char.IsDigit(r[0]) && Char.IsLetter(r[1]) && Char.IsDigit(r[2]);
        else return false;
    }

    private bool ValidatePhone()
    {
        string l = phoneInputLeft.text;
        string m = phoneInputMiddle.text;
        string r = phoneInputRight.text;
        // The boxes must hold exactly 3, 3 and 4 characters, all digits; the length test runs
        // first, so indexing stays in range.
        if (l.Length == 3 && m.Length == 3 && r.Length == 4)
            return Char.IsDigit(l[0]) && Char.IsDigit(l[1]) && Char.IsDigit(l[2]) && Char.IsDigit(m[0]) && Char.IsDigit(m[1]) && Char.IsDigit(m[2]) && Char.IsDigit(r[0]) && Char.IsDigit(r[1]) && Char.IsDigit(r[2]) && Char.IsDigit(r[3]);
        else return false;
    }

    private void OnCustomerInfoSaved(bool success, ParseErrorResponse error, CustomerInfo savedInfo)
    {
        if (success) {
            // Create a local CustomerInfo on success
            App.UserInfo.CustomerInfo = savedInfo;
            // Credentials are set only after the customer record saved, using the email and
            // password still in the form.
            App.Parse.SetUsernameAndPassword(emailInput.text, passwordInput.text, OnSetUsernameAndPassword);
        }
        else {
            // A failed save is only logged; the form stays open with its values.
            App.UI.LoadingPanel.SetActive(false);
            Debug.LogError(error);
        }
    }

    private void OnSetUsernameAndPassword(bool success, ParseErrorResponse error)
    {
        App.UI.LoadingPanel.SetActive(false);

        // On success the parent GameObject is hidden too, then GoToPullList is shown; on failure
        // the form stays visible and the error is only logged.
        if (success) {
            SetActive(false);
            transform.parent.gameObject.SetActive(false);
            GoToPullList.SetActive(true);
        }
        else {
            Debug.LogError(error);
        }
    }
}
