// Stand-in for the engine's Shader.
namespace UnityEngine
{
    public class Shader : UnityEngine.Object { }
}
