// Stand-in for UnityEngine's platform services (engine not available here): PlayerPrefs (a JSON file in
// persistentDataPath), JsonUtility, Resources/TextAsset, Debug, Application, Screen, Input/KeyCode, Handheld,
// AndroidJavaObject/Class, LayerMask and RemoteSettings (its cached values file). Device actions print what
// they would do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static bool dirty;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (prefs != null) return prefs;
                prefs = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
                        prefs[p.Name] = p.Value.Type == JTokenType.Integer ? (int)p.Value : p.Value.Type == JTokenType.Float ? (float)p.Value : (object)(string)p.Value;
                return prefs;
            }
        }

        static PlayerPrefs() => AppDomain.CurrentDomain.ProcessExit += (s, e) => Save();

        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Prefs.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static bool HasKey(string key) => Prefs.ContainsKey(key);

        static void Set(string key, object value)
        {
            Prefs[key] = value;
            dirty = true;
        }

        public static void Save()
        {
            if (!dirty) return;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(prefs, Formatting.Indented));
            dirty = false;
        }

        internal static void Unload() => prefs = null;
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldsResolver() };

        public static string ToJson(object obj) => obj == null ? "" : JsonConvert.SerializeObject(obj, settings);

        public static T FromJson<T>(string json)
        {
            var obj = JsonConvert.DeserializeObject<T>(json, settings);
            if (obj != null) Engine.Fill(obj);
            return obj;
        }

        // Serialized fields only (public or [SerializeField]), never properties; object references are left out.
        class FieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type) =>
                Engine.Fields(type).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType)).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }
    }

    public class TextAsset : Object
    {
        internal TextAsset(byte[] bytes) { this.bytes = bytes; }
        public byte[] bytes { get; }
        public string text => Encoding.UTF8.GetString(bytes);
    }

    public class Resources
    {
        // Reads Assets/Resources/<path>.* below the working folder; only text assets are files here.
        public static T Load<T>(string path) where T : Object
        {
            var full = Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources", path);
            var dir = Path.GetDirectoryName(full);
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(full) + ".*").FirstOrDefault() : null;
            // Any type other than TextAsset and its base classes gives null here, while Unity also
            // loads textures, prefabs and other assets.
            if (file == null || !typeof(T).IsAssignableFrom(typeof(TextAsset))) return null;
            return (T)(Object)new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
        }
    }

    public class Logger
    {
        public bool logEnabled { get; set; } = true;
        public void Log(string tag, object message) => Write(tag + ": ", message);

        internal void Write(string prefix, object message)
        {
            if (logEnabled) Console.WriteLine(prefix + (message ?? "Null"));
        }
    }

    public class Debug
    {
        public static Logger unityLogger { get; } = new Logger();
        public static void Log(object message) => unityLogger.Write("", message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => unityLogger.Write("Warning: ", message);
        /// <summary>
        /// The context object is dropped here, while Unity uses it to link the message to that
        /// object in the Editor.
        /// </summary>
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => unityLogger.Write("Error: ", message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public class Application
    {
        internal static bool reachable = true;
        public static string persistentDataPath { get; internal set; } = Path.Combine(Path.GetTempPath(), "UnityPersistentData");
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.Android;
        public static int targetFrameRate { get; set; } = -1;

        public static NetworkReachability internetReachability =>
            reachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

        /// <summary>
        /// Only prints the URL, while Unity hands it to the device to open.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("Application.OpenURL: " + url);

        /// <summary>
        /// The process keeps running here: the call prints, saves prefs and sets QuitRequested for
        /// the host, whereas Unity shuts the player down.
        /// </summary>
        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            PlayerPrefs.Save();
            Host.QuitRequested = true;
        }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public class Screen
    {
        static Rect? safe;
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        /// <summary>
        /// The refresh rate is fixed at 60 Hz and the size copies Screen.width and height, while
        /// Unity reports the display's own mode, which can differ from the window.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static Rect safeArea => safe ?? new Rect(0f, 0f, width, height);

        internal static void Set(int w, int h, Rect? safeArea) => (width, height, safe) = (w, h, safeArea);
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl, Mouse0 = 323,
    }

    // Keys are set by the host between frames; a key is up on the frame after its release.
    public class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> upFrame = new Dictionary<KeyCode, int>();

        public static bool multiTouchEnabled { get; set; } = true;
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyUp(KeyCode key) => upFrame.TryGetValue(key, out var f) && f == Time.frameCount;

        internal static void Set(KeyCode key, bool pressed)
        {
            if (pressed) held.Add(key);
            else if (held.Remove(key)) upFrame[key] = Time.frameCount + 1;
        }

        internal static void Reset()
        {
            held.Clear();
            upFrame.Clear();
            multiTouchEnabled = true;
        }
    }

    public class Handheld
    {
        /// <summary>
        /// Prints instead of vibrating the device as Unity does.
        /// </summary>
        public static void Vibrate() => Console.WriteLine("Handheld.Vibrate");
    }

    public class AndroidJavaObject : IDisposable
    {
        readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        /// <summary>
        /// Only prints the call: no Java method runs and the result is always default (0, false or
        /// null), where Unity returns what the Java method gives.
        /// </summary>
        public T Call<T>(string methodName, params object[] args)
        {
            Console.WriteLine($"AndroidJava: {className}.{methodName}({string.Join(", ", args)})");
            return default;
        }

        public T GetStatic<T>(string fieldName)
        {
            Console.WriteLine($"AndroidJava: {className}.{fieldName}");
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + fieldName) : default;
        }

        // No Java reference is held here, so there is nothing to release.
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public struct LayerMask
    {
        /// <summary>
        /// A fixed table here, while Unity reads layer names from the project's Tags and Layers
        /// settings.
        /// </summary>
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Ground", "IgnoreCollision" };
        public static int NameToLayer(string layerName) => layerName == null ? -1 : Array.IndexOf(names, layerName);
    }

    // Values as Unity caches them on the device: a flat JSON object in persistentDataPath/RemoteSettings.json.
    // No server is reachable from here, so Updated and Completed are never raised.
    public class RemoteSettings
    {
        public delegate void UpdatedEventHandler();
        public static event UpdatedEventHandler Updated;
        public static event Action<bool, bool, int> Completed;
        static JObject cache;

        static JObject Values
        {
            get
            {
                var path = Path.Combine(Application.persistentDataPath, "RemoteSettings.json");
                return cache ??= File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
            }
        }

        public static int GetCount() => Values.Count;
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) ? (int)v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) ? (float)v : defaultValue;
        public static bool GetBool(string key, bool defaultValue = false) => Values.TryGetValue(key, out var v) ? (bool)v : defaultValue;

        internal static void Reset()
        {
            cache = null;
            Updated = null;
            Completed = null;
        }
    }
}
