/*
 * Star-map ship carrying cleaning bots. While it still has bots, it may move each turn to an
 * outgoing road at the same depth, and boarding its location adds its bots to that level's
 * cleaning-bot count. With zero bots it no longer moves and instead spins at noMoreBotsSpinSpeed.
 * The bot count is saved.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TydyStarMapEntity : ShipStarMapEntity
{
	public float moveChance = 0.5f;
	public int botCount = 2;
	public float noMoreBotsSpinSpeed = -1f;
	protected float spin = 0f;

	public override void takeTurn()
	{
		if ( botCount == 0 )
		{
			return;
		}
		var campaign = Campaign.instance;
		lastLocation = location;
		CampaignDialog.instance.onEntityTurn( this );
		if ( UnityEngine.Random.value <= moveChance )
		{
			int currentDepth = campaign.getDepth( lastLocation.y );
			var locations = new List<CampaignLocation>( location.outRoads );
			// The index advances only when nothing is removed, because RemoveAt shifts the next
			// item into the current slot.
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
		if ( botCount == 0 )
		{
			// Spin builds up per frame and is added to the base facing angle in getFacingAngle.
			spin += noMoreBotsSpinSpeed * UnityEngine.Time.deltaTime;
		}
		return base.update();
	}

	public override bool done()
	{
		return location.x < Campaign.instance.currentLocation.x - 4 || destroyed;
	}

	public override float getFacingAngle()
	{
		return base.getFacingAngle() + spin;
	}

	public override void onBoardAtLocation()
	{
		// Only levels with a non-empty cleaningBotPrefab receive the bots.
		if ( botCount > 0 && location.getLevelInstance().cleaningBotPrefab != string.Empty )
		{
			location.getLevelInstance().cleaningBotCount += botCount;
		}
	}

	public override void addKeys( SaveData saveData, string prefix )
	{
		base.addKeys( saveData, prefix );
		saveData[prefix + "botCount"] = botCount;
	}
	public override void readKeys( SaveData saveData, string prefix )
	{
		base.readKeys( saveData, prefix );
		// Falls back to 0 when the key is missing, which leaves the ship unable to move.
		botCount = saveData.GetValue<int>( prefix + "botCount", 0 );
	}
}
