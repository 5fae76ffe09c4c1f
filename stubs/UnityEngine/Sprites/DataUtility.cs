// Stand-in for the engine's sprite DataUtility: where a sprite lies in its texture, in 0..1 units.
namespace UnityEngine.Sprites
{
    public class DataUtility
    {
        /// (left, bottom, right, top) of the sprite's rect; the stand-in's sprites have no border.
        public static Vector4 GetInnerUV(Sprite sprite)
        {
            Texture2D t = sprite.texture;
            if (t == null || t.width == 0 || t.height == 0) return Vector4.zero;
            Rect r = sprite.rect;
            return new Vector4(r.xMin / t.width, r.yMin / t.height, r.xMax / t.width, r.yMax / t.height);
        }
    }
}
