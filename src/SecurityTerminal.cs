using UnityEngine;
using I2.Loc;

/// <summary>
/// A terminal that shuts the ship's security (turrets, cameras, security robots) down for
/// deactivateDuration seconds, or for good when that is negative; the HUD counts it down
/// (SecurityDeactivate; -2 means for good). While security is down, power coming back doesn't
/// switch it on (PowerTerminal asks securityIsDeactivated). The shutdown ends with the ship.
/// </summary>
public class SecurityTerminal : Terminal
{
	public float deactivateDuration = 60f;

	static SecurityTerminal deactivator;
	static float deactivatedUntil = -1f;
	static bool deactivatedForGood;

	public static bool securityIsDeactivated()
	{
		return deactivator != null && (deactivatedForGood || Time.time < deactivatedUntil);
	}

	public override bool isCurrentlyUsable(FL_FPPlayerEventHandler player, int buttonID = 0)
	{
		return isUsable(buttonID) && !securityIsDeactivated();
	}

	public override void use(FL_FPPlayerEventHandler player, int buttonID = 0)
	{
		deactivator = this;
		deactivatedForGood = deactivateDuration < 0f;
		deactivatedUntil = Time.time + deactivateDuration;
		player.SecurityDeactivate.Send(deactivatedForGood ? -2f : deactivateDuration);
		float duration = deactivatedForGood ? -1f : deactivateDuration;
		foreach (NPCController npc in NPCController.all.ToArray())
		{
			if (npc is TurretController)
				(npc as TurretController).deactivate(duration);
			else if (npc is SecurityRobotController)
				(npc as SecurityRobotController).deactivate(duration);
			else if (npc is CameraController)
				(npc as CameraController).deactivate(duration);
		}
		base.use(player, buttonID);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		if (deactivator == this)
			deactivator = null;
	}

	public override string getUseText(int buttonID = 0)
	{
		return ScriptLocalization.Get("Interact/SecurityOff");
	}

	public override string getUseFailText(FL_FPPlayerEventHandler player, int buttonID = 0)
	{
		return securityIsDeactivated() ? ScriptLocalization.Get("Interact/SecurityAlreadyOff") : string.Empty;
	}
}
