/*
 * Star map location of type EMPTY with no title and a fixed description. Its sprite switches to
 * the inaccessible variant when the location is unreachable. The action panel shows the drift
 * illustration when the player is on it and otherwise the travel panel. On load it takes its
 * sprites from the campaign prefab with the same name.
 */
using UnityEngine;

public class EmptyCampaignLocation : CampaignLocation {
	public Sprite sprite;
	public Sprite inaccessibleSprite;

	public override void init(int subX, int subY) {
		type = LocationType.EMPTY;
		base.init(subX, subY);
	}

	public override string getTitle() {
		return null;
	}

	public override string getDescription() {
		return "There's nothing here";
	}

	public override string getShipClass() {
		return "EmptyLocation";
	}

	public override string getDisplayShipClass() {
		return I2.Loc.ScriptLocalization.Get("Star Map/EmptyLocation");
	}

	public override Sprite getSprite() {
		// Falls back to the normal sprite when no inaccessible sprite is set.
		return (getRouteType() != RouteType.UNREACHABLE || inaccessibleSprite == null) ? sprite : inaccessibleSprite;
	}

	public override float drawActionPanel(Rect rect) {
		if (distanceFromPlayer == 0) {
			Texture tex = StarMap.getInstance().driftIllustration;
			FUI.drawTexture(tex, rect.x, rect.y + rect.height * 0.5f - tex.height * 0.5f);
			// Returns the illustration height as the panel height used.
			return tex.height;
		}

		return drawTravelActionPanel(rect);
	}
	
	public override string getAnalyticsName() {
		return "empty";
	}
	
	public override string getAnalyticsDetail() {
		return string.Empty;
	}
	
	protected override void readKeys(SaveData saveData, string prefix) {
		base.readKeys(saveData, prefix);
		
		// The sprites come from the prefab found by this object's name, which must resolve to an
		// EmptyCampaignLocation or the cast fails.
		EmptyCampaignLocation prefab = (EmptyCampaignLocation)Campaign.instance.getLocationPrefab(name);
		sprite = prefab.sprite;
		inaccessibleSprite = prefab.inaccessibleSprite;
	}
}
