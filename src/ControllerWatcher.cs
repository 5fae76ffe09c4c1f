/*
 * Tracks whether every joystick has gone and, if so, switches the pause menu to the
 * controller-disconnect screen. A Rewired disconnect event and the polling method
 * DoControllerConnectionCheck both recompute the shared m_wantsPause flag from the joystick count.
 * The flag stays set until Reconnect clears it, which the disconnect screen's continue button does
 * before closing itself.
 */
using UnityEngine;
using Rewired;
using UnityEngine.SceneManagement;

public class ControllerWatcher : MonoBehaviour
{
	private bool m_wantsPause = false;

	public static ControllerWatcher Instance {get; private set;}

	public void Awake()
	{
		// Only the first instance becomes Instance and subscribes to the disconnect event; later
		// instances keep neither role.
		if ( Instance == null)
		{
			Instance = this;
			ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
		}
	}

	public bool WantsPause()
	{
		return m_wantsPause; 
	}

	void OnControllerDisconnected(ControllerStatusChangedEventArgs args) 
	{
		// Disconnects during a load, or while the notice is already up, are ignored so the screen
		// is not pushed twice.
		if(LoadScreen.instance.isLoading || m_wantsPause)
		{
			return;
		}

		// Pausing is wanted only when no joysticks remain, so losing one of two pads does nothing.
		m_wantsPause = ReInput.controllers.joystickCount == 0;
		if(m_wantsPause)
		{
			Debug.Log("[Controller] Showing Disconnection Notice From OnDisconnected");
			MainPauseScreen mainPause = PauseMenu.instance.mainScreen as MainPauseScreen;
			PauseMenuScreen disconnectScreen = mainPause.controllerDisconnectScreen;
			PauseMenu.instance.setScreen(disconnectScreen);
		}
		 
		// Logged for every handled disconnect, whether or not the notice was shown.
		Debug.Log("A controller was disconnected! Name = " + args.name + " Id = " + args.controllerId + " Type = " + args.controllerType);
	}
	void OnDestroy() 
	{
		ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
	}

	public void Reconnect()
	{
		m_wantsPause = false;
	}

	public void DoControllerConnectionCheck()
	{
		m_wantsPause = ReInput.controllers.joystickCount == 0;
		// Unlike the event path, the screen is shown only if the pause menu is not already open,
		// though the flag is still updated.
		if(m_wantsPause && !PauseMenu.instance.isShowing())
		{
			Debug.Log("[Controller] Showing Disconnection Notice From ConnectionCheck");
			MainPauseScreen mainPause = PauseMenu.instance.mainScreen as MainPauseScreen;
			PauseMenuScreen disconnectScreen = mainPause.controllerDisconnectScreen;
			PauseMenu.instance.setScreen(disconnectScreen);
		}
	}

}
