using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An object's voice in the sound engine: it posts the object's sound events, keeps the ones still
/// playing so they can be stopped, and sets the object's switches and RTPCs. A sound propagated
/// to the AI reaches every NPC within range, quieter with distance and with each room it passes
/// through (only through open portals that carry sound); each NPC hears it at its own volume.
/// How loudly the NPCs heard the player's sounds is kept briefly for the console's noise display.
/// </summary>
public class WiseAudioPropagator : MonoBehaviour
{
	public delegate void AudioCallback(AudioInstance audioInstance);

	public class AudibilityRecord
	{
		public float time;
		public float volume;
	}

	/// <summary>
	/// One posted sound of a propagator. It ends by itself (a loop only when stopped); the
	/// callback given with it runs once when it ends or is stopped.
	/// </summary>
	public class AudioInstance
	{
		public readonly string audioEvent;
		public readonly string tag;
		public readonly bool loop;
		internal uint playingID;
		internal WiseAudioPropagator owner;
		internal AudioCallback callback;
		private bool ended;

		internal AudioInstance(WiseAudioPropagator owner, string audioEvent, string tag, bool loop, AudioCallback callback)
		{
			this.owner = owner;
			this.audioEvent = audioEvent;
			this.tag = tag;
			this.loop = loop;
			this.callback = callback;
		}

		public bool isPlaying { get { return !ended; } }

		public void Stop()
		{
			if (!ended)
			{
				AkSoundEngine.StopPlayingID(playingID);
				end();
			}
		}

		internal void end()
		{
			if (ended)
			{
				return;
			}
			ended = true;
			owner.playing.Remove(this);
			if (callback != null)
			{
				callback(this);
			}
		}
	}

	/// <summary>
	/// How loudly NPCs heard each of the player's propagated sounds over the last second.
	/// </summary>
	public static List<AudibilityRecord> audibilityHistory = new List<AudibilityRecord>();
	/// <summary>
	/// Logs each propagation that has to do without a room, from the source or at an NPC.
	/// </summary>
	public static bool debugMissingRooms;

	private const float HISTORY_SECONDS = 1f;

	public bool detailedDebug;
	/// <summary>
	/// Names the family of sounds this propagator carries (e.g. "Weapons_"), so a component can
	/// pick its own among several on one object.
	/// </summary>
	public string environmentBusPrefix = string.Empty;
	/// <summary>
	/// Distance at which a propagated sound has faded to nothing.
	/// </summary>
	public float propagationRange = 30f;
	/// <summary>
	/// The share of the volume that gets through each portal between rooms.
	/// </summary>
	public float portalAttenuation = 0.5f;

	private readonly List<AudioInstance> playing = new List<AudioInstance>();

	/// <summary>
	/// stopSameTag first stops this object's sounds with the same tag (e.g. one voice line cuts
	/// the last); stopLoops first stops its looping sounds. volume is the loudness the AI hears.
	/// Null when there is no event to post.
	/// </summary>
	public AudioInstance Play(string audioEvent, string tag = null, bool loop = false, bool propagateToAI = false, float volume = 1f,
		AudioCallback callback = null, bool stopSameTag = false, bool stopLoops = false)
	{
		if (string.IsNullOrEmpty(audioEvent))
		{
			return null;
		}
		foreach (AudioInstance other in playing.ToArray())
		{
			if ((stopSameTag && tag != null && other.tag == tag) || (stopLoops && other.loop))
			{
				other.Stop();
			}
		}

		AudioInstance instance = new AudioInstance(this, audioEvent, tag, loop, callback);
		// A loop never ends by itself, so only one-off sounds ask to hear of their end.
		instance.playingID = loop
			? AkSoundEngine.PostEvent(audioEvent, gameObject)
			: AkSoundEngine.PostEvent(audioEvent, gameObject, (uint)AkCallbackType.AK_EndOfEvent, onEventEnd, instance);
		if (instance.playingID == 0)
		{
			Debug.Log("Failed to post audio event: " + audioEvent);
			return null;
		}
		playing.Add(instance);
		if (detailedDebug)
		{
			Debug.Log(name + " plays " + audioEvent + (tag != null ? " [" + tag + "]" : string.Empty) + (loop ? " looped" : string.Empty));
		}
		if (propagateToAI)
		{
			propagate(transform.position, tag, volume);
		}
		return instance;
	}

	/// <summary>
	/// Plays the sound on an object of its own left at this position, so it plays out even if
	/// this object goes away first.
	/// </summary>
	public void PlayOneShot(string audioEvent, string tag = null, bool propagateToAI = false, float volume = 1f)
	{
		if (string.IsNullOrEmpty(audioEvent))
		{
			return;
		}
		GameObject shot = new GameObject(name + " " + audioEvent);
		shot.transform.position = transform.position;
		AkSoundEngine.PostEvent(audioEvent, shot, (uint)AkCallbackType.AK_EndOfEvent, (cookie, type, info) => Destroy(shot), null);
		if (propagateToAI)
		{
			propagate(transform.position, tag, volume);
		}
	}

