// The campaign's map content in its plainest working form: the non-ship locations (empty space,
// trade stops, the hermit, a minefield and a wormhole), the roaming star-map entities, a ship trait
// for each tag the game's code acts on (BLASTERS_ONLY, whose "Alien" the game has no class for, is
// left out), the three tutorial ships a new run meets first, and the five depths (their enemies,
// security machines, enemy spawner, hazards and treasure bot) with the other Campaign fields that generate the
// map, with the loot-bias manager's reference amounts (Apply, called on the Campaign that
// SceneParts.Campaign builds). The ship levels and their loot rates are LevelContent's; the depths'
// enemies and the prefabs a level instance names are MissionPrefabs'. Made once a boot by Register.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Register fills the static prefab fields and Apply reads them. Calling Apply on a Campaign before
/// Register would hand its depths, locations and tutorials null references.
/// </summary>
static class MapContent
{
    /// <summary>
    /// This is the one popup layout that the locations, the ship entities' events and the starve
    /// event all point at.
    /// </summary>
    public static StarMapInterruptionDisplayConfig EventConfig;
    /// The destination detail panel the star map and the loadout draw a location's details through.
    public static CampaignLocationDetailDisplay LocationDetail;
    /// The picture of a star-map event's popup.
    public static Texture2D EventArt;
    /// <summary>
    /// The location used for the EMPTY selection type; it has no settings beyond those Location
    /// gives it.
    /// </summary>
    public static EmptyCampaignLocation Empty;
    /// <summary>
    /// All three stops come from the Trade helper and differ only in what they cost and what they
    /// give.
    /// </summary>
    public static SimpleTransactionCampaignLocation FuelStop, Medic, Asteroids;
    public static HermitCampaignLocation Hermit;
    public static BombCampaignLocation Minefield;
    public static WormholeCampaignLocation Wormhole;
    /// <summary>
    /// Every roaming entity except Explosion and Debris is built through Ship, which gives it its
    /// name, distance RTPC and travel curve.
    /// </summary>
    public static PirateStarMapEntity Pirate;
    public static WhaleStarMapEntity Whale;
    public static TwisterStarMapEntity Twister;
    public static WhirlpoolStarMapEntity Whirlpool;
    public static TreasureStarMapEntity Treasure;
    public static SupplyStarMapEntity Supply;
    public static TydyStarMapEntity Tydy;
    /// <summary>
    /// A two-frame animation that Whirlpool uses as its destruction animation, so it must be made
    /// before Whirlpool.
    /// </summary>
    public static AnimationStarMapEntity Explosion;
    /// Drifting wreckage: a plain marker, placed and saved under its name.
    public static DebrisStarMapEntity Debris;
    /// Enemy prefabs of the depths' groups, and the mission prefabs a level instance names.
    public static GameObject Gremlin, Grub, Head, BombSlug, PirateSpawner, TreasureBot, CleaningBot;
    /// <summary>
    /// The security machines and the spawner that every DepthInfo receives from Depth.
    /// </summary>
    public static GameObject Turret, SecurityCamera, SecurityRobot, Spawner;

