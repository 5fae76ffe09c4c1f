// The level content in its plainest working form, made once a boot by Build (Scenes.Register): the
// loot rates (Resources "LootDropRates"), the ship levels the campaign boards, each described once
// (its scene's modules, built by ShipScenes, and its summary among "AllLevelSummaries" that the
// campaign reads, both from the same specification), and each ship's level generator spawn groups
// (the player's arrival, fuel, the ship's exit, and its terminals at the modules' terminal points).
// A level's allowances of turrets, cameras, security robots, enemy spawners and hazards are what
// the campaign's depths fill; a module's fixed fittings are named in its specification. The
// derelict tug has no Powerplant module (its power is always on); the freighter and the lab have
// one (their power may run low, and its terminal switches it back on). The lab has two airlocks
// (ShipEntry modules), which hold its exits. The tug and the freighter end in the modules that the
// upgrades' and the ship traits' rules name, a locker each.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

static class LevelContent
{
    public const string DerelictScene = "Derelict_Tug", FreighterScene = "Derelict_Freighter", LabScene = "Derelict_Lab";
    public const int Depths = 5;

    /// A module of a ship: what its scene object holds and what its summary says.
    public class ModuleSpec
    {
        public int id;
        public string name;
        public Vector3 position;
        public int containers;
        public int lootSpawns;
        public List<Module.LootTableEntry> loot;
        /// Its fixed fittings, which ShipScenes places in the module's room.
        public string[] fittings = new string[0];
    }

    /// A ship level: its scene, its level info and its modules.
    public class ShipSpec
    {
        public string scene;
        public LevelInfo.Data info;
        public ModuleSpec[] modules;
        /// The level generator's groups: what every ship's generator places, then the ship's terminals.
        public List<LevelGenerator.SpawnGroup> spawnGroups;
    }

    public static ShipSpec Derelict, Freighter, Lab;
    public static ShipSpec[] Ships;
    public static ModuleSpec[] DerelictModules => Derelict.modules;
    public static GameObject STEV;

