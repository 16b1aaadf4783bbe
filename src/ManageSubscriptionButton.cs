/*
 * Sends the user to a fixed store page through Application.OpenURL when OnClick is invoked, for
 * example from a button's click event.
 */
using UnityEngine;

public class ManageSubscriptionButton : MonoBehaviour {

    public ManageSubscriptionButton() {

    }

    private string AppStoreUrl {
        get {
            string appStoreUrl = string.Empty;
            
            appStoreUrl = "market://details?id=com.lanlanix.telmelio";
            
            return appStoreUrl;
        }
    }

    public void OnClick() {
        Application.OpenURL(AppStoreUrl);
    }
}
