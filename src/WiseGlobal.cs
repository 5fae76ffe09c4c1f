using UnityEngine;

/// <summary>
/// The sound engine's global object, kept for the whole session: global sounds, states and RTPCs
/// are posted on it, and it carries the music (WiseMusic) and the ship announcements
/// (AnnouncementAudio). It is made before the first scene loads.
/// </summary>
public class WiseGlobal : MonoBehaviour
{
	public static WiseGlobal instance;

	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
	static void create()
	{
		if (instance != null)
		{
			return;
		}
		GameObject global = new GameObject("WiseGlobal");
		global.AddComponent<WiseGlobal>();
		global.AddComponent<WiseMusic>();
		global.AddComponent<AnnouncementAudio>();
	}

	/// <summary>
	/// The first one stays; a second (e.g. one placed in a scene) removes itself.
	/// </summary>
	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}
}
