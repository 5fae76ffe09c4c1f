// Stand-in for the engine's ColorUtility.
namespace UnityEngine
{
    public class ColorUtility { }
}
