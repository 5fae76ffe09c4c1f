// Stand-in for the engine's MaterialPropertyBlock.
namespace UnityEngine
{
    public class MaterialPropertyBlock { }
}
