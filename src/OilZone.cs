/*
 * Flags the local player as in oil while they stay inside this trigger, and clears the flag when
 * they leave or the zone is disabled. The player's event handler is looked up once and then
 * cached. getDuration halves the static duration when the player has any OilResist upgrade level,
 * so 20 becomes 10.
 */
using UnityEngine;

public class OilZone : MonoBehaviour {

	public static float duration = 20.0f;
	
	private FL_FPPlayerEventHandler m_playerEvent = null;
	
	private FL_FPPlayerEventHandler playerEvent {
		get {
			if( m_playerEvent == null ) {
				m_playerEvent = PlayerPersistence.instance != null ? PlayerPersistence.instance.GetComponent<FL_FPPlayerEventHandler>() : null; 
			}
			return m_playerEvent;
		}	
	}
	
	void OnTriggerStay(Collider collider) {
		if( collider.gameObject.layer != FL_Layer.LocalPlayer ) { //player layer
			return;
		}
		
		playerEvent.IsInOil.Set( true );
	}
	
	void OnTriggerExit(Collider collider) {
		if( collider.gameObject.layer != FL_Layer.LocalPlayer ) { //player layer
			return;
		}
		
		playerEvent.IsInOil.Set( false );		
	}
	
	void OnDisable() {
		if( playerEvent != null ) {
			playerEvent.SlipEndTime.Set(-1);
			playerEvent.IsInOil.Set( false );
		}
	}
	
	public static float getDuration() {
		if(PlayerPersistence.instance.GetComponent<Upgrades>().getLevel("OilResist") > 0) {
			return OilZone.duration * 0.5f;
		}
		return OilZone.duration;
	}
	
}
