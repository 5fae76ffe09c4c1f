using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A wormhole: from here the ship can be thrown further along the map to a location it does not
/// choose, without using a warp unit (the star map's involuntary warp).
/// </summary>
public class WormholeCampaignLocation : CampaignLocation
{
	public Sprite sprite;
	public Sprite inaccessibleSprite;
	public Texture illustration;

	public override void init(int subX, int subY)
	{
		type = LocationType.WORMHOLE;
		base.init(subX, subY);
	}

	public override string getTitle()
	{
		return null;
	}

	public override string getShipClass()
	{
		return "Wormhole";
	}

	public override Sprite getSprite()
	{
		return (getRouteType() != RouteType.UNREACHABLE || inaccessibleSprite == null) ? sprite : inaccessibleSprite;
	}

	/// <summary>
	/// Away from the wormhole it is travelled to like any location; at it, the panel offers the
	/// trip through it while the star map is idle.
	/// </summary>
	public override float drawActionPanel(Rect rect)
	{
		if (distanceFromPlayer != 0)
		{
			return drawTravelActionPanel(rect);
		}
		StarMap starMap = StarMap.getInstance();
		Texture tex = illustration != null ? illustration : starMap.driftIllustration;
		FUI.drawTexture(tex, rect.x, rect.y + rect.height * 0.5f - tex.height * 0.5f);
		bool canTravel = Campaign.instance.getLocationsInFrontOf(this).Count > 0 && starMap.getState() == StarMap.State.IDLE;
		if (FUI.drawButton("Star Map/WormholeTravel", null, rect.x + rect.width * 0.5f + starMap.actionButtonOffset.x, rect.y + rect.height * 0.5f + starMap.actionButtonOffset.y,
			1f, 1f, null, canTravel, shortcutInput: "Accept1"))
		{
			// The exit is drawn only when the trip is taken.
			starMap.travelTo(pickExit(), RouteType.INVOLUNTARY_WARP);
		}
		return tex.height;
	}

	/// <summary>
	/// A random location ahead, beyond the next column when there is one; null when nothing lies
	/// ahead.
	/// </summary>
	public CampaignLocation pickExit()
	{
		List<CampaignLocation> ahead = Campaign.instance.getLocationsInFrontOf(this);
		List<CampaignLocation> far = ahead.FindAll(location => location.x > x + 1);
		List<CampaignLocation> candidates = far.Count > 0 ? far : ahead;
		if (candidates.Count == 0)
		{
			return null;
		}
		return candidates[Random.Range(0, candidates.Count)];
	}

	public override string getAnalyticsName()
	{
		return "wormhole";
	}

	/// <summary>
	/// Sprites are not saved, so they come again from the prefab of the same name.
	/// </summary>
	protected override void readKeys(SaveData saveData, string prefix)
	{
		base.readKeys(saveData, prefix);
		WormholeCampaignLocation prefab = (WormholeCampaignLocation)Campaign.instance.getLocationPrefab(name);
		sprite = prefab.sprite;
		inaccessibleSprite = prefab.inaccessibleSprite;
		illustration = prefab.illustration;
	}
}
