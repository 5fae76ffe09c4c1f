// Stand-in for the engine's CharacterController: an upright capsule that Move carries through the
// world; with no physics world nothing blocks it, and its velocity is that of its last move.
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
            return CollisionFlags.None;
        }

        public override Bounds bounds => WorldBox(center, CapsuleCollider.CapsuleExtents(radius, height, 1));
    }
}
