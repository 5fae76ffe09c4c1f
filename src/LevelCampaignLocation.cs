/*
 * Represents a boardable ship on the campaign map by wrapping a LevelInstance, and forwards most
 * queries to it. onBoard marks the location exhausted. It then builds module states, applies each
 * ship trait, optionally shuffles container loot between modules, and notifies star-map entities
 * at this location. getMajorPartDropCountsReachableFromHere merges drop totals recursively along
 * the location's roads. The level is saved as JSON together with the exhausted flag. Loading
 * accepts either a stored LevelInstance value or that JSON string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelCampaignLocation : CampaignLocation
{
	public LevelInstance levelInstance;

	/// <summary>
	/// Once set by onBoard, canBoard returns false. Sprites and the action panel also switch to
	/// their used states.
	/// </summary>
	public bool exhausted;

	public void init(LevelInstance levelInstance, int subX, int subY)
	{
		this.type = CampaignLocation.LocationType.LEVEL;
		// The shared init runs before levelInstance is assigned.
		this.init(subX, subY);
		this.levelInstance = levelInstance;
	}

	public override string getTitle()
	{
		return this.levelInstance.getTitle();
	}

	public override string getDescription()
	{
		// Passes true only when the distance is non-negative and within the scan range. With a
		// range of 2, distance 1 gives true and distance -1 gives false.
		return this.levelInstance.getDescription(this.distanceFromPlayer <= Campaign.instance.lifeFormScanRange && this.distanceFromPlayer >= 0);
	}

	public override string getShipClass()
	{
		return this.levelInstance.getShipClass();
	}

	public override int getFuelCount()
	{
		return this.levelInstance.getFuelCount();
	}

	public override int getHealthAmount()
	{
		return this.levelInstance.getHealthAmount();
	}

	public override Dictionary<vp_UnitType, int> getMajorPartDropCountsReachableFromHere()
	{
		Dictionary<vp_UnitType, int> dictionary = this.getMajorPartDropDict();
		// With the NAVIGATOR trait, allOutRoads is followed instead of outRoads. Each road's
		// totals are added to this location's own. If this holds {A:1} and two roads each return
		// {A:2, B:1}, the result is {A:5, B:2}. A location reached by two paths is counted once
		// per path.
		foreach (CampaignLocation campaignLocation in (!PlayerPersistence.hasTrait(CharacterTrait.Tag.NAVIGATOR)) ? this.outRoads : this.allOutRoads)
		{
			Dictionary<vp_UnitType, int> majorPartDropCountsReachableFromHere = campaignLocation.getMajorPartDropCountsReachableFromHere();
			foreach (vp_UnitType key in majorPartDropCountsReachableFromHere.Keys)
			{
				if (dictionary.ContainsKey(key))
				{
					dictionary[key] += majorPartDropCountsReachableFromHere[key];
				}
				else
				{
					dictionary.Add(key, majorPartDropCountsReachableFromHere[key]);
				}
			}
		}
		return dictionary;
	}

	public override Dictionary<vp_UnitType, int> getMajorPartDropDict()
	{
		List<LevelInstance.DropCount> majorPartDropCounts = this.levelInstance.getMajorPartDropCounts();
		Dictionary<vp_UnitType, int> dictionary = new Dictionary<vp_UnitType, int>();
		foreach (LevelInstance.DropCount dropCount in majorPartDropCounts)
		{
			// Add throws if the level lists the same unit type twice.
			dictionary.Add(dropCount.unitType, dropCount.count);
		}
		return dictionary;
	}

	public override List<LevelInstance.DropCount> getMajorPartDropCounts()
	{
		return this.levelInstance.getMajorPartDropCounts();
	}

	public override List<LevelInstance.DropCount> getMinorPartDropCounts()
	{
		return this.levelInstance.getMinorPartDropCounts();
	}

	public override List<LevelInstance.DropCount> getAmmoDropCounts()
	{
		return this.levelInstance.getAmmoDropCounts();
	}

	public override List<LevelInstance.Population> getEnemyPopulation()
	{
		return this.levelInstance.getEnemyPopulation();
	}

	public override List<LevelInstance.Population> getSpoofedEnemyPopulation()
	{
		return this.levelInstance.getSpoofedEnemyPopulation();
	}

	public override bool canBoard()
	{
		return !this.exhausted;
	}

	public override LevelInstance getLevelInstance()
	{
		return this.levelInstance;
	}

	public override void onBoard()
	{
		// The location counts as used from the start of boarding.
		this.exhausted = true;
		DifficultyManager.refreshWeaponCount();
		// Module states are rebuilt from the major parts before traits run, so each trait works on
		// the new states.
		this.levelInstance.moduleStates = Module.generateStates(this.levelInstance, this.depth, this.levelInstance.majorParts);
		foreach (ShipTrait.Tag tag in this.levelInstance.traitTags)
		{
			Campaign.instance.shipTraits.getFromTag(tag).applyToLevelInstance(this.levelInstance);
		}
		if (this.levelInstance.traitTags.Contains(ShipTrait.Tag.SHUFFLED_LOOT))
		{
			// Collects, in matching order, the keys and states of modules that hold containers.
			List<int> list = new List<int>();
			List<LevelInstance.ModuleState> list2 = new List<LevelInstance.ModuleState>();
			foreach (KeyValuePair<int, LevelInstance.ModuleState> keyValuePair in this.levelInstance.moduleStates)
			{
				if (keyValuePair.Value.containerStates.Count > 0)
				{
					list.Add(keyValuePair.Key);
					list2.Add(keyValuePair.Value);
				}
			}
			// Reassigns states to keys by drawing without replacement, so each state lands on
			// exactly one key. With keys 2, 5 and 9, their three states are permuted among those
			// keys. Modules without containers keep their states.
			foreach (int key in list)
			{
				int index = UnityEngine.Random.Range(0, list2.Count);
				this.levelInstance.moduleStates[key] = list2[index];
				list2.RemoveAt(index);
			}
		}
		foreach (StarMapEntity starMapEntity in Campaign.instance.currentStarMapEntities)
		{
			// Null entries in the entity list are skipped.
			if (starMapEntity != null && starMapEntity.getLocation() == this)
			{
				starMapEntity.onBoardAtLocation();
			}
		}
	}

	public override Color getDebugColour()
	{
		// Levels with a "RecipeDepth1Pickup" population show white; all others use their depth's
		// colour.
		if (this.levelInstance.getLevelGeneratorPopulationCount("RecipeDepth1Pickup") > 0)
		{
			return Color.white;
		}
		return Campaign.instance.depths[this.levelInstance.depth].debugColour;
	}

	public override IEnumerator<LevelSummary.ModuleSummary> getModules()
	{
		return this.levelInstance.getModules();
	}

	public override List<ShipTrait.Tag> getTraitTags()
	{
		return this.levelInstance.traitTags;
	}

	public override Sprite getSprite()
	{
		LevelSummary summary = this.levelInstance.getSummary();
		// An unreachable or exhausted ship uses the inaccessible sprite when the level data has
		// one, and otherwise falls back to the normal sprite.
		if (this.getRouteType() == CampaignLocation.RouteType.UNREACHABLE || this.exhausted)
		{
			Sprite inaccessibleLocationSprite = summary.levelInfoData.inaccessibleLocationSprite;
			if (inaccessibleLocationSprite != null)
			{
				return inaccessibleLocationSprite;
			}
		}
		return summary.levelInfoData.locationSprite;
	}

	public override Sprite getExplodingSprite()
	{
		LevelSummary summary = this.levelInstance.getSummary();
		return summary.levelInfoData.explodingSprite;
	}

	public override float drawActionPanel(Rect rect)
	{
		StarMap instance = StarMap.getInstance();
		Texture texture = null;
		bool doAccept = true;
		string id = string.Empty;
		string id2 = string.Empty;
		string text = null;
		if (this.distanceFromPlayer != 0)
		{
			return this.drawTravelActionPanel(rect);
		}
		id = "Star Map/BoardButtonLabel";
		id2 = "Star Map/BoardButtonSubLabel";
		if (this.canBoard())
		{
			texture = instance.boardIllustration;
			doAccept = true;
		}
		else
		{
			texture = instance.previouslyBoardedIllustration;
			doAccept = false;
			text = "Star Map/BoardButtonDisabledNoReturn";
		}
		// In non-English languages a used ship gets a blank image with localized text drawn at
		// fixed offsets, instead of the baked illustration.
		if (!I2.Loc.LocalizationManager.CurrentLanguage.Contains("English") && texture == instance.previouslyBoardedIllustration)
		{
			FUI.drawTexture(instance.previouslyBoardedBlank, rect.x, rect.y + rect.height * 0.5f - (float)texture.height * 0.5f);
			FUI.drawString(instance.travelDetailBacsFSFont, I2.Loc.ScriptLocalization.Get("Star Map/LocationAlreadyComplete"), "StarMapLocationAlreadyComplete", rect.x - 90f, rect.y + 440f, 96f, 80f, null, null, null, null, 1f, true);
		}
		else
		{
			FUI.drawTexture(texture, rect.x, rect.y + rect.height * 0.5f - (float)texture.height * 0.5f);
		}
		// When boarding is not allowed, the button is drawn with doAccept false and the
		// disabled-label key.
		this.drawActionButton(id, id2, rect, doAccept, text, "Accept1");
		// The returned height is always that of the chosen texture, even when the blank image was
		// drawn in its place.
		return (float)texture.height;
	}

	public override string getAnalyticsName()
	{
		return "ship";
	}

	public override string getAnalyticsDetail()
	{
		return this.levelInstance.getSummary().scene;
	}

	protected override void addKeys(SaveData saveData, string prefix)
	{
		base.addKeys(saveData, prefix);
		// LevelInstance is stored as a JSON string under the levelInstanceJSON key.
		saveData[prefix + "levelInstanceJSON"] = JsonUtility.ToJson(this.levelInstance);
		saveData[prefix + "exhausted"] = this.exhausted;
	}

	protected override void readKeys(SaveData saveData, string prefix)
	{
		base.readKeys(saveData, prefix);
		// A direct levelInstance value takes priority; otherwise the JSON string is parsed.
		if (saveData.HasKey(prefix + "levelInstance"))
		{
			this.levelInstance = saveData.GetValue<LevelInstance>(prefix + "levelInstance");
		}
		else
		{
			this.levelInstance = JsonUtility.FromJson<LevelInstance>(saveData.GetValue<string>(prefix + "levelInstanceJSON"));
		}
		this.exhausted = saveData.GetValue<bool>(prefix + "exhausted");
	}

	public override bool wantsSelectionOverlay()
	{
		// The overlay is hidden only when the player is already at an exhausted ship.
		return this.distanceFromPlayer != 0 || this.canBoard();
	}
}
