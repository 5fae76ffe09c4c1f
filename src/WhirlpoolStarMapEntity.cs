/*
 * Star-map hazard that turns every location it occupies into an empty location. Placing it wipes
 * that location quietly. Each turn it may move, and must try to move when on the player's
 * location, to an incoming road at the same depth that is not a tutorial, progress or start
 * location. When its travel cooldown ends, it notifies the entities at the new location and wipes
 * that location with a destruction animation. It cannot spawn on progress levels.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WhirlpoolStarMapEntity : ShipStarMapEntity
{
	public float moveChance = 0.5f;
	public AnimationStarMapEntity destructionAnim;
	public AnimationCurve destructionAnimFirstFrameDurations;

	public override void setLocation( CampaignLocation newLocation )
	{
		base.setLocation( newLocation );

		// Setting a location wipes it at once, without the explosion animation.
		emptyCurrentLocation( false );
	}

    public override bool canSpawnAt(CampaignLocation location)
    {
        var levelLocation = location as LevelCampaignLocation;
        // Only progress levels are refused; every other location type, including non-level ones,
        // is allowed.
        if (levelLocation != null && levelLocation.levelInstance.isProgress )
        {
            return false;
        }
        else
        {
            return true;
        }
    }

	private void emptyCurrentLocation( bool showExplosion = true )
	{
		// A location that is already empty is left alone, so repeat visits create no new objects.
		if ( location is EmptyCampaignLocation == false )
		{
			var oldLocation = location;
			var campaign = Campaign.instance;
			var newLocation = UnityEngine.Object.Instantiate( campaign.getLocationPrefab( "EmptyLocation" ) ) as EmptyCampaignLocation;
			newLocation.gameObject.name = "EmptyLocation";
			campaign.replaceLocation( location, newLocation );
			if ( showExplosion )
			{
				var explosion = campaign.addStarMapEntity( destructionAnim, location ) as AnimationStarMapEntity;
				explosion.setRandomAngle();
				// If the old location has an exploding sprite, it becomes the animation's first
				// frame, with a random duration from the curve and the old location's display
				// angle.
				var spr = oldLocation.getExplodingSprite();
				if ( spr != null )
				{
					var map = StarMap.getInstance();
					explosion.prependFrame( spr.texture, destructionAnimFirstFrameDurations.Evaluate( UnityEngine.Random.value ), Color.white, true, false, oldLocation.displayAngleAlpha * map.locationAngleVariation - map.locationAngleVariation * 0.5f );
				}
			}
		}
	}

	public override void takeTurn()
	{
		lastLocation = location;
		// Standing on the player's location forces a move attempt whatever moveChance is; if every
		// road is filtered out, the whirlpool stays where it is.
		if ( UnityEngine.Random.value <= moveChance || location == Campaign.instance.currentLocation )
		{
			var locations = new List<CampaignLocation>( location.inRoads );
			int currentDepth = Campaign.instance.getDepth( lastLocation.y );
			locations.RemoveAll( o => ( o is LevelCampaignLocation && ( ( o as LevelCampaignLocation ).levelInstance.isTutorial() || ( o as LevelCampaignLocation ).levelInstance.isProgress ) ) || ( o is StartCampaignLocation ) || o.depth != currentDepth );

			if ( locations.Count > 0 )
			{
				location = locations[UnityEngine.Random.Range( 0, locations.Count )];
				travelCooldown = 1f;
			}
		}
	}

	public override bool update()
	{
		if ( travelCooldown > 0f )
		{
			travelCooldown = Mathf.Max( travelCooldown - Time.deltaTime, 0f );
			if ( travelCooldown == 0f )
			{
				for ( int numEntities = Campaign.instance.currentStarMapEntities.Count, iEntity = 0; iEntity < numEntities; iEntity++ )
				{
					var entity = Campaign.instance.currentStarMapEntities[iEntity];
					if ( entity.getLocation() == location )
					{
						entity.onEntityArriveAtLocation( this );
					}
				}
				// Entities at the location are notified first, and only then is the location
				// replaced.
				emptyCurrentLocation( true );
			}
		}

		return travelCooldown > 0f || base.update();
	}

	public override bool done()
	{
		return location.x < Campaign.instance.currentLocation.x - 3 || destroyed;
	}

	public bool wantsToInterruptStarMap( StarMap.State state )
	{
		// Never asks to interrupt the star map.
		return false;
	}
	public void onStarMapInterruptionFinished()
	{
	}
	public string getStarMapInterruptionTitle()
	{
		return I2.Loc.ScriptLocalization.Get( "Star Map Event/TwisterTitle" );
	}
	public string getStarMapInterruptionText()
	{
		return I2.Loc.ScriptLocalization.Get( "Star Map Event/TwisterDescription" );
	}
}
