// Stand-in for the engine's Profiler.
namespace UnityEngine.Profiling
{
    public class Profiler { }
}
