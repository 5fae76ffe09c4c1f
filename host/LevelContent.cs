// The level content in its plainest working form, made once a boot by Build (ShipScenes.Register):
// the loot rates (Resources "LootDropRates"), one derelict ship described twice from the same
// specification (its scene's modules, and its summary among "AllLevelSummaries" that the campaign
// reads), the level's spawn groups (the player's arrival, fuel, the ship's exit) and the plainest
// fuel pickup and exit prefabs those groups spawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

static class LevelContent
{
    public const string DerelictScene = "Derelict_Tug";
    public const int Depths = 5;

    /// A module of the derelict: what its scene object holds and what its summary says.
    public class ModuleSpec
    {
        public int id;
        public string name;
        public Vector3 position;
        public int containers;
        public int lootSpawns;
        public List<Module.LootTableEntry> loot;
    }

    public static ModuleSpec[] DerelictModules;
    public static LevelInfo.Data DerelictInfo;
    /// The level generator's groups; the summary holds the same list.
    public static List<LevelGenerator.SpawnGroup> DerelictSpawnGroups;
    public static GameObject FuelPickup, STEV;

    public static void Build()
    {
        Resources.Register("LootDropRates", EngineLoop.Asset(DropRates));
        FuelPickup = EngineLoop.Asset(() => Inspector.Fill(ShipParts.Pickup("FuelPickup", Content.Fuel, 1)));
        STEV = EngineLoop.Asset(() => Inspector.Fill(ShipParts.Exit("STEV")));

        DerelictInfo = new LevelInfo.Data
        {
            shipClass = "Tug", defaultShipName = "Bucket", shipOrganization = ShipOrganization.WCG,
            size = LevelInfoData.LevelSize.SMALL, selectionWeight = 1, occurrenceByDepth = new[] { 1f },
            minEnemyGroups = 1, maxEnemyGroups = 2,
            locationSprite = Content.BlankSprite, inaccessibleLocationSprite = Content.BlankSprite, explodingSprite = Content.BlankSprite,
        };
        DerelictModules = new[]
        {
            Module(0, "Crew", new Vector3(0f, 0f, 0f), 2, 1,
                Loot(Content.Food), Loot(Content.PistolBullet), Loot(Content.Spring), Loot(Content.Teapot)),
            Module(1, "Cargo", new Vector3(12f, 0f, 0f), 3, 1,
                Loot(Content.ShotgunShell), Loot(Content.PoisonDart), Loot(Content.Scrap), Loot(Content.Lens), Loot(Content.Battery),
                Loot(Content.ProgressParts[0][0]), Loot(Content.ProgressParts[1][0]), Loot(Content.ProgressParts[2][0])),
            Module(2, "Bridge", new Vector3(24f, 0f, 0f), 2, 1,
                Loot(Content.Fuel), Loot(Content.CircuitBoard), Loot(Content.Gearbox),
                Loot(Content.ProgressParts[3][0]), Loot(Content.ProgressParts[4][0])),
        };
        DerelictSpawnGroups = new List<LevelGenerator.SpawnGroup>
        {
            Group(SpawnPoint.Category.Player, PlayerPrefab.Prefab, 1, 1),
            Group(SpawnPoint.Category.Consumable, FuelPickup, 1, 2),
            Group(SpawnPoint.Category.Exit, STEV, 1, 1),
        };
        Resources.Register("AllLevelSummaries", EngineLoop.Asset(() =>
        {
            var go = new GameObject("AllLevelSummaries");
            LevelSummaryCollection collection = go.AddComponent<LevelSummaryCollection>();
            SceneParts.SetField(collection, "summaries", new List<LevelSummary> { Summary(DerelictScene, DerelictInfo, DerelictModules, DerelictSpawnGroups) });
            return go;
        }));
        // The editor built the drop lookup when it wrote the summaries.
        LevelSummaryCollection.buildDropLookupForAll();
    }

    /// The loot rates: everything a loot table names, at the normal frequency; ammo and junk also
    /// plentiful. Deeper depths are richer in units; parts are as rare at every depth.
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
        Add(Content.Biscuit, LootDropRates.Frequency.Normal, 1f, 1, 1);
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

    static Module.LootTableEntry Loot(vp_UnitType type, LootDropRates.Frequency frequency = LootDropRates.Frequency.Normal) =>
        new Module.LootTableEntry { unitType = type, frequency = frequency };

    static LevelGenerator.SpawnGroup Group(SpawnPoint.Category category, GameObject prefab, float min, float max) =>
        new LevelGenerator.SpawnGroup { category = category, prefab = prefab, alts = new Object[0], minCount = min, maxCount = max };

    /// What the editor wrote for a level: its modules' loot tables and counts, and, from the loot
    /// rates, the least, most and expected of each item over the ship (at any depth and at each),
    /// and the major parts found at each depth.
    static LevelSummary Summary(string scene, LevelInfo.Data info, ModuleSpec[] modules, List<LevelGenerator.SpawnGroup> groups)
    {
        var summary = new LevelSummary
        {
            scene = scene, levelInfoData = info, moduleCount = modules.Length, levelGeneratorSpawnGroups = groups,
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
