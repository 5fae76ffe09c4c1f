/*
 * A supply ship that each turn moves to the neighbouring location, by in-road or out-road, with
 * the smallest known bidirectional distance from the player, and hands over its payload when they
 * meet. With the player at its location, the star-map interruption shows the payload. Finishing it
 * gives each supply unit to the inventory, shows a "+N name" summary, posts analytics and marks
 * the ship looted, which ends both the interruption and the entity. addKeys and readKeys carry the
 * payload list through save data.
 */
using System;
using UnityEngine;
using FrostLib;
using System.Collections.Generic;

public class SupplyStarMapEntity : ShipStarMapEntity, IStarMapInterruption
{
    [Serializable]
    public class SupplyUnit
    {
        public FL_UnitType unitType;
        public int count;

        public SupplyUnit(FL_UnitType unitType, int count)
        {
            this.unitType = unitType;
            this.count = count;
        }

        public string getLocalisedUnitName()
        {
            // Picks the singular name only for a count of exactly 1.
            return count == 1 ? unitType.singularName : unitType.pluralName;
        }
    }

    public List<SupplyUnit> supplies;    
    /// <summary>
    /// Set when the payload is handed over. It makes done() true and blocks further interruptions.
    /// </summary>
    protected bool looted;

    [Header("Star Map Event")]
    
    public StarMapInterruptionDisplayConfig deliverDisplayConfig;
    public Texture2D deliverIllustration;
    public string deliverAudioEvent;
        
    public override void takeTurn()
	{
        // Recorded so ShipStarMapEntity.draw can slide from here during the move.
        lastLocation = location;

        List<CampaignLocation> possibleTargets = new List<CampaignLocation>();
        int nearest = -1;
        foreach (CampaignLocation loc in location.inRoads)
        {
            // -1 means distance unknown. The first neighbour always seeds nearest, even with -1,
            // and after that only smaller known distances replace it. Distances [-1, 4, 2] give
            // -1, then 4, then 2.
            if (nearest == -1 || (loc.bidirectionalDistanceFromPlayer != -1 && loc.bidirectionalDistanceFromPlayer < nearest))
            {
                nearest = loc.bidirectionalDistanceFromPlayer;                
            }
        }

        foreach (CampaignLocation loc in location.outRoads)
        {
            if (nearest == -1 || (loc.bidirectionalDistanceFromPlayer != -1 && loc.bidirectionalDistanceFromPlayer < nearest))
            {
                nearest = loc.bidirectionalDistanceFromPlayer;
            }
        }

        // Collects every neighbour tied at the nearest distance, so one is picked at random. If
        // nearest stayed -1, the unknown-distance neighbours are collected.
        foreach(CampaignLocation loc in location.inRoads)
        {
            if(loc.bidirectionalDistanceFromPlayer == nearest)
            {
                possibleTargets.Add(loc);
            }
        }

        foreach (CampaignLocation loc in location.outRoads)
        {
            if (loc.bidirectionalDistanceFromPlayer == nearest)
            {
                possibleTargets.Add(loc);
            }
        }

        // With no neighbours, the ship stays put.
        if(possibleTargets.Count > 0)
        {
            location = possibleTargets[UnityEngine.Random.Range(0, possibleTargets.Count)];
            travelCooldown = 1f;
        }
	}
    
	public override bool done()
	{		
		// Done when the player's x is more than 3 ahead, or once looted or destroyed.
		return location.x < Campaign.instance.currentLocation.x - 3 || looted || destroyed;		
	}

	public bool wantsToInterruptStarMap(StarMap.State state)
	{
		return (Campaign.instance.currentLocation == location && !looted && !destroyed && (state == StarMap.State.ARRIVING || state == StarMap.State.NPCS_ARRIVING || state == StarMap.State.IDLE));
	}
	
