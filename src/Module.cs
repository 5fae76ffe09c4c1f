/*
 * Attached to a ship module, this class decides and places its loot. generateState rolls one
 * module's loot table into a ModuleState: items for containers, items for floor pickups, and spawn
 * group populations. generateStates runs it for every module of a level, then adds forced tutorial
 * ammo, upgrade ammo, required items and trait bonuses. At scene start, Start takes the saved
 * ModuleState for this module's id, or generates a new one. It then hands that state to
 * populateContainers, which fills the child Container components, and to spawnLoot, which creates
 * pickups at shuffled loot spawn points.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Module : MonoBehaviour {

	/// <summary>
	/// Chance that a rolled instance becomes a floor pickup instead of a container item, while loot
	/// spawn points remain. The test is Random.value &gt; pickupChance, so passing 1 (the RANSACKED
	/// case) sends every eligible instance to the floor.
	/// </summary>
	public static float PICKUP_CHANCE = 0.33f;
	/// <summary>
	/// Unusable ammo keeps 60% of its drop chance, and the other 40% is spread evenly over usable
	/// ammo entries. Example: an unusable entry at 0.5 drops to 0.3, and the 0.2 removed gives +0.1
	/// to each of two usable entries.
	/// </summary>
	public static float UNUSABLE_AMMO_CHANCE_MULTIPLIER = 0.6f;
	/// <summary>
	/// Junk pickups are raised by this amount above their spawn point.
	/// </summary>
	public static float JUNK_SPAWN_Y_OFFSET = 0.125f;

	/// <summary>
	/// Used as the suffix of the localization key "Module Name/" + moduleName. When it is empty,
	/// the display name is empty too.
	/// </summary>
	public string moduleName = string.Empty;
	/// <summary>
	/// The table that Start rolls when no saved state exists for this module.
	/// </summary>
	public List<Module.LootTableEntry> lootTable;
	/// <summary>
	/// Passed to the player's FogController each time the player's tracker enters this module.
	/// </summary>
	public float fogValue = 0.06f;

	/// <summary>
	/// One row of a loot table. The drop rate is not stored here; it is looked up from
	/// LootDropRates using unitType, frequency and an optional depth.
	/// </summary>
	[Serializable]
	public class LootTableEntry {

		public vp_UnitType unitType;
		public LootDropRates.Frequency frequency;
		/// <summary>
		/// When set, every rolled instance goes to the floor-pickup list, whether or not spawn
		/// points remain.
		/// </summary>
		public bool forceAsPickup;

		/// <summary>
		/// Returns a nonzero minimum only for guaranteed drops (chance of 1 or more), since
		/// anything less can roll zero. Ammo counts are scaled by the EASY difficulty count
		/// multiplier. Example: 2 instances minimum, 3 per instance, multiplier 2 gives 2 × 6 = 12.
		/// </summary>
		public int getMinPossible(int depth = -1) {

			LootDropRates.DropRate dropRate = LootDropRates.getInstance().getDropRate(unitType, frequency, depth);

			if (dropRate.chance < 1f) {
				return 0;
			}

			int minCount = dropRate.minCountPerInstance;
			if (unitType is AmmoItem) {
				minCount = Mathf.RoundToInt(minCount * (Campaign.instance != null ? Campaign.instance.difficultyAmmoCountMultipliers[(int)Campaign.Difficulty.EASY] : 1f));
			}

			return dropRate.minInstances * minCount;
		}

		/// <summary>
		/// Returns 0 only when the chance is 0 or below. Otherwise it returns maxInstances times
		/// the (ammo-scaled) maximum count. generateStates uses a positive result to decide that a
		/// module can hold a required item.
		/// </summary>
		public int getMaxPossible(int depth = -1) {

			LootDropRates.DropRate dropRate = LootDropRates.getInstance().getDropRate(unitType, frequency, depth);

			if (dropRate.chance <= 0f) {
				return 0;
			}

			int maxCount = dropRate.maxCountPerInstance;
			if (unitType is AmmoItem) {
				maxCount = Mathf.RoundToInt(maxCount * (Campaign.instance != null ? Campaign.instance.difficultyAmmoCountMultipliers[(int)Campaign.Difficulty.EASY] : 1f));
			}

			return dropRate.maxInstances * maxCount;
		}

		/// <summary>
		/// Expected amount is chance × mean instances × mean count. For ammo, both the chance and
		/// the counts are scaled by the EASY multipliers. Example: chance 0.5, 1–3 instances (mean
		/// 2) and 2–4 per instance (mean 3) give 0.5 × 2 × 3 = 3.
		/// </summary>
		public float getExpected(int depth = -1) {

			LootDropRates.DropRate dropRate = LootDropRates.getInstance().getDropRate(unitType, frequency, depth);

			float chance = dropRate.chance;
			int minCountPerInstance = dropRate.minCountPerInstance;
			int maxCountPerInstance = dropRate.maxCountPerInstance;

			if (unitType is AmmoItem) {
				chance *= Campaign.instance != null ? Campaign.instance.difficultyAmmoChanceMultipliers[(int)Campaign.Difficulty.EASY] : 1f;
				minCountPerInstance = Mathf.RoundToInt(minCountPerInstance * (Campaign.instance != null ? Campaign.instance.difficultyAmmoCountMultipliers[(int)Campaign.Difficulty.EASY] : 1f));
				maxCountPerInstance = Mathf.RoundToInt(maxCountPerInstance * (Campaign.instance != null ? Campaign.instance.difficultyAmmoCountMultipliers[(int)Campaign.Difficulty.EASY] : 1f));
			}

			return chance * ((dropRate.minInstances + dropRate.maxInstances) * 0.5f) * ((minCountPerInstance + maxCountPerInstance) * 0.5f);
		}

		/// <summary>
		/// Copies only unitType and frequency, so the copy's forceAsPickup has its default value of
		/// false.
		/// </summary>
		public Module.LootTableEntry clone() {
			return new LootTableEntry() { unitType = unitType, frequency = frequency };
		}

		public LootTableEntry() {
			// Do nothing
		}

	}

	[Serializable]
	public class LockedLootItem {
		public List<FL_UnitType> unitTypes;
		public int weight = 1;

		public LockedLootItem() {
			// Do nothing
		}
	}

	/// <summary>
	/// Holds the ModuleState built by generateState.
	/// </summary>
	public class GenerateStateResult {
		public LevelInstance.ModuleState state;
	}

	/// <summary>
	/// Key into the level instance's moduleStates and the value recorded in mission analytics.
	/// Start reads the saved state with it, so it must match the index used by generateStates.
	/// </summary>
	public int id = -1;
	public ShipOrganization org = ShipOrganization.NONE;

	public List<Module.LockedLootItem> lockedLoot;

	public int containerCount = -1;
	public int lootSpawnCount = -1;

	public bool deprecated = false;

	/// <summary>
	/// A forced ammo amount per module. addForceAmmo builds it, and generateState uses it to place
	/// that ammo without rolling the drop chance.
	/// </summary>
	[Serializable]
	public class ForceAmmo {
		public AmmoItem ammoItem;
		public int amount;

		public ForceAmmo(AmmoItem ammoItem, int amount) {
			this.ammoItem = ammoItem;
			this.amount = amount;
		}
	}

	/// <summary>
	/// Looks up the localized name. If the lookup returns an empty string, it falls back to the raw
	/// moduleName.
	/// </summary>
	public string moduleDisplayName {
		get {
			if (moduleName == string.Empty) {
				return string.Empty;
			}

			string name = I2.Loc.ScriptLocalization.Get("Module Name/" + moduleName);
			if (name == string.Empty) {
				return moduleName;
			}

			return name;
		}
	}

    void Start() {
		// With NO_SPAWNED_LOOT, every child container, including excluded ones, is initialised
		// with null and no state is generated or read.
		if (Campaign.getCurrentShipTraits().Contains(ShipTrait.Tag.NO_SPAWNED_LOOT)) {
			List<Container> containers = new List<Container>(GetComponentsInChildren<Container>());
			foreach (Container c in containers) {
				c.init(null);
			}
			return;
		}

		// Excluded containers are left out of this count, which matches the number of containers
		// populateContainers fills.
		int containerCount = getContainers().Count;

		LevelInstance.ModuleState moduleState = null;
		if (Campaign.instance != null) {
			CampaignLocation location = Campaign.instance.currentLocation;
			if (location != null) {
				LevelInstance levelInstance = location.getLevelInstance();
				if (levelInstance != null) {
					// The saved state is used only when a campaign, a current location and its
					// level instance all exist.
					moduleState = levelInstance.moduleStates[id];
				}
			}
		}

		if (moduleState == null) {
			// Fallback generation has no inventory, so usable-ammo chance changes are skipped. It
			// also has no spawn groups, forced ammo or depth (−1). getLootSpawns counts only
			// active loot spawn points.
			moduleState = generateState(
				lootTable,
				containerCount,
				getLootSpawns().Count,
				null,
				-1,
				null,
				null,
				null,
				Campaign.getCurrentShipTraits().Contains(ShipTrait.Tag.ONLY_JUNK),
				Campaign.getCurrentShipTraits().Contains(ShipTrait.Tag.RANSACKED) ? 1f : PICKUP_CHANCE
			).state;

			// If we're restoring the state of a level, there's not that total freedom to put the featured part in here and move on.
			// We just need to make sure the containerStates with the featured part are locked, so it can never be removed.

			foreach (LevelInstance.ContainerState containerState in moduleState.containerStates) {
				// Locked containers are collected into one restricted slot by populateContainers,
				// so the rare item keeps a container of its own.
				if (containerState.containsRare) {
					containerState.locked = true;
				}
			}
		}

		// Both calls read the same moduleState: containers are filled first, and then pickups use
		// the loot spawn points.
		populateContainers(moduleState);
		spawnLoot(moduleState);

		// Registers this module with each child Room. containsRoom relies on this list.
		rooms = new List<Room>(GetComponentsInChildren<Room>());

		foreach (Room room in rooms) {
			room.setModule(this);
		}
	}

	/// <summary>
	/// Returns the active child SpawnPoints in the Loot category, in random order.
	/// GetComponentsInChildren without includeInactive skips inactive objects, so spawn points that
	/// spawnLoot has used and deactivated are not returned by later calls.
	/// </summary>
	public List<SpawnPoint> getLootSpawns() {
		SpawnPoint[] allSpawnPoints = GetComponentsInChildren<SpawnPoint>();
		List<SpawnPoint> spawnPoints = new List<SpawnPoint>();
		foreach (SpawnPoint spawnPoint in allSpawnPoints) {
			if (spawnPoint.categories.Contains(SpawnPoint.Category.Loot)) {
				spawnPoints.Add(spawnPoint);
			}
		}

		// Http://en.wikipedia.org/wiki/Fisher-Yates_shuffle
		int n = spawnPoints.Count;
		// Shuffles in place: for each n from Count−1 down to 1, swap element n with a random index
		// k in 0..n. Random.Range excludes its int upper bound, hence n + 1.
		while (n > 1) {
			n--;
			int k = UnityEngine.Random.Range(0, n + 1);
			SpawnPoint value = spawnPoints[k];
			spawnPoints[k] = spawnPoints[n];
			spawnPoints[n] = value;
		}

		return spawnPoints;
	}

	/// <summary>
	/// Loads every InteractivePickup asset under the Resources folder "Pickups".
	/// </summary>
	public static InteractivePickup[] getPickupPrefabs() {
		return Resources.LoadAll<InteractivePickup>("Pickups");
	}

	/// <summary>
	/// Turns each floor-pickup entry into instantiated pickups. Junk makes count separate pickups
	/// of amount 1. Other items make one pickup holding the whole count. Example: junk with count 3
	/// gives three pickups, and ammo with count 12 gives one pickup of 12. Each pickup takes the
	/// first remaining spawn point, which is then deactivated and removed. Once spawn points run
	/// out, the remaining items are not spawned. Entries with no matching prefab are skipped.
	/// </summary>
	public void spawnLoot(LevelInstance.ModuleState moduleState) {
		List<SpawnPoint> spawnPoints = getLootSpawns();

		GameObject[] pickups = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>().pickups;

		foreach (LevelInstance.ContainerItem lootItem in moduleState.lootSpawnState) {
			// Matches prefabs from the player's inventory pickups by the name of their item type
			// against the stored unitType string.
			GameObject[] pickupPrefabs = Array.FindAll(pickups, x => x.GetComponentInChildren<InteractivePickup>().ItemTypeObject.name == lootItem.unitType);
			if (pickupPrefabs.Length > 0) {
				bool isJunk = pickupPrefabs[0].GetComponentInChildren<InteractivePickup>().ItemTypeObject is JunkItem;
				int amountToSpawn = isJunk ? lootItem.count : 1;
				int amountPerPickup = isJunk ? 1 : lootItem.count;
				for (int i = 0; i < amountToSpawn; i++) {
					if (spawnPoints.Count < 1) {
						break;
					}
					SpawnPoint spawnPoint = spawnPoints[0];
					Vector3 position = spawnPoint.transform.position;
					if (isJunk) {
						position += new Vector3(0, JUNK_SPAWN_Y_OFFSET, 0);
					}
					// When several prefabs share the item type, one is chosen at random for each
					// pickup.
					GameObject clone = (GameObject)Instantiate(pickupPrefabs[UnityEngine.Random.Range(0, pickupPrefabs.Length)], position, spawnPoint.transform.rotation);
					InteractivePickup pickup = clone.GetComponentInChildren<InteractivePickup>();
					pickup.Amount = amountPerPickup;
					spawnPoints[0].gameObject.SetActive(false);
					spawnPoints.RemoveAt(0);
				}
			}
		}
	}

	public void onTrackerEntered(BaseRoomTracker tracker) {

		// Only the player's tracker counts. Analytics records the visit only while mission stats
		// exist.
		if (tracker.gameObject == PlayerPersistence.instance.gameObject) {
			if (Analytics.missionStats != null) {
				Analytics.missionStats.modulesVisited.Add(id);
			}
		}

		if (tracker.gameObject == PlayerPersistence.instance.gameObject) {
			PlayerPersistence.instance.GetComponent<FogController>().setFog(fogValue);
		}
	}

	/// <summary>
	/// Child containers minus those flagged excludeFromModuleState. Start counts these.
	/// </summary>
	List<Container> getContainers() {
		List<Container> containers = new List<Container>(GetComponentsInChildren<Container>());
		containers.RemoveAll(container => container.excludeFromModuleState);
		return containers;
	}

	/// <summary>
	/// Spreads the saved contents over the containers that exist now, since their number may differ
	/// from the saved state count. At most one locked "restricted" slot is made (the first loop
	/// stops after one), and unlocked slots fill the rest. Contents of locked saved states go into
	/// the restricted slot, and the rest go into random unlocked slots. Example: 4 containers and 3
	/// saved states, one locked, give 1 restricted slot and 3 random slots. The locked contents go
	/// to the restricted slot, and the other two go to random slots, possibly the same one.
	/// </summary>
	public void populateContainers(LevelInstance.ModuleState moduleState) {
		List<Container> containers = new List<Container>(GetComponentsInChildren<Container>());

		List<Container> excludedContainers = containers.FindAll(container => container.excludeFromModuleState);
		foreach (Container c in excludedContainers) {
			containers.Remove(c);
		}
		List<LevelInstance.ContainerState> containerStates = new List<LevelInstance.ContainerState>(containers.Count);
		List<LevelInstance.ContainerState> restrictedContainerStates = new List<LevelInstance.ContainerState>();
		List<LevelInstance.ContainerState> randomContainerStates = new List<LevelInstance.ContainerState>();

		for (int i = 0; moduleState.containerStates != null && i < moduleState.containerStates.Count && restrictedContainerStates.Count < 1; i++) {
			if (moduleState.containerStates[i].locked) {
				LevelInstance.ContainerState containerState = new LevelInstance.ContainerState();
				containerState.contents = new List<LevelInstance.ContainerItem>();
				containerState.locked = true;
				containerStates.Add(containerState);
				restrictedContainerStates.Add(containerState);
			}
		}

		// Starts at the restricted count, so restricted plus random slots equals containers.Count.
		for (int i = restrictedContainerStates.Count ; i < containers.Count ; i++) {
			LevelInstance.ContainerState containerState = new LevelInstance.ContainerState();
			containerState.contents = new List<LevelInstance.ContainerItem>();
			containerState.locked = false;
			containerStates.Add(containerState);
			randomContainerStates.Add(containerState);
		}

		// With no random slots, all saved contents go to the restricted slot.
		int randomContainerStatesCount = randomContainerStates.Count;

		for (int i = 0; moduleState.containerStates != null && i < moduleState.containerStates.Count; i ++) {
			LevelInstance.ContainerState sourceContainerState = moduleState.containerStates[i];
			LevelInstance.ContainerState targetContainerState = null;
			if (sourceContainerState.locked || randomContainerStatesCount == 0) {
				targetContainerState = restrictedContainerStates[0];
				// The restricted slot inherits containsRare from any saved state merged into it.
				targetContainerState.containsRare = targetContainerState.containsRare || sourceContainerState.containsRare;
			} else {
				targetContainerState = randomContainerStates[UnityEngine.Random.Range(0, randomContainerStatesCount)];
			}
			foreach (LevelInstance.ContainerItem containerItem in sourceContainerState.contents) {
				targetContainerState.contents.Add(containerItem);
			}
		}

		// Breaks the link between slot order and child order, so the restricted slot, built first,
		// does not always land in the first container.
		containerStates.Shuffle();

		for (int i=0 ; i<containers.Count ; i++) {
			containers[i].init(containerStates[i]);
		}

		// Excluded containers are still initialised, with null.
		foreach (Container c in excludedContainers) {
			c.init(null);
		}
	}

	/// <summary>
	/// Tops up a tutorial ammo type to its target. The target from tutorialAmmoLevels is scaled by
	/// the difficulty count multiplier, and the player's current stock is subtracted. Any shortfall
	/// is split over the modules that can drop that ammo, rounding up. Example: target 30, player
	/// holds 12, 4 modules gives ceil(18 / 4) = 5 per module. Nothing is added when the player
	/// already has enough.
	/// </summary>
	public static void addForceAmmo(LevelInstance levelInstance, List<ForceAmmo> forceAmmos, AmmoItem ammoItem, FL_PlayerInventory inventory) {
		ForceAmmo fa = Campaign.instance.tutorialAmmoLevels.Find(x => x.ammoItem == ammoItem);
		int forcedAmount = Mathf.RoundToInt(fa.amount * Campaign.getDifficultyAmmoCountMultiplier());
		int playerAmount = inventory.getUnitCount(ammoItem);
		int extraAmount = Math.Max(forcedAmount - playerAmount, 0);
		if (extraAmount > 0) {
			int containingModules = 0;
			foreach (KeyValuePair<int, LevelSummary.ModuleSummary> entry in levelInstance.getSummary().moduleSummaries) {
				if (entry.Value.canDropLoot(ammoItem)) {
					containingModules++;
				}
			}
			forceAmmos.Add(new ForceAmmo(ammoItem, (int)Math.Ceiling((float)extraAmount / (float)containingModules)));
		}
	}

	/// <summary>
	/// Walks moduleKeys in the given order. The first module that lists the food at exactly this
	/// frequency and has any container state gets one unit, in a random unlocked state, or any
	/// state if all are locked. That container is then unlocked. Returns false when no module
	/// qualifies.
	/// </summary>
	static bool placeFood(LevelSummary levelSummary, vp_UnitType foodItem, LevelInstance.ModuleStateDictionary states, List<int> moduleKeys, LootDropRates.Frequency frequency) {
		foreach (int key in moduleKeys) {
			LevelSummary.ModuleSummary summary = levelSummary.moduleSummaries[key];
			LootTableEntry entry = summary.findLootTableEntry(foodItem);
			if (entry != null && entry.frequency == frequency) {
				List<LevelInstance.ContainerState> containerStates = states[key].containerStates.FindAll(x => !x.locked);
				if (containerStates.Count < 1) {
					containerStates = states[key].containerStates;
				}
				if (containerStates.Count >= 1) {
					LevelInstance.ContainerState containerState = containerStates[UnityEngine.Random.Range(0, containerStates.Count)];
					LevelInstance.ContainerItem containerItem = new LevelInstance.ContainerItem();
					containerItem.unitType = foodItem.name;
					containerItem.count = 1;
					containerState.contents.Add(containerItem);
					containerState.locked = false;
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Builds the state of every module in the level, in order: forced tutorial ammo is computed,
	/// each module is generated and may get upgrade ammo, required items are placed, and the
	/// biscuit trait adds its biscuits. Required items may lock containers, so they are placed
	/// after all states exist.
	/// </summary>
	public static LevelInstance.ModuleStateDictionary generateStates(LevelInstance levelInstance, int depth = -1, List<string> forceItems = null) {

		FL_PlayerInventory inventory = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>();
		Upgrades upgrades = PlayerPersistence.instance.GetComponent<Upgrades>();

		List<ForceAmmo> forceAmmos = new List<ForceAmmo>();

		// Spawn extra ammo. Applies to tutorial only.
		if (levelInstance.hasTraitTag(ShipTrait.Tag.FORCE_BULLETS) || levelInstance.hasTraitTag(ShipTrait.Tag.FORCE_BULLETS_AND_MINES) || levelInstance.hasTraitTag(ShipTrait.Tag.FORCE_BULLETS_MINES_AND_RIVETS)) {
			addForceAmmo(levelInstance, forceAmmos, inventory.GetUnitType("PistolBullet") as AmmoItem, inventory);
		}

		if (levelInstance.hasTraitTag(ShipTrait.Tag.FORCE_BULLETS_AND_MINES) || levelInstance.hasTraitTag(ShipTrait.Tag.FORCE_BULLETS_MINES_AND_RIVETS)) {
			addForceAmmo(levelInstance, forceAmmos, inventory.GetUnitType("Mine") as AmmoItem, inventory);
		}

		if (levelInstance.hasTraitTag(ShipTrait.Tag.FORCE_BULLETS_MINES_AND_RIVETS)) {
			addForceAmmo(levelInstance, forceAmmos, inventory.GetUnitType("ShotgunShell") as AmmoItem, inventory);
		}

		List<vp_UnitType> forceUnitTypes = null;
		if (forceItems != null) {
			forceUnitTypes = new List<vp_UnitType>(forceItems.Count);
			foreach (string forceItem in forceItems) {
				forceUnitTypes.Add(inventory.GetUnitType(forceItem));
			}
		}

		LevelInstance.ModuleStateDictionary moduleStates = new LevelInstance.ModuleStateDictionary();

		LevelSummary levelSummary = levelInstance.getSummary();
		foreach (int moduleIndex in levelSummary.moduleSummaries.Keys) {
			int moduleDepth = depth;
			LevelSummary.ModuleSummary moduleSummary = levelSummary.moduleSummaries[moduleIndex];
			// RICH_CARGO rolls cargo two depths deeper, capped at 4. Example: depth 1 becomes 3,
			// depth 3 becomes 4, and the default −1 becomes 1.
			if (isCargo(moduleSummary.name) && levelInstance.hasTraitTag(ShipTrait.Tag.RICH_CARGO)) {
				moduleDepth = Math.Min(depth + 2, 4);
			}
			Module.GenerateStateResult generateStateResult = generateState(moduleSummary.lootTable, moduleSummary.containerCount, moduleSummary.lootSpawnCount, moduleSummary.moduleLevelGeneratorSpawnGroups, moduleDepth, forceAmmos, inventory, upgrades, levelInstance.traitTags.Contains(ShipTrait.Tag.ONLY_JUNK), levelInstance.traitTags.Contains(ShipTrait.Tag.RANSACKED) ? 1f : PICKUP_CHANCE);

			// Spawn Ammo for upgrades that weren't there for the player's previous mission
			if (moduleSummary.name == "Crew" && upgrades.getLevel("PistolAmmo") > 0) {
				// Upgrade ammo uses always-drop rates at the level instance's depth, not
				// moduleDepth, so each matching module gets at least one instance.
				addItems(moduleSummary, generateStateResult.state, inventory.GetUnitType("PistolBullet"), LootDropRates.Frequency.Normal, levelInstance.depth, true);
			}

			if (moduleSummary.name == "Surgery" && upgrades.getLevel("ShotgunAmmo") > 0) {
				addItems(moduleSummary, generateStateResult.state, inventory.GetUnitType("ShotgunShell"), LootDropRates.Frequency.Plentiful, levelInstance.depth, true);
			}

			if (moduleSummary.name == "Detention" && upgrades.getLevel("GrenadeThrowerAmmo") > 0) {
				addItems(moduleSummary, generateStateResult.state, inventory.GetUnitType("Grenade"), LootDropRates.Frequency.Plentiful, levelInstance.depth, true);
			}

			if (moduleSummary.name == "Cargo" && upgrades.getLevel("MineThrowerAmmo") > 0) {
				addItems(moduleSummary, generateStateResult.state, inventory.GetUnitType("Mine"), LootDropRates.Frequency.Plentiful, levelInstance.depth, true);
			}

			if (moduleSummary.name == "Cabins" && upgrades.getLevel("DartGunAmmo") > 0) {
				addItems(moduleSummary, generateStateResult.state, inventory.GetUnitType("PoisonDart"), LootDropRates.Frequency.Plentiful, levelInstance.depth, true);
			}

			if (moduleSummary.name == "Rendition" && upgrades.getLevel("LaserAmmo") > 0) {
				addItems(moduleSummary, generateStateResult.state, inventory.GetUnitType("LaserCharge"), LootDropRates.Frequency.Plentiful, levelInstance.depth, true);
			}

			if (moduleSummary.name == "Powerplant" && upgrades.getLevel("ZapperAmmo") > 0) {
				addItems(moduleSummary, generateStateResult.state, inventory.GetUnitType("PowerPack"), LootDropRates.Frequency.Normal, levelInstance.depth, true);
			}


			if (moduleSummary.name == "Ion Engine" && upgrades.getLevel("TeleporterAmmo") > 0) {
				addItems(moduleSummary, generateStateResult.state, inventory.GetUnitType("TeleporterCharge"), LootDropRates.Frequency.Normal, levelInstance.depth, true);
			}

			if (moduleSummary.name == "Bomb" && upgrades.getLevel("RadDartGunAmmo") > 0) {
				addItems(moduleSummary, generateStateResult.state, inventory.GetUnitType("RadDart"), LootDropRates.Frequency.Plentiful, levelInstance.depth, true);
			}

			if (moduleSummary.name == "Waiting" && upgrades.getLevel("DecoyAmmo") > 0) {
				addItems(moduleSummary, generateStateResult.state, inventory.GetUnitType("Decoy"), LootDropRates.Frequency.Plentiful, levelInstance.depth, true);
			}

			if (moduleSummary.name == "Janitorial" && upgrades.getLevel("VacuumAmmo") > 0) {
				addItems(moduleSummary, generateStateResult.state, inventory.GetUnitType("VacCharge"), LootDropRates.Frequency.Plentiful, levelInstance.depth, true);
			}

			moduleStates.Add(moduleIndex, generateStateResult.state);
		}

		bool isFirstSpecificItemPlaced = false;
		// Each pass places forceUnitTypes[0] or discards it. The module order is reshuffled every
		// pass, and the first module whose loot table can yield the item gets one unit in a random
		// container.
		while (forceUnitTypes != null && forceUnitTypes.Count > 0) {
			List<int> moduleStateIndices = new List<int>(moduleStates.Keys);
			moduleStateIndices.Shuffle();
			bool itemPlaced = false;
			foreach (int moduleIndex in moduleStateIndices) {
				LevelSummary.ModuleSummary moduleSummary = levelSummary.moduleSummaries[moduleIndex];
				LootTableEntry entry = moduleSummary.findLootTableEntry(forceUnitTypes[0]);
				if (entry != null && entry.getMaxPossible() > 0) {
					LevelInstance.ContainerState containerState = moduleStates[moduleIndex].containerStates[UnityEngine.Random.Range(0, moduleSummary.containerCount)];
					LevelInstance.ContainerItem containerItem = new LevelInstance.ContainerItem();
					containerItem.unitType = forceUnitTypes[0].name;
					containerItem.count = 1;
					containerState.contents.Add(containerItem);

					// Removes the entry by resolving the stored name through
					// LevelSummaryCollection.getDrop, not by removing index 0.
					forceUnitTypes.Remove(LevelSummaryCollection.getDrop(containerItem.unitType));
					PartItem featuredPart = levelInstance.getFeaturedPart();
					// Only the first placement of the featured part leaves its container unlocked.
					// Every other required item locks its container, which keeps it in
					// populateContainers' restricted slot.
					if (!isFirstSpecificItemPlaced && featuredPart != null && containerItem.unitType == featuredPart.name) {
						containerState.locked = false;
						isFirstSpecificItemPlaced = true;
					} else {
						containerState.locked = true;
					}

					itemPlaced = true;
					break;
				}
			}

			if (!itemPlaced) {
				// Items that no module can hold are logged and dropped, so the loop still ends.
				Debug.LogWarning("Couldn't place item: " + forceUnitTypes[0].name + " in any module in level: " + levelSummary.scene);
				forceUnitTypes.Remove(forceUnitTypes[0]);
			}
		}

		if (PlayerPersistence.hasTrait(CharacterTrait.Tag.BISCUIT_SCROUNGER)) {
			foreach (int moduleIndex in levelSummary.moduleSummaries.Keys) {
				LevelSummary.ModuleSummary moduleSummary = levelSummary.moduleSummaries[moduleIndex];
				if (moduleSummary.name == "Breakroom") {
					// Adds one instance of exactly one biscuit to every Breakroom module.
					addItems(moduleSummary, moduleStates[moduleIndex], inventory.GetUnitType("Biscuit"), 1, 1, 1);
				}
			}
		}

		return moduleStates;
	}

	/// <summary>
	/// If the module name matches and the upgrade is owned, this rolls the Plentiful always-drop
	/// rate at the current location's depth (−1 without a campaign). Each instance goes into a
	/// random index below summary.containerCount, and a new state is appended when that index is
	/// past the existing states. Ammo counts are scaled by the difficulty multiplier, and both
	/// Range calls add 1 so the maximum can be rolled.
	/// </summary>
	public static void addUpgradeAmmo(LevelSummary.ModuleSummary summary, LevelInstance.ModuleState moduleState, string moduleName, Upgrades upgrades,
													string upgradeName, FL_PlayerInventory inventory, string ammoName) {
		if (summary.name == moduleName && upgrades.getLevel(upgradeName) > 0) {
			FL_UnitType ammoType = (FL_UnitType) inventory.GetUnitType(ammoName);
			LootDropRates.DropRate dropRate = LootDropRates.getInstance().getDropRate(ammoType, LootDropRates.Frequency.Plentiful, Campaign.instance != null ? Campaign.instance.currentLocation.depth : -1, true);
			int instances = UnityEngine.Random.Range(dropRate.minInstances, dropRate.maxInstances + 1);
			for (int j = 0; j < instances; j++) {
				int index = UnityEngine.Random.Range(0, summary.containerCount);
				LevelInstance.ContainerState containerState;
				if (index < moduleState.containerStates.Count) {
					containerState = moduleState.containerStates[index];
				} else {
					containerState = new LevelInstance.ContainerState();
					moduleState.containerStates.Add(containerState);
				}
				LevelInstance.ContainerItem item = new LevelInstance.ContainerItem();
				item.unitType = ammoType.name;
				if (ammoType is AmmoItem) {
					item.count = UnityEngine.Random.Range(
						Mathf.RoundToInt(dropRate.minCountPerInstance * Campaign.getDifficultyAmmoCountMultiplier()),
						Mathf.RoundToInt(dropRate.maxCountPerInstance * Campaign.getDifficultyAmmoCountMultiplier()) + 1
					);
				} else {
					item.count = UnityEngine.Random.Range(dropRate.minCountPerInstance, dropRate.maxCountPerInstance + 1);
				}
				containerState.contents.Add(item);
			}
		}
	}

	/// <summary>
	/// Places instances of a unit type into container states. Unlocked states are preferred, then
	/// locked ones, and a new state is appended when none exist. A cache reuses its first chosen
	/// container for every instance. If the container already holds the type, the count is added to
	/// that entry instead of adding a second one. Example: a cache of 3 instances at 2–4 each ends
	/// as one entry of 6–12.
	/// </summary>
	public static void addItems(LevelSummary.ModuleSummary moduleSummary, LevelInstance.ModuleState moduleState, vp_UnitType unitType, int instances, int minCountPerInstance, int maxCountPerInstance, bool isCache = false) {
		// These lists are taken once, so an appended state is not in them. With no states, each
		// non-cache instance appends another new state.
		List<LevelInstance.ContainerState> unlockedContainerStates = moduleState.containerStates.FindAll(cs => !cs.locked);
		List<LevelInstance.ContainerState> lockedContainerStates = moduleState.containerStates.FindAll(cs => cs.locked);

		LevelInstance.ContainerState containerState = null;
		for (int i = 0; i < instances; i++) {

			// For caches, use some container for all the ammo
			if (containerState == null || !isCache) {
				if (unlockedContainerStates.Count > 0) {
					containerState = unlockedContainerStates[UnityEngine.Random.Range(0, unlockedContainerStates.Count)];
				} else if (lockedContainerStates.Count > 0) {
					containerState = lockedContainerStates[UnityEngine.Random.Range(0, lockedContainerStates.Count)];
				} else {
					containerState = new LevelInstance.ContainerState();
					moduleState.containerStates.Add(containerState);
				}
			}

			if (containerState.containsItem(unitType)) {
				foreach (LevelInstance.ContainerItem item in containerState.contents) {
					if (item.unitType == unitType.name) {
						item.count += UnityEngine.Random.Range(minCountPerInstance, maxCountPerInstance + 1);
						if (isCache) {
							item.isCache = true;
						}
						break;
					}
				}
			} else {
				// Marks the container as rare when a major part is added, and never clears an
				// existing mark.
				containerState.containsRare = unitType is PartItem && (unitType as PartItem).isMajor() || containerState.containsRare;
				LevelInstance.ContainerItem item = new LevelInstance.ContainerItem();
				item.unitType = unitType.name;
				item.count = UnityEngine.Random.Range(minCountPerInstance, maxCountPerInstance + 1);
				containerState.contents.Add(item);
				containerState.contents[containerState.contents.Count - 1].isCache = isCache;
			}
		}
	}

	/// <summary>
	/// Turns a frequency and depth into concrete counts and forwards them to the other overload. A
	/// missing drop rate is logged and nothing is added. alwaysDrop skips the chance roll and
	/// raises the minimum to at least one instance. Example: instances 0–2 become 1 or 2. Ammo
	/// per-instance counts are scaled by the difficulty multiplier.
	/// </summary>
	public static void addItems(LevelSummary.ModuleSummary moduleSummary, LevelInstance.ModuleState moduleState, vp_UnitType unitType, LootDropRates.Frequency frequency, int depth, bool alwaysDrop = false, bool isCache = false) {
		LootDropRates.DropRate dropRate = LootDropRates.getInstance().getDropRate(unitType, frequency, depth, alwaysDrop);

		int instances = 0;

		if (dropRate == null) {
			Debug.Log("Missing drop rate for " + unitType.name + " at frequency " + frequency + " and depth " + depth);
			return;
		}

		float chance = dropRate.chance;

		if (alwaysDrop || chance >= 1 || UnityEngine.Random.value < chance) {
			instances = UnityEngine.Random.Range(alwaysDrop ? Math.Max(dropRate.minInstances, 1) : dropRate.minInstances, dropRate.maxInstances + 1);
		}

		if (unitType is AmmoItem) {
			addItems(moduleSummary, moduleState, unitType, instances, Mathf.RoundToInt(dropRate.minCountPerInstance * Campaign.getDifficultyAmmoCountMultiplier()), Mathf.RoundToInt(dropRate.maxCountPerInstance * Campaign.getDifficultyAmmoCountMultiplier()), isCache);
		} else {
			addItems(moduleSummary, moduleState, unitType, instances, dropRate.minCountPerInstance, dropRate.maxCountPerInstance, isCache);
		}
	}

	/// <summary>
	/// Ammo is usable if any weapon that fires it has an upgrade level above 0. No matching weapons
	/// means unusable.
	/// </summary>
	public static bool canUseAmmo(AmmoItem ammoItem, FL_PlayerInventory inventory, Upgrades upgrades) {
		List<FL_UnitBankType> weaponTypes = inventory.GetWeaponTypesFromAmmo(ammoItem);
		foreach (FL_UnitBankType weaponType in weaponTypes) {
			if (upgrades.getLevel(weaponType) > 0) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Rolls one module's loot. Nothing goes into containers or pickups unless containerCount is
	/// above 0, but spawn groups are still generated. Each table entry in random order is forced,
	/// skipped or rolled. Rolled instances go to containers or to the floor-pickup list. All
	/// container states end up unlocked.
	/// </summary>
	public static GenerateStateResult generateState(List<LootTableEntry> lootTable, int containerCount, int lootSpawnCount, List<LevelGenerator.SpawnGroup> spawnGroups, int depth = -1, List<ForceAmmo> forceAmmos = null, FL_PlayerInventory inventory = null, Upgrades upgrades = null, bool onlyJunk = false, float pickupChance = 0.33f) {

		GenerateStateResult result = new GenerateStateResult();

		int lootSpawned = 0;

		result.state = new LevelInstance.ModuleState();
		result.state.containerStates = new List<LevelInstance.ContainerState>();
		result.state.lootSpawnState = new List<LevelInstance.ContainerItem>();

		if (containerCount > 0) {

			for (int i = 0; i < containerCount; i++) {
				LevelInstance.ContainerState containerState = new LevelInstance.ContainerState();
				containerState.contents = new List<LevelInstance.ContainerItem>();
				result.state.containerStates.Add(containerState);
			}

			// Adjust ammo types based on the ammo in the player's inventory
			Dictionary<LootTableEntry, float> ammoChances = new Dictionary<LootTableEntry, float>();
			// The usable-ammo adjustment runs only with an inventory. Entries missing from
			// ammoChances keep their raw drop chance later.
			if (inventory != null) {
				float totalChance = 0;
				int numUsable = 0;
				foreach (LootTableEntry entry in lootTable) {
					if (entry.unitType is AmmoItem) {
						AmmoItem ammoItem = entry.unitType as AmmoItem;
						LootDropRates.DropRate dropRate = LootDropRates.getInstance().getDropRate(entry.unitType, entry.frequency, depth);
						if (canUseAmmo(ammoItem, inventory, upgrades)) {
							ammoChances.Add(entry, dropRate.chance);
							numUsable++;
						} else {
							ammoChances.Add(entry, dropRate.chance * UNUSABLE_AMMO_CHANCE_MULTIPLIER);
							totalChance += dropRate.chance * (1 - UNUSABLE_AMMO_CHANCE_MULTIPLIER);
						}
					}
				}

				// Redistribution needs both some unusable chance to move and at least one usable
				// entry to receive it.
				if (totalChance > 0 && numUsable > 0) {
					foreach (LootTableEntry entry in lootTable) {
						if (entry.unitType is AmmoItem) {
							AmmoItem ammoItem = entry.unitType as AmmoItem;
							if (canUseAmmo(ammoItem, inventory, upgrades)) {
								ammoChances[entry] += totalChance / numUsable;
							}
						}
					}
				}
			}

			// (This doesn't really work, but maybe it'll help a little)
			List<LootTableEntry> shuffledLootTable = new List<LootTableEntry>();
			foreach (LootTableEntry entry in lootTable) {
				shuffledLootTable.Insert(UnityEngine.Random.Range(0, shuffledLootTable.Count), entry);
			}

			// Now go through the loot table and spawn things
			foreach (LootTableEntry randomLootTableEntry in shuffledLootTable) {

				bool isMajor = randomLootTableEntry.unitType is PartItem && (randomLootTableEntry.unitType as PartItem).isMajor();

				ForceAmmo forceAmmo = forceAmmos != null ? forceAmmos.Find(x => x.ammoItem == randomLootTableEntry.unitType) : null;

				// Forced ammo bypasses chance, frequency and the pickup split. It makes one
				// container entry of amount−1 to amount, never below 1. Example: amount 5 gives 4
				// or 5.
				if (forceAmmo != null) {
					LevelInstance.ContainerState containerState = result.state.containerStates[UnityEngine.Random.Range(0, containerCount)];
					LevelInstance.ContainerItem item = new LevelInstance.ContainerItem();
					item.unitType = randomLootTableEntry.unitType.name;
					item.count = UnityEngine.Random.Range(Math.Max(1, forceAmmo.amount - 1), forceAmmo.amount + 1);
					containerState.contents.Add(item);
					continue; // Skip everything else, this drop is forced
				} else if (randomLootTableEntry.unitType is PartItem && (randomLootTableEntry.unitType as PartItem).isMajor()) {
					// Major parts are only generated through the save file or "featured part" option
					continue;
				} else if (onlyJunk && !(randomLootTableEntry.unitType is PartItem)) {
					continue;
				}

				LootDropRates.DropRate dropRate = LootDropRates.getInstance().getDropRate(randomLootTableEntry.unitType, randomLootTableEntry.frequency, depth);

				int instances = 0;

				if (dropRate == null) {
					Debug.Log("Missing drop rate for " + randomLootTableEntry.unitType.name + " at frequency " + randomLootTableEntry.frequency);
					continue;
				}

				float chance = dropRate.chance;
				if (randomLootTableEntry.unitType is AmmoItem && ammoChances.ContainsKey(randomLootTableEntry)) {
					// The adjusted ammo chance is then scaled by the chance multiplier of the
					// current campaign difficulty.
					chance = ammoChances[randomLootTableEntry] * (Campaign.instance != null ? Campaign.instance.difficultyAmmoChanceMultipliers[(int)Campaign.instance.difficulty] : 1f);
				}

				if (chance >= 1 || UnityEngine.Random.value < chance) {
					// Instances interpolate between min and max by DifficultyManager's biased
					// value. Example: min 1, max 3 and a value of 0.5 give 1 + round(1) = 2.
					instances = dropRate.minInstances + Mathf.RoundToInt((dropRate.maxInstances - dropRate.minInstances) * DifficultyManager.getBiasedRandomValue(randomLootTableEntry.unitType, true));
				}

				for (int i = 0; i < instances; i ++) {
					bool containerItem = true;
					if (randomLootTableEntry.forceAsPickup) {
						containerItem = false;
					} else if (lootSpawnCount > lootSpawned && !isMajor) {
						containerItem = UnityEngine.Random.value > pickupChance;
					}

					int minCount = dropRate.minCountPerInstance;
					int maxCount = dropRate.maxCountPerInstance;

					if (randomLootTableEntry.unitType is AmmoItem) {
						// Scaled ammo counts are kept at least 1. Example: a count of 1 × 0.4
						// rounds to 0 and is raised to 1.
						minCount = Mathf.Max(Mathf.RoundToInt(minCount * Campaign.getDifficultyAmmoCountMultiplier()), 1);
						maxCount = Mathf.Max(Mathf.RoundToInt(maxCount * Campaign.getDifficultyAmmoCountMultiplier()), 1);
					}

					if (containerItem) {
						LevelInstance.ContainerState containerState = result.state.containerStates[UnityEngine.Random.Range(0, containerCount)];
						FL_UnitType unit = randomLootTableEntry.unitType as FL_UnitType;
						containerState.containsRare = unit != null && unit is PartItem && (unit as PartItem).isMajor() || containerState.containsRare;
						LevelInstance.ContainerItem item = new LevelInstance.ContainerItem();
						item.unitType = randomLootTableEntry.unitType.name;
						item.count = minCount + Mathf.RoundToInt((maxCount - minCount) * DifficultyManager.getBiasedRandomValue(randomLootTableEntry.unitType, true));
						containerState.contents.Add(item);
					} else {
						lootSpawned++;
						LevelInstance.ContainerItem item = new LevelInstance.ContainerItem();
						item.unitType = randomLootTableEntry.unitType.name;
						item.count = minCount + Mathf.RoundToInt((maxCount - minCount) * DifficultyManager.getBiasedRandomValue(randomLootTableEntry.unitType, true));
						result.state.lootSpawnState.Add(item);
					}
				}
			}

			// Everything should automatically be unlocked now
			foreach (LevelInstance.ContainerState containerState in result.state.containerStates) {
				containerState.locked = false;
			}
		}

		// It doesn't matter for spawn groups whether they're in the loot table or not, since this would just double the spawns.
		result.state.moduleSpawnGroupPopulations = spawnGroups != null ? LevelGenerator.generateSpawnGroupPopulations(spawnGroups, false, depth) : null;

		return result;
	}

	private List<Room> rooms;

	/// <summary>
	/// Returns false until Start has filled rooms.
	/// </summary>
	public bool containsRoom(Room room) {
		return rooms != null && rooms.Contains(room);
	}

	/// <summary>
	/// Checks against exact, case-sensitive module names.
	/// </summary>
	public static bool isQuarters(string name) {
		return name == "Crew" || name == "Barracks";
	}

	public static bool isEngine(string name) {
		return name == "Ion Engine" || name == "Warp Engine";
	}

	public static bool isProbe(string name) {
		return name == "Probe Bay";
	}

	public static bool isBridge(string name) {
		return name == "Bridge";
	}

	public static bool isJanitorial(string name) {
		return name == "Janitorial";
	}

	/// <summary>
	/// generateStates uses this to apply the RICH_CARGO depth bonus.
	/// </summary>
	public static bool isCargo(string name) {
		return name == "Cargo";
	}
}
