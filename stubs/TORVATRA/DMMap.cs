// Stand-in for the minimap asset's map: keeps the icons on the map, the shapes it last drew (by
// layer) and the area they cover, the display configuration and the image it draws into; nothing
// is rendered, but each icon's marker stands where its owner stands on the map.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TORVATRA
{
    public class DMMap : MonoBehaviour
    {
        public static DMMap instance;

        public Canvas canvas;
        public List<DMMapIcon> icons = new List<DMMapIcon>();

        internal GameObject iconContainer;
        internal RawImage image, overlay;
        internal RectTransform miniPosition, fullscreenPosition;
        internal int config;
        internal List<DMMapShape> drawn = new List<DMMapShape>();

        void Awake() => instance = this;
        void OnDestroy() { if (instance == this) instance = null; }

        internal Bounds? area;

        /// Draws the map again from the live shapes, lower layers first, over the area their points cover.
        public void Generate()
        {
            drawn = FindObjectsOfType<DMMapShape>().OrderBy(s => s.layer).ToList();
            area = null;
            foreach (Component point in drawn.SelectMany(s => s.points).Where(p => p != null))
            {
                var at = new Bounds(point.transform.position, Vector3.zero);
                if (area is Bounds b) { b.Encapsulate(at); at = b; }
                area = at;
            }
        }

        /// Where a world point stands in the icon holder: its x and z within the drawn area, fitted
        /// into the holder's rect (x to the right, z up); null before anything is drawn.
        internal Vector2? Place(Vector3 world)
        {
            if (!(area is Bounds b) || iconContainer == null || !(iconContainer.transform is RectTransform holder)) return null;
            Rect r = holder.rect;
            float scale = Mathf.Min(r.width / Mathf.Max(b.size.x, 0.001f), r.height / Mathf.Max(b.size.z, 0.001f));
            return r.center + new Vector2(world.x - b.center.x, world.z - b.center.z) * scale;
        }

        public void LoadConfig(int index) => config = index;

        public void SwitchImage(RawImage target) => image = target;

        /// Moves the map onto the player's HUD: its canvas, icon holder, images and the two places it
        /// is shown (minimap and full screen); then draws it.
        public void StartFromPlayer(Canvas hudCanvas, GameObject iconHolder, RawImage mapImage, RectTransform miniUIPosition,
            RectTransform fullscreenUIPosition, RawImage overlayImage)
        {
            canvas = hudCanvas; iconContainer = iconHolder; image = mapImage; overlay = overlayImage;
            miniPosition = miniUIPosition; fullscreenPosition = fullscreenUIPosition;
            foreach (DMMapIcon icon in icons)
                if (icon.iconGO != null && iconHolder != null) icon.iconGO.transform.SetParent(iconHolder.transform, false);
            Generate();
        }
    }
}
