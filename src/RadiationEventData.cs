using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A dose from a radiation zone: the zone, the damage each unit of radiation does, the most
/// radiation the zone can build up (negative: no limit) and how many units this dose adds.
/// </summary>
public class RadiationEventData : BaseEventData
{
	public GameObject source;
	public float damage;
	public float maxRadiation;
	public float multiplier;

	public RadiationEventData(EventSystem eventSystem, GameObject source, float damage, float maxRadiation, float multiplier) : base(eventSystem)
	{
		this.source = source;
		this.damage = damage;
		this.maxRadiation = maxRadiation;
		this.multiplier = multiplier;
	}
}