    public static void Build()
    {
        Resources.Register("LootDropRates", EngineLoop.Asset(DropRates));
        STEV = EngineLoop.Asset(() => Inspector.Fill(ShipParts.Exit("STEV")));
        var common = new List<LevelGenerator.SpawnGroup>
        {
            Group(SpawnPoint.Category.Player, PlayerPrefab.Prefab, 1, 1),
            Group(SpawnPoint.Category.Consumable, MissionPrefabs.Get("FuelPickup"), 1, 2),
            // The exit near the arrival; those farther than 10 units are kept aside as alternatives.
            Group(SpawnPoint.Category.Exit, STEV, 1, 1, 10f),
        };
        List<LevelGenerator.SpawnGroup> Terminals(params string[] terminals) =>
            common.Concat(terminals.Select(t => Group(SpawnPoint.Category.Terminal, MissionPrefabs.Get(t), 1, 1))).ToList();

        Derelict = Ship(DerelictScene, Info("Tug", "Bucket", ShipOrganization.WCG, LevelInfoData.LevelSize.SMALL),
            Terminals("HealthTerminal", "BuyTerminal", "TorpedoTerminal", "CharacterTerminal", "MapTerminal", "SanitationTerminal"),
            Module(0, "Crew", new Vector3(0f, 0f, 0f), 2, 1,
                Loot(Content.Food), Loot(Content.PistolBullet), Loot(Content.Spring), Loot(Content.Teapot)).Fit("Prompts"),
            Module(1, "Cargo", new Vector3(12f, 0f, 0f), 3, 1,
                Loot(Content.ShotgunShell), Loot(Content.PoisonDart), Loot(Content.Scrap), Loot(Content.Lens), Loot(Content.Battery),
                Loot(Content.ProgressParts[0][0]), Loot(Content.ProgressParts[1][0]), Loot(Content.ProgressParts[2][0])).Fit("Grate", "Ambush", "Security", "Screw"),
            Module(2, "Bridge", new Vector3(24f, 0f, 0f), 2, 1,
                Loot(Content.Fuel), Loot(Content.CircuitBoard), Loot(Content.Gearbox), Loot(Content.DroneController),
                Loot(Content.ProgressParts[3][0]), Loot(Content.ProgressParts[4][0])),
            Module(3, "Surgery", new Vector3(36f, 0f, 0f), 1, 0),
            Module(4, "Detention", new Vector3(48f, 0f, 0f), 1, 0),
            Module(5, "Cabins", new Vector3(60f, 0f, 0f), 1, 0),
            Module(6, "Ion Engine", new Vector3(72f, 0f, 0f), 1, 0));
        Freighter = Ship(FreighterScene, Info("Freighter", "Freighter", ShipOrganization.CNT, LevelInfoData.LevelSize.MED, Content.Fuel),
            Terminals("HealthTerminal", "BuyMaterialsTerminal", "OxygenTerminal", "HeartstarterTerminal", "SecurityTerminal"),
            Module(0, "Breakroom", new Vector3(0f, 0f, 0f), 1, 1,
                Loot(Content.Food), Loot(Content.Fuel), Loot(Content.CircuitBoard)),
            Module(1, "Cargo", new Vector3(12f, 0f, 0f), 3, 2,
                Loot(Content.Fuel), Loot(Content.ShotgunShell), Loot(Content.Mine), Loot(Content.Scrap), Loot(Content.Battery),
                Loot(Content.ProgressParts[0][0]), Loot(Content.ProgressParts[1][0]), Loot(Content.ProgressParts[2][0])).Fit("Grate", "Ambush", "Security"),
            Module(2, "Powerplant", new Vector3(24f, 0f, 0f), 1, 1,
                Loot(Content.PistolBullet), Loot(Content.Gearbox), Loot(Content.ProgressParts[3][0]), Loot(Content.ProgressParts[4][0])).Fit("Spawners", "Furnace"),
            Module(3, "Bomb", new Vector3(36f, 0f, 0f), 1, 0),
            Module(4, "Probe Bay", new Vector3(48f, 0f, 0f), 1, 0),
            Module(5, "Janitorial", new Vector3(60f, 0f, 0f), 1, 0),
            Module(6, "Warp Engine", new Vector3(72f, 0f, 0f), 1, 0));
        Lab = Ship(LabScene, Info("Lab", "Lab", ShipOrganization.OTO, LevelInfoData.LevelSize.MED, Content.Food),
            Terminals("HealthTerminal", "CharacterTerminal", "BuyMaterialsTerminal", "SecurityTerminal"),
            Module(0, "Lab", new Vector3(0f, 0f, 0f), 2, 1,
                Loot(Content.PoisonDart), Loot(Content.Mine), Loot(Content.Lens), Loot(Content.Spring),
                Loot(Content.ProgressParts[0][0]), Loot(Content.ProgressParts[1][0]), Loot(Content.ProgressParts[2][0])).Fit("PirateRadio"),
            Module(1, "Powerplant", new Vector3(12f, 0f, 0f), 1, 1,
                Loot(Content.Food), Loot(Content.Fuel), Loot(Content.PistolBullet), Loot(Content.Battery), Loot(Content.ProgressParts[3][0]), Loot(Content.ProgressParts[4][0])),
            Module(2, "Warp", new Vector3(24f, 0f, 0f), 1, 1,
                Loot(Content.ShotgunShell), Loot(Content.Gearbox), Loot(Content.Teapot)).Fit("WarpRoom"),
            // Its airlocks, where it is entered and left: one by the lab, one beyond the warp module.
            Module(3, "ShipEntry", new Vector3(-12f, 0f, 0f), 0, 0),
            Module(4, "ShipEntry", new Vector3(36f, 0f, 0f), 0, 0));
        Ships = new[] { Derelict, Freighter, Lab };
        // What the destination panel features: a terminal worth naming aboard, and the components
        // a ship is a source of (two or more read as junk), some in plenty.
        Derelict.info.featuredTerminal = MissionPrefabs.Get("TorpedoTerminal");
        Derelict.info.featuredComponents = new[] { Content.Duranium, Content.BioMass };
        Freighter.info.featuredTerminal = MissionPrefabs.Get("HeartstarterTerminal");
        Freighter.info.featuredComponents = new[] { Content.Plastic, Content.CPU };
        Freighter.info.lotsOfComponent = true;
        Lab.info.featuredComponents = new[] { Content.Plastic };
        Lab.info.lotsOfComponent = true;

        Resources.Register("AllLevelSummaries", EngineLoop.Asset(() =>
        {
            var go = new GameObject("AllLevelSummaries");
            LevelSummaryCollection collection = go.AddComponent<LevelSummaryCollection>();
            SceneParts.SetField(collection, "summaries", Ships.Select(Summary).ToList());
            return go;
        }));
        // The editor built the drop lookup when it wrote the summaries.
        LevelSummaryCollection.buildDropLookupForAll();
    }

