// Stand-in for UnityEngine.Time / Input / Touch / KeyCode / Screen / Application / Debug (Unity engine): simulated time, host-fed input, a 1280x720 screen, the log on stderr.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal const double FrameStep = 1.0 / 60.0;
        internal static double s_Time, s_UnscaledTime, s_Realtime;
        static float s_DeltaTime, s_UnscaledDeltaTime, s_TimeScale = 1f;
        static int s_FrameCount;

        public static float time { get { return (float)s_Time; } }
        public static float deltaTime { get { return s_DeltaTime; } }
        public static float unscaledTime { get { return (float)s_UnscaledTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        public static float realtimeSinceStartup { get { return (float)s_Realtime; } }
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value; } }
        public static int frameCount { get { return s_FrameCount; } }

        /// <summary>
        /// Every clock, realtimeSinceStartup included, moves by exactly one sixtieth of a second
        /// per frame; Unity reads the wall clock for real time. At timeScale 0.5, deltaTime is
        /// about 0.00833.
        /// </summary>
        internal static void BeginFrame()
        {
            s_FrameCount++;
            s_UnscaledDeltaTime = (float)FrameStep;
            s_DeltaTime = (float)(FrameStep * s_TimeScale);
            s_Time += FrameStep * s_TimeScale;
            s_UnscaledTime += FrameStep;
            s_Realtime += FrameStep;
        }

        internal static void Reset()
        {
            s_Time = s_UnscaledTime = s_Realtime = 0;
            s_DeltaTime = s_UnscaledDeltaTime = 0f;
            s_TimeScale = 1f;
            s_FrameCount = 0;
        }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
    }

    // Fed by the host for the next frame; after the frame nothing is held until it is fed again.
    public static class Input
    {
        static Touch[] s_Touches = new Touch[0];
        static bool s_Mouse, s_PrevMouse;
        static Vector3 s_MousePosition;
        static HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_PrevKeys = new HashSet<KeyCode>();

        public static void SetFrame(Touch[] touches, bool mouseButton0, Vector3 mousePosition, KeyCode[] keysDown)
        {
            s_Touches = touches != null ? (Touch[])touches.Clone() : new Touch[0];
            s_Mouse = mouseButton0;
            s_MousePosition = mousePosition;
            s_Keys = new HashSet<KeyCode>(keysDown ?? new KeyCode[0]);
        }

        internal static void EndFrame()
        {
            s_PrevMouse = s_Mouse;
            s_PrevKeys = s_Keys;
            s_Touches = new Touch[0];
            s_Mouse = false;
            s_Keys = new HashSet<KeyCode>();
        }

        internal static void Reset()
        {
            EndFrame();
            EndFrame();
            s_MousePosition = Vector3.zero;
            multiTouchEnabled = true;
        }

        public static bool multiTouchEnabled { get; set; } = true;
        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }

        public static Vector3 mousePosition { get { return s_MousePosition; } }
        /// <summary>
        /// Only button 0 is tracked, so buttons 1 and 2 always read false, unlike Unity.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && s_Mouse; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_Mouse && !s_PrevMouse; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !s_Mouse && s_PrevMouse; }

        public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Keys.Contains(key) && !s_PrevKeys.Contains(key); }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        static int s_Width = 1280, s_Height = 720;

        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
        public static float dpi { get { return 0f; } }
        public static Rect safeArea { get { return new Rect(0f, 0f, s_Width, s_Height); } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static void SetResolution(int width, int height, bool fullscreen) { s_Width = width; s_Height = height; }

        internal static void Reset()
        {
            s_Width = 1280;
            s_Height = 720;
            sleepTimeout = SleepTimeout.SystemSetting;
        }
    }

    public static class Application
    {
        /// <summary>
        /// A fixed string here; Unity returns the version set in the player settings.
        /// </summary>
        public static string version { get { return "1.3.1"; } }
        public static int targetFrameRate { get; set; } = -1;

        // JIGSAW_DATA, else a folder in the user's home; made if missing.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("JIGSAW_DATA");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".jigsaw-puzzle-master");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Only prints the URL; Unity opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL " + url); }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;

        internal void Write(LogType type, object message)
        {
            if (!logEnabled) return;
            string prefix = type == LogType.Log ? "" : type + ": ";
            Console.Error.WriteLine(prefix + (message ?? "Null"));
        }
    }

    public static class Debug
    {
        static readonly Logger s_Logger = new Logger();
        public static ILogger unityLogger { get { return s_Logger; } }

        public static void Log(object message) { s_Logger.Write(LogType.Log, message); }
        public static void LogWarning(object message) { s_Logger.Write(LogType.Warning, message); }
        public static void LogError(object message) { s_Logger.Write(LogType.Error, message); }
        public static void LogFormat(string format, params object[] args) { s_Logger.Write(LogType.Log, string.Format(format, args)); }
        public static void LogException(Exception exception) { s_Logger.Write(LogType.Exception, exception); }
    }
}
