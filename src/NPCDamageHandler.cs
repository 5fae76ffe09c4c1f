using System.Collections;
using UnityEngine;

/// <summary>
/// An NPC's health. Damage is scaled by the global multiplier (how materialised the NPC is) and by the
/// enraged multiplier while the NPC is enraged; every hit is reported to the NPC (OnDamage, with the
/// health left) and running out of health reports OnDie, after which the NPC's own death plays out.
/// A poisoned shot's poison is taken as Poison damage every interval, as many times as it says.
/// </summary>
public class NPCDamageHandler : FL_DamageHandler, FL_Events.IPoisonHandler
{
    public float globalDamageMultiplier = 1f;
    public float enragedDamageMultiplier = 1f;

    bool enraged;
    bool dead;

    public void onEnrageChange(bool enraged)
    {
        this.enraged = enraged;
    }

    public override void Damage(vp_DamageInfo damageInfo)
    {
        if (!enabled || dead || !vp_Utility.IsActive(gameObject)) return;
        if (damageInfo.Source != null) m_Source = damageInfo.Source;
        if (damageInfo.OriginalSource != null) m_OriginalSource = damageInfo.OriginalSource;

        float damage = damageInfo.Damage * globalDamageMultiplier * (enraged ? enragedDamageMultiplier : 1f);
        CurrentHealth = Mathf.Min(CurrentHealth - damage, MaxHealth);

        FL_DamageInfo info = damageInfo as FL_DamageInfo;
        if (info == null) info = new FL_DamageInfo(damageInfo.Damage, damageInfo.Source, damageInfo.OriginalSource, damageInfo.Type, null);
        info.resultingHealth = Mathf.CeilToInt(Mathf.Max(CurrentHealth, 0f));
        SendMessage("OnDamage", info, SendMessageOptions.DontRequireReceiver);

        if (CurrentHealth <= 0f) Die();
    }

    public void onPoison(PoisonEventData data)
    {
        StartCoroutine(poison(data));
    }

    IEnumerator poison(PoisonEventData data)
    {
        for (int i = 0; i < data.damageIterations; i++)
        {
            yield return new WaitForSeconds(data.damageInterval);
            Damage(new FL_DamageInfo(data.periodicDamage, data.originalSource, data.originalSource, vp_DamageInfo.DamageType.Poison));
        }
    }

    public override void Die()
    {
        if (!enabled || dead) return;
        dead = true;
        SendMessage("OnDie", SendMessageOptions.DontRequireReceiver);
    }

    protected override void Reset()
    {
        base.Reset();
        dead = false;
    }
}
