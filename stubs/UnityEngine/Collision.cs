// Stand-in for the engine's Collision.
namespace UnityEngine
{
    public class Collision { }
}
