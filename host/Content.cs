// The game's content in its plainest working form, made once a boot by Build (Scenes.Register):
// the item assets (unit types, ammo, weapons, parts, components, junk) as static members, blank
// placeholder art, and makers of the per-object data (upgrades, traits, photos, campaign modes) that
// scenes and prefabs hold their own copies of. Names are the ones the game looks up; their texts are
// terms in src/I2/Loc/Terms.csv.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;

static class Content
{
    // Units the game looks up by name.
    public static FL_UnitType Fuel, Food, Warp, Torpedo, FurnaceKey, Nanobot, Resurrect, STEVKey, CitizenCard, HR, Biscuit;
    public static ComponentItem BioMass, CPU, EnergyCell, Plastic, Duranium;
    public static AmmoItem PistolBullet, ShotgunShell, LaserCharge, Nail, PoisonDart, RadDart, Grenade, Mine, Decoy, PowerPack, TeleporterCharge, VacCharge;
    // Weapons: Pistol and Shotgun (primary), DartGun (secondary), GrenadeThrower (tool, thrown), Foon (melee, no ammo).
    public static FL_UnitBankType Pistol, Shotgun, DartGun, GrenadeThrower, Foon;
    // MineThrower (tool, thrown: sticky mines) and RadDartGun (secondary: radiation darts).
    public static FL_UnitBankType MineThrower, RadDartGun;
    // Parts found on ships: minor (Spring, CircuitBoard) and major (built from components: Lens,
    // Battery, Gearbox, and the drone controller that the first tutorial ship holds).
    public static PartItem Spring, Lens, Battery, Gearbox, CircuitBoard, DroneController;
    public static JunkItem Scrap, Teapot;
    /// The progress parts of each depth (0 to 4), the parts of DepthProgress_L1 to _L5.
    public static PartItem[][] ProgressParts;

    public static FL_UnitType[] Units, Components;
    public static AmmoItem[] Ammo;
    public static FL_UnitBankType[] Weapons;
    public static PartItem[] Parts;

    // Placeholder art (the blank one has no name: the screen lists no picture of it).
    public static Texture2D BlankTexture, PhotoTexture;
    public static Sprite BlankSprite;
    public static TextMeshPro TitleFont, BodyFont, ButtonFont, LargeButtonFont, SmallFont, SliderLabelFont;

