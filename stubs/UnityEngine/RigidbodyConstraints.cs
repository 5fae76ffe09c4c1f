// Stand-in for the engine's RigidbodyConstraints.
namespace UnityEngine
{
    public enum RigidbodyConstraints {  }
}
