// Stand-in for the engine's CanvasScaler.
namespace UnityEngine.UI
{
    public class CanvasScaler : UnityEngine.EventSystems.UIBehaviour { }
}
