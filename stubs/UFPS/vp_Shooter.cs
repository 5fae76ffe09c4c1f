// Stand-in for the FPS framework's shooter: fires ProjectileCount projectiles from the fire
// position and rotation, each told its source and scale and turned by the spread (seeded per shot),
// no faster than one shot per ProjectileFiringRate seconds.
using System;
using UnityEngine;

public class vp_Shooter : vp_Component
{
    public GameObject ProjectilePrefab;
    public GameObject ProjectileSpawnPoint;
    public GameObject MuzzleFlash;
    public int ProjectileCount = 1;
    public float ProjectileScale = 1f;
    public float ProjectileSpread;
    public float ProjectileFiringRate = 0.3f;
    public bool ProjectileSourceIsRoot = true;
    public Vector3 FirePosition;

    protected GameObject m_ProjectileSpawnPoint;
    protected Vector3 m_CurrentFirePosition;
    protected Quaternion m_CurrentFireRotation = Quaternion.identity;
    protected int m_CurrentFireSeed;
    protected float m_NextAllowedFireTime;
    [NonSerialized] protected Func<Quaternion> GetFireRotation;
    /// Called before each volley when set (the fire event of a networked game).
    [NonSerialized] protected Action m_SendFireEventToNetworkFunc;

    public Transform Root => Transform.root;

    protected override void Awake()
    {
        base.Awake();
        m_ProjectileSpawnPoint = ProjectileSpawnPoint != null ? ProjectileSpawnPoint : gameObject;
        FirePosition = m_ProjectileSpawnPoint.transform.position;
        if (GetFireRotation == null) GetFireRotation = () => m_ProjectileSpawnPoint.transform.rotation;
    }

    protected virtual void LateUpdate()
    {
        if (m_ProjectileSpawnPoint != null) FirePosition = m_ProjectileSpawnPoint.transform.position;
    }

    public Vector3 GetFirePosition() => FirePosition;
    public int GetFireSeed() => UnityEngine.Random.Range(0, 100000);

    protected virtual void Fire()
    {
        m_NextAllowedFireTime = Time.time + ProjectileFiringRate;
        PlayFireSound();
        ShowMuzzleFlash();
        SpawnProjectiles();
    }

    /// The game plays its own fire sounds (in its overrides); nothing is played here.
    protected virtual void PlayFireSound() { }

    protected virtual void ShowMuzzleFlash()
    {
        if (MuzzleFlash != null) MuzzleFlash.SendMessage("Shoot", SendMessageOptions.DontRequireReceiver);
    }

    protected virtual void SpawnProjectiles()
    {
        if (ProjectilePrefab == null) return;
        m_SendFireEventToNetworkFunc?.Invoke();
        m_CurrentFirePosition = GetFirePosition();
        m_CurrentFireRotation = GetFireRotation();
        m_CurrentFireSeed = GetFireSeed();
        for (int i = 0; i < ProjectileCount; i++)
        {
            var p = (GameObject)vp_Utility.Instantiate(ProjectilePrefab, m_CurrentFirePosition, m_CurrentFireRotation);
            p.SendMessage("SetSource", ProjectileSourceIsRoot ? Root : Transform, SendMessageOptions.DontRequireReceiver);
            p.transform.localScale = new Vector3(ProjectileScale, ProjectileScale, ProjectileScale);
            if (ProjectileSpread > 0f) SetSpread(m_CurrentFireSeed * (i + 1), p.transform);
        }
    }

    /// Turns a projectile by up to ProjectileSpread degrees in a direction given by the seed.
    public virtual void SetSpread(int seed, Transform target)
    {
        UnityEngine.Random.InitState(seed);
        target.Rotate(0f, 0f, UnityEngine.Random.Range(0f, 360f));
        target.Rotate(0f, UnityEngine.Random.Range(-ProjectileSpread, ProjectileSpread), 0f);
    }
}
