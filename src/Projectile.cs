/*
 * Moves a spherical projectile each frame by sphere-casting along its velocity, applying optional
 * homing, gravity and drag, and passes any hit to OnHit. OnHit damages what it hits through its
 * damage handler, or sends the projectile along the main camera's forward when that handler asks
 * to reflect it. With no damage handler, it bounces off the surface while bounces remain, and
 * otherwise expires. Expire cancels the lifetime timer, can spawn an object that is told the
 * original source, and destroys the projectile. OnEnable rebuilds velocity from the current
 * rotation and starts the lifetime timer, so orientation and speed must be set before enabling.
 * SetSource supplies the shooter, which picks the collision mask and is credited in damage.
 */
using UnityEngine;

public class Projectile : BaseProjectile
{
	public float damage = 1.0f;
	public float DamageMultiplier = 1.0f;
	public vp_DamageInfo.DamageType type = vp_DamageInfo.DamageType.Bullet;
	public LayerMask ignoreLayers;
	/// <summary>
	/// Maximum number of reflections off surfaces that have no damage handler; at 0 the first such
	/// hit expires the projectile.
	/// </summary>
	public int bounce = 0;
	protected int bounceCount = 0;
	public GameObject spawnOnDestroy = null;
	public bool spawnUpright = false;
	public float LifeTime = 3f;
	public float speed = 100f;
	/// <summary>
	/// Added to velocity.y per second of flight, so a negative value makes the path curve downward.
	/// </summary>
	public float gravityAcceleration = 0f;
	/// <summary>
	/// Fraction of velocity removed per second, applied per frame as drag*dt*velocity; for example
	/// drag 0.5 at 60 fps removes about 0.83% each frame.
	/// </summary>
	public float drag = 0f;
	/// <summary>
	/// Radius of every sphere cast, both for movement and for the homing line-of-sight check, and
	/// the value GetSize reports.
	/// </summary>
	public float radius = 0.1f;
	public float knockbackForce = 0f;
	protected Vector3 velocity;
	
	private GameObject m_targetObject = null;
	private CharacterController m_targetCharacterController = null;
	private CapsuleCollider m_targetCapsuleCollider = null;
	/// <summary>
	/// Setting a target caches its CharacterController, or its CapsuleCollider only when there is
	/// no controller, so homing aims at the collider's center rather than the object's pivot; null
	/// clears both caches.
	/// </summary>
	public GameObject targetObject
	{
		get
		{
			return m_targetObject;
		}
		set
		{
			m_targetObject = value;
			m_targetCharacterController = null;
			m_targetCapsuleCollider = null;
			if(m_targetObject != null)
			{
				m_targetCharacterController = m_targetObject.GetComponent<CharacterController>();
				if(m_targetCharacterController == null)
				{
					m_targetCapsuleCollider = m_targetObject.GetComponent<CapsuleCollider>();
				}
			}
		}
	}

	/// <summary>
	/// Maximum turn toward the target per second; at 0 the heading never changes, because
	/// RotateTowards with a zero step returns the current rotation.
	/// </summary>
	public float homingDegreesPerSecond = 0.0f;
	
	protected Transform m_Source;										// this projectile itself (set in code)
	protected Transform m_OriginalSource;								// entity (e.g. the player) that prompted the projectile (set in code)

	/// <summary>
	/// Created once in Awake and reused on every enable; Expire cancels it.
	/// </summary>
	vp_Timer.Handle vp_LifetimeTimer;									// lifetime of the projectile

	public string hitFeedbackAudioEvent = "Play_Player_Hit_Feedback";

	public vp_ImpactEvent ImpactEvent;
	public uint impactParameter = 0;
	public string loopingAudioEvent;
	
	protected WiseAudioPropagator wiseAudio;
	
	protected override void Awake() {
		base.Awake();
		wiseAudio = GetComponent<WiseAudioPropagator>();
		vp_LifetimeTimer = new vp_Timer.Handle();
	}

	protected override void Start()
	{

		base.Start();

	}
	
	/// <summary>
	/// The timer is cancelled first, so that an expiry caused by a hit does not leave the timer to
	/// call Expire a second time.
	/// </summary>
	protected void Expire() {
		// Cancel the lifetime timer
		vp_LifetimeTimer.Cancel();
		
		if(spawnOnDestroy != null) {
			Quaternion spawnedRotation;
			// Upright spawns ignore the projectile's heading and use world orientation.
			if(spawnUpright) {
				spawnedRotation = Quaternion.identity;
			} else {
				spawnedRotation = Transform.rotation;
			}
			
			GameObject spawned = (GameObject)vp_Utility.Instantiate(spawnOnDestroy, Transform.position, spawnedRotation);
			if(m_OriginalSource != null && spawned != null) {
				// Passes the shooter on to the spawned object, and does not require that it handle
				// the message.
				vp_TargetEvent<Transform>.Send(spawned.transform, "SetSource", m_OriginalSource, vp_TargetEventOptions.DontRequireReceiver);
			}
		}
		
		// destroy this projectile
		vp_Utility.Destroy(gameObject);
	}
	