    /// <summary>
    /// The order of steps matters. EventArt and EventConfig come first because locations and ships
    /// copy them, the MissionPrefabs lookups fill the fields Depth and Apply later read, and
    /// Explosion is made before Whirlpool names it.
    /// </summary>
    public static void Register()
    {
        EventArt = new Texture2D(400, 300) { name = "EventIllustration" };
        // Titles get 3 of padding above and below. Flavour text and gameplay text each get their
        // own background colour.
        EventConfig = Content.Prefab<StarMapInterruptionDisplayConfig>("EventConfig", c =>
        {
            c.titleFont = Content.TitleFont;
            c.titleTopPadding = 3f; c.titleBottomPadding = 3f;
            c.flavourTextBackground = new Color(0.9f, 0.9f, 0.8f);
            c.gameplayTextBackground = new Color(0.8f, 0.9f, 0.8f);
        });
        LocationDetail = Content.Prefab<CampaignLocationDetailDisplay>("LocationDetail", d =>
        {
            d.detailClassFont = d.detailNameFont = Content.BodyFont;
            d.detailTitleBackground = d.detailMonsterTitleBackground = Color.black;
            // The chained assignment makes all six detail backgrounds gray.
            d.detailSourceBackground = d.detailSourceNoneBackground = d.detailPartBackground = d.detailUsesBackground = d.detailNoPartBackground = d.detailsBackground = Color.gray;
            d.orgAppearances = new List<CampaignLocationDetailDisplay.OrgAppearance>();
            // A portrait for each enemy a depth's groups name, and for the unknown ones.
            d.monsterPortraits = new[] { "Unknown", "Gremlin", "Grub", "Head", "BombSlug L1" }
                .Select(n => new CampaignLocationDetailDisplay.MonsterPortait { monsterName = n, sprite = Content.BlankSprite }).ToList();
            // This builds one overlay per depth, indexed by depth.
            d.locationPartOverlays = Enumerable.Repeat((Texture)Content.BlankTexture, Campaign.DEPTH_COUNT).ToList();
            d.locationPartOverlayColor = Color.white;
        });
        // "BombSlug L1" names both this prefab and a portrait above, so the two strings must stay
        // the same.
        Gremlin = MissionPrefabs.Get("Gremlin"); Grub = MissionPrefabs.Get("Grub"); Head = MissionPrefabs.Get("Head");
        BombSlug = MissionPrefabs.Get("BombSlug L1");
        PirateSpawner = MissionPrefabs.Get("PirateSpawner");
        // Cleaning bots come only with an add-on this content doesn't hand out; the plainest robot
        // stands for them. The treasure bot (TREASURE_BOT) carries a container of loot.
        TreasureBot = MissionPrefabs.Get("TreasureBot");
        CleaningBot = MissionPrefabs.Get("SecurityRobot");
        // The "Camera" entry fills SecurityCamera, and "NPCSpawner" below fills Spawner.
        Turret = MissionPrefabs.Get("Turret"); SecurityCamera = MissionPrefabs.Get("Camera");
        SecurityRobot = MissionPrefabs.Get("SecurityRobot"); Spawner = MissionPrefabs.Get("NPCSpawner");

        // The setup does nothing here, so only Location's selection type and picture apply.
        Empty = Location<EmptyCampaignLocation>("EmptyLocation", CampaignLocation.LocationSelectionType.EMPTY, l => { });
        // FuelStop costs 1 to 2 Food, gives 2 to 3 Fuel, and neither costs nor gives health.
        FuelStop = Trade("FuelStop", CampaignLocation.LocationSelectionType.FUEL, (Content.Food, 1, 2), (Content.Fuel, 2, 3), 0, 0, 0, 0);
        // Medic costs 1 Food and heals 20 to 30. Its null benefit unit becomes an empty unit list
        // in Payload.
        Medic = Trade("Medic", CampaignLocation.LocationSelectionType.HEALTH, (Content.Food, 1, 1), null, 0, 0, 20, 30);
        // Asteroids has no unit cost, takes 10 to 20 health, and gives 2 to 4 Duranium.
        Asteroids = Trade("Asteroids", CampaignLocation.LocationSelectionType.HAZARD, null, (Content.Duranium, 2, 4), 10, 20, 0, 0);
        // The hermit charges in Food and has its own 280 by 260 illustration as well as the shared
        // event art.
        Hermit = Location<HermitCampaignLocation>("Hermit", CampaignLocation.LocationSelectionType.HERMIT, l =>
        {
            l.costType = Content.Food; l.title = "Hermit";
            l.illustration = new Texture2D(280, 260) { name = "HermitIllustration" };
            // The hermit trades a part found at its depth: only the depths that have such parts.
            l.depthOccurrance = new[] { true, true, false, false, false };
            l.eventDisplayConfig = EventConfig; l.eventIllustration = EventArt; l.eventAudioEvent = "Play_Starmap_Hermit";
        });
        // Minefield and Wormhole take no settings beyond their selection type and picture.
        Minefield = Location<BombCampaignLocation>("Minefield", CampaignLocation.LocationSelectionType.BOMB, l => { });
        Wormhole = Location<WormholeCampaignLocation>("WormholeLocation", CampaignLocation.LocationSelectionType.WORMHOLE, l => { });

        // Each frame lasts 0.1, and the second is drawn additively.
        Explosion = Content.Prefab<AnimationStarMapEntity>("Explosion", e => e.frames = new List<AnimationStarMapEntity.Frame>
        {
            new AnimationStarMapEntity.Frame { texture = Content.BlankTexture, duration = 0.1f },
            new AnimationStarMapEntity.Frame { texture = Content.BlankTexture, duration = 0.1f, additive = true },
        });
        // The follow popup and the torpedo popup share EventConfig and EventArt.
        Pirate = Ship<PirateStarMapEntity>("Pirate", e =>
        {
            e.startFollowingDisplayConfig = e.torpedoDisplayConfig = EventConfig;
            e.startFollowingIllustration = e.torpedoIllustration = EventArt;
            e.startFollowingAudioEvent = "Play_Starmap_Pirate_Follow"; e.torpedoAudioEvent = "Play_Starmap_Torpedo";
        });
        Whale = Ship<WhaleStarMapEntity>("Whale", e =>
        {
            // Food is the whale's loot type, with an amount of 5.
            e.lootType = Content.Food; e.lootAmount = 5;
            e.attackDisplayConfig = e.torpedoDisplayConfig = EventConfig;
            e.attackIllustration = e.torpedoIllustration = EventArt;
            e.attackAudioEvent = "Play_Starmap_Whale_Attack"; e.torpedoAudioEvent = "Play_Starmap_Torpedo";
        });
        Twister = Ship<TwisterStarMapEntity>("Twister", e =>
        {
            // The curve rises linearly from 1 at time 0 to 2 at time 1.
            e.spinSpeeds = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 2f));
            e.positiveInterruptDisplayConfig = e.negativeInterruptDisplayConfig = EventConfig;
            e.illustration = EventArt;
            e.audioEvent = "Play_Starmap_Twister";
        });
        Whirlpool = Ship<WhirlpoolStarMapEntity>("Whirlpool", e =>
        {
            // The whirlpool is set not vulnerable to bombs. Its destruction animation's first
            // frame lasts 0.2 at every point of a flat curve.
            e.vulnerableToBomb = false;
            e.destructionAnim = Explosion;
            e.destructionAnimFirstFrameDurations = new AnimationCurve(new Keyframe(0f, 0.2f), new Keyframe(1f, 0.2f));
        });
        Treasure = Ship<TreasureStarMapEntity>("Treasure", e =>
        {
            // wakeDistance is 1, and the two moveChances are 0.5 each.
            e.wakeDistance = 1; e.moveChances = new[] { 0.5f, 0.5f };
            e.deliverDisplayConfig = EventConfig; e.deliverIllustration = EventArt; e.deliverAudioEvent = "Play_Starmap_Treasure";
        });
        Supply = Ship<SupplyStarMapEntity>("Supply", e =>
        {
            // This sets 2 Fuel and 2 Food as the supplies.
            e.supplies = new List<SupplyStarMapEntity.SupplyUnit> { new SupplyStarMapEntity.SupplyUnit(Content.Fuel, 2), new SupplyStarMapEntity.SupplyUnit(Content.Food, 2) };
            e.deliverDisplayConfig = EventConfig; e.deliverIllustration = EventArt; e.deliverAudioEvent = "Play_Starmap_Supply";
        });
        // Tydy only adds a botCount of 2 to Ship's defaults.
        Tydy = Ship<TydyStarMapEntity>("Tydy", e => e.botCount = 2);
        // Debris goes straight through Content.Prefab rather than Ship, so it gets no entity name,
        // RTPC or travel curve. Its picture is passed in directly.
        Debris = Content.Prefab<DebrisStarMapEntity>("Debris", e => { }, Content.Picture("Debris"));
    }

    /// The Campaign fields that generate the map, as its inspector held them.
    public static void Apply(Campaign campaign)
    {
        // Depth builds one DepthInfo for each index from 0 to DEPTH_COUNT − 1, in order.
        campaign.depths = Enumerable.Range(0, Campaign.DEPTH_COUNT).Select(Depth).ToList();
        // One or two enemy groups a ship.
        campaign.enemyGroupCountWeights = new List<float> { 0f, 2f, 1f };
        // Each location carries a selection type that Depth's weights name. Wormhole's WORMHOLE
        // type is not among those weights.
        campaign.nonLevelLocations = new List<CampaignLocation> { Empty, FuelStop, Medic, Asteroids, Hermit, Minefield, Wormhole };
        // Every trait goes through Trait, which turns a NONE group into an empty group list and
        // missing modules into an empty list.
        campaign.shipTraits = new ShipTraits
        {
            traits = new[]
            {
                Trait(ShipTrait.Tag.FOOD_CACHE, ShipTrait.Alignment.POSITIVE, ShipTrait.TagGroup.NONE, modules: new[] { "Crew", "Barracks" }),
                Trait(ShipTrait.Tag.FUEL_CACHE, ShipTrait.Alignment.POSITIVE, ShipTrait.TagGroup.NONE, modules: new[] { "Ion Engine", "Warp Engine" }),
                Trait(ShipTrait.Tag.WARP_CACHE, ShipTrait.Alignment.POSITIVE, ShipTrait.TagGroup.NONE),
                Trait(ShipTrait.Tag.SECURITY_ALERT, ShipTrait.Alignment.NON_POSITIVE, ShipTrait.TagGroup.SECURITY),
                Trait(ShipTrait.Tag.SECURITY_DOWN, ShipTrait.Alignment.POSITIVE, ShipTrait.TagGroup.SECURITY),
                Trait(ShipTrait.Tag.IRRADIATED, ShipTrait.Alignment.NON_POSITIVE, ShipTrait.TagGroup.HAZARD),
                Trait(ShipTrait.Tag.SHUFFLED_LOOT, ShipTrait.Alignment.NON_POSITIVE, ShipTrait.TagGroup.NONE),
                Trait(ShipTrait.Tag.HAZARDOUS, ShipTrait.Alignment.NON_POSITIVE, ShipTrait.TagGroup.HAZARD),
                Trait(ShipTrait.Tag.FLAMMABLE, ShipTrait.Alignment.NON_POSITIVE, ShipTrait.TagGroup.HAZARD),
                Trait(ShipTrait.Tag.LOW_POWER, ShipTrait.Alignment.NON_POSITIVE, ShipTrait.TagGroup.NONE, modules: new[] { "Powerplant" }),
                Trait(ShipTrait.Tag.FORCE_BULLETS, ShipTrait.Alignment.POSITIVE, ShipTrait.TagGroup.NONE, tutorialOnly: true),
                // Who is aboard.
                Trait(ShipTrait.Tag.GREMLINS_ONLY, ShipTrait.Alignment.NON_POSITIVE, ShipTrait.TagGroup.ENEMY_TYPE),
                Trait(ShipTrait.Tag.BOMBSLUGS_ONLY, ShipTrait.Alignment.NON_POSITIVE, ShipTrait.TagGroup.ENEMY_TYPE, rarity: ShipTrait.Rarity.UNCOMMON),
                Trait(ShipTrait.Tag.SINGLE_ENEMY_GROUP, ShipTrait.Alignment.POSITIVE, ShipTrait.TagGroup.NONE),
                Trait(ShipTrait.Tag.MINIMAL_ENEMY_GROUP_SIZE, ShipTrait.Alignment.POSITIVE, ShipTrait.TagGroup.NONE),
                Trait(ShipTrait.Tag.MAXIMAL_ENEMY_GROUP_SIZE, ShipTrait.Alignment.NON_POSITIVE, ShipTrait.TagGroup.NONE),
                Trait(ShipTrait.Tag.REVEALED_ENEMY, ShipTrait.Alignment.POSITIVE, ShipTrait.TagGroup.NONE),
                Trait(ShipTrait.Tag.ENEMY_DEPTH_REPLACEMENT, ShipTrait.Alignment.NON_POSITIVE, ShipTrait.TagGroup.ENEMY_DEPTH),
                Trait(ShipTrait.Tag.ENEMY_DEPTH_SHALLOW, ShipTrait.Alignment.POSITIVE, ShipTrait.TagGroup.ENEMY_DEPTH),
                Trait(ShipTrait.Tag.NO_ENEMY_RESPAWN, ShipTrait.Alignment.POSITIVE, ShipTrait.TagGroup.NONE),
                Trait(ShipTrait.Tag.SPAWNER_SHIP, ShipTrait.Alignment.NON_POSITIVE, ShipTrait.TagGroup.NONE, rarity: ShipTrait.Rarity.UNCOMMON),
                Trait(ShipTrait.Tag.BOSS, ShipTrait.Alignment.NON_POSITIVE, ShipTrait.TagGroup.ENEMY_BOSS, rarity: ShipTrait.Rarity.UNCOMMON),
                Trait(ShipTrait.Tag.ALLIES, ShipTrait.Alignment.POSITIVE, ShipTrait.TagGroup.ENEMY_ALLEGIANCE, rarity: ShipTrait.Rarity.UNCOMMON),
                Trait(ShipTrait.Tag.TREASURE_BOT, ShipTrait.Alignment.POSITIVE, ShipTrait.TagGroup.ENEMY_LOOT, rarity: ShipTrait.Rarity.RARE),
                // Its security and hazards.
                Trait(ShipTrait.Tag.FORCED_TURRETS, ShipTrait.Alignment.NON_POSITIVE, ShipTrait.TagGroup.SECURITY, rarity: ShipTrait.Rarity.UNCOMMON),
                Trait(ShipTrait.Tag.SUBVERTED_SECURITY, ShipTrait.Alignment.POSITIVE, ShipTrait.TagGroup.SECURITY, rarity: ShipTrait.Rarity.RARE),
                Trait(ShipTrait.Tag.SAFE, ShipTrait.Alignment.POSITIVE, ShipTrait.TagGroup.HAZARD),
                Trait(ShipTrait.Tag.SMOKY, ShipTrait.Alignment.NON_POSITIVE, ShipTrait.TagGroup.HAZARD),
                Trait(ShipTrait.Tag.ELECTRIFIED, ShipTrait.Alignment.NON_POSITIVE, ShipTrait.TagGroup.HAZARD),
                Trait(ShipTrait.Tag.DIRTY, ShipTrait.Alignment.NON_POSITIVE, ShipTrait.TagGroup.HAZARD),
                Trait(ShipTrait.Tag.SLIPPERY, ShipTrait.Alignment.NON_POSITIVE, ShipTrait.TagGroup.HAZARD),
                Trait(ShipTrait.Tag.ALL_HAZARDS, ShipTrait.Alignment.NON_POSITIVE, ShipTrait.TagGroup.HAZARD, rarity: ShipTrait.Rarity.RARE),
                // Power, doors, light, air, map and hacking.
                Trait(ShipTrait.Tag.NORMAL_POWER, ShipTrait.Alignment.POSITIVE, ShipTrait.TagGroup.NONE, modules: new[] { "Powerplant" }),
                Trait(ShipTrait.Tag.FAULTY_POWER, ShipTrait.Alignment.NON_POSITIVE, ShipTrait.TagGroup.NONE, modules: new[] { "Powerplant" }),
                Trait(ShipTrait.Tag.LOCKDOWN, ShipTrait.Alignment.NON_POSITIVE, ShipTrait.TagGroup.DOOR_LOCK, rarity: ShipTrait.Rarity.UNCOMMON),
                Trait(ShipTrait.Tag.NO_DOOR_LOCK, ShipTrait.Alignment.POSITIVE, ShipTrait.TagGroup.DOOR_LOCK),
                Trait(ShipTrait.Tag.LOW_LIGHT, ShipTrait.Alignment.NON_POSITIVE, ShipTrait.TagGroup.NONE),
                Trait(ShipTrait.Tag.INCREASED_OXYGEN_USE, ShipTrait.Alignment.NON_POSITIVE, ShipTrait.TagGroup.AIR_ENVIRONMENT),
                Trait(ShipTrait.Tag.DECREASED_OXYGEN_USE, ShipTrait.Alignment.POSITIVE, ShipTrait.TagGroup.AIR_ENVIRONMENT),
                Trait(ShipTrait.Tag.NO_MINIMAP, ShipTrait.Alignment.NON_POSITIVE, ShipTrait.TagGroup.NONE),
                Trait(ShipTrait.Tag.FREE_HACK, ShipTrait.Alignment.POSITIVE, ShipTrait.TagGroup.NONE, rarity: ShipTrait.Rarity.UNCOMMON),
                // Its loot and its exits.
                Trait(ShipTrait.Tag.NANO_PROBES, ShipTrait.Alignment.POSITIVE, ShipTrait.TagGroup.NONE, modules: new[] { "Probe Bay" }),
                Trait(ShipTrait.Tag.BULLET_SPREAD, ShipTrait.Alignment.POSITIVE, ShipTrait.TagGroup.NONE),
                Trait(ShipTrait.Tag.RIVET_BRIDGE, ShipTrait.Alignment.POSITIVE, ShipTrait.TagGroup.NONE, modules: new[] { "Bridge" }),
                Trait(ShipTrait.Tag.AMMO_CACHE, ShipTrait.Alignment.POSITIVE, ShipTrait.TagGroup.NONE),
                Trait(ShipTrait.Tag.JANITOR_CACHE, ShipTrait.Alignment.POSITIVE, ShipTrait.TagGroup.NONE, modules: new[] { "Janitorial" }),
                Trait(ShipTrait.Tag.TORPEDO_CACHE, ShipTrait.Alignment.POSITIVE, ShipTrait.TagGroup.NONE, rarity: ShipTrait.Rarity.UNCOMMON),
                Trait(ShipTrait.Tag.ONLY_JUNK, ShipTrait.Alignment.NON_POSITIVE, ShipTrait.TagGroup.NONE),
                Trait(ShipTrait.Tag.RANSACKED, ShipTrait.Alignment.NON_POSITIVE, ShipTrait.TagGroup.NONE),
                Trait(ShipTrait.Tag.RICH_CARGO, ShipTrait.Alignment.POSITIVE, ShipTrait.TagGroup.NONE, rarity: ShipTrait.Rarity.UNCOMMON, modules: new[] { "Cargo" }),
                Trait(ShipTrait.Tag.NO_SPAWNED_LOOT, ShipTrait.Alignment.NON_POSITIVE, ShipTrait.TagGroup.NONE, rarity: ShipTrait.Rarity.RARE),
                Trait(ShipTrait.Tag.FUEL_MOVED, ShipTrait.Alignment.NON_POSITIVE, ShipTrait.TagGroup.NONE),
                Trait(ShipTrait.Tag.ALT_EXIT, ShipTrait.Alignment.POSITIVE, ShipTrait.TagGroup.NONE, rarity: ShipTrait.Rarity.UNCOMMON),
                Trait(ShipTrait.Tag.FORCE_BULLETS_AND_MINES, ShipTrait.Alignment.POSITIVE, ShipTrait.TagGroup.NONE, tutorialOnly: true),
                Trait(ShipTrait.Tag.FORCE_BULLETS_MINES_AND_RIVETS, ShipTrait.Alignment.POSITIVE, ShipTrait.TagGroup.NONE, tutorialOnly: true),
            },
        };
        // The tutorial ships, one a column ahead of the start: each holds a useful part (its
        // finding marks the tutorial done) and a fixed crew; the first, whose mission waits for its
        // drone controller, tops the pistol bullets up, the second mines too, the third shells too.
        campaign.tutorialLocations = new List<Campaign.TutorialLocation>
        {
            Tutorial(LevelContent.DerelictScene, Content.DroneController, new List<ShipTrait.Tag> { ShipTrait.Tag.FORCE_BULLETS }, (Grub, 1, 1)),
            Tutorial(LevelContent.FreighterScene, Content.Battery, new List<ShipTrait.Tag> { ShipTrait.Tag.FORCE_BULLETS_AND_MINES }, (Gremlin, 1, 2)),
            Tutorial(LevelContent.LabScene, Content.Gearbox, new List<ShipTrait.Tag> { ShipTrait.Tag.FORCE_BULLETS_MINES_AND_RIVETS }, (Gremlin, 2, 3), (Grub, 1, 1)),
        };
        // One ForceAmmo per tutorial tag, in the same order: 18 pistol bullets, 4 mines, 8 shotgun
        // shells.
        campaign.tutorialAmmoLevels = new List<Module.ForceAmmo>
        {
            new Module.ForceAmmo(Content.PistolBullet, 18), new Module.ForceAmmo(Content.Mine, 4), new Module.ForceAmmo(Content.ShotgunShell, 8),
        };
        // The Supply prefab built in Register also serves as the campaign's supply ship prefab.
        campaign.supplyShipPrefab = Supply;
        campaign.starveDisplayConfig = EventConfig;
        campaign.starveIllustration = EventArt;
        campaign.starveAudioEvent = "Play_Starmap_Starve_Death";
        // Pirates drop 2 Fuel scaled by depth and a flat 3 Food.
        campaign.pirateLoot = new[]
        {
            new Campaign.PirateLoot { type = Content.Fuel, count = 2, scaleByDepth = true },
            new Campaign.PirateLoot { type = Content.Food, count = 3 },
        };
        // Loot rolls lean toward what the player holds little of, against these amounts.
        DifficultyManager bias = campaign.gameObject.AddComponent<DifficultyManager>();
        // AddComponent adds a new DifficultyManager on every call, so Apply is meant to run once
        // per Campaign. The multiple is bounded by 0.5 and 2.
        bias.minimumMultiple = 0.5f;
        bias.maximumMultiple = 2f;
        // The reference amounts are 5 Food, 3 Fuel, 24 pistol bullets and 8 poison darts.
        bias.referenceAmounts = new List<DifficultyManager.ReferenceAmount>
        {
            new DifficultyManager.ReferenceAmount { unitType = Content.Food, amount = 5 },
            new DifficultyManager.ReferenceAmount { unitType = Content.Fuel, amount = 3 },
            new DifficultyManager.ReferenceAmount { unitType = Content.PistolBullet, amount = 24 },
            new DifficultyManager.ReferenceAmount { unitType = Content.PoisonDart, amount = 8 },
        };
        // The editor builds the prefab lookup from the levels and depths (Campaign.OnValidate).
        campaign.OnValidate();
    }

    /// <summary>
    /// All depths share size 3, progress columns 4 to 6, a 0.65 ship chance and 200 health per
    /// terminal; only enemy counts and turret chance grow. At depth 0: gremlins 1–3, grubs 1–2,
    /// slugs 1, no heads, turrets 0.25. At depth 2: gremlins 3–7, grubs 1–4, slugs 1–3, heads 1–2,
    /// turrets 0.55. At depth 4: gremlins 5–11, grubs 1–6, slugs 1–5, heads 1–4, turrets 0.85. The
    /// hazard prefabs are fetched from MissionPrefabs on every call.
    /// </summary>
    static Campaign.DepthInfo Depth(int depth) => new Campaign.DepthInfo
    {
        size = 3,
        progressMinX = 4, progressMaxX = 6,
        shipLocationChance = 0.65f,
        debugColour = Color.white,
        // Gremlins, grubs and bomb slugs; from the third depth on, heads (whose shots suck the
        // player's air) join them.
        enemyGroups = new List<Campaign.DepthInfo.EnemyGroup>
        {
            new Campaign.DepthInfo.EnemyGroup { prefab = Gremlin, min = 1 + depth, max = 3 + depth * 2 },
            new Campaign.DepthInfo.EnemyGroup { prefab = Grub, min = 1, max = 2 + depth },
            new Campaign.DepthInfo.EnemyGroup { prefab = BombSlug, min = 1, max = 1 + depth },
        }.Concat(depth < 2 ? new Campaign.DepthInfo.EnemyGroup[0] : new[] { new Campaign.DepthInfo.EnemyGroup { prefab = Head, min = 1, max = depth } }).ToList(),
        // Turrets wake more often deeper down; security robots start switched off.
        turretPrefab = Turret, turretActiveChance = 0.25f + 0.15f * depth,
        cameraAndBotChance = 1f,
        cameraPrefab = SecurityCamera, securityBotPrefab = SecurityRobot,
        radiationPrefab = MissionPrefabs.Get("Radiation"), smallRadiationPrefab = MissionPrefabs.Get("SmallRadiation"),
        floorRadiationPrefab = MissionPrefabs.Get("FloorRadiation"), oilPrefab = MissionPrefabs.Get("Oil"), smokePrefab = MissionPrefabs.Get("Smoke"),
        toxicPrefab = MissionPrefabs.Get("Toxic"), firePrefab = MissionPrefabs.Get("Fire"), electricalPrefab = MissionPrefabs.Get("Electrical"),
        spawnerPrefab = Spawner,
        pirateSpawnerPrefab = PirateSpawner,
        treasureBotPrefab = TreasureBot,
        cleaningBotPrefab = CleaningBot,
        nonLevelSelectionWeights = new List<Campaign.DepthInfo.NonLevelSelectionWeight>
        {
            Weight(CampaignLocation.LocationSelectionType.EMPTY, Campaign.EffectType.NEUTRAL),
            Weight(CampaignLocation.LocationSelectionType.FUEL, Campaign.EffectType.BENEFICIAL),
            Weight(CampaignLocation.LocationSelectionType.HEALTH, Campaign.EffectType.BENEFICIAL),
            Weight(CampaignLocation.LocationSelectionType.HAZARD, Campaign.EffectType.HARMFUL),
            Weight(CampaignLocation.LocationSelectionType.HERMIT, Campaign.EffectType.NEUTRAL),
            Weight(CampaignLocation.LocationSelectionType.BOMB, Campaign.EffectType.NEUTRAL),
        },
        starMapEntities = new List<Campaign.DepthInfo.StarMapEntitySpawn>
        {
            Spawn(Pirate, 0.06f, Campaign.EffectType.HARMFUL),
            Spawn(Whale, 0.03f, Campaign.EffectType.HARMFUL),
            Spawn(Twister, 0.03f, Campaign.EffectType.NEUTRAL),
            Spawn(Whirlpool, 0.02f, Campaign.EffectType.HARMFUL),
            Spawn(Treasure, 0.03f, Campaign.EffectType.BENEFICIAL),
            Spawn(Supply, 0.03f, Campaign.EffectType.BENEFICIAL),
            Spawn(Tydy, 0.03f, Campaign.EffectType.NEUTRAL, PlatformManager.DLC.TYDY),
            Spawn(Debris, 0.05f, Campaign.EffectType.NEUTRAL),
        },
        healthTerminalAmount = 200f,
    };

    /// <summary>
    /// Every non-level type weighs 1, so a depth's odds depend only on which types it lists.
    /// </summary>
    static Campaign.DepthInfo.NonLevelSelectionWeight Weight(CampaignLocation.LocationSelectionType type, Campaign.EffectType effect) =>
        new Campaign.DepthInfo.NonLevelSelectionWeight { selectionType = type, weight = 1f, effectType = effect };

    /// <summary>
    /// Every spawn needs a horizontal distance of at least 3. dlc defaults to BASE, and only Tydy
    /// passes TYDY.
    /// </summary>
    static Campaign.DepthInfo.StarMapEntitySpawn Spawn(StarMapEntity prefab, float chance, Campaign.EffectType effect, PlatformManager.DLC dlc = PlatformManager.DLC.BASE) =>
        new Campaign.DepthInfo.StarMapEntitySpawn { prefab = prefab, chance = chance, minHorizontalDistance = 3, effectType = effect, dlc = dlc };

    /// A ship trait; one of a group doesn't stack with another of it; modules: one of them aboard.
    static ShipTrait Trait(ShipTrait.Tag tag, ShipTrait.Alignment alignment, ShipTrait.TagGroup group, bool tutorialOnly = false,
        ShipTrait.Rarity rarity = ShipTrait.Rarity.NORMAL, string[] modules = null) =>
        new ShipTrait { tag = tag, alignment = alignment, tutorialOnly = tutorialOnly, rarity = rarity, requiresModule = (modules ?? new string[0]).ToList(), tagGroups = group == ShipTrait.TagGroup.NONE ? new List<ShipTrait.TagGroup>() : new List<ShipTrait.TagGroup> { group } };

    /// <summary>
    /// Each crew tuple becomes an EnemyGroup with its fixed min and max, and the spoofed population
    /// list starts empty.
    /// </summary>
    static Campaign.TutorialLocation Tutorial(string scene, PartItem part, List<ShipTrait.Tag> traits, params (GameObject prefab, int min, int max)[] crew) =>
        new Campaign.TutorialLocation
        {
            scene = scene, guaranteedItem = part, traitTags = traits, spoofedPopulations = new List<LevelInstance.Population>(),
            enemyGroups = crew.Select(c => new Campaign.DepthInfo.EnemyGroup { prefab = c.prefab, min = c.min, max = c.max }).ToList(),
        };

    /// A fixed-price stop: costs and benefits as (unit, min, max), and health ranges.
    static SimpleTransactionCampaignLocation Trade(string title, CampaignLocation.LocationSelectionType type,
        (FL_UnitType unit, int min, int max)? cost, (FL_UnitType unit, int min, int max)? benefit, int minHealthCost, int maxHealthCost, int minHealthGain, int maxHealthGain) =>
        Location<SimpleTransactionCampaignLocation>(title, type, l =>
        {
            // The title is the same string as the prefab name.
            l.title = title;
            // Cost and benefit both go through Payload, so a health range sits next to the units
            // in the same payload.
            l.cost = Payload(cost, minHealthCost, maxHealthCost);
            l.benefit = Payload(benefit, minHealthGain, maxHealthGain);
            l.eventDisplayConfig = l.acePilotEventDisplayConfig = EventConfig;
            l.eventIllustration = EventArt; l.acePilotEventIllustration = EventArt;
            // The audio event is built from the title, so FuelStop plays "Play_Starmap_FuelStop".
            // Renaming a stop also renames its audio event.
            l.eventAudioEvent = "Play_Starmap_" + title;
        });

    /// <summary>
    /// A null units argument gives an empty unit list; otherwise the list holds exactly one
    /// UnitGroup.
    /// </summary>
    static SimpleTransactionCampaignLocation.Payload Payload((FL_UnitType unit, int min, int max)? units, int minHealth, int maxHealth) => new SimpleTransactionCampaignLocation.Payload
    {
        units = units == null ? new List<SimpleTransactionCampaignLocation.Payload.UnitGroup>() : new List<SimpleTransactionCampaignLocation.Payload.UnitGroup>
        {
            new SimpleTransactionCampaignLocation.Payload.UnitGroup { type = units.Value.unit, minCount = units.Value.min, maxCount = units.Value.max },
        },
        minHealth = minHealth, maxHealth = maxHealth,
    };

    /// <summary>
    /// selectionType is set before setup runs, so setup sees it and could change it. The picture is
    /// looked up under the prefab's own name.
    /// </summary>
    static T Location<T>(string name, CampaignLocation.LocationSelectionType type, Action<T> setup) where T : CampaignLocation =>
        Content.Prefab<T>(name, l => { l.selectionType = type; setup(l); }, Content.Picture(name));

    /// <summary>
    /// The name sets entityName and the RTPC key, for example "Starmap_Pirate_Distance", as well as
    /// the picture. setup runs last, so it can overwrite these defaults.
    /// </summary>
    static T Ship<T>(string name, Action<T> setup) where T : ShipStarMapEntity => Content.Prefab<T>(name, e =>
    {
        e.entityName = name; e.RTPC = "Starmap_" + name + "_Distance";
        // The travel curve is linear, from 0 at time 0 to 1 at time 1.
        e.travelCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        setup(e);
    }, Content.Picture(name));
}
