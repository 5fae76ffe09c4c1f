// Stand-in for the engine's ScreenCapture.
namespace UnityEngine
{
    public class ScreenCapture { }
}
