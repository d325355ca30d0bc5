// Stand-in for the Unity runtime statics the scripts read: Time (from the frame loop), Input
// (keys and touches queued by the host or a test for the next frame), Debug (printed), the
// Application settings (persistentDataPath from SAMPLER_DATA, OpenURL printed, Quit ends the
// host), Screen and SystemInfo of a plain phone-sized device.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch s_Clock = new Stopwatch();
        private static float s_Simulated;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }

        /// <summary>
        /// With Engine.SimulatedTime set, this returns the seconds added by Advance since Reset
        /// rather than wall-clock time, whereas Unity's value is always real time.
        /// </summary>
        public static float realtimeSinceStartup => Engine.SimulatedTime ? s_Simulated : (float) s_Clock.Elapsed.TotalSeconds;

        internal static void Reset()
        {
            time = 0;
            deltaTime = 0;
            s_Simulated = 0;
            s_Clock.Restart();
        }

        internal static void Advance(float seconds)
        {
            deltaTime = seconds;
            time += seconds;
            s_Simulated += seconds;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly Queue<KeyCode> s_QueuedKeys = new Queue<KeyCode>();
        private static readonly Queue<Touch[]> s_QueuedTouches = new Queue<Touch[]>();
        private static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();

        public static Touch[] touches { get; private set; } = new Touch[0];
        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_KeysDown.Contains(key);
        }

        /// <summary>The key is down during the next frame.</summary>
        public static void QueueKeyDown(KeyCode key)
        {
            s_QueuedKeys.Enqueue(key);
        }

        /// <summary>Each array is the touches of one of the next frames.</summary>
        public static void QueueTouches(params Touch[][] frames)
        {
            foreach (Touch[] frame in frames) s_QueuedTouches.Enqueue(frame);
        }

        internal static void BeginFrame()
        {
            // At most one queued key goes down per frame, so keys queued as A then B are down in
            // the next frame and the one after it; Unity can report several keys down in the same
            // frame.
            if (s_QueuedKeys.Count > 0) s_KeysDown.Add(s_QueuedKeys.Dequeue());
            touches = s_QueuedTouches.Count > 0 ? s_QueuedTouches.Dequeue() : new Touch[0];
        }

        internal static void EndFrame()
        {
            s_KeysDown.Clear();
        }

        internal static void Reset()
        {
            s_QueuedKeys.Clear();
            s_QueuedTouches.Clear();
            s_KeysDown.Clear();
            touches = new Touch[0];
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Always false here, while Unity gives true in the Editor and in development builds.
        /// </summary>
        public static bool isDebugBuild => false;

        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum SystemLanguage
    {
        English = 10,
        French = 14,
        Indonesian = 20,
        Portuguese = 28,
        Spanish = 34,
        Unknown = 42
    }

    public static class Application
    {
        private static string s_DataPath;

        public static string persistentDataPath
        {
            get
            {
                if (s_DataPath == null)
                {
                    string path = Environment.GetEnvironmentVariable("SAMPLER_DATA");
                    if (string.IsNullOrEmpty(path))
                    {
                        path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Sampler");
                    }

                    Directory.CreateDirectory(path);
                    s_DataPath = Path.GetFullPath(path).TrimEnd('/');
                }

                return s_DataPath;
            }
        }

        public static string version => "1.0.0";
        public static string identifier => "com.brarotia.sampler";
        public static string productName => "Sampler";
        public static int targetFrameRate { get; set; } = -1;

        public static NetworkReachability internetReachability =>
            Engine.NetworkReachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

        public static SystemLanguage systemLanguage
        {
            get
            {
                // Only five languages are mapped and every other UI culture gives Unknown, where
                // Unity names many more.
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "fr": return SystemLanguage.French;
                    case "es": return SystemLanguage.Spanish;
                    case "pt": return SystemLanguage.Portuguese;
                    case "id": return SystemLanguage.Indonesian;
                    case "en": return SystemLanguage.English;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        private static readonly string s_AdvertisingId = Guid.NewGuid().ToString();

        /// <summary>The device answers at the next frame with its advertising identifier.</summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            // This always returns true, with a GUID made once per process, tracking enabled and an
            // empty error; Unity returns false on platforms without an advertising identifier.
            Engine.Schedule(() => delegateMethod(s_AdvertisingId, true, ""));
            return true;
        }

        public static void OpenURL(string url)
        {
            Engine.OpenedUrls.Add(url);
            Console.WriteLine("OpenURL: " + url);
        }

        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            Engine.QuitRequested = true;
        }
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
        public static Rect safeArea => new Rect(0, 0, width, height);
    }

    public static class SystemInfo
    {
        public static string deviceModel => "StandIn Phone";
        public static int systemMemorySize => 4096;
        public static int graphicsMemorySize => 1024;
    }
}
