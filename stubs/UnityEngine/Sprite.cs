// Stand-in for the engine's Sprite.
namespace UnityEngine
{
    public class Sprite : UnityEngine.Object { }
}
