using UnityEngine;

/// <summary>
/// A looping ambient sound on an object (a terminal's hum, a radio): it starts with the object
/// unless told not to, and is started and stopped by the object's owner.
/// </summary>
public class AmbientAudio : MonoBehaviour
{
	public string startAudioEvent;
	/// <summary>
	/// Posted to end the loop; without one the loop is simply cut.
	/// </summary>
	public string stopAudioEvent;
	public bool playOnStart = true;

	private uint playingID;

	void Start()
	{
		if (playOnStart)
		{
			StartAudio();
		}
	}

	/// <summary>
	/// Does nothing while the loop already plays.
	/// </summary>
	public void StartAudio()
	{
		if (playingID == 0 && !string.IsNullOrEmpty(startAudioEvent))
		{
			playingID = AkSoundEngine.PostEvent(startAudioEvent, gameObject);
		}
	}

	public void StopAudio()
	{
		if (playingID == 0)
		{
			return;
		}
		if (!string.IsNullOrEmpty(stopAudioEvent))
		{
			AkSoundEngine.PostEvent(stopAudioEvent, gameObject);
		}
		else
		{
			AkSoundEngine.StopPlayingID(playingID);
		}
		playingID = 0;
	}

	void OnDestroy()
	{
		StopAudio();
	}
}
