using System;
using UnityEngine;

/// <summary>
/// Backing off: when the target it sees comes closer than withdrawDistance, the NPC retreats from it,
/// still facing it, until it is safeDistance away or maxDuration has passed.
/// </summary>
[Serializable]
public class WithdrawState : NPCState
{
    public static string NAME = "Withdraw";

    public float withdrawDistance = 3f;
    public float safeDistance = 6f;
    public float maxDuration = 3f;

    override public string GetName() { return NAME; }

    float targetDistance()
    {
        Vector3? suspected = npcController.currentTargetSuspectedPosition;
        return suspected.HasValue ? npcController.DistanceToOnPlane(suspected.Value) : float.PositiveInfinity;
    }

    override public Priority GetContinuePriority()
    {
        if (isInFailLockout() || Time.time - entryTime > maxDuration || targetDistance() >= safeDistance)
            return Priority.None;

        return Priority.Withdraw;
    }

    override public Priority GetNextPriority(NPCState currentState)
    {
        if (npcController.currentTargetIsVisible() && targetDistance() < withdrawDistance && !isInFailLockout())
            return Priority.Withdraw;

        return Priority.None;
    }

    override public void Enter(NPCState previousState)
    {
        base.Enter(previousState);
        npcController.SetFleeFromPositionPath(npcController.currentTargetSuspectedPosition);
    }

    override public void Update()
    {
        base.Update();

        npcController.SetAnimState(AnimState.Walking);

        // Keeps the threat's place current; the controller re-plans once it has moved far enough.
        Vector3? suspected = npcController.currentTargetSuspectedPosition;
        if (suspected.HasValue)
        {
            npcController.SetFleeFromPositionPath(suspected);
            if (npcController.independentAimRotation)
                AttackState.face(npcController, suspected.Value);
        }
    }

    override public void OnReachedDestination()
    {
        base.OnReachedDestination();
        npcController.SetFleeFromPositionPath(npcController.currentTargetSuspectedPosition);
    }

    override public NPCController.FacingGoal GetFacingGoal() { return NPCController.FacingGoal.TARGET; }
    override public AlertnessLevel GetAlertnessLevel() { return AlertnessLevel.High; }
    override public bool isCombatState() { return true; }
}
