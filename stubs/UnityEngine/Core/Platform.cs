// Stand-in for Unity's Time, Input, KeyCode, Screen, Resolution, Cursor, Application, SystemLanguage, Debug and LogType (UnityEngine), fed by the Engine host.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>Fixed 1/60 s frames, no real waiting.</summary>
    public static class Time
    {
        public static float deltaTime => Engine.deltaTime;
        public static float time => (float)Engine.time;
        public static float realtimeSinceStartup => (float)Engine.realtime;
        public static float timeScale { get => Engine.timeScale; set => Engine.timeScale = Math.Max(0f, value); }
    }

    /// <summary>Keys and mouse as the host set them for this frame.</summary>
    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.keysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => Engine.keysUp.Contains(key);
        public static bool GetMouseButton(int button) => Engine.mouseHeld[button];
        public static bool GetMouseButtonDown(int button) => Engine.mouseDown[button];
        public static bool GetMouseButtonUp(int button) => Engine.mouseUp[button];
        public static bool anyKey => Engine.keysHeld.Count > 0 || Array.IndexOf(Engine.mouseHeld, true) >= 0;
        public static bool anyKeyDown => Engine.keysDown.Count > 0 || Array.IndexOf(Engine.mouseDown, true) >= 0;
        public static Vector3 mousePosition => Engine.mousePosition;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    /// <summary>A 1920x1080 display by default; the host sets it with Engine.SetScreen. As Unity's player, the mode set
    /// last is kept in PlayerPrefs and used again at the next start.</summary>
    public static class Screen
    {
        const string WidthKey = "Screenmanager Resolution Width", HeightKey = "Screenmanager Resolution Height", ModeKey = "Screenmanager Fullscreen mode";

        public static int width { get; internal set; }
        public static int height { get; internal set; }
        public static bool fullScreen { get; set; }

        static Screen() { Restore(); }

        /// <summary>The saved mode (Unity's FullScreenMode: 1 full screen window, 3 windowed), else 1920x1080 full screen.</summary>
        internal static void Restore()
        {
            width = PlayerPrefs.GetInt(WidthKey, 1920);
            height = PlayerPrefs.GetInt(HeightKey, 1080);
            fullScreen = PlayerPrefs.GetInt(ModeKey, 1) != 3;
        }

        /// <summary>The display's modes, smallest first.</summary>
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };

        public static void SetResolution(int width, int height, bool fullscreen) { SetResolution(width, height, fullscreen, 60); }
        /// <summary>
        /// preferredRefreshRate is ignored here, and width and height change at once, while Unity
        /// applies a resolution switch only when the current frame has finished.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            Screen.width = width; Screen.height = height; fullScreen = fullscreen;
            PlayerPrefs.SetInt(WidthKey, width); PlayerPrefs.SetInt(HeightKey, height); PlayerPrefs.SetInt(ModeKey, fullscreen ? 1 : 3);
        }
    }

    public static class Cursor
    {
        /// <summary>
        /// Only a stored flag here; Unity shows or hides the system cursor.
        /// </summary>
        public static bool visible { get; set; } = true;
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
        French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian,
        Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian,
        Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        internal static void Raise(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }
        internal static void ClearLogHandlers() { logMessageReceived = null; }

        /// <summary>Engine.DataPath, else env GAME_DATA_PATH, else ./save (created).</summary>
        public static string persistentDataPath
        {
            get
            {
                var p = Path.GetFullPath(Engine.DataPath ?? Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? "./save");
                Directory.CreateDirectory(p);
                return p.TrimEnd(Path.DirectorySeparatorChar);
            }
        }

        /// <summary>
        /// Fixed at false here, while Unity reports true on iOS and Android players.
        /// </summary>
        public static bool isMobilePlatform => false;

        public static RuntimePlatform platform =>
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        /// <summary>Asks the host to end its loop.</summary>
        public static void Quit() { Engine.QuitRequested = true; }
    }

    /// <summary>Logs go to standard error and to Application.logMessageReceived.</summary>
    public static class Debug
    {
        static void Write(string message, string stackTrace, LogType type, string shown = null)
        {
            Console.Error.WriteLine(shown ?? (type == LogType.Log ? message : type + ": " + message));
            Application.Raise(message, stackTrace, type);
        }

        /// <summary>
        /// Log, LogWarning and LogError pass an empty stack trace to logMessageReceived here, while
        /// Unity supplies the script stack trace unless stack trace logging for that log type is
        /// turned off.
        /// </summary>
        public static void Log(object message) { Write(message?.ToString() ?? "Null", "", LogType.Log); }
        public static void LogWarning(object message) { Write(message?.ToString() ?? "Null", "", LogType.Warning); }
        public static void LogError(object message) { Write(message?.ToString() ?? "Null", "", LogType.Error); }
        public static void LogException(Exception exception) { Write(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception, "Exception: " + exception); }
    }
}
