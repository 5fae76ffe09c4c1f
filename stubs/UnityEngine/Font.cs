// Stand-in for the engine's Font: a blank placeholder (the game only names the type).
namespace UnityEngine
{
    public class Font : Object { }
}
