// Stand-in for the engine's SplashScreen.
namespace UnityEngine.Rendering
{
    public class SplashScreen { }
}
