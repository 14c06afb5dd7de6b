// Stand-in for UnityEngine's Time, Input, Touch, Application, Debug, Screen and QualitySettings (state fed by the stand-in player loop).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD, unscaledD;
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        internal static void Reset() { timeD = unscaledD = 0; time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0; frameCount = 0; timeScale = 1f; }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        internal static bool mouseHeld, mousePressed, mouseReleased, mouseDown, mouseUp;
        internal static Touch[] touchList = new Touch[0];

        // Turns the feed's presses and releases since the last frame into this frame's Down/Up edges.
        internal static void BeginFrame()
        {
            down = new HashSet<KeyCode>(pressed); up = new HashSet<KeyCode>(released);
            pressed.Clear(); released.Clear();
            mouseDown = mousePressed; mouseUp = mouseReleased; mousePressed = mouseReleased = false;
        }
        internal static void Reset()
        {
            held.Clear(); pressed.Clear(); released.Clear(); down.Clear(); up.Clear();
            mouseHeld = mousePressed = mouseReleased = mouseDown = mouseUp = false;
            touchList = new Touch[0]; mousePosition = Vector3.zero;
        }

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        /// <summary>
        /// This stub knows only Jump (Space) and Cancel (Escape), and any other name gives false;
        /// Unity reads the buttons from the Input Manager and throws an ArgumentException for a
        /// name it does not define.
        /// </summary>
        public static bool GetButtonDown(string buttonName) => buttonName == "Jump" ? GetKeyDown(KeyCode.Space) : buttonName == "Cancel" && GetKeyDown(KeyCode.Escape);
        /// <summary>
        /// Only button 0 is tracked; Unity also reports the right (1) and middle (2) buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount => touchList.Length;
        public static Touch[] touches => (Touch[])touchList.Clone();
    }

    public static class Application
    {
        static string Dir(string sub) { string d = Path.Combine(Player.DataRoot, sub); Directory.CreateDirectory(d); return d; }
        public static string persistentDataPath => Dir("persistent");
        public static string temporaryCachePath => Dir("cache");
        public static string streamingAssetsPath => Player.StreamingAssetsPath;
        public static SystemLanguage systemLanguage => Player.SystemLanguage;
        public static RuntimePlatform platform => Player.Platform;
        public static string version => Player.Version;
        /// <summary>
        /// This stub fixes it at true; in Unity it is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        public static void OpenURL(string url) => Player.OpenedUrls.Add(url);
        public static void Quit() => Player.QuitRequested = true;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class Screen
    {
        public static int width => Player.ScreenWidth;
        public static int height => Player.ScreenHeight;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
    }

    public static class Debug
    {
        /// <summary>
        /// This stub fixes it at false; Unity gives true in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild => false;
        public static void Log(object message) => Player.Write("", message);
        public static void Log(object message, Object context) => Player.Write("", message);
        public static void LogWarning(object message) => Player.Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => Player.Write("Warning: ", message);
        public static void LogError(object message) => Player.Write("Error: ", message);
        public static void LogError(object message, Object context) => Player.Write("Error: ", message);
        public static void LogException(Exception exception) => LogException(exception, null);
        public static void LogException(Exception exception, Object context)
        {
            lock (Player.Exceptions) Player.Exceptions.Add(exception);
            Player.Write("Exception: ", exception);
        }
    }
}
