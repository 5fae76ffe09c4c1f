// Stand-in for the engine's Screen.
namespace UnityEngine
{
    public static class Screen { }
}
