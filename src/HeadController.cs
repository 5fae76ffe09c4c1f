/*
 * Sets up an NPC with the same twelve inspector-assigned states as the grub, including a close
 * state. Awake runs the base setup, then passes this controller to each state's Init before
 * registering each one with addState. Everything else, room choice included, is inherited from
 * NPCController.
 */
using UnityEngine;

public class HeadController : NPCController {
    [Header("States")]
    public AttackState attackState;
    public DyingState dyingState;
    public InvestigateState investigateState;
    public PursueState pursueState;
    public WanderState wanderState;
    public RoamState roamState;
    public FleeState fleeState;
    public EnrageState enrageState;
    public RageState rageState;
    public SearchState searchState;
    public StunState stunState;
    public CloseState closeState;

    protected override void Awake() {
        base.Awake();

        // All twelve fields must be assigned in the inspector, since each is used here without a
        // null check.
        attackState.Init(this);
        dyingState.Init(this);
        investigateState.Init(this);
        pursueState.Init(this);
        wanderState.Init(this);
        roamState.Init(this);
        fleeState.Init(this);
        enrageState.Init(this);
        rageState.Init(this);
        searchState.Init(this);
        stunState.Init(this);
        closeState.Init(this);

        addState(attackState);
        addState(dyingState);
        addState(investigateState);
        addState(pursueState);
        addState(wanderState);
        addState(roamState);
        addState(fleeState);
        addState(enrageState);
        addState(rageState);
        addState(searchState);
        addState(stunState);
        addState(closeState);
    }
}
