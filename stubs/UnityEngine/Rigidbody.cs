// Stand-in for the engine's Rigidbody: it holds its velocities and settings, and forces change the
// velocities as they would (unit inertia; frozen axes and kinematic bodies are not pushed). Each
// physics step (PhysicsContacts) a body that is not kinematic falls if it uses gravity and moves by
// its velocity, its colliders' box swept along the way: the first solid collider that the box meets
// (one already touched, if the move goes into it) stops it there, a hair (0.1 mm) into its face, so
// that the contact pass reports the collision; a collider that holds the box's centre (what it was
// thrown from) does not. It does not turn.
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        internal float mass = 1f;
        internal Vector3 angularVelocity;

        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            Vector3 dv = Change(force, mode);
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) dv.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) dv.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) dv.z = 0f;
            velocity += dv;
        }

        /// A force at a world point also turns the body about its centre.
        public void AddForceAtPosition(Vector3 force, Vector3 position)
        {
            AddForce(force);
            AddTorque(Vector3.Cross(position - transform.position, force));
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            Vector3 dw = Change(torque, mode);
            if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0) dw.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0) dw.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0) dw.z = 0f;
            angularVelocity += dw;
        }

        /// One physics step of dt seconds: gravity, then the move (see the top).
        internal void Step(float dt)
        {
            if (isKinematic) return;
            if (useGravity) velocity += new Vector3(0f, -9.81f, 0f) * dt;
            Vector3 move = velocity * dt;
            float travel = move.magnitude;
            if (travel == 0f) return;
            Vector3 dir = move / travel;
            bool stopped = false;
            var into = Vector3.zero;
            ILookup<bool, Collider> solid = Physics.Colliders().Where(c => !c.isTrigger).ToLookup(c => c.attachedRigidbody == this);
            Collider[] own = solid[true].ToArray();
            if (own.Length > 0)
            {
                Bounds box = own[0].bounds;
                foreach (Collider c in own) box.Encapsulate(c.bounds);
                foreach (Collider other in solid[false])
                {
                    Bounds b = other.bounds;
                    if (b.Contains(box.center)) continue;
                    float t = 0f;
                    int axis = -1;
                    if (Physics.Overlap(box, b))
                    {
                        if (Vector3.Dot(move, PhysicsContacts.Normal(box, b)) >= 0f) continue;
                    }
                    else
                    {
                        b.Expand(box.size);
                        if (!Physics.Enters(b, box.center, dir, out t, out axis)) continue;
                    }
                    if (t > travel) continue;
                    travel = t;
                    stopped = true;
                    into = Vector3.zero;
                    if (axis >= 0) into[axis] = Mathf.Sign(dir[axis]) * 1e-4f;
                }
            }
            transform.position += dir * travel + into;
            if (stopped) velocity = Vector3.zero;
        }

        // A force acts over one physics step (a frame here); an impulse at once.
        Vector3 Change(Vector3 f, ForceMode mode)
        {
            float step = Time.fixedUnscaledDeltaTime * Time.timeScale;
            switch (mode)
            {
                case ForceMode.Impulse: return f / mass;
                case ForceMode.VelocityChange: return f;
                case ForceMode.Acceleration: return f * step;
                default: return f * step / mass;
            }
        }
    }
}
