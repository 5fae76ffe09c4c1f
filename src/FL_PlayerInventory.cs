using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's inventory. Units (ammo in reserve, parts, components, fuel, food, nanobots...) are
/// counted in the internal unit banks; each weapon type has a bank holding the ammo loaded in it;
/// items picked up during a mission wait in missionInventory until the debrief. The unit types it
/// knows by name are the inspector lists below.
/// Registered with the player's event handler, it answers Merits/ChangeMerits (merits are the
/// nanobots held), DepleteAmmo, Reload and the current weapon's ammo values; the current weapon is
/// the one whose object is named by CurrentWeaponName and carries a vp_ItemIdentifier.
/// </summary>
public class FL_PlayerInventory : vp_Inventory
{
	public AmmoItem[] ammoTypes = new AmmoItem[0];
	public FL_UnitBankType[] weaponTypes = new FL_UnitBankType[0];
	public List<PartItem> partTypes = new List<PartItem>();
	/// <summary>Every other unit type (fuel, food, nanobots, components, junk, keys...).</summary>
	public FL_UnitType[] unitTypes = new FL_UnitType[0];
	/// <summary>Pickup prefabs, each with an InteractivePickup naming its item type.</summary>
	public GameObject[] pickups = new GameObject[0];

	public string meritUnitName = "Nanobot";
	/// <summary>When ammo arrives while the wielded weapon has none, wield a weapon that takes it.</summary>
	public bool autoWield = true;

	/// <summary>One bank per weapon type: Type is the weapon, UnitType its ammo, Count the ammo loaded.</summary>
	public List<vp_UnitBankInstance> UnitBankInstances = new List<vp_UnitBankInstance>();
	public List<FL_UnitType> missionInventory = new List<FL_UnitType>();

	bool savedAutoWield = true;
	FL_FPPlayerEventHandler m_player;

	FL_FPPlayerEventHandler Player
	{
		get
		{
			if (m_player == null)
				m_player = GetComponentInParent<FL_FPPlayerEventHandler>();
			return m_player;
		}
	}

	protected virtual void Awake()
	{
		foreach (FL_UnitBankType weaponType in weaponTypes)
			weaponBank(weaponType);
	}

	protected virtual void OnEnable()
	{
		if (Player != null)
			Player.Register(this);
	}

	protected virtual void OnDisable()
	{
		if (Player != null)
			Player.Unregister(this);
	}

	#region Unit types and counts
	public vp_UnitType GetUnitType(string unitName)
	{
		foreach (FL_UnitType type in unitTypes)
			if (type != null && type.name == unitName) return type;
		foreach (AmmoItem type in ammoTypes)
			if (type != null && type.name == unitName) return type;
		foreach (PartItem type in partTypes)
			if (type != null && type.name == unitName) return type;
		// Units given from elsewhere (a container's contents) are known once held.
		foreach (vp_UnitBankInstance bank in InternalUnitBanks)
			if (bank.UnitType != null && bank.UnitType.name == unitName) return bank.UnitType;
		return null;
	}

	public int GetUnitCount(string unitName)
	{
		vp_UnitType type = GetUnitType(unitName);
		return type != null ? GetUnitCount(type) : 0;
	}

	/// <summary>Every unit of the type the player holds: in reserve and loaded in weapons.</summary>
	public int getUnitCount(vp_UnitType unitType)
	{
		int count = GetUnitCount(unitType);
		foreach (vp_UnitBankInstance bank in UnitBankInstances)
			if (bank.UnitType == unitType) count += bank.Count;
		return count;
	}

	public int GetItemCount(PartItem part)
	{
		return GetUnitCount(part);
	}

