/*
 * Star-map entity that drifts backwards along incoming roads. When the player is at its location,
 * it interrupts the star map to swap one of the player character's traits for a random one, or to
 * add a trait when none can be removed. ensureInitialised plans the swap once and caches it, so
 * the display config, the effect text and the finished interruption all agree. Finishing applies
 * the plan, clears it and marks the entity exhausted. Exhaustion lifts after a successful move
 * roll or when the player rests. Its facing angle spins continuously at a random speed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TwisterStarMapEntity : ShipStarMapEntity, IStarMapInterruption
{
	public float moveChance = 0.5f;
	public AnimationCurve spinSpeeds = null;

	/// <summary>
	/// Thresholds used by pickTrait. A roll up to goodTraitChance picks a positive trait, a roll up
	/// to goodTraitChance + badTraitChance picks a negative one, and anything above picks a neutral
	/// one; with the defaults these cut at 0.475 and 0.95, leaving 0.05 for neutral.
	/// </summary>
	public float goodTraitChance = 0.475f;
	public float badTraitChance = 0.475f;

	/// <summary>
	/// Guards the cached plan in newTrait, removeTraitIndex and removeTrait; it is reset when the
	/// interruption finishes, so the next encounter plans afresh.
	/// </summary>
	private bool isInitialised = false;
	private bool exhausted = false;
	private CharacterTrait newTrait = null;
	private int removeTraitIndex = 0;
	private CharacterTrait removeTrait = null;
	
	private float spinSpeed = 0f;
	private float spinOffset = 0f;
	
	[Header("Star Map Event")]
	public StarMapInterruptionDisplayConfig positiveInterruptDisplayConfig = null;
	public StarMapInterruptionDisplayConfig negativeInterruptDisplayConfig = null;
	public Texture2D illustration = null;
	public string audioEvent = null;
	
	private Character playerCharacter = null;

	void Awake()
	{
		playerCharacter = PlayerPersistence.instance.GetComponent<Character>();

		isInitialised = false;
		exhausted = false;
		// A random phase up to pi and a speed sampled from spinSpeeds at a random point;
		// getFacingAngle uses both.
		spinOffset = UnityEngine.Random.value * 3.1415927f;
		spinSpeed = spinSpeeds.Evaluate( UnityEngine.Random.value );
	}

	public override void takeTurn()
	{
		lastLocation = location;

		if ( UnityEngine.Random.value <= moveChance )
		{
			var locations = new List<CampaignLocation>( location.inRoads );
			if ( locations.Count > 0 )
			{
				location = locations[UnityEngine.Random.Range( 0, locations.Count )];
				travelCooldown = 1f;
			}

			// Exhaustion clears on any turn the move roll succeeds, even when there is no incoming
			// road to move along.
			exhausted = false;
		}
	}

	public override void onPlayerTurn( string action )
	{
		if ( action == "rest" )
		{
			exhausted = false;
		}
	}

	public override bool done()
	{
		return location.x < Campaign.instance.currentLocation.x - 3 || destroyed;
	}

	public bool wantsToInterruptStarMap( StarMap.State state )
	{
		return
			Campaign.instance.currentLocation == location
			&& (state == StarMap.State.ARRIVING || state == StarMap.State.NPCS_ARRIVING || state == StarMap.State.IDLE)
			&& exhausted == false;
	}

	private CharacterTrait pickTrait( List<CharacterTrait> usedTraits, List<CharacterTrait> excludeTraits )
	{
		float fRand = UnityEngine.Random.value;
		if ( fRand <= goodTraitChance )
		{
			return Campaign.instance.characterTraits.getRandom( CharacterTrait.Alignment.POSITIVE, CharacterTrait.Alignment.NONE, usedTraits, excludeTraits, false, false );
		}
		else if ( fRand <= ( goodTraitChance + badTraitChance ) )
		{
			return Campaign.instance.characterTraits.getRandom( CharacterTrait.Alignment.NEGATIVE, CharacterTrait.Alignment.NONE, usedTraits, excludeTraits, false, false );
		}
		else
		{
			return Campaign.instance.characterTraits.getRandom( CharacterTrait.Alignment.NEUTRAL, CharacterTrait.Alignment.NONE, usedTraits, excludeTraits, false, false );
		}
	}

	public void ensureInitialised()
	{
		if ( isInitialised == false )
		{
			// When the campaign mode has a character tag, trait 0 cannot be removed; for example,
			// with 3 traits and a tag, Range(1, 3) draws index 1 or 2.
			int firstRemovable = CampaignMode.getCharacterTag() == CharacterTrait.Tag.NONE ? 0 : 1;

			if ( playerCharacter.data.traits.Count - firstRemovable > 0 )
			{
				removeTraitIndex = UnityEngine.Random.Range( firstRemovable, playerCharacter.data.traits.Count );
				removeTrait = playerCharacter.data.traits[removeTraitIndex];

				// The traits that remain are passed as used, and the trait being removed is passed
				// as excluded, when the replacement is drawn.
				List<CharacterTrait> usedTraits = new List<CharacterTrait>( playerCharacter.data.traits );
				usedTraits.RemoveAt( removeTraitIndex );

				newTrait = pickTrait( usedTraits, new List<CharacterTrait>( new CharacterTrait[] { removeTrait } ) );
			}
			else
			{
				// An index of -1 with a null removeTrait marks the add-only plan, which
				// onStarMapInterruptionFinished follows by adding newTrait.
				removeTraitIndex = -1;
				removeTrait = null;
				newTrait = pickTrait( playerCharacter.data.traits, null );
			}

			isInitialised = true;
		}
	}

	public void onStarMapInterruptionFinished()
	{
		ensureInitialised();
		// There are three outcomes: replace when both traits are set, remove only when no new
		// trait was drawn, and add when nothing could be removed.
		if ( removeTrait != null )
		{
			if ( newTrait != null )
			{
				playerCharacter.replaceTrait( removeTraitIndex, newTrait );
			}
			else
			{
				playerCharacter.removeTrait( removeTraitIndex );
			}
		}
		else if ( newTrait != null )
		{
			playerCharacter.addTrait( newTrait );
		}
		playerCharacter.applyInCampaignFlow();
		
		if ( Analytics.enabled )
		{
			string campaignTurn = Campaign.instance != null ? Campaign.instance.turn.ToString() : "0";
			Analytics.postEvent( "twister_encounter", new string[] { "campaign_turn" }, new string[] { campaignTurn }, false, false );
		}

		// Clearing the flag forces a new draw at the next encounter, and exhausted blocks a repeat
		// until the entity moves or the player rests.
		isInitialised = false;
		exhausted = true;
		StarMap.getInstance().pageManager.getProfileDisplay().currentTab = ProfileDisplay.Tab.BIO;
	}
	public string getStarMapInterruptionTitle()
	{
		return I2.Loc.ScriptLocalization.Get( "Star Map Event/TwisterTitle" );
	}
	public StarMapInterruptionDisplayConfig getStarMapInterruptionDisplayConfig()
	{
		ensureInitialised();

		// Neutral traits, and a draw that found none, use the negative config.
		if ( newTrait != null && newTrait.alignment == CharacterTrait.Alignment.POSITIVE )
		{
			return positiveInterruptDisplayConfig;
		}
		else
		{
			return negativeInterruptDisplayConfig;
		}
	}
	public Texture getStarMapInterruptionImage()
	{
		return illustration;
	}
	public string getStarMapInterruptionText()
	{
		return I2.Loc.ScriptLocalization.Get( "Star Map Event/TwisterDescription" );
	}
	public string getStarMapInterruptionEffectText()
	{
		ensureInitialised();

		string effectText = string.Empty;

		if ( removeTrait != null )
		{
			effectText += I2.Loc.ScriptLocalization.Get( "Star Map Event/RemoveTraitEffect" ) + " " + removeTrait.getName() + "\n";
		}
		if ( newTrait != null )
		{
			effectText += I2.Loc.ScriptLocalization.Get( "Star Map Event/AddTraitEffect" ) + " " + newTrait.getName();
		}

		return effectText;
	}
	public string getStarMapInterruptionAudioEvent()
	{
		return audioEvent;
	}
	
	public override void addKeys( SaveData saveData, string prefix )
	{
		base.addKeys( saveData, prefix );
		saveData[prefix + "exhausted"] = exhausted;
	}
	public override void readKeys( SaveData saveData, string prefix )
	{
		base.readKeys( saveData, prefix );
		exhausted = saveData.GetValue<bool>( prefix + "exhausted" );
	}

	/// <summary>
	/// The angle grows linearly with Time.time; for example, an offset of 1 and a speed of 2 give
	/// 21 at time 10.
	/// </summary>
	public override float getFacingAngle()
	{
		return spinOffset + Time.time * spinSpeed;
	}
}
