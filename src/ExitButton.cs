using I2.Loc;

/// <summary>
/// The button that leaves the ship. While pirate buttons block it (blockedByPirates counts them)
/// it refuses; otherwise, when the mission lets the player go (Mission.onTryExit), the mission
/// ends as left and the campaign's between-missions pages load.
/// </summary>
public class ExitButton : FL_Interactable
{
	public int blockedByPirates;
	public string exitAudioEvent;
	public string blockedAudioEvent = "Play_Door_Cant_Open";

	public override bool TryInteract(vp_PlayerEventHandler player)
	{
		if (blockedByPirates > 0)
		{
			playSound(blockedAudioEvent);
			return false;
		}
		if (Mission.instance != null && !Mission.instance.onTryExit())
			return false;
		playSound(exitAudioEvent);
		if (Mission.instance != null)
			Mission.instance.onMissionEnd(Mission.EndReason.LEFT);
		if (Campaign.instance != null)
			Campaign.instance.loadFlowSequence("Loading");
		return true;
	}

	public override InteractInfo getInteractInfo(FL_FPPlayerEventHandler player)
	{
		if (blockedByPirates > 0)
			return new InteractInfo(gameObject, ScriptLocalization.Get("Interact/ExitBlocked"), null, InteractInfo.INTERACT_TYPE.NOT_POSSIBLE, FL_Crosshair.MODE.NO_USE);
		return new InteractInfo(gameObject, ScriptLocalization.Get("Interact/Exit"));
	}

	void playSound(string audioEvent)
	{
		if (!string.IsNullOrEmpty(audioEvent))
			AkSoundEngine.PostEvent(audioEvent, gameObject);
	}
}
