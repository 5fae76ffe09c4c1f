// Stand-in for the FPS framework's first-person player damage handler: the player's health as the
// Health and MaxHealth events; dying starts the Dead activity instead of removing the player, and
// Reset brings the player back.
using UnityEngine;

public class vp_FPPlayerDamageHandler : vp_DamageHandler
{
    public float CameraShakeFactor = 0.02f;
    protected float m_DamageAngle, m_DamageAngleFactor = 1f;
    [System.NonSerialized] vp_FPPlayerEventHandler player;
    [System.NonSerialized] vp_FPCamera fpCamera;

    public vp_FPPlayerEventHandler FPPlayer
    {
        get { if (player == null) player = GetComponentInParent<vp_FPPlayerEventHandler>(); return player; }
    }
    public vp_PlayerEventHandler Player => FPPlayer;

    public vp_FPCamera FPCamera
    {
        get { if (fpCamera == null) fpCamera = GetComponentInChildren<vp_FPCamera>(); return fpCamera; }
    }

    protected virtual void OnEnable() { if (Player != null) Player.Register(this); }
    protected virtual void OnDisable() { if (Player != null) Player.Unregister(this); }
    protected virtual void Update() { }

    public override void Die()
    {
        if (!enabled || !vp_Utility.IsActive(gameObject)) return;
        if (Player != null) Player.Dead.Start();
    }

    protected override void Reset()
    {
        base.Reset();
        if (Player != null) Player.Dead.Stop();
    }

    protected virtual float OnValue_Health
    {
        get => CurrentHealth;
        set => CurrentHealth = Mathf.Min(value, MaxHealth);
    }

    protected virtual float OnValue_MaxHealth
    {
        get => MaxHealth;
        set => MaxHealth = value;
    }
}
