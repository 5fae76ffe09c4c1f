using UnityEngine;

/// <summary>
/// A page of the pause menu. The PauseMenu shows one page at a time: it calls onEnter and onExit as
/// it switches pages, draw every frame the page shows (subclasses draw their content after the
/// base draws the panel) and onBackInput on Back. The page that opened this one is its parent,
/// which Back returns to; a page opened with nothing showing closes the menu on Back.
/// </summary>
public class PauseMenuScreen : MonoBehaviour
{
	/// <summary>
	/// The panel drawn behind the page's content, width wide and the screen's height tall.
	/// </summary>
	public Sprite background;

	public float width = 1000f;

	[System.NonSerialized]
	public PauseMenuScreen parent;

	/// <summary>
	/// Coming back from a page this one opened keeps the parent it had.
	/// </summary>
	public virtual void onEnter(PauseMenuScreen previous, bool isBackNavigation)
	{
		if (!isBackNavigation && previous != this)
		{
			parent = previous;
		}
	}

	public virtual void onExit(bool isBackNavigation)
	{
	}

	public virtual void draw(PauseMenu host)
	{
		if (background != null)
		{
			FUI.draw9Slice(background, FUI.width * 0.5f, FUI.height * 0.5f, Color.white, width, FUI.height, 0f);
		}
	}

	public virtual void onBackInput(PauseMenu host)
	{
		host.setScreen(parent, true);
	}

	/// <summary>
	/// Draws a page's title at the top quarter of the screen and answers where the content below
	/// it starts.
	/// </summary>
	protected static float drawTitle(PauseMenu host, string term, string reference)
	{
		FUI.drawString(host.titleFont, I2.Loc.ScriptLocalization.Get(term), reference, FUI.width * 0.5f, FUI.height * 0.25f, FUI.width, FUI.height * 0.5f, Color.white, TMPro.TextAlignmentOptions.Midline);
		return FUI.height * 0.25f + FUI.stringHeight(reference) * 0.5f + MainPauseScreen.titleGap;
	}

	/// <summary>
	/// Draws a button of a page's column at y, moves y below it, and answers whether it was pressed.
	/// </summary>
	protected static bool drawColumnButton(string label, string subLabel, ref float y, bool prelocalised = false, bool toggled = false)
	{
		bool pressed = FUI.drawButton(label, subLabel, FUI.width * 0.5f, y, 0.5f, 0.5f, PauseMenu.instance.buttonColor, true, null, null, null, null, null, prelocalised, -1f, toggled);
		y += FUI.getInstance().buttonHeight;
		return pressed;
	}

	/// <summary>
	/// A column button that opens screen; none is drawn when the screen is not set.
	/// </summary>
	protected static bool drawOpenButton(PauseMenu host, PauseMenuScreen screen, string label, ref float y)
	{
		if (screen == null || !drawColumnButton(label, string.Empty, ref y))
			return false;
		host.setScreen(screen);
		return true;
	}
}
