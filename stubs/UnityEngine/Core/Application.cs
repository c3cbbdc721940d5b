// Stand-in for UnityEngine.Application (plain headless engine replacement): paths, platform and
// quitting. persistentDataPath is the folder named by GAME_DATA_DIR.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".headless-game");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        /// <summary>
        /// This stub gives fixed values: platform is always LinuxPlayer, version is "1.0",
        /// identifier is fixed and reachability is NotReachable. Unity reports the running
        /// platform, the project's version and identifier, and the device's network state.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        /// <summary>False: this runs as a player, not in the editor.</summary>
        public static bool isEditor => false;
        public static string version => "1.0";
        public static string identifier => "com.game.headless";
        public static NetworkReachability internetReachability => NetworkReachability.NotReachable;

        public static event Func<bool> wantsToQuit;
        public static event Action quitting;

        /// <summary>Every URL the game asked to open (nothing opens here).</summary>
        public static readonly System.Collections.Generic.List<string> OpenedUrls = new System.Collections.Generic.List<string>();
        public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("OpenURL: " + url); }

        public static void Quit() => Quit(0);
        public static void Quit(int exitCode)
        {
            if (wantsToQuit != null)
                foreach (Func<bool> f in wantsToQuit.GetInvocationList()) if (!f()) return;
            quitting?.Invoke();
            PlayerPrefs.Save();
            EngineLoop.QuitNow();
        }
    }
}
