// Stand-in for the engine's Texture.
namespace UnityEngine
{
    public class Texture : UnityEngine.Object { }
}
