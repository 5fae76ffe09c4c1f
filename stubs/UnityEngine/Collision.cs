// Stand-in for the engine's Collision: what a physics contact reports (with no physics world, only
// code that makes one raises it).
namespace UnityEngine
{
    public class Collision
    {
        internal Collision(Collider collider, ContactPoint[] contacts) { this.collider = collider; this.contacts = contacts; }

        public Collider collider { get; }
        public ContactPoint[] contacts { get; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
    }
}
