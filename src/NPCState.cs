/*
 * Base class for NPC behaviour states. Each state reports a Priority through GetNextPriority (to
 * be entered) and GetContinuePriority (to keep running), and receives Init, Start, Enter, Update
 * and Exit calls. The base handles the shared audio: an entry voice line or an alertness-change
 * line, an optional looping sound, a periodic mutter and an exit line. It also keeps a fail
 * lockout that starts from the last path error. Start runs after every Init, so a state can rely
 * on links that other states set up in Init.
 */
using UnityEngine;
using System;
using Pathfinding;
using RootMotion.FinalIK;

[Serializable]
public class NPCState
{
    protected NPCController npcController;
    /// <summary>
    /// Static, so one counter is shared by every NPCState instance of every subclass. Ids are
    /// handed out lazily on the first read of id: the first state read gets 1, the next gets 2, and
    /// so on.
    /// </summary>
    protected static int lastID = 0;

    public string enterAudioEvent;
    public string enterAudioEvent2;
    public string exitAudioEvent;
    public string animStartAudioEvent;
    public string loopAudioEvent;
    /// <summary>
    /// Holds the instance started in Enter so that Exit can stop it and set it back to null.
    /// </summary>
    WiseAudioPropagator.AudioInstance loopAudioInstance;

    /// <summary>
    /// An empty string disables the periodic line. A negative initialPeriodicAudio makes the first
    /// play wait a random delay between the min and max values instead of a fixed one.
    /// </summary>
    public string periodicAudioEvent = string.Empty;
    public float initialPeriodicAudio = -1f;
    public float minPeriodicAudio = 5f;
    public float maxPeriodicAUdio = 10f;
    /// <summary>
    /// A value of -1 switches the periodic check in Update off. Enter sets it on every entry.
    /// </summary>
    float nextPeriodicAudioTime;

    /// <summary>
    /// Subclasses override this to pick an audio tag. Null falls back to "npcvoice" in Enter, and
    /// likewise for the exit tag in Exit.
    /// </summary>
    virtual protected string enterAudioTag { get { return null; } }
    virtual protected string exitAudioTag { get { return null; } }
    protected float DEFAULT_FAIL_LOCKOUT_DURATION = 3f;

    /// <summary>
    /// The number of seconds after onPathError during which isInFailLockout returns true.
    /// </summary>
    public float failLockoutTime = 3f;
    private int m_id = -1;

    public bool enabled = true;
    [HideInInspector]
    public float entryTime = -1f;
    [HideInInspector]
    public float exitTime = -1f;
    /// <summary>
    /// A value of -1 means no path error has happened yet, so isInFailLockout returns false.
    /// </summary>
    protected float failTime = -1f;

    public int id
    {
        get 
        {
            if( m_id < 0 )
            {
                lastID++;
                m_id = lastID;
            }
            
            return m_id; 
        }
    }

    /// <summary>
    /// None (-1) is what each state returns when it does not want to run. The other values are
    /// spaced numbers that states return.
    /// </summary>
    public enum Priority
    {
        None = -1,
        Idle = 10,
        CurrentIdle = 20,
        PrioritizedWander = 22,
        Home = 25,
        Search = 30,
        Investigate = 40,
        Rage = 45,
        Aim = 50,
        Attack = 60,
        Withdraw = 70,
        Flee = 80,
        Shut = 82,
        Stun = 83,
        Inactive = 86,
        Die = 90,
    }

    /// <summary>
    /// Compared by order in Enter and in isCombatState: Low (0) &lt; Medium (1) &lt; High (2).
    /// </summary>
    public enum AlertnessLevel
    {
        None = -1,
        Low = 0,
        Medium,
        High,
    }

    public enum PlayerVisibility
    {
        Unimplemented = -1,
        False = 0,
        True = 1,
    }

    virtual public string GetName() { return "Invalid"; }
    virtual public void Init(NPCController npcController) 
    { 
        this.npcController = npcController; 
    }

