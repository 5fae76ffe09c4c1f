/*
 * Shows a countdown after graphics settings are applied and asks whether to keep them, reverting
 * on its own once duration seconds pass without a choice. It expects its parent to be a
 * GraphicsOptionsScreen and calls that screen's keepChanges or discardChanges before navigating
 * back.
 */
using I2.Loc;
using UnityEngine;

public class KeepChangesScreen : PauseMenuScreen
{
	private float entryTime;
	public int bodyOffset = 100;
	public int buttonOffset = 75;
	public float duration = 10f;

	public override void onEnter( PauseMenuScreen previous, bool isBackNavigation )
	{
		// Unscaled time keeps the countdown running even when the time scale is zero.
		entryTime = Time.unscaledTime;
		base.onEnter(previous, isBackNavigation);
	}

	public override void onExit( bool isBackNavigation )
	{
		// A negative entryTime turns off the timeout check in draw.
		entryTime = -1f;
		base.onExit(isBackNavigation);
	}

	public override void draw(PauseMenu host)
	{
		// The timeout reverts the changes in the same way as the Discard button.
		if (entryTime >= 0f && Time.unscaledTime >= entryTime + duration)
		{
			(parent as GraphicsOptionsScreen).discardChanges();
			onBackInput(host);
		}
		else
		{
			base.draw(host);
			FUI.drawString(host.titleFont, ScriptLocalization.Get("PauseMenu/KeepChanges"), "PauseMenu-KeepChangesTitle", FUI.width * 0.5f, FUI.height * 0.25f, FUI.width, FUI.height * 0.5f, Color.white, TMPro.TextAlignmentOptions.Midline);
			float y = FUI.height * 0.25f + FUI.stringHeight("PauseMenu-KeepChangesTitle") * 0.5f + MainPauseScreen.titleGap;
			FUI.drawString(host.bodyFont, ScriptLocalization.Get("PauseMenu/KeepChangesBody"), "PauseMenu-KeepChangesBody", FUI.width * 0.5f, y, FUI.width, FUI.height * 0.5f, Color.white, TMPro.TextAlignmentOptions.Midline);
			y += FUI.stringHeight("PauseMenu-KeepChangesBody");
			// Shows whole seconds left, rounded up: with a duration of 10 and 3.2 seconds elapsed,
			// it shows 7.
			FUI.drawString(host.bodyFont, ScriptLocalization.Get("PauseMenu/KeepChangesRevertingIn") + " " + Mathf.CeilToInt(entryTime + duration - Time.unscaledTime) + " " + ScriptLocalization.Get("PauseMenu/Seconds"), "PauseMenu-KeepChangesTime", FUI.width * 0.5f, y, FUI.width, FUI.height * 0.5f, Color.white, TMPro.TextAlignmentOptions.Midline);
			y += FUI.stringHeight("PauseMenu-KeepChangesTime") + MainPauseScreen.titleGap;
			// The Discard and Keep buttons sit 100 units to either side of centre.
			if (FUI.drawButton("PauseMenu/DiscardChangesLabel", string.Empty, FUI.width * 0.5f - 100f, y, 0.5f, 0.5f, PauseMenu.instance.buttonColor, true, null, null, null, null, "Cancel"))
			{
				(parent as GraphicsOptionsScreen).discardChanges();
				onBackInput(host);
			}
			if (FUI.drawButton("PauseMenu/KeepChangesLabel", string.Empty, FUI.width * 0.5f + 100f, y, 0.5f, 0.5f, PauseMenu.instance.buttonColor, true, null, null, null, null, "Accept1"))
			{
				(parent as GraphicsOptionsScreen).keepChanges();
				onBackInput(host);
			}
		}
	}

}
