// Stand-in for the engine's GUIStyle.
namespace UnityEngine
{
    public class GUIStyle { }
}
