// Stand-in for the engine's Renderer.
namespace UnityEngine
{
    public class Renderer : UnityEngine.Component { }
}
