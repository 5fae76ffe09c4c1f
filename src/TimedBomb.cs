using UnityEngine;


/// <summary>
/// Component that, once lifeTime seconds have passed since enable, sends DieBySources with itself
/// and its original source.
/// </summary>
public class TimedBomb : vp_Component
{
	public float lifeTime = 3f;

	protected Transform m_Source;							// this bomb itself (set in code)
	protected Transform m_OriginalSource;					// entity (e.g. the player) that prompted the bomb (set in code)

	private float startTime;
	
	public string createAudioEvent;
	protected WiseAudioPropagator wiseAudio;
	
	bool initialised = false;
	
	protected override void Awake() {
		base.Awake();
		// Searched in children too, so the audio component may sit on a child object.
		wiseAudio = GetComponentInChildren<WiseAudioPropagator>();
	}

	protected override void OnEnable() {
		startTime = Time.time;
		initialised = false;
	}
	
	/// <summary>
	/// The create sound plays on the first Update after enable, not in OnEnable.
	/// </summary>
	protected virtual void Update() {
		if(!initialised) {
			if(wiseAudio != null && createAudioEvent != null && createAudioEvent != string.Empty) {
				wiseAudio.Play(createAudioEvent);
			}
			initialised = true;
		}
		// This keeps firing every frame after expiry until a receiver disables or destroys the
		// object.
		if( Time.time > startTime + lifeTime ) {
			transform.SendMessage("DieBySources", new Transform[]{m_Source, m_OriginalSource}, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Sets a bomb's source transforms -1- the bomb itself
	/// -2- the entity that prompted the bomb to activate
	/// </summary>
	public void SetSource(Transform source)
	{
		m_Source = transform;
		m_OriginalSource = source;
	}
}
