using UnityEngine;

/// <summary>
/// A security robot: switched off until the level, a security trigger or a camera's alarm switches it
/// on, then it roams the ship hunting the player (investigating, pursuing, shooting, searching) until
/// security or power is shut down.
/// </summary>
public class SecurityRobotController : SecurityController
{
    [Header("States")]
    public RoamState roamState = new RoamState();
    public InvestigateState investigateState = new InvestigateState();
    public EnrageState enrageState = new EnrageState();
    public PursueState pursueState = new PursueState();
    public AttackState attackState = new AttackState();
    public SearchState searchState = new SearchState();
    public StunState stunState = new StunState();
    public DyingState dyingState = new DyingState();

    protected override void Awake()
    {
        base.Awake();

        roamState.Init(this);
        investigateState.Init(this);
        enrageState.Init(this);
        pursueState.Init(this);
        attackState.Init(this);
        searchState.Init(this);
        stunState.Init(this);
        dyingState.Init(this);

        addState(roamState);
        addState(investigateState);
        addState(enrageState);
        addState(pursueState);
        addState(attackState);
        addState(searchState);
        addState(stunState);
        addState(dyingState);
    }
}
