using System.IO;
using I2.Loc;
using Rewired;
using UnityEngine;

/// <summary>
/// The player's settings: audio, graphics, controller and mouse, and the language. The options
/// screens edit the fields and call Save, which keeps them in a file under persistentDataPath; the
/// next start reads them back. Most values are slider indices; the *Scaled and *RenderValue members
/// turn them into what the input code and the shaders use. One instance lives across scene loads; a
/// later copy removes itself. The field values are the defaults of a first start.
/// </summary>
public class Options : MonoBehaviour
{
	/// <summary>
	/// In the order of the audio screen's labels (TV, surround, headphones).
	/// </summary>
	public enum AudioDynamicRange
	{
		TV,
		SURROUND,
		HEADPHONES,
	}

	private const string FileName = "options" + SaveData.extension;

	// The field-of-view slider runs from fovMinimum in steps of fovStep (degrees, vertical).
	public const float fovMinimum = 45f;
	public const float fovStep = 5f;
	public const int fovSteps = 10;

	// Off, low, normal, high: how fast the gamepad look speeds up, in full deflections a second.
	private static readonly float[] gamepadAccelerations = { 0f, 1.25f, 2.5f, 5f };

	public static Options instance;

	[Header("Audio")]
	public float volume = 100f;
	public float musicVolume = 100f;
	public AudioDynamicRange audioDynamicRange = AudioDynamicRange.TV;
	public bool audioNightMode = false;

	[Header("Graphics")]
	public int quality;
	public float fov = 60f;
	public int gamma = 9;
	public int gutterBrightness = 10;
	public bool vsync = true;
	public int frameskip = 0;

	[Header("Controller")]
	public int gamepadSensitivity = 9;
	public bool gamepadInvert = false;
	public int gamepadAcceleration = 2;
	public int gamepadPitchShaping = 2;
	public bool rumble = true;
	public bool toggleRunController = false;

	[Header("Mouse")]
	public int mouseSensitivity = 9;
	public int mouseSmoothing = 5;
	public bool mouseInvert = false;

	[Header("Language")]
	public string language = string.Empty;

	/// <summary>
	/// Set for a demo build; not a player setting, so it is not saved.
	/// </summary>
	[Header("Build")]
	public bool startInDemoMode = false;

	// The audio values last given to the sound engine.
	private float appliedVolume = -1f;
	private float appliedMusicVolume = -1f;
	private AudioDynamicRange appliedDynamicRange;
	private bool appliedNightMode;
	private bool audioApplied;