	protected override void OnEnable() {
		base.OnEnable();
		
		// Bounce count and target are reset because the same object can be enabled again.
		UpdateVelocityFromRotation();
		bounceCount = 0;
		
		targetObject = null;
		
		if(wiseAudio != null && loopingAudioEvent != string.Empty) {
			wiseAudio.Play(loopingAudioEvent, null, true, false, 1f, null, false, false);
		}
			           
		// Expire runs after LifeTime seconds unless a hit expires the projectile earlier.
		vp_Timer.In(LifeTime, new vp_Timer.Callback(Expire), vp_LifetimeTimer);
	}
	
	public void UpdateVelocityFromRotation() {
		velocity = transform.forward * speed;
	}
	
	public bool isPlayerSourced() {
		// True only when a shooter has been set and it is on the LocalPlayer layer.
		return m_OriginalSource != null && m_OriginalSource.gameObject.layer == FL_Layer.LocalPlayer; // redundancy check
	}
	
	/// <summary>
	/// Walks up through parents until it finds an object on the Entity layer; reaching past the
	/// root gives null and returns false.
	/// </summary>
	protected bool isNPCCollider(Transform transform) {
		if (transform == null) {
			return false;
		}

		if (transform.gameObject.layer == FL_Layer.Entity) {
			return true;
		}
		
		return isNPCCollider(transform.parent);
	}
	
	protected virtual void OnHit(RaycastHit hitInfo, Vector3 ray) {
		bool shouldCancelExpire = false;
		// Hit feedback sound plays only for player shots that land anywhere in an NPC's hierarchy.
		if(isPlayerSourced() && isNPCCollider(hitInfo.transform)) {
			AkSoundEngine.PostEvent(hitFeedbackAudioEvent, gameObject);
		}

		vp_DamageHandler damageHandler = null;
		damageHandler = vp_DamageHandler.GetDamageHandlerOfCollider(hitInfo.collider);
		if(damageHandler != null) {
			FL_DamageHandler fl_DamageHandler = (damageHandler as FL_DamageHandler);
			if (fl_DamageHandler != null)
			{
				if (fl_DamageHandler.reflectProjectile())
				{
					// A reflected shot keeps its speed but takes the camera's forward as its new
					// direction and does no damage. Skipping Expire still leaves the lifetime
					// timer running.
					velocity = PlayerPersistence.instance.getMainCamera().transform.forward * velocity.magnitude;
					transform.rotation = Quaternion.LookRotation(velocity);
					shouldCancelExpire = true;
				}
				else
				{
					fl_DamageHandler.Damage(new FL_DamageInfo(GetDamage(), m_Source, m_OriginalSource, this.type, hitInfo: hitInfo, isPlayerSource: isPlayerSourced()));
				}
			}
			else
			{
				damageHandler.Damage(new vp_DamageInfo(GetDamage(), m_Source, m_OriginalSource, this.type));
			}
		}
		else if(bounce > 0 && bounceCount < bounce) {
			// Mirror reflection v - 2(v·n)n; for example v=(0,-10,0) against n=(0,1,0) gives dot
			// -10 and a new velocity of (0,10,0).
			velocity = velocity - (2f*Vector3.Dot(velocity, hitInfo.normal) * hitInfo.normal);
			transform.rotation = Quaternion.LookRotation(velocity);

			++bounceCount;
			shouldCancelExpire = true;
		}
		
		
		// The impact effect spawns on every hit, including reflections and bounces.
		if(wiseAudio != null) {
			FL_SurfaceManager.SpawnEffect(hitInfo, ImpactEvent, null, wiseAudio, true, impactParameter);
		} else {
			FL_SurfaceManager.SpawnEffect(hitInfo, ImpactEvent, gameObject, true, impactParameter);
		}
		// ray is this frame's travel offset and is used only for its direction; a hit at distance
		// zero gives a zero vector after normalizing, so no force is applied.
		if(knockbackForce != 0) {
			Rigidbody body = hitInfo.collider.attachedRigidbody;
			if(body != null && !body.isKinematic) {
				body.AddForceAtPosition(ray.normalized * knockbackForce, hitInfo.point);
			} else {
				FL_FPController fpController=hitInfo.collider.gameObject.GetComponentInParent<FL_FPController>();
				if(fpController) {
					Character fpCharacter = fpController.gameObject.GetComponent<Character>();
					if (!fpCharacter.hasTrait(CharacterTrait.Tag.STICKY_FEET))
					{
						// The player controller receives the force scaled by 0.001 and is skipped
						// entirely when its character has the STICKY_FEET trait.
						fpController.AddForce(ray.normalized * knockbackForce * 0.001f);
					}
				}
			}
		}
		
		if(!shouldCancelExpire) {
			Expire();
		}
	}
	
