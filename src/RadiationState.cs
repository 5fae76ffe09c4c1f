using UnityEngine;

/// <summary>
/// The radiation an object carries: radiationAmount units still to come out, each doing
/// damageAmount (radiation) damage to the object's damage handler, one unit every damagePeriod
/// seconds. While the sanitation terminal protects the player, the player's radiation is washed off.
/// </summary>
public class RadiationState : MonoBehaviour
{
	public float radiationAmount;
	public float damageAmount;
	public float damagePeriod = 1f;

	Transform source;
	float nextDamageTime = -1f;
	vp_DamageHandler m_target;

	vp_DamageHandler target
	{
		get
		{
			if (m_target == null)
				m_target = GetComponentInParent<vp_DamageHandler>();
			return m_target;
		}
	}

	/// <summary>Adds amount units worth damage each, up to maxRadiation units (none when negative).</summary>
	public void irradiate(Transform source, float damage, float amount, float maxRadiation)
	{
		this.source = source;
		damageAmount = damage;
		float limit = maxRadiation >= 0f ? Mathf.Max(maxRadiation, radiationAmount) : float.MaxValue;
		radiationAmount = Mathf.Min(radiationAmount + amount, limit);
		if (nextDamageTime < 0f)
			nextDamageTime = Time.time + damagePeriod;
	}

	void Update()
	{
		if (SanitationTerminal.isProtected && target is FL_PlayerDamageHandler)
			radiationAmount = 0f;
		if (radiationAmount <= 0f)
		{
			radiationAmount = 0f;
			nextDamageTime = -1f;
			return;
		}
		if (Time.time < nextDamageTime)
			return;
		nextDamageTime = Time.time + damagePeriod;
		float units = Mathf.Min(1f, radiationAmount);
		radiationAmount -= units;
		if (target != null && target.CurrentHealth > 0f)
			target.Damage(new vp_DamageInfo(damageAmount * units, source != null ? source : transform, vp_DamageInfo.DamageType.Radiation));
	}
}
