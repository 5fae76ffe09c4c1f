using UnityEngine;

/// <summary>
/// The music, on the sound engine's global object: one music event plays for the session and its
/// mood follows sound-engine states for the page shown, the combat around the player, the ship's
/// organisation, pirates and the depth. The last value of each is kept for the developer
/// console's display. While a level is loaded the page becomes MISSION, the organisation is the
/// level's, and the combat state follows the NPCs unless a script has turned that off.
/// </summary>
public class WiseMusic : MonoBehaviour
{
	public enum PAGE_STATE
	{
		NONE,
		TITLES,
		WORKBENCH,
		STARMAP,
		LOADOUT,
		DEBRIEF,
		MISSION
	}

	public enum COMBAT_STATE
	{
		CALM,
		ALERT,
		ENGAGED
	}

	public string musicEvent = "Play_Music";
	/// <summary>
	/// Seconds a calmer combat state waits before it is taken, so the music does not drop out of
	/// combat at every short break in it.
	/// </summary>
	public float combatCooldown = 5f;
	/// <summary>
	/// Stops the automatic combat and mission updates, so a scripted mood is kept; CheckMusic
	/// turns them on again.
	/// </summary>
	public bool disableStateUpdate;

	private static string lastMusicEvent = "None";
	private static string lastMusicState = "None";
	private static string lastPageState = "None";
	private static string lastOrganization = "None";
	private static string lastPirates = "None";
	private static string lastDepth = "None";

	private uint musicPlayingID;
	private COMBAT_STATE combatState = COMBAT_STATE.CALM;
	private bool combatSet;
	private bool calmerPending;
	private COMBAT_STATE calmerState;
	private float calmerTime;
	private PAGE_STATE pageState = PAGE_STATE.NONE;
	private ShipOrganization organization = ShipOrganization.NONE;
	private bool organizationSet;

	void Start()
	{
		CheckMusic();
	}

	/// <summary>
	/// Starts the music if it is not playing, and lets the states follow the game again.
	/// </summary>
	public void CheckMusic()
	{
		disableStateUpdate = false;
		if (musicPlayingID == 0 && !string.IsNullOrEmpty(musicEvent))
		{
			musicPlayingID = AkSoundEngine.PostEvent(musicEvent, gameObject);
			lastMusicEvent = musicEvent;
		}
	}

	public void SetPageState(PAGE_STATE state)
	{
		pageState = state;
		AkSoundEngine.SetState("Music_Page", state.ToString());
		lastPageState = state.ToString();
	}

	/// <summary>
	/// A more intense state is taken at once. A calmer one is taken at once too unless
	/// allowCooldown is set, in which case it waits combatCooldown seconds and is dropped if the
	/// combat picks up again meanwhile.
	/// </summary>
	public void SetCombatState(COMBAT_STATE state, bool allowCooldown)
	{
		if (state >= combatState || !allowCooldown)
		{
			calmerPending = false;
			applyCombatState(state);
		}
		else if (!calmerPending || calmerState != state)
		{
			calmerPending = true;
			calmerState = state;
			calmerTime = Time.time + combatCooldown;
		}
	}

	public void SetDepthState(int depth)
	{
		AkSoundEngine.SetState("Music_Depth", "Depth_" + depth);
		lastDepth = depth.ToString();
	}

	public void SetPirateState(bool piratesPresent)
	{
		AkSoundEngine.SetState("Music_Pirates", piratesPresent ? "Present" : "Absent");
		lastPirates = piratesPresent ? "Present" : "Absent";
	}

	void Update()
	{
		if (!disableStateUpdate)
		{
			if (LevelInfo.instance != null && pageState != PAGE_STATE.MISSION)
			{
				SetPageState(PAGE_STATE.MISSION);
			}
			setOrganization(LevelInfo.instance != null ? LevelInfo.instance.data.shipOrganization : ShipOrganization.NONE);
			SetCombatState(combatAroundPlayer(), true);
		}
		if (calmerPending && Time.time >= calmerTime)
		{
			calmerPending = false;
			applyCombatState(calmerState);
		}
	}

	/// <summary>
	/// ENGAGED while any NPC is in a combat state, ALERT while any is on medium alert, else CALM.
	/// </summary>
	private static COMBAT_STATE combatAroundPlayer()
	{
		COMBAT_STATE state = COMBAT_STATE.CALM;
		foreach (NPCController npc in NPCController.all)
		{
			NPCState npcState = npc.currentState;
			if (npcState == null)
			{
				continue;
			}
			if (npcState.isCombatState())
			{
				return COMBAT_STATE.ENGAGED;
			}
			if (npcState.GetAlertnessLevel() == NPCState.AlertnessLevel.Medium)
			{
				state = COMBAT_STATE.ALERT;
			}
		}
		return state;
	}

	private void applyCombatState(COMBAT_STATE state)
	{
		if (combatSet && state == combatState)
		{
			return;
		}
		combatState = state;
		combatSet = true;
		AkSoundEngine.SetState("Music_Combat", state.ToString());
		lastMusicState = state.ToString();
	}

	private void setOrganization(ShipOrganization value)
	{
		if (organizationSet && value == organization)
		{
			return;
		}
		organization = value;
		organizationSet = true;
		AkSoundEngine.SetState("Music_Organization", value.ToString());
		lastOrganization = value.ToString();
	}

	public static string getLastMusicEvent() { return lastMusicEvent; }
	public static string getLastMusicState() { return lastMusicState; }
	public static string getLastPageState() { return lastPageState; }
	public static string getLastOrganization() { return lastOrganization; }
	public static string getLastPirates() { return lastPirates; }
	public static string getLastDepth() { return lastDepth; }
}
