// Stand-in for the engine's SystemInfo.
namespace UnityEngine
{
    public class SystemInfo { }
}
