/*
 * Holds one campaign location and, when clicked, passes it to the map screen's selectLocation.
 */
using UnityEngine;

public class LocationButton : MonoBehaviour
{
	private CampaignLocation location;

	public void setLocation(CampaignLocation location)
	{
		this.location = location;
	}

	public CampaignLocation getLocation()
	{
		return location;
	}

	public void onClick()
	{
		GameObjectFinder.find<CampaignMapScreen>().selectLocation(location);
	}
}
