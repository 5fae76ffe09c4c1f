// Stand-in for the engine's DataUtility.
namespace UnityEngine.Sprites
{
    public class DataUtility { }
}
