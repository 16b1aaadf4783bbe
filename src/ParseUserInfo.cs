/*
 * Holds the signed-in Parse user with that user's customer record, and derives account and
 * subscription flags from the record.
 */
using System;
using Parse;

public class ParseUserInfo
{
    private ParseUser user;
    public ParseUser User
    {
        get { return user; }
        set { user = value; }
    }

    private CustomerInfo customerInfo;
    public CustomerInfo CustomerInfo
    {
        get { return customerInfo; }
        set { customerInfo = value; }
    }

    /// <summary>
    /// CustomerId 0 means no customer; every flag here dereferences the customer record, so it must
    /// be non-null.
    /// </summary>
    public bool HasValidCustomerInfo
    {
        get { return (CustomerInfo.CustomerId != 0); }
    }

    public bool HasActiveSubscription
    {
        // Compared with the current UTC time, so an end date equal to now counts as expired.
        get { return (customerInfo.SubscriptionEndDate > DateTime.UtcNow); }
    }

    public bool HasLinkedAccount
    {
        get
        {
            return
                !(string.IsNullOrEmpty(CustomerInfo.SubscriptionSku)) &&
                (CustomerInfo.CustomerId != 0);
        }
    }

    public ParseUserInfo(ParseUser user, CustomerInfo customerInfo)
    {
        this.user = user;
        this.customerInfo = customerInfo;
    }
}
