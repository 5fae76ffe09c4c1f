// Stand-in for the engine's Material.
namespace UnityEngine
{
    public class Material : UnityEngine.Object { }
}
