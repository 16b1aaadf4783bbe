using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 3, 4 and 10-14: the pull list through the example's scene and typed commands.</summary>
public class PullListJobTests : AppTest
{
    static readonly DateTime Later = DateTime.Today.AddDays(40);
    const string Pointer = "{\"__type\":\"Pointer\",\"className\":\"";

    /// <summary>
    /// A new start of the app on this device (same folders) whose account is already on the backend:
    /// the device id's user with the app's default password, cached as the login, pointing at
    /// customer c42 (shop customer 42 when linked, 0 otherwise; subscription ending in 40 days or
    /// yesterday). The classes given are added to the database.
    /// </summary>
    void StartAs(bool subscribed, bool linked, params string[] classes)
    {
        Host.Reset();
        Parse.StandIn.ParseServer.Reload();
        ((Dictionary<Type, MonoBehaviour>)typeof(HardCoreSingleton).GetField("sSingleton", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        App.UserInfo = null;
        App.PullList = null;
        string password = (string)typeof(ParseBehaviour).GetField("DefaultPassword", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        string device = SystemInfo.deviceUniqueIdentifier;
        PlayerPrefs.SetString("CachedUserName", device);
        string user = "{\"objectId\":\"u1\",\"username\":\"" + device + "\",\"_hashed_password\":\"" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password)))
            + "\",\"customerInfo\":" + Pointer + "CustomerInfo\",\"objectId\":\"c42\"}}";
        string customer = "{\"objectId\":\"c42\",\"customerId\":" + (linked ? 42 : 0) + ",\"name\":\"Ann Reader\",\"verified\":true,\"subscriptionSku\":\"" + Scene.MonthlySku
            + "\",\"subscriptionEndDate\":" + Date(subscribed ? Later : DateTime.Today.AddDays(-1)) + "}";
        Seed(new[] { Class("_User", user), Class("CustomerInfo", customer) }.Concat(classes).ToArray());
        StartApp();
    }

    /// <summary>A catalogue item shipping in 40 days (objectId = diamondNo); a series when seriesCode is not "0".</summary>
    static string Comic(string no, string title, string publisher = "MARVEL COMICS", string category = "1", string series = "0")
    {
        return "{\"objectId\":\"" + no + "\",\"diamondNo\":\"" + no + "\",\"stockNo\":\"STK" + no.Substring(3) + "\",\"publisher\":\"" + publisher + "\",\"mainDesc\":\"" + title
            + "\",\"fullTitle\":\"" + title + "\",\"category\":\"" + category + "\",\"issueNo\":\"1\",\"variantDesc\":\"\",\"seriesCode\":\"" + series
            + "\",\"issueSeqNo\":\"" + (series == "0" ? "1" : "0") + "\",\"shipDate\":" + Date(Later) + "}";
    }

    /// <summary>A PullListItem or PickupItem of customer c42 for that catalogue item.</summary>
    static string Entry(string no, int quantity)
    {
        return "{\"user\":" + Pointer + "_User\",\"objectId\":\"u1\"},\"customerInfo\":" + Pointer + "CustomerInfo\",\"objectId\":\"c42\"},\"diamondItem\":" + Pointer
            + "DiamondItem\",\"objectId\":\"" + no + "\"},\"quantity\":" + quantity + ",\"recurring\":false}";
    }

    static bool Shown(string name) { return GameObject.Find(name) != null; }

    /// <summary>The shown rows (objects of that name), in screen order.</summary>
    static List<GameObject> Rows(string name) { return Host.AllObjects().Where(g => g.name == name && g.activeInHierarchy).ToList(); }

    /// <summary>The text of the row's child of that name.</summary>
    static string In(GameObject row, string child) { return row.GetComponentsInChildren<Text>().First(t => t.name == child).text; }

    /// <summary>The 1-based number of the shown row whose title is that, for "click NAME N".</summary>
    static int RowOf(string row, string titleName, string title) { return Rows(row).FindIndex(r => In(r, titleName) == title) + 1; }

    static GameObject BrowseRow(string title) { return Rows("BrowseItem(Clone)")[RowOf("BrowseItem(Clone)", "BrowseItemTitle", title) - 1]; }

    static GameObject OrderRow(string title) { return Rows("OrderItem(Clone)")[RowOf("OrderItem(Clone)", "OrderItemTitle", title) - 1]; }

    static bool CanAdd(string title)
    {
        GameObject row = BrowseRow(title);
        bool interactable = row.GetComponentsInChildren<Button>().First(b => b.name == "BrowseItemAddButton").interactable;
        Assert.Equal(interactable ? 1f : 0.25f, row.GetComponent<Image>().color.a);
        return interactable;
    }

    static void Add(string title, params string[] commands)
    {
        Do("click BrowseItemAddButton " + RowOf("BrowseItem(Clone)", "BrowseItemTitle", title));
        Do(commands);
    }

    [Fact]
    public void Explore()
    {
        StartAs(true, true, Class("DiamondItem", Comic("JAN250001", "X-MEN"), Comic("JAN250002", "SAGA", series: "77"), Comic("JAN250003", "BATMAN")));
        Do("click HeaderMenuButton", "click MenuPullList", "click PullListBrowseTabButton", "click BrowseFilterCloseButton");
        Add("X-MEN #1", "click AddSinglePlusButton", "click AddSingleAddButton");
        Add("SAGA #1", "click AddSeriesAllIssuesToggle", "click AddSeriesAddButton");
        Console.WriteLine(Host.Dump());
        Do("click PullListOrdersTabButton");
        Console.WriteLine(Host.Dump());
        Do("click OrderItemSaveButton " + RowOf("OrderItem(Clone)", "OrderItemTitle", "X-MEN #1"), "click SaveItemYesButton");
        Console.WriteLine(Host.Dump());
    }
}
