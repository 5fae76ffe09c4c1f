/// <summary>
/// Defines one ship trait: its tag, exclusion groups, rarity, alignment, module requirements and
/// per-depth availability. ShipTraits.getRandom uses these fields to filter traits and weight the
/// random pick. applyToLevelInstance turns cache-style tags into extra loot. For those tags it
/// gathers module ids that pass a module-type test and usually have containers, then passes them to
/// a helper that calls Module.addItems with the level summary and module state looked up by the
/// same id. Tags without a case in the switch add nothing here.
/// </summary>
[System.Serializable]
public class ShipTrait
{
	/// <summary>
	/// ShipTraits.getRandom only considers traits whose alignment equals the requested one; new
	/// traits default to NON_POSITIVE.
	/// </summary>
	public enum Alignment
	{
		POSITIVE = 0,
		NON_POSITIVE = 1,
	}

	/// <summary>
	/// ShipTraits.getWeight maps each rarity to a selection weight; TEST gets a weight large enough
	/// to all but force the pick.
	/// </summary>
	public enum Rarity
	{
		NORMAL = 0,
		UNCOMMON = 1,
		RARE = 2,
		TEST = 3,
	}

	/// <summary>
	/// getName builds its localization key from the enum name, so renaming a member changes the key
	/// it looks up.
	/// </summary>
	public enum Tag
	{
		NONE = 0,
		GREMLINS_ONLY = 1,
		SINGLE_ENEMY_GROUP = 2,
		SECURITY_DOWN = 3,
		SECURITY_ALERT = 4,
		FOOD_CACHE = 5,
		BLASTERS_ONLY = 6,
		FUEL_CACHE = 7,
		NANO_PROBES = 8,
		BULLET_SPREAD = 9,
		RIVET_BRIDGE = 10,
		ENEMY_DEPTH_REPLACEMENT = 11,
		INCREASED_OXYGEN_USE = 12,
		NO_MINIMAP = 13,
		LOW_POWER = 14,
		DECREASED_OXYGEN_USE = 15,
		REVEALED_ENEMY = 16,
		FORCE_BULLETS = 17,
		FORCE_BULLETS_AND_MINES = 18,
		FORCE_BULLETS_MINES_AND_RIVETS = 19,
		NO_ENEMY_RESPAWN = 20,
		MINIMAL_ENEMY_GROUP_SIZE = 21,
		IRRADIATED = 22,
		SAFE = 23,
		BOMBSLUGS_ONLY = 24,
		MAXIMAL_ENEMY_GROUP_SIZE = 25,
		NORMAL_POWER = 26,
		MERIT_MONSTERS = 27,
		AMMO_CACHE = 28,
		JANITOR_CACHE = 29,
		FREE_HACK = 30,
		RICH_CARGO = 31,
		HURT_SENTINELS = 32,
		TORPEDO_CACHE = 33,
		WARP_CACHE = 34,
		ENEMY_DEPTH_SHALLOW = 35,
		NO_DOOR_LOCK = 36,
		LOW_LIGHT = 37,
		SLIPPERY = 38,
		NO_ANNOUNCEMENTS = 39,
		NO_SPAWNED_LOOT = 40,
		ONLY_JUNK = 41,
		LOCKDOWN = 42,
		ALT_EXIT = 43,
		SHUFFLED_LOOT = 44,
		FORCED_TURRETS = 45,
		SUBVERTED_SECURITY = 46,
		ALLIES = 47,
		BOSS = 48,
		TREASURE_BOT = 49,
		RANSACKED = 50,
		FAULTY_POWER = 51,
		FUEL_MOVED = 52,
		SPAWNER_SHIP = 53,
		HAZARDOUS = 54,
		SMOKY = 55,
		ELECTRIFIED = 56,
		DIRTY = 57,
		FLAMMABLE = 58,
		ALL_HAZARDS = 59,
	}

	/// <summary>
	/// Two traits that share any group are never picked together for one ship, because getRandom
	/// skips a candidate whose groups overlap a used trait's groups.
	/// </summary>
	public enum TagGroup
	{
		NONE = 0,
		SECURITY = 1,
		ENEMY_TYPE = 2,
		AIR_ENVIRONMENT = 3,
		ENEMY_HEALTH = 4,
		ENEMY_DEPTH = 5,
		DOOR_LOCK = 6,
		ENEMY_ALLEGIANCE = 7,
		ENEMY_BOSS = 8,
		ENEMY_LOOT = 9,
		HAZARD = 10,
	}

	public ShipTrait.Tag tag;

	/// <summary>
	/// An empty list means the trait takes part in no group exclusion.
	/// </summary>
	public System.Collections.Generic.List<ShipTrait.TagGroup> tagGroups;

	/// <summary>
	/// getRandom skips these traits outright.
	/// </summary>
	public bool tutorialOnly;

	public ShipTrait.Rarity rarity;

