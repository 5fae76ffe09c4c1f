/*
 * Drives a single full-screen dialog that offers to continue or restart a demo session. It is
 * shown either on demand through show or automatically after input has been idle for
 * inactivityDuration seconds in demo mode. Update tracks idle time, fades the darkening in or out,
 * and once the dialog is shown counts down autoRestartDuration seconds before returning to the
 * main menu. draw renders the dialog through FUI and handles its two buttons; both buttons and the
 * timeout end in hide, which also restarts the idle timer. All timing uses unscaled time, so it
 * keeps running while the game is paused.
 */
using System;
using I2.Loc;
using Rewired;
using TMPro;
using UnityEngine;

public class DemoRestartDialog : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake; a later copy destroys its own component and leaves this unchanged.
	/// </summary>
	public static DemoRestartDialog instance = null;
	public static bool hasInstance = false;
	protected bool isDead = false;
	protected float startTime;
	protected Vector3 lastMousePosition;
	protected float lastActivityTime;
	public int autoRestartDuration = 5;
	public int inactivityDuration  = 5;
	public Sprite background;
	public float width;
	public TextMeshPro titleFont;
	public TextMeshPro bodyFont;
	public int bodyOffset = 100;
	public int buttonOffset = 75;
	public int buttonGap = 150;
	public Color buttonColor;
	protected float darkenAlpha;
	public bool isShowing;
	protected bool unpausedThisFrame;
	public float gutterBrightness = 0.125f;
	public float sceneBrightness = 0.25f;

	public void Awake()
	{
		if ((UnityEngine.Object) DemoRestartDialog.instance == (UnityEngine.Object) null)
		{
			DemoRestartDialog.instance = this;
			DemoRestartDialog.hasInstance = true;
			this.isShowing = false;
		}
		else
		{
			UnityEngine.Object.Destroy((UnityEngine.Object) this);
		}
		this.lastMousePosition = Input.mousePosition;
	}

	public void OnDestroy()
	{
		if ((UnityEngine.Object) DemoRestartDialog.instance == (UnityEngine.Object) this)
		{
			DemoRestartDialog.instance = null;
			DemoRestartDialog.hasInstance = false;
		}
	}

	private void Update()
	{
		this.unpausedThisFrame = false;
		if (this.isShowing)
		{
			// The fade moves 15 units per second toward 1, so a full darken takes about 0.07
			// seconds.
			this.darkenAlpha = Mathf.Min(this.darkenAlpha + Time.unscaledDeltaTime * 15f, 1f);
			// When the countdown ends, the map is cleared and the main menu loaded without waiting
			// for a button press.
			if ((double) Time.unscaledTime >= (double) this.startTime + (double) this.autoRestartDuration)
			{
				Campaign.instance.clearMap();
				Campaign.instance.loadMainMenu(true);
				this.hide();
			}
		}
		else
		{
			this.darkenAlpha = Mathf.Max(this.darkenAlpha - Time.unscaledDeltaTime * 15f, 0.0f);
			// Buttons count as activity only for the active input kind: gamepad buttons when the
			// cursor is driven by a gamepad, mouse buttons otherwise.
			bool usingGamepad = FUI.getCursorInputType() == FUI.CursorInputType.GAMEPAD;
			Player player = ReInput.players.GetPlayer(0);
			Controller activeController = player.controllers.GetLastActiveController(ControllerType.Joystick);
			bool anyButton = false;
			if (activeController != null)
				anyButton = activeController.GetAnyButton();
			bool anyMouseButton = Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2);
			bool moving = vp_Input.GetAxisRaw("Horizontal") != 0f || vp_Input.GetAxisRaw("Vertical") != 0f;
			bool looking = vp_Input.GetAxisRaw("Mouse X") != 0f || vp_Input.GetAxisRaw("Mouse Y") != 0f;
			// Besides input, an open start menu, a running load, an unfocused window or a showing
			// pause menu also reset the idle clock, so the countdown to showing starts only after
			// they end.
			if (StartMenuLanding.instance != null || (LoadScreen.instance != null && LoadScreen.instance.isLoading || (usingGamepad && anyButton || !usingGamepad && anyMouseButton || (moving || looking || !Application.isFocused) || PauseMenu.instance != null && PauseMenu.instance.isShowing())))
				this.lastActivityTime = Time.unscaledTime;
			if ((UnityEngine.Object) Campaign.instance != (UnityEngine.Object) null && (Campaign.instance.demoMode && (double) Time.unscaledTime >= (double) this.lastActivityTime + (double) this.inactivityDuration))
				this.show(false);
		}
		this.lastMousePosition = Input.mousePosition;
	}

	public void draw()
	{
		if ((double) this.darkenAlpha > 0.0)
		{
			FUI.setProjection(1f, 1f, 0.0f, 0.0f);
			FUI.darken(FUI.width * 0.5f, FUI.height * 0.5f, FUI.width, FUI.height, Mathf.Lerp(0.0f, 1f - this.sceneBrightness, this.darkenAlpha));
			// The gutter dims toward gutterBrightness as the overlay fades in, scaled by the
			// player's option; the else branch resets it to the plain option value.
			Shader.SetGlobalFloat("_GutterBrightness", Mathf.Lerp(1f, this.gutterBrightness, this.darkenAlpha) * Options.instance.gutterBrightnessRenderValue);
			if (this.isShowing)
			{
				FUI.setInputLock(false);
				FUI.setInputWhilePaused(true);
				FUI.draw9Slice(this.background, FUI.width / 2f, FUI.height / 2f, Color.white, this.width, FUI.height, 0.0f);
				float y = FUI.height * 0.33f;
				// isDead picks the title: the death prompt when show is called with its default,
				// or the idle prompt when Update opened it.
				if (this.isDead)
					FUI.drawString(this.titleFont, ScriptLocalization.Get("DemoDialog/RestartTitle"), "DemoDialog-RestartTitle", FUI.width * 0.5f, y, FUI.width, FUI.height * 0.5f, new Color?(Color.white), new TextAlignmentOptions?(TextAlignmentOptions.Midline), new float?(), new float?());
				else
					FUI.drawString(this.titleFont, ScriptLocalization.Get("DemoDialog/RestartInactiveTitle"), "DemoDialog-RestartTitle", FUI.width * 0.5f, y, FUI.width, FUI.height * 0.5f, new Color?(Color.white), new TextAlignmentOptions?(TextAlignmentOptions.Midline), new float?(), new float?());
				float titleBottom = y + FUI.stringHeight("DemoDialog-RestartTitle");
				float bodyY = titleBottom + (float) this.bodyOffset;
				if (this.isDead)
				{
					FUI.drawString(this.bodyFont, ScriptLocalization.Get("DemoDialog/RestartBody"), "DemoDialog-RestartBody", FUI.width * 0.5f, bodyY, FUI.width, FUI.height * 0.5f, new Color?(Color.white), new TextAlignmentOptions?(TextAlignmentOptions.Midline), new float?(), new float?());
					bodyY += FUI.stringHeight("DemoDialog-RestartBody");
				}
				// The countdown rounds up and stops at zero: with 5 seconds allowed and 2.3
				// elapsed it shows 3.
				FUI.drawString(this.bodyFont, ScriptLocalization.Get("DemoDialog/RestartIn") + " " + Mathf.CeilToInt(Mathf.Max((float) this.autoRestartDuration - (Time.unscaledTime - this.startTime), 0.0f)) + " " + ScriptLocalization.Get("DemoDialog/Seconds"), "DemoDialog-RestartIn", FUI.width * 0.5f, bodyY, FUI.width, FUI.height * 0.5f, new Color?(Color.white), new TextAlignmentOptions?(TextAlignmentOptions.Midline), new float?(), new float?());
				float buttonY = bodyY + FUI.stringHeight("DemoDialog-RestartIn");
				if (FUI.drawButton("DemoDialog/Continue", string.Empty, FUI.width * 0.5f - (float) this.buttonGap, buttonY + (float) this.buttonOffset, 0.5f, 0.5f, new Color?(PauseMenu.instance.buttonColor), true, null, null, null, null, "Cancel", false, -1f, false, false))
				{
					// After a death, continuing marks the campaign as respawning and reloads
					// through the Loading sequence; for the idle prompt it only closes the dialog.
					if (this.isDead)
					{
						Campaign.instance.respawning = true;
						Campaign.instance.loadFlowSequence("Loading");
					}
					this.hide();
				}
				if (FUI.drawButton("DemoDialog/Restart", string.Empty, FUI.width * 0.5f + (float) this.buttonGap, buttonY + (float) this.buttonOffset, 0.5f, 0.5f, new Color?(PauseMenu.instance.buttonColor), true, null, null, null, null, "Accept1", false, -1f, false, false))
				{
					Campaign.instance.demoLoad();
					this.hide();
				}
				FUI.setInputWhilePaused(false);
			}
		}
		else
		{
			Shader.SetGlobalFloat("_GutterBrightness", Options.instance.gutterBrightnessRenderValue);
		}
	}

	public bool wantsPause()
	{
		// While hidden this returns unpausedThisFrame, which Update clears at the start of every
		// frame.
		if (!this.isShowing)
			return this.unpausedThisFrame;
		return true;
	}

	public void show(bool isDead = true)
	{
		this.isDead = isDead;
		this.isShowing = true;
		this.startTime = Time.unscaledTime;
		// Closes an open pause menu so the two screens are not shown together.
		if (PauseMenu.hasInstance && PauseMenu.instance.isShowing())
			PauseMenu.instance.hide();
	}

	public void hide()
	{
		this.isShowing = false;
		// Restarting the idle clock here keeps Update from reopening the dialog on the next frame.
		this.lastActivityTime = Time.unscaledTime;
	}
}