	/// <summary>
	/// During a mission, items held until the debrief go to missionInventory, one entry a unit.
	/// Ammo given while the wielded weapon is out of ammo may switch to a weapon that takes it.
	/// </summary>
	public override bool TryGiveUnits(vp_UnitType unitType, int amount)
	{
		if (unitType == null || amount < 0)
			return false;
		FL_UnitType item = unitType as FL_UnitType;
		if (item != null && amount > 0 && Campaign.isInMission && item.isHeldUntilDebrief())
		{
			for (int i = 0; i < amount; i++)
				missionInventory.Add(item);
			return true;
		}
		AmmoItem ammo = unitType as AmmoItem;
		bool wield = autoWield && ammo != null && amount > 0 && !currentWeaponHasAmmo();
		addUnits(unitType, amount);
		if (wield)
			wieldWeaponFor(ammo);
		return true;
	}

	/// <summary>Gives a unit brought back from a mission straight to the stored inventory.</summary>
	public bool TryGiveMissionUnit(FL_UnitType unit)
	{
		if (unit == null)
			return false;
		addUnits(unit, 1);
		return true;
	}

	/// <summary>
	/// Removes the amount if that many are held. Otherwise nothing is removed, or everything held
	/// when removeWhatThereIs, and it fails.
	/// </summary>
	public bool TryRemoveUnits(vp_UnitType unitType, int amount, bool removeWhatThereIs = true)
	{
		if (unitType == null || amount < 0)
			return false;
		vp_UnitBankInstance bank = GetInternalUnitBank(unitType);
		int held = bank != null ? bank.Count : 0;
		if (held >= amount)
		{
			if (bank != null)
				bank.Count -= amount;
			return true;
		}
		if (removeWhatThereIs && bank != null)
			bank.Count = 0;
		return false;
	}

	public bool TrySetUnitCount(vp_UnitType unitType, int count)
	{
		if (unitType == null || count < 0)
			return false;
		vp_UnitBankInstance bank = GetInternalUnitBank(unitType);
		if (bank == null)
			InternalUnitBanks.Add(new vp_UnitBankInstance(unitType, count));
		else
			bank.Count = count;
		return true;
	}

	void addUnits(vp_UnitType unitType, int amount)
	{
		vp_UnitBankInstance bank = GetInternalUnitBank(unitType);
		if (bank == null)
			InternalUnitBanks.Add(new vp_UnitBankInstance(unitType, amount));
		else
			bank.Count += amount;
	}

	/// <summary>The weapon banks followed by the unit banks, as live banks.</summary>
	public List<vp_UnitBankInstance> getAllUnitBanks()
	{
		List<vp_UnitBankInstance> banks = new List<vp_UnitBankInstance>(UnitBankInstances);
		banks.AddRange(InternalUnitBanks);
		return banks;
	}
	#endregion

	#region Parts
	/// <summary>Every part held, one entry a unit.</summary>
	public List<PartItem> getAllParts()
	{
		List<PartItem> parts = new List<PartItem>();
		foreach (vp_UnitBankInstance bank in InternalUnitBanks)
		{
			PartItem part = bank.UnitType as PartItem;
			for (int i = 0; part != null && i < bank.Count; i++)
				parts.Add(part);
		}
		return parts;
	}

	public List<FL_UnitType> getAllPartsAsFLUnits()
	{
		return getAllParts().ConvertAll<FL_UnitType>(part => part);
	}

	public List<PartItem> getAllMajorParts()
	{
		return getAllParts().FindAll(part => part.isMajor());
	}

	public bool hasAnyOfPart(PartItem part)
	{
		return getUnitCount(part) > 0;
	}

	/// <summary>True when a discovered, unbuilt upgrade needs the part.</summary>
	public bool wantsAnyOfPartNow(PartItem part)
	{
		Upgrades upgrades = GetComponent<Upgrades>();
		return upgrades != null && upgrades.getBuildableUpgrades(part).Count > 0;
	}
	#endregion

	#region Weapons and ammo
	vp_UnitBankInstance weaponBank(vp_UnitBankType weaponType)
	{
		if (weaponType == null)
			return null;
		vp_UnitBankInstance bank = UnitBankInstances.Find(b => b.Type == weaponType);
		if (bank == null)
		{
			bank = new vp_UnitBankInstance { Type = weaponType, UnitType = weaponType.Unit, Count = 0 };
			UnitBankInstances.Add(bank);
		}
		return bank;
	}

