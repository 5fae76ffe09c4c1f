using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A comic cutscene: the clips of the Animation beside it, played by name (the default clip for an
/// empty name). It is playing until the clip ends or an animation event pauses it, which is when
/// pages let the reader move on. Animation events also post its audio: effects, speech lines (a new
/// line cuts the one before) and manual events, which are stopped when the cutscene plays again or
/// is switched off. The start menu's intro comic is marked startsNewGame: when it stops, the new
/// run starts with the choices made on the menu. The end cutscene's last comic is marked endsRun:
/// when it stops, the finished run is over and the game goes back to the main menu.
/// </summary>
public class CutsceneAnimation : MonoBehaviour
{
	public bool startsNewGame;
	public bool endsRun;

	[HideInInspector]
	public bool hasPlayed;

	protected Animation anim;
	protected bool paused;
	protected bool running;
	protected uint speechID;
	protected List<uint> manualIDs = new List<uint>();

	private void Awake()
	{
		anim = GetComponent<Animation>();
	}

	public void play()
	{
		play(string.Empty);
	}

	public void play(string clipName)
	{
		hasPlayed = true;
		paused = false;
		stopManualAudio();
		if (anim != null)
		{
			foreach (AnimationState state in anim)
				state.speed = 1f;
			if (string.IsNullOrEmpty(clipName))
				anim.Play();
			else
				anim.Play(clipName);
		}
		running = true;
	}

	public bool isPlaying()
	{
		return !paused && anim != null && anim.isPlaying;
	}

	/// <summary>
	/// Holds the cutscene on its current frame.
	/// </summary>
	public void pause()
	{
		paused = true;
		if (anim != null)
		{
			foreach (AnimationState state in anim)
				state.speed = 0f;
		}
	}

	private void Update()
	{
		if (running && !isPlaying())
		{
			running = false;
			if (startsNewGame)
				startNewGame();
			if (endsRun)
				Campaign.instance.loadMainMenu(true);
		}
	}

	private void OnDisable()
	{
		stopManualAudio();
	}

	/// <summary>
	/// The menu that played the comic holds the run's settings: the comic menu (StartMenuLanding)
	/// all of them, the older menu (StartMenu) the difficulty.
	/// </summary>
	private void startNewGame()
	{
		if (Campaign.instance == null)
			return;
		StartMenuLanding menu = StartMenuLanding.instance;
		if (menu != null)
			Campaign.instance.onDifficulty(menu.difficulty, menu.ironman, menu.weaponRestriction, menu.showTutorial, menu.enableTydy, menu.timePressure);
		else if (StartMenu.instance != null)
			Campaign.instance.onDifficulty(StartMenu.instance.difficulty);
	}

	public void postAudioEvent(string audioEvent)
	{
		AkSoundEngine.PostEvent(audioEvent, gameObject);
	}

	public void postSpeechAudioEvent(string audioEvent)
	{
		if (speechID != 0)
			AkSoundEngine.StopPlayingID(speechID);
		speechID = AkSoundEngine.PostEvent(audioEvent, gameObject, (uint)AkCallbackType.AK_EndOfEvent, onSpeechFinished, null);
	}

	public void postManualAudioEvent(string audioEvent)
	{
		manualIDs.Add(AkSoundEngine.PostEvent(audioEvent, gameObject));
	}

	private void onSpeechFinished(object cookie, AkCallbackType type, object info)
	{
		AkEventCallbackInfo end = info as AkEventCallbackInfo;
		if (end == null || end.playingID == speechID)
			speechID = 0;
	}

	private void stopManualAudio()
	{
		foreach (uint id in manualIDs)
			AkSoundEngine.StopPlayingID(id);
		manualIDs.Clear();
	}
}
