/*
 * Keeps one player object alive across scene loads and gives lazily cached access to its
 * transform, first-person camera and components. Awake decides which object survives: the first
 * becomes the static instance, and a later one takes over if the current instance has replace set.
 * Otherwise the later one passes its position and rotation to the existing player and destroys
 * itself. The static trait helpers read the instance's Character and return false or null before
 * any instance registers.
 */
using UnityEngine;

public class PlayerPersistence : MonoBehaviour
{
	public static PlayerPersistence instance = null;
	public static bool hasInstance;

	public bool replace = false;	// Should this instance replace the old instance or be discarded?

	#region transform reference caching
	Transform m_transform;
	bool m_transformCached;
	FL_FPCamera m_camera;
	Transform m_cameraTransform;
	bool cameraFound;

	Character character = null;
	bool characterFound;

	Rumble m_rumble;
	public Rumble rumble
	{
		get
		{
			if (m_rumble == null)
			{
				m_rumble = GetComponent<Rumble>();
			}
			return m_rumble;
		}
	}

	FL_PlayerDamageHandler m_damageHandler;
	public FL_PlayerDamageHandler damageHandler
	{
		get
		{
			if (m_damageHandler == null)
			{
				m_damageHandler = GetComponent<FL_PlayerDamageHandler>();
			}
			return m_damageHandler;
		}
	}

	AudioTextManager m_audioTextManager;
	bool audioTextManagerFound = false;
	public AudioTextManager audioTextManager
	{
		get
		{
			if (audioTextManagerFound == false)
			{
				m_audioTextManager = GetComponent<AudioTextManager>();
			}
			return m_audioTextManager;
		}
	}

	public Transform getTransform()
	{
		if (m_transformCached == false)
		{
			m_transform = transform;
			m_transformCached = true;
		}

		return m_transform;
	}

	public FL_FPCamera getMainCamera()
	{
		ensureCameraFound();
		return m_camera;
	}

	public Transform getMainCameraTransform()
	{
		ensureCameraFound();
		return m_cameraTransform;
	}

	/// <summary>
	/// The found flag is set only once a camera turns up, so while none exists the children are
	/// searched again on every call.
	/// </summary>
	protected void ensureCameraFound()
	{
		if (cameraFound == false)
		{
			m_camera = GetComponentInChildren<FL_FPCamera>();
			if (m_camera != null)
			{
				m_cameraTransform = m_camera.transform;
				cameraFound = true;
			}
		}
	}
	#endregion

	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
			hasInstance = true;
			DontDestroyOnLoad(gameObject);
		}
		else if (instance.replace)
		{
			PlayerPersistence old = instance;
			instance = this;
			hasInstance = true;
			DontDestroyOnLoad(gameObject);
			// The new object already holds the static slot when DestroyImmediate removes the old
			// player at once, not at the end of the frame.
			DestroyImmediate(old.gameObject);
		}
		else
		{
			// The surviving player is moved to where this scene placed its own copy, so each
			// scene's placement still applies.
			instance.gameObject.transform.position = gameObject.transform.position;
			instance.gameObject.transform.rotation = gameObject.transform.rotation;
			if (Campaign.instance != null && Campaign.instance.inMission && instance.gameObject.GetComponent<RoomUpdater>() == null)
			{
				// Make sure the room updater exists while a mission is running
				instance.gameObject.AddComponent<RoomUpdater>();
			}
			Destroy(gameObject);
		}
	}

	public Character getCharacter()
	{
		if (characterFound == false)
		{
			// Looks on the static instance rather than this object, and the flag is set even when
			// no Character is found, so a null result stays cached.
			character = instance.GetComponent<Character>();
			characterFound = true;
		}

		return character;
	}

	public static bool hasTrait(CharacterTrait.Tag traitTag)
	{
		if (hasInstance)
		{
			return instance.getCharacter().hasTrait(traitTag);
		}
		return false;
	}

	public static CharacterTrait getTrait(CharacterTrait.Tag traitTag)
	{
		if (hasInstance)
		{
			return instance.getCharacter().getTrait(traitTag);
		}
		return null;
	}
}
