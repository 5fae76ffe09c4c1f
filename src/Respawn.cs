/*
 * Runs once when the respawn screen starts. It hides the persistent player and wipes its
 * consumables and ammo. It then refills them from the unit banks on this object and lists each
 * grant as a UI entry under goodies. Upgrade levels shape the refill: fuel and ammo amounts scale,
 * only randomly chosen upgraded ammo types come back, and a Resurrect unit is restored. OnDestroy
 * reverses the hiding.
 */
using System.Collections.Generic;
using UnityEngine;

public class Respawn : MonoBehaviour
{
    PlayerPersistence player;
    FL_PlayerInventory inventory;
    public GoodieEntry entryPrefab;
    public RectTransform goodies;

	// Use this for initialization
	void Start ()
    {
        // With a persistent player, the cursor is unlocked and the player object hidden until
        // OnDestroy restores both.
        player = PlayerPersistence.instance;
		if (player != null)
        {
			vp_Utility.LockCursor = false;
			player.gameObject.SetActive(false);
		}
        inventory = player.GetComponent<FL_PlayerInventory>();
		vp_Inventory turbo = GetComponent<vp_Inventory>();
		Upgrades u = player.GetComponent<Upgrades>();

		// Wiping first means start, read later, is zero for these five types and for every ammo
		// bank.
		inventory.TrySetUnitCount(inventory.GetUnitType("Nanobot"), 0);
		inventory.TrySetUnitCount(inventory.GetUnitType("Food"), 0);
		inventory.TrySetUnitCount(inventory.GetUnitType("Fuel"), 0);
		inventory.TrySetUnitCount(inventory.GetUnitType("Warp"), 0);
		inventory.TrySetUnitCount(inventory.GetUnitType("Torpedo"), 0);

		List<vp_UnitBankInstance> banks = inventory.getAllUnitBanks();
		foreach (vp_UnitBankInstance bank in banks)
		{
			if (bank.UnitType is AmmoItem)
			{
				bank.Count = 0;
			}
		}


		EquipmentSlots equipment = player.GetComponent<EquipmentSlots>();
		List<List<vp_ItemType>> items = new List<List<vp_ItemType>>();
		
		// items[i] keeps only the item types of slot i whose upgrade level is above zero.
		for (int i = 0; i < equipment.slots.Count; i++)
		{
			EquipmentSlots.Slot slot = equipment.slots[i];
			items.Add(new List<vp_ItemType>());
			for (int j = 0; j < slot.itemTypes.Count; j++)
			{
				if (u.getLevel(slot.itemTypes[j]) > 0)
				{
					items[i].Add(slot.itemTypes[j]);
				}
			}
		}

		List<vp_ItemType> randoms = new List<vp_ItemType>();

		for (int i = 0; i < items.Count; i++)
		{
			// Draws without replacement: a slot with one upgraded type yields one pick, and a slot
			// with three yields two.
			for (int j = 0; j < 2; j++) //Lets you save up to two of each item
			{
				if (items[i].Count > 0)
				{
					int n = Random.Range(0, items[i].Count);
					FL_UnitBankType itemType = items[i][n] as FL_UnitBankType;
					randoms.Add(itemType.Unit);
					items[i].RemoveAt(n);
				}
			}
		}
		

		inventory.disableAutoWield();


		int yOffset = -150;

		foreach (vp_UnitBankInstance bank in turbo.InternalUnitBanks)
		{
			int amount = bank.Count;
			if (bank.UnitType.name == "Fuel")
			{
				// FuelRespawn level 1 gives 2 fuel and level 2 gives 3; other levels keep the
				// bank's count.
				int fuelSaved = u.getLevel("FuelRespawn");
				switch (fuelSaved)
				{
					case 1: amount = 2; break;
					case 2: amount = 3; break;
					default: break;
				}
			}
			if (amount <= 0)
			{
				continue;
			}

			int start = inventory.getUnitCount(bank.UnitType);
			
			if (bank.UnitType is AmmoItem) {
			  
				// Example: 10 rounds with AmmoRespawn become ceil(15) = 15; with both difficulty
				// multipliers at 0.5, round(3.75) gives 4.
				if (u.getLevel("AmmoRespawn") > 0)
                    amount = Mathf.CeilToInt(amount * 1.5f);

                amount = Mathf.RoundToInt(amount * Campaign.getDifficultyAmmoCountMultiplier() * Campaign.getDifficultyAmmoChanceMultiplier());
            }

			int change = amount - start;

			// This compares the bank's own Count, not the adjusted amount; ammo is granted only if
			// its unit was one of the random picks.
			if (bank.Count > start)
			{
				if(bank.UnitType is AmmoItem && ! randoms.Contains(bank.UnitType))
					continue;

				GoodieEntry entry = Instantiate<GoodieEntry>(entryPrefab);
				FL_UnitType unit = bank.UnitType as FL_UnitType;
				if (unit != null)
				{
                    if (change == 1)
                        entry.typeText.text = unit.singularName;
                    else
                        entry.typeText.text = unit.pluralName;
				}
				else
				{
					entry.typeText.text = bank.UnitType.DisplayName;
				}
				entry.countText.text = change.ToString();

				entry.transform.SetParent(goodies.transform);
				entry.transform.localScale = new Vector3(1f, 1f, 1f);
				RectTransform rect = entry.GetComponent<RectTransform>();
				rect.anchoredPosition3D = new Vector3(0, yOffset, 0);
				// Entries stack downward 50 apart: -150, -200, -250.
				yOffset -= 50;
				inventory.TryGiveUnits(bank.UnitType, change);
			}
		}

		int res = u.getLevel("Resurrect");
		// Resurrect is topped up to one and never stacked.
		if (res > 0 && inventory.getUnitCount(inventory.GetUnitType("Resurrect")) < 1)
		{
			inventory.TryGiveUnits(inventory.GetUnitType("Resurrect"), 1);
		}


		inventory.revertAutoWield();

		Campaign.instance.respawning = false;
	}

	private void OnDestroy()
	{
		if(player != null)
        {
			vp_Utility.LockCursor = true;
			player.gameObject.SetActive(true);
        }
	}
}
