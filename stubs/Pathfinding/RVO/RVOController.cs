// Stand-in for the A* Pathfinding Project's local-avoidance mover: moves its object at the velocity
// it is given each frame (no other agents are avoided) unless locked; a rigidbody on the object moves
// with it, at that velocity.
using UnityEngine;

namespace Pathfinding.RVO
{
    public class RVOController : MonoBehaviour
    {
        public Vector3 center;
        public float height;
        public bool locked;

        Vector3 desired;
        public Vector3 velocity { get; private set; }

        public void Move(Vector3 velocity) => desired = velocity;

        void Update()
        {
            velocity = locked ? Vector3.zero : desired;
            transform.position += velocity * Time.deltaTime;
            Rigidbody body = GetComponent<Rigidbody>();
            if (body != null) body.velocity = velocity;
        }
    }
}
