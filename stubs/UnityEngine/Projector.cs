// Stand-in for the engine's Projector.
namespace UnityEngine
{
    public class Projector : UnityEngine.Behaviour { }
}
