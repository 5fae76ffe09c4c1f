// Stand-in for the engine's BoxCollider: a box (centre and size, local to its object).
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds => WorldBox(center, size * 0.5f);
    }
}
