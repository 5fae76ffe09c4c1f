/*
 * Extends the base projectile shooter with optional charge-before-fire, spread that grows with
 * each shot and springs back over time, character-driven spread scaling, and extra control over
 * how projectiles are spawned. ApplyCharacter sets adjustedProjectileSpread, the floor that Update
 * pulls ProjectileSpread back toward after Fire pushes it up. With requiresCharging,
 * OnAttempt_Charge and Charge record startChargeTime, and OnAttempt_Fire fires only once
 * chargeTime has elapsed. Firing with no ammo and no clips can hand out scrounged ammo under the
 * deep pockets trait, then starts a reload.
 */
using UnityEngine;
using System;

public class FL_FPWeaponShooter : vp_FPWeaponShooter
{
    public float chargeTime = 1f; //seconds
    public bool requiresCharging = false;
    /// <summary>
    /// Moment charging began; -1 means not charging, which is what isCharging tests.
    /// </summary>
    protected float startChargeTime = -1.0f;

    public float damageMultiplier = 1f;
    public float addXRotation = 0f;
    public bool zeroProjectileXRotation = false;
    public bool zeroProjectileZRotation = false;
    public Vector3 torque = Vector3.zero;
    public float inheritVelocity = 0.0f;
    public Vector3 projectileOffset = new Vector3(0.0f, 0.0f, 0.0f);
    public bool applySpreadOnInstantiate = false;

    public string fireAudioEvent;
    public string dryFireAudioEvent;
    public string chargeAudioEvent;
    public string unchargedFireAudioEvent;
    public string startFireAudioEvent;
    public string stopFireAudioEvent;
    public string fireAudioTag = "weaponfire";
    public bool propagateFireSoundToAI = true;
    protected WiseAudioPropagator wiseAudio;
    protected WiseAudioPropagator.AudioInstance chargingAudioInstance;

    /// <summary>
    /// A negative return time makes spread recovery use ProjectileFiringRate as its time scale
    /// instead.
    /// </summary>
    public float projectileSpreadReturnTime = -1.0f;
    public float projectileSpreadForce = 5.0f;
    public float projectileSpreadStiffness = 0.01f;
    float baseProjectileSpread;
    /// <summary>
    /// baseProjectileSpread is the configured spread captured in Awake; adjustedProjectileSpread is
    /// that value after character effects and is the resting spread Update returns to.
    /// </summary>
    float adjustedProjectileSpread;

    private Nausea nausea;

    public float fireVibration = 0.25f;
    public float fireVibrationDuration = 0.1f;
    public float chargeVibration = 1.0f;

    public bool isCharging { get { return startChargeTime >= 0.0f; } }
    /// <summary>
    /// Charged means charging began at least chargeTime seconds ago, the same test OnAttempt_Fire
    /// uses to allow a charged shot.
    /// </summary>
    public bool isCharged { get { return isCharging && Time.time >= (startChargeTime + chargeTime); } }

    protected override void Awake()
    {
        base.Awake();

        WiseAudioPropagator[] propagators = GetComponentsInParent<WiseAudioPropagator>();
        foreach (WiseAudioPropagator p in propagators)
        {
            if (p.environmentBusPrefix == "Weapons_")
            { wiseAudio = p; }
        }

        baseProjectileSpread = ProjectileSpread;
        adjustedProjectileSpread = ProjectileSpread;

        nausea = GetComponentInParent<Nausea>();
    }

    public virtual void ApplyCharacter()
    {
        // nausea effect
        if (nausea.effectMultiplier > 0.0f)
        {
            float nauseaSpreadMultiplier = baseProjectileSpread * ((Player as FL_FPPlayerEventHandler).SpreadMultiplier.Get());
            float nauseaEffect = nausea.effectMultiplier;
            // With nausea active the spread blends linearly from the player-scaled spread toward
            // nausea.spreadMultiplier, used as a spread value itself: base 2 and player multiplier
            // 1.5 give 3, and with nausea.spreadMultiplier 10 and effect 0.5 the result is 3 + (10
            // - 3) * 0.5 = 6.5.
            adjustedProjectileSpread = nauseaSpreadMultiplier + (nausea.spreadMultiplier - nauseaSpreadMultiplier) * nauseaEffect;
        }
        else
        { adjustedProjectileSpread = baseProjectileSpread * ((Player as FL_FPPlayerEventHandler).SpreadMultiplier.Get()); }

        // Writing ProjectileSpread here also discards any spread built up by recent shots.
        ProjectileSpread = adjustedProjectileSpread;
    }

