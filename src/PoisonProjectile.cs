/*
 * Before the normal Projectile hit runs, raises onPoison up the hierarchy of the hit collider. The
 * event carries the original source and the periodic damage, interval and iteration settings.
 */
using UnityEngine;

public class PoisonProjectile : Projectile
{
	public float periodicDamage = 0;
	public float damageInterval = 0;
	public int damageIterations = 0;

	protected override void OnHit(RaycastHit hitInfo, Vector3 ray)
	{
		// let anything listening know that a player was poisoned
		UnityEngine.EventSystems.ExecuteEvents.ExecuteHierarchy<FL_Events.IPoisonHandler>(
            hitInfo.collider.gameObject,
            new PoisonEventData(UnityEngine.EventSystems.EventSystem.current, this.gameObject, m_OriginalSource, periodicDamage, damageInterval, damageIterations),
            FL_Events.onPoison);

		base.OnHit (hitInfo, ray);
	}
}
