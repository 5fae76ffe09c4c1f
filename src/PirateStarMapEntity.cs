/*
 * A pirate ship that wanders the star map, latches onto the player when met, and can be torpedoed
 * for loot. Each turn, takeTurn either jumps to the player's location while following, or, with
 * moveChance, moves to a random in-road neighbour at the same depth. The EVASIVE_FLYER trait gives
 * an evadeChance roll each turn to shake it off. getCurrentInterruption works out from position
 * and state whether meeting the player starts following or fires a torpedo. Every
 * IStarMapInterruption method switches on that result, and onStarMapInterruptionFinished applies
 * it. Boarding untethers it, which stops its turns and sets it spinning.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using FrostLib;

public class PirateStarMapEntity : ShipStarMapEntity, IStarMapInterruption
{
    /// <summary>
    /// Set by onBoardAtLocation. While true, takeTurn does nothing, update spins the ship, and
    /// getCurrentInterruption returns NONE.
    /// </summary>
    public bool untethered;
    [Header("Star Map Events")]

    public StarMapInterruptionDisplayConfig startFollowingDisplayConfig;
    public Texture2D startFollowingIllustration;
    public string startFollowingAudioEvent;

    public StarMapInterruptionDisplayConfig torpedoDisplayConfig;
    public Texture2D torpedoIllustration;
    public string torpedoAudioEvent;

    /// <summary>
    /// Picked lazily by ensureLootGenerated, together with lootCount. addKeys does not write either
    /// one, so a fresh roll happens after loading.
    /// </summary>
    protected Campaign.PirateLoot loot;
    public int lootCount;
    protected float untetheredSpin;
    public float moveChance = .5f;
    public float evadeChance = .1f; //when the pirate is attached to a player, chance to detach
    public float untetheredSpinSpeed = -1f;

    protected bool followingPlayer;


    public override void takeTurn()
    {
        if (untethered)
        {
            return;
        }

        Campaign campaign = Campaign.instance;

        // Recorded before moving so ShipStarMapEntity.draw can slide the ship from here to the new
        // location while travelCooldown runs.
        lastLocation = location;

        CampaignDialog.instance.onEntityTurn(this);

        PlayerPersistence player = PlayerPersistence.instance;
        // The evasion roll comes before the follow move. On success the pirate falls through to
        // the wandering branch this same turn.
        if (followingPlayer && player.GetComponent<Character>().hasTrait(CharacterTrait.Tag.EVASIVE_FLYER))
        {
            if (UnityEngine.Random.value < evadeChance)
            {
                followingPlayer = false;
            }
        }

        // A following pirate already at the player's location also reaches the else branch, where
        // the !followingPlayer check leaves it in place.
        if (followingPlayer && location != campaign.currentLocation)
        {
            location = campaign.currentLocation;

            // One second of travel, which ShipStarMapEntity.update counts down before announcing
            // arrival.
            travelCooldown = 1f;
        }                                
        else
        {            
            if (!followingPlayer)
            {
                if (UnityEngine.Random.value <= moveChance)
                {
                    // lastLocation still equals location at this point, so this is the pirate's
                    // current depth.
                    int depth = Campaign.instance.getDepth(lastLocation.y);

                    // A copy, so the filtering below removes entries without touching the
                    // location's own road list.
                    List<CampaignLocation> approved = new List<CampaignLocation>(location.inRoads);

                    int i = 0;
                    // i only moves forward when an entry is kept, because RemoveAt shifts the next
                    // entry into slot i.
                    while (i < approved.Count)
                    {
                        if (Campaign.instance.getDepth(approved[i].y) != depth)
                        {
                            approved.RemoveAt(i);
                        }
                        else
                        {
                            i++;
                        }
                    }

                    // With no same-depth neighbour, the pirate stays put this turn.
                    if (approved.Count > 0)
                    {
                        location = approved[UnityEngine.Random.Range(0, approved.Count)];
                        travelCooldown = 1f;
                    }
                }
            }
        }        
    }

    public void stopFollowingPlayer(string reason)
    {
        followingPlayer = false;

        if (Analytics.enabled)
        {
            // Sends "0" as the turn when there is no campaign instance.
            string campaignTurn = Campaign.instance != null ? Campaign.instance.turn.ToString() : "0";
            Analytics.postEvent("pirate_remove", new string[] { "reason", "campaign_turn" }, new string[] { reason, campaignTurn });
        }
    }

    public override bool update()
    {
        if (untethered)
        {
            // With the default speed of -1, the extra facing angle drops by 1 per second of frame
            // time.
            untetheredSpin += untetheredSpinSpeed * Time.deltaTime;
        }

        return base.update();
    }
    
    public override bool done()
    {
        // Done once the player's x is more than 4 ahead, or once destroyed. With the player at
        // x=10, a pirate at x=5 gives 5 < 6, so it is done.
        return location.x < Campaign.instance.currentLocation.x - 4 || destroyed;
    }

    public override float getFacingAngle()
    {
        return base.getFacingAngle() + untetheredSpin;
    }

    public override void onBoardAtLocation()
    {
        // The guard makes boarding count once. It bumps the level's pirateSpawnerCount, untethers
        // the ship and ends following.
        if (!untethered && !destroyed)
        {
            location.getLevelInstance().pirateSpawnerCount++;
        
            untethered = true;

            stopFollowingPlayer("boarded");
        }
    }

    protected enum InterruptionType { NONE, START_FOLLOWING, TORPEDO }
    protected InterruptionType getCurrentInterruption()
    {
                
        Campaign campaign = Campaign.instance;
        // No event unless the pirate is active and at the player's current location.
        if (campaign.currentLocation != location || untethered || destroyed)
        {
            return InterruptionType.NONE;
        }

        // First meeting starts following, and a torpedo is only offered to a pirate already
        // following.
        if (!followingPlayer)
        {
            return InterruptionType.START_FOLLOWING;
        }

        FL_PlayerInventory inventory = campaign.getInventory();

        if (inventory.GetUnitCount("Torpedo") > 0)
        {
            return InterruptionType.TORPEDO;
        }

        return InterruptionType.NONE;
    }

    public bool wantsToInterruptStarMap(StarMap.State state)
    {
        // Needs both a pending interruption and one of the three map states listed.
        return getCurrentInterruption() != InterruptionType.NONE &&
            (state == StarMap.State.ARRIVING || state == StarMap.State.NPCS_ARRIVING || state == StarMap.State.IDLE);

    }    

    public void onStarMapInterruptionFinished()
    {
        Campaign campaign = Campaign.instance;
        // The type is computed again at finish, so the outcome follows the state at that moment
        // rather than when the event was shown.
        InterruptionType type = getCurrentInterruption();
        if (type == InterruptionType.START_FOLLOWING)
        {
            followingPlayer = true;
            if (Analytics.enabled)
            {
                string campaignTurn = campaign != null ? campaign.turn.ToString() : "0";
                Analytics.postEvent("pirate_attach", new string[] { "campaign_turn" }, new string[] { campaignTurn });
            }
        }
        else if (type == InterruptionType.TORPEDO)
        {            
            FL_PlayerInventory inventory = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>();

            destroyed = true;
            stopFollowingPlayer("torpedoed");

            FL_UnitType type2 = inventory.GetUnitType("Torpedo") as FL_UnitType;
            // Uses up one torpedo.
            inventory.TryRemoveUnits(type2, 1);

            // Builds the pod text, for example "-1 <torpedo singular name>" then "\n+9 <loot name
            // for 9>".
            string text = "-1 " + (inventory.GetUnitType("Torpedo") as FL_UnitType).singularName;

            // The same roll already shown by getStarMapInterruptionEffectText is reused here,
            // since ensureLootGenerated only rolls while loot is null.
            ensureLootGenerated();
            inventory.TryGiveUnits(loot.type, lootCount);

            text += "\n+" + lootCount + " " + loot.type.getNameForCount(lootCount);            

            if (text.Length > 0)
            {
                StarMap.getInstance().podEventText(text);
            }

            // Called after destroyed is set and following has stopped.
            campaign.updateStarMapEntities();

            playExplosion();
        }
    }

    public void ensureLootGenerated()
    {
        if(loot == null)
        {
            Campaign campaign = Campaign.instance;

            // Picks a random entry from campaign.pirateLoot. With no campaign, an empty array or a
            // null entry, it falls back to the fixed loot below.
            loot = campaign != null && campaign.pirateLoot.Length > 0 ? 
                campaign.pirateLoot[UnityEngine.Random.Range(0, campaign.pirateLoot.Length)] : null;            

            if(loot == null)
            {                
                // Fallback loot is 5 units of the "Food" type, not scaled by depth.
                loot = new Campaign.PirateLoot();
                loot.type = campaign.getInventory().GetUnitType("Food") as FL_UnitType;
                lootCount = 5;
                loot.scaleByDepth = false;
            }
            else
            {
                if(loot.scaleByDepth)
                {
                    // Grows by 1.5 per depth level, rounded. A count of 4 at depth 2 gives 1.5² ×
                    // 4 = 9.
                    lootCount = Mathf.RoundToInt(Mathf.Pow(1.5f, campaign.getCurrentDepth()) * loot.count);
                }
                else
                {
                    lootCount = loot.count;
                }
            }

            
        }
    }

    public string getStarMapInterruptionTitle()
    {
        switch (getCurrentInterruption())
        {
            case InterruptionType.START_FOLLOWING:
                return ScriptLocalization.Get("Star Map Event/PirateFollowingTitle");                
            case InterruptionType.TORPEDO:
                return ScriptLocalization.Get("Star Map Event/PirateTorpedoTitle");
            default:
                return string.Empty;
        }
    }

    public StarMapInterruptionDisplayConfig getStarMapInterruptionDisplayConfig()
    {        
        switch (getCurrentInterruption())
        {
            case InterruptionType.START_FOLLOWING:
                return startFollowingDisplayConfig;                
            case InterruptionType.TORPEDO:
                return torpedoDisplayConfig;
            default:
                return null;
        }
    }

    public Texture getStarMapInterruptionImage()
    {
        switch (getCurrentInterruption())
        {
            case InterruptionType.START_FOLLOWING:
                return startFollowingIllustration;
            case InterruptionType.TORPEDO:
                return torpedoIllustration;
            default:
                return null;
        }
    }

    public string getStarMapInterruptionText()
    {
        switch (getCurrentInterruption())
        {
            case InterruptionType.START_FOLLOWING:
                return ScriptLocalization.Get("Star Map Event/PirateFollowingDescription");
            case InterruptionType.TORPEDO:
                return ScriptLocalization.Get("Star Map Event/PirateTorpedoDescription");
            default:
                return string.Empty;
        }
    }

    public string getStarMapInterruptionEffectText()
    {
        InterruptionType type = getCurrentInterruption();

        string text = string.Empty;
        switch (type)
        {
            case InterruptionType.START_FOLLOWING:
                text = ScriptLocalization.Get("Star Map Event/PirateFollowingEffect");
                break;
            case InterruptionType.TORPEDO:
                text = ScriptLocalization.Get("Star Map Event/PirateTorpedoEffect") + "\n";
                text +=  ScriptLocalization.Get("Star Map Event/TorpedoFiredEffect") + "\n";

                // Rolled here so the amount shown matches what finishing the event gives.
                ensureLootGenerated();
                if (lootCount != 0)
                {
                    // When LocTools.JKorR() is true, the label leads and the amount trails as
                    // "xN". Otherwise the amount leads and the label trails.
                    if (LocTools.JKorR())
                    {
                        text = text + ScriptLocalization.Get("Star Map Event/ResourceGainedEffect") + ": " +
                            loot.type.getNameForCount(lootCount) + " x" + lootCount;
                    }
                    else
                    {                                            
                        text = text + lootCount + " " + loot.type.getNameForCount(lootCount) + " " +
                            ScriptLocalization.Get("Star Map Event/ResourceGainedEffect");
                    }                                     
                }
                break;
        }

        return text;
    }

    public string getStarMapInterruptionAudioEvent()
    {
        switch (getCurrentInterruption())
        {
            case InterruptionType.START_FOLLOWING:
                return startFollowingAudioEvent;
            case InterruptionType.TORPEDO:
                return torpedoAudioEvent;
            default:
                return null;
        }
    }

    public override void addKeys(SaveData saveData, string prefix)
    {
        base.addKeys(saveData, prefix);

        // Only these two flags are added beyond the base keys.
        saveData[prefix + "followingPlayer"] = followingPlayer;
        saveData[prefix + "untethered"] = untethered;
    }

    public override void readKeys(SaveData saveData, string prefix)
    {
        base.readKeys(saveData, prefix);

        followingPlayer = saveData.GetValue<bool>(prefix + "followingPlayer");
        // untethered falls back to false when the key is missing. followingPlayer is read with no
        // default given.
        untethered = saveData.GetValue<bool>(prefix + "untethered", false);
    }
}
