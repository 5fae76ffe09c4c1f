using UnityEngine;

/// <summary>
/// An explosion, set off where it is placed (on its first frame, after SetSource has named who
/// caused it): every damage handler within Radius takes Damage falling off with distance (none
/// behind solid cover), rigidbodies and the player are pushed away, the player's view shakes when
/// near, its sound is heard by the AI ("explosion"), and its effect objects are left behind. The
/// explosion's object goes after LifeTime seconds.
/// </summary>
public class FL_Explosion : MonoBehaviour
{
	public float Radius = 5f;
	public float Damage = 50f;
	public float Force = 100f;
	public vp_DamageInfo.DamageType DamageType = vp_DamageInfo.DamageType.Explosion;
	public string audioEvent;
	public GameObject[] FXPrefabs = new GameObject[0];
	public float LifeTime = 3f;
	/// <summary>Bomb shake strength at the centre; it fades to nothing at twice the radius.</summary>
	public float CameraShake = 1f;

	Transform m_OriginalSource;
	bool exploded;

	public void SetSource(Transform source)
	{
		m_OriginalSource = source;
	}

	void Start()
	{
		Explode();
		Destroy(gameObject, LifeTime);
	}

	void Explode()
	{
		if (exploded)
			return;
		exploded = true;
		Vector3 centre = transform.position;
		Transform originalSource = m_OriginalSource != null ? m_OriginalSource : transform;
		bool playerSource = originalSource.gameObject.layer == FL_Layer.LocalPlayer;

		foreach (vp_DamageHandler handler in FindObjectsOfType<vp_DamageHandler>())
		{
			float distance = Vector3.Distance(centre, handler.transform.position);
			if (distance > Radius || handler.CurrentHealth <= 0f || behindCover(centre, handler.transform))
				continue;
			float falloff = 1f - distance / Radius;
			handler.Damage(new FL_DamageInfo(Damage * falloff, transform, originalSource, DamageType, null, playerSource));
		}

		foreach (Rigidbody body in FindObjectsOfType<Rigidbody>())
		{
			Vector3 away = body.transform.position - centre;
			if (away.magnitude > Radius || body.isKinematic)
				continue;
			body.AddForceAtPosition(away.normalized * Force * (1f - away.magnitude / Radius), centre);
		}

		if (PlayerPersistence.instance != null)
		{
			Transform player = PlayerPersistence.instance.transform;
			Vector3 away = player.position - centre;
			FL_FPController controller = player.GetComponent<FL_FPController>();
			if (controller != null && away.magnitude <= Radius)
				controller.AddForce(away.normalized * Force * (1f - away.magnitude / Radius) * 0.001f);
			FL_FPPlayerEventHandler playerEvent = player.GetComponent<FL_FPPlayerEventHandler>();
			if (playerEvent != null && away.magnitude < Radius * 2f)
				playerEvent.CameraBombShake.Send(CameraShake * (1f - away.magnitude / (Radius * 2f)));
		}

		WiseAudioPropagator wiseAudio = GetComponent<WiseAudioPropagator>();
		if (wiseAudio != null)
			wiseAudio.Play(audioEvent, "explosion", false, true);
		else if (!string.IsNullOrEmpty(audioEvent))
			AkSoundEngine.PostEvent(audioEvent, gameObject);

		foreach (GameObject prefab in FXPrefabs)
			if (prefab != null)
				vp_Utility.Instantiate(prefab, centre, transform.rotation);
	}

	/// <summary>Whether something solid stands between the centre and the target.</summary>
	static bool behindCover(Vector3 centre, Transform target)
	{
		RaycastHit hit;
		Vector3 toTarget = target.position - centre;
		return Physics.Raycast(centre, toTarget, out hit, toTarget.magnitude, FL_Layer.Mask.SolidObjects, QueryTriggerInteraction.Ignore)
			&& !hit.transform.IsChildOf(target) && !target.IsChildOf(hit.transform);
	}
}
