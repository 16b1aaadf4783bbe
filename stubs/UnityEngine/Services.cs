// Stand-in for UnityEngine's engine services: Debug (console + log callbacks), Application,
// RuntimePlatform, LogType, PlayerPrefs (a JSON file under persistentDataPath, as the device keeps
// it), SystemInfo.deviceUniqueIdentifier, Resources/ResourceRequest (assets read from
// Resources/<path>.json or .png/.jpg beside the program) and the Texture/Texture2D/RenderTexture
// assets (size only, no pixels).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
        Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, tvOS = 31
    }

    public static class Debug
    {
        static readonly object gate = new object();
        [ThreadStatic] static bool inCallback;

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception == null ? "null" : exception.GetType().Name + ": " + exception.Message, exception?.StackTrace ?? ""); }

        static void Write(LogType type, object message, string stack = null)
        {
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ";
            lock (gate) Console.WriteLine(prefix + text + (type == LogType.Exception && !string.IsNullOrEmpty(stack) ? "\n" + stack : ""));
            if (inCallback || !Application.HasLogListeners) return;
            inCallback = true;
            try { Application.RaiseLog(text, stack ?? new System.Diagnostics.StackTrace(2, false).ToString(), type); }
            catch (Exception e) { Console.Error.WriteLine("Exception in a log callback: " + e); }
            finally { inCallback = false; }
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        static LogCallback registered;

        [Obsolete("Application.RegisterLogCallback is deprecated. Use Application.logMessageReceived instead.")]
        public static void RegisterLogCallback(LogCallback handler) { registered = handler; }

        internal static bool HasLogListeners { get { return logMessageReceived != null || registered != null; } }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            registered?.Invoke(condition, stackTrace, type);
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        public static string persistentDataPath
        {
            get
            {
                // The folder comes from UNITY_PERSISTENT_DATA_PATH, else a temp folder, unlike
                // Unity, which derives it from the platform and the company and product names.
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
                path = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static RuntimePlatform platform
        {
            get
            {
                string name = Environment.GetEnvironmentVariable("UNITY_PLATFORM");
                // The platform is read from UNITY_PLATFORM and falls back to LinuxPlayer when that
                // is unset or names no member, unlike Unity, which reports the platform the code
                // actually runs on.
                return !string.IsNullOrEmpty(name) && Enum.TryParse(name.Trim(), true, out RuntimePlatform p) ? p : RuntimePlatform.LinuxPlayer;
            }
        }

        public static bool isMobilePlatform { get { RuntimePlatform p = platform; return p == RuntimePlatform.IPhonePlayer || p == RuntimePlatform.Android; } }

        /// <summary>
        /// Always true in this stub, unlike Unity, where it is false in the Editor outside Play
        /// mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }

        /// <summary>
        /// Only prints the URL, unlike Unity, which hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

        /// <summary>
        /// Only sets a flag on Host, unlike Unity, which shuts the player down.
        /// </summary>
        public static void Quit() { Host.QuitRequested = true; }
    }

    public static class PlayerPrefs
    {
        static readonly object gate = new object();
        static Dictionary<string, object> prefs;
        static string loadedFile;

        static Dictionary<string, object> Prefs()
        {
            string file = Path.Combine(Application.persistentDataPath, "playerprefs.json");
            if (prefs != null && file == loadedFile) return prefs;
            prefs = new Dictionary<string, object>();
            loadedFile = file;
            if (!File.Exists(file)) return prefs;
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
                foreach (string kind in new[] { "int", "float", "string" })
                    if (doc.RootElement.TryGetProperty(kind, out JsonElement section))
                        foreach (JsonProperty p in section.EnumerateObject())
                            prefs[p.Name] = kind == "int" ? p.Value.GetInt32() : kind == "float" ? p.Value.GetSingle() : (object)p.Value.GetString();
            return prefs;
        }

        static T Get<T>(string key, T defaultValue)
        {
            lock (gate) return Prefs().TryGetValue(key, out object v) && v is T t ? t : defaultValue;
        }

        static void Set(string key, object value)
        {
            // Every set rewrites the whole file at once, unlike Unity, which keeps changes in
            // memory until Save or a normal quit.
            lock (gate) { Prefs()[key] = value; Write(); }
        }

        static void Write()
        {
            var doc = new Dictionary<string, Dictionary<string, object>> {
                ["int"] = prefs.Where(p => p.Value is int).ToDictionary(p => p.Key, p => p.Value),
                ["float"] = prefs.Where(p => p.Value is float).ToDictionary(p => p.Key, p => p.Value),
                ["string"] = prefs.Where(p => p.Value is string).ToDictionary(p => p.Key, p => p.Value),
            };
            File.WriteAllText(loadedFile, JsonSerializer.Serialize(doc, new JsonSerializerOptions { WriteIndented = true }));
        }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static bool HasKey(string key) { lock (gate) return Prefs().ContainsKey(key); }
        public static void DeleteKey(string key) { lock (gate) if (Prefs().Remove(key)) Write(); }
        public static void DeleteAll() { lock (gate) { Prefs().Clear(); Write(); } }
        public static void Save() { lock (gate) { Prefs(); Write(); } }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "device_id.txt");
                lock (typeof(SystemInfo)) {
                    if (File.Exists(file)) return File.ReadAllText(file).Trim();
                    // A random id is kept in device_id.txt, so deleting that file yields a new
                    // one, unlike Unity, which derives the identifier from the device.
                    string id = Guid.NewGuid().ToString("N");
                    File.WriteAllText(file, id);
                    return id;
                }
            }
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object loaded;
        public Object asset { get { return loaded; } }
    }

    public static class Resources
    {
        static readonly Dictionary<string, WeakReference<Object>> cache = new Dictionary<string, WeakReference<Object>>();
        static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg" };

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string root = Path.Combine(AppContext.BaseDirectory, "Resources");
            if (systemTypeInstance.IsAssignableFrom(typeof(Texture2D)))
                foreach (string ext in imageExtensions)
                    if (File.Exists(Path.Combine(root, path + ext)))
                        return Cached(Path.Combine(root, path + ext), systemTypeInstance, f => Texture2D.FromImage(File.ReadAllBytes(f)));
            string json = Path.Combine(root, path + ".json");
            if (!File.Exists(json)) return null;
            return Cached(json, systemTypeInstance, LoadScriptableObject);
        }

        static Object Cached(string file, Type type, Func<string, Object> load)
        {
            lock (cache) {
                if (!cache.TryGetValue(file, out var weak) || !weak.TryGetTarget(out Object asset) || !asset) {
                    asset = load(file);
                    if (asset == null) return null;
                    asset.name = Path.GetFileNameWithoutExtension(file);
                    cache[file] = new WeakReference<Object>(asset);
                }
                return type.IsInstanceOfType(asset) ? asset : null;
            }
        }

        // The asset's class is named by its "m_Script" entry, else by the file name (AppOptions.json).
        static Object LoadScriptableObject(string file)
        {
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file));
            JsonElement data = doc.RootElement;
            string typeName = data.TryGetProperty("m_Script", out JsonElement s) ? s.GetString() : Path.GetFileNameWithoutExtension(file);
            Type type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(TypesOf)
                .FirstOrDefault(t => (t.FullName == typeName || t.Name == typeName) && typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract);
            if (type == null) { Debug.LogError("Resources: no ScriptableObject class named " + typeName + " for " + file); return null; }
            ScriptableObject so = ScriptableObject.CreateInstance(type);
            var options = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true };
            foreach (FieldInfo f in Cloner.Fields(type))
                if (data.TryGetProperty(f.Name, out JsonElement v))
                    f.SetValue(so, v.Deserialize(f.FieldType, options));
            return so;
        }

        static IEnumerable<Type> TypesOf(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The load runs synchronously and the request is already complete when returned,
            // unlike Unity, where it finishes on a later frame.
            var request = new ResourceRequest { loaded = Load(path, type) };
            request.Complete();
            return request;
        }

        // Drops assets nothing references any more (the managed collector decides, as Unity's scan does).
        public static AsyncOperation UnloadUnusedAssets()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            lock (cache)
                foreach (string key in cache.Where(p => !p.Value.TryGetTarget(out _)).Select(p => p.Key).ToList())
                    cache.Remove(key);
            // The returned operation is complete at once, unlike Unity, whose unload finishes
            // later.
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>A texture sized from a PNG or JPEG header; 8x8 (Unity's "?" image) when the bytes are no image.</summary>
        internal static Texture2D FromImage(byte[] data)
        {
            return ImageSize(data, out int w, out int h) ? new Texture2D(w, h) : new Texture2D(8, 8);
        }

        internal static bool ImageSize(byte[] d, out int width, out int height)
        {
            width = height = 0;
            if (d == null) return false;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G') {
                width = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                height = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return width > 0 && height > 0;
            }
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
            for (int i = 2; i + 9 < d.Length;) {
                if (d[i] != 0xFF) return false;
                byte marker = d[i + 1];
                if (marker == 0xFF) { i++; continue; }
                int length = d[i + 2] << 8 | d[i + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC) {
                    height = d[i + 5] << 8 | d[i + 6];
                    width = d[i + 7] << 8 | d[i + 8];
                    return width > 0 && height > 0;
                }
                i += 2 + length;
            }
            return false;
        }
    }

    public class RenderTexture : Texture
    {
        public int depth { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
    }
}
