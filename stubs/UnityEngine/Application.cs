// Stand-in for the engine's player services: Application (its folders are settings), Time from
// the real clock, Debug to the console, PlayerPrefs kept in a file, Screen and SystemInfo.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public sealed class Application
    {
        static int s_TargetFrameRate = -1;

        /// <summary>
        /// Reads a setting from the environment, with its default when unset.
        /// </summary>
        internal static string Setting(string name, string defaultValue)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }

        static string Folder(string setting, string defaultName)
        {
            return Setting(setting, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, defaultName)).TrimEnd('/', '\\');
        }

        /// <summary>
        /// Setting UNITY_PERSISTENT_DATA_PATH.
        /// </summary>
        public static string persistentDataPath { get { return Folder("UNITY_PERSISTENT_DATA_PATH", "PersistentData"); } }

        /// <summary>
        /// Setting UNITY_STREAMING_ASSETS_PATH.
        /// </summary>
        public static string streamingAssetsPath { get { return Folder("UNITY_STREAMING_ASSETS_PATH", "StreamingAssets"); } }

        /// <summary>
        /// The player this stand-in plays is the Android one.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static int targetFrameRate
        {
            get { return s_TargetFrameRate; }
            set { s_TargetFrameRate = value; }
        }

        public static string loadedLevelName { get { return SceneManagement.SceneManager.GetActiveScene().name; } }

        public static void Quit()
        {
            EngineLoop.RequestQuit();
        }

        /// <summary>
        /// No browser here: the URL is written to the console.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("[OpenURL] " + url);
        }
    }

    public sealed class Time
    {
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        static double s_FrameStart = -1;
        static float s_Time;
        static float s_DeltaTime;
        static int s_FrameCount;

        public static float time { get { return s_Time; } }

        public static float deltaTime { get { return s_DeltaTime; } }

        public static float realtimeSinceStartup { get { return (float)s_Clock.Elapsed.TotalSeconds; } }

        public static int frameCount { get { return s_FrameCount; } }

        /// <summary>
        /// Time.time and deltaTime follow the wall clock uncapped and unscaled here, unlike Unity,
        /// which limits deltaTime to Time.maximumDeltaTime and scales both by Time.timeScale.
        /// </summary>
        internal static void Advance()
        {
            double now = s_Clock.Elapsed.TotalSeconds;
            if (s_FrameStart < 0) s_FrameStart = now;
            s_DeltaTime = s_FrameCount == 0 ? 0f : (float)(now - s_FrameStart) - s_Time;
            s_Time = (float)(now - s_FrameStart);
            s_FrameCount++;
        }

        internal static void Reset()
        {
            s_FrameStart = -1;
            s_Time = 0f;
            s_DeltaTime = 0f;
            s_FrameCount = 0;
        }
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public class Debug
    {
        sealed class Logger : ILogger
        {
            public bool logEnabled { get; set; }
        }

        static readonly ILogger s_Logger = new Logger { logEnabled = true };

        public static ILogger logger { get { return s_Logger; } }

        static void Write(string prefix, object message)
        {
            if (!s_Logger.logEnabled) return;
            Console.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
        }

        public static void Log(object message) { Write(string.Empty, message); }

        public static void LogWarning(object message) { Write("Warning: ", message); }

        public static void LogError(object message) { Write("Error: ", message); }

        public static void LogException(Exception exception) { Write("Exception: ", exception); }
    }

    /// <summary>
    /// Kept in PlayerPrefs.txt under the persistent data folder, one key a line.
    /// </summary>
    public class PlayerPrefs
    {
        static readonly object s_Lock = new object();
        static Dictionary<string, string> s_Values;
        static string s_File;

        static Dictionary<string, string> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
                if (s_Values == null || s_File != file)
                {
                    s_File = file;
                    s_Values = new Dictionary<string, string>();
                    if (File.Exists(file))
                    {
                        foreach (string line in File.ReadAllLines(file))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0) s_Values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
                        }
                    }
                }
                return s_Values;
            }
        }

        /// <summary>
        /// Every set rewrites the whole file at once here, whereas Unity keeps changes in memory
        /// until PlayerPrefs.Save or quitting.
        /// </summary>
        static void Set(string key, string value)
        {
            lock (s_Lock)
            {
                Values[key] = value;
                var lines = new List<string>();
                foreach (var pair in s_Values) lines.Add(Uri.EscapeDataString(pair.Key) + "\t" + Uri.EscapeDataString(pair.Value));
                Directory.CreateDirectory(Path.GetDirectoryName(s_File));
                File.WriteAllLines(s_File, lines.ToArray());
            }
        }

        static string Get(string key)
        {
            lock (s_Lock)
            {
                string value;
                return Values.TryGetValue(key, out value) ? value : null;
            }
        }

        public static string GetString(string key) { return GetString(key, string.Empty); }

        public static string GetString(string key, string defaultValue) { return Get(key) ?? defaultValue; }

        public static void SetString(string key, string value) { Set(key, value); }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            int value;
            return int.TryParse(Get(key), out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value.ToString()); }
    }

    public sealed class Screen
    {
        /// <summary>
        /// This is a fixed size, unlike Unity, which reports the current screen or window.
        /// </summary>
        public static int width { get { return 1280; } }

        public static int height { get { return 720; } }

        public static int sleepTimeout { get; set; }
    }

    public sealed class ScreenSleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public sealed class SystemInfo
    {
        /// <summary>
        /// Derived from the machine's id, so it stays the same on one machine.
        /// </summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                using (SHA1 sha = SHA1.Create())
                {
                    return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(id))).Replace("-", string.Empty).ToLowerInvariant();
                }
            }
        }
    }
}
