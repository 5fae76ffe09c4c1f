// Stand-in for the FPS framework's damage info: how much damage, of what kind, from what (the
// immediate source, e.g. a projectile, and the original one, e.g. who fired it).
using UnityEngine;

public class vp_DamageInfo
{
    public enum DamageType { Unknown, Normal, Impact, Bullet, Explosion, Fall, Fire, KillZone, Radiation, Asphyxiation, Electrical, Poison }

    public float Damage;
    public Transform Source, OriginalSource;
    public DamageType Type;

    public vp_DamageInfo(float damage, Transform source, DamageType type) : this(damage, source, source, type) { }

    public vp_DamageInfo(float damage, Transform source, Transform originalSource, DamageType type)
    {
        Damage = damage; Source = source; OriginalSource = originalSource; Type = type;
    }
}
