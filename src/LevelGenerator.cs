/*
 * Populates a level, or one module of it, by instantiating prefabs at tagged spawn points once per
 * load, with Unity's random generator seeded so the run's choices follow from one seed. generate
 * picks the seed and then runs a fixed series of population passes: an optional treasure bot,
 * spawn groups, enemies, turrets, cameras, security bots, spawners, hazards, pirate spawners and
 * cleaning bots. Each pass hands a prefab list, a count and spawn-point categories to
 * spawnObjects. spawnObjects filters active spawn points by category, forced flag and horizontal
 * distance to the player, draws points at random, instantiates, sends each new object a spawn
 * event, and deactivates every point it draws so later passes cannot reuse it.
 * generateSpawnGroupPopulations turns designer spawn groups into merged per-prefab counts when the
 * campaign has not stored any. After a full run the component sets fog, disables itself and posts
 * a level_start analytics event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using Pathfinding.RVO;

/// <summary>
/// Scene component that does the spawning; whichever instance last got past the clone check in
/// generate becomes the static instance.
/// </summary>
public class LevelGenerator : MonoBehaviour 
{
    [System.Serializable]
    public class SpawnGroup 
    {
        /// <summary>
        /// Spawn point category used for every unit drawn from this group, whichever of prefab or
        /// alts is chosen.
        /// </summary>
        public SpawnPoint.Category category;
        public UnityEngine.Object prefab;
        /// <summary>
        /// Alternatives drawn with equal odds alongside prefab: with two alts, each unit has a
        /// one-in-three chance of each of the three objects.
        /// </summary>
        public UnityEngine.Object[] alts;
        /// <summary>
        /// The unit count is a random float between minCount and maxCount, rounded to the nearest
        /// integer; 1 and 3 give 1, 2 or 3.
        /// </summary>
        public float minCount = 1.0f;
        public float maxCount = 1.0f;
        /// <summary>
        /// Bounds for the spawn event parameter; spawnObjects sends minParam + random * (maxParam -
        /// minParam) * multiplier.
        /// </summary>
        public float minParam = -1;
        public float maxParam = -1;
        /// <summary>
        /// Raised to the power of the depth passed to generateSpawnGroupPopulations before it is
        /// stored on the population.
        /// </summary>
        public float depthMultiplier = 1.0f;
        /// <summary>
        /// Points whose horizontal distance to the player is below this are set aside; 0 turns the
        /// lower bound off.
        /// </summary>
        public float minPlayerDistance = 0.0f;
        /// <summary>
        /// Points farther than this are set aside; any negative value, such as the default -1,
        /// turns the upper bound off.
        /// </summary>
        public float maxPlayerDistance = -1.0f;
        /// <summary>
        /// Skipped by generateSpawnGroupPopulations when it is called with isStandalone false.
        /// </summary>
        public bool standaloneOnly = false;

        /// <summary>
        /// Copies every field; alts gets a new array of its own, but the objects inside it are the
        /// same references as in the source group.
        /// </summary>
        public SpawnGroup clone() {
            SpawnGroup spawnGroup = new SpawnGroup();
            spawnGroup.category = category;
            spawnGroup.prefab = prefab;
            spawnGroup.alts = (UnityEngine.Object[])alts.Clone();
            spawnGroup.minCount = minCount;
            spawnGroup.maxCount = maxCount;
            spawnGroup.minParam = minParam;
            spawnGroup.maxParam = maxParam;
            spawnGroup.depthMultiplier = depthMultiplier;
            spawnGroup.minPlayerDistance = minPlayerDistance;
            spawnGroup.maxPlayerDistance = maxPlayerDistance;
            spawnGroup.standaloneOnly = standaloneOnly;
            return spawnGroup;
        }
    }


	/// <summary>
	/// Set by generate once it knows this generator will run; getCurrent returns null until some
	/// generator has done so.
	/// </summary>
	protected static LevelGenerator instance;
    /// <summary>
    /// Overwritten on every run of generate; the value chosen is logged so a level can be replayed
    /// by feeding the same seed back in.
    /// </summary>
    public int seed = -1;
	public List<SpawnGroup> spawnGroups;
	
	/// <summary>
	/// Scratch list reused across spawnObjects calls: it is cleared at the start of each call, and
	/// the local candidates list there refers to this same object.
	/// </summary>
	private List<SpawnPoint> spawnPoints;

    /// <summary>
    /// Found lazily by the first spawnObjects call and kept afterwards; distanceToPlayerComparer
    /// also reads it.
    /// </summary>
    private Transform playerTransform = null;
    /// <summary>
    /// Enemy population chosen at random under the ALLIES trait; every object spawned from it
    /// starts scrambled. It stays null when that trait is absent.
    /// </summary>
    public LevelInstance.Population allyPop = null;


    public static LevelGenerator getCurrent() 
    {
        return instance;
    }
    
    /// <summary>
    /// Unity appends "(Clone)" to the names of instantiated copies, and generate uses this test to
    /// let a copied generator take over from the scene's original one.
    /// </summary>
    public bool isClone() 
    {
        return gameObject != null 
            && gameObject.name.Contains("(Clone)");
    }
    
	/// <summary>
	/// Only non-clones generate on Start; a clone runs when the scene-loaded callback or another
	/// caller invokes generate.
	/// </summary>
	void Start () 
	{
        if (!isClone())
        {
		    generate();
        }
	}

    /// <summary>
    /// Paired with OnDisable, so once generate sets enabled to false the callback is removed and
    /// later scene loads no longer reach this generator.
    /// </summary>
    void OnEnable() {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += this.DoOnLevelWasLoaded;
    }

    void OnDisable() {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= this.DoOnLevelWasLoaded;
    }

    /// <summary>
    /// Fires on every scene load while subscribed; the enabled check at the top of generate turns
    /// repeat calls into no-ops.
    /// </summary>
    void DoOnLevelWasLoaded(Scene scene, LoadSceneMode mode) {
        generate();
    }
    
	public void generate()
	{
        // A full run clears enabled near its end, so after the first complete run every later call
        // stops here.
        if (enabled == false) 
        {
            // This method may be called more than once when the level finishes loading.
            return;
        }

        // An original generator yields to any clone present in the scene: it disables itself and
        // returns without spawning, leaving the work to the clone.
        if (!isClone()) 
        {
            foreach (LevelGenerator levelGen in GameObject.FindObjectsOfType<LevelGenerator>()) 
            {
                if (levelGen != null && levelGen.isClone()) 
                {
                    enabled = false;
                    return;
                }
            }
        }

        instance = this;

        // A Module in the parent chain switches to module mode: spawn points are searched only
        // under this object, and most of the campaign passes below run only when module is null.
        Module module = gameObject.GetComponentInParent<Module>();
        LevelInstance levelInstance = null;
        // In a scene run outside a campaign, or with no current location, levelInstance stays null
        // and only the spawn-group pass below has data to work with.
        Campaign campaign = Campaign.instance;
        if (campaign != null && campaign.currentLocation != null) 
        {
            levelInstance = campaign.currentLocation.getLevelInstance();
        }

        // A console seed wins once and is then reset to -1, so the following level goes back to
        // the stored or random seed.
        if (ConsoleCommands.levelSeed >= 0) 
        {
            seed = ConsoleCommands.levelSeed;
            ConsoleCommands.levelSeed = -1;
        }
        else if (levelInstance != null && levelInstance.seed >= 0) 
        {
            seed = levelInstance.seed;
        }
        else 
        {
            // Note we use Unity's Random instead of System.Random because we 
            // specifically want to seed Random below.
            seed = UnityEngine.Random.Range(0, int.MaxValue);
        }
        Debug.Log("Level generator seed = " + seed);
        
        // Seeding here means every UnityEngine.Random draw made later in this method (counts,
        // spawn points, turret states, hazard picks) is driven by the chosen seed.
        UnityEngine.Random.InitState(seed);

        // One treasure bot is placed at an Enemy spawn point at least 10 units from the player
        // horizontally, using the prefab named by the level instance.
        if (Campaign.currentLocationHasTrait(ShipTrait.Tag.TREASURE_BOT)) 
        {
            spawnObjects(module, new List<UnityEngine.Object>(){Campaign.instance.prefabLookup[levelInstance.treasureBotPrefab]}, 1, new List<SpawnPoint.Category>{SpawnPoint.Category.Enemy}, minPlayerDistance: 10.0f);
        }

        // Stored populations take priority: the level's own list for a whole level, or the list
        // kept in the module's state when running inside a module.
        List<LevelInstance.Population> spawnGroupPopulations = null;
        if (levelInstance != null) 
        {
            if (module == null) 
            {
                spawnGroupPopulations = levelInstance.levelGeneratorSpawnGroupPopulations;
            }
            else 
            {
                // Module state is looked up by the module's id; when that entry is null the list
                // stays null and fresh populations are generated below.
                LevelInstance.ModuleState moduleState = levelInstance.moduleStates[module.id];
                if (moduleState != null) 
                {
                    spawnGroupPopulations = moduleState.moduleSpawnGroupPopulations;
                }
            }
        }

        // With no stored list, populations come from this component's own spawn groups at depth 0,
        // so each stored multiplier is Pow(m, 0) = 1.
        if (spawnGroupPopulations == null) 
        {
            spawnGroupPopulations = generateSpawnGroupPopulations(spawnGroups, true, 0f);
        }

        foreach (LevelInstance.Population population in spawnGroupPopulations) 
        {
            // Raises the spawn position so the prefab's RVO controller is lifted by half its
            // height plus its centre offset; height 2 with centre y 0 gives an offset of 1.
            float yOffset = 0f;
            RVOController prefabRVOController = population.getPrefab().GetComponent<RVOController>();
            if (prefabRVOController != null) 
            {
                yOffset = prefabRVOController.height / 2f + prefabRVOController.center.y;
            }

            // Under FUEL_MOVED, a prefab named "FuelPickup" is placed at Loot spawn points instead
            // of its population's own category; every other value passed is the same as in the
            // normal branch.
            if (Campaign.currentLocationHasTrait(ShipTrait.Tag.FUEL_MOVED) 
                && population.getPrefab().name == "FuelPickup") 
            {
                spawnObjects(module, new List<UnityEngine.Object>(){population.getPrefab()}, population.count, new List<SpawnPoint.Category>{SpawnPoint.Category.Loot}, population.minParam, population.maxParam, population.minPlayerDistance, population.maxPlayerDistance, population.depthMultiplier, false, yOffset);
            }
            else 
            {
                spawnObjects(module, new List<UnityEngine.Object>(){population.getPrefab()}, population.count, new List<SpawnPoint.Category>{population.spawnPointCategory}, population.minParam, population.maxParam, population.minPlayerDistance, population.maxPlayerDistance, population.depthMultiplier, false, yOffset);
            }
        }

        // Enemies come from the level instance and are spawned only for a whole level, never per
        // module.
        if (levelInstance != null && module == null && levelInstance.enemyPopulations.Count > 0) 
        {
            // Range with int bounds excludes the upper bound, so any index from 0 to Count - 1 can
            // be chosen.
            if (Campaign.currentLocationHasTrait(ShipTrait.Tag.ALLIES)) 
            {
                allyPop = levelInstance.enemyPopulations[UnityEngine.Random.Range(
                            0, (int)levelInstance.enemyPopulations.Count)];
            }
            // Collects every enemy spawned in this pass so the boss rules below can choose among
            // them.
            List<GameObject> spawnedEnemies = new List<GameObject>();
            foreach (LevelInstance.Population population in levelInstance.enemyPopulations) 
            {
                float yOffset = 0f;
                RVOController prefabRVOController = population.getPrefab().GetComponent<RVOController>();
                if (prefabRVOController != null) 
                {
                    yOffset = prefabRVOController.height / 2f + prefabRVOController.center.y;
                }

                List<GameObject> newObjects = spawnObjects(module, new List<UnityEngine.Object>(){population.getPrefab()}, population.count, new List<SpawnPoint.Category>{population.spawnPointCategory}, yOffset: yOffset);
                spawnedEnemies.AddRange(newObjects);

                // Reference comparison: only objects spawned from the exact population stored in
                // allyPop start scrambled.
                if (population == allyPop) 
                {
                    foreach (GameObject newObject in newObjects) 
                    {
                        var npcController = newObject.GetComponent<NPCController>();
                        npcController.startScrambled = true;
                    }
                }
            }

            // BOSS promotes one spawned enemy chosen at random; ALL_BOSS below promotes every one,
            // so with both set the chosen enemy is passed to makeBoss twice.
            if (Campaign.currentLocationHasTrait(ShipTrait.Tag.BOSS) 
                && spawnedEnemies.Count > 0) 
            {
                NPCController.makeBoss(spawnedEnemies[UnityEngine.Random.Range(0, spawnedEnemies.Count)]);
            }

            if (CampaignMode.hasModifier(CampaignMode.Modifier.Key.ALL_BOSS)) 
            {
                foreach (GameObject enemy in spawnedEnemies) 
                {
                    NPCController.makeBoss(enemy);
                }
            }
        }

        // FORCED_TURRETS restricts turrets to spawn points flagged forceViaShipTrait; in that mode
        // spawnObjects also skips its shortfall warning.
        if (levelInstance != null && module == null && levelInstance.turretCount > 0) 
        {
            List<GameObject> objects = spawnObjects(module, new List<UnityEngine.Object>(){Campaign.instance.prefabLookup[levelInstance.turretPrefab]}, levelInstance.turretCount, new List<SpawnPoint.Category>{SpawnPoint.Category.Turret}, forcedOnly: levelInstance.traitTags.Contains(ShipTrait.Tag.FORCED_TURRETS));
            foreach (GameObject obj in objects) 
            {
                TurretController turretController = obj.GetComponent<TurretController>();

                // Subverted security wins over everything else; otherwise the KNOWN_FELON trait
                // activates every turret, and failing that each turret is active with probability
                // activeTurretChance, so 0.3 gives about three in ten.
                if (Campaign.currentLocationHasTrait(ShipTrait.Tag.SUBVERTED_SECURITY)) 
                {
                    turretController.setSpawnStateActive();
                    turretController.startSubverted = true;
                }
                else if (PlayerPersistence.hasTrait(CharacterTrait.Tag.KNOWN_FELON) 
                    || UnityEngine.Random.value < levelInstance.activeTurretChance) 
                {
                    turretController.setSpawnStateActive();
                }
                else 
                {
                    turretController.setSpawnStateInactive();
                }
            }
        }

        if (levelInstance != null 
            && module == null 
            && levelInstance.cameraCount > 0) 
        {
            spawnObjects(module, new List<UnityEngine.Object>(){Campaign.instance.prefabLookup[levelInstance.cameraPrefab]}, levelInstance.cameraCount, new List<SpawnPoint.Category>{SpawnPoint.Category.Camera});
            // The state pass covers every CameraController in the scene, not only the ones spawned
            // just above.
            List<CameraController> cameraControllers = new List<CameraController>(GameObject.FindObjectsOfType<CameraController>());
            foreach (CameraController cc in cameraControllers) 
            {
                if (Campaign.currentLocationHasTrait(ShipTrait.Tag.SUBVERTED_SECURITY)) 
                {
                    cc.setSpawnStateActive();
                    cc.startSubverted = true;
                }
                else if (UnityEngine.Random.value < levelInstance.activeCameraChance) 
                {
                    cc.setSpawnStateActive();
                }
                else 
                {
                    cc.setSpawnStateInactive();
                }
            }
        }

        if (levelInstance != null 
            && module == null 
            && levelInstance.securityBotCount > 0) 
        {
            // The security bot prefab is read for its RVO controller without a null check, so it
            // is expected to carry one for the offset.
            GameObject prefab = Campaign.instance.prefabLookup[levelInstance.securityBotPrefab];
            RVOController rvoController = prefab.GetComponent<RVOController>();
            float yOffset = rvoController.height / 2f + rvoController.center.y;
            spawnObjects(module, new List<UnityEngine.Object>(){prefab}, levelInstance.securityBotCount, new List<SpawnPoint.Category>{SpawnPoint.Category.SecurityBot}, yOffset: yOffset);
            // As with cameras, every SecurityRobotController in the scene gets a spawn state,
            // including any that were not spawned here.
            List<SecurityRobotController> securityRobotControllers = new List<SecurityRobotController>(GameObject.FindObjectsOfType<SecurityRobotController>());
            foreach (SecurityRobotController s in securityRobotControllers) 
            {
                if (Campaign.currentLocationHasTrait(ShipTrait.Tag.SUBVERTED_SECURITY)) 
                {
                    s.setSpawnStateActive();
                    s.startSubverted = true;
                }
                else if (UnityEngine.Random.value < levelInstance.activeSecurityBotChance) 
                {
                    s.setSpawnStateActive();
                }
                else 
                {
                    s.setSpawnStateInactive();
                }
            }
        }

        // Spawners share the Enemy category, so they compete with enemies for whichever Enemy
        // points are still active.
        if (levelInstance != null && module == null && levelInstance.spawnerCount > 0) 
        {
            spawnObjects(module, new List<UnityEngine.Object>(){Campaign.instance.prefabLookup[levelInstance.spawnerPrefab]}, levelInstance.spawnerCount, new List<SpawnPoint.Category>{SpawnPoint.Category.Enemy});
        }

        if (levelInstance != null 
            && module == null 
            && levelInstance.hazardCount > 0) 
        {
            // Builds a pool of hazard prefab names and a cap on how many distinct kinds are drawn
            // from it.
            List<string> hazards = new List<string>();
            // Default cap: at most two kinds of hazard per level unless a trait below changes it.
            int maxHazards = 2;  
            // The first matching hazard trait, checked in this order, limits the level to that
            // single hazard; if its prefab name is empty, a warning is logged and the pool stays
            // empty, so no hazards spawn.
            if (levelInstance.hasTraitTag(ShipTrait.Tag.IRRADIATED)) 
            {
                if (levelInstance.radiationPrefab != null 
                    && levelInstance.radiationPrefab != string.Empty) 
                {
                    hazards.Add(levelInstance.radiationPrefab);
                    maxHazards = 1;
                }
                else 
                {
                    Debug.LogWarning("No radiation prefab for level instance");
                }
            }
            else if (levelInstance.hasTraitTag(ShipTrait.Tag.SMOKY)) 
            {
                if (levelInstance.smokePrefab != null 
                    && levelInstance.smokePrefab != string.Empty) 
                {
                    hazards.Add(levelInstance.smokePrefab);
                    maxHazards = 1;
                }
                else 
                {
                    Debug.LogWarning("No smoke prefab for level instance");
                }
            }
            else if (levelInstance.hasTraitTag(ShipTrait.Tag.ELECTRIFIED)) 
            {
                if (levelInstance.electricalPrefab != null 
                    && levelInstance.electricalPrefab != string.Empty) 
                {
                    hazards.Add(levelInstance.electricalPrefab);
                    maxHazards = 1;
                }
                else 
                {
                    Debug.LogWarning("No electrical prefab for level instance");
                }
            }
            else if (levelInstance.hasTraitTag(ShipTrait.Tag.FLAMMABLE)) 
            {
                if (levelInstance.firePrefab != null 
                    && levelInstance.firePrefab != string.Empty) 
                {
                    hazards.Add(levelInstance.firePrefab);
                    maxHazards = 1;
                }
                else 
                {
                    Debug.LogWarning("No fire prefab for level instance");
                }
            }
            else if (levelInstance.hasTraitTag(ShipTrait.Tag.SLIPPERY)) 
            {
                if (levelInstance.oilPrefab != null 
                    && levelInstance.oilPrefab != string.Empty) 
                {
                    hazards.Add(levelInstance.oilPrefab);
                    maxHazards = 1;
                }
                else 
                {
                    Debug.LogWarning("No oil prefab for level instance");
                }
            }
            else if (levelInstance.hasTraitTag(ShipTrait.Tag.DIRTY)) 
            {
                if (levelInstance.toxicPrefab != null 
                    && levelInstance.toxicPrefab != string.Empty) 
                {
                    hazards.Add(levelInstance.toxicPrefab);
                    maxHazards = 1;
                }
                else 
                {
                    Debug.LogWarning("No toxic prefab for level instance");
                }
            }
            else 
            {
                // With no specific hazard trait, every hazard kind that has a prefab name enters
                // the pool, giving up to six candidates.
                if (levelInstance.radiationPrefab != null 
                    && levelInstance.radiationPrefab != string.Empty) 
                {
                    hazards.Add(levelInstance.radiationPrefab);
                }
                if (levelInstance.smokePrefab != null 
                    && levelInstance.smokePrefab != string.Empty) 
                {
                    hazards.Add(levelInstance.smokePrefab);
                }
                if (levelInstance.oilPrefab != null 
                    && levelInstance.oilPrefab != string.Empty) 
                {
                    hazards.Add(levelInstance.oilPrefab);
                }
                if (levelInstance.toxicPrefab != null 
                    && levelInstance.toxicPrefab != string.Empty) 
                {
                    hazards.Add(levelInstance.toxicPrefab);
                }
                if (levelInstance.firePrefab != null 
                    && levelInstance.firePrefab != string.Empty) 
                {
                    hazards.Add(levelInstance.firePrefab);
                }
                if (levelInstance.electricalPrefab != null 
                    && levelInstance.electricalPrefab != string.Empty) 
                {
                    hazards.Add(levelInstance.electricalPrefab);
                }

                // HAZARDOUS or ALL_HAZARDS raises the cap to 6, enough to take every kind in the
                // pool.
                if (levelInstance.hasTraitTag(ShipTrait.Tag.HAZARDOUS) 
                    || levelInstance.hasTraitTag(ShipTrait.Tag.ALL_HAZARDS)) 
                {
                    maxHazards = 6;
                }
            }

            // Draws without replacement until the cap is reached or the pool runs out, so the same
            // kind never appears twice.
            List<string> representativeHazards = new List<string>();
            for (int i = 0; i < maxHazards && hazards.Count > 0; i++) 
            {
                int randomIndex = UnityEngine.Random.Range(0, hazards.Count);
                representativeHazards.Add(hazards[randomIndex]);
                hazards.RemoveAt(randomIndex);
            }

            // The hazard count is split evenly across the chosen kinds: even positions round up
            // and odd positions round down, so 5 hazards over 2 kinds gives 3 then 2.
            for (int i = 0; i < representativeHazards.Count; i++) 
            {
                int amount;
                if (i % 2 == 0) 
                {
                    amount = Mathf.CeilToInt((float)levelInstance.hazardCount / (float)representativeHazards.Count);
                }
                else 
                {
                    amount = Mathf.FloorToInt((float)levelInstance.hazardCount / (float)representativeHazards.Count);
                }

                // A name containing "Radiation" spawns with three prefabs paired by position with
                // three categories; spawnObjects gives each drawn point the prefab matching its
                // first listed category, so large, small and floor radiation all share one amount.
                if (representativeHazards[i].Contains("Radiation")) 
                {
                    spawnObjects(module, new List<UnityEngine.Object>(){Campaign.instance.prefabLookup[levelInstance.radiationPrefab], 
                                                                        Campaign.instance.prefabLookup[levelInstance.smallRadiationPrefab], 
                                                                        Campaign.instance.prefabLookup[levelInstance.floorRadiationPrefab]}, 
                                                                        amount, new List<SpawnPoint.Category>{SpawnPoint.Category.Radiation, 
                                                                        SpawnPoint.Category.SmallRadiation, SpawnPoint.Category.FloorRadiation});
                }
                else 
                {
                    // Every other hazard kind uses FloorRadiation spawn points.
                    spawnObjects(module, new List<UnityEngine.Object>(){Campaign.instance.prefabLookup[representativeHazards[i]]}, amount, 
                        new List<SpawnPoint.Category>{SpawnPoint.Category.FloorRadiation});
                }
            }
        }

        // Pirate spawners want points at least 100 units from the player; if too few qualify,
        // spawnObjects tops them up from the closer points it set aside.
        if (levelInstance != null && module == null && levelInstance.pirateSpawnerCount > 0) 
        {
            spawnObjects(module, new List<UnityEngine.Object>(){Campaign.instance.prefabLookup[levelInstance.pirateSpawnerPrefab]}, levelInstance.pirateSpawnerCount, new List<SpawnPoint.Category>{SpawnPoint.Category.PirateSpawner}, minPlayerDistance: 100.0f);
        }

        if (levelInstance != null 
            && module == null 
            && levelInstance.cleaningBotCount > 0) 
        {
            spawnObjects(module, new List<UnityEngine.Object>(){Campaign.instance.prefabLookup[levelInstance.cleaningBotPrefab]}, levelInstance.cleaningBotCount, new List<SpawnPoint.Category>{SpawnPoint.Category.Enemy});
        }

        // Fog is set and the component disabled before analytics, so a later generate call stops
        // at the enabled check, and OnDisable removes the scene-loaded callback.
        SetFog();
        enabled = false;        
        
        // Every value is sent as a string; empty strings and "0" stand for missing data.
        if (Analytics.enabled)
        {
            string turn = Campaign.instance != null ? Campaign.instance.turn.ToString() : "0";
            string enemyPopulation0 = string.Empty;
            string enemyPopulationCount0 = "0";
            string enemyPopulation1 = string.Empty;
            string enemyPopulationCount1 = "0";
            string enemyPopulation2 = string.Empty;
            string enemyPopulationCount2 = "0";
            string pirateGroupCount = "0";
            string majorPartCount = "0";
            string featurePart = string.Empty;
            string featurePartUseful = string.Empty;
            string loadoutType0 = string.Empty;
            string loadoutAmmo0 = "0";
            string loadoutType1 = string.Empty;
            string loadoutAmmo1 = "0";
            string loadoutType2 = string.Empty;
            string loadoutAmmo2 = "0";
            string shipTrait0 = string.Empty;
            string shipTrait1 = string.Empty;
            string shipTrait2 = string.Empty;
            string powerOn = "0";
            if (levelInstance != null) 
            {
                // Reports up to the first three enemy populations by prefab name and count.
                if (levelInstance.enemyPopulations.Count > 0) 
                {
                    enemyPopulation0 = levelInstance.enemyPopulations[0].getPrefab().name;
                    enemyPopulationCount0 = levelInstance.enemyPopulations[0].count.ToString();
                }
                if (levelInstance.enemyPopulations.Count > 1) 
                {
                    enemyPopulation1 = levelInstance.enemyPopulations[1].getPrefab().name;
                    enemyPopulationCount1 = levelInstance.enemyPopulations[1].count.ToString();
                }
                if (levelInstance.enemyPopulations.Count > 2) 
                {
                    enemyPopulation2 = levelInstance.enemyPopulations[2].getPrefab().name;
                    enemyPopulationCount2 = levelInstance.enemyPopulations[2].count.ToString();
                }

                pirateGroupCount = levelInstance.pirateSpawnerCount.ToString();
                majorPartCount = levelInstance.countMajorParts().ToString();
                
                featurePart = levelInstance.getFeaturedPart() != null 
                            ? levelInstance.getFeaturedPart().name 
                            : string.Empty;
                
                // Reports up to the first three ship trait tags, in list order.
                shipTrait0 = levelInstance.traitTags.Count > 0 ? levelInstance.traitTags[0].ToString() : string.Empty;
                shipTrait1 = levelInstance.traitTags.Count > 1 ? levelInstance.traitTags[1].ToString() : string.Empty;
                shipTrait2 = levelInstance.traitTags.Count > 2 ? levelInstance.traitTags[2].ToString() : string.Empty;
                // Power counts as on for any state other than LOW.
                powerOn = levelInstance.powerState != PowerTerminal.PowerState.LOW ? "1" : "0";
            }

            Upgrades upgrades = PlayerPersistence.instance.GetComponent<Upgrades>();
            if (upgrades != null 
                && levelInstance != null 
                && levelInstance.getFeaturedPart() != null) 
            {
                // Usefulness is "NOW" if the featured part has upgrades buildable right away,
                // "LATER" if it only has future ones, and "NONE" otherwise.
                var unlocked = upgrades.getBuildableUpgrades(levelInstance.getFeaturedPart(), 0, true);
                if (unlocked.Count == 0) 
                {
                    var locked = upgrades.getFutureBuildableUpgrades(levelInstance.getFeaturedPart());
                    if (locked.Count == 0) 
                    {
                        featurePartUseful = "NONE";
                    }
                    else 
                    {
                        featurePartUseful = "LATER";
                    }
                }
                else 
                {
                    featurePartUseful = "NOW";
                }
            }

            var equipmentSlots = PlayerPersistence.instance.GetComponent<EquipmentSlots>();
            var inventory = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>();
            // Checks up to three equipment slots; a slot is reported only when its selection has
            // an upgrade level above 0, and its ammo comes from casting the selection to
            // vp_UnitBankType.
            if (equipmentSlots) 
            {
                if (equipmentSlots.slots.Count > 0) 
                {
                    EquipmentSlots.Slot slot = equipmentSlots.slots[0];
                    vp_ItemType selection = slot.getSelection();
                    if (selection != null 
                        && upgrades != null 
                        && upgrades.getLevel(selection) > 0) 
                    {
                        loadoutType0 = selection.name;
                        loadoutAmmo0 = inventory != null 
                                    ? inventory.getUnitCount(((vp_UnitBankType)selection).Unit).ToString() 
                                    : "0";
                    }
                }

                if (equipmentSlots.slots.Count > 1) 
                {
                    EquipmentSlots.Slot slot = equipmentSlots.slots[1];
                    vp_ItemType selection = slot.getSelection();
                    if (selection != null 
                        && upgrades != null 
                        && upgrades.getLevel(selection) > 0) 
                    {
                        loadoutType1 = selection.name;
                        loadoutAmmo1 = inventory != null 
                                    ? inventory.getUnitCount(((vp_UnitBankType)selection).Unit).ToString() 
                                    : "0";
                    }
                }

                if (equipmentSlots.slots.Count > 2) 
                {
                    EquipmentSlots.Slot slot = equipmentSlots.slots[2];
                    vp_ItemType selection = slot.getSelection();
                    if (selection != null 
                        && upgrades != null 
                        && upgrades.getLevel(selection) > 0) 
                    {
                        loadoutType2 = selection.name;
                        loadoutAmmo2 = inventory != null 
                                    ? inventory.getUnitCount(((vp_UnitBankType)selection).Unit).ToString() 
                                    : "0";
                    }
                }
            }

            // -1 marks a run with no campaign, as distinct from a real attempt count.
            string campaignLevelCount = Campaign.instance != null 
                                      ? Campaign.instance.levelAttempts.ToString() 
                                      : "-1";
            string characterLevelCount = Campaign.instance != null 
                                       ? Campaign.instance.characterLevelAttempts.ToString() 
                                       : "-1";

            // The names and values arrays are parallel, 23 entries each, so a field added to one
            // must be added to the other at the same position.
            Analytics.postEvent(
                "level_start",
                new string[] {"campaign_turn", "monster0", "monster_count0", "monster1",
                "monster_count1", "monster2", "monster_count2", "pirate_group_count",
                "major_part_count", "feature_part", "feature_part_usefulness", 
                "loadout0", "loadout_ammo0", "loadout1", "loadout_ammo1", "loadout2",
                "loadout_ammo2", "campaign_level_count", "character_level_count",
                "ship_trait0", "ship_trait1", "ship_trait2", "power_on"},
                new string[] {turn, enemyPopulation0, enemyPopulationCount0, enemyPopulation1,
                enemyPopulationCount1, enemyPopulation2, enemyPopulationCount2, pirateGroupCount,
                majorPartCount, featurePart, featurePartUseful,
                loadoutType0, loadoutAmmo0, loadoutType1, loadoutAmmo1, loadoutType2,
                loadoutAmmo2, campaignLevelCount, characterLevelCount, shipTrait0,
                shipTrait1, shipTrait2, powerOn},
                false, true
            );
        }
    }
    
    /// <summary>
    /// Overrides the scene's fog on every run with black exponential-squared fog at density 0.13.
    /// </summary>
    public void SetFog() 
    {
        RenderSettings.fog = true;
        RenderSettings.fogColor = Color.black;
        RenderSettings.fogDensity = 0.13f;
        RenderSettings.fogMode = FogMode.ExponentialSquared;
    }
    

    /// <summary>
    /// Depth-first walk that includes the starting object itself and every descendant, whether
    /// active or not.
    /// </summary>
    protected void AddChildObjectsWithTag(Transform transform, List<GameObject> objects, string tag) 
    {
        if (transform.gameObject.CompareTag(tag)) 
        {
            objects.Add(transform.gameObject);
        }
        
        for (int i = 0; i < transform.childCount; i++) 
        {
            AddChildObjectsWithTag(transform.GetChild(i), objects, tag);
        }
    }
    
    /// <summary>
    /// Searches only the hierarchy under this generator, which is how module mode limits spawning
    /// to the module's own points.
    /// </summary>
    protected GameObject[] FindChildObjectsWithTag(string tag) 
    {
        List<GameObject> objects = new List<GameObject>();
        AddChildObjectsWithTag(gameObject.transform, objects, tag);
        return objects.ToArray();
    }

    /// <summary>
    /// Subtracts the two squared 3D distances and rounds, so a negative result means p1 is nearer
    /// and Sort places nearer points first; differences under half a squared unit count as equal.
    /// It reads playerTransform, which has to be set before any sort.
    /// </summary>
    public int distanceToPlayerComparer(SpawnPoint p1, SpawnPoint p2) 
    {
        return Mathf.RoundToInt(
            Vector3.SqrMagnitude(playerTransform.position - p1.transform.position) 
          - Vector3.SqrMagnitude(playerTransform.position - p2.transform.position)
        );
    }

    /// <summary>
    /// Spawns up to count objects at distinct active spawn points; prefab[i] is paired with
    /// spawnPointCategory[i], and the return holds only objects that were actually instantiated.
    /// </summary>
    public List<GameObject> spawnObjects(Module module, List<UnityEngine.Object> prefab,
        int count, List<SpawnPoint.Category> spawnPointCategory, 
        float minParam = -1, float maxParam = -1, 
        float minPlayerDistance = 0.0f, float maxPlayerDistance = -1,
        float depthMultiplier = 0.0f, bool forcedOnly = false, float yOffset = 0f)
    {
        List<GameObject> objects = new List<GameObject>();

        // The player is looked up first through PlayerPersistence and then by the "Player" tag; if
        // both fail, distance filtering below is skipped.
        if (playerTransform == null) 
        {
            if (PlayerPersistence.instance != null)
            {
                playerTransform = PlayerPersistence.instance.transform;
            }
            
            // Fall back on GameObject.FindGameObjectWithTag("Player")
            if (playerTransform == null) 
            {
                GameObject player = GameObject.FindGameObjectWithTag("Player");
                if (player != null) 
                {
                    playerTransform = player.transform;
                }
            }
        }
        
        List<SpawnPoint> candidateSpawnPoints = new List<SpawnPoint>();
        List<SpawnPoint> farFromPlayerSpawnPoints = new List<SpawnPoint>();

        // A whole level searches every active object tagged "Spawn Point"; a module searches only
        // this generator's descendants.
        GameObject[] spawnPointObjects;
        if (module == null) 
        {
            spawnPointObjects = GameObject.FindGameObjectsWithTag("Spawn Point");
        }
        else 
        {
            spawnPointObjects = FindChildObjectsWithTag("Spawn Point");
        }
        
        // Collect all applicable spawn points
        if (spawnPoints == null) 
        {
            spawnPoints = new List<SpawnPoint>(spawnPointObjects.Length);
        }
        else 
        {
            spawnPoints.Clear();
        }
        for (int i = 0; i < spawnPointObjects.Length; i++) 
        {
            SpawnPoint sp = (SpawnPoint)spawnPointObjects[i].GetComponent("SpawnPoint");
            // Inactive points are skipped, and that includes every point used by an earlier call,
            // since each used point is deactivated below.
            if (sp != null && sp.gameObject.activeSelf) 
            {
                // We may skip spawn points based on forcedOnly and the force flag
                if ((!forcedOnly && sp.forceViaShipTrait) 
                    || (forcedOnly && !sp.forceViaShipTrait)) 
                {
                    continue;
                }

                // If they're of the type we're looking for:
                if (Array.Exists(sp.categories.ToArray(), element => spawnPointCategory.Contains(element))) 
                {
                    if (playerTransform != null) 
                    {
                        // if they're too close to the player, ignore them and use them as a fallback
                        float distance = Vector2.SqrMagnitude(new Vector2(playerTransform.position.x, playerTransform.position.z)
                            - new Vector2(sp.transform.position.x, sp.transform.position.z));
                        // Points too close to the player are set aside; the pirate spawner branch
                        // below may still use them.
                        if (minPlayerDistance > 0.0f && distance < minPlayerDistance * minPlayerDistance) 
                        {
                            farFromPlayerSpawnPoints.Add(sp);
                            continue;
                        }

                        // Points too far from the player are set aside as well; only the exit
                        // rules below draw on them.
                        if (maxPlayerDistance >= 0.0f && distance > maxPlayerDistance * maxPlayerDistance) 
                        {
                            candidateSpawnPoints.Add(sp);
                            continue;
                        }
                    }

                    // When no player was found, every matching point lands here regardless of
                    // distance.
                    spawnPoints.Add(sp);
                }
            }
        }

        // candidates refers to the spawnPoints field itself, so adding to it changes that field
        // until it is reassigned.
        List<SpawnPoint> candidates = spawnPoints;

        // Exit handling looks only at the first requested category.
        if (spawnPointCategory[0] == SpawnPoint.Category.Exit) 
        {
            // STEV_FRIEND adds the far points and raises count to the whole list, so an exit is
            // placed at every eligible exit point.
            if (PlayerPersistence.hasTrait(CharacterTrait.Tag.STEV_FRIEND)) 
            {
                candidates.AddRange(candidateSpawnPoints);
                count = candidates.Count;
            }
            else if (spawnPointCategory.Count == 1 
                && Campaign.currentLocationHasTrait(ShipTrait.Tag.ALT_EXIT)
                && candidateSpawnPoints.Count >= 1) 
            {
                List<SpawnPoint> tmp = candidateSpawnPoints;
                candidates = tmp;
            }
        }

        // When pirate spawners would fall short, points from the too-close list are added, nearest
        // to the player first, until the count is met or that list is empty.
        if (spawnPointCategory[0] == SpawnPoint.Category.PirateSpawner 
            && candidates.Count < count 
            && farFromPlayerSpawnPoints.Count > 0) 
        {
            farFromPlayerSpawnPoints.Sort(distanceToPlayerComparer);
            while (candidates.Count < count && farFromPlayerSpawnPoints.Count > 0) 
            {
                candidates.Add(farFromPlayerSpawnPoints[0]);
                farFromPlayerSpawnPoints.RemoveAt(0);
            }
        }

        // Each pass draws one random point; the loop ends when the count is met or no points
        // remain.
        while(count > 0 && candidates.Count > 0) 
        {
            int spawnPointIndex = UnityEngine.Random.Range(0, candidates.Count);
            SpawnPoint spawnPoint = candidates[spawnPointIndex];
            int i = 0;
            bool found = false;
            // Finds the first requested category this point carries; its index selects the
            // matching prefab.
            while (i < spawnPointCategory.Count && !found) 
            {
                if (spawnPoint.categories.Contains(spawnPointCategory[i])) 
                {
                    found = true;
                }
                else 
                {
                    i++;
                }
            }
            if (found && prefab[i] != null) 
            {
                Vector3 position;
                GameObject obj;
                // The player is dropped onto the surface found by a 10-unit downward ray against
                // the stand-on layer, keeping the point's x and z; with no hit it uses the point's
                // own position. The player always gets identity rotation, and the camera is turned
                // to face the right way further below.
                if (spawnPointCategory[i] == SpawnPoint.Category.Player) 
                {
                    RaycastHit hit;
                    if (Physics.Raycast(new Ray(spawnPoint.transform.position, Vector3.down),
                            out hit, 10.0f, FL_Layer.Mask.PlayerStandOn)) 
                    {
                        position = new Vector3(spawnPoint.transform.position.x, hit.point.y, spawnPoint.transform.position.z);
                    }
                    else 
                    {
                        Debug.LogWarning("Level generator: can't find surface for player to stand on");
                        position = spawnPoint.transform.position;
                    }
                    obj = (GameObject)UnityEngine.Object.Instantiate(prefab[i], position, Quaternion.identity);
                }
                else 
                {
                    // Only non-player spawns use yOffset and take the spawn point's rotation.
                    position = new Vector3(spawnPoint.transform.position.x, spawnPoint.transform.position.y + yOffset, spawnPoint.transform.position.z);
                    obj = (GameObject)UnityEngine.Object.Instantiate(prefab[i], position, spawnPoint.transform.rotation);
                }
                if (obj != null) 
                {
                    objects.Add(obj);
                    // The spawn event parameter is minParam + random * (maxParam - minParam) *
                    // depthMultiplier; with 1, 3, multiplier 1 and a random value of 0.5 it is 2.
                    // With the default multiplier of 0 it is just minParam, so -1 when no bounds
                    // are given.
                    ExecuteEvents.Execute<FL_Events.ISpawnHandler>(obj, new SpawnEventData(EventSystem.current,
                        null, spawnPoint, minParam + UnityEngine.Random.value 
                            * (maxParam - minParam) * depthMultiplier, false), FL_Events.onSpawn);
                }

                // Copies the spawn point's yaw and pitch onto the player's camera, since the
                // player object itself was spawned unrotated.
                if (spawnPointCategory[i] == SpawnPoint.Category.Player) 
                {
                    FL_FPCamera fpcamera = PlayerPersistence.instance.getMainCamera();
                    fpcamera.Yaw = spawnPoint.transform.rotation.eulerAngles.y;
                    fpcamera.Pitch = spawnPoint.transform.rotation.eulerAngles.x;
                }
            }
            else 
            {
                Debug.LogWarning("Level Generator tried to spawn null object. Group: " + (prefab[i] != null ? prefab[i].name : "Unknown"));
            }

            // The point is deactivated and removed even when nothing spawned, and count still
            // drops, so a failed spawn uses up one point and one unit.
            spawnPoint.gameObject.SetActive(false);
            candidates.RemoveAt(spawnPointIndex);
            count--;
        }

        // A shortfall is logged only outside forcedOnly, where running out of flagged points is
        // normal.
        if (count > 0 && !forcedOnly) 
        {
            Debug.LogWarning("LevelGenerator could not find spawn points for " + count + "x " + prefab[0].name);
        }

        return objects;
    }
    
    /// <summary>
    /// Static, so the campaign can build populations for a level without a generator instance; the
    /// result holds one entry per distinct prefab and settings combination, with its count.
    /// </summary>
    public static List<LevelInstance.Population> generateSpawnGroupPopulations(List<SpawnGroup> spawnGroups, bool isStandalone, float depth) 
    {
        List<LevelInstance.Population> result = new List<LevelInstance.Population>();

        for (int i = 0; i < spawnGroups.Count; i++) 
        {
            SpawnGroup spawnGroup = spawnGroups[i];
            // Groups with no main prefab are skipped entirely, even when alts are set.
            if (spawnGroup.prefab == null) continue;
            // Groups marked standalone-only are left out when the caller is not in standalone
            // mode.
            if (spawnGroup.standaloneOnly && !isStandalone) continue;            
            // The float Range includes both ends, and rounding turns 0.5 to 2.5 into 0 to 2 units.
            int count = (int)Mathf.Round(UnityEngine.Random.Range(spawnGroup.minCount, spawnGroup.maxCount));

            // Pool of the main prefab followed by all alts, each with equal weight.
            var objects = new UnityEngine.Object[spawnGroup.alts.Length + 1];
            objects [0] = spawnGroup.prefab;
            for (int h = 0; h < spawnGroup.alts.Length; h++) 
            {
                objects [h + 1] = spawnGroup.alts [h];
            }
            
            for (int j = 0; j < count; j++) 
            {
                // Each unit draws its own prefab, so one group can yield several populations.
                UnityEngine.Object prefab = objects[UnityEngine.Random.Range(0, objects.Length)];
                if (prefab != null) 
                {
                    // Make sure we don't have more than one population for
                    // the same thing because that may cause weirdness,
                    // although it is probably OK because we still do separate
                    // spawns.
                    bool foundMatchingPopulation = false;
                    // An existing population gains a unit only if prefab, category, params and
                    // distances all match and its stored multiplier equals the group's raw one;
                    // the stored value is Pow(multiplier, depth), so this holds for a multiplier
                    // of 1 at any depth.
                    for (int k = 0; k < result.Count; k++) 
                    {
                        var population = result[k];
                    
                        // Start off only finding an exact match
                        if (population.getPrefab() == prefab
                                && population.spawnPointCategory == spawnGroup.category
                                && population.minParam == spawnGroup.minParam
                                && population.maxParam == spawnGroup.maxParam
                                && population.depthMultiplier == spawnGroup.depthMultiplier
                                && population.minPlayerDistance == spawnGroup.minPlayerDistance
                                && population.maxPlayerDistance == spawnGroup.maxPlayerDistance) 
                        {
                            population.count++;
                            foundMatchingPopulation = true;
                        }
                    }
                    
                    if (!foundMatchingPopulation) 
                    {
                        var population = new LevelInstance.Population();
                        population.setPrefab((GameObject)prefab);
                        population.spawnPointCategory = spawnGroup.category;
                        population.minParam = spawnGroup.minParam;
                        population.maxParam = spawnGroup.maxParam;
                        population.minPlayerDistance = spawnGroup.minPlayerDistance;
                        population.maxPlayerDistance = spawnGroup.maxPlayerDistance;
                        // The multiplier grows with depth: 2 at depth 3 gives 8, and any
                        // multiplier at depth 0 gives 1.
                        population.depthMultiplier = Mathf.Pow(spawnGroup.depthMultiplier, depth);
                        population.count = 1;
                        result.Add(population);
                    }
                }
                else 
                {
                    // The warning names the group's main prefab, or "Unknown" when that is missing
                    // too.
                    Debug.LogWarning("Level Generator tried to generate null object. Group: " + (objects[0] != null ? objects[0].name : "Unknown"));
                }
            }
        }
        
        return result;
    }
}
