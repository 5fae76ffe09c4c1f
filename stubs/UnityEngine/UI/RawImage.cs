// Stand-in for the engine's RawImage.
namespace UnityEngine.UI
{
    public class RawImage : UnityEngine.UI.Graphic { }
}
