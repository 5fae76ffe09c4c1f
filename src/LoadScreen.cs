using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads scenes for the game and covers the screen while it does: a title, a loading hint and, for a
/// run of page loads, their progress. A load waits a frame with the screen up, loads the scene
/// through the SceneManager, runs the caller's callback with the scene's name, lets the new scene
/// start for a frame, then does the post-load behaviour: NONE ends the load, MISSION_MAP opens the
/// player's map of the ship just boarded, MISSION_INTRO_PAUSE keeps the screen up with the game held
/// still until the player continues. Loads may overlap (a page's callback starts the next page);
/// the screen stays up until the last one is done. A page manager makes its scene's LoadScreen the
/// instance with init(), which also keeps it across scene loads; the instance then switches the kept
/// player as scenes load (onSceneLoaded). Hints are localisation terms, each
/// shown once before any repeats; the shown ones are kept in the campaign save.
/// </summary>
public class LoadScreen : MonoBehaviour
{
	public enum POST_LOAD_BEHAVIOUR
	{
		NONE,
		MISSION_MAP,
		MISSION_INTRO_PAUSE,
	}

	public static LoadScreen instance;
	public static bool hasInstance;

	[Header("Layout")]
	public TextMeshPro titleFont;
	public TextMeshPro hintFont;
	public Color backgroundColor = Color.black;
	public Color progressColor = Color.white;
	public float progressWidth = 600f;
	public float progressHeight = 8f;

	[Header("Hints")]
	public List<string> hints = new List<string>();

	[NonSerialized]
	public bool isLoading;

	/// <summary>
	/// The screen covers the game (HUDs stop drawing and the map stays shut).
	/// </summary>
	[NonSerialized]
	public bool showLoadScreen;

	protected string title = "Loading";
	protected string hint;
	protected List<string> shownHints = new List<string>();
	protected int loadsUnderway;
	protected int progressIndex;
	protected int progressCount = 1;
	protected bool waitingForContinue;

