using System;
using UnityEngine;

/// <summary>
/// The moment an NPC flies into a rage on its way into pursuit (pursuit passes through it when the NPC
/// was not yet at high alert): it stops, turns to where it suspects its target and becomes enraged
/// for duration seconds, then pursuit takes over.
/// </summary>
[Serializable]
public class EnrageState : NPCState
{
    public static string NAME = "Enrage";

    public float duration = 1f;

    override public string GetName() { return NAME; }

    override public Priority GetContinuePriority()
    {
        return Time.time - entryTime < duration ? Priority.Aim : Priority.None;
    }

    override public Priority GetNextPriority(NPCState currentState) { return Priority.None; }

    override public void Enter(NPCState previousState)
    {
        base.Enter(previousState);
        npcController.enraged = true;
    }

    override public void Update()
    {
        base.Update();

        npcController.SetAnimState(AnimState.Aiming);
        npcController.currentPathType = NPCController.PathType.NONE;

        if (npcController.currentTargetSuspectedPosition.HasValue)
            AttackState.face(npcController, npcController.currentTargetSuspectedPosition.Value);
    }

    override public NPCController.FacingGoal GetFacingGoal() { return NPCController.FacingGoal.TARGET; }
    override public AlertnessLevel GetAlertnessLevel() { return AlertnessLevel.High; }
    override public bool isCombatState() { return true; }
}
