/*
 * Spawns the visual and audio effects for a raycast hit: each configured prefab may be
 * instantiated at the hit point, then an audio event is played through an audio propagator or
 * posted directly on a source object. Only the propagator path can also trigger foot stink lines
 * on the same object. That path records the frame it played in, so when MaxOnePerFrame is set,
 * later calls in the same frame are skipped.
 */
using UnityEngine;

[System.Serializable]
public class FL_Effect : vp_Effect
{
	public bool spawnAudioObject = true;

	public float volume = 1f;

	public string audioTag = string.Empty;

	public string audioEvent;

	public bool propagateToAI;

	public bool showFootStinkLines;

	public virtual void Spawn(UnityEngine.RaycastHit hit, WiseAudioPropagator audioPropagator, uint parameter = 0)
	{
		SpawnObjects(hit, audioPropagator.gameObject, parameter);
		PlaySound(audioPropagator, audioTag, propagateToAI, volume);

		if (this.showFootStinkLines == true)
		{
			var stinkLineStamper = audioPropagator.GetComponent<FL_PlayerFootFXHandler>();

			if (stinkLineStamper != null)
			{
				stinkLineStamper.showFootStinkLines();
			}
		}
	}

	public virtual void Spawn(UnityEngine.RaycastHit hit, UnityEngine.GameObject sourceObject, uint parameter = 0)
	{
		SpawnObjects(hit, sourceObject, parameter);
		PlaySound(sourceObject);
	}


	protected virtual void SpawnObjects(RaycastHit hit, GameObject sourceObject, uint parameter = 0)
	{
		for (var i = 0; i < Objects.m_Objects.Count; ++i)
		{
			if (Objects.m_Objects[i].Prefab == null)
				continue;

			// A zero mask or zero parameter skips filtering; e.g. parameter 4 passes mask 6 but is
			// skipped for mask 3.
			if (Objects.m_Objects[i].parameterMask > 0 && parameter > 0)
			{
				// bitwise and, tells us if the parameter fits the spawned object's parameter mask
				if ((parameter & Objects.m_Objects[i].parameterMask) == 0)
					continue;
			}

			// probability test
			if (Random.value < Objects.m_Objects[i].Probability)
			{
				// Attached objects take the source object's rotation, while the others face along
				// the hit normal.
				if (Objects.m_Objects[i].attachToTarget)
				{
					GameObject obj = (GameObject)vp_Utility.Instantiate(Objects.m_Objects[i].Prefab, hit.point, sourceObject.transform.rotation);

					// Parenting happens only under unit-scale colliders, so a scaled parent cannot
					// distort the spawned object; otherwise it stays unparented at the hit point.
					if (hit.collider.gameObject.transform.lossyScale == Vector3.one)
					{
						obj.transform.SetParent(hit.collider.gameObject.transform, true);
					}
				}
				else
				{
					vp_Utility.Instantiate(Objects.m_Objects[i].Prefab, hit.point, Quaternion.LookRotation(hit.normal));
				}
			}
		}
	}

	public virtual void PlaySound(GameObject sourceObject)
	{
		if (audioEvent == string.Empty)
		{
			return;
		}

		GameObject gameObject = sourceObject;

		uint id = AkSoundEngine.PostEvent(audioEvent, gameObject);
		// PostEvent returns 0 when the event could not be posted; the failure is only logged.
		if (id == 0)
		{
			Debug.Log("Failed to play audio event: " + audioEvent);
		}
	}

	public virtual void PlaySound(WiseAudioPropagator audioPropagator, string tag = null, bool propagateToAI = false, float volume = 1f)
	{
		if (audioEvent == string.Empty)
		{
			return;
		}

		if (Sound.MaxOnePerFrame == false || m_LastPlayFrame != Time.frameCount)
		{
			if (vp_Utility.IsActive(audioPropagator.gameObject))
			{
				if (spawnAudioObject)
				{
					audioPropagator.PlayOneShot(audioEvent, tag, propagateToAI: propagateToAI, volume: volume);
				}
				else
				{
					audioPropagator.Play(audioEvent, tag, propagateToAI: propagateToAI, volume: volume);
				}
				// These are recorded only when the propagator's object is active, so an inactive
				// object does not use up the frame's slot.
				m_LastPlayedSound = m_SoundToPlay;
				m_LastPlayFrame = Time.frameCount;
			}
		}

	}
}
