/*
 * Low-alertness wandering from room to room. Each move picks the player's room when the controller
 * wants to find the player friend and the player is elsewhere, otherwise a room picked by
 * pickAdjacentRoom, then paths toward that room's center. The state stops once the NPC is in the
 * target room. When IdleState is entered, InformEnter schedules this state to ask for Idle
 * priority a random idleMin to idleMax seconds later.
 */
using UnityEngine;
using System;

[Serializable]
public class RoamState : NPCState
{
    public static string NAME = "Roam";

    public float idleMin = 5f;
    public float idleMax = 10f;

    /// <summary>
    /// A value of -1 means no re-entry is scheduled.
    /// </summary>
    float nextEntryTime = -1f;

    protected override string enterAudioTag { get { return "npcmutter"; } }

    private Room m_targetRoom;
    public Room targetRoom { get { return m_targetRoom; } }

    override public string GetName() { return NAME; }

    override public void Start()
    {
        base.Start();
    }

    override public Priority GetContinuePriority() 
    {
        // With no target room, no destination or a fail lockout, the state gives up.
        if( m_targetRoom == null || npcController.currentDestination.HasValue == false || isInFailLockout() )
            return Priority.None;

        if( npcController.wantsToFindPlayerFriend() )
            return Priority.Search;

        // Arriving in the target room ends the state; until then it holds at CurrentIdle.
        return (m_targetRoom == npcController.getCurrentRoom() ? Priority.None : Priority.CurrentIdle); 
    }

    override public Priority GetNextPriority(NPCState currentState) 
    { 
        if( isInFailLockout() )
            return Priority.None;

        if( npcController.wantsToFindPlayerFriend() )
            return Priority.Search;

        if( npcController.getCurrentRoom() == null )
            return Priority.None;

        // Example: IdleState entered at t=100 with the defaults gives a nextEntryTime between 105
        // and 110, after which this returns Idle.
        if( nextEntryTime >= 0f && Time.time >= nextEntryTime )
            return Priority.Idle;

        return Priority.None; 
    }

    override public void InformEnter(NPCState otherState)
    {
        if( otherState == null )
            return;

        if( otherState.GetName() == IdleState.NAME )
        {
            // Random.value is in [0,1], which scales the delay across idleMin to idleMax.
            nextEntryTime = otherState.entryTime + idleMin + UnityEngine.Random.value*(idleMax-idleMin);
        }
        else
        {
            // Entering any other state cancels the pending re-entry.
            nextEntryTime = -1f;
        }
    }

    override public void Update() 
    {
        base.Update();

        if( npcController.independentAimRotation )
        {
            // NOTE: we have to set a forward rotation for Gunner as well, otherwise it will end up down where it's torso is bent!
            npcController.setLocalAimTargetRotation(Quaternion.identity);
        }
    }

    override public void Enter(NPCState previousState)
    {
        base.Enter(previousState);

        // Resets the schedule so a timer from an earlier Idle cannot fire again.
        nextEntryTime = -1f;

        // Passes true on entry, while a stall in OnPathStall passes false.
        moveToNewRoom( true );
    }

    override public void Exit() 
    {
        base.Exit();
    }

    public void moveToNewRoom(bool deprioritizeLast)
    {
        npcController.SetAnimState( AnimState.Walking );

        Room playerRoom = npcController.getPlayerRoom();
        if( npcController.wantsToFindPlayerFriend() && playerRoom != null && playerRoom != npcController.getCurrentRoom() )
        {
            m_targetRoom = playerRoom;
        }
        else
        {
            m_targetRoom = npcController.pickAdjacentRoom( deprioritizeLast );
        }

        if( npcController.debug )
        {
            Debug.Log( "RoamState: move to " + m_targetRoom.name );
        }

        if( m_targetRoom != null )
        {
            // No path is set if no room was picked.
            npcController.SetPathNearestToDestination(m_targetRoom.getCenter());
        }
    }

    override public AlertnessLevel GetAlertnessLevel() { return AlertnessLevel.Low; }

    override public void OnPathStall() 
    {
        base.OnPathStall();
        // A stall makes the NPC pick another room right away, without deprioritizing the last one.
        moveToNewRoom(false);
    }

}
