using UnityEngine;

//purpose: bounces back projectiles to where they came from
public class ShieldDamageHandler : FL_DamageHandler
{
	/// <summary>
	/// Hits are reflected, and Damage is a no-op, so the shield never loses health.
	/// </summary>
	public override bool reflectProjectile()
	{
		return true;
	}

    public override void Damage(vp_DamageInfo damageInfo)
    {
        //do nothing
    }
}
