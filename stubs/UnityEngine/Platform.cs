// Stand-in for the Unity engine: Platform. Plain implementations that let the game's scripts run here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }
    // A 1920x1080 display at 60 Hz until the game sets another resolution.
    public sealed class Screen
    {
        static Resolution current = Make(1920, 1080, 60);
        static Resolution Make(int width, int height, int refreshRate) => new Resolution { width = width, height = height, refreshRate = refreshRate };
        public static int width => current.width;
        public static int height => current.height;
        public static Resolution currentResolution => current;
        /// <summary>
        /// Only SetResolution changes this here, unlike Unity, where fullScreen can also be
        /// assigned directly.
        /// </summary>
        public static bool fullScreen { get; private set; } = true;
        /// <summary>
        /// A fixed list of five 60 Hz modes, unlike Unity, which reports the modes the connected
        /// display supports.
        /// </summary>
        public static Resolution[] resolutions => new[] { Make(1280, 720, 60), Make(1366, 768, 60), Make(1600, 900, 60), Make(1920, 1080, 60), Make(2560, 1440, 60) };
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            current = Make(width, height, preferredRefreshRate > 0 ? preferredRefreshRate : 60);
            fullScreen = fullscreen;
        }
    }
    public sealed class Application
    {
        // The folder named by the environment variable GAME_DATA (default ./gamedata), made absolute and created.
        public static string persistentDataPath
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("GAME_DATA");
                string path = Path.TrimEndingDirectorySeparator(Path.GetFullPath(string.IsNullOrEmpty(folder) ? "gamedata" : folder));
                Directory.CreateDirectory(path);
                return path;
            }
        }
        // A data folder inside persistentDataPath, so what the game puts beside it (its recordings folder) stays under GAME_DATA.
        public static string dataPath => persistentDataPath + "/Game_Data";
        /// <summary>
        /// Always LinuxPlayer in this stub, unlike Unity, which reports the platform the player
        /// actually runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// Taken from the entry assembly's version (major.minor) here, unlike Unity, which returns
        /// the version set in the player settings.
        /// </summary>
        public static string version => System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version?.ToString(2) ?? "1.0";
        /// <summary>
        /// Only sets a flag here and returns, unlike Unity, where Quit ends the running player.
        /// </summary>
        public static void Quit() => EngineHost.quitRequested = true;
    }
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, LinuxPlayer = 13
    }
    // One JSON object in persistentDataPath/PlayerPrefs.json, read when first needed and written on every change.
    public sealed class PlayerPrefs
    {
        static JsonObject prefs;
        static string file;
        static JsonObject Prefs
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (prefs == null || file != path)
                {
                    file = path;
                    prefs = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)).AsObject() : new JsonObject();
                }
                return prefs;
            }
        }
        public static int GetInt(string key, int defaultValue = 0) => Prefs[key] is JsonValue value && value.TryGetValue(out int result) ? result : defaultValue;
        public static string GetString(string key) => Prefs[key] is JsonValue value && value.TryGetValue(out string result) ? result : "";
        public static void SetInt(string key, int value)
        {
            Prefs[key] = value;
            Save();
        }
        public static void SetString(string key, string value)
        {
            Prefs[key] = value;
            Save();
        }
        public static void Save()
        {
            JsonObject all = Prefs;
            File.WriteAllText(file, all.ToJsonString());
        }
    }
    // Unity's rules: public and [SerializeField] fields (not readonly, not [NonSerialized]) of the object given and of nested
    // [Serializable] classes and structs; arrays and List<T> of those; enums as numbers; no properties, no dictionaries.
    // Fields referring to engine objects are left out. Fields missing from the JSON keep their values.
    public static class JsonUtility
    {
        const int MaxDepth = 10;
        public static string ToJson(object obj)
        {
            if (obj == null)
                return "";
            var buffer = new MemoryStream();
            using (var writer = new Utf8JsonWriter(buffer))
                WriteObject(writer, obj, obj.GetType(), 0);
            return Encoding.UTF8.GetString(buffer.ToArray());
        }
        public static T FromJson<T>(string json)
        {
            if (typeof(Object).IsAssignableFrom(typeof(T)))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + typeof(T).Name + ".'");
            if (string.IsNullOrEmpty(json))
                return default;
            object target = Create(typeof(T));
            ReadObject(JsonNode.Parse(json).AsObject(), target, typeof(T));
            return (T)target;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (!string.IsNullOrEmpty(json))
                ReadObject(JsonNode.Parse(json).AsObject(), objectToOverwrite, objectToOverwrite.GetType());
        }

        // Base class fields first; the engine's own base classes (MonoBehaviour, ScriptableObject...) add none.
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var levels = new Stack<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && !(t.Namespace == "UnityEngine" && typeof(Object).IsAssignableFrom(t)); t = t.BaseType)
                levels.Push(t);
            foreach (Type t in levels)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType))
                        yield return f;
        }
        static Type Element(Type t) => t.IsSZArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        static bool Serializable(Type t)
        {
            Type element = Element(t);
            if (element != null)
                return Element(element) == null && Serializable(element);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.ContainsGenericParameters
              && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.Namespace?.StartsWith("System") != true);
        }
        // A new object's serialized lists and nested objects are never null, as with Unity's serializer.
        static object Create(Type t)
        {
            object o = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            if (!t.IsValueType)
                Cloner.InitSerialized(o);
            return o;
        }

        static void WriteObject(Utf8JsonWriter w, object obj, Type type, int depth)
        {
            w.WriteStartObject();
            foreach (FieldInfo f in Fields(type))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType, depth);
            }
            w.WriteEndObject();
        }
        // A null string is written as "", a null list as [], a null nested object as a new one (as Unity does).
        static void WriteValue(Utf8JsonWriter w, object value, Type type, int depth)
        {
            Type element = Element(type);
            if (element != null)
            {
                w.WriteStartArray();
                if (value != null)
                    foreach (object item in (IEnumerable)value)
                        WriteValue(w, item, element, depth);
                w.WriteEndArray();
            }
            else if (type == typeof(string))
                w.WriteStringValue((string)value ?? "");
            else if (type == typeof(bool))
                w.WriteBooleanValue((bool)value);
            else if (type == typeof(float) || type == typeof(double))
            {
                double d = Convert.ToDouble(value);
                if (!double.IsFinite(d))
                    w.WriteStringValue(d.ToString(CultureInfo.InvariantCulture));
                else if (type == typeof(float))
                    w.WriteNumberValue((float)value);
                else
                    w.WriteNumberValue(d);
            }
            else if (type == typeof(ulong))
                w.WriteNumberValue((ulong)value);
            else if (type.IsEnum || type.IsPrimitive)
                w.WriteNumberValue(Convert.ToInt64(value));
            else if (depth < MaxDepth)
                WriteObject(w, value ?? Create(type), type, depth + 1);
            else
            {
                w.WriteStartObject();
                w.WriteEndObject();
            }
        }
        static void ReadObject(JsonObject json, object target, Type type)
        {
            foreach (FieldInfo f in Fields(type))
                if (json.TryGetPropertyValue(f.Name, out JsonNode node) && node != null)
                    f.SetValue(target, ReadValue(node, f.FieldType, f.GetValue(target)));
        }
        static object ReadValue(JsonNode node, Type type, object existing)
        {
            Type element = Element(type);
            if (element != null)
            {
                if (node is not JsonArray array)
                    return existing;
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (JsonNode item in array)
                    list.Add(item != null ? ReadValue(item, element, null) : element.IsValueType ? Activator.CreateInstance(element) : null);
                if (!type.IsArray)
                    return list;
                Array result = Array.CreateInstance(element, list.Count);
                list.CopyTo(result, 0);
                return result;
            }
            if (node is JsonObject obj)
            {
                if (type.IsPrimitive || type.IsEnum || type == typeof(string))
                    return existing;
                object target = existing ?? Create(type);
                ReadObject(obj, target, type);
                return target;
            }
            if (node is not JsonValue)
                return existing;
            JsonElement v = node.GetValue<JsonElement>();
            if (type == typeof(string))
                return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (type == typeof(bool))
                return v.ValueKind == JsonValueKind.True;
            if (type == typeof(float) || type == typeof(double))
                return Convert.ChangeType(v.ValueKind == JsonValueKind.String ? double.Parse(v.GetString(), CultureInfo.InvariantCulture) : v.GetDouble(), type);
            if (type.IsEnum)
                return Enum.ToObject(type, v.GetInt64());
            if (type.IsPrimitive)
                return Convert.ChangeType(v.GetDecimal(), type);
            return existing;
        }
    }
    // Writes to stdout; warnings and errors carry a prefix.
    public class Debug
    {
        public static void Log(object message) => Console.WriteLine(message?.ToString() ?? "Null");
        public static void LogFormat(string format, params object[] args) => Log(string.Format(CultureInfo.InvariantCulture, format, args));
        /// <summary>
        /// The context object is ignored here, unlike the Unity editor, which uses it to highlight
        /// that object when the message is selected.
        /// </summary>
        public static void LogFormat(Object context, string format, params object[] args) => LogFormat(format, args);
        public static void LogWarning(object message) => Log("Warning: " + (message?.ToString() ?? "Null"));
        public static void LogError(object message) => Log("Error: " + (message?.ToString() ?? "Null"));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(CultureInfo.InvariantCulture, format, args));
        public static void LogException(Exception exception) => LogError(exception);
        /// <summary>
        /// Draws nothing in this stub, unlike Unity, which shows the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }
    // Nothing is drawn here, so there is no cursor to change.
    public sealed class Cursor
    {
        public static Texture2D texture { get;
            private set; }
        /// <summary>
        /// The hotspot and cursor mode are ignored here, unlike Unity, which uses them to position
        /// and render the cursor.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Cursor.texture = texture;
        }
    }
    /// <summary>
    /// Only Auto is defined in this stub, unlike Unity, which also offers ForceSoftware.
    /// </summary>
    public enum CursorMode
    {
        Auto
    }
    // A GET through HttpClient, whose default handler follows the http_proxy setting; as a yield instruction it waits until the answer is in.
    public class WWW : CustomYieldInstruction
    {
        // The standard http_proxy setting, read at each request (the host may set it after the first one).
        static readonly Dictionary<string, HttpClient> clients = new Dictionary<string, HttpClient>();
        static HttpClient Client()
        {
            string proxy = Environment.GetEnvironmentVariable("http_proxy") ?? "";
            lock (clients)
            {
                if (!clients.TryGetValue(proxy, out HttpClient c))
                    clients[proxy] = c = new HttpClient(new HttpClientHandler { UseProxy = proxy != "", Proxy = proxy == "" ? null : new System.Net.WebProxy(proxy) });
                return c;
            }
        }
        readonly Task request;
        byte[] body = new byte[0];
        string failure;
        Texture2D image;
        public WWW(string url)
        {
            request = Fetch(url);
        }
        async Task Fetch(string url)
        {
            // As in Unity, file:// URLs read the local file.
            try
            {
                if (url.StartsWith("file://"))
                {
                    body = await System.IO.File.ReadAllBytesAsync(new Uri(url).LocalPath).ConfigureAwait(false);
                    return;
                }
                using HttpResponseMessage response = await Client().GetAsync(url).ConfigureAwait(false);
                body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                // As in Unity, an HTTP error status is the error, with the body kept.
                if (!response.IsSuccessStatusCode)
                    failure = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            // A request that fails gives an empty body and its error.
            catch (Exception e)
            {
                failure = e.Message;
            }
        }
        public override bool keepWaiting => !request.IsCompleted;
        public byte[] bytes
        {
            get
            {
                request.Wait();
                return body;
            }
        }
        public string text => Encoding.UTF8.GetString(bytes);
        public string error
        {
            get
            {
                request.Wait();
                return failure;
            }
        }
        // Images are not decoded here: a finished download gives a blank texture.
        public Texture2D texture
        {
            get
            {
                request.Wait();
                return image ??= new Texture2D(8, 8);
            }
        }
    }
}
