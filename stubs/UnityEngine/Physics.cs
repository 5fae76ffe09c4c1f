// Stand-in for the engine's Physics: no simulation, but the casts answer from the scene. A cast
// tests the enabled colliders of active objects by their world bounds (a sphere cast: the bounds
// grown by its radius), on the layers of its mask, within its distance, triggers as its setting
// says (the engine's default hits them); a collider that holds the cast's origin is not hit, nor one
// that the cast meets only at its very end (a ray cast to a point on a floor, such as the feet of
// the one standing there). The nearest hit is given with its point, normal and distance. The
// transform sync setting is held.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2); // every layer but "Ignore Raycast"

        public static bool autoSyncTransforms { get; set; } = true;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(origin, 0f, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(ray.origin, 0f, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(origin, radius, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        static bool Cast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction triggers)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return false;
            float nearest = maxDistance;
            bool found = false;
            foreach (Collider c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && triggers == QueryTriggerInteraction.Ignore)) continue;
                Bounds b = c.bounds;
                b.Expand(Vector3.one * (2f * radius));
                if (!Enters(b, origin, dir, out float t, out int axis) || t > nearest || maxDistance - t < 1e-4f) continue;
                var normal = Vector3.zero;
                normal[axis] = dir[axis] > 0f ? -1f : 1f;
                hitInfo = new RaycastHit(c, origin + dir * t - normal * radius, normal, t);
                nearest = t;
                found = true;
            }
            return found;
        }

        /// Where a ray from outside enters a box (slab test): the distance and the axis of the face.
        internal static bool Enters(Bounds b, Vector3 origin, Vector3 dir, out float near, out int axis)
        {
            near = float.NegativeInfinity;
            float far = float.PositiveInfinity;
            axis = 0;
            Vector3 min = b.min, max = b.max;
            for (int i = 0; i < 3; i++)
            {
                if (dir[i] == 0f)
                {
                    if (origin[i] < min[i] || origin[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - origin[i]) / dir[i], t2 = (max[i] - origin[i]) / dir[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > near) { near = t1; axis = i; }
                far = Mathf.Min(far, t2);
            }
            return near >= 0f && near <= far;
        }

        /// The enabled colliders on the active objects of the loaded scenes.
        internal static IEnumerable<Collider> Colliders()
        {
            foreach (GameObject go in EngineLoop.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (c is Collider collider && collider.enabled && !collider.destroyed) yield return collider;
            }
        }

        /// Whether two boxes overlap (touching counts).
        internal static bool Overlap(Bounds a, Bounds b) =>
            a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y && a.min.z <= b.max.z && b.min.z <= a.max.z;
    }
}
