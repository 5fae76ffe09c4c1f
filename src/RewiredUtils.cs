using System.Collections.Generic;
using Rewired;

/// <summary>
/// Questions about player 0's controllers and bindings.
/// </summary>
public class RewiredUtils
{
	/// <summary>
	/// The keyboard binding of the action as the player has it now (remaps included), for prompts
	/// that name a key; null when the action has no key.
	/// </summary>
	public static ActionElementMap getCurrentMap(string action)
	{
		List<ActionElementMap> maps = new List<ActionElementMap>();
		ReInput.players.GetPlayer(0).controllers.maps.GetElementMapsWithAction(ReInput.controllers.Keyboard, action, true, maps);
		return maps.Count > 0 ? maps[0] : null;
	}

	/// <summary>
	/// True while a pad (not the keyboard and mouse) is the controller the player used last.
	/// </summary>
	public static bool hasActiveController()
	{
		Controller controller = ReInput.players.GetPlayer(0).controllers.GetLastActiveController();
		return controller != null && (controller.type == ControllerType.Joystick || controller.type == ControllerType.Custom);
	}
}
