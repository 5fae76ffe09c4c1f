/*
 * Adds an on/off layer to NPCController. switchedOn, set by an operator or a timer, and powered
 * are combined every frame in updateActivation, which runs before the base Update so that the rest
 * of the frame sees the new activationState. Switching passes through DEACTIVATING or ACTIVATING
 * for the configured number of seconds, and a reversal midway restarts the timer toward the other
 * side. The spawn setters jump straight to a final state with no transition. The subverted flag
 * changes team once Start has run.
 */
using UnityEngine;

/// <summary>
/// Base of the ship's security machines (turrets, cameras, security robots): an NPC of the security
/// team that can be switched off and on. It runs only while switched on and powered; switching takes
/// deactivationTime / activationTime seconds, and meanwhile (and while off) its InactiveState holds.
/// The level sets whether it starts on; a subverted one starts on the player's side.
/// </summary>
public class SecurityController : NPCController
{
    [Header("Security")]
    public InactiveState inactiveState = new InactiveState();
    public float activationTime = 1f;
    public float deactivationTime = 1f;

    bool switchedOn = true;
    bool powered = true;
    protected bool spawnActive = true;
    /// <summary>
    /// A value of -1 means no timed reactivation is pending.
    /// </summary>
    float reactivateTime = -1f;
    float transitionEnd;
    bool started;

    bool m_startSubverted;
    public bool startSubverted
    {
        get { return m_startSubverted; }
        set
        {
            m_startSubverted = value;
            // Before Start, only the flag is stored, and Start applies the team change, so setting
            // it early still takes effect.
            if (value && started) setTeam(Team.PLAYER);
        }
    }

    public bool hasPower { get { return powered; } }

    public SecurityController()
    {
        startTeam = Team.SECURITY;
        idleState = new IdleState();
    }

    protected override void Awake()
    {
        base.Awake();
        inactiveState.Init(this);
        addState(inactiveState);
    }

    protected override void Start()
    {
        base.Start();
        started = true;
        if (m_startSubverted) setTeam(Team.PLAYER);
    }

    protected override void Update()
    {
        updateActivation();
        base.Update();
    }

    public void setSpawnStateActive()
    {
        spawnActive = true;
        switchedOn = true;
        reactivateTime = -1f;
        activationState = ActivationState.ACTIVE;
    }

    public void setSpawnStateInactive()
    {
        spawnActive = false;
        switchedOn = false;
        reactivateTime = -1f;
        activationState = ActivationState.DEACTIVATED;
    }

    public virtual void activate()
    {
        switchedOn = true;
        reactivateTime = -1f;
    }

    public void deactivate(float duration)
    {
        // Already off with no timer counts as off for good, so a later timed deactivate does not
        // schedule a comeback: deactivate(-1) followed by deactivate(5) stays off.
        bool offForGood = !switchedOn && reactivateTime < 0f;
        switchedOn = false;
        if (duration < 0f)
            reactivateTime = -1f;
        else if (!offForGood)
            reactivateTime = Mathf.Max(reactivateTime, Time.time + duration);
    }

    public void losePower()
    {
        powered = false;
    }

    public void restorePower()
    {
        powered = true;
    }

    void updateActivation()
    {
        // An expired timer only switches the machine back on; it still needs power to become
        // active.
        if (reactivateTime >= 0f && Time.time >= reactivateTime)
        {
            reactivateTime = -1f;
            switchedOn = true;
        }
        bool on = switchedOn && powered;
        switch (activationState)
        {
        // NONE is treated like ACTIVE, so a controller that never set a state starts switching off
        // as soon as it is off or unpowered.
        case ActivationState.NONE:
        case ActivationState.ACTIVE:
            if (!on) beginSwitch(ActivationState.DEACTIVATING, deactivationTime);
            break;
        case ActivationState.ACTIVATING:
            if (!on) beginSwitch(ActivationState.DEACTIVATING, deactivationTime);
            else if (Time.time >= transitionEnd) activationState = ActivationState.ACTIVE;
            break;
        case ActivationState.DEACTIVATING:
            // Reversing mid-switch restarts the full activationTime from now, not the time left
            // over.
            if (on) beginSwitch(ActivationState.ACTIVATING, activationTime);
            else if (Time.time >= transitionEnd) activationState = ActivationState.DEACTIVATED;
            break;
        case ActivationState.DEACTIVATED:
            if (on) beginSwitch(ActivationState.ACTIVATING, activationTime);
            break;
        }
    }

    void beginSwitch(ActivationState state, float seconds)
    {
        activationState = state;
        transitionEnd = Time.time + seconds;
    }
}
