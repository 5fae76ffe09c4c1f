/*
 * Before normal hit handling, sends a radiation-source event up the hit collider's hierarchy,
 * carrying this projectile, its attachment duration and its multiplier.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RadiationProjectile : Projectile
{
	public float radiationAttachmentDuration = 30f;
	public float multiplier = 1;

	public RadiationProjectile() : base()
	{
	}

	protected override void OnHit(RaycastHit hitInfo, Vector3 ray)
	{
		ExecuteEvents.ExecuteHierarchy(hitInfo.collider.gameObject, new RadiationSourceEventData(EventSystem.current, gameObject,
			radiationAttachmentDuration,
			multiplier), FL_Events.onRadiationSource);

		base.OnHit(hitInfo, ray);
	}
}
