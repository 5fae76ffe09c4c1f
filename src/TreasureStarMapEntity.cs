/*
 * Star-map ship that carries one random part. It stays put until the player comes within
 * wakeDistance, then each turn it may move to an outgoing road, with a chance that depends on its
 * distance from the player. When it shares the player's location and is neither looted nor
 * destroyed, it interrupts the star map. Finishing the interruption gives the part, shows a
 * message, posts analytics and marks the ship looted. The part is picked lazily and cached, so the
 * effect text and the reward name the same part.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using System.Linq;

public class TreasureStarMapEntity : ShipStarMapEntity, IStarMapInterruption
{
	/// <summary>
	/// Distance from the player at or below which the ship wakes; once awake it stays awake, and
	/// the flag is saved.
	/// </summary>
	public int wakeDistance = 0;

	/// <summary>
	/// Move probabilities indexed by the player's distance, with negative distances clamped to 0; a
	/// distance past the end of the array means no move.
	/// </summary>
	public float[] moveChances = null;

	protected bool looted = false;
	protected bool awake = false;

	[Header( "Star Map Event" )]
	public StarMapInterruptionDisplayConfig deliverDisplayConfig = null;
	public Texture2D deliverIllustration = null;
	public string deliverAudioEvent = null;
	
	private PartItem m_part = null;

	/// <summary>
	/// Picks at most once per instance. Depths of 4 and over are used as is, and smaller depths are
	/// raised by one, so depth 2 draws from depth 3 parts. If no parts are found, the value stays
	/// null and the pick is retried on the next access.
	/// </summary>
	private PartItem part
	{
		get
		{
			if ( m_part == null )
			{
				var upgrades = PlayerPersistence.instance.GetComponent<Upgrades>();
				int depth = location.depth >= 4 ? location.depth : location.depth + 1;
				var partOptions = upgrades.getNonProgressPartsAtDepth( depth, false );
				if ( partOptions.Count > 0 )
				{
					m_part = partOptions[UnityEngine.Random.Range( 0, partOptions.Count )];
				}
			}
			return m_part;
		}
	}

	public override void takeTurn()
	{
		lastLocation = location;
		
		if ( !awake && location.distanceFromPlayer <= wakeDistance )
		{
			awake = true;
		}
		if ( awake )
		{
			int depth = location.distanceFromPlayer >= 0 ? location.distanceFromPlayer : 0;
			if ( depth < moveChances.Length && UnityEngine.Random.value <= moveChances[depth] && location.outRoads.Count > 0 )
			{
				List<CampaignLocation> outRoads = new List<CampaignLocation>( location.outRoads );
				// When there is a choice, the player's location is dropped from the options; if it
				// is the only road, the ship still moves there.
				if ( outRoads.Count > 1 && outRoads.Contains( Campaign.instance.currentLocation ) )
				{
					outRoads.Remove( Campaign.instance.currentLocation );
				}
				location = outRoads[UnityEngine.Random.Range( 0, outRoads.Count )];
				travelCooldown = 1f;
			}
		}
	}

	public override bool done()
	{
		// Finished once it is four or more columns ahead of the player, or once it is looted or
		// destroyed.
		return location.x >= Campaign.instance.currentLocation.x + 4 || looted || destroyed;
	}

	public bool wantsToInterruptStarMap( StarMap.State state )
	{
		return
			Campaign.instance.currentLocation == location
			&& looted == false 
			&& destroyed == false
			&& (state == StarMap.State.ARRIVING || state == StarMap.State.NPCS_ARRIVING || state == StarMap.State.IDLE);
	}
	public void onStarMapInterruptionFinished()
	{
		var campaign = Campaign.instance;
		var player = campaign.getPlayer();
		var inventory = player.GetComponent<FL_PlayerInventory>();

		string messageText = string.Empty;

		if ( part != null )
		{
			inventory.TryGiveUnits( part, 1 );
			messageText += ( messageText.Length > 0 ? "\n" : string.Empty ) + "+ 1 " + part.singularName;
		}
		if ( messageText.Length > 0 )
		{
			StarMap.getInstance().podEventText( messageText );
		}

		if ( Analytics.enabled )
		{
			string partType = "none";
			if ( part != null )
			{
				partType = part.singularName;
			}
			string depth = Campaign.instance != null ? Campaign.instance.turn.ToString() : "0";
			Analytics.postEvent( "treasure_collect", new string[] { "part", "campaign_turn" }, new string[] { partType, depth}, false, false );
		}

		Achievements.instance.onTreasureShipLooted();
		// Once this is set, wantsToInterruptStarMap returns false, so the reward is not offered
		// again.
		looted = true;
	}

	public string getStarMapInterruptionTitle()
	{
		return ScriptLocalization.Get( "Star Map Event/TreasureShipTitle" );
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
		return ScriptLocalization.Get( "Star Map Event/TreasureShipDescription" );
	}
	public string getStarMapInterruptionEffectText()
	{
		string effectText = string.Empty;

		if ( part != null )
		{
			// The order of the label and the part name depends on LocTools.JKorR().
			if ( LocTools.JKorR() )
				effectText += ScriptLocalization.Get( "Star Map Event/ResourceGainedEffect" ) + ": " + part.singularName;
			else
				effectText += "1 " + part.singularName + " " + ScriptLocalization.Get( "Star Map Event/ResourceGainedEffect" );
		}

		return effectText;
	}
	public string getStarMapInterruptionAudioEvent()
	{
		return deliverAudioEvent;
	}

	public override void addKeys( SaveData saveData, string prefix )
	{
		base.addKeys( saveData, prefix );
		saveData[prefix + "awake"] = awake;
	}
	public override void readKeys( SaveData saveData, string prefix )
	{
		base.readKeys( saveData, prefix );
		awake = saveData.GetValue<bool>( prefix + "awake" );
	}
}