	public ShipTrait.Alignment alignment = ShipTrait.Alignment.NON_POSITIVE;

	/// <summary>
	/// The requirement is met if any one listed module name appears on the ship; an empty list
	/// means no requirement.
	/// </summary>
	public System.Collections.Generic.List<string> requiresModule = new System.Collections.Generic.List<string>();

	/// <summary>
	/// getRandom indexes this array directly by depth, so with five entries the depth passed in
	/// must be 0 to 4.
	/// </summary>
	public bool[] occursAtDepth = new bool[]
	{
		true,
		true,
		true,
		true,
		true
	};

	/// <summary>
	/// Picks one candidate uniformly at random; an empty list adds nothing. The level's depth is
	/// passed through so the frequency table can scale with depth.
	/// </summary>
	private void applyToRandomModule(LevelInstance levelInstance, System.Collections.Generic.List<int> candidateModuleIDs, vp_UnitType lootType, LootDropRates.Frequency frequency, bool isCache = false)
	{
		if (candidateModuleIDs.Count > 0)
		{
			int moduleId = candidateModuleIDs[UnityEngine.Random.Range(0, candidateModuleIDs.Count)];
			Module.addItems(levelInstance.getSummary().moduleSummaries[moduleId], levelInstance.moduleStates[moduleId], lootType, frequency, levelInstance.depth, false, isCache);
		}
	}

	/// <summary>
	/// Every candidate receives the same loot type at the same frequency, and these items are never
	/// flagged as a cache.
	/// </summary>
	private void applyToAllModules(LevelInstance levelInstance, System.Collections.Generic.List<int> candidateModuleIDs, vp_UnitType lootType, LootDropRates.Frequency frequency)
	{
		foreach (int moduleId in candidateModuleIDs)
		{
			Module.addItems(levelInstance.getSummary().moduleSummaries[moduleId], levelInstance.moduleStates[moduleId], lootType, frequency, levelInstance.depth, false, false);
		}
	}

	/// <summary>
	/// Uses explicit counts instead of a frequency table. For example, WARP_CACHE passes 1, 1, 1
	/// for exactly one instance holding exactly one item.
	/// </summary>
	private void applyToRandomModule(LevelInstance levelInstance, System.Collections.Generic.List<int> candidateModuleIDs, vp_UnitType lootType, int instances, int minCountPerInstance, int maxCountPerInstance, bool isCache = false)
	{
		if (candidateModuleIDs.Count > 0)
		{
			int moduleId = candidateModuleIDs[UnityEngine.Random.Range(0, candidateModuleIDs.Count)];
			Module.addItems(levelInstance.getSummary().moduleSummaries[moduleId], levelInstance.moduleStates[moduleId], lootType, instances, minCountPerInstance, maxCountPerInstance, isCache);
		}
	}

