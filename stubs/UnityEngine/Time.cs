// Stand-in for the engine's clock: every frame lasts a fixed 1/60 s of real time, scaled by timeScale.
namespace UnityEngine
{
    /// <summary>
    /// Each Advance adds a fixed 1/60 s, so even realtimeSinceStartup counts frames, unlike Unity,
    /// where it and deltaTime follow the wall clock.
    /// </summary>
    public static class Time
    {
        internal const float FrameLength = 1f / 60f;
        static float levelLoadTime;

        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedUnscaledDeltaTime => FrameLength;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeSinceLevelLoad => time - levelLoadTime;
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = FrameLength;
            deltaTime = FrameLength * timeScale;
            unscaledTime += unscaledDeltaTime;
            time += deltaTime;
        }

        internal static void OnLevelLoaded() => levelLoadTime = time;
        /// A new start's clock: no frame run yet.
        internal static void Reset()
        {
            frameCount = 0;
            deltaTime = unscaledDeltaTime = time = unscaledTime = levelLoadTime = 0f;
            timeScale = 1f;
        }
    }
}
