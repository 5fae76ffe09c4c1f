/*
 * Applies nausea to a collider on layer 30 while it stays inside this trigger, unless
 * SanitationTerminal.isProtected is set. It also posts audio events on entering and leaving.
 */
using UnityEngine;

public class ToxicZone	: MonoBehaviour {

	public string audioEnterEvent;
	public string audioExitEvent;

    protected static float duration = 15;       // how long (in seconds) to add to nausea sensation

    private Nausea m_nausea;

    private Nausea nausea 
	{
		get 
		{
			if( m_nausea==null ) 
			{
				// Looked up once on the persistent player object, then cached.
				m_nausea = PlayerPersistence.instance.GetComponent<Nausea>();
			}
			return m_nausea;
		}
	}

    private void OnDisable() {
		// The exit event is also posted whenever the zone is disabled, where no exit trigger may
		// follow.
		AkSoundEngine.PostEvent( audioExitEvent, gameObject );
	}


    public static float getDuration() {

        if (PlayerPersistence.instance.GetComponent<Upgrades>().getLevel("ToxicResist") > 0)
        {
            // ToxicResist at any level halves the time, from 15 to 7.5 seconds.
            return duration * 0.5f;
        }
		return duration;
    }

    void OnTriggerStay( Collider collider )
    {
		if( collider.gameObject.layer!=30 ) {
			return;
		}
		
		if( SanitationTerminal.isProtected==true ) {
			return;
		}
		
        // Runs on every physics step of overlap, so nausea is added repeatedly rather than once.
        nausea.add(getDuration());
    }

    void OnTriggerEnter( Collider collider ) {
		if( collider.gameObject.layer!=30 ) {
			return;
		}

		AkSoundEngine.PostEvent( audioEnterEvent, gameObject );
	}

    void OnTriggerExit( Collider collider ) {
		if( collider.gameObject.layer!=30 ) {
			return;
		}

		AkSoundEngine.PostEvent( audioExitEvent, gameObject );
	}
}
