/*
 * The NPC self-destructs once it is fully alert and close to a visible target. After entry it
 * always returns Die to continue. Enter plays the death sound and the Exploding animation, and
 * Update keeps the path type at NONE.
 */
using UnityEngine;
using System;

[Serializable]
public class SuicideState : NPCState
{
    public static string NAME = "Suicide";

    public float suicideRange = 10f;

    public string deathAudioEvent;

    override public string GetName() { return NAME; }

    override public Priority GetContinuePriority() { return Priority.Die; }

    override public Priority GetNextPriority(NPCState currentState) 
    {
        // Needs alertness exactly 100, a current target and a visibility above 0.
        if( npcController.alertness == 100f && npcController.currentTarget != null && npcController.currentTarget.visibility > 0f )
        {
            // Strictly inside suicideRange: at the default of 10, a distance of exactly 10 does
            // not trigger.
            if( (npcController.currentTarget.position - npcController.transform.position).magnitude < suicideRange )
                return Priority.Die; 
        }

        return Priority.None;
    }

    override public void Enter(NPCState previousState)
    {
        // play audio
        if( this.deathAudioEvent != null ) {
            // Played through the controller's audio component directly rather than as a speech
            // line.
            npcController.wiseAudio.Play(deathAudioEvent);
        }

        npcController.SetAnimState( AnimState.Exploding );

        // The base Enter runs after the animation is set. It clears the path and records the entry
        // time.
        base.Enter(previousState);
    }

    override public void Update() 
    {
        base.Update();
        // Holds pathing off every frame while the NPC explodes.
        npcController.currentPathType = NPCController.PathType.NONE;
    }
}
