using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The crosshair on the player's HUD: its image shows the sprite of the current mode, which the
/// interaction text sets (what the player looks at can be used, not used, used at a cost or
/// hacked); with nothing to interact with it is NONE.
/// </summary>
public class FL_Crosshair : vp_Component
{
	public enum MODE { NONE, USE, NO_USE, USE_COST, HACK }

	public Image image;
	public Sprite noneSprite;
	public Sprite useSprite;
	public Sprite noUseSprite;
	public Sprite useCostSprite;
	public Sprite hackSprite;

	public MODE mode = MODE.NONE;

	protected virtual void OnMessage_InteractInfo(InteractInfo interactInfo)
	{
		setMode(interactInfo != null ? interactInfo.crosshairMode : MODE.NONE);
	}

	void setMode(MODE newMode)
	{
		mode = newMode;
		if (image != null)
			image.sprite = getSprite(newMode);
	}

	Sprite getSprite(MODE m)
	{
		switch (m)
		{
			case MODE.USE: return useSprite;
			case MODE.NO_USE: return noUseSprite;
			case MODE.USE_COST: return useCostSprite;
			case MODE.HACK: return hackSprite;
			default: return noneSprite;
		}
	}
}
