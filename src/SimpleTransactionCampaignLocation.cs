/// <summary>
/// A star-map location that shows an event when the player is at it and it is not exhausted.
/// Finishing the event takes a cost payload of units and health and grants a benefit payload. Each
/// payload rolls its random amounts lazily from the location's seed, which is kept in save data.
/// This lets the preview text and the applied result agree, and keeps the amounts the same after a
/// reload. Applying marks the location exhausted, which switches its sprites and stops further
/// events. Loading restores the seed and exhausted flag, then copies display data and fresh
/// payloads from the prefab with the same name.
/// </summary>
public class SimpleTransactionCampaignLocation : CampaignLocation, IStarMapInterruption
{
	[System.Serializable]
	public class Payload
	{
		[System.Serializable]
		public class UnitGroup
		{
			public int minCount;

			public int maxCount;

			public FL_UnitType type;

			protected int rolledCount;

			/// <summary>
			/// Both payloads are rolled before the value is read. Each one reseeds from the same
			/// location seed, so the result does not depend on which payload is asked first.
			/// </summary>
			public int getRolledCount(SimpleTransactionCampaignLocation location)
			{
				location.benefit.ensureRolled(location);
				location.cost.ensureRolled(location);
				return rolledCount;
			}

			public void setRolledCount(int count)
			{
				rolledCount = count;
			}
		}

		/// <summary>
		/// hasRolled is neither saved nor copied. After a load, copyPayload yields unrolled
		/// payloads, and rolling again from the restored seed reproduces the same amounts.
		/// </summary>
		protected bool hasRolled;

		public System.Collections.Generic.List<SimpleTransactionCampaignLocation.Payload.UnitGroup> units;

		public int minHealth;

		public int maxHealth;

		protected int rolledHealth;

		protected internal void ensureRolled(SimpleTransactionCampaignLocation location)
		{
			if (!hasRolled)
			{
				// The global Unity random state is saved and restored around the seeded roll, so
				// this roll neither disturbs other random sequences nor is affected by them.
				UnityEngine.Random.State previousState = UnityEngine.Random.state;
				UnityEngine.Random.InitState(location.getSeed());
				foreach (SimpleTransactionCampaignLocation.Payload.UnitGroup group in units)
				{
					// Int Range excludes its upper bound, hence the + 1. For example, min 2 and
					// max 4 can yield 2, 3 or 4.
					group.setRolledCount(UnityEngine.Random.Range(group.minCount, group.maxCount + 1));
				}
				// ACE_PILOT zeroes only the cost's health, and the trait is checked once at roll
				// time. The health previewed and the health applied therefore always match for
				// this location.
				rolledHealth = this == location.cost && PlayerPersistence.hasTrait(CharacterTrait.Tag.ACE_PILOT) ? 0 : UnityEngine.Random.Range(minHealth, maxHealth + 1);
				hasRolled = true;
				UnityEngine.Random.state = previousState;
			}
		}

		public int getRolledHealth(SimpleTransactionCampaignLocation location)
		{
			location.benefit.ensureRolled(location);
			location.cost.ensureRolled(location);
			return rolledHealth;
		}
	}

	[UnityEngine.HeaderAttribute("Transaction Component")]
	public UnityEngine.Sprite sprite;

	public UnityEngine.Sprite inaccessibleSprite;

	public UnityEngine.Sprite exhaustedSprite;

	public UnityEngine.Sprite inaccessibleExhaustedSprite;

	public string title;

	public UnityEngine.Texture illustration;

	public SimpleTransactionCampaignLocation.Payload cost;

	public SimpleTransactionCampaignLocation.Payload benefit;

	[UnityEngine.HeaderAttribute("Transaction Star Map Event")]
	public StarMapInterruptionDisplayConfig eventDisplayConfig;

	public StarMapInterruptionDisplayConfig acePilotEventDisplayConfig;

	public UnityEngine.Texture2D eventIllustration;

	public UnityEngine.Texture acePilotEventIllustration;

	public string eventAudioEvent;

	/// <summary>
	/// Zero means not yet seeded; ensureSeeded replaces it with a value in 1 to int.MaxValue - 1,
	/// so a stored seed is never zero.
	/// </summary>
	protected int seed;

	protected bool exhausted;

	public override void init(int subX, int subY)
	{
		ensureSeeded();
		type = CampaignLocation.LocationType.SIMPLE;
		base.init(subX, subY);
	}

