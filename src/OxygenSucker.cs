/*
 * A bullet effect that, instead of dealing damage, drains oxygen from the hit target's
 * OxygenSupply. When something was drained and there is a source, it sends an oxygen projectile
 * carrying that amount back toward the source.
 */
using UnityEngine;

public class OxygenSucker : FL_FXBullet {
	public GameObject oxygenProjectilePrefab;
	public float oxygenDepleteSeconds = 10;
	public float returnOffset = 0.75f;
	public string suckAudioEvent;

	protected override void TryDamage()
	{
		OxygenSupply oxygen = m_Hit.collider.gameObject.GetComponentInParent<OxygenSupply>();
		if (oxygen != null)
		{
			float amount = oxygen.drain (oxygenDepleteSeconds, m_Source);
			if (amount > 0 && m_Source != null) {
			
				Vector3 toTarget = m_Source.position-transform.position;

				// The return projectile starts returnOffset units, 0.75 by default, from the hit
				// point toward the source, and faces the source.
				Vector3 pos = transform.position + toTarget.normalized * returnOffset;

				GameObject go = (GameObject)vp_Utility.Instantiate(oxygenProjectilePrefab, pos, Quaternion.LookRotation(toTarget));

				Projectile proj = go.GetComponent<Projectile> ();

				// The source becomes the target only when the projectile homes.
				if(proj.homingDegreesPerSecond > 0)
				{
					proj.targetObject = m_Source.gameObject;
				}


				OxygenProjectile oxy = go.GetComponent<OxygenProjectile>();
				if (oxy != null) {
					oxy.oxygenSeconds = amount;
				}

				if (suckAudioEvent != null && suckAudioEvent != string.Empty) {
					AkSoundEngine.PostEvent (suckAudioEvent, gameObject);
				}
			
			}

		}
	}
}
