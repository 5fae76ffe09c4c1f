using UnityEngine;
using System;

/// <summary>
/// Oxygen is stored as a fraction of the full supply, so a change to defaultTimeSeconds rescales
/// the remaining seconds but leaves the fraction as it is.
/// </summary>
public class OxygenSupply : vp_Component
{
	#region

	public enum STATE
	{
		UNINITIALIZED,
		NORMAL,
		HALF,
		LOW,
		CRITICAL,
		CHOKING
	}

	public float oxygen = 1; //1 == full, 0 == empty
	public float lowLevel = 30; //time in seconds at which the low level starts

	public float graceTimeSeconds = 10; //number of seconds it takes after reaching empty before damage is applied
	public float damage = 1; //amount of damage per tick
	public float damagePeriod = 1; //time between damage ticks in seconds

	public float[] supplyDurationLevels;
	public float[] depthMultipliers;

	float damageCooldown = 0;
	bool takingDamage;

	vp_DamageHandler playerDamageHandler; //the player's damage handler
	vp_DamageInfo damageInfo; //information about the damage to be applied

	Upgrades upgrades; //player upgrades

	FL_FPPlayerEventHandler m_Player;

	protected STATE state = STATE.UNINITIALIZED;

	private float useMultiplier = 1;

	public string audioEvent = "Play_Player_O2_Feedback"; //the audio event to trigger on reset
	public string normalAudioEvent;
	public string halfAudioEvent; //the audio event to trigger on the half-level transition
	public string lowAudioEvent;
	public string criticalAudioEvent;
	public string chokingAudioEvent;

    #endregion

    #region writable

    public float defaultTimeSeconds //the total amount of time in seconds that the oxygen supply is expected to last
	{
		get
		{
			int rebreatherLevel = upgrades != null ? upgrades.getLevel ("Rebreather") : 0; //defaults to level zero, which is the lowest level
			// depthMultipliers must have an entry for every depth that getCurrentDepth can return,
			// or this throws.
			float depthMultiplier = Campaign.instance != null ? depthMultipliers[Campaign.instance.getCurrentDepth()] : 1;
			float difficultyMultiplier = 1;
			float oxyStationMultiplier = OxygenTerminal.instance != null ? OxygenTerminal.instance.multiplier : 1;
			float fromModifier = CampaignMode.getModifier(CampaignMode.Modifier.Key.OXY_SCALE).value;
			if (Campaign.instance != null)
			{
				difficultyMultiplier = Campaign.instance.difficultyOxygenMultipliers [(int)Campaign.instance.difficulty];
			}
			if (Campaign.currentLocationHasTrait(ShipTrait.Tag.INCREASED_OXYGEN_USE))
			{
				// The rebreather level is clamped to the last entry, so upgrades past the table
				// reuse the longest duration. For example, 120 s at x1 multipliers lasts 60 s
				// here, or 240 s under decreased use below.
				return supplyDurationLevels [Math.Min (supplyDurationLevels.Length - 1, rebreatherLevel)] * depthMultiplier * difficultyMultiplier * oxyStationMultiplier * fromModifier / 2f / useMultiplier;
			}
			else if (Campaign.currentLocationHasTrait(ShipTrait.Tag.DECREASED_OXYGEN_USE))
			{
				return supplyDurationLevels [Math.Min (supplyDurationLevels.Length - 1, rebreatherLevel)] * 2f * depthMultiplier * difficultyMultiplier * oxyStationMultiplier * fromModifier / useMultiplier;
			}
			else
			{
				return supplyDurationLevels [Math.Min (supplyDurationLevels.Length - 1, rebreatherLevel)] * depthMultiplier * difficultyMultiplier * oxyStationMultiplier * fromModifier / useMultiplier;
			}
		}
	}
    #endregion
    #region methods
    protected override void Start()
	{
		playerDamageHandler = gameObject.GetComponent<vp_DamageHandler>();
		upgrades = GetComponent<Upgrades>();
		damageInfo = new vp_DamageInfo(damage, transform, vp_DamageInfo.DamageType.Asphyxiation);

		reset();
	}

	protected FL_FPPlayerEventHandler Player
	{
		get
		{
			// Cache Player component on first access
			if (m_Player == null) {
				m_Player = ((Component)transform).GetComponent<FL_FPPlayerEventHandler>();
			}
			
			return m_Player;
		}
	}
	
	protected override void OnEnable()
	{
		if (Player != null)
			Player.Register(this);

		UnityEngine.SceneManagement.SceneManager.sceneLoaded += DoOnLevelWasLoaded;
	}
	
	protected override void OnDisable()
	{
		if (Player != null)
			Player.Unregister(this);

		UnityEngine.SceneManagement.SceneManager.sceneLoaded -= DoOnLevelWasLoaded;
	}

	protected virtual float OnValue_Oxygen
	{
		get 
		{
			// Rounded up so the shown seconds only read zero once oxygen is fully gone.
			return Mathf.CeilToInt(oxygen*defaultTimeSeconds);
		}
		set
		{
			// Capped at full but not floored, so a negative value leaves oxygen below zero, which
			// Update treats as empty.
			oxygen = Math.Min(value/defaultTimeSeconds, 1.0f);
			
			if(oxygen > 0)
			{
				// Clearing the cooldown means the next time oxygen runs out, Update starts a fresh
				// grace period.
				damageCooldown = 0;
			}
		}
	}

