using UnityEngine;

/// <summary>
/// A bomb slug: a creature carrying a bomb. It roams and, once fully alert with its target in sight
/// and close (SuicideState), sets its bomb off: a fuse sound that sends other NPCs running, then after
/// fuseTime the explosion, and the slug is gone in pieces.
/// </summary>
public class BombSlugController : NPCController
{
    [Header("States")]
    public RoamState roamState = new RoamState();
    public WanderState wanderState = new WanderState();
    public InvestigateState investigateState = new InvestigateState();
    public EnrageState enrageState = new EnrageState();
    public PursueState pursueState = new PursueState();
    public SuicideState suicideState = new SuicideState();
    public StunState stunState = new StunState();
    public DyingState dyingState = new DyingState();

    [Header("Bomb")]
    public GameObject explosionPrefab;
    public float fuseTime = 1f;
    public string fuseAudioEvent;
    public string explodeAudioEvent;

    float fuseStart = -1f;
    bool detonated;

    public BombSlugController()
    {
        idleState = new IdleState();
    }

    protected override void Awake()
    {
        base.Awake();

        roamState.Init(this);
        wanderState.Init(this);
        investigateState.Init(this);
        enrageState.Init(this);
        pursueState.Init(this);
        suicideState.Init(this);
        stunState.Init(this);
        dyingState.Init(this);

        addState(roamState);
        addState(wanderState);
        addState(investigateState);
        addState(enrageState);
        addState(pursueState);
        addState(suicideState);
        addState(stunState);
        addState(dyingState);
    }

    protected override void Update()
    {
        base.Update();

        if (detonated || currentAnimState != AnimState.Exploding) return;
        if (fuseStart < 0f)
        {
            fuseStart = Time.time;
            // Tagged as a bomb so NPCs that hear it flee from the slug.
            if (!string.IsNullOrEmpty(fuseAudioEvent)) playAudio(fuseAudioEvent, "bomb", false, true);
        }
        else if (Time.time - fuseStart >= fuseTime)
        {
            detonate();
        }
    }

    void detonate()
    {
        detonated = true;
        // The slug is the blast's source, as a mine's thrower is: it leaves the level at once, and its
        // object goes once the blast (on its first frame) has named it.
        if (explosionPrefab != null) Instantiate(explosionPrefab, transform.position, transform.rotation).SendMessage("SetSource", transform);
        if (!string.IsNullOrEmpty(explodeAudioEvent)) playAudio(explodeAudioEvent, "bombexplode", false, true);
        GenerateAllGibs();
        gameObject.SetActive(false);
        Destroy(gameObject, 1f);
    }
}
