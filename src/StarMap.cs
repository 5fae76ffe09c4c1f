/*
 * Runs the star-map screen each frame. LateUpdate advances a state machine through travel
 * (pre-jump and jump, warp, drift), resting, arrival and NPC turns, then draws the background,
 * roads, locations, entities, pod, titles, details panel and any interruption popup. Every
 * transition goes through setState, which parks the machine in INTERRUPTED with the requested
 * state saved in interruptedState; finishInterruptions enters that state only once
 * getCurrentInterruption finds no campaign, location or entity asking to interrupt. stateCooldown
 * counts from 1 down to 0 as each timed state progresses. The travel, scroll and pod helpers turn
 * it into positions between getPreviousLocation and the campaign's current location, and travelTo
 * sets both before motion starts. Start must run before LateUpdate, because it sets the static
 * instance and pageManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using I2.Loc;
using Wise;
using TMPro;

/// <summary>
/// This is a Unity MonoBehaviour responsible for managing the star map.
/// It will handle most of the display, animation and input handling of the
/// star map, and it will talk to the Campaign singleton class to run all the
/// mechanics happening behind the scenes.
/// </summary>
public class StarMap : MonoBehaviour, IPageNavigateListener
{
	// This is mostly just to keep track of whether we're playing
	// an animation for the different flight stages.
	protected State state = State.IDLE;

	// When we get interrupted, we need to store the state here
	protected State interruptedState = State.IDLE;
	/// <summary>
	/// Cooldown of the paused state. finishInterruptions copies it back into stateCooldown, and
	/// setState sets it to 1 so each newly requested state starts its countdown from full.
	/// </summary>
	protected float interruptedStateCooldown;

	// Some animations take a little bit of time, so we use the
	// game state management system to pop back to the other states
	protected float stateCooldown = 0;

	[Header("Depth Titles")]

	// Fonts and worldspace text to display location names when
	// we're travelling to various places, or activating the misjump
	public TextMeshPro titleFont;
	public TextMeshPro dateFont;
	public TextMeshPro titleFlashFont;
	public TextMeshPro dateFlashFont;
	public float titlePrefixMargin;
	/// <summary>
	/// Subtracted from the screen's vertical centre to give the resting Y of the depth title and
	/// day line in drawDepthTitles.
	/// </summary>
	public float titleDrop;
	/// <summary>
	/// Added to the display Y of the boundary between depths when a title animation's
	/// yOffsetToDepth curve pulls the title towards that boundary.
	/// </summary>
	public float titleDropAtDepth;
	/// <summary>
	/// getTitleAnim picks this one when the previous location's depth is lower than the current
	/// one's, the shallower one when it is higher, and the arrive animation only in
	/// POST_ARRIVAL_DEPTH_ANIM when the two depths differ.
	/// </summary>
	public TitleAnim titleTravelDeeperAnim;
	public TitleAnim titleTravelShallowerAnim;
	public TitleAnim titleArriveDepthAnim;

	[Header("Background")]

	// Materials for dealing with the environmental backgrounds.
	public Color placeholderBackgroundColor;
	public List<Material> backgroundMaterials;
	/// <summary>
	/// Added to both the top and bottom of every background band after the overlap is applied, so
	/// the whole stack shifts by this many display units.
	/// </summary>
	public float backgroundDrop;

	// Materials for handling the star fields. There is a list here so we can use
	// materials that apply varying depth effects to a star field
	public List<StarField> starFields;

	public RoadDisplayParams depthBoundaryParams;
	public Material depthBoundaryMaterial;
	public float depthBoundaryWidth;
	/// <summary>
	/// Drawn as a 9-slice at the left edge of the map for each depth after the first; its width is
	/// the localized label's width plus depthMarkerBackgroundExtraWidth.
	/// </summary>
	public Sprite depthMarkerBackground;
	public float depthMarkerBackgroundExtraWidth;
	public TextMeshPro depthMarkerLabelFont;
	public Vector2 depthMarkerLabelOffset;

	[Header("Roads")]

	// Materials for displaying travel roads, and their variants
	// If you've got another type of road that's secret for
	// whatever reason, alter the drawRoads function to make
	// this little change in appearance as required
	public Material roadMaterial;
	public Material selectedRoadMaterial;
	public Material secretRoadMaterial;
	public Material warpRoadMaterial;
	/// <summary>
	/// drawRoads chooses among these per road: selected or adjacent for roads leaving the current
	/// location, warp hint or distant for roads elsewhere, and inaccessible when the road's origin
	/// is unreachable.
	/// </summary>
	public RoadDisplayParams roadSelectedDisplay;
	public RoadDisplayParams roadAdjacentDisplay;
	public RoadDisplayParams roadDistantDisplay;
	public RoadDisplayParams roadInaccessibleDisplay;
	public RoadDisplayParams roadWarpHintDisplay;
	/// <summary>
	/// Depth-change arrows are drawn where a road crosses between depths: down when the
	/// destination's depth is larger, up otherwise; the dark variants are used when the road is
	/// drawn as inaccessible.
	/// </summary>
	public Texture roadDepthDown;
	public Texture roadDepthDownDark;
	public Texture roadDepthUp;
	public Texture roadDepthUpDark;

	// Rendering parameters
	protected Color roadParameters = new Color();

	/// <summary>
	/// Base road thickness, multiplied by the chosen RoadDisplayParams.scale before drawing.
	/// </summary>
	public float roadWidth = 12;
	/// <summary>
	/// Base thickness of the flashing warp road; drawRoads scales it from 1.5 times down to 1 times
	/// as that road's opacity fades.
	/// </summary>
	public float warpRoadWidth = 24;

	[Header("Pod")]

	// Texture and animation parameters for displaying and animating the pod icon
	public Texture podIdle;
	public Texture podJets;
	public Texture podJetsGlow;
	public AnimationCurve podJetsGlowAnim;
	/// <summary>
	/// Half the side of the square hover box around the pod that triggers its tooltip.
	/// </summary>
	public float podHoverRadius = 30;
	/// <summary>
	/// drawPod resets podOffsetMagnitude to this at the start of each draw, and the pre-jump and
	/// jump curves then scale it.
	/// </summary>
	public float podOrbitRadius = 20;
	public float podOrbitSpeed = 1;
	/// <summary>
	/// Jets are shown while 1 - cooldown is below this value, so at 0.8 the jet sprite shows for
	/// the first 80% of a jump and the idle sprite for the rest.
	/// </summary>
	public float podJumpJetPeriod = 0.8f;
	/// <summary>
	/// Radians per second added to the pod's facing while it has no fuel, ramped in by
	/// podDriftStart over podDriftAge.
	/// </summary>
	public float podDriftSpin = -1.5f;
	public float podOrbitAngle = -1;
	public float podTargetWobbleSpeed = 2;
	public float podTargetWobbleMagnitude = 0.02f;
	/// <summary>
	/// These curves are evaluated either on seconds spent in a pod state (orbit start, drift start)
	/// or on 1 - cooldown (pre-jump, jump, warp scales), so their time axes differ.
	/// </summary>
	public AnimationCurve podOrbitStart;
	public AnimationCurve podPreJumpOffset;
	public AnimationCurve podJumpOffset;
	public AnimationCurve podDriftStart;
	public AnimationCurve podTargetTween;
	public AnimationCurve podWarpOutScale;
	public AnimationCurve podWarpInScale;

	[Header("Pod Idle Ball")]

	// Texture and animation parameters for the dropping idle ball
	public Texture podIdleBall;
	public Texture podIdleBallGlow;
	/// <summary>
	/// podIdleBallCooldown falls by deltaTime times this rate and gains 1 per spawn, so this is
	/// spawns per second; 0.1 gives one burst every 10 seconds, two balls per burst while dripping.
	/// </summary>
	public float podIdleBallSpawnRate = 0.1f;
	public Vector2 podIdleBallSpawnOffset;
	/// <summary>
	/// These distribution curves are sampled at UnityEngine.Random.value in 0..1, so the curve's
	/// shape decides how lifespans, speeds and angles are spread.
	/// </summary>
	public AnimationCurve podIdleBallLifespanDistribution;
	public AnimationCurve podIdleBallEjectSpeedDistribution;
	public AnimationCurve podIdleBallEjectAngleDistribution;
	public Color podIdleBallGlowColor;
	public AnimationCurve podIdleBallGlowBrightness;
	public AnimationCurve podIdleBallGlowRadius;
	public Color podIdleBallOuterColor;
	public AnimationCurve podIdleBallOuterRadius;
	public Color podIdleBallInnerColor;
	public AnimationCurve podIdleBallInnerRadius;

	/// <summary>
	/// Filled by drawPod, aged and pruned in LateUpdate once age reaches lifeSpan, and redrawn
	/// every frame in three layers.
	/// </summary>
	protected List<PodIdleBall> podIdleBalls = new List<PodIdleBall>();

	/// <summary>
	/// A short-lived particle dropped by the pod. Its position is stored as a route (start, end,
	/// travel fraction) plus an offset, so it stays attached to the map while the view scrolls, and
	/// it drifts by dx, dy display units per second.
	/// </summary>
	protected class PodIdleBall
	{
		// Position of this ball in travel terms
		public CampaignLocation startLocation;
		public CampaignLocation endLocation;
		/// <summary>
		/// Fraction of the way from startLocation to endLocation, taken from getPodTravelAlpha at
		/// spawn time.
		/// </summary>
		public float travel;
		public float offsetX;
		public float offsetY;

		// Life of this ball
		public float lifeSpan;
		/// <summary>
		/// Velocity in display units per second; calcDisplayPos multiplies it by age instead of
		/// integrating, so the motion is a straight line.
		/// </summary>
		public float dx, dy;
		public float age;

		// Display position (calculated during a draw)
		public float displayX;
		public float displayY;

		public PodIdleBall(CampaignLocation startLocation, CampaignLocation endLocation, float travel, float offsetX, float offsetY, float lifeSpan, float dx, float dy)
		{
			this.startLocation = startLocation;
			this.endLocation = endLocation;
			this.travel = travel;
			this.offsetX = offsetX;
			this.offsetY = offsetY;
			this.lifeSpan = lifeSpan;
			this.dx = dx;
			this.dy = dy;
			this.age = 0;
		}

		/// <summary>
		/// Lerps the two locations' display positions by travel, then adds the spawn offset and
		/// velocity times age. Example: start X 100, end X 500, travel 0.25 gives 200; with offsetX
		/// 10, dx 4 and age 2 the result is 218.
		/// </summary>
		public void calcDisplayPos(Rect mapArea)
		{
			// Reads the static instance, so this depends on Start having assigned it.
			StarMap starMap = StarMap.instance;

			displayX =  starMap.getLocationDisplayX(startLocation, mapArea) * (1f - travel) +
						starMap.getLocationDisplayX(endLocation, mapArea) * travel +
						offsetX + dx * age;

			displayY =  starMap.getLocationDisplayY(startLocation, mapArea) * (1f - travel) +
						starMap.getLocationDisplayY(endLocation, mapArea) * travel +
						offsetY + dy * age;
		}
	}

	// Which way the pod state is considering itself
	public enum PodState
	{
		ORBITING,
		PRE_JUMP,
		JUMPING,
		PRE_WARP,
		WARPING,
		POST_WARP,
		TARGETING
	}
	/// <summary>
	/// Pod animation state. drawPod derives it each frame from the map state (using the saved state
	/// while interrupted), or sets TARGETING when the pod is idle, fuelled and a jump or warp
	/// destination is selected.
	/// </summary>
	protected PodState podState = PodState.ORBITING;
	/// <summary>
	/// Destination the pod points at while TARGETING; a change here resets podStateAge just like a
	/// change of podState.
	/// </summary>
	protected CampaignLocation podTarget;
	protected float podStateAge;
	/// <summary>
	/// Offset and facing angles captured when the pod state or target changes; ORBITING and
	/// TARGETING lerp away from them.
	/// </summary>
	protected float podStateEnterOffsetAngle;
	protected float podStateEnterFacingAngle;
	protected float podFacingAngle;
	/// <summary>
	/// Radians. The pod sits at its route point plus (cos a, -sin a) times podOffsetMagnitude, the
	/// Y being negated to match getRouteAngle.
	/// </summary>
	protected float podOffsetAngle;
	protected float podOffsetMagnitude;
	/// <summary>
	/// Seconds spent without fuel outside jumps; it feeds podDriftStart so the spin eases in, and
	/// resets to 0 otherwise.
	/// </summary>
	protected float podDriftAge;
	/// <summary>
	/// Counts down in spawn units; each time it goes negative drawPod spawns (if dripping) and adds
	/// 1.
	/// </summary>
	protected float podIdleBallCooldown;

	[Header("Locations")]

	// Parameters that describe how locations are scattered around the screen
	public float locationDisplayScale = 1;
	/// <summary>
	/// drawLocations tilts each sprite by displayAngleAlpha times this minus half of it, so an
	/// alpha in 0..1 gives angles spread evenly about zero.
	/// </summary>
	public float locationAngleVariation = 0.2f;
	/// <summary>
	/// getMapLocationX adds scatter times (subX - 1) / 3; with 0.5, subX 0 shifts by about -0.167
	/// columns and subX 2 by about +0.167.
	/// </summary>
	public float locationScatterX = 0.5f;
	public float locationScatterY = 0.5f;
	/// <summary>
	/// Even columns move by +stipple and all others by -stipple in map Y, which staggers
	/// neighbouring columns.
	/// </summary>
	public float locationStippleY = 0.25f;
	/// <summary>
	/// Within each block of depths[0].size rows, the first and last rows are pulled by this amount
	/// towards the block's middle row. With size 5, row 0 moves +0.1, row 2 is unchanged and row 4
	/// moves -0.1.
	/// </summary>
	public float locationClump = 0.1f;
	public float locationHoverScale = 1.2f;
	public float locationSelectedScale = 1.2f;
	/// <summary>
	/// The part overlay bobs by sin(time times speed) times locationPartOverlayBobDistance, added
	/// to its Y.
	/// </summary>
	public float locationPartOverlayBobSpeed = 1;
	public float locationPartOverlayBobDistance = 10;
	public float locationPartOverlayYOffset = 2;
	/// <summary>
	/// Seconds for selectionCooldown to fall from 1 to 0, which sets the pace of the ring slide,
	/// the overlay fade and the pod's turn towards a new target.
	/// </summary>
	public float selectionTime = 0.25f;

	// Parameters for how the "effects" are waiting at the locations
	public float locationMinHotspotSize = 50;

	// What icons should we draw on the locations that need parts,
	// accessible or not.
	public List<Texture> locationPartOverlays;
	/// <summary>
	/// The first colour is for part overlays in the normal case; the inaccessible colour is chosen
	/// by the condition in drawLocations' second pass.
	/// </summary>
	public Color locationPartOverlayColor;
	public Color locationInaccessiblePartOverlayColor;

	// Selection ring and selection overlay animations
	public List<SelectionRingParams> selectionRings;
	/// <summary>
	/// Evaluated at 1 - selectionCooldown to mix the rings' position and size from the old
	/// selection to the new one; LerpUnclamped lets the curve overshoot.
	/// </summary>
	public AnimationCurve selectionAnim;
	/// <summary>
	/// Gamepad overlays: the incoming curve maps the motion alpha for the newly selected location,
	/// the outgoing one for the location being left.
	/// </summary>
	public AnimationCurve overlayInAnim;
	public AnimationCurve overlayOutAnim;
	/// <summary>
	/// When set, locations draw with getDebugColour instead of their sprite colour.
	/// </summary>
	public bool depthDebugColors;

	[Header("Progress")]

	// Arrow parameters
	public List<Texture> progressArrowFrames;
	/// <summary>
	/// Frame index is floor(time times rate) modulo the frame count, so 0.5 advances one arrow
	/// frame every two seconds.
	/// </summary>
	public float progressArrowFramerate = 0.5f;
	public float arrowIconOffset = 18;
	public float arrowIconWidth;
	public float arrowIconHeight;
	/// <summary>
	/// The bounce curve's last key time is the length of one bounce; its value is subtracted from
	/// the arrow's distance from the screen centre.
	/// </summary>
	public AnimationCurve arrowBounce;
	/// <summary>
	/// One count shared by both arrows, so the latest bounceProgressArrow or bounceLocateArrow call
	/// sets it for both.
	/// </summary>
	private int bounceIterations;

	// Track when the player wants
	// the progress arrow to bounce for attention.
	private float startProgressBounceTime = -1;
	/// <summary>
	/// -1 means not bouncing. A non-negative value is the Time.time at which bouncing began.
	/// </summary>
	private float startLocateBounceTime = -1;
	/// <summary>
	/// Previous bounce phase, used to detect when the phase wraps so the bounce sound posts once
	/// per bounce; -1 forces a post on the first frame.
	/// </summary>
	private float lastArrowBounceTime = -1;

	[Header("Void Ark")]

	// Sprites for drawing the void ark only if there are locations left that it can go to
	public Sprite voidArkNormal;
	public Sprite voidArkInaccessible;

	[Header("Details")]

	// Options for displaying the details page for a destination location
	// These are just the values that are fixed parameters for all locations,
	// Which are then displayed with location-specific parameters in the
	// CampaignLocationDetailDisplay component on the locationDetailPrefab object
	public CampaignLocationDetailDisplay locationDetailPrefab;

	/// <summary>
	/// Found in Start with GetComponentInParent. Its drawsSelf is switched off there, so LateUpdate
	/// draws it via draw(true) before the map.
	/// </summary>
	[HideInInspector]
	public PageManager pageManager;

	// Animation stuff
	public AnimationCurve jumpScrollCurve;
	/// <summary>
	/// getScrollTravelAlpha passes the linear travel alpha through the curve matching the travel
	/// kind, so the camera can ease differently from the pod.
	/// </summary>
	public AnimationCurve warpScrollCurve;
	public AnimationCurve driftScrollCurve;

	[Header("Travel")]
	public float preJumpTime = 0.5f;
	/// <summary>
	/// JUMPING loses speed times deltaTime divided by the map distance per frame, so a jump lasts
	/// distance / speed seconds: 2 map units at speed 1 take 2 seconds.
	/// </summary>
	public float jumpDisplaySpeed = 1; // not a literal speed
	public float preWarpTime = 0.5f;
	public float warpDisplaySpeed = 1; // not a literal speed
	public float postWarpTime = 0.5f;
	/// <summary>
	/// Same division by distance as jumps, so at 0.1 a drift is ten times slower than a jump at the
	/// default speed of 1.
	/// </summary>
	public float driftDisplaySpeed = 0.1f; // not a literal speed

	// Chance that the character will be disoriented when jumping
	public float disorientedChance = 0.1f;

	[Header("Rest")]

	// Eating platform params here rather than characer because every character eats
	public float restDisplayTime = 0.5f;
	/// <summary>
	/// drawDetailsArea uses restAndEat when the player has any Food and restAndStarve otherwise.
	/// </summary>
	public RestDisplayParams restAndEat;
	public RestDisplayParams restAndStarve;

	[Header("Actions")]

	// Buttons for jumping and warping, and their variants
	public Texture jumpIllustration;
	public Texture warpIllustration;
	public Texture driftIllustration;
	public Texture boardIllustration;
	public Texture unreachableTooFarIlllustration;
	public Texture unreachableBehindIlllustration;
	public Texture previouslyBoardedIllustration;
	public Texture voidArkActionIllustration;
	public Texture completedLocationIllustration;
	public Texture unreachableTooFarBlank;
	public Texture unreachableBehindBlank;
	public Texture previouslyBoardedBlank;
	public Texture voidArkActionBlank;
	public Texture completedLocationBlank;
	public Vector2 actionButtonOffset;

	/// <summary>
	/// The plain panel is drawn behind the rest description when the player has Food, and the
	/// damage panel when not. The plain panel's size minus 10 also bounds the text.
	/// </summary>
	public Texture travelDetailPanel;
	public Texture travelDetailPanelLarge;
	public Texture damageTravelDetailPanel;
	public Vector2 travelDetailOffset;
	public TextMeshPro travelDetailFont;

	/// <summary>
	/// Offset of the rest detail panel and text from the rest illustration's position.
	/// </summary>
	public Vector2 restDetailOffset;

	public TextMeshPro travelDetailBacsFont;
	public TextMeshPro travelDetailBacsFSFont;
	public Vector2 posTmp;
	public Vector2 sizeTmp;

	[Header("Events")]

	// Parameter that controls how dark it gets when we have events
	public float eventBackgroundDarken = 0.85f;

	// Other event parameters
	public float eventArriveDuration = 0.25f;

	// These event parameters should be replicated in SkipEventPopup class
	public float eventTextPanelWidth = 720;
	/// <summary>
	/// Extra left indent for the bulleted effect text; half of it shifts the text right and all of
	/// it is taken off the text width.
	/// </summary>
	public float eventEffectLeftPadding = 30;
	/// <summary>
	/// Evaluated at 1 - cooldown while an interruption arrives; 0 stacks the image and text panels
	/// at the screen centre, and 1 sets them side by side.
	/// </summary>
	public AnimationCurve eventArriveSpread;
	public Vector2 eventButtonOffset;
	public FUI.BoxMargin eventTextPadding;
	public TextMeshPro eventTextFont;

	[Header("EventText")]

	// Running animations
	public float eventTextLifespan = 5 ;
	/// <summary>
	/// Subtracted from an event text's Y so it draws offset from its anchor point.
	/// </summary>
	public float eventTextOffset = 20;

	[Header("Effects")]
	public AnimationStarMapEntity entityExplosion;
	public AnimationCurve entityExplosionFirstFrameDurations;

	/// <summary>
	/// Draws the state, cooldown, pod state and pod state age over the map when enabled.
	/// </summary>
	public bool displayStateDebug = false;

	[Header("Misc")]

	// Random parameters
	public float circularWarp = 0.5f;
	/// <summary>
	/// Fraction of a neighbour sprite's width that has to lie inside the map for gamepad motion to
	/// choose it. 0.25 lets the sprite's centre sit up to a quarter width beyond an edge.
	/// </summary>
	public float gamepadSelectionMinVisibility = 0.25f;
	/// <summary>
	/// Default value for every entity RTPC, and the ceiling on it; an entity's distance lowers it
	/// only below this.
	/// </summary>
	public float entityRTPCMax = 6;

	[Header("Audio")]

	public string hoverLocationEvent;
	/// <summary>
	/// Sound event names posted when a location is clicked or gamepad-selected (click) and when the
	/// mouse moves onto a different location (hover).
	/// </summary>
	public string clickLocationEvent;

	/// <summary>
	/// Hover sound plays only when this differs from the hovered location. It is cleared whenever
	/// nothing is hovered in a frame.
	/// </summary>
	protected CampaignLocation lastHoverLocation = null;

	// This is tracking RTPC values because the first frame it is set will give it LOW priority
	// on the sound channel instead of using the provided Play Event priority
	protected Dictionary<string, float> entityRTPCValues = new Dictionary<string, float>();
	/// <summary>
	/// Every RTPC key found on entity prefabs; each frame these are reset to entityRTPCMax before
	/// entity distances lower them.
	/// </summary>
	protected List<string> entityRTPCKeys = new List<string>();

	/// <summary>
	/// Built on the first LateUpdate from the campaign's entity prefabs, then reused every frame.
	/// </summary>
	protected Dictionary<string, float> entityRTPCTargets = null;

	protected WiseMusic _music;

	/// <summary>
	/// Origin of the current move, set by travelTo. While null, getPreviousLocation returns the
	/// current location, so every travel interpolation collapses onto it.
	/// </summary>
	protected CampaignLocation specifiedPreviousLocation;
	protected CampaignLocation specifiedSelectedLocation;
	/// <summary>
	/// Created in Start and reused by drawPartArrow for placement info that has no location; its x,
	/// y and distance are overwritten on each use.
	/// </summary>
	protected CampaignLocation dummyLocation;

	// Analytics tracking for the current player turn
	protected string playerTurnActionName;
	/// <summary>
	/// Health when the turn began; onEndPlayerTurn reports the difference as recovery.
	/// </summary>
	protected float playerTurnStartHealth;

	/// <summary>
	/// Assigned in Start; read by PodIdleBall.calcDisplayPos and by callers of getInstance.
	/// </summary>
	protected static StarMap instance;

	public static StarMap getInstance()
	{
		return instance;
	}

	/// <summary>
	/// Looks up the music component on the global sound object on first call and caches it
	/// afterwards.
	/// </summary>
	public WiseMusic getMusic()
	{
		if (_music == null)
		{
			_music = WiseGlobal.instance.GetComponent<WiseMusic>();
		}

		return _music;
	}

	/// <summary>
	/// Pauses the current state with its cooldown and shows an interruption. Unlike setState it
	/// posts no end sounds and does not check for an interruption at once. LateUpdate then shows
	/// the popup, and continuing resumes the saved state once no interruption remains.
	/// </summary>
	public void interruptImmediately()
	{
		interruptedState = state;
		interruptedStateCooldown = stateCooldown;
		state = State.INTERRUPTED;
		stateCooldown = 1;
	}

	/// <summary>
	/// Every transition passes through INTERRUPTED: the requested state is stored with cooldown 1,
	/// and tryFinishInterruptions enters it at once when nothing wants to interrupt. Interruptions
	/// are asked about the state about to be entered, not the one being left.
	/// </summary>
	public void setState(State newState)
	{
		// End events only at the "point of no return" for moving
		// So if you wanted to interrupt, when dropping out of FTL, the abort event should go off.
		// If you wanted to interrupt when jumping or entering FTL, no event should go off.
		// --
		// And no we can't just rely on the cooldown counter we're using for that
		// There's a frame where the thing's done the state transition, and the
		// FL_Über event will play first, then the map's transition will come later and you'll
		// have a disappoiting "END" sound because you essentially lost the race
		// So anyway these functions will chuck out those sounds when they're most appropriate
		switch (state)
		{
			// Switches on the old state, before it is overwritten, so the end sound belongs to the
			// drift or warp being left.
			case State.DRIFTING: AkSoundEngine.PostEvent("Play_Starmap_Drift_End", gameObject); break;
			case State.WARPING: AkSoundEngine.PostEvent("Play_Starmap_Warp_End", gameObject); break;
		}

		// Both cooldowns are 1. The saved one starts the new state's countdown from full, and the
		// live one marks the popup's first frame, which LateUpdate uses to post its audio once.
		interruptedState = newState;
		interruptedStateCooldown = 1;
		state = State.INTERRUPTED;
		stateCooldown = 1;
		// Can chain: entering ARRIVING calls setState(POST_ARRIVAL_EXPLOSIONS) and entering
		// NPCS_ARRIVING calls setState(IDLE), so one call may pass through several states in the
		// same frame.
		tryFinishInterruptions();
	}

	/// <summary>
	/// Entry point after any change that may have cleared an interruption; it leaves the machine
	/// INTERRUPTED while any source still asks.
	/// </summary>
	public void tryFinishInterruptions()
	{
		if (getCurrentInterruption() == null)
			finishInterruptions();
	}

	/// <summary>
	/// Restores the saved state and cooldown, then runs that state's entry actions. The first
	/// switch does turn bookkeeping and the second does side effects. This is the only place a
	/// state other than INTERRUPTED is entered after setState.
	/// </summary>
	public void finishInterruptions()
	{
		state = interruptedState;
		stateCooldown = interruptedStateCooldown;

		switch (state)
		{
			// A turn is counted when its first timed state is entered, with the action name the
			// entities and analytics receive.
			case State.PRE_JUMP: onStartPlayerTurn("jump"); break;
			case State.PRE_WARP: onStartPlayerTurn("warp"); break;
			case State.DRIFTING: onStartPlayerTurn("drift"); break;
			case State.RESTING: onStartPlayerTurn("rest"); break;

			// Travel ends its turn here. Resting never enters ARRIVING, so LateUpdate ends a rest
			// turn itself.
			case State.ARRIVING: onEndPlayerTurn(); break;
		}

		// Every travel and rest state switches the profile display to its status tab.
		switch (state)
		{
			case State.PRE_JUMP:
			case State.JUMPING:
			case State.WARPING:
			case State.POST_WARP:
			case State.DRIFTING:
			case State.RESTING:
				pageManager.getProfileDisplay().currentTab = ProfileDisplay.Tab.STATUS;
				break;

			case State.PRE_WARP:
				// Campaign.onWarpStart fires only for a chosen warp; PRE_INVOLUNTARY_WARP is not
				// in this switch.
				Campaign.instance.onWarpStart();
				pageManager.getProfileDisplay().currentTab = ProfileDisplay.Tab.STATUS;
				break;

			// Arrival notifies the current location first, then each entity standing at it, and
			// then moves on to the explosions phase.
			case State.ARRIVING:
				if (Campaign.instance.currentLocation != null)
				{
					Campaign.instance.currentLocation.onArrive();
				}

				foreach (var entity in Campaign.instance.currentStarMapEntities)
				{
					if (Campaign.instance.currentLocation == entity.getLocation())
					{
						entity.onPlayerArriveAtLocation();
					}
				}

				setState(State.POST_ARRIVAL_EXPLOSIONS);
				break;

			case State.NPCS_MOVING:
				// The entity list is reshuffled before every NPC phase, so the order entities act
				// in changes from turn to turn.
				Campaign.instance.currentStarMapEntities.Shuffle();
				foreach (var entity in Campaign.instance.currentStarMapEntities)
				{
					entity.takeTurn();
				}
				break;

			// setState(IDLE) runs before cleanUpBehind and Save, so the save happens after IDLE is
			// requested, whether or not an interruption is still showing.
			case State.NPCS_ARRIVING:
				setState(State.IDLE);
				Campaign.instance.cleanUpBehind();

				Campaign.instance.Save();
				break;
		}
	}

	/// <summary>
	/// Checks sources in priority order: the campaign, then the current location if it implements
	/// the interface, then entities in list order, skipping done or self-destructing ones. Each is
	/// asked about interruptedState. Returns null when none wants to interrupt.
	/// </summary>
	public IStarMapInterruption getCurrentInterruption()
	{
		Campaign campaign = Campaign.instance;

		if (campaign.wantsToInterruptStarMap(interruptedState))
		{
			return campaign;
		}

		// The 'as' cast yields null both when there is no current location and when the location
		// does not implement the interface.
		IStarMapInterruption interruption = campaign.currentLocation as IStarMapInterruption;

		if (interruption != null)
		{
			if (interruption.wantsToInterruptStarMap(interruptedState))
			{
				return interruption;
			}
		}

		foreach (var entity in campaign.currentStarMapEntities)
		{
			interruption = entity as IStarMapInterruption;

			if (!entity.done() && !entity.isSelfDestructing() && interruption != null)
			{
				if (interruption.wantsToInterruptStarMap(interruptedState))
				{
					return interruption;
				}
			}
		}

		return null;
	}

	public State getState()
	{
		return state;
	}

	/// <summary>
	/// True for PRE_JUMP through DRIFTING but not RESTING. A move paused by INTERRUPTED reports
	/// false.
	/// </summary>
	public bool inTransit()
	{
		return state == State.PRE_JUMP || state == State.JUMPING || 
			   state == State.PRE_WARP || state == State.PRE_INVOLUNTARY_WARP || state == State.WARPING || state == State.POST_WARP ||
			   state == State.DRIFTING;
	}

	/// <summary>
	/// Start order: the map is populated first (see the note inside), then the page manager is
	/// found, the static instance set, the dummy location built, and the IDLE state requested.
	/// </summary>
	public void Start()
	{
		// Ensure we pull the campaign at the start here, to avoid creating a second campaign object
		// because it goes to the menu first and nothing has been created. When we actually need to
		// load the save file for a campaign, we request it elsewhere (and defer to the first instance)
		Campaign.instance.populateMap();

		// The page is told not to draw itself, because LateUpdate draws it before the map every
		// frame.
		pageManager = GetComponentInParent<PageManager>();
		pageManager.drawsSelf = false;

		instance = this;

		// A new GameObject is created solely to host the placeholder location used by part arrows.
		dummyLocation = new GameObject().AddComponent<CampaignLocation>();
		dummyLocation.init(1, 1);

		// Goes through setState like any transition, so Start may leave the map INTERRUPTED if
		// something wants to interrupt IDLE.
		setState(State.IDLE);
	}

	/// <summary>
	/// Per frame: update entities, age event texts and idle balls, update selection, advance the
	/// state machine, draw the map and side panel, show any interruption popup, then push sound
	/// parameters and the music depth.
	/// </summary>
	public void LateUpdate()
	{
		// && binds tighter than ||, so the page-scroll test applies only when pageManager is set.
		// The frame is skipped while scenes load or the page is scrolled two or more pages away.
		if (!PageManager.master.allScenesLoaded || (LoadScreen.hasInstance && LoadScreen.instance.isLoading) || pageManager != null && Mathf.Abs(pageManager.scroll) >= 2)
			return;

		Campaign campaign = Campaign.instance;

		// Its result gates POST_ARRIVAL_EXPLOSIONS and NPCS_MOVING, which wait until this call
		// reports false.
		bool movingEntities = campaign.updateStarMapEntities(true);

		// The index advances only when nothing was removed, because RemoveAt shifts the next item
		// into slot i.
		for (int i = 0; i < eventTexts.Count;)
		{
			EventText eventText = eventTexts[i];

			eventText.age += Time.deltaTime;

			if (eventText.age >= eventTextLifespan)
			{
				eventTexts.RemoveAt(i);
			}
			else
			{
				i++;
			}
		}

		// Idle balls are pruned with the same remove-or-advance loop once their age reaches their
		// own lifespan.
		for (int i = 0; i < podIdleBalls.Count;)
		{
			PodIdleBall podIdleBall = podIdleBalls[i];

			podIdleBall.age += Time.deltaTime;

			if (podIdleBall.age >= podIdleBall.lifeSpan)
			{
				podIdleBalls.RemoveAt(i);
			}
			else
			{
				i++;
			}
		}

		// Runs before drawing so the ring and pod see this frame's selection change.
		updateSelection();

		// Declared outside the switch so each travel case can reuse it.
		int drivingDay;

		// Holds the interruption found on the popup's first frame so the drawing code below can
		// reuse it.
		IStarMapInterruption interruption = null;

		switch (state)
		{
			case State.PRE_JUMP:
				// Mathf.Max clamps at exactly 0 so the equality test below fires; at preJumpTime
				// 0.5 this takes half a second.
				stateCooldown = Mathf.Max(stateCooldown - (Time.deltaTime / preJumpTime), 0);

				if (stateCooldown == 0)
				{
					// The campaign is told the jump starts before JUMPING is requested, so
					// interruption checks for JUMPING see the started jump.
					campaign.onJumpStart();
					setState(State.JUMPING);
				}

				break;

			case State.JUMPING:

				// Whole days passed before and after this frame's step. The loop fires one action
				// day per day crossed, so a long frame still counts every day. With 2 days per
				// jump, days fall at cooldown 2/3 and 1/3.
				drivingDay = getTravelDay(campaign.daysPerFueledJump, stateCooldown);

				// Progress per frame is divided by the map distance between origin and
				// destination, so longer routes take proportionally longer at the same display
				// speed.
				stateCooldown = Mathf.Max(stateCooldown - jumpDisplaySpeed * Time.deltaTime / distanceBetween(campaign.currentLocation, getPreviousLocation()), 0);

				int driveEndDay = getTravelDay(campaign.daysPerFueledJump, stateCooldown);

				for (; drivingDay < driveEndDay ; drivingDay++)
				{
					campaign.onPlayerActionDay(false);
				}

				if (stateCooldown == 0)
				{
					// Goes to the depth title animation when the depth changed, or straight to
					// ARRIVING otherwise.
					finishPlayerMotion();
				}

				break;

			case State.PRE_WARP:
			case State.PRE_INVOLUNTARY_WARP:
				// Voluntary and involuntary warps share the same spool-up timer.
				stateCooldown = Mathf.Max(stateCooldown - (Time.deltaTime / preWarpTime), 0);

				if (stateCooldown == 0)
				{
					setState(State.WARPING);
				}

				break;

			case State.WARPING:

				// Same day-counting as jumps, using the campaign's days per warp; a finished warp
				// goes to POST_WARP rather than arriving directly.
				drivingDay = getTravelDay(campaign.daysPerWarpJump, stateCooldown);

				stateCooldown = Mathf.Max(stateCooldown - warpDisplaySpeed * Time.deltaTime / distanceBetween(campaign.currentLocation, getPreviousLocation()), 0);

				int warpEndDay = getTravelDay(campaign.daysPerWarpJump, stateCooldown);

				for (; drivingDay < warpEndDay ; drivingDay++)
				{
					campaign.onPlayerActionDay(false);
				}

				if (stateCooldown == 0)
				{
					setState(State.POST_WARP);
				}

				break;

			case State.POST_WARP:

				// The pod fades back in over postWarpTime before arrival is handled.
				stateCooldown = Mathf.Max(stateCooldown - (Time.deltaTime / postWarpTime), 0);

				if (stateCooldown == 0)
				{
					finishPlayerMotion();
				}

				break;

			case State.DRIFTING:

				drivingDay = getTravelDay(campaign.daysPerUnfueledJump, stateCooldown);

				// Drift days use daysPerUnfueledJump and the slow drift speed.
				stateCooldown = Mathf.Max(stateCooldown - driftDisplaySpeed * Time.deltaTime / distanceBetween(campaign.currentLocation, getPreviousLocation()), 0);

				int driftEndDay = getTravelDay(campaign.daysPerUnfueledJump, stateCooldown);

				for (; drivingDay < driftEndDay ; drivingDay++)
				{
					campaign.onPlayerActionDay(false);
				}

				if (stateCooldown == 0)
				{
					finishPlayerMotion();
				}

				break;

			case State.RESTING:

				// A rest day ticks when the cooldown's fractional part falls through 0.5. From 1
				// it ticks once (near 0.5); a rest doubled to 2 by the sleepy trait ticks near 1.5
				// and 0.5, two days.
				float prevTime = stateCooldown;

				stateCooldown = Mathf.Max(stateCooldown - (Time.deltaTime / restDisplayTime), 0);

				if ((prevTime - Math.Truncate(prevTime) > 0.5) && ((stateCooldown - Math.Truncate(stateCooldown)) <= 0.5))
				{
					campaign.onPlayerActionDay(resting: true);
				}

				if (stateCooldown == 0)
				{
					// Rest ends the turn here, then skips arrival and goes straight to the
					// explosions phase.
					onEndPlayerTurn();
					setState(State.POST_ARRIVAL_EXPLOSIONS);
				}

				break;

			case State.POST_ARRIVAL_DEPTH_ANIM:

				float duration = 0;
				// The cooldown runs over the title animation's duration in seconds. With no
				// animation or a zero duration the phase ends this frame.
				TitleAnim titleAnim = getTitleAnim();

				if (titleAnim != null)
				{
					duration = titleAnim.getDuration();
				}

				if (duration > 0)
				{
					stateCooldown -= Time.deltaTime / duration;
				}
				else
				{
					stateCooldown = 0;
				}

				// Not clamped to 0 in this case, hence the <= test.
				if (stateCooldown <= 0)
				{
					setState(State.ARRIVING);
				}

				break;

			case State.POST_ARRIVAL_EXPLOSIONS:

				// Waits for the entity update to report false before the NPCs take their turns.
				if (!movingEntities)
				{
					setState(State.NPCS_MOVING);
				}

				break;

			case State.NPCS_MOVING:

				// NPCS_MOVING was entered through finishInterruptions, which already ran every
				// entity's takeTurn; this only waits for their motion to finish.
				if (!movingEntities)
				{
					setState(State.NPCS_ARRIVING);
				}

				break;

			case State.INTERRUPTED:

				// Audio posts only on the popup's first frame, recognised by the cooldown still
				// being exactly 1 while time advances and the page is not scrolling. The continue
				// button resets it to 1, so a following interruption plays its own sounds.
				if (stateCooldown == 1 && Time.deltaTime != 0 && pageManager.scroll == 0)
				{
					interruption = getCurrentInterruption();

					// The display config's audio event plays first, then the interruption's own
					// event; null or empty names are skipped.
					var audioEvent = interruption.getStarMapInterruptionDisplayConfig().audioEvent;

					if (audioEvent != null && audioEvent.Length > 0)
					{
						AkSoundEngine.PostEvent(audioEvent, gameObject);
					}

					audioEvent = interruption.getStarMapInterruptionAudioEvent();

					if (audioEvent != null && audioEvent.Length > 0)
					{
						AkSoundEngine.PostEvent(audioEvent, gameObject);
					}
				}

				// The popup animates in over eventArriveDuration; the continue button stays
				// disabled until this reaches 0.
				stateCooldown = Mathf.Max(stateCooldown - (Time.deltaTime / eventArriveDuration), 0);

				break;
		}

		// Cleared every frame before drawing. Hover checks in the draw methods set it, and
		// drawToolTip reads it near the end.
		showTooltip = false;
		// Draws the surrounding page first so the map and popup draw over it.
		pageManager.draw(true);

		// If we're interrupted, lock the input while drawing the map
		bool lastInputLock = FUI.getInputLock();

		// While interrupted, input is locked for the map drawing so locations and buttons under
		// the popup do not respond; the lock is restored before the popup draws.
		if (state == State.INTERRUPTED)
		{
			FUI.setInputLock(true);
		}

		ProfileDisplay profileDisplay = pageManager.getProfileDisplay();

		Rect mapArea = getMapArea();

		// Everything from here to clearClipRect is clipped to the map. Rects in this class hold a
		// centre x/y plus size, as getMapArea and the edge maths show.
		FUI.setClipRect(mapArea.x, mapArea.y, mapArea.width, mapArea.height);

		// Draw order sets layering: background, roads, selection rings, depth breaks, locations,
		// additive background entities, foreground entities, part arrows, pod, then event texts on
		// top.
		drawMapBackground(mapArea);
		drawRoads(mapArea);

		drawSelection(mapArea);
		drawDepthBreaks(mapArea);
		drawLocations(mapArea);

		// Background-pass entities draw additively; foreground entities use the normal blend after
		// endAdditive.
		FUI.beginAdditive();

		drawEntities(mapArea, StarMapEntity.RenderPass.BACKGROUND);

		FUI.endAdditive();

		drawEntities(mapArea, StarMapEntity.RenderPass.FOREGROUND);
		drawPartArrows(mapArea);
		drawPod(mapArea);

		drawEventTexts(mapArea);

		FUI.clearClipRect();

		// The details column is centred at the screen width minus the midpoint of the profile
		// tabs, mirroring the tab column on the right, with full height less one gutter.
		Rect detailsArea = new Rect(FUI.width - (profileDisplay.tabsLeft + profileDisplay.tabsRight) * 0.5f,
			                        FUI.height * 0.5f,
			                        profileDisplay.tabsRight - profileDisplay.tabsLeft,
			                        FUI.height - FUI.gutter);

		FUI.setClipRect(detailsArea.x, detailsArea.y, detailsArea.width, detailsArea.height);
		drawDetailsArea(detailsArea);
		FUI.clearClipRect();

		// With a gamepad the action panel floats beside the selected location; with a mouse
		// drawDetailsArea draws it in the side column.
		if (FUI.getCursorInputType() == FUI.CursorInputType.GAMEPAD)
		{
			drawSelectionOverlays(detailsArea, mapArea);
		}

		drawDepthTitles(mapArea);

		// Tooltips are drawn only for mouse input and never under the popup.
		if (state != State.INTERRUPTED && FUI.getCursorInputType() == FUI.CursorInputType.MOUSE)
		{
			drawToolTip();
		}

		if (state == State.INTERRUPTED)
		{
			// Restores the caller's lock so the popup's own continue button can take input.
			FUI.setInputLock(lastInputLock);

			// On frames after the first the cached value is empty, so the interruption is fetched
			// again.
			if (interruption == null)
			{
				interruption = getCurrentInterruption();
			}

			// Left edge of the region to the right of the profile panel. The darkened rect is
			// centred between it and 1920 on the 1920x1080 layout used below.
			float subLeft = profileDisplay.width + FUI.gutter * 3.5f;

			// Darkness ramps with 1 - cooldown², so at cooldown 0.5 it reaches 75% of
			// eventBackgroundDarken.
			FUI.darken((subLeft + 1920) * 0.5f, 540, 1920 - subLeft, FUI.height, eventBackgroundDarken * (1 - stateCooldown * stateCooldown));

			StarMapInterruptionDisplayConfig config = interruption.getStarMapInterruptionDisplayConfig();
			Texture main = interruption.getStarMapInterruptionImage();
			// Spread 0 puts both panels at x 960. At spread 1 their centres sit apart by both
			// half-widths plus a gutter, leaving them side by side.
			float spread = eventArriveSpread.Evaluate(1 - stateCooldown);
			// Example at spread 1: image width 600, gutter 10, text panel 720 gives text centre x1
			// = 655 and image centre x2 = 1325.
			float x1 = (1920 - (main.width + FUI.gutter) * spread) * 0.5f;
			float x2 = (1920 + (eventTextPanelWidth + FUI.gutter) * spread) * 0.5f;

			FUI.drawGutter(x2, 540, main.width + FUI.gutter * 2, main.height + FUI.gutter * 2);

			FUI.drawTexture(main, x2, 540);

			// The click is recorded and handled after the rest of the popup has drawn, so the
			// whole popup still renders this frame.
			bool continued = false;

			if (FUI.drawButton("Star Map Event/ContinueButtonLabel",
			                   "Star Map Event/ContinueButtonSubLabel", x2 + main.width * 0.5f + eventButtonOffset.x, 540 + main.height * 0.5f + eventButtonOffset.y, 1, 1, null, stateCooldown <= 0, null, null, null, null, "Accept1", false))
			{
				continued = true;
			}

			FUI.drawGutter(x1, 540, eventTextPanelWidth + FUI.gutter * 2, main.height + FUI.gutter * 2);

			string titleInfo = interruption.getStarMapInterruptionTitle();
			string titleReference = "star-map-interruption-title-" + config.titleFont.name;

			Vector2 titleSize = FUI.stringSize(config.titleFont, titleInfo, titleReference, eventTextPanelWidth);

			// A black title band at the top of the image-height area; its centre is the area's top
			// plus half of the title height and both paddings.
			FUI.drawColor(Color.black,
				x1,
				(1080 - main.height + titleSize.y + config.titleTopPadding + config.titleBottomPadding) * 0.5f,
				eventTextPanelWidth,
				titleSize.y + config.titleTopPadding + config.titleBottomPadding);

			FUI.drawString(config.titleFont, titleInfo, titleReference,
				x1,
				(1080 - main.height + titleSize.y) * 0.5f + config.titleTopPadding,
				eventTextPanelWidth,
				titleSize.y,
				Color.white,
				TextAlignmentOptions.Center);

			// The flavour area runs from just under the title band to the bottom of the
			// image-height area.
			float secondLineTop = (1080 - main.height) * 0.5f + config.titleTopPadding + titleSize.y + config.titleBottomPadding;
			float secondLineBottom = (1080 + main.height) * 0.5f;

			FUI.drawColor(config.flavourTextBackground, x1, (secondLineTop + secondLineBottom) * 0.5f, eventTextPanelWidth, secondLineBottom - secondLineTop);

			// Flavour text is given a fixed 120-unit box; the effect section below starts from the
			// measured flavour height instead.
			float flavourTextHeight = 120f;

			float flavourPosX = x1 + eventTextPadding.left - eventTextPadding.right;
			float flavourPosY = secondLineTop + eventTextPadding.top + flavourTextHeight * 0.5f;
			float flavourWidth = eventTextPanelWidth - eventTextPadding.left - eventTextPadding.right;
			float flavourHeight = flavourTextHeight;

			FUI.drawString(eventTextFont, interruption.getStarMapInterruptionText(), "star-map-interruption-flavour",
				flavourPosX, flavourPosY, flavourWidth, flavourHeight);

			string effectText = interruption.getStarMapInterruptionEffectText();

			// Effect text is optional; without it only the title and flavour sections are drawn.
			if (effectText != null && effectText != string.Empty)
			{
				// Both real newlines and literal backslash-n sequences become bullet breaks, so
				// "A\nB" renders as "• A" and "• B" on two lines.
				effectText = "• " + effectText.Replace("\n", "\n• ").Replace("\\n", "\n• ");

				// The effect section starts below the flavour text's measured height plus the top
				// and bottom padding.
				float mainThirdTop = secondLineTop + eventTextPadding.top + eventTextPadding.bottom +
				                     FUI.stringHeight("star-map-interruption-flavour");

				FUI.drawColor(config.gameplayTextBackground,
					x1,
					(mainThirdTop + secondLineBottom) * 0.5f,
					eventTextPanelWidth,
					secondLineBottom - mainThirdTop);

				// A 2-unit black rule separating the flavour and effect sections.
				FUI.drawColor(Color.black,
					x1,
					mainThirdTop,
					eventTextPanelWidth,
					2);

				// Bold effect text, inset by half of eventEffectLeftPadding and narrowed by all of
				// it.
				FUI.drawString(eventTextFont, "<b>" + effectText + "</b>", "star-map-interruption-effect",
					x1 + eventTextPadding.left - eventTextPadding.right + eventEffectLeftPadding * 0.5f,
					(mainThirdTop + secondLineBottom) * 0.5f + eventTextPadding.top - eventTextPadding.bottom,
					eventTextPanelWidth - eventTextPadding.left - eventTextPadding.right - eventEffectLeftPadding,
					secondLineBottom - mainThirdTop - eventTextPadding.top - eventTextPadding.bottom);
			}

			// The interruption is told it finished before the check, so it can stop asking. If
			// another source still asks, the map stays INTERRUPTED and the next popup animates in.
			if (continued)
			{
				interruption.onStarMapInterruptionFinished();

				// Resetting to 1 restarts the arrival animation and re-arms the first-frame audio
				// for any following interruption.
				stateCooldown = 1;
				tryFinishInterruptions();
			}
		}

		// first, add all of the RTPCs to the dictionary with a high value
		if (entityRTPCTargets == null)
		{
			// Every prefab with a non-empty RTPC name starts at entityRTPCMax, and its key is
			// remembered for the per-frame reset.
			entityRTPCTargets = new Dictionary<string, float>();

			var entityPrefabs = campaign.getStarMapEntityPrefabs();

			foreach (StarMapEntity prefab in entityPrefabs.Values)
			{
				// skip over ones that do not have RTPCs
				if (prefab.RTPC != null && prefab.RTPC.Length > 0)
				{
					entityRTPCTargets[prefab.RTPC] = entityRTPCMax;
					entityRTPCKeys.Add(prefab.RTPC);
				}
			}
		}

		// Each frame every known RTPC starts back at the maximum, so an entity that leaves or
		// loses its distance stops holding the value down.
		foreach (var rtpcKey in entityRTPCKeys)
		{
			entityRTPCTargets[rtpcKey] = entityRTPCMax;
		}

		// Each RTPC ends up as the smallest distance among entities using it. Entities at
		// distances 3 and 1 give 1, and none present leaves 6 at the default maximum.
		foreach (StarMapEntity entity in campaign.currentStarMapEntities)
		{
			if (entity.RTPC != null && entity.RTPC.Length > 0)
			{
				var location = entity.getLocation();

				// Entities with no location or a negative distance are ignored here.
				if (location != null && location.distanceFromPlayer >= 0)
				{
					if (!entityRTPCTargets.ContainsKey(entity.RTPC))
					{
						entityRTPCTargets[entity.RTPC] = entityRTPCMax;
					}

					// The target keeps the smaller of its current value and this entity's
					// distance.
					entityRTPCTargets[entity.RTPC] = Mathf.Min(entityRTPCTargets[entity.RTPC], location.distanceFromPlayer);
				}
			}
		}

		// Values go to the sound engine only on first sight or when changed, so an unchanged RTPC
		// is not re-sent every frame.
		foreach (var rtpc in entityRTPCTargets)
		{
			bool changed = false;

			if (!entityRTPCValues.ContainsKey(rtpc.Key))
			{
				entityRTPCValues[rtpc.Key] = rtpc.Value;
				changed = true;
			}
			else if (entityRTPCValues[rtpc.Key] != entityRTPCTargets[rtpc.Key])
			{
				entityRTPCValues[rtpc.Key] = rtpc.Value;
				changed = true;
			}

			if (changed)
			{
				AkSoundEngine.SetRTPCValue(rtpc.Key, entityRTPCValues[rtpc.Key], WiseGlobal.instance.gameObject);
			}
		}

		if (campaign.currentLocation != null)
		{
			// The music depth state follows the current location's row through the campaign's
			// depth lookup.
			getMusic().SetDepthState(campaign.getDepth(campaign.currentLocation.y));
		}

		// Debug readout centred on screen, aligned to the bottom of a full-screen box.
		if (displayStateDebug)
		{
			FUI.drawString(dateFont,
				"State: " + state + "\nCooldown: " + stateCooldown + "\nPod State: " + podState + "\nPod State Age: " + podStateAge,
				"starmapstatedebug",
				FUI.width * 0.5f, FUI.height * 0.5f, FUI.width, FUI.height, null, TextAlignmentOptions.Bottom);
		}
	}

	/// <summary>
	/// Maps a cooldown to whole days passed: floor(min((n + 1)(1 - cooldown), n)). For n = 3:
	/// cooldown 1 gives 0, 0.5 gives 2, 0.25 gives 3, and 0 stays 3, so the last day falls before
	/// arrival.
	/// </summary>
	protected int getTravelDay(int totalDays, float cooldown)
	{
		return Mathf.FloorToInt(Mathf.Min((totalDays + 1) * (1 - cooldown), totalDays));
	}

	/// <summary>
	/// Falls back to the current location when no move origin is set.
	/// </summary>
	protected CampaignLocation getPreviousLocation()
	{
		if (specifiedPreviousLocation == null)
		{
			return Campaign.instance.currentLocation;
		}

		return specifiedPreviousLocation;
	}

	/// <summary>
	/// Returns the title animation for the active state, or null when the depth does not change or
	/// the state has no title animation.
	/// </summary>
	protected TitleAnim getTitleAnim()
	{
		switch (state)
		{
			case State.JUMPING:
			case State.WARPING:
			case State.POST_WARP:
			case State.DRIFTING:
				int depthBefore = getPreviousLocation().depth;
				int depthAfter = Campaign.instance.currentLocation.depth;

				// Depths are compared as integers, so moving to a larger depth number counts as
				// going deeper.
				if (depthBefore < depthAfter)
				{
					return titleTravelDeeperAnim;
				}
				else if (depthBefore > depthAfter)
				{
					return titleTravelShallowerAnim;
				}
				else
				{
					return null;
				}

			// After travel, the arrive animation plays only when the depth actually changed.
			case State.POST_ARRIVAL_DEPTH_ANIM:
				depthBefore = getPreviousLocation().depth;
				depthAfter = Campaign.instance.currentLocation.depth;

				if (depthBefore != depthAfter)
				{
					return titleArriveDepthAnim;
				}
				else
				{
					return null;
				}

			default: return null;
		}
	}

	/// <summary>
	/// Travel animations are driven by the 0..1 travel alpha, POST_WARP holds them at their end
	/// (1), and the depth animation runs in seconds as (1 - cooldown) times its duration.
	/// </summary>
	protected float getTitleAnimTime(TitleAnim anim)
	{
		switch (state)
		{
			case State.JUMPING:
			case State.WARPING:
			case State.DRIFTING:
				return getTravelAlpha();

			case State.POST_WARP:
				return 1;

			case State.POST_ARRIVAL_DEPTH_ANIM:
				return (1 - stateCooldown) * anim.getDuration();

			default: return 0;
		}
	}

	/// <summary>
	/// Chooses the post-travel state from whether origin and destination differ in depth.
	/// </summary>
	protected void finishPlayerMotion()
	{
		CampaignLocation previous = getPreviousLocation();
		CampaignLocation now = Campaign.instance.currentLocation;

		if (previous.depth != now.depth)
		{
			setState(State.POST_ARRIVAL_DEPTH_ANIM);
		}
		else
		{
			setState(State.ARRIVING);
		}
	}

	/// <summary>
	/// The player can select a location that they want to have info about.
	/// If nothing is selected, we default to the campaign's current location
	/// </summary>
	/// <returns>The location the player wants info about</returns>
	public CampaignLocation getSelectedLocation()
	{
		if (specifiedSelectedLocation == null)
		{
			return Campaign.instance.currentLocation;
		}

		return specifiedSelectedLocation;
	}

	public void clearSelectedLocation()
	{
		specifiedSelectedLocation = null;
	}

	/// <summary>
	/// Select a location. Will reset the selection glowy thing animation to play.
	/// </summary>
	/// <param name="location"></param>
	public void setSelectedLocation(CampaignLocation location)
	{
		// Reselecting the same location returns early so the ring and overlay animations are not
		// restarted.
		if (specifiedSelectedLocation == location)
		{
			return;
		}

		selectionCooldown = 1;
		selectionAge = 0;

		specifiedSelectedLocation = location;
	}

	/// <summary>
	/// Stacks one background band per material vertically, each sized from the matching depth's row
	/// count, then sets global shader values for the nebula and star fields.
	/// </summary>
	protected void drawMapBackground(Rect mapArea)
	{
		FUI.drawColor(placeholderBackgroundColor, mapArea.x, mapArea.y, mapArea.width, mapArea.height);

		Campaign campaign = Campaign.instance;

		int thisMapY = 0;
		float backgroundSize = 0;

		// Challenge modes can change the nebula animation speed through this global shader value.
		Shader.SetGlobalFloat("_StarmapBackgroundTimeScale", CampaignMode.getModifier(CampaignMode.Modifier.Key.STARFIELD_NEBULA_TIME_SCALE).value);

		// Materials beyond the depth count use depths[0].size, and since thisMapY stops advancing
		// they all start at the end of the last depth.
		for (int i = 0; i < backgroundMaterials.Count; i++)
		{
			// Rows are centred on whole grid Y values, so a band's edge sits half a row away.
			float drawBottom = gridToDisplayY(thisMapY - 0.5f, mapArea);
			float drawTop = gridToDisplayY((thisMapY + (i < campaign.depths.Count ? campaign.depths[i].size : campaign.depths[0].size)) - 0.5f, mapArea);

			// The material's _Overlap extends the band by that fraction of its height; overlap 0.1
			// on a 400-unit band adds 40 units.
			drawBottom -= backgroundMaterials[i].GetFloat("_Overlap") * (drawTop - drawBottom);

			drawBottom += backgroundDrop;
			drawTop += backgroundDrop;

			backgroundSize = drawTop - drawBottom;
			
			FUI.drawMaterial(backgroundMaterials[i], mapArea.x, (drawBottom + drawTop) * 0.5f, Color.white, mapArea.width, drawTop - drawBottom, null);

			if (i < campaign.depths.Count)
			{
				thisMapY += campaign.depths[i].size;
			}
		}

		// The ratio uses the size of the last band drawn.
		Shader.SetGlobalFloat("_MapViewRatio", mapArea.width * 1f / backgroundSize );
		// Divided by 4 because four grid columns span the map's width in getLocationDisplayX.
		Shader.SetGlobalFloat("_MapScroll", getScrollX() / 4f - 0.5f);

		if (starFields.Count > 0)
		{
			Shader.SetGlobalFloat("_StarScrollX", getScrollX() / 4f - 0.5f);
			// Vertical star scroll is the display Y of grid row 0 as a fraction of the map height.
			Shader.SetGlobalFloat("_StarScrollY", gridToDisplayY(0, mapArea) / mapArea.height);

			// draw every star field with their tints, using their materials and textures
			for (int i = 0; i < starFields.Count; i++)
			{
				var starField = starFields[i];
				FUI.drawMaterial(starField.material, mapArea.x, mapArea.y, starField.tint, mapArea.width, mapArea.height, starField.texture);
			}
		}
	}

	/// <summary>
	/// Counts down selectionCooldown over selectionTime. It also catches selection changes made
	/// without setSelectedLocation, such as the fallback to the current location after travel, and
	/// starts the ring slide from the previous destination.
	/// </summary>
	protected void updateSelection()
	{
		// selectionAge only grows after the slide settles; drawRoads uses it to time the warp
		// road's flash.
		if (selectionCooldown > 0)
		{
			selectionCooldown = Mathf.Max(selectionCooldown - (Time.deltaTime / selectionTime), 0);
			selectionAge = 0;
		}
		else
		{
			selectionAge += Time.deltaTime;
		}

		CampaignLocation selectedLocation = getSelectedLocation();

		// Before any location exists both ends are seeded with the selection, so the first frame
		// has no slide.
		if (selectionRingDestinationLocation == null ||
			selectionRingOriginLocation == null)
		{
			selectionRingOriginLocation = selectedLocation;
			selectionRingDestinationLocation = selectedLocation;
		}

		// A new destination slides from the previous destination, not from the ring's current
		// in-between position.
		if (selectedLocation != selectionRingDestinationLocation)
		{
			selectionCooldown = 1;
			selectionRingOriginLocation = selectionRingDestinationLocation;
			selectionRingDestinationLocation = selectedLocation;
		}
	}

	protected void drawSelection(Rect mapArea)
	{
		for (int i = 0; i < selectionRings.Count; i++)
		{
			var ring = selectionRings[i];

			float originX = getLocationDisplayX(selectionRingOriginLocation, mapArea);
			float originY = getLocationDisplayY(selectionRingOriginLocation, mapArea);
			// Ring size is ring.size times the sprite's mean width and height, or times the
			// minimum hotspot size when the location has no sprite texture.
			float originSize = ring.size * locationMinHotspotSize;

			Sprite originSprite = selectionRingOriginLocation.getSprite();

			if (originSprite != null && originSprite.texture != null)
			{
				originSize = ring.size * ((originSprite.texture.width + originSprite.texture.height) * 0.5f);
			}

			float destinationX = getLocationDisplayX(selectionRingDestinationLocation, mapArea);
			float destinationY = getLocationDisplayY(selectionRingDestinationLocation, mapArea);
			float destinationSize = ring.size * locationMinHotspotSize;

			Sprite destinationSprite = selectionRingDestinationLocation.getSprite();

			if (destinationSprite != null && destinationSprite.texture != null)
			{
				destinationSize = ring.size * ((destinationSprite.texture.width + destinationSprite.texture.height) * 0.5f);
			}

			// The same mix drives position and size, so the ring moves and resizes together.
			float mix = selectionAnim.Evaluate(1 - selectionCooldown);

			// Rotation is angleOffset plus speed times Time.time, so each ring spins at a constant
			// rate.
			FUI.drawTexture(ring.texture, Mathf.LerpUnclamped(originX, destinationX, mix), Mathf.LerpUnclamped(originY, destinationY, mix),
				ring.color, Mathf.LerpUnclamped(originSize, destinationSize, mix), Mathf.LerpUnclamped(originSize, destinationSize, mix), ring.angleOffset + ring.speed * Time.time);
		}
	}

	/// <summary>
	/// Draws the depth name and day line in the upper area, with flash overlays. During travel it
	/// names the origin's depth, and title animations move it towards the new depth's boundary.
	/// </summary>
	protected void drawDepthTitles(Rect mapArea)
	{
		Campaign campaign = Campaign.instance;
		CampaignLocation currentLocation = campaign.currentLocation;
		float travelAlpha = getTravelAlpha();
		CampaignLocation previousLocation = getPreviousLocation();

		int titleDepth = 0;

		// While the pod is leaving or moving, the title keeps the depth it came from until
		// arrival.
		switch (state)
		{
			case State.PRE_JUMP:
			case State.JUMPING:
			case State.PRE_WARP:
			case State.PRE_INVOLUNTARY_WARP:
			case State.WARPING:
			case State.POST_WARP:
			case State.DRIFTING:
				titleDepth = previousLocation.depth;
				break;

			default:
				titleDepth = currentLocation.depth;
				break;
		}

		// Screen Y of the title when no animation moves it.
		float titleY = FUI.height * 0.5f - titleDrop;
		Color titleColor = Color.white;
		float titleFlash = 0;
		bool hasScrolling = false;

		TitleAnim titleAnim = getTitleAnim();

		if (titleAnim != null)
		{
			// Opacity, flash and Y offset all sample the same animation time.
			float animTime = getTitleAnimTime(titleAnim);

			titleColor.a = titleAnim.opacity.Evaluate(animTime);
			titleFlash = titleAnim.flash.Evaluate(animTime);
			float normalTitleY = titleY;
			titleY += titleAnim.yOffset.Evaluate(animTime);

			// Going shallower, the target boundary is the start of the depth below the current
			// one; otherwise it is the start of the current depth. Subtracting 0.5 places it on
			// the row edge.
			float destinationDepthY = campaign.getDepthStartY(currentLocation.depth < previousLocation.depth ? currentLocation.depth + 1 : currentLocation.depth) - 0.5f;

			// yOffsetToDepth blends the title from its animated offset position to the boundary's
			// display Y plus titleDropAtDepth.
			titleY = Mathf.Lerp(titleY, FUI.height * 0.5f + titleDropAtDepth + gridToDisplayY(destinationDepthY, mapArea), titleAnim.yOffsetToDepth.Evaluate(animTime));

			// A title moved above its normal position is clipped to the map area while drawn.
			if (titleY < normalTitleY)
			{
				hasScrolling = true;
			}
		}

		if (titleColor.a > 0)
		{
			if (hasScrolling)
			{
				FUI.setClipRect(mapArea.x, mapArea.y, mapArea.width, mapArea.height);
			}

			FUI.drawString(titleFont,
				ScriptLocalization.Get("Star Map/Title" + (titleDepth + 1)),
				"depth title",
				FUI.width * 0.5f, titleY, FUI.width, FUI.height, color: titleColor);

			// The campaign's day count is zero-based, so day 0 shows as 1.
			string dayString = ScriptLocalization.Get("Star Map/Title Day").Replace("%d", (Campaign.instance.days + 1).ToString());

			// Outside the default mode the localized challenge name is prefixed to the day line.
			if (!Campaign.mode.isDefault())
			{
				dayString = ScriptLocalization.Get("Challenges/" + Campaign.mode.internalName) + " - " + dayString;
			}

			FUI.drawString(dateFont,
				dayString,
				"starmap under title",
				FUI.width * 0.5f, titleY + FUI.stringHeight("depth title"), FUI.width, FUI.height, color: titleColor);

			// Flash copies use the title's alpha multiplied by the flash value and are drawn over
			// the normal text.
			if (titleFlash > 0)
			{
				titleColor.a *= titleFlash;

				FUI.drawString(titleFlashFont,
					ScriptLocalization.Get("Star Map/Title" + (titleDepth + 1)),
					"depth title flash",
					FUI.width * 0.5f, titleY, FUI.width, FUI.height, color: titleColor);

				FUI.drawString(dateFlashFont,
					dayString,
					"starmap under title flash",
					FUI.width * 0.5f, titleY + FUI.stringHeight("depth title flash"), FUI.width, FUI.height, color: titleColor);
			}

			if (hasScrolling)
			{
				FUI.clearClipRect();
			}
		}
	}

	/// <summary>
	/// Tooltip request filled during drawing by whichever element is hovered, and drawn once at the
	/// end of LateUpdate.
	/// </summary>
	protected bool showTooltip = false;
	protected string toolTipText;
	protected float toolTipX;
	protected float toolTipY;
	protected float toolTipWidth;
	protected float toolTipHeight;
	protected FUI.ToolTipLocation toolTipLocation;

	// Selection ring animation state
	protected CampaignLocation selectionRingOriginLocation;
	protected CampaignLocation selectionRingDestinationLocation;
	/// <summary>
	/// 1 at the start of a selection slide, 0 when settled.
	/// </summary>
	protected float selectionCooldown;
	/// <summary>
	/// Seconds since the last slide settled.
	/// </summary>
	protected float selectionAge;

	/// <summary>
	/// Tracks whether the warp road is showing, so its start and end sounds post only on changes.
	/// </summary>
	protected bool drawingWarpRoad;

	/// <summary>
	/// Lets other components claim the tooltip for a box centred on x, y; it takes effect only when
	/// that box is hovered this frame, and a later claim in the same frame replaces an earlier one.
	/// </summary>
	public void requestToolTip(string text, float x, float y, float width, float height, FUI.ToolTipLocation location)
	{
		FUI.ButtonState hover = FUI.getButtonState(
			x - width * 0.5f,
			x + width * 0.5f,
		   	y - height * 0.5f,
		   	y + height * 0.5f,
		   	string.Empty, string.Empty, string.Empty,
		   	false);

		// HOVER is a bit flag, so it is tested with a mask.
		if ((hover & FUI.ButtonState.HOVER) != 0)
		{
			showTooltip = true;
			toolTipText = text;
			toolTipX = x;
			toolTipY = y;
			toolTipWidth = width;
			toolTipHeight = height;
			toolTipLocation = location;
		}
	}

	/// <summary>
	/// Gamepad overlays: during a slide the outgoing overlay draws for the old location, and in
	/// IDLE the incoming one draws for the selection. Both use 1 - selectionCooldown.
	/// </summary>
	protected void drawSelectionOverlays(Rect detailsArea, Rect mapArea)
	{
		// When moving the selection, draw the previous location
		// and the newly selected one
		float motionAlpha = 1 - selectionCooldown;

		// The outgoing overlay shows only while the ring is still moving.
		if (selectionCooldown > 0)
		{
			drawSelectionOverlay(selectionRingOriginLocation, detailsArea, mapArea, false, motionAlpha);
		}

		bool incoming = true;
		float movingAlpha = 0;

		// The incoming overlay is hidden during travel and other states.
		if (state == State.IDLE)
		{
			incoming = true;
			movingAlpha = motionAlpha;

			drawSelectionOverlay(getSelectedLocation(), detailsArea, mapArea, incoming, movingAlpha);
		}
	}

	protected void drawSelectionOverlay(CampaignLocation location, Rect detailsArea, Rect mapArea, bool incoming, float alpha)
	{
		// Locations that do not want an overlay are skipped, and a curve value of 0 skips drawing.
		if (!location.wantsSelectionOverlay())
			return;

		if (incoming)
		{
			alpha = overlayInAnim.Evaluate(alpha);
		}
		else
		{
			alpha = overlayOutAnim.Evaluate(alpha);
		}

		// An alpha of exactly 0 after the curve skips all drawing.
		if (alpha == 0)
			return;

		// find it's display x after considering the scroll
		float overlayX = getLocationDisplayX(location, mapArea);
		float overlayY = getLocationDisplayY(location, mapArea);

		// Specific stuff for the jump button
		float overlayWidth = detailsArea.width;
		float overlayHeight = 157;

		// Clamped so the whole overlay, plus two gutters, stays inside the map horizontally.
		overlayX = Mathf.Clamp(overlayX, (mapArea.x - mapArea.width * 0.5f) + overlayWidth * 0.5f + FUI.gutter * 2, (mapArea.x + mapArea.width * 0.5f) - overlayWidth * 0.5f - FUI.gutter * 2);

		Texture locationImage = location.getSprite().texture;

		// The overlay is pushed away from the location by half its height, a gutter and the
		// sprite's mean size, so it clears the sprite on either side.
		if (overlayY > mapArea.y) // check which half of the screen we're on
		{
			overlayY -= overlayHeight * 0.5f + FUI.gutter + (locationImage.height + locationImage.width) * 0.5f;
		}
		else // bottom half
		{
			overlayY += overlayHeight * 0.5f + FUI.gutter + (locationImage.height + locationImage.width) * 0.5f;
		}

		// The frame's width grows with alpha, and the clip rect below reveals the panel from its
		// centre outwards.
		FUI.drawGutter(overlayX, overlayY, overlayWidth * alpha + FUI.gutter * 2, overlayHeight + FUI.gutter * 2);

		// At full alpha no clip is set, so the panel draws unclipped.
		if (alpha != 1)
		{
			FUI.setClipRect(overlayX, overlayY, overlayWidth * alpha, overlayHeight + FUI.gutter * 2);
		}

		location.drawActionPanel(new Rect(overlayX, overlayY, overlayWidth, overlayHeight));

		if (alpha != 1)
		{
			FUI.clearClipRect();
		}
	}

	protected void drawToolTip()
	{
		if (showTooltip)
		{
			FUI.drawToolTip(toolTipText, toolTipX, toolTipY, toolTipWidth, toolTipHeight, toolTipLocation, true);
		}
	}

	/// <summary>
	/// Draws roads for a 6-column by 7-row window of grid cells starting at the floored scroll
	/// position. Each road is styled by route type and whether it leaves the current location, and
	/// gets a depth marker where it crosses depths. Afterwards it handles the flashing warp road.
	/// </summary>
	protected void drawRoads(Rect mapArea)
	{
		Campaign campaign = Campaign.instance;
		// Any Warp units in the inventory make distant jump roads show the warp hint style.
		bool warpIsEnabled = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>().GetUnitCount("Warp") > 0;

		// floor(scroll) to +6 and +7 covers the 4 columns and 5 rows shown plus a margin for
		// scatter and scrolling.
		int minX = Mathf.FloorToInt(getScrollX());
		int minY = Mathf.FloorToInt(getScrollY());

		int maxX = minX + 6;
		int maxY = minY + 7;

		for (int x = minX; x < maxX; x++)
		{
			for (int y = minY; y < maxY; y++)
			{
				CampaignLocation location = campaign.getLocation(x, y);

				if (location == null)
					continue;

				float displayX = getLocationDisplayX(location, mapArea);
				float displayY = getLocationDisplayY(location, mapArea);

				int depth = campaign.getDepth(location.y);

				// If the origin is unreachable, every road out of it draws inaccessible and dark
				// regardless of its destination.
				bool canTravelFrom = (location.getRouteType() != CampaignLocation.RouteType.UNREACHABLE);

				bool isDark = false;

				for (int i = 0; i < location.allOutRoads.Count; i++)
				{
					CampaignLocation otherLocation = location.allOutRoads[i];

					if (otherLocation == null)
						continue;

					float otherDisplayX = getLocationDisplayX(otherLocation, mapArea);
					float otherDisplayY = getLocationDisplayY(otherLocation, mapArea);

					int otherDepth = campaign.getDepth(otherLocation.y);

					// Secret roads use their own material unless the road is selected.
					bool isSecret = location.secretOutRoads.Contains(location.allOutRoads[i]);
					bool isSelected = false;

					RoadDisplayParams display;

					// Style follows the destination's route type, judged from the player's
					// position.
					if (!canTravelFrom)
					{
						display = roadInaccessibleDisplay;
						isDark = true;
					}
					else
					{
						switch (otherLocation.getRouteType())
						{
							case CampaignLocation.RouteType.JUMP:
							case CampaignLocation.RouteType.DRIFT:
								// Only roads out of the current location are highlighted; the road
								// to the selected destination gets the selected style.
								if (location == Campaign.instance.currentLocation) // don't highlight roads that aren't starting from where you are
								{
									isSelected = (otherLocation == getSelectedLocation());
									display = (isSelected ? roadSelectedDisplay : roadAdjacentDisplay);
								}
								else
								{
									// Reachable routes that do not start at the player's location
									// can only be reached by warping, so they show the hint style
									// when warp is available.
									display = warpIsEnabled ? roadWarpHintDisplay : roadDistantDisplay;
								}

								break;

							case CampaignLocation.RouteType.TOO_FAR:
								display = roadDistantDisplay;
								break;

							case CampaignLocation.RouteType.WARP:
								display = roadWarpHintDisplay;
								break;

							default:
							{
								display = roadInaccessibleDisplay;
								isDark = true;
							}

							break;
						}
					}

					// While moving, the road being travelled stays highlighted whatever its route
					// type.
					if (inTransit() && location == getPreviousLocation() && otherLocation == campaign.currentLocation)
					{
						isSelected = true;
						display = roadSelectedDisplay;
					}

					// Selected beats secret, which beats the plain material.
					drawRoad(displayX, displayY, otherDisplayX, otherDisplayY, display,
						isSelected ? selectedRoadMaterial : isSecret ? secretRoadMaterial : roadMaterial,
						roadWidth * display.scale);

					// Depth markers are drawn only on roads that change depth, pointing down when
					// the destination is deeper.
					if (depth != otherDepth)
					{
						Texture depthMarker = (depth < otherDepth ? roadDepthDown : roadDepthUp);

						if (isDark)
						{
							depthMarker = (depth < otherDepth ? roadDepthDownDark : roadDepthUpDark);
						}

						// The marker sits halfway between the two rows in grid Y.
						float depthMarkerY = gridToDisplayY((location.y + otherLocation.y) * 0.5f, mapArea);

						// The marker's X is found by how far along the road its Y lies: road Y 100
						// to 300 with marker Y 200 gives 0.5, the road's midpoint X.
						float depthMarkerX = Mathf.Lerp(displayX, otherDisplayX, Mathf.InverseLerp(displayY, otherDisplayY, depthMarkerY));

						FUI.drawTexture(depthMarker, depthMarkerX, depthMarkerY);
					}
				}
			}
		}

		// The warp road flashes only after the selection ring settles on a warp destination.
		if (selectionCooldown <= 0 && getSelectedLocation().getRouteType() == CampaignLocation.RouteType.WARP)
		{
			// RoadDisplayParams is a struct, so this is a copy and changing its opacity leaves
			// roadSelectedDisplay unchanged.
			RoadDisplayParams display = roadSelectedDisplay;

			// Opacity falls 8 per second of selectionAge, fading from 1 to 0 in 0.125 s.
			display.opacity = Mathf.Max(1.0f - (selectionAge * 8.0f), 0);

			// Drawn from the pod's current position, not from the location, and thicker while
			// bright.
			drawRoad(getPodLocationX(mapArea), getPodLocationY(mapArea),
					 getLocationDisplayX(getSelectedLocation(), mapArea), getLocationDisplayY(getSelectedLocation(), mapArea),  display, warpRoadMaterial, warpRoadWidth * Mathf.Lerp(1f, 1.5f, display.opacity));

			// The start sound posts once per appearance; the else branch posts the end sound once
			// when it goes away.
			if (!drawingWarpRoad)
			{
				AkSoundEngine.PostEvent("Play_Starmap_Warp_Road_Start", gameObject);
				drawingWarpRoad = true;
			}
		}
		else if (drawingWarpRoad)
		{
			// Posted on the first frame the warp road stops showing.
			AkSoundEngine.PostEvent("Play_Starmap_Warp_Road_End", gameObject);
			drawingWarpRoad = false;
		}
	}

	/// <summary>
	/// Draws a road as a rotated quad centred on the midpoint, with the length as its width and
	/// drawWidth as its height. The shader parameters are packed into a Color.
	/// </summary>
	protected void drawRoad(float locationX, float locationY, float otherLocationX, float otherLocationY, RoadDisplayParams display, Material material, float drawWidth)
	{
		float lengthX = locationX - otherLocationX;
		float lengthY = locationY - otherLocationY;
		float length = Mathf.Sqrt(Mathf.Pow(lengthX, 2) + Mathf.Pow(lengthY, 2));

		// r is length over width, the number of width-sized tiles along the road (240 long at 12
		// wide gives 20); g is scroll speed scaled by width, b the scale and a the opacity.
		roadParameters.r = length / drawWidth;
		roadParameters.g = display.speed * 12 / drawWidth;
		roadParameters.b = display.scale;
		roadParameters.a = display.opacity;

		// Y is negated because display Y and angle direction run opposite ways here, as in
		// getRouteAngle.
		float angle = Mathf.Atan2(-lengthY, lengthX);

		// Drawn drawIterations times with identical parameters; 0 draws nothing.
		for (int i = 0; i < display.drawIterations; i++)
		{
			FUI.drawMaterial(material,
							 (locationX + otherLocationX) * 0.5f, (locationY + otherLocationY) * 0.5f,
							 roadParameters,
							 length, drawWidth, angle);
		}
	}

	/// <summary>
	/// Two passes over the visible window. The first draws each location, handles mouse hover,
	/// click selection and tooltip text. The second draws the part overlays, so no later sprite can
	/// cover them.
	/// </summary>
	protected void drawLocations(Rect mapArea)
	{
		Campaign campaign = Campaign.instance;

		int minX = Mathf.FloorToInt(getScrollX());
		int minY = Mathf.FloorToInt(getScrollY());

		int maxX = minX + 6;
		int maxY = minY + 7;

		var player = PlayerPersistence.instance.gameObject;
		FL_PlayerInventory inventory = player.GetComponent<FL_PlayerInventory>();

		bool showingToolTip = false;

		for (int x = minX; x < maxX; x++)
		{
			for (int y = minY; y < maxY; y++)
			{
				CampaignLocation location = campaign.getLocation(x, y);

				if (location == null)
					continue;

				// Locations without a sprite texture draw the plain texture at the minimum hotspot
				// size.
				Texture texture = FUI.getInstance().plainTexture;
				Sprite sprite = location.getSprite();

				if (sprite != null && sprite.texture != null)
					texture = sprite.texture;

				// Debug colouring replaces the sprite colour when depthDebugColors is set.
				Color color = (depthDebugColors ? location.getDebugColour() : location.getSpriteColor());

				float displayX = getLocationDisplayX(location, mapArea);
				float displayY = getLocationDisplayY(location, mapArea);
				// displayAngleAlpha 0 gives -variation/2 and 1 gives +variation/2.
				float angle = location.displayAngleAlpha * locationAngleVariation - locationAngleVariation * 0.5f;

				// The hit box is the texture size but never smaller than the minimum hotspot size,
				// and is scaled by locationDisplayScale below.
				float width = (texture == FUI.getInstance().plainTexture ? locationMinHotspotSize : Mathf.Max(locationMinHotspotSize, texture.width));
				float height = (texture == FUI.getInstance().plainTexture ? locationMinHotspotSize : Mathf.Max(locationMinHotspotSize, texture.height));

				FUI.ButtonState buttonState = FUI.ButtonState.IDLE;

				// With a gamepad the state stays IDLE, so there is no hover growth, click or
				// tooltip here; gamepad selection goes through onGamepadMotion.
				if (FUI.getCursorInputType() == FUI.CursorInputType.MOUSE)
				{
					buttonState = FUI.getButtonState(
									displayX - width * 0.5f * locationDisplayScale,
									displayX + width * 0.5f * locationDisplayScale,
									displayY - height * 0.5f * locationDisplayScale,
									displayY + height * 0.5f * locationDisplayScale,
									string.Empty, string.Empty, string.Empty,
									false);
				}

				float scale = locationDisplayScale;

				// The selected scale takes priority over the hover scale; they never stack.
				if (location == getSelectedLocation())
				{
					scale *= locationSelectedScale;
				}
				else if ((buttonState & FUI.ButtonState.HOVER) > 0)
				{
					scale *= locationHoverScale;
				}

				location.draw(texture,
								displayX,
								displayY,
								color,
								scale,
								angle);

				// A release selects the location and posts the click sound.
				if ((buttonState & FUI.ButtonState.RELEASED) > 0)
				{
					setSelectedLocation(location);
					AkSoundEngine.PostEvent(clickLocationEvent, gameObject);
				}

				if ((buttonState & FUI.ButtonState.HOVER) > 0)
				{
					showTooltip = true;
					toolTipText = "";

					// The tooltip title prefixes the ship class when there is one, and a second
					// line names the featured part if the level has one.
					string shipClass = location.getDisplayShipClass();

					if (shipClass != null && shipClass.Length > 0)
					{
						toolTipText += "<b>" + shipClass + " " + location.getTitle() + "</b>";
					}
					else
					{
						toolTipText += "<b>" + location.getTitle() + "</b>";
					}

					LevelInstance levelInstance = location.getLevelInstance();
					if (levelInstance != null)
					{
						PartItem featuredPart = levelInstance.getFeaturedPart();

						if (featuredPart != null)
						{
							toolTipText += "\n" + featuredPart.singularName;
						}
					}

					toolTipX = displayX;
					toolTipY = displayY;
					toolTipWidth = width;
					toolTipHeight = height;
					// The tooltip goes above unless the location is in the bottom quarter of the
					// screen height.
					toolTipLocation = (displayY < FUI.height * 0.75f ? FUI.ToolTipLocation.ABOVE : FUI.ToolTipLocation.BELOW);

					// The hover sound plays only when moving onto a different location.
					if (location != lastHoverLocation)
						AkSoundEngine.PostEvent(hoverLocationEvent, gameObject);

					lastHoverLocation = location;
					showingToolTip = true;
				}
			}
		}

		// If nothing was hovered this frame, the next hover of any location, even the same one,
		// plays the sound again.
		if (!showingToolTip)
		{
			lastHoverLocation = null;
		}

		// Second pass: part overlays are drawn after every sprite.
		for (int x = minX; x < maxX; x++)
		{
			for (int y = minY; y < maxY; y++)
			{
				CampaignLocation location = campaign.getLocation(x, y);

				if (location == null)
					continue;

				var levelInstance = location.getLevelInstance();
				// An overlay appears only for boardable locations whose featured part the player
				// has none of and currently wants.
				if (location.canBoard() && levelInstance != null)
				{
					PartItem part = levelInstance.getFeaturedPart();

					if (part != null && inventory.hasAnyOfPart(part) == false && inventory.wantsAnyOfPartNow(part))
					{
						Texture overlay = null;

						// Mathf.Max turns negative depths into 0, so the lower-bound check always
						// passes and only the list length limits the index.
						int depth = Mathf.Max(part.foundAtDepth, 0);

						if (depth >= 0 && depth < locationPartOverlays.Count)
						{
							overlay = locationPartOverlays[depth];
						}

						if (overlay != null)
						{
							float displayX = getLocationDisplayX(location, mapArea);
							// The overlay bobs sinusoidally, and the draw calls below lift it
							// above the sprite by half the sprite's and half the overlay's height.
							float displayY = getLocationDisplayY(location, mapArea) + locationPartOverlayYOffset + Mathf.Sin(Time.time * locationPartOverlayBobSpeed) * locationPartOverlayBobDistance;

							// show inaccessible part-needing locations in a different colour
							if (Campaign.instance.currentLocation != null && !Campaign.instance.currentLocation.isBehind(location) && Campaign.instance.currentLocation != location)
							{
								// This colour applies when there is a current location, the
								// location is not behind it, and it is not the current location
								// itself.
								FUI.drawTexture(overlay, displayX, displayY - location.getSprite().texture.height * 0.5f - overlay.height * 0.5f, locationInaccessiblePartOverlayColor);
							}
							else
							{
								FUI.drawTexture(overlay, displayX, displayY - location.getSprite().texture.height * 0.5f - overlay.height * 0.5f, locationPartOverlayColor);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Moves the selection to the neighbour, along any road in or out, whose direction from the
	/// selection best matches the stick direction. Neighbours too far outside the map are skipped.
	/// </summary>
	public void onGamepadMotion(float padDx, float padDy)
	{
		CampaignLocation selectedLocation = getSelectedLocation();
		Rect mapArea = getMapArea();

		float selectedX = getLocationDisplayX(selectedLocation, mapArea);
		float selectedY = getLocationDisplayY(selectedLocation, mapArea);

		CampaignLocation chosenLocation = null;
		float dirMatch = 0;

		// In-roads and out-roads are walked as one list, in-roads first.
		for (int i = 0; i < selectedLocation.allInRoads.Count + selectedLocation.allOutRoads.Count; i++)
		{
			CampaignLocation otherLocation = null;

			if (i < selectedLocation.allInRoads.Count)
			{
				otherLocation = selectedLocation.allInRoads[i];
			}
			else
			{
				otherLocation = selectedLocation.allOutRoads[i - selectedLocation.allInRoads.Count];
			}

			if (otherLocation != null)
			{
				float otherX = getLocationDisplayX(otherLocation, mapArea);
				float otherY = getLocationDisplayY(otherLocation, mapArea);

				// mapExtend is negative below 0.5 visibility, letting the sprite centre sit that
				// far outside an edge; it uses the sprite width for both axes.
				float mapExtend = otherLocation.getSprite().texture.width * Mathf.Lerp(-0.5f, 0.5f, gamepadSelectionMinVisibility);
				if (otherX < (mapArea.x - mapArea.width * 0.5f) + mapExtend ||
				    otherX > (mapArea.x + mapArea.width * 0.5f) - mapExtend ||
				    otherY < (mapArea.y - mapArea.height * 0.5f) + mapExtend ||
				    otherY > (mapArea.y + mapArea.height * 0.5f) - mapExtend)
				{
					// Don't bother checking ones that are not visible enough on screen
					continue;
				}

				// The offset is normalised to a unit direction; a neighbour at the same spot keeps
				// a zero vector and scores 0.
				float dx = otherX - selectedX;
				float dy = otherY - selectedY;
				float d = Mathf.Sqrt(dx * dx + dy * dy);

				if (d > 0)
				{
					dx /= d;
					dy /= d;
				}

				// Dot product with the stick. Stick (1,0) scores direction (0.6,0.8) at 0.6 and
				// (0.8,-0.6) at 0.8, so the second wins.
				float m = dx * padDx + dy * padDy;

				// dirMatch starts at 0, so only neighbours with a positive score can win, and
				// neighbours against the stick never do.
				if (m > dirMatch)
				{
					chosenLocation = otherLocation;
					dirMatch = m;
				}
			}
		}

		// If no neighbour scores above 0, the selection is unchanged and no sound plays.
		if (chosenLocation != null)
		{
			setSelectedLocation(chosenLocation);
			AkSoundEngine.PostEvent(clickLocationEvent, gameObject);
		}
	}

	/// <summary>
	/// Walks the depths in order, accumulating their row counts, and labels the top edge of each
	/// depth after the first.
	/// </summary>
	protected void drawDepthBreaks(Rect mapArea)
	{
		Campaign campaign = Campaign.instance;

		float locationY = 0;
		int depth = 1;

		foreach (Campaign.DepthInfo depthInfo in campaign.depths)
		{
			// Each depth's edge is half a row before its first row.
			float displayY = gridToDisplayY(locationY - 0.5f, mapArea);

			// The first depth has no boundary label; later labels use their 1-based depth number
			// in the localization key.
			if (depth > 1)
			{
				string depthMarkerLabel = ScriptLocalization.Get("Star Map/DepthLabel" + depth);
				string depthMarkerRef = "DepthLabel" + depth;

				float depthLabelWidth = FUI.stringSize(depthMarkerLabelFont, depthMarkerLabel, depthMarkerRef).x;

				// The backing sprite is the label width plus a fixed extra width, and is
				// left-aligned to the map's left edge.
				float markerWidth = depthLabelWidth + depthMarkerBackgroundExtraWidth;

				FUI.draw9Slice(depthMarkerBackground, FUI.width * 0.5f - mapArea.width * 0.5f + markerWidth * 0.5f, displayY,
					Color.white,
					markerWidth,
					depthMarkerBackground.texture.height);

				FUI.drawString(depthMarkerLabelFont, depthMarkerLabel, depthMarkerRef,
					FUI.width * 0.5f + depthMarkerLabelOffset.x, displayY + depthMarkerLabelOffset.y, mapArea.width, FUI.height);
			}

			depth++;
			locationY += depthInfo.size;
		}
	}

	/// <summary>
	/// Groups entities by location and sorts each group by GameObject instance ID, so the order
	/// stays stable even though the list is shuffled each NPC turn. Each entity is given its index
	/// and group size to arrange itself.
	/// </summary>
	protected void drawEntities(Rect mapArea, StarMapEntity.RenderPass pass)
	{
		List<StarMapEntity> ents = Campaign.instance.currentStarMapEntities;
		// A fresh dictionary is built on every call, once per render pass.
		Dictionary<CampaignLocation, List<StarMapEntity>> locations = new Dictionary<CampaignLocation, List<StarMapEntity>>();

		foreach (StarMapEntity e in ents)
		{
			if (locations.ContainsKey(e.getLocation()))
			{
				locations[e.getLocation()].Add(e);
			}
			else
			{
				locations.Add(e.getLocation(), new List<StarMapEntity>(new[] { e }));
			}
		}

		foreach (KeyValuePair<CampaignLocation, List<StarMapEntity>> entry in locations)
		{
			// The instance-ID difference is the sort key.
			entry.Value.Sort((x, y) => x.gameObject.GetInstanceID() - y.gameObject.GetInstanceID());

			for (int i = 0; i < entry.Value.Count; i++)
			{
				entry.Value[i].draw(mapArea, pass, i, entry.Value.Count);
			}
		}
	}

	/// <summary>
	/// The locate-part arrow draws in green with its own bounce timer, and the progress-part arrow
	/// in white with the progress timer.
	/// </summary>
	protected void drawPartArrows(Rect mapArea)
	{
		Campaign campaign = Campaign.instance;

		// Both arrows can show at once.
		if (campaign.getLocatePartInfo() != null)
		{
			drawPartArrow(mapArea, campaign.getLocatePartInfo(), Color.green, startLocateBounceTime);
		}

		// don't draw this twice
		for (int i = 0; i < 5; i++)
		{
			if (campaign.getProgressPartInfo() != null)
			{
				drawPartArrow(mapArea, campaign.getProgressPartInfo(), Color.white, startProgressBounceTime);
				break;
			}
		}
	}

	/// <summary>
	/// Points an arrow from the screen centre towards a location, stopping short of its sprite and
	/// clamping to the map edges. It applies any bounce and draws the part icon behind the arrow,
	/// with a hover tooltip.
	/// </summary>
	protected void drawPartArrow(Rect mapArea, Campaign.PartPlacementInfo progressInfo, Color colour, float startBounceTime)
	{
		CampaignLocation location = progressInfo.location;

		// Placement info without a location is shown through the shared placeholder at the info's
		// grid position.
		if (location == null)
		{
			location = dummyLocation;
			location.x = progressInfo.x;
			location.y = progressInfo.y;
			location.distanceFromPlayer = 0;
		}

		float locationDisplayX = getLocationDisplayX(location, mapArea);
		float locationDisplayY = getLocationDisplayY(location, mapArea);

		float centerDisplayX = FUI.width * 0.5f;
		float centerDisplayY = FUI.height * 0.5f;

		float displacementX = locationDisplayX - centerDisplayX;
		float displacementY = locationDisplayY - centerDisplayY;

		// A location exactly at the screen centre gets a nominal displacement of 1 so the angle
		// and the division by length below stay defined.
		if (displacementX == 0 && displacementY == 0)
		{
			displacementX = 1;
		}

		float totalDisplacement = Mathf.Sqrt(displacementX * displacementX + displacementY * displacementY);

		float projectedDisplacement = totalDisplacement;

		Sprite sprite = location.getSprite();

		// The arrow stops short of the location by half the sprite's larger dimension.
		if (sprite != null && sprite.texture != null)
		{
			projectedDisplacement -= Mathf.Max(sprite.texture.width, sprite.texture.height) * 0.5f;
		}

		// For each edge crossed, (edge - centre) / displacement is the fraction of the ray at
		// which it meets that edge. Centre 960, target 2400 and edge 1700 give 0.514 of the full
		// length.
		float edge = mapArea.x - mapArea.width * 0.5f;

		if (locationDisplayX < edge)
		{
			// The shortest allowed distance over all crossed edges wins.
			projectedDisplacement = Mathf.Min(projectedDisplacement, (edge - centerDisplayX) / displacementX * totalDisplacement);
		}

		edge = mapArea.x + mapArea.width * 0.5f;

		if (locationDisplayX > edge)
		{
			projectedDisplacement = Mathf.Min(projectedDisplacement, (edge - centerDisplayX) / displacementX * totalDisplacement);
		}

		edge = mapArea.y - mapArea.height * 0.5f;

		if (locationDisplayY < edge)
		{
			projectedDisplacement = Mathf.Min(projectedDisplacement, (edge - centerDisplayY) / displacementY * totalDisplacement);
		}

		edge = mapArea.y + mapArea.height * 0.5f;

		if (locationDisplayY > edge)
		{
			projectedDisplacement = Mathf.Min(projectedDisplacement, (edge - centerDisplayY) / displacementY * totalDisplacement);
		}

		// Bouncing lasts iterations times the curve's length. With a 0.5 s curve and 3 iterations
		// that is 1.5 s and three bounces.
		if (arrowBounce.length > 0 && startBounceTime >= 0 &&
		    Time.time <= startBounceTime + (bounceIterations *
		                                    arrowBounce.keys[arrowBounce.length - 1].time))
		{
			// The phase wraps every curve length, so each iteration replays the curve.
			float bounceTime = (Time.time - startBounceTime) % arrowBounce.keys[arrowBounce.length - 1].time;
			projectedDisplacement -= arrowBounce.Evaluate(bounceTime);

			// A wrapped phase (smaller than last frame) or a fresh start posts the bounce sound
			// once per bounce.
			if (lastArrowBounceTime == -1 || lastArrowBounceTime > bounceTime)
			{
				AkSoundEngine.PostEvent("Play_Starmap_Arrow_Anim", gameObject);
			}

			lastArrowBounceTime = bounceTime;
		}

		// Frames loop at progressArrowFramerate frames per second.
		Texture arrowFrame = progressArrowFrames[Mathf.FloorToInt(Time.time * progressArrowFramerate) % progressArrowFrames.Count];

		// Y is negated, matching getRouteAngle, so the arrow sprite rotates towards the target.
		float arrowAngle = Mathf.Atan2(-displacementY, displacementX);

		// The arrow's centre is pulled in by half its width, so its tip rather than its centre
		// reaches the stopping point.
		projectedDisplacement -= arrowFrame.width * 0.5f;

		// Fraction of the full centre-to-target vector at which the arrow is drawn.
		float interpolant = projectedDisplacement / totalDisplacement;

		FUI.drawTexture(arrowFrame, centerDisplayX + displacementX * interpolant, centerDisplayY + displacementY * interpolant, colour, arrowAngle);

		if (progressInfo.partItem != null)
		{
			// The icon sits arrowIconOffset behind the arrow, back towards the screen centre.
			float arrowIconCenterX = centerDisplayX + displacementX * interpolant - Mathf.Cos(arrowAngle) * arrowIconOffset;
			float arrowIconCenterY = centerDisplayY + displacementY * interpolant + Mathf.Sin(arrowAngle) * arrowIconOffset;

			Texture arrowIcon = progressInfo.partItem.logIcon.texture;

			// The scale averages the width and height ratios: a 64x32 icon with a 32x32 target
			// gets 0.75 and draws at 48x24.
			float arrowIconScale = (arrowIconWidth / arrowIcon.width + arrowIconHeight / arrowIcon.height) * 0.5f;

			FUI.drawTexture(arrowIcon, arrowIconCenterX, arrowIconCenterY, Color.white, arrowIcon.width * arrowIconScale, arrowIcon.height * arrowIconScale);

			FUI.ButtonState hover = FUI.getButtonState(
				arrowIconCenterX - arrowIconWidth * 0.5f,
				arrowIconCenterX + arrowIconWidth * 0.5f,
				arrowIconCenterY - arrowIconHeight * 0.5f,
				arrowIconCenterY + arrowIconHeight * 0.5f,
				string.Empty, string.Empty, string.Empty,
				false);

			if ((hover & FUI.ButtonState.HOVER) != 0)
			{
				showTooltip = true;
				toolTipText = ScriptLocalization.Get("Star Map/ProgressArrowTooltip").Replace("PART", "<b>" + progressInfo.partItem.singularName + "</b>");
				toolTipX = arrowIconCenterX;
				toolTipY = arrowIconCenterY;
				toolTipWidth = arrowIconWidth;
				toolTipHeight = arrowIconHeight;
				// The tooltip goes above when the icon is in the top half of the screen.
				toolTipLocation = (arrowIconCenterY < FUI.height * 0.5f ? FUI.ToolTipLocation.ABOVE : FUI.ToolTipLocation.BELOW);
			}
		}
	}

	/// <summary>
	/// Works out the pod's state, angles and offset from the map state, ages its drift spin, spawns
	/// idle balls, and draws them with the pod and its hover tooltip. Pod angles persist between
	/// frames, so this is stateful animation, not pure drawing.
	/// </summary>
	protected void drawPod(Rect mapArea)
	{
		Campaign campaign = Campaign.instance;
		CampaignLocation currentLocation = campaign.currentLocation;

		if (currentLocation == null)
			return;

		float podDisplayX = getPodLocationX(mapArea);
		float podDisplayY = getPodLocationY(mapArea);

		// While interrupted, the pod keeps the pose of the paused state and cooldown instead of
		// resetting to orbit.
		State curState = state;
		float curStateCooldown = stateCooldown;

		if (state == State.INTERRUPTED)
		{
			curState = interruptedState;
			curStateCooldown = interruptedStateCooldown;
		}

		// ORBITING is the default for idle, resting, arrival and NPC states.
		PodState nextPodState = PodState.ORBITING;

		// State / direction
		CampaignLocation nextTarget = Campaign.instance.currentLocation;

		CampaignLocation selectedLocation = getSelectedLocation();
		CampaignLocation previousLocation = getPreviousLocation();
		float targetAngle = 0;
		FL_PlayerInventory inventory = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>();
		bool hasFuel = inventory.GetUnitCount("Fuel") > 0;

		switch (curState)
		{
			case State.PRE_JUMP:
				nextPodState = PodState.PRE_JUMP;
				targetAngle = getRouteAngle(previousLocation, nextTarget, mapArea);
				break;

			case State.JUMPING:
				nextPodState = PodState.JUMPING;
				targetAngle = getRouteAngle(previousLocation, nextTarget, mapArea);
				break;

			case State.PRE_WARP:
			case State.PRE_INVOLUNTARY_WARP:
				nextPodState = PodState.PRE_WARP;
				targetAngle = getRouteAngle(previousLocation, nextTarget, mapArea);
				break;

			case State.WARPING:
				nextPodState = PodState.WARPING;
				targetAngle = getRouteAngle(previousLocation, nextTarget, mapArea);
				break;

			case State.POST_WARP:
				nextPodState = PodState.POST_WARP;
				targetAngle = getRouteAngle(previousLocation, nextTarget, mapArea);
				break;
		}

		// The target carries over unless TARGETING picks a new one.
		CampaignLocation nextPodTarget = podTarget;

		// Showing a dragging arrow if something is selected
		if (nextPodState == PodState.ORBITING && hasFuel && selectedLocation != null)
		{
			// Only jump, involuntary warp and warp destinations make the pod aim; drifting does
			// not, and without fuel it never aims.
			CampaignLocation.RouteType selectedLocationRouteType = selectedLocation.getRouteType();

			// Aiming uses the current location rather than the move origin, since the pod is idle
			// here.
			if (selectedLocationRouteType == CampaignLocation.RouteType.JUMP ||
			    selectedLocationRouteType == CampaignLocation.RouteType.INVOLUNTARY_WARP ||
			    selectedLocationRouteType == CampaignLocation.RouteType.WARP)
			{
				nextPodState = PodState.TARGETING;
				nextPodTarget = selectedLocation;
				targetAngle = getRouteAngle(currentLocation, selectedLocation, mapArea);
			}
		}

		// A change of state or target resets the age and snapshots the angles that ORBITING and
		// TARGETING ease away from.
		if (podState != nextPodState || podTarget != nextPodTarget)
		{
			// Leaving a jump adds half a turn, so the orbit resumes on the side opposite the
			// direction just travelled.
			if (podState == PodState.JUMPING)
			{
				podOffsetAngle += Mathf.PI;
			}

			podState = nextPodState;
			podTarget = nextPodTarget;
			podStateAge = 0;

			podStateEnterOffsetAngle = podOffsetAngle;
			podStateEnterFacingAngle = podFacingAngle;
		}
		else
		{
			// The age grows only while the state and target stay the same.
			podStateAge += Time.deltaTime;
		}

		float podAlpha = 1;
		float podScale = 1;
		bool dripping = false;
		bool ringing = false;
		bool jetting = false;

		// RESET THIS HERE SO WE DON'T OVERRIDE IT LATER
		podOffsetMagnitude = podOrbitRadius;

		// Without fuel the pod spins slowly except while jumping or about to jump; the spin ramps
		// in through podDriftStart.
		if (!hasFuel && podState != PodState.JUMPING && podState != PodState.PRE_JUMP)
		{
			podDriftAge += Time.deltaTime;

			podFacingAngle += podDriftSpin * Time.deltaTime * podDriftStart.Evaluate(podDriftAge);
		}
		else
		{
			podDriftAge = 0;
		}

		switch (podState)
		{
			case PodState.ORBITING:
				// podOrbitStart is evaluated on seconds in this state, easing the orbit speed in
				// after each change.
				float mix = podOrbitStart.Evaluate(podStateAge);

				podOffsetAngle += podOrbitSpeed * Time.deltaTime * mix;

				if (hasFuel)
				{
					// Converted to degrees for LerpAngle so facing turns the short way back to 0,
					// then converted back to radians.
					podFacingAngle = Mathf.LerpAngle(podStateEnterFacingAngle * 360 / Mathf.PI / 2, 0, mix) * Mathf.PI * 2 / 360;
					ringing = true;
					dripping = true;
				}

				break;

			case PodState.TARGETING:
				// Uses the selection slide's progress, so the pod turns in step with the selection
				// ring.
				mix = podTargetTween.Evaluate(1 - selectionCooldown);

				// The offset angle eases towards the target direction plus a small sinusoidal
				// wobble.
				podOffsetAngle = Mathf.LerpAngle(podStateEnterOffsetAngle * 360 / Mathf.PI / 2, (targetAngle + Mathf.Sin(Time.time * podTargetWobbleSpeed) * podTargetWobbleMagnitude) * 360 / Mathf.PI / 2, mix) * Mathf.PI * 2 / 360;
				podFacingAngle = Mathf.LerpAngle(podStateEnterFacingAngle * 360 / Mathf.PI / 2, targetAngle * 360 / Mathf.PI / 2, mix) * Mathf.PI * 2 / 360;
				// Idle balls drop only once the selection has settled.
				dripping = (selectionCooldown == 0);

				break;

			case PodState.PRE_JUMP:
				podFacingAngle = targetAngle;
				podOffsetAngle = targetAngle + Mathf.Sin(Time.time * podTargetWobbleSpeed) * podTargetWobbleMagnitude;
				// The pre-jump curve scales the orbit radius as the countdown runs.
				podOffsetMagnitude *= podPreJumpOffset.Evaluate(1 - curStateCooldown);
				break;

			case PodState.JUMPING:
				// 1 - cooldown is jump progress, so jets show early in the jump.
				jetting = (1 - curStateCooldown) < podJumpJetPeriod;
				podFacingAngle = targetAngle;
				// The wobble is multiplied by the cooldown, so it dies out as the jump completes.
				podOffsetAngle = targetAngle + Mathf.Sin(Time.time * podTargetWobbleSpeed) * podTargetWobbleMagnitude * curStateCooldown;
				podOffsetMagnitude *= podJumpOffset.Evaluate(1 - curStateCooldown);
				break;

			case PodState.PRE_WARP:
				// The pod fades linearly from opaque to invisible over the pre-warp countdown
				// while podWarpOutScale sets its size.
				podAlpha = Mathf.Lerp(1, 0, 1 - curStateCooldown);
				podScale = podWarpOutScale.Evaluate(1 - curStateCooldown);

				if (hasFuel)
				{
					podFacingAngle = targetAngle;
					podOffsetAngle = targetAngle + Mathf.Sin(Time.time * podTargetWobbleSpeed) * podTargetWobbleMagnitude;
				}
				else
				{
					// Without fuel it keeps orbiting at full speed while fading.
					podOffsetAngle += podOrbitSpeed * Time.deltaTime;
				}

				break;

			case PodState.WARPING:
				// Hidden for the whole warp; with fuel it stays aimed along the route.
				podAlpha = 0;

				if (hasFuel)
				{
					podOffsetAngle = podFacingAngle = targetAngle;
				}

				break;

			case PodState.POST_WARP:
				podAlpha = Mathf.Lerp(0, 1, 1 - curStateCooldown);
				podScale = podWarpInScale.Evaluate(1 - curStateCooldown);

				if (hasFuel)
				{
					podOffsetAngle = podFacingAngle = targetAngle;
				}
				else
				{
					podOffsetAngle += podOrbitSpeed * Time.deltaTime;
				}

				break;

			default:
				podOffsetAngle = podFacingAngle = targetAngle;
				break;
		}

		// Read after the angles change, so the difference from the earlier read is this frame's
		// pod motion.
		float podDisplayXNext = getPodLocationX(mapArea);
		float podDisplayYNext = getPodLocationY(mapArea);

		// Calculate the velocity of the pod this frame
		float podDisplayDeltaX = 0;
		float podDisplayDeltaY = 0;
		// A paused frame (zero deltaTime) leaves the velocity at 0 instead of dividing by zero.
		if (Time.deltaTime > 0)
		{
			podDisplayDeltaX = (podDisplayXNext - podDisplayX) / Time.deltaTime;
			podDisplayDeltaY = (podDisplayYNext - podDisplayY) / Time.deltaTime;
		}

		// The loop can spawn several bursts in one long frame. The cooldown is used up even when
		// not dripping, so no backlog builds.
		podIdleBallCooldown -= Time.deltaTime * podIdleBallSpawnRate;

		while (podIdleBallCooldown < 0)
		{
			// Each burst adds two balls, mirrored across the pod's facing axis.
			if (dripping) // these are the idle ball droppings
			{
				// The spawn offset is rotated by the pod's facing, with Y negated as in
				// getPodOffsetY.
				float cos = Mathf.Cos(podFacingAngle);
				float sin = Mathf.Sin(podFacingAngle);

				float idleBallSpawnLocalX = podIdleBallSpawnOffset.x;
				float idleBallSpawnLocalY = podIdleBallSpawnOffset.y;

				// Both balls in a burst share one random lifespan.
				float lifeSpan = podIdleBallLifespanDistribution.Evaluate(UnityEngine.Random.value);

				// While ringing, balls inherit the pod's velocity; otherwise they only get their
				// eject speed.
				float idleBallXVelocity = ringing ? podDisplayDeltaX : 0;
				float idleBallYVelocity = ringing ? podDisplayDeltaY : 0;

				// Ejection points backwards from the facing (plus half a turn), spread by a random
				// angle.
				float ejectAngle = podFacingAngle + Mathf.PI + podIdleBallEjectAngleDistribution.Evaluate(UnityEngine.Random.value);
				float ejectSpeed = podIdleBallEjectSpeedDistribution.Evaluate(UnityEngine.Random.value);

				float ejectSin = Mathf.Sin(ejectAngle);
				float ejectCos = Mathf.Cos(ejectAngle);

				// Anchored on the same route and travel fraction as the pod, so balls stay put
				// relative to the map while it scrolls.
				podIdleBalls.Add(new PodIdleBall(getPreviousLocation(), Campaign.instance.currentLocation, getPodTravelAlpha(),
					getPodOffsetX() + cos * idleBallSpawnLocalX + sin * idleBallSpawnLocalY,
					getPodOffsetY() - sin * idleBallSpawnLocalX + cos * idleBallSpawnLocalY,
					lifeSpan,
					idleBallXVelocity + ejectCos * ejectSpeed,
					idleBallYVelocity - ejectSin * ejectSpeed));

				ejectAngle = podFacingAngle + Mathf.PI + podIdleBallEjectAngleDistribution.Evaluate(UnityEngine.Random.value);
				ejectSpeed = podIdleBallEjectSpeedDistribution.Evaluate(UnityEngine.Random.value);

				ejectSin = Mathf.Sin(ejectAngle);
				ejectCos = Mathf.Cos(ejectAngle);

				// The mirrored twin flips the sign of the local Y offset and draws a fresh angle
				// and speed.
				podIdleBalls.Add(new PodIdleBall(getPreviousLocation(), Campaign.instance.currentLocation, getPodTravelAlpha(),
					getPodOffsetX() + cos * idleBallSpawnLocalX - sin * idleBallSpawnLocalY,
					getPodOffsetY() - sin * idleBallSpawnLocalX - cos * idleBallSpawnLocalY,
					lifeSpan,
					idleBallXVelocity + ejectCos * ejectSpeed,
					idleBallYVelocity - ejectSin * ejectSpeed));
			}

			// One unit of cooldown per burst turns the spawn rate into bursts per second.
			podIdleBallCooldown += 1;
		}

		// Three layers: additive glows first, then outer discs, then inner discs, so every core
		// sits above every glow.
		FUI.beginAdditive();
		foreach (PodIdleBall idleBall in podIdleBalls)
		{
			idleBall.calcDisplayPos(mapArea);
			// Every ball size comes from curves sampled at age / lifespan in 0..1.
			float size = podIdleBallGlowRadius.Evaluate(idleBall.age / idleBall.lifeSpan) * podIdleBallGlow.width;
			// The glow colour rises from black towards podIdleBallGlowColor with age; under
			// additive blending black adds nothing.
			Color color = Color.Lerp(Color.black, podIdleBallGlowColor, idleBall.age / idleBall.lifeSpan);

			FUI.drawTexture(podIdleBallGlow, idleBall.displayX, idleBall.displayY, color, size, size);
		}
		FUI.endAdditive();

		// The outer and inner layers reuse the positions calcDisplayPos computed in the glow pass.
		foreach (PodIdleBall idleBall in podIdleBalls)
		{
			float size = podIdleBallOuterRadius.Evaluate(idleBall.age / idleBall.lifeSpan) * podIdleBall.width;

			FUI.drawTexture(podIdleBall, idleBall.displayX, idleBall.displayY, podIdleBallOuterColor, size, size);
		}

		foreach (PodIdleBall idleBall in podIdleBalls)
		{
			float size = podIdleBallInnerRadius.Evaluate(idleBall.age / idleBall.lifeSpan) * podIdleBall.width;

			FUI.drawTexture(podIdleBall, idleBall.displayX, idleBall.displayY, podIdleBallInnerColor, size, size);
		}

		// Now it's time to draw the pod.
		Color podColor = new Color(1, 1, 1, podAlpha);
		Texture tex = null;

		// The idle sprite draws normally; while jetting the jet sprite draws with an additive glow
		// under it.
		if (!jetting)
		{
			tex = podIdle;
			FUI.drawTexture(tex, podDisplayXNext, podDisplayYNext, podColor, tex.width * podScale, tex.height * podScale, podFacingAngle);
		}
		else
		{
			// Pod jets are drawn consecutively and aren't summed, so we have a glow texture that we draw first as additive, then we go back to regular blend mode and draw the actual jets sprite on top
			FUI.beginAdditive();

			var podGlowColor = Color.white;

			// The glow pulses by looping over the curve's last key time; with one key or fewer it
			// stays fully opaque.
			if (podJetsGlowAnim.keys.Length > 1)
			{
				podGlowColor.a = podJetsGlowAnim.Evaluate(Time.time % podJetsGlowAnim.keys[podJetsGlowAnim.keys.Length - 1].time);
			}

			FUI.drawTexture(podJetsGlow, podDisplayXNext, podDisplayYNext, podGlowColor, podJetsGlow.width * podScale, podJetsGlow.height * podScale, podFacingAngle);

			FUI.endAdditive();

			tex = podJets;
			FUI.drawTexture(tex, podDisplayXNext, podDisplayYNext, podColor, tex.width * podScale, tex.height * podScale, podFacingAngle);
		}

		// The hover box is a square of half-size podHoverRadius around the drawn pod.
		FUI.ButtonState hover = FUI.getButtonState(
			podDisplayXNext - podHoverRadius,
			podDisplayXNext + podHoverRadius,
			podDisplayYNext - podHoverRadius,
			podDisplayYNext + podHoverRadius,
			string.Empty, string.Empty, string.Empty,
			false);

		if ((hover & FUI.ButtonState.HOVER) != 0)
		{
			showTooltip = true;
			toolTipText = "<b>" + ScriptLocalization.Get("Star Map/STEVTooltip") + "</b>\n" + ScriptLocalization.Get("Star Map/STEVTooltipSecondLine");
			toolTipX = podDisplayXNext;
			toolTipY = podDisplayYNext;
			toolTipWidth = podHoverRadius;
			toolTipHeight = podHoverRadius;
			// Above only when the pod is in the top quarter of the screen height.
			toolTipLocation = (toolTipY < FUI.height * 0.25f ? FUI.ToolTipLocation.ABOVE : FUI.ToolTipLocation.BELOW);
		}
	}

	/// <summary>
	/// Angle from start to end with display Y negated. Feeding it to getPodOffsetX/Y gives an
	/// offset pointing from start towards end.
	/// </summary>
	protected float getRouteAngle(CampaignLocation startLocation, CampaignLocation endLocation, Rect mapArea)
	{
		return Mathf.Atan2(getLocationDisplayY(startLocation, mapArea) - getLocationDisplayY(endLocation, mapArea), getLocationDisplayX(endLocation, mapArea) - getLocationDisplayX(startLocation, mapArea));
	}

	/// <summary>
	/// Event texts are anchored like idle balls, on a route fraction plus offset, but do not move;
	/// FUI gets their age and age / lifespan.
	/// </summary>
	protected void drawEventTexts(Rect mapArea)
	{
		foreach (EventText eventText in eventTexts)
		{
			// Lerps between the two locations' display positions by travel, then adds the stored
			// offset.
			float eventTextX = getLocationDisplayX(eventText.startLocation, mapArea) * (1f - eventText.travel) +
							   getLocationDisplayX(eventText.endLocation, mapArea) * eventText.travel +
							   eventText.offsetX;

			float eventTextY = getLocationDisplayY(eventText.startLocation, mapArea) * (1f - eventText.travel) +
							   getLocationDisplayY(eventText.endLocation, mapArea) * eventText.travel +
							   eventText.offsetY;

			// eventTextOffset moves the text off its anchor point.
			FUI.drawEventText(eventText.text, eventText.reference, eventTextX, eventTextY - eventTextOffset, eventText.age, eventText.age / eventTextLifespan);
		}
	}

	/// <summary>
	/// Fills the side column. With a mouse the selected location's action panel comes first; then
	/// the rest illustration and description, the rest button, and the destination detail.
	/// </summary>
	protected void drawDetailsArea(Rect detailsArea)
	{
		GameObject player = PlayerPersistence.instance.gameObject;
		FL_PlayerInventory inventory = player.GetComponent<FL_PlayerInventory>();

		// Clears the clip LateUpdate set, so this column draws unclipped.
		FUI.clearClipRect();

		CampaignLocation selectedLocation = getSelectedLocation();

		float detailsY = 0;

		// With a mouse the action panel's returned height plus a gutter pushes the rest section
		// down; with a gamepad the offset stays 0.
		if (FUI.getCursorInputType() == FUI.CursorInputType.MOUSE)
		{
			detailsY = selectedLocation.drawActionPanel(detailsArea) + FUI.gutter;
		}

		// Eating or starving is decided by whether any Food is held.
		RestDisplayParams rest = (inventory.GetUnitCount("Food") > 0 ? restAndEat : restAndStarve);

		Vector2 illustrationPosition;
		float illustrationPositionY;

		// The mouse layout places the illustration under the action panel; the gamepad layout
		// centres the controller illustration.
		if (FUI.getCursorInputType() == FUI.CursorInputType.MOUSE)
		{
			illustrationPosition = new Vector2(detailsArea.x, detailsArea.y + detailsArea.height * 0.5f - detailsY - rest.illustration.height * 0.5f);
			FUI.drawTexture(rest.illustration, illustrationPosition.x, illustrationPosition.y);

			illustrationPositionY = illustrationPosition.y + restDetailOffset.y;
		}
		else
		{
			illustrationPosition = new Vector2(detailsArea.x, detailsArea.y + detailsArea.height * 0.5f - rest.controllerIllustration.height * 0.5f);
			FUI.drawTexture(rest.controllerIllustration, illustrationPosition.x, illustrationPosition.y);

			// Adjusts the panel by half the height difference between the two illustrations,
			// keeping it aligned with the controller art.
			illustrationPositionY = illustrationPosition.y + restDetailOffset.y - (rest.controllerIllustration.height - rest.illustration.height) * 0.5f;
		}

		// The panel art follows the same Food test as the text.
		FUI.drawTexture(inventory.GetUnitCount("Food") > 0 ? travelDetailPanel : damageTravelDetailPanel, illustrationPosition.x + restDetailOffset.x, illustrationPositionY);

		string restDesc;

		FL_PlayerDamageHandler damageHandler = player.GetComponent<FL_PlayerDamageHandler>();
		Upgrades upgrades = player.GetComponent<Upgrades>();

		if (inventory.GetUnitCount("Food") > 0)
		{
			restDesc = "• " + ScriptLocalization.Get("Star Map/EatXFood").Replace("{[x]}", "1") + "\n";

			// Gain is capped by missing health: floor(max) - ceil(current). Max 100, current 92.5
			// and a daily recovery of 10 give min(7, 10) = 7.
			float healthGain = Mathf.Min(Mathf.FloorToInt(damageHandler.MaxHealth) - Mathf.CeilToInt(damageHandler.CurrentHealth), Campaign.instance.getHealthRecoveryPerDay(damageHandler.MaxHealth, upgrades.getLevel("HealthRecovery") > 0));

			// No gain line appears when health is already full.
			if (healthGain > 0)
			{
				restDesc += "• " + ScriptLocalization.Get("Star Map/GainXHealth").Replace("{[x]}", healthGain.ToString()) + "\n";
			}
		}
		else
		{
			// Starving shows only the daily health loss.
			restDesc = "• " + ScriptLocalization.Get("Star Map/LoseXHealth").Replace("{[x]}", Campaign.instance.getHealthLossPerDay(damageHandler.MaxHealth).ToString()) + "\n";
		}

		FUI.drawString(travelDetailFont,
			restDesc,
			"StarMapRestDetail",
			illustrationPosition.x + restDetailOffset.x,
			illustrationPositionY,
			travelDetailPanel.width - 10,
			travelDetailPanel.height - 10);

		// The rest button is enabled only in IDLE.
		if (FUI.drawButton(
				"Star Map/" + rest.buttonLabel,
				"Star Map/" + rest.buttonSubLabel,
				detailsArea.x + detailsArea.width * 0.5f + rest.buttonOffset.x,
				detailsArea.y - detailsY + detailsArea.height * 0.5f + rest.buttonOffset.y,
				1,
				1,
				null,
				state == State.IDLE,
				null, null, null, null,
				"Right Menu toggle",
				false
			))
		{
			// Like every transition, resting may first pass through an interruption.
			setState(State.RESTING);

			CharacterTrait trait = player.GetComponent<global::Character>().getTrait(CharacterTrait.Tag.SLEEPY);

			if (trait != null)
			{
				// The sleepy trait has a 50% chance to show its trait notice and double the
				// cooldown.
				if (UnityEngine.Random.value < 0.5f)
				{
					FUI.getInstance().onCharacterTrait(trait);
					// If resting began immediately, the cooldown becomes 2, giving two rest days
					// (see the RESTING case).
					stateCooldown *= 2;
				}
			}
		}

		// The prefab draws its destination details into the same column on every call.
		locationDetailPrefab.drawDestinationDetail(detailsArea);
	}

	/// <summary>
	/// Handles the selected location's action button. Campaign dialog can take it over, warp, jump
	/// and drift routes start travel, and a boardable location the player is at advances the page.
	/// </summary>
	public void onLocationActionButton()
	{
		CampaignLocation location = getSelectedLocation();
		CampaignLocation.RouteType routeType = location.getRouteType();

		// A true result from the dialog consumes the press.
		if (CampaignDialog.instance.onLocationActionButton(location, routeType))
		{
			return;
		}

		// Involuntary warps are not started from this button.
		if (routeType == CampaignLocation.RouteType.WARP ||
			routeType == CampaignLocation.RouteType.JUMP ||
			routeType == CampaignLocation.RouteType.DRIFT)
		{
			travelTo(location, routeType);
		}
		else if (location.distanceFromPlayer == 0 && location.canBoard())
		{
			// Boarding only applies at distance 0, meaning the player is at this location.
			pageManager.onNextButton();
		}
	}

	/// <summary>
	/// With the disoriented trait and a roll under disorientedChance, swaps the destination for
	/// another neighbour of the same route type. With no such neighbour the intended one is kept.
	/// </summary>
	public CampaignLocation checkforMisJump(CampaignLocation newLocation, CampaignLocation.RouteType routeType)
	{
		CharacterTrait trait = PlayerPersistence.instance.GetComponent<global::Character>().getTrait(CharacterTrait.Tag.DISORIENTED);

		if (trait != null)
		{
			// One roll per jump; failing it, or lacking the trait, keeps the intended destination.
			if (UnityEngine.Random.value < disorientedChance)
			{
				List<CampaignLocation> misjumpTargets = new List<CampaignLocation>();
                // Navigators choose from all out-roads, others only from outRoads.
                List<CampaignLocation> targetList = PlayerPersistence.hasTrait(CharacterTrait.Tag.NAVIGATOR) ? Campaign.instance.currentLocation.allOutRoads : Campaign.instance.currentLocation.outRoads;

                foreach (CampaignLocation location in targetList)
				{
					if (location == newLocation)
					{
						continue;
					}

					CampaignLocation.RouteType locationRouteType = location.getRouteType();

					// Candidates have to share the intended route type and differ from the
					// intended destination.
					if (locationRouteType == routeType)
					{
						misjumpTargets.Add(location);
					}
				}

				if (misjumpTargets.Count > 0)
				{
					FUI.getInstance().onCharacterTrait(trait);
					// The trait notice shows only when a swap really happens.
					return misjumpTargets[UnityEngine.Random.Range(0, misjumpTargets.Count)];
				}
			}
		}

		return newLocation;
	}

	/// <summary>
	/// Records the origin, requests the state for the route type, then moves the campaign to the
	/// destination and repopulates the map.
	/// </summary>
	public void travelTo(CampaignLocation newLocation, CampaignLocation.RouteType routeType)
	{
		Campaign campaign = Campaign.instance;

		// Set first so getPreviousLocation, distances and scrolling all interpolate from here.
		specifiedPreviousLocation = campaign.currentLocation;
		CampaignLocation nextLocation = newLocation;

		switch (routeType)
		{
			case CampaignLocation.RouteType.WARP:
				// setState runs while currentLocation is still the origin, so any entry actions
				// and interruption checks fired now see the old location.
				setState(State.PRE_WARP);
				AkSoundEngine.PostEvent("Play_Starmap_Warp_Start", gameObject);
				break;

			case CampaignLocation.RouteType.INVOLUNTARY_WARP:
				setState(State.PRE_INVOLUNTARY_WARP);
				AkSoundEngine.PostEvent("Play_Starmap_Warp_Start", gameObject);
				break;

			case CampaignLocation.RouteType.JUMP:

				// Only jumps can be redirected by disorientation.
				CampaignLocation misJump = checkforMisJump(newLocation, routeType);

				if (misJump != nextLocation)
				{
					AkSoundEngine.PostEvent("Play_Starmap_Thrust_Disoriented", gameObject);
					nextLocation = misJump;
				}
				else
				{
					AkSoundEngine.PostEvent("Play_Starmap_Jump", gameObject);
				}

				// PRE_JUMP starts after the jump or disoriented sound has posted.
				setState(State.PRE_JUMP);
				break;

			case CampaignLocation.RouteType.DRIFT:
				// Drifts skip a spool-up and start moving straight away.
				setState(State.DRIFTING);
				AkSoundEngine.PostEvent("Play_Starmap_Drift_Start", gameObject);
				break;
		}

		campaign.currentLocation = nextLocation; // make sure to do this after checking for misjump

		// Repopulates the map around the new current location.
		campaign.populateMap();
	}

	/// <summary>
	/// Four grid columns span the map width, with column scrollX at its left edge. Scroll 10, map X
	/// 12, width 1600 and centre 960 give 960, the centre.
	/// </summary>
	public float getLocationDisplayX(CampaignLocation location, Rect mapArea)
	{
		return (getMapLocationX(location) - getScrollX()) / 4 * mapArea.width + mapArea.x - mapArea.width * 0.5f;
	}

	/// <summary>
	/// Five grid rows span the map height through gridToDisplayY. With applyWarp, Y is pushed out
	/// by a circular bow that grows with distance from the screen centre.
	/// </summary>
	public float getLocationDisplayY(CampaignLocation location, Rect mapArea, bool applyWarp = false)
	{
		// The bow is (1 - sqrt(1 - u²)) times width times circularWarp, u being the horizontal
		// offset over screen width. u 0.5 on a 1920-wide screen with 0.5 warp adds about 129.
		return gridToDisplayY(getMapLocationY(location), mapArea)
			+ (applyWarp ? (1 - Mathf.Pow(1 - Mathf.Pow((getLocationDisplayX(location, mapArea) - FUI.width * 0.5f) / FUI.width, 2f), 0.5f)) * FUI.width * circularWarp : 0);
	}

	/// <summary>
	/// Tilt matching the circular warp: -asin of u times circularWarp.
	/// </summary>
	public float getLocationCircularWarpAngle(float locationX)
	{
		return -Mathf.Asin((locationX - FUI.width * 0.5f) / FUI.width * circularWarp);
	}

	/// <summary>
	/// Grid row scrollY maps to the map's top edge (centre minus half height), with 5 rows per map
	/// height.
	/// </summary>
	public float gridToDisplayY(float gridY, Rect mapArea)
	{
		return (gridY - getScrollY()) / 5 * mapArea.height + mapArea.y - mapArea.height * 0.5f;
	}

	public float getMapLocationX(CampaignLocation location)
	{
		// Column plus horizontal scatter from subX; the same scatter term appears in
		// getScrollTargetX.
		return location.x + locationScatterX * (location.subX + 0.5f - 1.5f) / 3;
	}

	public float getMapLocationY(CampaignLocation location)
	{
		float clumpOffset = 0;

		int firstDepthSize = Campaign.instance.depths[0].size;

		// A clump offset needs at least two rows per depth; with one row midPocketIndex would be
		// 0.
		if (firstDepthSize > 1)
		{
			float midPocketIndex = (firstDepthSize - 1) / 2f;
			clumpOffset = ((location.y % firstDepthSize) - midPocketIndex) / midPocketIndex * -locationClump;
		}

		// Row plus subY scatter, ±stipple by column parity, plus the clump offset.
		return location.y + locationScatterY * (location.subY + 0.5f - 1) / 2 + (location.x % 2 == 0 ? locationStippleY : -locationStippleY) + clumpOffset;
	}

	/// <summary>
	/// Distance in map units, scatter included. Travel cases divide by it, so the route length sets
	/// travel duration.
	/// </summary>
	public float distanceBetween(CampaignLocation locationA, CampaignLocation locationB)
	{
		return Mathf.Sqrt(Mathf.Pow(getMapLocationX(locationA) - getMapLocationX(locationB), 2) + Mathf.Pow(getMapLocationY(locationA) - getMapLocationY(locationB), 2));
	}

	/// <summary>
	/// The scroll target adds the location's X scatter and half a column to the campaign's view X.
	/// </summary>
	public float getScrollTargetX(CampaignLocation location)
	{
		return Campaign.instance.getMapViewX(location) + locationScatterX * (location.subX + 0.5f - 1.5f) / 3 + 0.5f;
	}

	public float getScrollTargetY(CampaignLocation location)
	{
		return Campaign.instance.getMapViewY(location) + 0.5f;
	}

	/// <summary>
	/// Blends the origin's and destination's scroll targets by the scroll alpha, so the view
	/// follows the move.
	/// </summary>
	public float getScrollX()
	{
		float alpha = getScrollTravelAlpha();

		return getScrollTargetX(Campaign.instance.currentLocation) * alpha
			   + getScrollTargetX(getPreviousLocation()) * (1 - alpha);
	}

	public float getScrollY()
	{
		float alpha = getScrollTravelAlpha();

		return getScrollTargetY(Campaign.instance.currentLocation) * alpha
			   + getScrollTargetY(getPreviousLocation()) * (1 - alpha);
	}

	/// <summary>
	/// During travel the linear alpha goes through the scroll curve for that kind of travel; other
	/// states use it unchanged. A paused state keeps its own curve.
	/// </summary>
	public float getScrollTravelAlpha()
	{
		State curState = state;

		// Only the state is replaced here; getTravelAlpha does its own substitution of the
		// cooldown.
		if (state == State.INTERRUPTED)
		{
			curState = interruptedState;
		}

		switch (curState)
		{
			case State.JUMPING: return jumpScrollCurve.Evaluate(getTravelAlpha());
			case State.WARPING: return warpScrollCurve.Evaluate(getTravelAlpha());
			case State.DRIFTING: return driftScrollCurve.Evaluate(getTravelAlpha());

			default: return getTravelAlpha();
		}
	}

	/// <summary>
	/// Linear travel progress: 1 - cooldown while moving, 0 before departure, and 1 otherwise, so
	/// outside travel every interpolation rests on the current location.
	/// </summary>
	public float getTravelAlpha()
	{
		State curState = state;
		float curStateCooldown = stateCooldown;

		if (state == State.INTERRUPTED)
		{
			curState = interruptedState;
			curStateCooldown = interruptedStateCooldown;
		}

		switch (curState)
		{
			case State.JUMPING:
			case State.WARPING:
			case State.DRIFTING:
				// Cooldown 1 means just departed and 0 means arrived.
				return 1 - curStateCooldown;

			case State.PRE_JUMP:
			case State.PRE_WARP:
			case State.PRE_INVOLUNTARY_WARP:
				// Before departure everything stays at the origin.
				return 0;

			case State.POST_WARP:
				return 1;

			// Idle, rest, arrival and NPC states count as fully arrived.
			default: return 1;
		}
	}

	/// <summary>
	/// Pod-specific easing of travel progress; the pod leads while the camera uses the scroll
	/// curves.
	/// </summary>
	public float getPodTravelAlpha()
	{
		State curState = state;
		float curStateCooldown = stateCooldown;

		if (state == State.INTERRUPTED)
		{
			curState = interruptedState;
			curStateCooldown = interruptedStateCooldown;
		}

		switch (curState)
		{
			case State.PRE_JUMP: return 0;
			// 1 - c² starts fast and settles: at cooldown 0.5 the pod is 75% of the way.
			case State.JUMPING: return 1 - curStateCooldown * curStateCooldown;

			case State.PRE_WARP: return 0;
			case State.PRE_INVOLUNTARY_WARP: return 0;
			// The warp is linear, though the pod is hidden during it.
			case State.WARPING: return 1 - curStateCooldown;
			case State.POST_WARP: return 1;

			// Smoothstep the drift
			case State.DRIFTING:
				float driftAlpha = 1 - curStateCooldown;
				// Smoothstep: alpha 0.5 stays 0.5 and 0.25 becomes about 0.156, easing in and out.
				return driftAlpha * driftAlpha * (3f - 2f * driftAlpha);

			default: return 1;
		}
	}

	// For use by the dials
	public float getPodLocationX(Rect mapArea)
	{
		// The pod's route point between origin and destination, plus its orbit offset.
		float alpha = getPodTravelAlpha();

		return getLocationDisplayX(Campaign.instance.currentLocation, mapArea) * alpha
			   + getLocationDisplayX(getPreviousLocation(), mapArea) * (1 - alpha) + getPodOffsetX();
	}

	// For use by dials
	public float getPodLocationY(Rect mapArea)
	{
		// Same blend in Y, with the offset's sign convention from getPodOffsetY.
		float alpha = getPodTravelAlpha();

		return getLocationDisplayY(Campaign.instance.currentLocation, mapArea) * alpha
			   + getLocationDisplayY(getPreviousLocation(), mapArea) * (1 - alpha) + getPodOffsetY();
	}

	/// <summary>
	/// Radius factor from the live state (not the paused one): cooldown² while preparing to jump,
	/// and a smoothstep of (1 - cooldown)² while jumping.
	/// </summary>
	public float getPodOrbitRadiusModifier()
	{
		float modifier = 1;

		switch (state)
		{
			case State.PRE_JUMP:
				// Cooldown 0.5 gives 0.25, shrinking towards 0 as the jump nears.
				modifier = stateCooldown * stateCooldown;
				break;

			case State.JUMPING:
				modifier = (1 - stateCooldown) * (1 - stateCooldown);
				// Jumping at cooldown 0.5: 0.25 squared is 0.0625, and (3 - 0.5) times that gives
				// about 0.156.
				modifier = modifier * modifier * (3f - 2f * modifier);
				break;
		}

		return modifier;
	}

	/// <summary>
	/// Uses the offset angle and magnitude left by the latest drawPod.
	/// </summary>
	public float getPodOffsetX()
	{
		return Mathf.Cos(podOffsetAngle) * podOffsetMagnitude;
	}

	public float getPodOffsetY()
	{
		// Sine of the negated angle, so positive angles move the pod up in display terms that
		// increase downwards.
		return Mathf.Sin(-podOffsetAngle) * podOffsetMagnitude;
	}

	/// <summary>
	/// A floating message anchored to the pod's route position at creation, aged by LateUpdate and
	/// removed after eventTextLifespan.
	/// </summary>
	protected class EventText
	{
		/// <summary>
		/// Shared counter giving each instance a unique reference string for FUI's text drawing.
		/// </summary>
		protected static int nextID = 0;
		protected int ID;

		public string reference;

		public string text;

		public CampaignLocation startLocation;
		public CampaignLocation endLocation;
		public float travel;
		public float offsetX;
		public float offsetY;

		public float age;

		public EventText(string text, CampaignLocation startLocation, CampaignLocation endLocation, float travel, float offsetX, float offsetY)
		{
			// IDs increase across all instances for the life of the program.
			ID = nextID++;
			reference = "star-map-event-text-" + ID;

			this.text = text;

			this.startLocation = startLocation;
			this.endLocation = endLocation;
			this.travel = travel;
			this.offsetX = offsetX;
			this.offsetY = offsetY;

			age = 0;
		}
	}

	/// <summary>
	/// Anchors the text where the pod is now: same route, travel fraction and orbit offset.
	/// </summary>
	public void podEventText(string text)
	{
		eventTexts.Add(new EventText(text, getPreviousLocation(), Campaign.instance.currentLocation, getPodTravelAlpha(), getPodOffsetX(), getPodOffsetY()));
	}

	/// <summary>
	/// Centred on the screen, and as wide as the screen minus twice the profile tabs' right edge
	/// and two gutters.
	/// </summary>
	public Rect getMapArea()
	{
		// The profile display comes from pageManager, so this needs Start to have run.
		return new Rect(FUI.width * 0.5f, FUI.height * 0.5f, FUI.width - pageManager.getProfileDisplay().tabsRight * 2 - FUI.gutter * 2, FUI.height - FUI.gutter);
	}

	/// <summary>
	/// The state that resumes after the current interruption, or that was last requested through
	/// setState.
	/// </summary>
	public State getInterruptedState()
	{
		return interruptedState;
	}

	/// <summary>
	/// Aged and pruned in LateUpdate, drawn by drawEventTexts.
	/// </summary>
	protected List<EventText> eventTexts = new List<EventText>();

	/// <summary>
	/// Page callback: sets the music's page state and repopulates the map on arrival.
	/// </summary>
	public void onNavigateTo()
	{
		getMusic().SetPageState(WiseMusic.PAGE_STATE.STARMAP);
		Campaign.instance.populateMap();
	}

	/// <summary>
	/// On arriving at the page the progress arrow bounces, and the locate arrow too when the
	/// workbench flagged a new target.
	/// </summary>
	public void onArriveAt()
	{
		bounceProgressArrow();

		if (WorkbenchScreenV2.instance != null)
		{
			if (WorkbenchScreenV2.instance.newLocateTarget)
			{
				bounceLocateArrow();
				// The flag is consumed so the locate bounce happens once per new target.
				WorkbenchScreenV2.instance.newLocateTarget = false;
			}
		}
		CampaignDialog.instance.onArriveAtStarMap();
	}

	/// <summary>
	/// Leaving the page needs no cleanup.
	/// </summary>
	public void onLeave()
	{

	}

	/// <summary>
	/// Counts a turn, snapshots health for analytics, and tells every entity which action the
	/// player took.
	/// </summary>
	public void onStartPlayerTurn(string action)
	{
		Campaign.instance.turn++;
		Campaign.instance.characterTurn++;

		// The health snapshot is taken only when analytics is on.
		if (Analytics.enabled)
		{
			playerTurnActionName = action;
			playerTurnStartHealth = PlayerPersistence.instance.GetComponent<FL_PlayerDamageHandler>().CurrentHealth;
		}

		// Every entity, wherever it is, is told of the player's action.
		foreach (var entity in Campaign.instance.currentStarMapEntities)
		{
			entity.onPlayerTurn(action);
		}
	}

	/// <summary>
	/// Reports the turn to analytics with location details, using empty strings when there is no
	/// location, then bounces the progress arrow.
	/// </summary>
	public void onEndPlayerTurn()
	{
		if (Analytics.enabled)
		{
			// Recovery is floored current health minus health at turn start, and may be negative.
			string recovery = Mathf.FloorToInt(PlayerPersistence.instance.GetComponent<FL_PlayerDamageHandler>().CurrentHealth - playerTurnStartHealth).ToString();
			string locationName = Campaign.instance.currentLocation != null ? Campaign.instance.currentLocation.getAnalyticsName() : string.Empty;
			string locationDetail = Campaign.instance.currentLocation != null ? Campaign.instance.currentLocation.getAnalyticsDetail() : string.Empty;
			string locationX = Campaign.instance.currentLocation != null ? Campaign.instance.currentLocation.x.ToString() : string.Empty;
			string locationY = Campaign.instance.currentLocation != null ? Campaign.instance.currentLocation.y.ToString() : string.Empty;
			string character_turn = Campaign.instance.characterTurn.ToString();
			string campaignTurn = Campaign.instance.turn.ToString();

			// Key and value arrays line up by index, in order.
			Analytics.postEvent("star_map_turn", new string[] { "action", "recovery", "location", "location_detail", "location_x", "location_y", "character_turn", "campaign_turn" }, new string[] { playerTurnActionName, recovery, locationName, locationDetail, locationX, locationY, character_turn, campaignTurn }, false, false);
		}

		// The progress arrow bounces at the end of every turn.
		bounceProgressArrow();
	}

	/// <summary>
	/// Restarts the progress bounce; the iteration count is shared with the locate arrow.
	/// </summary>
	public void bounceProgressArrow(int iterations = 3)
	{
		startProgressBounceTime = Time.time;
		// Overwrites the count any active locate bounce is using.
		bounceIterations = iterations;
		// Resetting forces the bounce sound on the next frame.
		lastArrowBounceTime = -1;
	}

	public void bounceLocateArrow(int iterations = 3)
	{
		startLocateBounceTime = Time.time;
		bounceIterations = iterations;
		lastArrowBounceTime = -1;
	}

	/// <summary>
	/// Stops both arrows at once.
	/// </summary>
	public void stopArrowBounce()
	{
		startProgressBounceTime = -1;
		startLocateBounceTime = -1;
		lastArrowBounceTime = -1;
	}

	/// <summary>
	/// Stays true after the bounce has visibly ended, until stopArrowBounce clears it.
	/// </summary>
	public bool isBouncingProgressArrow()
	{
		return startProgressBounceTime >= 0;
	}

	public bool isBouncingLocateArrow()
	{
		return startLocateBounceTime >= 0;
	}

	/// <summary>
	/// Per-style road settings; drawRoad packs speed, scale and opacity into the shader colour.
	/// </summary>
	[Serializable]
	public struct RoadDisplayParams
	{
		public float brightness;
		/// <summary>
		/// drawRoad passes it to the shader as the alpha channel.
		/// </summary>
		public float opacity;
		public float speed;
		/// <summary>
		/// Number of times drawRoad draws the road quad.
		/// </summary>
		public int drawIterations;
		public float scale;
	}

	/// <summary>
	/// Curves that animate the depth title over time. getDuration is the longest last-key time
	/// among the four curves.
	/// </summary>
	[Serializable]
	public class TitleAnim
	{
		public AnimationCurve opacity;
		public AnimationCurve flash;
		public AnimationCurve yOffset;
		public AnimationCurve yOffsetToDepth;
		public string audioEvent;
		/// <summary>
		/// -1 marks a duration not yet computed.
		/// </summary>
		protected float duration = -1;

		/// <summary>
		/// Computed on the first call and cached, so later curve edits do not change it.
		/// </summary>
		public float getDuration()
		{
			// Empty curves are skipped; if all four are empty the duration is 0, which ends
			// POST_ARRIVAL_DEPTH_ANIM at once.
			if (duration < 0)
			{
				duration = 0;
				duration = opacity.keys.Length == 0 ? duration : Mathf.Max(duration, opacity.keys[opacity.keys.Length - 1].time);
				duration = flash.keys.Length == 0 ? duration : Mathf.Max(duration, flash.keys[flash.keys.Length - 1].time);
				duration = yOffset.keys.Length == 0 ? duration : Mathf.Max(duration, yOffset.keys[yOffset.keys.Length - 1].time);
				duration = yOffsetToDepth.keys.Length == 0 ? duration : Mathf.Max(duration, yOffsetToDepth.keys[yOffsetToDepth.keys.Length - 1].time);
			}

			return duration;
		}
	}

	/// <summary>
	/// Layout for the rest option. The button label and sub-label are localization keys under "Star
	/// Map/".
	/// </summary>
	[Serializable]
	public struct RestDisplayParams
	{
		public Texture illustration;

		public Texture controllerIllustration;

		public Vector2 buttonOffset;
		public string buttonLabel;
		public string buttonSubLabel;
	}

	/// <summary>
	/// One star-field layer: its material draws over the whole map with the given texture and tint.
	/// </summary>
	[Serializable]
	public class StarField
	{
		public Material material;

		public Texture texture;

		public Color tint;
	}

	/// <summary>
	/// Map flow states. A normal move runs pre-jump or pre-warp, travel, optional depth animation,
	/// arriving, explosions, NPC moves and NPC arrival, then back to idle; every step may detour
	/// through INTERRUPTED.
	/// </summary>
	public enum State
	{
		// NOTE: this array is embedded in serialized objects so we shouldn't remove or change the order of states
		IDLE,
		PRE_JUMP,
		JUMPING,
		PRE_WARP,
		PRE_INVOLUNTARY_WARP,
		WARPING,
		POST_WARP,
		DRIFTING,
		RESTING,
		POST_ARRIVAL_DEPTH_ANIM,
		ARRIVING,
		POST_ARRIVAL_EXPLOSIONS,
		NPCS_MOVING,
		NPCS_ARRIVING,
		/// <summary>
		/// Holds the real state in interruptedState until all interruptions have been dismissed.
		/// </summary>
		INTERRUPTED
	}

	/// <summary>
	/// One selection ring layer drawn by drawSelection.
	/// </summary>
	[Serializable]
	public struct SelectionRingParams
	{
		public Texture texture;
		public Color color;
		/// <summary>
		/// Multiplies the location sprite's mean size, or the minimum hotspot size when there is no
		/// sprite.
		/// </summary>
		public float size;
		public float speed;
		public float angleOffset;
	}
}