    // called after Init callbacks have all occurred, in case this initializer depends on relationships being established.
    virtual public void Start()
    {
    }

    /// <summary>
    /// The base returns None for both, so a state that overrides neither never asks to run.
    /// </summary>
    virtual public Priority GetContinuePriority() { return Priority.None; }
    virtual public Priority GetNextPriority(NPCState currentState) { return Priority.None; }
    virtual public float GetNextWeighting() { return 1f; }

    virtual public void Update()
    {
        // A negative time means disabled. After the line plays, the next play is rescheduled at
        // random: with the defaults, a play at t=20 sets the next one between 25 and 30.
        if( nextPeriodicAudioTime >= 0f && Time.time >= nextPeriodicAudioTime )
        {
            npcController.playSpeechAudio(periodicAudioEvent, NPCController.SpeechPriority.MUTTER);
            nextPeriodicAudioTime = Time.time + UnityEngine.Random.Range(minPeriodicAudio, maxPeriodicAUdio);
        }
    }

    /// <summary>
    /// Records the entry time, clears any path left over from the previous state, releases enrage
    /// for non-combat states and picks at most one voice line. The state's own enter line comes
    /// first. Otherwise a line marks the alertness change from previousState, for example Search
    /// (Medium) to Pursue (High) plays upToHighAlertAudioEvent.
    /// </summary>
    virtual public void Enter(NPCState previousState) 
    {
        if( npcController.debug )
        {
            if( previousState != null )
                Debug.Log(Time.time + " (" + Mathf.RoundToInt(npcController.alertness) + "): " + previousState.GetType().Name + " -> " + this.GetType().Name);
            else
                Debug.Log(Time.time + " (" + Mathf.RoundToInt(npcController.alertness) + "): none  -> " + this.GetType().Name);
        }
        
        entryTime = Time.time;
        npcController.currentPathType = NPCController.PathType.NONE;
        // Clearing here stops the new state from following the previous state's movement.
        npcController.ClearPath();

        // release enrage
        if( isCombatState() == false )
            npcController.enraged = false;

        // play NPC audio
        if( enterAudioEvent != string.Empty ) 
        {
            // Combat states speak at HIGH priority, all others at LOW.
            npcController.playSpeechAudio(enterAudioEvent, isCombatState() ? NPCController.SpeechPriority.HIGH : NPCController.SpeechPriority.LOW, enterAudioTag != null ? enterAudioTag : "npcvoice");
            if( enterAudioEvent2 != string.Empty ) 
                npcController.playAudio(enterAudioEvent2);
        } 
        else if( npcController.upToHighAlertAudioEvent != string.Empty && previousState != null && GetAlertnessLevel() == AlertnessLevel.High && previousState.GetAlertnessLevel() < AlertnessLevel.High ) 
        {
            npcController.playSpeechAudio(npcController.upToHighAlertAudioEvent, NPCController.SpeechPriority.HIGH, "npcalerthigh");
        } 
        else if( npcController.upToMediumAlertAudioEvent != string.Empty && previousState != null && GetAlertnessLevel() == AlertnessLevel.Medium && previousState.GetAlertnessLevel() < AlertnessLevel.Medium ) 
        {
            npcController.playSpeechAudio(npcController.upToMediumAlertAudioEvent, NPCController.SpeechPriority.MEDIUM, "npcalertmedium");
        } 
        else if( npcController.downToLowAlertAudioEvent != string.Empty && previousState != null && GetAlertnessLevel() == AlertnessLevel.Low && previousState.GetAlertnessLevel() > AlertnessLevel.Low ) 
        {
            npcController.playSpeechAudio(npcController.downToLowAlertAudioEvent, NPCController.SpeechPriority.LOW, "npcalertlow");
        }

        if( loopAudioEvent != null )
        {
            // Started with the loop flag set; Exit stops it.
            loopAudioInstance = npcController.playAudio(loopAudioEvent, "npcvoice", true);
        }

        if( periodicAudioEvent != string.Empty )
        {
            // A non-negative initialPeriodicAudio gives a fixed first delay, for example 0 plays
            // on the first Update at or after entry.
            if( initialPeriodicAudio >= 0f )
            {
                nextPeriodicAudioTime = Time.time + initialPeriodicAudio;
            }
            else
            {
                nextPeriodicAudioTime = Time.time + UnityEngine.Random.Range(minPeriodicAudio, maxPeriodicAUdio);
            }
        }
        else
        {
            nextPeriodicAudioTime = -1f;
        }
    }

