// Stand-in for the FPS framework's first-person weapon shooter: answers the player's Fire attempt
// (firing when the firing rate allows and the DepleteAmmo attempt succeeds, dry-firing otherwise);
// its shots come from the first-person camera; the muzzle flash shows at the weapon's
// MuzzleFlashSpawnPoint child when it has one.
using UnityEngine;

public class vp_FPWeaponShooter : vp_Shooter
{
    protected GameObject m_ProjectileDefaultSpawnpoint, m_MuzzleFlashSpawnPoint, m_ShellEjectSpawnPoint;
    [System.NonSerialized] protected vp_FPPlayerEventHandler m_Player;
    [System.NonSerialized] vp_FPCamera fpCamera;
    [System.NonSerialized] vp_Weapon fpWeapon;

    public vp_FPPlayerEventHandler Player
    {
        get { if (m_Player == null) m_Player = GetComponentInParent<vp_FPPlayerEventHandler>(); return m_Player; }
    }

    public vp_FPCamera FPCamera
    {
        get
        {
            if (fpCamera == null) fpCamera = GetComponentInParent<vp_FPCamera>();
            if (fpCamera == null && Player != null) fpCamera = Player.GetComponentInChildren<vp_FPCamera>();
            return fpCamera;
        }
    }

    public vp_Weapon FPWeapon
    {
        get { if (fpWeapon == null) fpWeapon = GetComponent<vp_Weapon>(); return fpWeapon; }
    }

    protected override void Awake()
    {
        base.Awake();
        m_ProjectileDefaultSpawnpoint = m_ProjectileSpawnPoint;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (Player != null) RefreshFirePoint();
    }

    /// Wielding shows the weapon's object (and so registers it); unwielding hides it.
    public virtual void Activate() => gameObject.SetActive(true);
    public virtual void Deactivate() => gameObject.SetActive(false);

    protected virtual void RefreshFirePoint()
    {
        m_ProjectileSpawnPoint = FPCamera != null ? FPCamera.gameObject : m_ProjectileDefaultSpawnpoint;
        m_MuzzleFlashSpawnPoint = m_ShellEjectSpawnPoint = null;
        Refresh();
    }

    /// Finds the spawn points that are not set: named children of the weapon model (or of this
    /// object), else the projectile spawn point.
    protected void Refresh()
    {
        if (m_MuzzleFlashSpawnPoint == null) m_MuzzleFlashSpawnPoint = Child("MuzzleFlashSpawnPoint");
        if (m_ShellEjectSpawnPoint == null) m_ShellEjectSpawnPoint = Child("ShellEjectSpawnPoint");
    }

    GameObject Child(string name)
    {
        Transform root = FPWeapon != null && FPWeapon.WeaponModel != null ? FPWeapon.WeaponModel.transform : transform;
        foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
            if (t.name == name) return t.gameObject;
        return m_ProjectileSpawnPoint;
    }

    protected override void ShowMuzzleFlash()
    {
        if (MuzzleFlash == null) return;
        if (m_MuzzleFlashSpawnPoint == null) Refresh();
        if (m_MuzzleFlashSpawnPoint != null) MuzzleFlash.transform.position = m_MuzzleFlashSpawnPoint.transform.position;
        base.ShowMuzzleFlash();
    }

    protected virtual bool OnAttempt_Fire()
    {
        if (Time.time < m_NextAllowedFireTime) return false;
        if (Player == null || !Player.DepleteAmmo.Try()) { DryFire(); return false; }
        Fire();
        return true;
    }

    /// A click with no ammo: nothing leaves the weapon, but it waits out the firing rate.
    public virtual void DryFire() => m_NextAllowedFireTime = Time.time + ProjectileFiringRate;

    /// Stopping the attack needs nothing from a plain shooter; subclasses react to it.
    protected virtual void OnStop_Attack() { }
}
