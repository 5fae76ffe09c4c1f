// Stand-in for the engine's ColorBlock.
namespace UnityEngine.UI
{
    public struct ColorBlock { }
}
