using System;
using UnityEngine;

/// <summary>
/// Dying: entered when the NPC's health runs out and never left. The NPC stops and plays its dying
/// animation; when that has played out (or after duration seconds when it has none) it lies dead,
/// breaks into gibs if it has them, and is removed.
/// </summary>
[Serializable]
public class DyingState : NPCState
{
    public static string NAME = "Dying";

    public float duration = 1f;

    bool finished;
    FL_Animator animator;

    override public string GetName() { return NAME; }

    override public void Start()
    {
        base.Start();
        animator = npcController.GetComponentInChildren<FL_Animator>();
    }

    override public Priority GetContinuePriority() { return Priority.Die; }
    override public Priority GetNextPriority(NPCState currentState) { return Priority.None; }

    override public void Enter(NPCState previousState)
    {
        entryTime = Time.time;
        npcController.currentPathType = NPCController.PathType.NONE;
        npcController.ClearPath();
        npcController.enraged = false;
        finished = false;
        npcController.SetAnimState(AnimState.Dying);
    }

    override public void Update()
    {
        npcController.currentPathType = NPCController.PathType.NONE;
        if ((animator == null || !animator.HasAnimation(AnimState.Dying)) && Time.time - entryTime >= duration)
            finish();
    }

    override public void OnAnimEnd()
    {
        base.OnAnimEnd();
        if (npcController.currentAnimState == AnimState.Dying)
            finish();
    }

    void finish()
    {
        if (finished) return;
        finished = true;
        npcController.SetAnimState(AnimState.Dead);
        npcController.GenerateAllGibs();
        npcController.OnFinishDeathAnim();
    }

    override public bool isDyingState() { return true; }
    override public bool isActive() { return false; }
    override public bool canBeStunned() { return false; }
    override public bool canPlayAudio() { return false; }
    override public AlertnessLevel GetAlertnessLevel() { return AlertnessLevel.Low; }
}
