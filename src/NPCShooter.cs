/*
 * A shooter for NPCs. It aims at the NPCController's current aim target and spawns each volley
 * with seeded spread or a deliberate miss. Awake installs NPCFireRotation as the rotation source.
 * SpawnProjectiles reads the fire position, rotation and seed once per volley, and then for each
 * projectile it instantiates it, raises onSpawn, sets its source and scale, applies a miss or
 * spread, and sets or clears its homing target. Fire adds a fire sound, played through a parent
 * audio propagator when there is one and posted directly otherwise.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class NPCShooter : vp_Shooter
{
    private NPCController controller;
	private WiseAudioPropagator audioPropagator;
	public float spreadDistanceMultiplier = 0;
	public float missDistance = 0;
	public string fireAudioEvent;

	public bool launchAtAngle = false;
	public float launchAngle = 0f;

    protected override void Awake()
    {
        GetFireRotation = NPCFireRotation;
        base.Awake();
        controller = GetComponentInParent<NPCController>();
		audioPropagator = GetComponentInParent<WiseAudioPropagator> ();
    }

    /// <summary>
    /// With launchAtAngle set, only the yaw toward the target is kept and the pitch is fixed to
    /// launchAngle; a negative value such as -30 tilts the shot upward. With no target, the spawn
    /// point's rotation is used.
    /// </summary>
    public Quaternion NPCFireRotation()
    {
        if (controller != null)
        {
            if (controller.currentTargetAimTarget != null && controller.currentTargetAimTarget != null)
            {
				if(launchAtAngle)
				{
					return Quaternion.Euler(launchAngle, Quaternion.LookRotation(controller.currentTargetAimTarget.Value - GetFirePosition()).eulerAngles.y, 0f);
				}
                return Quaternion.LookRotation(controller.currentTargetAimTarget.Value - GetFirePosition());
            }
        }
		if(launchAtAngle)
		{
			return Quaternion.Euler (launchAngle, m_ProjectileSpawnPoint.transform.rotation.eulerAngles.y, 0f);
		}
		return m_ProjectileSpawnPoint.transform.rotation;
    }

    protected override void SpawnProjectiles()
    {
        if (ProjectilePrefab == null)
            return;

        // The network callback runs before any projectile is spawned.
        if (m_SendFireEventToNetworkFunc != null)
            m_SendFireEventToNetworkFunc();

        m_CurrentFirePosition = GetFirePosition();
        m_CurrentFireRotation = GetFireRotation();
        m_CurrentFireSeed = GetFireSeed();

        for (var i = 0; i < ProjectileCount; ++i)
        {
            GameObject projectileGo = null;

            projectileGo = (GameObject)vp_Utility.Instantiate(ProjectilePrefab, m_CurrentFirePosition, m_CurrentFireRotation);

            if( projectileGo != null )
            {
                ExecuteEvents.Execute<FL_Events.ISpawnHandler>(
                    projectileGo,
                    new SpawnEventData( EventSystem.current, gameObject ),
                    FL_Events.onSpawn );
            }

            projectileGo.SendMessage("SetSource", ProjectileSourceIsRoot ? Root : Transform, SendMessageOptions.DontRequireReceiver);

			projectileGo.transform.localScale = new Vector3(projectileGo.transform.localScale.x * ProjectileScale,
			                                                projectileGo.transform.localScale.y * ProjectileScale,
			                                                projectileGo.transform.localScale.z * ProjectileScale);

			Projectile analyticsProjectile = projectileGo.GetComponent<Projectile> ();

            // Each projectile gets its own seed that can be reproduced; seed 7 gives 7, 14 and 21
            // for three projectiles.
            var seedForThisBullet = m_CurrentFireSeed * (i + 1);

			// A forced miss needs a Projectile, an aim target and a missDistance of zero or more.
			// Otherwise spread is used when there is some.
			if(analyticsProjectile != null && controller.missNextShot)
			{
				if(controller.currentTargetAimTarget != null && missDistance >= 0)
				{
					SetMiss (projectileGo.transform, analyticsProjectile);
				}
				else if (ProjectileSpread > 0.0f)
				{
					SetSpreadNPC(seedForThisBullet, projectileGo.transform, analyticsProjectile);
				}
			}
			else
			{
				if (ProjectileSpread > 0.0f)
				{
					SetSpreadNPC(seedForThisBullet, projectileGo.transform, analyticsProjectile);
				}
			}

			if(analyticsProjectile != null)
		    {
    			// Homing is set up only for projectiles that turn and when there is a current
    			// target; in every other case the target is cleared.
    			if(analyticsProjectile.homingDegreesPerSecond > 0 && controller != null && controller.currentTarget != null)
    			{
    			    analyticsProjectile.targetObject = controller.currentTarget.targetObject;
    			}
    			else
    			{
    			    analyticsProjectile.targetObject = null;
    			}
		    }
        }
    }

    /// <summary>
    /// This reseeds Unity's global random state. A random roll picks the direction, and an angle in
    /// plus or minus ProjectileSpread both moves the projectile and turns it. Example: an angle of
    /// 9 with a multiplier of 2 moves it 9/180*2 = 0.1 units along its rotated up axis, and then it
    /// turns 9 degrees about its local Y axis.
    /// </summary>
    public void SetSpreadNPC(int seed, Transform target, Projectile proj)
    {
        UnityEngine.Random.InitState(seed);
        target.Rotate(0.0f, 0.0f, UnityEngine.Random.Range(0, 360));
        var randomSpreadAngle = UnityEngine.Random.Range(-ProjectileSpread, ProjectileSpread);
        target.transform.position += (randomSpreadAngle / 180.0f * target.up * this.spreadDistanceMultiplier);
        target.Rotate(0.0f, randomSpreadAngle, 0.0f);

        if (proj != null)
        {
            proj.UpdateVelocityFromRotation();
        }
    }

	/// <summary>
	/// The random roll makes the side of the miss vary, and the yaw is sized so the shot passes
	/// about missDistance away from the target. Example: a missDistance of 1 at a distance of 10
	/// gives atan2(1, 10), about 5.7 degrees.
	/// </summary>
	public void SetMiss(Transform target, Projectile proj)
	{
		target.Rotate(0.0f, 0.0f, UnityEngine.Random.Range(0, 360));

		float dist = (controller.currentTargetAimTarget.Value - proj.transform.position).magnitude;

		float deltaEuler = Mathf.Rad2Deg * Mathf.Atan2 (missDistance, dist);

		target.Rotate(0.0f, deltaEuler, 0.0f);

		if (proj != null)
		{
			proj.UpdateVelocityFromRotation();
		}
    }

 	protected override void Fire()
	{
		base.Fire ();
		// Plays on the propagator with the "weaponfire" tag; without one, the event goes directly
		// to this object.
		if (this.fireAudioEvent != string.Empty)
		{
			if (this.audioPropagator != null)
			{
				this.audioPropagator.Play (fireAudioEvent, "weaponfire", false, true);
			}
			else
			{
				AkSoundEngine.PostEvent (fireAudioEvent, gameObject);
			}
		}
	}
};
