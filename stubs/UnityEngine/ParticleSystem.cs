// Stand-in for the engine's ParticleSystem.
namespace UnityEngine
{
    public class ParticleSystem : UnityEngine.Component { }
}
