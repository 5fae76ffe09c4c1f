// Stand-in for the engine's CapsuleCollider: a capsule (centre, radius, height along an axis, local
// to its object).
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// The axis of the height: 0 = x, 1 = y, 2 = z.
        public int direction { get; set; } = 1;

        public override Bounds bounds => WorldBox(center, CapsuleExtents(radius, height, direction));

        internal static Vector3 CapsuleExtents(float radius, float height, int axis)
        {
            Vector3 e = Vector3.one * radius;
            e[axis] = Mathf.Max(radius, height * 0.5f);
            return e;
        }
    }
}
