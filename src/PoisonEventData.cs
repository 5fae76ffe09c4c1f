using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A poisoned hit: the shot, who fired it, and the poison's course (damage every damageInterval
/// seconds, damageIterations times).
/// </summary>
public class PoisonEventData : BaseEventData
{
	public GameObject source;
	public Transform originalSource;
	public float periodicDamage;
	public float damageInterval;
	public int damageIterations;

	public PoisonEventData(EventSystem eventSystem, GameObject source, Transform originalSource, float periodicDamage, float damageInterval, int damageIterations) : base(eventSystem)
	{
		this.source = source;
		this.originalSource = originalSource;
		this.periodicDamage = periodicDamage;
		this.damageInterval = damageInterval;
		this.damageIterations = damageIterations;
	}
}
