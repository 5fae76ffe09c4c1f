/*
 * Electrical damage sets a stun duration. While that duration is positive, the state asks for Stun
 * priority both to enter and to continue. Update counts the duration down, picks an animation and
 * keeps pathing off. Enter attaches the stun effect object unless one is already a child, and Exit
 * destroys it, resets the duration and marks the NPC enraged.
 */
using UnityEngine;
using System;

[Serializable]
public class StunState : NPCState
{
    public static string NAME = "Stun";

    public StunDamageState stunDamageStatePrefab;
    public float secondsPerUnitDamage = 0.5f;
    public Vector3 stateOffset;

    private float duration = 0f;
    private StunDamageState damageState = null;

    override public string GetName() { return NAME; }

    override public Priority GetContinuePriority() 
    {
        if( duration > 0 )
            return Priority.Stun; 
        return Priority.None; 
    }

    override public Priority GetNextPriority(NPCState currentState) 
    {
        if( duration > 0 )
            return Priority.Stun; 
        return Priority.None;
    }

    override public void OnDamage(FL_DamageInfo damageInfo)
    {
        // Only electrical hits with positive original damage count, and only while the current
        // state, if any, allows being stunned.
        if( damageInfo.Type == vp_DamageInfo.DamageType.Electrical && damageInfo.originalDamage > 0f )
        {
            if( npcController.currentState == null || npcController.currentState.canBeStunned() )
            {
                // Example: 4 damage at 0.5 seconds per unit with a multiplier of 1 gives 2
                // seconds. Max keeps the longer of the remaining and the new duration, so hits do
                // not add up: 3 seconds left plus a 2-second hit stays at 3.
                float additionalDuration = damageInfo.originalDamage * secondsPerUnitDamage * (Campaign.instance != null ? Campaign.instance.difficultyStunDurationMultipliers[(int) Campaign.instance.difficulty] : 1f);
                duration = Mathf.Max(additionalDuration, duration);
            }
        }
    }

    override public void Update() 
    {
        base.Update();

        // Falls back to Aiming when enraged, then to Idling, for NPCs that have no Stunned
        // animation.
        if( npcController.HasAnimation(AnimState.Stunned) )
        {
            npcController.SetAnimState( AnimState.Stunned );
        }
        else if( npcController.enraged && npcController.HasAnimation(AnimState.Aiming) )
        {
            npcController.SetAnimState( AnimState.Aiming );
        }
        else
        {
            npcController.SetAnimState( AnimState.Idling );
        }

        // Reapplied each frame to keep the NPC from pathing while stunned.
        npcController.currentPathType = NPCController.PathType.NONE;
        // Once this reaches 0 or below, both priority methods return None.
        duration -= Time.deltaTime;
    }

    override public void Enter(NPCState previousState)
    {
        base.Enter( previousState );

        StunDamageState stunState = npcController.GetComponentInChildren<StunDamageState>();
        // Reuses an existing effect so that no duplicate is attached.
        if( stunState == null ) 
        {
            stunState = (StunDamageState)vp_Utility.Instantiate( stunDamageStatePrefab );
            stunState.attachTo(npcController.transform);
            stunState.transform.localPosition = stateOffset;
        }
    }

    override public void Exit()
    {
        base.Exit();

        StunDamageState stunState = npcController.GetComponentInChildren<StunDamageState>();
        if( stunState != null ) 
        {
            vp_Utility.Destroy(stunState.gameObject);
        }

        // Clearing the duration stops leftover time from immediately asking for Stun again.
        duration = 0f;

        // don't enrage until you've been fully stunned at least once.
        npcController.enraged = true;
    }

    override public AlertnessLevel GetAlertnessLevel() { return AlertnessLevel.High; }
    /// <summary>
    /// Suppresses the animation-start audio in OnAnimStart while stunned.
    /// </summary>
    override public bool canPlayAudio() { return false; }

    /// <summary>
    /// Ends the stun by zeroing the duration, so both priority methods return None on their next
    /// check.
    /// </summary>
    public void Clear()
    {
        duration = 0f;
    }
}
