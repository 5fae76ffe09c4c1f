/*
 * Runs a roguelike star-map campaign: one persistent instance holds the grid of CampaignLocation
 * nodes, the star map entities, and the target cells for the next progress part and the
 * locate-upgrade part. populateMap fills visible empty cells with either a generated level (parts,
 * traits, enemies, security, hazards, spawners) or a non-level prefab, and addLocation then links
 * each new node to its neighbours and may spawn an entity on it. After the map changes,
 * refreshLocationDistances and refreshLocatePartInfo must run so later decisions read current
 * reachability. Save and ReadKeys write and rebuild all of this through SaveData. The class also
 * tracks play time, applies daily food and health on the star map, and picks loading hints.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Nested types such as NonLevelSelectionWeight and StarMapEntitySpawn read the static instance
/// field without a null check, so their weight methods need a woken Campaign.
/// </summary>
public class Campaign : MonoBehaviour, IStarMapInterruption {
	/// <summary>
	/// Values index every difficulty* multiplier array, so each array needs an entry for each of
	/// the five values. MAX aliases INSANE (4), and COUNT comes out as 5. Elsewhere
	/// (int)Difficulty.MAX also serves as the highest depth index.
	/// </summary>
	public enum Difficulty {
		CAKEWALK,
		EASY,
		NORMAL,
		HARD,
		INSANE,
		MAX = INSANE,
		COUNT
	}

	/// <summary>
	/// Display names listed in the same order as the Difficulty values they name.
	/// </summary>
	public static string[] DifficultyNames = new string[] { "Cakewalk", "Easy", "Normal", "Hard", "Insane" };

	/// <summary>
	/// populateMap fills MAP_VIEW_WIDTH columns starting at getMapViewX and MAP_VIEW_HEIGHT rows
	/// starting at getMapViewY.
	/// </summary>
	public const int MAP_VIEW_HEIGHT = 7, MAP_VIEW_WIDTH = 6;
	/// <summary>
	/// getLocationIndex packs a cell as x + y * 65536, so (3, 2) maps to key 131075. Keys stay
	/// distinct only while x stays between 0 and 65535.
	/// </summary>
	public const int MAP_INDEX_STRIDE = 0x10000;

	/// <summary>
	/// Base food eaten per star-map day in onPlayerActionDay, before appetite traits add or remove
	/// one.
	/// </summary>
	public const int FOOD_CONSUMPTION_PER_MOVE = 1;

	/// <summary>
	/// Fraction of max health regained on a fed day, rounded up. With 100 max health that gives
	/// ceil(6.25) = 7, or ceil(9.375) = 10 with the 1.5 multiplier.
	/// </summary>
	public const float HEALTH_RECOVERY_PER_DAY_PERCENT = 0.0625f;
	public const float UPGRADED_HEALTH_RECOVERY_MULTIPLIER = 1.5f;

	/// <summary>
	/// Fraction of max health lost on an unfed day, rounded up. With 100 max health that gives
	/// ceil(12.5) = 13.
	/// </summary>
	public const float HEALTH_LOSS_PER_DAY_PERCENT = 0.125f;

	/// <summary>
	/// Bounds the per-depth progress-part loops in populateMap. Map generation itself loops over
	/// depths.Count, so the depths list is expected to have this many entries.
	/// </summary>
	public const int DEPTH_COUNT = 5;

	public static Campaign instance;
	public bool inMission = false;
	
	/// <summary>
	/// doResume plays the cold open when this is 0. Deaths in ironman send the player to the main
	/// menu only when it is nonzero.
	/// </summary>
	public int respawns;

	/// <summary>
	/// Both counters go up by one each time startMission boards a level.
	/// </summary>
	public int levelAttempts;
	public int characterLevelAttempts;

	/// <summary>
	/// loadFlowSequence sets this true; startMission and deaths set it false. On resume, a false
	/// value means the player was mid-mission: progress is discarded, or in ironman the main menu
	/// loads.
	/// </summary>
	public bool isSafe;
	/// <summary>
	/// Once set (loadMainMenu sets it when clearing the save), Save returns without writing
	/// anything.
	/// </summary>
	public bool noSaves;
	public bool pendingProgress;

	/// <summary>
	/// The node the player is at. When it is null, populateMap treats the map as new and builds a
	/// start location.
	/// </summary>
	public CampaignLocation currentLocation;

	/// <summary>
	/// Depth reported by getCurrentDepth when there is no current location.
	/// </summary>
	public int spoofCurrentDepth;
	public int startDepth;

	/// <summary>
	/// days goes up by one in each onPlayerActionDay call and is compared with the time-pressure
	/// day budgets.
	/// </summary>
	public int days, turn, characterTurn;

	/// How far the ship goes with 1 player jump
	public int daysPerFueledJump = 1;
	public int daysPerWarpJump = 1;
	/// How far the ship goes with 1 hobo jump
	public int daysPerUnfueledJump = 10;

	/// <summary>
	/// Chance that a jump costs no fuel once the FuelGenerate upgrade has a level above 0; see
	/// onJumpStart.
	/// </summary>
	public float fuelGenerateChance = 0.33f;
	public string fuelGenerateAudioEvent = "Play_Player_Pickup_Grab_Fuel";

	public float lowPowerChance = 0.2f;
	public float largeAppetiteChance = 0.25f;

	/// <summary>
	/// These four are bands on one Random.value in populateMap. The cumulative thresholds are 0.1,
	/// 0.7 and 0.95, so a roll of 0.8 gives two major parts and anything above 0.95 gives three.
	/// </summary>
	public float zeroParts = 0.1f;
	public float onePart = 0.6f;
	public float twoParts = 0.25f;
	public float threeParts = 0.05f;

	/// <summary>
	/// Scales the useful share of drop chance into the probability of trying a useful part first. A
	/// share of 0.3 gives 0.6.
	/// </summary>
	public float usefulPartBias = 2f;
	
	/// <summary>
	/// Cumulative bands on one roll: below 0.35 gives one trait, below 0.5 gives two, below 0.65
	/// gives three, and any higher roll gives no random traits.
	/// </summary>
	public float oneTrait = 0.35f;
	public float twoTraits = 0.15f;
	public float threeTraits = 0.15f;

	/// <summary>
	/// Each random trait is rolled separately and comes out POSITIVE below this value, NON_POSITIVE
	/// otherwise.
	/// </summary>
	public float positiveTraitChance = 0.5f;

	public int lifeFormScanRange = 1;

	/// <summary>
	/// Per-population chance that the enemy starts hidden. Levels with REVEALED_ENEMY skip the
	/// roll.
	/// </summary>
	public float enemyHiddenChance = 0.1f;

	public Character.CharacterData[] startCharacters;
	public CharacterTraits characterTraits;

	public bool showFoonUnlock = false;
	public bool challengeUnlockShown = false;

	public int completions = 0;
	/// <summary>
	/// complete() increments this when minDifficulty is INSANE and ironman is on. The first such
	/// completion also sets showFoonUnlock.
	/// </summary>
	public int ironmanHardBastardCompletions = 0;

	public bool demoMode = false;
	public bool startInDemoMode = false;

	public bool enableTydy = false;

	/// <summary>
	/// Each array is read at index (int)difficulty.
	/// </summary>
	public float[] difficultyPlayerDamageMultipliers;
	public float[] difficultyOxygenMultipliers;
	public float[] difficultyStunDurationMultipliers;
	public float[] difficultyAmmoCountMultipliers;
	public float[] difficultyAmmoChanceMultipliers;
	public LootDropRates.DropRate[] difficultyNormalFoodDropRate;

	/// <summary>
	/// NonLevelSelectionWeight.getWeight and StarMapEntitySpawn.getChance choose the harmful or
	/// beneficial array from their EffectType. NEUTRAL values are not scaled.
	/// </summary>
	public float[] harmfulNonLevelDifficultyMultipliers;
	public float[] beneficialNonLevelDifficultyMultipliers;
	public float[] harmfulEntityDifficultyMultipliers;
	public float[] beneficialEntityDifficultyMultipliers;

	#region Minimal changes WEAPON RESTRICTIONS
	/// <summary>
	/// Saved as its int value under campaign.weaponRestriction. FOON makes getNextHint offer
	/// foonHint first.
	/// </summary>
	public enum WeaponRestriction {
		NONE,
		PRIMARY,
		SECONDARY,
		TOOL,
		ALL,
		FOON,
	}
	#endregion
	#region Boundary setting
	/// <summary>
	/// One entry per depth band. Bands stack vertically in list order, and each takes size rows of
	/// the map.
	/// </summary>
	public List<DepthInfo> depths = new List<DepthInfo>();
	/// <summary>
	/// Entry k is the weight for choosing k enemy groups. Weights [0, 2, 1] scaled by a 0.8 roll
	/// give 2.4, which walks past 0 and 2 and stops at index 2, so two groups. A roll landing in
	/// entry 0 gives no groups.
	/// </summary>
	public List<float> enemyGroupCountWeights = new List<float>();

	[Serializable]
	public class DepthInfo {
		public int size;
		/// <summary>
		/// Inclusive column range ahead of the player where progress and locate parts are placed;
		/// callers use Random.Range(min, max + 1).
		/// </summary>
		public int progressMinX = 4, progressMaxX = 6;
		public float turretCountMultiplier = 1f;
		/// <summary>
		/// pickLocationType returns null, meaning a level gets built, when Random.value is at or
		/// below this value. A SHIP_LOCATION_CHANCE modifier replaces it.
		/// </summary>
		public float shipLocationChance = 0.65f;

		public Color debugColour;

		public List<EnemyGroup> enemyGroups;

		[Serializable]
		public class EnemyGroup {
			public GameObject prefab;

			public int min;
			public int max;

			public SpawnPoint.Category spawnPointCategory;

			/// <summary>
			/// Amount this group uses from a level's spawn-group budget each time it is added; see
			/// the loop at the end of addEnemiesToLevelInstance.
			/// </summary>
			public int destinationGroupWeight = 1;

			/// <summary>
			/// Each candidate group survives a separate Random.value roll against this before
			/// groups are picked.
			/// </summary>
			public float chance = 1;
		}

		public GameObject turretPrefab;
		public float turretActiveChance;
		/// <summary>
		/// Rolled once per level. On success the level gets bots and cameras, and when this is
		/// below 1 the turret counts are halved.
		/// </summary>
		public float cameraAndBotChance = 1f;
		public float cameraCountMultiplier = 1f;
		public float securityBotCountMultiplier = 1f;

		public GameObject cameraPrefab;
		public GameObject securityBotPrefab;
		public float securityBotActiveChance;

		public GameObject radiationPrefab;
		public GameObject smallRadiationPrefab;
		public GameObject floorRadiationPrefab;

		public GameObject smokePrefab;
		public GameObject oilPrefab;
		public GameObject toxicPrefab;
		public GameObject firePrefab;
		public GameObject electricalPrefab;

		public GameObject spawnerPrefab;

		public GameObject pirateSpawnerPrefab;

		public GameObject treasureBotPrefab;

		public GameObject cleaningBotPrefab;

		public List<NonLevelSelectionWeight> nonLevelSelectionWeights;

		[Serializable]
		public class NonLevelSelectionWeight {
			public CampaignLocation.LocationSelectionType selectionType;
			public float weight;
			public EffectType effectType;

			/// <summary>
			/// Base weight scaled by the difficulty multiplier for harmful or beneficial effects;
			/// pickLocationType calls this several times per pick.
			/// </summary>
			public float getWeight() {
				switch (effectType) {
				case EffectType.HARMFUL:
					return weight * instance.harmfulNonLevelDifficultyMultipliers[(int)instance.difficulty];
				case EffectType.BENEFICIAL:
					return weight * instance.beneficialNonLevelDifficultyMultipliers[(int)instance.difficulty];
				default:
					return weight;
				}
			}
		}

		public List<StarMapEntitySpawn> starMapEntities;

		[Serializable]
		public class StarMapEntitySpawn {
			public StarMapEntity prefab;
			public float chance;
			/// <summary>
			/// addLocation drops this spawn for any location whose column x is below this value.
			/// </summary>
			public int minHorizontalDistance;
			public EffectType effectType;
			public PlatformManager.DLC dlc = PlatformManager.DLC.BASE;

			/// <summary>
			/// Base chance scaled like getWeight above. addLocation walks these values against a
			/// single Random.value.
			/// </summary>
			public float getChance() {
				switch (effectType) {
				case EffectType.HARMFUL:
					return chance * instance.harmfulEntityDifficultyMultipliers[(int)instance.difficulty];
				case EffectType.BENEFICIAL:
					return chance * instance.beneficialEntityDifficultyMultipliers[(int)instance.difficulty];
				default:
					return chance;
				}
			}
		}

		public float healthTerminalAmount;
	}

	#endregion
	#region Special Locations
	public SupplyStarMapEntity supplyShipPrefab;

	/// <summary>
	/// Target cell for a wanted part. location stays null until populateMap generates a level in
	/// that cell, and levelSummaries lists the levels that may hold the part.
	/// </summary>
	[Serializable]
	public class PartPlacementInfo {
		public int x, y, depth;
		public PartItem partItem;

		public CampaignLocation location;

		public List<LevelSummary> levelSummaries = new List<LevelSummary>();
	}

	/// <summary>
	/// Placement for the next progress part. populateMap and refreshLocatePartInfo shift one
	/// placement by a column when both would land on the same cell.
	/// </summary>
	protected PartPlacementInfo progressPartInfo;

	protected PartPlacementInfo locatePartInfo;

	/// <summary>
	/// Filled once in Awake from Upgrades; the time-pressure day budgets read one entry per depth.
	/// </summary>
	protected int[] progressPartsPerDepth;

	public List<TutorialLocation> tutorialLocations = new List<TutorialLocation>();
	public List<Module.ForceAmmo> tutorialAmmoLevels = new List<Module.ForceAmmo>();

	/// <summary>
	/// x and y are set when a new map starts: incomplete tutorials go to row 0 at columns 2, 3 and
	/// so on. populateMap marks one completed as soon as it generates its cell.
	/// </summary>
	[Serializable]
	public class TutorialLocation {
		public string scene;
		public PartItem guaranteedItem;
		public List<ShipTrait.Tag> traitTags;
		public List<LevelInstance.Population> spoofedPopulations;
		public List<DepthInfo.EnemyGroup> enemyGroups;
		public bool completed = false;

		[HideInInspector]
		public int x = -1;
		[HideInInspector]
		public int y = -1;
	}
	#endregion
	#region Ship Looks
	/// <summary>
	/// Seed for shuffling every Photos list. It is saved so a load can repeat the same order before
	/// restoring photo keys.
	/// </summary>
	public int photoSeed;
	public List<Photos> photos;
	[HideInInspector]
	public Photos defaultPhotos;

	/// <summary>
	/// Rounded up so any positive max health heals at least 1 a day; for example 40 max health
	/// gives ceil(2.5) = 3.
	/// </summary>
	public int getHealthRecoveryPerDay(float maxHealth, bool upgraded) {
		return Mathf.CeilToInt(maxHealth * (upgraded ? UPGRADED_HEALTH_RECOVERY_MULTIPLIER : 1f) * HEALTH_RECOVERY_PER_DAY_PERCENT);
	}

	/// <summary>
	/// Rounded up. With 40 max health the loss is ceil(5) = 5 per day.
	/// </summary>
	public int getHealthLossPerDay(float maxHealth) {
		return Mathf.CeilToInt(maxHealth * HEALTH_LOSS_PER_DAY_PERCENT);
	}
	#endregion
	#region Modes
	[Header("Modes")]
	public CampaignMode defaultMode;
	public CampaignMode[] challengeModes;

	public GameObject superInterractEffect;

	protected CampaignMode currentMode;
	protected bool hasMode;

	/// <summary>
	/// On the first read, applies defaultMode through setMode, so callers never see an unset mode.
	/// </summary>
	public static CampaignMode mode {
		get {
			if (!instance.hasMode)
				instance.setMode(instance.defaultMode);
			return instance.currentMode;
		}
	}

	/// <summary>
	/// applyTo receives this campaign, so a mode can push its own settings into it whenever it is
	/// selected.
	/// </summary>
	public void setMode(CampaignMode mode) {
		currentMode = mode;
		hasMode = currentMode != null;
		mode.applyTo(this);
	}

	/// <summary>
	/// Matches internalName against defaultMode first, then against the challenge modes in array
	/// order. Returns null if none match, and ReadKeys then keeps the default.
	/// </summary>
	public CampaignMode getModeByName(string modeName) {
		if (defaultMode.internalName == modeName)
			return defaultMode;
		foreach (CampaignMode challengeMode in challengeModes) {
			if (challengeMode.internalName == modeName)
				return challengeMode;
		}
		return null;
	}
	public static bool isInMission {get { return instance != null && instance.inMission; }}

	/// <summary>
	/// Writes go to the current mode, then refresh the player's oxygen supply and notify each NPC.
	/// minDifficulty only ever goes down here, so it holds the lowest difficulty used in the run.
	/// </summary>
	public Difficulty difficulty {
		get { return mode.difficulty; }
		set {
			mode.difficulty = value;
			PlayerPersistence.instance.GetComponent<OxygenSupply>().ApplyCharacter();
			foreach (NPCController npc in NPCController.all)
				npc.onDifficulty(value);
			if (value < minDifficulty)
				minDifficulty = value;
		}
	}
	public Difficulty minDifficulty = Difficulty.NORMAL;

	public bool ironman {
		get { return mode.ironman; }
		set { mode.ironman = value; }
	}
	public bool timePressure {
		get { return mode.timePressure; }
		set { mode.timePressure = value; }
	}

	public WeaponRestriction weaponRestriction {
		get { return mode.weaponRestriction; }
		set { defaultMode.weaponRestriction = value; }
	}
		
	/// <summary>
	/// Falls back to 1 when no Campaign exists, so these static helpers can run outside a campaign.
	/// </summary>
	public static float getDifficultyAmmoChanceMultiplier() {
		return instance != null ? instance.difficultyAmmoChanceMultipliers[(int)instance.difficulty] : 1f;
	}
	/// <summary>
	/// The difficulty multiplier (1 without an instance) times the AMMO_SCALE modifier value of the
	/// current mode.
	/// </summary>
	public static float getDifficultyAmmoCountMultiplier() {
		return (instance != null ? instance.difficultyAmmoCountMultipliers[(int)instance.difficulty] : 1f) * CampaignMode.getModifier(CampaignMode.Modifier.Key.AMMO_SCALE).value;
	}
	#endregion

	public string guid = string.Empty;

	public bool respawning = true;

	/// <summary>
	/// Every generated or loaded location, keyed by getLocationIndex. clearMap and cleanUpBehind
	/// destroy entries together with their GameObjects.
	/// </summary>
	private Dictionary<int, CampaignLocation> map = new Dictionary<int, CampaignLocation>();

	public List<CampaignLocation> nonLevelLocations;
		
	/// <summary>
	/// Built in Awake by grouping nonLevelLocations by selectionType; pickLocationType draws
	/// prefabs from here.
	/// </summary>
	private Dictionary<CampaignLocation.LocationSelectionType, List<CampaignLocation>> nonLevelLocationsBySelectionType = new Dictionary<CampaignLocation.LocationSelectionType, List<CampaignLocation>>();
	
	public List<StarMapEntity> currentStarMapEntities = new List<StarMapEntity>();
	
	public ShipTraits shipTraits = new ShipTraits();

	/// <summary>
	/// Chance that a road running against the sub-cell layout becomes a secret road for a NAVIGATOR
	/// character instead of being dropped.
	/// </summary>
	public float navigatorChance = 0.5f;

	/// <summary>
	/// The first Campaign becomes the singleton and survives scene loads. Later copies, for
	/// instance one that comes with a reloaded scene, destroy themselves before doing any setup.
	/// </summary>
	private void Awake() {
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);

			if (guid == string.Empty)
				guid = Analytics.makeGUID();

			//cache the default photos
			defaultPhotos = photos.Find(p => p.trait == CharacterTrait.Tag.NONE);

			//shuffle the photos
			photoSeed = UnityEngine.Random.Range(1, int.MaxValue);
			foreach (Photos photo in photos) {
				photo.Shuffle(photoSeed);
			}

			//sort non-level locations
			foreach (CampaignLocation location in nonLevelLocations) {
				// Creates the list for a selection type the first time that type is seen, so every
				// key present has at least one location.
				if (!nonLevelLocationsBySelectionType.ContainsKey(location.selectionType))
					nonLevelLocationsBySelectionType.Add(location.selectionType, new List<CampaignLocation>());
				nonLevelLocationsBySelectionType[location.selectionType].Add(location);
			}

			characterTraits.Init();

			if (Options.instance != null)
				demoMode = Options.instance.startInDemoMode;

			// Needs a findable player object at this point; getUpgrades returns null when
			// getPlayer finds none.
			progressPartsPerDepth = getUpgrades().getProgressPartsPerDepth();

			// Persistent data loads now if a user is already logged in. Otherwise it loads when
			// UserChanged reports success.
			if (PlatformManager.Instance != null) {
				PlatformManager.Instance.UserChanged += OnUserChanged;
				if (PlatformManager.Instance.IsUserLoggedIn) {
					PlatformManager.Instance.LoadData("VB_Persist", onPersistentDataLoaded);
				}
			}
		} else {
			GameObject.Destroy(gameObject);
		}
	}

	private void OnUserChanged(bool a_success) {
		if (a_success) {
			PlatformManager.Instance.LoadData("VB_Persist", onPersistentDataLoaded);
		}
	}

	/// <summary>
	/// Null data means nothing is stored, so the counters go back to zero. demoMode keeps its
	/// current value in that case.
	/// </summary>
	private void onPersistentDataLoaded(byte[] a_data) {
		if (a_data == null) {
			completions = 0;
			showFoonUnlock = false;
			ironmanHardBastardCompletions = 0;
			return;
		}
		Debug.Log(string.Format("[Persistent Data] Got data with length {0}", a_data.Length));
		SaveData saveData = SaveData.Load(new System.IO.MemoryStream(a_data));
		// Keys follow campaign.challenge.<internalName>.<field>, the same pattern
		// savePersistentData writes, so renaming a mode's internalName orphans its stored score.
		foreach (CampaignMode challengeMode in challengeModes) {
			challengeMode.score = saveData.GetValue<int>("campaign.challenge." + challengeMode.internalName + ".score", 0);
			challengeMode.lastDisplayedScore = saveData.GetValue<int>("campaign.challenge." + challengeMode.internalName + ".lastDisplayedScore", 0);
			challengeMode.unlockSequenceShown = saveData.GetValue<bool>("campaign.challenge." + challengeMode.internalName + ".unlockSequenceShown", false);
		}
		completions = saveData.GetValue<int>("campaign.completions");
		// savePersistentData writes this key only when the count is above zero, so a missing key
		// means zero.
		if (saveData.HasKey("campaign.ironmanHardBastardCompletions"))
			ironmanHardBastardCompletions = saveData.GetValue<int>("campaign.ironmanHardBastardCompletions");
		else
			ironmanHardBastardCompletions = 0;
		if (saveData.HasKey("campaign.demoMode"))
			demoMode = saveData.GetValue<bool>("campaign.demoMode");
		if (saveData.HasKey("campaign.showFoonUnlock")) {
			showFoonUnlock = saveData.GetValue<bool>("campaign.showFoonUnlock", false);
			// Tells the start menu about the unlock only when it is set and a StartMenuLanding
			// exists.
			if (showFoonUnlock && StartMenuLanding.instance != null)
				StartMenuLanding.instance.onPersistentDataLoaded();
		} else {
			showFoonUnlock = false;
		}
		challengeUnlockShown = saveData.GetValue<bool>("campaign.challengeUnlockShown", false);
	}

	/// <summary>
	/// Collects keys from the campaign, the dialog, the load screen and the player's components
	/// into one SaveData. It goes to the platform store, or, with a devSaveName, to a file under
	/// the project's data path.
	/// </summary>
	public void Save(string devSaveName = null) {
		if (noSaves)
			return;
		SaveData saveData = new SaveData("VB");
		AddKeys(saveData);
		if (CampaignDialog.instance != null)
			CampaignDialog.instance.AddKeys(saveData);
		if (LoadScreen.instance != null)
			LoadScreen.instance.AddKeys(saveData);
		PlayerPersistence player = PlayerPersistence.instance;
		player.damageHandler.AddKeys(saveData);
		player.GetComponent<FL_PlayerInventory>().AddKeys(saveData);
		player.GetComponent<Character>().AddKeys(saveData);
		player.GetComponent<Upgrades>().AddKeys(saveData);
		if (devSaveName == null) {
			if (PlatformManager.Instance != null)
				PlatformManager.Instance.SaveData("VB", saveData.GetBytes());
		}
		else {
			saveData.Save(Application.dataPath + "\\Prototype\\Resources\\DevSaves\\" + devSaveName + SaveData.extension);
		}
	}

	public void AddKeys(SaveData saveData) {
		// ReadKeys must read every key written here with a matching default. Keys added later are
		// missing from existing saves.
		saveData["campaign.guid"] = guid;
		saveData["campaign.playtime"] = getPlayTime();
		saveData["campaign.respawns"] = respawns;
		saveData["campaign.levelAttempts"] = levelAttempts;
		saveData["campaign.characterLevelAttempts"] = characterLevelAttempts;
		saveData["campaign.isSafe"] = isSafe;
		saveData["campaign.startDepth"] = startDepth;
		saveData["campaign.days"] = days;
		saveData["campaign.turn"] = turn;
		saveData["campaign.characterTurn"] = characterTurn;
		// Stored by name; ReadKeys resolves it with getModeByName and falls back to defaultMode
		// when the name is unknown.
		saveData["campaign.mode"] = mode.internalName;
		saveData["campaign.difficulty"] = (int)difficulty;
		saveData["campaign.minDifficulty"] = (int)minDifficulty;
		saveData["campaign.ironman"] = ironman;
		saveData["campaign.timePressure"] = timePressure;
		
		saveData["campaign.weaponRestriction"] = (int)weaponRestriction;
		// Written only when there is no PlatformManager or the TYDY DLC is owned; ReadKeys checks
		// the same condition.
		if (PlatformManager.Instance == null || PlatformManager.Instance.ownsDLC(PlatformManager.DLC.TYDY)) {
			saveData["campaign.enableTydy"] = enableTydy;
		}
		
		// Tutorial completion is keyed by list position, so reordering tutorialLocations shifts
		// which tutorial each saved flag belongs to.
		for (int f = 0; f < tutorialLocations.Count; f++) {
			saveData["campaign.tutorial.completed." + f] = tutorialLocations[f].completed;
		}

		// n counts only the locations whose save returned true and is passed as the next slot, so
		// slots stay contiguous from 0 to n - 1 for the loading loop.
		int n = 0;
		foreach (int key in map.Keys) {
			if (map.ContainsKey(key)) {
				CampaignLocation location = map[key];
				if (location != null) {
					if (location.save(saveData, n))
						n++;
				}
			}
		}
		saveData["campaign.location.count"] = n;

		// Entities follow the same contiguous slot numbering as locations.
		int m = 0;
		foreach (StarMapEntity entity in currentStarMapEntities) {
			if (entity != null) {
				if (entity.save(saveData, m))
					m++;
			}
		}
		saveData["campaign.entity.count"] = m;

		// With no current location, 0,0 is written; on load, getLocation(0, 0) then decides what
		// the current location is.
		saveData["campaign.currentlocation.x"] = currentLocation != null ? currentLocation.x : 0;
		saveData["campaign.currentlocation.y"] = currentLocation != null ? currentLocation.y : 0;

		// Saved by part name and cell only. ReadKeys rebuilds levelSummaries and looks the
		// location up from the cell.
		if (instance.progressPartInfo != null) {
			saveData["campaign.progresspartinfo.part"] = progressPartInfo.partItem.name;
			saveData["campaign.progresspartinfo.x"] = progressPartInfo.x;
			saveData["campaign.progresspartinfo.y"] = progressPartInfo.y;
			saveData["campaign.progresspartinfo.depth"] = progressPartInfo.depth;
		}
		// No depth is stored for the locate part; ReadKeys derives it from y with getDepth.
		if (locatePartInfo != null) {
			saveData["campaign.locatepartinfo.part"] = locatePartInfo.partItem.name;
			saveData["campaign.locatepartinfo.x"] = locatePartInfo.x;
			saveData["campaign.locatepartinfo.y"] = locatePartInfo.y;
		}

		saveData["campaign.photoSeed"] = photoSeed;
		foreach (Photos photos in this.photos) {
			photos.AddKeys(saveData);
		}

		characterTraits.AddKeys(saveData);
	}

	public bool HasSave() {
		if (PlatformManager.Instance != null) {
			return PlatformManager.Instance.SaveExists();
		}
		
        return false;
    }

	public void Load(string path) {
		var saveData = SaveData.Load(path);
		LoadInternal(saveData);
	}

	public void LoadFromStreamingAssets(string fileName) {
		var saveData = SaveData.LoadFromStreamingAssets(fileName);
		LoadInternal(saveData);
	}

	/// <summary>
	/// ReadKeys runs first, then the dialog and load screen read their keys, then every component
	/// on the player receives ReadKeys, and finally Character.apply runs after all keys are in.
	/// </summary>
	public void LoadInternal(SaveData saveData) {
		ReadKeys(saveData);
		CampaignDialog.instance.ReadKeys(saveData);
		LoadScreen.instance.ReadKeys(saveData);
		broadcastMessageToPlayer("ReadKeys", saveData);
		PlayerPersistence.instance.GetComponent<Character>().apply();
	}

	public void ReadKeys(SaveData saveData) {
		// The makeGUID call runs as an argument before the lookup, so a new GUID is generated on
		// every load even when the key exists.
		guid = saveData.GetValue("campaign.guid", Analytics.makeGUID());
		totalPlayTime = saveData.GetValue("campaign.playtime", 0f);
		respawns = saveData.GetValue<int>("campaign.respawns");
		levelAttempts = saveData.GetValue<int>("campaign.levelAttempts");
		characterLevelAttempts = saveData.GetValue("campaign.characterLevelAttempts", 0);
		isSafe = saveData.GetValue<bool>("campaign.isSafe", false);
		startDepth = saveData.GetValue("campaign.startDepth", 0);
		days = saveData.GetValue("campaign.days", 0);
		turn = saveData.GetValue("campaign.turn", 0);
		characterTurn = saveData.GetValue("campaign.characterTurn", 0);

		string campaignMode;
		// The mode has to be set before difficulty, ironman, timePressure and weaponRestriction
		// are assigned, because those properties read and write the current mode.
		CampaignMode modeToSet = defaultMode;
		if (saveData.TryGetValue("campaign.mode", out campaignMode)) {
			CampaignMode selectedMode = getModeByName(campaignMode);
			if (selectedMode != null) {
				modeToSet = selectedMode;
			}
		}
		setMode(modeToSet);
		// The difficulty setter also lowers minDifficulty, so minDifficulty is assigned
		// afterwards. Without a saved value, it takes the loaded difficulty.
		if (saveData.HasKey("campaign.difficulty"))
			difficulty = (Difficulty)saveData.GetValue("campaign.difficulty", 0);
		else
			difficulty = Difficulty.NORMAL;
		if (saveData.HasKey("campaign.minDifficulty"))
			minDifficulty = (Difficulty)saveData.GetValue("campaign.minDifficulty", 0);
		else
			minDifficulty = difficulty;
		if (saveData.HasKey("campaign.ironman"))
			ironman = saveData.GetValue<bool>("campaign.ironman", false);
		else
			ironman = false;
		if (saveData.HasKey("campaign.timePressure"))
			timePressure = saveData.GetValue<bool>("campaign.timePressure", false);
		else
			timePressure = false;
		if (saveData.HasKey("campaign.weaponRestriction"))
			weaponRestriction = (WeaponRestriction)saveData.GetValue("campaign.weaponRestriction", 0);
		else
			weaponRestriction = WeaponRestriction.NONE;
		// When the DLC is owned and the key is missing, TYDY content defaults to enabled. Without
		// ownership it is always off.
		if (PlatformManager.Instance == null || PlatformManager.Instance.ownsDLC(PlatformManager.DLC.TYDY)) {
			if (saveData.HasKey("campaign.enableTydy"))
				enableTydy = saveData.GetValue<bool>("campaign.enableTydy", false);
			else
				enableTydy = true;
		} else {
			enableTydy = false;
		}

		for (int f = 0; f < tutorialLocations.Count; f++) {
			tutorialLocations[f].completed = saveData.GetValue<bool>("campaign.tutorial.completed." + f);
		}

		// Destroys current locations and entities and clears currentLocation and both part
		// placements before the saved map is rebuilt.
		clearMap();

		int n = saveData.GetValue("campaign.location.count", 0);
		for (int i = 0; i < n; i++) {
			var location = CampaignLocation.fromSaveData(saveData, i);
			// Roads and entities are not generated for loaded locations (addRoadsAndEntities is
			// false); they come from the save instead. This path does not assign the depth field.
			addLocation(location.x, location.y, location, false);
		}

		currentStarMapEntities.Clear();
		int m = saveData.GetValue("campaign.entity.count", 0);
		for (int k = 0; k < m; k++) {
			StarMapEntity.fromSaveData(saveData, k);
		}

		//sew up the roads
		foreach (int key in map.Keys) {
			if (map.ContainsKey(key)) {
				CampaignLocation location = map[key];
				if (location != null) {
					location.sewRoads();
				}
			}
		}

		int x = saveData.GetValue("campaign.currentlocation.x", 0);
		int y = saveData.GetValue("campaign.currentlocation.y", 0);
		// Resolved from coordinates, so it is null if no saved location sits at that cell.
		currentLocation = getLocation(x, y);

		if (saveData.HasKey("campaign.progresspartinfo.part")) {
			progressPartInfo = new PartPlacementInfo();
			// Looks the part up by name through the inventory; the as cast gives null if the name
			// resolves to something that is not a PartItem.
			progressPartInfo.partItem = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>().GetUnitType(saveData.GetValue<string>("campaign.progresspartinfo.part")) as PartItem;
			progressPartInfo.x = saveData.GetValue<int>("campaign.progresspartinfo.x");
			progressPartInfo.y = saveData.GetValue<int>("campaign.progresspartinfo.y");
			progressPartInfo.location = getLocation(progressPartInfo.x, progressPartInfo.y);
			progressPartInfo.depth = saveData.GetValue<int>("campaign.progresspartinfo.depth");
			// Recomputed from the current level data rather than loaded.
			progressPartInfo.levelSummaries = getPartPlacementLevelSummaries(progressPartInfo.depth, progressPartInfo.partItem);
		} else {
			progressPartInfo = null;
		}

		string locatePartName = saveData.GetValue<string>("campaign.locatepartinfo.part", null);
		if (locatePartName != null) {
			locatePartInfo = new PartPlacementInfo();
			locatePartInfo.partItem = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>().GetUnitType(saveData.GetValue<string>("campaign.locatepartinfo.part")) as PartItem;
			locatePartInfo.x = saveData.GetValue<int>("campaign.locatepartinfo.x");
			locatePartInfo.y = saveData.GetValue<int>("campaign.locatepartinfo.y");
			locatePartInfo.location = getLocation(locatePartInfo.x, locatePartInfo.y);
			locatePartInfo.levelSummaries = getPartPlacementLevelSummaries(getDepth(locatePartInfo.y), locatePartInfo.partItem);
		} else {
			locatePartInfo = null;
		}

		// Run after currentLocation is restored, because distances spread outward from it.
		refreshLocationDistances();

		// Reshuffle with the saved seed before each Photos reads its keys, so saved photo state
		// lines up with the same order. Older saves without the key get a fresh random seed.
		photoSeed = saveData.GetValue("campaign.photoSeed", UnityEngine.Random.Range(1, int.MaxValue));
		foreach (Photos photos in this.photos) {
			photos.Shuffle(photoSeed);
			photos.ReadKeys(saveData);
		}

		characterTraits.ReadKeys(saveData);
	}

	/// <summary>
	/// Temporarily activates the player so inactive components also receive the message, then
	/// restores the previous active state.
	/// </summary>
	private void broadcastMessageToPlayer(string methodName, System.Object parameter) {
		PlayerPersistence player = getPlayer();
		if (player != null) {
			bool wasActive = player.gameObject.activeInHierarchy;
			player.gameObject.SetActive(true);
			//this ensures Awake and Start have run
			player.BroadcastMessage(methodName, parameter);
			player.gameObject.SetActive(wasActive);
		}
	}

	/// <summary>
	/// Tries the static instance first, then a scene search, then a named-object lookup; the result
	/// can still be null.
	/// </summary>
	public PlayerPersistence getPlayer() {
		PlayerPersistence instance = PlayerPersistence.instance;
		if (instance == null)
			instance = FindObjectOfType<PlayerPersistence>();
		if (instance == null) {
			GameObject gameObject = GameObjectFinder.find("Player");
			if (gameObject != null)
				instance = gameObject.GetComponent<PlayerPersistence>();
		}
		return instance;
	}

	public FL_PlayerInventory getInventory() {
		PlayerPersistence player = getPlayer();
		return player != null ? player.GetComponent<FL_PlayerInventory>() : null;
	}

	public Upgrades getUpgrades() {
		PlayerPersistence player = getPlayer();
		return player != null ? player.GetComponent<Upgrades>() : null;
	}
	
	public Character getCharacter() {
		PlayerPersistence player = getPlayer();
		return player != null ? player.GetComponent<Character>() : null;
	}

	/// <summary>
	/// Marks the mission as started, clears items picked up in the last mission, reloads equipment
	/// and counts the attempt before loading the level scene of the current location.
	/// </summary>
	public void startMission() {
		inMission = true;

		FL_PlayerInventory playerInventory = getInventory();

		List<FL_UnitType> pickupInventory = playerInventory.missionInventory;
		if (pickupInventory != null)
			pickupInventory.Clear();

		PlayerPersistence.instance.GetComponent<EquipmentSlots>().ReloadAllSelected();

		currentLocation.onBoard();

		++levelAttempts;
		++characterLevelAttempts;

		isSafe = false;
		
		LoadScreen.instance.PickHint();
		
		// autoSyncTransforms is forced on around the position write so physics sees the new
		// transform at once, and is then restored to its previous setting.
		var autoSyncTransformsSetting = Physics.autoSyncTransforms;
		Physics.autoSyncTransforms = true;
		PlayerPersistence.instance.transform.position = new Vector3(0f, 999f, 0f);
		Physics.autoSyncTransforms = autoSyncTransformsSetting;

		// PickHint has already run, so the load is asked not to pick another hint.
		loadMissionScene(currentLocation.getLevelInstance().getSummary().scene, LoadScreen.POST_LOAD_BEHAVIOUR.MISSION_MAP, "Boarding", false);
	}

	/// <summary>
	/// Closes the running input frame and sets isLoadingMission, which pauses input tracking in
	/// Update. DoOnLevelWasLoaded adds the whole load time to play time once the scene arrives.
	/// </summary>
	private void loadMissionScene(string sceneName, LoadScreen.POST_LOAD_BEHAVIOUR postLoad, string title = "Loading", bool newHint = true) {
		AkSoundEngine.PostEvent("Boarding", gameObject);
		isLoadingMission = true;
		missionBeingLoaded = sceneName;
		missionLoadStart = Time.realtimeSinceStartup;

		endInputMonitoringFrame(missionLoadStart);

		LoadScreen.instance.loadScene(sceneName, postLoad, UnityEngine.SceneManagement.LoadSceneMode.Single, null, newHint, title);
	}
	
	#region Input change monitoring
	private bool isLoadingMission;
	private string missionBeingLoaded;
	private float missionLoadStart, inputFrameStart;
	/// <summary>
	/// Sum of input frames shorter than 30 seconds plus mission load times; saved as
	/// campaign.playtime.
	/// </summary>
	private float totalPlayTime = 0f;
	private Vector3 lastMousePosition;

	/// <summary>
	/// Starts the first input frame when the component is enabled.
	/// </summary>
	private void OnEnable() {
		startInputMonitoringFrame(Time.realtimeSinceStartup);
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += DoOnLevelWasLoaded;
	}
	
	/// <summary>
	/// Any input ends the current frame and starts a new one at the same moment, so gaps between
	/// inputs count as play. Inputs at 10 s and 25 s add 15 s; a next input at 70 s closes a 45 s
	/// frame, which is ignored.
	/// </summary>
	private void Update() {
		if (isLoadingMission)
			return;
		if (Input.mousePosition != lastMousePosition || Input.GetMouseButton(0) || vp_Input.GetAxisRaw("Horizontal") != 0 || vp_Input.GetAxisRaw("Vertical") != 0 || vp_Input.GetAxisRaw("Mouse X") != 0 || vp_Input.GetAxisRaw("Mouse Y") != 0) {
			// When the window is unfocused, input is ignored on non-console platforms, so a moving
			// mouse over another window does not count.
			if (!Application.isFocused && !Application.isConsolePlatform)	// ignore MOUSE position. Keyboard and mouse buttons only count as valid input when window focused
				return;
			float time = Time.realtimeSinceStartup;
			endInputMonitoringFrame(time);
			startInputMonitoringFrame(time);
		}
	}

	/// <summary>
	/// Acts only on loads started by loadMissionScene. Input tracking restarts from the moment the
	/// load finished, and the analytics load time is floored to whole seconds.
	/// </summary>
	private void DoOnLevelWasLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode) {
		if (isLoadingMission) {
			isLoadingMission = false;
			
			float time = Time.realtimeSinceStartup;
			startInputMonitoringFrame(time);

			float missionLoadTime   = time - missionLoadStart;
			totalPlayTime += missionLoadTime;
			if (Analytics.enabled) {
				Analytics.postEvent("mission_load", new string[] {
					"scene", "load_time"
				}, new string[] {
					missionBeingLoaded, Mathf.FloorToInt(missionLoadTime).ToString()
				});
			}
		}
	}


	private void startInputMonitoringFrame(float time) {
		lastMousePosition = Input.mousePosition;
		inputFrameStart = time;
    }

    /// <summary>
    /// Adds the elapsed time to totalPlayTime only when it is under 30 seconds. This does not move
    /// inputFrameStart; callers start a new frame themselves.
    /// </summary>
    private void endInputMonitoringFrame(float time) {
		float ftime = time - inputFrameStart;
		if (ftime < 30f) {
			totalPlayTime += ftime;
		} else {
			//ignore frames longer than 30 seconds, as players have likely just walked away from the machine
		}
	}

	public float getPlayTime() {
		return totalPlayTime;
	}
	#endregion

	/// <summary>
	/// Destroys the GameObjects of all locations and entities before clearing the collections, and
	/// drops references that pointed into the old map.
	/// </summary>
	public void clearMap() {
		foreach (KeyValuePair<int, CampaignLocation> pair in map) {
			GameObject.Destroy(pair.Value.gameObject);
		}
		map.Clear();

		foreach (StarMapEntity entity in currentStarMapEntities) {
			GameObject.Destroy(entity.gameObject);
		}
		currentStarMapEntities.Clear();

		currentLocation = null;
		progressPartInfo = null;
		locatePartInfo = null;
	}

	/// <summary>
	/// Removes entities with no location or more than one column behind the player, then locations
	/// more than one column behind. For current x = 5, columns 0 to 3 go and column 4 stays. Items
	/// are gathered first because the list and dictionary cannot change during foreach.
	/// </summary>
	public void cleanUpBehind() {
		List<StarMapEntity> removedEntities = null;
		foreach (StarMapEntity entity in currentStarMapEntities) {
			CampaignLocation entityLocation = entity.getLocation();
			if (entityLocation == null || entityLocation.x < currentLocation.x - 1) {
				if (removedEntities == null)
					removedEntities = new List<StarMapEntity>();
				removedEntities.Add(entity);
			}
		}
		while (removedEntities != null && removedEntities.Count > 0) {
			StarMapEntity entity = removedEntities[0];
			currentStarMapEntities.Remove(entity);
			removedEntities.RemoveAt(0);
			GameObject.Destroy(entity.gameObject);
		}

		List<CampaignLocation> removedLocations = null;
		foreach (CampaignLocation location in map.Values) {
			if (location.x < currentLocation.x - 1) {
				if (removedLocations == null)
					removedLocations = new List<CampaignLocation>();
				removedLocations.Add(location);
			}
		}
		while (removedLocations != null && removedLocations.Count > 0) {
			CampaignLocation location = removedLocations[0];
			map.Remove(getLocationIndex(location.x, location.y));
			//remove from other locations
			foreach (CampaignLocation outRoad in location.allOutRoads) {
				outRoad.removeInRoadFrom(location);
			}
			removedLocations.RemoveAt(0);
			GameObject.Destroy(location.gameObject);
		}
	}

	public bool hasIncompleteTutorialLocations() {
		foreach (TutorialLocation location in tutorialLocations) {
			if (location != null && !location.completed)
				return true;
		}
		return false;
	}

	public class PartDropChance {
		public PartItem part;
		public float chance;

		public PartDropChance(PartItem part, float chance) {
			this.part = part;
			this.chance = chance;
		}
	}

	/// <summary>
	/// Parts already in alreadyChosenParts keep only 10% of their weight, and the total is lowered
	/// to match. With A = 0.5 and B = 0.3 (B chosen), the total is 0.8 − 0.9·0.3 = 0.53; a pick of
	/// 0.52 passes A at 0.5 and lands on B at 0.53. An empty list returns null.
	/// </summary>
	public PartItem chooseWeightedPart(List<PartDropChance> chances, float totalChances, List<PartItem> alreadyChosenParts) {
		float revisitChanceMultiplier = 0.1f;
		float betterTotalChances = totalChances;
		foreach (PartDropChance pdc in chances) {
			if (alreadyChosenParts.Contains(pdc.part))
				betterTotalChances -= (1 - revisitChanceMultiplier) * pdc.chance;
		}
		float pick = UnityEngine.Random.Range(0, betterTotalChances);
		float gone = 0f;
		PartItem result = null;
		foreach (PartDropChance pdc in chances) {
			result = pdc.part;
			// If rounding leaves gone below pick, the loop ends with the last part, so a non-empty
			// list never returns null.
			gone += alreadyChosenParts.Contains(result) ? pdc.chance * revisitChanceMultiplier : pdc.chance;
			if (gone >= pick)
				break;
		}
		return result;
	}

	/// <summary>
	/// Ensures that a progress part placement exists, then generates every empty cell in the view
	/// window. The locate placement and distances are refreshed afterwards, and the campaign saves
	/// if anything changed and saveIfDirty is set.
	/// </summary>
	public void populateMap(bool saveIfDirty = false) {
		bool dirty = false;
		Upgrades upgrades = getUpgrades();

		var levelSummaries = LevelSummaryCollection.getAll();
		var currentPartsByDepth = upgrades.getCurrentProgressPartsByDepth();

		FL_PlayerInventory inventory = getInventory();
		for (int depth = 0; depth < DEPTH_COUNT; ++depth) {
			var currentPartsInDepth = currentPartsByDepth[depth];
			// Parts already held are removed from each depth's outstanding list before any
			// placement is chosen.
			currentPartsInDepth.RemoveAll(part => inventory.GetItemCount(part) > 0);
		}

		// Remaining progress parts are later removed from random major-part lists, so they reach a
		// level only through a required placement.
		var remainingProgressParts = upgrades.getRemainingProgressParts();

		if (currentLocation == null) {
			// The start node's sub-position is 0,0 and it goes at column 1 on the first row of
			// startDepth.
			StartCampaignLocation start = new GameObject().AddComponent<StartCampaignLocation>();
			start.init(0, 0);
			currentLocation = start;
			addLocation(1, getDepthStartY(startDepth), start);
			dirty = true;

			int x = 1;
			// Only incomplete tutorials get cells: row 0 at columns 2, 3 and so on, in list order.
			foreach (TutorialLocation location in tutorialLocations) {
				if (!location.completed) {
					location.x = ++x;
					location.y = 0;
				}
			}

			progressPartInfo = null;
			// Picks the shallowest depth whose first outstanding part has candidate levels. For
			// depth 0 with progressMinX 4, progressMaxX 6 and size 3, x is 4 to 6 and y is 0 to 2.
			for (int depth = 0; depth < DEPTH_COUNT; ++depth) {
				if (currentPartsByDepth[depth].Count > 0) {
					PartItem progressPart = currentPartsByDepth[depth][0];
					var matchingPartSummaries = getPartPlacementLevelSummaries(depth, progressPart);
					if (matchingPartSummaries.Count > 0) {
						progressPartInfo = new PartPlacementInfo();
						progressPartInfo.partItem = progressPart;
						progressPartInfo.levelSummaries = matchingPartSummaries;
						// FIRST_PART_DISTANCE sets an absolute column; since the start sits at
						// column 1, a value of 5 puts the part four columns ahead.
						if (CampaignMode.hasModifier(CampaignMode.Modifier.Key.FIRST_PART_DISTANCE)) {
							progressPartInfo.x = Mathf.FloorToInt(CampaignMode.getModifier(CampaignMode.Modifier.Key.FIRST_PART_DISTANCE).value);
						} else {
							progressPartInfo.x = UnityEngine.Random.Range(depths[depth].progressMinX, depths[depth].progressMaxX + 1);
						}
						progressPartInfo.y = getDepthStartY(depth);
						progressPartInfo.depth = depth;
						// The row is randomised across the depth band only for depths at or above
						// startDepth and without FLOTSAM; otherwise the part stays on the band's
						// first row.
						if (depth <= startDepth && !CampaignMode.hasModifier(CampaignMode.Modifier.Key.FLOTSAM))
							progressPartInfo.y += UnityEngine.Random.Range(0, depths[depth].size);
						if (partPlacementsCoincide(progressPartInfo, locatePartInfo))
							progressPartInfo.x += 1;
						break;
					}
					else {
						Debug.Log("Can't find a level summary for part " + progressPart.name + " at depth " + depth);
					}
				}
			}
		} else {
			// Distances must be current before the stale checks below read distanceFromPlayer.
			refreshLocationDistances();
			
			if (progressPartInfo != null) {
				bool partPlacementStale = false;

				// A generated placement is stale if it is neither ahead nor the current node, if
				// it is the current node but cannot be boarded, or if it cannot be reached
				// (distance −1) and the player holds no Warp units.
				CampaignLocation ploc = progressPartInfo.location;
				if (ploc != null) {
					if (!currentLocation.isBehind(ploc) && currentLocation != ploc || ploc == currentLocation && !ploc.canBoard()) {
						partPlacementStale = true;
					} else if (inventory.GetUnitCount("Warp") == 0 && ploc.distanceFromPlayer < 0) {
						partPlacementStale = true;
					}
				} else if (progressPartInfo.x - currentLocation.x < (Mathf.Abs(currentLocation.y - progressPartInfo.y) - 1) / 3) {
					// should be at this distance even if the entrance has since closed
					partPlacementStale = true;
				}

				// Also stale once its part is no longer outstanding at that depth, for example
				// after the player picked it up.
				partPlacementStale = partPlacementStale || !currentPartsByDepth[progressPartInfo.depth].Contains(progressPartInfo.partItem);
				
				if (partPlacementStale) {
					progressPartInfo = null;
				}
			}
			if (progressPartInfo == null) {
				for (int depth = 0; depth < DEPTH_COUNT; ++depth) {
					if (currentPartsByDepth[depth].Count > 0) {
						PartItem progressPart = currentPartsByDepth[depth][0];
						var matchingPartSummaries = getPartPlacementLevelSummaries(depth, progressPart);
						if (matchingPartSummaries.Count > 0) {
							progressPartInfo = new PartPlacementInfo();
							progressPartInfo.partItem = progressPart;
							progressPartInfo.levelSummaries = matchingPartSummaries;
							// A replacement placement goes a fixed progressMinX columns ahead of
							// the current column, not a random distance.
							progressPartInfo.x = currentLocation.x + depths[depth].progressMinX;
							progressPartInfo.y = getDepthStartY(depth);
							progressPartInfo.depth = depth;
							if (depth <= startDepth && !CampaignMode.hasModifier(CampaignMode.Modifier.Key.FLOTSAM))
								progressPartInfo.y += UnityEngine.Random.Range(0, depths[depth].size);
							if (partPlacementsCoincide(progressPartInfo, locatePartInfo))
								progressPartInfo.x += 1;
							// Steps the target left while the cell is empty, not on the locate
							// cell, and still ahead of the player, then steps back once. From x =
							// 7 with current x = 3 and columns 4 to 7 empty, it ends at 4.
							if (CampaignMode.hasModifier(CampaignMode.Modifier.Key.CLOSE_PARTS)) {
								// find the closest unoccupied and unblocked location
								do {
									--progressPartInfo.x;
								} while (!partPlacementsCoincide(progressPartInfo, locatePartInfo) && getLocation(progressPartInfo.x, progressPartInfo.y) == null && currentLocation.x < progressPartInfo.x);
								++progressPartInfo.x;
							}
							break;
						}
						else {
							Debug.Log("Can't find a level summary for part " + progressPart.name + " at depth " + depth);
						}
					}
				}
			}
		}

		// The view starts one column behind the player and about half its height above.
		int viewX = getMapViewX();
		int viewY = getMapViewY();

		List<int> xs = new List<int>();
		// Three horizontal sub-positions (MAP_VIEW_WIDTH / 2) and two vertical ones place a node
		// inside its cell.
		for (int x = 0; x < MAP_VIEW_WIDTH / 2; ++x)
			xs.Add(x);
		List<int> ys = new List<int>();
		for (int y = 0; y < 2; ++y)
			ys.Add(y);
		List<int> subXs = new List<int>();

		var haveParts = inventory.getAllMajorParts();
		List<List<PartItem>> currentlyUsefulPartsByDepth = new List<List<PartItem>>();
		// index is the global row and runs across all depth bands, while i is the row inside the
		// current band. Both advance together, including for skipped rows.
		for (int x = viewX; x < viewX + MAP_VIEW_WIDTH; ++x) {
			int index = 0;
			for (int depth = 0; depth < depths.Count; ++depth) {
				var levelsInDepth = levelSummaries.FindAll(ls => LevelInfo.occursAtDepth(ls.levelInfoData, depth) > 0f);
				var depthInfo = depths[depth];

				// Useful parts per depth are computed once per populateMap call, with parts the
				// player already holds removed.
				while (depth >= currentlyUsefulPartsByDepth.Count)
					currentlyUsefulPartsByDepth.Add(null);
				var currentlyUsefulParts = currentlyUsefulPartsByDepth[depth];
				if (currentlyUsefulParts == null) {
					currentlyUsefulParts = upgrades.getCurrentlyUsefulPartsAtDepth(depth);

					//cull parts that we definitely already have
					currentlyUsefulParts.RemoveAll(part => haveParts.Contains(part));

					currentlyUsefulPartsByDepth[depth] = currentlyUsefulParts;
				}
				
				for (int i = 0; i < depthInfo.size; ++i) {
					// Rows outside the view window are skipped without generating anything.
					if (index < viewY || index >= viewY + MAP_VIEW_HEIGHT) {
						++index;
						continue;
					}

					//if there's already a location here then skip, otherwise find non-blocked sub-positions
					if (index < 0 || getLocation(x, index) != null) {
						++index;
						continue;
					}

					// Starts from all sub-x values and removes those used by the nodes directly
					// above and below, so vertically stacked nodes do not share a horizontal
					// sub-position.
					subXs.Clear();
					subXs.InsertRange(0, xs);
					for (int offsetY = -1; offsetY <= 1; ++offsetY) {
						if (offsetY == 0) continue;
						CampaignLocation sY = getLocation(x, index + offsetY);
						if (sY != null) subXs.Remove(sY.subX);
					}

					// Collects level summaries of neighbouring levels; pickSummaryWeighted then
					// avoids their shipOrganization. The neighbour pattern matches the adjacency
					// used for roads in addLocation.
					List<LevelSummary> exclusions = new List<LevelSummary>();
					for (int offsetX = -1; offsetX <= 1; ++offsetX) {
						for (int offsetY = -1; offsetY <= 1; ++offsetY) {
							if (offsetX == 0 && offsetY == 0) continue;
							if (offsetX != 0 && offsetY == (x % 2 == 0 ? -1 : 1)) continue; //sw and se checks only apply to even columns

							CampaignLocation neighbour = getLocation(x + offsetX, index + offsetY);
							if (neighbour == null || !(neighbour is LevelCampaignLocation)) continue; //no neighbour or non-level neighbour, so no exclusion, go through
							LevelCampaignLocation levelNeighbour = (LevelCampaignLocation)neighbour;
							exclusions.Add(levelNeighbour.levelInstance.getSummary());
						}
					}

					LevelSummary? levelToUse = null;
					bool useWeightedPickWithExclusion = true;

					//Choose tutorial locations when required
					List<PartItem> guaranteedParts = new List<PartItem>();
					List<ShipTrait> guaranteedTraits = null;
					int tutorialIndex = -1;
					int tutorialIndex2 = 0;

					// An incomplete tutorial at this cell takes the cell: its scene, guaranteed
					// item and trait tags are used, it is marked completed at once, and
					// tutorialIndex records its list position.
					foreach (TutorialLocation tutorialLocation in tutorialLocations) {
						if (!tutorialLocation.completed && tutorialLocation.x == x && tutorialLocation.y == index) {
							levelToUse = levelSummaries.Find(l => l.scene == tutorialLocation.scene);
							guaranteedParts.Add(tutorialLocation.guaranteedItem);
							guaranteedTraits = shipTraits.createTraitsFromTags(tutorialLocation.traitTags);
							tutorialIndex = tutorialIndex2;

							useWeightedPickWithExclusion = false;
							tutorialLocation.completed = true;
							break;
						}
						++tutorialIndex2;
					}

					PartPlacementInfo requiredPlacement = null;

					// Non-tutorial cells get a part count, a level and traits.
					if (!levelToUse.HasValue) {
						int numMajorParts = 0;
						
						if (guaranteedTraits == null)
							guaranteedTraits = new List<ShipTrait>();

						if (CampaignMode.hasModifier(CampaignMode.Modifier.Key.MAJOR_PART_COUNT)) {
							// Adding a random value before flooring rounds randomly: 1.3 gives 1
							// part 70% of the time and 2 parts 30% of the time.
							numMajorParts = Mathf.FloorToInt(CampaignMode.getModifier(CampaignMode.Modifier.Key.MAJOR_PART_COUNT).value + UnityEngine.Random.value);
						} else {
							float pickMajorParts = UnityEngine.Random.value;
							if (pickMajorParts <= zeroParts) {
								numMajorParts = 0;
							} else if (pickMajorParts <= zeroParts + onePart) {
								numMajorParts = 1;
							} else if (pickMajorParts <= zeroParts + onePart + twoParts) {
								numMajorParts = 2;
							} else {
								numMajorParts = 3;
							}
						}
						
						// A progress placement takes precedence over a locate placement on the
						// same cell, and either one forces a level (not a non-level prefab) with a
						// random level from its candidates.
						if (progressPartInfo != null && progressPartInfo.x == x && progressPartInfo.y == index) {
							requiredPlacement = progressPartInfo;
							levelToUse = requiredPlacement.levelSummaries[UnityEngine.Random.Range(0, progressPartInfo.levelSummaries.Count)];
							useWeightedPickWithExclusion = false;
						} else if (locatePartInfo != null && locatePartInfo.x == x && locatePartInfo.y == index && locatePartInfo.levelSummaries.Count > 0) {
							requiredPlacement = locatePartInfo;
							levelToUse = locatePartInfo.levelSummaries[UnityEngine.Random.Range(0, locatePartInfo.levelSummaries.Count)];
							useWeightedPickWithExclusion = false;
						} else if (useWeightedPickWithExclusion) {
							LevelSummary levelSummaryToUse = pickSummaryWeighted(levelsInDepth, exclusions, depth);
							levelToUse = levelSummaryToUse.clone(); //make a clone to prevent settings all through the shared LevelInfoData
						}

						List<PartItem> possibleMajorParts = levelToUse.Value.majorPartsAtDepth[depth].list;
						// Progress parts are removed so random picks never hand them out early.
						possibleMajorParts.RemoveAll(part => remainingProgressParts.Contains(part));
						List<PartItem> possibleUsefulParts = currentlyUsefulParts.FindAll(part => possibleMajorParts.Contains(part));

						List<PartDropChance> usefulPartDropChances = new List<PartDropChance>();
						List<PartDropChance> allPartDropChances = new List<PartDropChance>();

						//collect useful parts
						float sumUsefulPartDropChances = 0f;
						// Each useful part's chance here is divided by its summed chance over all
						// levels at this depth. If the part has 0.2 here and 0.8 across the depth,
						// it weighs 0.25.
						foreach (PartItem part in possibleUsefulParts) {
							float dropChance = levelToUse.Value.getTotalDropChance(part, depth); //chance of this part at this level at this depth
							float sumLevelDropChances = 0f;
							foreach (LevelSummary otherLevelSummary in levelsInDepth) {
								sumLevelDropChances += otherLevelSummary.getTotalDropChance(part, depth); //sum up this part's drop chances across all levels at this depth
							}
							if (sumLevelDropChances > 0f) {
								dropChance /= sumLevelDropChances; //so, this part's chance of appearing at this depth is influenced by where else it appears
							}
							usefulPartDropChances.Add(new PartDropChance(part, dropChance));
							allPartDropChances.Add(new PartDropChance(part, dropChance));
							sumUsefulPartDropChances += dropChance;
						}

						//add the remaining major parts
						List<PartItem> availableMajorParts = new List<PartItem>(possibleMajorParts);
						availableMajorParts.RemoveAll(part => possibleUsefulParts.Contains(part));
						float sumAllPartDropChances = 0f;
						foreach (PartItem part in availableMajorParts) {
							float dropChance = levelToUse.Value.getTotalDropChance(part, depth); //chance of this part at this level at this depth
							float sumLevelDropChances = 0f;
							foreach (LevelSummary otherLevelSummary in levelsInDepth) {
								sumLevelDropChances += otherLevelSummary.getTotalDropChance(part, depth); //sum up this part's drop chances across all levels at this depth
							}
							if (sumLevelDropChances > 0f) {
								dropChance /= sumLevelDropChances; //so, this part's chance of appearing at this depth is influenced by where else it appears
							}
							allPartDropChances.Add(new PartDropChance(part, dropChance));
							sumAllPartDropChances += dropChance;
						}
						
						//multiply out by the major part bias
						float usefulPartDropChance;
						// The useful total relative to the non-useful total becomes the base
						// chance of picking a useful part. −1 marks the case with no non-useful
						// weight, where a useful part is tried without a roll.
						if (sumAllPartDropChances > 0f) {
							usefulPartDropChance = sumUsefulPartDropChances / sumAllPartDropChances;
						} else {
							//no major parts -> auto-add useful parts
							usefulPartDropChance = -1f;
						}

						//done selecting, begin choosing
						if (requiredPlacement != null) {
							guaranteedParts.Add(requiredPlacement.partItem);
						} else if (numMajorParts > 0 && possibleUsefulParts.Count > 0) {
							if (usefulPartDropChance < 0 || UnityEngine.Random.value <= usefulPartBias * usefulPartDropChance) {
								PartItem part = chooseWeightedPart(usefulPartDropChances, sumUsefulPartDropChances, guaranteedParts);
								if (part != null)
									guaranteedParts.Add(part);
							}
						}

						// If nothing was chosen yet, one part is drawn from all major parts. The
						// total passed in is the sum of both lists, which matches
						// allPartDropChances.
						if (numMajorParts > 0 && guaranteedParts.Count == 0 && possibleMajorParts.Count > 0) {
							PartItem part = chooseWeightedPart(allPartDropChances, sumAllPartDropChances + sumUsefulPartDropChances, guaranteedParts);
							if (part != null)
								guaranteedParts.Add(part);
						}
						
						// Fills any shortfall from the next depth's list, clamped to the last
						// depth the level defines. The loop ends when the count is met or no part
						// can be drawn.
						if (numMajorParts > guaranteedParts.Count) {
							//need to fill up with parts from the next depth
							int availableDepth = Mathf.Min(depth + 1, levelToUse.Value.majorPartsAtDepth.Length - 1);
							var availableParts = new List<PartItem>(levelToUse.Value.majorPartsAtDepth[availableDepth].list);
							availableParts.RemoveAll(part => remainingProgressParts.Contains(part));
							List<PartDropChance> availablePartChances = new List<PartDropChance>();
							float totalAvailablePartChances = 0;
							foreach (PartItem part in availableParts) {
								float dropChance = levelToUse.Value.getTotalDropChance(part, availableDepth);
								float sumLevelDropChances = 0f;
								foreach (LevelSummary otherLevelSummary in levelsInDepth) {
									sumLevelDropChances += otherLevelSummary.getTotalDropChance(part, availableDepth); //sum up this part's drop chances across all levels
								}
								if (sumLevelDropChances > 0f) {
									dropChance /= sumLevelDropChances; //so, this part's chance of appearing is influenced by where else it appears
								}
								availablePartChances.Add(new PartDropChance(part, dropChance));
								totalAvailablePartChances += dropChance;
							}
							while (numMajorParts > guaranteedParts.Count) {
								PartItem part = chooseWeightedPart(availablePartChances, totalAvailablePartChances, guaranteedParts);
								if (part != null)
									guaranteedParts.Add(part);
								else
									break;
							}
						}

						// Test traits replace all other trait choices; otherwise the level's fixed
						// traits apply, and only without those are random traits rolled.
						if (testShipTraits.Count > 0) {
							foreach (ShipTrait trait in testShipTraits) {
								guaranteedTraits.Add(trait);
							}
						} else {
							if (levelToUse.Value.levelInfoData.fixedTraits.Length > 0) {
								foreach (ShipTrait.Tag tag in levelToUse.Value.levelInfoData.fixedTraits) {
									guaranteedTraits.Add(shipTraits.getFromTag(tag));
								}
							} else {
								int numTraits = 0;
								float pickTrait = UnityEngine.Random.value;
								if (pickTrait < oneTrait) {
									numTraits = 1;
								} else if (pickTrait < oneTrait + twoTraits) {
									numTraits = 2;
								} else if (pickTrait < oneTrait + twoTraits + threeTraits) {
									numTraits = 3;
								}
								for (int traitIndex = 0; traitIndex < numTraits; ++traitIndex) {
									pickTrait = UnityEngine.Random.value;
									ShipTrait.Alignment alignment;
									if (pickTrait < positiveTraitChance)
										alignment = ShipTrait.Alignment.POSITIVE;
									else
										alignment = ShipTrait.Alignment.NON_POSITIVE;
									// getRandom receives the level's module names, the wanted
									// alignment, the depth and the traits chosen so far. A null
									// result simply adds no trait.
									ShipTrait guaranteedTrait = shipTraits.getRandom(levelToUse.Value.getModuleNames(), alignment, depth, guaranteedTraits);
									if (guaranteedTrait != null)
										guaranteedTraits.Add(guaranteedTrait);
								}
							}
						}
					}

					// Sub-x comes from the positions left free by vertical neighbours; sub-y is
					// either of the two rows.
					int subX = subXs[UnityEngine.Random.Range(0, subXs.Count)];
					int subY = ys[UnityEngine.Random.Range(0, ys.Count)];

					CampaignLocation levelOrNonLevelLocation;
					// A non-null prefab replaces the level only on the weighted path; tutorial and
					// required-placement cells always become levels.
					CampaignLocation prefab = pickLocationType(depth, depthInfo, x, i);
					if (useWeightedPickWithExclusion && prefab != null) {
						levelOrNonLevelLocation = Instantiate(prefab);
						levelOrNonLevelLocation.name = prefab.name;
						levelOrNonLevelLocation.init(subX, subY);
					} else {
						//place a Level location
						LevelInstance level = new LevelInstance(levelToUse.Value, depth);

						level.tutorial = tutorialIndex;
						
						level.setTraitTags(guaranteedTraits);

						addLevelGeneratorSpawnGroupsToLevelInstance(level);

						foreach (PartItem part in guaranteedParts) {
							level.majorParts.Add(part.name);
						}
						// The first guaranteed part is featured; it is cleared when the part is
						// not useful at this depth.
						level.featuredPartName = guaranteedParts.Count > 0 ? guaranteedParts[0].name : null;

						if (!upgrades.isPartUsefulAtLevel(level.getFeaturedPart(), depth))
							level.featuredPartName = null;

						// Tutorial levels get their configured enemy groups and spoofed
						// populations instead of random enemies.
						if (level.tutorial >= 0) {
							addFixedEnemies(level, tutorialLocations[tutorialIndex].enemyGroups);
							level.spoofedEnemyPopulations = tutorialLocations[tutorialIndex].spoofedPopulations;
						} else {
							addEnemiesToLevelInstance(level);
						}
						level.treasureBotPrefab = depthInfo.treasureBotPrefab.name;

						addSecurityToLevelInstance(depthInfo, level);
						addHazardsToLevelInstance(depthInfo, level);
						addSpawnersToLevelInstance(depthInfo, level);
						level.pirateSpawnerPrefab = depthInfo.pirateSpawnerPrefab.name;
						level.cleaningBotPrefab = depthInfo.cleaningBotPrefab.name;
						level.cleaningBotCount = 0;

						// Power is NORMAL with no Powerplant module, with any of the lockdown, low
						// light or normal power traits, or with three or more traits. Otherwise it
						// is LOW on a LOW_POWER trait or a roll below lowPowerChance.
						level.powerState = (!levelToUse.Value.getModuleNames().Contains("Powerplant") || level.hasTraitTag(ShipTrait.Tag.LOCKDOWN) || level.hasTraitTag(ShipTrait.Tag.LOW_LIGHT) || level.hasTraitTag(ShipTrait.Tag.NORMAL_POWER) || level.traitTags.Count >= 3) 
								? PowerTerminal.PowerState.NORMAL 
									: (level.hasTraitTag(ShipTrait.Tag.LOW_POWER) || UnityEngine.Random.value < lowPowerChance)
										? PowerTerminal.PowerState.LOW 
										: PowerTerminal.PowerState.NORMAL;

						LevelCampaignLocation levelLocation = new GameObject().AddComponent<LevelCampaignLocation>();
						levelLocation.init(level, subX, subY);
						levelOrNonLevelLocation = levelLocation;

						// The placement now points at this level; isProgress is true for the
						// progress placement and false for the locate placement.
						if (requiredPlacement != null) {
							level.isProgress = requiredPlacement != locatePartInfo;
							requiredPlacement.location = levelLocation;
						}
					}
					// addLocation also builds roads to neighbours and may spawn a star map entity
					// on the new node.
					addLocation(x, index, levelOrNonLevelLocation);
					dirty = true;

					++index;
				}
			}
		}
		
		// Distances are refreshed before refreshLocatePartInfo, which only targets reachable
		// levels.
		refreshLocationDistances();
		dirty |= refreshLocatePartInfo();
		if (dirty && saveIfDirty) {
			Save();
		}
	}

	/// <summary>
	/// A level qualifies if it occurs at the depth, has a loot entry for the part, and has a
	/// positive selection weight.
	/// </summary>
	protected List<LevelSummary> getPartPlacementLevelSummaries(int depth, PartItem partItem) {
		return LevelSummaryCollection.getAll().FindAll(
			ls => LevelInfo.occursAtDepth(ls.levelInfoData, depth) > 0
			&& ls.findLootTableEntry(partItem) != null
			&& ls.levelInfoData.selectionWeight > 0);
	}

	public PartPlacementInfo getProgressPartInfo() {
		return progressPartInfo;
	}

	public PartPlacementInfo getLocatePartInfo() {
		return locatePartInfo;
	}

	/// <summary>
	/// Returns true when the locate placement appeared, moved or was cleared; populateMap adds this
	/// to its save decision.
	/// </summary>
	public bool refreshLocatePartInfo() {
		var originalLocatePartInfo = locatePartInfo;

		Upgrade locateUpgrade = PlayerPersistence.instance.GetComponent<Upgrades>().locateTarget;
		FL_PlayerInventory inventory = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>();

		// Placement is cleared when there is no locate target, when the target is discovered but
		// unbuilt with all phase progress done, or when it is built.
		if (locateUpgrade == null || locateUpgrade.state.phase == Upgrade.State.Phase.DISCOVERED_BUT_UNBUILT && locateUpgrade.state.phaseProgress == locateUpgrade.state.phaseTotal || locateUpgrade.state.phase == Upgrade.State.Phase.BUILT) {
			locatePartInfo = null;
			return originalLocatePartInfo != null;
		}

		// Wanted parts are those not held at all, sorted by foundAtDepth. A part's index in this
		// list is its priority, so later (deeper) parts have higher priority.
		List<PartItem> locatePartsSorted = new List<PartItem>();
		foreach (PartItem part in locateUpgrade.parts) {
			if (!inventory.hasAnyOfPart(part))
				locatePartsSorted.Add(part);
		}
		locatePartsSorted.Sort((PartItem a, PartItem b) => a.foundAtDepth.CompareTo(b.foundAtDepth));
		if (locatePartsSorted.Count == 0) {
			locatePartInfo = null;
			return originalLocatePartInfo != null;
		}

		// Looks for the nearest reachable, non-exhausted level whose featured part is wanted; ties
		// in distance go to the higher priority part.
		CampaignLocation closestLocation = null;
		int closestPartPriority = -1;
		foreach (int key in map.Keys) {
			if (map.ContainsKey(key)) {
				CampaignLocation location = map[key];
				if (location != null && location.distanceFromPlayer >= 0) {
					LevelCampaignLocation level = location as LevelCampaignLocation;
					if (level != null && !level.exhausted) {
						PartItem featuredPart = level.levelInstance.getFeaturedPart();
						if (featuredPart != null) {
							int featuredPartPriority = locatePartsSorted.IndexOf(featuredPart);
							if (featuredPartPriority >= 0) {
								//a reachable level with the part we're looking for.
								//don't drive the player back past where they've been though.
								if (closestLocation == null || location.distanceFromPlayer < closestLocation.distanceFromPlayer
									|| (location.distanceFromPlayer == closestLocation.distanceFromPlayer && featuredPartPriority > closestPartPriority)) {
									closestLocation = location;
									closestPartPriority = featuredPartPriority;
								}
							}
						}
					}
				}
			}
		}
		if (closestLocation != null) {
			//found a good location
			if (locatePartInfo == null)
				locatePartInfo = new PartPlacementInfo();
			locatePartInfo.partItem = locatePartsSorted[closestPartPriority];
			locatePartInfo.x = closestLocation.x;
			locatePartInfo.y = closestLocation.y;
			locatePartInfo.location = closestLocation;
			// An existing object that stays on the same cell counts as unchanged.
			return originalLocatePartInfo == null || originalLocatePartInfo.x != locatePartInfo.x || originalLocatePartInfo.y != locatePartInfo.y;
		}

		// With no matching generated level, the old placement is kept when it is still ahead and
		// its part is still wanted, and when it is either generated and reachable (or the player
		// holds Warp) or ungenerated but still within the column-gap rule used in populateMap.
		if (locatePartInfo != null && currentLocation != null) {
			//not found in visible location neighbourhood yet, let's see if good to leave original alone
			if (locatePartInfo.x > currentLocation.x || (locatePartInfo.location != null && currentLocation.isBehind(locatePartInfo.location))) {
				//still ahead, or the location we found is also behind, so no point in changing until we're past
				if (locatePartsSorted.Contains(locatePartInfo.partItem)) {
					//the part is still relevant
					if (locatePartInfo.location != null) {
						if (inventory.GetUnitCount("Warp") > 0)
							return false;
						if (locatePartInfo.location != null && locatePartInfo.location.distanceFromPlayer >= 0)
							return false;
					}
					else {
						//the location should be opening in front
						if (locatePartInfo.x - currentLocation.x >= (Mathf.Abs(currentLocation.y - locatePartInfo.y) - 1) / 3)
							return false;
					}
				}
			}
		}

		// Otherwise a new placement is made for the shallowest wanted part.
		PartItem partOfInterest = locatePartsSorted[0];
		List<LevelSummary> partSummaries = null;

		int depthOfInterest = 0;
		int depthIncrement = 0;
		// depthIncrement runs 0, −1, +1, −2, +2 and so on, checking the current depth first and
		// then alternating outward, and stops once |depthIncrement| reaches depths.Count.
		while ((partSummaries == null || partSummaries.Count == 0) && Mathf.Abs(depthIncrement) < depths.Count) {
			//look at current depth, then 1 up, then 1 down, then 2 up, then 2 down
			depthOfInterest = currentLocation.depth + depthIncrement;
			if (depthOfInterest >= 0 && depthOfInterest < depths.Count) {
				bool depthTooDeep = false;
				// Under time pressure, depths whose unpressured day budget is already used up are
				// skipped. The last depth (MAX) is never skipped.
				if (timePressure && depthOfInterest < (int)Difficulty.MAX) {
					int unpressuredDays = unpressuredDaysAtDepth(depthOfInterest);
					if (days > unpressuredDays) {
						depthTooDeep = true;
					}
				}
				
				// Depths shallower than the part's foundAtDepth are never searched.
				if (!depthTooDeep && depthOfInterest >= partOfInterest.foundAtDepth) {
					partSummaries = getPartPlacementLevelSummaries(depthOfInterest, partOfInterest);
				}
			}
			depthIncrement = -depthIncrement;
			if (depthIncrement <= 0) depthIncrement--;
		}

		if (partSummaries != null && partSummaries.Count > 0) {
			if (locatePartInfo == null) {
				locatePartInfo = new PartPlacementInfo();
			}
			locatePartInfo.partItem = partOfInterest;
			locatePartInfo.levelSummaries = partSummaries;
			// Goes a random progress distance ahead; without FLOTSAM, the row is random within the
			// chosen depth band.
			locatePartInfo.x = currentLocation.x + UnityEngine.Random.Range(depths[depthOfInterest].progressMinX, depths[depthOfInterest].progressMaxX + 1);
			locatePartInfo.y = getDepthStartY(depthOfInterest);
			if (!CampaignMode.hasModifier(CampaignMode.Modifier.Key.FLOTSAM))
				locatePartInfo.y += UnityEngine.Random.Range(0, depths[depthOfInterest].size);
			if (partPlacementsCoincide(locatePartInfo, progressPartInfo)) {
				locatePartInfo.x += 1;
			}
			// Same leftward walk as in populateMap, stopping at an occupied cell, the progress
			// cell, or the player's column.
			if (CampaignMode.hasModifier(CampaignMode.Modifier.Key.CLOSE_PARTS)) {
				// find the closest unoccupied and unblocked location
				do {
					--locatePartInfo.x;
				} while (!partPlacementsCoincide(progressPartInfo, locatePartInfo) && getLocation(locatePartInfo.x, locatePartInfo.y) == null && currentLocation.x < locatePartInfo.x);
				++locatePartInfo.x;
			}
			// Left null so populateMap links the placement when it generates this cell.
			locatePartInfo.location = null;
			return true;
		}
		else {
			// When no depth yields candidates, the error is logged and the placement cleared.
			Debug.LogError("Can't find a level summary for part " + partOfInterest.name + " at depth " + depthOfInterest);
		}
		locatePartInfo = null;
		
		return originalLocatePartInfo != null;
	}

	/// <summary>
	/// False when either side is null.
	/// </summary>
	protected bool partPlacementsCoincide(PartPlacementInfo a, PartPlacementInfo b) {
		return a != null && b != null && a.x == b.x && a.y == b.y;
	}

	/// <summary>
	/// Day budget before pressure starts at a depth. With 3 unpressured days per part, 4 pressured
	/// days per depth and parts [2, 1], depth 0 gives 6 and depth 1 gives 6 + 4 + 3 = 13.
	/// </summary>
	protected int unpressuredDaysAtDepth(int depth) {
		int daysPassed = 0;
		
		daysPassed += mode.unpressuredDaysPerProgressPart * progressPartsPerDepth[0];

		for (int d = 1; d <= depth; ++d) {
			daysPassed += mode.pressuredDaysPerDepth;
			daysPassed += mode.unpressuredDaysPerProgressPart * progressPartsPerDepth[d];
		}

		return daysPassed;
	}

	/// <summary>
	/// Day count when pressure is at its full level. With the same numbers, depth 0 gives 10 and
	/// depth 1 gives 17, so the pressure window at depth 1 is days 13 to 17.
	/// </summary>
	protected int pressuredDaysAtDepth(int depth) {
		int daysPassed = 0;
		
		for (int d = 0; d <= depth; ++d) {
			daysPassed += mode.unpressuredDaysPerProgressPart * progressPartsPerDepth[d];
			daysPassed += mode.pressuredDaysPerDepth;
		}

		return daysPassed;
	}
	
	/// <summary>
	/// Returns a non-level prefab for the cell, or null to build a level. The checks run in order:
	/// time-pressure empties, FLOTSAM lanes, wormhole and empty overrides, early columns, the ship
	/// roll, then a weighted non-level pick.
	/// </summary>
	protected CampaignLocation pickLocationType(int depth, DepthInfo depthInfo, int x, int depthY) {
		if (timePressure && depth < (int)Difficulty.MAX) {
			int unpressuredDays = unpressuredDaysAtDepth(depth);
			if (days > unpressuredDays) {
				int pressuredDays = pressuredDaysAtDepth(depth);
				// The chance of an empty cell grows across the pressure window. With days 8,
				// unpressured 6 and pressured 10, the ratio is 2 / 4 = 0.5.
				float ratio = Mathf.Min((float)(days - unpressuredDays) / (pressuredDays - unpressuredDays), 1f);
				if (UnityEngine.Random.value < ratio) {
					//chance of an empty location if overdue
					return getLocationPrefab("EmptyLocation");
				}
			}
		}

		// With FLOTSAM, only a band's first row holds anything other than empty locations.
		if (depthY != 0 && CampaignMode.hasModifier(CampaignMode.Modifier.Key.FLOTSAM)) {
			//empty location on other lanes
			return getLocationPrefab("EmptyLocation");
		}

		if (CampaignMode.hasModifier(CampaignMode.Modifier.Key.WORMHOLE_OVERRIDE_CHANCE) && UnityEngine.Random.value < CampaignMode.getModifier(CampaignMode.Modifier.Key.WORMHOLE_OVERRIDE_CHANCE).value)
			return getLocationPrefab("WormholeLocation");

		if (CampaignMode.hasModifier(CampaignMode.Modifier.Key.EMPTY_LOCATION_OVERRIDE_CHANCE) && UnityEngine.Random.value < CampaignMode.getModifier(CampaignMode.Modifier.Key.EMPTY_LOCATION_OVERRIDE_CHANCE).value)
			return getLocationPrefab("EmptyLocation");

		// Columns 0 to 2 are always levels unless the mode allows early non-level locations.
		if (x < 3 && !CampaignMode.hasModifier(CampaignMode.Modifier.Key.ALLOW_EARLY_NON_LEVEL_LOCATIONS))
			return null;

		if (UnityEngine.Random.value <= (CampaignMode.hasModifier(CampaignMode.Modifier.Key.SHIP_LOCATION_CHANCE) ? CampaignMode.getModifier(CampaignMode.Modifier.Key.SHIP_LOCATION_CHANCE).value : depthInfo.shipLocationChance))
			return null;
		
		// The total weight is scaled by a roll and walked. For weights 2 and 1 and a roll of 0.8,
		// 2.4 passes the first (2.4 − 2 = 0.4) and picks the second. Zero-weight entries are never
		// picked.
		float totalNLWeight = 0f;
		foreach (DepthInfo.NonLevelSelectionWeight nlw in depthInfo.nonLevelSelectionWeights)
			totalNLWeight += nlw.getWeight();
		totalNLWeight *= UnityEngine.Random.value;
		DepthInfo.NonLevelSelectionWeight selection = null;
		foreach (DepthInfo.NonLevelSelectionWeight nlw in depthInfo.nonLevelSelectionWeights) {
			if (nlw.getWeight() > 0 && nlw.getWeight() >= totalNLWeight) {
				selection = nlw;
				break;
			}
			totalNLWeight -= nlw.getWeight();
		}

		if (selection != null && nonLevelLocationsBySelectionType.ContainsKey(selection.selectionType)) {
			var options = new List<CampaignLocation>(nonLevelLocationsBySelectionType[selection.selectionType]);

			//exclude options that aren't valid for the current depth
			options.RemoveAll(loc => !loc.depthOccurrance[depth] || !isDLCEnabled(loc.dlc));

			if (options.Count > 0)
				return options[UnityEngine.Random.Range(0, options.Count)];
		}

		return null;
	}

	/// <summary>
	/// Removes every summary sharing shipOrganization with a neighbour level. If that removes all
	/// of them, the full list is used. Zero-weight summaries are then dropped and one is picked by
	/// weight.
	/// </summary>
	private LevelSummary pickSummaryWeighted(List<LevelSummary> summaries, List<LevelSummary> exclusions, int depth) {
		List<LevelSummary> inclusions = new List<LevelSummary>(summaries);
		if (exclusions != null) {
			foreach (LevelSummary exclusion in exclusions) {
				int i = 0;
				while (i < inclusions.Count) {
					if (exclusion.levelInfoData.shipOrganization == inclusions[i].levelInfoData.shipOrganization) {
						inclusions.RemoveAt(i);
					} else {
						++i;
					}
				}
			}
			if (inclusions.Count == 0) {
				inclusions = summaries;
			}
		}

		inclusions.RemoveAll(x => LevelInfo.selectionWeight(x.levelInfoData, depth) == 0);
		
		float totalWeights = 0;
		foreach (LevelSummary summary in inclusions) {
			totalWeights += LevelInfo.selectionWeight(summary.levelInfoData, depth);
		}
		// For weights 1 and 3, a roll giving 2 passes the first (2 − 1 = 1) and stops at the last
		// index. The index bound makes the last entry the result when rounding leaves a remainder.
		float random = UnityEngine.Random.value * totalWeights;
		int index = 0;
		while (LevelInfo.selectionWeight(inclusions[index].levelInfoData, depth) < random && index < inclusions.Count - 1) {
			random -= LevelInfo.selectionWeight(inclusions[index].levelInfoData, depth);
			++index;
		}
		return inclusions[index];
	}

	private void addLevelGeneratorSpawnGroupsToLevelInstance(LevelInstance levelInstance) {
		// Generated from the level's own spawn groups for its depth.
		levelInstance.levelGeneratorSpawnGroupPopulations = LevelGenerator.generateSpawnGroupPopulations(levelInstance.getSummary().levelGeneratorSpawnGroups, false, levelInstance.depth);
	}

	/// <summary>
	/// Group size is min or max under the matching trait, otherwise a random value from min to max
	/// inclusive; each group is hidden with enemyHiddenChance unless REVEALED_ENEMY is present.
	/// </summary>
	private void addFixedEnemies(LevelInstance levelInstance, List<DepthInfo.EnemyGroup> enemyGroups) {
		for (int i = 0; i < enemyGroups.Count; i++) {
			DepthInfo.EnemyGroup enemyGroup = enemyGroups[i];
			levelInstance.addEnemyPopulation(
				enemyGroup.prefab,
				levelInstance.hasTraitTag(ShipTrait.Tag.MINIMAL_ENEMY_GROUP_SIZE) ? enemyGroup.min : (levelInstance.hasTraitTag(ShipTrait.Tag.MAXIMAL_ENEMY_GROUP_SIZE) ? enemyGroup.max : UnityEngine.Random.Range(enemyGroup.min, enemyGroup.max + 1)),
				levelInstance.hasTraitTag(ShipTrait.Tag.REVEALED_ENEMY) ? false : (UnityEngine.Random.value < enemyHiddenChance),
				enemyGroup.spawnPointCategory
			);
		}
	}

	private void addEnemiesToLevelInstance(LevelInstance levelInstance) {
		int depth = levelInstance.depth;
		DepthInfo depthInfo = depths[depth];

		// Trait tags can move enemy selection 1 or 2 depths deeper (capped at depth 4) or
		// shallower (floored at 0); when both are present they apply in that order.
		if (levelInstance.hasTraitTag(ShipTrait.Tag.ENEMY_DEPTH_REPLACEMENT)) {
			depth = Math.Min(depth + UnityEngine.Random.Range(1, 2 + 1), (int)Difficulty.MAX);
			depthInfo = instance.depths[depth];
		}
		if (levelInstance.hasTraitTag(ShipTrait.Tag.ENEMY_DEPTH_SHALLOW)) {
			depth = Math.Max(depth - UnityEngine.Random.Range(1, 2 + 1), (int)Difficulty.CAKEWALK);
			depthInfo = instance.depths[depth];
		}

		if (depthInfo.enemyGroups == null || depthInfo.enemyGroups.Count == 0) {
			return;
		}

		int numGroups = 0;

		// Any of the only-one-enemy-type traits forces exactly one group, skipping the count
		// weights.
		if (levelInstance.hasTraitTag(ShipTrait.Tag.GREMLINS_ONLY) || levelInstance.hasTraitTag(ShipTrait.Tag.BLASTERS_ONLY) || levelInstance.hasTraitTag(ShipTrait.Tag.BOMBSLUGS_ONLY)) {
			numGroups = 1;
		} else {
			float totalWeights = 0f;
			for (int i = 0; i < enemyGroupCountWeights.Count; i++) {
				totalWeights += enemyGroupCountWeights[i];
			}

			if (totalWeights > 0f) {
				for (float weightRand = UnityEngine.Random.value * totalWeights; numGroups < enemyGroupCountWeights.Count && weightRand >= enemyGroupCountWeights[numGroups]; weightRand -= enemyGroupCountWeights[numGroups], numGroups++)
				{}
			}
		}

		if (numGroups <= 0) {
			Debug.LogWarning("No enemy groups found in depth info");
			return;
		}
		
		List<DepthInfo.EnemyGroup> groups = new List<DepthInfo.EnemyGroup>();

		List<DepthInfo.EnemyGroup> availableEnemyGroups = new List<DepthInfo.EnemyGroup>(depthInfo.enemyGroups);

		//rejig things
		if (levelInstance.hasTraitTag(ShipTrait.Tag.SINGLE_ENEMY_GROUP)) {
			numGroups = 1;
		}
		// Filters compare prefab names, so renaming those prefabs changes which groups these
		// traits keep.
		if (levelInstance.hasTraitTag(ShipTrait.Tag.GREMLINS_ONLY)) {
			availableEnemyGroups.RemoveAll(x => x.prefab.name != "Gremlin");
		}
		if (levelInstance.hasTraitTag(ShipTrait.Tag.BLASTERS_ONLY)) {
			availableEnemyGroups.RemoveAll(x => x.prefab.name != "Alien");
		}
		if (levelInstance.hasTraitTag(ShipTrait.Tag.BOMBSLUGS_ONLY)) {
			availableEnemyGroups.RemoveAll(x => x.prefab.name != "BombSlug L1");
		}

		//filtering out groups based on chance value
		int groupIndex = 0;
		// The index advances only when a group is kept, since RemoveAt shifts the next group into
		// the same slot.
		while (groupIndex < availableEnemyGroups.Count) {
			if (UnityEngine.Random.value > availableEnemyGroups[groupIndex].chance) {
				availableEnemyGroups.RemoveAt(groupIndex);
			} else {
				groupIndex++; 
			}			
		}

		//picking groups from filtered list
		for (int i = 0; i < numGroups && availableEnemyGroups.Count > 0; ++i) {
			int randomIndex = UnityEngine.Random.Range(0, availableEnemyGroups.Count);
			groups.Add(availableEnemyGroups[randomIndex]);
			availableEnemyGroups.RemoveAt(randomIndex);
		}

		int numSpawnGroups;
		if (levelInstance.hasTraitTag(ShipTrait.Tag.SINGLE_ENEMY_GROUP)) {
			numSpawnGroups = 1;
		} else {
			LevelSummary summary = levelInstance.getSummary();
			// Budget for spawn groups, drawn from the level's min to max inclusive;
			// SINGLE_ENEMY_GROUP fixes it at 1.
			numSpawnGroups = UnityEngine.Random.Range(summary.levelInfoData.minEnemyGroups, summary.levelInfoData.maxEnemyGroups + 1);
		}
		// Filtering can leave no groups even when numGroups was positive; then the level gets no
		// random populations.
		if (groups.Count == 0)
			return;
		// The spawn-group budget g is consumed by each group's destinationGroupWeight, not by one
		// per pass. The first passes use each picked group once, and later passes repeat
		// random picked groups.
		for (int g = 0, i = 0; g < numSpawnGroups; ++i) {
			DepthInfo.EnemyGroup group;
			if (i < groups.Count) {
				group = groups[i];
			} else {
				group = groups[UnityEngine.Random.Range(0, groups.Count)];
			}

			// SPAWNER_SHIP levels add each group with size 0.
			levelInstance.addEnemyPopulation(
				group.prefab,
				levelInstance.hasTraitTag(ShipTrait.Tag.SPAWNER_SHIP) ? 0 : (levelInstance.hasTraitTag(ShipTrait.Tag.MINIMAL_ENEMY_GROUP_SIZE) ? group.min : (levelInstance.hasTraitTag(ShipTrait.Tag.MAXIMAL_ENEMY_GROUP_SIZE) ? group.max : UnityEngine.Random.Range(group.min, group.max + 1))),
				levelInstance.hasTraitTag(ShipTrait.Tag.REVEALED_ENEMY) ? false : (UnityEngine.Random.value < enemyHiddenChance),
				group.spawnPointCategory
			);
			// For example, a budget of 3 with picked groups weighing 2 and 1 gives exactly two
			// passes.
			g += group.destinationGroupWeight;
		}
	}
	
	/// <summary>
	/// Spawners are placed only if some population's NPC is in the spawner pool (or the level has
	/// SPAWNER_SHIP). MIN_NPC_SPAWNERS lifts the minimum, clamped to the maximum: min 1, max 3 and
	/// modifier 5 give 3. SPAWNER_SHIP uses five times maxSpawners.
	/// </summary>
	public void addSpawnersToLevelInstance(DepthInfo depthInfo, LevelInstance levelInstance) {
		if (depthInfo.spawnerPrefab == null || levelInstance.hasTraitTag(ShipTrait.Tag.NO_ENEMY_RESPAWN)) {
			levelInstance.spawnerCount = 0;
			return;
		}

		bool hasIncludeInSpawnerPoolGroup = false;
		List<LevelInstance.Population> pops = levelInstance.getEnemyPopulation();
		foreach (LevelInstance.Population pop in pops) {
			GameObject prefab = pop.getPrefab();
			if (prefab != null) { 
				NPCController npcController = prefab.GetComponent<NPCController>();
				if (npcController != null) { 
					if(npcController.includeInSpawnerPool || levelInstance.hasTraitTag(ShipTrait.Tag.SPAWNER_SHIP)) {
						hasIncludeInSpawnerPoolGroup = true;
						break;
					}
				}				
			}
		}

		LevelSummary summary = levelInstance.getSummary();
		if (hasIncludeInSpawnerPoolGroup) {
			levelInstance.spawnerPrefab = depthInfo.spawnerPrefab.name;
			int minCount = summary.levelInfoData.minSpawners;
			int maxCount = summary.levelInfoData.maxSpawners;
			if (CampaignMode.hasModifier(CampaignMode.Modifier.Key.MIN_NPC_SPAWNERS)) {
				minCount = Mathf.Max(Mathf.Min(Mathf.FloorToInt(CampaignMode.getModifier(CampaignMode.Modifier.Key.MIN_NPC_SPAWNERS).value), maxCount), minCount);
			}
			levelInstance.spawnerCount = levelInstance.hasTraitTag(ShipTrait.Tag.SPAWNER_SHIP)
				? summary.levelInfoData.maxSpawners * 5
				: UnityEngine.Random.Range(minCount, maxCount + 1);
		} else {
			levelInstance.spawnerCount = 0;
		}
	}

	/// <summary>
	/// One roll decides whether bots and cameras appear. The turret maximum is maxTurrets times the
	/// depth multiplier, rounded, but not below minTurrets.
	/// </summary>
	public void addSecurityToLevelInstance(DepthInfo depthInfo, LevelInstance levelInstance) {
		LevelSummary summary = levelInstance.getSummary();

		bool hasCameraAndBotGroup = UnityEngine.Random.value <= depthInfo.cameraAndBotChance;

		if (depthInfo.turretPrefab == null) {
			levelInstance.turretCount = 0;
		} else {
			levelInstance.turretPrefab = depthInfo.turretPrefab.name;
			int minCount = summary.levelInfoData.minTurrets;
			int maxCount = Mathf.Max(Mathf.RoundToInt(summary.levelInfoData.maxTurrets * depthInfo.turretCountMultiplier), summary.levelInfoData.minTurrets);
			if (depthInfo.cameraAndBotChance < 1f && hasCameraAndBotGroup) {
				minCount = Mathf.FloorToInt(minCount * 0.5f);
				maxCount = Mathf.FloorToInt(maxCount * 0.5f);
			}
			// FORCED_TURRETS asks for 999 turrets and SECURITY_ALERT for twice the maximum.
			// SECURITY_DOWN makes turrets inactive and takes precedence over alert.
			levelInstance.turretCount = levelInstance.traitTags.Contains(ShipTrait.Tag.FORCED_TURRETS)
				? 999
				: (levelInstance.hasTraitTag(ShipTrait.Tag.SECURITY_ALERT) 
					? 2 * maxCount 
					: UnityEngine.Random.Range(summary.levelInfoData.minTurrets, maxCount + 1));
			levelInstance.activeTurretChance = levelInstance.hasTraitTag(ShipTrait.Tag.SECURITY_DOWN) 
				? 0
				: (levelInstance.hasTraitTag(ShipTrait.Tag.SECURITY_ALERT) || levelInstance.hasTraitTag(ShipTrait.Tag.FORCED_TURRETS)
					? 1
					: depthInfo.turretActiveChance);
		}

		// Bots are counted first because cameras are placed only when at least one bot exists.
		// Bots start with active chance 0.
		if (hasCameraAndBotGroup) {
			if (depthInfo.securityBotPrefab == null) {
				levelInstance.securityBotCount = 0;
			} else {
				levelInstance.securityBotPrefab = depthInfo.securityBotPrefab.name;
				int maxCount = Mathf.Max(Mathf.RoundToInt(summary.levelInfoData.maxSecurityBots * depthInfo.securityBotCountMultiplier), summary.levelInfoData.minSecurityBots);
				levelInstance.securityBotCount = levelInstance.hasTraitTag(ShipTrait.Tag.SECURITY_ALERT)
					? 2 * maxCount
					: UnityEngine.Random.Range(summary.levelInfoData.minSecurityBots, maxCount + 1);
				levelInstance.activeSecurityBotChance = 0f;
			}

			if (depthInfo.cameraPrefab == null || levelInstance.securityBotCount < 1) {
				levelInstance.cameraCount = 0;
			} else {
				levelInstance.cameraPrefab = depthInfo.cameraPrefab.name;
				int maxCount = Mathf.Max(Mathf.RoundToInt(summary.levelInfoData.maxCameras * depthInfo.cameraCountMultiplier), summary.levelInfoData.minCameras);
				levelInstance.cameraCount = levelInstance.hasTraitTag(ShipTrait.Tag.SECURITY_ALERT)
					? 2 * maxCount
					: UnityEngine.Random.Range(summary.levelInfoData.minCameras, maxCount + 1);
				levelInstance.activeCameraChance = levelInstance.hasTraitTag(ShipTrait.Tag.SECURITY_DOWN)
					? 0
					: 1;
			}
		} else {
			levelInstance.securityBotCount = 0;
			levelInstance.cameraCount = 0;
		}
	}

	/// <summary>
	/// Each hazard prefab name is copied when set. The count is 0 for SAFE, 6 × maxRadiation for
	/// IRRADIATED or FLAMMABLE, 8 × maxRadiation for the other hazard traits, and otherwise random
	/// in the level's range.
	/// </summary>
	public void addHazardsToLevelInstance(DepthInfo depthInfo, LevelInstance levelInstance) {
		LevelSummary summary = levelInstance.getSummary();

		levelInstance.radiationPrefab = depthInfo.radiationPrefab != null ? depthInfo.radiationPrefab.name : null;
		levelInstance.smallRadiationPrefab = depthInfo.smallRadiationPrefab != null ? depthInfo.smallRadiationPrefab.name : null;
		levelInstance.floorRadiationPrefab = depthInfo.floorRadiationPrefab != null ? depthInfo.floorRadiationPrefab.name : null;
		levelInstance.smokePrefab = depthInfo.smokePrefab != null ? depthInfo.smokePrefab.name : null;
		levelInstance.oilPrefab = depthInfo.oilPrefab != null ? depthInfo.oilPrefab.name : null;
		levelInstance.toxicPrefab = depthInfo.toxicPrefab != null ? depthInfo.toxicPrefab.name : null;
		levelInstance.firePrefab = depthInfo.firePrefab != null ? depthInfo.firePrefab.name : null;
		levelInstance.electricalPrefab = depthInfo.electricalPrefab != null ? depthInfo.electricalPrefab.name : null;

		if (levelInstance.hasTraitTag(ShipTrait.Tag.SAFE)) {
			levelInstance.hazardCount = 0;
		} else if (levelInstance.hasTraitTag(ShipTrait.Tag.IRRADIATED) || levelInstance.hasTraitTag(ShipTrait.Tag.FLAMMABLE)) {
			levelInstance.hazardCount = summary.levelInfoData.maxRadiation * 6;
		} else if (levelInstance.hasTraitTag(ShipTrait.Tag.HAZARDOUS) || levelInstance.hasTraitTag(ShipTrait.Tag.SMOKY) || levelInstance.hasTraitTag(ShipTrait.Tag.ELECTRIFIED) || levelInstance.hasTraitTag(ShipTrait.Tag.DIRTY) || levelInstance.hasTraitTag(ShipTrait.Tag.SLIPPERY)) {
			levelInstance.hazardCount = summary.levelInfoData.maxRadiation * 8;
		} else {
			levelInstance.hazardCount = UnityEngine.Random.Range(summary.levelInfoData.minRadiation, summary.levelInfoData.maxRadiation + 1);
		}
	}

	/// <summary>
	/// Collects every location for which sourceLocation.isBehind returns true.
	/// </summary>
	public List<CampaignLocation> getLocationsInFrontOf(CampaignLocation sourceLocation) {
		List<CampaignLocation> inFront = new List<CampaignLocation>();

		foreach (int key in map.Keys) {
			if (map.ContainsKey(key)) {
				CampaignLocation location = map[key];
				if (location != null) {
					if (sourceLocation.isBehind(location)) {
						inFront.Add(location);
					}
				}
			}
		}

		return inFront;
	}

	/// <summary>
	/// Resets both distances to −1 (unreachable), then spreads from the current location. With no
	/// current location everything stays −1.
	/// </summary>
	public void refreshLocationDistances() {
		foreach (int key in map.Keys) {
			if (map.ContainsKey(key)) {
				CampaignLocation location = map[key];
				if (location != null) {
					location.distanceFromPlayer = -1;
					location.bidirectionalDistanceFromPlayer = -1;
				}
			}
		}
		if (currentLocation != null) {
			propagateLocatonDistance(currentLocation, 0);
			propagateBidirectionalLocatonDistance(currentLocation, 0);
		}
	}

	/// <summary>
	/// Depth-first relaxation: a node is revisited only when a shorter path reaches it, which also
	/// stops cycles. NAVIGATOR characters also follow secret roads.
	/// </summary>
	private void propagateLocatonDistance(CampaignLocation location, int distance) {
		if (location.distanceFromPlayer >= 0 && distance >= location.distanceFromPlayer)
			return;
		location.distanceFromPlayer = distance;
		List<CampaignLocation> outRoads = PlayerPersistence.hasTrait(CharacterTrait.Tag.NAVIGATOR) ? location.allOutRoads : location.outRoads;
		for (int i = 0; i < outRoads.Count; ++i) {
			CampaignLocation subLocation = outRoads[i];
			if (subLocation != null) {
				propagateLocatonDistance(subLocation, distance + 1);
			}
		}
	}
	/// <summary>
	/// Like the one-way walk, but it also follows in-roads, so it measures distance ignoring road
	/// direction.
	/// </summary>
	private void propagateBidirectionalLocatonDistance(CampaignLocation location, int distance) {
		if (location.bidirectionalDistanceFromPlayer >= 0 && distance >= location.bidirectionalDistanceFromPlayer)
			return;
		location.bidirectionalDistanceFromPlayer = distance;
		List<CampaignLocation> outRoads = PlayerPersistence.hasTrait(CharacterTrait.Tag.NAVIGATOR) ? location.allOutRoads : location.outRoads;
		for (int i = 0; i < outRoads.Count; ++i) {
			CampaignLocation subLocation = outRoads[i];
			if (subLocation != null) {
				propagateBidirectionalLocatonDistance(subLocation, distance + 1);
			}
		}
		List<CampaignLocation> inRoads = PlayerPersistence.hasTrait(CharacterTrait.Tag.NAVIGATOR) ? location.allInRoads : location.inRoads;
		for (int i = 0; i < inRoads.Count; ++i) {
			CampaignLocation subLocation = inRoads[i];
			if (subLocation != null) {
				propagateBidirectionalLocatonDistance(subLocation, distance + 1);
			}
		}
	}

	/// <summary>
	/// One column behind the location, not below 0.
	/// </summary>
	public int getMapViewX(CampaignLocation location = null) {
		if (location == null) location = currentLocation;
		return Math.Max(location.x - 1, 0);
	}

	/// <summary>
	/// Clamps y to the total row count minus 3, then subtracts 3 to center the location. y = 2
	/// gives −1; populateMap never visits negative rows.
	/// </summary>
	public int getMapViewY(CampaignLocation location = null) {
		if (location == null) location = currentLocation;
		int totalDepthsSize = 0;
		for (int depth = 0; depth < depths.Count; ++depth) {
			totalDepthsSize += depths[depth].size;
		}
		totalDepthsSize -= MAP_VIEW_HEIGHT / 2;
		return Mathf.Min(location.y, totalDepthsSize) - MAP_VIEW_HEIGHT / 2; // Shift y-values so they are displayed closer to the center of the map
	}

	/// <summary>
	/// Sum of the sizes of the bands above. With sizes [3, 4, 5], depth 2 starts at row 7.
	/// </summary>
	public int getDepthStartY(int depth) {
		int y = 0;
		for (int i = 0; i < depth; ++i) {
			y += depths[i].size;
		}
		return y;
	}

	/// <summary>
	/// Subtracts band sizes until y fits. With sizes [3, 4, 5], row 8 becomes 5 then 1 and gives
	/// depth 2; rows past the end also land in the last band.
	/// </summary>
	public int getDepth(int cellY) {
		int depth = 0;
		for (; depth < depths.Count-1 && cellY >= depths[depth].size; cellY -= depths[depth].size, ++depth)
		{}
		return depth;
	}

	public int getLocationIndex(int x, int y) {
		return x + y * MAP_INDEX_STRIDE;
	}

	/// <summary>
	/// Negative rows and empty cells both return null.
	/// </summary>
	public CampaignLocation getLocation(int x, int y) {
		if (y < 0) {
			return null;
		}

		int index = getLocationIndex(x, y);
		if (!map.ContainsKey(index)) {
			return null;
		}
		return map[index];
	}

	/// <summary>
	/// Puts replacement into original's cell, giving it the same road lists, distances and layout,
	/// and marks it EMPTY. It then repoints neighbours' lists, entities, the current and selected
	/// locations and any placement on that cell, and destroys original last.
	/// </summary>
	public void replaceLocation(CampaignLocation original, CampaignLocation replacement) {
		replacement.type = CampaignLocation.LocationType.EMPTY;
		replacement.x = original.x;
		replacement.y = original.y;
		replacement.subX = original.subX;
		replacement.subY = original.subY;
		map[getLocationIndex(original.x, original.y)] = replacement;
		// These assignments share the same list objects with original, so both see any later
		// change to them.
		replacement.inRoads = original.inRoads;
		replacement.outRoads = original.outRoads;
		replacement.secretInRoads = original.secretInRoads;
		replacement.secretOutRoads = original.secretOutRoads;
		replacement.allInRoads = original.allInRoads;
		replacement.allOutRoads = original.allOutRoads;
		replacement.distanceFromPlayer = original.distanceFromPlayer;
		replacement.bidirectionalDistanceFromPlayer = original.bidirectionalDistanceFromPlayer;
		replacement.depth = original.depth;
		replacement.displayAngleAlpha = original.displayAngleAlpha;
		replacement.flagForAttention = false;
		replacement.gameObject.hideFlags = HideFlags.DontSave;
		DontDestroyOnLoad(replacement.gameObject);

		//inroads to this new location don't know about their new outroad
		foreach (CampaignLocation inRoader in replacement.inRoads) {
			for (int i = 0; i < inRoader.outRoads.Count; ++i) {
				if (inRoader.outRoads[i] == original) {
					inRoader.outRoads[i] = replacement;
				}
			}
			for (int i = 0; i < inRoader.secretOutRoads.Count; ++i) {
				if (inRoader.secretOutRoads[i] == original) {
					inRoader.secretOutRoads[i] = replacement;
				}
			}
			for (int i = 0; i < inRoader.allOutRoads.Count; ++i) {
				if (inRoader.allOutRoads[i] == original) {
					inRoader.allOutRoads[i] = replacement;
				}
			}
		}
		foreach (CampaignLocation inRoader in replacement.secretInRoads) {
			for (int i = 0; i < inRoader.outRoads.Count; ++i) {
				if (inRoader.outRoads[i] == original) {
					inRoader.outRoads[i] = replacement;
				}
			}
			for (int i = 0; i < inRoader.secretOutRoads.Count; ++i) {
				if (inRoader.secretOutRoads[i] == original) {
					inRoader.secretOutRoads[i] = replacement;
				}
			}
			for (int i = 0; i < inRoader.allOutRoads.Count; ++i) {
				if (inRoader.allOutRoads[i] == original) {
					inRoader.allOutRoads[i] = replacement;
				}
			}
		}
		foreach (CampaignLocation inRoader in replacement.allInRoads) {
			for (int i = 0; i < inRoader.outRoads.Count; ++i) {
				if (inRoader.outRoads[i] == original) {
					inRoader.outRoads[i] = replacement;
				}
			}
			for (int i = 0; i < inRoader.secretOutRoads.Count; ++i) {
				if (inRoader.secretOutRoads[i] == original) {
					inRoader.secretOutRoads[i] = replacement;
				}
			}
			for (int i = 0; i < inRoader.allOutRoads.Count; ++i) {
				if (inRoader.allOutRoads[i] == original) {
					inRoader.allOutRoads[i] = replacement;
				}
			}
		}

		//outroads to this new location don't know about their new inroad
		foreach (CampaignLocation outRoader in replacement.outRoads) {
			for (int i = 0; i < outRoader.inRoads.Count; ++i) {
				if (outRoader.inRoads[i] == original) {
					outRoader.inRoads[i] = replacement;
				}
			}
			for (int i = 0; i < outRoader.secretInRoads.Count; ++i) {
				if (outRoader.secretInRoads[i] == original) {
					outRoader.secretInRoads[i] = replacement;
				}
			}
			for (int i = 0; i < outRoader.allInRoads.Count; ++i) {
				if (outRoader.allInRoads[i] == original) {
					outRoader.allInRoads[i] = replacement;
				}
			}
		}
		foreach (CampaignLocation outRoader in replacement.secretOutRoads) {
			for (int i = 0; i < outRoader.inRoads.Count; ++i) {
				if (outRoader.inRoads[i] == original) {
					outRoader.inRoads[i] = replacement;
				}
			}
			for (int i = 0; i < outRoader.secretInRoads.Count; ++i) {
				if (outRoader.secretInRoads[i] == original) {
					outRoader.secretInRoads[i] = replacement;
				}
			}
			for (int i = 0; i < outRoader.allInRoads.Count; ++i) {
				if (outRoader.allInRoads[i] == original) {
					outRoader.allInRoads[i] = replacement;
				}
			}
		}
		foreach (CampaignLocation outRoader in replacement.allOutRoads) {
			for (int i = 0; i < outRoader.inRoads.Count; ++i) {
				if (outRoader.inRoads[i] == original) {
					outRoader.inRoads[i] = replacement;
				}
			}
			for (int i = 0; i < outRoader.secretInRoads.Count; ++i) {
				if (outRoader.secretInRoads[i] == original) {
					outRoader.secretInRoads[i] = replacement;
				}
			}
			for (int i = 0; i < outRoader.allInRoads.Count; ++i) {
				if (outRoader.allInRoads[i] == original) {
					outRoader.allInRoads[i] = replacement;
				}
			}
		}

		//move over any targets
		foreach (StarMapEntity entity in currentStarMapEntities) {
			if (entity.getLocation() == original) {
				entity.setLocation(replacement);
			}
			if (entity is ShipStarMapEntity && (entity as ShipStarMapEntity).lastLocation == original) {
				(entity as ShipStarMapEntity).lastLocation = replacement;
			}
		}
		
		if (currentLocation == original) {
			currentLocation = replacement;
		}

		if (StarMap.getInstance() != null && StarMap.getInstance().getSelectedLocation() == original) {
			StarMap.getInstance().setSelectedLocation(replacement);
		}

		// A locate placement on this cell is dropped and recomputed. A progress placement is
		// dropped and populateMap regenerates the map, which can add locations.
		if (locatePartInfo != null && locatePartInfo.x == original.x && locatePartInfo.y == original.y) {
			locatePartInfo = null;
			refreshLocatePartInfo();
		}
		if (progressPartInfo != null && progressPartInfo.x == original.x && progressPartInfo.y == original.y) {
			progressPartInfo = null;
			populateMap();
		}

		if (original != null && original.gameObject != null)
			Destroy(original.gameObject);
	}

	/// <summary>
	/// Always stores the location. With addRoadsAndEntities it also sets depth, links roads to each
	/// adjacent cell, and adds the level's fixed entity and at most one random entity.
	/// </summary>
	public void addLocation(int x, int y, CampaignLocation location, bool addRoadsAndEntities = true) {
		location.x = x;
		location.y = y;
		map[getLocationIndex(x, y)] = location;

		if (addRoadsAndEntities) {
			int depth = getDepth(location.y);
			location.depth = depth;

			for (int offsetX = -1; offsetX <= 1; ++offsetX) {
				for (int offsetY = -1; offsetY <= 1; ++offsetY) {
					if (offsetX == 0 && offsetY == 0) continue;
					// Uses six neighbours out of eight: diagonals below are skipped in even
					// columns and diagonals above in odd columns.
					if (offsetX != 0 && offsetY == (x % 2 == 0 ? -1 : 1)) continue;
					CampaignLocation maybeNeighbour = getLocation(x + offsetX, y + offsetY);
					if (maybeNeighbour == null) continue;

					CampaignLocation backLocation, frontLocation;
					// The road runs from location to maybeNeighbour when
					// location.isBehind(maybeNeighbour), otherwise the other way. frontLocation is
					// the road's source and backLocation its target.
					if (location.isBehind(maybeNeighbour)) {
						frontLocation = location;
						backLocation = maybeNeighbour;
					}
					else {
						frontLocation = maybeNeighbour;
						backLocation = location;
					}

					bool inRoadCap = false;
					// inRoadCap is set when an in-road of the source has exactly one out-road and
					// is itself either a road start (no in-roads) or fed by a node with exactly
					// one out-road; the layout check below is then skipped.
					foreach (CampaignLocation backInRoar in frontLocation.inRoads) {
						if (backInRoar.outRoads.Count == 1) {
							//line
							foreach (CampaignLocation backInInRoar in backInRoar.inRoads) {
								if (backInInRoar.outRoads.Count == 1) {
									inRoadCap = true;
								}
							}
							if (backInRoar.inRoads.Count == 0) {
								//source of road
								inRoadCap = true;
							}
						}
						if (inRoadCap) {
							break;
						}
					}
					int backDepth = getDepth(maybeNeighbour.y);
					bool secret = false;
					if (!inRoadCap && depth == backDepth) {
						if (!(frontLocation is StartCampaignLocation && frontLocation.depth == 0)) {
							// Flags the link when the sub-position difference has the opposite
							// sign to the grid offset. For offsetX = 1 with location.subX 0 and
							// neighbour subX 2, (0 − 2) · 1 = −2. Flagged links are dropped or,
							// for navigators, made secret.
							if (offsetX != 0 && offsetY != 0 && (location.subX - maybeNeighbour.subX) * offsetX < 0 || offsetX == 0 && (location.subY - maybeNeighbour.subY) * offsetY < 0) {
								//these locations arrive backwards, likely caused by staggered even/odd positioning
								if (PlayerPersistence.hasTrait(CharacterTrait.Tag.NAVIGATOR) && UnityEngine.Random.value < navigatorChance) {
									secret = true;
								} else {
									//don't go back on yourself
									continue;
								}
							}
						}
					}
					// Links across depth bands are only vertical.
					if (depth != backDepth && offsetX != 0)
						continue;

					if (depth != backDepth && CampaignMode.hasModifier(CampaignMode.Modifier.Key.DEPTH_CROSSING_CULL_CHANCE) && UnityEngine.Random.value < CampaignMode.getModifier(CampaignMode.Modifier.Key.DEPTH_CROSSING_CULL_CHANCE).value) {
						continue;
					}

					// While tutorials remain, the depth-0 start location links only to tutorial
					// levels.
					if (maybeNeighbour is StartCampaignLocation && maybeNeighbour.depth == 0 && hasIncompleteTutorialLocations()) {
						LevelInstance level = location.getLevelInstance();
						if (level == null || !level.isTutorial()) {
							continue;
						}
					}

					// Every link goes into the all* lists; secret links also go into the secret
					// lists and never into the plain ones.
					frontLocation.allOutRoads.Add(backLocation);
					backLocation.allInRoads.Add(frontLocation);
					if (secret) {
						frontLocation.secretOutRoads.Add(backLocation);
						backLocation.secretInRoads.Add(frontLocation);
					} else {
						frontLocation.outRoads.Add(backLocation);
						backLocation.inRoads.Add(frontLocation);
					}
				}
			}

			if (location is LevelCampaignLocation) {
				LevelSummary levelSummary = (location as LevelCampaignLocation).getLevelInstance().getSummary();
				StarMapEntity fixedEntity = levelSummary.levelInfoData.fixedEntity;
				if (fixedEntity != null) {
					StarMapEntity entity = addStarMapEntity(fixedEntity, location);
					// Fixed entities of this type get moveChance −1.
					if (entity is TydyStarMapEntity)
						(entity as TydyStarMapEntity).moveChance = -1f;
				}
			}

			List<DepthInfo.StarMapEntitySpawn> spawns = new List<DepthInfo.StarMapEntitySpawn>(depths[depth].starMapEntities);
			// Drops spawns that are too close to the start column, not allowed at this location,
			// or tied to a disabled DLC.
			spawns.RemoveAll(spawnInfo => x < spawnInfo.minHorizontalDistance || !spawnInfo.prefab.canSpawnAt(location) || !isDLCEnabled(spawnInfo.dlc));

			float totalChance = 0f;
			foreach (DepthInfo.StarMapEntitySpawn entitySpawnInfo in spawns) {
				totalChance += entitySpawnInfo.getChance();
			}
			// The roll is not scaled by the total. With chances 0.2 and 0.3, a roll of 0.4 picks
			// the second and a roll of 0.7 spawns nothing.
			float totalRand = UnityEngine.Random.value;
			foreach (DepthInfo.StarMapEntitySpawn entitySpawnInfo in spawns) {
				if (totalRand <= entitySpawnInfo.getChance()) {
					addStarMapEntity(entitySpawnInfo.prefab, location);
					break;
				}
				else {
					totalRand -= entitySpawnInfo.getChance();
				}
			}
		}
	}

	public StarMapEntity addStarMapEntity(StarMapEntity prefab, CampaignLocation location) {
		// Entities are parented to the campaign object and hidden from saving, so they persist
		// with it across scenes.
		StarMapEntity entity = Instantiate<StarMapEntity>(prefab, this.transform);
		entity.name = prefab.name;
		entity.hideFlags = HideFlags.HideAndDontSave;
		currentStarMapEntities.Add(entity);
		entity.setLocation(location);
		return entity;
	}

	/// <summary>
	/// Starts a new game: settings are applied (difficulty through its setter, with minDifficulty
	/// reset afterwards), upgrades are initialised, and the game is saved before the intro or the
	/// flow scene loads.
	/// </summary>
	public void onDifficulty(Difficulty difficulty, bool ironman = false, WeaponRestriction weaponRestriction = WeaponRestriction.NONE, bool showTutorial = true, bool enableTydy = false, bool timePressure = false) {
		this.difficulty = difficulty;
		this.minDifficulty = difficulty;
		this.ironman = ironman;
		this.weaponRestriction = weaponRestriction;
		this.enableTydy = enableTydy;
		this.timePressure = timePressure;
		getUpgrades().init();

		// Tutorials are skipped once the campaign has been completed or when a challenge mode is
		// active.
		if (completions > 0 || !mode.isDefault()) {
			foreach (TutorialLocation tutorial in tutorialLocations) {
				tutorial.completed = true;
			}
		}
		onSessionStart("newgame");
		Campaign.instance.Save();
		if (showTutorial) {
			loadColdOpen();
		} else {
			respawning = true;
			loadFlowSequence();
		}
	}

	/// <summary>
	/// The cold open counts as a mission, so inMission is set before loading it.
	/// </summary>
	public void loadColdOpen() {
		inMission = true;

		loadMissionScene("ColdOpen_Ship", LoadScreen.POST_LOAD_BEHAVIOUR.MISSION_INTRO_PAUSE);
	}

	/// <summary>
	/// The save arrives through a callback; without a PlatformManager nothing happens.
	/// </summary>
	public void onContinueGame() {
		if (PlatformManager.Instance != null) {
			PlatformManager.Instance.LoadData("VB", onSaveDataLoaded);
		}
	}

	protected void onSaveDataLoaded(byte[] a_data) {
		SaveData saveData = SaveData.Load(new System.IO.MemoryStream(a_data));
		LoadInternal(saveData);
		doResume();
	}

	/// <summary>
	/// With no respawns yet, the game returns to the cold open. A safe save continues; an unsafe
	/// one sends an ironman player to the main menu (which deletes the save), and otherwise clears
	/// the map and the items gathered during the mission.
	/// </summary>
	private void doResume() {
		onSessionStart("resume");
		if (respawns == 0) {
			loadColdOpen();
			return;
		}
		inMission = false;

		if (isSafe) {
			respawning = false;
		}
		else {
			if (ironman) {
				loadMainMenu();
				return;
			}
			else {
				respawning = true;
				clearMap();
				getInventory().missionInventory = new List<FL_UnitType>(); //lose progress
			}
		}
		loadFlowSequence();
	}
	
	public void onSessionStart(string type) {
		if (Analytics.enabled) {
			Analytics.postEvent("session", new string[] {
				"player","type"
			}, new string[] {
				Analytics.playerGUID, type
			});
		}
	}

	/// <summary>
	/// Loads a fixed save from StreamingAssets, then enters the flow scene as a respawn; the
	/// following loaders differ only in the file, and demoLoad also swaps the GUID.
	/// </summary>
	public void onLoad1() {
		LoadFromStreamingAssets("DevSaves/Depth2.xml");
		respawning = true;
		loadFlowSequence();
	}

	public void onLoad2() {
		LoadFromStreamingAssets("DevSaves/Depth3.xml");
		respawning = true;
		loadFlowSequence();
	}

	public void onLoad3() {
		LoadFromStreamingAssets("DevSaves/Depth4.xml");
		respawning = true;
		loadFlowSequence();
	}

	public void onLoad4() {
		LoadFromStreamingAssets("DevSaves/Depth5.xml");
		respawning = true;
		loadFlowSequence();
	}

	public void devLoad(string saveFileName) {
		LoadFromStreamingAssets("DevSaves/" + saveFileName + ".xml");
		respawning = true;
		loadFlowSequence();
	}

	public void demoLoad() {
		LoadFromStreamingAssets("DevSaves/Demo.xml");
		respawning = true;
		guid = Analytics.makeDemoGUID(guid);
		loadFlowSequence();
	}

	/// <summary>
	/// Destroys this campaign (its OnDestroy clears the map) and marks the player for replacement.
	/// With clearSave it deletes the platform save and blocks further saves before loading the
	/// start menu.
	/// </summary>
	public void loadMainMenu(bool clearSave = true) {
		endInputMonitoringFrame(missionLoadStart);

		WiseGlobal.instance.GetComponent<WiseMusic>().CheckMusic();
		
		GameObject.Destroy(gameObject);
		PlayerPersistence.instance.replace = true;
		LoadScreen.instance.clearShownHints();
		if (clearSave) {
			noSaves = true;

			if (PlatformManager.Instance != null) {
				PlatformManager.Instance.DeleteData("VB");
			}
		}
		LoadScreen.instance.loadScene("startmenuV2", LoadScreen.POST_LOAD_BEHAVIOUR.NONE, UnityEngine.SceneManagement.LoadSceneMode.Single, null, false, "Loading");
	}

	/// <summary>
	/// Entering the flow scene is the safe state that doResume checks.
	/// </summary>
	public void loadFlowSequence(string title = "Loading") {
		inMission = false;
		isSafe = true;
		
		WiseGlobal.instance.GetComponent<WiseMusic>().CheckMusic();

		LoadScreen.instance.loadScene("campaignflow", LoadScreen.POST_LOAD_BEHAVIOUR.NONE, UnityEngine.SceneManagement.LoadSceneMode.Single, null, true, title);
	}

	/// <summary>
	/// One food per unit of distance.
	/// </summary>
	public static int getFoodConsumption(int distance) {
		return distance;
	}

	#region Hacking and contraband
	public float[] normalHackWeightByDepth;
	public float[] hardHackWeightByDepth;
	
	/// <summary>
	/// Container, closet and terminal hack panels get their weight from the per-depth arrays for
	/// their difficulty; any other prefab keeps its own weight.
	/// </summary>
	public float modifyInstantiateRandomWeight(InstantiateRandomPrefab.PrefabOption prefabOption) {
		if (prefabOption.prefab != null) {
			HackPanel panel = prefabOption.prefab.GetComponent<HackPanel>();
			if (panel != null) {
				if (panel.hackClass == HackPanel.HackClass.CONTAINER || panel.hackClass == HackPanel.HackClass.CLOSET || panel.hackClass == HackPanel.HackClass.TERMINAL) {
					if (panel.hackDifficulty == HackPanel.HackDifficulty.NORMAL) {
						return normalHackWeightByDepth[getCurrentDepth()];
					} else if (panel.hackDifficulty == HackPanel.HackDifficulty.HARD) {
						return hardHackWeightByDepth[getCurrentDepth()];
					}
				}
			}
		}
		return prefabOption.weight;
	}

	[Serializable]
	public class PirateLoot {
		public FL_UnitType type;
		public int count;
		public bool scaleByDepth;
	}

	public PirateLoot[] pirateLoot;
	#endregion

	#region Cutscene Endings
	[Serializable]
	public class Cutscene {
		public string name;
		public bool deliverCarePackage = false;
		public bool endGame = false;
		public string[] scenes;
	}
	public List<Cutscene> cutscenes;
	#endregion

	#region Star Map Events
	[HeaderAttribute("Star Map Events")]
	public StarMapInterruptionDisplayConfig starveDisplayConfig;
	public Texture2D starveIllustration;
	public string starveAudioEvent;

	protected bool wantStarveInterruption = false;

	public LevelInstance getCurrentLevelInstance() {
		if (currentLocation != null)
			return currentLocation.getLevelInstance();
		return null;
	}
	/// <summary>
	/// Uses the current location's level when there is one. Otherwise it falls back to the fixed
	/// traits of a LevelInfo in the scene.
	/// </summary>
	public static bool currentLocationHasTrait(ShipTrait.Tag traitTag) {

		if (instance != null) {
			LevelInstance currentLevelInstance = instance.getCurrentLevelInstance();
			if (currentLevelInstance != null) {
				for (int i = 0; i < currentLevelInstance.traitTags.Count; ++i) {
					if (currentLevelInstance.traitTags[i] == traitTag)
						return true;
				}
				return false;
			}
		}

		if (LevelInfo.instance != null) {
			foreach(ShipTrait.Tag tag in LevelInfo.instance.data.fixedTraits) {
				if (tag == traitTag)
					return true;
			}
			return false;
		}

		return false;
	}

	/// <summary>
	/// The first case returns the level's own list rather than a copy; the LevelInfo fallback
	/// returns a new list.
	/// </summary>
	public static List<ShipTrait.Tag> getCurrentShipTraits() {
		if (instance != null) {
			LevelInstance currentLevelInstance = instance.getCurrentLevelInstance();
			if (currentLevelInstance != null) {
				return currentLevelInstance.traitTags;
			}
		}

		if (LevelInfo.instance != null) {
			return new List<ShipTrait.Tag>(LevelInfo.instance.data.fixedTraits);
		}

		return new List<ShipTrait.Tag>();
	}

	/// <summary>
	/// Consumes one fuel unless the FuelGenerate upgrade is present and its roll succeeds, and
	/// reports the outcome on the star map.
	/// </summary>
	public void onJumpStart() {
		FL_PlayerInventory playerInventory = this.getInventory();
		FL_UnitType fuelToConsume = (playerInventory.GetUnitType("Fuel") as FL_UnitType);
		Upgrades upgrades = PlayerPersistence.instance.GetComponent<Upgrades>();
		if (upgrades.getLevel("FuelGenerate") > 0 && UnityEngine.Random.value < fuelGenerateChance) {
			StarMap.getInstance().podEventText(I2.Loc.ScriptLocalization.Get("Star Map/FuelGenerated") + " " + fuelToConsume.singularName);
			AkSoundEngine.PostEvent(fuelGenerateAudioEvent, gameObject);
		} else {
			playerInventory.TryRemoveUnits(fuelToConsume, 1);
			StarMap.getInstance().podEventText("-1 " + fuelToConsume.singularName);
		}
	}
	
	public void onWarpStart() {
		FL_PlayerInventory playerInventory = this.getInventory();
		FL_UnitType warpUnitToConsume = (playerInventory.GetUnitType("Warp") as FL_UnitType);
		playerInventory.TryRemoveUnits(warpUnitToConsume, 1);
		StarMap.getInstance().podEventText("-1 " + warpUnitToConsume.singularName);
	}

	/// <summary>
	/// Don't actually change the player's health
	/// </summary>
	/// <param name="days"></param>
	/// <returns></returns>
	public float predictHealthChange(int days) {
		FL_PlayerInventory playerInventory = this.getInventory();
		FL_PlayerDamageHandler damageHandler = playerInventory.GetComponent<FL_PlayerDamageHandler>();
		float predictedHealth = damageHandler.CurrentHealth;
		int predictedFood = playerInventory.GetUnitCount(playerInventory.GetUnitType("Food") as FL_UnitType);
		int healthRecoveryPerDay = getHealthRecoveryPerDay(damageHandler.MaxHealth, getUpgrades().getLevel("HealthRecovery") > 0);
		int healthLossPerDay = getHealthLossPerDay(damageHandler.MaxHealth);
		for (int day = 0; day < days; ++day) {
			if (predictedFood > 0) {
				predictedHealth = Mathf.Min(damageHandler.MaxHealth, predictedHealth + healthRecoveryPerDay);
				--predictedFood;
			} else {
				predictedHealth -= healthLossPerDay;
			}
		}
		return predictedHealth - damageHandler.CurrentHealth;
	}

	/// <summary>
	/// Advances one day: appetite traits change the food eaten, then health is either restored from
	/// food or lost to starvation, which can pay insurance or kill the player.
	/// </summary>
	public void onPlayerActionDay(bool resting = false) {
		FL_PlayerInventory playerInventory = this.getInventory();
		FL_PlayerDamageHandler damageHandler = playerInventory.GetComponent<FL_PlayerDamageHandler>();

		StarMap starMap = StarMap.getInstance();

		days += 1;

		int numFoodToConsume = FOOD_CONSUMPTION_PER_MOVE;

		CharacterTrait smallAppetite = getCharacter().getTrait(CharacterTrait.Tag.SMALL_APPETITE);
		// A small appetite can bring the amount to 0, and then the fed branch runs even with no
		// food in the inventory.
		if (smallAppetite != null && UnityEngine.Random.value < 0.25f) {
			numFoodToConsume -= 1;
			FUI.getInstance().onCharacterTrait(smallAppetite);
		}

		CharacterTrait largeAppetite = getCharacter().getTrait(CharacterTrait.Tag.LARGE_APPETITE);
		if (largeAppetite != null && UnityEngine.Random.value < largeAppetiteChance) {
			numFoodToConsume += 1;
			FUI.getInstance().onCharacterTrait(largeAppetite);
		}

		FL_UnitType foodToConsume = (playerInventory.GetUnitType("Food") as FL_UnitType);
		int numFoodUnits = playerInventory.GetUnitCount(foodToConsume);
		if (numFoodUnits > 0 || numFoodToConsume == 0) {
			if (numFoodToConsume > 0) {
				playerInventory.TryRemoveUnits(foodToConsume, numFoodToConsume);
				if (resting) {
					AkSoundEngine.PostEvent("Play_Eat", gameObject);
				}
			}
			string postEventText = "-" + numFoodToConsume + " " + foodToConsume.singularName + "\n";
			int numHealthBack = getHealthRecoveryPerDay(damageHandler.MaxHealth, getUpgrades().getLevel("HealthRecovery") > 0);
			damageHandler.CurrentHealth = Mathf.Min(damageHandler.CurrentHealth + numHealthBack, damageHandler.MaxHealth);
			postEventText += "+" + numHealthBack + " " + I2.Loc.ScriptLocalization.Get("Profile/HealthLabel");
			starMap.podEventText(postEventText);
		} else {
			string postEventText = "<b>" + I2.Loc.ScriptLocalization.Get("Profile/FoodCountZero") + "</b>\n";
			int numHealthLost = getHealthLossPerDay(damageHandler.MaxHealth);
			damageHandler.CurrentHealth = Mathf.Max(damageHandler.CurrentHealth - numHealthLost, 0);
			postEventText += "-" + numHealthLost + " " + I2.Loc.ScriptLocalization.Get("Profile/HealthLabel");
			// The ratio is a float division because MaxHealth is a float. A loss of 13 of 100
			// against a 0.1 threshold gives floor(1.3) = 1 payout unit.
			if (PlayerPersistence.hasTrait(CharacterTrait.Tag.INSURED) && (numHealthLost / damageHandler.MaxHealth >= damageHandler.insuranceThreshold)) {
				// give player nanobots
				int numNanites = damageHandler.insurancePayout * Mathf.FloorToInt(numHealthLost / damageHandler.MaxHealth / damageHandler.insuranceThreshold);
				FL_UnitType nanobots = playerInventory.GetUnitType("Nanobot") as FL_UnitType;
				playerInventory.TryGiveUnits((vp_UnitType) nanobots, numNanites);
				postEventText += "\n+" + numNanites + " " + (numNanites == 1 ? nanobots.singularName : nanobots.pluralName);
			}
			starMap.podEventText(postEventText);
			// A starvation death saves with isSafe false and asks the star map to interrupt;
			// onStarMapInterruptionFinished then completes the death.
			if (damageHandler.CurrentHealth <= 0) {
				if (Analytics.enabled) {
					damageHandler.postDeathToAnalytics("player", "starvation");
				}
				respawning = true;
				wantStarveInterruption = true;
				isSafe = false;
				Campaign.instance.Save();
				starMap.interruptImmediately();
			} else {
				CampaignDialog.instance.onStarvation();

				if (resting) {
					AkSoundEngine.PostEvent("Play_Starve", gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Removes destroyed entities, ticks the entities present at the start (the count is fixed, so
	/// entities added mid-tick wait), then removes finished ones. Returns whether any update
	/// reported a change.
	/// </summary>
	public bool updateStarMapEntities(bool doTick = true) {
		currentStarMapEntities.RemoveAll(e => e == null);
		bool changed = false;
		if (doTick) {
			for (int i = currentStarMapEntities.Count, j = 0; j < i; ++j) {
				bool entityChanged = currentStarMapEntities[j].update();
				changed |= entityChanged;
			}
		}
		currentStarMapEntities.RemoveAll(e => e.done());
		return changed;
	}

	public int getCurrentDepth() {
		if (currentLocation != null) {
			return currentLocation.depth;
		}
		return spoofCurrentDepth;
	}

	public bool wantsToInterruptStarMap(StarMap.State state) {
		return wantStarveInterruption;
	}

	/// <summary>
	/// Clears the map and resets the damage handler, then reloads the flow scene, unless it is an
	/// ironman run with respawns, which goes to the main menu.
	/// </summary>
	public void onStarMapInterruptionFinished() {
		if (wantStarveInterruption) {
			clearMap();
			wantStarveInterruption = false;
			PlayerPersistence.instance.GetComponent<FL_PlayerDamageHandler>().ResetState();
			if (!ironman || respawns == 0) {
				loadFlowSequence();
			} else {
				loadMainMenu();
			}
		}
	}

	public string getStarMapInterruptionTitle() {
		if (wantStarveInterruption)
			return I2.Loc.ScriptLocalization.Get("Star Map Event/StarveTitle");
		return string.Empty;
	}

	public StarMapInterruptionDisplayConfig getStarMapInterruptionDisplayConfig() {
		if (wantStarveInterruption)
			return starveDisplayConfig;
		return null;
	}

	public Texture getStarMapInterruptionImage() {
		if (wantStarveInterruption)
			return starveIllustration;
		return null;
	}

	public string getStarMapInterruptionText() {
		if (wantStarveInterruption)
			return I2.Loc.ScriptLocalization.Get("Star Map Event/StarveDescription");
		return string.Empty;
	}

	public string getStarMapInterruptionEffectText() {
		if (wantStarveInterruption)
			return I2.Loc.ScriptLocalization.Get("Star Map Event/DieEffect");
		return null;
	}

	public string getStarMapInterruptionAudioEvent() {
		if (wantStarveInterruption)
			return starveAudioEvent;
		return null;
	}
	#endregion

	#region Depth Hints
	/// <summary>
	/// requiredUpgrade and dlc must both be satisfied before getNextHint offers the hint; showOnce
	/// hints are never offered again once already shown.
	/// </summary>
	[Serializable]
	public class Hint {
		public string hint;
		public HintPriority priority;
		public bool showOnce = false;
		public string requiredUpgrade = string.Empty;
		public PlatformManager.DLC dlc = PlatformManager.DLC.BASE;

		public Hint(string hint, HintPriority priority) {
			this.hint = hint;
			this.priority = priority;
		}
	}

	[Serializable]
	public class Hints {
		public List<Hint> hints;
	}
	
	public enum HintPriority { 
		CRITICAL, 
		NON_CRIIICAL
	};

	public Hints[] hintsByDepth;

	public Hint foonHint;
	#endregion

	#region Supports

	public enum EffectType {
		HARMFUL,
		BENEFICIAL,
		NEUTRAL
	}

	#endregion

	#region Prefab Lookup
	[Serializable]
	public class PrefabDictionary : SerializableDictionary<string, GameObject> { }

	[HideInInspector]
	public PrefabDictionary prefabLookup = new PrefabDictionary();

	/// <summary>
	/// Rebuilds the name-to-prefab table from every level's spawn groups (including alternates) and
	/// every depth's prefabs; a later prefab with the same name replaces an earlier one.
	/// </summary>
	public void OnValidate() {
		prefabLookup.Clear();

		foreach (LevelSummary level in LevelSummaryCollection.getAll()) {
			foreach (LevelGenerator.SpawnGroup spawn in level.levelGeneratorSpawnGroups) {
				if (spawn != null) {
					GameObject bt = spawn.prefab as GameObject;

					if (bt != null) {
						addPrefabLookup(bt);
					}

					foreach (UnityEngine.Object alt in spawn.alts) {
						GameObject alt_bt = alt as GameObject;

						if (alt_bt != null) {
							addPrefabLookup(alt_bt);
						}
					}
				}
			}
		}

		foreach (DepthInfo depth in depths) {
			foreach (DepthInfo.EnemyGroup group in depth.enemyGroups) {
				addPrefabLookup(group.prefab);
			}

			addPrefabLookup(depth.turretPrefab);
			addPrefabLookup(depth.cameraPrefab);
			addPrefabLookup(depth.securityBotPrefab);
			addPrefabLookup(depth.pirateSpawnerPrefab);

			addPrefabLookup(depth.floorRadiationPrefab);
			addPrefabLookup(depth.radiationPrefab);
			addPrefabLookup(depth.smallRadiationPrefab);
			addPrefabLookup(depth.oilPrefab);
			addPrefabLookup(depth.smokePrefab);
			addPrefabLookup(depth.toxicPrefab);
			addPrefabLookup(depth.firePrefab);
			addPrefabLookup(depth.electricalPrefab);

			addPrefabLookup(depth.spawnerPrefab);

			addPrefabLookup(depth.treasureBotPrefab);

			addPrefabLookup(depth.cleaningBotPrefab);
		}
	}

	private void addPrefabLookup(GameObject prefab) {
		if (prefab != null) {
			prefabLookup[prefab.name] = prefab;
		}
	}
	#endregion

	private Dictionary<string, CampaignLocation> nonLevelLocationLookup;

	/// <summary>
	/// Built on first use from prefab names, so names passed in such as EmptyLocation must match a
	/// nonLevelLocations entry exactly.
	/// </summary>
	public CampaignLocation getLocationPrefab(string locationName) {
		if (nonLevelLocationLookup == null) {
			nonLevelLocationLookup = new Dictionary<string, CampaignLocation>();

			foreach (CampaignLocation location in nonLevelLocations) {
				nonLevelLocationLookup[location.name] = location;
			}
		}
		return nonLevelLocationLookup.ContainsKey(locationName) ? nonLevelLocationLookup[locationName] : null;
	}

	private Dictionary<string, StarMapEntity> starMapEntityLookup;

	/// <summary>
	/// Built once from all depths' entity spawns plus the supply ship; depths changed after the
	/// first call are not picked up.
	/// </summary>
	protected void ensureStarMapEntityLookupBuilt() {
		if (starMapEntityLookup == null) {
			starMapEntityLookup = new Dictionary<string, StarMapEntity>();
			foreach (DepthInfo depthInfo in depths) {
				foreach (DepthInfo.StarMapEntitySpawn spawn in depthInfo.starMapEntities) {
					if (spawn != null && spawn.prefab != null) {
						starMapEntityLookup[spawn.prefab.name] = spawn.prefab;
					}
				}
			}
			starMapEntityLookup[supplyShipPrefab.name] = supplyShipPrefab;
		}
	}

	public Dictionary<string, StarMapEntity> getStarMapEntityPrefabs() {
		ensureStarMapEntityLookupBuilt();
		return starMapEntityLookup;
	}

	public StarMapEntity getStarMapEntityPrefab(string name) {
		ensureStarMapEntityLookupBuilt();
		if (!starMapEntityLookup.ContainsKey(name))
			return null;
		return starMapEntityLookup[name];
	}

	#region Ship Look
	private Dictionary<string, Texture> characterPhotoLookup;

	/// <summary>
	/// An unknown name falls back to the first male photo of the first Photos entry.
	/// </summary>
	public Texture getCharacterPhoto(string name) {
		if (characterPhotoLookup == null) {
			characterPhotoLookup = new Dictionary<string, Texture>();
			foreach (Photos photo in photos) {
				foreach (Texture texture in photo.male) {
					characterPhotoLookup[texture.name] = texture;
				}
				foreach (Texture texture in photo.female) {
					characterPhotoLookup[texture.name] = texture;
				}
			}
		}

		if (!characterPhotoLookup.ContainsKey(name)) {
			if (photos.Count > 0) {
				return photos[0].male[0];
			}
			return null;
		}

		return characterPhotoLookup[name];
	}
	#endregion

	/// <summary>
	/// Four passes over depths 0 to current: unseen critical hints, unseen non-critical hints, then
	/// critical and non-critical hints not shown in this list and not marked showOnce. A FOON
	/// restriction shows foonHint before all of them.
	/// </summary>
	public Hint getNextHint(List<string> shownHints, List<string> shownOnceHints) {
		if (weaponRestriction == WeaponRestriction.FOON && !shownHints.Contains(foonHint.hint)) {
			return foonHint;
		}

		for (int i = 0 ; i <= getCurrentDepth(); ++i) {
			foreach (Hint h in hintsByDepth[i].hints) {
				if (h.priority == HintPriority.CRITICAL
					&& !shownHints.Contains(h.hint) 
					&& !shownOnceHints.Contains(h.hint)
					&& (h.requiredUpgrade == string.Empty || getUpgrades().hasUpgrade(h.requiredUpgrade))
					&& isDLCEnabled(h.dlc)) {
					//always show unshown critical
					return h;
				}
			}
		}
		for (int i = 0 ; i <= getCurrentDepth(); ++i) {
			foreach (Hint h in hintsByDepth[i].hints) {
				if (h.priority == HintPriority.NON_CRIIICAL
					&& !shownHints.Contains(h.hint) 
					&& !shownOnceHints.Contains(h.hint)
					&& (h.requiredUpgrade == string.Empty || getUpgrades().hasUpgrade(h.requiredUpgrade))
					&& isDLCEnabled(h.dlc)) {
					//always show unshown non-critical
					return h;
				}
			}
		}
		for (int i = 0 ; i <= getCurrentDepth(); ++i) {
			foreach (Hint h in hintsByDepth[i].hints) {
				if (h.priority == HintPriority.CRITICAL
					&& !shownHints.Contains(h.hint) 
					&& !h.showOnce
					&& (h.requiredUpgrade == string.Empty || getUpgrades().hasUpgrade(h.requiredUpgrade))
					&& isDLCEnabled(h.dlc)) {
					//show seen critical, if possible
					return h;
				}
			}
		}
		for (int i = 0 ; i <= getCurrentDepth(); ++i) {
			foreach (Hint h in hintsByDepth[i].hints) {
				if (h.priority == HintPriority.NON_CRIIICAL
					&& !shownHints.Contains(h.hint) 
					&& !h.showOnce
					&& (h.requiredUpgrade == string.Empty || getUpgrades().hasUpgrade(h.requiredUpgrade))
					&& isDLCEnabled(h.dlc)) {
					//show seen non-critical, if possible
					return h;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Stored separately from the run save, so it survives loadMainMenu deleting that save.
	/// </summary>
	public void savePersistentData() {
		SaveData saveData = new SaveData("VB_Persist");
		saveData["campaign.completions"] = completions;
		if (ironmanHardBastardCompletions > 0)
			saveData["campaign.ironmanHardBastardCompletions"] = ironmanHardBastardCompletions;
		saveData["campaign.demoMode"] = demoMode;
		saveData["campaign.challengeUnlockShown"] = challengeUnlockShown;
		foreach (CampaignMode mode in challengeModes) {
			saveData["campaign.challenge." + mode.internalName + ".score"] = mode.score;
			saveData["campaign.challenge." + mode.internalName + ".lastDisplayedScore"] = mode.lastDisplayedScore;
			saveData["campaign.challenge." + mode.internalName + ".unlockSequenceShown"] = mode.unlockSequenceShown;
		}
		saveData["campaign.showFoonUnlock"] = showFoonUnlock;

		if (PlatformManager.Instance != null) {
			PlatformManager.Instance.SaveData("VB_Persist", saveData.GetBytes());
		}
	}
	/// <summary>
	/// Records a completion, raises the unlock on the first insane ironman win, keeps the best
	/// score for the mode and writes the persistent data.
	/// </summary>
	public void complete() {
		++completions;
		if (minDifficulty >= Difficulty.INSANE && ironman) {
			if (ironmanHardBastardCompletions < 1)
				showFoonUnlock = true;
			++ironmanHardBastardCompletions;
		}
		mode.score = Mathf.Max(mode.score, mode.calcAttemptScore());
		savePersistentData();
	}

	/// <summary>
	/// Clears the map and saves with isSafe false before choosing where to go, so a resume treats
	/// the run as interrupted.
	/// </summary>
	public void handleOutOfMissionDeath(string source, string damageType) {
		if (Analytics.enabled) {
			PlayerPersistence.instance.GetComponent<FL_PlayerDamageHandler>().postDeathToAnalytics(source, damageType);
		}

		clearMap();
		isSafe = false;
		Save();
		if (!ironman || respawns == 0) {
			if (demoMode && DemoRestartDialog.hasInstance) {
				DemoRestartDialog.instance.show(true);
			} else {
				respawning = true;
				loadFlowSequence();
			}
		} else {
			loadMainMenu();
		}
	}

	/// <summary>
	/// Clears the map and unsubscribes from user changes; duplicate instances destroyed in Awake
	/// run this too.
	/// </summary>
	private void OnDestroy() {
		clearMap();

		if (PlatformManager.Instance != null) {
			PlatformManager.Instance.UserChanged -= OnUserChanged;
		}
	}

	#region Ship Traits
	[Header("Testing")]
	public List<ShipTrait> testShipTraits = new List<ShipTrait>();

	/// <summary>
	/// An empty name clears the list. At most two test traits are kept; when the list is full, a
	/// new one replaces the first.
	/// </summary>
	public void addTestShipTrait(string traitName) {
		if (traitName == null || traitName == string.Empty) {
			testShipTraits.Clear();
			return;
		}

		ShipTrait trait = shipTraits.getFromName(traitName);
		if (trait == null) {
			Debug.LogWarning("No such trait: " + traitName);
			return;
		}

		if (testShipTraits.Count >= 2) { // Supports max 2 traits in addition to module trait
			testShipTraits[0] = trait; // Replace the first one when full
		} else {
			testShipTraits.Add(trait);
		}
	}
	#endregion

	/// <summary>
	/// Without an instance every DLC counts as enabled. BASE is always on, TYDY follows enableTydy,
	/// and any other value is off.
	/// </summary>
	public static bool isDLCEnabled(PlatformManager.DLC dlc) {
		if (instance == null)
			return true;

		switch (dlc) {
		case PlatformManager.DLC.BASE:
			return true;
		case PlatformManager.DLC.TYDY:
			return instance.enableTydy;
		default:
			return false;
		}
	}

	/// <summary>
	/// Sums the best scores of the challenge modes in one release group.
	/// </summary>
	public int getModeReleaseScore(CampaignMode.ReleaseGroup releaseGroup) {
		int score = 0;
		foreach (CampaignMode mode in challengeModes) {
			if (mode.releaseGroup == releaseGroup)
				score += mode.score;
		}
		return score;
	}

	/// <summary>
	/// Sums the maximum scores of the same modes.
	/// </summary>
	public int getModeReleaseScoreMax(CampaignMode.ReleaseGroup releaseGroup) {
		int score = 0;
		foreach (CampaignMode mode in challengeModes) {
			if (mode.releaseGroup == releaseGroup)
				score += mode.calcMaxScore();
		}
		return score;
	}
}
