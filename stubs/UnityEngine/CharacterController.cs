// Stand-in for the engine's CharacterController.
namespace UnityEngine
{
    public class CharacterController : UnityEngine.Collider { }
}
