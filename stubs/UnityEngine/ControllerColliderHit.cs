// Stand-in for the engine's ControllerColliderHit.
namespace UnityEngine
{
    public class ControllerColliderHit { }
}
