using UnityEngine;

/// <summary>
/// The game's damage info: the framework's (damage, kind, source and original source) plus the
/// damage as first dealt (handlers may scale Damage), the ray hit that dealt it, whether the
/// player dealt it, and (filled in by the damage handler) the health left after it.
/// </summary>
public class FL_DamageInfo : vp_DamageInfo
{
	public float originalDamage;
	public RaycastHit? hitInfo;
	public bool isPlayerSource;
	public int resultingHealth;

	public FL_DamageInfo(float damage, Transform source, Transform originalSource, DamageType type, RaycastHit? hitInfo = null, bool isPlayerSource = false)
		: base(damage, source, originalSource, type)
	{
		originalDamage = damage;
		this.hitInfo = hitInfo;
		this.isPlayerSource = isPlayerSource;
	}
}
