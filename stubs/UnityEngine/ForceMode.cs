// Stand-in for the engine's ForceMode: how a force given to a Rigidbody changes its velocity.
namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
}
