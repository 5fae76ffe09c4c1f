// Stand-in for the engine's Application: a desktop player that is running and focused; its
// persistent data folder is the one named by GAME_DATA_DIR.
using System;
using System.IO;

namespace UnityEngine
{
    public enum SystemLanguage { English = 10 }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static bool isConsolePlatform => false;
        /// <summary>
        /// Always true in this stub, while Unity's isFocused turns false when the player loses
        /// focus.
        /// </summary>
        public static bool isFocused => true;
        public static bool isPlaying => true;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static string unityVersion => "stand-in";
        public static string version => typeof(Application).Assembly.GetName().Version.ToString();
        public static string buildGUID => "";
        public static void Quit() => EngineLoop.quitRequested = true;
    }
}