	protected void ensureSeeded()
	{
		if (seed == 0)
		{
			seed = UnityEngine.Random.Range(1, int.MaxValue);
		}
	}

	public int getSeed()
	{
		ensureSeeded();
		return seed;
	}

	public override string getTitle()
	{
		return null;
	}

	public override string getShipClass()
	{
		return title;
	}

	public override string getDisplayShipClass()
	{
		return getStarMapInterruptionTitle();
	}

	public override UnityEngine.Sprite getSprite()
	{
		// Four sprites cover reachable or unreachable, each crossed with exhausted or fresh.
		if (getRouteType() != CampaignLocation.RouteType.UNREACHABLE)
		{
			return exhausted ? exhaustedSprite : sprite;
		}
		return exhausted ? inaccessibleExhaustedSprite : inaccessibleSprite;
	}

	public bool wantsToInterruptStarMap(StarMap.State state)
	{
		// The event fires only at the current location, only once, and only while the map is
		// arriving or idle.
		return Campaign.instance.currentLocation == this && !exhausted && (state == StarMap.State.ARRIVING || state == StarMap.State.IDLE);
	}

	public void onStarMapInterruptionFinished()
	{
		Campaign campaign = Campaign.instance;
		PlayerPersistence player = campaign.getPlayer();
		FL_PlayerDamageHandler damageHandler = player.GetComponent<FL_PlayerDamageHandler>();
		FL_PlayerInventory inventory = player.GetComponent<FL_PlayerInventory>();
		string text = string.Empty;
		// The location is marked exhausted before any effects run, so a death triggered below
		// still leaves it used up.
		exhausted = true;
		int healthCost = cost.getRolledHealth(this);
		if (healthCost > 0)
		{
			// Health is clamped at zero. The death check below runs on the clamped value, matching
			// the preview's "cost ≥ current health" warning.
			damageHandler.CurrentHealth = UnityEngine.Mathf.Max(damageHandler.CurrentHealth - healthCost, 0f);
			text += (text.Length > 0 ? "\n" : string.Empty) + "-" + healthCost + " " + I2.Loc.ScriptLocalization.Get("Profile/HealthLabel");
			if (damageHandler.CurrentHealth <= 0f)
			{
				campaign.handleOutOfMissionDeath("starmap", "hazard");
			}
			else if (PlayerPersistence.hasTrait(CharacterTrait.Tag.INSURED) && healthCost / damageHandler.MaxHealth >= damageHandler.insuranceThreshold)
			{
				// Insurance pays only if the player survives. The payout multiplies
				// insurancePayout by the number of whole thresholds that the lost fraction of max
				// health spans.
				int payout = damageHandler.insurancePayout * UnityEngine.Mathf.FloorToInt(healthCost / damageHandler.MaxHealth / damageHandler.insuranceThreshold);
				FL_UnitType nanobotType = inventory.GetUnitType("Nanobot") as FL_UnitType;
				inventory.TryGiveUnits(nanobotType, payout);
				text += (text.Length > 0 ? "\n" : string.Empty) + "+" + payout + " " + nanobotType.getNameForCount(payout);
			}
		}
		foreach (SimpleTransactionCampaignLocation.Payload.UnitGroup group in cost.units)
		{
			int count = group.getRolledCount(this);
			inventory.TryRemoveUnits(group.type, count, true);
			// The message reports the rolled count, whatever TryRemoveUnits actually removed.
			text += (text.Length > 0 ? "\n" : string.Empty) + "-" + count + " " + group.type.getNameForCount(count);
		}
		if (benefit.getRolledHealth(this) > 0)
		{
			// Healing is capped at the missing health, so no line is shown at full health.
			float healed = UnityEngine.Mathf.Min(damageHandler.MaxHealth - damageHandler.CurrentHealth, benefit.getRolledHealth(this));
			damageHandler.CurrentHealth += healed;
			if (healed > 0f)
			{
				text += (text.Length > 0 ? "\n" : string.Empty) + "+" + healed + " " + I2.Loc.ScriptLocalization.Get("Profile/HealthLabel");
			}
		}
		foreach (SimpleTransactionCampaignLocation.Payload.UnitGroup group in benefit.units)
		{
			int count = group.getRolledCount(this);
			inventory.TryGiveUnits(group.type, count);
			text += (text.Length > 0 ? "\n" : string.Empty) + "+" + count + " " + group.type.getNameForCount(count);
		}
		if (text.Length > 0)
		{
			StarMap.getInstance().podEventText(text);
		}
	}

