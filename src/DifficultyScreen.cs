/*
 * Draws the pause menu's difficulty page, a single slider over the shared Campaign's difficulty
 * plus a back button, and saves the campaign on back only when the slider set the dirty flag that
 * onEnter clears.
 */
using System;
using UnityEngine;
using TMPro;
using I2.Loc;

public class DifficultyScreen : PauseMenuScreen
{
    public static string[]	difficultyLabels;

	protected bool			dirty			= false;
	public float			sliderWidth		= 400.0f;
	public float			difficultyThumbWidth	= 100.0f;

	public float			groupOffset		= 0.5f;

	public float insaneJiggle = 4.0f;
	public Color insaneColor = Color.red;

    public override void onEnter(PauseMenuScreen previous, bool isBackNavigation)
    {
        base.onEnter(previous, isBackNavigation);
		dirty = false;
    }

	/// <summary>
	/// Fills five labels from the first five Campaign.DifficultyNames entries, localized under
	/// "Difficulty/"; draw calls it each frame so the slider follows the current language.
	/// </summary>
	public static void RebuildLabels()
	{
		difficultyLabels = new string[5];
		for(int i = 0; i < 5; i++)
		{
			difficultyLabels[i] = ScriptLocalization.Get("Difficulty/" + Campaign.DifficultyNames[i]);
		}
	}

	public override void draw(PauseMenu host)
	{
		base.draw(host);

		FUI m = FUI.getInstance();

		const string titleLabel = "PauseMenu-DifficultyTitle";
		FUI.drawString(host.titleFont, ScriptLocalization.Get("Difficulty/ScreenTitle"), titleLabel, FUI.width * 0.5f, FUI.height * 0.25f, FUI.width, FUI.height * 0.5f, Color.white, TextAlignmentOptions.Midline);

		float y = FUI.height * 0.25f + (FUI.stringHeight(titleLabel) * 0.5f) + MainPauseScreen.titleGap;

		Campaign c = Campaign.instance;
		
		if (c != null)
		{
			Color color = m.defaultSliderColor;
			float shakeY = 0.0f;
			if (c.difficulty == Campaign.Difficulty.INSANE)
			{
				color = insaneColor;
				// Random.value spans 0 to 1, so with insaneJiggle of 4 the slider jumps up to 2
				// units up or down each frame.
				shakeY = (UnityEngine.Random.value - 0.5f) * insaneJiggle;
			}

			RebuildLabels();
			c.difficulty = (Campaign.Difficulty)FUI.drawSlider((int)c.difficulty, "Difficulty/SliderLabel", difficultyLabels, FUI.width * 0.5f, y + shakeY, sliderWidth, ref dirty, difficultyThumbWidth, color, Campaign.mode.isDefault());
		}
		// This advance sits outside the campaign check so the back button keeps its place even
		// with no campaign.
		y += m.sliderHeight;

		y += m.buttonHeight;
		if (FUI.drawButton("Difficulty/BackButtonLabel", "Difficulty/BackButtonSubLabel", FUI.width * 0.5f, y, 0.5f, 0.5f, PauseMenu.instance.buttonColor))
		{
			onBackInput(host);
		}
	}

	public override void onBackInput(PauseMenu host)
	{
		if (Campaign.instance != null && dirty)
		{
			Campaign.instance.Save(null);
		}

		base.onBackInput(host);
	}
}
