/*
 * Switches the ship between low and normal power and pushes the change to every door, terminal and
 * container, and to turrets, cameras and security robots. The first instance becomes the static
 * instance, which powerState reads, reporting NORMAL when there is none. Start runs Start on all
 * doors and other terminals, then applies the level's saved state or initialPowerState. use
 * toggles between LOW and NORMAL with audio. On faulty-power locations, each switch to NORMAL
 * schedules a random drop back to LOW, which Update carries out.
 */
using UnityEngine;

public class PowerTerminal : Terminal {
	
	public enum PowerState {
		NONE,
		LOW,
		NORMAL
	};
	
	public static PowerTerminal instance = null;
	
	public PowerState m_powerState = PowerState.NONE;
	public PowerState initialPowerState = PowerState.NORMAL;
	
	public string powerOnAudioEvent;
	public string powerOffAudioEvent;
	
	private float powerOffTime = -1;
	public float minPowerFaultTime = 30;
	public float maxPowerFaultTime = 120;
	
	public static PowerState powerState {
		get {
			if(instance != null) {
				return instance.m_powerState;
			} else {
				return PowerState.NORMAL;	
			}
		}
	}
	
	/// <summary>
	/// Doors and other terminals are started here so they are set up before setState calls
	/// losePower or restorePower on them.
	/// </summary>
	public override void Start () {
		if(instance == null) {
			instance = this;
		}
		
		base.Start();
		
		foreach(Door door in Door.all) {
			door.Start();
		}
		
		foreach(Terminal terminal in Terminal.all) {
			if(terminal != this) {
				terminal.Start();
			}
		}
		
		if(Campaign.instance != null && Campaign.instance.getCurrentLevelInstance() != null) {
			setState(Campaign.instance.getCurrentLevelInstance().powerState);
		} else {
			setState(initialPowerState);
		}
	}
	
	/// <summary>
	/// Clearing instance on disable makes powerState report NORMAL while there is no enabled
	/// terminal.
	/// </summary>
	protected override void OnDisable() {
		base.OnDisable();
		instance = null;
	}
	
	/// <summary>
	/// Reports usable only in LOW, although use also handles NORMAL by switching to LOW.
	/// </summary>
	public override bool isCurrentlyUsable (FL_FPPlayerEventHandler player, int buttonID = 0)
	{
		return isUsable(0) && m_powerState == PowerState.LOW; 	
	}
	
	public override bool isUsable (int buttonID = 0)
	{
		return true;
	}

	/// <summary>
	/// The new state is stored before the switch, and NONE matches no case, so setting NONE only
	/// records the value. oldState lets the first switch from NONE to NORMAL leave the lighting
	/// alone.
	/// </summary>
	public void setState(PowerState state, bool playAudio = false) {
		
		PowerState oldState = m_powerState;
		
		m_powerState = state;
		
		switch(state) {
		case PowerState.LOW:
			foreach(Door door in Door.all) {
				door.losePower();
			}
			
			if( ShipLightingManager.instance != null ) {
				ShipLightingManager.instance.SetLowPowerLighting(false);
			}
			
			foreach(Terminal terminal in Terminal.all) {
				terminal.losePower();
			}
			
			foreach(NPCController c in NPCController.all) {
				// Turrets and security robots are deactivated with -1 and lose power, while
				// cameras are only deactivated.
				if(c is TurretController) {
					(c as TurretController).deactivate(-1f);
					(c as TurretController).losePower();
				} else if(c is SecurityRobotController) {
					(c as SecurityRobotController).deactivate(-1f);
					(c as SecurityRobotController).losePower();
				} else if(c is CameraController) {
					(c as CameraController).deactivate(-1f);
				}
			}
			
			foreach(Container container in Container.all) {
				container.losePower();
			}
			
			if(playAudio && powerOffAudioEvent != string.Empty ) {
				AkSoundEngine.PostEvent(powerOffAudioEvent, gameObject);
			}
			
			break;
		case PowerState.NORMAL:
			foreach(Door door in Door.all) {
				door.restorePower();
			}
			if( ShipLightingManager.instance != null && oldState != PowerState.NONE ) { //handled by objectives initially
				ShipLightingManager.instance.SetNormalLighting(false);
			}
			
			foreach(Terminal terminal in Terminal.all) {
				terminal.restorePower();
			}
			
			foreach(NPCController c in NPCController.all) {
				
				//restore any powers associated with the power terminal
				//leave sec breakers to their purpose
				if(c is TurretController) {
					TurretController c2 = (c as TurretController);
					if(!SecurityTerminal.securityIsDeactivated()) {
						c2.activate();
					}
					c2.restorePower();
				} else if(c is CameraController) {
					//if security is deactivated then keep the camera inactive
					if(!SecurityTerminal.securityIsDeactivated()) {
						CameraController c2 = (c as CameraController);
						c2.activate();
					}
				} else if(c is SecurityRobotController) {
					SecurityRobotController c2 = (c as SecurityRobotController);
 					if(!SecurityTerminal.securityIsDeactivated() && c2.team == NPCController.Team.SECURITY) {
						c2.activate();
					}
					c2.restorePower();
				}
				
			}
			
			foreach(Container container in Container.all) {
				container.restorePower();
			}	
			
			if (playAudio && powerOnAudioEvent != string.Empty ) {
				AkSoundEngine.PostEvent(powerOnAudioEvent, gameObject);
			}
			
			// Each switch to NORMAL on a FAULTY_POWER location sets a new fault time between
			// minPowerFaultTime and maxPowerFaultTime seconds ahead, 30 to 120 by default.
			if (Campaign.currentLocationHasTrait(ShipTrait.Tag.FAULTY_POWER)) {
				powerOffTime = Time.time + Random.Range(minPowerFaultTime, maxPowerFaultTime);
			}
			
			break;
		}
	}

	public override void use (FL_FPPlayerEventHandler player, int buttonID = 0)
	{
		switch(m_powerState) {
		case PowerState.LOW:
			setState(PowerState.NORMAL, true);
			break;
		case PowerState.NORMAL:
			setState(PowerState.LOW, true);
			break;
		}
		
		base.use (player, buttonID);
	}
	
	public override string getUseText (int buttonID = 0)
	{
		return m_powerState == PowerState.LOW ?
			I2.Loc.ScriptLocalization.Get("Interact/Power") : I2.Loc.ScriptLocalization.Get("Interact/PowerOff");
	}
		
	public override string getUseFailText (FL_FPPlayerEventHandler player, int buttonID = 0)
	{
		return I2.Loc.ScriptLocalization.Get("Interact/PowerAlreadyNormal");
	}
	
	public override void onHackSuccess (HackEventData data)
	{
		base.onHackSuccess (data);
	}
	
	
	void Update() {
		
		// A negative powerOffTime means no fault is pending; after the drop to LOW it is set back
		// to -1 so the drop runs once.
		if(powerOffTime >= 0 && Time.time > powerOffTime) {
			setState(PowerState.LOW, true);
			powerOffTime = -1.0f;
		}
		
	}
	
}
