/// <summary>
/// Holds the full ship trait table and its rarity weights, and picks a trait for a ship. It first
/// filters the table against the ship's modules, its depth and the traits already chosen, then
/// makes a rarity-weighted random choice. It can also look traits up by tag or by localized name.
/// </summary>
[System.Serializable]
public class ShipTraits
{
	public ShipTrait[] traits;

	public float normalWeight = 1f;

	public float uncommonWeight = 0.25f;

	public float rareWeight = 0.1f;

	public UnityEngine.Color bossNameColor;

	public int bossBarWidth = 175;

	public ShipTrait getRandom(System.Collections.Generic.List<string> moduleNames, ShipTrait.Alignment alignment, int depth, System.Collections.Generic.List<ShipTrait> usedTraits)
	{
		// Candidates must match the alignment, not be tutorial-only, not already be used, share no
		// tag group with a used trait, have at least one required module, and be allowed at this
		// depth. ALT_EXIT also needs at least two "ShipEntry" modules. getRandom returns null when
		// nothing passes.
		System.Collections.Generic.List<ShipTrait> candidates = new System.Collections.Generic.List<ShipTrait>();
		foreach (ShipTrait trait in traits)
		{
			if (trait.alignment != alignment)
			{
				continue;
			}
			if (trait.tutorialOnly)
			{
				continue;
			}
			if (usedTraits.Contains(trait))
			{
				continue;
			}
			if (trait.tagGroups.Count > 0)
			{
				bool groupUsed = false;
				foreach (ShipTrait usedTrait in usedTraits)
				{
					foreach (ShipTrait.TagGroup group in usedTrait.tagGroups)
					{
						if (trait.tagGroups.Contains(group))
						{
							groupUsed = true;
							break;
						}
					}
				}
				if (groupUsed)
				{
					continue;
				}
			}
			if (trait.requiresModule.Count > 0)
			{
				bool hasModule = false;
				foreach (string moduleName in trait.requiresModule)
				{
					hasModule = moduleNames.Contains(moduleName);
					if (hasModule)
					{
						break;
					}
				}
				if (!hasModule)
				{
					continue;
				}
			}
			if (trait.tag == ShipTrait.Tag.ALT_EXIT)
			{
				int entryCount = moduleNames.FindAll(x => x == "ShipEntry").Count;
				if (entryCount < 2)
				{
					continue;
				}
			}
			if (!trait.occursAtDepth[depth])
			{
				continue;
			}
			candidates.Add(trait);
		}
		if (candidates.Count < 1)
		{
			return null;
		}
		float totalWeight = 0f;
		foreach (ShipTrait candidate in candidates)
		{
			totalWeight += getWeight(candidate);
		}
		// Example: candidates weighted 1, 0.25 and 0.1 give a total of 1.35. A roll of 1.2 passes
		// the first trait (1 < 1.2) and stops at the second (1.25 ≥ 1.2), so the uncommon trait is
		// picked. The Count - 1 bound makes the last candidate the fallback if rounding leaves the
		// sum short of the roll.
		float roll = UnityEngine.Random.value * totalWeight;
		int index = 0;
		float accumulated = getWeight(candidates[index]);
		while (index < candidates.Count - 1 && accumulated < roll)
		{
			accumulated += getWeight(candidates[++index]);
		}
		return candidates[index];
	}

	protected float getWeight(ShipTrait trait)
	{
		switch (trait.rarity)
		{
			case ShipTrait.Rarity.NORMAL:
				return normalWeight;
			case ShipTrait.Rarity.UNCOMMON:
				return uncommonWeight;
			case ShipTrait.Rarity.RARE:
				return rareWeight;
			case ShipTrait.Rarity.TEST:
				return 999999f;
			default:
				return 0f;
		}
	}

	public ShipTrait getFromTag(ShipTrait.Tag tag)
	{
		foreach (ShipTrait trait in traits)
		{
			if (trait.tag == tag)
			{
				return trait;
			}
		}
		return null;
	}

	public System.Collections.Generic.List<ShipTrait> createTraitsFromTags(System.Collections.Generic.List<ShipTrait.Tag> tags)
	{
		System.Collections.Generic.List<ShipTrait> result = new System.Collections.Generic.List<ShipTrait>();
		foreach (ShipTrait.Tag tag in tags)
		{
			// A tag with no entry in the table adds a null, so the result stays the same length
			// and order as the tags.
			result.Add(getFromTag(tag));
		}
		return result;
	}

	public ShipTrait getFromName(string name)
	{
		foreach (ShipTrait trait in traits)
		{
			// Matching uses the localized name, so it depends on the current language; case is
			// ignored.
			string traitName = trait.getName();
			if (traitName != null && string.Equals(traitName, name, System.StringComparison.OrdinalIgnoreCase))
			{
				return trait;
			}
		}
		return null;
	}
}
