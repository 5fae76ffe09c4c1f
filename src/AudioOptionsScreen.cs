/*
 * Draws the audio page of the pause menu as a title, four sliders and a back button, laid out top
 * to bottom on every draw call. Each slider reads its value from the shared Options instance and
 * writes the result straight back, and the ref dirty flag records whether anything changed.
 * onEnter clears that flag, and onBackInput saves Options only when it is set, so leaving an
 * untouched page skips the save.
 */
using UnityEngine;
using TMPro;
using I2.Loc;

public class AudioOptionsScreen : PauseMenuScreen
{
	/// <summary>
	/// Slider labels for the dynamic range setting, indexed by the AudioDynamicRange value; draw
	/// replaces all three entries with localized text before each use.
	/// </summary>
	public static string[] dynamicRangeLabels = new string[] {
		"DoH",
		"'eS",
		"motlh"
	};

	protected bool dirty = false;
	public float volumeThumbWidth = 100.0f;
	public float dynamicRangeThumbWidth = 100.0f;

	public override void onEnter(PauseMenuScreen previous, bool isBackNavigation)
	{
		base.onEnter(previous, isBackNavigation);
		dirty = false;
	}

	public override void draw(PauseMenu host)
	{
		base.draw(host);

		FUI m = FUI.getInstance();

		OptionsScreen.RefreshSliderLabels();

		const string titleLabel = "PauseMenu-AudioOptionsTitle";
		FUI.drawString(host.titleFont, ScriptLocalization.Get("Options/AudioMenuTitle"), titleLabel, FUI.width * 0.5f, FUI.height * 0.25f, FUI.width, FUI.height * 0.5f, Color.white, TextAlignmentOptions.Midline);

		float y = FUI.height * 0.25f + (FUI.stringHeight(titleLabel) * 0.5f) + MainPauseScreen.titleGap;

		Options o = Options.instance;
		if (o != null)
		{
			// Volumes are kept in tens: a stored 57 is shown at step 5, and the chosen step is
			// written back times ten, so step 5 stores 50.
			o.volume = FUI.drawSlider(Mathf.FloorToInt(o.volume / 10.0f), "Options/VolumeLabel", OptionsScreen.zeroToTenLabels, FUI.width * 0.5f, y, OptionsScreen.defaultSliderWidth, ref dirty, volumeThumbWidth) * 10;
			y += m.sliderHeight;

			o.musicVolume = FUI.drawSlider(Mathf.FloorToInt(o.musicVolume / 10.0f), "Options/MusicLabel", OptionsScreen.zeroToTenLabels, FUI.width * 0.5f, y, OptionsScreen.defaultSliderWidth, ref dirty, volumeThumbWidth) * 10;
			y += m.sliderHeight;

			dynamicRangeLabels[0] = ScriptLocalization.Get("Options/AudioTVOption");
			dynamicRangeLabels[1] = ScriptLocalization.Get("Options/AudioSurroundOption");
			dynamicRangeLabels[2] = ScriptLocalization.Get("Options/AudioHeadphonesOption");
			o.audioDynamicRange = (Options.AudioDynamicRange)FUI.drawSlider((int)o.audioDynamicRange, "Options/DynamicRangeLabel", dynamicRangeLabels, FUI.width * 0.5f, y, OptionsScreen.defaultSliderWidth, ref dirty, dynamicRangeThumbWidth);
			y += m.sliderHeight;
			
			// Night mode is a two-step slider where step 1 means on.
			o.audioNightMode = (FUI.drawSlider((o.audioNightMode) ? 1 : 0, "Options/NightModeLabel", OptionsScreen.noYesLabels, FUI.width * 0.5f, y, OptionsScreen.defaultSliderWidth, ref dirty) == 1) ? true : false;
			y += m.sliderHeight;
		}

		y += m.sliderHeight;
		if (FUI.drawButton("Options/BackButtonLabel", "Options/BackButtonSubLabel", FUI.width * 0.5f, y, 0.5f, 0.5f, PauseMenu.instance.buttonColor))
		{
			onBackInput(host);
		}
	}

	public override void onBackInput(PauseMenu host)
	{
		if (Options.instance && dirty)
		{
			Options.instance.Save();
		}

		base.onBackInput(host);
	}
}
