using UnityEngine;

/// <summary>
/// Counts what the game reports (new crew members, upgrades built, depth reached, pirates
/// destroyed, treasure found...) across all runs, and unlocks an achievement through the platform
/// the first time its count reaches its goal. Counts and unlocks are kept in the player prefs.
/// </summary>
public class Achievements
{
	private class Goal
	{
		public readonly string id;
		public readonly string counter;
		public readonly int target;

		public Goal(string id, string counter, int target)
		{
			this.id = id;
			this.counter = counter;
			this.target = target;
		}
	}

	private static readonly Goal[] goals =
	{
		new Goal("HYDRATE_10_CLIENTS", "clients", 10),
		new Goal("FIRST_UPGRADE", "upgrades", 1),
		new Goal("BUILD_25_UPGRADES", "upgrades", 25),
		new Goal("VISIT_HERMIT", "arrivals.HERMIT", 1),
		// The deepest depth's index, as campaign generation counts it.
		new Goal("REACH_DEEPEST_DEPTH", "deepest", (int)Campaign.Difficulty.MAX),
		new Goal("DESTROY_PIRATE", "piratesDestroyed", 1),
		new Goal("LOOT_TREASURE_SHIP", "treasureShips", 1),
		new Goal("OPEN_TREASURE_BOT", "treasureBots", 1)
	};

	private const string PREFIX = "achievements.";

	public static Achievements instance = new Achievements();

	public void onNewCharacter()
	{
		add("clients");
	}

	public void onBuildUpgrade(Upgrade upgrade)
	{
		add("upgrades");
	}

	public void onArriveAtLocation(CampaignLocation location)
	{
		add("arrivals." + location.type);
		raise("deepest", location.depth);
	}

	public void onStarmapEntityDestroyed(StarMapEntity entity)
	{
		if (entity is PirateStarMapEntity)
		{
			add("piratesDestroyed");
		}
	}

	public void onTreasureShipLooted()
	{
		add("treasureShips");
	}

	public void onTreasureBotContainerOpened()
	{
		add("treasureBots");
	}

	private int getCount(string counter)
	{
		return PlayerPrefs.GetInt(PREFIX + counter);
	}

	private bool isUnlocked(string id)
	{
		return PlayerPrefs.GetInt(PREFIX + "unlocked." + id) != 0;
	}

	/// <summary>
	/// Sets every count back to zero and locks every achievement again, here and on the platform.
	/// </summary>
	public void clearAll()
	{
		foreach (Goal goal in goals)
		{
			PlayerPrefs.SetInt(PREFIX + goal.counter, 0);
			PlayerPrefs.SetInt(PREFIX + "unlocked." + goal.id, 0);
		}
		if (PlatformManager.Instance != null)
		{
			PlatformManager.Instance.ClearAchievements();
		}
	}

	private void add(string counter)
	{
		PlayerPrefs.SetInt(PREFIX + counter, getCount(counter) + 1);
		check(counter);
	}

	/// <summary>
	/// For counts that hold the highest value reached rather than a tally.
	/// </summary>
	private void raise(string counter, int value)
	{
		if (value > getCount(counter))
		{
			PlayerPrefs.SetInt(PREFIX + counter, value);
			check(counter);
		}
	}

	private void check(string counter)
	{
		int count = getCount(counter);
		foreach (Goal goal in goals)
		{
			if (goal.counter == counter && count >= goal.target && !isUnlocked(goal.id))
			{
				PlayerPrefs.SetInt(PREFIX + "unlocked." + goal.id, 1);
				if (PlatformManager.Instance != null)
				{
					PlatformManager.Instance.UnlockAchievement(goal.id);
				}
			}
		}
	}
}
