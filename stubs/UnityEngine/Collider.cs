// Stand-in for the engine's Collider: a shape on a GameObject with its world bounds, solid or a
// trigger volume; the casts (Physics) and the contact pass (PhysicsContacts) test it by its bounds.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        /// World-space box around the shape; a collider of no known shape is a point at its object.
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        /// World box around a local box (centre, half sizes) carried through the object's transform.
        internal Bounds WorldBox(Vector3 center, Vector3 extents)
        {
            Vector3 c = transform.TransformPoint(center);
            var b = new Bounds(c, Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1);
                b.Encapsulate(new Bounds(transform.TransformPoint(center + Vector3.Scale(extents, corner)), Vector3.zero));
            }
            return b;
        }
    }
}
