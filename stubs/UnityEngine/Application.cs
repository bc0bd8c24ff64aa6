// Part of the engine stand-in: Application, SystemInfo, QualitySettings and RenderSettings.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsPlayer,
        OSXPlayer,
        LinuxPlayer,
        IPhonePlayer
    }

    public enum SystemLanguage
    {
        English
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static string s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "engine-standin", "persistent");

        public static event LogCallback logMessageReceived;

        /// <summary>The folder for the game's saved files; the host sets it (the stand-in's own setter).</summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(s_PersistentDataPath);
                return s_PersistentDataPath;
            }
            set { s_PersistentDataPath = value; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static RuntimePlatform platform
        {
            get
            {
                if (OperatingSystem.IsWindows())
                {
                    return RuntimePlatform.WindowsPlayer;
                }
                // Any host OS other than Windows and macOS is reported as LinuxPlayer, and
                // IPhonePlayer is never returned; Unity reports the platform the player actually
                // runs on.
                return OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
            }
        }

        public static bool runInBackground { get; set; }

        public static int targetFrameRate { get; set; }

        public static SystemLanguage systemLanguage
        {
            // Always English here, whatever the OS language, unlike Unity.
            get { return SystemLanguage.English; }
        }

        /// <summary>Raised when the game asks to quit; the host then stops its frames.</summary>
        public static event Action quitting;

        /// <summary>
        /// Only logs and raises quitting; unlike Unity, the call itself does not close the
        /// application.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            if (quitting != null)
            {
                quitting();
            }
        }

        /// <summary>
        /// Only logs the URL, where Unity opens it.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL " + url);
        }

        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null)
            {
                handler(condition, stackTrace, type);
            }
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get { return "00000000000000000000000000000000"; }
        }

        /// <summary>The machine's memory in megabytes.</summary>
        public static int systemMemorySize
        {
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }

        /// <summary>No graphics device: 0.</summary>
        public static int graphicsMemorySize
        {
            get { return 0; }
        }

        public static int processorCount
        {
            get { return Environment.ProcessorCount; }
        }
    }

    public static class QualitySettings
    {
        /// <summary>The project's quality levels are engine data that is not here: none.</summary>
        public static string[] names
        {
            get { return new string[0]; }
        }

        public static int vSyncCount { get; set; }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
        }
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
    }
}
