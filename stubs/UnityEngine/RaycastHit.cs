// Stand-in for the engine's RaycastHit: where a cast hit which collider.
namespace UnityEngine
{
    public struct RaycastHit
    {
        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            this.collider = collider; this.point = point; this.normal = normal; this.distance = distance;
        }

        public Collider collider { get; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; }
        public float distance { get; }
        public Transform transform => collider != null ? collider.transform : null;
    }
}
