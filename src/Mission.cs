/*
 * Base for the scene's single mission object. Other components call its virtual hooks through the
 * static instance, and the default bodies do nothing, allow exits and input, and keep the UI
 * visible, so a subclass overrides only what it needs. Start creates a fresh Stats record that
 * collects per-level counters. onMissionEnd reads that record, the player's mission inventory and
 * the player's oxygen supply to post one level_end analytics event.
 */
using System.Collections.Generic;
using UnityEngine;
using Rewired;

public class Mission : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake and cleared only when that same object is destroyed. hasInstance
    /// mirrors whether it is set.
    /// </summary>
    public static Mission instance = null;
    public static bool hasInstance = false;

    private FL_FPPlayerEventHandler m_playerEvent = null;
    /// <summary>
    /// Looked up on first use and then cached, so it only needs PlayerPersistence.instance to exist
    /// when a hook first touches it.
    /// </summary>
    protected FL_FPPlayerEventHandler playerEvent
    {
        get
        {
            if (m_playerEvent == null)
            {
                m_playerEvent = PlayerPersistence.instance.GetComponent<FL_FPPlayerEventHandler>();
            }
            return m_playerEvent;
        }
    }

    /// <summary>
    /// Per-level counters that onMissionEnd copies into the analytics event. It is replaced by a
    /// new instance on every Start.
    /// </summary>
    public class Stats
    {
        public int mapOpenCount;
        public float radiationDamage;
        public Dictionary<string, int> enemiesKilled;
        public HashSet<int> modulesVisited;

        public Stats()
        {
            mapOpenCount = 0;
            radiationDamage = 0.0f;
            enemiesKilled = new Dictionary<string, int>();
            modulesVisited = new HashSet<int>();
        }

        /// <summary>
        /// Builds a key from the enemy's object name. For example, "Ogre L2(Clone)" loses its last
        /// 7 characters to become "Ogre L2", then becomes "ogre_l2_killed". Only keys that match
        /// onMissionEnd's enemy list are reported.
        /// </summary>
        public void onEnemyKilled(NPCController enemy)
        {
            string name = enemy.name;
            // A positive index means the clone suffix is present but not at the start. The code
            // strips the last seven characters on the assumption that the suffix ends the name.
            if (name.IndexOf("(Clone)") > 0)
            {
                name = name.Substring(0, name.Length - "(Clone)".Length);
            }
            name = name.ToLower().Replace(" ", "_") + "_killed";

            if (!enemiesKilled.ContainsKey(name))
            {
                enemiesKilled[name] = 0;
            }
            enemiesKilled[name]++;
        }
    }
    public Stats stats;

    /// <summary>
    /// Only claims the static slot when it is empty; it does not destroy a second copy itself.
    /// </summary>
    protected virtual void Awake()
    {
        if (instance == null)
        {
            instance = this;
            hasInstance = true;
        }
    }

    /// <summary>
    /// Frees the slot only when this object holds it, so destroying a duplicate leaves the active
    /// mission registered.
    /// </summary>
    protected void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
            hasInstance = false;
        }
    }

    protected virtual void Start()
    {
        stats = new Stats();
    }

    public virtual void onInteraction(FL_Interactable interactable)
    {

    }

    public virtual void onContainerPickup(FL_UnitType unitType, int count)
    {

    }

    public virtual void onTriggerEnter(string name, Collider collider)
    {

    }

    public virtual void onHUDMode(FL_NewHUD.MODE mode)
    {

    }

    public virtual void onStartRun()
    {

    }

    public virtual void onStartCrouch()
    {

    }

    /// <summary>
    /// The default allows every exit; a subclass returns false to block one.
    /// </summary>
    public virtual bool onTryExit()
    {
        return true;
    }

    public enum EndReason
    {
        DIED,
        LEFT
    }

    /// <summary>
    /// Posts the DIED analytics event before handing the campaign over to the damage handler's
    /// delayed progression, which uses a 3-second delay.
    /// </summary>
    public virtual void onDeath()
    {
        onMissionEnd(EndReason.DIED);
        playerEvent.GetComponent<FL_PlayerDamageHandler>().ProgressCampaignAfterDeath(3f);
    }

    /// <summary>
    /// Returning true would signal that the mission handled the death; the base never claims it.
    /// </summary>
    public virtual bool handleDeath(FL_PlayerDamageHandler damageHandler)
    {
        return false;
    }

    public virtual bool allowGameplayInput()
    {
        return true;
    }

    public virtual bool hideUI()
    {
        return false;
    }

    public virtual void onActivateWeapon(vp_Weapon weapon)
    {

    }

    public virtual void onActivateShield()
    {

    }

    public virtual void onOxygenState(OxygenSupply.STATE state)
    {

    }

    public virtual bool interactIsActive(FL_Interactable interactable)
    {
        return false;
    }

    public virtual string getInteractInfo(FL_Interactable interactable)
    {
        return null;
    }

    /// <summary>
    /// Does nothing unless analytics is enabled. Every key is first set to "0", so the event
    /// carries the same key set even without a campaign, inventory, stats or oxygen supply.
    /// </summary>
    public void onMissionEnd(EndReason endReason)
    {
        // Analytics
        if (Analytics.enabled)
        {
            Dictionary<string, string> args = new Dictionary<string, string>();

            // Get whether or not the player collected the featured part
            LevelInstance levelInstance = null;
            Campaign campaign = Campaign.instance;
            if (campaign != null && campaign.currentLocation != null)
            {
                levelInstance = campaign.currentLocation.getLevelInstance();
            }

            args["campaign_turn"] = (Campaign.instance != null) ? Campaign.instance.turn.ToString() : "0";
            args["campaign_level_count"] = (Campaign.instance != null) ? Campaign.instance.levelAttempts.ToString() : "0";
            args["character_level_count"] = (Campaign.instance != null) ? Campaign.instance.characterLevelAttempts.ToString() : "0";
            args["reason"] = endReason.ToString();
            args["major_parts_collected"] = "0";
            args["feature_part_collected"] = "0";
            args["plastic_collected"] = "0";
            args["cpu_collected"] = "0";
            args["biomass_collected"] = "0";
            args["duranium_collected"] = "0";
            args["energycell_collected"] = "0";

            // Iterate through the player's mission-scoped inventory to count
            // up all the major parts and broken down parts collected
            FL_PlayerInventory playerInventory = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>();
            if (playerInventory != null)
            {
                int num_major_parts = 0;
                int total_plastic_collected = 0;
                int total_cpu_collected = 0;
                int total_biomass_collected = 0;
                int total_duranium_collected = 0;
                int total_energycell_collected = 0;

                PartItem feature_part = null;
                if (levelInstance != null)
                {
                    feature_part = levelInstance.getFeaturedPart();
                }

                foreach (FL_UnitType unitType in playerInventory.missionInventory)
                {
                    // A reference comparison against the level's featured part. With no level
                    // instance, feature_part is null and never matches an inventory entry.
                    if (unitType == feature_part)
                    {
                        args["feature_part_collected"] = "1";
                    }

                    PartItem partItem = unitType as PartItem;
                    if (partItem != null)
                    {
                        // Major parts are only counted. Other parts add the counts of their listed
                        // destruct components, summed per named material.
                        if (partItem.isMajor())
                        {
                            num_major_parts++;
                        }
                        else
                        {
                            foreach (PartItem.ComponentCount components in partItem.destructComponents)
                            {
                                total_plastic_collected += (components.componentItem.name == "Plastic") ? components.count : 0;
                                total_cpu_collected += (components.componentItem.name == "CPU") ? components.count : 0;
                                total_biomass_collected += (components.componentItem.name == "BioMass") ? components.count : 0;
                                total_duranium_collected += (components.componentItem.name == "Duranium") ? components.count : 0;
                                total_energycell_collected += (components.componentItem.name == "EnergyCell") ? components.count : 0;
                            }
                        }
                    }
                }
                args["major_parts_collected"] = num_major_parts.ToString();
                args["plastic_collected"] = total_plastic_collected.ToString();
                args["cpu_collected"] = total_cpu_collected.ToString();
                args["biomass_collected"] = total_biomass_collected.ToString();
                args["duranium_collected"] = total_duranium_collected.ToString();
                args["energycell_collected"] = total_energycell_collected.ToString();
            }

            // A fixed list of reported enemies. Each key defaults to "0", and kills recorded under
            // names outside this list are left out of the event.
            string[] enemyTypes = {
                "alien", "alien_l2", "bombslug_l1", "bombslug_l2",
                "camera", "camera_l2", "decoy", "decoy_l2",
                "ghost", "ghost_l2", "gremlin", "gremlin_l2",
                "ogre", "ogre_l2", "pirate", "pirate_l2",
                "rocketeer", "securityrobot", "securityrobot_l2",
                "sniper", "sniper_l2", "sniper_l3", "swarm",
                "swarm_l2", "turret", "turret_l2", "turret_l3" };
            foreach (string enemyType in enemyTypes)
            {
                string key = enemyType + "_killed";
                args[key] = "0";

                if (stats != null && stats.enemiesKilled.ContainsKey(key))
                {
                    args[key] = stats.enemiesKilled[key].ToString();
                }
            }

            args["map_open_count"] = "0";
            args["radiation_damage"] = "0";
            args["modules_visited"] = "0";
            if (stats != null)
            {
                args["map_open_count"] = stats.mapOpenCount.ToString();
                args["radiation_damage"] = stats.radiationDamage.ToString();
                if (levelInstance != null)
                {
                    // The fraction of Module objects in the scene that were visited. For example,
                    // 6 visited out of 24 found gives "0.25".
                    args["modules_visited"] = ((float)stats.modulesVisited.Count / (float)FindObjectsOfType<Module>().Length).ToString();
                }
            }

            // Get the oxygen time remaining in whole seconds
            args["oxygen_time_remaining"] = "0";
            OxygenSupply oxygenSupply = PlayerPersistence.instance.GetComponent<OxygenSupply>();
            if (oxygenSupply != null)
            {
                // Remaining oxygen in whole seconds, rounded down. For example, oxygen 0.5 with
                // defaultTimeSeconds 300 gives 150.
                args["oxygen_time_remaining"] = Mathf.FloorToInt(oxygenSupply.oxygen * oxygenSupply.defaultTimeSeconds).ToString();
            }

            // Both arrays are filled in one pass over the keys, so the same index pairs a key with
            // its value.
            string[] keys = new string[args.Count];
            string[] values = new string[args.Count];
            int key_index = 0;
            foreach (string key in args.Keys)
            {
                keys[key_index] = key;
                values[key_index] = args[key];
                key_index++;
            }
            Analytics.postEvent("level_end", keys, values);
        }
    }
}
