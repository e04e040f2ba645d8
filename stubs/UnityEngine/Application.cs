// Stand-in for UnityEngine.Application (Unity engine): scene loading, platform, data path, OpenURL, Quit.
namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, WP8Player, WSAPlayerX86, WSAPlayerX64, WSAPlayerARM, WP }

    public enum SystemLanguage { English, German, French, Spanish, Italian, Finnish, Swedish, Russian, Unknown }

    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        /// <summary>
        /// Always WindowsPlayer in this stub, unlike Unity, which reports the platform the player
        /// actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static bool isWebPlayer { get { return false; } }

        public static int targetFrameRate { get; set; } = 60;

        public static string persistentDataPath { get { return Engine.DataPath; } }

        public static string streamingAssetsPath { get { return System.IO.Path.Combine(Engine.ResourcesPath, "StreamingAssets"); } }

        public static int loadedLevel { get { return Engine.CurrentSceneIndex; } }

        public static string loadedLevelName { get { return Engine.CurrentScene; } }

        public static event LogCallback logMessageReceived;

        internal static void Logged(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }

        public static void LoadLevel(string name) { Engine.RequestScene(name); }

        public static void LoadLevel(int index) { Engine.RequestScene(index); }

        public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestSceneAsync(name); }

        /// <summary>
        /// Only writes an "OpenURL" line to the output, unlike Unity, which opens the address.
        /// </summary>
        public static void OpenURL(string url) { Engine.Write("OpenURL " + url); }

        public static void Quit()
        {
            Engine.Write("Application.Quit");
            Engine.QuitRequested = true;
        }
    }
}
