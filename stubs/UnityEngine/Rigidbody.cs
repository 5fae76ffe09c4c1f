// Stand-in for the engine's Rigidbody: there is no physics world to move it, but it holds its
// velocities and settings, and forces change the velocities as they would (unit inertia; frozen axes
// and kinematic bodies are not pushed).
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
