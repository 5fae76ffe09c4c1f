// Stand-in for the engine's Projector: a projected decal that can be switched on and off; nothing is drawn.
namespace UnityEngine
{
    public class Projector : Behaviour { }
}
