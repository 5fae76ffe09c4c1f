// Stand-in for the minimap asset's map: keeps the icons on the map, the shapes it last drew (by
// layer), the display configuration and the image it draws into; nothing is rendered.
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

        /// Draws the map again from the live shapes, lower layers first.
        public void Generate() => drawn = FindObjectsOfType<DMMapShape>().OrderBy(s => s.layer).ToList();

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
