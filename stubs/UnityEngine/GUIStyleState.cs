// Stand-in for the engine's GUIStyleState: a style's text colour, held as set.
namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }
}
