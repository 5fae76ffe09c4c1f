// Stand-in for the minimap asset's icon: a marker object (a copy of iconPrefab, with an Image or a
// Text) that stands for its owner on the map while registered, at its owner's place on the map;
// hidden while disabled.
using UnityEngine;
using UnityEngine.UI;

namespace TORVATRA
{
    public class DMMapIcon : MonoBehaviour
    {
        public GameObject iconPrefab;
        public bool noLegendEntry;
        public bool disabled;
        public float localScaleMultiplier = 1f;

        public GameObject iconGO;
        public Image iconImage;
        Vector3 baseScale = Vector3.one;

        void Start() => Init();

        /// Puts the icon on the map (again), making its marker when it has none.
        public void Init()
        {
            DMMap map = DMMap.instance;
            if (iconGO == null)
            {
                iconGO = iconPrefab != null ? Instantiate(iconPrefab) : new GameObject(name + "_icon");
                iconGO.name = iconPrefab != null ? iconPrefab.name : name + "_icon";
                baseScale = iconGO.transform.localScale;
                iconImage = iconGO.GetComponent<Image>();
                if (map != null && map.iconContainer != null) iconGO.transform.SetParent(map.iconContainer.transform, false);
            }
            if (map != null && !map.icons.Contains(this)) map.icons.Add(this);
        }

        /// Takes the icon off the map and removes its marker.
        public void OnDestroy()
        {
            if (DMMap.instance != null) DMMap.instance.icons.Remove(this);
            if (iconGO != null) Destroy(iconGO);
            iconGO = null; iconImage = null;
        }

        /// Removes the icon component itself (its marker goes with it).
        public void Destroy() => Destroy(this);

        void Update()
        {
            if (iconGO == null) return;
            iconGO.SetActive(!disabled);
            iconGO.transform.localScale = baseScale * localScaleMultiplier;
            DMMap map = DMMap.instance;
            if (map != null && map.iconContainer != null && iconGO.transform.parent == map.iconContainer.transform && map.Place(transform.position) is Vector2 at)
                iconGO.transform.localPosition = at;
        }
    }
}
