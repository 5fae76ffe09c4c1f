using UnityEngine;

/// <summary>
/// A mined stretch of space: any star-map ship that is vulnerable to bombs and comes to this
/// location (pirates, supply and treasure ships) blows up here; the player passes safely.
/// </summary>
public class BombCampaignLocation : CampaignLocation
{
	public Sprite sprite;
	public Sprite inaccessibleSprite;
	/// <summary>
	/// Seconds from a ship reaching the location to its explosion.
	/// </summary>
	public float detonationDelay = 0.5f;

	public override void init(int subX, int subY)
	{
		type = LocationType.BOMB;
		base.init(subX, subY);
	}

	public override string getTitle()
	{
		return null;
	}

	public override string getShipClass()
	{
		return "Bomb";
	}

	public override Sprite getSprite()
	{
		return (getRouteType() != RouteType.UNREACHABLE || inaccessibleSprite == null) ? sprite : inaccessibleSprite;
	}

	/// <summary>
	/// A ship whose move ends here starts its countdown at once; the countdown only runs once the
	/// ship has finished travelling, so it explodes on arrival and holds the star map's turn until
	/// then.
	/// </summary>
	void Update()
	{
		Campaign campaign = Campaign.instance;
		if (campaign == null)
		{
			return;
		}
		foreach (StarMapEntity entity in campaign.currentStarMapEntities)
		{
			if (entity.getLocation() == this && entity.vulnerableToBomb && !entity.destroyed && !entity.isSelfDestructing())
			{
				entity.selfDestruct(detonationDelay);
			}
		}
	}

	public override float drawActionPanel(Rect rect)
	{
		// Nothing to do at the bomb itself: as at an empty location, the drift illustration shows.
		if (distanceFromPlayer == 0)
		{
			Texture tex = StarMap.getInstance().driftIllustration;
			FUI.drawTexture(tex, rect.x, rect.y + rect.height * 0.5f - tex.height * 0.5f);
			return tex.height;
		}
		return drawTravelActionPanel(rect);
	}

	public override string getAnalyticsName()
	{
		return "bomb";
	}

	/// <summary>
	/// Sprites are not saved, so they come again from the prefab of the same name.
	/// </summary>
	protected override void readKeys(SaveData saveData, string prefix)
	{
		base.readKeys(saveData, prefix);
		BombCampaignLocation prefab = (BombCampaignLocation)Campaign.instance.getLocationPrefab(name);
		sprite = prefab.sprite;
		inaccessibleSprite = prefab.inaccessibleSprite;
		detonationDelay = prefab.detonationDelay;
	}
}
