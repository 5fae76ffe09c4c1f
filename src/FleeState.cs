using System;
using UnityEngine;

/// <summary>
/// Running from a bomb: while the NPC knows of a bomb near it (fleeFromObj, set when it hears one),
/// it runs along paths leading away from it, until the bomb goes off or is gone.
/// </summary>
[Serializable]
public class FleeState : NPCState
{
    public static string NAME = "Flee";

    public int fleeSearchLength = NPCController.DEFAULT_RANDOM_PATH_SEARCH_LENGTH;

    override public string GetName() { return NAME; }

    bool hasThreat() { return npcController.fleeFromObj != null && !isInFailLockout(); }

    override public Priority GetContinuePriority() { return hasThreat() ? Priority.Flee : Priority.None; }
    override public Priority GetNextPriority(NPCState currentState) { return hasThreat() ? Priority.Flee : Priority.None; }

    override public void Enter(NPCState previousState)
    {
        base.Enter(previousState);
        npcController.SetFleeFromObjectPath(npcController.fleeFromObj, fleeSearchLength);
    }

    override public void Update()
    {
        base.Update();
        npcController.SetAnimState(AnimState.Running);
    }

    override public void OnReachedDestination()
    {
        base.OnReachedDestination();
        if (npcController.fleeFromObj != null)
            npcController.SetFleeFromObjectPath(npcController.fleeFromObj, fleeSearchLength);
    }

    override public AlertnessLevel GetAlertnessLevel() { return AlertnessLevel.Medium; }
}
