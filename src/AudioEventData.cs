using UnityEngine;

/// <summary>
/// A sound as the AI hears it: where it was made (null when unknown), by what, how loud it is where
/// the listener is, and its kind (e.g. "weaponfire", "explosion", "bomb").
/// </summary>
public class AudioEventData
{
	public Vector3? position;
	public GameObject sourceObj;
	public float volume;
	public string audioTag;

	/// <summary>Takes the other's values, so a listener can keep a sound it queues.</summary>
	public void clone(AudioEventData other)
	{
		position = other.position;
		sourceObj = other.sourceObj;
		volume = other.volume;
		audioTag = other.audioTag;
	}
}
