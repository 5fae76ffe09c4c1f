/*
 * Drives the loadout screen. On start it fetches the player's components, unloads each weapon
 * type, then fills every slot's buttons with the items the player may pick. Choosing an item
 * passes the slot and item index to EquipmentSlots, then restyles all buttons against each slot's
 * selectedIndex. Buttons are refilled whenever the page is navigated to. On leaving, a character
 * with the READY_FOR_ANYTHING trait gets one random unselected item as an extra.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadoutManager : MonoBehaviour, IPageNavigateListener {

    [System.Serializable]
    public class SlotInterface {
        public Text title;
        public LoadoutItemButton[] buttons;
    }

    public SlotInterface[] slots;

    // externals gubbins
    protected EquipmentSlots equipmentSlots;
    protected FL_PlayerInventory inventory;
    protected Upgrades upgrades;
    protected Character character;

    private void Start() {
        PlayerPersistence player = Campaign.instance.getPlayer();
        equipmentSlots = player.GetComponent<EquipmentSlots>();
        inventory = player.GetComponent<FL_PlayerInventory>();
        upgrades = player.GetComponent<Upgrades>();
        character = player.GetComponent<Character>();

        // reset the loadout when we start here.
        FL_UnitBankType[] typesToEmpty = inventory.weaponTypes;
        foreach (FL_UnitBankType tp in typesToEmpty) {
            inventory.TryUnload(tp, 0);
        }

        populateButtons();
    }

    protected void populateButtons() {
        for (int s=0; s<slots.Length; s++) {
            if (s<equipmentSlots.slots.Count) {
                SlotInterface slotInterface = slots[s];
                EquipmentSlots.Slot slot = equipmentSlots.slots[s];
                slotInterface.title.text = slot.name;

                int choices = 0;
                // populate items
                int availableIndex = 0;
                // availableIndex carries across buttons, so each item fills at most one button and
                // items at upgrade level 0 are skipped. For example, items [A level 0, B level 2,
                // C level 1] with three buttons give "B Mk 2" and "C", and the third button is
                // hidden.
                for (int b=0; b<slotInterface.buttons.Length; b++) {
                    bool buttonSet = false;
                    while (!buttonSet && (availableIndex < slot.itemTypes.Count)) {
                        vp_ItemType item = slot.itemTypes[availableIndex];
                        FL_UnitBankType bankType = item as FL_UnitBankType;
                        string name = bankType != null ? bankType.singularName : slot.itemTypes[availableIndex].DisplayName;
                        // Without an Upgrades component every item counts as level 1, so it is
                        // offered and gets no Mk suffix.
                        int level = 1;
                        if (upgrades != null) {
                            level = upgrades.getLevel(item);
                        }
                        if (level>0) {
                            if (level>1) {
                                name+= @" Mk "+level;
                            }
                            // count the number of ammo remaining
                            vp_UnitBankType unitBankType = item as vp_UnitBankType;
                            if (unitBankType!=null) {
                                // The bracketed figure adds GetUnitCount of the bank's unit to
                                // getBankTypeUnitCount of the bank type; for example, 12 and 30
                                // show as [42].
                                name += @" [" + (inventory.GetUnitCount(unitBankType.Unit) + inventory.getBankTypeUnitCount(unitBankType)) + @"]";
                            }
                            slotInterface.buttons[b].init(this, s, b, availableIndex, name);
                            choices++;
                            buttonSet = true;
                        }
                        availableIndex++;
                    }
                    slotInterface.buttons[b].gameObject.SetActive(buttonSet);
                }
                // Buttons fill in order, so a lone choice always sits in buttons[0]. Its itemIndex
                // is a position in slot.itemTypes, not the button index.
                if (choices==1) {
                    // no need for a player choice between 1 item, select it for them.
                    onItemSelect(s, slotInterface.buttons[0].itemIndex);
                }
                slots[s].title.gameObject.SetActive(true);
            }
            else {
                // UI slots beyond the number of equipment slots only have their title hidden, and
                // their buttons are left untouched.
                slots[s].title.gameObject.SetActive(false);
            }
        }
        refreshButtonStates();
    }

    public void onItemSelect(int slotIndex, int itemIndex) {
        equipmentSlots.selectItem(slotIndex, itemIndex);
        refreshButtonStates();
    }

    protected void refreshButtonStates() {
        for (int s = 0; s < slots.Length; s++) {
            if (s < equipmentSlots.slots.Count) {
                SlotInterface slotInterface = slots[s];
                EquipmentSlots.Slot slot = equipmentSlots.slots[s];

                for (int b = 0; b < slotInterface.buttons.Length; b++) {
                    slotInterface.buttons[b].setSelected(slotInterface.buttons[b].itemIndex == slot.selectedIndex);
                }
            }
        }
    }

    public void onNavigateTo() {
        populateButtons();
    }

    public void onArriveAt() {
    }

    public void onLeave() {
        if (character.hasTrait(CharacterTrait.Tag.READY_FOR_ANYTHING)) {
            // grant one random extra non selected pickup each mission
            List<vp_ItemType> nonSelectedItems = new List<vp_ItemType>();
            for (int s = 0; s < slots.Length && s < equipmentSlots.slots.Count; s++) {
                SlotInterface slotInterface = slots[s];
                EquipmentSlots.Slot slot = equipmentSlots.slots[s];

                for (int b = 0; b < slotInterface.buttons.Length; b++) {
                    // Hidden buttons are skipped because they offer no item on screen, and each
                    // remaining unselected choice is equally likely to be picked.
                    if ((slot.selectedIndex != slotInterface.buttons[b].itemIndex) && (slotInterface.buttons[b].gameObject.activeSelf)) {
                        nonSelectedItems.Add(slot.itemTypes[slotInterface.buttons[b].itemIndex]);
                    }
                }
            }
            if (nonSelectedItems.Count > 0) {
                // Random.Range with int arguments excludes the upper bound, so the index stays
                // inside the list. If nothing qualifies, extraItem keeps its previous value.
                equipmentSlots.extraItem = nonSelectedItems[Random.Range(0, nonSelectedItems.Count)];
            }
        }
    }
}
