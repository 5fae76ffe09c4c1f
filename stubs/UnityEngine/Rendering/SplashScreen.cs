// Stand-in for the engine's SplashScreen: there is no splash to show, so it is finished from the start.
namespace UnityEngine.Rendering
{
    public static class SplashScreen
    {
        public static bool isFinished => true;
        public static void Begin() { }
        public static void Draw() { }
    }
}