	public string getStarMapInterruptionTitle()
	{
		return I2.Loc.ScriptLocalization.Get("Star Map Event/" + title + "Title");
	}

	public StarMapInterruptionDisplayConfig getStarMapInterruptionDisplayConfig()
	{
		// The ace pilot variant is shown only when the cost could take health, because that is the
		// part ACE_PILOT cancels.
		if (cost.maxHealth > 0 && PlayerPersistence.hasTrait(CharacterTrait.Tag.ACE_PILOT))
		{
			return acePilotEventDisplayConfig;
		}
		return eventDisplayConfig;
	}

	public UnityEngine.Texture getStarMapInterruptionImage()
	{
		if (cost.maxHealth > 0 && PlayerPersistence.hasTrait(CharacterTrait.Tag.ACE_PILOT))
		{
			return acePilotEventIllustration;
		}
		return eventIllustration;
	}

	public string getStarMapInterruptionText()
	{
		if (cost.maxHealth > 0 && PlayerPersistence.hasTrait(CharacterTrait.Tag.ACE_PILOT))
		{
			return I2.Loc.ScriptLocalization.Get("Star Map Event/" + title + "AcePilotDescription");
		}
		return I2.Loc.ScriptLocalization.Get("Star Map Event/" + title + "Description");
	}

	public string getStarMapInterruptionEffectText()
	{
		string text = string.Empty;
		FL_PlayerDamageHandler damageHandler = PlayerPersistence.instance.GetComponent<FL_PlayerDamageHandler>();
		foreach (SimpleTransactionCampaignLocation.Payload.UnitGroup group in cost.units)
		{
			int count = group.getRolledCount(this);
			if (count > 0)
			{
				if (text.Length > 0)
				{
					text += "\n";
				}
				// When LocTools.JKorR() is true, the label comes first, followed by the name and
				// "x" count; otherwise the count leads.
				if (LocTools.JKorR())
				{
					text += I2.Loc.ScriptLocalization.Get("Star Map Event/ResourceLostEffect") + ": " + group.type.getNameForCount(count) + " x" + count;
				}
				else
				{
					text += count + " " + group.type.getNameForCount(count) + " " + I2.Loc.ScriptLocalization.Get("Star Map Event/ResourceLostEffect");
				}
			}
		}
		int healthCost = cost.getRolledHealth(this);
		if (healthCost > 0)
		{
			if (text.Length > 0)
			{
				text += "\n";
			}
			text += I2.Loc.ScriptLocalization.Get("Star Map/LoseXHealth").Replace("{[x]}", healthCost.ToString());
			// The death warning uses the same ≥ comparison that makes the applied cost reach zero
			// health.
			if (healthCost >= damageHandler.CurrentHealth)
			{
				text += "\n";
				text += I2.Loc.ScriptLocalization.Get("Star Map Event/DieEffect");
			}
		}
		foreach (SimpleTransactionCampaignLocation.Payload.UnitGroup group in benefit.units)
		{
			int count = group.getRolledCount(this);
			if (count > 0)
			{
				if (text.Length > 0)
				{
					text += "\n";
				}
				if (LocTools.JKorR())
				{
					text += I2.Loc.ScriptLocalization.Get("Star Map Event/ResourceGainedEffect") + ": " + group.type.getNameForCount(count) + " x" + count;
				}
				else
				{
					text += count + " " + group.type.getNameForCount(count) + " " + I2.Loc.ScriptLocalization.Get("Star Map Event/ResourceGainedEffect");
				}
			}
		}
		int healthGain = benefit.getRolledHealth(this);
		if (healthGain > 0)
		{
			// The preview caps the gain at the missing health, rounded up. A capped gain of zero
			// shows the at-max line instead.
			healthGain = UnityEngine.Mathf.Min(healthGain, UnityEngine.Mathf.CeilToInt(damageHandler.MaxHealth - damageHandler.CurrentHealth));
			if (text.Length > 0)
			{
				text += "\n";
			}
			if (healthGain > 0)
			{
				text += healthGain + " " + I2.Loc.ScriptLocalization.Get("Star Map Event/HealthGainedEffect");
			}
			else
			{
				text += I2.Loc.ScriptLocalization.Get("Star Map Event/HealthAtMaxEffect");
			}
		}
		if (text == string.Empty)
		{
			text = I2.Loc.ScriptLocalization.Get("Star Map Event/NoEffect");
		}
		return text;
	}

	public string getStarMapInterruptionAudioEvent()
	{
		return eventAudioEvent;
	}

