/*
 * Arms a placed mine after a delay, plays start, arming and armed audio on the way, and then
 * explodes when a moving collider on the trigger layers touches it and has a clear line of sight
 * to it, or when its lifetime runs out. Every NPCController is told when the mine is enabled and
 * again when it is disabled. The timers measure from the moment the mine is enabled.
 */
using UnityEngine;

[RequireComponent(typeof(vp_DamageHandler))]
public class MineArmed : vp_Component
{
	public float armTime = 3f;
	public float armingAudioInterval = 1f;
	public float lifeTime = -1f;
	public CharacterTrait.Tag ignoreWithTrait = CharacterTrait.Tag.NONE;

	bool armed = false;
	bool initialised = false;
	float creationTime;

	public string startAudioEvent;
	public string armingAudioEvent;
	public int armingCount;
	public string armedAudioEvent;

	public LayerMask triggerLayers;

	protected Transform m_Source = null;
	protected Transform m_OriginalSource = null;

	protected WiseAudioPropagator wiseAudio;

	protected override void Awake()
	{
		base.Awake ();
		wiseAudio = GetComponentInChildren<WiseAudioPropagator>();
	}

	protected override void OnEnable ()
	{
		base.OnEnable ();

		initialised = false;
		armed = false;
		armingCount = 0;
		// Every timer in Update measures from this moment, so a re-enabled mine arms again from
		// zero.
		creationTime = Time.time;

		foreach(NPCController npc in NPCController.all)
		{
			npc.onMineCreate(this);
		}

		GetComponentInChildren<ParticleSystem> ().Stop ();
	}

	protected override void OnDisable()
	{
		foreach(NPCController npc in NPCController.all)
		{
			npc.onMineDestroy (this);
		}
	}

	protected virtual void Update()
	{
		if(!initialised)
		{
			if (wiseAudio != null && startAudioEvent != string.Empty)
			{
				wiseAudio.Play (startAudioEvent);
			}
			initialised = true;
		}

		if(!armed)
		{
			if(Time.time - creationTime >= armTime)
			{
				armed = true;
				if (wiseAudio != null && armedAudioEvent != string.Empty)
				{
					wiseAudio.Play (armedAudioEvent);
				}
				GetComponentInChildren<ParticleSystem>().Play ();
			}
			else if(Time.time - creationTime > (armingCount + 1)*armingAudioInterval)
			{
				if (wiseAudio != null && armingAudioEvent != string.Empty)
				{
					wiseAudio.Play (armingAudioEvent);
				}
				armingCount += 1;
			}
		}

		// A negative lifeTime turns off expiry.
		if(lifeTime >= 0.0f && Time.time >= creationTime + lifeTime)
		{
			explode ();
		}
	}

	void CheckCollision(Collider other)
	{
		// Layer test example: layer 8 gives 1 << 8 = 256, which must also be set in triggerLayers.
		if (armed && (1 << other.gameObject.layer & triggerLayers.value) != 0)
		{
			// Ignores any collider that is this mine's ancestor, such as the surface that
			// MineProjectile parents the mine to.
			if(transform.IsChildOf(other.gameObject.transform))
			{
				return;
			}

			if (ignoreWithTrait != CharacterTrait.Tag.NONE)
			{
				Character otherChar = other.gameObject.GetComponent<Character> ();
				if ((otherChar != null) && otherChar.hasTrait (ignoreWithTrait))
				{
					return;
				}
			}

			Rigidbody otherRigidBody = other.gameObject.GetComponent<Rigidbody> ();
			// A collider triggers the mine only if its Rigidbody or CharacterController is moving;
			// a stationary object never sets it off.
			if (otherRigidBody == null || otherRigidBody.velocity.magnitude == 0.0f)
			{
				CharacterController cc = other.gameObject.GetComponent<CharacterController> ();
				if (cc == null || cc.velocity.magnitude == 0.0f)
				{
					return;
				}
			}

			NPCController npc = other.gameObject.GetComponent<NPCController> ();

			// NPCs that are not fully materialized are ignored.
			if(npc != null && npc.materialization != 1.0f)
			{
				return;
			}

			
			Ray r = new Ray (transform.position, other.transform.position - transform.position);
			RaycastHit hitInfo;
			// The ray runs from the mine to the other object's pivot, is limited to that distance
			// and ignores triggers. The mine explodes only when no vision blocker lies in between.
			if (!Physics.Raycast (r, out hitInfo, (other.transform.position - transform.position).magnitude, FL_Layer.Mask.NPCVisionBlockers, QueryTriggerInteraction.Ignore))
			{
				explode ();
		    }
		}
	}

	void OnTriggerEnter(Collider other)
	{
		CheckCollision (other);
	}

	void OnTriggerStay(Collider other)
	{
		CheckCollision (other);
	}

	public void explode()
	{
		transform.SendMessage ("DieBySources", new Transform[]{ m_Source, m_OriginalSource}, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// The mine itself becomes the direct source and the given transform becomes the original
	/// source. MineProjectile passes its own original source here.
	/// </summary>
	public void SetSource(Transform source)
	{
		m_Source = transform;
		m_OriginalSource = source;
	}
}
