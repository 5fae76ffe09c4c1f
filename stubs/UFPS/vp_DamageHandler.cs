// Stand-in for the FPS framework's damage handler: health that damage takes away; at none left the
// object dies (at once for a blow worth its whole health, else after a random delay between
// MinDeathDelay and MaxDeathDelay), which deactivates it; Reset restores full health.
using UnityEngine;

public class vp_DamageHandler : MonoBehaviour
{
    public float MaxHealth = 10f;
    public float CurrentHealth;
    public float MinDeathDelay, MaxDeathDelay;

    protected bool m_InstaKill;
    protected Transform m_Source, m_OriginalSource;
    [System.NonSerialized] Transform cachedTransform;

    public Transform Transform
    {
        get { if (cachedTransform == null) cachedTransform = transform; return cachedTransform; }
    }

    /// The last thing that did damage, and what it came from.
    public Transform Source { get => m_Source; set => m_Source = value; }
    public Transform OriginalSource { get => m_OriginalSource; set => m_OriginalSource = value; }

    protected virtual void Awake() => CurrentHealth = MaxHealth;

    /// The damage handler that a hit on this collider damages: on its object or above it.
    public static vp_DamageHandler GetDamageHandlerOfCollider(Collider collider) =>
        collider == null ? null : collider.GetComponentInParent<vp_DamageHandler>();

    public virtual void Damage(float damage) => Damage(new vp_DamageInfo(damage, null, vp_DamageInfo.DamageType.Unknown));

    public virtual void Damage(vp_DamageInfo damageInfo)
    {
        if (!enabled || !vp_Utility.IsActive(gameObject) || CurrentHealth <= 0f) return;
        if (damageInfo.Source != null) m_Source = damageInfo.Source;
        if (damageInfo.OriginalSource != null) m_OriginalSource = damageInfo.OriginalSource;
        CurrentHealth = Mathf.Min(CurrentHealth - damageInfo.Damage, MaxHealth);
        if (CurrentHealth > 0f) return;
        m_InstaKill = damageInfo.Damage >= MaxHealth;
        if (m_InstaKill) SendMessage("Die");
        else vp_Timer.In(Random.Range(MinDeathDelay, MaxDeathDelay), () => { if (this != null) SendMessage("Die"); });
    }

    public virtual void Die()
    {
        if (!enabled || !vp_Utility.IsActive(gameObject)) return;
        gameObject.SetActive(false);
    }

    protected virtual void Reset()
    {
        CurrentHealth = MaxHealth;
        m_Source = m_OriginalSource = null;
    }
}
