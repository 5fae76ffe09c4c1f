// Stand-in for the engine's Collision: what a contact between solid colliders reports (the other
// collider and the contact points; PhysicsContacts makes them).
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
