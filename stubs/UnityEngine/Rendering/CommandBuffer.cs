// Stand-in for the engine's CommandBuffer.
namespace UnityEngine.Rendering
{
    public class CommandBuffer { }
}
