// Stand-in for the engine's Screen: the game's window, 1920x1080 full screen at the start, on a
// 1920x1080 display whose modes are listed. SetResolution takes the size and mode asked for.
using System.Linq;

namespace UnityEngine
{
    public static class Screen
    {
        static readonly (int w, int h)[] modes =
        {
            (800, 600), (1024, 768), (1280, 720), (1280, 800), (1280, 1024), (1366, 768),
            (1440, 900), (1600, 900), (1680, 1050), (1920, 1080)
        };

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static Resolution[] resolutions => modes.Select(m => new Resolution { width = m.w, height = m.h }).ToArray();

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            if (width <= 0 || height <= 0) return;
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        internal static void Reset() => SetResolution(1920, 1080, true);
    }
}
