using TMPro;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// One part's slot in the older workbench's parts locker. It shows the part dark until the
    /// part is known (used by a visible upgrade or held), then bright when it can be built (or, in
    /// recycle mode, recycled) and dimmed when not, with the count held. Hovering shows the part's
    /// overlay; clicking builds the part from materials or recycles one into materials.
    /// </summary>
    public class PartElement : MonoBehaviour, IPointerClickHandler, ISubmitHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public PartItem     part;
        public PartOverlay  overlay;

        [Header("Display")]
        public Image            icon;
        public TextMeshProUGUI  countText;
        public Color            unknownColour   = Color.black;
        public Color            readyColour     = Color.white;
        public Color            unreadyColour   = Color.grey;

        [Header("Audio")]
        public string           build;
        public string           recycle;
        public string           cantBuild;

        private WorkbenchScreen screen;
        private bool            crafted;
        private bool            canBuild;
        private int             count;

        public void init(WorkbenchScreen screen)
        {
            this.screen = screen;
        }

        public WorkbenchScreen getScreen()
        {
            return screen;
        }

        public int getInventoryCount()
        {
            return inventory().getUnitCount(part);
        }

        public void setDisplayState(bool crafted, bool canBuild, int count)
        {
            this.crafted    = crafted;
            this.canBuild   = canBuild;
            this.count      = count;
            refreshDisplay();
        }

        public void refreshDisplay()
        {
            bool ready = screen != null && screen.getPartsRecycling() ? count > 0 : canBuild;
            if (icon != null)
            {
                icon.color = !crafted ? unknownColour : ready ? readyColour : unreadyColour;
            }
            if (countText != null)
            {
                countText.text = crafted && count > 0 ? "x" + count : string.Empty;
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            onClick();
        }

        public void OnSubmit(BaseEventData eventData)
        {
            onClick();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Unknown parts give nothing away.
            if (crafted && overlay != null && screen != null)
            {
                screen.hidePartOverlays();
                overlay.show(this);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (overlay != null && overlay.isShowing(this))
            {
                overlay.gameObject.SetActive(false);
            }
        }

        private void onClick()
        {
            if (part == null || screen == null || !crafted)
            {
                return;
            }
            PlayerPersistence player = Campaign.instance.getPlayer();
            FL_PlayerInventory playerInventory = player.GetComponent<FL_PlayerInventory>();
            if (screen.getPartsRecycling() ? getInventoryCount() <= 0 : !part.canBuildFrom(playerInventory))
            {
                playSound(cantBuild);
                return;
            }
            if (screen.getPartsRecycling())
            {
                part.recycleFor(playerInventory, player.GetComponent<Character>());
                playSound(recycle);
            }
            else
            {
                part.buildFor(playerInventory);
                playSound(build);
            }
            // The parts held decide how far each upgrade is, and the inventory tab lists them.
            player.GetComponent<Upgrades>().refreshStates();
            if (ProfileTabs.instance != null)
            {
                ProfileTabs.instance.RefreshInvTab();
            }
            Campaign.instance.Save(null);
            // Every slot's state may change with the materials.
            screen.refreshParts();
            if (overlay != null && overlay.isShowing(this))
            {
                overlay.show(this);
            }
        }

        private void playSound(string audioEvent)
        {
            if (!string.IsNullOrEmpty(audioEvent))
            {
                AkSoundEngine.PostEvent(audioEvent, gameObject);
            }
        }

        private FL_PlayerInventory inventory()
        {
            return Campaign.instance.getPlayer().GetComponent<FL_PlayerInventory>();
        }
    }
}
