// Stand-in for the Parse server's cloud code: every function the app calls through
// ParseCloud.CallFunctionAsync, each working on the server stand-in's database. Parameters are the
// ones ParseImplementation sends; answers carry the keys ParseBehaviour reads (plus success = true);
// errors are CloudErrors that reach the client as ScriptFailed with {"code":N,"message":"..."}.
// Push sending and store receipt checks stand in for services that can't be had: pushes are
// recorded in the _Push class and counted, and only receipts the Store stand-in issued are valid.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace Parse.StandIn
{
    public static partial class ParseServer
    {
        static readonly Dictionary<string, Func<JsonObject, JsonObject>> Functions = new Dictionary<string, Func<JsonObject, JsonObject>>
        {
            { "CreateUser", CreateUser },
            { "Login", Login },
            { "SetUsernamePassword", SetUsernamePassword },
            { "CheckCustomerIdIsVerified", CheckCustomerIdIsVerified },
            { "SyncCustomerInfo", SyncCustomerInfo },
            { "UpdateCustomerInfo", UpdateCustomerInfo },
            { "GetCustomerInfoByName", p => new JsonObject { ["customerInfo"] = Full("CustomerInfo", Customer(c => Str(c["name"]) == Str(p["name"]))) } },
            { "GetCustomerInfoById", p => new JsonObject { ["customerInfo"] = Full("CustomerInfo", Customer(c => Id(c) == Str(p["id"]))) } },
            { "UpdateSubscription", UpdateSubscription },
            { "GetValidSubscriptionByUserId", p => new JsonObject { ["validSubscription"] = HasSubscription(Fetch("CustomerInfo", p["customerInfoId"])) } },
            { "AssignUserToInstallation", AssignUserToInstallation },
            { "SubscribeToChannel", p => Channel(p, true) },
            { "UnsubscribeFromChannel", p => Channel(p, false) },
            { "PushToChannel", p => Push(p, All("_Installation").Where(i => Channels(i).Any(c => Str(c) == Str(p["channel"])))) },
            { "PushToUser", p => Push(p, InstallationsOf(UserNamed(Str(p["username"])))) },
            { "GetPullList", p => PullListOf(Ref(Fetch("_User", p["userId"])["customerInfo"])) },
            { "SavePullList", SavePullList },
            { "VerifyAppleSubscription", p => VerifyReceipt(Str(p["base64EncodedReceipt"]), "appleResponse", 21003) },
            { "VerifyAndroidSubscription", p => VerifyReceipt(Str(p["receipt"]), "googleResponse", 1) },
            { "GetUpcomingDiamondItemsInCategories", p => Page(p, "DiamondItem", Upcoming(p, InCategories(p))) },
            { "GetUpcomingDiamondItemsByPublisher", p => Page(p, "DiamondItem", Upcoming(p, ByPublisher(p))) },
            { "GetUpcomingDiamondItemsNonPremiere", p => Page(p, "DiamondItem", Upcoming(p, NonPremiere())) },
            { "GetDiamondItemCountForCategories", p => Count(Upcoming(p, InCategories(p))) },
            { "GetDiamondItemCountForPremierePublisher", p => Count(Upcoming(p, ByPublisher(p))) },
            { "GetDiamondItemCountForNonPremierePublishers", p => Count(Upcoming(p, NonPremiere())) },
            { "GetNewReleasesDiamondItems", p => Page(p, "DiamondItem", Catalogue(p, (ship, from) => ship == from, d => true)) },
            { "GetNorlariaContentItems", p => new JsonObject { ["results"] = Array(All("NorlariaContentItem").Select(i => Full("NorlariaContentItem", i))) } },
            { "GetChecklistCount", p => Count(Checklist(p, true)) },
            { "GetAllChecklistCount", p => Count(Checklist(p, false)) },
            { "GetChecklistItems", p => Page(p, "ChecklistItem", Checklist(p, true).OrderBy(i => i, Comparer<JsonObject>.Create(CompareChecklist))) },
            { "GetAllChecklistItems", p => Page(p, "ChecklistItem", Checklist(p, false).OrderBy(i => i, Comparer<JsonObject>.Create(CompareAllChecklist))) },
            { "SaveChecklistItem", SaveChecklistItem },
            { "DeleteChecklistItem", p => { Remove("ChecklistItem", Fetch("ChecklistItem", p["itemId"])); Save(); return new JsonObject(); } },
            { "ConvertChecklistItem", p => { Fetch("ChecklistItem", p["itemId"])["owned"] = true; Save(); return new JsonObject(); } },
            { "EditChecklistItem", p => { Copy(p, Fetch("ChecklistItem", p["itemId"]), "title", "year", "condition", "issue"); Save(); return new JsonObject(); } },
        };

        static void Copy(JsonObject from, JsonObject to, params string[] keys)
        {
            foreach (string key in keys) {
                to[key] = from[key] == null ? null : from[key].DeepClone();
            }
        }

        static JsonObject Count<T>(IEnumerable<T> items)
        {
            return new JsonObject { ["count"] = items.Count() };
        }

        // Users and customers. Passwords are kept as _hashed_password (SHA-256, hex) and never sent.

        static string Hash(string password)
        {
            // Parse Server keeps _hashed_password as a bcrypt hash; this stub stores unsalted
            // SHA-256 hex instead.
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password ?? string.Empty)));
        }

        static JsonObject UserNamed(string username)
        {
            return All("_User").FirstOrDefault(u => username != null && Str(u["username"]) == username);
        }

        static JsonObject UserAnswer(JsonObject user)
        {
            var customer = Get("CustomerInfo", Ref(user["customerInfo"]));
            if (customer == null) {
                customer = Add("CustomerInfo", new JsonObject { ["customerId"] = 0 });
                user["customerInfo"] = Pointer("CustomerInfo", customer);
                Save();
            }
            return new JsonObject { ["user"] = Full("_User", user), ["customerInfo"] = Full("CustomerInfo", customer) };
        }

        static JsonObject CreateUser(JsonObject p)
        {
            if (UserNamed(Str(p["username"])) != null) {
                throw new CloudError(202, "Account already exists for this username.");
            }
            var user = Add("_User", new JsonObject { ["username"] = Str(p["username"]), ["email"] = Str(p["email"]), ["_hashed_password"] = Hash(Str(p["password"])) });
            return UserAnswer(user);
        }

        static JsonObject Login(JsonObject p)
        {
            var user = UserNamed(Str(p["username"]));
            if (user == null || Str(user["_hashed_password"]) != Hash(Str(p["password"]))) {
                throw new CloudError(101, "Invalid username/password.");
            }
            return UserAnswer(user);
        }

        static JsonObject SetUsernamePassword(JsonObject p)
        {
            var user = Fetch("_User", p["userId"]);
            var holder = UserNamed(Str(p["username"]));
            if (holder != null && holder != user) {
                throw new CloudError(202, "Account already exists for this username.");
            }
            user["username"] = Str(p["username"]);
            user["_hashed_password"] = Hash(Str(p["password"]));
            Save();
            return new JsonObject { ["user"] = Full("_User", user) };
        }

        /// <summary>The first CustomerInfo that matches, or error 101.</summary>
        static JsonObject Customer(Func<JsonObject, bool> match)
        {
            var customer = All("CustomerInfo").FirstOrDefault(match);
            if (customer == null) {
                throw new CloudError(101, "Existing customer cannot be found");
            }
            return customer;
        }

        /// <summary>The shop's customer with that number (0 is the number of customers not yet known to the shop).</summary>
        static JsonObject CustomerNumbered(JsonNode customerId)
        {
            return Customer(c => Long(customerId) != 0 && Long(c["customerId"]) == Long(customerId));
        }

        static JsonObject CheckCustomerIdIsVerified(JsonObject p)
        {
            var customer = CustomerNumbered(p["customerId"]);
            return new JsonObject { ["verified"] = Bool(customer["verified"]), ["customerId"] = Long(customer["customerId"]) };
        }

        static JsonObject SyncCustomerInfo(JsonObject p)
        {
            var user = Fetch("_User", p["userId"]);
            var customer = CustomerNumbered(p["customerId"]);
            if (All("_User").Any(u => u != user && Ref(u["customerInfo"]) == Id(customer))) {
                throw new CloudError(208, "Customer ID is already linked");
            }
            // The subscription bought on the user's own record goes with the user to the shop's record.
            var previous = Get("CustomerInfo", Ref(user["customerInfo"]));
            if (previous != null && previous != customer) {
                if (string.IsNullOrEmpty(Str(customer["subscriptionSku"]))) {
                    customer["subscriptionSku"] = previous["subscriptionSku"]?.DeepClone();
                }
                if (Date(previous["subscriptionEndDate"]) is DateTime end && !(Date(customer["subscriptionEndDate"]) >= end)) {
                    customer["subscriptionEndDate"] = previous["subscriptionEndDate"].DeepClone();
                }
            }
            user["customerInfo"] = Pointer("CustomerInfo", customer);
            Save();
            var answer = PullListOf(Id(customer));
            answer["syncedCustomerInfo"] = Full("CustomerInfo", customer);
            return answer;
        }

        static JsonObject UpdateCustomerInfo(JsonObject p)
        {
            var customer = Fetch("CustomerInfo", p["objectId"]);
            Copy(p, customer, p.Select(field => field.Key).Where(key => key != "objectId").ToArray());
            if (Long(customer["customerId"]) == 0) {
                customer["customerId"] = All("CustomerInfo").Max(c => Long(c["customerId"])) + 1;
            }
            Save();
            return new JsonObject { ["savedInfo"] = Full("CustomerInfo", customer) };
        }

        static JsonObject UpdateSubscription(JsonObject p)
        {
            var customer = Fetch("CustomerInfo", p["customerId"]);
            customer["subscriptionEndDate"] = p["endDate"].DeepClone();
            customer["subscriptionSku"] = Str(p["sku"]);
            Save();
            return new JsonObject { ["endDate"] = p["endDate"].DeepClone(), ["sku"] = Str(p["sku"]) };
        }

        static bool HasSubscription(JsonObject customer)
        {
            return Date(customer["subscriptionEndDate"]) > DateTime.UtcNow;
        }

        // Installations and push

        static IEnumerable<JsonObject> InstallationsOf(JsonObject user)
        {
            if (user == null) {
                throw new CloudError(101, "User not found.");
            }
            return All("_Installation").Where(i => Ref(i["user"]) == Id(user));
        }

        static JsonArray Channels(JsonObject installation)
        {
            return installation["channels"] as JsonArray ?? new JsonArray();
        }

        static JsonObject AssignUserToInstallation(JsonObject p)
        {
            var user = UserNamed(Str(p["username"]));
            var installation = Fetch("_Installation", p["installationId"]);
            if (user == null) {
                throw new CloudError(101, "User not found.");
            }
            installation["user"] = Pointer("_User", user);
            installation["udid"] = Str(p["udid"]);
            Save();
            return new JsonObject();
        }

        static JsonObject Channel(JsonObject p, bool subscribe)
        {
            string channel = Str(p["channel"]);
            foreach (var installation in InstallationsOf(UserNamed(Str(p["username"])))) {
                var channels = Channels(installation).Where(c => Str(c) != channel).Select(c => Str(c)).ToList();
                if (subscribe) {
                    channels.Add(channel);
                }
                installation["channels"] = Array(channels.Select(c => (JsonNode)c));
            }
            Save();
            return new JsonObject { ["channel"] = channel };
        }

        static JsonObject Push(JsonObject p, IEnumerable<JsonObject> installations)
        {
            var push = (JsonObject)p.DeepClone();
            push["numSent"] = installations.Count();
            Add("_Push", push);
            Save();
            Console.WriteLine("Parse: push \"" + Str(p["message"]) + "\" sent to " + push["numSent"] + " installation(s)");
            return new JsonObject { ["count"] = push["numSent"].DeepClone() };
        }

        // Pull list

        static JsonObject WithDiamondItem(string className, JsonObject item)
        {
            var full = Full(className, item);
            var diamondItem = Get("DiamondItem", Ref(item["diamondItem"]));
            if (diamondItem != null) {
                full["diamondItem"] = Full("DiamondItem", diamondItem);
            }
            return full;
        }

        static JsonObject PullListOf(string customerInfoId)
        {
            Func<string, JsonArray> items = className => Array(All(className)
                .Where(i => customerInfoId != null && Ref(i["customerInfo"]) == customerInfoId)
                .Select(i => WithDiamondItem(className, i)));
            return new JsonObject { ["pullListItems"] = items("PullListItem"), ["pickupItems"] = items("PickupItem") };
        }

        static JsonObject SavePullList(JsonObject p)
        {
            var user = Fetch("_User", p["userId"]);
            var customer = Fetch("CustomerInfo", p["customerInfoId"]);
            bool valid = HasSubscription(customer);
            var items = valid ? p["items"].AsArray().OfType<JsonObject>().ToList() : new List<JsonObject>();
            var diamondItems = items.Select(i => All("DiamondItem").FirstOrDefault(d => Str(d["diamondNo"]) == Str(i["diamondNo"]))).ToList();
            if (diamondItems.Contains(null)) {
                throw new CloudError(101, "DiamondItem " + Str(items[diamondItems.IndexOf(null)]["diamondNo"]) + " cannot be found");
            }
            for (int i = 0; i < items.Count; i++) {
                Add("PullListItem", new JsonObject {
                    ["user"] = Pointer("_User", user),
                    ["customerInfo"] = Pointer("CustomerInfo", customer),
                    ["diamondItem"] = Pointer("DiamondItem", diamondItems[i]),
                    ["quantity"] = Long(items[i]["quantity"]),
                    ["recurring"] = Bool(items[i]["recurring"])
                });
            }
            Save();
            return new JsonObject { ["validSubscription"] = valid, ["count"] = items.Count };
        }

        /// <summary>A receipt the Store stand-in issued is a paid purchase; any other is refused with that status.</summary>
        static JsonObject VerifyReceipt(string receipt, string statusKey, int refused)
        {
            var purchase = Store.Lookup(receipt);
            var answer = new JsonObject { ["httpResponse"] = 200, [statusKey] = purchase == null ? refused : 0 };
            if (purchase != null) {
                DateTime expiry = purchase.Expiry.ToUniversalTime();
                answer["validSubscription"] = expiry > DateTime.UtcNow;
                answer["millisToExpiration"] = (long)(expiry - DateTime.UnixEpoch).TotalMilliseconds;
                answer["productId"] = purchase.ProductId;
                answer["isAutoRenew"] = purchase.AutoRenew;
            }
            return answer;
        }

        // Catalogue. A shipDate's day is its UTC date; fromDate is the client's local calendar day.

        static List<JsonObject> Catalogue(JsonObject p, Func<DateTime, DateTime, bool> when, Func<JsonObject, bool> match)
        {
            DateTime from = Date(p["fromDate"]).Value.ToLocalTime().Date;
            return All("DiamondItem")
                .Where(d => Date(d["shipDate"]).HasValue && when(Date(d["shipDate"]).Value.Date, from) && match(d))
                .OrderBy(d => Date(d["shipDate"]).Value).ThenBy(d => Str(d["mainDesc"]), StringComparer.Ordinal).ToList();
        }

        static List<JsonObject> Upcoming(JsonObject p, Func<JsonObject, bool> match)
        {
            return Catalogue(p, (ship, from) => ship >= from, match);
        }

        static Func<JsonObject, bool> InCategories(JsonObject p)
        {
            var categories = p["categories"].AsArray().Select(Str).ToList();
            return d => categories.Contains(Str(d["category"]));
        }

        static Func<JsonObject, bool> ByPublisher(JsonObject p)
        {
            return d => string.Equals(Str(d["publisher"]), Str(p["publisher"]), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Publishers not in the database's Config.premierePublishers list.</summary>
        static Func<JsonObject, bool> NonPremiere()
        {
            var config = Db["Config"] as JsonObject;
            var premiere = (config != null ? config["premierePublishers"] as JsonArray : null) ?? new JsonArray();
            return d => !premiere.Any(name => string.Equals(Str(name), Str(d["publisher"]), StringComparison.OrdinalIgnoreCase));
        }

        static JsonObject Page(JsonObject p, string className, IEnumerable<JsonObject> objects)
        {
            return new JsonObject { ["results"] = Array(objects.Skip((int)Long(p["skip"])).Take((int)Long(p["limit"]))
                .Select(o => Full(className, o))) };
        }

        // Checklists of the user sent (userId), sorted as ChecklistDB sorts the local ones.

        static IEnumerable<JsonObject> Checklist(JsonObject p, bool ofPublisher)
        {
            return All("ChecklistItem").Where(i => Ref(i["user"]) == Str(p["userId"]) && Bool(i["owned"]) == Bool(p["owned"])
                && (!ofPublisher || Str(i["publisher"]) == Str(p["publisher"])));
        }

        /// <summary>Title ascending, then year and issue descending; a year that is not a number ends the comparison.</summary>
        static int CompareChecklist(JsonObject a, JsonObject b)
        {
            int order = string.Compare(Str(a["title"]), Str(b["title"]));
            int yearA, yearB;
            if (order != 0 || !int.TryParse(Str(a["year"]), out yearA) || !int.TryParse(Str(b["year"]), out yearB)) {
                return order;
            }
            return yearA != yearB ? yearB - yearA : Long(b["issue"]).CompareTo(Long(a["issue"]));
        }

        /// <summary>Publisher first, as the all-publisher list is sorted.</summary>
        static int CompareAllChecklist(JsonObject a, JsonObject b)
        {
            int order = string.Compare(Str(a["publisher"]), Str(b["publisher"]));
            return order != 0 ? order : CompareChecklist(a, b);
        }

        static JsonObject SaveChecklistItem(JsonObject p)
        {
            var fields = p["itemParams"].AsObject();
            var user = Fetch("_User", fields["userId"]);
            var item = new JsonObject { ["user"] = Pointer("_User", user) };
            if (Ref(user["customerInfo"]) != null) {
                item["customerInfo"] = user["customerInfo"].DeepClone();
            }
            Copy(fields, item, "title", "publisher", "year", "condition", "issue", "owned");
            var saved = Add("ChecklistItem", item);
            Save();
            return new JsonObject { ["savedItem"] = Full("ChecklistItem", saved) };
        }
    }
}
