/*
 * Keeps exits blocked and announcements muted until the player uses this button. Start adds one to
 * blockedByPirates on every ExitButton found in the scene, and the first Update adds one mute to
 * AnnouncementAudio. The first use removes that count from each of those buttons, plays the speech
 * at priority 2 and the animation, and stops ambient audio; later uses do nothing but return true.
 * Radio speech is posted with a start effect, and a stop effect follows when the speech ends.
 */
using UnityEngine;
using TORVATRA;

public class PirateButton : FL_Interactable {
	
	public static PirateButton instance = null;
	
	public ExitButton[] exitButtons;
	
	protected bool used = false;
	
	private DMMapIcon mapIcon;

	public string useAudioEvent;
	public string radioStartAudioEvent;
	public string radioStopAudioEvent;
	private uint audioPlayingID;
	private int playingPriority;
	
	private bool initialised = false;
	
	public Animation useAnimation;
	
	protected override void Start () 
	{
		if( instance == null ) {
			instance = this;
		}
		
		initialised = false;
		used = false;
		
		mapIcon = GetComponentInParent<DMMapIcon>();
		
		// The exit buttons are gathered only here, so exit buttons created after Start are neither
		// blocked nor later released by this button.
		exitButtons = FindObjectsOfType<ExitButton>();
		foreach( ExitButton exitButton in exitButtons ) {
			exitButton.blockedByPirates++;
		}
		
		audioPlayingID = 0;
	}
	
	public override bool TryInteract (vp_PlayerEventHandler player)
	{
		if(used) {
			return true;
		}
		
		foreach( ExitButton exitButton in exitButtons ) {
			exitButton.blockedByPirates--;
		}
		
		used = true;
		
		mapIcon.Destroy();

		PlayPirateRadioSpeech(useAudioEvent, 2);
		
		// Each button releases the one mute it added, so announcements are unmuted once all are used.
		if( initialised ) {
			unMuteAnnouncements();
		}
		
		useAnimation.Play();
		
		AmbientAudio audio = GetComponent<AmbientAudio>();
		if(audio != null) {
			audio.StopAudio();
		}
		
		return true;
	}
	
	public override InteractInfo getInteractInfo (FL_FPPlayerEventHandler player)
	{
		if(used) {
			return new InteractInfo(gameObject, I2.Loc.ScriptLocalization.Get("Interact/PiratesUsed"), null, InteractInfo.INTERACT_TYPE.NOT_POSSIBLE, FL_Crosshair.MODE.USE, 0);
		} else {
			return new InteractInfo(gameObject, I2.Loc.ScriptLocalization.Get("Interact/PiratesUse"), null, InteractInfo.INTERACT_TYPE.NORMAL, FL_Crosshair.MODE.USE, 0);
		}	
	}
	
	public override void Update()
	{
		base.Update();
		
		if(!initialised) {
			muteAnnouncements();
			initialised = true;
		}
		
	}
	
	private void muteAnnouncements () {
		if (WiseGlobal.instance != null) {
			AnnouncementAudio announcementAudio = WiseGlobal.instance.GetComponent<AnnouncementAudio>();
			if(announcementAudio != null) {
				announcementAudio.mute++;
			}
		}
	}
	
	private void unMuteAnnouncements () {
		if (WiseGlobal.instance != null) {
			AnnouncementAudio announcementAudio = WiseGlobal.instance.GetComponent<AnnouncementAudio>();
			if(announcementAudio != null) {
				announcementAudio.mute--;
			}
		}
	}
	
	/// <summary>
	/// The sound engine calls this when a posted event ends. The playing-ID match ensures only the
	/// speech started by PlayPirateRadioSpeech triggers the radio stop event, and clearing the ID
	/// lets the next speech start.
	/// </summary>
	public void WiseEventCallback( object cookie, AkCallbackType type, object info )
	{
	    if( type == AkCallbackType.AK_EndOfEvent )
	    {
	        AkEventCallbackInfo eventInfo = (AkEventCallbackInfo) info;
	         
	        // Check to see if this callback is  the one registered when we posted our event
	 		if (eventInfo.playingID == audioPlayingID)
	        {
	            // The speech has finished, stop the radio effect that was started with it
	            AkSoundEngine.PostEvent(radioStopAudioEvent, this.gameObject);
				
				audioPlayingID = 0;
	        }
	    }
	}
	
	//play audio from a radio source
	public void PlayPirateRadioSpeech( string audioEvent, int priority = 0 ) {
		
		// A speech that is already playing is stopped only by a strictly higher priority;
		// otherwise the new request is dropped. While a priority-2 speech plays, a call at
		// priority 2 or lower does nothing.
		if( audioPlayingID != 0 && priority > playingPriority) {
			AkSoundEngine.StopPlayingID(audioPlayingID);
			audioPlayingID = 0;
		}
		
		if( audioPlayingID == 0 ) {
			
			audioPlayingID = AkSoundEngine.PostEvent(audioEvent, this.gameObject, (uint)AkCallbackType.AK_EndOfEvent,
				new AkCallbackManager.EventCallback(WiseEventCallback), 0);
			
			playingPriority = priority;
			
		    // If event is valid 
		    if(audioPlayingID != 0)
		    {
		        AkSoundEngine.PostEvent(radioStartAudioEvent, this.gameObject);
		    }
			
		}
		
	}
	
}
