using UnityEngine;

/// <summary>Ammunition: the units a weapon type (FL_UnitBankType) loads.</summary>
public class AmmoItem : FL_UnitType
{
	public Sprite HUDIcon;

	/// <summary>True when the player has some weapon that takes this ammo (upgrade level above 0).</summary>
	public bool isUsable()
	{
		if (!PlayerPersistence.hasInstance || PlayerPersistence.instance == null)
			return false;
		FL_PlayerInventory inventory = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>();
		Upgrades upgrades = PlayerPersistence.instance.GetComponent<Upgrades>();
		return inventory != null && upgrades != null && Module.canUseAmmo(this, inventory, upgrades);
	}
}
