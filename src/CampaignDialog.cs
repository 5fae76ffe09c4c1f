using System.Collections.Generic;
using I2.Loc;

/// <summary>
/// The campaign's story and tutorial talk between missions, and the flags that remember what has
/// been said or done in this run (missions set and test them too, so a line is heard once). The
/// first time something happens (the star map, the workbench, a first build, a pirate close by,
/// starving...) BACS says a line about it. The flags belong to the run: each new Campaign starts
/// with none, and they are saved and loaded with the run.
/// </summary>
public class CampaignDialog
{
	public HashSet<string> flags = new HashSet<string>();

	private const string SAVE_KEY = "campaignDialog.flags";

	private static CampaignDialog _instance;
	private static Campaign owner;

	/// <summary>
	/// The dialog of the current campaign; a new campaign object gets a new one.
	/// </summary>
	public static CampaignDialog instance
	{
		get
		{
			if (_instance == null || owner != Campaign.instance)
			{
				_instance = new CampaignDialog();
				owner = Campaign.instance;
			}
			return _instance;
		}
	}

	public static bool isFlagSet(string flag)
	{
		return instance.flags.Contains(flag);
	}

	public static void setFlag(string flag)
	{
		instance.flags.Add(flag);
	}

	public void AddKeys(SaveData saveData)
	{
		saveData[SAVE_KEY] = string.Join("\n", flags);
	}

	/// <summary>
	/// Replaces the flags with the saved ones; a save without them leaves none set.
	/// </summary>
	public void ReadKeys(SaveData saveData)
	{
		flags.Clear();
		string saved;
		if (saveData.TryGetValue(SAVE_KEY, out saved) && !string.IsNullOrEmpty(saved))
		{
			flags.UnionWith(saved.Split('\n'));
		}
	}

	public void onArriveAtStarMap()
	{
		sayOnce("CampaignStarMap");
	}

	public void onArriveAtWorkbench()
	{
		sayOnce("CampaignWorkbench");
	}

	public void onArriveAtPartsLocker()
	{
		sayOnce("CampaignPartsLocker");
	}

	public void onArriveAtDebrief()
	{
		sayOnce("CampaignDebrief");
	}

	/// <summary>
	/// Once the workbench has settled, the first time an upgrade has all its parts.
	/// </summary>
	public void onWorkbenchFinishedAnimating()
	{
		PlayerPersistence player = PlayerPersistence.instance;
		if (player == null)
		{
			return;
		}
		foreach (Upgrade upgrade in player.GetComponent<Upgrades>().upgrades)
		{
			if (upgrade.state.phase == Upgrade.State.Phase.DISCOVERED_BUT_UNBUILT && upgrade.state.phaseProgress >= upgrade.state.phaseTotal)
			{
				sayOnce("CampaignUpgradeReady");
				return;
			}
		}
	}

	public void onBuildPart(PartItem part)
	{
		sayOnce("CampaignFirstPart");
	}

	public void onBuildUpgrade(Upgrade upgrade)
	{
		sayOnce(upgrade.isProgress ? "CampaignFirstProgressUpgrade" : "CampaignFirstUpgrade");
	}

	public void onLocate(Upgrade upgrade)
	{
		sayOnce("CampaignLocate");
	}

	public void onStarvation()
	{
		sayOnce("CampaignStarving");
	}

	/// <summary>
	/// The first arrival at each kind of location other than the start.
	/// </summary>
	public void onArriveAtLocation(CampaignLocation location)
	{
		if (location.type != CampaignLocation.LocationType.START)
		{
			sayOnce("CampaignArrive" + location.type);
		}
	}

	/// <summary>
	/// The first time a pirate, whale or cleaning ship moves within one jump of the player.
	/// </summary>
	public void onEntityTurn(StarMapEntity entity)
	{
		CampaignLocation location = entity.getLocation();
		if (location == null || location.bidirectionalDistanceFromPlayer < 0 || location.bidirectionalDistanceFromPlayer > 1)
		{
			return;
		}
		if (entity is PirateStarMapEntity)
		{
			sayOnce("CampaignPirateNear");
		}
		else if (entity is WhaleStarMapEntity)
		{
			sayOnce("CampaignWhaleNear");
		}
		else if (entity is TydyStarMapEntity)
		{
			sayOnce("CampaignTydyNear");
		}
	}

	/// <summary>
	/// The first press to drift (travel without fuel) is taken over by a warning and does not
	/// travel; the next one does. True when the press was taken over.
	/// </summary>
	public bool onLocationActionButton(CampaignLocation location, CampaignLocation.RouteType routeType)
	{
		if (routeType == CampaignLocation.RouteType.DRIFT && !flags.Contains("CampaignDrift"))
		{
			sayOnce("CampaignDrift");
			return true;
		}
		return false;
	}

	/// <summary>
	/// BACS says the line named by the key, unless it has been said this run.
	/// </summary>
	private void sayOnce(string key)
	{
		if (flags.Add(key))
		{
			DialogManager.instance.ShowDialog(DialogManager.Speaker.BACS, "Play_Dialog_" + key + "_1_BACS", ScriptLocalization.Get("Dialog/" + key + "_1_BACS"));
		}
	}
}
