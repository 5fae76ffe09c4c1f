/*
 * Keeps the level summaries on a component read lazily from a prefab loaded through Resources, and
 * answers lookups by scene name and by drop name through static wrappers. The scene lookup is
 * built on the first request and never rebuilt. The drop lookup is rebuilt only when
 * buildDropLookupForAll is called. Each therefore reflects the summaries as they were at that
 * moment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelSummaryCollection : MonoBehaviour {
    private static LevelSummaryCollection instance;
    private const string prefabName = @"AllLevelSummaries";

    [Serializable]
    public class UnitDictionary : SerializableDictionary<string, vp_UnitType> {}
    [SerializeField]
    private List<LevelSummary> summaries = new List<LevelSummary>();
    private Dictionary<string, LevelSummary> summaryLookup;
    [HideInInspector]
    public UnitDictionary dropLookup = new UnitDictionary();


    private static LevelSummaryCollection getInstance() {
        if (instance==null) {
            // The component is taken from the loaded prefab asset itself and no scene instance is
            // created, so the static methods below act on that asset's component.
            instance = Resources.Load<GameObject>(prefabName).GetComponent<LevelSummaryCollection>();
        }
        return instance;
    }

    public static List<LevelSummary> getAll() {
        return getInstance().summaries;
    }

    public static void emptyAll() {
        getInstance().summaries.Clear();
    }

    public static void addToAll(LevelSummary summaryToAdd) {
        getInstance().summaries.Add(summaryToAdd);
    }

    public static void undoRecordObjectAll(string operationDescription) {
    }

    public static void setDirtyObjectAll() {
    }

    public static void buildDropLookupForAll() {
        getInstance().buildDropLookups();
    }

    private void buildDropLookups() {
        dropLookup.Clear();
        // Maps every unit-typed key of each summary's any-depth items by its name, and skips keys
        // that aren't unit types. A name seen in a later summary overwrites the earlier mapping.
        foreach (LevelSummary sum in summaries) {
            foreach (vp_ItemType type in sum.itemsAnyDepth.Keys) {
                vp_UnitType unitType = type as vp_UnitType;
                if (unitType!=null) {
                    dropLookup[type.name] = unitType;
                }
            }
        }
    }

    public static vp_UnitType getDrop(string dropName) {
        return getInstance()._getDrop(dropName);
    }

    private vp_UnitType _getDrop(string dropName) {
        if (dropLookup.ContainsKey(dropName)) {
            return dropLookup[dropName];
        }
        else {
            // Names not found in the summaries fall back to the persistent player's inventory, and
            // the result is null when no player is present.
            PlayerPersistence player = PlayerPersistence.instance;
            if (player != null) {
                return player.GetComponent<FL_PlayerInventory>().GetUnitType(dropName);
            }
            else {
                return null;
            }
        }
    }

    public static LevelSummary getSummary(string summaryName) {
        return getInstance()._getSummary(summaryName);
        
    }

    private LevelSummary _getSummary(string summaryName) {
        if (summaryLookup==null) {
            // construct lookup so that we can find the summary for a scene
            summaryLookup = new Dictionary<string, LevelSummary>();
            foreach (LevelSummary summary in summaries) {
                // When two summaries share a scene, the later one wins. Summaries added after this
                // first build are not reachable through the lookup.
                summaryLookup[summary.scene] = summary;
            }
        }
        if (summaryLookup.ContainsKey(summaryName)) {
            return summaryLookup[summaryName];
        }
        else {
            // A missing scene yields a default LevelSummary whose reference fields are null, so
            // callers must not use its dictionaries or lists unchecked.
            Debug.LogError(@"LevelSummary not found: "+summaryName);
            return default(LevelSummary);
        }
    }
}
