/*
 * Turns a weapon's fire input into a timed, ammo-fed shield. A successful fire attempt plays
 * effects and schedules activation startupTime seconds later; Update then raises the shield and
 * takes one ammo unit every ammoConsumeTime seconds while the attack input stays active.
 * activateTime holds the pending activation moment, and together with the shield mesh's active
 * state it tells OnAttempt_Fire and Update whether the shield is pending or up. Releasing the
 * attack, running out of ammo or disabling the component drops the shield.
 */
using UnityEngine;

public class FL_FPWeaponShield : vp_FPWeaponShooter
{
    public string fireAudioEvent;
    public string stopFireAudioEvent;
    public string dryFireAudioEvent;
    public string reloadAudioEvent;
    public GameObject shieldMeshObject;
    public GameObject shieldColliderObject;

    public float startupTime = 0.2f;
    public float ammoConsumeTime = 1.0f;
    public float vibration = 0.5f;

    float nextAmmoConsumeTime;
    /// <summary>
    /// Time at which a pending activation happens; any negative value means no activation is
    /// pending.
    /// </summary>
    float activateTime;

    WiseAudioPropagator wiseAudio;

    protected override void Awake()
    {
        base.Awake();

        // When several parent propagators use the weapons bus prefix, the loop keeps the last one
        // found.
        WiseAudioPropagator[] propagators = GetComponentsInParent<WiseAudioPropagator>();
        foreach (WiseAudioPropagator p in propagators)
        {
            if (p.environmentBusPrefix == "Weapons_")
            { wiseAudio = p; }
        }
    }

    protected override void OnEnable()
    {
        // Clears any pending activation and hides the shield before the base class enables the
        // weapon.
        activateTime = -1.0f;
        shieldMeshObject.SetActive(false);
        shieldColliderObject.SetActive(false);

        base.OnEnable();
    }

    protected override void OnDisable()
    {
        DeactivateShield();

        base.OnDisable();
    }

    SpriteSetAnimator m_spriteAnimator;
    public SpriteSetAnimator SpriteAnimator
    {
        get
        {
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

    void ActivateShield()
    {
        bool ammoTaken = Player.DepleteAmmo.Try();
        if (ammoTaken && reloadAudioEvent != string.Empty)
        { wiseAudio.Play(reloadAudioEvent); }
        // With no ammo left to take for this period, the shield drops instead of staying up.
        if (!ammoTaken)
        {
            if (SpriteAnimator as WeaponSpriteSetAnimator != null)
            {
                (SpriteAnimator as WeaponSpriteSetAnimator).SwitchToEmpty();
            }
            DeactivateShield();
            return;
        }

        // Each successful ammo take buys one period, and Update calls back here when it ends: with
        // startupTime 0.2 and ammoConsumeTime 1.0, fire at t=5 takes ammo at 5.2, 6.2, 7.2 and so
        // on.
        nextAmmoConsumeTime = Time.time + ammoConsumeTime;

        shieldMeshObject.SetActive(true);
        shieldColliderObject.SetActive(true);

        Mission.instance.onActivateShield();

        PlayerPersistence.instance.rumble.onShieldStart(vibration);

        // Clearing the pending time means later calls come only from the ammo period check in
        // Update.
        activateTime = -1.0f;
    }

    void DeactivateShield()
    {
        if (stopFireAudioEvent != string.Empty)
        { wiseAudio.Play(stopFireAudioEvent); }

        shieldMeshObject.SetActive(false);
        shieldColliderObject.SetActive(false);

        activateTime = -1.0f;

        if (SpriteAnimator != null)
        { SpriteAnimator.Stop(); }

        PlayerPersistence.instance.rumble.onShieldStop();
    }

    protected override void Fire()
    {
        if (SpriteAnimator != null && SpriteAnimator.HasAnimation("fire"))
        { SpriteAnimator.Play("fire"); }

        if (fireAudioEvent != string.Empty)
        { wiseAudio.Play(fireAudioEvent, "weaponfire", false, true); }

        // Fire only schedules activation; the shield appears once Update sees this time pass.
        activateTime = Time.time + startupTime;
    }

    protected override bool OnAttempt_Fire()
    {
        if (Time.time < m_NextAllowedFireTime)
        { return false; }

        // If we're shooting, just return.
        if (shieldMeshObject.activeSelf || activateTime >= 0.0f)
        { return false; }
        if (Player.CurrentWeaponAmmoCount.Get() < 1)
        {
            DryFire();
            return false;
        }
        Fire();
        return true;
    }

    public override void DryFire()
    {
        if (dryFireAudioEvent != string.Empty)
        { wiseAudio.Play(dryFireAudioEvent); }

        base.DryFire();
    }

    protected virtual void Update()
    {
        // Releasing the attack input cancels both a pending activation and a raised shield.
        if (!Player.Attack.Active)
        {
            if (shieldMeshObject.activeSelf || activateTime >= 0.0f)
            {
                DeactivateShield();
            }
            return;
        }

        if ((shieldMeshObject.activeSelf && Time.time >= nextAmmoConsumeTime) ||
            (activateTime >= 0.0f && Time.time >= activateTime))
        {
            ActivateShield();
        }
    }
}
