using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The loot tables' rates: for an item type and a frequency, how likely it drops and how many
/// containers and units it fills at each depth. Held on the "LootDropRates" prefab in Resources;
/// normal-frequency food follows the campaign's per-difficulty rates instead.
/// </summary>
public class LootDropRates : MonoBehaviour
{
	private const string prefabName = "LootDropRates";
	private static LootDropRates instance;

	public enum Frequency
	{
		Normal,
		Plentiful
	}

	[Serializable]
	public class DropRate
	{
		public float chance = 1f;
		public int minInstances = 1;
		public int maxInstances = 1;
		public int minCountPerInstance = 1;
		public int maxCountPerInstance = 1;

		public DropRate copy()
		{
			return (DropRate)MemberwiseClone();
		}
	}

	[Serializable]
	public class Entry
	{
		public vp_UnitType unitType;
		public Frequency frequency;
		/// <summary>
		/// One rate per depth from the first; deeper depths take the last one.
		/// </summary>
		public DropRate[] byDepth;
	}

	public List<Entry> rates = new List<Entry>();

	/// <summary>
	/// Loads the prefab on first use and keeps its component.
	/// </summary>
	public static LootDropRates getInstance()
	{
		if (instance == null)
		{
			instance = Resources.Load<GameObject>(prefabName).GetComponent<LootDropRates>();
		}
		return instance;
	}

	/// <summary>
	/// The rate at the depth (below 0, e.g. outside a campaign, the first depth's); null when the
	/// item has none at that frequency. With alwaysDrop the drop is certain, so the rate returned
	/// has a chance of 1.
	/// </summary>
	public DropRate getDropRate(vp_UnitType unitType, Frequency frequency, int depth = -1, bool alwaysDrop = false)
	{
		DropRate rate = findRate(unitType, frequency, depth);
		if (rate != null && alwaysDrop && rate.chance < 1f)
		{
			rate = rate.copy();
			rate.chance = 1f;
		}
		return rate;
	}

	private DropRate findRate(vp_UnitType unitType, Frequency frequency, int depth)
	{
		if (unitType == null)
		{
			return null;
		}
		Campaign campaign = Campaign.instance;
		if (unitType.name == "Food" && frequency == Frequency.Normal && campaign != null
			&& campaign.difficultyNormalFoodDropRate != null && (int)campaign.difficulty < campaign.difficultyNormalFoodDropRate.Length)
		{
			return campaign.difficultyNormalFoodDropRate[(int)campaign.difficulty];
		}
		foreach (Entry entry in rates)
		{
			if (entry.frequency == frequency && entry.unitType != null && entry.unitType.name == unitType.name
				&& entry.byDepth != null && entry.byDepth.Length > 0)
			{
				return entry.byDepth[Mathf.Clamp(depth, 0, entry.byDepth.Length - 1)];
			}
		}
		return null;
	}
}
