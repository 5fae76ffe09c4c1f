using System;
using UnityEngine;

/// <summary>
/// The state an NPC rests in: standing still, aim back to rest. It is where every NPC starts and what
/// it falls back to when no other state wants to run, and it gives way to any state that does.
/// </summary>
[Serializable]
public class IdleState : NPCState
{
    public static string NAME = "Idle";

    override public string GetName() { return NAME; }

    override public Priority GetContinuePriority() { return Priority.None; }
    override public Priority GetNextPriority(NPCState currentState) { return Priority.Idle; }

    override public void Update()
    {
        base.Update();

        npcController.SetAnimState(AnimState.Idling);
        npcController.currentPathType = NPCController.PathType.NONE;

        if (npcController.independentAimRotation)
        {
            npcController.setLocalAimTargetRotation(Quaternion.identity);
        }
    }

    override public AlertnessLevel GetAlertnessLevel() { return AlertnessLevel.Low; }
}
