/*
 * A combat state in which the NPC runs toward its target's suspected position at Aim priority.
 * Entry needs alertness at or above alertEnter, but the state continues until alertness falls to
 * alertExit, which gives a gap between the two thresholds. The chase ends when the suspected
 * position is cleared (on reaching it, on a stall, or within repathDistance), when a lockout
 * starts, or when the NPC is within minDistance. Enter adds bit 16 to the seeker's traversable
 * tags and Exit removes it.
 */
using UnityEngine;
using System;

[Serializable]
public class PursueState : NPCState
{
    public static string NAME = "Pursue";
    public static float DEFAULT_ALERT_ENTER = 50f;
    /// <summary>
    /// Left unassigned, so it is 0 and alertExit defaults to 0.
    /// </summary>
    public static float DEFAULT_ALERT_EXIT;

    public float alertEnter = DEFAULT_ALERT_ENTER;
    public float alertExit = DEFAULT_ALERT_EXIT;
    /// <summary>
    /// A negative value disables the distance check. A non-negative value stops pursuit once the
    /// NPC is that close.
    /// </summary>
    public float minDistance = -1f;

    override public string GetName() { return NAME; }
    override public Priority GetContinuePriority()
    {
        // The short-circuit on HasValue guards the .Value read in the distance test. Example:
        // alertness 30 with alertExit 0 keeps pursuing, even though 30 is below the entry
        // threshold of 50.
        if( npcController.alertness <= alertExit || 
                npcController.currentTargetSuspectedPosition.HasValue == false || 
                isInFailLockout() || 
                (minDistance >= 0f && (npcController.currentTargetSuspectedPosition.Value - npcController.gameObject.transform.position).magnitude <= minDistance) )
        {
            return Priority.None;
        }

        return Priority.Aim;
    }

    override public Priority GetNextPriority(NPCState currentState)
    {
        if( npcController.alertness >= alertEnter)
        {
            if( npcController.currentTargetSuspectedPosition.HasValue && !isInFailLockout() )
            {
                // Uses a strict greater-than, so a distance equal to minDistance neither enters
                // nor continues.
                if( minDistance < 0f || (npcController.currentTargetSuspectedPosition.Value - npcController.gameObject.transform.position).magnitude > minDistance )
                {
                    return Priority.Aim;
                }
            }
        }
        return Priority.None;
    }

    override public void Enter(NPCState previousState)
    {
        base.Enter(previousState);
        
        npcController.lastPathUpdateSeconds = -1f;

        // Sets bit 16 of the seeker's tag mask so paths may use nodes with that tag while
        // pursuing.
        npcController.seeker.traversableTags |= 16;
        AkSoundEngine.SetSwitch("Hover_State", "Moving", npcController.gameObject);
    }

    override public void Exit()
    {
        // Clears the same bit that Enter set.
        npcController.seeker.traversableTags &= ~16; 
    }

    override public void Update() 
    {
        base.Update();

        npcController.SetAnimState( AnimState.Running );

        // Flattens the target onto the NPC's height so only horizontal distance counts. Example:
        // NPC at (0,5,0) and target at (3,0,4) gives 5, which is cleared when repathDistance is 6.
        if( (npcController.controller.transform.position - new Vector3(npcController.currentTargetSuspectedPosition.Value.x, npcController.controller.transform.position.y, npcController.currentTargetSuspectedPosition.Value.z)).magnitude < npcController.repathDistance )
        {
            // With no suspected position, GetContinuePriority returns None on its next check.
            npcController.currentTargetSuspectedPosition = null;
        }
        else
        {
            npcController.SetPathDestination(new Vector3(npcController.currentTargetSuspectedPosition.Value.x, npcController.controller.transform.position.y, npcController.currentTargetSuspectedPosition.Value.z));

            if( npcController.independentAimRotation )
            {
                Vector3 heading = npcController.currentTargetSuspectedPosition.Value - npcController.transform.position;
                // Zeroing y turns the aim by yaw only.
                npcController.setAimTargetRotation(Quaternion.LookRotation(new Vector3(heading.x, 0f, heading.z)));
            }
        }
    }

    override public void OnReachedDestination() 
    {
    	base.OnReachedDestination();
    	// Arriving ends the chase by clearing the suspected position.
    	npcController.currentTargetSuspectedPosition = null;
    }

    override public AlertnessLevel GetAlertnessLevel() { return AlertnessLevel.High; }

    override public void OnPathStall() 
    {
    	base.OnPathStall();
        npcController.currentTargetSuspectedPosition = null;
    }

    override public NPCState GetTransitionalState(NPCState currentState)
    {
        // When coming from a state below High, the NPC goes through the Enrage state first.
        if( currentState != null && currentState.GetAlertnessLevel() < AlertnessLevel.High )
            return npcController.GetState( EnrageState.NAME );

        return null;
    }

    override public bool isCombatState() { return true; }

    override public void OnTargetChange( NPCTarget newTarget )
    {
        base.OnTargetChange( newTarget );
        // Drops the path to the old target. The next Update sets a destination from the current
        // suspected position.
        npcController.ClearPath();
    }
}