	public void init()
	{
		instance = this;
		hasInstance = true;
		DontDestroyOnLoad(gameObject);
		SceneManager.sceneLoaded += onSceneLoaded;
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
			hasInstance = false;
			SceneManager.sceneLoaded -= onSceneLoaded;
		}
	}

	/// <summary>
	/// The kept player plays in a scene that holds a level and is inactive while the pages that
	/// bring a load screen of their own show (the menu, the campaign flow); its OnEnable readies it
	/// again for the next level. The older pages hide and show it themselves (Debrief, Respawn).
	/// </summary>
	private void onSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		bool level = LevelInfo.instance != null;
		if (mode == LoadSceneMode.Single && (level || PageManager.master != null && PageManager.master.standaloneLoadScreen != null))
			switchPlayer(level);
	}

	private static void switchPlayer(bool play)
	{
		PlayerPersistence player = PlayerPersistence.instance;
		if (player == null)
			return;
		// Its camera is found while it may still be active: what goes inactive with it asks for it.
		player.getMainCamera();
		player.gameObject.SetActive(play);
	}

	/// <summary>
	/// Loads sceneName. A new hint is picked unless newHint is false; index and count place the
	/// load in a run of loads for the progress bar; a load with showScreen false (a page loaded
	/// behind the one showing) leaves the screen as it is.
	/// </summary>
	public void loadScene(string sceneName, POST_LOAD_BEHAVIOUR postLoad = POST_LOAD_BEHAVIOUR.NONE, LoadSceneMode mode = LoadSceneMode.Single, Action<string> callback = null, bool newHint = true, string title = "Loading", int index = 0, int count = 1, bool showScreen = true)
	{
		if (newHint)
			PickHint();
		if (showScreen)
		{
			this.title = string.IsNullOrEmpty(title) ? "Loading" : title;
			showLoadScreen = true;
		}
		progressIndex = index;
		progressCount = Mathf.Max(count, 1);
		loadsUnderway++;
		isLoading = true;
		StartCoroutine(load(sceneName, postLoad, mode, callback));
	}

	private IEnumerator load(string sceneName, POST_LOAD_BEHAVIOUR postLoad, LoadSceneMode mode, Action<string> callback)
	{
		yield return null;
		bool loaded = false;
		UnityAction<Scene, LoadSceneMode> onLoaded = (scene, loadMode) => loaded |= scene.name == sceneName;
		SceneManager.sceneLoaded += onLoaded;
		// Into a mission the player comes awake, so that it hears of the scene as it comes up.
		if (mode == LoadSceneMode.Single && Campaign.isInMission)
			switchPlayer(true);
		SceneManager.LoadScene(sceneName, mode);
		// A scene asked for during a frame is there by the next one.
		for (int frames = 0; !loaded && frames < 2; frames++)
			yield return null;
		SceneManager.sceneLoaded -= onLoaded;
		if (!loaded)
		{
			Debug.LogError("[LoadScreen] The scene " + sceneName + " did not load");
		}
		else
		{
			if (callback != null)
				callback(sceneName);
			yield return null;
			if (postLoad == POST_LOAD_BEHAVIOUR.MISSION_MAP)
			{
				openMissionMap();
			}
			else if (postLoad == POST_LOAD_BEHAVIOUR.MISSION_INTRO_PAUSE)
			{
				float timeScale = Time.timeScale;
				Time.timeScale = 0f;
				waitingForContinue = true;
				while (waitingForContinue)
					yield return null;
				Time.timeScale = timeScale;
			}
		}
		loadsUnderway--;
		if (loadsUnderway == 0)
		{
			isLoading = false;
			showLoadScreen = false;
			progressIndex = 0;
			progressCount = 1;
		}
	}

	private void openMissionMap()
	{
		FL_NewHUD hud = PlayerPersistence.instance != null ? PlayerPersistence.instance.GetComponent<FL_NewHUD>() : null;
		if (hud != null)
			hud.setMode(FL_NewHUD.MODE.MODE_FULLSCREEN_MAP);
	}

	/// <summary>
	/// While the screen covers the game there is nothing to point at, unless it waits for the
	/// player to continue.
	/// </summary>
	public bool wantLockCursor()
	{
		return showLoadScreen && !waitingForContinue;
	}

	private void LateUpdate()
	{
		if (!showLoadScreen || FUI.getInstance() == null)
			return;
		FUI.setProjection(1f, 1f, 0f, 0f, false, false);
		FUI.drawColor(backgroundColor, FUI.width * 0.5f, FUI.height * 0.5f, FUI.width, FUI.height);
		string shownTitle = ScriptLocalization.Get("LoadScreen/" + title);
		FUI.drawString(titleFont, shownTitle.Length > 0 ? shownTitle : title, "LoadScreen-Title", FUI.width * 0.5f, FUI.height * 0.4f, FUI.width, FUI.height * 0.2f, Color.white, TextAlignmentOptions.Midline);
		if (!string.IsNullOrEmpty(hint))
		{
			FUI.drawString(hintFont, ScriptLocalization.Get(hint), "LoadScreen-Hint", FUI.width * 0.5f, FUI.height * 0.6f, FUI.width * 0.6f, FUI.height * 0.2f, Color.white, TextAlignmentOptions.Midline);
		}
		if (waitingForContinue)
		{
			FUI.setInputLock(false);
			if (FUI.drawButton("PauseMenu/ContinueGame", string.Empty, FUI.width * 0.5f, FUI.height * 0.8f, 0.5f, 0.5f, null, true, null, null, null, null, "Accept1"))
			{
				waitingForContinue = false;
			}
		}
		else if (progressCount > 1)
		{
			// The bar fills by the loads of the run already done.
			float done = progressWidth * progressIndex / progressCount;
			Color track = progressColor;
			track.a *= 0.25f;
			FUI.drawColor(track, FUI.width * 0.5f, FUI.height * 0.8f, progressWidth, progressHeight);
			FUI.drawColor(progressColor, (FUI.width - progressWidth + done) * 0.5f, FUI.height * 0.8f, done, progressHeight);
		}
	}

	#region Hints
	/// <summary>
	/// Picks a hint not shown yet; once all have been, they all come round again.
	/// </summary>
	public void PickHint()
	{
		if (hints.Count == 0)
		{
			hint = null;
			return;
		}
		List<string> unseen = hints.FindAll(h => !shownHints.Contains(h));
		if (unseen.Count == 0)
		{
			shownHints.Clear();
			unseen = new List<string>(hints);
		}
		hint = unseen[UnityEngine.Random.Range(0, unseen.Count)];
		shownHints.Add(hint);
	}

	public void clearShownHints()
	{
		shownHints.Clear();
	}

	public void AddKeys(SaveData saveData)
	{
		saveData["loadscreen.shownhints"] = new List<string>(shownHints);
	}

	public void ReadKeys(SaveData saveData)
	{
		shownHints = saveData.GetValue("loadscreen.shownhints", new List<string>());
	}
	#endregion
}
