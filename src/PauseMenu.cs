/*
 * Runs the single pause menu. Update reads the Menu and Cancel buttons, opens mainScreen when the
 * PageManager master permits, and routes back input to the active PauseMenuScreen; draw darkens
 * the scene and renders that screen. setScreen switches screens by calling onExit and onEnter,
 * posting pause and unpause events and scheduling garbage collection. All timing uses unscaled
 * time, so the menu keeps animating while the game is paused.
 */
using UnityEngine;

public class PauseMenu : MonoBehaviour
{
	public static bool hasInstance;

	public PauseMenuScreen mainScreen;

	public TMPro.TextMeshPro titleFont;

	public TMPro.TextMeshPro bodyFont;

	public Color buttonColor;

	public float gutterBrightness = 0.125f;

	public float sceneBrightness = 0.25f;

	protected float newScreenCooldown;

	/// <summary>
	/// The darkening fade runs from 0 to 1 at 15 per second, about 0.07 s in each direction.
	/// </summary>
	protected float darkenAlpha;

	/// <summary>
	/// Set when a screen opens; the collection waits until newScreenCooldown has run out.
	/// </summary>
	protected bool wantScreenOpenGC;

	protected PauseMenuScreen screen;

	/// <summary>
	/// Keeps wantsPause true for the rest of the frame in which the menu closed; the next Update
	/// clears it.
	/// </summary>
	protected bool unpausedThisFrame;

	public string pauseAudioEvent = "PAUSE";

	public string unPauseAudioEvent = "UNPAUSE";

	protected FL_PainHUD m_painHUD = null;

	public static PauseMenu instance = null;

	protected FL_PainHUD painHUD
	{
		get
		{
			if (m_painHUD == null)
			{
				m_painHUD = (!(PlayerPersistence.instance != null)) ? null : PlayerPersistence.instance.GetComponent<FL_PainHUD>();
			}
			return m_painHUD;
		}
	}

	/// <summary>
	/// Only the first instance is kept; a duplicate destroys this component.
	/// </summary>
	public void Awake()
	{
		if (instance == null)
		{
			instance = this;
			hasInstance = true;
			screen = null;
		}
		else
		{
			UnityEngine.Object.Destroy(this);
		}
	}

