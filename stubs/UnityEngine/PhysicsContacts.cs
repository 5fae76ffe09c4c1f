// Stand-in for the engine's physics step, taken once a frame after FixedUpdate unless the game is
// paused: the bodies that are not kinematic move (Rigidbody.Step), then the contacts are reported
// (there is no other simulation: the rest is where the game put it). Colliders touch when their
// world bounds overlap. A trigger that the collider of a CharacterController or of a Rigidbody
// starts, keeps or stops touching gets OnTriggerEnter, OnTriggerStay or OnTriggerExit, sent to both
// colliders' objects (and to the object of each one's rigidbody) with the other collider; a pair
// that a disabled or destroyed collider leaves ends without a message, as in the engine. Two solid
// colliders, one on a non-kinematic Rigidbody, send OnCollisionEnter and OnCollisionStay alike,
// the contact on the face of least overlap, its normal pointing at the receiver.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class PhysicsContacts
    {
        static HashSet<(Collider, Collider)> triggers = new HashSet<(Collider, Collider)>();
        static HashSet<(Collider, Collider)> collisions = new HashSet<(Collider, Collider)>();

        internal static void Step()
        {
            // A paused game (time scale 0) takes no physics step.
            if (Time.timeScale <= 0f) return;
            foreach (Rigidbody body in EngineLoop.LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Rigidbody>()).ToList())
                body.Step(Time.fixedUnscaledDeltaTime * Time.timeScale);
            Collider[] all = Physics.Colliders().ToArray();
            Bounds[] bounds = all.Select(c => c.bounds).ToArray();
            Rigidbody[] bodies = all.Select(c => c.attachedRigidbody).ToArray();
            var touching = new List<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
            {
                if (!(all[i] is CharacterController) && bodies[i] == null) continue;
                for (int j = 0; j < all.Length; j++)
                {
                    // A pair of two movers is taken once, from the first.
                    bool moves = all[j] is CharacterController || bodies[j] != null;
                    if (j == i || (moves && j < i) || all[i].gameObject == all[j].gameObject || (bodies[i] != null && bodies[i] == bodies[j])
                        || !Physics.Overlap(bounds[i], bounds[j])) continue;
                    touching.Add((all[i], all[j]));
                }
            }
            var nowTriggers = new HashSet<(Collider, Collider)>(touching.Where(p => p.Item1.isTrigger || p.Item2.isTrigger));
            var nowCollisions = new HashSet<(Collider, Collider)>(touching.Where(p => !p.Item1.isTrigger && !p.Item2.isTrigger && (Dynamic(p.Item1) || Dynamic(p.Item2))));
            var left = triggers.Where(p => !nowTriggers.Contains(p) && Live(p.Item1) && Live(p.Item2)).ToList();
            var oldTriggers = triggers;
            var oldCollisions = collisions;
            triggers = nowTriggers;
            collisions = nowCollisions;

            foreach (var (a, b) in nowTriggers)
            {
                string message = oldTriggers.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
                Send(a, message, b);
                Send(b, message, a);
            }
            foreach (var (a, b) in left)
            {
                Send(a, "OnTriggerExit", b);
                Send(b, "OnTriggerExit", a);
            }
            foreach (var (a, b) in nowCollisions)
            {
                string message = oldCollisions.Contains((a, b)) ? "OnCollisionStay" : "OnCollisionEnter";
                Send(a, message, Contact(a.bounds, b));
                Send(b, message, Contact(b.bounds, a));
            }
        }

        static bool Dynamic(Collider c) => c.attachedRigidbody != null && !c.attachedRigidbody.isKinematic;
        static bool Live(Collider c) => c != null && c.enabled && c.gameObject.activeInHierarchy;

        /// To the collider's object and its rigidbody's.
        static void Send(Collider c, string message, object value)
        {
            var targets = new List<GameObject> { c.gameObject };
            Rigidbody body = c.attachedRigidbody;
            if (body != null && body.gameObject != c.gameObject) targets.Add(body.gameObject);
            Messages.Send(targets, message, value, SendMessageOptions.DontRequireReceiver);
        }

        /// What the receiver's collision with the other reports: the point on the other's face of
        /// least overlap nearest the receiver's centre, the normal pointing out of that face.
        static Collision Contact(Bounds mine, Collider other)
        {
            Bounds theirs = other.bounds;
            Vector3 normal = Normal(mine, theirs);
            int axis = normal.x != 0f ? 0 : normal.y != 0f ? 1 : 2;
            Vector3 point = mine.center;
            for (int i = 0; i < 3; i++) point[i] = Mathf.Clamp(point[i], theirs.min[i], theirs.max[i]);
            point[axis] = normal[axis] > 0f ? theirs.max[axis] : theirs.min[axis];
            return new Collision(other, new[] { new ContactPoint(point, normal) });
        }

        /// The normal of the other's face of least overlap with the receiver's box, pointing at the receiver.
        internal static Vector3 Normal(Bounds mine, Bounds theirs)
        {
            int axis = 0;
            float least = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float depth = Mathf.Min(mine.max[i], theirs.max[i]) - Mathf.Max(mine.min[i], theirs.min[i]);
                if (depth < least) { least = depth; axis = i; }
            }
            var normal = Vector3.zero;
            normal[axis] = mine.center[axis] >= theirs.center[axis] ? 1f : -1f;
            return normal;
        }
    }
}
