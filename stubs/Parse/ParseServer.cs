// Stand-in for the Parse server: the app's database and the REST endpoints the SDK stand-in calls
// (cloud functions, class queries, the device's installation, password reset mail). The database
// is one JSON file (env PARSE_DATA; in memory only when unset) mapping class names to arrays of
// objects in Parse's REST encoding, read at the first request and written after each change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Parse.StandIn
{
    public static partial class ParseServer
    {
        static readonly object sync = new object();
        static readonly Random random = new Random();
        static JsonObject db;
        static string path;

        /// <summary>
        /// Makes the next request read the database from PARSE_DATA again, signs the device out and
        /// forgets its installation id (read again from UNITY_PERSISTENT_DATA_PATH).
        /// </summary>
        public static void Reload()
        {
            lock (sync) {
                db = null;
                ParseUser.CurrentUser = null;
                ParseInstallation.installationId = null;
            }
        }

        static JsonObject Db
        {
            get
            {
                if (db == null) {
                    path = Environment.GetEnvironmentVariable("PARSE_DATA");
                    if (string.IsNullOrEmpty(path)) {
                        path = null;
                    }
                    db = path != null && File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)).AsObject() : new JsonObject();
                }
                return db;
            }
        }

        static void Save()
        {
            if (path != null) {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                File.WriteAllText(path, Db.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
            }
        }

        class CloudError : Exception
        {
            public readonly int Code;

            public CloudError(int code, string message) : base(message)
            {
                Code = code;
            }
        }

        static string Answer(string key, JsonNode value)
        {
            return new JsonObject { [key] = value }.ToJsonString();
        }

        static string Failure(int code, string error)
        {
            return new JsonObject { ["code"] = code, ["error"] = error }.ToJsonString();
        }

        /// <summary>POST /functions/name: {"result":answer} or, for a function's error, code 141 with its JSON.</summary>
        internal static string CallFunction(string name, string body)
        {
            lock (sync) {
                Func<JsonObject, JsonObject> function;
                if (!Functions.TryGetValue(name, out function)) {
                    return Failure(141, "Invalid function");
                }
                try {
                    JsonObject answer = function(JsonNode.Parse(body).AsObject());
                    answer["success"] = true;
                    return Answer("result", answer);
                }
                catch (CloudError e) {
                    // A thrown CloudError comes back as code 141 with its own code and message
                    // packed as JSON text in the error string. Parse Server differs: when a cloud
                    // function throws a Parse error, it answers with that error's own code.
                    return Failure(141, new JsonObject { ["code"] = e.Code, ["message"] = e.Message }.ToJsonString());
                }
                catch (Exception e) {
                    Console.Error.WriteLine("Parse: cloud function " + name + " failed: " + e);
                    return Failure(141, e.Message);
                }
            }
        }

        /// <summary>GET /classes/className with a where of equalities and $in.</summary>
        internal static string Find(string className, string where)
        {
            lock (sync) {
                var constraints = JsonNode.Parse(where).AsObject();
                // Only equality and $in are applied. Any other operator object is compared whole
                // with the field, so {"$gt":1} matches only a field holding that same object,
                // where Parse Server would apply the operator.
                var results = All(className).Where(o => constraints.All(c => c.Value is JsonObject && c.Value["$in"] is JsonArray
                    ? c.Value["$in"].AsArray().Any(v => JsonNode.DeepEquals(v, o[c.Key]))
                    : JsonNode.DeepEquals(c.Value, o[c.Key])));
                return Answer("results", Array(results.Select(o => Full(className, o))));
            }
        }

        /// <summary>The _Installation with this installationId, created on first use.</summary>
        internal static string Installation(string installationId)
        {
            lock (sync) {
                var installation = All("_Installation").FirstOrDefault(i => Str(i["installationId"]) == installationId);
                if (installation == null) {
                    installation = Add("_Installation", new JsonObject { ["installationId"] = installationId });
                    Save();
                }
                return Full("_Installation", installation).ToJsonString();
            }
        }

        /// <summary>POST /requestPasswordReset: the mail is printed; an unknown email is error 205.</summary>
        internal static string RequestPasswordReset(string email)
        {
            lock (sync) {
                // A null email gives error 205 here, where Parse Server answers a missing email
                // with 204.
                if (!All("_User").Any(u => email != null && Str(u["email"]) == email)) {
                    return Failure(205, "No user found with email " + email + ".");
                }
                Console.WriteLine("Parse: password reset mail sent to " + email);
                return Answer("result", new JsonObject());
            }
        }

        // Database helpers

        static List<JsonObject> All(string className)
        {
            var objects = Db[className] as JsonArray;
            return objects == null ? new List<JsonObject>() : objects.OfType<JsonObject>().ToList();
        }

        static JsonObject Get(string className, string objectId)
        {
            return objectId == null ? null : All(className).FirstOrDefault(o => Str(o["objectId"]) == objectId);
        }

        /// <summary>The object, or error 101.</summary>
        static JsonObject Fetch(string className, JsonNode objectId)
        {
            var found = Get(className, Str(objectId));
            if (found == null) {
                throw new CloudError(101, "Object not found.");
            }
            return found;
        }

        static JsonObject Add(string className, JsonObject fields)
        {
            const string letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            // New objects get createdAt but no updatedAt, unlike Parse Server, which sets both
            // when it creates an object.
            var obj = new JsonObject {
                ["objectId"] = new string(Enumerable.Range(0, 10).Select(i => letters[random.Next(letters.Length)]).ToArray()),
                ["createdAt"] = ParseWire.Iso(DateTime.UtcNow)
            };
            foreach (var field in fields) {
                obj[field.Key] = field.Value == null ? null : field.Value.DeepClone();
            }
            if (!(Db[className] is JsonArray)) {
                Db[className] = new JsonArray();
            }
            Db[className].AsArray().Add(obj);
            return obj;
        }

        static void Remove(string className, JsonObject obj)
        {
            Db[className].AsArray().Remove(obj);
        }

        /// <summary>A copy in the REST "Object" encoding, without the hidden fields (names starting with _).</summary>
        static JsonObject Full(string className, JsonObject obj)
        {
            var full = new JsonObject { ["__type"] = "Object", ["className"] = className };
            foreach (var field in obj) {
                if (!field.Key.StartsWith("_")) {
                    full[field.Key] = field.Value == null ? null : field.Value.DeepClone();
                }
            }
            return full;
        }

        static JsonObject Pointer(string className, JsonObject obj)
        {
            return new JsonObject { ["__type"] = "Pointer", ["className"] = className, ["objectId"] = Id(obj) };
        }

        static JsonArray Array(IEnumerable<JsonNode> nodes)
        {
            return new JsonArray(nodes.ToArray());
        }

        static string Id(JsonObject obj)
        {
            return Str(obj["objectId"]);
        }

        /// <summary>The objectId a pointer field holds, else null.</summary>
        static string Ref(JsonNode pointer)
        {
            return pointer is JsonObject ? Str(pointer["objectId"]) : null;
        }

        static string Str(JsonNode node)
        {
            return node is JsonValue && node.GetValueKind() == JsonValueKind.String ? node.GetValue<string>() : null;
        }

        static long Long(JsonNode node)
        {
            return node is JsonValue && node.GetValueKind() == JsonValueKind.Number
                ? (long)decimal.Parse(node.ToJsonString(), NumberStyles.Float, CultureInfo.InvariantCulture) : 0;
        }

        static bool Bool(JsonNode node)
        {
            return node is JsonValue && node.GetValueKind() == JsonValueKind.True;
        }

        static DateTime? Date(JsonNode node)
        {
            string iso = node is JsonObject ? Str(node["iso"]) : null;
            return iso == null ? (DateTime?)null
                : DateTime.Parse(iso, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }
    }
}
