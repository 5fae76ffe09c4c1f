using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's loadout: slots (each a component named after its slot, e.g. primary, secondary,
/// tool) with the item types that can go in them and the one selected, plus one extra item taken
/// along besides the selections (the Ready For Anything trait's random pick, or the Foon when the
/// campaign allows only that).
/// </summary>
public class EquipmentSlots : MonoBehaviour
{
	public class Slot : MonoBehaviour
	{
		public List<vp_ItemType> itemTypes = new List<vp_ItemType>();
		/// <summary>Index into itemTypes; -1 when nothing is selected.</summary>
		public int selectedIndex = -1;

		public vp_ItemType getSelection()
		{
			return selectedIndex >= 0 && selectedIndex < itemTypes.Count ? itemTypes[selectedIndex] : null;
		}
	}

	public List<Slot> slots = new List<Slot>();
	public vp_ItemType extraItem;
	public vp_ItemType foon;

	public void selectItem(int slotIndex, int itemIndex)
	{
		if (slotIndex < 0 || slotIndex >= slots.Count)
			return;
		Slot slot = slots[slotIndex];
		slot.selectedIndex = itemIndex >= 0 && itemIndex < slot.itemTypes.Count ? itemIndex : -1;
	}

	public vp_ItemType getSlotItem(int slotIndex)
	{
		return slotIndex >= 0 && slotIndex < slots.Count ? slots[slotIndex].getSelection() : null;
	}

	/// <summary>
	/// The items taken on the mission in order: each slot's selection (empty slots skipped), then the
	/// extra item. Null past the end.
	/// </summary>
	public vp_ItemType getSlotItemByLoadoutIndex(int loadoutIndex)
	{
		List<vp_ItemType> loadout = getLoadout();
		return loadoutIndex >= 0 && loadoutIndex < loadout.Count ? loadout[loadoutIndex] : null;
	}

	protected List<vp_ItemType> getLoadout()
	{
		List<vp_ItemType> loadout = new List<vp_ItemType>();
		foreach (Slot slot in slots)
		{
			vp_ItemType selection = slot.getSelection();
			if (selection != null)
				loadout.Add(selection);
		}
		if (extraItem != null && !loadout.Contains(extraItem))
			loadout.Add(extraItem);
		return loadout;
	}

	/// <summary>Takes along one random item the player owns (upgrade level above 0) but didn't select.</summary>
	public void equipExtraItem()
	{
		Upgrades upgrades = GetComponent<Upgrades>();
		List<vp_ItemType> candidates = new List<vp_ItemType>();
		foreach (Slot slot in slots)
			for (int i = 0; i < slot.itemTypes.Count; i++)
				if (i != slot.selectedIndex && slot.itemTypes[i] != null && (upgrades == null || upgrades.getLevel(slot.itemTypes[i]) > 0))
					candidates.Add(slot.itemTypes[i]);
		extraItem = candidates.Count > 0 ? candidates[Random.Range(0, candidates.Count)] : null;
	}

	public void unequipExtraItem()
	{
		extraItem = null;
	}

	public void equipFoon()
	{
		extraItem = foon;
	}

	/// <summary>Loads every weapon of the loadout to capacity from the ammo in reserve.</summary>
	public void ReloadAllSelected()
	{
		FL_PlayerInventory inventory = GetComponent<FL_PlayerInventory>();
		if (inventory == null)
			return;
		foreach (vp_ItemType item in getLoadout())
		{
			FL_UnitBankType weaponType = item as FL_UnitBankType;
			if (weaponType != null)
				inventory.TryReload(weaponType);
		}
	}
}
