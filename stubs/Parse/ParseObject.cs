// Stand-in for the Parse .NET SDK client: ParseObject and its built-in subclasses ParseUser and
// ParseInstallation, ParseFile and the two attributes that map model classes to Parse classes.
// Only the members the app calls; objects hold their fields decoded from Parse's REST encoding.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Parse.StandIn;

namespace Parse
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ParseClassNameAttribute : Attribute
    {
        public ParseClassNameAttribute(string className) { ClassName = className; }
        public string ClassName { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ParseFieldNameAttribute : Attribute
    {
        public ParseFieldNameAttribute(string fieldName) { FieldName = fieldName; }
        public string FieldName { get; private set; }
    }

    public class ParseObject
    {
        static readonly Dictionary<string, Type> subclasses = new Dictionary<string, Type>
        {
            { "_User", typeof(ParseUser) },
            { "_Installation", typeof(ParseInstallation) }
        };

        readonly Dictionary<string, object> fields = new Dictionary<string, object>();

        protected ParseObject()
        {
            var attribute = GetType().GetCustomAttribute<ParseClassNameAttribute>();
            if (attribute == null) {
                throw new ArgumentException("No ParseClassName attribute specified on the given subclass.");
            }
            ClassName = attribute.ClassName;
        }

        public ParseObject(string className)
        {
            ClassName = className;
        }

        public string ClassName { get; private set; }

        public string ObjectId { get; set; }

        /// <summary>Throws KeyNotFoundException when the object has no such field.</summary>
        public object this[string key]
        {
            get { return fields[key]; }
            set { fields[key] = value; }
        }

        public static void RegisterSubclass<T>() where T : ParseObject, new()
        {
            var attribute = typeof(T).GetCustomAttribute<ParseClassNameAttribute>();
            if (attribute == null) {
                throw new ArgumentException("No ParseClassName attribute specified on the given subclass.");
            }
            lock (subclasses) {
                subclasses[attribute.ClassName] = typeof(T);
            }
        }

        /// <summary>An object of the registered subclass for the class name, else a plain ParseObject.</summary>
        internal static ParseObject CreateWithoutData(string className, string objectId)
        {
            Type type;
            lock (subclasses) {
                subclasses.TryGetValue(className, out type);
            }
            var obj = type != null ? (ParseObject)Activator.CreateInstance(type) : new ParseObject(className);
            obj.ObjectId = objectId;
            return obj;
        }

        /// <summary>False when the field is missing or its value cannot be converted to T.</summary>
        public bool TryGetValue<T>(string key, out T result)
        {
            object value;
            result = default(T);
            if (!fields.TryGetValue(key, out value)) {
                return false;
            }
            if (value is T) {
                result = (T)value;
                return true;
            }
            Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (value == null) {
                return !typeof(T).IsValueType || target != typeof(T);
            }
            if (!(value is IConvertible) || !typeof(IConvertible).IsAssignableFrom(target)) {
                return false;
            }
            try {
                result = (T)Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException) {
                return false;
            }
        }

        /// <summary>The value of the calling property's [ParseFieldName] field; default(T) when unset.</summary>
        protected T GetProperty<T>([CallerMemberName] string propertyName = null)
        {
            T result;
            TryGetValue(FieldName(propertyName), out result);
            return result;
        }

        protected void SetProperty<T>(T value, [CallerMemberName] string propertyName = null)
        {
            this[FieldName(propertyName)] = value;
        }

        string FieldName(string propertyName)
        {
            var property = GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var attribute = property != null ? property.GetCustomAttribute<ParseFieldNameAttribute>() : null;
            return attribute != null ? attribute.FieldName : propertyName;
        }
    }

    [ParseClassName("_User")]
    public class ParseUser : ParseObject
    {
        /// <summary>The signed-in user of this device: set by the CreateUser and Login cloud functions.</summary>
        public static ParseUser CurrentUser { get; internal set; }

        [ParseFieldName("username")]
        public string Username
        {
            get { return GetProperty<string>(); }
        }

        public static Task LogOutAsync()
        {
            CurrentUser = null;
            return Task.CompletedTask;
        }

        /// <summary>Fails with EmailNotFound for an unknown email, ConnectionFailed when offline.</summary>
        public static Task RequestPasswordResetAsync(string email)
        {
            return ParseWire.Send<object>(() => ParseServer.RequestPasswordReset(email), "result");
        }
    }

    [ParseClassName("_Installation")]
    public class ParseInstallation : ParseObject
    {
        internal static string installationId;

        /// <summary>
        /// This device's installation, read afresh from the backend (created there on first use).
        /// The device keeps its installationId in UNITY_PERSISTENT_DATA_PATH when that is set.
        /// </summary>
        public static ParseInstallation CurrentInstallation
        {
            get
            {
                if (installationId == null) {
                    string folder = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                    string path = string.IsNullOrEmpty(folder) ? null : Path.Combine(folder, "ParseInstallationId");
                    installationId = path != null && File.Exists(path) ? File.ReadAllText(path).Trim() : Guid.NewGuid().ToString();
                    if (path != null) {
                        Directory.CreateDirectory(folder);
                        File.WriteAllText(path, installationId);
                    }
                }
                return (ParseInstallation)ParseWire.Decode(System.Text.Json.Nodes.JsonNode.Parse(ParseServer.Installation(installationId)));
            }
        }

        /// <summary>Null until the installation has been subscribed to a channel.</summary>
        [ParseFieldName("channels")]
        public IList<string> Channels
        {
            get
            {
                var list = GetProperty<List<object>>();
                return list == null ? null : list.ConvertAll(c => (string)c);
            }
        }
    }

    public class ParseFile
    {
        internal ParseFile(string name, Uri url)
        {
            Name = name;
            Url = url;
        }

        public string Name { get; private set; }

        public Uri Url { get; private set; }
    }
}
