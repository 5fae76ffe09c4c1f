// Stand-in for the engine's Profiler: the managed heap in use, as the runtime reports it.
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static long GetMonoUsedSizeLong() => System.GC.GetTotalMemory(false);
    }
}
