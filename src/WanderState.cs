using System;
using UnityEngine;

/// <summary>
/// Idle wandering: some seconds after the NPC goes idle it walks a short random path, and goes back to
/// idle when it arrives or its time is up. While wandering it keeps going over roaming and idling.
/// </summary>
[Serializable]
public class WanderState : NPCState
{
    public static string NAME = "Wander";

    public float idleMin = 5f;
    public float idleMax = 10f;
    public int wanderSearchLength = 5000;
    public float minDuration = 3f;
    public float maxDuration = 6f;

    float nextEntryTime = -1f;
    float duration;
    bool arrived;

    override public string GetName() { return NAME; }

    override public Priority GetContinuePriority()
    {
        if (arrived || isInFailLockout() || Time.time - entryTime > duration)
            return Priority.None;

        return Priority.PrioritizedWander;
    }

    override public Priority GetNextPriority(NPCState currentState)
    {
        if (isInFailLockout())
            return Priority.None;

        if (nextEntryTime >= 0f && Time.time >= nextEntryTime)
            return Priority.Idle;

        return Priority.None;
    }

    override public void InformEnter(NPCState otherState)
    {
        // Scheduled from the moment the NPC went idle, as roaming is.
        if (otherState != null && otherState.GetName() == IdleState.NAME)
            nextEntryTime = otherState.entryTime + UnityEngine.Random.Range(idleMin, idleMax);
        else
            nextEntryTime = -1f;
    }

    override public void Enter(NPCState previousState)
    {
        base.Enter(previousState);

        nextEntryTime = -1f;
        arrived = false;
        duration = UnityEngine.Random.Range(minDuration, maxDuration);
        npcController.SetRandomPath(wanderSearchLength);
    }

    override public void Update()
    {
        base.Update();

        npcController.SetAnimState(AnimState.Walking);

        if (npcController.independentAimRotation)
        {
            npcController.setLocalAimTargetRotation(Quaternion.identity);
        }
    }

    override public void OnReachedDestination()
    {
        base.OnReachedDestination();
        arrived = true;
    }

    override public AlertnessLevel GetAlertnessLevel() { return AlertnessLevel.Low; }
}
