// Stand-in for the engine's GUIContent.
namespace UnityEngine
{
    public class GUIContent { }
}
