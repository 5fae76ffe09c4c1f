/*
 * Pause-menu confirmation screen for restarting, laid out the same way as the quit screen. Each
 * draw call places the title, warning and two buttons and handles whichever button reports a click
 * in that same pass. The wording depends on Campaign.isInMission, while the button placement stays
 * the same in both cases. Confirming hands control to Campaign.instance.loadMainMenu.
 */
using UnityEngine;
using Rewired;
using TMPro;
using I2.Loc;
public class RestartConfirmScreen : PauseMenuScreen
{
	/// <summary>
	/// Vertical gap added below the title's y before the body text is drawn.
	/// </summary>
	public int bodyOffset = 100;

	/// <summary>
	/// Offset below screen centre for both buttons.
	/// </summary>
	public int buttonOffset = 75;

	public RestartConfirmScreen()
	{
	}

	public override void draw(PauseMenu host)
	{
		base.draw(host);
		// Mission and non-mission cases differ only in the localization keys they look up.
		if (Campaign.isInMission)
		{
			FUI.drawString(host.titleFont, ScriptLocalization.Get("PauseMenu/Restart"), "PauseMenu-RestartTitle", FUI.width * 0.5f, FUI.height * 0.25f, FUI.width, FUI.height * 0.5f, UnityEngine.Color.white, TextAlignmentOptions.Bottom, (float?)null, (float?)null, 1f, true);
			float bodyY = FUI.height * 0.25f + this.bodyOffset;
			FUI.drawString(host.bodyFont, ScriptLocalization.Get("PauseMenu/RestartWarning"), "PauseMenu-RestartBody", FUI.width * 0.5f, bodyY, FUI.width, FUI.height * 0.5f, UnityEngine.Color.white, TextAlignmentOptions.Bottom, (float?)null, (float?)null, 1f, true);
		}
		else
		{
			FUI.drawString(host.titleFont, ScriptLocalization.Get("PauseMenu/RestartNonMission"), "PauseMenu-RestartTitle", FUI.width * 0.5f, FUI.height * 0.25f, FUI.width, FUI.height * 0.5f, UnityEngine.Color.white, TextAlignmentOptions.Bottom, (float?)null, (float?)null, 1f, true);
			float bodyY = FUI.height * 0.25f + this.bodyOffset;
			FUI.drawString(host.bodyFont, ScriptLocalization.Get("PauseMenu/RestartWarningNonMission"), "PauseMenu-RestartBody", FUI.width * 0.5f, bodyY, FUI.width, FUI.height * 0.5f, UnityEngine.Color.white, TextAlignmentOptions.Bottom, (float?)null, (float?)null, 1f, true);
		}
		// Reuses the quit screen's cancel label key and passes no sublabel, so only the main label
		// is shown.
		if (FUI.drawButton("PauseMenu/QuitCancel", string.Empty, FUI.width * 0.5f - 100f, FUI.height * 0.5f + this.buttonOffset, 0.5f, 0.5f, new UnityEngine.Color?(PauseMenu.instance.buttonColor), true, null, null, null, null, "Cancel", false, -1f, false, false))
		{
			this.onBackInput(host);
		}
		if (FUI.drawButton("PauseMenu/RestartConfirm", string.Empty, FUI.width * 0.5f + 100f, FUI.height * 0.5f + this.buttonOffset, 0.5f, 0.5f, new UnityEngine.Color?(PauseMenu.instance.buttonColor), true, null, null, null, null, "Accept1", false, -1f, false, false))
		{
			// Confirm goes through loadMainMenu with false rather than reloading a scene directly.
			Campaign.instance.loadMainMenu(false);
		}
	}
}
