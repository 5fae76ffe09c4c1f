/*
 * Lets the player change graphics settings from the pause menu while holding a snapshot of the
 * values in force on entry, so that applied changes can be reverted. onEnter fills both the
 * snapshot fields and the working fields. draw lets sliders edit the working fields, and on Apply
 * it pushes them to Screen, QualitySettings and Options.instance before opening the keep-changes
 * screen. That screen then calls keepChanges, which makes the applied values the new snapshot and
 * saves them, or discardChanges, which pushes the snapshot back. On console platforms only a
 * subset of sliders is shown, and they write into Options.instance directly.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using I2.Loc;
using UnityEngine;

public class GraphicsOptionsScreen : PauseMenuScreen
{
	/// <summary>
	/// Screen opened after Apply; it calls back into keepChanges or discardChanges on this screen.
	/// </summary>
	public KeepChangesScreen keepChangesScreen;
	/// <summary>
	/// Index into labelList, not into Screen.resolutions, since labelList drops small and duplicate
	/// sizes.
	/// </summary>
	private int resolutionIndex;
	private bool fullscreen;
	private List<string> labelList;
	public int displayIndex;
	private string[] displayNames;
	private int quality;
	private float fov;
	private int gamma;
	private int gutterBrightness;
	private bool vsync;
	private int frameskip;
	/// <summary>
	/// Snapshot taken on entry and again in keepChanges; Cancel, discardChanges and the working
	/// fields fall back to these values.
	/// </summary>
	private int previousWidth;
	private int previousHeight;
	private bool previousFullscreen;
	private int previousQuality;
	private float previousFov;
	private int previousGamma;
	private int previousGutterBrightness;
	private bool previousVsync;
	private int previousFrameskip;
	/// <summary>
	/// Each dirty flag is handed by ref to its slider call; any of the first eight (display
	/// excluded) makes Apply required and blocks Back on non-console platforms.
	/// </summary>
	private bool resolutionDirty;
	private bool fullscreenDirty;
	private bool qualityDirty;
	private bool fovDirty;
	private bool gammaDirty;
	private bool gutterBrightnessDirty;
	private bool vsyncDirty;
	private bool frameskipDirty;
	private bool displayDirty;
	/// <summary>
	/// Set by init so that labels and display names are built on the first onEnter rather than on
	/// every entry.
	/// </summary>
	private bool initialised;

	// Thumb widths for the sliders; a non-positive value uses the standard thumb.
	public float resolutionThumbWidth = 200f;
	public float qualityThumbWidth = 200f;
	public float fovThumbWidth = 200f;
	public float gammaThumbWidth = 200f;
	public float gutterBrightnessThumbWidth = 200f;
	public float frameskipThumbWidth = 200f;

	// Sets the lower limit for the resolutions shown in this screen.
	// Used to prevent smaller resolutions like 800x450 from showing up.
	public float minScreenWidth = 800f;
	public float minScreenHeight = 600f;

	// Time in seconds the apply reminder keeps flashing.
	private float applyReminderCooldown = 0f;

	/// <summary>
	/// Builds the slider labels as one "WIDTHxHEIGHT" string per distinct size at or above both
	/// minimums, in the order Screen.resolutions gives them. For example, 1280x720 passes, while
	/// 800x450 fails the 600 height floor. A size listed more than once, as with several refresh
	/// rates, is added once. keepChanges calls this again, so both lists are rebuilt after a
	/// change.
	/// </summary>
	private void init()
	{
		labelList = new List<string>();
		foreach (Resolution resolution in Screen.resolutions)
		{
			if (resolution.width >= minScreenWidth && resolution.height >= minScreenHeight)
			{
				string label = resolution.width + "x" + resolution.height;
				if (!labelList.Contains(label))
				{
					labelList.Add(label);
				}
			}
		}
		displayNames = new string[Display.displays.Length];
		for (int i = 0; i < Display.displays.Length; i++)
		{
			// The name is the localized prefix plus a one-based number, so index 0 becomes the
			// prefix followed by 1.
			displayNames[i] = ScriptLocalization.Get( "Options/Display" ) + " " + (i + 1);
		}
		initialised = true;
	}

	public override void onEnter( PauseMenuScreen previous, bool isBackNavigation )
	{
		if (!initialised)
		{
			init();
		}
		base.onEnter(previous, isBackNavigation);
		// Every visit starts with no pending edits, so Apply is not required and Back is usable
		// until a slider changes.
		resolutionDirty = false;
		fullscreenDirty = false;
		qualityDirty = false;
		fovDirty = false;
		gammaDirty = false;
		gutterBrightnessDirty = false;
		vsyncDirty = false;
		frameskipDirty = false;
		// Back from the keep-changes screen, keepChanges or discardChanges has set the size in the
		// snapshot, while Screen shows a discarded size undone only from the next frame.
		if (!isBackNavigation)
		{
			previousWidth = Screen.width;
			previousHeight = Screen.height;
			previousFullscreen = Screen.fullScreen;
		}
		// These are re-read on every entry. After Keep they hold the kept values, and after
		// Discard the pre-Apply ones, since Apply never writes quality, vsync or frameskip into
		// Options.instance.
		previousQuality = Options.instance.quality;
		previousFov = Options.instance.fov;
		previousGamma = Options.instance.gamma;
		previousGutterBrightness = Options.instance.gutterBrightness;
		previousVsync = Options.instance.vsync;
		previousFrameskip = Options.instance.frameskip;
		// Maps the snapshot size to a label index; a size missing from labelList, such as one
		// below the minimum, selects index 0.
		resolutionIndex = getResolutionIndex(previousWidth, previousHeight);
		fullscreen = previousFullscreen;
		// Reads the same PlayerPrefs key that the display slider writes.
		displayIndex = PlayerPrefs.GetInt("UnitySelectMonitor");
		quality = Options.instance.quality;
		fov = Options.instance.fov;
		gamma = Options.instance.gamma;
		gutterBrightness = Options.instance.gutterBrightness;
		vsync = Options.instance.vsync;
		frameskip = Options.instance.frameskip;
	}

	/// <summary>
	/// Parses a label such as "1920x1080" into width 1920 and height 1080; text that does not match
	/// the pattern returns a Resolution with both values left at 0.
	/// </summary>
	private Resolution getResolutionFromLabel(string label)
	{
		Resolution resolution = new Resolution();
		Regex regex = new Regex("^(\\d+)x(\\d+)$");
		MatchCollection matchCollection = regex.Matches(label);
		if (matchCollection.Count > 0)
		{
			GroupCollection groups = matchCollection[0].Groups;
			resolution.width = int.Parse(groups[1].Value);
			resolution.height = int.Parse(groups[2].Value);
		}
		return resolution;
	}

	/// <summary>
	/// Searches labelList in order, comparing parsed sizes, and returns the first matching index,
	/// or 0 when nothing matches or the list is empty. It uses the resolutionIndex field as its
	/// loop counter, so the field changes even though callers assign the result back.
	/// </summary>
	private int getResolutionIndex(int width, int height)
	{
		resolutionIndex = 0;
		while (resolutionIndex < labelList.Count)
		{
			var resolution = getResolutionFromLabel(labelList[resolutionIndex]);
			if (resolution.width == width && resolution.height == height)
			{
				return resolutionIndex;
			}
			resolutionIndex++;
		}
		return 0;
	}

	public override void draw(PauseMenu host)
	{
		base.draw(host);
		var fui = FUI.getInstance();
		OptionsScreen.RefreshSliderLabels();
		// The cooldown counts down in real seconds, unaffected by time scale, and stops at 0.
		applyReminderCooldown = Mathf.Max(applyReminderCooldown - (Time.unscaledDeltaTime * 1f), 0f);
		FUI.drawString(host.titleFont, ScriptLocalization.Get("Options/GraphicsMenuTitle"), "PauseMenu-GraphicsOptionsTitle", FUI.width * 0.5f, FUI.height * 0.25f, FUI.width, FUI.height * 0.5f, Color.white, TMPro.TextAlignmentOptions.Midline);
		// Slider rows start below the title's vertical centre, offset by half the title height
		// plus the shared gap.
		float y = FUI.height * 0.25f + FUI.stringHeight("PauseMenu-GraphicsOptionsTitle") * 0.5f + MainPauseScreen.titleGap;
		bool applyRequired = false;
		if (!Application.isConsolePlatform)
		{
			// On the desktop path the sliders edit only the working fields; nothing reaches
			// Screen, QualitySettings or Options.instance until Apply.
			resolutionIndex = FUI.drawSlider(resolutionIndex, "Options/ResolutionLabel", labelList.ToArray(), FUI.width * 0.5f, y, OptionsScreen.defaultSliderWidth, ref resolutionDirty, resolutionThumbWidth);
			y += fui.sliderHeight;
			fullscreen = FUI.drawSlider(fullscreen ? 1 : 0, "Options/Fullscreen", OptionsScreen.noYesLabels, FUI.width * 0.5f, y, OptionsScreen.defaultSliderWidth, ref fullscreenDirty) == 1;
			y += fui.sliderHeight;
			quality = FUI.drawSlider(quality, "Options/QualityLabel", OptionsScreen.qualityLabels, FUI.width * 0.5f, y, OptionsScreen.defaultSliderWidth, ref qualityDirty, qualityThumbWidth);
			y += fui.sliderHeight;
			// FOV is stored as a value but shown as a slider index and converted both ways through
			// Options. fov is rewritten only when its dirty flag is set, so an untouched slider
			// leaves the stored value as it was read.
			int fovIndex = FUI.drawSlider(Options.instance.fovToSliderIndex(fov), "Options/FovLabel", OptionsScreen.fovLabels, FUI.width * 0.5f, y, OptionsScreen.defaultSliderWidth, ref fovDirty, fovThumbWidth);
			if (fovDirty)
			{
				fov = Options.instance.fovFromSliderIndex(fovIndex);
			}
			y += fui.sliderHeight;
			gamma = FUI.drawSlider(gamma, "Options/GammaLabel", OptionsScreen.oneToTwentyLabels, FUI.width * 0.5f, y, OptionsScreen.defaultSliderWidth, ref gammaDirty, gammaThumbWidth);
			y += fui.sliderHeight;
			gutterBrightness = FUI.drawSlider(gutterBrightness, "Options/GutterBrightnessLabel", OptionsScreen.gutterBrightnessLabels, FUI.width * 0.5f, y, OptionsScreen.defaultSliderWidth, ref gutterBrightnessDirty, gutterBrightnessThumbWidth);
			y += fui.sliderHeight;
			vsync = FUI.drawSlider(vsync ? 1 : 0, "Options/VsyncLabel", OptionsScreen.noYesLabels, FUI.width * 0.5f, y, OptionsScreen.defaultSliderWidth, ref vsyncDirty) == 1;
			y += fui.sliderHeight;
			frameskip = FUI.drawSlider(frameskip, "Options/FrameskipLabel", OptionsScreen.zeroToThreeLabels, FUI.width * 0.5f, y, OptionsScreen.defaultSliderWidth, ref frameskipDirty, frameskipThumbWidth, null, vsync);
			y += fui.sliderHeight;

			// Check if there's any changes pending.
			applyRequired = getApplyRequired();
			// Create flashing effect while cooldown is active.
			Color color = Mathf.FloorToInt(applyReminderCooldown * 8f) % 2 == 0 ? PauseMenu.instance.buttonColor : PauseMenu.instance.buttonColor + Color.white * 0.5f;
			// Apply and Cancel share this colour and take applyRequired in the position where Back
			// takes its negation. The colour alternates every eighth of a second: a cooldown of
			// 0.9 gives floor 7, which is odd, so the brightened colour is used, while 1.0 and 0
			// give the plain one.
			if (FUI.drawButton("Options/ApplyButtonLabel", string.Empty, FUI.width * 0.5f + OptionsScreen.defaultSliderWidth * 0.5f, y, 1f, 0.5f, color, applyRequired))
			{
				// Apply pushes resolution, quality and vsync count to the engine, and fov, gamma
				// and gutter brightness to Options.instance. Quality, vsync and frameskip in
				// Options.instance, and the snapshot, stay untouched until keepChanges.
				Resolution resolution = getResolutionFromLabel(labelList[resolutionIndex]);
				Screen.SetResolution(resolution.width, resolution.height, fullscreen);
				QualitySettings.SetQualityLevel(quality);
				Options.instance.fov = fov;
				Options.instance.gamma = gamma;
				Options.instance.gutterBrightness = gutterBrightness;
				// Vsync and frameskip combine into a single vSyncCount through Options.
				QualitySettings.vSyncCount = Options.vsyncAndFrameskipToVsyncCount(vsync, frameskip);
				// Clearing the flags lets Back be used again once the keep-changes screen returns
				// here.
				resolutionDirty = false;
				fullscreenDirty = false;
				qualityDirty = false;
				fovDirty = false;
				gammaDirty = false;
				gutterBrightnessDirty = false;
				vsyncDirty = false;
				frameskipDirty = false;
				host.setScreen(keepChangesScreen, false);
			}
			if (FUI.drawButton("Options/CancelButtonLabel", string.Empty, FUI.width * 0.5f - OptionsScreen.defaultSliderWidth * 0.5f, y, 0f, 0.5f, color, applyRequired))
			{
				// Cancel restores the snapshot to the engine and Options.instance and resets the
				// working fields, without leaving this screen.
				Screen.SetResolution(previousWidth, previousHeight, previousFullscreen);
				QualitySettings.SetQualityLevel(previousQuality);
				Options.instance.fov = previousFov;
				Options.instance.gamma = previousGamma;
				Options.instance.gutterBrightness = previousGutterBrightness;
				QualitySettings.vSyncCount = Options.vsyncAndFrameskipToVsyncCount(previousVsync, previousFrameskip);
				resolutionIndex = getResolutionIndex(Screen.width, Screen.height);
				fullscreen = Screen.fullScreen;
				quality = previousQuality;
				fov = previousFov;
				gamma = previousGamma;
				gutterBrightness = previousGutterBrightness;
				vsync = previousVsync;
				frameskip = previousFrameskip;
				resolutionDirty = false;
				fullscreenDirty = false;
				qualityDirty = false;
				fovDirty = false;
				gammaDirty = false;
				gutterBrightnessDirty = false;
				vsyncDirty = false;
				frameskipDirty = false;
			}
			y += fui.buttonHeight;
			y += fui.buttonHeight;
			// The display choice bypasses Apply: a changed, in-range index is stored in
			// PlayerPrefs at once and is not part of the snapshot or of Cancel.
			displayIndex = FUI.drawSlider(displayIndex, "Options/DisplayLabel", displayNames, FUI.width * 0.5f, y, OptionsScreen.defaultSliderWidth, ref displayDirty, -1f, null, displayNames.Length > 0);
			if (displayDirty && displayIndex >= 0 && displayIndex < Display.displays.Length)
			{
				PlayerPrefs.SetInt("UnitySelectMonitor", displayIndex);
			}
			y += fui.sliderHeight;
		}
		else
		{
			// On consoles each slider writes straight into Options.instance with no snapshot or
			// revert. Because applyRequired stays false, Back is always enabled here.
			int fovIndex = FUI.drawSlider(Options.instance.fovToSliderIndex(Options.instance.fov), "Options/FovLabel", OptionsScreen.fovLabels, FUI.width * 0.5f, y, OptionsScreen.defaultSliderWidth, ref fovDirty, fovThumbWidth);
			if (fovDirty)
			{
				Options.instance.fov = Options.instance.fovFromSliderIndex(fovIndex);
			}
			y += fui.sliderHeight;
			Options.instance.gamma = FUI.drawSlider(Options.instance.gamma, "Options/GammaLabel", OptionsScreen.oneToTwentyLabels, FUI.width * 0.5f, y, OptionsScreen.defaultSliderWidth, ref gammaDirty, gammaThumbWidth);
			y += fui.sliderHeight;
			Options.instance.gutterBrightness = FUI.drawSlider(Options.instance.gutterBrightness, "Options/GutterBrightnessLabel", OptionsScreen.gutterBrightnessLabels, FUI.width * 0.5f, y, OptionsScreen.defaultSliderWidth, ref gutterBrightnessDirty, gutterBrightnessThumbWidth);
			y += fui.sliderHeight;
			Options.instance.vsync = FUI.drawSlider(Options.instance.vsync ? 1 : 0, "Options/VsyncLabel", OptionsScreen.noYesLabels, FUI.width * 0.5f, y, OptionsScreen.defaultSliderWidth, ref vsyncDirty) == 1;
			y += fui.sliderHeight;
			Options.instance.frameskip = FUI.drawSlider(Options.instance.frameskip, "Options/FrameskipLabel", OptionsScreen.zeroToThreeLabels, FUI.width * 0.5f, y, OptionsScreen.defaultSliderWidth, ref frameskipDirty, frameskipThumbWidth, null, Options.instance.vsync);
			y += fui.sliderHeight;
		}
		y += fui.buttonHeight;
		// On desktop, Back is offered only while no edit is pending.
		if (FUI.drawButton("Options/BackButtonLabel", string.Empty, FUI.width * 0.5f, y, 0.5f, 0.5f, PauseMenu.instance.buttonColor, !applyRequired))
		{
			onBackInput(host);
		}
	}

	/// <summary>
	/// Called by the keep-changes screen on Discard or timeout. It pushes the snapshot back to the
	/// engine and Options.instance and resets the working fields to match, so the sliders show the
	/// old values when this screen is entered again.
	/// </summary>
	public void discardChanges()
	{
		Screen.SetResolution(previousWidth, previousHeight, previousFullscreen);
		QualitySettings.SetQualityLevel(previousQuality);
		Options.instance.fov = previousFov;
		Options.instance.gamma = previousGamma;
		Options.instance.gutterBrightness = previousGutterBrightness;
		QualitySettings.vSyncCount = Options.vsyncAndFrameskipToVsyncCount(previousVsync, previousFrameskip);
		// The snapshot, not Screen, which shows the restored size only from the next frame.
		resolutionIndex = getResolutionIndex(previousWidth, previousHeight);
		fullscreen = previousFullscreen;
		quality = previousQuality;
		fov = previousFov;
		gamma = previousGamma;
		gutterBrightness = previousGutterBrightness;
		vsync = previousVsync;
		frameskip = previousFrameskip;
	}

	public void keepChanges()
	{
		// Called on Keep: Screen is read here as the applied size and becomes the new snapshot,
		// along with the working values.
		previousWidth = Screen.width;
		previousHeight = Screen.height;
		previousFullscreen = Screen.fullScreen;
		previousQuality = quality;
		previousFov = fov;
		previousGamma = gamma;
		previousGutterBrightness = gutterBrightness;
		previousVsync = vsync;
		previousFrameskip = frameskip;
		// Only here do quality, vsync and frameskip reach Options.instance before the save.
		Options.instance.quality = quality;
		Options.instance.fov = fov;
		Options.instance.gamma = gamma;
		Options.instance.gutterBrightness = gutterBrightness;
		Options.instance.vsync = vsync;
		Options.instance.frameskip = frameskip;
		Options.instance.Save();
		// Rebuilds the resolution labels and display names.
		init();
	}

	protected bool getApplyRequired()
	{
		// Always false on consoles, whose sliders write to Options.instance directly.
		return !Application.isConsolePlatform && (resolutionDirty || fullscreenDirty || qualityDirty || fovDirty || gammaDirty || gutterBrightnessDirty || vsyncDirty || frameskipDirty);
	}

	public override void onBackInput(PauseMenu host)
	{
		// Check if there's changes pending that has not been applied yet.
		if (getApplyRequired())
		{
			// Apply reminder cooldown is 1 second.
			applyReminderCooldown = 1f;

			// Play failure sound.
			AkSoundEngine.PostEvent(FUI.getInstance().defaultButtonInactivePressSound, FUI.getInstance().gameObject);
		}
		else
		{
			// On desktop this branch runs only when all eight flags are clear, so the save below
			// can fire only on consoles, where sliders change Options.instance without Apply.
			if (Options.instance)
			{
				// We only want to save in the slider changed without hitting Apply.
				if (fovDirty || gammaDirty || gutterBrightnessDirty || vsyncDirty || frameskipDirty)
				{
					Options.instance.Save();
				}
			}
			base.onBackInput(host);
		}
	}

}
