/*
 * Skews random loot rolls so that items the player holds little of tend to roll high and items
 * held in plenty tend to roll low. Each unit type is measured against a reference amount from
 * referenceAmounts, and ammo references are scaled by the campaign difficulty. Ammo rolls are
 * further shrunk as more weapons are built, as counted by refreshWeaponCount. Inventory, upgrades
 * and equipment slots are fetched lazily from the persistent player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DifficultyManager : MonoBehaviour
{
	[Serializable]
	public class ReferenceAmount
	{
		public vp_UnitType unitType;
		public int amount;
	}

	public float minimumMultiple;

	public float maximumMultiple;

	public static DifficultyManager instance = null;

	public float minMaxRoll = 0.1f;

	public float maxMinRoll = 0.9f;

	public List<DifficultyManager.ReferenceAmount> referenceAmounts;

	private FL_PlayerInventory m_inventory;

	private Upgrades m_upgrades;

	private EquipmentSlots m_slots;

	public bool debug;

	private int builtWeaponCount;

	public float ammoMinMultiplier = 0.5f;

	/// <summary>
	/// -1 marks the count as not yet computed; it is filled on first read and then kept.
	/// </summary>
	private int m_totalWeaponCount = -1;

	private int totalWeaponCount
	{
		get
		{
			if (this.m_totalWeaponCount < 0)
			{
				this.m_totalWeaponCount = 0;
				for (int i = 0; i < this.slots.slots.Count; i++)
				{
					EquipmentSlots.Slot slot = this.slots.slots[i];
					for (int j = 0; j < slot.itemTypes.Count; j++)
					{
						if (Campaign.isDLCEnabled(((slot.itemTypes[j] as FL_UnitBankType).Unit as FL_UnitType).dlc))
						{
							this.m_totalWeaponCount++;
						}
					}
				}
			}
			return this.m_totalWeaponCount;
		}
	}

	private FL_PlayerInventory inventory
	{
		get
		{
			if (this.m_inventory == null)
			{
				this.m_inventory = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>();
			}
			return this.m_inventory;
		}
	}

	private Upgrades upgrades
	{
		get
		{
			if (this.m_upgrades == null)
			{
				this.m_upgrades = PlayerPersistence.instance.GetComponent<Upgrades>();
			}
			return this.m_upgrades;
		}
	}

	private EquipmentSlots slots
	{
		get
		{
			if (this.m_slots == null)
			{
				this.m_slots = PlayerPersistence.instance.GetComponent<EquipmentSlots>();
			}
			return this.m_slots;
		}
	}

	private void Awake()
	{
		if (DifficultyManager.instance == null)
		{
			// The first instance wins; later ones stay alive but are never reached through
			// instance.
			DifficultyManager.instance = this;
		}
	}

	public static float getBiasedRandomValue(vp_UnitType unitType, bool ammoBias = true)
	{
		if (DifficultyManager.instance != null)
		{
			return DifficultyManager.instance.getBiasedRandomValueInternal(unitType, ammoBias);
		}
		// With no manager present, the roll is plain uniform.
		return UnityEngine.Random.value;
	}

	private float getBiasedRandomValueInternal(vp_UnitType unitType, bool ammoBias)
	{
		float reference = this.getReferenceAmount(unitType);
		if (reference < 0f)
		{
			return UnityEngine.Random.value;
		}
		float owned = (float)this.inventory.getUnitCount(unitType);
		float minAmount = reference * this.minimumMultiple;
		float maxAmount = reference * this.maximumMultiple;
		float minRoll = 0f;
		float maxRoll = 1f;
		// Ammo the player cannot use, and holds no more of than the reference, keeps the full 0 to
		// 1 range.
		if (!(unitType is AmmoItem) || owned > reference || Module.canUseAmmo(unitType as AmmoItem, this.inventory, this.upgrades))
		{
			// With reference 100, minimumMultiple 0.5 and maximumMultiple 2: holding 20 gives a
			// range of 0.9 to 1 (minRoll capped by maxMinRoll), holding 150 gives 0 to 0.5, and
			// holding 300 gives 0 to 0.1 once maxRoll is floored by minMaxRoll.
			minRoll = Mathf.Min(Mathf.Max(1f - Mathf.Max(owned - minAmount, 0f) / (reference - minAmount), 0f), this.maxMinRoll);
			maxRoll = Mathf.Max(Mathf.Max(1f - Mathf.Max(owned - reference, 0f) / (maxAmount - reference), 0f), this.minMaxRoll);
			if (this.debug)
			{
				Debug.Log(string.Concat(new object[]
				{
					"Biasing roll for ",
					unitType.name,
					" to ",
					minRoll,
					"-",
					maxRoll
				}));
			}
		}
		// If minRoll ever exceeded maxRoll, the width is clamped to zero and the roll equals
		// minRoll.
		float roll = UnityEngine.Random.value * Mathf.Max(maxRoll - minRoll, 0f) + minRoll;
		// builtWeaponCount stays 0 until refreshWeaponCount runs, which leaves this step off.
		if (ammoBias && unitType is AmmoItem && this.totalWeaponCount > 0 && this.builtWeaponCount > 0)
		{
			// The multiplier falls from 1 with one weapon built to ammoMinMultiplier with all
			// built: with 5 weapons, a minimum of 0.5 and 3 built, it is 0.5 + 0.5 × 2/4 = 0.75.
			float multiplier = this.ammoMinMultiplier + (1f - this.ammoMinMultiplier) * (float)(this.totalWeaponCount - 1 - (this.builtWeaponCount - 1)) / (float)(this.totalWeaponCount - 1);
			roll *= multiplier;
			if (this.debug)
			{
				Debug.Log(string.Concat(new object[]
				{
					"Reducing ammo drop ",
					unitType.name,
					" from ",
					roll / multiplier,
					" to ",
					roll,
					"(",
					multiplier,
					")"
				}));
			}
		}
		return roll;
	}

	public float getReferenceAmount(vp_UnitType unitType)
	{
		DifficultyManager.ReferenceAmount referenceAmount = this.referenceAmounts.Find((DifficultyManager.ReferenceAmount r) => r.unitType == unitType);
		if (referenceAmount != null)
		{
			if (unitType is AmmoItem)
			{
				return referenceAmount.amount * Campaign.instance.difficultyAmmoCountMultipliers[(int)Campaign.instance.difficulty];
			}
			return (float)referenceAmount.amount;
		}
		else
		{
			// -1 tells the caller that the type has no reference and should not be biased.
			return -1f;
		}
	}

	public static void refreshWeaponCount()
	{
		if (DifficultyManager.instance != null)
		{
			DifficultyManager.instance.refreshWeaponCountInternal();
		}
	}

	public void refreshWeaponCountInternal()
	{
		this.builtWeaponCount = 0;
		for (int i = 0; i < this.slots.slots.Count; i++)
		{
			EquipmentSlots.Slot slot = this.slots.slots[i];
			for (int j = 0; j < slot.itemTypes.Count; j++)
			{
				// Counts each slot item type with an upgrade level above zero, without the DLC
				// filter that totalWeaponCount applies.
				if (this.upgrades.getLevel(slot.itemTypes[j]) > 0)
				{
					this.builtWeaponCount++;
				}
			}
		}
	}
}
