// Stand-in for the Unity engine: time, log, application, player prefs and input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.Hosting;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    /// <summary>Prints to standard output and tells Application.logMessageReceived.</summary>
    public static class Debug
    {
        /// <summary>
        /// Fixed to true in this stub, where Unity gives true only in the editor and in development
        /// builds and false in a release player.
        /// </summary>
        public static bool isDebugBuild => true;

        private static void Write(LogType type, string text, string stackTrace = "")
        {
            var prefix = type == LogType.Log ? string.Empty : "[" + type + "] ";
            Console.Out.WriteLine(prefix + text);
            // an exception shows where it came from, as the engine's console does
            if (type == LogType.Exception) Console.Out.WriteLine(string.Join("\n", stackTrace.Split('\n').Take(4)));
            Console.Out.Flush();
            Application.RaiseLog(text, stackTrace, type);
        }

        public static void Log(object message) => Write(LogType.Log, Convert.ToString(message));

        public static void Log(object message, Object context) => Log(message);

        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));

        public static void LogWarning(object message) => Write(LogType.Warning, Convert.ToString(message));

        public static void LogWarning(object message, Object context) => LogWarning(message);

        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));

        public static void LogError(object message) => Write(LogType.Error, Convert.ToString(message));

        public static void LogError(object message, Object context) => LogError(message);

        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));

        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? string.Empty);

        public static void LogException(Exception exception, Object context) => LogException(exception);

        public static void Assert(bool condition)
        {
            if (!condition) Write(LogType.Assert, "Assertion failed");
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition) Write(LogType.Assert, Convert.ToString(message));
        }
    }

    /// <summary>Game time advances a fixed step a frame; real time follows it.</summary>
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Equal to time in this stub, where Unity gives the time at which the latest FixedUpdate
        /// began.
        /// </summary>
        public static float fixedTime => time;
        public static float fixedDeltaTime { get; set; } = PlayerLoop.FrameStep;
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            frameCount++;
            deltaTime = step * timeScale;
            time += deltaTime;
            unscaledDeltaTime = step;
            unscaledTime += step;
            realtimeSinceStartup += step;
        }
    }

    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    public static class Application
    {
        private static string _dataPath;

        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

        public static bool isPlaying => true;

        public static bool isEditor => false;

        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// Fixed to Japanese in this stub whatever the machine's language, where Unity reports the
        /// operating system's language.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.Japanese;

        /// <summary>Nothing is opened here: the link is printed.</summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL " + url);

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>The player's data folder: UNITY_PLAYER_DATA, else PlayerData beside the program.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (_dataPath == null)
                {
                    _dataPath = Environment.GetEnvironmentVariable("UNITY_PLAYER_DATA");
                    if (string.IsNullOrEmpty(_dataPath)) _dataPath = Path.Combine(AppContext.BaseDirectory, "PlayerData");
                    Directory.CreateDirectory(_dataPath);
                }
                return _dataPath;
            }
        }

        /// <summary>Points the data folder elsewhere (the host and the tests).</summary>
        public static void SetPersistentDataPath(string path)
        {
            Directory.CreateDirectory(path);
            _dataPath = path;
            PlayerPrefs.Reload();
        }

        /// <summary>Asks the host to stop after this frame.</summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            PlayerLoop.QuitRequested = true;
        }
    }

    /// <summary>Kept in a JSON file in the player's data folder.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> _values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = File.Exists(FilePath)
                                  ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                                  : new Dictionary<string, JsonElement>();
                }
                return _values;
            }
        }

        internal static void Reload() => _values = null;

        private static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            // Every change rewrites the whole file at once in this stub, where Unity keeps changes
            // in memory and writes them on Save or when the application quits.
            Save();
        }

        public static void SetInt(string key, int value) => Set(key, value);

        public static void SetFloat(string key, float value) => Set(key, value);

        public static void SetString(string key, string value) => Set(key, value);

        public static int GetInt(string key, int defaultValue = 0)
            => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? (int)v.GetDouble() : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f)
            => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? (float)v.GetDouble() : defaultValue;

        public static string GetString(string key, string defaultValue = "")
            => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Mouse0 = 323, Mouse1, Mouse2
    }

    /// <summary>Keys and the pointer as the host presses them; a key press is down one frame and up the next.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> Queued = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Up = new HashSet<KeyCode>();
        private static readonly bool[] MouseHeld = new bool[3];

        public static Vector3 mousePosition { get; set; }

        /// <summary>
        /// Fixed at 0 in this stub, so touch input never arrives, where Unity counts the fingers on
        /// the screen.
        /// </summary>
        public static int touchCount => 0;

        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);

        public static bool GetKeyUp(KeyCode key) => Up.Contains(key);

        /// <summary>
        /// True only in the one frame after a press is queued, as with GetKeyDown, where Unity's
        /// GetKey stays true for every frame the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) => Down.Contains(key);

        public static bool GetMouseButton(int button) => MouseHeld[button];

        /// <summary>The host's key press, seen from the next frame on.</summary>
        public static void PressKey(KeyCode key) => Queued.Add(key);

        /// <summary>The host's mouse button, held until released.</summary>
        public static void SetMouseButton(int button, bool held) => MouseHeld[button] = held;

        internal static void Clear()
        {
            Queued.Clear();
            Down.Clear();
            Up.Clear();
            Array.Clear(MouseHeld, 0, MouseHeld.Length);
        }

        internal static void BeginFrame()
        {
            Up.Clear();
            Up.UnionWith(Down);
            Down.Clear();
            Down.UnionWith(Queued);
            Queued.Clear();
        }
    }
}
