// Stand-in for the Unity engine: Application. persistentDataPath is a real folder that the host can point elsewhere.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsPlayer = 2, WindowsEditor = 7, OSXPlayer = 1, LinuxPlayer = 13, Switch = 32, PS4 = 25, XboxOne = 27 }

    public enum SystemLanguage { English = 10, French = 14, German = 15, Spanish = 34, Italian = 21, Portuguese = 28, Russian = 30, Japanese = 22, Korean = 23, ChineseSimplified = 40, Unknown = 43 }

    public static class Application
    {
        static string s_PersistentDataPath;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        public static event Func<bool> wantsToQuit;
        public static event Action<bool> focusChanged;

        public static string productName { get; set; } = "Game";
        public static string companyName { get; set; } = "Studio";
        public static string version { get; set; } = "1.0";
        /// <summary>
        /// These give fixed values in this stub, where Unity reports the actual player, platform
        /// and editor state.
        /// </summary>
        public static string unityVersion => "2022.3";
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isFocused => true;
        public static bool isMobilePlatform => false;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static string dataPath => AppContext.BaseDirectory;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static bool isQuitting { get; private set; }

        public static string persistentDataPath
        {
            get
            {
                string path = s_PersistentDataPath ?? Path.Combine(Path.GetTempPath(), companyName, productName);
                Directory.CreateDirectory(path);
                return path;
            }
            internal set => s_PersistentDataPath = value;
        }

        public static void Quit() => Quit(0);

        /// <summary>
        /// No process ends here, unlike Unity: the exit code is ignored, and once all wantsToQuit
        /// handlers agree, quitting is only raised.
        /// </summary>
        public static void Quit(int exitCode)
        {
            if (wantsToQuit != null)
                foreach (Func<bool> ask in wantsToQuit.GetInvocationList())
                    if (!ask()) return;
            isQuitting = true;
            quitting?.Invoke();
        }

        /// <summary>
        /// This stub only logs the link, where Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log($"OpenURL: {url}");

        public static bool CanStreamedLevelBeLoaded(string levelName) => SceneManagement.SceneManager.BuildIndexOf(levelName) >= 0;
        public static bool CanStreamedLevelBeLoaded(int levelIndex) => levelIndex >= 0 && levelIndex < SceneManagement.SceneManager.sceneCountInBuildSettings;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }

        internal static void RaiseFocus(bool focus) => focusChanged?.Invoke(focus);

        internal static void Reset() => isQuitting = false;
    }
}
