/*
 * Plays the intro clip, then each time playback stops it switches to the loop clip, or after the
 * loop to a random idle clip.
 */
using UnityEngine;
using UnityEngine.Video;

public class MainMenuVideo : MonoBehaviour 
{
	VideoPlayer player;
	public VideoClip introClip;
	public VideoClip loopClip;
	public VideoClip[] idleClips;
	
	void Start () 
	{
		player = GetComponent<VideoPlayer>();
		player.clip = introClip;
		
		player.Play();
		
	}
	
	void Update()
	{
		if(!player.isPlaying)
		{
			onClipEnd(player);
		}
	}
	
	void onClipEnd(UnityEngine.Video.VideoPlayer player)
	{
		// Integer Random.Range excludes its upper bound, so every idle clip index can be picked.
		if(player.clip == loopClip)
			player.clip = idleClips[Random.Range(0, idleClips.Length)];
		else
			player.clip = loopClip;
					
		player.Play();
	}
}
