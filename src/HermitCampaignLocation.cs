/*
 * Runs a one-time trade at a campaign map location: the player gains one part picked at random for
 * this location's depth and loses every unit of costType. While the player stands here and the
 * trade has not happened, wantsToInterruptStarMap asks the star map to interrupt. The
 * getStarMapInterruption methods supply that event's title, text, image and effect text.
 * onStarMapInterruptionFinished then applies the trade and sets exhausted. The reward is picked
 * once and cached, so the effect text and the granted part agree. Only exhausted and the base keys
 * are saved; readKeys copies the asset fields back from the prefab with the same name.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

public class HermitCampaignLocation : CampaignLocation, IStarMapInterruption
{
	/// <summary>
	/// Reward cache filled by getPart. It is not written by addKeys, so a loaded game picks a new
	/// reward.
	/// </summary>
	private PartItem part;

	public FL_UnitType costType;

	/// <summary>
	/// Parts never offered as the reward. getPart accepts null here.
	/// </summary>
	public List<PartItem> excludeParts;

	[Header("Transaction Component")]
	public Sprite sprite;

	public Sprite inaccessibleSprite;

	public Sprite exhaustedSprite;

	public Sprite inaccessibleExhaustedSprite;

	public string title;

	public Texture illustration;

	[Header("Transaction Star Map Event")]
	public StarMapInterruptionDisplayConfig eventDisplayConfig;

	public Texture2D eventIllustration;

	public string eventAudioEvent;

	/// <summary>
	/// Set by onStarMapInterruptionFinished. It switches to the exhausted sprites and stops further
	/// interruptions.
	/// </summary>
	protected bool exhausted;

	public override void init(int subX, int subY)
	{
		this.type = CampaignLocation.LocationType.HERMIT;
		base.init(subX, subY);
	}

	public override string getTitle()
	{
		// No plain title; the shown name comes from getDisplayShipClass instead.
		return null;
	}

	public override string getShipClass()
	{
		return this.title;
	}

	public override string getDisplayShipClass()
	{
		return this.getStarMapInterruptionTitle();
	}

	public override Sprite getSprite()
	{
		// Four sprites cover reachable or unreachable, each either exhausted or not.
		if (this.getRouteType() != CampaignLocation.RouteType.UNREACHABLE)
		{
			return (!this.exhausted) ? this.sprite : this.exhaustedSprite;
		}
		return (!this.exhausted) ? this.inaccessibleSprite : this.inaccessibleExhaustedSprite;
	}

	public bool wantsToInterruptStarMap(StarMap.State state)
	{
		// Interrupts only at the player's current location, only before the trade, and only in the
		// ARRIVING or IDLE states.
		return Campaign.instance.currentLocation == this && !this.exhausted && (state == StarMap.State.ARRIVING || state == StarMap.State.IDLE);
	}

	private PartItem getPart()
	{
		if (this.part == null)
		{
			// Works on a copy, so RemoveAll leaves the inventory's partTypes list untouched.
			List<PartItem> candidates = new List<PartItem>(PlayerPersistence.instance.GetComponent<FL_PlayerInventory>().partTypes);
			Upgrades upgrades = PlayerPersistence.instance.GetComponent<Upgrades>();
			Dictionary<int, List<PartItem>> remainingProgressPartsByDepth = upgrades.getRemainingProgressPartsByDepth();
			// Keeps parts found at exactly this depth that are not among the depth's remaining
			// progress parts, not excluded, and whose DLC is enabled. The progress dictionary must
			// hold an entry for this.depth.
			candidates.RemoveAll((PartItem p) => p.foundAtDepth != this.depth || remainingProgressPartsByDepth[this.depth].Contains(p) || (this.excludeParts != null && this.excludeParts.Contains(p)) || !Campaign.isDLCEnabled(p.dlc));
			// With no candidates, part stays null and the next call searches again.
			if (candidates.Count > 0)
			{
				this.part = candidates[UnityEngine.Random.Range(0, candidates.Count)];
			}
		}
		return this.part;
	}

	public void onStarMapInterruptionFinished()
	{
		Campaign campaign = Campaign.instance;
		PlayerPersistence player = campaign.getPlayer();
		FL_PlayerInventory inventory = player.GetComponent<FL_PlayerInventory>();
		string message = string.Empty;
		this.exhausted = true;
		inventory.TryGiveUnits(this.getPart(), 1);
		// Each change is added as its own line, with a newline only between lines.
		message = message + ((message.Length <= 0) ? string.Empty : "\n") + "+ 1 " + this.part.singularName;
		// The cost is the whole stock. With 7 units held, all 7 are removed and the text reads
		// "-7" plus the name for a count of 7.
		int unitCount = inventory.getUnitCount(this.costType);
		inventory.TryRemoveUnits(this.costType, unitCount, false);
		message = message + ((message.Length <= 0) ? string.Empty : "\n") + "-" + unitCount + " " + this.costType.getNameForCount(unitCount);
		if (message.Length > 0)
		{
			StarMap.getInstance().podEventText(message);
		}
	}

	public string getStarMapInterruptionTitle()
	{
		return ScriptLocalization.Get("Star Map Event/HermitTitle");
	}

	public StarMapInterruptionDisplayConfig getStarMapInterruptionDisplayConfig()
	{
		return this.eventDisplayConfig;
	}

	public Texture getStarMapInterruptionImage()
	{
		return this.eventIllustration;
	}

	public string getStarMapInterruptionText()
	{
		return ScriptLocalization.Get("Star Map Event/HermitDescription");
	}

	public string getStarMapInterruptionEffectText()
	{
		string effectText = string.Empty;
		// The two branches differ only in whether the label comes before or after the resource
		// name.
		if (LocTools.JKorR())
		{
			effectText = effectText + ScriptLocalization.Get("Star Map Event/ResourceGainedEffect") + ": " + this.getPart().singularName + "\n";
			effectText = effectText + ScriptLocalization.Get("Star Map Event/ResourceLostEffect") + ": " + this.costType.pluralName;
		}
		else
		{
			effectText = effectText + this.getPart().singularName + " " + ScriptLocalization.Get("Star Map Event/ResourceGainedEffect") + "\n";
			effectText = effectText + ScriptLocalization.Get("Star Map Event/All") + " " + this.costType.pluralName + " " + ScriptLocalization.Get("Star Map Event/ResourceLostEffect");
		}
		return effectText;
	}

	public string getStarMapInterruptionAudioEvent()
	{
		return this.eventAudioEvent;
	}

	public override float drawActionPanel(Rect rect)
	{
		// At any nonzero distance the travel panel is shown instead of the illustration.
		if (this.distanceFromPlayer != 0)
		{
			return this.drawTravelActionPanel(rect);
		}
		// Centres the illustration vertically. With rect.y 0, height 600 and a 400-pixel texture,
		// it is drawn at y 100.
		FUI.drawTexture(this.illustration, rect.x, rect.y + rect.height * 0.5f - this.illustration.height * 0.5f);
		return this.illustration.height;
	}

	public override string getAnalyticsName()
	{
		return "hermit";
	}

	public override string getAnalyticsDetail()
	{
		return base.name;
	}

	protected override void addKeys(SaveData saveData, string prefix)
	{
		base.addKeys(saveData, prefix);
		saveData[prefix + "exhausted"] = this.exhausted;
	}

	protected override void readKeys(SaveData saveData, string prefix)
	{
		base.readKeys(saveData, prefix);
		saveData.TryGetValue<bool>(prefix + "exhausted", out this.exhausted);
		// The prefab is looked up by this object's name. excludeParts is copied into a new list so
		// later edits don't reach the prefab's list.
		HermitCampaignLocation prefab = Campaign.instance.getLocationPrefab(base.name) as HermitCampaignLocation;
		this.sprite = prefab.sprite;
		this.inaccessibleSprite = prefab.inaccessibleSprite;
		this.exhaustedSprite = prefab.exhaustedSprite;
		this.inaccessibleExhaustedSprite = prefab.inaccessibleExhaustedSprite;
		this.title = prefab.title;
		this.illustration = prefab.illustration;
		this.eventDisplayConfig = prefab.eventDisplayConfig;
		this.eventIllustration = prefab.eventIllustration;
		this.eventAudioEvent = prefab.eventAudioEvent;
		this.costType = prefab.costType;
		this.excludeParts = new List<PartItem>(prefab.excludeParts);
	}
}
