using UnityEngine;

/// <summary>
/// Takes radiation for its object. A zone's dose builds up the object's RadiationState (added
/// beside this component when missing). A radioactive shot makes the object a radiation source
/// for a while: radiationSourcePrefab (a radiation zone) is attached to it for the shot's duration,
/// its strength scaled by the shot's multiplier.
/// </summary>
public class RadiationHandler : MonoBehaviour, FL_Events.IRadiationHandler
{
	public PeriodicDamageZone radiationSourcePrefab;

	RadiationState m_state;

	RadiationState state
	{
		get
		{
			if (m_state == null)
			{
				m_state = GetComponentInChildren<RadiationState>();
				if (m_state == null)
					m_state = gameObject.AddComponent<RadiationState>();
			}
			return m_state;
		}
	}

	public void onIrradiate(RadiationEventData data)
	{
		state.irradiate(data.source != null ? data.source.transform : null, data.damage, data.multiplier, data.maxRadiation);
	}

	public void onRadiationSource(RadiationSourceEventData data)
	{
		if (radiationSourcePrefab == null)
			return;
		PeriodicDamageZone zone = (PeriodicDamageZone)Instantiate(radiationSourcePrefab, transform.position, transform.rotation);
		zone.transform.SetParent(transform, true);
		zone.lifespan = data.duration;
		zone.multiplier *= data.multiplier;
	}
}
