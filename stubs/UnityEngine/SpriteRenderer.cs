// Stand-in for the engine's SpriteRenderer.
namespace UnityEngine
{
    public class SpriteRenderer : UnityEngine.Renderer { }
}