    SpriteSetAnimator m_spriteAnimator;
    public SpriteSetAnimator SpriteAnimator
    {
        get
        {
            // The animator is looked up lazily and cached only once found, so calls before the
            // weapon model exists return null and retry later.
            if (m_spriteAnimator == null)
            {
                if (FPWeapon == null)
                { return null; }
                if (FPWeapon.WeaponModel == null)
                { return null; }
                m_spriteAnimator = FPWeapon.WeaponModel.GetComponentInChildren<SpriteSetAnimator>();
            }
            return m_spriteAnimator;
        }
    }

    protected override void Fire()
    {
        if (SpriteAnimator != null && SpriteAnimator.HasAnimation("fire"))
        { SpriteAnimator.Play("fire"); }

        // When the current weapon reports no ammo, the empty sprite set is shown and a reload is
        // requested after the scrounge check below.
        if (Player.CurrentWeaponAmmoCount.Get() < 1)
        {
            if (m_Player.CurrentWeaponClipCount.Get() < 1)
            {
                // The trait only matters once the reserve clips are also empty; Random.value >=
                // 0.8 gives roughly a one-in-five chance of receiving ammo, and every other roll
                // logs a no-ammo message with the negative trait sound.
                CharacterTrait noAmmoAllowance = ((Player as FL_FPPlayerEventHandler).GetTrait.Send(CharacterTrait.Tag.DEEP_POCKETS));
                if (noAmmoAllowance != null)
                {
                    // 80% chance to *not* have scrounged any ammo
                    if (UnityEngine.Random.value >= 0.8f)
                    {
                        FL_UnitBankType type = (Player as FL_FPPlayerEventHandler).CurrentWeaponUnitBankType.Get();
                        // A negative scroungeAmount means the unit bank's full capacity is given.
                        int count = type.scroungeAmount >= 0 ? type.scroungeAmount : type.Capacity;
                        if (vp_TargetEventReturn<vp_UnitType, int, bool>.SendUpwards(this, "TryGiveUnits", type.Unit, count, vp_TargetEventOptions.DontRequireReceiver))
                        {
                            string ammoName = count < 2 ? (type.Unit as FL_UnitType).singularName : count.ToString() + " " + (type.Unit as FL_UnitType).pluralName;
                            // Counts below two use the singular name; larger counts read as the
                            // count then the plural name, or as the plural name followed by x and
                            // the count when LocTools.JKorR() is true.
                            if (LocTools.JKorR())
                            { ammoName = (count < 2 ? (type.Unit as FL_UnitType).singularName : (type.Unit as FL_UnitType).pluralName + " x" + count.ToString()); }
                            (Player as FL_FPPlayerEventHandler).LogMessage.Send(new FL_NewHUD.LogInfo(I2.Loc.ScriptLocalization.Get("Log/DeepPockets"), ammoName, (type.Unit as FL_UnitType).logIcon, 0.0f, (type.Unit as FL_UnitType).notifySound));

                            FUI.getInstance().onCharacterTrait(noAmmoAllowance, true);
                        }
                    }
                    else
                    {
                        (Player as FL_FPPlayerEventHandler).LogMessage.Send(new FL_NewHUD.LogInfo(I2.Loc.ScriptLocalization.Get("Log/DeepPockets"), I2.Loc.ScriptLocalization.Get("Item/NoAmmo")));
                        AkSoundEngine.PostEvent(FUI.getInstance().negativeTraitAudio, gameObject);
                    }
                }
            }

            if (SpriteAnimator as WeaponSpriteSetAnimator != null)
            {
                (SpriteAnimator as WeaponSpriteSetAnimator).SwitchToEmpty();
            }

            Player.Reload.TryStart(true);
        }

        PlayerPersistence.instance.rumble.onWeaponFire(fireVibration, fireVibrationDuration);

        base.Fire();

        // Each shot adds projectileSpreadForce divided by a term that grows with spread already
        // gained, so kicks shrink as spread builds: base 2, force 5 and stiffness 0.01 take spread
        // from 2 to 7, then by 5 / 1.05 ≈ 4.76 to about 11.76.
        ProjectileSpread += projectileSpreadForce / (1.0f + (ProjectileSpread - baseProjectileSpread) * projectileSpreadStiffness);
    }

