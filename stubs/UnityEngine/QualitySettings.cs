// Stand-in for the engine's QualitySettings.
namespace UnityEngine
{
    public class QualitySettings { }
}
