using UnityEngine;
using I2.Loc;

/// <summary>
/// A terminal that sanitises the player: it ends any nausea and protects the player from toxic gas
/// and radiation (isProtected) for protectionDuration seconds. The protection ends with the
/// terminal's ship.
/// </summary>
public class SanitationTerminal : Terminal
{
	public float protectionDuration = 60f;

	static float protectedUntil = -1f;
	static SanitationTerminal protector;

	public static bool isProtected
	{
		get { return protector != null && Time.time < protectedUntil; }
	}

	public override bool isCurrentlyUsable(FL_FPPlayerEventHandler player, int buttonID = 0)
	{
		return isUsable(buttonID) && !isProtected;
	}

	public override void use(FL_FPPlayerEventHandler player, int buttonID = 0)
	{
		protector = this;
		protectedUntil = Time.time + protectionDuration;
		player.EndNausea.Send();
		base.use(player, buttonID);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		if (protector == this)
			protector = null;
	}

	public override string getUseText(int buttonID = 0)
	{
		return ScriptLocalization.Get("Interact/Sanitize");
	}

	public override string getFollowupText(int buttonID = 0)
	{
		return isProtected ? Mathf.CeilToInt(protectedUntil - Time.time) + " " + ScriptLocalization.Get("Interact/SecondsAvailable") : string.Empty;
	}

	public override string getUseFailText(FL_FPPlayerEventHandler player, int buttonID = 0)
	{
		return isProtected ? ScriptLocalization.Get("Interact/Sanitized") : string.Empty;
	}
}
