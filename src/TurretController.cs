using UnityEngine;

/// <summary>
/// A ship's gun turret: fixed in place, it sweeps its arc while nothing is in sight (ScanState) and
/// shoots at what it sees (AttackState), turning its gun rather than itself. It goes off with the
/// ship's power and when security is shut down; one the level left off stays off when the rest come
/// back on.
/// </summary>
public class TurretController : SecurityController
{
    [Header("States")]
    public ScanState scanState = new ScanState();
    public AttackState attackState = new AttackState();
    public StunState stunState = new StunState();
    public DyingState dyingState = new DyingState();

    protected override void Awake()
    {
        base.Awake();

        scanState.Init(this);
        attackState.Init(this);
        stunState.Init(this);
        dyingState.Init(this);

        addState(scanState);
        addState(attackState);
        addState(stunState);
        addState(dyingState);
    }

    public override void activate()
    {
        if (spawnActive) base.activate();
    }
}
