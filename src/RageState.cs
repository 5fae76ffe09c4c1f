/*
 * A combat state in which the NPC runs along random paths, biased toward the suspected target
 * position when one is known. It enters at alertness 50 and holds until alertness drops below 10
 * or a fail lockout begins. Each time it reaches a destination, it starts a new random leg.
 */
using UnityEngine;
using System;

[Serializable]
public class RageState : NPCState
{
    public static string NAME = "Rage";
    /// <summary>
    /// These thresholds give a gap between entering and leaving: at alertness 30 the state keeps
    /// going but would not be entered.
    /// </summary>
    public const float ALERT_ENTER = 50f;
    public const float ALERT_EXIT = 10f;

    public int wanderDistance = 5;
    public int wanderTurn = 90;
    /// <summary>
    /// Passed to SetRandomTargetedPath together with wanderDistance to bias the random path.
    /// </summary>
    public float pathTargetAimStrength = 1f;

    override public string GetName() { return NAME; }
    override public Priority GetContinuePriority() 
    {
        if( npcController.alertness < ALERT_EXIT || isInFailLockout() )
            return Priority.None;

        return Priority.Rage; 
    }

    override public Priority GetNextPriority(NPCState currentState) 
    { 
        if( npcController.alertness >= ALERT_ENTER && !isInFailLockout() )
            return Priority.Rage;

        return Priority.None; 
    }

    override public void Enter(NPCState previousState)
    {
        base.Enter(previousState);
        SetPath();
    }

    override public void Exit() 
    {
        base.Exit();
    }

    private void SetPath()
    {
        // Without a suspected position the path is purely random within wanderDistance.
        if( npcController.currentTargetSuspectedPosition.HasValue )
        {
            npcController.SetRandomTargetedPath(npcController.currentTargetSuspectedPosition.Value, pathTargetAimStrength, wanderDistance);
        }
        else
        {
            npcController.SetRandomPath(wanderDistance);
        }
    }

    override public void Update() 
    {
        base.Update();

        npcController.SetAnimState( AnimState.Running );

        if( npcController.independentAimRotation )
        {
            if( npcController.currentTargetSuspectedPosition.HasValue )
            {
                Vector3 heading = npcController.currentTargetSuspectedPosition.Value - npcController.transform.position;
                // Flattened heading, so the aim only yaws toward the target.
                npcController.setAimTargetRotation(Quaternion.LookRotation(new Vector3(heading.x, 0f, heading.z)));
            }
            else
            {
                // NOTE: we have to set a forward rotation for Gunner as well, otherwise it will end up down where its torso is bent!
                npcController.setLocalAimTargetRotation(Quaternion.identity);
            }
        }
    }

    override public void OnReachedDestination() 
    {
        base.OnReachedDestination();
        // Chains a fresh random leg on every arrival.
        SetPath();
    }

    override public AlertnessLevel GetAlertnessLevel() { return AlertnessLevel.High; }

    override public bool isCombatState() { return true; }
}
