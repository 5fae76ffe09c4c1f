// Stand-in for the engine's ScreenCapture: nothing is rendered, so there is no picture to save.
namespace UnityEngine
{
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename) { }
    }
}
