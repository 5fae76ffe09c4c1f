// Stand-in for the engine's Texture2D.
namespace UnityEngine
{
    public class Texture2D : UnityEngine.Texture { }
}
