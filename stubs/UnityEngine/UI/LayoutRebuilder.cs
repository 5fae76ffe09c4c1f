// Stand-in for the engine's LayoutRebuilder.
namespace UnityEngine.UI
{
    public class LayoutRebuilder { }
}
