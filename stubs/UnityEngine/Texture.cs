// Stand-in for the engine's Texture: a blank placeholder with a size; no pixels.
namespace UnityEngine
{
    public class Texture : Object
    {
        protected Texture() { }
        public int width { get; internal set; }
        public int height { get; internal set; }
    }
}