    public static void Build()
    {
        BlankTexture = new Texture2D(64, 64);
        PhotoTexture = new Texture2D(256, 320) { name = "Photo" };
        BlankSprite = Sprite.Create(BlankTexture, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
        TitleFont = Font("TitleFont", 64f);
        BodyFont = Font("BodyFont", 36f);
        ButtonFont = Font("ButtonFont", 36f);
        LargeButtonFont = Font("LargeButtonFont", 48f);
        SmallFont = Font("SmallFont", 28f);
        // A slider's name stands right-aligned in the box that ends beside the slider.
        SliderLabelFont = Font("SliderLabelFont", 28f, TextAlignmentOptions.MidlineRight);

        Fuel = Unit<FL_UnitType>("Fuel"); Food = Unit<FL_UnitType>("Food"); Warp = Unit<FL_UnitType>("Warp");
        Torpedo = Unit<FL_UnitType>("Torpedo"); FurnaceKey = Unit<FL_UnitType>("FurnaceKey");
        Nanobot = Unit<FL_UnitType>("Nanobot"); Resurrect = Unit<FL_UnitType>("Resurrect");
        STEVKey = Unit<FL_UnitType>("STEVKey"); CitizenCard = Unit<FL_UnitType>("CitizenCard");
        HR = Unit<FL_UnitType>("HR"); Biscuit = Unit<FL_UnitType>("Biscuit");
        Units = new[] { Fuel, Food, Warp, Torpedo, FurnaceKey, Nanobot, Resurrect, STEVKey, CitizenCard, HR, Biscuit };
        // What a mission finds of these is held until the debrief (or lost with the clone).
        foreach (FL_UnitType unit in new[] { Fuel, Food, Warp, Torpedo, FurnaceKey }) unit.missionItem = true;
        // The debrief flies each of these to its column: their icons are named after them.
        foreach (FL_UnitType unit in new[] { Fuel, Food, Warp, Torpedo }) unit.logIcon = Picture(unit.name);

        BioMass = Unit<ComponentItem>("BioMass"); CPU = Unit<ComponentItem>("CPU"); EnergyCell = Unit<ComponentItem>("EnergyCell");
        Plastic = Unit<ComponentItem>("Plastic"); Duranium = Unit<ComponentItem>("Duranium");
        Components = new FL_UnitType[] { Duranium, CPU, Plastic, BioMass, EnergyCell };

        PistolBullet = Unit<AmmoItem>("PistolBullet"); ShotgunShell = Unit<AmmoItem>("ShotgunShell");
        LaserCharge = Unit<AmmoItem>("LaserCharge"); Nail = Unit<AmmoItem>("Nail"); PoisonDart = Unit<AmmoItem>("PoisonDart");
        RadDart = Unit<AmmoItem>("RadDart"); Grenade = Unit<AmmoItem>("Grenade"); Mine = Unit<AmmoItem>("Mine");
        Decoy = Unit<AmmoItem>("Decoy"); PowerPack = Unit<AmmoItem>("PowerPack");
        TeleporterCharge = Unit<AmmoItem>("TeleporterCharge"); VacCharge = Unit<AmmoItem>("VacCharge");
        Ammo = new[] { PistolBullet, ShotgunShell, LaserCharge, Nail, PoisonDart, RadDart, Grenade, Mine, Decoy, PowerPack, TeleporterCharge, VacCharge };
        foreach (AmmoItem ammo in Ammo) ammo.HUDIcon = BlankSprite;

        Pistol = Weapon("Pistol", PistolBullet, 6); Shotgun = Weapon("Shotgun", ShotgunShell, 2);
        DartGun = Weapon("DartGun", PoisonDart, 1); GrenadeThrower = Weapon("GrenadeThrower", Grenade, 1);
        Foon = Weapon("Foon", null, 0);
        MineThrower = Weapon("MineThrower", Mine, 1); RadDartGun = Weapon("RadDartGun", RadDart, 1);
        Weapons = new[] { Pistol, Shotgun, DartGun, GrenadeThrower, Foon, MineThrower, RadDartGun };

        Spring = Part<PartItem>("Spring", 0, null, (Plastic, 1));
        CircuitBoard = Part<PartItem>("CircuitBoard", 1, null, (CPU, 1));
        Lens = Part<PartItem>("Lens", 0, new[] { (Plastic, 2), (CPU, 1) }, (Plastic, 1));
        Battery = Part<PartItem>("Battery", 0, new[] { (EnergyCell, 2) }, (EnergyCell, 1));
        Gearbox = Part<PartItem>("Gearbox", 1, new[] { (Duranium, 2) }, (Duranium, 1));
        DroneController = Part<PartItem>("DroneController", 0, new[] { (CPU, 1), (Plastic, 1) }, (CPU, 1));
        Scrap = Part<JunkItem>("Scrap", 0, null, (Duranium, 1));
        Teapot = Part<JunkItem>("Teapot", 0, null, (BioMass, 1));
        string[][] progress =
        {
            new[] { "DotMatrixPrinter", "IDCard" },
            new[] { "WiringDiagram", "TacticalComputer", "MouseBall" },
            new[] { "CryoFluid", "CoolPops", "WaterBasedLubricant" },
            new[] { "RouletteWheel", "AtomicClock", "Handset" },
            new[] { "Ink", "CNTStamp", "Laminator" },
        };
        // Progress parts are major parts (built from components, never recycled as junk).
        ProgressParts = progress.Select((names, depth) => names.Select(n => Part<PartItem>(n, depth, new[] { (CPU, 2) }, (CPU, 1))).ToArray()).ToArray();
        Parts = new[] { Spring, CircuitBoard, Lens, Battery, Gearbox, DroneController, Scrap, Teapot }.Concat(ProgressParts.SelectMany(p => p)).ToArray();
    }

    /// A font: a TextMeshPro prefab that the immediate-mode UI copies for each text it draws, its
    /// text in the middle of the box it is drawn in unless the game or the font aligns it otherwise.
    public static TextMeshPro Font(string name, float size, TextAlignmentOptions alignment = TextAlignmentOptions.Center) => EngineLoop.Asset(() =>
    {
        var go = new GameObject(name);
        TextMeshPro font = go.AddComponent<TextMeshPro>();
        font.fontSize = size;
        font.alignment = alignment;
        return go;
    }).GetComponent<TextMeshPro>();

    static T Unit<T>(string name) where T : FL_UnitType, new() =>
        new T { name = name, DisplayName = name, logIcon = BlankSprite };

    static FL_UnitBankType Weapon(string name, AmmoItem ammo, int capacity) =>
        new FL_UnitBankType { name = name, DisplayName = name, Unit = ammo, Capacity = capacity, HUDIcon = BlankSprite };

    static T Part<T>(string name, int depth, (ComponentItem item, int count)[] construct, params (ComponentItem item, int count)[] destruct) where T : PartItem, new()
    {
        T part = Unit<T>(name);
        // A part's icon is named after it: it flies from the crates to the profile, and marks its ship.
        part.logIcon = Picture(name);
        part.foundAtDepth = depth;
        part.constructComponents = (construct ?? new (ComponentItem, int)[0]).Select(c => new PartItem.ComponentCount { componentItem = c.item, count = c.count }).ToArray();
        part.destructComponents = destruct.Select(c => new PartItem.ComponentCount { componentItem = c.item, count = c.count }).ToArray();
        return part;
    }

    /// The upgrades of a player's workbench: the starting weapons (no parts, built at once), the
    /// others built from major parts (the debrief recycles minor ones; the monster scanner among
    /// them), and the five progress upgrades, one a depth.
    public static Upgrade[] MakeUpgrades()
    {
        var list = new List<Upgrade>
        {
            MakeUpgrade("Pistol_L1", Upgrade.Slot.PRIMARY, null),
            MakeUpgrade("DartGun_L1", Upgrade.Slot.SECONDARY, null),
            MakeUpgrade("Shotgun_L1", Upgrade.Slot.PRIMARY, null, Gearbox, Lens),
            MakeUpgrade("GrenadeThrower_L1", Upgrade.Slot.TOOL, null, Gearbox),
            MakeUpgrade("PistolAmmo_L1", Upgrade.Slot.NONE, "Pistol_L1", Gearbox),
            MakeUpgrade("Health_L1", Upgrade.Slot.NONE, null, Battery, DroneController),
            MakeUpgrade("Health_L2", Upgrade.Slot.NONE, "Health_L1", Battery, Gearbox),
            MakeUpgrade("Health_L3", Upgrade.Slot.NONE, "Health_L2", Battery, Lens),
            MakeUpgrade("Health_L4", Upgrade.Slot.NONE, "Health_L3", Battery, Gearbox, Lens),
            MakeUpgrade("Health_L5", Upgrade.Slot.NONE, "Health_L4", Battery, Battery, Gearbox),
            MakeUpgrade("Resurrect_L1", Upgrade.Slot.NONE, null, DroneController),
            MakeUpgrade("Resurrect_L2", Upgrade.Slot.NONE, "Resurrect_L1", Battery, Lens),
            // The scanner that lets the workbench locate a part on the star map.
            MakeUpgrade("MonsterScan_L1", Upgrade.Slot.NONE, null, DroneController, Lens),
            // The mine thrower and the rad dart gun, and the ammo their ships then hold.
            MakeUpgrade("MineThrower_L1", Upgrade.Slot.TOOL, null, Gearbox, Battery),
            MakeUpgrade("RadDartGun_L1", Upgrade.Slot.SECONDARY, null, Lens, Battery),
            MakeUpgrade("MineThrowerAmmo_L1", Upgrade.Slot.NONE, "MineThrower_L1", Gearbox),
            MakeUpgrade("RadDartGunAmmo_L1", Upgrade.Slot.NONE, "RadDartGun_L1", DroneController),
            // The rifter (a tool) and the shield (secondary), and the ammo that ships then hold for
            // the dart gun, the shotgun, the grenade thrower, the shield and the rifter.
            MakeUpgrade("Rifter_L1", Upgrade.Slot.TOOL, null, Lens, Gearbox),
            MakeUpgrade("Shield_L1", Upgrade.Slot.SECONDARY, null, Battery, Gearbox),
            MakeUpgrade("DartGunAmmo_L1", Upgrade.Slot.NONE, "DartGun_L1", Lens),
            MakeUpgrade("ShotgunAmmo_L1", Upgrade.Slot.NONE, "Shotgun_L1", Gearbox),
            MakeUpgrade("GrenadeThrowerAmmo_L1", Upgrade.Slot.NONE, "GrenadeThrower_L1", Battery),
            MakeUpgrade("ZapperAmmo_L1", Upgrade.Slot.NONE, "Shield_L1", Battery),
            MakeUpgrade("TeleporterAmmo_L1", Upgrade.Slot.NONE, "Rifter_L1", Lens),
            // What the clone keeps and resists, what the star map gives, what a container adds.
            MakeUpgrade("HealthRecovery_L1", Upgrade.Slot.NONE, null, Battery, Lens),
            MakeUpgrade("Rebreather_L1", Upgrade.Slot.NONE, null, Gearbox, Battery),
            MakeUpgrade("RadResist_L1", Upgrade.Slot.NONE, null, Lens, Gearbox),
            MakeUpgrade("FireResist_L1", Upgrade.Slot.NONE, null, Gearbox, Gearbox),
            MakeUpgrade("ToxicResist_L1", Upgrade.Slot.NONE, null, Lens, Lens),
            MakeUpgrade("OilResist_L1", Upgrade.Slot.NONE, null, Battery, Battery),
            MakeUpgrade("Scavenger_L1", Upgrade.Slot.NONE, null, DroneController, Gearbox),
            MakeUpgrade("FuelGenerate_L1", Upgrade.Slot.NONE, null, Battery, Battery, Lens),
            MakeUpgrade("FuelRespawn_L1", Upgrade.Slot.NONE, null, Battery, Gearbox, Lens),
            MakeUpgrade("AmmoRespawn_L1", Upgrade.Slot.NONE, null, Gearbox, Lens),
            // The older star map's scanners: the ship's class, then its featured part.
            MakeUpgrade("ShipScan_L1", Upgrade.Slot.NONE, null, Lens),
            MakeUpgrade("PartsScan_L1", Upgrade.Slot.NONE, "ShipScan_L1", Lens, DroneController),
        };
        for (int depth = 0; depth < ProgressParts.Length; depth++)
        {
            Upgrade progress = MakeUpgrade("DepthProgress_L" + (depth + 1), Upgrade.Slot.NONE, depth > 0 ? "DepthProgress_L" + depth : null, ProgressParts[depth]);
            progress.isProgress = true;
            list.Add(progress);
        }
        return list.ToArray();
    }

    static Upgrade MakeUpgrade(string name, Upgrade.Slot slot, string prerequisite, params PartItem[] parts) => new Upgrade
    {
        internalName = name, slot = slot, workbenchTexture = Picture(name).texture,
        // A clone's maximum health is worked out afresh from its traits, then every health level adds to it.
        reapplyToNewCharacter = name.StartsWith("Health_"),
        parts = new List<PartItem>(parts),
        prerequisites = prerequisite == null ? new List<string>() : new List<string> { prerequisite },
    };

    /// A trait for each tag that the game gives an effect, of the alignment that effect implies: the
    /// opposites in pairs of one tag group, the hacking traits and the security's notice grouped too.
    /// Colour blindness (the world graded in fewer colours) neither helps nor hinders: it is the
    /// neutral trait that a twister may draw; a generated clone gets a positive and a negative one.
    public static CharacterTraits MakeTraits() => new CharacterTraits
    {
        traits = new[]
        {
            Trait(CharacterTrait.Tag.BRAWNY, CharacterTrait.TagGroup.HEALTH, CharacterTrait.Alignment.POSITIVE),
            Trait(CharacterTrait.Tag.PUNY, CharacterTrait.TagGroup.HEALTH, CharacterTrait.Alignment.NEGATIVE),
            Trait(CharacterTrait.Tag.DEADEYE, CharacterTrait.TagGroup.AIM, CharacterTrait.Alignment.POSITIVE),
            Trait(CharacterTrait.Tag.WILD_SHOT, CharacterTrait.TagGroup.AIM, CharacterTrait.Alignment.NEGATIVE),
            Trait(CharacterTrait.Tag.FLEET_FOOT, CharacterTrait.TagGroup.SPEED, CharacterTrait.Alignment.POSITIVE),
            Trait(CharacterTrait.Tag.SLUGGARD, CharacterTrait.TagGroup.SPEED, CharacterTrait.Alignment.NEGATIVE),
            Trait(CharacterTrait.Tag.SHALLOW_BREATHER, CharacterTrait.TagGroup.OXYGEN, CharacterTrait.Alignment.POSITIVE),
            Trait(CharacterTrait.Tag.HEAVY_BREATHER, CharacterTrait.TagGroup.OXYGEN, CharacterTrait.Alignment.NEGATIVE),
            Trait(CharacterTrait.Tag.SMALL_APPETITE, CharacterTrait.TagGroup.APPETITE, CharacterTrait.Alignment.POSITIVE),
            Trait(CharacterTrait.Tag.LARGE_APPETITE, CharacterTrait.TagGroup.APPETITE, CharacterTrait.Alignment.NEGATIVE),
            Trait(CharacterTrait.Tag.RECYCLER, CharacterTrait.TagGroup.NONE, CharacterTrait.Alignment.POSITIVE),
            Trait(CharacterTrait.Tag.SIXTH_SENSE, CharacterTrait.TagGroup.NONE, CharacterTrait.Alignment.POSITIVE),
            Trait(CharacterTrait.Tag.LOCKPICKER, CharacterTrait.TagGroup.HACK, CharacterTrait.Alignment.POSITIVE),
            Trait(CharacterTrait.Tag.AUTHORITATIVE, CharacterTrait.TagGroup.HACK, CharacterTrait.Alignment.POSITIVE),
            Trait(CharacterTrait.Tag.LOW_PROFILE, CharacterTrait.TagGroup.SECURITY_VISIBILITY, CharacterTrait.Alignment.POSITIVE),
            Trait(CharacterTrait.Tag.KNOWN_FELON, CharacterTrait.TagGroup.SECURITY_VISIBILITY, CharacterTrait.Alignment.NEGATIVE),
            Trait(CharacterTrait.Tag.READY_FOR_ANYTHING, CharacterTrait.TagGroup.NONE, CharacterTrait.Alignment.POSITIVE),
            Trait(CharacterTrait.Tag.FORWARD_THINKER, CharacterTrait.TagGroup.NONE, CharacterTrait.Alignment.POSITIVE),
            Trait(CharacterTrait.Tag.DEEP_POCKETS, CharacterTrait.TagGroup.NONE, CharacterTrait.Alignment.POSITIVE),
            Trait(CharacterTrait.Tag.BARGAIN_HUNTER, CharacterTrait.TagGroup.NONE, CharacterTrait.Alignment.POSITIVE),
            Trait(CharacterTrait.Tag.ACE_PILOT, CharacterTrait.TagGroup.NONE, CharacterTrait.Alignment.POSITIVE),
            Trait(CharacterTrait.Tag.EVASIVE_FLYER, CharacterTrait.TagGroup.NONE, CharacterTrait.Alignment.POSITIVE),
            Trait(CharacterTrait.Tag.POWER_ENGINEER, CharacterTrait.TagGroup.NONE, CharacterTrait.Alignment.POSITIVE),
            Trait(CharacterTrait.Tag.NAVIGATOR, CharacterTrait.TagGroup.NONE, CharacterTrait.Alignment.POSITIVE),
            Trait(CharacterTrait.Tag.STEV_FRIEND, CharacterTrait.TagGroup.NONE, CharacterTrait.Alignment.POSITIVE),
            Trait(CharacterTrait.Tag.BISCUIT_SCROUNGER, CharacterTrait.TagGroup.NONE, CharacterTrait.Alignment.POSITIVE),
            Trait(CharacterTrait.Tag.STICKY_FEET, CharacterTrait.TagGroup.NONE, CharacterTrait.Alignment.POSITIVE),
            Trait(CharacterTrait.Tag.INSURED, CharacterTrait.TagGroup.NONE, CharacterTrait.Alignment.POSITIVE),
            Trait(CharacterTrait.Tag.YAHOO, CharacterTrait.TagGroup.NONE, CharacterTrait.Alignment.NEGATIVE),
            Trait(CharacterTrait.Tag.DISORIENTED, CharacterTrait.TagGroup.NONE, CharacterTrait.Alignment.NEGATIVE),
            Trait(CharacterTrait.Tag.SLEEPY, CharacterTrait.TagGroup.NONE, CharacterTrait.Alignment.NEGATIVE),
            Trait(CharacterTrait.Tag.HEEDLESS, CharacterTrait.TagGroup.NONE, CharacterTrait.Alignment.NEGATIVE),
            Trait(CharacterTrait.Tag.ILL_PREPARED, CharacterTrait.TagGroup.NONE, CharacterTrait.Alignment.NEGATIVE),
            Trait(CharacterTrait.Tag.COLOR_BLIND, CharacterTrait.TagGroup.NONE, CharacterTrait.Alignment.NEUTRAL),
        },
    };

    static CharacterTrait Trait(CharacterTrait.Tag tag, CharacterTrait.TagGroup group, CharacterTrait.Alignment alignment) =>
        new CharacterTrait { tag = tag, tagGroup = group, alignment = alignment };

    /// The clones' photos: a default set (no trait) and one for puny clones.
    public static List<Photos> MakePhotos() => new List<Photos>
    {
        PhotoSet(CharacterTrait.Tag.NONE, 0f, "Male1", "Male2", "Female1", "Female2"),
        PhotoSet(CharacterTrait.Tag.PUNY, 1f, "PunyMale", "PunyFemale"),
    };

    static Photos PhotoSet(CharacterTrait.Tag trait, float priority, params string[] names) => new Photos
    {
        trait = trait, priority = priority,
        male = names.Where(n => !n.Contains("Female")).Select(n => (Texture)new Texture2D(256, 320) { name = "Photo" + n }).ToList(),
        female = names.Where(n => n.Contains("Female")).Select(n => (Texture)new Texture2D(256, 320) { name = "Photo" + n }).ToList(),
    };

    /// The regular campaign.
    public static CampaignMode MakeDefaultMode() => new CampaignMode { internalName = "Default", modifiers = new List<CampaignMode.Modifier>() };

    /// The workplace challenges: Brittle opens after a completion, the others also need points.
    public static CampaignMode[] MakeChallengeModes() => new[]
    {
        Challenge("Brittle", 0, (CampaignMode.Modifier.Key.BRITTLE_PLAYER, 1f)),
        Challenge("Slippery", 3, (CampaignMode.Modifier.Key.PERMANENTLY_SLIPPERY_PLAYER, 1f)),
        // The map and its parts: depths two lanes deep of which only the first holds anything,
        // the first progress part three columns on, the later ones as close as they fit, one or
        // two major parts a ship and a single part to each upgrade.
        Challenge("Flotsam", 5, (CampaignMode.Modifier.Key.DEPTH_SIZE, 2f), (CampaignMode.Modifier.Key.FLOTSAM, 1f),
            (CampaignMode.Modifier.Key.FIRST_PART_DISTANCE, 3f), (CampaignMode.Modifier.Key.CLOSE_PARTS, 1f),
            (CampaignMode.Modifier.Key.MAJOR_PART_COUNT, 1.5f), (CampaignMode.Modifier.Key.MAX_PARTS_PER_UPGRADE, 1f)),
        // What a location is: wormholes and empty space anywhere, from the first columns on, fewer
        // ships, and half the roads between depths gone.
        Challenge("Uncharted", 8, (CampaignMode.Modifier.Key.WORMHOLE_OVERRIDE_CHANCE, 0.1f),
            (CampaignMode.Modifier.Key.EMPTY_LOCATION_OVERRIDE_CHANCE, 0.15f), (CampaignMode.Modifier.Key.ALLOW_EARLY_NON_LEVEL_LOCATIONS, 1f),
            (CampaignMode.Modifier.Key.SHIP_LOCATION_CHANCE, 0.4f), (CampaignMode.Modifier.Key.DEPTH_CROSSING_CULL_CHANCE, 0.5f)),
        // The star map hides each ship's crew and traits, and every clone is disoriented.
        Challenge("BlindJump", 10, CharacterTrait.Tag.DISORIENTED, Campaign.WeaponRestriction.NONE,
            (CampaignMode.Modifier.Key.ALL_NPCS_HIDDEN_IN_STARMAP, 1f), (CampaignMode.Modifier.Key.SHIP_TRAITS_HIDDEN_IN_STARMAP, 1f)),
        // The player: tools only, a longer reach, fast doors, the light always on, and the upgrades
        // of a weapon open before the weapon is built.
        Challenge("Handyman", 12, CharacterTrait.Tag.NONE, Campaign.WeaponRestriction.TOOL,
            (CampaignMode.Modifier.Key.BASE_UPGRADES_UNLOCKED, 1f), (CampaignMode.Modifier.Key.ADDITIONAL_INTERACT_DISTANCE, 2f),
            (CampaignMode.Modifier.Key.DOOR_SPEED_OVERRIDE, 12f), (CampaignMode.Modifier.Key.PLAYER_LIGHT_FORCE_ON, 1f)),
        // Every ship with spawnable enemies has an enemy spawner, which starts soon, spawns often
        // and with its other effect.
        Challenge("Infestation", 15, (CampaignMode.Modifier.Key.MIN_NPC_SPAWNERS, 1f), (CampaignMode.Modifier.Key.NPC_SPAWNER_INITIAL_DELAY, 5f),
            (CampaignMode.Modifier.Key.NPC_SPAWNER_MIN_INTERVAL, 10f), (CampaignMode.Modifier.Key.NPC_SPAWNER_MAX_INTERVAL, 15f),
            (CampaignMode.Modifier.Key.NPC_SPAWNER_ALT_EFFECTS, 1f)),
        // Every enemy is a boss, and an unalerted one sees twenty units.
        Challenge("Bosses", 20, (CampaignMode.Modifier.Key.ALL_BOSS, 1f), (CampaignMode.Modifier.Key.MONSTER_VISION_RANGE_OVERRIDE, 20f)),
    };

    static CampaignMode Challenge(string name, int points, params (CampaignMode.Modifier.Key key, float value)[] modifiers) =>
        Challenge(name, points, CharacterTrait.Tag.NONE, Campaign.WeaponRestriction.NONE, modifiers);

    static CampaignMode Challenge(string name, int points, CharacterTrait.Tag trait, Campaign.WeaponRestriction weapons,
        params (CampaignMode.Modifier.Key key, float value)[] modifiers) => new CampaignMode
    {
        internalName = name, releaseGroup = CampaignMode.ReleaseGroup.WORKPLACE_CHALLENGES, pointsRequired = points,
        fixedCharacterTrait = trait, weaponRestriction = weapons,
        modifiers = modifiers.Select(m => new CampaignMode.Modifier { key = m.key, value = m.value }).ToList(),
    };

    /// Placeholder art that the screen lists by its name (a picture a player points at).
    public static Sprite Picture(string name) => Sprite.Create(new Texture2D(64, 64) { name = name }, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));

