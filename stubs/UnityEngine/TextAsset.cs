// Stand-in for the engine's TextAsset.
namespace UnityEngine
{
    public class TextAsset : UnityEngine.Object { }
}
