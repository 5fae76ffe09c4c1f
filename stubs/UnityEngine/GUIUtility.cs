// Stand-in for the engine's GUIUtility.
namespace UnityEngine
{
    public class GUIUtility { }
}
