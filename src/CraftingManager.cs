using UnityEngine;

/// <summary>
/// The older crafting list: each CraftToggle under it stands for an upgrade. Switching one on
/// crafts its upgrade from the player's parts when it can be crafted, saves the run, and every
/// toggle shows its new state.
/// </summary>
public class CraftingManager : MonoBehaviour
{
	/// <summary>
	/// Discovered, not built yet, and every part it needs is held.
	/// </summary>
	public bool canCraft(Upgrade upgrade)
	{
		return upgrade.state.phase == Upgrade.State.Phase.DISCOVERED_BUT_UNBUILT && upgrade.state.phaseProgress >= upgrade.state.phaseTotal;
	}

	public void onToggle(CraftToggle toggle)
	{
		if (toggle.upgrade != null && canCraft(toggle.upgrade))
		{
			PlayerPersistence player = Campaign.instance.getPlayer();
			Upgrades upgrades = player.GetComponent<Upgrades>();
			upgrades.craft(toggle.upgrade, player, Campaign.instance, true);
			Campaign.instance.Save(null);
			// The parts it took leave the profile's inventory tab.
			if (ProfileTabs.instance != null)
			{
				ProfileTabs.instance.RefreshInvTab();
			}
		}
		// Crafting changes what the others can do; a refused toggle goes back to its state.
		refresh();
	}

	/// <summary>
	/// Every toggle shows its upgrade's state: as the list comes up, as it is shown again (the
	/// parts locker may have built parts meanwhile), and after each toggle.
	/// </summary>
	void Start()
	{
		refresh();
	}

	void OnEnable()
	{
		refresh();
	}

	void refresh()
	{
		foreach (CraftToggle craftToggle in GetComponentsInChildren<CraftToggle>(true))
		{
			craftToggle.refresh();
			// A refused toggle is off again, so the next click tries once more.
			ToggleButton button = craftToggle.GetComponent<ToggleButton>();
			if (button != null)
			{
				button.isOn = craftToggle.upgrade.crafted;
			}
		}
	}
}
