// Stand-in for the engine's GUI.
namespace UnityEngine
{
    public class GUI { }
}