	public int getBankTypeUnitCount(vp_UnitBankType weaponType)
	{
		vp_UnitBankInstance bank = weaponBank(weaponType);
		return bank != null ? bank.Count : 0;
	}

	public List<FL_UnitBankType> GetWeaponTypesFromAmmo(AmmoItem ammo)
	{
		List<FL_UnitBankType> types = new List<FL_UnitBankType>();
		foreach (FL_UnitBankType weaponType in weaponTypes)
			if (weaponType != null && weaponType.Unit == ammo) types.Add(weaponType);
		return types;
	}

	/// <summary>Loads the weapon up to its capacity from the ammo in reserve.</summary>
	public bool TryReload(FL_UnitBankType weaponType)
	{
		if (weaponType == null || weaponType.Unit == null)
			return false;
		vp_UnitBankInstance bank = weaponBank(weaponType);
		int moved = Mathf.Min(weaponType.Capacity - bank.Count, GetUnitCount(weaponType.Unit));
		if (moved <= 0)
			return false;
		TryRemoveUnits(weaponType.Unit, moved, false);
		bank.Count += moved;
		return true;
	}

	/// <summary>Returns the ammo loaded in the weapon to the reserve, leaving leaveLoaded in it.</summary>
	public bool TryUnload(FL_UnitBankType weaponType, int leaveLoaded)
	{
		vp_UnitBankInstance bank = weaponBank(weaponType);
		if (bank == null)
			return false;
		int moved = bank.Count - Mathf.Max(leaveLoaded, 0);
		if (moved > 0 && bank.UnitType != null)
		{
			addUnits(bank.UnitType, moved);
			bank.Count -= moved;
		}
		return true;
	}

	public bool tryWield(vp_ItemType itemType)
	{
		return itemType != null && Player != null && Player.SetWeaponByType.Try(itemType);
	}

	public void disableAutoWield()
	{
		savedAutoWield = autoWield;
		autoWield = false;
	}

	public void revertAutoWield()
	{
		autoWield = savedAutoWield;
	}

	/// <summary>The weapon type of the wielded weapon object, or null.</summary>
	FL_UnitBankType currentWeapon
	{
		get
		{
			string weaponName = Player != null ? Player.CurrentWeaponName.Get() : null;
			if (string.IsNullOrEmpty(weaponName))
				return null;
			foreach (vp_ItemIdentifier identifier in Player.GetComponentsInChildren<vp_ItemIdentifier>(true))
				if (identifier.gameObject.name == weaponName)
					return identifier.GetItemType() as FL_UnitBankType;
			return null;
		}
	}

	bool currentWeaponHasAmmo()
	{
		FL_UnitBankType weaponType = currentWeapon;
		if (weaponType == null)
			return false;
		return weaponType.Unit == null || weaponBank(weaponType).Count > 0 || GetUnitCount(weaponType.Unit) > 0;
	}

	void wieldWeaponFor(AmmoItem ammo)
	{
		FL_UnitBankType current = currentWeapon;
		if (current != null && current.Unit == ammo)
			return;
		foreach (FL_UnitBankType weaponType in GetWeaponTypesFromAmmo(ammo))
			if (tryWield(weaponType))
				return;
	}
	#endregion

	#region Player events
	protected virtual int OnValue_Merits
	{
		get { return GetUnitCount(meritUnitName); }
	}

	protected virtual bool OnAttempt_ChangeMerits(int amount)
	{
		vp_UnitType type = GetUnitType(meritUnitName);
		if (type == null)
			return false;
		int start = GetUnitCount(type);
		int end = start + amount;
		if (end < 0)
			return false;
		TrySetUnitCount(type, end);
		Player.ShowChangeMerits.Send(new FL_FPPlayerEventHandler.MeritChange(start, end));
		return true;
	}

