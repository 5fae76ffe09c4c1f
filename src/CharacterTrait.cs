/*
 * Holds one serializable character trait: its tag, the group it belongs to and its alignment.
 * getName turns the tag's enum name into a localization key, so PUNY is looked up as "Character
 * Trait/PUNY". TagComparer lets collections keyed by Tag compare by value and hash by the
 * underlying integer.
 */
using System;
using System.Collections.Generic;
using I2.Loc;

[Serializable]
public class CharacterTrait
{
	public CharacterTrait.Tag tag;

	public CharacterTrait.TagGroup tagGroup;

	/// <summary>
	/// Starts as NEUTRAL, not the first member NONE, so a trait with no alignment set counts as
	/// neutral.
	/// </summary>
	public CharacterTrait.Alignment alignment = CharacterTrait.Alignment.NEUTRAL;

	public string getName()
	{
		// ToString gives the member name, so renaming a Tag member changes its localization key.
		return ScriptLocalization.Get("Character Trait/" + this.tag.ToString());
	}

	public enum Tag
	{
		/// <summary>
		/// NONE is pinned to -1, so PUNY is 0 and the following members count up from there.
		/// </summary>
		NONE = -1,
		PUNY,
		BRAWNY,
		SLUGGARD,
		FLEET_FOOT,
		WILD_SHOT,
		DEADEYE,
		DIMINUTIVE,
		GIANT,
		SOFT_FOOTED,
		TUNNEL_VISION,
		TRIGGER_HAPPY,
		SHALLOW_BREATHER,
		SIXTH_SENSE,
		LOCKPICKER,
		STICKY_FINGERS,
		SHARPSHOOTER,
		LOW_PROFILE,
		LONG_ARMS,
		YAHOO,
		SLUG_FRIEND,
		SMALL_APPETITE,
		AUTHORITATIVE,
		RECYCLER,
		SHORT_FUSE,
		CANNIBAL,
		DISORIENTED,
		DRAUGHT_DODGER,
		HEAVY_BREATHER,
		SLEEPY,
		LARGE_APPETITE,
		COLOR_BLIND,
		SMOKER,
		OVERLY_FAMILIAR,
		OVERLY_FORMAL,
		ANXIOUS,
		AUDIO_HALLUCINATOR,
		FUMBLER,
		THICK_SKIN,
		READY_FOR_ANYTHING,
		FORWARD_THINKER,
		LOOKS_THE_PART,
		EAGLE_EYE,
		DEEP_POCKETS,
		HARD_TO_FIND,
		CNT_APPROVED,
		SECURITY_EXPERT,
		GEIGER_COUNTER,
		GOURMAND,
		ACE_PILOT,
		EVASIVE_FLYER,
		BARGAIN_HUNTER,
		POWER_ENGINEER,
		NAVIGATOR,
		STEV_FRIEND,
		LUCKY,
		BISCUIT_SCROUNGER,
		UNSTOPPABLE,
		STICKY_FEET,
		INSURED,
		SUSPICIOUS,
		HEEDLESS,
		BUTTERFINGERS,
		UNLUCKY,
		KNOWN_FELON,
		ILL_PREPARED,
		THIN_SKIN,
		UNOBSERVANT
	}

	public enum TagGroup
	{
		NONE,
		HEALTH,
		SPEED,
		AIM,
		HEIGHT,
		HACK,
		OXYGEN,
		APPETITE,
		VISION,
		NAMING,
		SECURITY_VISIBILITY,
		RAD_VULNERABILITY
	}

	public enum Alignment
	{
		NONE,
		POSITIVE,
		NEUTRAL,
		NEGATIVE
	}

	public struct TagComparer : IEqualityComparer<CharacterTrait.Tag>
	{
		public bool Equals(CharacterTrait.Tag x, CharacterTrait.Tag y)
		{
			return x == y;
		}

		public int GetHashCode(CharacterTrait.Tag obj)
		{
			// Each tag's integer is distinct, so hashes never collide; NONE hashes to -1.
			return (int)obj;
		}
	}
}
