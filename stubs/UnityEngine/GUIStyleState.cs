// Stand-in for the engine's GUIStyleState.
namespace UnityEngine
{
    public class GUIStyleState { }
}