    /// A curve from start to end over length seconds.
    public static AnimationCurve Curve(float start, float end, float length = 1f) =>
        new AnimationCurve(new Keyframe(0f, start), new Keyframe(length, end));

    /// A prefab with one component: placeholder art where it holds art (the picture when given),
    /// then its own values, then the serialiser's defaults.
    public static T Prefab<T>(string name, System.Action<T> setup, Sprite picture = null) where T : MonoBehaviour => Inspector.Fill(EngineLoop.Asset(() =>
    {
        T component = new GameObject(name).AddComponent<T>();
        Art(component, picture);
        setup(component);
        return component.gameObject;
    })).GetComponent<T>();

    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// Placeholder art for the serialised fields an inspector would have art in, where unset: blank
    /// textures and sprites, the body font, curves rising from 0 to 1 over a second, and the same
    /// inside the serialisable objects and structs the component holds.
    public static void Art(object target, Sprite picture = null, int depth = 0)
    {
        if (depth > 4) return;
        for (System.Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
            {
                if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                System.Type ft = f.FieldType;
                object value = f.GetValue(target);
                if (ft == typeof(Texture) || ft == typeof(Texture2D)) { if (value == null) f.SetValue(target, picture != null ? picture.texture : BlankTexture); }
                else if (ft == typeof(Sprite)) { if (value == null) f.SetValue(target, picture ?? BlankSprite); }
                else if (ft == typeof(TextMeshPro)) { if (value == null) f.SetValue(target, BodyFont); }
                else if (ft == typeof(Material)) { if (value == null) f.SetValue(target, new Material { name = f.Name }); }
                else if (ft == typeof(AnimationCurve)) { if (value == null || ((AnimationCurve)value).length == 0) f.SetValue(target, Curve(0f, 1f)); }
                else if (ft.IsSerializable && !ft.IsPrimitive && !ft.IsEnum && ft.Namespace == null && !typeof(UnityEngine.Object).IsAssignableFrom(ft))
                {
                    // The game's own serialisable classes and structs (a struct is filled as a copy, then put back).
                    if (value == null && !ft.IsValueType && ft.GetConstructor(System.Type.EmptyTypes) != null) value = System.Activator.CreateInstance(ft);
                    if (value == null) continue;
                    Art(value, picture, depth + 1);
                    f.SetValue(target, value);
                }
            }
    }
}
