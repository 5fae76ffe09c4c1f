/*
 * Shows one loadout choice. init records the equipment slot and item index it stands for and sets
 * its label, a click reports that pair to the LoadoutManager, and selection is shown by scaling
 * the button's image.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadoutItemButton : MonoBehaviour {
    public Color selectedColour;
    public Color unselectedColour;
    protected LoadoutManager manager;
    protected Button button;
    public int slotIndex;
    protected int buttonIndex;
    public int itemIndex;
    public Text text;
    public float selectedScale = 1.25f;

    public void Awake() {
        text = GetComponentInChildren<Text>();
    }

    public void init(LoadoutManager manager, int slotIndex, int buttonIndex, int itemIndex, string name) {
        this.manager = manager;
        this.slotIndex = slotIndex;
        this.buttonIndex = buttonIndex;
        this.itemIndex = itemIndex;
        text.text = name;
    }

    /// <summary>
    /// manager is only set by init, so init must run before a click is handled.
    /// </summary>
    public void onClick() {
        manager.onItemSelect(slotIndex, itemIndex);
    }

    public void setSelected(bool selected) {
        if (button == null) {
            button = GetComponent<Button>();
        }
        button.image.transform.localScale = new Vector3(selected ? selectedScale : 1f, selected ? selectedScale : 1f, selected ? selectedScale : 1f);
    }
}
