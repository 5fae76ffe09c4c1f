// Stand-in for the engine's Rigidbody.
namespace UnityEngine
{
    public class Rigidbody : UnityEngine.Component { }
}
