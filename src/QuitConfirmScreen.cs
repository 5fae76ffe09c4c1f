/*
 * Pause-menu screen that asks the player to confirm quitting the application. Each draw call lays
 * out the text and buttons and acts on a click in the same pass, because each drawButton call
 * returns whether that button was pressed. The title and warning strings come from different
 * localization keys depending on whether a campaign mission is running.
 */
using UnityEngine;
using Rewired;
using TMPro;
using I2.Loc;
public class QuitConfirmScreen : PauseMenuScreen
{
	/// <summary>
	/// Added to the title's y to place the body; on a 1080-high screen the title anchors at 270 and
	/// the body at 370.
	/// </summary>
	public int bodyOffset = 100;

	/// <summary>
	/// Drops both buttons below the vertical middle, e.g. to 540 + 75 = 615 on a 1080-high screen.
	/// </summary>
	public int buttonOffset = 75;

	public QuitConfirmScreen()
	{
	}

	public override void draw(PauseMenu host)
	{
		base.draw(host);
		// Only the localization keys differ between the branches; positions and styling are the
		// same.
		if (Campaign.isInMission)
		{
			FUI.drawString(host.titleFont, ScriptLocalization.Get("PauseMenu/Quit"), "PauseMenu-QuitTitle", FUI.width * 0.5f, FUI.height * 0.25f, FUI.width, FUI.height * 0.5f, UnityEngine.Color.white, TextAlignmentOptions.Bottom, (float?)null, (float?)null, 1f, true);
			float bodyY = FUI.height * 0.25f + this.bodyOffset;
			FUI.drawString(host.bodyFont, ScriptLocalization.Get("PauseMenu/QuitWarning"), "PauseMenu-QuitBody", FUI.width * 0.5f, bodyY, FUI.width, FUI.height * 0.5f, UnityEngine.Color.white, TextAlignmentOptions.Bottom, (float?)null, (float?)null, 1f, true);
		}
		else
		{
			FUI.drawString(host.titleFont, ScriptLocalization.Get("PauseMenu/QuitNonMission"), "PauseMenu-QuitTitle", FUI.width * 0.5f, FUI.height * 0.25f, FUI.width, FUI.height * 0.5f, UnityEngine.Color.white, TextAlignmentOptions.Bottom, (float?)null, (float?)null, 1f, true);
			float bodyY = FUI.height * 0.25f + this.bodyOffset;
			FUI.drawString(host.bodyFont, ScriptLocalization.Get("PauseMenu/QuitWarningNonMission"), "PauseMenu-QuitBody", FUI.width * 0.5f, bodyY, FUI.width, FUI.height * 0.5f, UnityEngine.Color.white, TextAlignmentOptions.Bottom, (float?)null, (float?)null, 1f, true);
		}
		// Cancel sits 100 left of centre and routes through onBackInput, so it behaves like a back
		// press.
		if (FUI.drawButton("PauseMenu/QuitCancel", "PauseMenu/QuitCancelSubLabel", FUI.width * 0.5f - 100f, FUI.height * 0.5f + this.buttonOffset, 0.5f, 0.5f, new UnityEngine.Color?(PauseMenu.instance.buttonColor), true, null, null, null, null, "Cancel", false, -1f, false, false))
		{
			this.onBackInput(host);
		}
		if (FUI.drawButton("PauseMenu/QuitConfirm", "PauseMenu/QuitConfirmSubLabel", FUI.width * 0.5f + 100f, FUI.height * 0.5f + this.buttonOffset, 0.5f, 0.5f, new UnityEngine.Color?(PauseMenu.instance.buttonColor), true, null, null, null, null, "Accept1", false, -1f, false, false))
		{
			// Application.Quit does nothing when running inside the Unity editor.
			UnityEngine.Application.Quit();
		}
	}
}
