/*
 * Describes one craftable upgrade: its parts, prerequisites, workbench placement, localized text
 * and saved progress. refreshState moves an upgrade from undiscovered to discovered once
 * prerequisitesSatisfied passes, then counts how many of its parts the inventory holds. craft
 * optionally takes those parts, marks the upgrade built and calls apply, which changes health,
 * inventory or campaign start depth by matching internalName against level names such as
 * Health_L1. isDisabled and isIgnored switch upgrades off under campaign restrictions and
 * modifiers.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using I2.Loc;

[System.Serializable]
public class Upgrade
{
	public string internalName;
	public bool isProgress = false;
	public Slot slot = Slot.NONE;
	public bool hidden = false;
	public PlatformManager.DLC dlc = PlatformManager.DLC.BASE;

	public Vector2 workbenchPosition;
	public Texture workbenchTexture;

	public List<PartItem> parts;
	public List<string> prerequisites;

	public FL_UnitType initialAwardType;
	public int initialAwardCount = 0;

	/// <summary>
	/// phaseProgress and phaseTotal carry counts only while the phase is DISCOVERED_BUT_UNBUILT,
	/// because refreshState resets both to zero for the other phases.
	/// </summary>
	[System.Serializable]
	public struct State
	{
		public Phase phase;
		public int phaseProgress;
		public int phaseTotal;

		public enum Phase
		{
			UNDISCOVERED,
			DISCOVERED_BUT_UNBUILT,
			BUILT
		}

		/// <summary>
		/// Each key is the prefix plus the field name, so a prefix of Upgrade.Health_L1.state.
		/// gives Upgrade.Health_L1.state.phase.
		/// </summary>
		public void addKeys(SaveData saveData, string prefix)
		{
			saveData[prefix + "phase"] = phase;
			saveData[prefix + "phaseProgress"] = phaseProgress;
			saveData[prefix + "phaseTotal"] = phaseTotal;
		}

		public void readKeys(SaveData saveData, string prefix)
		{
			saveData.TryGetValue(prefix + "phase", out phase);
			saveData.TryGetValue(prefix + "phaseProgress", out phaseProgress);
			saveData.TryGetValue(prefix + "phaseTotal", out phaseTotal);
		}

		/// <summary>
		/// phaseTotal is left out, so two states with the same phase and progress are equal even if
		/// their totals differ.
		/// </summary>
		public bool Equals(State other)
		{
			return phase == other.phase && phaseProgress == other.phaseProgress;
		}

		/// <summary>
		/// Orders by phase first and by phaseProgress only within one phase; BUILT with 0 beats
		/// DISCOVERED_BUT_UNBUILT with 3, and between two discovered states the one with 2 beats
		/// the one with 1.
		/// </summary>
		public bool isMoreProgressedThan(State other)
		{
			if (phase == other.phase)
			{
				return phaseProgress > other.phaseProgress;
			}

			if (phase == Phase.UNDISCOVERED)
			{
				return false;
			}

			if (phase == Phase.DISCOVERED_BUT_UNBUILT)
			{
				return other.phase == Phase.UNDISCOVERED;
			}

			return other.phase == Phase.UNDISCOVERED || other.phase == Phase.DISCOVERED_BUT_UNBUILT;
		}
	}

	public State state;
	public State previouslyDisplayedState;

	public bool reapplyToNewCharacter = false;

	public string name
	{
		get
		{
			string localized_name = ScriptLocalization.Get("Upgrade/" + internalName);
			if (localized_name != string.Empty)
			{
				return localized_name;
			}

			return internalName;
		}
	}

	public string description
	{
		get
		{
			string localized_descirption = ScriptLocalization.Get("UpgradeDescription/" + internalName);
			if (localized_descirption != string.Empty)
			{
				return localized_descirption;
			}

			return "Description missing: " + internalName;
		}
	}

	public string descriptionAtLevel
	{
		get
		{
			string localized_description = ScriptLocalization.Get("UpgradeDescriptionAtLevel/" + internalName);
			if (localized_description != string.Empty)
			{
				return localized_description;
			}

			return "Description at level missing: " + internalName;
		}
	}

	public bool isExtra
	{
		get
		{
			return dlc != PlatformManager.DLC.BASE;
		}
	}

	public bool crafted
	{
		get
		{
			return state.phase == State.Phase.BUILT;
		}
	}

	public void refreshState(Upgrades upgrades)
	{
		if (state.phase == State.Phase.UNDISCOVERED && prerequisitesSatisfied(upgrades))
		{
			state.phase = State.Phase.DISCOVERED_BUT_UNBUILT;
		}

		state.phaseProgress = 0;
		state.phaseTotal = 0;

		if (state.phase == State.Phase.DISCOVERED_BUT_UNBUILT)
		{
			// An upgrade with no parts becomes built the moment it is discovered, without looking
			// at the inventory.
			if (parts.Count == 0)
			{
				state.phase = State.Phase.BUILT;
				previouslyDisplayedState.phase = State.Phase.BUILT;
				return;
			}

			FL_PlayerInventory playerinventory = upgrades.GetComponent<FL_PlayerInventory>();
			// Each match is removed from this list, so one held part fills only one slot; parts
			// [A, A, B] against held [A, B] give progress 2 of total 3.
			List<PartItem> remaining = playerinventory.getAllParts();
			foreach (PartItem part in parts)
			{
				if (remaining.Remove(part))
				{
					++state.phaseProgress;
				}

				++state.phaseTotal;
			}
		}
	}

	public string getRecipeName()
	{
		return "Recipe_" + internalName;
	}

	public class BaseNameAndLevel
	{
		public string baseName;
		public int level;

		public BaseNameAndLevel(Upgrade upgrade)
		{
			baseName = upgrade.internalName;
			level = 1;
		}
	};

	public BaseNameAndLevel getBaseNameAndLevel()
	{
		BaseNameAndLevel nameLevel = new BaseNameAndLevel(this);

		// format is [name]_L[num]
		Regex regex = new Regex(@"^((\w|\d)+)_L(\d+)");
		// Health_L3 gives base name Health and level 3, and a name without the _L suffix keeps
		// internalName and level 1. Because \w already matches digits and underscores and is
		// greedy, A_L2_L3 gives base A_L2 and level 3.
		MatchCollection matches = regex.Matches(internalName);
		if (matches.Count > 0)
		{
			GroupCollection groups = matches[0].Groups;
			// NOTE: captured groups start at index 1; group 0 is always the whole match.
			nameLevel.baseName = groups[1].Value;
			nameLevel.level = int.Parse(groups[3].Value);
		}
		return nameLevel;
	}

	public static string getLevelName(string baseName, int level)
	{
		return baseName + "_L" + level;
	}

	public bool prerequisitesSatisfied(Upgrades upgrades)
	{
		if (state.phase == State.Phase.BUILT) { return false; }

		bool hadPrerequsites = false;

		bool baseUpgradesUnlocked = CampaignMode.hasModifier(CampaignMode.Modifier.Key.BASE_UPGRADES_UNLOCKED);

		if (prerequisites != null)
		{
			// Prerequisites are alternatives: the first one that is crafted or ignored is enough,
			// and a null or empty list counts as satisfied. Names findUpgrade cannot resolve never
			// satisfy the check, so a list of only unknown names fails.
			foreach (string p in prerequisites)
			{
				hadPrerequsites = true;

				Upgrade prereqUpgrade = upgrades.findUpgrade(p);
				if (prereqUpgrade != null)
				{
					if (prereqUpgrade.crafted || prereqUpgrade.isIgnored())
					{
						return true;
					}
				}

				// With BASE_UPGRADES_UNLOCKED, a non-progress upgrade also passes when any known
				// prerequisite sits at a different workbench position, whatever that
				// prerequisite's state.
				if (baseUpgradesUnlocked && prereqUpgrade != null && prereqUpgrade.workbenchPosition != workbenchPosition && isProgress == false)
				{
					return true;
				}
			}
		}

		return hadPrerequsites == false;
	}

	public void apply(PlayerPersistence player, Campaign campaign, bool firstTimeAppliedToCharacter = true)
	{
		FL_PlayerInventory inventory = player.GetComponent<FL_PlayerInventory>();
		FL_PlayerDamageHandler playerHealth = player.GetComponent<FL_PlayerDamageHandler>();

		// Each level adds its own bonus, so Health_L1 and Health_L2 together add 150 plus 200
		// maximum health. Current health and item awards are granted only when
		// firstTimeAppliedToCharacter is true, so a reapply restores maximums without refilling.
		if (internalName == getLevelName("Health", 1))
		{
			playerHealth.MaxHealth += 150;
			if (firstTimeAppliedToCharacter)
			{
				playerHealth.CurrentHealth += 150;
			}
		}
		else if (internalName == getLevelName("Health", 2))
		{
			playerHealth.MaxHealth += 200;
			if (firstTimeAppliedToCharacter)
			{
				playerHealth.CurrentHealth += 200;
			}
		}
		else if (internalName == getLevelName("Health", 3))
		{
			playerHealth.MaxHealth += 300;
			if (firstTimeAppliedToCharacter)
			{
				playerHealth.CurrentHealth += 300;
			}
		}
		else if (internalName == getLevelName("Health", 4))
		{
			playerHealth.MaxHealth += 400;
			if (firstTimeAppliedToCharacter)
			{
				playerHealth.CurrentHealth += 400;
			}
		}
		else if (internalName == getLevelName("Health", 5))
		{
			playerHealth.MaxHealth += 500;
			if (firstTimeAppliedToCharacter)
			{
				playerHealth.CurrentHealth += 500;
			}
		}
		else if (internalName == getLevelName("Resurrect", 1))
		{
			if (firstTimeAppliedToCharacter)
			{
				inventory.TryGiveUnits(inventory.GetUnitType("Resurrect"), 1);
			}
		}
		else if (internalName == getLevelName("Resurrect", 2))
		{
			if (firstTimeAppliedToCharacter)
			{
				inventory.TryGiveUnits(inventory.GetUnitType("Resurrect"), 1);
			}
		}
		else if (internalName == getLevelName("DepthProgress", 1) && campaign != null)
		{
			campaign.startDepth = 1;
		}
		else if (internalName == getLevelName("DepthProgress", 2) && campaign != null)
		{
			campaign.startDepth = 2;
		}
		else if (internalName == getLevelName("DepthProgress", 3) && campaign != null)
		{
			campaign.startDepth = 3;
		}
		else if (internalName == getLevelName("DepthProgress", 4) && campaign != null)
		{
			campaign.startDepth = 4;
		}

		if (firstTimeAppliedToCharacter && initialAwardType != null && initialAwardCount > 0)
		{
			inventory.TryGiveUnits(initialAwardType, initialAwardCount);
		}
	}

	public void craft(PlayerPersistence player, Campaign campaign, bool consumeParts = false)
	{
		// Parts are taken one at a time, and if one is missing the method logs and returns before
		// the upgrade is marked built.
		if (consumeParts)
		{
			FL_PlayerInventory inventory = player.GetComponent<FL_PlayerInventory>();
			foreach (PartItem part in parts)
			{
				if (inventory.TryRemoveUnits(part, 1) == false)
				{
					Debug.LogError("Crafted upgrade (" + internalName + ") without available part (" + part.DisplayName + ")");
					return;
				}
			}
		}

		// The phase check keeps a second craft from applying the bonuses or updating the stat
		// again.
		if (state.phase != State.Phase.BUILT)
		{
			state.phase = State.Phase.BUILT;

			apply(player, campaign);

			if (Application.isConsolePlatform)
				PlatformManager.Instance.UpdateStat(SocialStat.UpgradesBuilt, 1);
		}
	}

	public bool isDisabled()
	{
		if (isIgnored())
		{
			return true;
		}

		if (Campaign.instance != null)
		{
			// ALL and FOON disable every upgrade tied to any slot, while each single-slot
			// restriction disables the other two slots; upgrades with slot NONE stay usable under
			// all of them.
			switch (Campaign.instance.weaponRestriction)
			{
				case Campaign.WeaponRestriction.ALL:
				case Campaign.WeaponRestriction.FOON:
					return slot != Slot.NONE;
				case Campaign.WeaponRestriction.PRIMARY:
					return slot == Slot.SECONDARY || slot == Slot.TOOL;
				case Campaign.WeaponRestriction.SECONDARY:
					return slot == Slot.PRIMARY || slot == Slot.TOOL;
				case Campaign.WeaponRestriction.TOOL:
					return slot == Slot.PRIMARY || slot == Slot.SECONDARY;
			}
		}

		return false;
	}

	public bool isIgnored()
	{
		if (Campaign.instance != null)
		{
			// The brittle modifier is checked first, so when both modifiers are active only Health
			// upgrades are ignored.
			if (CampaignMode.hasModifier(CampaignMode.Modifier.Key.BRITTLE_PLAYER))
			{
				return (internalName != null && internalName.StartsWith("Health"));
			}
			else if (CampaignMode.hasModifier(CampaignMode.Modifier.Key.PERMANENTLY_SLIPPERY_PLAYER))
			{
				return (internalName != null && internalName.StartsWith("OilResist"));
			}
		}

		return false;
	}

	public void addKeys(SaveData saveData)
	{
		// Both states are keyed by internalName, so renaming an upgrade leaves its saved progress
		// unread.
		state.addKeys(saveData, "Upgrade." + internalName + ".state.");
		previouslyDisplayedState.addKeys(saveData, "Upgrade." + internalName + ".prevState.");
	}

	public void readKeys(SaveData saveData)
	{
		state.readKeys(saveData, "Upgrade." + internalName + ".state.");
		previouslyDisplayedState.readKeys(saveData, "Upgrade." + internalName + ".prevState.");
	}

	public enum Slot
	{
		NONE,
		PRIMARY,
		SECONDARY,
		TOOL
	}
}
