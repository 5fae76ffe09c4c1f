// Stand-in for the engine's ControllerColliderHit: the collider a CharacterController ran into.
namespace UnityEngine
{
    public class ControllerColliderHit
    {
        readonly Collider hit;
        internal ControllerColliderHit(Collider collider) { hit = collider; }

        public GameObject gameObject => hit != null ? hit.gameObject : null;
    }
}
