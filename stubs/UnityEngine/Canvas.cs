// Stand-in for the engine's Canvas.
namespace UnityEngine
{
    public class Canvas : UnityEngine.Behaviour { }
}
