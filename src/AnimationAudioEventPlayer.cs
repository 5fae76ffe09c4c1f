/*
 * Posts one sound-engine event at a time on this object, stopping the previous playback first and
 * clearing the stored ID when its end-of-event callback arrives.
 */
using UnityEngine;

public class AnimationAudioEventPlayer : MonoBehaviour {
	private uint playingID = 0;
	private object playingCookie = null;

	public void postAudioEvent(string audioEvent) {
		if(playingID != 0) {
			AkSoundEngine.StopPlayingID(playingID);
		}
		playingCookie = new object();
		playingID = AkSoundEngine.PostEvent(audioEvent, this.gameObject, (uint)AkCallbackType.AK_EndOfEvent, new AkCallbackManager.EventCallback(onAudioFinished), playingCookie);
	}

	public void stopAudio() {
		if(playingID != 0) {
			AkSoundEngine.StopPlayingID(playingID);
		}
	}

	public void onAudioFinished(object cookie, AkCallbackType type, object info) {
		// Callbacks from an earlier, replaced post carry an older cookie and are ignored.
		if(cookie != playingCookie) {
			return;
		}
		playingID = 0;
	}
}