    virtual public void InformEnter(NPCState otherState) { }
    
    /// <summary>
    /// Plays the exit line, stops the loop sound and records exitTime.
    /// </summary>
    virtual public void Exit() 
    {
        if( exitAudioEvent != string.Empty ) {
            npcController.playSpeechAudio(exitAudioEvent , isCombatState() ? NPCController.SpeechPriority.HIGH : NPCController.SpeechPriority.LOW, exitAudioTag != null ? exitAudioTag : "npcvoice");
        }
        
        if( loopAudioInstance != null )
        {
            loopAudioInstance.Stop();
            loopAudioInstance = null;
        }
        exitTime = Time.time;
    }

    /// <summary>
    /// Starts the fail lockout window from the current time.
    /// </summary>
    virtual public void onPathError()
    {
        failTime = Time.time;
    }

    virtual public bool isInFailLockout()
    {
        // Example: a path error at t=10 with a lockout of 3 gives true up to and including t=13.
        return (failTime >= 0f && Time.time - failTime <= failLockoutTime);
    }

    virtual public void OnReachedDestination() { }
    /// <summary>
    /// Drops the stalled path. Subclasses add their own replanning after calling this.
    /// </summary>
    virtual public void OnPathStall() 
    {
        npcController.ClearPath();
    }
    virtual public void OnShoot() { }
    virtual public void OnAnimStart() 
    {
        // StunState returns false from canPlayAudio, which silences this sound while stunned.
        if( canPlayAudio() && animStartAudioEvent != null ) {
            npcController.playAudio(animStartAudioEvent, "npcvoice");
        }
    }
    virtual public void OnAnimEnd() { }
    virtual public NPCController.FacingGoal GetFacingGoal() { return NPCController.FacingGoal.MOVE_DIRECTION; }
    virtual public AlertnessLevel GetAlertnessLevel() { return AlertnessLevel.Low; }
    virtual public PlayerVisibility getPlayerVisibility() { return PlayerVisibility.Unimplemented; }
    virtual public bool hasBinaryAlertness() { return false; }

    /// <summary>
    /// Delegates the decay to the controller, for its current target.
    /// </summary>
    virtual public float getAlertnessDecay() { return npcController.getAlertnessDecay(npcController.currentTarget); }

    /// <summary>
    /// Returns a state to pass through before this one, or null for none. PursueState uses it to
    /// route through EnrageState.
    /// </summary>
    virtual public NPCState GetTransitionalState(NPCState currentState) 
    {
        return null;
    }

    /// <summary>
    /// By default only states at High alertness count as combat; subclasses may override this.
    /// </summary>
    virtual public bool isCombatState() { return GetAlertnessLevel() >= AlertnessLevel.High; }
    virtual public bool isDyingState() { return false; }
    virtual public bool isActive() { return true; }

    virtual public void OnDamage(FL_DamageInfo damageInfo) {}

    virtual public bool canPlayAudio() { return true; }

    virtual public void onSpawn(SpawnEventData data) {}
    virtual public void OnTargetChange(NPCTarget newTarget) {}
    virtual public float getMoveSpeed() { return -1f; }
    virtual public float rotationMultiplier() { return 1f; }

    virtual public bool canBeStunned() { return true; }
}
