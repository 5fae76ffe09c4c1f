// Stand-in for the engine's ContactPoint: a point of contact and its surface normal.
namespace UnityEngine
{
    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point, Vector3 normal) { this.point = point; this.normal = normal; }

        public Vector3 point { get; }
        public Vector3 normal { get; }
    }
}
