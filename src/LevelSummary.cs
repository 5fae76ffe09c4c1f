/*
 * Holds a serializable per-scene digest of level generation: item expectations overall and per
 * depth, major parts, spawn groups, and a summary for each module keyed by int. Module summaries
 * carry each module's loot table. The struct's lookups scan those tables to find a unit type's
 * entry or to sum its drop chance across modules. Drop-chance sums go into a static cache shared
 * by every copy with the same scene, so each scene, depth and unit type is computed at most once.
 * Cloning deep-copies only the module summaries, and the other reference fields stay shared with
 * the source.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public struct LevelSummary {
    /// <summary>
    /// Cache for getTotalDropChance, keyed by scene name, then a list indexed by depth, then unit
    /// type to summed chance. Because it is static and never cleared here, a stored value is not
    /// recomputed even if moduleSummaries changes later.
    /// </summary>
    private static Dictionary<string, List<Dictionary<vp_UnitType, float>>> allTotalDropChances = new Dictionary<string, List<Dictionary<vp_UnitType, float>>>();

    [Serializable]
    public class ModuleSummary {
        public string name;
        public string internalName;
        public List<Module.LootTableEntry> lootTable;
        public int containerCount;
        public int lootSpawnCount;
        public List<LevelGenerator.SpawnGroup> moduleLevelGeneratorSpawnGroups;

        public ModuleSummary() { }

        /// <summary>
        /// Copies every loot table entry and spawn group through their own clone methods, so edits
        /// to the copy don't reach the source lists. Both lists must be non-null.
        /// </summary>
        public LevelSummary.ModuleSummary clone() {
            LevelSummary.ModuleSummary newSum = new LevelSummary.ModuleSummary();
            newSum.name = name;
            newSum.internalName = internalName;
            newSum.lootTable = new List<Module.LootTableEntry>();
            for (int i = 0; i<lootTable.Count; i++) {
                newSum.lootTable.Add(lootTable[i].clone());
            }
            newSum.containerCount = containerCount;
            newSum.lootSpawnCount = lootSpawnCount;
            newSum.moduleLevelGeneratorSpawnGroups = new List<LevelGenerator.SpawnGroup>();
            foreach (LevelGenerator.SpawnGroup sg in moduleLevelGeneratorSpawnGroups) {
                newSum.moduleLevelGeneratorSpawnGroups.Add(sg.clone());
            }
            return newSum;
        }

        public Module.LootTableEntry findLootTableEntry(vp_UnitType unitType) {
            foreach (Module.LootTableEntry entry in lootTable) {
                if (entry.unitType == unitType) {
                    return entry;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike findLootTableEntry, this keeps scanning past a matching entry whose
        /// getMaxPossible is zero. A later entry for the same unit type with a positive maximum
        /// still yields true.
        /// </summary>
        public bool canDropLoot(vp_UnitType unitType) {
            foreach (Module.LootTableEntry lootEntry in lootTable) {
                if (lootEntry.unitType == unitType) {
                    if (lootEntry.getMaxPossible()>0) {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    [Serializable]
    public class ItemDictionary : SerializableDictionary<vp_ItemType, ItemEntry> {}
    [Serializable]
    public class PartList{
        public List<PartItem> list = new List<PartItem>();
    }
    [Serializable]
    public class ModuleSummaryDictionary : SerializableDictionary<int, ModuleSummary> {
        public ModuleSummaryDictionary clone() {
            ModuleSummaryDictionary mds = new ModuleSummaryDictionary();
            foreach (KeyValuePair<int, ModuleSummary> kvp in this) {
                mds.Add(kvp.Key, kvp.Value.clone());
            }
            return mds;
        }
    }

    [Serializable]
    public struct ItemEntry {
        public int minimum;
        public int maximum;
        public float expected;
    }

    public string scene;
    public LevelInfo.Data levelInfoData;
    public ItemDictionary itemsAnyDepth;
    public ItemDictionary[] itemsAtDepth;
    public PartList majorPartsAnyDepth;
    public PartList[] majorPartsAtDepth;
    public int moduleCount;
    public List<LevelGenerator.SpawnGroup> levelGeneratorSpawnGroups;
    public ModuleSummaryDictionary moduleSummaries;

    public IEnumerator<ModuleSummary> getModules() {
        return moduleSummaries.Values.GetEnumerator();
    }

    public List<String> getModuleNames() {
        List<String> result = new List<String>();
        IEnumerator<ModuleSummary> en = getModules();
        while (en.MoveNext()) {
            result.Add(en.Current.name);
        }
        return result;
    }

    /// <summary>
    /// Modules are visited in dictionary enumeration order, and the first module holding an entry
    /// wins. Entries for the same unit type in other modules are ignored.
    /// </summary>
    public Module.LootTableEntry findLootTableEntry(vp_UnitType unitType) {
        foreach (ModuleSummary summary in moduleSummaries.Values) {
            Module.LootTableEntry result = summary.findLootTableEntry(unitType);
            if (result!=null) {
                return result;
            }
        }
        return null;
    }

    public float getTotalDropChance(vp_UnitType unitType, int depth) {
        List<Dictionary<vp_UnitType, float>> totalDropChances = null;
        if (!allTotalDropChances.TryGetValue(scene, out totalDropChances)) {
            totalDropChances = new List<Dictionary<vp_UnitType, float>>();
            allTotalDropChances[scene] = totalDropChances;
        }
        // Grows the per-depth list until index depth exists; for example, depth 3 on an empty list
        // adds four dictionaries, for depths 0 to 3. Depth must be non-negative, or the indexing
        // below throws.
        while (depth >= totalDropChances.Count) {
            totalDropChances.Add(new Dictionary<vp_UnitType, float>());
        }
        if (!totalDropChances[depth].ContainsKey(unitType)) {
            float totalDropChance = 0.0f;
            // Adds one drop-rate chance for each module that has an entry for the unit type, using
            // that module's first matching entry. The sum stays 0 when no module has one.
            foreach (ModuleSummary summary in moduleSummaries.Values) {
                Module.LootTableEntry entry = summary.findLootTableEntry(unitType);
                if (entry!=null) {
                    totalDropChance += LootDropRates.getInstance().getDropRate(entry.unitType, entry.frequency, depth, false).chance;
                }
            }
            totalDropChances[depth][unitType] = totalDropChance;
        }
        return totalDropChances[depth][unitType];
    }

    /// <summary>
    /// Only moduleSummaries is cloned. The item dictionaries, part lists and spawn group list are
    /// the same objects as in the source, so mutating them affects both.
    /// </summary>
    public LevelSummary clone() {
        return new LevelSummary() {
            scene=scene,
            levelInfoData=levelInfoData,
            itemsAnyDepth = itemsAnyDepth,
            itemsAtDepth = itemsAtDepth,
            majorPartsAtDepth = majorPartsAtDepth,
            majorPartsAnyDepth = majorPartsAnyDepth,
            moduleCount = moduleCount,
            levelGeneratorSpawnGroups = levelGeneratorSpawnGroups,
            moduleSummaries = moduleSummaries.clone()
        };
    }

}