    protected override void PlayFireSound()
    {
        if (fireAudioEvent != string.Empty)
        { wiseAudio.Play(fireAudioEvent, fireAudioTag, false, propagateFireSoundToAI); }
    }

    protected virtual GameObject SpawnProjectile()
    {
        // A random roll about the forward axis picks the deflection direction, a random yaw within
        // plus or minus ProjectileSpread sets its size, and the inverse roll removes the twist so
        // the projectile keeps no net roll.
        if (applySpreadOnInstantiate)
        {
            Quaternion zerorot = new Quaternion();
            zerorot.eulerAngles = new Vector3(0.0f, 0.0f, UnityEngine.Random.Range(0, 360));

            Quaternion xrot = new Quaternion();
            xrot.eulerAngles = new Vector3(0.0f, UnityEngine.Random.Range(-ProjectileSpread, ProjectileSpread), 0.0f);

            return (GameObject)vp_Utility.Instantiate(ProjectilePrefab, m_CurrentFirePosition, m_CurrentFireRotation * zerorot * xrot * Quaternion.Inverse(zerorot));
        }
        return (GameObject)vp_Utility.Instantiate(ProjectilePrefab, m_CurrentFirePosition, m_CurrentFireRotation);
    }

    protected override void SpawnProjectiles()
    {
        if (ProjectilePrefab == null)
            return;

        if (m_SendFireEventToNetworkFunc != null)
            m_SendFireEventToNetworkFunc();

        m_CurrentFirePosition = GetFirePosition();
        m_CurrentFireRotation = GetFireRotation();
        m_CurrentFireSeed = GetFireSeed();

        // The extra pitch is multiplied on the right, so it turns about the fire rotation's own X
        // axis.
        if (addXRotation != 0.0f)
        { m_CurrentFireRotation *= Quaternion.Euler(new Vector3(addXRotation, 0.0f, 0.0f)); }

        if (zeroProjectileXRotation || zeroProjectileZRotation)
        {
            Vector3 euler = m_CurrentFireRotation.eulerAngles;

            if (zeroProjectileXRotation)
            { euler.x = 0.0f; }
            if (zeroProjectileZRotation)
            { euler.z = 0.0f; }

            m_CurrentFireRotation = Quaternion.Euler(euler);
        }

        CharacterController parentController = GetComponentInParent<CharacterController>();

        // Each projectile gets seed * (i + 1) for SetSpread, so projectiles of one shot spread
        // differently yet repeatably from the shared fire seed.
        for (int i = 0; i < ProjectileCount; ++i)
        {
            GameObject projectileObject = SpawnProjectile();

            // A failed spawn ends the whole volley, skipping the remaining projectiles.
            if (projectileObject == null)
            {
                return;
            }

            // send source to the projectile
            projectileObject.SendMessage("SetSource", (ProjectileSourceIsRoot ? Root : Transform), SendMessageOptions.DontRequireReceiver);
            projectileObject.SendMessage("SetWeaponSource", this, SendMessageOptions.DontRequireReceiver);
            // adjust scale of the projectile
            projectileObject.transform.localScale = new Vector3(ProjectileScale, ProjectileScale, ProjectileScale);

            // apply projectile spread
            if (ProjectileSpread > 0.0f)
            { SetSpread(m_CurrentFireSeed * (i + 1), projectileObject.transform); }

            // apply start velocity to the projectile (for rigidbody based projectiles)
            Projectile projectileScript = projectileObject.GetComponent<Projectile>();
            if (projectileScript != null)
            {
                projectileScript.UpdateVelocityFromRotation();
            }

            // Adds a fraction of the shooter's movement velocity, e.g. 0.5 of 6 m/s adds 3 m/s;
            // torque is applied only inside this branch, so it also needs inheritVelocity above
            // zero and a rigidbody.
            if (inheritVelocity > 0.0f && parentController != null)
            {
                Rigidbody rb = projectileObject.GetComponent<Rigidbody>();
                if (rb != null)
                {
                    rb.velocity += inheritVelocity * parentController.velocity;

                    rb.AddTorque(m_CurrentFireRotation * torque);
                }
            }

            BaseProjectile projectile = projectileObject.GetComponent<BaseProjectile>();
            if (projectile != null)
            { projectile.SetDamageMultiplier(damageMultiplier); }
            else
            {
                FL_FXBullet fxProjectile = projectileObject.GetComponent<FL_FXBullet>();
                if (fxProjectile != null)
                {
                    fxProjectile.damageMultiplier = damageMultiplier;
                }
            }
        }
    }