	public void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
			hasInstance = false;
		}
	}

	private void Update()
	{
		if (newScreenCooldown > 0f)
		{
			// Drains at 4 per second, so the new-screen fade lasts 0.25 s.
			newScreenCooldown = Mathf.Max(newScreenCooldown - Time.unscaledDeltaTime * 4f, 0f);
		}
		else if (wantScreenOpenGC)
		{
			System.GC.Collect();
			wantScreenOpenGC = false;
		}
		unpausedThisFrame = false;
		// The menu is forced shut while loading, while a demo restart dialog shows, or when there
		// is neither a page master nor an active player.
		if ((LoadScreen.hasInstance && LoadScreen.instance.isLoading) || ((PageManager.master == null) && (PlayerPersistence.instance == null || !PlayerPersistence.instance.isActiveAndEnabled)) || (DemoRestartDialog.hasInstance && DemoRestartDialog.instance.isShowing))
		{
			setScreen(null);
		}
		else if (!isShowing())
		{
			if (vp_Input.GetButtonDown("Menu"))
			{
				if (PageManager.master == null || PageManager.master.allowPauseMenu())
				{
					PauseMenuScreen pauseMenuScreen = screen;
					setScreen(mainScreen);
					// The click sound plays only if the screen actually changed.
					if (screen != pauseMenuScreen)
					{
						AkSoundEngine.PostEvent(FUI.getInstance().defaultButtonPressSound, FUI.getInstance().gameObject);
					}
				}
			}
		}
		else if (!(screen != null) || !(screen is ControllerDisconnectScreen))
		{
			// A controller-disconnect screen ignores Cancel and Menu; other screens handle back
			// themselves through onBackInput.
			if (vp_Input.GetButtonDown("Cancel") || vp_Input.GetButtonDown("Menu"))
			{
				PauseMenuScreen pauseMenuScreen2 = screen;
				screen.onBackInput(this);
				if (screen != pauseMenuScreen2)
				{
					AkSoundEngine.PostEvent(FUI.getInstance().defaultButtonPressSound, FUI.getInstance().gameObject);
				}
			}
		}
		if (isShowing())
		{
			darkenAlpha = Mathf.Min(darkenAlpha + Time.unscaledDeltaTime * 15f, 1f);
		}
		else
		{
			darkenAlpha = Mathf.Max(darkenAlpha - Time.unscaledDeltaTime * 15f, 0f);
		}
	}

	public void draw()
	{
		if (darkenAlpha > 0f)
		{
			FUI.setProjection(1f, 1f, 0f, 0f, false, false);
			FUI.darken(FUI.width * 0.5f, FUI.height * 0.5f, FUI.width, FUI.height, Mathf.Lerp(0f, 1f - sceneBrightness, darkenAlpha));
			// Gutters dim from full brightness toward gutterBrightness as the fade rises, scaled
			// by the player's option. With the defaults at full fade, the scene darkens by 0.75
			// and the gutters drop to 0.125 of the option value.
			Shader.SetGlobalFloat("_GutterBrightness", Mathf.Lerp(1f, gutterBrightness, darkenAlpha) * Options.instance.gutterBrightnessRenderValue);
			if (isShowing())
			{
				FUI.setInputLock(false);
				FUI.setInputWhilePaused(true);
				screen.draw(this);
				// A fresh screen fades in under its own background, drawn opaque at first and
				// clearing as newScreenCooldown drains.
				if (screen != null && newScreenCooldown > 0f && screen.background != null)
				{
					Color color = Color.white;
					color.a = newScreenCooldown;
					FUI.draw9Slice(screen.background, FUI.width / 2f, FUI.height / 2f, color, screen.width, FUI.height, 0f);
				}
				FUI.setInputWhilePaused(false);
			}
		}
		else
		{
			Shader.SetGlobalFloat("_GutterBrightness", Options.instance.gutterBrightnessRenderValue);
		}
	}

	public bool isShowing()
	{
		return screen != null;
	}

	public bool wantsPause()
	{
		return isShowing() || unpausedThisFrame;
	}

	/// <summary>
	/// Clears the screen directly, without the onExit call, sound, collection or unpausedThisFrame
	/// flag that setScreen(null) gives.
	/// </summary>
	public void hide()
	{
		screen = null;
	}

	public void setScreen(PauseMenuScreen newScreen, bool isBackNavigation = false)
	{
		PauseMenuScreen pauseMenuScreen = screen;
		if (pauseMenuScreen != null)
		{
			pauseMenuScreen.onExit(isBackNavigation);
		}
		newScreenCooldown = 1f;
		screen = newScreen;
		if (newScreen != null)
		{
			wantScreenOpenGC = true;
			newScreen.onEnter(pauseMenuScreen, isBackNavigation);
			// During a death or resurrection in a mission the fade is skipped and the scene
			// darkens fully at once.
			if ((Campaign.instance == null || Campaign.instance.inMission) && painHUD != null && painHUD.isDrawingDeathOrRes())
			{
				darkenAlpha = 1f;
				newScreenCooldown = 0f;
			}
			// The pause event plays only when opening from a closed menu, not when switching
			// between screens.
			if (pauseMenuScreen == null)
			{
				AkSoundEngine.PostEvent(pauseAudioEvent, base.gameObject);
			}
		}
		else
		{
			if (pauseMenuScreen != null)
			{
				AkSoundEngine.PostEvent(unPauseAudioEvent, base.gameObject);
				System.GC.Collect();
			}
			unpausedThisFrame = true;
		}
	}
}
