// Stand-in for the engine's CameraEvent: the point of a camera's rendering where a command buffer runs.
namespace UnityEngine.Rendering
{
    public enum CameraEvent { BeforeImageEffects }
}
