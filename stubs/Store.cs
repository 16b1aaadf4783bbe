// Stand-in for the platform store's billing plug-in (App Store / Google Play in-app purchases).
// No store can be reached here, so it answers unpaid: Purchase is declined, RestorePurchases calls
// back false and Receipts is empty. Only a test's own call to RecordPurchase adds a paid receipt;
// the Parse backend stand-in accepts only receipts issued here.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Store : MonoBehaviour
{
    public delegate void RestoreDelegate(bool result);

    public class Receipt
    {
        public string ProductId;
        public DateTime Expiry;
        public bool AutoRenew;
    }

    static readonly Dictionary<string, Receipt> issued = new Dictionary<string, Receipt>();
    readonly List<string> receipts = new List<string>();

    public IList<string> Receipts { get { return receipts; } }

    public void Purchase(string sku)
    {
        Debug.Log("Store: purchase of " + sku + " declined (no store here)");
    }

    public void RestorePurchases(RestoreDelegate callback)
    {
        callback(receipts.Count > 0);
    }

    /// <summary>For tests only: records a paid purchase and returns its receipt.</summary>
    public string RecordPurchase(string sku, DateTime expiry, bool autoRenew)
    {
        string receipt = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
        issued[receipt] = new Receipt { ProductId = sku, Expiry = expiry, AutoRenew = autoRenew };
        receipts.Add(receipt);
        return receipt;
    }

    /// <summary>The receipt's purchase when this store issued it, else null.</summary>
    public static Receipt Lookup(string receipt)
    {
        Receipt r;
        return receipt != null && issued.TryGetValue(receipt, out r) ? r : null;
    }
}
