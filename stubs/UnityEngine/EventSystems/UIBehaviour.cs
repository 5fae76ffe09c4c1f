// Stand-in for the engine's UIBehaviour.
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : UnityEngine.MonoBehaviour { }
}
