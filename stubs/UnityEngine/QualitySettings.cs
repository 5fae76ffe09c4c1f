// Stand-in for the engine's QualitySettings: the project's quality levels by name, the current one
// (the highest at the start) settable; a level brings its pixel light count. Vsync is held as set.
namespace UnityEngine
{
    public static class QualitySettings
    {
        static readonly string[] levels = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        static readonly int[] levelPixelLights = { 0, 0, 1, 2, 3, 4 };
        static int current;

        static QualitySettings() => Reset();

        public static string[] names => (string[])levels.Clone();
        public static int pixelLightCount { get; set; }
        public static int vSyncCount { get; set; }

        public static int GetQualityLevel() => current;

        public static void SetQualityLevel(int index)
        {
            current = Mathf.Clamp(index, 0, levels.Length - 1);
            pixelLightCount = levelPixelLights[current];
        }

        internal static void Reset() { SetQualityLevel(levels.Length - 1); vSyncCount = 1; }
    }
}