    static ShipSpec Ship(string scene, LevelInfo.Data info, List<LevelGenerator.SpawnGroup> spawnGroups, params ModuleSpec[] modules) =>
        new ShipSpec { scene = scene, info = info, spawnGroups = spawnGroups, modules = modules };

    /// A ship's level info: one or two enemy groups, up to one turret, camera and security robot
    /// (twice as many on alert), up to one enemy spawner, one hazard (six when irradiated); its
    /// featured loot plentiful.
    static LevelInfo.Data Info(string shipClass, string name, ShipOrganization org, LevelInfoData.LevelSize size, params FL_UnitType[] featured) => new LevelInfo.Data
    {
        shipClass = shipClass, defaultShipName = name, shipOrganization = org,
        size = size, selectionWeight = 1, occurrenceByDepth = new[] { 1f },
        minEnemyGroups = 1, maxEnemyGroups = 2,
        maxTurrets = 1, maxCameras = 1, maxSecurityBots = 1, maxSpawners = 1,
        minRadiation = 1, maxRadiation = 1,
        locationSprite = Content.Picture(shipClass), inaccessibleLocationSprite = Content.Picture(shipClass), explodingSprite = Content.BlankSprite,
        featuredLoot = featured, lotsOfLoot = featured.Select(_ => true).ToArray(),
    };

    /// The loot rates: everything a loot table names, at the normal frequency; ammo, food, fuel and
    /// junk also plentiful, and nanobots only so. Deeper depths are richer in units; parts are as
    /// rare at every depth.
    static GameObject DropRates()
    {
        var go = new GameObject("LootDropRates");
        LootDropRates rates = go.AddComponent<LootDropRates>();
        void Add(vp_UnitType type, LootDropRates.Frequency frequency, float chance, int minCount, int maxCount, int maxInstances = 1) =>
            rates.rates.Add(new LootDropRates.Entry
            {
                unitType = type, frequency = frequency,
                byDepth = Enumerable.Range(0, Depths).Select(depth => new LootDropRates.DropRate
                {
                    chance = chance, minInstances = 1, maxInstances = maxInstances,
                    minCountPerInstance = minCount, maxCountPerInstance = maxCount + depth,
                }).ToArray(),
            });
        foreach (AmmoItem ammo in Content.Ammo)
        {
            Add(ammo, LootDropRates.Frequency.Normal, 0.5f, 2, 4, 2);
            Add(ammo, LootDropRates.Frequency.Plentiful, 1f, 3, 6, 2);
        }
        Add(Content.Food, LootDropRates.Frequency.Normal, 0.6f, 1, 1);
        Add(Content.Food, LootDropRates.Frequency.Plentiful, 1f, 1, 2);
        Add(Content.Fuel, LootDropRates.Frequency.Normal, 0.5f, 1, 1);
        Add(Content.Fuel, LootDropRates.Frequency.Plentiful, 1f, 1, 2);
        Add(Content.Biscuit, LootDropRates.Frequency.Normal, 1f, 1, 1);
        // Nanobots lie only where a trait caches them (in a probe bay, a janitor's closet).
        Add(Content.Nanobot, LootDropRates.Frequency.Plentiful, 1f, 2, 4);
        foreach (PartItem part in Content.Parts)
        {
            bool major = part.isMajor();
            Add(part, LootDropRates.Frequency.Normal, major ? 0.3f : 0.5f, 1, major ? 1 : 2);
            if (!major) Add(part, LootDropRates.Frequency.Plentiful, 1f, 1, 3, 2);
        }
        return go;
    }