	public override float drawActionPanel(UnityEngine.Rect rect)
	{
		// Away from the location, the travel panel is drawn instead.
		if (distanceFromPlayer != 0)
		{
			return drawTravelActionPanel(rect);
		}
		StarMap starMap = StarMap.getInstance();
		// English uses the finished illustration. Other languages draw blank art with localized
		// strings placed at fixed offsets.
		if (I2.Loc.LocalizationManager.CurrentLanguage.Contains("English"))
		{
			FUI.drawTexture(starMap.completedLocationIllustration, rect.x, rect.y + rect.height * 0.5f - starMap.completedLocationIllustration.height * 0.5f);
		}
		else
		{
			FUI.drawTexture(starMap.completedLocationBlank, rect.x, rect.y + rect.height * 0.5f - starMap.completedLocationBlank.height * 0.5f);
			FUI.drawString(starMap.travelDetailBacsFSFont, I2.Loc.ScriptLocalization.Get("Star Map/NothingToReport"), "StarMapNothingToReport", rect.x - 88f, rect.y + 426f, 100f, 60f, null, null, null, null, 1f, true);
			FUI.drawString(starMap.travelDetailBacsFont, I2.Loc.ScriptLocalization.Get("Star Map/JogOnThen"), "StarMapJogOnThen", rect.x - 63f, rect.y + 498f, 65f, 32f, null, null, null, null, 1f, true);
		}
		// Both branches report the English illustration's height as the panel height.
		return starMap.completedLocationIllustration.height;
	}

	public override string getAnalyticsName()
	{
		return "transaction";
	}

	public override string getAnalyticsDetail()
	{
		return name;
	}

	protected override void addKeys(SaveData saveData, string prefix)
	{
		base.addKeys(saveData, prefix);
		// Seeding before saving means a zero seed is never written out.
		ensureSeeded();
		saveData[prefix + "seed"] = seed;
		saveData[prefix + "exhausted"] = exhausted;
	}

	protected override void readKeys(SaveData saveData, string prefix)
	{
		base.readKeys(saveData, prefix);
		// If the key is missing, seed is left at zero and ensureSeeded then rolls a new one, so
		// the amounts may differ from before.
		saveData.TryGetValue<int>(prefix + "seed", out seed);
		ensureSeeded();
		saveData.TryGetValue<bool>(prefix + "exhausted", out exhausted);
		// Only the seed and the exhausted flag come from save data; sprites, texts and payload
		// definitions are taken from the prefab with the same name.
		SimpleTransactionCampaignLocation prefab = Campaign.instance.getLocationPrefab(name) as SimpleTransactionCampaignLocation;
		sprite = prefab.sprite;
		inaccessibleSprite = prefab.inaccessibleSprite;
		exhaustedSprite = prefab.exhaustedSprite;
		inaccessibleExhaustedSprite = prefab.inaccessibleExhaustedSprite;
		title = prefab.title;
		illustration = prefab.illustration;
		cost = copyPayload(prefab.cost);
		benefit = copyPayload(prefab.benefit);
		eventDisplayConfig = prefab.eventDisplayConfig;
		eventIllustration = prefab.eventIllustration;
		acePilotEventDisplayConfig = prefab.acePilotEventDisplayConfig;
		acePilotEventIllustration = prefab.acePilotEventIllustration;
		eventAudioEvent = prefab.eventAudioEvent;
	}

	/// <summary>
	/// Copies only the definition fields into new objects. The location then gets its own unrolled
	/// payloads and never rolls or shares the prefab's state.
	/// </summary>
	private static SimpleTransactionCampaignLocation.Payload copyPayload(SimpleTransactionCampaignLocation.Payload source)
	{
		SimpleTransactionCampaignLocation.Payload copy = new SimpleTransactionCampaignLocation.Payload();
		copy.minHealth = source.minHealth;
		copy.maxHealth = source.maxHealth;
		copy.units = new System.Collections.Generic.List<SimpleTransactionCampaignLocation.Payload.UnitGroup>();
		foreach (SimpleTransactionCampaignLocation.Payload.UnitGroup group in source.units)
		{
			SimpleTransactionCampaignLocation.Payload.UnitGroup groupCopy = new SimpleTransactionCampaignLocation.Payload.UnitGroup();
			groupCopy.minCount = group.minCount;
			groupCopy.maxCount = group.maxCount;
			groupCopy.type = group.type;
			copy.units.Add(groupCopy);
		}
		return copy;
	}
}