	public void Stop(AudioInstance instance)
	{
		if (instance != null)
		{
			instance.Stop();
		}
	}

	public void Switch(string switchGroup, string switchState)
	{
		AkSoundEngine.SetSwitch(switchGroup, switchState, gameObject);
	}

	public void SetRTPC(string rtpcName, float value)
	{
		AkSoundEngine.SetRTPCValue(rtpcName, value, gameObject);
	}

	private void onEventEnd(object cookie, AkCallbackType type, object info)
	{
		if (type == AkCallbackType.AK_EndOfEvent)
		{
			((AudioInstance)cookie).end();
		}
	}

	/// <summary>
	/// Loops stop with the object.
	/// </summary>
	void OnDestroy()
	{
		foreach (AudioInstance instance in playing.ToArray())
		{
			instance.Stop();
		}
	}

	private void propagate(Vector3 position, string tag, float volume)
	{
		GameObject source = sourceObject();
		Room sourceRoom = roomOf(gameObject);
		float loudest = 0f;
		foreach (NPCController npc in NPCController.all.ToArray())
		{
			if (npc.gameObject == source)
			{
				continue;
			}
			float heard = volume * audibility(position, sourceRoom, npc);
			if (heard <= 0f)
			{
				continue;
			}
			AudioEventData data = new AudioEventData();
			data.position = position;
			data.sourceObj = source;
			data.volume = heard;
			data.audioTag = tag;
			npc.onAudioPlay(data);
			loudest = Mathf.Max(loudest, heard);
			if (detailedDebug)
			{
				Debug.Log(name + ": " + npc.name + " hears " + tag + " at " + heard);
			}
		}
		if (PlayerPersistence.instance != null && source == PlayerPersistence.instance.gameObject)
		{
			audibilityHistory.Add(new AudibilityRecord { time = Time.time, volume = loudest });
		}
		audibilityHistory.RemoveAll(record => record.time < Time.time - HISTORY_SECONDS);
	}

	/// <summary>
	/// The character making the sound (an NPC or the player) when the propagator sits on one or
	/// inside one, else this object; NPCs know their targets by these objects.
	/// </summary>
	private GameObject sourceObject()
	{
		NPCController npc = GetComponentInParent<NPCController>();
		if (npc != null)
		{
			return npc.gameObject;
		}
		PlayerPersistence player = GetComponentInParent<PlayerPersistence>();
		return player != null ? player.gameObject : gameObject;
	}

	/// <summary>
	/// The share of the sound that reaches the NPC: fading linearly to nothing at
	/// propagationRange, and cut by portalAttenuation for each room on the way; nothing when no
	/// open way leads there. Without a room at either end only the distance counts.
	/// </summary>
	private float audibility(Vector3 position, Room sourceRoom, NPCController npc)
	{
		float distance = Vector3.Distance(position, npc.transform.position);
		if (distance >= propagationRange)
		{
			return 0f;
		}
		float share = 1f - distance / propagationRange;
		Room npcRoom = roomOf(npc.gameObject);
		if (sourceRoom == null || npcRoom == null)
		{
			if (debugMissingRooms)
			{
				Debug.Log("Audio propagation without a room: " + (sourceRoom == null ? name : npc.name));
			}
			return share;
		}
		int rooms = roomsBetween(sourceRoom, npcRoom);
		return rooms < 0 ? 0f : share * Mathf.Pow(portalAttenuation, rooms);
	}

	private static Room roomOf(GameObject obj)
	{
		RoomTracker tracker = obj.GetComponentInParent<RoomTracker>();
		return tracker != null ? tracker.currentRoom : null;
	}

	/// <summary>
	/// The fewest portals from one room to the other through portals that carry sound and are not
	/// locked; -1 when there is no such way.
	/// </summary>
	private static int roomsBetween(Room from, Room to)
	{
		Dictionary<Room, int> steps = new Dictionary<Room, int> { { from, 0 } };
		Queue<Room> open = new Queue<Room>();
		open.Enqueue(from);
		while (open.Count > 0)
		{
			Room room = open.Dequeue();
			if (room == to)
			{
				return steps[room];
			}
			foreach (Portal portal in room.portals)
			{
				if (portal == null || !portal.propagatesAudio || portal.locked)
				{
					continue;
				}
				Room next = portal.getOther(room);
				if (next != null && !steps.ContainsKey(next))
				{
					steps[next] = steps[room] + 1;
					open.Enqueue(next);
				}
			}
		}
		return -1;
	}
}
