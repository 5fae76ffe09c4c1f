/*
 * Star-map creature that wanders backwards along incoming roads at its current depth. It destroys
 * Tydy, pirate, treasure and supply ships it meets, whether it lands on their location or they
 * arrive at its own. When it sits on the player's location it interrupts the star map: with no
 * torpedoes the player dies out of mission; otherwise one torpedo is spent, the whale is destroyed
 * and loot is given. getCurrentInterruption decides which case applies, and every interruption
 * accessor switches on it, so the title, text, image, audio and effect follow the torpedo count at
 * the time each is asked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class WhaleStarMapEntity : ShipStarMapEntity, IStarMapInterruption
{
	public float moveChance = 0.5f;

	/// <summary>
	/// Amount of lootType given when the whale is torpedoed.
	/// </summary>
	public int lootAmount = 5;
	public FL_UnitType lootType = null;

	[Header( "Star Map Events" )]
	public StarMapInterruptionDisplayConfig attackDisplayConfig = null;
	public Texture2D attackIllustration = null;
	public string attackAudioEvent = null;

	public StarMapInterruptionDisplayConfig torpedoDisplayConfig = null;
	public Texture2D torpedoIllustration = null;
	public string torpedoAudioEvent = null;

	public override void takeTurn()
	{
		lastLocation = location;
		CampaignDialog.instance.onEntityTurn( this );
		if ( UnityEngine.Random.value <= moveChance )
		{
			int currentDepth = Campaign.instance.getDepth( lastLocation.y );
			var locations = new List<CampaignLocation>( location.inRoads );
			// Keeps only roads at the same depth; after a RemoveAt the index stays put, because
			// the following item shifts down into that slot.
			for ( int iLocation = 0; iLocation < locations.Count; )
			{
				if ( Campaign.instance.getDepth( locations[iLocation].y ) != currentDepth )
				{
					locations.RemoveAt( iLocation );
				}
				else
				{
					iLocation++;
				}
			}

			if ( locations.Count > 0 )
			{
				location = locations[UnityEngine.Random.Range( 0, locations.Count )];
				travelCooldown = 1f;
			}
		}
	}

	public override bool update()
	{
		// When the move cooldown hits zero the whale has landed. Entities already at the new
		// location are told it arrived, and then the listed ship kinds there are destroyed.
		if ( travelCooldown > 0 )
		{
			travelCooldown = Mathf.Max( travelCooldown - Time.deltaTime, 0f );
			if ( travelCooldown == 0f )
			{
				int numEntities = Campaign.instance.currentStarMapEntities.Count;
				for ( int iEntity = 0; iEntity < numEntities; iEntity++ )
				{
					var entity = Campaign.instance.currentStarMapEntities[iEntity];
					if ( entity.getLocation() == location )
					{
						entity.onEntityArriveAtLocation( this );
					}
				}

				numEntities = Campaign.instance.currentStarMapEntities.Count;
				for ( int iEntity = 0; iEntity < numEntities; iEntity++ )
				{
					var entity = Campaign.instance.currentStarMapEntities[iEntity];
					bool destroyEntity =
						entity is TydyStarMapEntity
						|| entity is PirateStarMapEntity
						|| entity is TreasureStarMapEntity
						|| entity is SupplyStarMapEntity;
					// Ships whose done() is already true are skipped; for the Tydy and treasure
					// ships shown, that includes ships already destroyed.
					if ( destroyEntity && entity.getLocation() == location && entity.done() == false )
					{
						entity.destroy();
						entity.playExplosion();
					}
				}
			}
		}

		// Reports busy while the cooldown runs, and defers to base.update() afterwards.
		return travelCooldown > 0f || base.update();
	}

	/// <summary>
	/// The other direction: a listed ship that arrives where the whale sits is destroyed and
	/// explodes.
	/// </summary>
	public override void onEntityArriveAtLocation( StarMapEntity arrivingEntity )
	{
		bool destroy = 
			arrivingEntity is TydyStarMapEntity 
			|| arrivingEntity is PirateStarMapEntity 
			|| arrivingEntity is TreasureStarMapEntity
			|| arrivingEntity is SupplyStarMapEntity;
		
		if ( destroy && arrivingEntity.done() == false )
		{
			arrivingEntity.destroy();
			arrivingEntity.playExplosion();
		}
	}

	public override bool done()
	{
		return location.x < Campaign.instance.currentLocation.x - 3 || destroyed;
	}
	
	protected enum InterruptionType
	{
		NONE,
		ATTACK,
		TORPEDO
	};
	protected InterruptionType getCurrentInterruption()
	{
		var campaign = Campaign.instance;
		if ( campaign.currentLocation != location || destroyed )
		{
			return InterruptionType.NONE;
		}
		
		var inventory = campaign.getInventory();
		// Zero or fewer torpedoes means the deadly attack; one or more means the whale can be
		// torpedoed.
		if ( inventory.GetUnitCount( "Torpedo" ) <= 0 )
		{
			return InterruptionType.ATTACK;
		}
		else
		{
			return InterruptionType.TORPEDO;
		}
	}

	public bool wantsToInterruptStarMap( StarMap.State state )
	{
		return 
			getCurrentInterruption() != InterruptionType.NONE 
			&& (state == StarMap.State.ARRIVING || state == StarMap.State.NPCS_ARRIVING || state == StarMap.State.IDLE);
	}
	public void onStarMapInterruptionFinished()
	{
		var campaign = Campaign.instance;
		var interruption = getCurrentInterruption();
		if ( interruption == InterruptionType.ATTACK )
		{
			campaign.handleOutOfMissionDeath( "starmap", "whale" );
		}
		else if ( interruption == InterruptionType.TORPEDO )
		{
			var player = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>();
			// destroy() runs before the rewards, so from here getCurrentInterruption returns NONE
			// for this whale.
			destroy();
			player.TryRemoveUnits( player.GetUnitType( "Torpedo" ) as FL_UnitType, 1, false );

			string messageText = "-1 " + ( player.GetUnitType( "Torpedo" ) as FL_UnitType ).singularName;
			player.TryGiveUnits( lootType, lootAmount );
			// With lootAmount 5, the message gains a line of "+5" followed by the loot name for a
			// count of 5.
			messageText += "\n+" + lootAmount + " " + lootType.getNameForCount( lootAmount );
			if ( messageText.Length > 0 )
			{
				StarMap.getInstance().podEventText( messageText );
			}

			campaign.updateStarMapEntities( false );
			playExplosion();
		}
	}

	public string getStarMapInterruptionTitle()
	{
		switch ( getCurrentInterruption() )
		{
			case InterruptionType.ATTACK: return ScriptLocalization.Get( "Star Map Event/WhaleAttackTitle" );
			case InterruptionType.TORPEDO: return ScriptLocalization.Get( "Star Map Event/WhaleTorpedoTitle" );
			default: return string.Empty;
		}
	}
	public StarMapInterruptionDisplayConfig getStarMapInterruptionDisplayConfig()
	{
		switch ( getCurrentInterruption() )
		{
			case InterruptionType.ATTACK: return attackDisplayConfig;
			case InterruptionType.TORPEDO: return torpedoDisplayConfig;
			default: return null;
		}
	}
	public Texture getStarMapInterruptionImage()
	{
		switch ( getCurrentInterruption() )
		{
			case InterruptionType.ATTACK: return attackIllustration;
			case InterruptionType.TORPEDO: return torpedoIllustration;
			default: return null;
		}
	}
	public string getStarMapInterruptionText()
	{
		switch ( getCurrentInterruption() )
		{
			case InterruptionType.ATTACK: return ScriptLocalization.Get( "Star Map Event/WhaleAttackDescription" );
			case InterruptionType.TORPEDO: return ScriptLocalization.Get( "Star Map Event/WhaleTorpedoDescription" );
			default: return string.Empty;
		}
	}
	public string getStarMapInterruptionEffectText()
	{
		var interruptionType = getCurrentInterruption();
		string effectText = string.Empty;
		switch ( interruptionType )
		{
			case InterruptionType.ATTACK:
				effectText = ScriptLocalization.Get( "Star Map Event/DieEffect" );
				break;

			case InterruptionType.TORPEDO:
				effectText = ScriptLocalization.Get( "Star Map Event/WhaleTorpedoEffect" ) + "\n";
				effectText += "1 " + ScriptLocalization.Get( "Star Map Event/TorpedoFiredEffect" ) + "\n";
				// The order of label and amount depends on LocTools.JKorR(); with an amount of 5
				// it reads either label, name and "x5", or 5, name and label.
				if ( LocTools.JKorR() )
					effectText += ScriptLocalization.Get( "Star Map Event/ResourceGainedEffect" ) + ": " + lootType.getNameForCount( lootAmount ) + " x" + lootAmount;
				else
					effectText += lootAmount + " " + lootType.getNameForCount( lootAmount ) + " " + ScriptLocalization.Get( "Star Map Event/ResourceGainedEffect" );
				break;
		}

		return effectText;
	}
	public string getStarMapInterruptionAudioEvent()
	{
		switch ( getCurrentInterruption() )
		{
			case InterruptionType.ATTACK: return attackAudioEvent;
			case InterruptionType.TORPEDO: return torpedoAudioEvent;
			default: return null;
		}
	}
}
