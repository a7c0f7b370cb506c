// Stand-in for UnityEngine's Application, Debug, PlayerPrefs (kept in a file under
// persistentDataPath), Screen, Input (set by the host), SceneManager and the network checks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, WebGLPlayer, OSXWebPlayer, WindowsWebPlayer }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum ConnectionTesterStatus { Error = -2, Undetermined = -1, PublicIPIsConnectable = 2 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static string persistentDataPath { get { Directory.CreateDirectory(Player.PersistentDataPath); return Player.PersistentDataPath; } }
        public static string temporaryCachePath { get { return Path.Combine(persistentDataPath, "cache"); } }
        public static string dataPath { get { return Player.ResourcesPath; } }
        public static string streamingAssetsPath { get { return Path.Combine(Path.GetDirectoryName(Player.ResourcesPath), "StreamingAssets"); } }
        /// <summary>
        /// Always Android, so the game's platform checks take the Android path wherever it runs.
        /// Unity reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return true; } }
        public static bool isPlaying { get { return true; } }
        public static string identifier { get { return "com.example.linegame"; } }
        public static int targetFrameRate { get; set; }
        public static NetworkReachability internetReachability
        {
            get { return Player.Online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }
        /// <summary>Raised as the player quits (Application.Quit here).</summary>
        public static event Action quitting;
        public static void Quit()
        {
            Player.QuitRequested = true;
            var handler = quitting;
            if (handler != null) handler();
        }
        public static readonly List<string> OpenedUrls = new List<string>();
        /// <summary>
        /// Only records the URL for the host to read, where Unity hands it to the device to open.
        /// </summary>
        public static void OpenURL(string url) { OpenedUrls.Add(url); }

        internal static void RaiseLog(string message, string stack, LogType type)
        {
            Player.Log.Add(type + ": " + message);
            if (Player.EchoLog || type == LogType.Exception) Console.Error.WriteLine(type + ": " + message + (type == LogType.Exception ? "\n" + stack : ""));
            var handler = logMessageReceived;
            if (handler != null) handler(message, stack, type);
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return Player.DeviceId; } }
        public static string deviceModel { get { return "Stand-in device"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static int systemMemorySize { get { return 4096; } }
        public static int maxTextureSize { get { return 8192; } }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public static class Network
    {
        public static ConnectionTesterStatus TestConnection()
        {
            return Player.Online ? ConnectionTesterStatus.PublicIPIsConnectable : ConnectionTesterStatus.Error;
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }
        /// <summary>
        /// A null message logs an empty text here, where Unity logs the word Null.
        /// </summary>
        public static void Log(object message) { Application.RaiseLog(message + "", "", LogType.Log); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Application.RaiseLog(message + "", "", LogType.Warning); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Application.RaiseLog(message + "", "", LogType.Error); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception e)
        {
            Player.Exceptions.Add(e);
            Application.RaiseLog(e.GetType().Name + ": " + e.Message, e.StackTrace, LogType.Exception);
        }
        public static void LogException(Exception e, Object context) { LogException(e); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0) { }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string File_ { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(File_) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(File_)) : new Dictionary<string, JsonElement>();
                return values;
            }
        }

        static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            // Every set writes the whole file at once. Unity keeps changes in memory until Save or
            // a normal quit.
            Save();
        }

        public static void Save() { File.WriteAllText(File_, JsonSerializer.Serialize(Values)); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static string GetString(string key, string defaultValue = "")
        {
            JsonElement v;
            return Values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }
        public static int GetInt(string key, int defaultValue = 0)
        {
            JsonElement v; int i;
            return Values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out i) ? i : defaultValue;
        }
        public static float GetFloat(string key, float defaultValue = 0)
        {
            JsonElement v;
            return Values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
        }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        /// <summary>
        /// A fixed value, where Unity reports the device's real density. Width and height are
        /// settable here but read-only in Unity.
        /// </summary>
        public static float dpi { get { return 326; } }
        public static int sleepTimeout { get; set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, A = 97, D = 100, R = 114, S = 115, W = 119, Z = 122, Mouse0 = 323 }

    /// <summary>Pointer, touches and keys as the host sets them; a key or button press lasts one frame.</summary>
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; }
        static readonly List<Touch> touches = new List<Touch>();
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static bool mouseHeld, mouseDown, mouseUp;

        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int i) { return touches[i]; }
        public static bool GetKey(KeyCode k) { return held.Contains(k); }
        public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }
        public static bool GetKeyUp(KeyCode k) { return up.Contains(k); }
        /// <summary>
        /// Only the left button is modelled, so buttons 1 and 2 always read as up.
        /// </summary>
        public static bool GetMouseButton(int b) { return b == 0 && mouseHeld; }
        public static bool GetMouseButtonDown(int b) { return b == 0 && mouseDown; }
        public static bool GetMouseButtonUp(int b) { return b == 0 && mouseUp; }

        /// <summary>Host: presses a key for the next frame.</summary>
        public static void PressKey(KeyCode k) { down.Add(k); held.Add(k); }
        public static void ReleaseKey(KeyCode k) { held.Remove(k); up.Add(k); }
        /// <summary>Host: moves the pointer and sets the left button for the next frame.</summary>
        public static void SetPointer(Vector2 position, bool pressed)
        {
            mousePosition = position;
            if (pressed && !mouseHeld) mouseDown = true;
            if (!pressed && mouseHeld) mouseUp = true;
            mouseHeld = pressed;
        }
        public static void SetTouches(params Touch[] current) { touches.Clear(); touches.AddRange(current); }

        internal static void EndFrame()
        {
            // Pressed keys leave held after one frame even without ReleaseKey, so GetKey is true
            // for a single frame. In Unity a key stays held until it is released.
            foreach (KeyCode k in down) held.Remove(k);
            down.Clear(); up.Clear(); mouseDown = mouseUp = false;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() { return new Scene { name = Player.ActiveScene }; }
        /// <summary>Loads at the end of the frame: every root but DontDestroyOnLoad ones goes, then the host's builder runs.</summary>
        public static void LoadScene(string name) { Player.RequestScene(name); }
        /// <summary>
        /// The empty body means loading by index does nothing here, while Unity loads the scene at
        /// that build index.
        /// </summary>
        public static void LoadScene(int index) { }
        public static AsyncOperation LoadSceneAsync(string name) { Player.RequestScene(name); return new AsyncOperation(); }
        internal static void RaiseLoaded(string name)
        {
            var handler = sceneLoaded;
            if (handler != null) handler(new Scene { name = name }, LoadSceneMode.Single);
        }
    }
}
