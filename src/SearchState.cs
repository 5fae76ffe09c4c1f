/*
 * A Medium-alertness state, entered only directly from InvestigateState, in which the NPC walks
 * random forward paths for a random duration between minSearchDuration and maxSearchDuration. It
 * starts a new path on each arrival and ends when the duration has passed or a fail lockout
 * starts.
 */
using UnityEngine;
using System;

[Serializable]
public class SearchState : NPCState 
{
    public static string NAME = "Search";

    public float minSearchDuration = 5f;
    public float maxSearchDuration = 10f;

    float searchDuration;

    override public string GetName() { return NAME; }
    override public Priority GetContinuePriority() 
    {
        // Example: entry at t=50 with a duration of 7 ends the search once the time passes 57.
        if( Time.time - entryTime > searchDuration || isInFailLockout() )
            return Priority.None;

        return Priority.Search;
    }

    override public Priority GetNextPriority(NPCState currentState) 
    {
        // currentState is dereferenced here, so this needs a non-null current state.
        if( currentState.GetName() == InvestigateState.NAME && !isInFailLockout() )
            return Priority.Search;

        return Priority.None; 
    }

    override public void Enter(NPCState previousState)
    {
        base.Enter(previousState);

        // Sets the first random forward path; OnReachedDestination sets the next one with the same
        // arguments.
        npcController.SetRandomForwardPath(1f, 10000);
        // The duration is drawn once per entry.
        searchDuration = UnityEngine.Random.Range( minSearchDuration, maxSearchDuration );
    }

    override public void OnReachedDestination() 
    {
        base.OnReachedDestination();
        npcController.SetRandomForwardPath(1f, 10000);
    }

    override public void Update() 
    {
        base.Update();

        npcController.SetAnimState( AnimState.Walking );

        if( npcController.independentAimRotation )
        {
            if( npcController.currentTargetSuspectedPosition.HasValue )
            {
                Vector3 heading = npcController.currentTargetSuspectedPosition.Value - npcController.transform.position;
                npcController.setAimTargetRotation(Quaternion.LookRotation(new Vector3(heading.x, 0f, heading.z)));
            }
            else
            {
                // NOTE: we have to set a forward rotation for Gunner as well, otherwise it will end up down where it's torso is bent!
                npcController.setLocalAimTargetRotation(Quaternion.identity);
            }
        }
    }

    override public AlertnessLevel GetAlertnessLevel() { return AlertnessLevel.Medium; }

    override public void OnTargetChange(NPCTarget newTarget) 
    {
    	base.OnTargetChange(newTarget);
    	npcController.ClearPath();
    }
}