	public void onStarMapInterruptionFinished()
	{
        Campaign campaign = Campaign.instance;
        PlayerPersistence player = campaign.getPlayer();		
        FL_PlayerInventory inventory = player.GetComponent<FL_PlayerInventory>();
        		
        string text = string.Empty;
        foreach (SupplyUnit unit in supplies)
        {
            inventory.TryGiveUnits(unit.unitType, unit.count);
            // Each unit adds a line such as "+3 <name>", with newlines only between lines.
            text += (text.Length > 0 ? "\n" : string.Empty) + "+" + unit.count + " " + unit.getLocalisedUnitName();
        }

        if (text.Length > 0)
        {
            StarMap.getInstance().podEventText(text);
        }

        if (Analytics.enabled)
        {
            string payload = "none";
            if (supplies.Count > 0)
            {   
                // Analytics records only the first unit's type name, or "none" for an empty
                // payload.
                payload = supplies[0].unitType.name;
            }

            string campaignTurn = Campaign.instance != null ? Campaign.instance.turn.ToString() : "0";

            Analytics.postEvent("supply_collect", new string[] { "payload", "campaign_turn" }, new string[] { payload, campaignTurn });
        }

        looted = true;
	}

    public string getStarMapInterruptionTitle()
    {
        return I2.Loc.ScriptLocalization.Get("Star Map Event/SupplyShipTitle");
    }

    public StarMapInterruptionDisplayConfig getStarMapInterruptionDisplayConfig()
    {
        return deliverDisplayConfig;
    }

    public Texture getStarMapInterruptionImage()
    {
        return deliverIllustration;
    }

    public string getStarMapInterruptionText()
    {
        return I2.Loc.ScriptLocalization.Get("Star Map Event/SupplyShipDescription");
    }    

    public string getStarMapInterruptionEffectText()
    {
        string text = string.Empty;
        for(int i = 0; i < supplies.Count; i++)
        {
            SupplyUnit supply = supplies[i];
            // Zero-count entries are left out of the preview text but are still passed to
            // TryGiveUnits when the event finishes.
            if (supply.count == 0)
            {
                continue; //this should never happen
            }

            if (text.Length > 0)
            {
                text += "\n";
            }

            // When LocTools.JKorR() is true, the label leads and the amount trails as "xN".
            // Otherwise the amount leads.
            if (LocTools.JKorR())
            {
                text = text + I2.Loc.ScriptLocalization.Get("Star Map Event/ResourceGainedEffect") + ": " +
                supply.getLocalisedUnitName() + " x" + supply.count;
            }
            else
            {                                      
                 text = text + supply.count + " " + supply.getLocalisedUnitName() + " " + I2.Loc.ScriptLocalization.Get("Star Map Event/ResourceGainedEffect");                   
            }                                    
        }

        return text;
    }

    public string getStarMapInterruptionAudioEvent()
    {
        return deliverAudioEvent;
    }

    public override void addKeys(SaveData saveData, string prefix)
    {
        base.addKeys(saveData, prefix);

        // The count goes under "payload.count" and each entry under "supply.<i>.", which readKeys
        // reads back in the same layout.
        saveData[prefix + "payload.count"] = supplies.Count;
        for (int i = 0; i < supplies.Count; i++)
        {
            SupplyUnit unit = supplies[i];
            string key = prefix + "supply." + i + ".";

            saveData[key + "unitType"] = unit.unitType.name;
            saveData[key + "count"] = unit.count;
        }
    }

    public override void readKeys(SaveData saveData, string prefix)
    {
        base.readKeys(saveData, prefix);

        FL_PlayerInventory inventory = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>();
        // A missing count reads as 0, leaving the payload empty.
        int payloadCount = saveData.GetValue<int>(prefix + "payload.count", 0);
        supplies = new List<SupplyUnit>();
        for (int i = 0; i < payloadCount; i++)
        {
            String key = prefix + "supply." + i + ".";
            FL_UnitType type = inventory.GetUnitType(saveData.GetValue<string>(key + "unitType")) as FL_UnitType;            
            int count = saveData.GetValue<int>(key + "count");
            // Entries whose saved type name no longer resolves are dropped, along with their
            // count.
            if (type != null)
            {
                // The save holds the whole payload, in place of what the prefab lists.
                supplies.Add(new SupplyUnit(type, count));
            }
        }
    }
}