	/// <summary>Takes one round from the wielded weapon; a weapon without ammo never runs out.</summary>
	protected virtual bool OnAttempt_DepleteAmmo()
	{
		FL_UnitBankType weaponType = currentWeapon;
		if (weaponType == null)
			return false;
		if (weaponType.Unit == null)
			return true;
		vp_UnitBankInstance bank = weaponBank(weaponType);
		if (bank.Count < 1)
			return false;
		bank.Count--;
		return true;
	}

	protected virtual bool CanStart_Reload()
	{
		FL_UnitBankType weaponType = currentWeapon;
		return weaponType != null && weaponType.Unit != null
			&& weaponBank(weaponType).Count < weaponType.Capacity && GetUnitCount(weaponType.Unit) > 0;
	}

	/// <summary>The ammo moves when the reload starts; how long it lasts is the weapon's business.</summary>
	protected virtual void OnStart_Reload()
	{
		TryReload(currentWeapon);
	}

	protected virtual FL_UnitBankType OnValue_CurrentWeaponUnitBankType
	{
		get { return currentWeapon; }
	}

	protected virtual int OnValue_CurrentWeaponAmmoCount
	{
		get
		{
			FL_UnitBankType weaponType = currentWeapon;
			return weaponType != null ? weaponBank(weaponType).Count : 0;
		}
	}

	/// <summary>The wielded weapon's ammo in reserve.</summary>
	protected virtual int OnValue_CurrentWeaponClipCount
	{
		get
		{
			FL_UnitBankType weaponType = currentWeapon;
			return weaponType != null && weaponType.Unit != null ? GetUnitCount(weaponType.Unit) : 0;
		}
	}

	protected virtual int OnValue_CurrentWeaponMaxAmmoCount
	{
		get
		{
			FL_UnitBankType weaponType = currentWeapon;
			return weaponType != null ? weaponType.Capacity : 0;
		}
	}
	#endregion

	#region Save
	public void AddKeys(SaveData saveData)
	{
		int n = 0;
		foreach (vp_UnitBankInstance bank in InternalUnitBanks)
		{
			if (bank.UnitType == null)
				continue;
			saveData["inventory.unit." + n + ".type"] = bank.UnitType.name;
			saveData["inventory.unit." + n + ".count"] = bank.Count;
			n++;
		}
		saveData["inventory.units"] = n;
		foreach (vp_UnitBankInstance bank in UnitBankInstances)
			if (bank.Type != null)
				saveData["inventory.weapon." + bank.Type.name] = bank.Count;
		saveData["inventory.mission"] = missionInventory.Count;
		for (int i = 0; i < missionInventory.Count; i++)
			saveData["inventory.mission." + i] = missionInventory[i].name;
	}

	public void ReadKeys(SaveData saveData)
	{
		if (!saveData.HasKey("inventory.units"))
			return;
		InternalUnitBanks.Clear();
		int n = saveData.GetValue<int>("inventory.units", 0);
		for (int i = 0; i < n; i++)
		{
			string typeName = saveData.GetValue<string>("inventory.unit." + i + ".type", null);
			vp_UnitType type = GetUnitType(typeName);
			if (type == null)
				Debug.LogWarning("Unknown unit type in save: " + typeName);
			else
				TrySetUnitCount(type, saveData.GetValue<int>("inventory.unit." + i + ".count", 0));
		}
		foreach (FL_UnitBankType weaponType in weaponTypes)
			if (weaponType != null)
				weaponBank(weaponType).Count = saveData.GetValue<int>("inventory.weapon." + weaponType.name, 0);
		missionInventory = new List<FL_UnitType>();
		int m = saveData.GetValue<int>("inventory.mission", 0);
		for (int i = 0; i < m; i++)
		{
			FL_UnitType item = GetUnitType(saveData.GetValue<string>("inventory.mission." + i, null)) as FL_UnitType;
			if (item != null)
				missionInventory.Add(item);
		}
	}
	#endregion
}
