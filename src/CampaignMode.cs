/*
 * Serializable settings for one campaign mode: difficulty, day settings, challenge flags,
 * modifiers, score and unlock rules. Modifier lookups go through static helpers. These use the
 * running campaign's mode when Campaign.instance exists, and otherwise a shared table of default
 * values. The table builder gives every key from 0 up to MODIFIER_MAX_COUNT an entry, filling
 * unlisted keys with unspecified defaults. applyTo then pushes the depth-size and
 * parts-per-upgrade modifiers into the campaign and the player's upgrades.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

[Serializable]
public class CampaignMode
{
	#region Nested Types
	public enum ReleaseGroup
	{
		NONE,
		WORKPLACE_CHALLENGES,
	}

	[Serializable]
	public class Modifier
	{
		public enum Key
		{
			NONE = -1,
			ROOM_BRIGHTNESS_SCALE = 0,
			PLAYER_LIGHT_FORCE_ON = 1,
			MONSTER_VISION_RANGE_OVERRIDE = 2,
			NPC_RUN_SCALE = 3,
			ALL_BOSS = 4,
			DEPTH_SIZE = 5,
			MAX_PARTS_PER_UPGRADE = 6,
			DOOR_SPEED_OVERRIDE = 7,
			PERMANENTLY_SLIPPERY_PLAYER = 8,
			BOUNCY_PLAYER = 9,
			HEADSHOT_MULTIPLIER = 10,
			MAJOR_PART_COUNT = 11,
			PINATA_GIBS = 12,
			FIRST_PART_DISTANCE = 13,
			CLOSE_PARTS = 14,
			FLOTSAM = 15,
			BASE_UPGRADES_UNLOCKED = 16,
			ADDITIONAL_INTERACT_DISTANCE = 17,
			INTERACT_THROUGH_WINDOWS = 18,
			HACK_COST_DIVISOR = 19,
			FORCE_INTERACT_ASSIST = 20,
			OXY_SCALE = 21,
			DAMAGE_FROM_NPCS_SCALE = 22,
			NPCS_HEALTH_SCALE = 23,
			ALL_NPCS_HIDDEN_IN_STARMAP = 24,
			NPC_SPAWNER_INITIAL_DELAY = 25,
			NPC_SPAWNER_MIN_INTERVAL = 26,
			NPC_SPAWNER_MAX_INTERVAL = 27,
			BRITTLE_PLAYER = 28,
			DEPTH_CROSSING_CULL_CHANCE = 29,
			WORMHOLE_OVERRIDE_CHANCE = 30,
			EMPTY_LOCATION_OVERRIDE_CHANCE = 31,
			AMMO_SCALE = 32,
			SHIP_LOCATION_CHANCE = 33,
			ALLOW_EARLY_NON_LEVEL_LOCATIONS = 34,
			MIN_NPC_SPAWNERS = 35,
			PLAYER_LIGHT_INTENSITY = 36,
			SHIP_TRAITS_HIDDEN_IN_STARMAP = 37,
			OXYGEN_TERMINAL_CAPACITY_MULT = 38,
			VISTA_SPIN_SCALE = 39,
			STARFIELD_NEBULA_TIME_SCALE = 40,
			NPC_SPAWNER_ALT_EFFECTS = 41,
			DOORS_BROKEN_OPEN = 42,
			LIMITED_SHIP_MAP = 43,
			MODIFIER_MAX_COUNT = 44,
		}

		public string internalDescription;
		public Key key;
		public float value;
		/// <summary>
		/// Defaults to true. buildModifierLookup sets it false on the filler entries it creates,
		/// and that is how hasModifier tells them apart.
		/// </summary>
		[NonSerialized]
		public bool specified = true;
	}
	#endregion

	public string internalName;
	public ReleaseGroup releaseGroup;

	public Campaign.Difficulty difficulty = Campaign.Difficulty.NORMAL;
	public int unpressuredDaysPerProgressPart = 10;
	public int pressuredDaysPerDepth = 10;

	//mode modifier flags
	[HideInInspector]
	public bool ironman;
	[HideInInspector]
	public bool timePressure;

	public List<Modifier> modifiers;
	protected Dictionary<Modifier.Key, Modifier> modifierLookup;

	/// <summary>
	/// Inside a campaign this reads the active mode's table. Outside one it builds a defaults-only
	/// table once and reuses it, so any key from 0 up to MODIFIER_MAX_COUNT gets an unspecified
	/// entry.
	/// </summary>
	public static Modifier getModifier(Modifier.Key key)
	{
		if(Campaign.instance != null)
		{
			return Campaign.mode.getInstanceModifier(key);
		}
		if(standaloneModifierLookup == null)
		{
			standaloneModifierLookup = buildModifierLookup(null);
		}
		return standaloneModifierLookup[key];
	}

	/// <summary>
	/// Always false when no campaign exists, even though getModifier still returns a default entry
	/// in that case.
	/// </summary>
	public static bool hasModifier(Modifier.Key key)
	{
		if (Campaign.instance != null)
		{
			return Campaign.mode.instanceHasModifier(key);
		}
		return false;
	}

	private Modifier getInstanceModifier(Modifier.Key key)
	{
		// Built once, on first lookup. Later edits to the modifiers list are not seen by this
		// instance.
		if (modifierLookup == null)
		{
			modifierLookup = buildModifierLookup(modifiers);
		}
		return modifierLookup[key];
	}
	private bool instanceHasModifier(Modifier.Key key)
	{
		return getInstanceModifier(key).specified;
	}

	/// <summary>
	/// Later list entries overwrite earlier ones that share a key. Every key from 0 to 43 that is
	/// missing gets an unspecified entry with value 1, except OXYGEN_TERMINAL_CAPACITY_MULT, which
	/// gets 2. NONE and MODIFIER_MAX_COUNT are present only if they are listed.
	/// </summary>
	private static Dictionary<Modifier.Key, Modifier> buildModifierLookup(List<Modifier> specifiedModifiers)
	{
		Dictionary<Modifier.Key, Modifier> lookup = new Dictionary<Modifier.Key, Modifier>();

		if (specifiedModifiers != null)
		{
			foreach (Modifier mod in specifiedModifiers)
			{
				lookup[mod.key] = mod;
			}
		}

		for (int i = 0; i < (int) Modifier.Key.MODIFIER_MAX_COUNT; i++)
		{
			if (!lookup.ContainsKey((Modifier.Key)i))
			{
				Modifier mod = new Modifier();
				mod.key = (Modifier.Key)i;
				mod.specified = false;

				lookup[mod.key] = mod;

				mod.value = 1;
				switch (mod.key)
				{
					case Modifier.Key.OXYGEN_TERMINAL_CAPACITY_MULT:
						mod.value = 2;
						break;
				}
			}
		}

		return lookup;
	}

	protected static Dictionary<Modifier.Key, Modifier> standaloneModifierLookup = null;

	public CharacterTrait.Tag fixedCharacterTrait = CharacterTrait.Tag.NONE;
	public static CharacterTrait.Tag getCharacterTag()
	{
		if (Campaign.instance != null)
		{
			return Campaign.mode.fixedCharacterTrait;
		}

		return CharacterTrait.Tag.NONE;
	}

	//gameplay modifier flags
	public Campaign.WeaponRestriction weaponRestriction;

	public void applyTo(Campaign campaign)
	{
		// The value is floored, so 2.7 sets every depth's size to 2.
		if(instanceHasModifier(Modifier.Key.DEPTH_SIZE))
		{
			int depthSize = Mathf.FloorToInt(getInstanceModifier(Modifier.Key.DEPTH_SIZE).value);

			foreach (Campaign.DepthInfo depthInfo in campaign.depths)
			{
				depthInfo.size = depthSize;
			}
		}

		if(instanceHasModifier(Modifier.Key.MAX_PARTS_PER_UPGRADE))
		{
			int maxPartsPerUpgrade = Mathf.FloorToInt(getInstanceModifier(Modifier.Key.MAX_PARTS_PER_UPGRADE).value);

			Upgrade[] upgrades = PlayerPersistence.instance.GetComponent<Upgrades>().upgrades;
			foreach (Upgrade upgrade in upgrades)
			{
				// Progress upgrades are never trimmed. Example: with a limit of 2 and parts found
				// at depths 3, 1 and 2, the sort gives 1, 2, 3, and removing one from the front
				// keeps depths 2 and 3.
				if (!upgrade.isProgress && upgrade.parts.Count > maxPartsPerUpgrade)
				{
					//sort ascending by depth found
					upgrade.parts.Sort((PartItem a, PartItem b) => { return a.foundAtDepth.CompareTo(b.foundAtDepth); });
					//remove parts at start of list
					upgrade.parts.RemoveRange(0, upgrade.parts.Count - maxPartsPerUpgrade);
				}
			}
		}
	}

	public int score { get { return m_score; } set { m_score = value; } }
	protected int m_score = 0;

	public int lastDisplayedScore { get { return m_lastDisplayedScore; } set { m_lastDisplayedScore = value; } }
	protected int m_lastDisplayedScore = 0;

	public bool unlockSequenceShown { get { return m_unlockSequenceShown; } set { m_unlockSequenceShown = value; } }
	protected bool m_unlockSequenceShown = false;

	public float unlockCooldown { get { return m_unlockCooldown; } set { m_unlockCooldown = value; } }
	protected float m_unlockCooldown = 0;

	//mode unlock requirements
	public int pointsRequired = 0;

	public bool isDefault()
	{
		return this == Campaign.instance.defaultMode;
	}

	/// <summary>
	/// A console flag unlocks everything. Otherwise a mode stays locked until the campaign has at
	/// least one completion, and a mode with a point requirement also stays locked until its
	/// release group's score reaches that requirement.
	/// </summary>
	public bool isLocked()
	{
		if (ConsoleCommands.challengesUnlocked)
		{
			return false;
		}

		Campaign campaign = Campaign.instance;
		if (campaign.completions < 1)
		{
			return true;
		}
		else if (pointsRequired > 0 && campaign.getModeReleaseScore(releaseGroup) < pointsRequired)
		{
			return true;
		}
		return false;
	}

	public string getLockText()
	{
		// A requirement of 0 means only a regular completion is needed. Any other requirement
		// shows the localized points text followed by the number.
		if (pointsRequired == 0)
		{
			return ScriptLocalization.Get("Challenges/CompleteRegularToUnlock");
		}
		return ScriptLocalization.Get("Challenges/PointsRequiredToUnlock") + " " + pointsRequired.ToString();
	}

	public int calcAttemptScore()
	{
		return calcAttemptScore(difficulty, ironman, timePressure);
	}

	/// <summary>
	/// Normal gives 1 point, Hard 2 and Insane 3, and any other difficulty gives 0. Ironman and
	/// time pressure each add 1, so Hard with ironman scores 3.
	/// </summary>
	public int calcAttemptScore(Campaign.Difficulty difficulty, bool ironman, bool timePressure)
	{
		int difficultyPoints = 0;
		switch (difficulty)
		{
			case Campaign.Difficulty.NORMAL:
				difficultyPoints = 1;
				break;
			case Campaign.Difficulty.HARD:
				difficultyPoints = 2;
				break;
			case Campaign.Difficulty.INSANE:
				difficultyPoints = 3;
				break;
		}

		int ironmanPoints = ironman ? 1 : 0;
		int timePressurePoints = timePressure ? 1 : 0;

		return difficultyPoints + ironmanPoints + timePressurePoints;
	}

	public int calcMaxScore()
	{
		// Matches the highest possible attempt score: Insane (3) plus ironman (1) plus time
		// pressure (1).
		return 5;
	}
}