	protected virtual void Update() {
		// update position
		if (velocity.magnitude > 0)
		{
			int collisionMask;
			// Player shots use the player mask and all other shots the NPC mask; ignoreLayers is
			// removed from either one.
			if (m_OriginalSource != null  && m_OriginalSource.gameObject.layer == FL_Layer.LocalPlayer)
				collisionMask = FL_Layer.Mask.PlayerBulletBlockers & ~ignoreLayers.value;
			else
				collisionMask = FL_Layer.Mask.NPCBulletBlockers & ~ignoreLayers.value;

			if (targetObject != null)
			{
				Vector3 towardsTarget;
				if(m_targetCharacterController != null)
					towardsTarget = targetObject.transform.position + m_targetCharacterController.center - transform.position;
				else if (m_targetCapsuleCollider != null)
					towardsTarget = targetObject.transform.position + m_targetCapsuleCollider.center - transform.position;
				else
					towardsTarget = targetObject.transform.position - transform.position;
				RaycastHit hitInfo;
				// Homing steers only when no solid object lies between the projectile and the
				// target's aim point.
				if (!Physics.SphereCast(transform.position, radius, towardsTarget, out hitInfo, towardsTarget.magnitude, FL_Layer.Mask.SolidObjects))
				{
					Quaternion targetRotation = Quaternion.LookRotation(towardsTarget, Vector3.up);
					// Turns at most homingDegreesPerSecond*dt, for example 90 deg/s at 0.02 s
					// gives 1.8 degrees. UpdateVelocityFromRotation then resets velocity to
					// forward*speed, discarding any gravity and drag built up so far.
					transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, homingDegreesPerSecond * Time.deltaTime);
					UpdateVelocityFromRotation();
				}
			}

			RaycastHit raycastHitInfo;
			// The sweep covers exactly this frame's travel, so fast projectiles cannot pass
			// through thin colliders between frames.
			if (!Physics.SphereCast(transform.position, radius, velocity, out raycastHitInfo, velocity.magnitude * Time.deltaTime, collisionMask))
			{
				// Position moves with the old velocity; gravity and drag change only the next
				// frame's movement.
				transform.position += velocity * Time.deltaTime;
				if (gravityAcceleration != 0)
				{
					velocity += new Vector3(0, gravityAcceleration * Time.deltaTime, 0);
				}
				if (drag != 0)
				{
					velocity -= drag * Time.deltaTime * velocity;
				}
				if(wiseAudio != null && loopingAudioEvent != string.Empty) {
					// Maps the cosine between the heading and the direction to the player from
					// [-1,1] to [0,100]: 100 flying straight at the player, 50 perpendicular, 0
					// flying away.
					float x = Mathf.Max(Mathf.Min(Vector3.Dot(velocity.normalized, (PlayerPersistence.instance.transform.position - transform.position).normalized), 1), -1) * 50 + 50;
					wiseAudio.SetRTPC("Velocity_to_player", x);
				}
			}
			else
			{
				// Moves along the heading only as far as the contact distance, and that offset
				// becomes the knockback direction.
				Vector3 positionOffset = velocity.normalized * raycastHitInfo.distance; // Due to how the sphere cast works. Orig position might be inside the object.
				transform.position += positionOffset;
				OnHit(raycastHitInfo, positionOffset);
			}
		}
	}

	/// <summary>
	/// Sets the projectile's source transforms: -1- the projectile itself
	/// -2- the entity that prompted the projectile to fire
	/// </summary>
	public void SetSource(Transform source)
	{
		m_Source = transform;
		m_OriginalSource = source;
	}
	
	public override float GetSize() {
		return radius;
	}
	
	public override float GetDamage() {
		// For example damage 10 with multiplier 1.5 returns 15.
		return damage*this.DamageMultiplier;
	}
	
	public override void SetDamageMultiplier(float damageMultiplier) {
		DamageMultiplier = damageMultiplier;
	}
}