    protected virtual float OnValue_OxygenCooldown
    {
        get
        {
            return oxygen;
        }
        set
        {
            oxygen = value;
        }
    }

    protected virtual float OnValue_MaxOxygen
    {
        get
        {
            return defaultTimeSeconds;
        }
    }

	void DoOnLevelWasLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
	{
		reset ();
	}

	public void ApplyCharacter()
	{
		// Shallow breather wins over heavy breather if both are present; the multiplier divides
		// the duration, so 0.5 doubles it.
		if (Player.HasTrait.Send != null)
			useMultiplier = Player.HasTrait.Send(CharacterTrait.Tag.SHALLOW_BREATHER) ? .5f : (Player.HasTrait.Send(CharacterTrait.Tag.HEAVY_BREATHER) ? 1.1f : 1);
		else
			useMultiplier = 1;
	}
	public void reset()
	{
		oxygen = 1;
		damageCooldown = 0;

		ApplyCharacter ();

		// The reset sound is posted before the state change, and SetState only acts when the state
		// differs.
		AkSoundEngine.PostEvent(audioEvent, gameObject);

		SetState(STATE.NORMAL);
	}

	protected void SetState(STATE newState)
	{
		// Repeated calls with the same state are ignored, so Update can call this every frame
		// without re-sending Wwise state or mission events.
		if(state == newState)
		{
			return;
		}

		switch(newState)
		{
		case STATE.NORMAL:
			AkSoundEngine.SetState("O2", "Normal");
			break;
		case STATE.HALF:
			AkSoundEngine.SetState("O2", "Half");
			// The half warning only plays when coming down from normal, not when rising from low.
			if (state == STATE.NORMAL)
			{
				AkSoundEngine.PostEvent(halfAudioEvent, gameObject);
			}
			break;
		case STATE.LOW:
			AkSoundEngine.SetState("O2", "Low");
			break;
		case STATE.CRITICAL:
			AkSoundEngine.SetState("O2", "Critical");
			break;
		case STATE.CHOKING:
			AkSoundEngine.SetState("O2", "Choking");
			break;
		}

		// state must be updated before the mission is told, since the mission receives the new
		// value.
		state = newState;

		if (Mission.instance != null)
		{
			Mission.instance.onOxygenState(state);
		}
	}

    protected virtual bool OnValue_IsLow
    {
        get
        {
            return isLow();
        }
    }

    public bool isLow()
	{
		return oxygen > 0 && oxygen*defaultTimeSeconds < lowLevel;
	}

    protected virtual bool OnValue_IsEmpty
    {
        get
        {
            return isEmpty();
        }
    }

    public bool isEmpty()
	{
		return oxygen <= 0;
	}

	protected virtual void Update()
	{
		// Oxygen neither depletes nor deals damage while the player is dead.
		if (Player.Dead.Active)
		{
			return;
		}

		if(!isEmpty())
		{
			oxygen -= Time.deltaTime/defaultTimeSeconds; //deplete oxygen reserve

			if(oxygen <= 0) //start the depleted timer
			{
				// The grace timer starts only on the frame oxygen crosses zero; after that the
				// else branch counts it down.
				damageCooldown = graceTimeSeconds;
			}
			
			takingDamage = false;
		}
		else //in damage mode
		{
			damageCooldown -= Time.deltaTime;
			
			// This is a loop so that a long frame applies every damage tick that came due.
			// damagePeriod must be above zero or it never ends.
			while(damageCooldown <= 0)
			{
				//do damage on cooldown
				playerDamageHandler.Damage(damageInfo);
				
				damageCooldown += damagePeriod;
				
				takingDamage = true;
			}
		}

		// The order matters: choking overrides low, and isLow already excludes empty, so the empty
		// branch covers the grace period.
		if (takingDamage)
		{
			SetState(STATE.CHOKING);
		}
		else if (isLow ())
		{
			SetState (STATE.LOW);
		}
		else if (isEmpty ())
		{
			SetState (STATE.CRITICAL);
		}
		else if (oxygen <= 0.5f)
		{
			SetState(STATE.HALF);
		}
		else
		{
			SetState(STATE.NORMAL);
		}
	}

	//drains the specified amount of time from the oxygen timer
	//returns the amount of time that was actually drained
	public float drain(float seconds, Transform source)
	{
		if (oxygen > 0)
		{
			float oldOxygen = oxygen;
			// Clamped at zero, so the return value is the time actually removed, which may be less
			// than requested.
			oxygen = Mathf.Max(oxygen - seconds / defaultTimeSeconds, 0);
			if (oxygen <= 0)
				damageCooldown = graceTimeSeconds;

			// The flash is only sent when some oxygen remained.
			Player.OxygenLossFlash.Send(source);

			return (oldOxygen - oxygen) * defaultTimeSeconds;
		}

		return 0; //nothing drained
	}

	//replenishes oxygen supply by the specified amount of time
	//returns the amount of time that was actually replenished
	public float add(float seconds)
	{
		if (oxygen < 1)
		{
			float oldOxygen = oxygen;
			// Clamped at full, so the return value is the time actually added.
			oxygen = Mathf.Min(oxygen + seconds / defaultTimeSeconds, 1);
            return (oxygen - oldOxygen) * defaultTimeSeconds;
		}

		return 0; //nothing replenished
	}
    #endregion
}
