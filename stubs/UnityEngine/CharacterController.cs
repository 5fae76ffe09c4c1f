// Stand-in for the engine's CharacterController: an upright capsule that Move carries through the
// world; nothing blocks it (there is no solving), but each solid collider its box then touches
// (its own object's and children's aside) is reported to its object by OnControllerColliderHit.
// Its velocity is that of its last move.
using System.Linq;

namespace UnityEngine
{
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public bool detectCollisions { get; set; } = true;
        public Vector3 velocity { get; private set; }

        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 from = transform.position;
            transform.position = from + motion;
            velocity = Time.deltaTime > 0f ? (transform.position - from) / Time.deltaTime : Vector3.zero;
            Bounds box = bounds;
            foreach (Collider hit in Physics.Colliders().Where(c => !c.isTrigger && !c.transform.IsChildOf(transform) && Physics.Overlap(box, c.bounds)).ToArray())
                gameObject.SendMessage("OnControllerColliderHit", new ControllerColliderHit(hit), SendMessageOptions.DontRequireReceiver);
            return CollisionFlags.None;
        }

        public override Bounds bounds => WorldBox(center, CapsuleCollider.CapsuleExtents(radius, height, 1));
    }
}
