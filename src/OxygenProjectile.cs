/*
 * A projectile that carries oxygenSeconds and adds them to the OxygenSupply of the object it hits
 * or the trigger it enters, and then expires.
 */
using UnityEngine;

public class OxygenProjectile : Projectile
{
	public float oxygenSeconds = 0f;
	public string restoreOxygenAudio;

	protected override void OnHit(RaycastHit hitInfo, Vector3 ray)
	{
		OxygenSupply oxygen = hitInfo.collider.gameObject.GetComponentInParent<OxygenSupply> ();

		DoHit (oxygen);
	}

	void DoHit(OxygenSupply oxygen)
	{
		if (oxygen != null) {
			if (oxygenSeconds > 0) {
				oxygen.add (oxygenSeconds);
			}

		} 
		Expire ();
	}
				

	void OnTriggerEnter(Collider collider) {
		OxygenSupply oxygen = collider.gameObject.GetComponentInParent<OxygenSupply> ();
		if (oxygen != null) {
			DoHit (oxygen);
			// The restore sound plays only on the trigger path, and only when a supply was found.
			AkSoundEngine.PostEvent(restoreOxygenAudio, collider.gameObject);
		}
	}
}
