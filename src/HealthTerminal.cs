/*
 * A terminal that heals the player from a limited pool. Start rolls the pool once, and successful
 * hacks grant a separate amount as extra health. Both setters round to whole numbers. Start rolls
 * the pool as the current depth's amount, or 500 without a campaign, times a random fraction from
 * minFraction up to 1. For example, 500 × (0.4 × 0.5 + 0.5) = 350.
 */
using UnityEngine;
using I2.Loc;

public class HealthTerminal : Terminal {
    protected float m_healthAvailable = 500f;
    protected float m_hackHealthAvailable = 500f;

    public float minFraction = 0.5f;

    public float healthAvailable {
        get {
            return m_healthAvailable;
        }
        set {
            m_healthAvailable = Mathf.Round(value);
        }
    }

    public float hackHealthAvailable {
        get {
            return m_hackHealthAvailable;
        }
        set {
            m_hackHealthAvailable = Mathf.Round(value);
        }
    }

    public override void Start() {
        // Guarded so repeated Start calls don't reroll the pool.
        if (started) return;

        healthAvailable = ( Campaign.instance != null? 
            Campaign.instance.depths[Campaign.instance.getCurrentDepth()].healthTerminalAmount : 
            500f) * (UnityEngine.Random.value * (1 - minFraction) + minFraction);

        hackHealthAvailable = Campaign.instance != null?
            Campaign.instance.depths[Campaign.instance.getCurrentDepth()].healthTerminalAmount :
            500f;

        base.Start();
    }

    public override bool isCurrentlyUsable(FL_FPPlayerEventHandler player, int buttonID = 0) {
        // Usable only while health is below max plus extra health.
        return isUsable(0) && (player.Health.Get() < (player.MaxHealth.Get() + player.ExtraHealth.Get()));
    }

    public override bool isUsable(int buttonID = 0) {
        // The button id is ignored, and button 0 is always used.
        return base.isUsable(0) && healthAvailable > 0;
    }
    public override void use(FL_FPPlayerEventHandler player, int buttonID = 0) {
        // Heals the smaller of the missing health and the pool. For example, max 100, extra 20 and
        // health 70 is 50 missing; with 30 in the pool it heals 30 and the pool becomes 0.
        float amountHealed = Mathf.Min(
            (player.MaxHealth.Get() + player.ExtraHealth.Get()) - (player.Health.Get()), 
            healthAvailable);
        
        player.Health.Set(player.Health.Get() + amountHealed);
        healthAvailable = Mathf.Max(healthAvailable - amountHealed, 0f);
        base.use(player, buttonID);
    }
    public override void onSpawn(SpawnEventData data) {
        if (data != null) {
            // A spawn with data replaces the rolled pool with spawnParam.
            healthAvailable = data.spawnParam;
        }
        base.onSpawn(data);
    }
    public override string getUseText(int buttonID = 0) {
        return ScriptLocalization.Get("Interact/Health");
    }

    public override string getFollowupText(int buttonID = 0) {
        string text = healthAvailable +  " " + ScriptLocalization.Get("Interact/HealingAvailable"); 
            if (LocTools.JKorR()) {
            text = ScriptLocalization.Get("Interact/HealingAvailable") + " : " + healthAvailable;
        }
        return text;
    }
    public override string getUseFailText(FL_FPPlayerEventHandler player, int buttonID = 0) {
        return ScriptLocalization.Get("Interact/HealthFull");
    }

    public override void onHackSuccess(HackEventData data) {
        // Set replaces extra health rather than adding to it, so a later success with the amount
        // already zeroed sets extra health to 0.
        PlayerPersistence.instance.GetComponent<FL_FPPlayerEventHandler>().ExtraHealth.Set(hackHealthAvailable);
        hackHealthAvailable = 0;
        base.onHackSuccess(data);
    }

}
