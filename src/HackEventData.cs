using UnityEngine.EventSystems;

/// <summary>
/// A hack panel's question and news for its target: who hacks, from which hack level to which, and
/// (the target's answer) whether it can be hacked now.
/// </summary>
public class HackEventData : BaseEventData
{
	public FL_FPPlayerEventHandler player;
	public int previousHackLevel;
	public int newHackLevel;
	public bool canHack;

	public HackEventData(EventSystem eventSystem, FL_FPPlayerEventHandler player, int previousHackLevel, int newHackLevel) : base(eventSystem)
	{
		this.player = player;
		this.previousHackLevel = previousHackLevel;
		this.newHackLevel = newHackLevel;
	}
}
