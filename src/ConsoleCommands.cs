/*
 * Registers the developer console's command set when the component starts, keeps per-frame
 * statistics for optional debug overlays and draws them from OnGUI, and lets a controller button
 * combo open or close the console. Most command handlers are static; they flip static flags or act
 * on game singletons such as PlayerPersistence.instance, Campaign.instance and Options.instance.
 * Update and OnGUIManual read those flags every frame to decide what to measure and what to draw.
 * Update writes the timing and heap fields that OnGUIManual then formats. Start must register the
 * commands and fill the median buffer before Update first indexes it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DevConsole;
using Rewired;
using Debug = UnityEngine.Debug;
using UnityEngine.SceneManagement;

/// <summary>
/// Instance fields hold only the frame-timing statistics and the median buffer. The overlay flags,
/// heap sample and GC alarm state are static, so the static command handlers can change them
/// without a reference to this component.
/// </summary>
public class ConsoleCommands : MonoBehaviour
{
	// cool stuff
	private static bool showFPS = false;
	private static bool showGarbage = false;
	private static bool showNPCCount = false;
	/// <summary>
	/// This is public and static, and it gates the Physics and Player timing lines, which show
	/// physTime and characterControllerFrameTime. Nothing in this class writes those two values.
	/// </summary>
	public static bool showPhys = false;
	private static bool showInput = false;
	private static bool showMotion = false;
	private static bool showMusic = false;
	/// <summary>
	/// This class only toggles these two flags; they are public and static. showAudibility gates
	/// drawAudibility here, while showSoftCursor is not read anywhere in this class.
	/// </summary>
	public static bool showSoftCursor = false;
	public static bool showAudibility = false;
	/// <summary>
	/// Starts true and is flipped by the toggleprompts command. It is public, and this class never
	/// reads it.
	/// </summary>
	public static bool allowPrompts = true;
	/// <summary>
	/// Only ever set to true here, by unlockchallenges. No command in this class sets it back to
	/// false.
	/// </summary>
	public static bool challengesUnlocked = false;
	/// <summary>
	/// The constructor argument only reserves capacity and leaves the list empty. Start adds 100
	/// zeros so that Update can assign buffer100Time[count100Time] without going out of range.
	/// </summary>
	private List<float> buffer100Time = new List<float>( 100 );
	/// <summary>
	/// Mono heap size at the previous sample; Update subtracts it from the current size to get this
	/// frame's growth. The garbage and showgc toggles re-sample it, so the first delta after
	/// turning an overlay on covers only one frame and not the whole time it was off.
	/// </summary>
	private static long lastMonoUsed = 0;
	/// <summary>
	/// Holds the last published average and maximum. It is rebuilt only when a 50-frame window
	/// closes, so OnGUI redraws the same string between windows.
	/// </summary>
	private static string garbageText = string.Empty;
	private static bool showGC = false;
	private static int gcCount = 0;
	private static string gcText = string.Empty;
	/// <summary>
	/// Acts as both the timer and the alpha of the GC alarm. A detected collection sets it to 1,
	/// and Update subtracts half the unscaled frame time each frame with a floor of 0, so the alarm
	/// fades out over about two seconds.
	/// </summary>
	private static float showGCCooldown = 0;
	/// <summary>
	/// Read only by spawnNPC. An NPC spawned from the console is put to sleep right after its spawn
	/// event when this is set; NPCs created any other way are not affected.
	/// </summary>
	private static bool disableNewAIs = false;
	/// <summary>
	/// When set, the next/previous weapon buttons wake or sleep all AIs while astral projection is
	/// on (see the end of Update).
	/// </summary>
	public static bool useBumperForWake = false;
	/// <summary>
	/// Starts at -1. setseed overwrites it with the parsed argument; nothing else in this class
	/// reads or resets it.
	/// </summary>
	public static int levelSeed = -1;

	/// <summary>
	/// One style object is shared by drawGarbage and drawGC. Each of them rewrites the alignment,
	/// font size and colour before drawing, so neither picks up the other's settings.
	/// </summary>
	private static GUIStyle garbageStyle = new GUIStyle();

	// Cheat Sequence
	public static readonly string[] CHEAT_SEQUENCE = new string[]
	{
		"SetWeapon2",
		"SetWeapon2",
		"SetWeapon4",
		"SetWeapon4",
		"SetWeapon1",
		"SetWeapon3",
		"SetWeapon1",
		"SetWeapon3"
	};

	/// <summary>
	/// The four buttons Update polls for presses during the cheat sequence. Every value in
	/// CHEAT_SEQUENCE must appear here, or that step could never be matched.
	/// </summary>
	public static readonly string[] CHEAT_SEQUENCE_BUTTONS = new string[]
	{
		"SetWeapon1",
		"SetWeapon2",
		"SetWeapon3",
		"SetWeapon4"
	};

	/// <summary>
	/// Index of the next expected entry in CHEAT_SEQUENCE, from 0 to 7. It returns to 0 on a wrong
	/// button, when Cheat is released, or after the eighth correct press.
	/// </summary>
	public static int cheatSequenceProgress = 0;

	/// <summary>
	/// Builds one Command&lt;string&gt; per console word, binding the word, a handler and optional
	/// help text, and hands each to DevConsole.Console.AddCommand. Every handler takes the argument
	/// text after the command word as one string. Start calls this method once.
	/// </summary>
	public void AddCommands()
	{
		// The two TIME_ commands and the two turret commands are registered without help text,
		// unlike the later ones.
		var timeScale = new DevConsole.Command<string>( "TIME_TIMESCALE", TimeScale );
		DevConsole.Console.AddCommand( timeScale );

		var showTime = new DevConsole.Command<string>( "TIME_SHOWTIME", ShowTime );
		DevConsole.Console.AddCommand( showTime );

		var noTurrets = new DevConsole.Command<string>( "NO_TURRETS", DeactivateTurrets );
		DevConsole.Console.AddCommand( noTurrets );

		var allTurrets = new DevConsole.Command<string>( "ALL_TURRETS", ActivateTurrets );
		DevConsole.Console.AddCommand( allTurrets );

		var noOxygen = new DevConsole.Command<string>( "no_oxy", DisableOxygen, "Turn off oxygen depletion" );
		DevConsole.Console.AddCommand( noOxygen );

		var disableAIs = new DevConsole.Command<string>( "no_ai", DisableAIs, "Turn off all AI brains" );
		DevConsole.Console.AddCommand( disableAIs );

		var disableNew = new DevConsole.Command<string>( "newsafe", ToggleDisableNewAIs, "Toggle new NPCs being disabled" );
		DevConsole.Console.AddCommand( disableNew );

		var safeSpot = new DevConsole.Command<string>( "safe", Safe, "Make player safe by turning off oxygen depletion and AI brains" );
		DevConsole.Console.AddCommand( safeSpot );

		var enableAIs = new DevConsole.Command<string>( "wake", EnableAIs, "Wake up all AI brains (but don't turn on damage or oxygen" );
		DevConsole.Console.AddCommand( enableAIs );

		var god = new DevConsole.Command<string>( "god", God, "Infinite health and no oxygen depletion" );
		DevConsole.Console.AddCommand( god );

		var human = new DevConsole.Command<string>( "human", Human, "Return to normal health and oxygen" );
		DevConsole.Console.AddCommand( human );

		var usa = new DevConsole.Command<string>( "usa", USA, "guns + god" );
		DevConsole.Console.AddCommand( usa );

		var death = new DevConsole.Command<string>( "die", Die, "Kill the player" );
		DevConsole.Console.AddCommand( death );

		var ghost = new DevConsole.Command<string>( "ghost", Ghost, "Make player fly and clip through other objects" );
		DevConsole.Console.AddCommand( ghost );

		var meat = new DevConsole.Command<string>( "meat", Meat, "The opposite of ghost" );
		DevConsole.Console.AddCommand( meat );

		var astralProjection = new DevConsole.Command<string>( "ap", AstralProjection, "Toggle Astral Projection (free camera) mode" );
		DevConsole.Console.AddCommand( astralProjection );

		// The handler name is qualified because the local variable declared on this line is also
		// called fov, and that local would hide the static method. The gc and bacs registrations
		// below are qualified for the same reason.
		var fov = new DevConsole.Command<string>( "fov", ConsoleCommands.fov, "Set vertical field of view" );
		DevConsole.Console.AddCommand( fov );

		var fps = new DevConsole.Command<string>( "fps", FPS, "Toggles framerate counter" );
		DevConsole.Console.AddCommand( fps );

		var garbage = new DevConsole.Command<string>( "garbage", toggleGarbage, "Toggles garbage counter" );
		DevConsole.Console.AddCommand( garbage );

		var drawGC = new DevConsole.Command<string>( "showgc", toggleGC, "Toggles garbage collection alarm" );
		DevConsole.Console.AddCommand( drawGC );

		var gc = new DevConsole.Command<string>( "gc", ConsoleCommands.gc, "Force a garbage collect" );
		DevConsole.Console.AddCommand( gc );

		var unlockChallenges = new DevConsole.Command<string>( "unlockchallenges", UnlockChallenges, "Temporarily make all challenge modes unlocked" );
		DevConsole.Console.AddCommand( unlockChallenges );

		var phys = new DevConsole.Command<string>( "phys", togglePhys, "Toggles physics performance display" );
		DevConsole.Console.AddCommand( phys );

		var showInput = new DevConsole.Command<string>( "showinput", toggleShowInput, "Toggles input info display" );
		DevConsole.Console.AddCommand( showInput );

		var showMotion = new DevConsole.Command<string>( "showmotion", toggleShowMotion, "Toggles player motion info display" );
		DevConsole.Console.AddCommand( showMotion );

		var showMusic = new DevConsole.Command<string>( "showmusic", toggleShowMusic, "Toggles music visualisation" );
		DevConsole.Console.AddCommand( showMusic );

		var showSoftCursor = new DevConsole.Command<string>( "showsoftcursor", toggleShowSoftCursor, "Toggles software cursor visualisation" );
		DevConsole.Console.AddCommand( showSoftCursor );

		var showPlayerNoise = new DevConsole.Command<string>( "showplayernoise", toggleShowAudibility, "Toggles player audibility info" );
		DevConsole.Console.AddCommand( showPlayerNoise );

		var lights = new DevConsole.Command<string>( "lights", Lights, "Set the lighting 0, 1, or 2. " );
		DevConsole.Console.AddCommand( lights );

		var colors = new DevConsole.Command<string>( "colors", Colors, "Set ship colors A, B, C... " );
		DevConsole.Console.AddCommand( colors );

		var allWeap = new DevConsole.Command<string>( "guns", AllWeapons, "Give all weapons and lots of ammo" );
		DevConsole.Console.AddCommand( allWeap );

		var justGuns = new DevConsole.Command<string>( "justguns", AllWeaponsNoAmmo, "Give all weapons but no ammo" );
		DevConsole.Console.AddCommand( justGuns );

		var ammo = new DevConsole.Command<string>( "ammo", Ammo, "Give lots of ammo" );
		DevConsole.Console.AddCommand( ammo );

		var spawnNPC = new DevConsole.Command<string>( "npc", SpawnNPC, "Spawn a monster (by name)" );
		DevConsole.Console.AddCommand( spawnNPC );

		var hideHealth = new DevConsole.Command<string>( "hidehealth", HideHealth, "Hide all health bars" );
		DevConsole.Console.AddCommand( hideHealth );

		var friends = new DevConsole.Command<string>( "friends", Friends, "Make AIs friendly" );
		DevConsole.Console.AddCommand( friends );

		var spoofPart = new DevConsole.Command<string>( "spoofpart", SpoofPart, "Spoof a part objective in the HUD" );
		DevConsole.Console.AddCommand( spoofPart );

		var BACSPrompt = new DevConsole.Command<string>( "bacs", ConsoleCommands.BACSPrompt, "Spoof a BACS prompt" );
		DevConsole.Console.AddCommand( BACSPrompt );

		var openLevel = new DevConsole.Command<string>( "open", Open, "Open a scene" );
		DevConsole.Console.AddCommand( openLevel );

		var loadLevel = new DevConsole.Command<string>( "load", Load, "Load a scene via the loading screen" );
		DevConsole.Console.AddCommand( loadLevel );

		var part = new DevConsole.Command<string>( "getpart", GetPart, "Do mission and get the featured part (from starmap)" );
		DevConsole.Console.AddCommand( part );

		var volume = new DevConsole.Command<string>( "volume", SetVolume, "Set global volume (0 to 100)" );
		DevConsole.Console.AddCommand( volume );

		var musicVolume = new DevConsole.Command<string>( "music", SetMusicVolume, "Set music volume (0 to 100)" );
		DevConsole.Console.AddCommand( musicVolume );

		var power = new DevConsole.Command<string>( "power", TogglePower, "Toggle power" );
		DevConsole.Console.AddCommand( power );

		var allUpg = new DevConsole.Command<string>( "upgrades", AllUpgrades, "Build all upgrades" );
		DevConsole.Console.AddCommand( allUpg );

		var capture = new DevConsole.Command<string>( "shot", Shot, "Saves a screenshot with some debugging info" );
		DevConsole.Console.AddCommand( capture );

		var food = new DevConsole.Command<string>( "gas", FoodAndFuel, "Give lots of food and fuel" );
		DevConsole.Console.AddCommand( food );

		var merits = new DevConsole.Command<string>( "merits", Merits, "Give lots of merits" );
		DevConsole.Console.AddCommand( merits );

		var junk = new DevConsole.Command<string>( "junk", Junk, "Give lots of material" );
		DevConsole.Console.AddCommand( junk );

		var pickup = new DevConsole.Command<string>( "pickup", Pickup, "Spawn a pickup" );
		DevConsole.Console.AddCommand( pickup );

		var heart = new DevConsole.Command<string>( "heart", Heart, "Give lots of heart starters" );
		DevConsole.Console.AddCommand( heart );

		var difficulty = new DevConsole.Command<string>( "difficulty", Difficulty, "Set difficulty" );
		DevConsole.Console.AddCommand( difficulty );

		var version = new DevConsole.Command<string>( "version", Version, "Shows version info" );
		DevConsole.Console.AddCommand( version );

		var identifiers = new DevConsole.Command<string>( "id", Id, "Show various identifiers" );
		DevConsole.Console.AddCommand( identifiers );

		var playTime = new DevConsole.Command<string>( "playtime", PlayTime, "Show how long player has spent in this campaign attempt" );
		DevConsole.Console.AddCommand( playTime );

		var cycleCharacterTraits = new DevConsole.Command<string>( "cyclecharactertraits", CycleCharacterTraits, "Adjusts character traits for display testing. Probably broken. Don't use." );
		DevConsole.Console.AddCommand( cycleCharacterTraits );

		var debugMissingRooms = new DevConsole.Command<string>( "debugmissingrooms", DebugMissingRooms, "Debug missing audio rooms when playing propagated audio (toggle)" );
		DevConsole.Console.AddCommand( debugMissingRooms );

		var debugAudio = new DevConsole.Command<string>( "debugaudio", DebugAudio, "Debug audio for object (by name)" );
		DevConsole.Console.AddCommand( debugAudio );

		var FRT = new DevConsole.Command<string>( "frt", StartFramerateTests, "Test The Framerate At Every Spawn." );
		DevConsole.Console.AddCommand( FRT );

		var newMap = new DevConsole.Command<string>( "newmap", NewMap, "Clear and repopulate the campaign map" );
		DevConsole.Console.AddCommand( newMap );

		var toggleUI = new DevConsole.Command<string>( "togglehud", ToggleHUD, "Toggle HUD visibility" );
		DevConsole.Console.AddCommand( toggleUI );

		var toggleWep = new DevConsole.Command<string>( "toggleweapon", ToggleWeapon, "Toggle weapon visibility" );
		DevConsole.Console.AddCommand( toggleWep );

		var togglePrompts = new DevConsole.Command<string>( "toggleprompts", TogglePrompts, "Toggle controller input prompt visibility" );
		DevConsole.Console.AddCommand( togglePrompts );

		var moveScale = new DevConsole.Command<string>( "movescale", MoveScale, "Scales movement input by a given factor" );
		DevConsole.Console.AddCommand( moveScale );

		var togglOversmooth = new DevConsole.Command<string>( "toggleoversmooth", ToggleOversmooth, "Toggles controller oversmooth mode (doesn't snap deceleration)" );
		DevConsole.Console.AddCommand( togglOversmooth );

		var farClip = new DevConsole.Command<string>( "farclip", FarClip, "Specifies the main player camera far clip distance" );
		DevConsole.Console.AddCommand( farClip );

		var getFullMap = new DevConsole.Command<string>( "getmap", GetFullMap, "Gets the full layout map (hacked unless you specify false)" );
		DevConsole.Console.AddCommand( getFullMap );

		var pauseMap = new DevConsole.Command<string>( "pausemap", TogglePauseMap, "Toggles full screen map being paused" );
		DevConsole.Console.AddCommand( pauseMap );

		var hackSkill = new DevConsole.Command<string>( "hackskill", SpoofHackSkill, "Spoof a hack skill level (0, 1, 2, ...)" );
		DevConsole.Console.AddCommand( hackSkill );

		var bumperWake = new DevConsole.Command<string>( "bumperwake", ToggleBumperWake, "Toggle use of bumpers to wake AIs" );
		DevConsole.Console.AddCommand( bumperWake );

		var getSeed = new DevConsole.Command<string>( "getseed", GetLevelSeed, "Get the current level seed (in mission)" );
		DevConsole.Console.AddCommand( getSeed );

		var setSeed = new DevConsole.Command<string>( "setseed", SetLevelSeed, "Set the next level seed (before mission)" );
		DevConsole.Console.AddCommand( setSeed );

		var clearAchievements = new DevConsole.Command<string>( "clearachs", ClearAchievements, "Clear all achievements" );
		DevConsole.Console.AddCommand( clearAchievements );

		var rumble = new DevConsole.Command<string>( "rumble", Rumble, "Vibrate the controller (motor index) (rumble amount)" );
		DevConsole.Console.AddCommand( rumble );

		var pitchShape = new DevConsole.Command<string>( "pitchshape", PitchShaping, "Set pitch shaping (0-3, 2 is default)" );
		DevConsole.Console.AddCommand( pitchShape );

		var pixelLights = new DevConsole.Command<string>( "pixellights", PixelLights, "show, and optionally set, the number of pixel lights" );
		DevConsole.Console.AddCommand( pixelLights );

		var shipTrait = new DevConsole.Command<string>( "shiptrait", ShipTrait, "give all new ships a specified trait (or clear the test traits)" );
		DevConsole.Console.AddCommand( shipTrait );

		var characterTrait = new DevConsole.Command<string>( "trait", CharacterTrait, "give player a specified trait (or clear their traits)" );
		DevConsole.Console.AddCommand( characterTrait );

		var spawnNext = new DevConsole.Command<string>( "spawn", SpawnNow, "cause monster spawners to go crazy" );
		DevConsole.Console.AddCommand( spawnNext );

		var demoMode = new DevConsole.Command<string>( "demo", DemoMode, "toggle in or out of demo mode" );
		DevConsole.Console.AddCommand( demoMode );

		var splash = new DevConsole.Command<string>( "splash", Splash, "show splash screens" );
		DevConsole.Console.AddCommand( splash );

		var syncTransforms = new DevConsole.Command<string>( "ast", ToggleAutoSyncTransforms, "Toggles Auto Sync Transforms optimization" );
		DevConsole.Console.AddCommand( syncTransforms );

		var showNPCCount = new DevConsole.Command<string>( "togglenpccount", ToggleNPCCount, "Toggles npc counter" );
		DevConsole.Console.AddCommand( showNPCCount );

		var sysinfo = new DevConsole.Command<string>( "sysinfo", SysInfo, "Reports information about the machine running this" );
		DevConsole.Console.AddCommand( sysinfo ); 

		// The type resolves through the using DevConsole directive, so it needs no namespace
		// prefix here.
		var tydyDLCToggle = new Command<string>( "tydy", ToggleTydyDLC, "Toggles Tydy DLC purchase state" );
		DevConsole.Console.AddCommand( tydyDLCToggle );
	}

	/// <summary>
	/// Registration must happen before anyone types a command. The buffer fill must happen before
	/// the first Update with showFPS on, because Update writes by index.
	/// </summary>
	public void Start()
	{
		AddCommands();
		// Exactly 100 slots match the wrap at 100 in Update. The zeros never reach a displayed
		// median, because the first sort happens only after all 100 slots have been overwritten.
		for ( int i = 0; i < 100; i++ )
		{
			buffer100Time.Add( 0 );
		}

	}

	/// <summary>
	/// Frame-timing state written by Update and read by OnGUIManual. deltaTime is the raw last
	/// frame, avgDeltaTime is a smoothed average, lastMaxDeltaTime is the worst frame of the
	/// previous one-second window, and last100Time is the median of the last complete 100-frame
	/// batch.
	/// </summary>
	float deltaTime;
	float avgDeltaTime;
	float maxDeltaTime;
	float maxDeltaTimeWindowCooldown;
	float lastMaxDeltaTime;
	float last100Time;

	/// <summary>
	/// Write position in buffer100Time, from 0 to 99. The deltaMono fields do the same job for the
	/// garbage counter, with 50-frame windows instead of one-second windows.
	/// </summary>
	private int count100Time;
	private long deltaMonoUsed;
	private long maxDeltaMonoUsed;
	private long lastMaxDeltaMonoUsed;
	private long deltaMonoAccumulated;
	private long lastDeltaMonoAccumulated;
	private long deltaMonoCount;

	public static float physTime;
	public static float characterControllerFrameTime;

	public void Update()
	{
		if ( showFPS )
		{
			// Unscaled time is used so that the timescale command does not distort the reported
			// frame times.
			deltaTime = Time.unscaledDeltaTime;
			// Exponential moving average with a factor of 0.1. For example, with an average of 16
			// ms and a 26 ms frame, the average becomes 16 + (26 − 16) × 0.1 = 17 ms.
			avgDeltaTime += ( deltaTime - avgDeltaTime ) * 0.1f;

			// One-second windows for the MAX line. Each time the countdown crosses zero, the
			// finished window's maximum is published and a new window starts from the current
			// frame. Example: 0.3 s left and a 2.5 s hitch gives −2.2, and the loop runs three
			// times to reach 0.8. The first pass publishes the old maximum; the later passes
			// publish the hitch itself, so MAX shows the 2.5 s frame right away.
			maxDeltaTimeWindowCooldown -= deltaTime;
			while ( maxDeltaTimeWindowCooldown <= 0 )
			{
				maxDeltaTimeWindowCooldown += 1;
				lastMaxDeltaTime = maxDeltaTime;
				maxDeltaTime = deltaTime;
			}
			maxDeltaTime = Mathf.Max( deltaTime, maxDeltaTime );

			// Calculate median
			buffer100Time[count100Time] = deltaTime;
			count100Time++;
			if ( count100Time >= 100 )
			{
				count100Time = 0;
				buffer100Time.Sort();
				last100Time = buffer100Time[49];
			}
		}


		if ( showGarbage || showGC)
		{
			// Samples the Mono heap every frame while either memory overlay is on. A positive
			// difference from the previous frame is counted as this frame's allocation.
			long currMonoUsed = UnityEngine.Profiling.Profiler.GetMonoUsedSizeLong();
			deltaMonoUsed = currMonoUsed - lastMonoUsed;

			// The GC alarm fades here, before any new collection is checked, so a collection
			// detected in this same frame still shows at full alpha 1.
			showGCCooldown = Mathf.Max(showGCCooldown - Time.unscaledDeltaTime / 2, 0);

			// A drop in used heap is taken as a collection. The delta is clamped to 0 so the drop
			// does not subtract from the allocation average or the maximum.
			if ( deltaMonoUsed < 0 )
			{
				// GC happened, probably
				if ( showGC )
				{
					gcCount++;
					gcText = "GC #" + gcCount;
					showGCCooldown = 1.0f;
				}
				deltaMonoUsed = 0;
			}

			if ( showGarbage )
			{
				// Accumulates growth over 50-frame windows. deltaMonoCount starts at 0, so the
				// first frame after start-up drops it to −1: the loop publishes at once, with one
				// frame's growth divided by 50, and sets the count to 49. From then on it
				// publishes every 50 frames. AVG is bytes per frame over the window, and MAX is
				// the largest single-frame growth in that window.
				deltaMonoAccumulated += deltaMonoUsed;
				deltaMonoCount--;
				while ( deltaMonoCount <= 0 )
				{
					lastDeltaMonoAccumulated = deltaMonoAccumulated;
					deltaMonoAccumulated = 0;

					lastMaxDeltaMonoUsed = maxDeltaMonoUsed;
					maxDeltaMonoUsed = deltaMonoUsed;

					// The division is on longs, so the average is truncated to whole bytes. The
					// {0:0,0} format adds group separators, for example 123456 shows as 123,456 in
					// a culture that groups with commas.
					garbageText = "AVG: " + string.Format( "{0:0,0}", lastDeltaMonoAccumulated / 50 ) + "\nMAX: " + string.Format( "{0:0,0}", lastMaxDeltaMonoUsed );

					deltaMonoCount += 50;
				}

				maxDeltaMonoUsed = Math.Max( (int)deltaMonoUsed, (int)maxDeltaMonoUsed );
			}

			// Stored only while an overlay is on. This is why both toggles re-sample the heap when
			// they are switched.
			lastMonoUsed = currMonoUsed;
		}

		// Polls Rewired player 0 every frame for the cheat combo, regardless of whether any
		// overlay is on.
		Player p = ReInput.players.GetPlayer( 0 );
		if ( p != null )
		{
			// Cheat must be held for the whole sequence; releasing it resets progress through the
			// else branch. GetButtonDown is true only on the frame a button goes down, so holding
			// a weapon button counts once.
			if ( p.GetButton( "Cheat" ) )
			{
				// If several buttons go down in the same frame, they are checked in array order,
				// and each one either advances progress or resets it.
				for ( int i = 0; i < CHEAT_SEQUENCE_BUTTONS.Length; i++ )
				{
					if ( p.GetButtonDown( CHEAT_SEQUENCE_BUTTONS[i] ) )
					{
						// Example: the sequence starts with SetWeapon2 twice, so two presses of
						// SetWeapon2 move progress from 0 to 1 to 2. A SetWeapon1 press at that
						// point resets to 0, and that press does not count as the start of a new
						// attempt.
						if ( CHEAT_SEQUENCE_BUTTONS[i] == CHEAT_SEQUENCE[cheatSequenceProgress] )
						{
							cheatSequenceProgress++;
							// The eighth correct press toggles the console open or closed, then
							// progress starts again from 0.
							if ( cheatSequenceProgress >= CHEAT_SEQUENCE.Length )
							{
								if ( DevConsole.Console.isOpen )
								{
									DevConsole.Console.Close();
								}
								else
								{
									DevConsole.Console.Open();
								}
								cheatSequenceProgress = 0;
							}
						}
						else
						{
							// Failed a cheat sequence!
							cheatSequenceProgress = 0;
						}
					}
				}
			}
			else
			{
				// Failed a cheat sequence!
				cheatSequenceProgress = 0;
			}
		}

		// Active only when the bumperwake flag is on and astral projection is on. GetButton stays
		// true while a button is held, so EnableAIs or DisableAIs runs and logs on every frame of
		// the hold. If both buttons are held, next-weapon (wake) wins.
		if ( useBumperForWake && FL_Input.astralProjecting )
		{
			if ( vp_Input.GetButton( "SetNextWeapon" ) )
			{
				EnableAIs();
			}
			else if ( vp_Input.GetButton( "SetPrevWeapon" ) )
			{
				DisableAIs();
			}
		}

	}


	// The one GUI pass: the player's pain HUD, then the console's overlays over it.
	void OnGUI()
	{
		// The pain HUD is drawn only when a player object exists. The console overlays are drawn
		// afterwards so they sit on top of it.
		if ( PlayerPersistence.instance != null )
			PlayerPersistence.instance.GetComponent<FL_PainHUD>().OnGUIManual();
		OnGUIManual();
	}

	//UNITY GUI HE
	public void OnGUIManual()
	{
		int lineCount = 0;
		//If the fps bool is active previously
		if ( showFPS )
			drawFPS( "RAW", deltaTime, lineCount++ );
		if ( showFPS )
			drawFPS( "AVG", avgDeltaTime, lineCount++ );
		if ( showFPS )
			drawFPS( "MAX", lastMaxDeltaTime, lineCount++ );
		if ( showFPS )
			drawFPS( "MED", last100Time, lineCount++);

		if ( showGarbage )
			drawGarbage();

		if ( showGC )
			drawGC();

		if ( showPhys )
			drawFPS( "Physics", physTime, lineCount++ );

		if ( showPhys )
			drawFPS( "Player", characterControllerFrameTime, lineCount++ );

		if ( showInput )
			drawInputState();

		if ( showMotion )
			drawMotionState();
		if ( showMusic )
			drawMusicState( WiseMusic.getLastMusicEvent(), WiseMusic.getLastMusicState(), WiseMusic.getLastPageState(), WiseMusic.getLastOrganization(), WiseMusic.getLastPirates(), WiseMusic.getLastDepth() );

		if ( showAudibility )
			drawAudibility();

		if ( showNPCCount )
			drawNPCCount();
	}

	// Height is in fps lines
	private void drawFPS( string label, float delta, int height )
	{

		float height_factor = Screen.height / 1080f * 10;
		int width = Screen.width;
		int panel_height = Screen.height;

		GUIStyle style = new GUIStyle();
		style.alignment = TextAnchor.UpperLeft;
		style.fontSize = panel_height * 2 / 100;

		Rect rect = new Rect( height_factor * 3.5f, height_factor * 2.5f + style.fontSize * height * 1.5f, width * 0.1f, style.fontSize );

		// Shows the same delta both in milliseconds and as a rate. For example, 0.0125 s becomes
		// 12.5 ms and 80 fps.
		float fps = delta * 1000;

		float fpsInt = 1 / (float)delta;

		string text = label + ": " + string.Format( "{0:0.0} ms ({1:0.} fps)", fps, fpsInt );

		// Draws a black outline by writing the text four times, offset by one pixel diagonally in
		// each direction: (+1,+1), (−1,+1), (−1,−1) and (+1,−1). The final adjustment returns the
		// rect to its original spot for the coloured copy on top.
		style.normal.textColor = Color.black;
		rect.x += 1;
		rect.y += 1;
		GUI.Label( rect, text, style );
		rect.x -= 2;
		GUI.Label( rect, text, style );
		rect.y -= 2;
		GUI.Label( rect, text, style );
		rect.x += 2;
		GUI.Label( rect, text, style );

		// Colour bands use the floored rate: 75 and above is white, 55–74 green, 30–54 yellow, and
		// lower values red. For example, 74.9 fps floors to 74 and shows green.
		if ( Mathf.Floor( fpsInt ) >= 75 )
		{
			style.normal.textColor = Color.white;
		}
		else if ( Mathf.Floor( fpsInt ) >= 55 )
		{
			style.normal.textColor = Color.green;
		}
		else if ( Mathf.Floor( fpsInt ) >= 30 )
		{
			style.normal.textColor = Color.yellow;
		}
		else
		{
			style.normal.textColor = Color.red;
		}

		rect.x -= 1;
		rect.y += 1;
		GUI.Label( rect, text, style );
	}

	private void drawInputState()
	{
		// Uses the same outline and layout as drawFPS but always starts at the top line. The text
		// is a multi-line block of the cursor position from FUI and raw axis values from vp_Input.
		float height_factor = Screen.height / 1080f * 10;
		int width = Screen.width;
		int panel_height = Screen.height;

		GUIStyle style = new GUIStyle();
		style.alignment = TextAnchor.UpperLeft;
		style.fontSize = panel_height * 2 / 100;

		Rect rect = new Rect( height_factor * 3.5f, height_factor * 2.5f, width * 0.1f, style.fontSize );

		string text = string.Empty;

		text += "CURSOR";

		text += " " + FUI.getCursorInputType();

		text += "\n X: " + FUI.currentCursorState.pos.x;

		text += "\n Y: " + FUI.currentCursorState.pos.y;

		text += "\n";

		text += "\nAXES";

		text += "\n Horizontal: " + vp_Input.GetAxisRaw( "Horizontal" );
		text += "\n Vertical: " + vp_Input.GetAxisRaw( "Vertical" );

		text += "\n Mouse X: " + vp_Input.GetAxisRaw( "Mouse X" );
		text += "\n Mouse Y: " + vp_Input.GetAxisRaw( "Mouse Y" );

		text += "\n AP Vertical: " + vp_Input.GetAxisRaw( "Astral Projection Vertical" );

		style.normal.textColor = Color.black;
		rect.x += 1;
		rect.y += 1;
		GUI.Label( rect, text, style );
		rect.x -= 2;
		GUI.Label( rect, text, style );
		rect.y -= 2;
		GUI.Label( rect, text, style );
		rect.x += 2;
		GUI.Label( rect, text, style );

		style.normal.textColor = Color.white;

		rect.x -= 1;
		rect.y += 1;
		GUI.Label( rect, text, style );
	}

	private void drawMotionState()
	{
		float height_factor = Screen.height / 1080f * 10;
		int width = Screen.width;
		int panel_height = Screen.height;

		GUIStyle style = new GUIStyle();
		style.alignment = TextAnchor.UpperLeft;
		style.fontSize = panel_height * 2 / 100;

		Rect rect = new Rect( height_factor * 3.5f, height_factor * 2.5f, width * 0.1f, style.fontSize );

		// Reads the controller from PlayerPersistence.instance with no null check, so this overlay
		// relies on a player existing while showmotion is on.
		FL_FPController fpController = PlayerPersistence.instance.GetComponent<FL_FPController>();

		string text = string.Empty;

		Vector3 throttle = fpController.OnValue_MotorThrottle;

		// The text begins with a newline, so the first drawn line is blank and the throttle values
		// start one line down.
		text += "\nThrottle X: " + throttle.x;
		text += "\nThrottle Y: " + throttle.y;
		text += "\nThrottle Z: " + throttle.z;

		text += "\nGrounded: " + fpController.Grounded;

		style.normal.textColor = Color.black;
		rect.x += 1;
		rect.y += 1;
		GUI.Label( rect, text, style );
		rect.x -= 2;
		GUI.Label( rect, text, style );
		rect.y -= 2;
		GUI.Label( rect, text, style );
		rect.x += 2;
		GUI.Label( rect, text, style );

		style.normal.textColor = Color.white;

		rect.x -= 1;
		rect.y += 1;
		GUI.Label( rect, text, style );
	}

	private void drawMusicState( string musicEvent, string musicState, string pageState, string musicOrganization, string musicPirates, string musicDepth )
	{
		// Formats the six music values passed in by OnGUIManual into one outlined block at the
		// top-left origin.
		float height_factor = Screen.height / 1080f * 10;
		int width = Screen.width;
		int panel_height = Screen.height;

		GUIStyle style = new GUIStyle();
		style.alignment = TextAnchor.UpperLeft;
		style.fontSize = panel_height * 2 / 100;

		Rect rect = new Rect( height_factor * 3.5f, height_factor * 2.5f, width * 0.1f, style.fontSize );

		string text = "Event: " + musicEvent + "\nState: " + musicState + "\nPage State: " + pageState + "\nOrganization: " + musicOrganization + "\nPirates: " + musicPirates + "\nDepth: " + musicDepth;

		style.normal.textColor = Color.black;
		rect.x += 1;
		rect.y += 1;
		GUI.Label( rect, text, style );
		rect.x -= 2;
		GUI.Label( rect, text, style );
		rect.y -= 2;
		GUI.Label( rect, text, style );
		rect.x += 2;
		GUI.Label( rect, text, style );

		style.normal.textColor = Color.white;

		rect.x -= 1;
		rect.y += 1;
		GUI.Label( rect, text, style );
	}

	private void drawAudibility()
	{
		float height_factor = Screen.height / 1080f * 10;
		int width = Screen.width;
		int panel_height = Screen.height;

		GUIStyle style = new GUIStyle();
		style.alignment = TextAnchor.UpperLeft;
		// Uses a font twice the size of the timing lines: 2 × height / 50, which is 43 px at 1080
		// p.
		style.fontSize = panel_height * 2 / 50;

		Rect rect = new Rect( height_factor * 3.5f, height_factor * 2.5f, width * 0.1f, style.fontSize );

		float volume = 0;
		// Shows the loudest audibility record from the last half second of game time, or 0.00 if
		// none is that recent. Example: records at 0.3 s ago with 0.4 and 0.7 s ago with 0.9
		// display as 0.40.
		float time = Time.time - 0.5f;
		foreach ( WiseAudioPropagator.AudibilityRecord record in WiseAudioPropagator.audibilityHistory )
		{
			if ( record.time > time )
			{
				volume = Mathf.Max( volume, record.volume );
			}
		}
		string text = string.Format( "{0:0.00}", volume );

		style.normal.textColor = Color.black;
		rect.x += 1;
		rect.y += 1;
		GUI.Label( rect, text, style );
		rect.x -= 2;
		GUI.Label( rect, text, style );
		rect.y -= 2;
		GUI.Label( rect, text, style );
		rect.x += 2;
		GUI.Label( rect, text, style );

		style.normal.textColor = Color.white;

		rect.x -= 1;
		rect.y += 1;
		GUI.Label( rect, text, style );
	}

	
	private void drawNPCCount()
	{
		float height_factor = Screen.height / 1080f * 10;
		int width = Screen.width;
		int panel_height = Screen.height;

		GUIStyle style = new GUIStyle();
		style.alignment = TextAnchor.UpperLeft;
		style.fontSize = panel_height * 2 / 50;

		Rect rect = new Rect( height_factor * 3.5f, height_factor * 2.5f, width * 0.1f, style.fontSize );

		// Time since the level loaded, split into minutes and zero-padded seconds. For example,
		// 125 s shows as 2:05.
		int totalSeconds = Mathf.FloorToInt( Time.timeSinceLevelLoad );
		int minutes = totalSeconds / 60;
		int seconds = totalSeconds % 60;
		string text = "NPC Count: " + NPCController.all.Count + "\nTime: " + minutes + ":" + String.Format("{0:00}",seconds );

		style.normal.textColor = Color.black;
		rect.x += 1;
		rect.y += 1;
		GUI.Label( rect, text, style );
		rect.x -= 2;
		GUI.Label( rect, text, style );
		rect.y -= 2;
		GUI.Label( rect, text, style );
		rect.x += 2;
		GUI.Label( rect, text, style );

		style.normal.textColor = Color.white;

		rect.x -= 1;
		rect.y += 1;
		GUI.Label( rect, text, style );
	}
	
	// Draw garbage
	private void drawGarbage()
	{
		// Uses a full-screen rect with MiddleLeft alignment, so the AVG/MAX text is vertically
		// centred on the left edge. It uses a single shadow offset two pixels down and right,
		// instead of the four-way outline.
		float height_factor = Screen.height / 1080f * 10;
		int width = Screen.width;
		int panel_height = Screen.height;

		garbageStyle.alignment = TextAnchor.MiddleLeft;
		garbageStyle.fontSize = panel_height * 2 / 50;

		Rect rect = new Rect( height_factor * 3.5f, height_factor * 2.5f, width, panel_height );

		garbageStyle.normal.textColor = Color.black;
		rect.x += 2;
		rect.y += 2;
		GUI.Label( rect, garbageText, garbageStyle );

		garbageStyle.normal.textColor = Color.white;

		rect.x -= 2;
		rect.y -= 2;
		GUI.Label( rect, garbageText, garbageStyle );
	}

	// Draw garbage collection alarm
	private void drawGC()
	{
		// Drawn only while the fading cooldown is above zero. The cooldown value is used directly
		// as the alpha of both the shadow and the text, and the label is centred on the whole
		// screen at 20% of its height.
		if ( showGCCooldown > 0 )
		{
			float height_factor = Screen.height / 1080f * 10;
			int width = Screen.width;
			int panel_height = Screen.height;

			garbageStyle.alignment = TextAnchor.MiddleCenter;
			garbageStyle.fontSize = panel_height * 2 / 10;

			Rect rect = new Rect( 0, 0, width, panel_height );

			garbageStyle.normal.textColor = new Color( 0, 0, 0, showGCCooldown );
			rect.x += 2;
			rect.y += 2;
			GUI.Label( rect, gcText, garbageStyle );

			garbageStyle.normal.textColor = new Color( 1, 1, 1, showGCCooldown );

			rect.x -= 2;
			rect.y -= 2;
			GUI.Label( rect, gcText, garbageStyle );
		}
	}

	#region Commands

	// Commands, read desc. for info
	private static void TimeScale( string sValue )
	{
		float val;
		if ( float.TryParse( sValue, out val ) )
		{
			Time.timeScale = val;
			DevConsole.Console.Log( "Change successful", Color.green );
		}
		else
		{
			DevConsole.Console.LogError( "The entered value is not a valid float value" );
		}
	}

	private static void ShowTime( string args )
	{
		DevConsole.Console.Log( Time.time.ToString() );
	}

	/// <summary>
	/// Walks every registered NPC and acts only on those that are TurretController instances.
	/// ActivateTurrets does the same in reverse.
	/// </summary>
	private static void DeactivateTurrets( string sValue )
	{
		foreach ( NPCController ai in NPCController.all )
		{
			var turret = ai as TurretController;
			if ( turret != null )
			{
				( turret as TurretController ).setSpawnStateInactive();
			}
		}
	}

	/// <summary>
	/// Puts one NPC to sleep by disabling its controller component, locking its RVO agent so local
	/// avoidance stops moving it, and zeroing its rigidbody velocity so it does not drift.
	/// DisableAIs and spawnNPC both use this, and EnableAIs undoes these same three steps.
	/// </summary>
	private static void DisableAI( NPCController ai )
	{
		ai.enabled = false;

		var rvoController = ai.gameObject.GetComponent<Pathfinding.RVO.RVOController>();
		if ( rvoController != null )
		{
			rvoController.locked = true;
		}

		var rb = ai.gameObject.GetComponent<Rigidbody>();
		if ( rb != null )
		{
			rb.velocity = Vector3.zero;
		}

		DevConsole.Console.Log( "Goodnight " + ai.gameObject.name );
	}

	private static void DisableAIs( string sValue = null )
	{
		DevConsole.Console.Log( "Disabling AIs" );
		// Iterates over a copy, so a change to NPCController.all during the loop cannot break the
		// enumeration.
		var all = new List<NPCController>( NPCController.all );
		foreach ( var ai in all )
		{
			DisableAI( ai );
		}
	}

	private static void ToggleDisableNewAIs( string sValue = null )
	{
		disableNewAIs = !disableNewAIs;
		DevConsole.Console.Log( "New NPCs will be " + ( disableNewAIs ? "asleep" : "awake" ) );
	}

	private static void EnableAIs( string sValue = null )
	{
		DevConsole.Console.Log( "Enabling AIs" );
		// Wakes NPCs found by the Enemy tag, not by NPCController.all, and only those whose
		// controller is disabled. npc is used without a null check, so every object tagged Enemy
		// is expected to carry an NPCController.
		var objects = GameObject.FindGameObjectsWithTag( "Enemy" );
		foreach ( var obj in objects )
		{
			var npc = obj.GetComponent<NPCController>();
			if ( !npc.enabled )
			{
				npc.enabled = true;

				var rvoController = npc.gameObject.GetComponent<Pathfinding.RVO.RVOController>();
				if ( rvoController != null )
				{
					rvoController.locked = false;
				}

				var rb = npc.gameObject.GetComponent<Rigidbody>();
				if ( rb != null )
				{
					rb.velocity = Vector3.zero;
				}

				DevConsole.Console.Log( "Good morning " + npc.gameObject.name );
			}
		}
	}

	private static void HideHealth( string sValue = null )
	{
		DevConsole.Console.Log( "Hiding health bars" );
		foreach ( var ai in NPCController.all )
		{
			// Disables only the first HealthBar found under each NPC. Nothing in this class
			// re-enables health bars.
			var healthBar = ai.gameObject.GetComponentInChildren<HealthBar>();
			if ( healthBar != null )
			{
				healthBar.enabled = false;
			}
		}
	}

	private static void Friends( string sValue = null )
	{
		DevConsole.Console.Log( "Making AIs friendly" );
		// Moves every registered NPC onto the player team through setTeam, passing false as the
		// second argument.
		foreach ( var ai in NPCController.all )
		{
			ai.setTeam( NPCController.Team.PLAYER, false );
		}
	}

	private static void ActivateTurrets( string sValue )
	{
		foreach ( NPCController ai in NPCController.all )
		{
			var turret = ai as TurretController;
			if ( turret != null )
			{
				( turret as TurretController ).setSpawnStateActive();
			}
		}
	}

	private static void DisableOxygen( string sValue = null )
	{
		DevConsole.Console.Log( "Disabling Oxygen System" );
		// Oxygen is stopped by disabling the OxygenSupply component; the human command re-enables
		// it.
		var riggedOxygen = PlayerPersistence.instance.GetComponent<OxygenSupply>();
		riggedOxygen.enabled = false;
	}

	public static void Safe( string sValue )
	{
		// Runs the same helpers as hidehealth, no_ai and no_oxy, then makes the player
		// invulnerable as well.
		HideHealth();
		DisableAIs();
		DisableOxygen();
		var player = PlayerPersistence.instance.GetComponent<FL_PlayerDamageHandler>();
		player.invulnerable = true;
	}

	private static void StartFramerateTests( string sValue )
	{
		// FindObjectOfType returns null when the scene has no FramerateTest, so this command
		// expects one to be present.
		FramerateTest test = FindObjectOfType<FramerateTest>();
		test.StartTesting();
	}

	private static void NewMap( string sValue )
	{
		// Clears the campaign map before repopulating it; populateMap is called with false.
		Campaign.instance.clearMap();
		Campaign.instance.populateMap( false );
	}

	private static void ToggleHUD( string sValue )
	{
		// These toggles flip static hide flags owned by the HUD and weapon camera classes; those
		// classes decide what the flags do.
		FL_NewHUD.hideCheat = !FL_NewHUD.hideCheat;
	}

	private static void ToggleWeapon( string sValue )
	{
		DrawManualCamera.hideCheat = !DrawManualCamera.hideCheat;
	}

	private static void TogglePrompts( string sValue )
	{
		allowPrompts = !allowPrompts;
	}

	private static void MoveScale( string sValue )
	{
		float val;
		if ( float.TryParse( sValue, out val ) )
		{
			// Stores the parsed factor as the movement input scale; a non-number is rejected and
			// the value is left as it was.
			FL_Input.moveInputScale = val;
			DevConsole.Console.Log( "Change successful", Color.green );
		}
		else
		{
			DevConsole.Console.LogError( "The entered value is not a valid float value" );
		}
	}

	private static void ToggleOversmooth( string sValue )
	{
		FL_Input.oversmoothedLook = !FL_Input.oversmoothedLook;
	}

	private static void FarClip( string sValue )
	{
		float val;
		if ( float.TryParse( sValue, out val ) )
		{
			// The camera comes from the FL_FPCamera in the player's children. If that camera is
			// null, nothing is changed and nothing is logged. The log shows both the old and new
			// distances.
			var eye = PlayerPersistence.instance.GetComponentInChildren<FL_FPCamera>().Camera;
			if ( eye != null )
			{
				float old = eye.farClipPlane;
				
				eye.farClipPlane = val;
				DevConsole.Console.Log( "Changed far clip plane from " + old + " to " + val, Color.green );
			}
		}
		else
		{
			DevConsole.Console.LogError( "The entered value is not a valid float value" );
		}
	}

	private static void God( string sValue )
	{
		// God sets invulnerability and turns off oxygen through DisableOxygen. Human reverses both
		// flags directly.
		var player = PlayerPersistence.instance.GetComponent<FL_PlayerDamageHandler>();
		player.invulnerable = true;
		DisableOxygen();
	}

	private static void Human( string sValue )
	{
		var player = PlayerPersistence.instance.GetComponent<FL_PlayerDamageHandler>();
		player.invulnerable = false;
		var riggedOxygen = PlayerPersistence.instance.GetComponent<OxygenSupply>();
		riggedOxygen.enabled = true;
	}

	private static void Die( string sValue )
	{
		var player = PlayerPersistence.instance.GetComponent<FL_PlayerDamageHandler>();

		var cam = Campaign.instance;
		// Inside a mission, or when there is no campaign, the player dies through real damage.
		// Invulnerability is removed, health is set to 1, and the floor is lowered to 0 so the 1
		// point of KillZone damage can take health to zero. Outside a mission, the campaign's
		// out-of-mission death path runs instead.
		if ( cam == null || cam.inMission )
		{
			player.invulnerable = false;
			player.CurrentHealth = 1;
			player.minHealth = 0;
			player.Damage( new FL_DamageInfo( player.CurrentHealth, null, null, vp_DamageInfo.DamageType.KillZone, null ) );
		}
		else
		{
			cam.handleOutOfMissionDeath( "console", "cheat" );
		}
	}

	/// <summary>
	/// Set by Ghost just before it zeroes gravity, and restored by Meat. Running ghost twice stores
	/// 0 on the second call, and meat then restores 0.
	/// </summary>
	static float previousPhysicsGravityModifier = 0;

	private static void Ghost( string sValue )
	{
		var player = PlayerPersistence.instance.GetComponent<FL_FPController>();
		// Ghost moves the player onto the Vista layer, turns on the free-fly motor and removes
		// gravity. Meat puts the player back on LocalPlayer, turns free-fly off and restores the
		// saved gravity modifier.
		player.gameObject.layer = LayerMask.NameToLayer( "Vista" );
		Debug.Log( player.CharacterController.detectCollisions );
		player.MotorFreeFly = true;
		previousPhysicsGravityModifier = player.PhysicsGravityModifier;
		player.PhysicsGravityModifier = 0;
	}

	private static void Meat( string sValue )
	{
		var player = PlayerPersistence.instance.GetComponent<FL_FPController>();
		player.gameObject.layer = LayerMask.NameToLayer( "LocalPlayer" );
		player.MotorFreeFly = false;
		player.PhysicsGravityModifier = previousPhysicsGravityModifier;
	}

	private static void AstralProjection( string sValue )
	{
		FL_Input.astralProjecting = !FL_Input.astralProjecting;
	}

	private static void fov( string sValue )
	{
		float newFov;
		// A numeric argument is clamped to the 1–179 range and saved to options, so 200 becomes
		// 179. An empty or non-numeric argument only reports the current value.
		if ( float.TryParse( sValue, out newFov ) )
		{
			Options.instance.fov = Mathf.Clamp( newFov, 1, 179 );
			Options.instance.Save();

			DevConsole.Console.Log( "Vertical FOV set to " + Options.instance.fov, Color.green );
		}
		else
		{
			DevConsole.Console.Log( "Vertical FOV is " + Options.instance.fov );
		}
	}



	private static void FPS( string sValue )
	{
		showFPS = !showFPS;
	}

	private static void toggleGarbage( string sValue )
	{
		// Besides flipping the flag, this re-samples the heap and shows a waiting message. Update
		// replaces that message when the next 50-frame window closes.
		showGarbage = !showGarbage;
		lastMonoUsed = UnityEngine.Profiling.Profiler.GetMonoUsedSizeLong();
		garbageText = "Please wait...";
	}

	private static void toggleGC( string sValue )
	{
		// Each toggle restarts the collection count from zero and clears any alarm that is fading.
		showGC = !showGC;
		gcCount = 0;
		lastMonoUsed = UnityEngine.Profiling.Profiler.GetMonoUsedSizeLong();
		gcText = string.Empty;
		showGCCooldown = 0;
	}

	private static void gc( string sValue )
	{
		// Forces a collection. If showgc is on and the used heap shrinks, the next Update treats
		// the drop as a GC and raises the alarm.
		GC.Collect();
	}

	private static void togglePhys( string sValue )
	{
		showPhys = !showPhys;
	}

	private static void toggleShowInput( string sValue )
	{
		showInput = !showInput;
	}

	private static void toggleShowMotion( string sValue )
	{
		showMotion = !showMotion;
	}

	private static void toggleShowMusic( string sValue )
	{
		showMusic = !showMusic;
	}

	private static void toggleShowSoftCursor( string sValue )
	{
		showSoftCursor = !showSoftCursor;
	}

	private static void toggleShowAudibility( string sValue )
	{
		showAudibility = !showAudibility;
	}

	private static void ToggleNPCCount( string sValue )
	{
		showNPCCount = !showNPCCount;
	}

	private static void ToggleTydyDLC( string sValue )
	{
		// Flips the debug purchase flag held by PlatformManager.Instance; this command prints
		// nothing.
		PlatformManager.Instance.tydyPurchasedDebug = !PlatformManager.Instance.tydyPurchasedDebug;
	}

	private static void SysInfo( string sValue )
	{
		// Logs one line per SystemInfo property, each prefixed with the property name in brackets.
		DevConsole.Console.Log( "[batteryLevel] " + SystemInfo.batteryLevel );
		DevConsole.Console.Log( "[batteryStatus] " + SystemInfo.batteryStatus );
		DevConsole.Console.Log( "[copyTextureSupport] " + SystemInfo.copyTextureSupport );
		DevConsole.Console.Log( "[deviceModel] " + SystemInfo.deviceModel );
		DevConsole.Console.Log( "[deviceName] " + SystemInfo.deviceName );
		DevConsole.Console.Log( "[deviceType] " + SystemInfo.deviceType );
		DevConsole.Console.Log( "[deviceUniqueIdentifier] " + SystemInfo.deviceUniqueIdentifier );
		DevConsole.Console.Log( "[graphicsDeviceID] " + SystemInfo.graphicsDeviceID );
		DevConsole.Console.Log( "[graphicsDeviceName] " + SystemInfo.graphicsDeviceName );
		DevConsole.Console.Log( "[graphicsDeviceType] " + SystemInfo.graphicsDeviceType );
		DevConsole.Console.Log( "[graphicsDeviceVendor] " + SystemInfo.graphicsDeviceVendor );
		DevConsole.Console.Log( "[graphicsDeviceVendorID] " + SystemInfo.graphicsDeviceVendorID );
		DevConsole.Console.Log( "[graphicsDeviceVersion] " + SystemInfo.graphicsDeviceVersion );
		DevConsole.Console.Log( "[graphicsMemorySize] " + SystemInfo.graphicsMemorySize );
		DevConsole.Console.Log( "[graphicsMultiThreaded] " + SystemInfo.graphicsMultiThreaded );
		DevConsole.Console.Log( "[graphicsShaderLevel] " + SystemInfo.graphicsShaderLevel );
		DevConsole.Console.Log( "[graphicsUVStartsAtTop] " + SystemInfo.graphicsUVStartsAtTop );
		DevConsole.Console.Log( "[maxCubemapSize] " + SystemInfo.maxCubemapSize );
		DevConsole.Console.Log( "[maxTextureSize] " + SystemInfo.maxTextureSize );
		DevConsole.Console.Log( "[npotSupport] " + SystemInfo.npotSupport );
		DevConsole.Console.Log( "[operatingSystem] " + SystemInfo.operatingSystem );
		DevConsole.Console.Log( "[operatingSystemFamily] " + SystemInfo.operatingSystemFamily );
		DevConsole.Console.Log( "[processorCount] " + SystemInfo.processorCount );
		DevConsole.Console.Log( "[processorFrequency] " + SystemInfo.processorFrequency );
		DevConsole.Console.Log( "[processorType] " + SystemInfo.processorType );
		DevConsole.Console.Log( "[supportedRenderTargetCount] " + SystemInfo.supportedRenderTargetCount );
		DevConsole.Console.Log( "[supports2DArrayTextures] " + SystemInfo.supports2DArrayTextures );
		DevConsole.Console.Log( "[supports3DRenderTextures " + SystemInfo.supports3DRenderTextures );
		DevConsole.Console.Log( "[supports3DTextures] " + SystemInfo.supports3DTextures );
		DevConsole.Console.Log( "[supportsAccelerometer] " + SystemInfo.supportsAccelerometer );
		DevConsole.Console.Log( "[supportsAsyncCompute] " + SystemInfo.supportsAsyncCompute );
		DevConsole.Console.Log( "[supportsAudio] " + SystemInfo.supportsAudio );
		DevConsole.Console.Log( "[supportsComputeShaders] " + SystemInfo.supportsComputeShaders );
		DevConsole.Console.Log( "[supportsCubemapArrayTextures] " + SystemInfo.supportsCubemapArrayTextures );
		DevConsole.Console.Log( "[supportsGPUFence] " + SystemInfo.supportsGPUFence );
		DevConsole.Console.Log( "[supportsGyroscope] " + SystemInfo.supportsGyroscope );
		DevConsole.Console.Log( "[supportsImageEffects] " + SystemInfo.supportsImageEffects );
		DevConsole.Console.Log( "[supportsInstancing] " + SystemInfo.supportsInstancing );
		DevConsole.Console.Log( "[supportsLocationService] " + SystemInfo.supportsLocationService );
		DevConsole.Console.Log( "[supportsMotionVectors] " + SystemInfo.supportsMotionVectors );
		DevConsole.Console.Log( "[supportsMultisampledTextures] " + SystemInfo.supportsMultisampledTextures );
		DevConsole.Console.Log( "[supportsRawShadowDepthSampling] " + SystemInfo.supportsRawShadowDepthSampling );
		DevConsole.Console.Log( "[supportsRenderToCubemap] " + SystemInfo.supportsRenderToCubemap );
		DevConsole.Console.Log( "[supportsShadows] " + SystemInfo.supportsShadows );
		DevConsole.Console.Log( "[supportsSparseTextures] " + SystemInfo.supportsSparseTextures );
		DevConsole.Console.Log( "[supportsTextureWrapMirrorOnce] " + SystemInfo.supportsTextureWrapMirrorOnce );
		DevConsole.Console.Log( "[supportsVibration] " + SystemInfo.supportsVibration );
		DevConsole.Console.Log( "[systemMemorySize] " + SystemInfo.systemMemorySize );
		DevConsole.Console.Log( "[usesReversedZBuffer] " + SystemInfo.usesReversedZBuffer );
	}

	private static void Lights( string sValue )
	{
		// Uses the first ShipLightingManager found and warns if there is more than one. Arguments
		// 0 to 5 pick dark, normal, flicker, red, super dark or full bright; any other text
		// changes nothing and logs nothing.
		ShipLightingManager[] SLM = FindObjectsOfType( typeof( ShipLightingManager ) ) as ShipLightingManager[];
		if ( SLM.Length == 0 )
		{
			DevConsole.Console.Log( "Ship Lighting Manager Not Found" );
			return;
		}
		if ( SLM.Length > 1 )
			DevConsole.Console.Log( "Warning - More than one Lighting Manager Found." );
		ShipLightingManager LM = SLM[0];

		if ( sValue == "0" )
		{
			LM.MakeShipDark();
		}
		if ( sValue == "1" )
		{
			LM.MakeShipNormal();
		}
		if ( sValue == "2" )
		{
			LM.MakeShipFlicker();
		}
		if ( sValue == "3" )
		{
			LM.MakeShipRed();
		}
		if ( sValue == "4" )
		{
			LM.MakeShipSuperDark();
		}
		if ( sValue == "5" )
		{
			LM.MakeShipFullBright();
		}
	}

	private static void Shot( string sValue )
	{
		GameObject player = GameObject.FindGameObjectWithTag( "Player" );
		Scene scene = SceneManager.GetActiveScene();

		// Clears the console and then logs the scene name and player position, so those two lines
		// are visible when the screenshot is captured.
		DevConsole.Console.ExecuteCommand( "clear" );
		DevConsole.Console.Log( scene.name );
		DevConsole.Console.Log( player.transform.position );

		// The timestamp uses dashes between the time parts because colons are not allowed in
		// Windows file names. The file goes into persistentDataPath, joined with a backslash.
		string time = DateTime.Now.ToString( "MMM-dd HH-mm-ss" );

		ScreenCapture.CaptureScreenshot( Application.persistentDataPath + "\\Screenshot " + time + ".png" );
	}

	private static void Colors( string sValue )
	{
		// Uses the first ShipMaterialSelector found and passes the raw argument to SetColor, which
		// interprets it.
		ShipMaterialSelector[] SMS = FindObjectsOfType( typeof( ShipMaterialSelector ) ) as ShipMaterialSelector[];
		if ( SMS.Length == 0 )
		{
			DevConsole.Console.Log( "Ship Material Selector Not found" );
			return;
		}
		if ( SMS.Length > 1 )
			DevConsole.Console.Log( "Warning - More than one Ship Material Selectors not found." );
		ShipMaterialSelector shipMat = SMS[0];
		shipMat.SetColor( sValue );
	}



	private static void AllWeapons( string sValue )
	{
		// Same as justguns followed by ammo.
		AllWeaponsNoAmmo( sValue );
		Ammo();
	}

	private static void AllWeaponsNoAmmo( string sValue )
	{
		FL_WeaponHandler handler = PlayerPersistence.instance.GetComponent<FL_WeaponHandler>();
		// Setting ignoreSlots on the weapon handler is the only step behind "all weapons"; no
		// weapon items are added here.
		handler.ignoreSlots = true;
	}

	private static void AllUpgrades( string sValue )
	{
		// Crafts every upgrade that is neither crafted nor marked isProgress and records its
		// level. It then adds ammo and rebuilds the loadout screen if one is open, so the new
		// upgrades appear there.
		Upgrades upgrades = PlayerPersistence.instance.GetComponent<Upgrades>();

		foreach ( Upgrade u in upgrades.upgrades )
		{
			if ( !u.crafted && !u.isProgress )
			{
				u.craft( PlayerPersistence.instance, Campaign.instance, false );
				upgrades.levels.set( u );
			}
		}

		Ammo();
		if ( LoadoutScreenV2.instance != null )
		{
			LoadoutScreenV2.instance.buildElements();
		}

	}

	private static void USA( string sValue )
	{
		// Runs god, then guns; both handlers ignore their argument, so null is passed.
		God( null );
		AllWeapons( null );
	}

	private static void Ammo( string sValue = null )
	{
		FL_PlayerInventory inventory = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>();

		// Requests 900 units of every ammo type in the inventory through TryGiveUnits.
		foreach ( AmmoItem ammo in inventory.ammoTypes )
		{
			inventory.TryGiveUnits( ammo, 900 );
		}
	}

	private static void FoodAndFuel( string sValue )
	{
		FL_PlayerInventory inventory = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>();
		// Unit types are looked up by name; each call requests 999 units.
		inventory.TryGiveUnits( inventory.GetUnitType( "Fuel" ), 999 );
		inventory.TryGiveUnits( inventory.GetUnitType( "Food" ), 999 );
		inventory.TryGiveUnits( inventory.GetUnitType( "Warp" ), 999 );
	}

	private static void Merits( string sValue )
	{
		int amount;
		// Uses the parsed integer when there is one, otherwise 99. A negative number is passed
		// through unchanged to ChangeMerits.
		if ( int.TryParse( sValue, out int tryAmount ) )
		{
			amount = tryAmount;
		}
		else
		{
			amount = 99;
		}

		var player = PlayerPersistence.instance.GetComponent<FL_FPPlayerEventHandler>();
		player.ChangeMerits.Try.Invoke( amount );
	}

	private static void Difficulty( string sValue )
	{
		int val;
		// The difficulty changes only for integers from 0 to 4 while a campaign exists. The
		// current value is logged in every case, for example "7" leaves it unchanged and just
		// reports it.
		if ( int.TryParse( sValue, out val ) && val >= 0 && val <= 4 && Campaign.instance != null )
		{
			Campaign.instance.difficulty = (Campaign.Difficulty)val;
		}

		DevConsole.Console.Log( "difficulty = " + Campaign.instance.difficulty + " (" + (int)Campaign.instance.difficulty + ")" );
	}

	private static void Version( string sValue )
	{
		List<string> report = new List<string>();
		report.Add( "Application Version: " + Application.version );
		report.Add( "Build GUID: " + Application.buildGUID );
		report.Add( "Analytics Build ID: " + Analytics.getBuildID() );
		// The protocol line always prints the fixed number 1.
		report.Add( "Analytics Protocol: " + 1 );
		report.Add( "Unity Version: " + Application.unityVersion );
		showReport( report, "Version report" );
	}

	private static void Id( string sValue )
	{
		List<string> report = new List<string>();
		// Prints the analytics player id and the current campaign attempt's guid, and copies both
		// to the clipboard through showReport.
		report.Add( "Player: " + Analytics.playerGUID );
		report.Add( "Campaign Attempt: " + Campaign.instance.guid );
		showReport( report, "IDs" );
	}

	private static void showReport( List<string> report, string title )
	{
		// Joins the lines with newlines, copies the result to the system clipboard, then logs them
		// inside a box of '#' characters. The border is four characters longer than the longest
		// line: for example, a 20-character line gives a 24-character row.
		string all = string.Empty;
		int max = 0;
		foreach ( string item in report )
		{
			if ( all.Length > 0 )
			{
				all += "\n";
			}
			all += item;
			max = Mathf.Max( max, item.Length );
		}
		GUIUtility.systemCopyBuffer = all;

		string row = string.Empty;
		for ( int i = 0; i < max + 4; i++ )
		{
			row += "#";
		}

		DevConsole.Console.Log( row );
		foreach ( string item in report )
		{
			DevConsole.Console.Log( "# " + item );
		}
		DevConsole.Console.Log( row );
		DevConsole.Console.Log( title + " copied to clipboard." );
	}

	private static void PlayTime( string sValue )
	{
		// Splits the campaign play time into hours, minutes and seconds. For example, 3725 s
		// becomes 1h 2m 5s.
		int totalSeconds = Mathf.FloorToInt( Campaign.instance.getPlayTime() );
		int totalMinutes = totalSeconds / 60;
		int totalHours = totalMinutes / 60;
		DevConsole.Console.Log( totalHours + "h " + totalMinutes % 60 + "m " + totalSeconds % 60 + "s" );
	}

	private static void CycleCharacterTraits( string sValue )
	{
		var character = PlayerPersistence.instance.GetComponent<Character>();
		var campaign = Campaign.instance;

		// Finds the player's last trait in the campaign trait list and starts from the entry after
		// it, wrapping at the end. It then assigns three consecutive traits. With five traits and
		// the last one at index 4, the new set is indexes 0, 1 and 2. If the player has no traits,
		// or the last one is not in the list, it starts at 0.
		int next = 0;
		if ( character.data.traits != null && character.data.traits.Count > 0 )
		{
			var last = character.data.traits[character.data.traits.Count - 1];
			for ( int i = 0; i < campaign.characterTraits.traits.Length; i++ )
			{
				if ( campaign.characterTraits.traits[i] == last )
				{
					next = ( i + 1 ) % campaign.characterTraits.traits.Length;
					break;
				}
			}
		}

		List<CharacterTrait> traits = new List<CharacterTrait>();
		for ( int i = 0; i < 3; i++ )
		{
			traits.Add( campaign.characterTraits.traits[next] );
			next = ( next + 1 ) % campaign.characterTraits.traits.Length;
		}

		character.data.traits = traits;
	}


	private static void Junk( string sValue )
	{
		FL_PlayerInventory inventory = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>();
		// Requests 9999 units of each of five material types, looked up by name.
		inventory.TryGiveUnits( inventory.GetUnitType( "BioMass" ), 9999 );
		inventory.TryGiveUnits( inventory.GetUnitType( "CPU" ), 9999 );
		inventory.TryGiveUnits( inventory.GetUnitType( "EnergyCell" ), 9999 );
		inventory.TryGiveUnits( inventory.GetUnitType( "Plastic" ), 9999 );
		inventory.TryGiveUnits( inventory.GetUnitType( "Duranium" ), 9999 );
	}

	private static void Heart( string sValue )
	{
		FL_PlayerInventory inventory = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>();
		// Requests 999 units of the unit type named Resurrect.
		inventory.TryGiveUnits( inventory.GetUnitType( "Resurrect" ), 999 );
	}

	private static void SpawnNPC( string sValue )
	{
		// Loads every NPCController prefab under Resources/NPCs and spawns the first one whose
		// name matches the argument, ignoring case. If no name matches, including an empty
		// argument, it lists every available name instead.
		NPCController[] monsters = Resources.LoadAll<NPCController>( "NPCs" );

		//spawn monsters by name
		foreach ( NPCController monster in monsters )
		{
			if ( monster.name.ToLower() == sValue.ToLower() )
			{
				spawnNPC( monster );
				return;
			}
		}

		//couldn't find the monster we wanted so list monsters
		foreach ( NPCController monster in monsters )
		{
			DevConsole.Console.Log( monster.name );
		}
	}

	private static void Pickup( string sValue )
	{
		UnityEngine.Object[] pickups = Resources.LoadAll( "Pickups" );

		//spawn all the pickups	
		if ( sValue.ToLower() == "all" )
		{
			foreach ( UnityEngine.Object pickup in pickups )
			{
				UnityEngine.Object.Instantiate( pickup, PlayerPersistence.instance.transform.position + PlayerPersistence.instance.transform.forward * ( 2 + UnityEngine.Random.value ) + PlayerPersistence.instance.transform.right * ( .5f - UnityEngine.Random.value ) + PlayerPersistence.instance.transform.up * ( .5f - UnityEngine.Random.value ), PlayerPersistence.instance.transform.rotation );
			}

			return;
		}

		//spawn the proper pickup
		foreach ( UnityEngine.Object pickup in pickups )
		{
			if ( pickup.name.ToLower() == sValue.ToLower() )
			{
				UnityEngine.Object.Instantiate( pickup, PlayerPersistence.instance.transform.position + PlayerPersistence.instance.transform.forward * 3, PlayerPersistence.instance.transform.rotation );
				return;
			}
		}

		//couldn't find the pickup we wanted so list pickups
		foreach ( UnityEngine.Object pickup in pickups )
		{
			DevConsole.Console.Log( pickup.name );
		}
	}

	private static void spawnNPC( NPCController controller )
	{
		// BombSlugController prefabs are placed 5 m away and everything else 3 m away. The
		// position follows the full camera direction, including pitch, but the rotation uses the
		// flattened forward, so the NPC stands upright facing away from the camera. For example,
		// looking 45° down places a regular NPC about 2.1 m ahead and 2.1 m below the eye.
		float distance;
		if ( controller is BombSlugController )
		{
			distance = 5;
		}
		else
		{
			distance = 3;
		}

		FL_FPCamera cam = PlayerPersistence.instance.GetComponentInChildren<FL_FPCamera>();
		Vector3 forward = cam.transform.forward;
		forward.y = 0;
		forward.Normalize();
		GameObject obj = (GameObject)GameObject.Instantiate( controller.gameObject, cam.transform.position + cam.transform.forward * distance, Quaternion.LookRotation( forward, Vector3.up ) );
		if ( obj != null )
		{
			// The onSpawn event is sent first and the newsafe sleep is applied after it, so a
			// spawned NPC is put to sleep only after its spawn handling has run.
			UnityEngine.EventSystems.ExecuteEvents.Execute( obj, new SpawnEventData( UnityEngine.EventSystems.EventSystem.current, null ), FL_Events.onSpawn );
			if ( disableNewAIs )
			{
				var npc = obj.GetComponent<NPCController>();
				if ( npc != null )
				{
					DisableAI( npc );
				}
			}
		}
	}

	private static void SpoofPart( string sValue )
	{
		FL_PlayerInventory inventory = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>();
		// The explicit cast throws InvalidCastException when the named unit exists but is not a
		// PartItem; a null lookup passes through as null.
		PartItem part = (PartItem)inventory.GetUnitType( sValue );

		FL_NewHUD hud = PlayerPersistence.instance.GetComponent<FL_NewHUD>();
		hud.spoofFeaturedPart = part;
	}

	private static void DevSave( string sValue )
	{
	}
	private static void DevLoad( string sValue )
	{
	}

	private static void EnableAnalytics( string sValue )
	{
		Analytics.enableTestAnalytics();
		DevConsole.Console.Log( "Test Analytics Enabled" );
	}

	private static void SetCampaignMode( string sValue )
	{
		if ( sValue == null || sValue == string.Empty )
		{
			DevConsole.Console.Log( "Campaign mode is: " + Campaign.mode.internalName );
		}
		else
		{
			CampaignMode mode = Campaign.instance.getModeByName( sValue );

			if ( mode != null )
			{
				Campaign.instance.setMode( mode );
				DevConsole.Console.Log( "Campaign mode set to: " + Campaign.mode.internalName );
			}
			else
			{
				DevConsole.Console.Log( "Campaign mode: " + sValue + " not found." );
			}
		}
	}

	private static void Win( string sValue )
	{
		Campaign.instance.complete();
		CampaignDialog.instance.flags.Add( "want_cutscene_end" );
		Campaign.instance.loadFlowSequence( "Loading" );
	}

	private static void WinFast( string sValue )
	{
		Campaign.instance.complete();
		Campaign.instance.loadMainMenu( true );
	}

	private static void UnlockChallenges( string sValue )
	{
		// There is no matching command to lock the challenges again; the flag stays set until
		// something else clears it.
		challengesUnlocked = true;
	}

	private static void BACSPrompt( string sValue )
	{
		var eventSystem = PlayerPersistence.instance.GetComponent<FL_FPPlayerEventHandler>();
		// Sends the raw argument text as an overlay message through the player's event handler.
		eventSystem.OverlayInfo.Send( new OverlayInfo( sValue ) );
	}

	private static void Open( string sValue )
	{
		// open switches scenes directly through SceneManager; load below goes through
		// LoadScreen.instance instead.
		SceneManager.LoadScene( sValue );
	}

	private static void Load( string sValue )
	{
		LoadScreen.instance.loadScene( sValue );
	}

	private static void GetPart( string sValue )
	{
		// Works only when the current location is a level location. It gives the featured part
		// plus one fuel and one food, marks the first unfinished tutorial location whose
		// guaranteed item is that part, counts a level attempt for the campaign and the character,
		// and then starts the Loading flow.
		LevelCampaignLocation loc = Campaign.instance.currentLocation as LevelCampaignLocation;
		if ( loc != null )
		{
			FL_PlayerInventory inventory = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>();
			if ( loc.levelInstance.getFeaturedPart() != null )
			{
				inventory.TryGiveUnits( loc.levelInstance.getFeaturedPart(), 1 );
				inventory.TryGiveUnits( inventory.GetUnitType( "Fuel" ), 1 );
				inventory.TryGiveUnits( inventory.GetUnitType( "Food" ), 1 );
			}

			Campaign.TutorialLocation tutLoc = Campaign.instance.tutorialLocations.Find( x => !x.completed && x.guaranteedItem == loc.levelInstance.getFeaturedPart() );
			if ( tutLoc != null )
			{
				tutLoc.completed = true;
			}

			Campaign.instance.levelAttempts++;
			Campaign.instance.characterLevelAttempts++;

			Campaign.instance.loadFlowSequence( "Loading" );
		}
	}

	private static void SetVolume( string sValue )
	{
		// Stores the parsed value without clamping it to the 0–100 range in the help text.
		// float.Parse throws on text that is not a number, so nothing is saved in that case. The
		// music command works the same way.
		Options.instance.volume = float.Parse( sValue );
		Options.instance.Save();
	}


	private static void SetMusicVolume( string sValue )
	{
		Options.instance.musicVolume = float.Parse( sValue );
		Options.instance.Save();
	}

	private static void TogglePower( string sValue )
	{
		// Any power state other than LOW switches to LOW, and LOW switches back to NORMAL, so
		// repeated calls alternate between the two.
		if ( PowerTerminal.powerState != PowerTerminal.PowerState.LOW )
		{
			PowerTerminal.instance.setState( PowerTerminal.PowerState.LOW, false );
		}
		else
		{
			PowerTerminal.instance.setState( PowerTerminal.PowerState.NORMAL, false );
		}
	}

	private static void DebugMissingRooms( string sValue )
	{
		// Flips a static flag on WiseAudioPropagator and logs the new state.
		WiseAudioPropagator.debugMissingRooms = !WiseAudioPropagator.debugMissingRooms;
		DevConsole.Console.Log( "Audio prop missing room debugging :" + ( WiseAudioPropagator.debugMissingRooms ? " enabled" : " disabled" ) );
	}

	private static void DebugAudio( string sValue )
	{
		// Looks the object up by exact name with GameObject.Find. It toggles detailed debugging on
		// that object's own propagator and logs which of the three outcomes happened.
		GameObject obj = GameObject.Find( sValue );
		if ( obj != null )
		{
			WiseAudioPropagator propagator = obj.GetComponent<WiseAudioPropagator>();
			if ( propagator != null )
			{
				propagator.detailedDebug = !propagator.detailedDebug;
				DevConsole.Console.Log( "Debug audio for object " + obj.name + " :" + ( propagator.detailedDebug ? " enabled" : " disabled" ) );
			}
			else
			{
				DevConsole.Console.Log( "No audio propagator on object: " + sValue );
			}
		}
		else
		{
			DevConsole.Console.Log( "Can't find object: " + sValue );
		}
	}

	private static void GetFullMap( string sValue )
	{
		var eventSystem = PlayerPersistence.instance.GetComponent<FL_FPPlayerEventHandler>();
		// The full map is always granted. The hacked map is also granted when the argument is
		// empty or parses as true, so "false" grants only the full map. Any other text makes
		// bool.Parse throw after the full map has already been set.
		eventSystem.HasFullMap.Set(true);
		if ( sValue == string.Empty || bool.Parse( sValue ) )
		{
			eventSystem.HasHackedMap.Set(true);
		}
		DevConsole.Console.Log( "Map downloaded" );
	}

	private static void TogglePauseMap( string sValue )
	{
		var eventSystem = PlayerPersistence.instance.GetComponent<FL_FPPlayerEventHandler>();
		eventSystem.TogglePauseFullscreenMap.Send();
		DevConsole.Console.Log( "Toggled map pause" );
	}

	private static void SpoofHackSkill( string sValue )
	{
		var eventSystem = PlayerPersistence.instance.GetComponent<FL_FPPlayerEventHandler>();
		// The argument is parsed once for the event and again for the log message, so both show
		// the same value.
		eventSystem.SpoofHackSkill.Send(int.Parse(sValue));
		DevConsole.Console.Log( "Hack skill set to " + int.Parse( sValue ) );
	}

	private static void ToggleBumperWake( string sValue )
	{
		// Logs what the bumpers do after the flip: they either wake NPCs or keep controlling roll
		// while in astral projection.
		useBumperForWake = !useBumperForWake;
		if ( useBumperForWake )
		{
			DevConsole.Console.Log( "Bumpers wake NPCs in AP mode" );
		}
		else
		{
			DevConsole.Console.Log( "Bumpers control roll in AP mode" );
		}
	}

	private static void GetLevelSeed( string sValue )
	{
		// Three cases: no generator means the player is not in a mission, a negative seed is
		// reported as not set, and otherwise the seed value is printed.
		if ( LevelGenerator.getCurrent() != null )
		{
			if ( LevelGenerator.getCurrent().seed >= 0 )
			{
				DevConsole.Console.Log( "Current seed = " + LevelGenerator.getCurrent().seed );
			}
			else
			{
				DevConsole.Console.Log( "Current seed not set" );
			}
		}
		else
		{
			DevConsole.Console.Log( "Enter a mission to set a seed" );
		}
	}

	private static void SetLevelSeed( string sValue )
	{
		// Stores the parsed seed in the static levelSeed; int.Parse throws on text that is not an
		// integer.
		levelSeed = int.Parse( sValue );
	}

	private static void ClearAchievements( string sValue )
	{
		if ( Achievements.instance != null )
		{
			Achievements.instance.clearAll();
		}
	}

	private static void Rumble( string sValue )
	{
		// The first word is the motor index and the optional second word is the strength, which
		// defaults to 1.0. For example, "1 0.5" sets motor 1 to half strength. The last active
		// joystick is used; an Xbox One gamepad extension gets the index cast to its motor type,
		// and any other joystick gets the plain index.
		string[] args = sValue.Split( ' ' );
		int motorIndex = 0;
		float rumbleAmount = 1.0f;

		if ( args.Length > 0 )
		{
			motorIndex = int.Parse( args[0] );
		}
		if ( args.Length > 1 )
		{
			rumbleAmount = float.Parse( args[1] );
		}

		Player p = ReInput.players.GetPlayer( 0 );
		Joystick joystick = p.controllers.GetLastActiveController( ControllerType.Joystick ) as Joystick;
		Debug.Log( "Rumble motor = " + motorIndex + " amt = " + rumbleAmount );
		if ( joystick != null )
		{
			var xboxJoystick = joystick.GetExtension<Rewired.Platforms.XboxOne.XboxOneGamepadExtension>();
			if ( xboxJoystick != null )
			{
				xboxJoystick.SetVibration( (Rewired.Platforms.XboxOne.XboxOneGamepadMotorType)motorIndex, rumbleAmount );
			}
			else
			{
				joystick.SetVibration( motorIndex, rumbleAmount );
			}
		}
	}

	private static void PitchShaping( string sValue )
	{
		if ( Options.instance != null )
		{
			// Stores the parsed integer in options and saves it; nothing happens if no Options
			// instance exists.
			Options.instance.gamepadPitchShaping = int.Parse( sValue );
			Options.instance.Save();
			DevConsole.Console.Log( "Pitch shaping set to " + int.Parse( sValue ) );
		}
	}

	private static void PixelLights( string sValue )
	{
		// With no argument, this only reports the current count. With an argument, it logs the
		// count before and after setting the parsed value.
		if ( sValue == null || sValue.Length == 0 )
		{
			DevConsole.Console.Log( "Pixel Light Count: " + QualitySettings.pixelLightCount );
		}
		else
		{
			DevConsole.Console.Log( "Pixel Light Count was: " + QualitySettings.pixelLightCount );
			QualitySettings.pixelLightCount = int.Parse( sValue );
			DevConsole.Console.Log( "Pixel Light Count is now: " + QualitySettings.pixelLightCount );
		}
	}

	private static void ShipTrait( string sValue )
	{
		// Passes the argument unchanged to the campaign's test ship traits.
		Campaign.instance.addTestShipTrait( sValue );
	}

	private static void CharacterTrait( string sValue )
	{
		Character player = PlayerPersistence.instance.getCharacter();

		// An empty argument clears all traits. Otherwise, a player with two or more traits has
		// slot 0 replaced, and a player with fewer gets the trait added; for example, [A,B] with
		// "C" becomes [C,B]. The traits are then reapplied by the path that matches whether a
		// mission is running.
		if ( sValue == null || sValue.Length == 0 )
		{
			player.clearTraits();
		}
		else
		{
			CharacterTrait trait = Campaign.instance.characterTraits.getFromName( sValue );
			if ( player.data.traits.Count >= 2 )
			{
				player.replaceTrait( 0, trait );
			}
			else
			{
				player.addTrait( trait );
			}
		}

		if ( Campaign.instance.inMission )
		{
			player.applyInMission();
		}
		else
		{
			player.applyInCampaignFlow();
		}
	}

	private static void SpawnNow( string sValue )
	{
		// Sets every spawner's minimum and maximum interval to 1 and refreshes its timer so the
		// new interval takes effect.
		var spawners = new List<NPCSpawner>( UnityEngine.Object.FindObjectsOfType<NPCSpawner>() );
		foreach ( NPCSpawner spawner in spawners )
		{
			spawner.minSpawnInterval = 1;
			spawner.maxSpawnInterval = 1;
			spawner.refreshSpawnTime();
		}
	}

	public static void DemoMode( string sValue )
	{
		// The new demo mode state is saved to persistent campaign data, so it remains after the
		// game restarts.
		Campaign.instance.demoMode = !Campaign.instance.demoMode;
		Campaign.instance.savePersistentData();
		DevConsole.Console.Log( "Demo mode " + ( Campaign.instance.demoMode ? "on" : "off" ) );
	}

	public static void Splash( string sValue )
	{
		// Begin starts the splash sequence and Draw renders it.
		UnityEngine.Rendering.SplashScreen.Begin();

		UnityEngine.Rendering.SplashScreen.Draw();
	}

	public static void ToggleAutoSyncTransforms( string sValue )
	{
		// Flips the global physics setting and logs its new state.
		Physics.autoSyncTransforms = !Physics.autoSyncTransforms;
		DevConsole.Console.Log( "Auto Sync Transforms " + ( Physics.autoSyncTransforms ? "enabled" : "disabled " ) );
	}

#endregion
}
