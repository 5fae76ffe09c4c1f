/*
 * Turns a thrown projectile into an armed mine. On enable the projectile gets a forward impulse
 * and an optional random spin. It then becomes a mine when armTimeMax runs out or when it touches
 * a surface that allows attachment, whichever comes first. If it hits a damage-target layer and
 * directExplosionPrefab is set, it spawns that explosion instead. Each of these paths destroys the
 * projectile, and the armed flag stops later callbacks from acting again.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class MineProjectile : BaseProjectile
{
	public FL_Explosion directExplosionPrefab;
	public float RigidbodyForce = 10f;
	public float RigidbodySpin;
	public GameObject armedMinePrefab;
	public float armTimeMax = 1.5f;
	public bool randomArmedYRotation;

	protected Rigidbody m_Rigidbody = null;
	protected Transform m_Source = null;
	protected Transform m_OriginalSource = null;
	protected SphereCollider m_collider = null;
	public LayerMask dontAttachTo;

	protected SphereCollider sphereCollider 
	{
		get
		{
			if(m_collider == null)
			{
				// Looked up the first time it is used and then cached; it may stay null if there
				// is no child SphereCollider.
				m_collider = GetComponentInChildren<SphereCollider>();
			}
			return m_collider;
		}
	}

	private float startTime;
	public bool debug = false;
	private bool armed = false;

	protected override void Awake ()
	{
		base.Awake ();

		m_Rigidbody = GetComponent<Rigidbody>();
	}

	protected virtual void Update()
	{
		if(!armed)
		{
			// When the timeout fires, the mine is created where the projectile is, with the
			// projectile's rotation and no parent.
			if(Time.time - startTime >= armTimeMax)
			{
				CreateArmedMine ();
			}
		}
	}

	GameObject CreateArmedMine()
	{
		if(debug)
		{
			Debug.Log("arming");
		}

		GameObject mine = (GameObject)vp_Utility.Instantiate (armedMinePrefab);

		mine.transform.position = transform.position;
		mine.transform.rotation = transform.rotation;

		// This reaches MineArmed.SetSource, so the mine carries on the shooter's original source.
		if(m_OriginalSource != null)
			mine.SendMessage ("SetSource", m_OriginalSource);

		// Later Update and collision callbacks on this object check this flag and return early.
		armed = true;

		vp_Utility.Destroy(gameObject.transform.gameObject);

		return mine;
	}

	private void CheckContact(Collision collision)
	{
		if(armed)
		{
			if(debug)
			{
				Debug.Log("already armed");
			}
			return;
		}

		// A hit on a damage target skips attaching altogether; the explosion takes over the
		// original source.
		if(directExplosionPrefab != null && (1 << collision.collider.gameObject.layer & FL_Layer.Mask.DamageTargets) > 0)
		{
			FL_Explosion boom = (FL_Explosion)vp_Utility.Instantiate (directExplosionPrefab, transform.position, Quaternion.identity);
			boom.SetSource(m_OriginalSource);

			vp_Utility.Destroy(gameObject);
			return;
		}

		FL_SurfaceIdentifier surface = FL_SurfaceManager.GetSurfaceIdentifier(collision.collider);
		if(surface != null)
		{
			// A collider with no surface identifier is accepted. One with an identifier must allow
			// mines both in its SurfaceType and in itself.
			if(surface.SurfaceType == null || !surface.SurfaceType.canAttachMines || !surface.canAttachMines)
			{
				if(debug)
				{
					Debug.Log("bad surface");
				}
				return;
			}
		}

		if((dontAttachTo.value & (1 << collision.gameObject.layer)) != 0)
		{
			if(debug)
			{
				Debug.Log("bad layer");
			}
			return;
		}

		GameObject mine = CreateArmedMine();

		// parent to the surface
		if(collision.collider.transform.lossyScale == Vector3.one)
		{
			// only if the parent doesn't scale, making yours weird
			mine.transform.SetParent(collision.collider.transform, true);
		}

		// align it with the surface
		mine.transform.rotation = Quaternion.FromToRotation (Vector3.up, collision.contacts [0].normal);

		// randomise the Y rotation so it looks as innocuous as possible!
		if(randomArmedYRotation)
		{
			// Random.Range with int arguments gives whole degrees from 0 to 359. The spin is
			// applied about the mine's new up axis, so it keeps the alignment to the surface.
			mine.transform.rotation = Quaternion.AngleAxis (Random.Range (0, 360), mine.transform.up) * mine.transform.rotation;
		}
	}

	private void OnCollisionEnter(Collision collision)
	{
		CheckContact (collision);
	}
	/// <summary>
	/// Stay also runs the check, so a projectile resting on a surface is tested again on each
	/// physics step.
	/// </summary>
	private void OnCollisionStay(Collision collision)
	{
		CheckContact (collision);
	}

	protected override void OnEnable ()
	{
		base.OnEnable ();

		if (m_Rigidbody == null) return;

		// Keeps pitch and yaw but clears roll. The timeout path copies this rotation to the mine.
		transform.rotation = Quaternion.Euler (transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, 0.0f);
		if (RigidbodyForce != 0.0f)
			m_Rigidbody.AddForce (transform.forward * RigidbodyForce, ForceMode.Impulse);
		// Each Euler angle of a random rotation lies between 0 and 360, and each is scaled by
		// RigidbodySpin.
		if (RigidbodySpin != 0.0f)
			m_Rigidbody.AddTorque (UnityEngine.Random.rotation.eulerAngles * RigidbodySpin);

		armed = false;
		startTime = Time.time;
	}

	public void SetSource(Transform source)
	{
		m_Source = transform;
		m_OriginalSource = source;
	}

	/// <summary>
	/// Returns the radius of the child sphere collider, or 1 when there is none.
	/// </summary>
	public override float GetSize()
	{
		if(sphereCollider != null)
		{
			return sphereCollider.radius;
		}
		return 1f;
	}

	/// <summary>
	/// The projectile reports no damage of its own, and the multiplier below is ignored.
	/// </summary>
	public override float GetDamage()
	{
		return 0f;
	}

	public override void SetDamageMultiplier (float damageMultiplier)
	{
	}
}
