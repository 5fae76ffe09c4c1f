/*
 * Shows the pause menu's controller page: a per-platform controller picture with localized action
 * labels placed over it, then five gamepad option sliders and a back button. onEnter picks the
 * picture and label set for the running platform from controllerLayouts and clears the dirty flag,
 * and draw relies on that, since it reads controllerImage and controllerLabels. Slider changes go
 * straight into the shared Options instance, and onBackInput saves them only if some slider set
 * the dirty flag.
 */
using System;
using UnityEngine;
using TMPro;
using I2.Loc;

public class ControllerOptionsScreen : PauseMenuScreen
{
	[Serializable]
	public class ControllerLabel
	{
		public int x;
		public int y;
		public string label;
		public TextMeshPro font;
	}

	[Serializable]
	public class ControllerLayoutInfo
	{
		public PlatformManager.PlatformType platform;
		public Texture controllerImage;
		public ControllerLabel[] controllerLabels;
	}

	public Texture controllerImage;

	public ControllerLabel[] controllerLabels = null;
	public ControllerLayoutInfo[] controllerLayouts;

	public int controllerImageTopGap = 40;
	public int controllerImageBottomGap = 40;
	public int controllerImageHeight = 300;
	public int controllerLabelWidth = 100;
	public int controllerLabelHeight = 50;

	public float gamepadSensitivtyThumbWidth = 100.0f;

	protected bool dirty = false;

	/// <summary>
	/// Takes the entry of controllerLayouts whose platform field is the running platform; the
	/// array must hold one for it.
	/// </summary>
	void UpdateControllerLayout()
	{
		ControllerLayoutInfo layout = Array.Find(controllerLayouts, l => l.platform == PlatformManager.CurrentPlatformType);
		controllerImage = layout.controllerImage;
		controllerLabels = layout.controllerLabels;
	}

	public override void onEnter(PauseMenuScreen previous, bool isBackNavigation)
	{
		base.onEnter(previous, isBackNavigation);
		UpdateControllerLayout();
		dirty = false;
	}

	public override void draw(PauseMenu host)
	{
		base.draw(host);

		FUI m = FUI.getInstance();

		OptionsScreen.RefreshSliderLabels();

		const string titleLabel = "PauseMenu-ControllerOptionsTitle";
		FUI.drawString(host.titleFont, ScriptLocalization.Get("Options/ControllerMenuTitle"), titleLabel, FUI.width * 0.5f, FUI.height * 0.125f, FUI.width, FUI.height * 0.5f, Color.white, TextAlignmentOptions.Midline);

		float y = FUI.height * 0.125f + (FUI.stringHeight(titleLabel) * 0.5f) + controllerImageTopGap;

		// The picture is drawn centred on y, so y moves down half its height first and the other
		// half afterwards.
		y += controllerImageHeight / 2;
		// Width keeps the texture's aspect ratio at the fixed height: a 600 by 400 texture drawn
		// 300 high becomes 450 wide.
		FUI.drawTexture(controllerImage, FUI.width * 0.5f, y, Color.white, controllerImage.width * (((float)controllerImageHeight) / ((float)controllerImage.height)), controllerImageHeight);
		foreach (ControllerLabel l in controllerLabels)
		{
			FUI.drawString(l.font, ScriptLocalization.Get("Action/" + l.label), "PauseMenu-ControllerLabel-" + l.label, FUI.width * 0.5f + l.x, y + l.y, controllerLabelWidth, controllerLabelHeight);
		}
		y += controllerImageHeight / 2;
		y += controllerImageBottomGap;

		Options o = Options.instance;
		if (o != null)
		{
			// Sensitivity and acceleration are used as slider steps as stored, with no scaling
			// like the audio volume sliders have.
			o.gamepadSensitivity = FUI.drawSlider(o.gamepadSensitivity, "Options/GamepadSensitivityLabel", OptionsScreen.oneToTwentyLabels, FUI.width * 0.5f, y, OptionsScreen.defaultSliderWidth, ref dirty, gamepadSensitivtyThumbWidth);
			y += m.sliderHeight;

			o.gamepadInvert = (FUI.drawSlider((o.gamepadInvert) ? 1 : 0, "Options/GamepadInvertLabel", OptionsScreen.noYesLabels, FUI.width * 0.5f, y, OptionsScreen.defaultSliderWidth, ref dirty) == 1);
			y += m.sliderHeight;

			o.gamepadAcceleration = FUI.drawSlider(o.gamepadAcceleration, "Options/GamepadAccelerationLabel", OptionsScreen.offLowNormalHighLabels, FUI.width * 0.5f, y, OptionsScreen.defaultSliderWidth, ref dirty, OptionsScreen.defaultCategoryThumbWidth);
			y += m.sliderHeight;

			o.rumble = (FUI.drawSlider((o.rumble) ? 1 : 0, "Options/RumbleLabel", OptionsScreen.noYesLabels, FUI.width * 0.5f, y, OptionsScreen.defaultSliderWidth, ref dirty) == 1);
			y += m.sliderHeight;

			o.toggleRunController = (FUI.drawSlider((o.toggleRunController) ? 1 : 0, "Options/ToggleRunLabel", OptionsScreen.noYesLabels, FUI.width * 0.5f, y, OptionsScreen.defaultSliderWidth, ref dirty) == 1);
			y += m.sliderHeight;
		}
		y += m.buttonHeight;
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
