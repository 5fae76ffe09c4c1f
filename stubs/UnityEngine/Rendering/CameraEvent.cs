// Stand-in for the engine's CameraEvent.
namespace UnityEngine.Rendering
{
    public enum CameraEvent { BeforeImageEffects }
}
