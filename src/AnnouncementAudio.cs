using UnityEngine;

/// <summary>
/// The derelict's public-address announcements: while a ship level is loaded, one of the
/// announcement events plays now and then, at a random interval. mute counts the reasons to keep
/// quiet (e.g. a pirate radio message playing); announcements wait while it is above zero.
/// </summary>
public class AnnouncementAudio : MonoBehaviour
{
	public string[] announcementEvents = new string[0];
	public float minInterval = 45f;
	public float maxInterval = 90f;
	public int mute;

	private float nextTime = -1f;

	void Update()
	{
		if (LevelInfo.instance == null || announcementEvents.Length == 0)
		{
			nextTime = -1f;
			return;
		}
		if (nextTime < 0f)
		{
			nextTime = Time.time + Random.Range(minInterval, maxInterval);
		}
		if (mute <= 0 && Time.time >= nextTime)
		{
			AkSoundEngine.PostEvent(announcementEvents[Random.Range(0, announcementEvents.Length)], gameObject);
			nextTime = Time.time + Random.Range(minInterval, maxInterval);
		}
	}
}