	private static string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, FileName); }
	}

	#region Values for the game
	public float gammaRenderValue
	{
		get { return (gamma + 1) / 10f; }
	}

	public float gutterBrightnessRenderValue
	{
		get { return gutterBrightness / 10f; }
	}

	public float gamepadSensitivityScaled
	{
		get { return (gamepadSensitivity + 1) / 10f; }
	}

	public float gamepadAccelerationScaled
	{
		get { return gamepadAccelerations[Mathf.Clamp(gamepadAcceleration, 0, gamepadAccelerations.Length - 1)]; }
	}

	/// <summary>
	/// From 0 to 3 (the console's pitchshape command) to a blend of 0 to 0.75 toward the shaped
	/// curve.
	/// </summary>
	public float gamepadPitchShapingScaled
	{
		get { return Mathf.Clamp(gamepadPitchShaping, 0, 3) / 4f; }
	}

	public float mouseSensitivityScaled
	{
		get { return (mouseSensitivity + 1) / 10f; }
	}

	public float mouseSmoothingScaled
	{
		get { return Mathf.Clamp(mouseSmoothing, 0, 10) / 10f; }
	}

	/// <summary>
	/// Toggle-run is a controller setting, so it holds while a gamepad was the last input used.
	/// </summary>
	public bool toggleRun
	{
		get
		{
			if (!toggleRunController)
				return false;
			Player player = ReInput.players.GetPlayer(0);
			Controller controller = player != null ? player.controllers.GetLastActiveController() : null;
			return controller != null && (controller.type == ControllerType.Joystick || controller.type == ControllerType.Custom);
		}
	}

	public int fovToSliderIndex(float value)
	{
		return Mathf.Clamp(Mathf.RoundToInt((value - fovMinimum) / fovStep), 0, fovSteps - 1);
	}

	public float fovFromSliderIndex(int index)
	{
		return fovMinimum + Mathf.Clamp(index, 0, fovSteps - 1) * fovStep;
	}

	/// <summary>
	/// Vsync waits for every vertical blank, and each skipped frame waits for one more; without
	/// vsync nothing is waited for.
	/// </summary>
	public static int vsyncAndFrameskipToVsyncCount(bool vsync, int frameskip)
	{
		return vsync ? 1 + Mathf.Clamp(frameskip, 0, 3) : 0;
	}
	#endregion

	private void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(this);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
		Load();
		QualitySettings.SetQualityLevel(quality);
		QualitySettings.vSyncCount = vsyncAndFrameskipToVsyncCount(vsync, frameskip);
		if (!string.IsNullOrEmpty(language))
			LocalizationManager.CurrentLanguage = language;
		applyAudio();
	}

	private void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	/// <summary>
	/// The audio screen edits the values while it shows, so they reach the sound engine as they
	/// change.
	/// </summary>
	private void Update()
	{
		applyAudio();
	}

	private void applyAudio()
	{
		if (audioApplied && volume == appliedVolume && musicVolume == appliedMusicVolume && audioDynamicRange == appliedDynamicRange && audioNightMode == appliedNightMode)
			return;
		AkSoundEngine.SetRTPCValue("Volume", volume, null);
		AkSoundEngine.SetRTPCValue("MusicVolume", musicVolume, null);
		AkSoundEngine.SetState("DynamicRange", audioDynamicRange.ToString());
		AkSoundEngine.SetState("NightMode", audioNightMode ? "On" : "Off");
		appliedVolume = volume;
		appliedMusicVolume = musicVolume;
		appliedDynamicRange = audioDynamicRange;
		appliedNightMode = audioNightMode;
		audioApplied = true;
	}

	public void Save()
	{
		SaveData data = new SaveData("Options");
		data["volume"] = volume;
		data["musicVolume"] = musicVolume;
		data["audioDynamicRange"] = audioDynamicRange;
		data["audioNightMode"] = audioNightMode;
		data["quality"] = quality;
		data["fov"] = fov;
		data["gamma"] = gamma;
		data["gutterBrightness"] = gutterBrightness;
		data["vsync"] = vsync;
		data["frameskip"] = frameskip;
		data["gamepadSensitivity"] = gamepadSensitivity;
		data["gamepadInvert"] = gamepadInvert;
		data["gamepadAcceleration"] = gamepadAcceleration;
		data["gamepadPitchShaping"] = gamepadPitchShaping;
		data["rumble"] = rumble;
		data["toggleRunController"] = toggleRunController;
		data["mouseSensitivity"] = mouseSensitivity;
		data["mouseSmoothing"] = mouseSmoothing;
		data["mouseInvert"] = mouseInvert;
		data["language"] = language;
		data.Save(FilePath);
	}

	/// <summary>
	/// Reads the saved settings; a setting the file lacks keeps its default, and with no file (or
	/// one that cannot be read) all do. Quality defaults to the engine's current level.
	/// </summary>
	private void Load()
	{
		quality = QualitySettings.GetQualityLevel();
		if (!File.Exists(FilePath))
			return;
		SaveData data;
		try
		{
			data = SaveData.Load(FilePath);
		}
		catch (System.Exception e) when (e is IOException || e is System.Xml.XmlException || e is System.ArgumentException || e is System.FormatException)
		{
			Debug.LogWarning("[Options] Could not read " + FileName + ", using the defaults: " + e.Message);
			return;
		}
		volume = data.GetValue("volume", volume);
		musicVolume = data.GetValue("musicVolume", musicVolume);
		audioDynamicRange = data.GetValue("audioDynamicRange", audioDynamicRange);
		audioNightMode = data.GetValue("audioNightMode", audioNightMode);
		quality = data.GetValue("quality", quality);
		fov = data.GetValue("fov", fov);
		gamma = data.GetValue("gamma", gamma);
		gutterBrightness = data.GetValue("gutterBrightness", gutterBrightness);
		vsync = data.GetValue("vsync", vsync);
		frameskip = data.GetValue("frameskip", frameskip);
		gamepadSensitivity = data.GetValue("gamepadSensitivity", gamepadSensitivity);
		gamepadInvert = data.GetValue("gamepadInvert", gamepadInvert);
		gamepadAcceleration = data.GetValue("gamepadAcceleration", gamepadAcceleration);
		gamepadPitchShaping = data.GetValue("gamepadPitchShaping", gamepadPitchShaping);
		rumble = data.GetValue("rumble", rumble);
		toggleRunController = data.GetValue("toggleRunController", toggleRunController);
		mouseSensitivity = data.GetValue("mouseSensitivity", mouseSensitivity);
		mouseSmoothing = data.GetValue("mouseSmoothing", mouseSmoothing);
		mouseInvert = data.GetValue("mouseInvert", mouseInvert);
		language = data.GetValue("language", language);
	}
}