    protected virtual void Charge()
    {
        if (SpriteAnimator != null && SpriteAnimator.HasAnimation("charge"))
        { SpriteAnimator.Play("charge", true); }

        // Only the first call of a charge records the start time, restarts the charge sound and
        // starts the rumble ramp; later calls while charging only replay the animation.
        if (startChargeTime < 0.0f)
        {
            startChargeTime = Time.time;
            if (wiseAudio != null && chargeAudioEvent != null)
            {
                if (chargingAudioInstance != null)
                {
                    chargingAudioInstance.Stop();
                    chargingAudioInstance = null;
                }

                chargingAudioInstance = wiseAudio.Play(chargeAudioEvent, null);
            }

            PlayerPersistence.instance.rumble.onWeaponCharge(0.0f, chargeVibration, chargeTime);
        }
    }

    protected virtual bool OnAttempt_Charge()
    {
        if (Time.time < m_NextAllowedFireTime)
            return false;

        //disable shooting if have outage
        if (Player.CurrentWeaponAmmoCount.Get() < 1)
        {
            DryFire();
            return false;
        }

        Charge();

        return true;
    }

    protected override bool OnAttempt_Fire()
    {
        if (!requiresCharging)
        { return base.OnAttempt_Fire(); }

        // Releasing before the charge completes abandons it: with chargeTime 1 and charging begun
        // at t=10, release at t=10.6 abandons and at t=11 fires. Both branches reset
        // startChargeTime, so each shot needs a new charge.
        if (startChargeTime < 0.0f || (startChargeTime + chargeTime) > Time.time)
        {
            //play firing sound, not charged
            if (SpriteAnimator != null)
            { SpriteAnimator.Stop(); }
            if (chargingAudioInstance != null)
            {
                chargingAudioInstance.Stop();
                chargingAudioInstance = null;
            }
            wiseAudio.Play(unchargedFireAudioEvent);
            startChargeTime = -1;
            PlayerPersistence.instance.rumble.onWeaponAbandonCharge();
            return false;
        }
        else
        {
            startChargeTime = -1;
            // Ammo is taken only for a completed charge; if none can be taken the charge ends in a
            // dry fire.
            if (!Player.DepleteAmmo.Try())
            {
                //dry fire if no ammo, no clips
                DryFire();
                return false;
            }
            Fire();
            return true;
        }
    }