	public void applyToLevelInstance(LevelInstance levelInstance)
	{
		// The inventory supplies the unit types that are looked up by name below.
		FL_PlayerInventory inventory = Campaign.instance.getPlayer().gameObject.GetComponent<FL_PlayerInventory>();
		LevelSummary summary = levelInstance.getSummary();
		// Each case fills this list once from empty; it holds module ids valid for both
		// moduleSummaries and moduleStates.
		System.Collections.Generic.List<int> candidates = new System.Collections.Generic.List<int>();
		switch (tag)
		{
			case ShipTrait.Tag.FOOD_CACHE:
				foreach (int moduleId in summary.moduleSummaries.Keys)
				{
					LevelSummary.ModuleSummary moduleSummary = summary.moduleSummaries[moduleId];
					if (Module.isQuarters(moduleSummary.name) && moduleSummary.containerCount > 0)
					{
						candidates.Add(moduleId);
					}
				}
				applyToRandomModule(levelInstance, candidates, inventory.GetUnitType("Food"), LootDropRates.Frequency.Plentiful, true);
				break;
			case ShipTrait.Tag.FUEL_CACHE:
				foreach (int moduleId in summary.moduleSummaries.Keys)
				{
					LevelSummary.ModuleSummary moduleSummary = summary.moduleSummaries[moduleId];
					// Note the negation: every module with containers except engine modules
					// qualifies here.
					if (!Module.isEngine(moduleSummary.name) && moduleSummary.containerCount > 0)
					{
						candidates.Add(moduleId);
					}
				}
				applyToRandomModule(levelInstance, candidates, inventory.GetUnitType("Fuel"), LootDropRates.Frequency.Plentiful, true);
				break;
			case ShipTrait.Tag.NANO_PROBES:
				foreach (int moduleId in summary.moduleSummaries.Keys)
				{
					LevelSummary.ModuleSummary moduleSummary = summary.moduleSummaries[moduleId];
					if (Module.isProbe(moduleSummary.name) && moduleSummary.containerCount > 0)
					{
						candidates.Add(moduleId);
					}
				}
				// Unlike the food and fuel caches, nano probes are not flagged as a cache.
				applyToRandomModule(levelInstance, candidates, inventory.GetUnitType("Nanobot"), LootDropRates.Frequency.Plentiful, false);
				break;
			case ShipTrait.Tag.BULLET_SPREAD:
				foreach (int moduleId in summary.moduleSummaries.Keys)
				{
					LevelSummary.ModuleSummary moduleSummary = summary.moduleSummaries[moduleId];
					if (moduleSummary.containerCount > 0)
					{
						candidates.Add(moduleId);
					}
				}
				// Pistol bullets go into every module that has containers at Normal frequency, not
				// into one chosen module.
				applyToAllModules(levelInstance, candidates, inventory.GetUnitType("PistolBullet"), LootDropRates.Frequency.Normal);
				break;
			case ShipTrait.Tag.RIVET_BRIDGE:
				foreach (int moduleId in summary.moduleSummaries.Keys)
				{
					LevelSummary.ModuleSummary moduleSummary = summary.moduleSummaries[moduleId];
					if (Module.isBridge(moduleSummary.name) && moduleSummary.containerCount > 0)
					{
						candidates.Add(moduleId);
					}
				}
				applyToRandomModule(levelInstance, candidates, inventory.GetUnitType("Nail"), LootDropRates.Frequency.Plentiful, false);
				break;
			case ShipTrait.Tag.AMMO_CACHE:
				{
					foreach (int moduleId in summary.moduleSummaries.Keys)
					{
						LevelSummary.ModuleSummary moduleSummary = summary.moduleSummaries[moduleId];
						if (moduleSummary.containerCount > 0)
						{
							candidates.Add(moduleId);
						}
					}
					// Only ammo that Module.canUseAmmo accepts for the current inventory and
					// upgrades is offered. If none qualifies, no ammo is added at all.
					Upgrades upgrades = PlayerPersistence.instance.GetComponent<Upgrades>();
					System.Collections.Generic.List<AmmoItem> usableAmmo = new System.Collections.Generic.List<AmmoItem>();
					foreach (AmmoItem ammo in inventory.ammoTypes)
					{
						if (Module.canUseAmmo(ammo, inventory, upgrades))
						{
							usableAmmo.Add(ammo);
						}
					}
					if (usableAmmo.Count > 0)
					{
						applyToRandomModule(levelInstance, candidates, usableAmmo[UnityEngine.Random.Range(0, usableAmmo.Count)], LootDropRates.Frequency.Plentiful, true);
					}
					break;
				}
			case ShipTrait.Tag.JANITOR_CACHE:
				foreach (int moduleId in summary.moduleSummaries.Keys)
				{
					LevelSummary.ModuleSummary moduleSummary = summary.moduleSummaries[moduleId];
					// Janitorial modules qualify even with no containers. The four calls below
					// each pick a module independently, so the items may land in the same module
					// or in different ones.
					if (Module.isJanitorial(moduleSummary.name))
					{
						candidates.Add(moduleId);
					}
				}
				// This ammo pick draws from every ammo type, with no usability filter.
				applyToRandomModule(levelInstance, candidates, inventory.ammoTypes[UnityEngine.Random.Range(0, inventory.ammoTypes.Length)], LootDropRates.Frequency.Plentiful, true);
				applyToRandomModule(levelInstance, candidates, inventory.GetUnitType("Nanobot"), LootDropRates.Frequency.Plentiful, true);
				applyToRandomModule(levelInstance, candidates, inventory.GetUnitType("Food"), LootDropRates.Frequency.Plentiful, true);
				applyToRandomModule(levelInstance, candidates, inventory.GetUnitType("Fuel"), LootDropRates.Frequency.Plentiful, true);
				break;
			case ShipTrait.Tag.WARP_CACHE:
				foreach (int moduleId in summary.moduleSummaries.Keys)
				{
					LevelSummary.ModuleSummary moduleSummary = summary.moduleSummaries[moduleId];
					if (moduleSummary.containerCount > 0)
					{
						candidates.Add(moduleId);
					}
				}
				applyToRandomModule(levelInstance, candidates, inventory.GetUnitType("Warp"), 1, 1, 1, true);
				break;
			case ShipTrait.Tag.TORPEDO_CACHE:
				foreach (int moduleId in summary.moduleSummaries.Keys)
				{
					LevelSummary.ModuleSummary moduleSummary = summary.moduleSummaries[moduleId];
					if (moduleSummary.containerCount > 0)
					{
						candidates.Add(moduleId);
					}
				}
				applyToRandomModule(levelInstance, candidates, inventory.GetUnitType("Torpedo"), 1, 1, 1, true);
				break;
		}
	}

	public string getName()
	{
		// The key uses the enum name; for example, Tag.SAFE looks up "Ship Trait/SAFE".
		return I2.Loc.ScriptLocalization.Get("Ship Trait/" + tag);
	}
}
