using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>A radioactive shot's hit: the shot, how long the target stays a radiation source and how strongly.</summary>
public class RadiationSourceEventData : BaseEventData
{
	public GameObject source;
	public float duration;
	public float multiplier;

	public RadiationSourceEventData(EventSystem eventSystem, GameObject source, float duration, float multiplier) : base(eventSystem)
	{
		this.source = source;
		this.duration = duration;
		this.multiplier = multiplier;
	}
}
