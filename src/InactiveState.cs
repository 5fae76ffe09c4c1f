using System;
using UnityEngine;

/// <summary>
/// Switched off: while its controller's activation state is off or switching (DEACTIVATING,
/// DEACTIVATED, ACTIVATING) the NPC holds still with its aim at rest, and counts as inactive, so it
/// neither sees nor hears.
/// </summary>
[Serializable]
public class InactiveState : NPCState
{
    public static string NAME = "Inactive";

    override public string GetName() { return NAME; }

    bool switchedOff()
    {
        NPCController.ActivationState state = npcController.activationState;
        return state != NPCController.ActivationState.ACTIVE && state != NPCController.ActivationState.NONE;
    }

    override public Priority GetContinuePriority() { return switchedOff() ? Priority.Inactive : Priority.None; }
    override public Priority GetNextPriority(NPCState currentState) { return switchedOff() ? Priority.Inactive : Priority.None; }

    override public void Update()
    {
        base.Update();

        npcController.SetAnimState(AnimState.Inactive);
        npcController.currentPathType = NPCController.PathType.NONE;

        if (npcController.independentAimRotation)
        {
            npcController.setLocalAimTargetRotation(Quaternion.identity);
        }
    }

    override public bool isActive() { return false; }
    override public bool canBeStunned() { return false; }
    override public bool canPlayAudio() { return false; }
    override public AlertnessLevel GetAlertnessLevel() { return AlertnessLevel.Low; }
}
