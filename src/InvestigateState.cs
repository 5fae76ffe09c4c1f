/*
 * Picked by priority when alertness reaches alertEnter and a suspected position exists, and kept
 * until alertness drops to alertExit or the suspicion is gone. Update walks toward the suspected
 * spot at the NPC's own height. Arriving, the path reporting its end, or a stalled path all clear
 * the suspected position, so the next GetContinuePriority returns None.
 */
using System;
using UnityEngine;

/// <summary>
/// Going to look: once the NPC is somewhat alert (a noise, a glimpse) and suspects where its target
/// is, it walks there. Reaching the place clears the suspicion, which ends the investigation (a
/// search follows); it also ends when alertness falls to alertExit.
/// </summary>
[Serializable]
public class InvestigateState : NPCState
{
    public static string NAME = "Investigate";
    public static float DEFAULT_ALERT_ENTER = 25f;
    public static float DEFAULT_ALERT_EXIT = 0f;

    public float alertEnter = DEFAULT_ALERT_ENTER;
    public float alertExit = DEFAULT_ALERT_EXIT;

    override public string GetName() { return NAME; }

    override public Priority GetContinuePriority()
    {
        // Entry needs at least alertEnter (25) but leaving needs alertness at or below alertExit
        // (0). An alertness of 10 therefore keeps a running investigation going but cannot start
        // one.
        if (npcController.alertness <= alertExit || !npcController.currentTargetSuspectedPosition.HasValue || isInFailLockout())
            return Priority.None;

        return Priority.Investigate;
    }

    override public Priority GetNextPriority(NPCState currentState)
    {
        if (npcController.alertness >= alertEnter && npcController.currentTargetSuspectedPosition.HasValue && !isInFailLockout())
            return Priority.Investigate;

        return Priority.None;
    }

    override public void Update()
    {
        base.Update();

        npcController.SetAnimState(AnimState.Walking);

        if (!npcController.currentTargetSuspectedPosition.HasValue)
            return;

        Vector3 suspected = npcController.currentTargetSuspectedPosition.Value;
        Vector3 position = npcController.transform.position;
        // Only horizontal distance counts, so being within repathDistance of the spot in plan view
        // is treated as arrival.
        if ((position - new Vector3(suspected.x, position.y, suspected.z)).magnitude < npcController.repathDistance)
        {
            npcController.currentTargetSuspectedPosition = null;
            return;
        }
        // The destination takes the NPC's own height, so the path is not aimed at a point above or
        // below its floor.
        npcController.SetPathDestination(new Vector3(suspected.x, position.y, suspected.z));

        if (npcController.independentAimRotation)
        {
            Vector3 heading = suspected - position;
            // The vertical part is dropped so the independent aim stays level while walking.
            npcController.setAimTargetRotation(Quaternion.LookRotation(new Vector3(heading.x, 0f, heading.z)));
        }
    }

    override public void OnReachedDestination()
    {
        base.OnReachedDestination();
        npcController.currentTargetSuspectedPosition = null;
    }

    override public void OnPathStall()
    {
        base.OnPathStall();
        npcController.currentTargetSuspectedPosition = null;
    }

    override public void OnTargetChange(NPCTarget newTarget)
    {
        base.OnTargetChange(newTarget);
        // The current path leads to the previous target's spot, so it is dropped.
        npcController.ClearPath();
    }

    override public AlertnessLevel GetAlertnessLevel() { return AlertnessLevel.Medium; }
}
