/*
 * Runs one non-player character each frame. It keeps a list of possible targets plus a separate
 * current target, scores how visible and shootable each one is, and raises or lowers alertness
 * from that. It picks the next behaviour state by priority and weighted chance, then steers along
 * A* paths through an RVO controller. Heard sounds are queued and handled only after a short lag.
 * A static registry of enabled controllers lets each NPC react when another starts, changes team
 * or is disabled. Awake must run before Start and OnEnable use the collections it creates.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using Pathfinding.RVO;
using I2.Loc;

public class NPCController : MonoBehaviour, FL_Events.IAudioHandler, FL_Events.ISpawnHandler {
	/******** STATIC ********/
	private static List<NPCController> _all;
	/// <summary>
	/// Created on first access and shared by every NPC. OnEnable adds to it and OnDisable removes
	/// from it, so it lists the controllers that are currently enabled.
	/// </summary>
	public static List<NPCController> all {
		get {
			if (_all == null) {
				_all = new List<NPCController>();
			}
			return _all;
		}
	}
	
	/******** FIELDS ********/
	public bool includeInSpawnerPool = true;
	public enum ActivationState { NONE, ACTIVE, DEACTIVATING, DEACTIVATED, ACTIVATING }
	public ActivationState activationState = ActivationState.ACTIVE;
	
	public Character.Gender gender;
	protected string m_firstName;
	/// <summary>
	/// The name is picked once by gender and then cached. A null or empty value counts as unset, so
	/// the next read picks a new random name.
	/// </summary>
	public virtual string firstName {
		get {
			if (m_firstName == null || m_firstName == string.Empty) {
				m_firstName = gender == Character.Gender.MALE ? Character.pickMaleFirstName() : Character.pickFemaleFirstName();
			}
			return m_firstName;
		}
	}
	protected string m_lastName;
	/// <summary>
	/// Joins a localized title with a random surname. The title is chosen 50/50 between the single
	/// and married form for the gender, and the result is cached like firstName.
	/// </summary>
	public virtual string lastName {
		get {
			if (m_lastName == null || m_lastName == string.Empty) {
				m_lastName = gender == Character.Gender.MALE ?
					ScriptLocalization.Get(Random.value > 0.5 ? "Title/MaleSingle" : "Title/MaleMarried") + " " + Character.pickSurname() :
					ScriptLocalization.Get(Random.value > 0.5 ? "Title/FemaleSingle" : "Title/FemaleMarried") + " " + Character.pickSurname();
			}
			return m_lastName;
		}
	}
	
	/* State */
	public const float ALERT_DAMAGE = 90;
	
	/// <summary>
	/// The least progress toward the current waypoint, in world units, that must be made in each
	/// pathStallTime window. Less progress than this reports OnPathStall to the state.
	/// </summary>
	public const float PATH_STALL_DISTANCE = 0.01f;
	public const int DEFAULT_RANDOM_PATH_SEARCH_LENGTH = 10000;
	/// <summary>
	/// How far ahead of the NPC the aim point of a RANDOM_FORWARD path is placed.
	/// </summary>
	public const int RANDOM_FORWARD_DISTANCE = 10;
	/// <summary>
	/// Length of the horizontal vector, pointing away from the threat, that sets the aim point of a
	/// flee path.
	/// </summary>
	public const int FLEE_DISTANCE = 10;
	/// <summary>
	/// Maps state name to state. Awake registers idleState first and addState adds the rest.
	/// Dictionary.Add throws on a duplicate name.
	/// </summary>
	protected Dictionary<string, NPCState> states;
	/// <summary>
	/// Reused buffer of candidate next states for Update. Only the first nextStateCount entries are
	/// valid in a given frame; entries after them are left over from earlier frames.
	/// </summary>
	private List<NPCState> nextStates = new List<NPCState>();
	private NPCState m_currentState;
	public NPCState currentState { get { return m_currentState; } set { m_currentState = value; } }
	protected Room currentRoom;
	protected Room lastRoom;
	
	/* Audio */
	private class QueuedAudioEvent {
		/// <summary>
		/// Pooled record of a heard sound and the time it arrived, so that the reaction can be held
		/// back by audioResponseLag.
		/// </summary>
		public AudioEventData eventData;
		public float queueTime;
		
		public QueuedAudioEvent() {
			eventData = new AudioEventData();
		}
		
		/// <summary>
		/// Reuses this record's own AudioEventData, passing the source to its clone method. It also
		/// stamps the arrival time that Update compares against audioResponseLag.
		/// </summary>
		public void init(AudioEventData sourceAudioEventData) {
			eventData.clone(sourceAudioEventData);
			queueTime = Time.time;
		}
	}
	
	/// <summary>
	/// FIFO of heard events still waiting out the lag. The spare queue below is a pool: Update puts
	/// handled records back into it and onAudioPlay takes them out, so a record is not allocated
	/// for every sound.
	/// </summary>
	private Queue<QueuedAudioEvent> pendingAudioEvents;
	private Queue<QueuedAudioEvent> spareAudioEvents;
		
	/* Animation */
	public AnimState currentAnimState;
	
	/* Movement */
	public enum PathType { NONE, DESTINATION, RANDOM, RANDOM_FORWARD, FLEE_FROM_POSITION, FLEE_FROM_OBJECT, RANDOM_TARGETED }
	public enum FacingGoal { MOVE_DIRECTION, TARGET }
	
	[HideInInspector]
	public Seeker seeker;
	private RVOController m_controller;
	public RVOController controller { get { return m_controller; } }
	private FL_Animator animator;
	private NPCShooter shooter;
	private RoomTracker roomTracker;
	private RoomTracker playerRoomTracker;
	private Projector shadowProjector;
	private VisionState visionState;
	public HealthBar healthBar;
	
	private GameObject m_player;
	public GameObject player { get { return m_player; } }
	private CharacterController m_playerController;
	public CharacterController playerController { get { return m_playerController; } }
	private FL_FPPlayerEventHandler m_playerEvent;
	public FL_FPPlayerEventHandler playerEvent { get { return m_playerEvent; } }
	
	[HideInInspector]
	public WiseAudioPropagator wiseAudio;
	
	/// <summary>
	/// Builds the localization key from the object name with the "(Clone)" suffix removed and the
	/// result trimmed. For example, "Guard(Clone)" gives the key "NPC/Guard".
	/// </summary>
	public string displayName { get { return ScriptLocalization.Get("NPC/" + name.Replace("(Clone)", string.Empty).Trim()); } }
	
	/* Targeting */
	public enum Team { UNDEFINED = -1, PLAYER, SENTINELS, SECURITY, NEUTRAL, DECOY, PIRATE }
	[Header("Targeting")]
	public Team startTeam = Team.SENTINELS;
	/// <summary>
	/// Starts as UNDEFINED, so Start's setTeam(startTeam) does the full target setup unless
	/// startTeam is itself UNDEFINED.
	/// </summary>
	private Team m_team = Team.UNDEFINED;
	public Team team { get { return m_team; } }
	
	private NPCTarget m_currentTarget;
	/// <summary>
	/// The state is notified while m_currentTarget still holds the old target, so it can compare
	/// old and new. The new target is then removed from targets, so the current target is never
	/// also in the list. Code that replaces the current target must addTarget it first, or it is
	/// lost.
	/// </summary>
	public NPCTarget currentTarget {
		get { return m_currentTarget; }
		set {
			if (currentState != null) currentState.OnTargetChange(value);
			m_currentTarget = value;
			if (value != null) targets.Remove(value);
		}
	}
	/// <summary>
	/// These helpers forward to the current target. With no current target they read as null or
	/// false, and writes are ignored.
	/// </summary>
	public Vector3? currentTargetSuspectedPosition {
		get { return currentTarget != null ? currentTarget.suspectedPosition : (Vector3?)null; }
		set { if (currentTarget != null) currentTarget.suspectedPosition = value; }
	}
	public bool currentTargetIsVisible() { return currentTarget != null ? currentTarget.visibility > 0 : false; }
	public bool currentTargetIsTargetable() { return currentTarget != null ? currentTarget.isTargetable() : false; }
	public bool currentTargetRotationIndependentTargetable { get { return currentTarget != null ? currentTarget.rotationIndependentTargetable : false; } }
	public Vector3? currentTargetAimTarget { get { return currentTarget != null ? currentTarget.aimTarget : (Vector3?)null; } }
	public Vector3? currentTargetAimTargetNoLead { get { return currentTarget != null ? currentTarget.aimTargetNoLead : (Vector3?)null; } }
	
	private bool m_disableRetargeting;
	public bool disableRetargeting { get { return m_disableRetargeting; } set { m_disableRetargeting = value; } }
	
	public float targetEvalInterval = 0.5f;
	private float lastTargetEvalTime = -1;
	
	public bool antagonizedByDamage = true;
	protected List<NPCTarget> targets;
	
	/// <summary>
	/// Checks the current target first, because the setter keeps the current target out of the
	/// targets list.
	/// </summary>
	public NPCTarget playerTarget {
		get {
			if (currentTarget != null && currentTarget.isPlayer) {
				return currentTarget;
			}
			return targets.Find(x => x.isPlayer);
		}
	}
	
	public bool targetsMines;
	
	/* Movement */
	[Header("Movement")]
	public float walkSpeed = 100;
	public float runSpeed = 200;
	public float rotationSpeed = 180;
	/// <summary>
	/// A negative value turns off the heading check in Update. A value of zero or more makes the
	/// NPC turn in place until its yaw is within this many degrees of the wanted heading.
	/// </summary>
	public float moveHeadingTolerance = -1;
	/// <summary>
	/// For example, rotationSpeed 180 with a state multiplier of 0.5 gives 90 degrees per second.
	/// </summary>
	public float stateRotationSpeed { get { return currentState != null ? rotationSpeed * currentState.rotationMultiplier() : rotationSpeed; } }
	public float waypointReachedMargin = 1;
	public float waypointSlowdownMargin = 1;
	public float nearWaypointSlowdownMultiplier = 1;
	public float pathStallTime = 1;
	public float repathDistance = 1;
	public float pathUpdateSeconds = 0.5f;
	public bool startScrambled;
	
	public float walkFootstepInterval = 1;
	public float runFootstepInterval = 0.5f;
	
	public float speedCapForAppliedForces = -1;
	
	public float footstepVolume = 1;
	
	/// <summary>
	/// Used as the graph mask for Seeker requests and nearest-node queries. pickAdjacentRoom ANDs
	/// it with each room's bitfield, and a room is allowed only if the result is non-zero.
	/// </summary>
	public int graphBitfield = 1;
	
	private Path m_path;
	public Path path {
		get { return m_path; }
		set { m_path = value; }
	}
	
	private float m_lastPathUpdateSeconds;
	public float lastPathUpdateSeconds {
		get { return m_lastPathUpdateSeconds; }
		set { m_lastPathUpdateSeconds = value; }
	}
	
	private bool m_pathing;
	public bool pathing {
		get { return m_pathing; }
		set { m_pathing = value; }
	}
	
	private int currentWaypoint;
	
	private float lastFootstep;
	
	private float lastStallCheckTime;
	private float lastStallCheckDistance;
	
	private PathType m_currentPathType;
	/// <summary>
	/// Setting the type also clears currentDestination. SetPathDestination therefore sets the type
	/// first and the destination after it.
	/// </summary>
	public PathType currentPathType {
		get { return m_currentPathType; }
		set {
			m_currentPathType = value;
			currentDestination = null;
		}
	}
	private Vector3? m_currentDestination;
	public Vector3? currentDestination {
		get { return m_currentDestination; }
		set { m_currentDestination = value; }
	}
	
	private Vector3? m_lastDestination;
	public Vector3? lastDestination {
		get { return m_lastDestination; }
		set { m_lastDestination = value; }
	}
	
	private int m_randomPathSearchLength;
	public int randomPathSearchLength {
		get { return m_randomPathSearchLength; }
		set { m_randomPathSearchLength = value; }
	}
	
	private GameObject fleePathFromObject;
	private Vector3? fleePathFromPosition;
	private Vector3? lastFleeFromPosition;
	
	private Vector3 randomPathTarget;
	
	private float randomPathAimStrength;
	private float fleeAimStrength = 1;
    
	/* Shooting */
	[Header("Shooting")]
	public float maxRange = -1;
	public float aimMargin = 20;
	private float firingRadius = 0.3f;
	public float minAttackTime = 1.0f;
	
	/* Awareness */
	[Header("Awareness")]
	public float lookMargin = 67.5f;
	public float secondaryLookMargin = 112.5f;
	
	/* Detection */
	public float secondaryVisibilityMultiplier = 0.1f;
	
	public float eyeHeight = 0.5f;
	public int lookRange = 15;
	public int maxLookRange = 30;
	
	public bool topVisibilityCheck = true;
	public bool topLeftVisibilityCheck = true;
	public bool topRightVisibilityCheck = true;
	public bool centerVisibilityCheck = true;
	
	public float alertnessRate = .5f;
	public float alertnessDecay = 5;
	public float[] alertnessRateDifficultyMultipliers;
	
	public float alertness;
	public float maxAlertness = 100;
	public float minAlertness;

	/* Turret */
	[Header("Turret")]
	public bool independentAimRotation = false;
	public GameObject aimingObject;
	public float aimRotationSpeed = 180;
	/// <summary>
	/// With independent aiming, this holds the aim rotation relative to the body and applies it to
	/// aimingObject on top of the local rotation captured in Awake. Without independent aiming,
	/// reads return identity and writes are ignored.
	/// </summary>
	public Quaternion localAimRotation {
		get { return independentAimRotation ? m_aimRotation : Quaternion.identity; }
		set {
			if (independentAimRotation) {
				Quaternion desiredLocalRotation = value;
				aimingObject.transform.localRotation = desiredLocalRotation * initialAimRotation;
				m_aimRotation = desiredLocalRotation;
			}
		}
	}
	
	private Quaternion m_aimRotation = Quaternion.identity;
	/// <summary>
	/// World-space aim direction. In turret mode the getter multiplies the stored offset by the
	/// body rotation and the setter removes the body rotation with its inverse, so writing a value
	/// and reading it back gives the same value. Otherwise it reads and writes the whole body's
	/// rotation.
	/// </summary>
	public Quaternion aimRotation {
		get {
			if (independentAimRotation) {
				return m_aimRotation * getTransform().rotation;
			}
			return getTransform().rotation;
		}
		set {
			if (independentAimRotation) {
				Quaternion desiredRotation = value * Quaternion.Inverse(getTransform().rotation);
				aimingObject.transform.localRotation = desiredRotation * initialAimRotation;
				m_aimRotation = desiredRotation;
			} else {
				getTransform().rotation = value;
			}
		}
	}
	private Quaternion initialAimRotation;
	
	[HideInInspector]
	public bool ignoreDifficulty;
	
	/* Rigidbody */
	private Rigidbody rigidBody;
	RigidbodyConstraints rbConstraints;
	
	private GameObject m_fleeFromObj;
	public GameObject fleeFromObj {
		get { return m_fleeFromObj; }
		set { m_fleeFromObj = value; }
	}
	protected bool m_enraged;
	protected WiseAudioPropagator.AudioInstance enragedAudioInstance;
	public bool missNextShot;
	/// <summary>
	/// The loop sound starts only on a false-to-true change when an event is set, and stops only on
	/// a true-to-false change. Becoming enraged sets missNextShot; calming down clears it; staying
	/// enraged leaves it as it is. damageHandler is told on every assignment, even when the value
	/// does not change.
	/// </summary>
	public virtual bool enraged {
		get { return m_enraged; }
		set {
			if (value && !m_enraged && enrageAudioLoopEvent != string.Empty) {
				enragedAudioInstance = wiseAudio.Play(enrageAudioLoopEvent, "npcenrage", true, false, 1.0f);
			} else if (!value && m_enraged && enragedAudioInstance != null) {
				wiseAudio.Stop(enragedAudioInstance);
			}
			if (damageHandler != null) {
				damageHandler.onEnrageChange(value);
			}
			if (!m_enraged && value) {
				missNextShot = true;
			} else if (!value) {
				missNextShot = false;
			}
			m_enraged = value;
		}
	}
	
	/// <summary>
	/// The base class reports -1 and ignores writes; subclasses may override both.
	/// </summary>
	public virtual int hackLevel {
		get { return -1; }
		set { }
	}
	
	/* Audio */
	public float audioAlertVolume = 0.1f;
	public float audioFootstepAlertVolume = 0.2f;
	public float audioResponseLag = 0.25f;
	public bool audioResponse = true;
	
	[Header("Audio")]
	public string upToHighAlertAudioEvent;
	public string upToMediumAlertAudioEvent;
	public string downToLowAlertAudioEvent;
	public string damageAudioEvent;
	public string deathAudioEvent;
	public string footstepAudioEvent;
	public string enrageAudioLoopEvent;
	public string alwaysAudioLoopEvent;
	protected WiseAudioPropagator.AudioInstance alwaysAudioLoopInstance;
	
	[System.Serializable]
	public class AnimAudio {
		public List<AnimState> animStates;
		public string audioEvent;
		public string exitAudioEvent;
		public string audioTag;
	}
	public List<AnimAudio> animAudios;
	
	private float lastDamageSoundTime;
	/// <summary>
	/// Least number of seconds between two damage sounds in OnDamage.
	/// </summary>
	private float DAMAGE_AUDIO_INTERVAL = 0.5f;
	
	private WiseAudioPropagator.AudioInstance currentSpeechAudioInstance;
	/// <summary>
	/// The order matters: playSpeechAudio lets a later member interrupt an earlier one, but not one
	/// of equal rank.
	/// </summary>
	public enum SpeechPriority { MUTTER, LOW, MEDIUM, HIGH, DEATH }
	private SpeechPriority currentSpeechPriority;
	
	public bool ignoreForCombatMusic;
	
	/* Launching */
	[Header("Launch")]
	public GameObject launchStandin;
	
	/* Idle */
	[Header("Idle")]
	public IdleState idleState;
	
	private Collider damageCollider;
	protected NPCDamageHandler damageHandler;
	
	[HideInInspector]
	public SpriteRenderer spriteRenderer;
	protected float m_materialization = 1;
	/// <summary>
	/// Crossing down to 0 or below disables the damage collider and shadow; crossing up to 1 or
	/// above enables them again. The damage multiplier is the square of the value as passed, so 0.5
	/// gives 0.25. The stored value and the sprite alpha are clamped to [0,1].
	/// </summary>
	public float materialization {
		get { return m_materialization; }
		set {
			if (materialization > 0 && value <= 0) {
				dematerialize();
			} else if (materialization < 1 && value >= 1) {
				materialize();
			}
			damageHandler.globalDamageMultiplier = Mathf.Pow(value, 2);
			if (materialization != value) {
				m_materialization = Mathf.Min(Mathf.Max(value, 0), 1);
				if (spriteRenderer != null) spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, materialization);
			}
		}
	}
	
	/* Slaves */
	private List<SlaveController> slaveControllers = new List<SlaveController>();
	protected bool slavesVisible;

	/* Debug */
	[Header("Config")]
	public bool debug;
	public bool debugTarget;
	
	[HideInInspector]
	public NPCTarget.PRIORITY targetingPriority = NPCTarget.PRIORITY.NORMAL;
	
	private Transform m_transform;
	private bool m_transformCached;
	
	/// <summary>
	/// Returns the component's transform and records it in m_transform the first time it is called.
	/// </summary>
	public Transform getTransform() {
		if (m_transformCached == false) {
			m_transform = transform;
			m_transformCached = true;
		}
		return transform;
	}

	/// <summary>
	/// Caches sibling and child components, creates the state dictionary, the target list and the
	/// audio queues, and resets path state. Start and OnEnable rely on all of these.
	/// </summary>
	protected virtual void Awake() {
		seeker = GetComponent<Seeker>();
		m_controller = GetComponent<RVOController>();
		animator = GetComponentInChildren<FL_Animator>();
		m_transform = transform;
		shooter = GetComponent<NPCShooter>();
		roomTracker = GetComponent<RoomTracker>();
		shadowProjector = GetComponentInChildren<Projector>();
		wiseAudio = GetComponent<WiseAudioPropagator>();
		visionState = GetComponent<VisionState>();
		healthBar = gameObject.GetComponentInChildren<HealthBar>();
		// If more than one child collider is on layer 15, the last one found becomes
		// damageCollider. Materialization later toggles that collider.
		Collider[] colliders = GetComponentsInChildren<Collider>();
		foreach (Collider collider in colliders) {
			if (collider.gameObject.layer == 15) {
				damageCollider = collider;
			}
		}
		damageHandler = GetComponent<NPCDamageHandler>();
		spriteRenderer = GetComponentInChildren<SpriteRenderer>();
		states = new Dictionary<string, NPCState>();
		// idleState must be assigned in the inspector. It is registered before any addState call,
		// so its name is already taken.
		idleState.Init(this);
		states.Add(idleState.GetName(), idleState);
		
		currentPathType = PathType.NONE;
		currentDestination = null;
		lastDestination = null;
		lastFleeFromPosition = null;
		lastPathUpdateSeconds = -1;
		path = null;
		
		pathing = false;
		currentAnimState = AnimState.None;
		lastDamageSoundTime = -1;
		
		pendingAudioEvents = new Queue<QueuedAudioEvent>();
		spareAudioEvents = new Queue<QueuedAudioEvent>();
		// The authored local pose of the aiming object is saved before any aim write, so later
		// turret rotations are applied relative to it.
		if (independentAimRotation) {
			initialAimRotation = aimingObject.transform.localRotation;
		}
		targets = new List<NPCTarget>();
		currentTarget = null;
		// CanTarget uses firingRadius as the sphere-cast radius. Without a BaseProjectile it is
		// the larger of the prefab's x and y scale times ProjectileScale; for example, scale (0.2,
		// 0.4) with ProjectileScale 0.5 gives 0.2. Without a shooter the default 0.3 is kept.
		if (shooter != null && shooter.ProjectilePrefab != null) {
			BaseProjectile bullet = shooter.ProjectilePrefab.GetComponent<BaseProjectile>();
			if (bullet != null) {
				firingRadius = bullet.GetSize();
			} else {
				firingRadius = Mathf.Max(shooter.ProjectilePrefab.transform.localScale.x, shooter.ProjectilePrefab.transform.localScale.y) * shooter.ProjectileScale;
			}
		}
		// The constraints are saved so that OnEnable can put them back after other code has
		// changed them.
		rigidBody = GetComponent<Rigidbody>();
		if (rigidBody != null) {
			rbConstraints = rigidBody.constraints;
		}
	}
	
	/// <summary>
	/// Needs PlayerPersistence to exist. setTeam builds the first target list against the player
	/// and the other NPCs, every registered state is started, and then every enabled NPC is told
	/// that this one has started.
	/// </summary>
	protected virtual void Start() {
		m_player = PlayerPersistence.instance.gameObject;
		m_playerController = m_player.GetComponent<CharacterController>();
		m_playerEvent = m_player.GetComponent<FL_FPPlayerEventHandler>();
		playerRoomTracker = m_player.GetComponent<RoomTracker>();
		setTeam(startTeam);
		if (startScrambled) ExecuteEvents.ExecuteHierarchy(gameObject, new ScrambleEventData(EventSystem.current, gameObject, 60000), FL_Events.onScramble);
		foreach (KeyValuePair<string, NPCState> entry in states) {
			entry.Value.Start();
		}
		// This NPC is included in the list; onNPCStart skips itself by comparing with this. The
		// call lets NPCs that are already running add this one as a target if their team wants it.
		foreach (NPCController npc in NPCController.all) {
			npc.onNPCStart(this);
		}
	}
	
	/// <summary>
	/// For example, a controller center height of 1 and an eyeHeight of 0.5 put the eyes 1.5 units
	/// above the pivot.
	/// </summary>
	public Vector3 getEyePosition() {
		return getTransform().position + new Vector3(0, (controller != null ? controller.center.y : 0) + eyeHeight, 0);
	}
	
	/// <summary>
	/// Returns a visibility from 0 to 100 that ignores which way the NPC faces. The early exits
	/// are: out of range, inactive, a dead player, a state override, or blocked vision. After that,
	/// rays from the eye score the target and the result falls off with distance.
	/// </summary>
	public float getRotationIndependentVisibility(NPCTarget target) {
		float lookRangeFinal = lookRange;
		float maxLookRangeFinal = maxLookRange;
		// The campaign vision-range modifier replaces both ranges only while there is no state or
		// alertness is below Medium. Once the NPC is alert, the authored ranges apply again.
		if (currentState == null || currentState.GetAlertnessLevel() < NPCState.AlertnessLevel.Medium) {
			if (CampaignMode.hasModifier(CampaignMode.Modifier.Key.MONSTER_VISION_RANGE_OVERRIDE)) {
				lookRangeFinal = maxLookRangeFinal = CampaignMode.getModifier(CampaignMode.Modifier.Key.MONSTER_VISION_RANGE_OVERRIDE).value;
			}
		}
		if (maxLookRangeFinal <= 0) {
			return 0;
		}
		if (!isActive()) {
			return 0;
		}
		Vector3 eyePosition = getEyePosition();
		float dist = (target.position - eyePosition).magnitude;
		if (dist > maxLookRangeFinal) {
			return 0;
		}
		if (target.isPlayer && playerEvent.Dead.Active) {
			return 0;
		}
		
		float maxVisibility = 100;
		RaycastHit hit;
		// For the player, the state can decide visibility outright. That skips the raycasts and
		// the distance falloff, though the range checks above still apply.
		if (currentState != null && target.isPlayer) {
			NPCState.PlayerVisibility stateResult = currentState.getPlayerVisibility();
			if (stateResult != NPCState.PlayerVisibility.Unimplemented) {
				return stateResult == NPCState.PlayerVisibility.True ? maxVisibility : 0;
			}
		}

		Vector3 direction = target.position + target.center - eyePosition;
		
		// Blocked vision hides only targets at least obscuredVisionMin away, measured to the
		// target's center.
		if (visionState != null && visionState.isVisionBlocked() && direction.magnitude >= visionState.obscuredVisionMin) {
			return 0;
		}
		
		int visibilityPoints = 0;
		// A player with the low-profile trait is tested against a different blocker mask.
		int playerBlockageMask = target.isPlayer && playerEvent.HasTrait.Send(CharacterTrait.Tag.LOW_PROFILE) ? 
				FL_Layer.Mask.NPCLowVisVisionBlockers : FL_Layer.Mask.NPCVisionBlockers;
		// A ray counts as clear if it hits nothing or hits something inside the target's own
		// hierarchy. A clear ray to the center scores 4 points; otherwise a clear ray to the upper
		// point scores 3. If both fail, each clear side ray adds 1, for at most 2.
		if (centerVisibilityCheck) {
			if (!Physics.Raycast(eyePosition, direction, out hit, direction.magnitude, playerBlockageMask) || 
				hit.collider.transform.IsChildOf(target.targetObject.transform)) {
				visibilityPoints = 4;
			}
		}
		
		if (visibilityPoints == 0) {
			Vector3 topPosition = target.position + target.center + new Vector3(0, target.height / 3, 0);
			Vector3 topDirection = topPosition - eyePosition;
			
			if (topVisibilityCheck) {
				if (!Physics.Raycast(eyePosition, topDirection, out hit, topDirection.magnitude, playerBlockageMask) ||
					hit.collider.transform.IsChildOf(target.targetObject.transform)) {
					visibilityPoints = 3;
				}
			}

			if (visibilityPoints == 0) {
				// The side points are offset sideways by two thirds of the target radius, using
				// the eye-to-target direction turned a quarter turn about the vertical axis in
				// each direction.
				Vector3 topLeftPosition = topPosition + Quaternion.AngleAxis(90, Vector3.up) * direction.normalized * target.radius * 0.67f;
				topDirection = topLeftPosition - eyePosition;
				
				if (topLeftVisibilityCheck) {
					if (!Physics.Raycast(eyePosition, topDirection, out hit, topDirection.magnitude, playerBlockageMask) ||
						hit.collider.transform.IsChildOf(target.targetObject.transform)) {
						visibilityPoints++;
					}
				}
				
				Vector3 topRightPosition = topPosition + Quaternion.AngleAxis(-90, Vector3.up) * direction.normalized * target.radius * 0.67f;
				topDirection = topRightPosition - eyePosition;
				
				if (topRightVisibilityCheck) {
					if (!Physics.Raycast(eyePosition, topDirection, out hit, topDirection.magnitude, playerBlockageMask) ||
						hit.collider.transform.IsChildOf(target.targetObject.transform)) {
						visibilityPoints++;
					}
				}
			}
		}
		
		if (visibilityPoints < 1) {
			return 0;
		}
		
		// The normalized distance is 0 inside lookRange and rises linearly to 1 at the maximum
		// range.
		float normalizedDistance;
		if (dist < lookRangeFinal) {
			normalizedDistance = 0;
		} else {
			normalizedDistance = (dist - lookRangeFinal) / (maxLookRangeFinal - lookRangeFinal);
		}
		
		// Each missing point below 4 removes 10 percent. For example, with lookRange 15,
		// maxLookRange 30 and dist 20 with only the top ray clear: 1 - (5/15 + 0.1) is about
		// 0.567, so visibility is about 56.7.
		maxVisibility *= Mathf.Max(1 - (normalizedDistance + 0.1f * (4 - visibilityPoints)), 0);
		return maxVisibility;
	}

	/// <summary>
	/// A negative maxRange means no range limit. The shot is tested along the exact aim vector and
	/// is blocked only by a hit outside the target's hierarchy.
	/// </summary>
	private bool CanTarget(Vector3 firingPosition, NPCTarget target, Vector3 aimTarget) {
		if (maxRange >= 0) {
			if ((aimTarget - firingPosition).magnitude > maxRange) {
				return false;
			}
		}
	
		Vector3 targetVector = aimTarget - firingPosition;
		RaycastHit hit;
		
		// A positive firingRadius uses a sphere cast so that the projectile's size is checked. A
		// radius of zero or less falls back to a thin ray.
		if (firingRadius > 0) {
			if (Physics.SphereCast(firingPosition, firingRadius, targetVector, out hit, targetVector.magnitude, FL_Layer.Mask.NPCTargetingBlockers)
				&& hit.collider.gameObject.transform.IsChildOf(target.targetObject.transform) == false) {
				return false;
			}
			return true;
		}
		
		if (Physics.Raycast(firingPosition, targetVector, out hit, targetVector.magnitude, FL_Layer.Mask.NPCTargetingBlockers)
			&& hit.collider.gameObject.transform.IsChildOf(target.targetObject.transform) == false) {
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Compares the horizontal heading to the target with aimRotation. Inside lookMargin the target
	/// gets full raycast visibility. Between lookMargin and secondaryLookMargin it gets that
	/// visibility times secondaryVisibilityMultiplier. Beyond that it gets 0. With the defaults, a
	/// target 90 degrees off gets 10 percent.
	/// </summary>
	protected void UpdateTargetVisibility(NPCTarget target) {
		Vector3 headingVector = target.targetObject.transform.position - getTransform().position;
		Quaternion headingRotation = Quaternion.LookRotation(new Vector3(headingVector.x, 0, headingVector.z));
		float angle = Quaternion.Angle(headingRotation, aimRotation);
		if (angle <= lookMargin) {
			target.inLookArc = true;
			target.inSecondaryLookArc = angle <= secondaryLookMargin;
			target.visibility = getRotationIndependentVisibility(target);
		} else {
			target.inLookArc = false;
			if (angle <= secondaryLookMargin) {
				target.inSecondaryLookArc = true;
				target.visibility = getRotationIndependentVisibility(target) * secondaryVisibilityMultiplier;
			} else {
				target.inSecondaryLookArc = false;
				target.visibility = 0;
			}
		}
		
		// Any positive visibility moves the suspected position to the target's true position.
		// Otherwise the last suspicion is kept.
		if (target.visibility > 0) {
			target.suspectedPosition = target.position;
		}
	}

	/// <summary>
	/// Only runs while a suspected position exists. It tries aim points in order: center, upper
	/// third, the left and right side offsets, and for the player the main camera. The first one
	/// CanTarget accepts is used; if none is accepted, both aim fields are cleared.
	/// </summary>
	protected void UpdateTargetTargetability(NPCTarget target) {
		if (target.suspectedPosition != null) {
			// Fires from the projectile spawn point when there is one, otherwise from the pivot
			// raised by the controller center height.
			Vector3 firingPosition = shooter != null && shooter.ProjectileSpawnPoint != null ? shooter.ProjectileSpawnPoint.transform.position : getTransform().position + (controller != null ? new Vector3(0, controller.center.y, 0) : new Vector3(0, 0, 0));

			target.aimTarget = target.position + target.center;
			target.rotationIndependentTargetable = CanTarget(firingPosition, target, target.aimTarget.Value);

			if (!target.rotationIndependentTargetable) {
				target.aimTarget = target.position + target.center + new Vector3(0, target.height/3, 0);
				target.rotationIndependentTargetable = CanTarget(firingPosition, target, target.aimTarget.Value);
			}

			if (!target.rotationIndependentTargetable) {
				Vector3 direction = new Vector3(target.position.x, 0, target.position.z) 
					- new Vector3(getTransform().position.x, 0, getTransform().position.z);
				target.aimTarget = target.position + target.center + new Vector3(0, target.height/3, 0) + Quaternion.AngleAxis(90, Vector3.up) * direction.normalized * target.radius * 0.67f;
				target.rotationIndependentTargetable = CanTarget(firingPosition, target, target.aimTarget.Value);

				if (!target.rotationIndependentTargetable) {
					target.aimTarget = target.position + target.center + new Vector3(0, target.height/3, 0) + Quaternion.AngleAxis(-90, Vector3.up) * direction.normalized * target.radius * 0.67f;
					target.rotationIndependentTargetable = CanTarget(firingPosition, target, target.aimTarget.Value);
				}
			}
            if (!target.rotationIndependentTargetable && target.isPlayer) {
                target.aimTarget = PlayerPersistence.instance.getMainCamera().transform.position;
                target.rotationIndependentTargetable = CanTarget(firingPosition, target, target.aimTarget.Value);
            }

            // The point is saved before lead is added, so callers can choose between the aim with
            // lead and the aim without it.
            target.aimTargetNoLead = target.aimTarget;

			// Lead is target velocity times distance divided by projectile speed, times a random
			// factor between 0.5 and 1.5. For example, 4 units/s at distance 10 with projectile
			// speed 20 gives 2 units times that factor.
			if (target.rotationIndependentTargetable) {
				if (shooter != null && shooter.ProjectilePrefab != null) {
					Projectile projectile = shooter.ProjectilePrefab.GetComponent<Projectile>();
					if (projectile != null) {
						target.aimTarget = target.aimTarget + (Random.value + 0.5f) * target.velocity * (target.position - getTransform().position).magnitude / projectile.speed;
					}
				}
			} else {
				target.aimTarget = null;
				target.aimTargetNoLead = null;
			}
		} else {
			target.rotationIndependentTargetable = false;
			target.aimTarget = null;
			target.aimTargetNoLead = null;
		}
	}

	public void UpdateTarget(NPCTarget target) {
		// A target with no NPCController, such as the player or a mine child, is judged as team
		// PLAYER. A target that is no longer hostile is dropped, yet it is still stamped below.
		if (isHostileTo(m_team, target.targetController != null ? target.targetController.team : NPCController.Team.PLAYER)) {
			UpdateTargetVisibility(target);
			UpdateTargetTargetability(target);
		} else {
			RemoveTarget(target);
		}
		target.lastUpdateTime = Time.time;
	}
	
	/// <summary>
	/// Checks the current target first, because it is kept out of the list. Matching is by
	/// GameObject, and the first match is returned.
	/// </summary>
	public NPCTarget FindTarget(GameObject targetObject) {
		if (currentTarget != null && currentTarget.targetObject == targetObject) {
			return currentTarget;
		}
		return targets.Find(x => x.targetObject == targetObject);
	}
	
	/// <summary>
	/// Clearing through the setter notifies the state. The list removal is by reference, not by
	/// object.
	/// </summary>
	public void RemoveTarget(NPCTarget target) {
		if (currentTarget == target) {
			currentTarget = null;
		}
		targets.RemoveAll(x => x == target);
	}

	/// <summary>
	/// A static buffer shared by every NPC. It is rebuilt from scratch inside each Update call and
	/// only read during that call.
	/// </summary>
	private static List<NPCTarget> viableTargets = new List<NPCTarget>();
	/// <summary>
	/// The base class accepts every target. When an override returns false, Update moves the
	/// current target back into the list and leaves the slot empty.
	/// </summary>
	public virtual bool wantsToTarget(NPCTarget target) {
		return true;
	}

	/// <summary>
	/// Removes duplicates by GameObject against the list only. A new NPCTarget for an object that
	/// is already listed is thrown away and the existing record, with its state, is kept.
	/// </summary>
	private void addTarget(NPCTarget target) {
		foreach (NPCTarget t in targets) {
			if (t.targetObject == target.targetObject) {
				return;
			}
		}
		targets.Add(target);
	}

	protected virtual void Update() {
		// lastRoom is kept so that pickAdjacentRoom can avoid going straight back to it.
		if (roomTracker != null && currentRoom != roomTracker.currentRoom) {
			lastRoom = currentRoom;
			currentRoom = roomTracker.currentRoom;
		}
		
		// Handles events in arrival order once they are older than audioResponseLag. With a lag of
		// 0.25, a sound heard at 10.0 is handled on the first frame after 10.25. Each handled
		// record goes back to the spare pool.
		while (pendingAudioEvents.Count > 0 && Time.time - pendingAudioEvents.Peek().queueTime > audioResponseLag) {
			QueuedAudioEvent queuedEvent = pendingAudioEvents.Dequeue();
			processAudioEvent(queuedEvent.eventData);
			spareAudioEvents.Enqueue(queuedEvent);
		}
		
		if (currentTarget != null && !wantsToTarget(currentTarget)) {
			addTarget(currentTarget);
			currentTarget = null;
		}

		// The current target is refreshed every frame. Of the listed targets, only the one
		// refreshed least recently is updated each frame, so each frame refreshes at most two
		// targets.
		if (currentTarget != null) {
			UpdateTarget(currentTarget);
		}
		if (targets.Count > 0) {
			targets.Sort((a, b) => { return a.lastUpdateTime.CompareTo(b.lastUpdateTime); });
			UpdateTarget(targets[0]);
		}
		// An insertion sort: each viable target goes before the first entry it compares at or
		// below. Index 0 is therefore the entry with the lowest compareTo, which the code below
		// treats as preferred.
		viableTargets.Clear();
		foreach (NPCTarget target in targets) {
			if (!target.isViable(this)) {
				continue;
			}
			bool inserted = false;
			for (int i = 0; i < viableTargets.Count; i++) {
				if (target.compareTo(viableTargets[i], this) <= 0) {
					viableTargets.Insert(i, target);
					inserted = true;
					break;
				}
			}
			if (!inserted) {
				viableTargets.Add(target);
			}
		}
		
		// Switching away from a current target is limited to once per targetEvalInterval. A
		// lastTargetEvalTime of -1, set by OnDamage and ResetNPCTargetPriorities, forces an
		// immediate check. The old target goes back into the list before it is replaced.
		if (currentTarget != null && viableTargets.Count > 0) {
			if (lastTargetEvalTime < 0 || Time.time - lastTargetEvalTime > targetEvalInterval) {
				lastTargetEvalTime = Time.time;
				if (!disableRetargeting && currentTarget.compareTo(viableTargets[0], this) > 0) {
					addTarget(currentTarget);
					currentTarget = viableTargets[0];
				}
			}
		}
		// With no current target, the best viable one is taken at once, with no interval.
		if (currentTarget == null && viableTargets.Count > 0) {
			currentTarget = viableTargets[0];
		}
		
		// In continuous mode alertness rises by visibility cubed / 10000 times the rate per
		// second. At visibility 100 and rate 0.5 that is 50 per second; at visibility 50 it is
		// 6.25. While the target is unseen it decays, and the value is always clamped to
		// [minAlertness, maxAlertness]. Binary states jump straight to one end.
		if (currentTarget != null) {
			if (currentState == null || !currentState.hasBinaryAlertness()) {
				if (currentTarget.visibility > 0) {
					alertness = Mathf.Max(Mathf.Min(alertness + Mathf.Pow(currentTarget.visibility, 3)/10000 * getAlertnessRate(currentTarget) * Time.deltaTime, maxAlertness), minAlertness);
				} else {
					alertness = Mathf.Max(Mathf.Min(alertness - (currentState != null ? currentState.getAlertnessDecay() : getAlertnessDecay(currentTarget)) * Time.deltaTime, maxAlertness), minAlertness);
				}
			} else {
				alertness = currentTarget.visibility > 0 ? maxAlertness : minAlertness;
			}
			
			// At alertness 0 or below the suspicion is dropped. With a positive minAlertness this
			// cannot happen.
			if (alertness <= 0) {
				currentTarget.suspectedPosition = null;
			}
		} else {
			alertness = minAlertness;
		}
		
		if (debugTarget) {
			Debug.Log("Current target: " + (currentTarget != null ? currentTarget.targetObject.name : "null"));
		}
		
		// There is no state on the first frame or after OnDisable set it to null, so idle is
		// entered.
		if (currentState == null) {
			SetState(idleState);
		}
		// A candidate must beat the current state's continue priority by at least one step. Among
		// the candidates only the highest priority is kept, and ties are collected. For example,
		// with continue priority P and states at P+1, P+2 and P+2, the two P+2 states compete.
		NPCState.Priority bestPriority = currentState.GetContinuePriority();
		int nextStateCount = 0;
		NPCState.Priority last = bestPriority + 1;
		foreach (KeyValuePair<string, NPCState> entry in states) {
			NPCState state = entry.Value;
			if (state == currentState || state.GetNextWeighting() == 0) {
				continue;
			}
			
			NPCState.Priority priority = state.GetNextPriority(currentState);
			if (priority > last) {
				last = priority;
				nextStateCount = 1;
				while (nextStateCount > nextStates.Count) {
					nextStates.Add(null);
				}
				nextStates[nextStateCount - 1] = state;
				continue;
			}
			if (priority == last) {
				nextStateCount++;
				while (nextStateCount > nextStates.Count) {
					nextStates.Add(null);
				}
				nextStates[nextStateCount - 1] = state;
				continue;
			}
		}
		
		// Weighted pick: the loop adds weights until the total reaches rand. With weights 1 and 3
		// and rand 2.5, the running total is 1 after the first and 4 after the second, so the
		// second is picked. A rand of exactly 0 leaves next null, and no change happens that
		// frame.
		if (nextStateCount > 0) {
			float totalWeighting = 0;
			for (int i = 0; i < nextStateCount; i++) {
				totalWeighting += nextStates[i].GetNextWeighting();
			}
			if (totalWeighting > 0) {
				float rand = Random.Range(0f, totalWeighting);
				NPCState next = null;
				float cumulative = 0;
				for (int i = 0; rand > cumulative && i < nextStateCount; i++) {
					next = nextStates[i];
					cumulative += next.GetNextWeighting();
				}
				if (next != null) {
					// If the chosen state names a transitional state for leaving the current one,
					// that state is entered instead.
					NPCState transitional = next.GetTransitionalState(currentState);
					if (transitional == null) {
						SetState(next);
					} else {
						SetState(transitional);
					}
				}
			}
		}
		
		currentState.Update();
		
		// Steering needs an RVO controller. The pathing flag stops a new request from starting
		// until onPathReady has answered the last one.
		if (controller != null) {
			if (currentPathType != PathType.NONE) {
				if (!pathing) {
					switch (currentPathType) {
					case PathType.DESTINATION:
						// Because && binds tighter than ||, this repaths when there is no path at
						// all, or when pathUpdateSeconds have passed and the destination has moved
						// more than repathDistance since the last request. With repathDistance 1,
						// a move of 0.5 keeps the current path.
						if (path == null || Time.time - lastPathUpdateSeconds > pathUpdateSeconds
						    && lastDestination != null && (lastDestination - currentDestination).Value.magnitude > repathDistance) {
							ClearPath();
							lastDestination = currentDestination;
							pathing = true;
							seeker.StartPath(getTransform().position, currentDestination.Value, onPathReady, graphBitfield);
						}
						break;
					// Random and flee-from-object paths are only requested when no path is held. A
					// new one starts after the current path is finished or cleared.
					case PathType.RANDOM:
						if (path == null) {
							ClearPath();
							pathing = true;
							RandomPath randomPath = RandomPath.Construct(getTransform().position, randomPathSearchLength);
							seeker.StartPath(randomPath, onPathReady, graphBitfield);
						}
						break;
					case PathType.RANDOM_FORWARD:
						if (path == null) {
							ClearPath();
							pathing = true;
							RandomPath randomPath = RandomPath.Construct(getTransform().position, randomPathSearchLength);
							// aimStrength controls how strongly the random search is pulled toward
							// a point RANDOM_FORWARD_DISTANCE ahead of the NPC.
							randomPath.aim = getTransform().position + getTransform().forward * RANDOM_FORWARD_DISTANCE;
							randomPath.aimStrength = randomPathAimStrength;
							seeker.StartPath(randomPath, onPathReady, graphBitfield);
						}
						break;
					case PathType.RANDOM_TARGETED:
						if (path == null) {
							ClearPath();
							pathing = true;
							RandomPath randomPath = RandomPath.Construct(getTransform().position, randomPathSearchLength);
							randomPath.aim = randomPathTarget;
							randomPath.aimStrength = randomPathAimStrength;
							seeker.StartPath(randomPath, onPathReady, graphBitfield);
						}
						break;
					case PathType.FLEE_FROM_OBJECT:
						if (path == null) {
							ClearPath();
							pathing = true;
							RandomPath randomPath = RandomPath.Construct(getTransform().position, randomPathSearchLength);
							if (fleePathFromObject != null) {
								// The aim point is the NPC's position plus FLEE_DISTANCE along the
								// flat direction from the threat to the NPC. With the NPC at the
								// origin and the threat at (3,0,4), the aim is (-6,0,-8). With no
								// object set, the search is a plain random one.
								randomPath.aim = getTransform().position + new Vector3(getTransform().position.x - fleePathFromObject.transform.position.x, 0, getTransform().position.z - fleePathFromObject.transform.position.z).normalized * FLEE_DISTANCE;
								randomPath.aimStrength = fleeAimStrength;
							}
							seeker.StartPath(randomPath, onPathReady, graphBitfield);
						}
						break;
					case PathType.FLEE_FROM_POSITION:
						// Uses the same timed repath rule as DESTINATION, but compares the flee
						// position with the one used for the last request.
						if (path == null || (Time.time - lastPathUpdateSeconds > pathUpdateSeconds
						    && lastFleeFromPosition != null && fleePathFromPosition != null && (lastFleeFromPosition - fleePathFromPosition).Value.magnitude > repathDistance)) {
							ClearPath();
							lastFleeFromPosition = fleePathFromPosition;
							pathing = true;
							RandomPath randomPath = RandomPath.Construct(getTransform().position, randomPathSearchLength);
							if (fleePathFromPosition != null) {
								randomPath.aim = getTransform().position + new Vector3(getTransform().position.x - fleePathFromPosition.Value.x, 0, getTransform().position.z - fleePathFromPosition.Value.z).normalized * FLEE_DISTANCE;
								randomPath.aimStrength = fleeAimStrength;
							}
							seeker.StartPath(randomPath, onPathReady, graphBitfield);
						}
						break;
					}
				}

				Vector3 offset = Vector3.zero;
				// Distances are measured on the horizontal plane. Several waypoints can be passed
				// in one frame. Going past the last waypoint clears the path, sets the type to
				// NONE, which also clears the destination, and tells the state. Each waypoint
				// passed resets the stall baseline.
				if (path != null) {
					float distanceToGo = Vector3.Distance(new Vector3(getTransform().position.x, 0, getTransform().position.z), new Vector3(path.vectorPath[currentWaypoint].x, 0, path.vectorPath[currentWaypoint].z));
					while (distanceToGo < waypointReachedMargin && path != null) {
						currentWaypoint++;
						if (currentWaypoint >= path.vectorPath.Count) {
							ClearPath();
							currentPathType = NPCController.PathType.NONE;
							currentState.OnReachedDestination();
						} else {
							distanceToGo = Vector3.Distance(new Vector3(getTransform().position.x, 0, getTransform().position.z), new Vector3(path.vectorPath[currentWaypoint].x, 0, path.vectorPath[currentWaypoint].z));
							lastStallCheckTime = Time.time;
							lastStallCheckDistance = Vector3.Distance(new Vector3(getTransform().position.x, 0, getTransform().position.z), new Vector3(path.vectorPath[currentWaypoint].x, 0, path.vectorPath[currentWaypoint].z));
						}
					}
					
					// Checks progress once every pathStallTime seconds. Going from 5.000 to 4.995
					// is less than PATH_STALL_DISTANCE and counts as a stall.
					if (path != null && Time.time - lastStallCheckTime > pathStallTime) {
						lastStallCheckTime = Time.time;
						if (lastStallCheckDistance - distanceToGo < PATH_STALL_DISTANCE) {
							currentState.OnPathStall();
						}
						lastStallCheckDistance = distanceToGo;
					}

					if (path != null) {
						// offset is the flat unit vector toward the waypoint, scaled by the
						// state's move speed when that is zero or more. Otherwise it uses
						// walkSpeed during Walking and runSpeed times the campaign run-scale
						// modifier for any other animation. The result is handed to
						// controller.Move.
						offset = new Vector3(path.vectorPath[currentWaypoint].x - getTransform().position.x, 0, path.vectorPath[currentWaypoint].z - getTransform().position.z).normalized;
						offset *= currentState != null && currentState.getMoveSpeed() >= 0 ? currentState.getMoveSpeed() : 
							currentAnimState == AnimState.Walking ? walkSpeed : runSpeed * CampaignMode.getModifier(CampaignMode.Modifier.Key.NPC_RUN_SCALE).value;
						
						if (distanceToGo < waypointSlowdownMargin) {
							offset *= nearWaypointSlowdownMultiplier;
						}
						
						// AnimState.None uses the run interval and every other state the walk
						// interval. No footsteps are played while enraged.
						float footstepInterval = currentAnimState == AnimState.None ? runFootstepInterval : walkFootstepInterval;
						if (wiseAudio != null && footstepAudioEvent != null && Time.time - lastFootstep > footstepInterval && !enraged) {
							wiseAudio.Play(footstepAudioEvent, "npcfootstep");
							lastFootstep = Time.time;
						}
						
						Quaternion targetRotation;
						// The NPC faces the target only when the state asks for it, a suspected
						// position exists and there is no turret aiming. Otherwise it faces the
						// way it is moving.
						if (currentState.GetFacingGoal() == FacingGoal.TARGET && currentTarget != null && currentTarget.suspectedPosition != null && independentAimRotation == false) {
							Vector3 vectorToTarget = currentTarget.suspectedPosition.Value - getTransform().position;
							targetRotation = Quaternion.LookRotation(new Vector3(vectorToTarget.x, 0, vectorToTarget.z));
						} else {
							targetRotation = Quaternion.LookRotation(offset);
						}
						
						// The slerp fraction is dt × speed / angle, capped at 1, which turns the
						// body at a constant angular speed. For example, 90 degrees at 180 deg/s
						// with dt 0.1 gives 0.2, so it turns 18 degrees. A zero angle gives an
						// infinite quotient, which the cap turns into 1.
						float angle = Quaternion.Angle(getTransform().rotation, targetRotation);
						float factor = angle / stateRotationSpeed;
						float slerpVal = Mathf.Min(Time.deltaTime / factor, 1);
						getTransform().rotation = Quaternion.Slerp(getTransform().rotation, targetRotation, slerpVal);
						
						if (moveHeadingTolerance >= 0) {
							if (Mathf.Abs(targetRotation.eulerAngles.y - getTransform().rotation.eulerAngles.y) > moveHeadingTolerance) {
								offset = Vector3.zero;
							}
						}
					}
				}
				controller.Move(offset);
				
				// While enraged the parameter is the speed as a share of runSpeed, scaled to 0 to
				// 100. For example, speed 100 with runSpeed 200 gives 50.
				if (enraged) {
					wiseAudio.SetRTPC("Velocity_to_player", Mathf.Max(Mathf.Min(controller.velocity.magnitude / runSpeed, 1), 0) * 100);
				} else {
					wiseAudio.SetRTPC("Velocity_to_player", 0);
				}
			}
			else {
				// With no path type set, any held path is released and the NPC is told to stand
				// still.
				ClearPath();
				controller.Move(Vector3.zero);
				wiseAudio.SetRTPC("Velocity_to_player", 0);
			}
		}
		
		// Slaves are updated after the master has moved, so they follow this frame's position.
		foreach(SlaveController slave in slaveControllers) {
			slave.SlaveUpdate();
		}
		
		// OnEnable sets the instance to null, so the always-on loop starts again here after the
		// NPC is re-enabled.
		if (alwaysAudioLoopEvent != string.Empty && alwaysAudioLoopInstance == null) {
			alwaysAudioLoopInstance = playAudio(alwaysAudioLoopEvent, null, true);
		}
	}
	
	public Room getCurrentRoom() {
		return roomTracker.currentRoom;
	}
	
	/// <summary>
	/// Picks a random neighbouring room reachable through an unlocked portal that shares a graph
	/// bit with this NPC. Without door opening, only portals that carry audio count. The previous
	/// room is left out when deprioritizeLast is set, but it is still returned if it is the only
	/// way out. Returns null with no current room or no exit.
	/// </summary>
	public virtual Room pickAdjacentRoom(bool deprioritizeLast) {
		DoorOpener o = GetComponent<DoorOpener>();
		bool opensDoors = o != null && o.opensDoors;
		if (currentRoom != null) {
			List<Room> options = new List<Room>();
			bool portalToLastFound = false;
			for (int i = 0; i < currentRoom.portals.Length; i++) {
				Portal portal = currentRoom.portals[i];
				if (!opensDoors && !portal.propagatesAudio) {
					continue;
				}
				if (portal.locked) {
					continue;
				}
				Room other = currentRoom.portals[i].getOther(currentRoom);
				if (other != null) {
					// For example, graphBitfield 1 with a room marked 3 gives 1 & 3 = 1, so the
					// room is allowed; a room marked 2 gives 0 and is skipped.
					if ((other.graphBitfield & this.graphBitfield) != 0) {
						if (options.IndexOf(other) < 0) {
							if (other != lastRoom || !deprioritizeLast) {
								options.Add(other);
							}
							if (other == lastRoom) {
								portalToLastFound = true;
							}
						}
					}
				}
			}
			return options.Count == 0 ? (portalToLastFound ? lastRoom : null) : options[Random.Range(0, options.Count)];
		}
		return null;
	}
	
	public void AnimStart() {
		if (currentState != null) {
			currentState.OnAnimStart();
		}
	}
	
	/// <summary>
	/// Sends "Fire" to the components on this object, then lets the state react to the shot.
	/// </summary>
	public void Shoot() {
		SendMessage("Fire");
		if (currentState != null) {
			currentState.OnShoot();
		}
	}

	public void AnimEnd() {
		if (currentState != null) {
			currentState.OnAnimEnd();
		}
	}
	
	/// <summary>
	/// A zero-length ABPath, where the start and end node are the same, is treated as an error. On
	/// success the old path is released, the new one is claimed, and the waypoint index and stall
	/// baseline are reset from the first waypoint.
	/// </summary>
	public void onPathReady(Path p) {
		pathing = false;
		bool pathError = p.error;
		ABPath abPath = p as ABPath;
		if (abPath != null) {
			pathError = pathError || abPath.startNode == abPath.endNode;
		}
		if (!pathError) {
			ClearPath();
			path = p;
			// Claiming keeps the pathfinding pool from reusing this path until ClearPath releases
			// it.
			path.Claim(this);
			currentWaypoint = 0;
			lastPathUpdateSeconds = Time.time;
			lastStallCheckTime = Time.time;
			lastStallCheckDistance = Vector3.Distance(new Vector3(getTransform().position.x, 0, getTransform().position.z), new Vector3(path.vectorPath[0].x, 0, path.vectorPath[0].z));
		} else {
			if (debug) Debug.Log(Time.time + ": path error " + p.error + ", current state " + currentState.GetName());
			currentState.onPathError();
		}
	}
	
	public void UpdatePathToDestination() {
	}
	
	public void SetRandomPath(int randomPathSearchLength = DEFAULT_RANDOM_PATH_SEARCH_LENGTH) {
		currentPathType = NPCController.PathType.RANDOM;
		this.randomPathSearchLength = randomPathSearchLength;
	}
	
	/// <summary>
	/// Only stores parameters. Update issues the search once no path is held; an existing path is
	/// not cleared here.
	/// </summary>
	public void SetRandomForwardPath(float aimStrength, int randomPathSearchLength = DEFAULT_RANDOM_PATH_SEARCH_LENGTH) {
		currentPathType = NPCController.PathType.RANDOM_FORWARD;
		this.randomPathAimStrength = aimStrength;
		this.randomPathSearchLength = randomPathSearchLength;
	}
	
	public void SetRandomTargetedPath(Vector3 target, float aimStrength, int randomPathSearchLength = DEFAULT_RANDOM_PATH_SEARCH_LENGTH) {
		currentPathType = NPCController.PathType.RANDOM_TARGETED;
		this.randomPathTarget = target;
		this.randomPathAimStrength = aimStrength;
		this.randomPathSearchLength = randomPathSearchLength;
	}

	public void SetFleeFromObjectPath(GameObject fleeFromObject, int randomPathSearchLength = DEFAULT_RANDOM_PATH_SEARCH_LENGTH, float fleeAimStrength = 1f) {
		currentPathType = NPCController.PathType.FLEE_FROM_OBJECT;
		this.fleePathFromObject = fleeFromObject;
		this.randomPathSearchLength = randomPathSearchLength;
		this.fleeAimStrength = fleeAimStrength;
	}
	
	public void SetFleeFromPositionPath(Vector3? fleeFromPosition, int randomPathSearchLength = DEFAULT_RANDOM_PATH_SEARCH_LENGTH, float fleeAimStrength = 1f) {
		// Resetting lastFleeFromPosition when entering this mode keeps the moved-threat repath
		// rule off until one flee path has been requested in this mode.
		if (currentPathType != PathType.FLEE_FROM_POSITION) {
			lastFleeFromPosition = null;
		}
		currentPathType = NPCController.PathType.FLEE_FROM_POSITION;
		this.fleePathFromPosition = fleeFromPosition;
		this.randomPathSearchLength = randomPathSearchLength;
		this.fleeAimStrength = fleeAimStrength;
	}
	
	/// <summary>
	/// Resetting lastDestination when entering this mode means the timed repath rule in Update
	/// waits until a path has been requested for this destination.
	/// </summary>
	public void SetPathDestination(Vector3 destination) {
		if (currentPathType != PathType.DESTINATION) {
			lastDestination = null;
		}
		currentPathType = NPCController.PathType.DESTINATION;
		currentDestination = destination;	
	}
	
	/// <summary>
	/// Finds the graph area of the NPC's own nearest node, then the nearest point to the
	/// destination restricted to that area. The destination therefore lies on the part of the graph
	/// connected to where the NPC stands.
	/// </summary>
	public void SetPathNearestToDestination(Vector3 destination) {
		NNConstraint npcConstraint = new NNConstraint();
		npcConstraint.graphMask = graphBitfield;
		GraphNode npcNode = AstarPath.active.GetNearest(getTransform().position, npcConstraint).node;
		uint npcArea = npcNode.Area;
		NNConstraint constraint = new NNConstraint();
		constraint.constrainArea = true;
		constraint.area = (int)npcArea;
		constraint.graphMask = graphBitfield;
		NNInfo info = AstarPath.active.GetNearest(destination, constraint);
		SetPathDestination(new Vector3(info.clampedPosition.x, info.clampedPosition.y, info.clampedPosition.z));
	}
	
	/// <summary>
	/// Does nothing when no path is held. Otherwise it releases this controller's claim.
	/// </summary>
	public void ClearPath() {
		if (path != null) {
			path.Release(this);
			path = null;
		}
	}
	
	/// <summary>
	/// Returns null when there is no path or the index has moved past the end.
	/// </summary>
	public Vector3? GetCurrentWaypoint() {
		if (path != null && currentWaypoint < path.vectorPath.Count) {
			return path.vectorPath[currentWaypoint];
		}
		return null;
	}
	
	/// <summary>
	/// Order: assign, exit the old state, enter the new state with the old one, then tell every
	/// other state, old one included, what was entered. A null newState is allowed; OnDisable uses
	/// it.
	/// </summary>
	private void SetState(NPCState newState) {
		NPCState oldState = currentState;
		currentState = newState;
		if (oldState != null) {
			oldState.Exit();
		}
		if (currentState != null) {
			currentState.Enter(oldState);
		}
		foreach (KeyValuePair<string, NPCState> entry in states) {
			NPCState state = entry.Value;
			if (state != currentState) {
				state.InformEnter(currentState);
			}
		}
	}

	public NPCState GetState(string stateName) {
		if (states.ContainsKey(stateName)) {
			return states[stateName];
		}
		return null;
	}

	/// <summary>
	/// Does nothing when asked for the current animation. Once Dead or Dying, only Dead or Dying is
	/// accepted. The animation audio group is switched only when the group changes, so animations
	/// that share a group keep their loop running.
	/// </summary>
	public void SetAnimState(AnimState newAnimState) {
		if (newAnimState == currentAnimState) {
			return;
		}
		if (currentAnimState == AnimState.Dead || currentAnimState == AnimState.Dying) {
			if (newAnimState != AnimState.Dead && newAnimState != AnimState.Dying) {
				return;
			}
		}
		
		AnimAudio oldAnimAudio = animAudios.Find(x => x.animStates.Contains(currentAnimState));
		AnimAudio newAnimAudio = animAudios.Find(x => x.animStates.Contains(newAnimState));
		if (newAnimAudio != oldAnimAudio) {
			if (oldAnimAudio != null && oldAnimAudio.exitAudioEvent != string.Empty) {
				wiseAudio.Play(oldAnimAudio.exitAudioEvent, null, false, false, 1.0f, null, false, true);
			}
			if (newAnimAudio != null && newAnimAudio.audioEvent != string.Empty) {
				wiseAudio.Play(newAnimAudio.audioEvent, newAnimAudio.audioTag, true, true);
			}
		}
		
		currentAnimState = newAnimState;
		// The Dead animation turns off the RVO controller so that the body stops being steered.
		if (currentAnimState == AnimState.Dead && controller != null) {
			controller.enabled = false;
		}
		// Entering None or Walking restarts the footstep timer, so the first step is a full
		// interval away.
		if (currentAnimState == AnimState.None || currentAnimState == AnimState.Walking) {
			lastFootstep = Time.time;
		}
		if (currentAnimState == AnimState.None || currentAnimState == AnimState.Walking) {
			wiseAudio.Switch("Hover_State", "Moving");
		} else {
			wiseAudio.Switch("Hover_State", "Stationary");
		}
		
		// Sent to the whole hierarchy, and no receiver is required.
		BroadcastMessage("OnStateChange", new FL_Animator.AnimStateMessage(newAnimState, gameObject), SendMessageOptions.DontRequireReceiver);
	}
	
	public bool HasAnimation(AnimState animState) {
		return animator.HasAnimation(animState);
	}

	/// <summary>
	/// Acts only if this NPC already tracks the object. It copies the reported position and sets
	/// alertness to the maximum.
	/// </summary>
	public void RaiseSuspicion(NPCTarget suspiciousTarget) {
		NPCTarget target = FindTarget(suspiciousTarget.targetObject);
		if (target != null) {
			target.suspectedPosition = suspiciousTarget.suspectedPosition;
			alertness = maxAlertness;
		}
	}
	
	/// <summary>
	/// Exits the state before destroying the object, so the state can clean up.
	/// </summary>
	public void OnFinishDeathAnim() {
		if (currentState != null) {
			currentState.Exit();
		}
		vp_Utility.Destroy(gameObject);
	}
	
	public void OnEnrage() {
		enraged = true;
	}
	
	/// <summary>
	/// The difficulty value is used as an index into the multipliers when it is in range. For
	/// example, rate 0.5 with multipliers [0.5, 1, 2] at difficulty 2 gives 1.0.
	/// </summary>
	public virtual float getAlertnessRate(NPCTarget target) {
		if (Campaign.instance != null && ((int)Campaign.instance.difficulty < alertnessRateDifficultyMultipliers.Length)) {
			return alertnessRate * alertnessRateDifficultyMultipliers[(int)Campaign.instance.difficulty];
		}
		return alertnessRate;
	}
	
	public virtual float getAlertnessDecay(NPCTarget target) {
		return alertnessDecay;
	}
	
	public virtual void OnDamage(FL_DamageInfo damageInfo) {
		// Poison and Radiation do not create or update targets, but they still cause a flinch, a
		// sound and state notifications.
		if (damageInfo.OriginalSource != null && damageInfo.Type != vp_DamageInfo.DamageType.Poison && damageInfo.Type != vp_DamageInfo.DamageType.Radiation) {
			NPCTarget damageTarget = FindTarget(damageInfo.OriginalSource.gameObject);
			NPCController sourceController = damageInfo.OriginalSource.gameObject.GetComponent<NPCController>();
			// An unknown attacker becomes a target only if this NPC is antagonized by damage and
			// the attacker is a hostile NPC, or is the player while the player's team is hostile.
			if (damageTarget == null && antagonizedByDamage) {
				if (sourceController != null && isHostileTo(m_team, sourceController.m_team) 
					|| (damageInfo.OriginalSource.gameObject == player && isHostileTo(m_team, NPCController.Team.PLAYER))) {
					damageTarget = new NPCTarget(damageInfo.OriginalSource.gameObject);
					addTarget(damageTarget);
				}
			}
			
			// The attacker's position becomes the suspicion, alertness is raised to at least
			// ALERT_DAMAGE, and the attacker gets VERY_HIGH priority. The next Update then
			// reconsiders the target immediately.
			if (damageTarget != null) {
				damageTarget.suspectedPosition = damageInfo.OriginalSource.position;
				alertness = Mathf.Max(alertness, ALERT_DAMAGE);
				lastTargetEvalTime = -1;
				damageTarget.priority = NPCTarget.PRIORITY.VERY_HIGH;
			}
		}
		
		if (animator != null) {
			animator.Flinch();
		}
		// The damage sound plays only if the NPC survives the hit, and at most once every
		// DAMAGE_AUDIO_INTERVAL seconds.
		if (damageInfo != null && damageInfo.resultingHealth > 0) {
			if (lastDamageSoundTime < 0 || Time.time - lastDamageSoundTime >= DAMAGE_AUDIO_INTERVAL) {
				wiseAudio.Play(damageAudioEvent);
				lastDamageSoundTime = Time.time;
			}
		}
		foreach (KeyValuePair<string, NPCState> entry in states) {
			entry.Value.OnDamage(damageInfo);
		}
	}
	
	/// <summary>
	/// Stops steering, gravity, vertical speed and door use, then plays the death sound. It enters
	/// the first state found that reports itself as a dying state, or falls back to the Dying
	/// animation.
	/// </summary>
	public virtual void OnDie() {
		if (Analytics.missionStats != null) Analytics.missionStats.onEnemyKilled(this);
		if (controller != null) {
			controller.enabled = false;
		}
		Rigidbody rb = GetComponent<Rigidbody>();
		if (rb != null) {
			rb.useGravity = false;
			Vector3 velocity = rb.velocity;
			velocity.y = 0;
			rb.velocity = velocity;
		}
		DoorOpener o = GetComponent<DoorOpener>();
		if (o != null) {
			o.enabled = false;
		}
		if (animator != null) {
			animator.StopFlinch();
		}
		wiseAudio.PlayOneShot(deathAudioEvent);
		NPCState transitionalState = null;
		foreach (NPCState state in states.Values) {
			if (state.isDyingState()) {
				transitionalState = state;
				break;
			}
		}
		
		if (transitionalState != null) {
			SetState(transitionalState);
		} else {
			SetAnimState(AnimState.Dying);
		}
	}

	public virtual void GenerateAllGibs() {
		GibGenerator[] gibs = GetComponents<GibGenerator>();
		for (int i = 0; i < gibs.Length; i++) {
			gibs[i].GenerateGibs();
		}
	}
	
	/// <summary>
	/// Sounds are ignored while inactive. A pooled record is reused, and a new one is created only
	/// when the pool is empty.
	/// </summary>
	public void onAudioPlay(AudioEventData data) {
		if (isActive()) {
			if (spareAudioEvents.Count == 0) {
				spareAudioEvents.Enqueue(new QueuedAudioEvent());
			}
			QueuedAudioEvent queuedEvent = spareAudioEvents.Dequeue();
			queuedEvent.init(data);
			pendingAudioEvents.Enqueue(queuedEvent);
		}
	}

	public void onAudioStop(AudioEventData data) {
	}

	public void onAudioUpdate(AudioEventData data) {
	}
	
	/// <summary>
	/// Pending records are dropped here and are not returned to the spare pool.
	/// </summary>
	public void clearAudioEvents() {
		pendingAudioEvents.Clear();
	}
	
	/// <summary>
	/// Reacts to tagged sounds that have waited out the response lag. Bomb tags set or clear
	/// fleeFromObj. Loud enough noises and footsteps can place a suspicion.
	/// </summary>
	protected void processAudioEvent(AudioEventData data) {
		if (!audioResponse) {
			return;
		}
		switch (data.audioTag) {
		case "bomb":
			if (data.sourceObj != null) {
				fleeFromObj = data.sourceObj;
			}
			break;
		// Only clears the threat if the bomb that exploded is the one being fled from.
		case "bombexplode":
			if (data.sourceObj == fleeFromObj) {
				fleeFromObj = null;
			}
			break;
		case "weaponfire":
		case "explosion":
		case "collision":
			if (debug) {
				Debug.Log("NPCController:onAudio " + data.volume);
			}
			// A sound from an untracked source is charged to the player target when one exists. It
			// counts only if the source is unseen and unsuspected, or already suspected within 1
			// unit of the sound. Alertness then rises to one less than
			// PursueState.DEFAULT_ALERT_ENTER, and is never lowered.
			if (data.volume >= audioAlertVolume && data.position != null) {
				NPCTarget sourceTarget = FindTarget(data.sourceObj);
				if (sourceTarget == null && playerTarget != null) {
					sourceTarget = playerTarget;
				}
				if (sourceTarget != null && ((sourceTarget.visibility == 0 && sourceTarget.suspectedPosition == null) || 
							  (sourceTarget.suspectedPosition != null && (sourceTarget.suspectedPosition - data.position.Value).Value.magnitude < 1))) {
					if (sourceTarget.suspectedPosition == null) {
						sourceTarget.suspectedPosition = data.position.Value;
					}
					alertness = Mathf.Max(PursueState.DEFAULT_ALERT_ENTER - 1, alertness);
				}
			}
			break;
		case "playerfootstep":
		case "playervoice":
		case "targetfootstep":
		// Footsteps and voices use the separate audioFootstepAlertVolume threshold and have no
		// player fallback.
		if (data.volume >= audioFootstepAlertVolume && data.position != null) {
			NPCTarget sourceTarget = FindTarget(data.sourceObj);
			if (sourceTarget != null && ((sourceTarget.visibility == 0 && sourceTarget.suspectedPosition == null) || 
						      (sourceTarget.suspectedPosition != null && (sourceTarget.suspectedPosition - data.position.Value).Value.magnitude < 1))) {
				if (sourceTarget.suspectedPosition == null) {
					sourceTarget.suspectedPosition = data.position.Value;
				}
				alertness = Mathf.Max(PursueState.DEFAULT_ALERT_ENTER - 1, alertness);
			}
		}
		break;
		}
	}
	
	/// <summary>
	/// Disabled states are not registered, and a duplicate name throws from Dictionary.Add.
	/// </summary>
	public void addState(NPCState state) {
		if (state.enabled) {
			states.Add(state.GetName(), state);
		}
	}
	
	/// <summary>
	/// Only these four tags go through NPCSpeechManager; a null tag returns false.
	/// </summary>
	public static bool isManagedSpeech(string tag) {
		switch (tag) {
		case "npcalertlow":
		case "npcalertmedium":
		case "npcalerthigh":
		case "npcmutter":
			return true;
		default:
			return false;
		}
	}
	
	/// <summary>
	/// Returns null without a propagator or with an empty event. Managed speech passes the pitch
	/// on, while the direct branch always plays at pitch 1.0.
	/// </summary>
	public WiseAudioPropagator.AudioInstance playAudio(string audioEvent, string tag = null, bool loop = false, bool propagateToAI = false, float pitch = 1.0f, WiseAudioPropagator.AudioCallback callback = null) {
		if (wiseAudio != null && audioEvent != string.Empty) {
			if (isManagedSpeech(tag) && NPCSpeechManager.instance != null) {
				return NPCSpeechManager.instance.playAudio(wiseAudio, audioEvent, tag, loop, propagateToAI, pitch, callback);
			} else {
				return wiseAudio.Play(audioEvent, tag, loop, propagateToAI, 1.0f, callback);
			}
		}
		return null;
	}
	
	/// <summary>
	/// A clip of equal or lower priority is refused while one is playing. If playAudio returns
	/// null, the slot is left empty and the next request is free to play.
	/// </summary>
	public WiseAudioPropagator.AudioInstance playSpeechAudio(string audioEvent, SpeechPriority priority, string tag = null, bool propagateToAI = false) {
		if (currentSpeechAudioInstance != null) {
			if (priority > currentSpeechPriority) {
				wiseAudio.Stop(currentSpeechAudioInstance);
			} else {
				return null;
			}
		}
		
		currentSpeechPriority = priority;
		currentSpeechAudioInstance = playAudio(audioEvent, tag, false, propagateToAI, 1.0f, onSpeechAudioFinished);
		return currentSpeechAudioInstance;
	}
	
	/// <summary>
	/// Clears the slot only when the finished instance is the one being tracked, so a clip that was
	/// replaced cannot clear its successor.
	/// </summary>
	public void onSpeechAudioFinished(WiseAudioPropagator.AudioInstance audioInstance) {
		if (currentSpeechAudioInstance == audioInstance) {
			currentSpeechAudioInstance = null;
		}
	}
	
	/******** NPC NETWORKING ********/
	
	protected virtual void OnEnable() {
		// OnEnable puts back the saved constraints, rebuilds the slave list, registers the NPC,
		// forces the team setup again to rebuild targets and turns the controller back on. On the
		// very first enable the team is still UNDEFINED, so setTeam adds no targets.
		if (rigidBody != null) {
			rigidBody.constraints = rbConstraints;
		}
		WakeSlaves();
		all.Add(this);
		setTeam(team, true);
		foreach (NPCController npc in all) {
			npc.onNPCEnabled(this);
		}
		if (controller != null) {
			controller.enabled = true;
		}
		// Forgetting the loop instance lets Update start the always-on loop again.
		alwaysAudioLoopInstance = null;
	}
	
	/// <summary>
	/// Unregisters first, so the other NPCs drop this one as a target. Then it clears the target
	/// list, exits the state and stops the loop. A Dead animation refuses the switch to None.
	/// </summary>
	protected virtual void OnDisable() {
		all.Remove(this);
		foreach (NPCController npc in all) {
			npc.onNPCDisabled(this);
		}
		targets.Clear();
		SetState(null);
		SetAnimState(AnimState.None);
		if (alwaysAudioLoopInstance != null) {
			wiseAudio.Stop(alwaysAudioLoopInstance);
			alwaysAudioLoopInstance = null;
		}
	}
	
	public bool isActive() {
		if (currentState != null) {
			return currentState.isActive();
		}
		return false;
	}
	
	/// <summary>
	/// Uses the same constant-speed slerp as body turning, at aimRotationSpeed.
	/// </summary>
	public void setAimTargetRotation(Quaternion targetRotation) {
		float angle = Quaternion.Angle(targetRotation, aimRotation);
		float factor = angle / aimRotationSpeed;
		float slerpVal = Mathf.Min(Time.deltaTime / factor, 1);
		aimRotation = Quaternion.Slerp(aimRotation, targetRotation, slerpVal);
	}
	
	public void setLocalAimTargetRotation(Quaternion targetRotation) {
		float angle = Quaternion.Angle(targetRotation, localAimRotation);
		float factor = angle / aimRotationSpeed;
		float slerpVal = Mathf.Min(Time.deltaTime / factor, 1);
		localAimRotation = Quaternion.Slerp(localAimRotation, targetRotation, slerpVal);
	}
	
	public virtual void onSpawn(SpawnEventData data) {
		foreach (KeyValuePair<string, NPCState> entry in states) {
			entry.Value.onSpawn(data);
		}
	}

	public void dematerialize() {
		if (damageCollider != null) {
			damageCollider.enabled = false;
		}
		if (shadowProjector != null) {
			shadowProjector.enabled = false;
		}
	}
	
	public void materialize() {
		if (damageCollider != null) {
			damageCollider.enabled = true;
		}
		if (shadowProjector != null) {
			shadowProjector.enabled = true;
		}
	}
	
	/******** TEAMS ********/

	public static bool isHostileTo(Team team1, Team team2) {
		// Hostility is one-way. PLAYER is hostile to SENTINELS, SECURITY, DECOY and PIRATE.
		// SENTINELS, SECURITY and PIRATE are hostile to PLAYER and DECOY. NEUTRAL is hostile only
		// to DECOY. DECOY and UNDEFINED are hostile to no one, and no team is hostile to NEUTRAL.
		switch (team1) {
		case Team.PLAYER:
			switch (team2) {
			case Team.SENTINELS:
			case Team.SECURITY:
			case Team.DECOY:
			case Team.PIRATE:
				return true;
			default:
				return false;
			}
		case Team.SENTINELS:
		case Team.SECURITY:
			switch (team2) {
			case Team.PLAYER:
			case Team.DECOY:
				return true;
			default:
				return false;
			}
		case Team.PIRATE:
			switch (team2) {
			case Team.PLAYER:
			case Team.DECOY:
				return true;
			default:
				return false;
			}
		case Team.NEUTRAL:
			switch (team2) {
			case Team.DECOY:
				return true;
			default:
				return false;
			}
		case Team.DECOY:
			return false;
		default:
			return false;
		}
	}
	
	/// <summary>
	/// Unless forced, an unchanged team does nothing. Otherwise the current target and list are
	/// cleared and rebuilt for the new team, the other NPCs are told, and the health bar refreshes
	/// its name.
	/// </summary>
	public void setTeam(Team newTeam, bool force = false) {
		if (m_team == newTeam && !force) {
			return;
		}
		m_team = newTeam;
		currentTarget = null;
		targets.Clear();
		switch (m_team) {
		case Team.PLAYER:
				foreach (NPCController npc in NPCController.all) {
					if (isHostileTo(m_team, npc.m_team) && npc != this) {
						addTarget(new NPCTarget(npc.gameObject));
					}
				}
			break;
		case Team.SENTINELS:
		case Team.SECURITY:
			// The player is added directly, without the duplicate check; the list was cleared just
			// above.
			targets.Add(new NPCTarget(player));
			foreach (NPCController c in NPCController.all) {
				if (c.m_team == Team.DECOY && c != this) {
					addTarget(new NPCTarget(c.gameObject));
				}
			}
			break;
		case Team.PIRATE:
			targets.Add(new NPCTarget(player));
			foreach (NPCController c in NPCController.all) {
				if (c.m_team == Team.DECOY && c != this) {
					addTarget(new NPCTarget(c.gameObject));
				}
			}
			break;
		case Team.DECOY:
			break;
		case Team.NEUTRAL:
			foreach (NPCController c in NPCController.all) {
				if (c.m_team == Team.DECOY && c != this) {
					addTarget(new NPCTarget(c.gameObject));
				}
			}
			break;
		}
		foreach (NPCController npc in NPCController.all) {
			if (npc != this) {
				npc.onNPCSetTeam(this);
			}
		}
		if (healthBar != null) {
			healthBar.refreshName();
		}
	}
	
	/// <summary>
	/// Only NPCs on the PLAYER team react to another NPC changing team. Every other team keeps its
	/// list as it is.
	/// </summary>
	public void onNPCSetTeam(NPCController npc) {
		NPCTarget target = FindTarget(npc.gameObject);
		switch (m_team) {
		case Team.PLAYER:
			if (target == null) {
				if (isHostileTo(m_team, npc.m_team)) {
					addTarget(new NPCTarget(npc.gameObject));
				}
			} else {
				if (!isHostileTo(m_team, npc.m_team)) {
					RemoveTarget(target);
				}
			}
			break;
		case Team.SENTINELS:
		case Team.SECURITY:
		case Team.NEUTRAL:
		case Team.PIRATE:
			break;
		}
	}
	
	/// <summary>
	/// Drops every record for the disabled NPC, including the current target.
	/// </summary>
	public void onNPCDisabled(NPCController disabledNPC) {
		targets.RemoveAll(x => x.targetObject == disabledNPC.gameObject);
		if (currentTarget != null && currentTarget.targetObject == disabledNPC.gameObject) {
			currentTarget = null;
		}
	}
	
	public void onNPCEnabled(NPCController enabledNPC) {
	}
	
	/// <summary>
	/// Team PLAYER adds hostile newcomers; the other listed teams add only newcomers on the DECOY
	/// team.
	/// </summary>
	public void onNPCStart(NPCController startedNPC) {
		switch (m_team) {
		case Team.PLAYER:
			if (isHostileTo(m_team, startedNPC.m_team) && startedNPC != this) {
				addTarget(new NPCTarget(startedNPC.gameObject));
			}
			break;
		case Team.SENTINELS:
		case Team.SECURITY:
		case Team.NEUTRAL:
		case Team.PIRATE:
			if (startedNPC.m_team == Team.DECOY && startedNPC != this) {
				addTarget(new NPCTarget(startedNPC.gameObject));
			}
			break;
		case Team.DECOY:
			break;
		}
	}
	
	/// <summary>
	/// Rebuilt from the children on every enable, so slaves added or removed in between are picked
	/// up.
	/// </summary>
	protected void WakeSlaves() {
		slaveControllers = new List<SlaveController>(GetComponentsInChildren<SlaveController>());
		foreach(SlaveController slave in slaveControllers) {
			slave.Wake();
		}
	}

	/// <summary>
	/// When no slave is left active and enabled, the master spawns its gibs and destroys itself.
	/// </summary>
	public void onSlaveDeath(SlaveController deadSlaveController) {
		bool slavesLeft = false;
		foreach(SlaveController slave in slaveControllers) {
			if(slave.isActiveAndEnabled) {
				slavesLeft = true;
				break;
			}
		}

		if(!slavesLeft) {
			GenerateAllGibs();
			OnFinishDeathAnim();
		}
	}

	public void onMineCreate(MineArmed mine) {
		// Needs targetsMines and the NPC's layer bit in the mine's trigger mask. For example,
		// layer 9 is bit 512. Each direct child of the mine on layer 13 becomes a target.
		if (targetsMines && (1 << gameObject.layer & (int)mine.triggerLayers) != 0) {
			for (int i = 0; i < mine.gameObject.transform.childCount; i++) {
				Transform child = mine.gameObject.transform.GetChild(i);
				if (child.gameObject.layer == 13) {
					addTarget(new NPCTarget(child.gameObject));
				}
			}
		}
	}

	/// <summary>
	/// Runs whether or not targetsMines is set, and removes both list entries and the current
	/// target.
	/// </summary>
	public void onMineDestroy(MineArmed mine) {
		for (int i = 0; i < mine.gameObject.transform.childCount; i++) {
			Transform child = mine.gameObject.transform.GetChild(i);
			if (child.gameObject.layer == 13) {
				targets.RemoveAll(x => x.targetObject == child.gameObject);
				if (currentTarget != null && currentTarget.targetObject == child.gameObject) {
					currentTarget = null;
				}
			}
		}
	}
	
	/// <summary>
	/// Puts the current target back into the list so that the next Update chooses again.
	/// </summary>
	public void ResetCurrentTarget() {
		if (currentTarget != null) {
			addTarget(currentTarget);
			currentTarget = null;
		}
	}
	
	/// <summary>
	/// Covers only the list, so the current target's suspicion is left as it is.
	/// </summary>
	public void ClearSuspectedPositions() {
		foreach (NPCTarget target in targets) {
			target.suspectedPosition = null;
		}
	}
	
	/// <summary>
	/// A value of -1 means ReturnSelf has no health to restore.
	/// </summary>
	protected float restoreHealthTo = -1;
	
	/// <summary>
	/// Deactivating the object runs OnDisable. Health is saved so that ReturnSelf can restore it.
	/// </summary>
	public void RemoveSelf() {
		pendingAudioEvents.Clear();
		ClearPath();
		gameObject.SetActive(false);
		if (damageHandler != null) {
			restoreHealthTo = damageHandler.CurrentHealth;
		} else {
			restoreHealthTo = -1;
		}
	}
	
	public void ReturnSelf(Vector3 position, Quaternion rotation, bool forget = false) {
		getTransform().position = position;
		getTransform().rotation = rotation;
		// Reactivating runs OnEnable before the forget branch and the health restore below.
		gameObject.SetActive(true);
		
		if (forget) {
			alertness = 0;
			ResetCurrentTarget();
			if (currentState != null) {
				SetState(idleState);
			}
		}
		if (damageHandler != null && restoreHealthTo >= 0) {
			damageHandler.CurrentHealth = restoreHealthTo;
		}
	}

	public virtual bool canBeRifted() {
		return true;
	}

	/// <summary>
	/// Ignores height: a point at (3,10,4) is 5 units from an NPC at the origin.
	/// </summary>
	public float DistanceToOnPlane(Vector3 position) {
		return (new Vector2(position.x, position.z) - new Vector2(getTransform().position.x, getTransform().position.z)).magnitude;
	}
	
	/// <summary>
	/// A bump from an unseen, unsuspected player places a suspicion at the player's real position
	/// and raises alertness to one less than PursueState.DEFAULT_ALERT_ENTER.
	/// </summary>
	public void OnPlayerCollision() {
		if (playerTarget != null &&  playerTarget.visibility == 0) {
			if (playerTarget.suspectedPosition == null) {
				playerTarget.suspectedPosition = playerTarget.targetObject.transform.position;
				alertness = Mathf.Max(PursueState.DEFAULT_ALERT_ENTER - 1, alertness);
			}
		}
	}
	
	public void onPlayerDeath() {
		if (playerTarget != null) {
			playerTarget.visibility = 0;
			playerTarget.suspectedPosition = null;
		}
	}
	
	public virtual void onDifficulty(Campaign.Difficulty difficulty) {
	}
	
	public Room getPlayerRoom() {
		return playerRoomTracker.currentRoom;
	}
	
	/// <summary>
	/// True when this NPC is on the player's team and is not in the player's room.
	/// </summary>
	public bool wantsToFindPlayerFriend() {
		return team == Team.PLAYER && currentRoom != playerRoomTracker.currentRoom;
	}
	
	public bool getSlaveVisibility() {
		return slavesVisible;
	}
	
	/// <summary>
	/// Recomputes only when the reported value differs from the cached one; the result is true if
	/// any slave is visible.
	/// </summary>
	public void onSlaveVisibilityChange(bool visibility) {
		if (slavesVisible != visibility) {
			slavesVisible = false;
			foreach (SlaveController slave in slaveControllers) {
				if (slave.getVisibility()) {
					slavesVisible = true;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Undoes priority boosts such as OnDamage's VERY_HIGH. NPC targets go back to their
	/// controller's targetingPriority and other targets to NORMAL, and the next Update reconsiders
	/// the target at once.
	/// </summary>
	public void ResetNPCTargetPriorities() {
		if (currentTarget != null) {
			if (currentTarget.targetController != null) {
				currentTarget.priority = currentTarget.targetController.targetingPriority;
			} else {
				currentTarget.priority = NPCTarget.PRIORITY.NORMAL;
			}
		}
		
		foreach (NPCTarget target in targets) {
			if (target.targetController != null) {
				target.priority = target.targetController.targetingPriority;
			} else {
				target.priority = NPCTarget.PRIORITY.NORMAL;
			}
		}
		
		lastTargetEvalTime = -1;
	}
	
	/******** BOSS BEHAVIOUR ********/
	
	public static void makeBoss(GameObject bossObject) {
		// A boss with several damage handlers gets 50 times the health on each handler; a single
		// handler gets 10 times. For example, 100 becomes 5000 or 1000. Health is filled to the
		// new maximum, and a HealthBar is needed in the hierarchy.
		NPCDamageHandler[] damageHandlers = bossObject.GetComponentsInChildren<NPCDamageHandler>();
		foreach (NPCDamageHandler handler in damageHandlers) {
			if (damageHandlers.Length > 1) {
				handler.MaxHealth *= 50;
			} else {
				handler.MaxHealth *= 10;
			}
			handler.CurrentHealth = handler.MaxHealth;
		}
		HealthBar healthBar = bossObject.GetComponentInChildren<HealthBar>();
		healthBar.isBoss = true;
		healthBar.refreshName();
	}
}