    protected override void ShowMuzzleFlash()
    {
        if (MuzzleFlash == null)
            return;

        if (m_MuzzleFlashSpawnPoint == null)
        {
            Refresh();
        }

        // The flash sits at the muzzle point but faces along the projectile spawn point, which in
        // first person is the camera.
        if (m_MuzzleFlashSpawnPoint != null && ProjectileSpawnPoint != null)
        {
            MuzzleFlash.transform.position = m_MuzzleFlashSpawnPoint.transform.position;
            MuzzleFlash.transform.rotation = ProjectileSpawnPoint.transform.rotation;
        }

        MuzzleFlash.SendMessage("Shoot", SendMessageOptions.DontRequireReceiver);
    }

    protected override void RefreshFirePoint()
    {
        if (Player.IsFirstPerson == null)
            return;

        // First person fires from the camera and draws the flash on the weapon layer; third person
        // uses the default spawn point and layer. Both clear the cached muzzle and shell points so
        // Refresh looks them up again.
        if (Player.IsFirstPerson.Get())
        {
            m_ProjectileSpawnPoint = FPCamera.gameObject;
            if (MuzzleFlash != null)
            {
                MuzzleFlash.layer = FL_Layer.Weapon;
            }
            m_MuzzleFlashSpawnPoint = null;
            m_ShellEjectSpawnPoint = null;

            Refresh();
        }
        else
        {
            m_ProjectileSpawnPoint = m_ProjectileDefaultSpawnpoint;
            if (MuzzleFlash != null)
            {
                MuzzleFlash.layer = FL_Layer.Default;
            }
            m_MuzzleFlashSpawnPoint = null;
            m_ShellEjectSpawnPoint = null;

            Refresh();
        }

        // If the player's current weapon is not this object, or the name query has no handler,
        // projectiles come from the camera whatever the view.
        if (Player.CurrentWeaponName.Get == null || Player.CurrentWeaponName.Get() != this.name)
        {
            m_ProjectileSpawnPoint = FPCamera.gameObject;
        }
    }

    protected override void LateUpdate()
    {
        // projectileOffset is in the spawn point's local frame, so it turns with the camera or
        // muzzle.
        FirePosition = m_ProjectileSpawnPoint.transform.position + (m_ProjectileSpawnPoint.transform.rotation * projectileOffset);
    }

    protected virtual void Update()
    {
        if (ProjectileSpread > adjustedProjectileSpread)
        {
            float springyForce = ProjectileSpread + projectileSpreadForce;
            // Spread falls each frame by deltaTime over the return time times spread plus force,
            // capped at the excess: spread 7, floor 2, force 5, return time 0.5 and deltaTime 0.02
            // remove 0.04 * 12 = 0.48, leaving 6.52.
            ProjectileSpread -= Mathf.Min((Time.deltaTime / (projectileSpreadReturnTime < 0.0f ? ProjectileFiringRate : projectileSpreadReturnTime)) * springyForce, (ProjectileSpread - adjustedProjectileSpread));
        }
        // Keeps spread from resting below the adjusted floor, including after ApplyCharacter
        // raises it.
        ProjectileSpread = Mathf.Max(ProjectileSpread, adjustedProjectileSpread);
    }

    public override void SetSpread(int seed, Transform target)
    {
        // Spread was already applied at instantiation in this mode, so it is not applied twice.
        if (applySpreadOnInstantiate)
            return;

        // Reseeding makes the roll and yaw repeatable for a given seed, and it also sets the
        // shared UnityEngine.Random state seen by later callers.
        UnityEngine.Random.InitState(seed);

        target.Rotate(0f, 0f, UnityEngine.Random.Range(0, 360));
        target.Rotate(0f, UnityEngine.Random.Range(-ProjectileSpread, ProjectileSpread), 0f);
    }

    public override void DryFire()
    {
        if (dryFireAudioEvent != string.Empty)
        { wiseAudio.Play(dryFireAudioEvent); }

        base.DryFire();
    }

    protected virtual void OnStart_Attack()
    {
        if (startFireAudioEvent != string.Empty)
        { wiseAudio.Play(startFireAudioEvent); }
    }

    protected override void OnStop_Attack()
    {
        if (stopFireAudioEvent != string.Empty)
        { wiseAudio.Play(stopFireAudioEvent); }

        base.OnStop_Attack();
    }
}