    static ModuleSpec Module(int id, string name, Vector3 position, int containers, int lootSpawns, params Module.LootTableEntry[] loot) =>
        new ModuleSpec { id = id, name = name, position = position, containers = containers, lootSpawns = lootSpawns, loot = loot.ToList() };

    static ModuleSpec Fit(this ModuleSpec module, params string[] fittings)
    {
        module.fittings = fittings;
        return module;
    }

    static Module.LootTableEntry Loot(vp_UnitType type, LootDropRates.Frequency frequency = LootDropRates.Frequency.Normal) =>
        new Module.LootTableEntry { unitType = type, frequency = frequency };

    static LevelGenerator.SpawnGroup Group(SpawnPoint.Category category, GameObject prefab, float min, float max, float maxPlayerDistance = -1f) =>
        new LevelGenerator.SpawnGroup { category = category, prefab = prefab, alts = new Object[0], minCount = min, maxCount = max, maxPlayerDistance = maxPlayerDistance };

    /// What the editor wrote for a level: its modules' loot tables and counts, and, from the loot
    /// rates, the least, most and expected of each item over the ship (at any depth and at each),
    /// and the major parts found at each depth.
    static LevelSummary Summary(ShipSpec ship)
    {
        ModuleSpec[] modules = ship.modules;
        var summary = new LevelSummary
        {
            scene = ship.scene, levelInfoData = ship.info, moduleCount = modules.Length, levelGeneratorSpawnGroups = ship.spawnGroups,
            moduleSummaries = new LevelSummary.ModuleSummaryDictionary(),
            itemsAnyDepth = new LevelSummary.ItemDictionary(),
            itemsAtDepth = Enumerable.Range(0, Depths).Select(_ => new LevelSummary.ItemDictionary()).ToArray(),
            majorPartsAnyDepth = new LevelSummary.PartList(),
            majorPartsAtDepth = Enumerable.Range(0, Depths).Select(_ => new LevelSummary.PartList()).ToArray(),
        };
        foreach (ModuleSpec module in modules)
        {
            summary.moduleSummaries.Add(module.id, new LevelSummary.ModuleSummary
            {
                name = module.name, internalName = module.name, lootTable = module.loot,
                containerCount = module.containers, lootSpawnCount = module.lootSpawns,
                moduleLevelGeneratorSpawnGroups = new List<LevelGenerator.SpawnGroup>(),
            });
            foreach (Module.LootTableEntry entry in module.loot)
            {
                Count(summary.itemsAnyDepth, entry, -1);
                for (int depth = 0; depth < Depths; depth++)
                    Count(summary.itemsAtDepth[depth], entry, depth);
                if (entry.unitType is PartItem part && part.isMajor())
                {
                    if (!summary.majorPartsAnyDepth.list.Contains(part)) summary.majorPartsAnyDepth.list.Add(part);
                    for (int depth = 0; depth < Depths; depth++)
                        if (!summary.majorPartsAtDepth[depth].list.Contains(part)) summary.majorPartsAtDepth[depth].list.Add(part);
                }
            }
        }
        return summary;
    }

    static void Count(LevelSummary.ItemDictionary items, Module.LootTableEntry entry, int depth)
    {
        items.TryGetValue(entry.unitType, out LevelSummary.ItemEntry sum);
        sum.minimum += entry.getMinPossible(depth);
        sum.maximum += entry.getMaxPossible(depth);
        sum.expected += entry.getExpected(depth);
        items[entry.unitType] = sum;
    }
}
