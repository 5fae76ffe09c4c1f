/*
 * Crafting-list toggle for one upgrade: switching it on reports to the crafting manager, and
 * refresh marks the upgrade as crafted (check, green), not craftable (cross, red) or otherwise
 * yellow, tinting every child image and toggle.
 */
using UnityEngine;
using UnityEngine.UI;

public class CraftToggle : MonoBehaviour {

    public Upgrade upgrade;
    public CraftingManager craftingManager;

    public Image checkImage;
    public Image crossImage;

	/// <summary>
	/// Only the switch to on is reported; switching off does nothing here.
	/// </summary>
	public void onValueChanged(bool value) {
        if (value) {
            craftingManager.onToggle(this);
        }
	}

    public void refresh()
    {
        if (upgrade.crafted)
        {
            checkImage.enabled = true;
            crossImage.enabled = false;
            setColour(Color.green);
        }
        else if (craftingManager != null && !craftingManager.canCraft(upgrade))
        {
            checkImage.enabled = false;
            crossImage.enabled = true;
            setColour(Color.red);
        }
        else
        {
            checkImage.enabled = false;
            crossImage.enabled = false;
            setColour(Color.yellow);
        }
    }

    protected void setColour(Color color)
    {
        Image[] images = GetComponentsInChildren<Image>();
        foreach (Image image in images)
        {
            image.color = color;
        }

        ToggleButton[] toggles = GetComponentsInChildren<ToggleButton>();
        foreach (ToggleButton toggle in toggles)
        {
            ColorBlock colors = toggle.colors;
            colors.normalColor = color;
            // Highlight blends 25% toward black and pressed 50%; green becomes (0, 0.75, 0) and
            // (0, 0.5, 0), with alpha staying 1.
            colors.highlightedColor = color * 0.75f + Color.black * 0.25f;
            colors.pressedColor = color * 0.50f + Color.black * 0.50f;
            toggle.colors = colors;
        }
    }
}
