using UnityEngine;
using I2.Loc;

/// <summary>
/// A door's control panel: pressing it toggles the door it belongs to (the Door above it) and keeps
/// the panel busy for busyDuration (the door then can't be hacked). Without power the panel does
/// nothing (losing power leaves the door open); a locked door refuses.
/// </summary>
public class DoorPanel : FL_Interactable
{
	public float busyDuration = 0.5f;
	public string pressAudioEvent;
	public string failAudioEvent = "Play_Door_Cant_Open";

	bool powered = true;
	float busyUntil = -1f;

	Door m_door;
	Door door
	{
		get
		{
			if (m_door == null)
				m_door = GetComponentInParent<Door>();
			return m_door;
		}
	}

	public bool isBusy()
	{
		return Time.time < busyUntil;
	}

	public void losePower()
	{
		powered = false;
	}

	public void restorePower()
	{
		powered = true;
	}

	public override bool canInteract()
	{
		return base.canInteract() && door != null && !isBusy();
	}

	public override bool TryInteract(vp_PlayerEventHandler player)
	{
		if (door == null || isBusy())
			return false;
		if (!powered || !door.requestToggle())
		{
			playSound(failAudioEvent);
			return false;
		}
		busyUntil = Time.time + busyDuration;
		playSound(pressAudioEvent);
		return true;
	}

	public override InteractInfo getInteractInfo(FL_FPPlayerEventHandler player)
	{
		if (door == null)
			return null;
		if (!powered)
			return new InteractInfo(gameObject, ScriptLocalization.Get("Interact/NoPower"), null, InteractInfo.INTERACT_TYPE.NOT_POSSIBLE, FL_Crosshair.MODE.NO_USE);
		if (door.getIsLocked())
			return new InteractInfo(gameObject, ScriptLocalization.Get("Interact/Locked"), null, InteractInfo.INTERACT_TYPE.NOT_POSSIBLE, FL_Crosshair.MODE.NO_USE);
		return new InteractInfo(gameObject, ScriptLocalization.Get(door.state == Door.State.OPEN ? "Interact/Close" : "Interact/Open"));
	}

	void playSound(string audioEvent)
	{
		if (!string.IsNullOrEmpty(audioEvent))
			AkSoundEngine.PostEvent(audioEvent, gameObject);
	}
}
