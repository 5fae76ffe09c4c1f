/*
 * Holds the generated state of one ship level and turns it into counts and display text. The
 * constructor takes a LevelSummary and a depth, then picks a random ship title from the word lists
 * by organization. Enemy populations, level-generator spawn groups and per-module container
 * contents are stored in public fields and lists, which the readers in this class walk. These
 * readers are getDescription, getDropCounts, the fuel, health and part counters, and the item
 * finders, and they map each container item's unit-type string to a drop through
 * LevelSummaryCollection.getDrop. The LevelSummary, each population prefab and the featured part
 * are looked up from stored names on first use and cached. Those first calls therefore need
 * Campaign.instance, LevelSummaryCollection and PlayerPersistence.instance to be ready.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

[System.Serializable]
public class LevelInstance
{
    /// <summary>
    /// Gives the generic SerializableDictionary a concrete, non-generic type that can carry the
    /// Serializable attribute and be used as the type of the moduleStates field. It maps an int
    /// module key to that module's container and spawn state.
    /// </summary>
    [System.Serializable]
    public class ModuleStateDictionary : SerializableDictionary<int, LevelInstance.ModuleState>
    {
    }

    /// <summary>
    /// Describes one spawn group: a prefab identified by name plus how many to spawn and where.
    /// Only the prefab name needs to be stored, because the GameObject is resolved from
    /// Campaign.instance.prefabLookup on demand. addEnemyPopulation merges repeated prefabs into
    /// one Population by raising count and groups. minParam and maxParam feed
    /// getLevelGeneratorSumAverageParam.
    /// </summary>
    [System.Serializable]
    public class Population
    {
        // Creates a new instance of the <see cref="LevelInstance.Population"/> class.
        public Population()
        {
        }

        /// <summary>
        /// Resolves the prefab on first use and caches it in _prefab, so later calls skip the
        /// dictionary lookup. It returns whatever is cached, which is null when the name is not in
        /// the lookup.
        /// </summary>
        public GameObject getPrefab()
        {
            if (this._prefab == null)
            {
                // The key is checked before the indexer runs, because indexing a Dictionary with
                // an absent key throws KeyNotFoundException instead of returning null.
                if (Campaign.instance.prefabLookup.ContainsKey(this.prefabReference))
                {
                    this._prefab = Campaign.instance.prefabLookup[this.prefabReference];
                }
                else
                {
                    // After logging, the method returns null. Because _prefab stays null, every
                    // later call repeats the lookup and logs the same error again. Callers that
                    // read .name or GetComponent on the result, such as getDisplayName and the
                    // level-generator counters, then throw NullReferenceException.
                    Debug.LogError("Campaign::prefabLookup does not contain required prefab: " + this.prefabReference, null);
                }
            }
            return this._prefab;
        }

        /// <summary>
        /// Sets the cache and the name together, so a copy that keeps only prefabReference can
        /// still find the same prefab through getPrefab. A null value throws when value.name is
        /// read, after _prefab has already been set to null.
        /// </summary>
        public void setPrefab(GameObject value)
        {
            this._prefab = value;
            this.prefabReference = value.name;
        }

        /// <summary>
        /// Reads the name from the prefab's NPCController component. The prefab must resolve and
        /// must carry that component; otherwise GetComponent or getPrefab yields null and reading
        /// displayName throws.
        /// </summary>
        public string getDisplayName()
        {
            return this.getPrefab().GetComponent<NPCController>().displayName;
        }

        /// <summary>
        /// Key into Campaign.instance.prefabLookup. setPrefab fills it from the GameObject's name,
        /// so it must match the key under which the campaign registered that prefab.
        /// </summary>
        public string prefabReference;

        /// <summary>
        /// Cache for the resolved prefab. It is filled by setPrefab or by the first successful
        /// getPrefab call.
        /// </summary>
        private GameObject _prefab;

        /// <summary>
        /// Total number of units in this population. addEnemyPopulation adds each merged call's
        /// count to it, so adding 3 and then 2 of the same prefab gives 5.
        /// </summary>
        public int count;

        /// <summary>
        /// Number of addEnemyPopulation calls merged into this entry, starting at 1. getDescription
        /// sorts life forms by it and prints one star per group.
        /// </summary>
        public int groups;

        /// <summary>
        /// When true, getDescription prints question marks instead of the prefab name.
        /// addEnemyPopulation forces it on under the ALL_NPCS_HIDDEN_IN_STARMAP modifier.
        /// </summary>
        public bool hidden;

        public SpawnPoint.Category spawnPointCategory;

        /// <summary>
        /// Lower end of the per-group parameter range. getLevelGeneratorSumAverageParam adds the
        /// midpoint (minParam + maxParam) / 2 of each matching population.
        /// </summary>
        public float minParam;

        public float maxParam;

        public float minPlayerDistance;

        public float maxPlayerDistance;

        public float depthMultiplier;

        public int seed;
    }

    /// <summary>
    /// One stack of loot inside a container, stored as a unit-type string and a count so that it
    /// holds no object references.
    /// </summary>
    [System.Serializable]
    public class ContainerItem
    {
        // Creates a new instance of the <see cref="LevelInstance.ContainerItem"/> class.
        public ContainerItem()
        {
        }

        /// <summary>
        /// Raw unit-type key. Readers never compare it directly; they pass it through
        /// LevelSummaryCollection.getDrop and compare the resulting vp_UnitType, so two different
        /// strings that map to the same drop count as the same item.
        /// </summary>
        public string unitType;

        /// <summary>
        /// Quantity in this stack. getDropCounts and countMajorParts add it up, instead of counting
        /// stacks.
        /// </summary>
        public int count;

        public bool isCache;
    }

    /// <summary>
    /// Contents and lock status of one container in a module.
    /// </summary>
    [System.Serializable]
    public class ContainerState
    {
        // Creates a new instance of the <see cref="LevelInstance.ContainerState"/> class.
        public ContainerState()
        {
        }

        /// <summary>
        /// Scans the contents in order and returns true on the first item whose mapped drop equals
        /// the requested unit type, compared with ==. Empty contents give false, and null contents
        /// throw.
        /// </summary>
        public bool containsItem(vp_UnitType item)
        {
            foreach (LevelInstance.ContainerItem containerItem in this.contents)
            {
                if (LevelSummaryCollection.getDrop(containerItem.unitType) == item)
                {
                    return true;
                }
            }
            return false;
        }

        public bool containsRare;

        /// <summary>
        /// Locked containers are left out of getDropCounts(false), and so out of the description
        /// text. getDropCounts(true), countMajorParts and findItemContainer still include them.
        /// </summary>
        public bool locked;

        /// <summary>
        /// Every reader here iterates this list without a null check, so it must be non-null,
        /// though it may be empty, for any container reachable from moduleStates.
        /// </summary>
        public List<LevelInstance.ContainerItem> contents;
    }

    /// <summary>
    /// State of one level module: its containers plus its spawn and loot records.
    /// </summary>
    [System.Serializable]
    public class ModuleState
    {
        // Creates a new instance of the <see cref="LevelInstance.ModuleState"/> class.
        public ModuleState()
        {
        }

        /// <summary>
        /// Returns true when any container in this module holds the item, delegating to
        /// ContainerState.containsItem and stopping at the first match. A null containerStates
        /// throws here.
        /// </summary>
        public bool containsItem(vp_UnitType item)
        {
            foreach (LevelInstance.ContainerState containerState in this.containerStates)
            {
                if (containerState.containsItem(item))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// getDropCounts skips a module whose list is null. containsItem, findItemContainer and
        /// countMajorParts iterate it directly and throw on null.
        /// </summary>
        public List<LevelInstance.ContainerState> containerStates;

        public List<LevelInstance.Population> moduleSpawnGroupPopulations;

        public List<LevelInstance.ContainerItem> lootSpawnState;
    }

    /// <summary>
    /// Aggregated total for one drop type, built by getDropCounts by merging every container item
    /// that maps to the same vp_UnitType.
    /// </summary>
    [System.Serializable]
    public class DropCount
    {
        // Creates a new instance of the <see cref="T:LevelInstance.DropCount"/> class.
        public DropCount()
        {
        }

        public vp_UnitType unitType;

        public int count;
    }

    // Creates a new instance of the <see cref="LevelInstance"/> class.
    public LevelInstance()
    {
    }

    // Creates a new instance of the <see cref="LevelInstance"/> class.
    public LevelInstance(LevelSummary summary, int depth)
    {
        // The title is picked once here from the ship organization; getTitle picks a new one only
        // if it is empty. summary keeps only the scene name, and getSummary resolves it later. The
        // parameterless constructor leaves these lists null and tutorial at 0.
        this.title = this.pickTitle(summary.levelInfoData.shipOrganization);
        this.summary = summary.scene;
        this.depth = depth;
        this.enemyPopulations = new List<LevelInstance.Population>();
        this.spoofedEnemyPopulations = new List<LevelInstance.Population>();
        this.levelGeneratorSpawnGroupPopulations = new List<LevelInstance.Population>();
        // -1 marks a non-tutorial level for isTutorial. An instance made with the parameterless
        // constructor keeps the field default of 0, which isTutorial reports as a tutorial.
        this.tutorial = -1;
    }

    /// <summary>
    /// Adds enemies to the level, merging by prefab. If an entry with the same prefab already
    /// exists, count grows and groups is raised by one, and the hidden and spawnPointCategory
    /// arguments of this call are ignored. For example, adding a prefab with 3, then 2, then 4
    /// gives one entry with count 9 and groups 3.
    /// </summary>
    public void addEnemyPopulation(GameObject prefab, int count, bool hidden, SpawnPoint.Category spawnPointCategory)
    {
        for (int i = 0; i < this.enemyPopulations.Count; i++)
        {
            LevelInstance.Population population = this.enemyPopulations[i];
            // Prefabs are compared by reference, through getPrefab. Each existing entry must
            // therefore resolve, or its name lookup is retried and logged on every call.
            if (population.getPrefab() == prefab)
            {
                population.count += count;
                population.groups++;
                return;
            }
        }
        LevelInstance.Population newPopulation = new LevelInstance.Population();
        newPopulation.setPrefab(prefab);
        newPopulation.count = count;
        newPopulation.groups = 1;
        // The modifier check is made only when an entry is created. Later merges do not change
        // hidden, even if the modifier state has changed since.
        newPopulation.hidden = ((!CampaignMode.hasModifier(CampaignMode.Modifier.Key.ALL_NPCS_HIDDEN_IN_STARMAP)) ? hidden : true);
        newPopulation.spawnPointCategory = spawnPointCategory;
        this.enemyPopulations.Add(newPopulation);
    }

    /// <summary>
    /// Any tutorial index of 0 or above counts as a tutorial; the constructor sets -1 for normal
    /// levels.
    /// </summary>
    public bool isTutorial()
    {
        return this.tutorial >= 0;
    }

    /// <summary>
    /// Goes through getSummary, so it needs the scene name to resolve in LevelSummaryCollection; a
    /// null summary throws here.
    /// </summary>
    public string getShipClass()
    {
        return this.getSummary().levelInfoData.shipClass;
    }

    /// <summary>
    /// Adds up the count of every level-generator spawn group whose prefab is named FuelPickup. The
    /// result is 0 when none match.
    /// </summary>
    public int getFuelCount()
    {
        return this.getLevelGeneratorPopulationCount("FuelPickup");
    }

    /// <summary>
    /// Adds the parameter midpoints of all HealthTerminal spawn groups and rounds the total. Groups
    /// with ranges 10–20 and 30–30 give 15 + 30 = 45. Mathf.RoundToInt sends an exact .5 to the
    /// even integer, so 2.5 gives 2.
    /// </summary>
    public int getHealthAmount()
    {
        return Mathf.RoundToInt(this.getLevelGeneratorSumAverageParam("HealthTerminal"));
    }

    /// <summary>
    /// Predicate for FindAll. Drops that are not PartItem fail the as-cast and return false.
    /// </summary>
    private static bool isMajorPartDrop(LevelInstance.DropCount dropCount)
    {
        PartItem partItem = dropCount.unitType as PartItem;
        return partItem != null && partItem.isMajor();
    }

    /// <summary>
    /// Counts include locked containers, so this can list parts that getDescription leaves out.
    /// </summary>
    public List<LevelInstance.DropCount> getMajorPartDropCounts()
    {
        List<LevelInstance.DropCount> source = this.getDropCounts(true);
        return source.FindAll(new Predicate<LevelInstance.DropCount>(LevelInstance.isMajorPartDrop));
    }

    private static bool isMinorPartDrop(LevelInstance.DropCount dropCount)
    {
        PartItem partItem = dropCount.unitType as PartItem;
        return partItem != null && partItem.isMinor();
    }

    /// <summary>
    /// Like getMajorPartDropCounts but keeps PartItem drops whose isMinor is true. Locked
    /// containers are included.
    /// </summary>
    public List<LevelInstance.DropCount> getMinorPartDropCounts()
    {
        List<LevelInstance.DropCount> source = this.getDropCounts(true);
        return source.FindAll(new Predicate<LevelInstance.DropCount>(LevelInstance.isMinorPartDrop));
    }

    /// <summary>
    /// Any drop whose unit type is an AmmoItem or derives from it passes.
    /// </summary>
    private static bool isAmmoDrop(LevelInstance.DropCount dropCount)
    {
        AmmoItem ammoItem = dropCount.unitType as AmmoItem;
        return ammoItem != null;
    }

    /// <summary>
    /// Ammo totals across all containers, locked ones included, in the first-seen order produced by
    /// getDropCounts.
    /// </summary>
    public List<LevelInstance.DropCount> getAmmoDropCounts()
    {
        List<LevelInstance.DropCount> source = this.getDropCounts(true);
        return source.FindAll(new Predicate<LevelInstance.DropCount>(LevelInstance.isAmmoDrop));
    }

    /// <summary>
    /// Returns the live list rather than a copy, so callers that modify it change this level's
    /// populations directly.
    /// </summary>
    public List<LevelInstance.Population> getEnemyPopulation()
    {
        return this.enemyPopulations;
    }

    /// <summary>
    /// A separate list that getDescription does not read; it is returned as the live list.
    /// </summary>
    public List<LevelInstance.Population> getSpoofedEnemyPopulation()
    {
        return this.spoofedEnemyPopulations;
    }

    /// <summary>
    /// Builds the multi-line text shown for the level, with sections in a fixed order: class,
    /// optional recipes, fuel, major parts, fragments and life forms. Part and fragment sections
    /// use only unlocked containers and at most the first three drops after sorting. Life forms are
    /// listed only when inLifeFormScanRange is true.
    /// </summary>
    public string getDescription(bool inLifeFormScanRange)
    {
        string description = string.Empty;
        string lines = string.Empty;
        description = description + "CLASS: " + this.getSummary().levelInfoData.shipClass + "\n";
        // The recipe line appears only when the count is positive, whereas the fuel line below is
        // always printed, even at 0.
        int recipeCount = this.getLevelGeneratorPopulationCount("RecipeDepth1Pickup");
        if (recipeCount > 0)
        {
            description = description + "RECIPES: " + recipeCount + "\n\n";
        }
        description = description + "FUEL: " + this.getLevelGeneratorPopulationCount("FuelPickup") + "\n\n";
        lines = string.Empty;
        // false leaves out locked containers, so the parts and fragments sections reflect only
        // loot that is already accessible.
        List<LevelInstance.DropCount> dropCounts = this.getDropCounts(false);
        // After compareDrops, drops that count as major come first and each group is ordered by
        // descending count. This lets the first three slots favour parts.
        dropCounts.Sort(new Comparison<LevelInstance.DropCount>(LevelInstance.compareDrops));
        // The inventory stays null when there is no PlayerPersistence. The NEW markers and owned
        // counts are then left out, while the rest of the text is still built.
        FL_PlayerInventory inventory = null;
        if (PlayerPersistence.instance != null)
        {
            inventory = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>();
        }
        // Only the top three sorted drops are checked. A major part in fourth place or lower does
        // not appear under PARTS, even if earlier slots held non-parts.
        for (int i = 0; i < dropCounts.Count && i < 3; i++)
        {
            LevelInstance.DropCount dropCount = dropCounts[i];
            PartItem partItem = dropCount.unitType as PartItem;
            if (partItem != null && partItem.isMajor())
            {
                lines += partItem.DisplayName;
                // NEW marks a major part the player owns none of. A count of 0 prints it, and 1 or
                // more does not.
                if (inventory != null && inventory.getUnitCount(dropCount.unitType) < 1)
                {
                    lines += "\t\tNEW";
                }
                lines += "\n";
            }
        }
        // The PARTS header is written only if at least one line was produced, so a level with no
        // qualifying parts has no empty section.
        if (lines.Length > 0)
        {
            description += "PARTS:\n";
            description = description + lines + "\n";
        }
        lines = string.Empty;
        // The same first three drops are listed again under FRAGMENTS whatever their type. A major
        // part can therefore appear both under PARTS and here.
        for (int i = 0; i < dropCounts.Count && i < 3; i++)
        {
            LevelInstance.DropCount dropCount = dropCounts[i];
            // One star for every started block of three. A count of 7 gives CeilToInt(2.33) = 3
            // stars, counts 1 to 3 give one star, and 0 gives none.
            for (int star = 0; star < Mathf.CeilToInt(dropCount.count / 3f); star++)
            {
                lines += "*";
            }
            lines = lines + " " + dropCount.unitType.DisplayName;
            if (inventory != null)
            {
                // The number in brackets is how many of that unit the player already holds, read
                // live from the inventory when the text is built.
                lines = lines + " (" + inventory.getUnitCount(dropCount.unitType) + ")";
            }
            lines += "\n";
        }
        if (lines.Length > 0)
        {
            description += "FRAGMENTS:\n";
            description = description + lines + "\n";
        }
        description += "LIFE FORMS:\n";
        if (inLifeFormScanRange)
        {
            // The list is sorted as a copy so that the stored enemyPopulations order, which
            // addEnemyPopulation searches, stays untouched.
            List<LevelInstance.Population> sortedPopulations = new List<LevelInstance.Population>(this.enemyPopulations);
            // Sorted by groups, largest first. List.Sort is not stable, so populations with equal
            // group counts may come out in any order.
            sortedPopulations.Sort((LevelInstance.Population a, LevelInstance.Population b) => b.groups.CompareTo(a.groups));
            for (int i = 0; i < sortedPopulations.Count && i < 3; i++)
            {
                LevelInstance.Population population = sortedPopulations[i];
                // Dividing an int by 1f and rounding up gives back groups, so a population built
                // from 4 merged adds prints four stars.
                for (int star = 0; star < Mathf.CeilToInt(population.groups / 1f); star++)
                {
                    description += "*";
                }
                // Prints the prefab's GameObject name rather than the NPC display name. A hidden
                // population shows question marks instead, but its stars are still printed.
                description = description + " " + ((!population.hidden) ? population.getPrefab().name : "??????") + "\n";
            }
        }
        else
        {
            description += "BEYOND SCAN RANGE\n";
        }
        // The trailing newline ends every description with a blank line, in or out of scan range.
        return description + "\n";
    }

    /// <summary>
    /// Comparison used by getDescription. A drop counts as major here when it is a PartItem whose
    /// isMinor is false, which may differ from isMajor in the predicates above. Major drops sort
    /// before all others. Inside each group, higher counts come first.
    /// </summary>
    public static int compareDrops(LevelInstance.DropCount a, LevelInstance.DropCount b)
    {
        PartItem partA = a.unitType as PartItem;
        PartItem partB = b.unitType as PartItem;
        bool aIsMajor = partA != null && !partA.isMinor();
        bool bIsMajor = partB != null && !partB.isMinor();
        if (aIsMajor && !bIsMajor)
        {
            return -1;
        }
        if (bIsMajor && !aIsMajor)
        {
            return 1;
        }
        // The arguments are reversed to sort in descending order. For a.count 4 and b.count 9,
        // 9.CompareTo(4) is positive, so a is placed after b.
        return b.count.CompareTo(a.count);
    }

    /// <summary>
    /// Returns the first container, in the dictionary's enumeration order, holding an item that
    /// maps to unitType. Locked containers are included. The result is null when no container
    /// matches or moduleStates is empty.
    /// </summary>
    public LevelInstance.ContainerState findItemContainer(vp_UnitType unitType)
    {
        foreach (KeyValuePair<int, LevelInstance.ModuleState> pair in this.moduleStates)
        {
            LevelInstance.ModuleState moduleState = pair.Value;
            foreach (LevelInstance.ContainerState containerState in moduleState.containerStates)
            {
                if (containerState.containsItem(unitType))
                {
                    return containerState;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Aggregates item counts per mapped drop type across every module, optionally including locked
    /// containers. The result lists each distinct drop once, in the order it was first met. A new
    /// empty list is returned on every call, so callers may sort or filter it freely.
    /// </summary>
    public List<LevelInstance.DropCount> getDropCounts(bool includeLocked)
    {
        List<LevelInstance.DropCount> dropCounts = new List<LevelInstance.DropCount>();
        foreach (int key in this.moduleStates.Keys)
        {
            LevelInstance.ModuleState moduleState = this.moduleStates[key];
            // A module with no container list adds nothing. This is the only reader here that
            // tolerates a null containerStates.
            if (moduleState.containerStates == null)
            {
                continue;
            }
            foreach (LevelInstance.ContainerState containerState in moduleState.containerStates)
            {
                // With includeLocked false, only unlocked containers count; with true, every
                // container counts regardless of lock.
                if (!containerState.locked || includeLocked)
                {
                    foreach (LevelInstance.ContainerItem containerItem in containerState.contents)
                    {
                        LevelInstance.DropCount dropCount = null;
                        // Items are grouped by the mapped drop, not by the raw string, so strings
                        // that map to the same unit type end in one DropCount.
                        vp_UnitType drop = LevelSummaryCollection.getDrop(containerItem.unitType);
                        // A linear search over the totals found so far. Cost grows with distinct
                        // drops times items, which stays small for one level's containers.
                        foreach (LevelInstance.DropCount existing in dropCounts)
                        {
                            if (existing.unitType == drop)
                            {
                                dropCount = existing;
                                break;
                            }
                        }
                        if (dropCount == null)
                        {
                            dropCount = new LevelInstance.DropCount();
                            dropCount.unitType = drop;
                            dropCount.count = 0;
                            dropCounts.Add(dropCount);
                        }
                        // Counts add up: two unlocked stacks of 2 and 5 of the same drop give one
                        // DropCount with count 7.
                        dropCount.count += containerItem.count;
                    }
                }
            }
        }
        return dropCounts;
    }

    /// <summary>
    /// Returns null for summaries flagged noName, without picking or clearing the stored title.
    /// Otherwise a missing or empty title is picked again from the organization and stored, so
    /// later calls return the same name.
    /// </summary>
    public string getTitle()
    {
        if (this.getSummary().levelInfoData.noName)
        {
            return null;
        }
        if (this.title == null || this.title == string.Empty)
        {
            this.title = this.pickTitle(this.getSummary().levelInfoData.shipOrganization);
        }
        return this.title;
    }

    /// <summary>
    /// For a noName level getTitle returns null, and string concatenation treats null as empty, so
    /// this returns the prefix followed by a trailing space.
    /// </summary>
    public string getFullTitle()
    {
        return "SS " + this.getTitle();
    }

    /// <summary>
    /// Sums population counts of level-generator spawn groups whose prefab name equals name exactly
    /// and case-sensitively. Every entry's prefab is resolved along the way, so one entry whose
    /// prefab cannot be found throws.
    /// </summary>
    public int getLevelGeneratorPopulationCount(string name)
    {
        int total = 0;
        for (int i = 0; i < this.levelGeneratorSpawnGroupPopulations.Count; i++)
        {
            LevelInstance.Population population = this.levelGeneratorSpawnGroupPopulations[i];
            if (population.getPrefab().name == name)
            {
                total += population.count;
            }
        }
        return total;
    }

    /// <summary>
    /// Adds the midpoint of each matching group's parameter range; a group with minParam 10 and
    /// maxParam 30 adds 20. It returns 0 when nothing matches, and getHealthAmount rounds the
    /// result.
    /// </summary>
    public float getLevelGeneratorSumAverageParam(string name)
    {
        float sum = 0f;
        for (int i = 0; i < this.levelGeneratorSpawnGroupPopulations.Count; i++)
        {
            LevelInstance.Population population = this.levelGeneratorSpawnGroupPopulations[i];
            if (population.getPrefab().name == name)
            {
                sum += (population.minParam + population.maxParam) / 2f;
            }
        }
        return sum;
    }

    /// <summary>
    /// A linear search through traitTags. Duplicates in the list do not change the result.
    /// </summary>
    public bool hasTraitTag(ShipTrait.Tag traitTag)
    {
        return this.traitTags.Contains(traitTag);
    }

    /// <summary>
    /// Plain negation of hasTraitTag.
    /// </summary>
    public bool notHasTraitTag(ShipTrait.Tag traitTag)
    {
        return !this.traitTags.Contains(traitTag);
    }

    /// <summary>
    /// Adds one tag, allowing duplicates, since the list is not checked first. Under the ALL_BOSS
    /// modifier, BOSS is never added here, so hasTraitTag(BOSS) stays false for tags set through
    /// this method.
    /// </summary>
    public void setTraitTag(ShipTrait.Tag traitTag)
    {
        if (traitTag == ShipTrait.Tag.BOSS && CampaignMode.hasModifier(CampaignMode.Modifier.Key.ALL_BOSS))
        {
            return;
        }
        this.traitTags.Add(traitTag);
    }

    /// <summary>
    /// Applies setTraitTag to each trait in order, so the BOSS rule above applies to every entry. A
    /// null list throws.
    /// </summary>
    public void setTraitTags(List<ShipTrait> traits)
    {
        foreach (ShipTrait trait in traits)
        {
            this.setTraitTag(trait.tag);
        }
    }

    /// <summary>
    /// Hands back the summary's module enumerator, which callers step through with MoveNext. It
    /// needs getSummary to resolve.
    /// </summary>
    public IEnumerator<LevelSummary.ModuleSummary> getModules()
    {
        return this.getSummary().getModules();
    }

    /// <summary>
    /// Totals the item counts, not the stack count, of every container item whose mapped drop is a
    /// major PartItem. Locked containers are included. Each module needs a non-null containerStates
    /// and each container non-null contents, or the nested loops throw.
    /// </summary>
    public int countMajorParts()
    {
        int count = 0;
        foreach (LevelInstance.ModuleState moduleState in this.moduleStates.Values)
        {
            foreach (LevelInstance.ContainerState containerState in moduleState.containerStates)
            {
                foreach (LevelInstance.ContainerItem containerItem in containerState.contents)
                {
                    vp_UnitType drop = LevelSummaryCollection.getDrop(containerItem.unitType);
                    // getDrop runs before the null check on unitType. The check only decides
                    // whether the stack is counted, after the mapping call has already happened.
                    if (containerItem.unitType != null && drop is PartItem && (drop as PartItem).isMajor())
                    {
                        count += containerItem.count;
                    }
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Chooses a random ship name for the given organization. Some organizations join one word from
    /// a first list and one from a second list with a space; others take a single entry from one
    /// list. Any organization not matched here falls back to the gods list. Random.Range with int
    /// bounds excludes the upper bound, so each index falls in 0 to Length - 1.
    /// </summary>
    public string pickTitle(ShipOrganization org)
    {
        if (org == ShipOrganization.PAC)
        {
            // The two draws are independent, so any first word can pair with any second word. A
            // list entry that appears twice in the source array is twice as likely to be picked.
            return LevelInstance.pac_first[Random.Range(0, LevelInstance.pac_first.Length)] + " " + LevelInstance.pac_second[Random.Range(0, LevelInstance.pac_second.Length)];
        }
        if (org == ShipOrganization.WCG)
        {
            return LevelInstance.australian[Random.Range(0, LevelInstance.australian.Length)];
        }
        if (org == ShipOrganization.KRE)
        {
            return LevelInstance.krell_first[Random.Range(0, LevelInstance.krell_first.Length)] + " " + LevelInstance.krell_second[Random.Range(0, LevelInstance.krell_second.Length)];
        }
        if (org == ShipOrganization.OTO)
        {
            return LevelInstance.japanese[Random.Range(0, LevelInstance.japanese.Length)];
        }
        if (org == ShipOrganization.LUX)
        {
            return LevelInstance.lux_first[Random.Range(0, LevelInstance.lux_first.Length)] + " " + LevelInstance.lux_second[Random.Range(0, LevelInstance.lux_second.Length)];
        }
        if (org == ShipOrganization.XON)
        {
            return LevelInstance.saints[Random.Range(0, LevelInstance.saints.Length)];
        }
        if (org == ShipOrganization.TYDY)
        {
            return LevelInstance.tydy_first[Random.Range(0, LevelInstance.tydy_first.Length)] + " " + LevelInstance.tydy_second[Random.Range(0, LevelInstance.tydy_second.Length)];
        }
        // Organizations not handled above draw from the gods list. This also sets the default
        // style for any organization value added to the enum later.
        return LevelInstance.gods[Random.Range(0, LevelInstance.gods.Length)];
    }

    /// <summary>
    /// Resolves the scene name to a LevelSummary once and caches it. The flag is set even when the
    /// lookup yields null, so a failed lookup is not retried and later calls keep returning null.
    /// </summary>
    public LevelSummary getSummary()
    {
        if (!this.foundSummary)
        {
            // Requires LevelSummaryCollection to know this scene name by the time of the first
            // call; an earlier call fixes the cached value for good.
            this._summary = LevelSummaryCollection.getSummary(this.summary);
            this.foundSummary = true;
        }
        return this._summary;
    }

    /// <summary>
    /// Resolves featuredPartName through the player's inventory on first use. A null or empty name
    /// yields null without touching PlayerPersistence. Only a non-null result is cached, so a
    /// lookup that returns null is retried on every call.
    /// </summary>
    public PartItem getFeaturedPart()
    {
        if (this._featuredPart == null && this.featuredPartName != null && this.featuredPartName != string.Empty)
        {
            // Needs PlayerPersistence.instance and its FL_PlayerInventory to exist. The explicit
            // cast passes null through but throws InvalidCastException if the unit type found is
            // not a PartItem.
            this._featuredPart = (PartItem)PlayerPersistence.instance.GetComponent<FL_PlayerInventory>().GetUnitType(this.featuredPartName);
        }
        return this._featuredPart;
    }

    /// <summary>
    /// Single-word names used by pickTitle for any organization without a list of its own. Repeated
    /// entries in this array are drawn proportionally more often.
    /// </summary>
    private static string[] gods = new string[]
    {
        "Apollo",
        "Bacchus",
        "Bellona",
        "Ceres",
        "Cupid",
        "Diana",
        "Faunus",
        "Flora",
        "Janus",
        "Juno",
        "Jupiter",
        "Lares",
        "Libintia",
        "Maia",
        "Mars",
        "Mercury",
        "Minerva",
        "Mithras",
        "Neptune",
        "Ops",
        "Pales",
        "Pluto",
        "Pomona",
        "Proserpine",
        "Saturn",
        "Venus",
        "Vertumnus",
        "Vesta",
        "Vulcan",
        "Aphrodite",
        "Apollo",
        "Ares",
        "Artemis",
        "Athena",
        "Demeter",
        "Dionysus",
        "Hades",
        "Helios",
        "Hephaestus",
        "Hera",
        "Hermes",
        "Hestia",
        "Persephone",
        "Poseidon",
        "Selene",
        "Zeus",
        "Aesir",
        "Andhrimnir",
        "Angrboda",
        "Astrild",
        "Atla",
        "Audhumla",
        "Balder",
        "Beyla",
        "Borghild",
        "Bragi",
        "Brono",
        "Bylgia",
        "Dagur",
        "Disen",
        "Eir",
        "Elli",
        "Fenrir",
        "Forseti",
        "Freya",
        "Freyr",
        "Frigg",
        "Gefion",
        "Gerd",
        "Heimdall",
        "Hel",
        "Hermod",
        "Hod",
        "Holler",
        "Idun",
        "Jord",
        "Jormungand",
        "Kari",
        "Kvasir",
        "Laga",
        "Lofn",
        "Loki",
        "Magni",
        "Mani",
        "Miming",
        "Mimir",
        "Modi",
        "Njord",
        "Norns",
        "Nott",
        "Odin",
        "Ran",
        "Saga",
        "Sif",
        "Sjofn",
        "Skadi",
        "Sleipnir",
        "Sol",
        "Syn",
        "Thor",
        "Tyr",
        "Ull",
        "Vali",
        "Valkyrie",
        "Vanir",
        "Var",
        "Vidar",
        "Aphrodite",
        "Hephaestus",
        "Ares",
        "Apollo",
        "Zeus",
        "Ares",
        "Athena",
        "Zeus",
        "Artemis",
        "Apollo",
        "Artemis",
        "Athena",
        "Ares",
        "Zeus",
        "Demeter",
        "Dionysus",
        "Hades",
        "Poseidon",
        "Zeus",
        "Hera",
        "Persephone",
        "bident",
        "Cerberus",
        "Hephaestus",
        "Achilles",
        "Hera",
        "Zeus",
        "Hera",
        "Zeus",
        "Hermes",
        "Hades",
        "Hestia",
        "Rhea",
        "Cronus",
        "Dionysus",
        "Poseidon",
        "Zeus",
        "Aether",
        "Chaos",
        "Kronos",
        "Erebus",
        "Gaia",
        "Titans",
        "Hemera",
        "Zephyrus",
        "Nyx",
        "Tartarus",
        "Ouranos",
        "Titan",
        "Themis",
        "Atlas",
        "Oceanus",
        "Tethys",
        "Hyperion",
        "Theia",
        "Coeus",
        "Phoebe",
        "Rhea",
        "Crius",
        "Iapetus",
        "Prometheus",
        "Helios",
        "Kronos",
        "Hecatonchires",
        "Cyclopes",
        "Polyphemus",
        "Achelous",
        "Acheron",
        "Acis",
        "Alpheus",
        "Asopus",
        "Cladeus",
        "Eurotas",
        "Peneus",
        "Styx",
        "Nymph",
        "Adrasteia",
        "Clytie",
        "Crataeis",
        "Daphne",
        "Dryad",
        "Hamadryad",
        "Metope",
        "Naiad",
        "Cleochareia",
        "Nereid",
        "Amphitrite",
        "Arethusa",
        "Oceanid",
        "Eidyia",
        "Oread",
        "Echo",
        "Agrius",
        "Alcyoneus",
        "Aloadae",
        "Orion",
        "Antaeus",
        "Argus",
        "Enceladus",
        "Tityos",
        "Achilles",
        "Adephagia",
        "Aeolus",
        "Agdistis",
        "Alastor",
        "Alectrona",
        "Alexiares",
        "Anicetus",
        "Amphitrite",
        "Anakes",
        "Antheia",
        "Aphaea",
        "Aristaeus",
        "Asclepius",
        "Astraea",
        "Ate",
        "Attis",
        "Bia",
        "Boreas",
        "Brizo",
        "Cabiri",
        "Caerus",
        "Ceto",
        "Charon",
        "Cotys",
        "Cragus",
        "Cybele",
        "Dike",
        "Dioscuri",
        "Castor",
        "Polydeuces",
        "Doris",
        "Efreisone",
        "Eileithyia",
        "Elpis",
        "Enyalius",
        "Enyo",
        "Eos",
        "Eosphorus",
        "Eris",
        "Eros",
        "Eurynome",
        "Eurus",
        "Glaucus",
        "Gorgons",
        "Stheno",
        "Euryale",
        "Medusa",
        "Hebe",
        "Hecate",
        "Helios",
        "Heracles",
        "Hespera",
        "Horae",
        "Thallo",
        "Auxo",
        "Karpo",
        "Eunomia",
        "Dike",
        "Eirene",
        "Hybris",
        "Hygieia",
        "Hymen",
        "Hypnos",
        "Iris",
        "Moira",
        "Moirae",
        "Clotho",
        "Lachesis",
        "Atropos",
        "Mania",
        "Metis",
        "Momus",
        "Morpheus",
        "Muses",
        "Calliope",
        "Clio",
        "Erato",
        "Euterpe",
        "Melpomene",
        "Polyhymnia",
        "Terpsichore",
        "Thalia",
        "Urania",
        "Nemesis",
        "Nereus",
        "Nike",
        "Notus",
        "Pan",
        "Phoebe",
        "Persephone",
        "Peitho",
        "Pleiades",
        "Psyche",
        "Alcyone",
        "Sterope",
        "Celaeno",
        "Electra",
        "Maia",
        "Merope",
        "Taygete",
        "Phorcys",
        "Proteus",
        "Priapus",
        "Satyr",
        "Selene",
        "Thanatos",
        "Thetis",
        "Triton",
        "Typhon",
        "Zephyrus",
        "Abas",
        "Abderus",
        "Acacallis",
        "Acamas",
        "Acarnan",
        "Acastus",
        "Acestes",
        "Achaeus",
        "Achilles",
        "Acoetes",
        "Acrisius",
        "Actaeon",
        "Actaeus",
        "Actor",
        "Admetus",
        "Adonis",
        "Adrastus",
        "Aeacus",
        "Aeetes",
        "Aegeus",
        "Aegialeia",
        "Aegialeus",
        "Aegimius",
        "Aegina",
        "Aegisthus",
        "Aegyptus",
        "Aeneas",
        "Aeolus",
        "Aepytus",
        "Aerope",
        "Aesacus",
        "Aeson",
        "Aethalides",
        "Aethlius",
        "Aethra",
        "Aetolus",
        "Agamedes",
        "Agamemnon",
        "Agapenor",
        "Agasthenes",
        "Agave",
        "Agelaus",
        "Agenor",
        "Aglaea",
        "Agraulus",
        "Agrius",
        "Agron",
        "Ajax",
        "Alcaeus",
        "Alcathous",
        "Alcestis",
        "Alcidice",
        "Alcimede",
        "Alcinous",
        "Alcmaeon",
        "Alcmene",
        "Alcyone",
        "Aleus",
        "Almus",
        "Aloeus",
        "Alope",
        "Althaea",
        "Althaemenes",
        "Amarynceus",
        "Amphiaraus",
        "Amphictyon",
        "Amphidamas",
        "Amphilochus",
        "Amphimachus",
        "Amphinomus",
        "Amphion",
        "Amphithea",
        "Amphitryon",
        "Amyclas",
        "Amycus",
        "Amymone",
        "Amyntor",
        "Amythaon",
        "Anaxagoras",
        "Anaxibia",
        "Anaxo",
        "Ancaeus",
        "Anchialus",
        "Anchises",
        "Andraemon",
        "Andreus",
        "Androgeus",
        "Andromache",
        "Andromeda",
        "Anius",
        "Antenor",
        "Anticlea",
        "Antigone",
        "Antilochus",
        "Antimachus",
        "Antinous",
        "Antion",
        "Antiope",
        "Antiphates",
        "Antiphus",
        "Aphareus",
        "Apheidas",
        "Apis",
        "Apsyrtus",
        "Arachne",
        "Arcas",
        "Arcesius",
        "Arete",
        "Argea",
        "Argeius",
        "Argos",
        "Ariadne",
        "Arion",
        "Aristodemus",
        "Aristomachus",
        "Arsinoe",
        "Asclepius",
        "Asius",
        "Assaracus",
        "Astacus",
        "Asterius",
        "Astyanax",
        "Astydameia",
        "Astyoche",
        "Astypalaea",
        "Atalanta",
        "Athamas",
        "Atreus",
        "Atymnius",
        "Auge",
        "Augeas",
        "Autesion",
        "Autolycus",
        "Automedon",
        "Autonoe",
        "Bateia",
        "Battus",
        "Baucis",
        "Bellerophon",
        "Belus",
        "Bias",
        "Borus",
        "Briseis",
        "Briseus",
        "Britomartis",
        "Broteas",
        "Bunus",
        "Busiris",
        "Butes",
        "Byblis",
        "Cadmus",
        "Caeneus",
        "Caenis",
        "Calchas",
        "Callidice",
        "Callirhoe",
        "Callisto",
        "Calyce",
        "Calydon",
        "Canace",
        "Canthus",
        "Capaneus",
        "Capys",
        "Car",
        "Carme",
        "Carnabon",
        "Cassandra",
        "Cassiopeia",
        "Castor",
        "Catreus",
        "Caunus",
        "Cebriones",
        "Cecrops",
        "Ceisus",
        "Celeus",
        "Cephalus",
        "Cepheus",
        "Cerdo",
        "Cestrinus",
        "Ceyx",
        "Chalciope",
        "Chalcodon",
        "Chione",
        "Chiron",
        "Chloris",
        "Chryseis",
        "Chryses",
        "Chrysippus",
        "Chrysothemis",
        "Chthonius",
        "Cilix",
        "Cinyras",
        "Cleite",
        "Cleodaeus",
        "Cleopatra",
        "Clymene",
        "Clymenus",
        "Clytemnestra",
        "Clytius",
        "Codrus",
        "Comaetho",
        "Copreus",
        "Corcyra",
        "Corinthus",
        "Coronis",
        "Coronus",
        "Cranaus",
        "Creon",
        "Cresphontes",
        "Crete",
        "Cretheus",
        "Creusa",
        "Crisus",
        "Croesus",
        "Cychreus",
        "Cycnus",
        "Cylla",
        "Cynortas",
        "Cyparissus",
        "Cypselus",
        "Cytisorus",
        "Cyzicus",
        "Daedalion",
        "Daedalus",
        "Damocles",
        "Danae",
        "Danaus",
        "Dardanus",
        "Dascylus",
        "Deianeira",
        "Deimachus",
        "Deioneus",
        "Deiphobus",
        "Deiphontes",
        "Deipyle",
        "Demonassa",
        "Demonice",
        "Demophon",
        "Deucalion",
        "Dexamenus",
        "Dia",
        "Dictys",
        "Diomedes",
        "Diores",
        "Dioscuri",
        "Castor",
        "Polydeuces",
        "Dirce",
        "Dius",
        "Dolius",
        "Dolon",
        "Dorus",
        "Dryope",
        "Echemus",
        "Echetus",
        "Echion",
        "Eetion",
        "Elatus",
        "Electra",
        "Electryon",
        "Eleius",
        "Elephenor",
        "Eleusis",
        "Elpenor",
        "Elymus",
        "Endeis",
        "Endymion",
        "Epaphus",
        "Epeius",
        "Epicasta",
        "Epidaurus",
        "Epopeus",
        "Erechtheus",
        "Erginus",
        "Erichthonius",
        "Eriphyle",
        "Eteocles",
        "Eumaeus",
        "Eumelus",
        "Europa",
        "Eurotas",
        "Euryalus",
        "Eurycleia",
        "Eurylochus",
        "Eurymachus",
        "Eurypylus",
        "Eurystheus",
        "Eurytion",
        "Eurytus",
        "Ganymede",
        "Haemon",
        "Hector",
        "Hecuba",
        "Helen",
        "Helenus",
        "Helios",
        "Helle",
        "Heracles",
        "Hermaphroditus",
        "Hermione",
        "Hippocoon",
        "Hippodamia",
        "Hippodamia",
        "Hippolyta",
        "Hippolytus",
        "Hippomedon",
        "Hippomenes",
        "Hylas",
        "Iambe",
        "Icarius",
        "Icarus",
        "Idomeneus",
        "Ino",
        "Io",
        "Iolaus",
        "Iole",
        "Iphicles",
        "Iphigenia",
        "Iphthime",
        "Irus",
        "Ismene",
        "Ixion",
        "Jason",
        "Jocasta",
        "Labdacus",
        "Laertes",
        "Laius",
        "Laodamas",
        "Laomedon",
        "Leda",
        "Lelex",
        "Lycaon",
        "Lycus",
        "Machaon",
        "Marsyas",
        "Medea",
        "Medon",
        "Medusa",
        "Melampus",
        "Melanthus",
        "Meleager",
        "Memnon",
        "Menelaus",
        "Menestheus",
        "Messene",
        "Midas",
        "Minos",
        "Munippus",
        "Myles",
        "Myrrha",
        "Myrtilus",
        "Narcissus",
        "Nausicaa",
        "Neleus",
        "Neoptolemus",
        "Nephele",
        "Nestor",
        "Nimrit",
        "Maya",
        "Niobe",
        "Nycteus",
        "Odysseus",
        "Oebalus",
        "Oedipus",
        "Oeneus",
        "Oenomaus",
        "Ogygus",
        "Oileus",
        "Olenus",
        "Orestes",
        "Orion",
        "Orpheus",
        "Oxyntes",
        "Pandarus",
        "Pandion I",
        "Pandion II",
        "Pandora",
        "Paris",
        "Parthenopeus",
        "Patroclus",
        "Peleus",
        "Pelias",
        "Pelopia",
        "Pelops",
        "Penelope",
        "Peneus",
        "Penthesilea",
        "Pentheus",
        "Periphetes",
        "Perseus",
        "Phaethon",
        "Phegeus",
        "Philemon",
        "Philoctetes",
        "Phineas",
        "Phineus",
        "Phocus",
        "Phoenix",
        "Phrixus",
        "Phyleus",
        "Pirithous",
        "Pittheus",
        "Podalirius",
        "Polites",
        "Polycaon",
        "Polydorus",
        "Polynices",
        "Polyxena",
        "Priam",
        "Procrustes",
        "Proetus",
        "Prosymnus",
        "Protesilaus",
        "Psyche",
        "Pterelaos",
        "Pygmalion",
        "Pylades",
        "Pyramus",
        "Pyrrhag",
        "Rhadamanthys",
        "Rhesus",
        "Sarpedon",
        "Semele",
        "Sisyphus",
        "Sparta",
        "Sthenelus",
        "Tantalus",
        "Telamon",
        "Telemachus",
        "Telephus",
        "Teucer",
        "Theoclymenus",
        "Thersander",
        "Thersites",
        "Theseus",
        "Thisbe",
        "Thyestes",
        "Thymoetes",
        "Tithonus",
        "Tlepolemus",
        "Trophonius",
        "Tydeus",
        "Tyndareus",
        "Xuthus",
        "Zetes",
        "Zethus"
    };

    /// <summary>
    /// Single-word names picked by pickTitle for the WCG organization.
    /// </summary>
    private static string[] australian = new string[]
    {
        "Canberra",
        "Albury",
        "Wodonga",
        "Armidale",
        "Ballina",
        "Balranald",
        "Batemans Bay",
        "Bathurst",
        "Bega",
        "Bourke",
        "Bowral",
        "Broken Hill",
        "Byron Bay",
        "Camden",
        "Campbelltown",
        "Cobar",
        "Coffs Harbour",
        "Cooma",
        "Coonabarabran",
        "Coonamble",
        "Cootamundra",
        "Corowa",
        "Cowra",
        "Deniliquin",
        "Dubbo",
        "Forbes",
        "Forster",
        "Glen Innes",
        "Gosford",
        "Goulburn",
        "Grafton",
        "Griffith",
        "Gundagai",
        "Gunnedah",
        "Hay",
        "Inverell",
        "Junee",
        "Katoomba",
        "Kempsey",
        "Kiama",
        "Kurri Kurri",
        "Lismore",
        "Lithgow",
        "Maitland",
        "Moree",
        "Moruya",
        "Murwillumbah",
        "Muswellbrook",
        "Nambucca Heads",
        "Narrabri",
        "Narrandera",
        "Newcastle",
        "Nowra",
        "Orange",
        "Parkes",
        "Parramatta",
        "Penrith",
        "Port Macquarie",
        "Queanbeyan",
        "Raymond Terrace",
        "Richmond",
        "Scone",
        "Singleton",
        "Sydney",
        "Tamworth",
        "Taree",
        "Temora",
        "Tenterfield",
        "Tumut",
        "Ulladulla",
        "Wagga Wagga",
        "Wauchope",
        "Wellington",
        "West Wyalong",
        "Windsor",
        "Wollongong",
        "Wyong",
        "Yass",
        "Young",
        "Alice Springs",
        "Anthony Lagoon",
        "Darwin",
        "Katherine",
        "Tennant Creek",
        "Queensland",
        "Ayr",
        "Beaudesert",
        "Blackwater",
        "Bowen",
        "Brisbane",
        "Buderim",
        "Bundaberg",
        "Caboolture",
        "Cairns",
        "Charleville",
        "Charters Towers",
        "Cooktown",
        "Dalby",
        "Deception Bay",
        "Emerald",
        "Gatton",
        "Gladstone",
        "Gold Coast",
        "Goondiwindi",
        "Gympie",
        "Hervey Bay",
        "Ingham",
        "Innisfail",
        "Kingaroy",
        "Mackay",
        "Mareeba",
        "Maroochydore",
        "Maryborough",
        "Moonie",
        "Moranbah",
        "Mount Isa",
        "Mount Morgan",
        "Moura",
        "Redcliffe",
        "Rockhampton",
        "Roma",
        "Stanthorpe",
        "Toowoomba",
        "Townsville",
        "Warwick",
        "Weipa",
        "Winton",
        "Yeppoon",
        "Adelaide",
        "Ceduna",
        "Clare",
        "Coober Pedy",
        "Gawler",
        "Goolwa",
        "Iron Knob",
        "Leigh Creek",
        "Loxton",
        "Millicent",
        "Mount Gambier",
        "Murray Bridge",
        "Naracoorte",
        "Oodnadatta",
        "Port Adelaide",
        "Port Augusta",
        "Port Lincoln",
        "Port Pirie",
        "Renmark",
        "Victor Harbor",
        "Whyalla",
        "Beaconsfield",
        "Bell Bay",
        "Burnie",
        "Devonport",
        "Hobart",
        "Kingston",
        "Launceston",
        "New Norfolk",
        "Queenstown",
        "Richmond",
        "Rosebery",
        "Smithton",
        "Stanley",
        "Ulverstone",
        "Wynyard",
        "Ararat",
        "Bacchus Marsh",
        "Bairnsdale",
        "Ballarat",
        "Beechworth",
        "Benalla",
        "Bendigo",
        "Castlemaine",
        "Colac",
        "Echuca",
        "Geelong",
        "Hamilton",
        "Healesville",
        "Horsham",
        "Kerang",
        "Kyabram",
        "Kyneton",
        "Lakes Entrance",
        "Maryborough",
        "Melbourne",
        "Mildura",
        "Moe",
        "Morwell",
        "Port Fairy",
        "Portland",
        "Sale",
        "Sea Lake",
        "Seymour",
        "Shepparton",
        "Sunbury",
        "Swan Hill",
        "Traralgon",
        "Yarrawonga",
        "Wangaratta",
        "Warragul",
        "Werribee",
        "Wonthaggi",
        "Broome",
        "Bunbury",
        "Busselton",
        "Coolgardie",
        "Dampier",
        "Derby",
        "Fremantle",
        "Geraldton",
        "Kalgoorlie",
        "Kambalda",
        "Katanning",
        "Kwinana",
        "Mandurah",
        "Meekatharra",
        "Mount Barker",
        "Narrogin",
        "Newman",
        "Northam",
        "Perth",
        "Port Hedland",
        "Tom Price",
        "Wyndham"
    };

    /// <summary>
    /// First words for PAC ship titles; pickTitle pairs one with a word from pac_second.
    /// </summary>
    private static string[] pac_first = new string[]
    {
        "Castle",
        "Iron",
        "King's",
        "Titan",
        "Silent",
        "Glorious",
        "Righteous",
        "Baleful",
        "Shattered",
        "Merciful",
        "Glowing",
        "Winter's",
        "Glorious",
        "Storm",
        "Sun",
        "Olive",
        "Quiet",
        "Broad",
        "Iron",
        "Queen's",
        "Chosen",
        "Cleaving",
        "Sundered",
        "Sealed",
        "Promised",
        "Unbroken",
        "Forging",
        "Final",
        "Swift",
        "Blessed",
        "Ultimate",
        "Furious",
        "Gleaming",
        "Radical",
        "Lord's",
        "Roaring",
        "Flaming",
        "Burning",
        "Hurtling",
        "Heaven's",
        "Shattered",
        "Questing",
        "Rested",
        "Denied",
        "Hopeful",
        "Kind",
        "Tempered",
        "Unity",
        "Soaring",
        "Skyward",
        "Quantum",
        "Galaxy",
        "Spiral",
        "Stellar",
        "Orion's",
        "Star's",
        "Smiting",
        "Alloy",
        "Oaken",
        "Stone",
        "Unyielding",
        "Unforgiven",
        "Astral",
        "Sworn",
        "Honour's",
        "Cleaving",
        "Reigning",
        "Atom's",
        "Beholden",
        "Eternal",
        "Unbroken",
        "Heedless",
        "Dreadful",
        "Brazen",
        "Headsman's",
        "Gentlest",
        "Solar",
        "Neutron",
        "Gamma",
        "Ozone",
        "Soaring",
        "Heavenly",
        "Clamouring",
        "Rallying",
        "Havok",
        "Razor"
    };

    /// <summary>
    /// Second words for PAC ship titles; joined after a pac_first word with a space.
    /// </summary>
    private static string[] pac_second = new string[]
    {
        "Forge",
        "Regret",
        "Pride",
        "Crash",
        "Fall",
        "Rampart",
        "Steed",
        "Knight",
        "Hope",
        "Victory",
        "Peace",
        "Wisdom",
        "Oath",
        "Rook",
        "Dove",
        "Falcon",
        "Hawk",
        "Charge",
        "Thunder",
        "Blade",
        "Helm",
        "Shield",
        "Lance",
        "Herald",
        "Unicorn",
        "Dragon",
        "Saint",
        "Anvil",
        "Gauntlet",
        "Mace",
        "Sword",
        "Blade",
        "Bolt",
        "Favour",
        "Lady",
        "Grail",
        "Hammer",
        "Spear",
        "Halberd",
        "Voulge",
        "Flame",
        "Armour",
        "Pact",
        "Atonement",
        "Peace",
        "Justice",
        "Baron",
        "Hunt",
        "Paladin",
        "Hart",
        "Hare",
        "Lord",
        "Pauldron",
        "Crest",
        "Tower",
        "Child",
        "Darling",
        "Promise",
        "Justice",
        "Hurlant",
        "Fullisade",
        "Cherub",
        "Spirit",
        "Heir",
        "Arms",
        "Sleeves",
        "Champion",
        "Palace",
        "Keeper",
        "Fury",
        "Sky",
        "Path",
        "Clamour",
        "Vengeance",
        "Clash",
        "Accord",
        "Execution",
        "Embrace",
        "Vigil",
        "Penance",
        "Volley",
        "Scepter",
        "Legion",
        "Terminus",
        "Redoubt",
        "Kestrel"
    };

    /// <summary>
    /// First words for KRE ship titles; pickTitle pairs one with a word from krell_second.
    /// </summary>
    private static string[] krell_first = new string[]
    {
        "Tall",
        "Vanity's",
        "Wild",
        "Hellacious",
        "Thirsty",
        "Scalded",
        "Hangin'",
        "Busted",
        "Devil's",
        "Singin'",
        "Calamity",
        "Ol'",
        "Lawful",
        "Missisippi",
        "Tin",
        "Lonesome",
        "Riverboat",
        "Lightnin'",
        "Desert",
        "Camp",
        "Sandy",
        "Holy",
        "Purty",
        "Winsome",
        "Terrible",
        "Texas",
        "Judge's",
        "Dusty",
        "Faithless",
        "Shinin'",
        "Tarnation's",
        "Dry",
        "Union",
        "Crooked",
        "Campfire",
        "Branded",
        "Blazing",
        "Pernickety",
        "Rattlesnake",
        "Silver",
        "Poker",
        "Big",
        "Brushfire",
        "Steel",
        "Carson's",
        "Rebel",
        "Thunderin'",
        "Last",
        "Smokey",
        "Hollerin'",
        "Crimson",
        "Mighty",
        "Cheyenne",
        "Tamale",
        "Crackin'",
        "Ponderin'",
        "Golden",
        "Bullet",
        "Whiskey",
        "Lost",
        "Dancin'",
        "Faithful",
        "Reaper's",
        "Yeller",
        "Stampede",
        "Preacher's",
        "Snakey",
        "Rawhide",
        "Snowy",
        "Slippery",
        "Fearsome",
        "Gambler's",
        "Whisperin'",
        "Sixgun",
        "Lonestar",
        "Hangman's",
        "Wild",
        "Unforgiven",
        "Rustler's",
        "Frontier",
        "Oklahoma",
        "Yosemite",
        "Cactus",
        "Greenhorn",
        "Buffalo",
        "Widow's"
    };

    /// <summary>
    /// Second words for KRE ship titles; joined after a krell_first word with a space.
    /// </summary>
    private static string[] krell_second = new string[]
    {
        "45",
        "Angel",
        "Armadillo",
        "Arrow",
        "Badge",
        "Barrel",
        "Beans",
        "Boots",
        "Briars",
        "Buffalo",
        "Bugle",
        "Butte",
        "Cloud",
        "Coffin",
        "Creek",
        "Dawg",
        "Doggie",
        "Dollar",
        "Dynamite",
        "Eagle",
        "Flag",
        "Gallows",
        "Gopher",
        "Gulch",
        "Guns",
        "Hand",
        "Hatchet",
        "Hefe",
        "Herd",
        "Herd",
        "Holster",
        "Paddle",
        "Lariat",
        "Lasso",
        "Mare",
        "Mine",
        "Moonshine",
        "Nugget",
        "Peak",
        "Perdition",
        "Pickaxe",
        "Poncho",
        "Pony",
        "Prayer",
        "Prospect",
        "Pugilist",
        "Railroad",
        "Ranch",
        "Rattle",
        "River",
        "Rodeo",
        "Roundup",
        "Saddle",
        "Saloon",
        "Sands",
        "Stallion",
        "Star",
        "Steer",
        "Trail",
        "Valley",
        "Wagon",
        "Walker",
        "Yeehaw",
        "Pan",
        "Shovel",
        "Fort",
        "Pardner",
        "Pines",
        "Plains",
        "Derringer",
        "Jackknife",
        "Rain",
        "Horn",
        "Shingle",
        "Flag",
        "Motherlode",
        "Colt",
        "Tuco",
        "Belle",
        "Spurs",
        "Sunset",
        "Drought",
        "Twister",
        "Falls",
        "Crossing",
        "Heart"
    };

    /// <summary>
    /// Single names picked by pickTitle for the OTO organization.
    /// </summary>
    private static string[] japanese = new string[]
    {
        "Fuji",
        "Kita",
        "Okuhotaka",
        "Aino",
        "Yari",
        "Warusawa",
        "Akaishi",
        "Karasawa",
        "Kitahotaka",
        "Obami",
        "Maehotaka",
        "Naka",
        "Arakawa-Naka",
        "Ontake",
        "Nishinotori",
        "Shiomi",
        "Minami",
        "Senjo",
        "Norikura",
        "Tate",
        "Hijiri",
        "Tsurugi",
        "Suisho",
        "Kaikoma",
        "Kisokoma",
        "Shirouma",
        "Yakushi",
        "Washiba",
        "Aka",
        "Kasa",
        "Kashimayari",
        "Utsugi",
        "Jonen",
        "Sannosawa",
        "Minamikoma",
        "Kannon",
        "Kurobegoro",
        "Yoko ",
        "Goryu",
        "Akanagi",
        "Yakushi ",
        "Jizo ",
        "Tsubakuro",
        "Io ",
        "Haku",
        "Nokogiri ",
        "Tengu",
        "Neishi",
        "Kinpu",
        "Yumiori",
        "Tekari",
        "Nikko-Shirane",
        "Asama",
        "Tateshina",
        "Nantai",
        "Sanpo",
        "Yoko ",
        "Hiuchi",
        "Myoko",
        "Bessan",
        "Nishi ",
        "Hiuchigatake",
        "Azumaya",
        "Asahi",
        "Hokuchin",
        "Chokai",
        "Hakuun",
        "Kuma",
        "Pippu",
        "Ena",
        "Mamiya",
        "Kusatsu-Shirane",
        "Koizumi",
        "Nyu",
        "Hokkai",
        "Naeba",
        "Naeba",
        "Nokogiri ",
        "Tomuraushi",
        "Matsuda",
        "Sannomine",
        "Dainichi",
        "Ryoun",
        "Naka",
        "Ogura",
        "Nyu",
        "Iide",
        "Sannomine",
        "Aka ",
        "Tokachi",
        "Eboshi",
        "Daibosatsu",
        "Poroshiri",
        "Biei",
        "Iwate",
        "Goshiki",
        "Kitamata",
        "Midori",
        "Kumotori",
        "Eboshi",
        "Nipesotsu",
        "Oputateshike",
        "Onishi",
        "Uonuma-Komagatake",
        "Kuro",
        "Gassan",
        "Ishizuchi",
        "Kamuiekuuchikaushi",
        "Tanigawa",
        "Ishikari",
        "Kenashi",
        "Chubetsu",
        "Tottabetsu",
        "Tsurugi",
        "Keigetsu",
        "Miyanoura",
        "Otofuke",
        "Kirigamine",
        "Kamihorokamettoku",
        "Iizuna",
        "Nasu",
        "Pipairo",
        "Hakkyo",
        "Furano",
        "Kitatottabetsu",
        "Esaoman-Tottabetsu",
        "Yotei",
        "Satsunai",
        "Miune",
        "Biei Fuji",
        "Chiroro",
        "Bebetsu",
        "Tokachiporoshiri",
        "Oizuru",
        "Zao",
        "Upepesanke",
        "Akagi",
        "Bandai",
        "Nukabira",
        "osasa",
        "Denjo",
        "Shakka",
        "Namewakka",
        "Yaoromappu",
        "Fushimi",
        "Kuju",
        "Tanemaki",
        "Chokai ",
        "Kamui ",
        "Sobo",
        "Yuniishikari",
        "Memuro",
        "Idonmappu",
        "Penkenushi",
        "Pankenushi",
        "Rubeshibe",
        "Kunimi-dake",
        "Petegari",
        "Oshiki",
        "Daisen",
        "Rubetsune",
        "Ashibetsu",
        "Koikakushusatsunai",
        "Rishiri",
        "Dainichi",
        "Azuma",
        "Karakuni",
        "odaigahara",
        "Maru",
        "Hiru",
        "Yubari",
        "Mikuni",
        "Rausu",
        "Pirika Nupuri",
        "Shikashinai",
        "Shibichari",
        "Iwaki",
        "Soematsu",
        "Nogohaku",
        "Kamui ",
        "Aso",
        "Piratokomi",
        "Yufu",
        "Tanzawa",
        "Kasatori",
        "Io ",
        "Teshio",
        "Shari",
        "Mikuni ",
        "Pekerebetsu",
        "Kurai",
        "Nakano",
        "Hyono",
        "Inamura",
        "Numanohara",
        "Meakan",
        "Iwanai",
        "Toyoni",
        "Shunbetsu",
        "Shokanbetsu",
        "To",
        "Unzen",
        "Tomuraushi ",
        "Rakko",
        "Tokachi ",
        "Moriyoshi",
        "Hachimori ",
        "Haruna",
        "Chitokaniushi",
        "otenjo",
        "Futamata",
        "Myojin",
        "Saru",
        "Shinmoedake",
        "Hinokizuka Okumine",
        "Unabetsu",
        "Kunimi ",
        "Chausu",
        "Kyusan",
        "Azami",
        "Amagi",
        "Ponyaoromappu",
        "Kinomatadainichi",
        "Omusha",
        "Ibuki",
        "Tsurumi",
        "Gomadan",
        "Oakan",
        "Nishikawa",
        "Mimuro",
        "Koma ",
        "Nozuka",
        "Goyo",
        "Rutori",
        "Osorakan",
        "Okutoppu",
        "Shokotsu",
        "Ushiro",
        "Nakano",
        "Shindainichi",
        "Jakuchi",
        "Kamitaki",
        "Onnebetsu",
        "Karifuri",
        "Horohoro",
        "Eniwa",
        "Beppirigai",
        "Kanmuri",
        "Nagi",
        "Shiretoko",
        "oyama",
        "Takami",
        "Tomamu",
        "Shisuniwa",
        "Hiroo",
        "Shaka",
        "Mekunnai",
        "Bunagatake",
        "Gozaisho",
        "Raiden",
        "Tsurugi",
        "Sannoto",
        "Gyoja",
        "Kumami",
        "Pirigai",
        "Ninoto",
        "Uenshiri",
        "Onigajo",
        "Karasuo",
        "Myoken ",
        "Hokkaido Komagatake",
        "Hako",
        "Kongo",
        "Sakurajima",
        "Toyoni ",
        "Fuppushi",
        "Pinneshiri ",
        "Odasshu",
        "Obihiro",
        "Tara",
        "Ryuo",
        "Sahoro",
        "Sefuri",
        "Fure",
        "Tarumae",
        "Pisshiri",
        "Pisenai",
        "Yamizo",
        "Uchiichi",
        "Santo",
        "Sen",
        "Machine",
        "Piyashiri",
        "Ahoro",
        "Otake",
        "Minako",
        "Yamato Katsuragi",
        "Pinneshiri ",
        "Seppiko",
        "Kamuishiri",
        "Kasagata",
        "Naka Katsuragi",
        "Kannon",
        "Rokko",
        "Atago",
        "Kaimon",
        "Ikeda",
        "Minami Katsuragi",
        "Okishimappu",
        "Tsukuba",
        "Hakamagoshi",
        "Monbetsu",
        "Yoro",
        "Izumi Katsuragi",
        "Kamui ",
        "Hachijo-fuji",
        "Hiei",
        "Apoi",
        "Mitake",
        "Miyama",
        "Hongu",
        "Kenpi",
        "Mihara",
        "Ruchishi",
        "Usu",
        "Nishigatake",
        "Yoko ",
        "Shirakami",
        "Taka ",
        "Yajuro",
        "Io ",
        "Maya",
        "Yuwan",
        "Maru ",
        "Nagamine",
        "Tengu",
        "Kinpu",
        "Tappukoppu",
        "Hachimen",
        "Yatate",
        "Ikoma",
        "Takao",
        "Chigogabaka",
        "Taishaku",
        "Kurama",
        "Iwahara",
        "Omoto",
        "Tanjo",
        "Hakusan ",
        "Io ",
        "Morappu",
        "Yonaha",
        "Rebun",
        "Iwakura",
        "Nakayama",
        "Miwa",
        "Yae",
        "Katsuragi ",
        "Mikami",
        "Katsuma",
        "Dodo",
        "Atago ",
        "Showashinzan",
        "Shosha",
        "Hakodate",
        "Nokogiri ",
        "Kinka",
        "Kabutoyama",
        "Asahi ",
        "Hyakujo",
        "Bizan",
        "Daimaru",
        "Ishikawa",
        "Suribachi",
        "Maru",
        "Komaki"
    };

    /// <summary>
    /// Single names picked by pickTitle for the XON organization.
    /// </summary>
    private static string[] saints = new string[]
    {
        "St Abel",
        "St Adrian",
        "St Aidan",
        "St Alexis",
        "St Ambrose",
        "St Amias",
        "St Anselm",
        "St Artemas",
        "St AuStn",
        "St Bardo",
        "St Barnabas",
        "St Bartholomew",
        "St Basil",
        "St Benedict",
        "St Benno",
        "St Blaise",
        "St Blane",
        "St Brice",
        "St Bruno",
        "St Cassian",
        "St Chad",
        "St Claude",
        "St Clement",
        "St Cloud",
        "St Colman",
        "St Conan",
        "St Conrad",
        "St Cornelius",
        "St Crispin",
        "St Damian",
        "St Diego",
        "St DuStn",
        "St Edmund",
        "St Elias",
        "St Emil",
        "St Emmanuel",
        "St Ephrem",
        "St Erasmus",
        "St Eric",
        "St Fabian",
        "St Felix",
        "St Ferdinand",
        "St Fergus",
        "St Finnian",
        "St Flavian",
        "St Florian",
        "St Gervais",
        "St Giles",
        "St Godfrey",
        "St Gregory",
        "St Gunther",
        "St Guy",
        "St Henry",
        "St Hugh",
        "St Ignatius",
        "St Isaac",
        "St Isidore",
        "St Israel",
        "St Ives",
        "St Joachim",
        "St Jonah",
        "St Jordan",
        "St Jude",
        "St Julian",
        "St Justin",
        "St Kevin",
        "St Killian",
        "St Leander",
        "St Leo",
        "St Leonard",
        "St Linus",
        "St Lloyd",
        "St Lucian",
        "St Lucius",
        "St Luke",
        "St Magnus",
        "St Malachy",
        "St Marius",
        "St Maximilian",
        "St Mel",
        "St Milo",
        "St Moses",
        "St Mungo",
        "St Noel",
        "St Oliver",
        "St Otto",
        "St Owen",
        "St Pascal",
        "St Peregrine",
        "St Quentin",
        "St Ralph",
        "St Raphael",
        "St Remi",
        "St Roch",
        "St Roderic",
        "St Rufus",
        "St Rupert",
        "St Samson",
        "St SebaStan",
        "St Silas",
        "St Simeon",
        "St SylveStr",
        "St Titus",
        "St Tobias",
        "St Urban",
        "St Valentine",
        "St Vincent",
        "St Virgil",
        "St Wolfgang",
        "St Yves",
        "St Zachary",
        "St Zeno",
        "St Adelaide",
        "St Agatha",
        "St Agnes",
        "St AnaStsia",
        "St Anne",
        "St Aquilina",
        "St Audrey",
        "St Ava",
        "St Beatrice",
        "St Beatrix",
        "St Benilde",
        "St Bernadette",
        "St Bernardine",
        "St Bibiana",
        "St Bridget",
        "St Calliope",
        "St Camilla",
        "St Candida",
        "St Catherine",
        "St Cecilia",
        "St Celine",
        "St Cera",
        "St Charity",
        "St ChriStna",
        "St Clare",
        "St Claudia",
        "St Cleopatra",
        "St Clotilde",
        "St Colette",
        "St Crispina",
        "St Delphina",
        "St Diana",
        "St Dominica",
        "St Dorothy",
        "St Dymphna",
        "St Edith",
        "St Eleanore",
        "St Elisabeth",
        "St Elizabeth",
        "St Emily",
        "St Emma",
        "St Eugenia",
        "St Eulalia",
        "St Eve",
        "St Fabiola",
        "St FauSt",
        "St Felicity",
        "St Flavia",
        "St Flora",
        "St Florence",
        "St Frances",
        "St Gabrielle",
        "St Gemma",
        "St Genevieve",
        "St Georgia",
        "St Germaine",
        "St Gertrude",
        "St Gladys",
        "St Gratia",
        "St Gwen",
        "St Helena",
        "St Hilaria",
        "St Honorata",
        "St Hope",
        "St Hyacinth",
        "St Inez",
        "St Ingrid",
        "St Irene",
        "St Isabel",
        "St Ita",
        "St Jacinta",
        "St Jane",
        "St Jeanne",
        "St Joan",
        "St Joaquina",
        "St Julia",
        "St Juliana",
        "St Julitta",
        "St JuSt",
        "St Kiara",
        "St Laura",
        "St Lelia",
        "St Louise",
        "St Lucia",
        "St Lucretia",
        "St Lucy",
        "St Lydia",
        "St Madeline",
        "St Marcella",
        "St Marina",
        "St Martina",
        "St Matilda",
        "St Maura",
        "St Michelina",
        "St Natalia",
        "St Olga",
        "St Olive",
        "St Phoebe",
        "St Priscilla",
        "St Rita",
        "St Rosalia",
        "St Sabina",
        "St Salome",
        "St Silvia",
        "St Sophia",
        "St Susanna",
        "St Tatiana",
        "St Theodora",
        "St Ursula",
        "St Valery",
        "St Verena",
        "St Victoria",
        "St Vincenza",
        "St Winifred",
        "St Zenobia",
        "St Zita",
        "St Zoe"
    };

    /// <summary>
    /// First words for LUX ship titles; pickTitle pairs one with a word from lux_second.
    /// </summary>
    private static string[] lux_first = new string[]
    {
        "Smooth",
        "Luscious",
        "Slippery",
        "Sticky",
        "Rich",
        "Salubrious",
        "Dreamy",
        "Succulent",
        "Thick",
        "Fancy",
        "Great",
        "Delicious",
        "Double",
        "Fruity",
        "Golden",
        "Cashier",
        "Lofty",
        "Precious",
        "Business",
        "Indulgent",
        "Winning",
        "Lion’s",
        "Sexy",
        "Elegant",
        "Shiny",
        "Frilly",
        "Fat",
        "Juicy",
        "Truffle",
        "Proud",
        "Promised",
        "Frothy",
        "Ornate",
        "Baked",
        "Cosy",
        "Lucky",
        "Finest",
        "Bespoke",
        "Elite",
        "Extra",
        "Bigger",
        "Large",
        "Glistening",
        "Coveted",
        "Roast",
        "Pure",
        "Glorious",
        "Austere",
        "Lordly",
        "Lady",
        "Count",
        "Duchess",
        "London",
        "Foggy",
        "King’s",
        "Grand",
        "Gilded",
        "Fiscal",
        "Promised",
        "Creamy",
        "Proper’",
        "Funded",
        "Mister",
        "Classic",
        "Vintage",
        "Corinthian",
        "Ionic",
        "Doric",
        "Sensual",
        "Dream",
        "Daddy’s",
        "Lawyer’s",
        "Queen’s",
        "Ivory",
        "Prado",
        "Delectable",
        "Armano",
        "Rolls",
        "Coco",
        "Swollen",
        "Easy",
        "Superior",
        "Butler’s",
        "Baron’s",
        "Prime",
        "Privilege"
    };

    /// <summary>
    /// Second words for LUX ship titles; joined after a lux_first word with a space.
    /// </summary>
    private static string[] lux_second = new string[]
    {
        "Tiara",
        "Feast",
        "Indulgence",
        "Diamond",
        "Ruby",
        "Pearl",
        "Emerald",
        "Sapphire",
        "Feast",
        "Buffet",
        "Crown",
        "Portfolio",
        "Profit",
        "Mansion",
        "Royale",
        "Poodle",
        "Royale",
        "Dream",
        "Vault",
        "Coiffure",
        "Necklace",
        "Jewel",
        "Ring",
        "Cake",
        "Silk",
        "Gold",
        "Velvet",
        "Satin",
        "Silver",
        "Platinum",
        "Curds",
        "Gown",
        "Bath",
        "Merlot",
        "Carriage",
        "Ticket",
        "Cake",
        "Indulgent",
        "Massage",
        "Spa",
        "Manicure",
        "Fromage",
        "Hill",
        "Castle",
        "Eeward",
        "Chocolate",
        "Confit",
        "Jelly",
        "Bisque",
        "Caviar",
        "Cream",
        "Champagne",
        "Snuff",
        "Charm",
        "Diction",
        "Finery",
        "Poise",
        "Delight",
        "Value",
        "Fortune",
        "Brandy",
        "Cognac",
        "Manners",
        "Greed",
        "Glimmer",
        "Shine",
        "Tuxedo",
        "Pride",
        "Glory",
        "Roulette",
        "Value",
        "Doily",
        "Sauce",
        "Fountain",
        "Dream",
        "Value",
        "Flourish",
        "Prize",
        "Glitter",
        "Pleasure",
        "Glory",
        "Bounty",
        "Cherub",
        "Pony",
        "Daddy",
        "Dowry"
    };

    /// <summary>
    /// First words for TYDY ship titles; pickTitle pairs one with a word from tydy_second.
    /// </summary>
    private static string[] tydy_first = new string[]
    {
        "Sparkling",
        "Glowing",
        "Shining",
        "Perfumed",
        "Clean",
        "Tidy",
        "Neat",
        "Bright",
        "Fresh",
        "Hygenic",
        "Orderly",
        "Sanitary",
        "Pure",
        "Spotless",
        "Washed",
        "Spotless",
        "Stainless",
        "Squeaky",
        "Unsoiled",
        "Unstained",
        "Untarnished",
        "Spruce",
        "Crisp",
        "Gleaming",
        "Glowing",
        "Polished",
        "Glossy",
        "Trim",
        "Orderly",
        "Clear",
        "Fair",
        "Shining",
        "Lovely",
        "Well-Kept",
        "Fastidious",
        "Dapper",
        "Finicky",
        "Natty",
        "Prim",
        "Proper",
        "Shipshape",
        "Spruce",
        "Trim",
        "Submissive",
        "Helpful",
        "Accommodating",
        "Hygenic",
        "Wholesome"
    };

    /// <summary>
    /// Second words for TYDY ship titles; joined after a tydy_first word with a space.
    /// </summary>
    private static string[] tydy_second = new string[]
    {
        "Maid",
        "Domestic",
        "Servant",
        "Help",
        "Cleaner",
        "Housekeeper",
        "Attendant",
        "Helper",
        "Server",
        "Butler",
        "Aide",
        "Apprentice",
        "Secretary",
        "Worker",
        "Laborer",
        "Worker",
        "Peon",
        "Hand",
        "Agent",
        "Assistant",
        "Help",
        "Hireling",
        "Drudge",
        "Staff",
        "Steward",
        "Valet",
        "Attendant",
        "Duster",
        "Broom",
        "Mop",
        "Swab",
        "Sweeper",
        "Brush",
        "Sponge",
        "Towel",
        "Caretaker",
        "Polisher",
        "Bucket",
        "Dustpan",
        "Pail",
        "Cloth",
        "Churl",
        "Citizen",
        "Menial",
        "Plebian",
        "Commoner",
        "Bleach",
        "Soap",
        "Suds",
        "Detergent",
        "Disinfectant"
    };

    /// <summary>
    /// Set by the constructor or by getTitle. Both treat null and the empty string alike as not yet
    /// picked.
    /// </summary>
    public string title;

    /// <summary>
    /// Scene name taken from LevelSummary.scene. It is the key getSummary passes to
    /// LevelSummaryCollection.getSummary.
    /// </summary>
    public string summary;

    /// <summary>
    /// Set on the first getSummary call, whatever that call's result. It is what stops a null
    /// summary from being looked up again.
    /// </summary>
    private bool foundSummary;

    /// <summary>
    /// Cached result of the scene lookup, valid only once foundSummary is true.
    /// </summary>
    private LevelSummary _summary;

    /// <summary>
    /// Initialized to an empty list so it is never null on a new instance, unlike the population
    /// lists, which only the two-argument constructor creates.
    /// </summary>
    public List<string> majorParts = new List<string>();

    /// <summary>
    /// Populations built up by addEnemyPopulation and listed under LIFE FORMS in getDescription.
    /// The list is null on an instance made with the parameterless constructor.
    /// </summary>
    public List<LevelInstance.Population> enemyPopulations;

    public List<LevelInstance.Population> spoofedEnemyPopulations;

    /// <summary>
    /// Spawn groups read by getLevelGeneratorPopulationCount and getLevelGeneratorSumAverageParam,
    /// matched by prefab name, for example FuelPickup or HealthTerminal.
    /// </summary>
    public List<LevelInstance.Population> levelGeneratorSpawnGroupPopulations;

    public string turretPrefab;

    public int turretCount;

    public float activeTurretChance;

    public string cameraPrefab;

    public int cameraCount;

    public float activeCameraChance;

    public string securityBotPrefab;

    public int securityBotCount;

    public int hazardCount;

    public string radiationPrefab;

    public string smallRadiationPrefab;

    public string floorRadiationPrefab;

    public string smokePrefab;

    public string oilPrefab;

    public string toxicPrefab;

    public string firePrefab;

    public string electricalPrefab;

    public float activeSecurityBotChance;

    public string spawnerPrefab;

    public int spawnerCount;

    public string pirateSpawnerPrefab;

    public int pirateSpawnerCount;

    public string treasureBotPrefab;

    public string cleaningBotPrefab;

    public int cleaningBotCount;

    /// <summary>
    /// Module key to module state. getDropCounts, findItemContainer and countMajorParts iterate it
    /// without a null check, so it must be assigned before any of them is called.
    /// </summary>
    public LevelInstance.ModuleStateDictionary moduleStates;

    /// <summary>
    /// Unit-type name resolved by getFeaturedPart; leaving it null or empty means no featured part.
    /// </summary>
    public string featuredPartName;

    /// <summary>
    /// Cache for getFeaturedPart; it stays null until a lookup returns a part.
    /// </summary>
    private PartItem _featuredPart;

    /// <summary>
    /// Starts at -1 on every construction path. pickTitle does not read it.
    /// </summary>
    public int seed = -1;
    public int depth;
    /// <summary>
    /// Compared against 0 by isTutorial. The two-argument constructor sets it to -1, while the
    /// field default stays 0 otherwise.
    /// </summary>
    public int tutorial;
    /// <summary>
    /// Filled through setTraitTag and read by hasTraitTag and notHasTraitTag. It is initialized
    /// here, so a new instance starts with an empty list rather than null.
    /// </summary>
    public List<ShipTrait.Tag> traitTags = new List<ShipTrait.Tag>();
    public bool isProgress;
    public PowerTerminal.PowerState powerState;
}
