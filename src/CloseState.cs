using System;
using UnityEngine;

/// <summary>
/// Shutting up tight when hurt: a hit makes the NPC close (it stops where it is, sees nothing and cannot
/// be stunned) for minDuration to maxDuration seconds; after reopening it will not close again for
/// cooldown seconds.
/// </summary>
[Serializable]
public class CloseState : NPCState
{
    public static string NAME = "Close";

    public float minDuration = 2f;
    public float maxDuration = 4f;
    public float cooldown = 5f;

    bool hit;
    float openTime;

    override public string GetName() { return NAME; }

    override public Priority GetContinuePriority()
    {
        return Time.time < openTime ? Priority.Shut : Priority.None;
    }

    override public Priority GetNextPriority(NPCState currentState)
    {
        return hit ? Priority.Shut : Priority.None;
    }

    override public void OnDamage(FL_DamageInfo damageInfo)
    {
        if (damageInfo == null || damageInfo.originalDamage <= 0f || npcController.currentState == this)
            return;
        if (npcController.currentState != null && npcController.currentState.isDyingState())
            return;
        if (exitTime >= 0f && Time.time - exitTime < cooldown)
            return;
        hit = true;
    }

    override public void Enter(NPCState previousState)
    {
        base.Enter(previousState);
        hit = false;
        openTime = Time.time + UnityEngine.Random.Range(minDuration, maxDuration);
    }

    override public void Update()
    {
        base.Update();
        npcController.SetAnimState(AnimState.Closed);
        npcController.currentPathType = NPCController.PathType.NONE;
    }

    override public PlayerVisibility getPlayerVisibility() { return PlayerVisibility.False; }
    override public bool canBeStunned() { return false; }
    override public AlertnessLevel GetAlertnessLevel() { return AlertnessLevel.High; }
}
