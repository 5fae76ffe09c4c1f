using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>A scramble: the object scrambled and for how long (seconds).</summary>
public class ScrambleEventData : BaseEventData
{
	public GameObject target;
	public int duration;

	public ScrambleEventData(EventSystem eventSystem, GameObject target, int duration) : base(eventSystem)
	{
		this.target = target;
		this.duration = duration;
	}
}
