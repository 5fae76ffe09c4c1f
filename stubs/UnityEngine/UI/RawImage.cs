// Stand-in for the engine's RawImage: a graphic showing a texture (the game only names the type).
namespace UnityEngine.UI
{
    public class RawImage : Graphic { }
}
