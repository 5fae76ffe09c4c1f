using UnityEngine;

/// <summary>
/// A pirate boarder: a human enemy of the player's that wanders, investigates, pursues and shoots,
/// runs from bombs and can be stunned. One set to ignore the difficulty grows alert at its own base
/// rate whatever the difficulty.
/// </summary>
public class PirateController : NPCController
{
    [Header("States")]
    public WanderState wanderState = new WanderState();
    public InvestigateState investigateState = new InvestigateState();
    public EnrageState enrageState = new EnrageState();
    public PursueState pursueState = new PursueState();
    public AttackState attackState = new AttackState();
    public SearchState searchState = new SearchState();
    public FleeState fleeState = new FleeState();
    public StunState stunState = new StunState();
    public DyingState dyingState = new DyingState();

    public PirateController()
    {
        startTeam = Team.PIRATE;
        idleState = new IdleState();
    }

    protected override void Awake()
    {
        base.Awake();

        wanderState.Init(this);
        investigateState.Init(this);
        enrageState.Init(this);
        pursueState.Init(this);
        attackState.Init(this);
        searchState.Init(this);
        fleeState.Init(this);
        stunState.Init(this);
        dyingState.Init(this);

        addState(wanderState);
        addState(investigateState);
        addState(enrageState);
        addState(pursueState);
        addState(attackState);
        addState(searchState);
        addState(fleeState);
        addState(stunState);
        addState(dyingState);
    }

    public override float getAlertnessRate(NPCTarget target)
    {
        return ignoreDifficulty ? alertnessRate : base.getAlertnessRate(target);
    }
}
