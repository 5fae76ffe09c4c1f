// Stand-in for the engine's Text.
namespace UnityEngine.UI
{
    public class Text : UnityEngine.UI.Graphic { }
}
